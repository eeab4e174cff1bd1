using System;

namespace Workpapers.Next.Model
{
    public delegate void WorksheetsLoadedEvent(object sender, EventArgs e);
    public enum ReferenceType
    {
        Worksheet,
        Standalone,
        None,
        Balance
    }

    public enum DataType
    {
        Unspecified,
        Date,
        DateTime,
        ForceText
    }

    public enum ProductType
    {
        None,
        IxsaLia,
        ActiveLedger,
        ConnectedSmsf,
        Connected,
        XPA,
        Starter
    }

    /// <summary>
    /// Enum for working with excel cells
    /// </summary>
    public enum RepositoryMode
    {
        /// <summary>
        /// Unspecified is the default value of the enum, so an unset field reads as this and not as
        /// WriteIfNoFormula.
        /// </summary>
        Unspecified,

        /// <summary>
        /// Readonly. Read a value if exists
        /// </summary>
        ReadOnly,

        /// <summary>
        /// This is the default approach. If a formula is encountered, do not overwrite. Skip.
        /// </summary>
        WriteIfNoFormula,

        /// <summary>
        /// Replace any formula or existing content.
        /// </summary>
        WriteIfChanged,
    }

    public enum LogType
    {
        Created,
        StatusUpdate,
        Post
    }

    /// <summary>
    /// None is the default value of the enum.
    /// </summary>
    public enum Mode
    {
        None,
        Index,
        TrialBalance,
        PropertyOnly
    }

    /// <summary>
    /// Where an inserted workpaper goes: the workbook it was added from, or the firm's
    /// work-in-progress workbook.
    /// </summary>
    public enum WorkbookType
    {
        Workpaper,
        Firm
    }
}
