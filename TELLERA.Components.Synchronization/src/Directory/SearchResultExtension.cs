using log4net;
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System.Security.Principal;
using TELLERA.Components.ActiveDirectory;
using TELLERA.Components.Synchronization.Directory.Exchange;

namespace TELLERA.Components.Synchronization.Directory
{
    /// <summary>
    /// Exchange specific extension methods for the <see cref="SearchResult"/> class.  
    /// </summary>
    public static class SearchResultExtension
    {
        /// <summary>
        /// Convenience method for quicking getting the display name for a search result. 
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        public static string GetDisplayName(this SearchResult result)
        {
            return GeneralADHelper.ReadSingleValuedPropAsString(result, "displayName");
        }

        /// <summary>
        /// For linked mailboxes, determines if the link is valid, and if so, returns the master account.
        /// Returns null if the master is not valid or does not exist.  
        /// The link might be invalid because we don't have rights to read the master account's properties because of one-way trusts
        /// or hierarchy
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        public static UserPrincipal GetValidLinkedMasterAccount(this SearchResult result)
        {
            SecurityIdentifier sid = GetValidLinkedMasterAccountSid(result);
            if (sid == null) return null;

            try
            {
                return GeneralADHelper.LookupUserFromSid(sid);
            }
            catch (Exception ex)
            {
                m_logger.Warn(
                    "Error looking up the master account information, " +
                    "possibly because of a trust configuration or permissions, returning null",
                     ex);
                return null;
            }
        }

        /// <summary>
        /// For linked mailboxes, determines if the link is valid, and if so, returns the security
        /// identifier for the master account.   Returns null if the master is not valid.  
        /// </summary>
        /// <param name="result"></param>
        /// <returns>The security identifier of the master account, or null if there is no valid linking information.</returns>
        public static SecurityIdentifier GetValidLinkedMasterAccountSid(this SearchResult result)
        {
            string displayName;
            try
            {
                displayName = GetDisplayName(result);
            }
            catch
            {
                displayName = "Error getting display name";
            }

            try
            {
                // The AD user object's security identifier (SID)
                ResultPropertyValueCollection components = result.Properties["objectSid"];

                // get the sid of the master account.  if it's missing, it's not linked
                SecurityIdentifier masterAccountSid = GetMasterAccountSid(result);
                if (masterAccountSid == null)  return null;
            
                if (masterAccountSid.IsWellKnown(WellKnownSidType.SelfSid))
                {
                    // this means the link is broken; it links to 'Self'
                    return null;
                }

                SecurityIdentifier userSid = new SecurityIdentifier((byte[])(components[0]), 0);
                // figure out if the two match.... Self is matched.                     
                if (masterAccountSid.CompareTo(userSid) != 0)
                {
                    // the security identifies for the user and master account are not equal
                    return masterAccountSid;
                }
            }
            catch (Exception e)
            {
                // this is a significant problem - we want to capture it, otherwise we could be
                // running a directory sync into the wrong domain/credentials combination
                string messageString = string.Format("Error looking up the master account SID for '{0}'", displayName);
                m_logger.Error(messageString, e);
            }
            return null;
        }

        /// <summary>
        /// Attempts to determine the master account to whom this mailbox is linked.
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        public static SecurityIdentifier GetMasterAccountSid(this SearchResult result)
        {
            string displayName;
            try
            {
                displayName = GetDisplayName(result);
            }
            catch
            {
                displayName = "Error getting display name";
            }


            try
            {
                ResultPropertyValueCollection components = result.Properties["msExchMasterAccountSid"];

                bool mayBeLinkedResult = (components != null)
                    && (components.Count > 0) && (components[0] != null);

                if (!mayBeLinkedResult)
                {
                    // return null, indicating that there is no work to be done.
                    return null;
                }

                return new SecurityIdentifier((byte[])(components[0]), 0);

            }
            catch(Exception e)
            {
                string messageString =
                    string.Format("Unable to determine the msExchMasterAccoundSid for '{0}'", displayName);
                m_logger.Error(messageString, e);

                return null;
            }
        }


        /// <summary>
        /// Retrieve a list of all other email addresses for a specific user.
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        public static List<string> GetOtherEmailAddresses(this SearchResult result)
        {
            List<string> emailAddresses = new List<string>();

            // get othermailbox. the proxyaddresses contain all of the addresses.
            ResultPropertyValueCollection components = result.Properties["othermailbox"];
            if (components != null)
            {
                foreach (string rawResult in components)
                {
                    if (rawResult.ToLower().StartsWith("smtp$") ||
                        rawResult.ToLower().StartsWith("smtp:"))
                    {
                        string smtpAddress = rawResult.Substring(5).Trim().ToLower();
                        
                        // check for a space.  spaces in the middle of an email address is a sure 
                        // fire way to f the system up, because GW doesn't escape the space
                        // character.
                        if (smtpAddress.Contains(" "))
                        {
                            m_logger.DebugFormat(
                                "User {0} has an email address <{1}> which contains a space, skipping this address",
                                result.GetDisplayName(), smtpAddress);
                            continue;
                        }

                        emailAddresses.Add(smtpAddress);
                    }
                }
            }

            return emailAddresses;
        }

        /// <summary>
        /// Determine the primary email address for this user.
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        public static string GetPrimaryEmailAddress(this SearchResult result)
        {            
            ResultPropertyValueCollection components = result.Properties["mail"];

            if (components == null || components.Count == 0)
            {
                m_logger.DebugFormat("The primary email address for user {0} does not have a primary email address", result.GetDisplayName());
                return null;
            }

            string primaryEmailAddress = (string) components[0];
            primaryEmailAddress = primaryEmailAddress.ToLower().Trim();
            
            // check for a space.  spaces in the middle of an email address is a sure fire way to f the system up, because GW doesn't escape the space character
            if (primaryEmailAddress.Contains(" "))
            {
                m_logger.DebugFormat("The primary email address contains a space. Primary email address: {0}",
                    primaryEmailAddress);
                return null;
            }

            return primaryEmailAddress;
        }

        /// <summary>
        /// Determines if the object has a master account SID
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        public static bool HasMasterAccountSid(this SearchResult result)
        {
            return GetMasterAccountSid(result) != null;
        }

        /// <summary>
        /// Determines if this object might be a valid linked account.  Note that this only
        /// gets R-only properties and can't tell if the direct link to the linked account works.
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        public static bool HasValidLinkedMasterAccountSid(this SearchResult result)
        {
            return GetValidLinkedMasterAccountSid(result) != null;
        }

        /// <summary>
        /// Determines if an account is hidden from the global address list.  
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        public static bool IsAccountHidden(this SearchResult result)
        {
            try
            {
                ResultPropertyValueCollection components = result.Properties["msExchHideFromAddressLists"];
                return ((components != null) && (components.Count > 0) && Convert.ToBoolean(components[0]));
            }
            catch (Exception)
            {
                m_logger.Debug("Exception determining if account is hidden, defaulting to false");
            }

            return false;
        }

        /// <summary>
        /// Determines if the AD search result represents a contact object.  Contacts are by definition not connected to 
        /// Exchange.
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        public static bool IsContactObject(this SearchResult result)
        {
            ResultPropertyValueCollection components = result.Properties["objectClass"];

            if (components != null)
            {
                foreach (string rawResult in components)
                {
                    if (rawResult.ToLower().StartsWith("contact")) return true;
                }
            }


            return false;
        }
        /// <summary> 
        /// Determines if the object is an office365 object. Office365 users/groups have an msExchRemoteRecipientType.
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        public static bool IsOffice365Object(this SearchResult result)
        {
            try
            {
                ResultPropertyValueCollection components = result.Properties["msExchRemoteRecipientType"];
                if (components != null && components.Count > 0)
                {
                    return true;
                }
            }
            catch { }

            return false;
        }

        /// <summary>
        /// Indication if search result is Exchange's Public Folder mailbox.
        /// </summary>
        /// <param name="searchResult">The search result.</param>
        /// <returns>true if public folder mailbox, otherwise false.</returns>
        public static bool IsPublicFolderMailbox(this SearchResult searchResult)
        {
            if (null == searchResult)
                return false;
            try
            {
                var recipientType = GeneralADHelper.ReadSingleValuedLongPropAsLong(
                    searchResult, "msExchRecipientTypeDetails");
                if (recipientType == MailboxRecipientTypeDetails.PublicFolderMailbox)
                    return true;
            }
            catch 
            {
            }
            return false;
        }

        /// <summary>
        /// Determines if the account is a system mailbox 
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        public static bool IsSystemMailbox(this SearchResult result)
        {
            string primaryEmailAddress = GetPrimaryEmailAddress(result);
            return MailboxIdentity.IsSystemMailbox(primaryEmailAddress);
        }

        /// <summary>
        /// Load all the proxyaddresses from AD 
        /// </summary>
        /// <param name="result"></param>
        /// <param name="account"></param>
        public static void SetProxyAddresses(this SearchResult result, UserAccount account)
        {
            // get proxyaddresses - this gives us all the SMTP addresses, and also the X400 addresses.
            ResultPropertyValueCollection components = result.Properties["proxyaddresses"];

            if (components != null)
            {
                foreach (string rawResult in components)
                {
                    // the protection when adding these to the usAccount.EMailAddresses needs to occur
                    // in user iteration loop because this applies to the core DirectorySync and won't be
                    // applied to the DLIST UserAccount instances.

                    if (rawResult.ToLower().StartsWith("smtp$"))
                    {
                        account.EmailAddresses.Add(rawResult.Substring(5).ToLower());
                    }
                    else if (rawResult.ToLower().StartsWith("smtp:"))
                    {
                        account.EmailAddresses.Add(rawResult.Substring(5).ToLower());
                    }
                    else if (rawResult.StartsWith("X400"))
                    {
                        account.X400Addresses.Add(rawResult.Substring(5).ToLower());
                    }
                }
            }
        }

        /// <summary>
        /// Convert a search result into a TELLERA user account.
        /// </summary>
        /// <param name="result"></param>
        /// <param name="syncDisabledMailboxes"></param>
        /// <param name="syncHiddenMailboxes"></param>
        /// <param name="syncPublicFolderMailboxAsCustomAccount"></param>
        /// <returns></returns>
        public static UserAccount ToTelleraUserAccount(this SearchResult result, bool syncDisabledMailboxes, bool syncHiddenMailboxes, bool syncPublicFolderMailboxAsCustomAccount)
        {
            return ToTelleraUserAccount(result, syncDisabledMailboxes, syncHiddenMailboxes, null, syncPublicFolderMailboxAsCustomAccount);
        }

        /// <summary>
        /// Convert a search result into a TELLERA user account, including any additional attributes requested.
        /// </summary>
        public static UserAccount ToTelleraUserAccount(this SearchResult result, bool syncDisabledMailboxes, bool syncHiddenMailboxes, string[] additionalAttributes, bool syncPublicFolderMailboxAsCustomAccount = false)
        {
            UserAccount account = new UserAccount();

            try
            {
                // get the basic properties. these are required, and will 
                // throw an error if they are not found
                account.DisplayName = GeneralADHelper.ReadSingleValuedPropAsString(result, "displayName");
                account.UserID = GeneralADHelper.ReadRequiredSingleValuedProp(result, "mailnickname").ToLowerInvariant();
                account.MailboxID = GeneralADHelper.ReadRequiredSingleValuedProp(result, "legacyexchangedn").ToLowerInvariant();
                account.SystemID = ExchangeProviderUtils.FormatSystemId(account.MailboxID);
                account.DistinguishedName = GeneralADHelper.ReadRequiredSingleValuedProp(result, "distinguishedname").ToLowerInvariant();
                account.UserName = GeneralADHelper.ReadSingleValuedPropAsString(result, "sAMAccountName");
                account.DomainName = GeneralADHelper.ConvertDnToDomainName(account.DistinguishedName);
                account.LegacyExchangeDN = GeneralADHelper.ReadSingleValuedPropAsString(result, "legacyexchangedn");

                account.LinkedMailbox = false;
                account.ShouldExecuteDirectorySync = true;
                account.ShouldSyncMailboxContents = true;

                m_logger.Debug(string.Format(
                    "Processing user with display name {0}. mboxid {1}. SystemId {2}. DomainName {3}",
                    account.DisplayName, account.MailboxID, account.SystemID, account.DomainName));


                // check to see if the account is disabled or not.  disabled accounts
                // are excluded from the addresslists
                try
                {
                    ResultPropertyValueCollection components = result.Properties["userAccountControl"];
                    account.DisabledAccount = (components != null)
                        && (components.Count > 0)
                        && ((Convert.ToInt32(components[0]) & (int)ADS_USER_FLAG_ENUM.ADS_UF_ACCOUNTDISABLE) != 0);
                }
                catch
                {
                    account.DisabledAccount = false;
                }

                if (account.DisabledAccount)
                {
                    // a disabled account may be a linked mailbox; look up its master account
                    UserPrincipal masterAccount = null;

                    try
                    {
                        masterAccount = GetValidLinkedMasterAccount(result);
                    }
                    catch (Exception e)
                    {
                        m_logger.Debug(
                            string.Format("There was an error looking up the master account for {0}", account.DisplayName), 
                            e);
                    }

                    if ((masterAccount != null) && (masterAccount.Enabled !=null) && masterAccount.Enabled.Value)
                    {
                        // specification is, we synchronize our own domain to our domain, and user to user
                        account.DomainName = GeneralADHelper.ConvertDnToDomainName(masterAccount.DistinguishedName);
                        account.UserName = masterAccount.SamAccountName;
                        account.LinkedMailbox = true;
                        account.MasterAccount = masterAccount;

                        account.DisabledAccount = false;
                        
                        m_logger.DebugFormat(
                            "Allowing directory and dlist sync for linked mailbox {0} with master account {1}",
                            account.DisplayName, masterAccount.ToString());
                        m_logger.DebugFormat(
                            "Setting Domain Name to {0} and UserName to {1}",
                            account.DomainName, account.UserName);
                        account.ShouldExecuteDirectorySync = true;
                    }
                    else
                    {
                        // The mailbox has a valid master account SID, but the master account
                        // itself could not be looked up - we allow the sync anyway, using the SID.
                        if ((masterAccount == null) && HasValidLinkedMasterAccountSid(result))
                        {
                            account.DomainName = SyncConstants.DefaultDomainWhenOnlyHaveSid;
                            account.UserName = GetValidLinkedMasterAccountSid(result).ToString();
                            account.LinkedMailbox = true;
                            account.MasterAccount = null;

                            account.DisabledAccount = false;

                            m_logger.WarnFormat(
                                "Allowing directory and dlist sync for linked mailbox {0}.  " +
                                "We could not determine the domain\\username though, likely because a one-way trust is in place.  " +
                                "It is possible that the account could actually be disabled and we won't know it.",
                                account.DisplayName);
                            m_logger.WarnFormat(
                                "Setting Domain Name to {0} and UserName to {1}",
                                account.DomainName, account.UserName);

                            account.ShouldExecuteDirectorySync = true;
                        }
                        else
                        {
                            // This is a "regular" user 
                            if (syncDisabledMailboxes)
                            {
                                m_logger.Debug(string.Format("Allow directory and dlist sync for disabled account {0}", account.DisplayName));
                                account.ShouldExecuteDirectorySync = true;

                                account.ShowInAddressList = false;
                            }
                            else
                            {
                                account.ShouldExecuteDirectorySync = false;
                                m_logger.DebugFormat("The account {0} is disabled, setting ShouldExecuteDirectorySync to false", account.DisplayName);
                            }
                        }
                    }
                }

                // SP1369768
                if (IsPublicFolderMailbox(result))
                {
                    if (!syncPublicFolderMailboxAsCustomAccount)
                        throw new ApplicationException(
                            string.Format(
                                "The account, {0}, is Public Folder Mailbox, No synchronization will occur.", 
                                account.DisplayName));
                }

                // check to see if the account has an email address.  if it doesn't have one, we don't sync the user
                string primaryEmailAddress = GetPrimaryEmailAddress(result);
                if (primaryEmailAddress == null)
                {
                    throw new ApplicationException(
                        string.Format(
                            "Skipping user {0} because they don't have a valid primary email address", 
                            account.DisplayName));
                }
                account.EmailAddresses.Add(primaryEmailAddress);
                
                // get the other email addresses from othermailbox
                account.EmailAddresses.AddRange(GetOtherEmailAddresses(result));

                // if any additional attributes were specified, add them
                if (additionalAttributes != null)
                {
                    foreach (string attribute in additionalAttributes)
                    {
                        string attributeValue = GeneralADHelper.ReadSingleValuedPropAsString(result, attribute);
                        account.AddAttribute(attribute, attributeValue);
                    }
                }

                account.HiddenMailbox = IsAccountHidden(result);

                account.SpecialMailbox = MailboxIdentity.IsSpecialMailbox(account.EmailAddresses);

                // finally, apply all the business rules for the sync for the account

                account.ShouldExecuteDirectorySync = account.ShouldExecuteDirectorySync
                    && (!account.DisabledAccount || syncDisabledMailboxes)
                    && (!account.HiddenMailbox || syncHiddenMailboxes)
                    && (!account.SpecialMailbox);

                account.ShouldSyncMailboxContents = account.ShouldExecuteDirectorySync;

                m_logger.DebugFormat("Setting ShouldSyncMailboxContents={0} because DisabledAccount={1}, SyncDisabledMailboxes={2}, HiddenMailbox={3}, SyncHiddenMailboxes={4}, ShouldExecuteDirectorySync={5}, IsSystemMailbox={6}",
                    account.ShouldSyncMailboxContents,
                    account.DisabledAccount, syncDisabledMailboxes,
                    account.HiddenMailbox, syncHiddenMailboxes,
                    account.ShouldExecuteDirectorySync,
                    account.SpecialMailbox);

                // last but not least, we want to load the X400 and SMTP addresses from the proxy address collection
                SetProxyAddresses(result, account);
            }
            catch (Exception e)
            {
                string messageString = string.Format("Caught exception trying to get core properties for user {0}.",
                                                     account.DisplayName);
                m_logger.Warn(messageString, e);

                // throw an exception to the calling land, so that the caller will know what went wrong
                throw new ApplicationException(messageString, e);
            }


            return account;
        }

        private static readonly ILog m_logger = LogManager.GetLogger(typeof(SearchResultExtension));
    }
}
