/*
 * Carries an archiving configuration as public fields and renders it as tab-indented lines, each
 * ending in CRLF.
 */
using System.Text;
using TELLERA.Powershell;

namespace TELLERA.Powershell.Lync
{
    public class LyncArchivingConfigurationInfo : BaseCmdletResult
    {
        public string Identity;
        /// <summary>
        /// This is kept as raw text; LyncPowershellHelper.GetEnableArchivingEnum maps such a value
        /// to EnableArchivingEnum.
        /// </summary>
        public string EnableArchiving;
        public uint CachePurgingInterval;
        public uint KeepArchivingDataForDays;
        public bool EnablePurging;
        public bool PurgeExportedArchivesOnly;
        public bool ArchiveDuplicateMessages;
        public bool EnableExchangeArchiving;
        public bool BlockOnArchiveFailure;

        /// <summary>
        /// The output starts with a line break and lists the fields in a fixed order that differs
        /// from their declaration, with EnableExchangeArchiving third. For Identity "Global", the
        /// output begins "\r\n\tIdentity: Global\r\n\tEnableArchiving: ". Booleans print as True or
        /// False, numbers as decimal digits, and a null string prints nothing after the colon.
        /// </summary>
        public override string ToString()
        {
            var str = new StringBuilder();
            str.Append("\r\n\tIdentity: " + Identity + "\r\n");
            str.Append("\tEnableArchiving: " + EnableArchiving + "\r\n");
            str.Append("\tEnableExchangeArchiving: " + EnableExchangeArchiving + "\r\n");
            str.Append("\tCachePurgingInterval: " + CachePurgingInterval + "\r\n");
            str.Append("\tKeepArchivingDataForDays: " + KeepArchivingDataForDays + "\r\n");
            str.Append("\tEnablePurging: " + EnablePurging + "\r\n");
            str.Append("\tPurgeExportedArchivesOnly: " + PurgeExportedArchivesOnly + "\r\n");
            str.Append("\tArchiveDuplicateMessages: " + ArchiveDuplicateMessages + "\r\n");
            str.Append("\tBlockOnArchiveFailure: " + BlockOnArchiveFailure + "\r\n");
            return str.ToString();
        }
    }
}
