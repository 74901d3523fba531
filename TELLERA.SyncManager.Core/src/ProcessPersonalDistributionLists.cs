using System;
using System.Collections;
using System.Collections.Generic;
using log4net;
using TELLERA.Components.Synchronization.Directory;
using TELLERA.Components.Synchronization;
using TELLERA.Components.Database;
using TELLERA.Utils.Mail;

namespace TELLERA.SyncManager.Core
{
    /// <summary>
    /// Expands personal mailing lists into flat member sets and diffs each one against the copy
    /// stored by the previous run.
    /// </summary>
    public class ProcessPersonalDistributionLists
    {
        private TaskDesc m_taskDesc;
        private ITaskStatus m_status;
        private ILog m_logger = LogManager.GetLogger(typeof(ProcessPersonalDistributionLists));
       
        private Rfc822AddressParser m_emailParser = new Rfc822AddressParser();

        #region Constructor
        public ProcessPersonalDistributionLists(TaskDesc taskDesc, ITaskStatus status)
        {
            m_status = status;
            m_taskDesc = taskDesc;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// A failed database check is only logged; processing still goes on, so lookups may then
        /// find no users or lists.
        /// </summary>
        public ArrayList Process(IList personalDLists, DateTime lastSyncTime)
        {
            if (!PDLDirectoryDB.Instance.TestDatabase() || !PDLFullyExpandedDListDB.Instance.TestDatabase())
            {
                m_logger.Error("Directory database or fully expanded dlist database is null. Cannot complete personal mailing list synchronization.");
            }

            return ProcessPDLS(personalDLists, lastSyncTime);
        }
        #endregion

        #region Private Methods

        private ArrayList ProcessPDLS(IList personalDLists, DateTime lastSyncTime)
        {
            ArrayList output = new ArrayList(personalDLists.Count);
            int count = 0;

            // Map from DN to list so nested personal lists can be expanded from the same batch; a
            // duplicate DN keeps the last list given.
            Hashtable hashtableDLS = new Hashtable(personalDLists.Count);
            foreach (DistributionList pdl in personalDLists)
            {
                hashtableDLS[pdl.DistinguishedName] = pdl;
            }

            // Lists are handled in input order and each one yields exactly one entry in the
            // returned array, so an empty input returns an empty array.
            foreach (DistributionList dlist in personalDLists)
            {
                // |--- Expand entire Distribution List
                Hashtable members = new Hashtable(dlist.MemberCount * 2 + 1);
                // The visited set is fresh for each top-level list, so a nested list shared by two
                // parents is expanded once for each parent.
                Hashtable ignoreGroups = new Hashtable();


                m_status.Text = "Processing personal mailing list " + dlist.DisplayName;
                m_logger.Debug("Starting to expand personal mailing list " + dlist.DisplayName);
                // In order to properly expand a personal distribution list pass it the entire array of 
                // pdl's and a map from DN -> DList objects
                GetDLMembers(dlist, members, ignoreGroups, hashtableDLS);

                ProviderDistributionList pdlist = new ProviderDistributionList(dlist);
                pdlist.DList.Type = DListDataType.PDL;
                pdlist.DList.ReplaceMembers(members.Values);

                // Marked modified only when strictly newer than the last sync; an equal timestamp
                // counts as unchanged.
                if (pdlist.DList.LastModifiedTime > lastSyncTime)
                {
                    pdlist.HasBeenModified = true;
                }

                m_logger.Debug("Finished expanding mailing list " + dlist.DisplayName);

                if (m_logger.IsDebugEnabled)
                {
                    pdlist.DList.Print();
                }

                // |--- Calculate diff
                ProviderDistributionList fdlist = CreateSendingDistributionList(pdlist);

                if (m_logger.IsDebugEnabled)
                {
                    fdlist.PrintDiffInformation();
                }

                output.Add(fdlist);
                ++count;
            }


            // The status text is only replaced when at least one list was processed.
            if (count > 0)
            {
                m_status.Text = String.Format("Processed {0} personal mailing lists.", count);
            }

            return output;
        }


        /// <summary>
        /// The stored copy is read before the new expansion is saved, so the diff compares against
        /// the previous run and not against itself.
        /// </summary>
        private ProviderDistributionList CreateSendingDistributionList(ProviderDistributionList syncedList)
        {

            ProviderDistributionList storedList = new ProviderDistributionList(GetFullyExpandedPersonalDList(syncedList.DList.DistinguishedName));
            SaveFullyExpandedPersonalDList(syncedList.DList);

            // With no stored copy the full member set is returned as-is and isDiff stays unset, so
            // the list goes out whole as a new list.
            if (syncedList == null || storedList.DList == null)
            {
                // |--- Add new distribution list
                return syncedList;
            }
            else
            {
                DiffDistributionLists(syncedList, storedList);
                return syncedList;
            }
        }

        /// <summary>
        /// Merge walk over two key-sorted member tables; it is only correct if both FullMembers
        /// enumerate keys in ascending CurrentCulture order, and otherwise it reports spurious adds
        /// and deletes.
        /// </summary>
        private void DiffDistributionLists(ProviderDistributionList syncedList, ProviderDistributionList storedList)
        {
            // |--- Diff
            m_logger.Debug("Starting diff of mailing list " + syncedList.DList.DisplayName);

            System.Collections.IDictionaryEnumerator dEnum = storedList.FullMembers.GetEnumerator();
            System.Collections.IDictionaryEnumerator sEnum = syncedList.FullMembers.GetEnumerator();
            bool dListHasMore = dEnum.MoveNext();
            bool syncListHasMore = sEnum.MoveNext();

            while (dListHasMore || syncListHasMore)
            {
                // |--- Sent dlist is null, so all synced dlist members need added
                if (!dListHasMore && syncListHasMore)
                {
                    // Stored members are exhausted, so every remaining synced member is an
                    // addition.
                    syncedList.AddMembers.Add(sEnum.Key, sEnum.Value);
                    syncListHasMore = sEnum.MoveNext();
                }
                // |--- Current dlist is null, so all sent dlist members need deleted
                else if (dListHasMore && !syncListHasMore)
                {
                    // Synced members are exhausted, so every remaining stored member is a
                    // deletion.
                    syncedList.DeletedMembers.Add(dEnum.Key, dEnum.Value);
                    dListHasMore = dEnum.MoveNext();
                }
                // |------ Add Operations
                // |--- User was added to distribution list
                else if (String.Compare((string)dEnum.Key, (string)sEnum.Key, StringComparison.CurrentCulture) > 0)
                {
                    syncedList.AddMembers.Add(sEnum.Key, sEnum.Value);
                    syncListHasMore = sEnum.MoveNext();
                }
                // |------ Delete Operations
                // |--- User was removed from distribution list
                else if (String.Compare((string)dEnum.Key, (string)sEnum.Key, StringComparison.CurrentCulture) < 0)
                {
                    syncedList.DeletedMembers.Add(dEnum.Key, dEnum.Value);
                    dListHasMore = dEnum.MoveNext();
                }
                //  |--- Same user in both lists, compare attributes
                else if (String.Compare((string)dEnum.Key, (string)sEnum.Key, StringComparison.CurrentCulture) == 0) // If both strings are equal we know that they are at the same point in the list
                {
                    // Check for a mismatch in email address, display name, or membertype
                    if (!CompareDistributionListMembers((DistributionListMember)dEnum.Value, (DistributionListMember)sEnum.Value))
                    {
                        // A changed member is sent as a delete followed by an add under the same
                        // key rather than as an update.
                        syncedList.DeletedMembers.Add(dEnum.Key, dEnum.Value);
                        syncedList.AddMembers.Add(sEnum.Key, sEnum.Value);
                    }

                    syncListHasMore = sEnum.MoveNext();
                    dListHasMore = dEnum.MoveNext();
                }
            }

            // |--- Reset middle to make sure we don't send it
            syncedList.FullMembers = null;
            // FullMembers is cleared, so only AddMembers and DeletedMembers remain for the
            // receiver.
            syncedList.isDiff = true;
            // |--- Diff
            m_logger.Debug("Finished diff of mailing list " + syncedList.DList.DisplayName);
        }

        /// <summary>
        /// Compares the two given DistributionListMember objects to check if they are different.
        /// Checks Display name email address and typeof object.
        /// </summary>
        /// <param name="one"></param>
        /// <param name="two"></param>
        /// <returns></returns>
        private bool CompareDistributionListMembers(DistributionListMember one, DistributionListMember two)
        {
            if (one == null && two == null)
            {
                return true;
            }

            if (one == null || two == null)
            {
                return false;
            }

            return string.Equals(one.DisplayName, two.DisplayName)
                && string.Equals(one.EmailAddress, two.EmailAddress)
                && one.MemberType == two.MemberType;
        }

        private void SaveFullyExpandedPersonalDList(DistributionList dlist)
        {
            // A failed save is only logged, so the next run diffs against the older stored copy.
            if (!FullyExpandedPersonalDListDB.Instance.SaveData(dlist))
            {
                m_logger.Error(String.Format("Error saving fully expanded personal mailing list {0}", dlist.DistinguishedName));
            }
        }
        /// <summary>
        /// This assumes the database object has already been set because right now we use the normal sync for persional distribution lists and just expand the lists
        /// </summary>
        /// <param name="distinguishedName"></param>
        /// <returns></returns>
        private DistributionList GetFullyExpandedPersonalDList(string distinguishedName)
        {
            return FullyExpandedPersonalDListDB.Instance.GetDatabaseObject(distinguishedName);
        }
        /// <summary>
        /// Gets the completely filled in DistributionListMembers for a distribution list.  This function handles all the cases where existing objects aren't up to date.
        /// </summary>
        /// <param name="pdlist"></param>
        /// <param name="expandedMembers"></param>
        /// <param name="processedGroups"></param>
        private void GetDLMembers(DistributionList pdlist, Hashtable expandedMembers, Hashtable processedGroups, Hashtable pdlMap)
        {
            processedGroups[pdlist.DistinguishedName] = pdlist.DistinguishedName;
            foreach (string key in pdlist.FullMembers.GetKeyList())
            {
                DistributionListMember member = (DistributionListMember)pdlist.FullMembers[key];
                object reference = null;

                if (member.MemberType == DListDataType.GROUP)
                {
                    // Nested Exchange lists are kept as single members and are not expanded.
                    expandedMembers[member.DistinguishedName] = member;
                    continue;
                }
                else if (member.MemberType == DListDataType.PDL)
                {
                    // We have already processed this distribution list we don't need to process it again
                    if (processedGroups.ContainsKey(member.DistinguishedName))
                    {
                        // We have already processed this distribution list! Quit trying, because you could have a recursive loop like this
                        // A > B > C > A
                    }
                    else
                    {
                        //We have not processed this distribution list, getch its members,
                        // |--- Personal DList inside
                        DistributionList pDlist = (DistributionList)pdlMap[member.DistinguishedName];
                        // A personal list not found in this batch is only logged and contributes
                        // no members.
                        if (pDlist != null)
                        {
                            GetDLMembers(pDlist, expandedMembers, processedGroups, pdlMap);
                            continue;
                        }
                        else
                        {
                            m_logger.Debug(String.Format("Personal DList for DN [{0}] not contained in array.", member.DistinguishedName));
                        }
                    }

                    continue;

                }
                else if ((reference = isUser(member.DistinguishedName)) != null) // |--- User inside
                {

                    DirectoryUser user = (DirectoryUser)reference;

                    //Check if we already have the exact reference we need
                    if (!expandedMembers.ContainsKey(member.DistinguishedName))
                    {
                        // The first entry for a DN wins, and the email is lower-cased so the diff
                        // is not affected by address case.
                        expandedMembers[member.DistinguishedName] = new DistributionListMember(user.DistinguishedName, user.EmailAddress.ToLower(), user.Type);
                    }

                    continue;
                }
                else if ((reference = isFullyExpandedDList(member.DistinguishedName)) != null) // Nested Distribution List
                {
                    DistributionList tdlist = (DistributionList)reference;
                    // tdlist keeps the original pointer so its DN can still be logged after dlist
                    // is replaced by the lookup result.
                    DistributionList dlist = (DistributionList)reference;

                    // If we have a nested pointer
                    if (dlist.Type == DListDataType.POINTER)
                    {
                        // Find the distribution list
                        dlist = isFullyExpandedDList(dlist.LegacyExchangeDN);

                        if (dlist != null)
                        {
                            // If we don't have the pointer already add it
                            if (!expandedMembers.ContainsKey(dlist.DistinguishedName))
                            {
                                // Add the dlist so we don't process it again
                                processedGroups[dlist.DistinguishedName] = dlist.DistinguishedName;

                                // Assumes the resolved list has at least one email address; the
                                // first one is used as its address.
                                expandedMembers[dlist.DistinguishedName] = new DistributionListMember(dlist.DistinguishedName, dlist.DisplayName, (string)dlist.EmailAddresses[0], DListDataType.GROUP);
                            }
                        }
                        else
                        {
                            m_logger.Error(String.Format("Pointer to a Distribution List [{0}] did not return distribution list.", tdlist.LegacyExchangeDN));
                        }
                    }
                    else if (!expandedMembers.ContainsKey(dlist.DistinguishedName))
                    {
                        processedGroups[dlist.DistinguishedName] = dlist.DistinguishedName;
                        expandedMembers[dlist.DistinguishedName] = new DistributionListMember(dlist.DistinguishedName, dlist.DisplayName, (string)dlist.EmailAddresses[0], DListDataType.GROUP);
                    }
                    continue;
                }
                else if ((reference = isEmail(member.DistinguishedName)) != null) // |--- External email address
                {
                    // The address is lower-cased and used both as the member name and as the
                    // email.
                    string email = ((string)reference).ToLower();
                    expandedMembers[member.DistinguishedName] = new DistributionListMember(email, email, DListDataType.EXTERNAL);
                    continue;
                }
                else
                {
                    m_logger.Debug(String.Format("Could not find reference for DN [{0}]", member.DistinguishedName));
                    continue;
                }
            }
        }
        public DistributionList isFullyExpandedDList(string dn)
        {
            DistributionList dlist = PDLFullyExpandedDListDB.Instance.GetDatabaseObject(dn);

            if (dlist == null)
            {
                return null;
            }
            else
            {
                return dlist;
            }
        }

        public DirectoryUser isUser(string dn)
        {
            DirectoryUser duser = PDLDirectoryDB.Instance.GetDatabaseObject(dn);

            if (duser != null)
            {
                return duser;
            }
            else
            {
                return null;
            }
            
        }
        public string isEmail(string email)
        {
            if (m_emailParser.Parse(email))
            {
                return email;
            }
            else
            {
                return null;
            }
        }
        #endregion
    }
}
