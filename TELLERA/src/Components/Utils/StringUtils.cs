using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using log4net;


namespace TELLERA.Components.Utils
{
    public class StringUtils
    {
        private static readonly ILog s_logger = LogManager.GetLogger(typeof(StringUtils));
        private static readonly StringUtils s_instance = new StringUtils();
        private static readonly Regex s_invalidXmlChars = new Regex(@"[^\x09\x0A\x0D\x20-\uFFFD]");
        private static readonly Regex s_urlPassword = new Regex(@"(password=)[^&]*", RegexOptions.IgnoreCase);

        public static StringUtils getInstance()
        {
            return s_instance;
        }

        /// <summary>
        /// Drops the characters that XML cannot carry from a value sent to the Datacenter, and logs
        /// the name of the value that had any. Null stays null.
        /// </summary>
        public string CleanString(string name, string value)
        {
            if (value == null || !s_invalidXmlChars.IsMatch(value))
            {
                return value;
            }
            s_logger.WarnFormat("Removed characters that XML cannot carry from {0}", name);
            return s_invalidXmlChars.Replace(value, string.Empty);
        }

        public static bool isEmptyOrNull(string value)
        {
            return string.IsNullOrEmpty(value);
        }

        /// <summary>
        /// Escapes a value for an LDAP search filter (RFC 4515): \, *, (, ) and NUL.
        /// </summary>
        public static string EscapeLDAPLiteral(string value)
        {
            StringBuilder result = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                if (c == '\\' || c == '*' || c == '(' || c == ')' || c == '\0')
                {
                    result.AppendFormat("\\{0:x2}", (int)c);
                }
                else
                {
                    result.Append(c);
                }
            }
            return result.ToString();
        }

        public static string Join(IEnumerable<string> values, string separator)
        {
            return string.Join(separator, values);
        }

        /// <summary>
        /// Splits "host" or "host:port". The port is 0 when none is given; an empty host or a port
        /// that is not a number from 1 to 65535 fails.
        /// </summary>
        public static bool ParseHostWithPort(string value, out string host, out int port)
        {
            host = null;
            port = 0;
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }
            string[] parts = value.Trim().Split(':');
            if (parts.Length > 2 || parts[0].Length == 0)
            {
                return false;
            }
            if (parts.Length == 2 && (!int.TryParse(parts[1], out port) || port < 1 || port > 65535))
            {
                port = 0;
                return false;
            }
            host = parts[0];
            return true;
        }

        public static bool ValidateHostWithPort(string value)
        {
            string host;
            int port;
            return ParseHostWithPort(value, out host, out port);
        }

        /// <summary>
        /// Masks the value of a password parameter in a URL, for logging.
        /// </summary>
        public static string SanitizePasswordInUrl(string url)
        {
            return url == null ? null : s_urlPassword.Replace(url, "$1****");
        }

        public static string RemoveAngleBrackets(string value)
        {
            return value == null ? null : value.Trim().TrimStart('<').TrimEnd('>');
        }

        /// <summary>
        /// Removes from a line the value that follows each match of a search expression. In the
        /// expression, "[a|b]" stands for either a or b and the rest is taken literally, so
        /// "[X|Y]_PASSWORD[ to|=]" matches "X_PASSWORD to" and "Y_PASSWORD=". The value starts
        /// after the match (past blanks and one opening terminator) and ends at the next
        /// terminator or at the end of the line; the terminators themselves are kept.
        /// </summary>
        public static string ScrubLine(string line, string searchExpressions, char[] terminators)
        {
            if (string.IsNullOrEmpty(line) || string.IsNullOrEmpty(searchExpressions))
            {
                return line;
            }
            Regex search = new Regex(ToRegex(searchExpressions), RegexOptions.IgnoreCase);
            StringBuilder result = new StringBuilder();
            int position = 0;
            Match match = search.Match(line);
            while (match.Success)
            {
                int start = match.Index + match.Length;
                while (start < line.Length && line[start] == ' ')
                {
                    start++;
                }
                if (start < line.Length && System.Array.IndexOf(terminators, line[start]) >= 0)
                {
                    start++;
                }
                int end = line.IndexOfAny(terminators, start);
                if (end < 0)
                {
                    end = line.Length;
                }
                result.Append(line, position, start - position);
                position = end;
                match = search.Match(line, end);
            }
            result.Append(line, position, line.Length - position);
            return result.ToString();
        }

        private static string ToRegex(string searchExpressions)
        {
            StringBuilder pattern = new StringBuilder();
            foreach (Match part in Regex.Matches(searchExpressions, @"\[([^\]]*)\]|[^\[]+"))
            {
                if (part.Groups[1].Success)
                {
                    string[] choices = part.Groups[1].Value.Split('|');
                    for (int i = 0; i < choices.Length; i++)
                    {
                        choices[i] = Regex.Escape(choices[i]);
                    }
                    pattern.Append("(?:").Append(string.Join("|", choices)).Append(')');
                }
                else
                {
                    pattern.Append(Regex.Escape(part.Value));
                }
            }
            return pattern.ToString();
        }
    }
}
