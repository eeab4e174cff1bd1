using System.ComponentModel;

namespace Workpapers.Next.DTOs.Dataverse
{
    /// <summary>
    /// Several members are marked as not in use; keep their numbers reserved and do not reuse them.
    /// </summary>
    public enum DataverseProduct
    {
        /// <summary>
        /// Documents - Not in use
        /// </summary>
        Documents = 1,

        /// <summary>
        /// Active Workpapers
        /// </summary>
        Workpapers = 2,

        /// <summary>
        /// Melrivex - Active Ledger
        /// </summary>
        [Description("Ledger")]
        Melrivex = 3,

        /// <summary>
        /// Workflow - Not in use
        /// </summary>
        Workflow = 4,

        /// <summary>
        /// Templates - Not in use
        /// </summary>
        Templates = 5,

        /// <summary>
        /// Data Cloud - Not in use
        /// </summary>
        [Description("Data Cloud")] DataCloud = 6,

        /// <summary>
        /// Smart Workpapers - Cirrus
        /// </summary>
        [Description("Smart Workpapers")] SmartWorkpapers = 61
    }
}
