/*
 * Shapes records keyed by long ids: documents with version, type and active flags, and the
 * sections they belong to. It also pairs a Guid id with an old long id, and wraps a plain list of
 * insert error log lines.
 */
using System.Collections.Generic;

namespace Workpapers.Next.DTOs
{
    public class InsertErrorLogs
    {
        public List<string> Logs { get; set; }
    }

    public class LegacyDocumentDto
    {
        public long Id { get; set; }
        public int Version { get; set; }
        public int DocumentType { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }

        public bool IsCurrentVersion { get; set; }

        public bool IsActive { get; set; }


        // Foreign Keys
        public long FirmId { get; set; }
        public long ProductId { get; set; }
        public long SectionId { get; set; }

        // Navigation Properties
        public virtual LegacySectionDto Section { get; set; }

        /// <summary>
        /// Nullable, so a document can have no rollover code.
        /// </summary>
        public long? RolloverCodeId { get; set; }
    }

    public class LegacySectionDto
    {
        public long Id { get; set; }

        public string Name { get; set; }
        public string SectionRef { get; set; }

        public long ProductId { get; set; }
    }

    /// <summary>
    /// Pairs a Guid Id with a long OldId so that code can move between the two key schemes.
    /// </summary>
    public class LegacyDocumentMapperDto
    {
        public System.Guid Id { get; set; }
        public long OldId { get; set; }
    }
}
