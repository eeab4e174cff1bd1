/*
 * Lists three choices of which sub accounts to show, each with a Description attribute holding
 * display text.
 */
using System.ComponentModel;

namespace Workpapers.Next.PelvetroServices.Model
{
    public enum XpaImportMode
    {
        [Description("Hide Asset Sub Accounts")]
        HideAssetSubAccounts,
        [Description("Hide All Sub Accounts")]
        HideAllSubAccounts,
        [Description("Show all Sub Accounts")]
        ShowAllSubAccounts,
    }
}
