/*
 * Sets which binder export fields a jurisdiction shows and its currency sign string, with every
 * flag defaulting to true. JurisdictionExportFields lists overrides and holds a single entry, for
 * GB, which hides the entity type and accounting method fields and sets its own sign.
 */
using Workpapers.Next.Core.Enums;

namespace Workpapers.Next.DTOs.Export
{
    public class ExportBinderJurisdictionFields
    {
        public Jurisdiction Jurisdiction { get; set; }

        public bool ShowEntityTypeHeader => ShowSmallBusinessEntity || ShowBaseRateEntity;

        public bool ShowSmallBusinessEntity { get; set; } = true;

        public bool ShowBaseRateEntity { get; set; } = true;

        public bool ShowAccountingMethod { get; set; } = true;

        public string CurrencySign { get; set; } = "&#x24";
    }

    public static class JurisdictionsConstants
    {
        public static readonly ExportBinderJurisdictionFields[] JurisdictionExportFields =
        [
            new ExportBinderJurisdictionFields
            {
                Jurisdiction = Jurisdiction.GB, 
                ShowSmallBusinessEntity = false,
                ShowBaseRateEntity = false,
                ShowAccountingMethod = false,
                CurrencySign = "&#xa3"
            },
        ];
    }
}
