/*
 * Static helpers for message header blocks: they unfold a header value, find one header's value,
 * collect headers into a dictionary and parse a date header. GetHeaderValue and ParseHeaders read
 * lines from the given StreamReader up to the first empty line, leaving the reader after the lines
 * they consumed. ParseDate tries a fixed list of date formats built once in the static
 * constructor.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Text;
using log4net;

namespace TELLERA.Utils.Mail
{
    /// <summary>
    /// Rfc822HeaderParser parses RFC-822 compliant message headers.
    /// </summary>
    public class Rfc822HeaderParser
    {
        static readonly ILog s_logger = LogManager.GetLogger(typeof(Rfc822HeaderParser));
        static readonly string[] s_formats;

        static Rfc822HeaderParser()
        {
            // ParseExact accepts any of these patterns: days with or without a leading zero, and
            // dates with or without a weekday name.
            s_formats = new string[]
            {
                "ddd, d MMM yyyy HH':'mm':'ss zzz",
                "ddd, dd MMM yyyy HH':'mm':'ss zzz",
                DateTimeFormatInfo.InvariantInfo.RFC1123Pattern,
                "d MMM yyyy HH':'mm':'ss zzz",
                "dd MMM yyyy HH':'mm':'ss zzz",
            };
        }

        private Rfc822HeaderParser()
        {
        }

        /// <summary>
        /// Deletes every CR and LF without adding anything, so the whitespace that starts a
        /// continuation line is kept; a value, then CRLF and a space, then more text comes out
        /// joined by a single space. The index advances only when nothing was removed, so adjacent
        /// CR and LF are both deleted.
        /// </summary>
        public static string UnfoldHeaderValue(string header)
        {
            StringBuilder buffer = new StringBuilder(header);
            for (int i = 0; i < buffer.Length; )
            {
                char c = buffer[i];
                if (c == '\n' || c == '\r')
                {
                    buffer.Remove(i, 1);
                }
                else
                {
                    i++;
                }
            }
            return buffer.ToString();
        }

        /// <summary>
        /// Scans header lines until an empty line or the end of the stream. It returns the trimmed
        /// text after the first colon of the first matching header, or an empty string when none
        /// matches. headerName is trimmed and a trailing colon dropped, and the match ignores case,
        /// so Subject: and subject both find subject lines. Continuation lines are not included in
        /// the value.
        /// </summary>
        public static string GetHeaderValue(StreamReader content, string headerName)
        {
            string value = String.Empty;

            string line;
            while ((line = content.ReadLine()) != null && line.Length > 0)
            {
                if (!Char.IsWhiteSpace(line[0]) && line.IndexOf(':') > 0 &&
                    String.Compare(line.Substring(0, line.IndexOf(':')).Trim(), headerName.Trim().TrimEnd(':'), StringComparison.OrdinalIgnoreCase) == 0)
                {
                    int index = line.IndexOf(':');
                    if(index >= line.Length || index <= 0)
                    {
                        return String.Empty;
                    }
                    value = line.Substring(index + 1).Trim();
                    break;
                }
            }

            return value;
        }

        /// <summary>
        /// Continuation lines are appended to the line before them, keeping their leading
        /// whitespace. Each complete header is stored when the next one starts or when the block
        /// ends. A continuation line that comes before any header is dropped.
        /// </summary>
        public static IDictionary ParseHeaders(StreamReader content, IDictionary interestedHeaders)
        {
            IDictionary headers = new ListDictionary(CaseInsensitiveComparer.DefaultInvariant);

            string lastLine = null;
            string line;
            while ((line = content.ReadLine()) != null && line.Length > 0)
            {
                if (Char.IsWhiteSpace(line[0])) //  Folding rule
                {
                    if (lastLine != null)
                        lastLine += line;
                }
                else
                {
                    if (lastLine != null)
                        AddHeader(headers, lastLine, interestedHeaders);
                    lastLine = line;
                }
            }

            if (lastLine != null)
                AddHeader(headers, lastLine, interestedHeaders);

            return headers;
        }

        /// <summary>
        /// Lines without a colon are ignored. Keys are lowercased, and interestedHeaders is queried
        /// with the lowercase key; null means every header is kept. A repeated header replaces the
        /// earlier value.
        /// </summary>
        private static void AddHeader(IDictionary headers, string line, IDictionary interestedHeaders)
        {
            int colon = line.IndexOf(':');
            if (colon < 0)
                return;

            string key = line.Substring(0, colon).TrimEnd().ToLowerInvariant();
            if (interestedHeaders == null ||
                interestedHeaders.Contains(key))
                headers[key] = line.Substring(colon + 1).TrimStart();
        }

        /// <summary>
        /// Null or empty input, or text that matches no format, gives DateTime.MinValue, and parse
        /// failures are logged at debug level. Text from the first '(' after position 0 onward is
        /// cut off, which drops a trailing comment. AdjustToUniversal returns the time in UTC.
        /// </summary>
        public static DateTime ParseDate(string dateStr)
        {
            if (dateStr == null || dateStr.Length == 0)
                return DateTime.MinValue;
            try
            {
                int index = dateStr.IndexOf('(');
                if (index > 0)
                    dateStr = dateStr.Substring(0, index);

                return DateTime.ParseExact(
                    dateStr, s_formats,
                    CultureInfo.InvariantCulture.DateTimeFormat,
                    DateTimeStyles.AllowWhiteSpaces | DateTimeStyles.AdjustToUniversal);
            }
            catch (Exception ex)
            {
                s_logger.Debug("Exception occurred parsing sent date '" + dateStr + "'", ex);

                return DateTime.MinValue;
            }
        }
    }
}
