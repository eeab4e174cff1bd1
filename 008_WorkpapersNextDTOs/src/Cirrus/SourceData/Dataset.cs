using System;
using Workpapers.Next.DTOs.Users;

namespace Workpapers.Next.DTOs.Cirrus.SourceData
{
    /// <summary>
    /// One imported dataset for an entity over a period, from one source.
    /// </summary>
    public class Dataset
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public Entity Entity { get; set; }

        public Source Source { get; set; }

        /// <summary>
        /// Also start of period, used by desktop and CaseWare Box Online Export
        /// </summary>
        public DateTime StartDate { get; set; }

        /// <summary>
        /// Also end of period, used by desktop and CaseWare Box Online Export
        /// </summary>
        public DateTime EndDate { get; set; }

        /// <summary>
        /// Set when the dataset covers a group rather than one entity.
        /// </summary>
        public bool IsGroupDataset { get; set; }

        // Desktop Box: syn_DatasetUserCreated
        public UserDto LastImportedBy { get; set; }

        // Desktop Box: syn_DataConnectionCreationDateTime
        public DateTime? LastImported { get; set; }
    }
}
