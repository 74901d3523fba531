namespace TELLERA.Datacenter.Legacy.MessageService
{
    public partial class ManualClassificationPolicyResponse
    {
        /// <summary>
        /// The policy's folder path as mail folder paths are compared with it: lower case, without a
        /// trailing separator.
        /// </summary>
        public string GetFolder()
        {
            return (folder ?? string.Empty).TrimEnd('\\', '/').ToLowerInvariant();
        }
    }
}
