/*
 * Selects which identifiers are compared when matching a client against Dataverse; the zero
 * default compares external ids.
 */
using System.ComponentModel;

namespace Workpapers.Next.DTOs.Dataverse
{
    public enum DataverseClientSearchOption
    {
        [Description("External Id e.g. XPM Id")]
        ExternalIdToXpmId = 0,

        ClientCodeToClientCode = 1,

        ClientCodeToExportCode = 2
    }
}
