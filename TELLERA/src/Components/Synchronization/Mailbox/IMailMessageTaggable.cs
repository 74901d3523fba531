namespace TELLERA.Components.Synchronization.Mailbox
{
    using System.Collections.Generic;

    /// <summary>
    /// A mail message that can be tagged.
    /// </summary>
    public interface IMailMessageTaggable : IMailMessage
    {
        /// <summary>
        /// Returns the resulting TagStatus, where SUBMITTED is a state separate from TAGGED.
        /// </summary>
        TagStatus TagMessage(TagInfo tag);
        TagStatus TagStatus { get; }
        IList<TagInfo> TagList { get; }
        string Tag { get; }
        UntagResult UntagMessage();
    }
}
