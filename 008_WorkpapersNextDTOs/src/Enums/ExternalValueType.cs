namespace Workpapers.Next.DTOs.Enums
{
    /// <summary>
    /// The mode controlling the retrieval of external general ledger values using the external account code
    /// (e.g. the MYOB card or Cirrus ledger code mapped to the binder account.
    /// </summary>
    public enum ExternalValueType : byte
    {
        /// <summary>
        /// Don't get values from external source.  Instead uses values entered into a reconciliation field in the worksheet
        /// </summary>
        ReconciliationField = 0,

        /// <summary>
        /// This mode only gets the lastest year balance available that is saved in Smart Workpapers.
        /// No modifications will change these values.  They will be the source data used for the reconcilations.
        /// </summary>
        /// Note.  The API is the only way to update or refresh the values in this mode.  It uses the 
        /// LastReconcile date to ensure no data is duplicated.  The user can refresh X number of years from the API.
        LocalSourceAccount = 1,

        /// <summary>
        /// This mode retrives a year value from the external system.  They will always override whatever is saved
        /// in Smart Workpapers.  This allows ad-hoc mappings to the Smart Workpaper account ot be fixed up to reference 
        /// different external system ledger entries.
        /// 
        /// Notes:
        /// * Which year is used to populates the binder is determined by the binder's period type.
        ///     * if the binder has a year end it will get the year balance from the external
        ///     * if a quarterly or monthly binder it will get the equivalent past balance from the external
        /// </summary>
        LedgerSourceAccount = 2
    }
}
