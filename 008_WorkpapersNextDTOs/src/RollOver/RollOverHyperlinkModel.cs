/*
 * Names a hyperlink carried over in a roll-over, with its URL and an optional document id.
 */
using System;

namespace Workpapers.Next.DTOs.RollOver
{
    public class RollOverHyperlinkModel
    {
        public string Name { get; set; }

        public string Url { get; set; }

        public Guid? DocumentId { get; set; }
    }
}
