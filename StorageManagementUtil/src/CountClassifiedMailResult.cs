/*
 * Turns CountClassifiedMail's per-policy tallies into text, one block per policy. Each block gives
 * the tagged count, then each count of old-version and untagged messages followed by the hash of
 * each such message.
 */
using System.Text;
using System.Collections.Generic;

namespace TELLERA.StorageManagementUtil
{
    public class CountClassifiedMailResult 
    {
        public CountClassifiedMailResult(List<CountClassifiedMailPolicyResult> results)
        {
            // Keeps the list it is given, not a copy.
            Results = results;
        }

        public List<CountClassifiedMailPolicyResult> Results { get; private set; }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            // The list is empty only when the account had no classification policies, because
            // Execute adds one entry per policy before it reads any mail.
            if (Results.Count == 0)
            {
                sb.AppendLine("User had no classification policies");
            }
            else
            {
                // Blocks follow the order in which the account's policies were loaded.
                foreach (var result in Results)
                {
                    sb.AppendFormat("User Classification Policy Folder: {0}", result.Policy.folder);
                    sb.AppendLine();
                    sb.AppendFormat("Total tagged messages: {0}", result.TaggedCount);
                    sb.AppendLine();
                    sb.AppendFormat("Total messages tagged with the wrong version: {0}", result.OldVersionMessages.Count);
                    sb.AppendLine();
                    // The heading and hash lines appear only for a nonzero count; a zero count
                    // prints just the total line.
                    if (result.OldVersionMessages.Count > 0)
                    {
                        sb.AppendLine("Eligible messages that are tagged with the wrong version: ");
                        foreach (var msg in result.OldVersionMessages)
                        {
                            sb.AppendLine("    " + msg.ToString());
                        }
                    }
                    sb.AppendFormat("Total messages not tagged: {0}", result.NotTaggedMessages.Count);
                    sb.AppendLine();
                    if (result.NotTaggedMessages.Count > 0)
                    {
                        sb.AppendLine("Eligible messages that are not tagged: ");
                        foreach (var msg in result.NotTaggedMessages)
                        {
                            sb.AppendLine("    " + msg.ToString());
                        }
                    }
                }
            }

            return sb.ToString();
        }
    }
}
