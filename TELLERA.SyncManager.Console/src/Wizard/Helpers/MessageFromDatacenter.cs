/*
 * Rewrites datacenter status strings into short summaries by pulling numbers out of the text; text
 * the pattern does not match is returned unchanged.
 */
using System;
using System.Text.RegularExpressions;

namespace TELLERA.SyncManager.Console.Wizard.Helpers
{
    public class MessageFromDatacenter
    {
        public static string BeautifyDirectorySyncStatus(string text)
        {
            // Takes the first run of digits, so "Synced 42 users" becomes "42 accounts".
            Regex pattern = new Regex(@"^[^\d]*(\d+)");
            var match = pattern.Match(text);

            if (match.Success && match.Groups.Count > 1)
            {
                return string.Format("{0} accounts", match.Groups[1].Value);
            }

            return text;
        }

        public static string BeautifyContactsSyncStatus(string text)
        {
            // Uses the first two digit runs: "120 contacts, 5 users" gives "120 contacts for 5
            // users".
            Regex pattern = new Regex(@"^[^\d]*(\d+)[^\d]*(\d+)");
            var match = pattern.Match(text);

            if (match.Success && match.Groups.Count > 1)
            {
                return string.Format("{0} contacts for {1} users", match.Groups[1].Value, match.Groups[2].Value);
            }

            return text;
        }

        public static string BeautifyCalendarSyncStatus(string text)
        {
            // Uses the first and third digit runs and skips the second: "300 events, 2 errors, 7
            // users" gives "300 calendar events for 7 users".
            Regex pattern = new Regex(@"^[^\d]*(\d+)[^\d]*\d+[^\d]*(\d+)");
            var match = pattern.Match(text);

            if (match.Success && match.Groups.Count > 1)
            {
                return string.Format("{0} calendar events for {1} users", match.Groups[1].Value, match.Groups[2].Value);
            }

            return text;
        }
    }
}
