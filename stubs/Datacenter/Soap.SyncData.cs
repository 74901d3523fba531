// Part of the Datacenter stand-in: what the SyncManager's directory, calendar, contacts and Outlook auth
// tasks send besides their spooled uploads, kept in the data folder per customer:
//   topology.xml  <Topology customer key source runType hexKey> with the admin and routing groups sent
//   calendar.xml  <Calendar customer email> with the user's calendar entries (by calendarEntryID)
//   pdls.xml      <Pdls customer email> with the owner's personal distribution lists (by distinguishedName)
//   outlookUsers.xml <OutlookUser customer systemId token />, distributed.xml <Distributed key> with
//   the included, excluded and orphaned servers of a distributed sync.
// Whether a sync is accepted and which user attributes the directory sync reads come from the
// customer's elements of accounts.xml: <ActiveUser email="" /> (users in the active state: no
// directory or contacts sync is accepted) and <SyncAttribute name="department" value="Department" />.
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

namespace Datacenter
{
    public static partial class Soap
    {
        private static XElement SyncRegistration(Store store, SoapCall call)
        {
            switch (call.Operation)
            {
                case "registerOutlookUsers":
                    return RegisterOutlookUsers(store, call.Text(0), Items(call, 1).Select(i => i.Value).ToArray());
                case "logDistributedSyncData":
                    Customer(store, call.Text(0));
                    string[][] servers = Enumerable.Range(1, 3).Select(i => call.Parameters[i].Attribute(Xsi + "nil") != null ? new string[0] : Items(call, i).Select(e => e.Value).ToArray()).ToArray();
                    store.Update("distributed", kept =>
                    {
                        kept.Add(new XElement("Distributed", new XAttribute("key", call.Text(0)), new[] { "Included", "Excluded", "Orphaned" }
                            .Select((name, i) => servers[i].Select(s => new XElement(name, s)))));
                        return true;
                    });
                    return Result(string.Format("Distributed sync data saved: {0} included, {1} excluded, {2} orphaned servers",
                        servers[0].Length, servers[1].Length, servers[2].Length));
                default:
                    return LoginUsingRegistration(store, call);
            }
        }

        /// <summary>The directory service's operations for the sync data; null when it is not one of them.</summary>
        private static XElement SyncData(Store store, SoapCall call)
        {
            switch (call.Operation)
            {
                case "canSyncDirectoryData":
                case "canSyncContactData":
                    return Result(Customer(store, call.Text(0)).Elements("ActiveUser").Any() ? "false" : "true");
                case "getSyncronizationAttributes":
                    var attributes = Customer(store, call.Text(0)).Elements("SyncAttribute").ToList();
                    return Result(new XAttribute(XNamespace.Xmlns + "dir", DirectoryTypes), new XAttribute(XNamespace.Xmlns + "soapenc", SoapEncoding),
                        new XAttribute(XsiType, "soapenc:Array"), new XAttribute(SoapEncoding + "arrayType", "dir:AttributeData[" + attributes.Count + "]"),
                        attributes.Select(a => new XElement("item", new XElement("name", (string) a.Attribute("name")), new XElement("value", (string) a.Attribute("value")))));
                case "sendTopologyData3":
                    return Result(SendTopology(store, Plain(call.Parameters[0])));
                case "sendCalendarData":
                    return Results(Plain(call.Parameters[0]).Elements().Select(data => SaveEntries(store, "calendar", "Calendar", data, "registrationKey",
                        "userPrimaryEmail", "calendarEntryID", (string) data.Element("diff") != "true", "fullCalendarEntries", "newCalendarEntries", "modifiedCalendarEntries")).ToList());
                case "savePDLS":
                    // Each owner's lists are sent whole: they replace the owner's lists kept.
                    return Result(new XElement("resultSets", EncodedArray("DiffSavedResultSet", Plain(call.Parameters[0]).Elements().Select(wrapper => Results(new[] {
                        SaveEntries(store, "pdls", "Pdls", wrapper, "registrationKey", "ownerPrimaryEmail", "distinguishedName", true, "pdls") }, "item")).ToList())));
                default:
                    return null;
            }
        }

        /// <summary>Keeps the topology sent (admin and routing groups) as the customer's; answers its hash in hex.</summary>
        private static string SendTopology(Store store, XElement topology)
        {
            string customerId = (string) Customer(store, (string) topology.Element("clientKey")).Attribute("id");
            string hexKey = BitConverter.ToString(SHA1.Create().ComputeHash(Encoding.UTF8.GetBytes(
                string.Concat(topology.Elements("adminGroups").Concat(topology.Elements("routingGroups")).Select(g => g.ToString()))))).Replace("-", "");
            store.Update("topology", kept =>
            {
                kept.Elements("Topology").Where(t => (string) t.Attribute("customer") == customerId).Remove();
                kept.Add(new XElement("Topology", new XAttribute("customer", customerId), new XAttribute("key", (string) topology.Element("clientKey")),
                    new XAttribute("source", (string) topology.Element("sourceName") ?? ""), new XAttribute("runType", (string) topology.Element("runType")),
                    new XAttribute("hexKey", hexKey), topology.Elements("adminGroups"), topology.Elements("routingGroups")));
                return true;
            });
            return hexKey;
        }

        /// <summary>
        /// Keeps a user's entries (calendar entries, personal distribution lists) of one send: a full list replaces the
        /// user's entries, new and modified ones are added or replace those of the same id. Answers a DiffSavedResult.
        /// </summary>
        private static XElement SaveEntries(Store store, string collection, string element, XElement data, string keyField, string emailField,
            string idField, bool full, params string[] entryFields)
        {
            string customerId = (string) Customer(store, (string) data.Element(keyField)).Attribute("id");
            string email = (string) data.Element(emailField);
            XElement[] sent = entryFields.SelectMany(field => data.Elements(field).Elements()).ToArray();
            int added = 0, updated = 0;
            store.Update(collection, kept =>
            {
                XElement user = kept.Elements(element).FirstOrDefault(u => (string) u.Attribute("customer") == customerId && (string) u.Attribute("email") == email);
                if (user == null)
                {
                    kept.Add(user = new XElement(element, new XAttribute("customer", customerId), new XAttribute("email", email)));
                }
                if (full)
                {
                    user.RemoveNodes();
                }
                foreach (XElement entry in sent)
                {
                    XElement old = user.Elements("Entry").FirstOrDefault(e => (string) e.Element(idField) == (string) entry.Element(idField));
                    if (old == null)
                    {
                        added++;
                    }
                    else
                    {
                        updated++;
                        old.Remove();
                    }
                    user.Add(new XElement("Entry", entry.Elements()));
                }
                return true;
            });
            return new XElement("item", new XElement("primaryEmail", email), new XElement("distinguishedName", ""), new XElement("errorCode", 0),
                new XElement("errorString", ""), new XElement("newCount", added), new XElement("updatedCount", updated), new XElement("fullCount", full ? sent.Length : 0));
        }

        /// <summary>The Outlook token of each system id, made once per customer and user and kept.</summary>
        private static XElement RegisterOutlookUsers(Store store, string key, string[] systemIds)
        {
            string customerId = (string) Customer(store, key).Attribute("id");
            return EncodedStrings(store.Update("outlookUsers", kept => systemIds.Select(id =>
            {
                XElement user = kept.Elements("OutlookUser").FirstOrDefault(u => (string) u.Attribute("customer") == customerId && (string) u.Attribute("systemId") == id);
                if (user == null)
                {
                    kept.Add(user = new XElement("OutlookUser", new XAttribute("customer", customerId), new XAttribute("systemId", id),
                        new XAttribute("token", Guid.NewGuid().ToString("N"))));
                }
                return (string) user.Attribute("token");
            }).ToList()));
        }

        private static XElement Results(System.Collections.Generic.IList<XElement> results, string name = "result")
        {
            return new XElement(name, new XElement("results", EncodedArray("DiffSavedResult", results)));
        }

        private static object[] EncodedArray(string type, System.Collections.Generic.IList<XElement> items)
        {
            return new object[] { new XAttribute(XNamespace.Xmlns + "dir", DirectoryTypes), new XAttribute(XNamespace.Xmlns + "soapenc", SoapEncoding),
                new XAttribute(XsiType, "soapenc:Array"), new XAttribute(SoapEncoding + "arrayType", "dir:" + type + "[" + items.Count + "]"), items };
        }

        /// <summary>An RPC/encoded value with each referenced part (href="#id") put in its place and the encoding's attributes dropped.</summary>
        private static XElement Plain(XElement element)
        {
            XElement value = Referenced(element);
            return new XElement(element.Name.LocalName, value.Attribute(Xsi + "nil") != null ? (object) new XAttribute(Xsi + "nil", "true")
                : value.HasElements ? value.Elements().Select(Plain) : (object) value.Value);
        }

        private static readonly XNamespace Xsi = "http://www.w3.org/2001/XMLSchema-instance";
    }
}
