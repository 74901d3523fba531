/*
 * One account's report: its display name, system ID and server on separate lines, then the text of
 * each entry in ReportResults. Each entry is either a skip or error string or a report result
 * object.
 */
using System.Collections.Generic;
using System.Text;

namespace TELLERA.StorageManagementUtil 
{
    public class Result 
    {
        public Result()
        {
            ReportResults = new List<object>();
        }

        public string SystemID { get; set; }
        public string DisplayName { get; set; }
        public string Server { get; set; }
        public List<object> ReportResults { get; private set; }

        public override string ToString()
        {
            var sb = new StringBuilder();

            sb.AppendLine(DisplayName);
            sb.AppendLine(SystemID);
            sb.AppendLine(Server);
            foreach (var result in ReportResults)
            {
                sb.AppendLine(result.ToString());
            }

            return sb.ToString();
        }
    }
}
