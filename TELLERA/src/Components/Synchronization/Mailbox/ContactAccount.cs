/*
 * Holds one address-book contact as string properties plus an id and timestamps. Its cleanString
 * helper returns a copy of a value in which each character outside the XML 1.0 character ranges is
 * spelled out as text, and it logs such changes at debug level. By default email addresses go into
 * a HashSet, so adding the same string twice keeps one copy.
 */
namespace TELLERA.Components.Synchronization.Mailbox
{
   using System;
   using System.Collections.Generic;
   using System.Text;

   public class ContactAccount
   {

      public string name
      {
         get { return (this.m_name); }
         set { this.m_name = value; }
      }

      /// <summary>
      /// The setter replaces the whole collection. After that, whether duplicates are kept depends
      /// on the collection type the caller supplied.
      /// </summary>
      public ICollection<string> emailAddresses
      {
         get { return (this.m_emailAddresses); }
         set { this.m_emailAddresses = value; }
      }

     

      public string homeAddress
      {
         get { return (this.m_homeAddress); }
         set { this.m_homeAddress = value; }
      }

      public string homeCity
      {
         get { return (this.m_homeCity); }
         set { this.m_homeCity = value; }
      }

      public string homeState
      {
         get { return (this.m_homeState); }
         set { this.m_homeState = value; }
      }

      public string homePostalCode
      {
         get { return (this.m_homePostalCode); }
         set { this.m_homePostalCode = value; }
      }

      public string workAddress
      {
         get { return (this.m_workAddress); }
         set { this.m_workAddress = value; }
      }

      public string workCity
      {
         get { return (this.m_workCity); }
         set { this.m_workCity = value; }
      }

      public string workState
      {
         get { return (this.m_workState); }
         set { this.m_workState = value; }
      }

      public string workPostalCode
      {
         get { return (this.m_workPostalCode); }
         set { this.m_workPostalCode = value; }
      }

      public string workPhone
      {
         get { return (this.m_workPhone); }
         set { this.m_workPhone = value; }
      }

      public string homePhone
      {
         get { return (this.m_homePhone); }
         set { this.m_homePhone = value; }
      }

      public string cellPhone
      {
         get { return (this.m_cellPhone); }
         set { this.m_cellPhone = value; }
      }

      public string fax
      {
         get { return (this.m_fax); }
         set { this.m_fax = value; }
      }

      public string company
      {
         get { return (this.m_company); }
         set { this.m_company = value; }
      }

      public string title
      {
         get { return (this.m_title); }
         set { this.m_title = value; }
      }

      public string notes
      {
         get { return (this.m_notes); }
         set { this.m_notes = value; }
      }

      /// <summary>
      /// Shared logger, used only by cleanString.
      /// </summary>
      private static readonly log4net.ILog s_logger = log4net.LogManager.GetLogger(typeof(ContactAccount));
      internal string cleanString(string valueName, string str)
      {
         if (str == null || str.Length == 0)
         {
            return (str);
         }
         StringBuilder aString = new StringBuilder(str.Length);
         bool aBad = false;
         foreach (char c in str)
         {
            switch (c)
            {
               case '\t':
               case '\n':
               case '\r':
                  {
                     aString.Append(c);
                     break;
                  }
               default:
                  {
                     // The outer test catches control characters and everything above 0xD7FF. The
                     // inner test then lets the 0xE000–0xFFFD block back in.
                     if ((c < 0x20) || (c > 0xD7FF))
                     {
                        if ((c < 0xE000) || (c > 0xFFFD))
                        {
                           aString.Append("?"+(int)c+";");
                           aBad = true;
                        }
                        else
                        {
                           aString.Append(c);
                        }
                     }
                     else 
                     {
                        aString.Append(c);
                     }
                     break;
                  }
            }
         }

         // Logs the original and cleaned text only when something was replaced and debug logging
         // is on, so values that need no change cost no extra string building.
         if (aBad && s_logger.IsDebugEnabled)
         {
            s_logger.Debug("test: " + valueName + "=[" + str + "] -> [" + aString.ToString() + "]");
         }

         return (aString.ToString());
      }

      public string contactID
      {
         get { return (this.m_contactID); }
         set { this.m_contactID = value; }
      }
      public DateTime LastModifiedTime
      {
         get { return(m_lastModifiedTime); }
         set { m_lastModifiedTime = value; }
      }

      public DateTime CreatedTime
      {
         get { return(m_createdTime); }
         set { m_createdTime = value; }
      }

      /// <summary>
      /// The default HashSet removes duplicates case-sensitively.
      /// </summary>
      private ICollection<String> m_emailAddresses = new HashSet<String>();
      private String m_contactID;
      private String m_name;
      private String m_homeAddress;
      private String m_homeCity;
      private String m_homeState;
      private String m_homePostalCode;
      private String m_workAddress;
      private String m_workCity;
      private String m_workState;
      private String m_workPostalCode;
      private String m_workPhone;
      private String m_homePhone;
      private String m_cellPhone;
      private String m_fax;
      private String m_company;
      private String m_title;
      private String m_notes;
      private DateTime m_lastModifiedTime;
      private DateTime m_createdTime;
   }

}
