using System.Linq;
using Workpapers.Next.DTOs.Enums;

namespace Workpapers.Next.DTOs.CustomStatus
{
    // For model coming in from client
    public class RecordStatusModel : CustomStatusModel
    {
        /// <summary>
        /// Record status kind sent in from the client.
        /// </summary>
        public RecordStatusType? RecordStatusType { get; set; }
    }
}
