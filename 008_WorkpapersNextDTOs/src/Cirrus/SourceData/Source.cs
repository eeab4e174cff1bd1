using System;
using Workpapers.Next.DTOs.Enums;

namespace Workpapers.Next.DTOs.Cirrus.SourceData
{
    /// <summary>
    /// Source system a dataset was imported from.
    /// </summary>
    public class Source
    {
        public Guid Id { get; set; }
        /// <summary>
        /// Sent both as a plain id and as the full SourceType object.
        /// </summary>
        public int SourceTypeId { get; set; }

        public SourceType SourceType { get; set; }

        /// <summary>
        /// All data loaded using different SourceTypes that use the same API Processor (i.e. Desktop Box Exports) will have the same ApiType value
        /// </summary>
        public CirrusApiType ApiType { get; set; }

        public string Name { get; set; }
    }
}
