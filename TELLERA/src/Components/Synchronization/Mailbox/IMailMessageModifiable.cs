namespace TELLERA.Components.Synchronization.Mailbox
{
    using System.Collections;

    /// <summary>
    /// A mail message whose BCC list can be changed.
    /// </summary>
    public interface IMailMessageModifiable : IMailMessage
    {
        /// <summary>
        /// Changing BCC is the only modification this interface allows.
        /// </summary>
        void setBCC(IList bccList);
    }
}
