/*
 * Prints the totals from CountMail, choosing its lines from the Options flags as they stand when
 * ToString runs. With both flags set a blank line separates the two totals; with neither set it
 * returns an empty string.
 */
using System.Text;

namespace TELLERA.StorageManagementUtil 
{
    public class CountMailResult 
    {
        public int MailCount { get; set; }
        public int StubbedCount { get; set; }
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            if (StorageManagementUtilApp.Options.CountAllMail)
            {
                sb.AppendFormat("Total message count: {0}", MailCount);
                sb.AppendLine();
                if (StorageManagementUtilApp.Options.CountStubbedMail)
                    sb.AppendLine();
            }
            if (StorageManagementUtilApp.Options.CountStubbedMail)
            {
                sb.AppendFormat("Total stored message count: {0}", StubbedCount);
                sb.AppendLine();
            }

            return sb.ToString();
        }
    }
}
