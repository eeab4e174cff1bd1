/*
 * Policy with name, title, version, optional firm and master links, its paragraphs, an optional
 * update flag and a modification time.
 */
using System;
using System.Collections.Generic;

namespace Workpapers.Next.DTOs.Cirrus.Desktop
{
    public class Policy
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Title { get; set; }
        public Guid? FirmId { get; set; }
        public int Version { get; set; }

        public Guid? MasterPolicyId { get; set; }

        public IEnumerable<Paragraph> Paragraphs { get; set; }

        /// <summary>
        /// Derived from FirmId alone: any non-null firm id makes this a firm policy, and a null one
        /// makes it not.
        /// </summary>
        public bool IsFirmPolicy => FirmId.HasValue;

        /// <summary>
        /// If a an updated version of this policy is available
        /// </summary>
        public bool? HasUpdate { get; set; }

        public DateTime ModifiedDate { get; set; }
    }
}
