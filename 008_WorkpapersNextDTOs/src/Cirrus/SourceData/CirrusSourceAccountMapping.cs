using System;
using Workpapers.Next.DTOs.Enums;

namespace Workpapers.Next.DTOs.Cirrus.SourceData
{
    /// <summary>
    /// Links an account to the number, name and system id it had in the source before mapping.
    /// </summary>
    public class CirrusSourceAccountMapping
    {
        public Guid Id { get; set; }

        /// <summary>
        /// The account the source entry was mapped to.
        /// </summary>
        public Guid AccountId { get; set; }

        public Classification Classification { get; set; }

        /// <summary>
        /// Original account number before mapping
        /// </summary>
        public string AccountNo { get; set; }

        /// <summary>
        /// Original account name before mapping
        /// </summary>
        public string AccountName { get; set; }

        /// <summary>
        /// Original SystemId of the mapped account before mapping
        /// </summary>
        public string SourceAccountSystemId { get; set; }
    }
}
