using System.Text;
using System.Text.RegularExpressions;


namespace TELLERA.Components.Utils
{
    public class StringUtils
    {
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
