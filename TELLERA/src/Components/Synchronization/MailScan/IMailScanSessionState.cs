namespace TELLERA.Components.Synchronization.MailScan
{
    /// <summary>
    /// The saved state of a mail scan session, handed back to LoadSessionState to resume the scan.
    /// </summary>
    public interface IMailScanSessionState
    {
    }
}
