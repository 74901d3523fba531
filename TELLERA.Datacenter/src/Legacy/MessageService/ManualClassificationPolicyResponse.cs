namespace TELLERA.Datacenter.Legacy.MessageService
{
    public partial class ManualClassificationPolicyResponse
    {
        /// <summary>
        /// The policy's folder path as mail folder paths (\Inbox\Keep) are compared with it: lower case,
        /// from the mailbox root, without a trailing separator.
        /// </summary>
        public string GetFolder()
        {
            return "\\" + (folder ?? string.Empty).Trim('\\', '/').Replace('/', '\\').ToLowerInvariant();
        }
    }
}
