/*
 * Counts how messages under each of one account's manual classification policy folders are tagged.
 * Policies for all selected mailboxes are loaded once into a static map that every instance and
 * thread shares. Execute copies the account's policies into one CountClassifiedMailPolicyResult
 * each and matches folders to policies by path prefix. Each message is then sorted as tagged with
 * the policy's version, tagged with another version, or not tagged. Result wraps the per-policy
 * list in a CountClassifiedMailResult.
 */
using System;
using System.Collections.Generic;
using TELLERA.Components;
using TELLERA.Components.Replication;
using TELLERA.Components.Utils;
using TELLERA.Components.Synchronization.Mailbox;
using TELLERA.Datacenter.Legacy.MessageService;
using TELLERA.Harvester.HarvesterCore.MessageMatch;

namespace TELLERA.StorageManagementUtil 
{
    public class CountClassifiedMail : BaseMailboxReport
    {
        /// <summary>
        /// The date range spans every DateTime value, so the date never excludes a message.
        /// </summary>
        private MailMessageFilter _allMailFilter = new MailMessageFilter(new Range<DateTime>(DateTime.MinValue, DateTime.MaxValue), 0, int.MaxValue, false, false);
        /// <summary>
        /// Keyed by account system ID. LoadPolicies fills it once, and every later instance reads
        /// it.
        /// </summary>
        private static Dictionary<string, ManualClassificationPolicyResponse[]> _classificationPolicies = new Dictionary<string, ManualClassificationPolicyResponse[]>();
        private List<CountClassifiedMailPolicyResult> _result = new List<CountClassifiedMailPolicyResult>();
        private static bool _policiesLoaded = false;

        public override void Execute()
        {
            LoadClassificationPolicies();

            // _result is empty when the account has no policies; Result then prints that the user
            // had no classification policies.
            if (_result.Count == 0)
                return;

            foreach (var folder in _folders)
            {
                var policies = GetClassificationPolicies(folder);
                // Folders that fall under no policy are never opened.
                if (policies.Count == 0)
                    continue;

                var messageFolder = Folder.CreateUniqueIdFolder(folder.EntryId);

                foreach (var msg in _mailboxSession.GetMessages(messageFolder, _allMailFilter))
                {
                    // There is no catch here, so an exception from one message ends Execute and
                    // reaches the caller after the message is disposed.
                    try
                    {
                        var tMsg = (IMailMessageTaggable)msg.GetService(typeof(IMailMessageTaggable));
                        // A message in nested policy folders is counted once under each policy
                        // that matches.
                        foreach (var policy in policies)
                        {
                            if (tMsg.TagStatus != TagStatus.TAGGED)
                            {
                                policy.NotTaggedMessages.Add(tMsg.CalculateHash());
                                continue;
                            }

                            bool isInTagList = false;
                            foreach (TagInfo tag in tMsg.TagList)
                            {
                                // Only the first tag with the policy's tag name is checked. Its
                                // version decides between an old-version entry and TaggedCount.
                                if (tag.tag == policy.Policy.tag)
                                {
                                    isInTagList = true;
                                    if (tag.version != policy.Policy.version)
                                        policy.OldVersionMessages.Add(tMsg.CalculateHash());
                                    else
                                        policy.TaggedCount++;
                                    break;
                                }
                            }

                            if (!isInTagList)
                            {
                                policy.NotTaggedMessages.Add(tMsg.CalculateHash());
                                continue;
                            }
                        }
                    }
                    finally
                    {
                        msg.Dispose();
                    }
                }
            }
        }

        override public object Result
        {
            get
            {
                return new CountClassifiedMailResult(_result);
            }
        }

        private void LoadClassificationPolicies()
        {
            // This check runs without the lock so that later calls skip it. LoadPolicies checks
            // again under the lock, so only the first caller loads.
            if (!_policiesLoaded)
                LoadPolicies();

            if (_classificationPolicies.ContainsKey(_userAccountSystemID))
            {
                foreach (var policy in _classificationPolicies[_userAccountSystemID])
                {
                    var item = new CountClassifiedMailPolicyResult();
                    item.Policy = policy;
                    _result.Add(item);
                }
            }
        }

        private List<CountClassifiedMailPolicyResult> GetClassificationPolicies(MapiFolderInfo folder)
        {
            var matchingPolicies = new List<CountClassifiedMailPolicyResult>();
            // Adding a trailing backslash to both paths makes the prefix match whole folder names:
            // policy folder a\b matches a\b and a\b\c but not a\bc.
            var folderPath = folder.FolderPath.ToLowerInvariant() + "\\";
            foreach (var result in _result)
            {
                string policyFolder = result.Policy.GetFolder() + "\\";
                if (folderPath.StartsWith(policyFolder))
                    matchingPolicies.Add(result);
            }

            return matchingPolicies;
        }

        protected static void LoadPolicies()
        {
            lock (_classificationPolicies)
            {
                if (_policiesLoaded)
                    return;

                VaultBoxParameters vaultBoxConfig = VaultBoxParameters.LoadVaultBoxConfigurationData();
                StoreDriverParameters.LoadStoreDriverConfigurationData();
                var msgFinder = new MessageFinder(ComponentContext.newInstance(), vaultBoxConfig.VBRegistration);

                foreach (var msg in msgFinder.MsgComponent.GetManualClassificationPolicies())
                {
                    // Only policies of selected mailboxes are kept. A second entry with the same
                    // system ID makes Add throw before _policiesLoaded is set.
                    if (StorageManagementUtilApp.Options.SelectedMailboxes.Contains(msg.systemID))
                        _classificationPolicies.Add(msg.systemID, msg.policies);
                }

                _policiesLoaded = true;
            }
        }
    }
}
