/*
 * Collects directory data for one user and converts it to the legacy UserAccount2 transport
 * record. Callers set properties, fill EmailAddresses and add extra name/value pairs through
 * AddAttribute, which cleans each value as it is stored. toTransportUserAccount then snapshots the
 * attributes, removes duplicate addresses and picks a display name. Only a subset of the
 * properties reaches the transport record.
 */
namespace TELLERA.Components.Synchronization.Directory
{
   using System.Collections.Generic;
   using System.DirectoryServices;
   using System.DirectoryServices.AccountManagement;
   using TELLERA.Components.Utils;
   using TELLERA.Datacenter.Legacy.DirectoryService;

   public class UserAccount
   {
      public string City { get; set; }

      public string Company { get; set; }

      public bool DisabledAccount { get; set; }
      
      public string DisplayName { get; set; }
      
      public string DistinguishedName { get; set; }

      public string DomainName { get; set; }

      /// <summary>
      /// The getter exposes the live list, so callers add addresses to it directly. Duplicates are
      /// tolerated here because the conversion removes them.
      /// </summary>
      public List<string> EmailAddresses { get; private set; }

      public string FaxNumber { get; set; }

      public bool HiddenMailbox { get; set; }

      public string HomePhone { get; set; }
      
      public string HomeServerDisplayName { get; set; }
      
      public string HomeServerDistinguishedName { get; set; }

      public string HomeStoreDistinguishedName { get; set; }

      public bool InLocalOrganization { get; set; }

      public string LegacyExchangeDN { get; set; }

      public bool LinkedMailbox { get; set; }

      public string MailboxID { get; set; }

      public string MailboxLocation { get; set; }
      
      public UserPrincipal MasterAccount { get; set; }

      public string MobileNumber { get; set; }

      public string Notes { get; set; }

      public bool? OnPreExchange2013Server { get; set; }

      public string PostalCode { get; set; }

      public bool SpecialMailbox { get; set; }

      public bool ShowInAddressList { get; set; }

      public string State { get; set; }
      
      public bool ShouldExecuteDirectorySync { get; set; }

      public bool ShouldSyncMailboxContents { get; set; }

      public string SystemID { get; set; }

      public string Title { get; set; }

      public string UserID { get; set; }

      public string UserName { get; set; }

      public string WorkAddress { get; set; }

      public string WorkPhone { get; set; }

      public List<string> X400Addresses { get; private set; }

      /// <summary>
      /// Extra attributes in insertion order; entries that share a name are kept as separate
      /// entries.
      /// </summary>
      private List<AttributeData> m_attributes = new List<AttributeData>();




      /// <summary>
      /// A new account is visible in the address list, local to the organization and selected for
      /// both directory and mailbox sync. DomainName and UserName start empty rather than null, so
      /// the transport record gets empty strings if they are never set.
      /// </summary>
      public UserAccount()
      {
         this.DomainName = string.Empty;
         this.EmailAddresses = new List<string>(3);
         this.X400Addresses = new List<string>(3);
         this.ShowInAddressList = true;
         this.HiddenMailbox = false;
         this.InLocalOrganization = true;
         this.UserName = string.Empty;
         this.LinkedMailbox = false;
         this.SpecialMailbox = false;
         this.MasterAccount = null;
         this.ShouldExecuteDirectorySync = true;
         this.ShouldSyncMailboxContents = true;
      }

      /// <summary>
      /// A null name is silently ignored. The name is passed to CleanString along with the value,
      /// and only the cleaned value is stored.
      /// </summary>
      public void AddAttribute(string name, string value)
      {
         if (name == null)
            return;

         StringUtils stringSvc = StringUtils.getInstance();

         AttributeData aAttribute = new AttributeData();
         aAttribute.name = name;
         aAttribute.value = stringSvc.CleanString(name, value);
         this.m_attributes.Add(aAttribute);
      }


      /// <summary>
      /// The attributes array is copied at call time, so later AddAttribute calls do not change a
      /// record already built. The store field receives HomeStoreDistinguishedName.
      /// </summary>
      internal UserAccount2 toTransportUserAccount()
      {
         UserAccount2 aAccount = new UserAccount2();
         StringUtils stringSvc = StringUtils.getInstance();

         aAccount.attributes = m_attributes.ToArray();
         aAccount.systemID = this.SystemID;
         aAccount.storeInternalName = this.HomeStoreDistinguishedName;
         aAccount.domainName = this.DomainName;
         aAccount.userName = this.UserName;

         // Remove duplicates from email addresses.
         List<string> uniqueEmailAddresses = new List<string>(this.EmailAddresses.Count);
         // Keeps the first occurrence of each address in its original order. The comparison is
         // case-sensitive, so two addresses that differ only in case both survive.
         foreach (string anEmailAddress in this.EmailAddresses)
         {
             if (!uniqueEmailAddresses.Contains(anEmailAddress))
                 uniqueEmailAddresses.Add(anEmailAddress);
         }
         aAccount.emailAddresses = uniqueEmailAddresses.ToArray();

         // A display name shorter than two characters is replaced by the text before '@' in the
         // first unique address, or by the whole address if it has no '@'. With no addresses it
         // falls back to the original name or an empty string. E.g. DisplayName "J" with a first
         // address whose local part is jdoe gives "jdoe".
         if (this.DisplayName == null || this.DisplayName.Length < 2)
         {
             if (aAccount.emailAddresses.Length > 0)
             {
                 string firstAddress = aAccount.emailAddresses[0];
                 int atIndex = firstAddress.IndexOf('@');
                 aAccount.displayName = stringSvc.CleanString("UserAccount.displayName", atIndex >= 0 ? firstAddress.Substring(0, atIndex) : firstAddress);
             }
             else
             {
                 aAccount.displayName = stringSvc.CleanString("UserAccount.displayName", this.DisplayName ?? string.Empty);
             }
         }
         else
         {
             aAccount.displayName = stringSvc.CleanString("UserAccount.displayName", this.DisplayName);
         }

         return (aAccount);
      }

      /// <summary>
      /// Returns null when DisplayName was never set.
      /// </summary>
      public override string ToString()
      {
         return (this.DisplayName);
      }
   }
}
