/*
 * Tracks a sheet inserted from a downloaded template, with its reference, code and any rolled-over
 * reference. It also counts how many of the template's reconciliations are in use.
 */
using Workpapers.Next.DTOs.Templates;

namespace Workpapers.Next.Utilities.AutoInserts.Model
{
    public class InsertedSheet
    {
        public InsertedSheet(DownloadedTemplate template, string reference, string code, string rolledOverReference = null)
        {
            Template = template;
            Reference = reference;
            Code = code;
            // Starts at 1 because the sheet itself uses one. Example: a template with 3
            // reconciliations still has spares until AddUsedReconciliation has been called twice.
            NoOfReconciliationsUsed = 1;
            RolledOverReference = rolledOverReference;
        }

        public DownloadedTemplate Template { get; }

        public System.Nullable<System.Guid> TemplateId => Template?.Id;
        public string Reference { get; }
        public string RolledOverReference { get; }
        public string Code { get; }

        public bool HasReconciliationsSpare => NoOfReconciliations > NoOfReconciliationsUsed;
        /// <summary>
        /// Reads through to the downloaded DTO, so Template and its inner Template must both be
        /// set.
        /// </summary>
        private int NoOfReconciliations => Template.Template.NoOfReconciliations;
        
        private int NoOfReconciliationsUsed { get; set; }

        public void AddUsedReconciliation()
        {
            NoOfReconciliationsUsed++;
        }
    }
}
