using System.Text.RegularExpressions;

namespace TELLERA.Utils.Mail
{
    /// <summary>
    /// Finds the first RFC-822 address in a string: a bare addr-spec ("jo@x.com"), or one in angle
    /// brackets after an optional display name ("Jo Smith &lt;jo@x.com&gt;", "\"Smith, Jo\"
    /// &lt;jo@x.com&gt;"); ParseDisplayName finds the first display name that has no address. The
    /// match need not start the string: Index and Length tell where it lies.
    /// </summary>
    public class Rfc822AddressParser
    {
        private const string ATOM = "[A-Za-z0-9!#$%&'*+/=?^_`{|}~-]+";
        private const string LOCAL_PART = "(?<local>" + ATOM + "(?:\\." + ATOM + ")*|\"[^\"\\r\\n]*\")";
        private const string DOMAIN = "(?<domain>" + ATOM + "(?:\\." + ATOM + ")*|\\[[^\\]\\r\\n]*\\])";
        private const string ADDR_SPEC = LOCAL_PART + "@" + DOMAIN;

        private static readonly Regex s_address = new Regex(
            "(?<name>\"[^\"]*\"|[^<>@,;:\"\\r\\n]*?)\\s*<\\s*" + ADDR_SPEC + "\\s*>|" + ADDR_SPEC);
        private static readonly Regex s_displayName = new Regex("\"[^\"]*\"|[^<>@,;:\"\\s][^<>@,;:\"\\r\\n]*");

        public bool IsValid { get; private set; }
        public int Index { get; private set; }
        public int Length { get; private set; }

        /// <summary>
        /// The display name as written, quotes and surrounding spaces included; empty for a bare
        /// address.
        /// </summary>
        public string QuotedString { get; private set; }
        public string LocalPart { get; private set; }
        public string Domain { get; private set; }

        public string Mailbox
        {
            get { return IsValid && LocalPart != null ? LocalPart + "@" + Domain : null; }
        }

        public bool Parse(string text)
        {
            Match match = Read(s_address, text);
            if (match != null)
            {
                QuotedString = match.Groups["name"].Value;
                LocalPart = match.Groups["local"].Value;
                Domain = match.Groups["domain"].Value;
            }
            return IsValid;
        }

        public bool ParseDisplayName(string text)
        {
            Match match = Read(s_displayName, text);
            if (match != null)
            {
                QuotedString = match.Value;
                LocalPart = null;
                Domain = null;
            }
            return IsValid;
        }

        private Match Read(Regex regex, string text)
        {
            Match match = text == null ? null : regex.Match(text);
            IsValid = match != null && match.Success;
            if (!IsValid)
            {
                Index = Length = 0;
                QuotedString = LocalPart = Domain = null;
                return null;
            }
            Index = match.Index;
            Length = match.Length;
            return match;
        }
    }
}
