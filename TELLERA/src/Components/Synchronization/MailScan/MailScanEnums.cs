namespace TELLERA.Components.Synchronization.MailScan
{
    /// <summary>
    /// State of the mail scan session a configuration editor is opened for.
    /// </summary>
    public enum MailScanSessionConfigEditorMode
    {
        /// <summary>
        /// Modes follow session progress, with Started the furthest state.
        /// </summary>
        New = 0,
        NotStarted = 1,
        Started = 2,
    }

    /// <summary>
    /// Which items a mail scan returns.
    /// </summary>
    public enum MailScanType
    {
        AllItems = 0,
        ModifiedItems = 1,
    }
}
