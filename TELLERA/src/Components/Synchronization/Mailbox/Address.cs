/*
 * Represents a display name plus an SMTP address and extracts them from text with
 * Rfc822AddressParser. ParseAddressList repeatedly runs a full-address parse and a
 * display-name-only parse on the remaining text. It keeps whichever match comes first and cuts the
 * text after it. A name found without an address gets a synthetic lowercase address ending in
 * @local.
 */
namespace TELLERA.Components.Synchronization.Mailbox
{
   using System;
   using System.Collections;
   using System.Text.RegularExpressions;

   using TELLERA.Components;
   using TELLERA.Utils.Mail;

   public class Address
   {
       private const string WHITESPACE_REPLACEMENT_VALUE = "_";
       private static readonly Regex s_whitespaceMatcher = new Regex("\\s+");
        
        public Address(string name, string address)
        {
            m_name = name;
            m_address = address;
        }
      public string Name { get { return (m_name); } }
      public string SMTPAddress { get { return (m_address); } }
      public override string ToString() { return (Name + " <" + SMTPAddress + ">"); }

      /// <summary>
      /// Each pass uses fresh parsers on the shrinking remainder and stops when neither parser
      /// finds anything. When both match at the same position, the full address wins. Returns an
      /// empty list when nothing matches.
      /// </summary>
      public static IList ParseAddressList(string addressList)
      {
          IList addresses = new ArrayList();

          while (true)
          {
              Rfc822AddressParser localParser = new Rfc822AddressParser();
              Rfc822AddressParser displayNameParser = new Rfc822AddressParser();

              int index = 0;
              int length = 0;

              localParser.Parse(addressList);
              displayNameParser.ParseDisplayName(addressList);

              if (localParser.IsValid && displayNameParser.IsValid)
              {
                  if (localParser.Index <= displayNameParser.Index)
                  {
                      addresses.Add(CreateAddress(localParser.QuotedString, localParser.LocalPart, localParser.Domain));
                      index = localParser.Index;
                      length = localParser.Length;
                  }
                  else
                  {
                      addresses.Add(CreateLocalAddress(displayNameParser.QuotedString));
                      index = displayNameParser.Index;
                      length = displayNameParser.Length;
                  }
              }
              else if (localParser.IsValid)
              {
                  addresses.Add(CreateAddress(localParser.QuotedString, localParser.LocalPart, localParser.Domain));
                  index = localParser.Index;
                  length = localParser.Length;
              }
              else if (displayNameParser.IsValid)
              {
                  addresses.Add(CreateLocalAddress(displayNameParser.QuotedString));
                  index = displayNameParser.Index;
                  length = displayNameParser.Length;
              }
              else
              {
                  break;
              }

              // Drops everything up to the end of the consumed match so the next pass sees only
              // unread text.
              addressList = addressList.Substring(index + length);
          }

          return addresses;
      }

      /// <summary>
      /// Tries a full address first and, reusing the same parser, falls back to a bare display
      /// name. Returns null when neither parse is valid. The full-address branch builds the same
      /// result CreateAddress would.
      /// </summary>
      public static Address ParseAddress(string address)
      {
          Rfc822AddressParser addressParser = new Rfc822AddressParser();
          addressParser.Parse(address);

          if (addressParser.IsValid)
              return new Address(addressParser.QuotedString.Trim(s_trimChars), addressParser.LocalPart + "@" + addressParser.Domain);

          addressParser.ParseDisplayName(address);

          if (addressParser.IsValid)
              return CreateLocalAddress(addressParser.QuotedString);

          return null;
      }

      private static Address CreateAddress(string quotedName, string localPart, string domain)
      {
          string name = quotedName.Trim(s_trimChars);
          string address = localPart + "@" + domain;
          return new Address(name, address);
      }

      /// <summary>
      /// Trims spaces and double quotes, turns each run of whitespace into one underscore and
      /// lowercases the result. E.g. a quoted Sales  Team (two spaces) keeps that name and gets the
      /// address sales_team@local.
      /// </summary>
      private static Address CreateLocalAddress(string quotedName)
      {
          string name = quotedName.Trim(s_trimChars);
          string cleanName = s_whitespaceMatcher.Replace(name, WHITESPACE_REPLACEMENT_VALUE).ToLower();
          string address = string.Format("{0}@local", cleanName);

          return new Address(name, address);
      }




      /// <summary>
      /// Characters trimmed from both ends of every parsed name.
      /// </summary>
      private static readonly char[] s_trimChars = new char[] { ' ', '"' };
      private string m_name;
      private string m_address;
   }
}
