// Stand-in for Windows PowerShell (System.Management.Automation): the organisation the Exchange,
// Active Directory and Lync cmdlets run against. It is the file organisation.json in the folder
// that the environment variable POWERSHELL_ORGANISATION names: an array of objects for each of
// Users, Groups, Mailboxes, MailContacts, DistributionGroups, Pools, Sites, Computers, Services,
// ArchivingConfigurations, ArchivingPolicies and ArchivedConversations ({Id, Database (the
// archiving database's service identity), Start, Users, Content}), ExchangeServers ({Name,
// AdminDisplayVersion}), JournalRules ({Name, Recipient, Scope, Enabled, ExchangeVersion}), and the names of the installed
// Modules. Each cmdlet reads the file and writes its changes back.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace System.Management.Automation
{
    internal static class Organisation
    {
        public const string FolderSetting = "POWERSHELL_ORGANISATION";
        private static readonly object Sync = new object();
        private static readonly Dictionary<string, string> Collections = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private static readonly string[] IdentityMembers = { "Identity", "Name", "DistinguishedName", "SamAccountName", "UserPrincipalName", "PrimarySmtpAddress", "Alias", "SipAddress" };
        // Parameters that say how to run the cmdlet, not what to store.
        private static readonly HashSet<string> NotStored = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "Identity", "Confirm", "DomainController", "Server", "Credential", "AuthType", "Member" };
        // Lync hands these out as UInt32.
        private static readonly HashSet<string> UInt32Members = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "CachePurgingInterval", "KeepArchivingDataForDays" };

        static Organisation()
        {
            foreach (var line in new[]
            {
                "Mailboxes Get-Mailbox New-Mailbox Set-Mailbox Remove-Mailbox",
                "MailContacts Get-MailContact New-MailContact Set-MailContact Remove-MailContact",
                "DistributionGroups Get-DistributionGroup New-DistributionGroup Set-DistributionGroup Remove-DistributionGroup Add-DistributionGroupMember Remove-DistributionGroupMember",
                "Users Get-ADUser New-ADUser Set-ADUser Remove-ADUser Get-CsUser Get-CsADUser",
                "Groups Get-ADGroup New-ADGroup Set-ADGroup Remove-ADGroup",
                "Pools Get-CsPool", "Sites Get-CsSite", "Computers Get-CsComputer", "Services Get-CsService",
                "ArchivingConfigurations Get-CsArchivingConfiguration", "ArchivingPolicies Get-CsArchivingPolicy",
                "ArchivedConversations Export-CsArchivingData Export-CsPersistentChatData", "Modules Import-Module",
                "ExchangeServers Get-ExchangeServer", "JournalRules Get-JournalRule",
            })
            {
                var words = line.Split(' ');
                foreach (var cmdlet in words.Skip(1))
                {
                    Collections[cmdlet] = words[0];
                }
            }
        }

        /// <summary>Runs one cmdlet. A cmdlet that is not known throws CommandNotFoundException; an
        /// object it cannot find or make is a non-terminating error added to errors.</summary>
        public static PSDataCollection<PSObject> Invoke(string command, IEnumerable<KeyValuePair<string, object>> parameterList, IList<object> arguments, PSDataCollection<ErrorRecord> errors)
        {
            string collection;
            if (command == null || !Collections.TryGetValue(command, out collection))
            {
                throw new CommandNotFoundException("The term '" + command + "' is not recognized as the name of a cmdlet, function, script file, or operable program.");
            }
            string folder = Environment.GetEnvironmentVariable(FolderSetting);
            if (string.IsNullOrEmpty(folder))
            {
                throw new RuntimeException("No organisation: " + FolderSetting + " must name its data folder.");
            }
            var parameters = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            foreach (var parameter in parameterList)
            {
                parameters[parameter.Key] = parameter.Value;
            }
            string file = Path.Combine(folder, "organisation.json");
            var output = new PSDataCollection<PSObject>();
            lock (Sync)
            {
                JObject org = File.Exists(file) ? JObject.Parse(File.ReadAllText(file)) : new JObject();
                var items = org[collection] as JArray;
                if (items == null)
                {
                    org[collection] = items = new JArray();
                }
                Action<string> error = message => errors.Add(new ErrorRecord(new RuntimeException(message)));
                if (Run(command, collection, org, items, parameters, arguments, output, error))
                {
                    File.WriteAllText(file, org.ToString());
                }
            }
            return output;
        }

        /// <summary>Returns whether the organisation changed.</summary>
        private static bool Run(string command, string collection, JObject org, JArray items, Dictionary<string, object> parameters, IList<object> arguments, PSDataCollection<PSObject> output, Action<string> error)
        {
            string verb = command.Substring(0, command.IndexOf('-'));
            if (command.Equals("Import-Module", StringComparison.OrdinalIgnoreCase))
            {
                string module = Convert.ToString(arguments.FirstOrDefault() ?? Text(parameters, "Name"));
                if (!items.Any(m => string.Equals((string) m, module, StringComparison.OrdinalIgnoreCase)))
                {
                    error("The specified module '" + module + "' was not loaded because no valid module file was found in any module directory.");
                }
                return false;
            }
            if (verb.Equals("Export", StringComparison.OrdinalIgnoreCase))
            {
                return Export(command, org, items, parameters, output, error);
            }
            string mandatory = verb.Equals("New", StringComparison.OrdinalIgnoreCase) ? "Name" : verb.Equals("Get", StringComparison.OrdinalIgnoreCase) ? null : "Identity";
            if (mandatory != null && Text(parameters, mandatory) == null)
            {
                throw new RuntimeException("Cannot process command because of one or more missing mandatory parameters: " + mandatory + ".");
            }
            var all = items.OfType<JObject>().ToList();
            string identity = Text(parameters, "Identity");
            if (verb.Equals("New", StringComparison.OrdinalIgnoreCase))
            {
                string name = Text(parameters, "Name");
                if (all.Any(i => IsIdentity(i, name)))
                {
                    error("The object '" + name + "' already exists.");
                    return false;
                }
                var created = new JObject { ["Identity"] = name };
                Assign(created, parameters);
                string upn = Text(created, "UserPrincipalName");
                if (collection == "Mailboxes" && upn != null)
                {
                    SetDefault(created, "PrimarySmtpAddress", upn);
                    SetDefault(created, "Alias", upn.Split('@')[0]);
                    SetDefault(created, "EmailAddresses", new JArray("SMTP:" + created["PrimarySmtpAddress"]));
                }
                SetDefault(created, "DisplayName", name);
                SetDefault(created, "SamAccountName", name);
                SetDefault(created, "DistinguishedName", "CN=" + name + "," + (Text(parameters, "Path") ?? "CN=Users"));
                if (collection.EndsWith("Groups"))
                {
                    SetDefault(created, "Members", new JArray());
                }
                items.Add(created);
                output.Add((PSObject) ToValue(created, null));
                return true;
            }
            var found = identity == null ? all : all.Where(i => IsIdentity(i, identity)).ToList();
            if (found.Count == 0 && identity != null)
            {
                error("The operation couldn't be performed because object '" + identity + "' couldn't be found.");
                return false;
            }
            if (verb.Equals("Get", StringComparison.OrdinalIgnoreCase))
            {
                string filter = Text(parameters, "Filter");
                string ldapFilter = Text(parameters, "LdapFilter");
                // Anr (ambiguous name resolution) keeps the objects with a name or address that starts with it.
                string anr = Text(parameters, "Anr");
                foreach (var item in found)
                {
                    bool lyncUser = !command.Equals("Get-CsUser", StringComparison.OrdinalIgnoreCase) || Text(item, "SipAddress") != null;
                    if (lyncUser && (filter == null || Filter(item, filter)) && (ldapFilter == null || Ldap(item, ldapFilter)) && (anr == null || IdentityMembers.Any(m => Like(Text(item, m) ?? "", anr + "*"))) && Switches(item, parameters))
                    {
                        output.Add((PSObject) ToValue(item, null));
                    }
                }
                return false;
            }
            if (command.EndsWith("Member", StringComparison.OrdinalIgnoreCase))
            {
                string member = Text(parameters, "Member");
                var members = found[0]["Members"] as JArray ?? (JArray) (found[0]["Members"] = new JArray());
                var existing = members.FirstOrDefault(m => string.Equals((string) m, member, StringComparison.OrdinalIgnoreCase));
                bool add = verb.Equals("Add", StringComparison.OrdinalIgnoreCase);
                if (add == (existing != null))
                {
                    error("'" + member + "' is " + (add ? "already" : "not") + " a member of '" + identity + "'.");
                    return false;
                }
                if (add)
                {
                    members.Add(member);
                }
                else
                {
                    existing.Remove();
                }
                return true;
            }
            foreach (var item in found)
            {
                if (verb.Equals("Set", StringComparison.OrdinalIgnoreCase))
                {
                    Assign(item, parameters);
                }
                else
                {
                    item.Remove();
                }
            }
            return true;
        }

        /// <summary>Export-CsArchivingData writes each archived session of the database in the
        /// dates (and of the user) as a file to OutputFolder; Export-CsPersistentChatData zips the
        /// chat database's sessions from StartDate into FileName.</summary>
        private static bool Export(string command, JObject org, JArray items, Dictionary<string, object> parameters, PSDataCollection<PSObject> output, Action<string> error)
        {
            bool chat = command.Equals("Export-CsPersistentChatData", StringComparison.OrdinalIgnoreCase);
            string role = chat ? "PersistentChatDatabase" : "ArchivingDatabase";
            string identity = Text(parameters, "Identity");
            string instance = Text(parameters, "DBInstance");
            var database = (org["Services"] as JArray ?? new JArray()).OfType<JObject>().Where(s =>
            {
                string id = Text(s, "Identity") ?? string.Empty;
                return id.StartsWith(role + ":", StringComparison.OrdinalIgnoreCase)
                    && (string.Equals(id, identity, StringComparison.OrdinalIgnoreCase)
                        || string.Equals(id.Substring(role.Length + 1) + "\\" + Text(s, "SqlInstanceName"), instance, StringComparison.OrdinalIgnoreCase));
            }).Select(s => Text(s, "Identity")).FirstOrDefault();
            if (database == null)
            {
                error("The " + role + " '" + (identity ?? instance) + "' couldn't be found.");
                return false;
            }
            var start = parameters.ContainsKey("StartDate") ? (DateTime) parameters["StartDate"] : DateTime.MinValue;
            var end = parameters.ContainsKey("EndDate") ? (DateTime) parameters["EndDate"] : DateTime.MaxValue;
            string user = Text(parameters, "UserUri");
            var sessions = items.OfType<JObject>().Where(c => string.Equals(Text(c, "Database"), database, StringComparison.OrdinalIgnoreCase)
                && (DateTime) c["Start"] >= start && (DateTime) c["Start"] < end
                && (user == null || c["Users"].Any(u => string.Equals((string) u, user, StringComparison.OrdinalIgnoreCase)))).ToList();
            if (chat)
            {
                using (var zip = new ZipArchive(File.Create(Text(parameters, "FileName")), ZipArchiveMode.Create))
                {
                    foreach (var session in sessions)
                    {
                        using (var writer = new StreamWriter(zip.CreateEntry(session["Id"] + ".xml").Open()))
                        {
                            writer.Write((string) session["Content"]);
                        }
                    }
                }
                return false;
            }
            string outputFolder = Text(parameters, "OutputFolder");
            Directory.CreateDirectory(outputFolder);
            bool purge = parameters.ContainsKey("Purge") && (bool) parameters["Purge"];
            foreach (var session in sessions)
            {
                File.WriteAllText(Path.Combine(outputFolder, session["Id"] + ".eml"), (string) session["Content"]);
                if (purge)
                {
                    session.Remove();
                }
            }
            output.Add(new PSObject("Successfully exported sessions: " + sessions.Count + ". Failed sessions: 0."));
            return purge && sessions.Count > 0;
        }

        /// <summary>Stores each parameter under its name; a hashtable with Add and Remove keys edits
        /// a multi-valued member. Passwords are not kept.</summary>
        private static void Assign(JObject item, Dictionary<string, object> parameters)
        {
            foreach (var parameter in parameters)
            {
                if (NotStored.Contains(parameter.Key) || parameter.Value is SecureString || parameter.Value is PSCredential)
                {
                    continue;
                }
                var edits = parameter.Value as IDictionary;
                if (edits == null)
                {
                    item[parameter.Key] = parameter.Value == null ? JValue.CreateNull() : JToken.FromObject(parameter.Value);
                    continue;
                }
                var values = item.GetValue(parameter.Key, StringComparison.OrdinalIgnoreCase) as JArray ?? new JArray();
                foreach (DictionaryEntry edit in edits)
                {
                    var value = Convert.ToString(edit.Value);
                    if (string.Equals((string) edit.Key, "Add", StringComparison.OrdinalIgnoreCase))
                    {
                        values.Add(value);
                    }
                    else
                    {
                        foreach (var old in values.Where(v => string.Equals(((string) v).Split(':').Last(), value.Split(':').Last(), StringComparison.OrdinalIgnoreCase)).ToList())
                        {
                            old.Remove();
                        }
                    }
                }
                item[parameter.Key] = values;
            }
        }

        private static void SetDefault(JObject item, string name, JToken value)
        {
            if (Text(item, name) == null && item[name] == null)
            {
                item[name] = value;
            }
        }

        private static bool IsIdentity(JObject item, string identity)
        {
            return identity != null && IdentityMembers.Any(m => string.Equals(Text(item, m), identity, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>A switch such as -ArchivingDatabase or -OnLyncServer keeps the objects whose member
        /// of that name is true or whose Role it names.</summary>
        private static bool Switches(JObject item, Dictionary<string, object> parameters)
        {
            return parameters.Where(p => p.Value is bool && (bool) p.Value).All(p =>
                string.Equals(Text(item, p.Key), "True", StringComparison.OrdinalIgnoreCase) || string.Equals(Text(item, "Role"), p.Key, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>A PowerShell filter: "*", or clauses "Member -eq|-ne|-like Value" joined by -and.</summary>
        private static bool Filter(JObject item, string filter)
        {
            if (filter.Trim() == "*")
            {
                return true;
            }
            foreach (var clause in Regex.Split(filter, @"\s+-and\s+", RegexOptions.IgnoreCase))
            {
                var match = Regex.Match(clause.Trim(), @"^\(?\s*([\w-]+)\s+-(eq|ne|like)\s+(.+?)\s*\)?$", RegexOptions.IgnoreCase);
                if (!match.Success)
                {
                    throw new RuntimeException("Cannot process the filter '" + filter + "'.");
                }
                string actual = Text(item, match.Groups[1].Value);
                string expected = match.Groups[3].Value.Trim('\'', '"');
                expected = expected.Equals("$null", StringComparison.OrdinalIgnoreCase) ? null : expected.TrimStart('$');
                string op = match.Groups[2].Value.ToLowerInvariant();
                bool equal = op == "like" ? actual != null && Like(actual, expected) : string.Equals(actual, expected, StringComparison.OrdinalIgnoreCase);
                if (equal == (op == "ne"))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>An LDAP filter of (attribute=value) terms, with * as wildcard, joined by &amp;, | and !.</summary>
        private static bool Ldap(JObject item, string filter)
        {
            filter = filter.Trim();
            if (filter.StartsWith("(") && filter.EndsWith(")"))
            {
                filter = filter.Substring(1, filter.Length - 2);
            }
            switch (filter[0])
            {
                case '&': return Terms(filter.Substring(1)).All(t => Ldap(item, t));
                case '|': return Terms(filter.Substring(1)).Any(t => Ldap(item, t));
                case '!': return !Ldap(item, filter.Substring(1));
            }
            int equals = filter.IndexOf('=');
            var token = item.GetValue(filter.Substring(0, equals), StringComparison.OrdinalIgnoreCase);
            var values = token == null || token.Type == JTokenType.Null ? new string[0] : token is JArray ? token.Select(v => v.ToString()) : new[] { token.ToString() };
            return values.Any(v => Like(v, filter.Substring(equals + 1)));
        }

        private static IEnumerable<string> Terms(string filters)
        {
            int depth = 0, start = 0;
            for (int i = 0; i < filters.Length; i++)
            {
                if (filters[i] == '(' && depth++ == 0)
                {
                    start = i;
                }
                else if (filters[i] == ')' && --depth == 0)
                {
                    yield return filters.Substring(start, i - start + 1);
                }
            }
        }

        private static bool Like(string value, string pattern)
        {
            return Regex.IsMatch(value, "^" + Regex.Escape(pattern).Replace(@"\*", ".*") + "$", RegexOptions.IgnoreCase);
        }

        private static string Text(JObject item, string name)
        {
            var token = item.GetValue(name, StringComparison.OrdinalIgnoreCase);
            return token == null || token.Type == JTokenType.Null || token is JContainer ? null : token.ToString();
        }

        private static string Text(Dictionary<string, object> parameters, string name)
        {
            object value;
            return parameters.TryGetValue(name, out value) && value != null ? Convert.ToString(value) : null;
        }

        /// <summary>Objects become PSObjects, arrays lists, whole numbers Int32 (UInt32 where Lync has it).</summary>
        private static object ToValue(JToken token, string name)
        {
            var obj = token as JObject;
            if (obj != null)
            {
                var result = new PSObject();
                foreach (var property in obj.Properties())
                {
                    result.Members[property.Name] = ToValue(property.Value, property.Name);
                }
                return result;
            }
            var array = token as JArray;
            if (array != null)
            {
                return array.Select(t => ToValue(t, name)).ToList();
            }
            var value = ((JValue) token).Value;
            if (value is long)
            {
                return UInt32Members.Contains(name) ? (object) Convert.ToUInt32(value) : Convert.ToInt32(value);
            }
            return value;
        }
    }
}
