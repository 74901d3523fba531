// Part of the Datacenter stand-in: the directory service's sync operations the SyncManager's tasks
// call (begin and end of a data send, BlackBerry mappings, schedule changes) and the login of a
// registered installation. A call with a registration key no customer holds is refused.
//
// Kept in syncs.xml (<Sync key serial source dataType runType diff state message />, <Schedule />)
// and rim.xml (<Rim customer email pin url platform model serial />). A customer's
// sendLogs="true" asks the installation for its logs at the next begin.
using System;
using System.Linq;
using System.Xml.Linq;

namespace Datacenter
{
    public static partial class Soap
    {
        private static XElement LoginUsingRegistration(Store store, SoapCall call)
        {
            return CustomerCapabilities(CustomerOfKey(store, (string) Referenced(call.Parameters[0]).Element("registrationKey")));
        }

        private static XElement Directory(Store store, SoapCall call)
        {
            switch (call.Operation)
            {
                case "beginSync":
                    XElement customer = Customer(store, call.Text(0));
                    store.Update("syncs", syncs =>
                    {
                        syncs.Add(new XElement("Sync", new XAttribute("key", call.Text(0)), new XAttribute("serial", call.Text(1)),
                            new XAttribute("source", call.Text(3)), new XAttribute("dataType", call.Text(4)),
                            new XAttribute("runType", call.Text(5)), new XAttribute("diff", call.Text(6)), new XAttribute("state", "begun")));
                        return true;
                    });
                    return Result(new XElement("resultCode", 1), new XElement("sendLogs", (string) customer.Attribute("sendLogs") == "true" ? "true" : "false"));
                case "endSync":
                    Customer(store, call.Text(0));
                    store.Update("syncs", syncs =>
                    {
                        XElement sync = syncs.Elements("Sync").LastOrDefault(s => (string) s.Attribute("key") == call.Text(0)
                            && (string) s.Attribute("serial") == call.Text(1) && (string) s.Attribute("dataType") == call.Text(3));
                        sync?.SetAttributeValue("state", "ended");
                        sync?.SetAttributeValue("message", call.Text(4));
                        return true;
                    });
                    return null;
                case "logScheduleChange":
                    Customer(store, call.Text(3));
                    store.Update("syncs", syncs =>
                    {
                        syncs.Add(new XElement("Schedule", new XAttribute("key", call.Text(3)), new XAttribute("source", call.Text(0)),
                            new XAttribute("time", call.Text(1)), new XAttribute("runType", call.Text(2)), new XAttribute("text", call.Text(5) ?? "")));
                        return true;
                    });
                    return Result("Schedule of " + call.Text(0) + " logged");
                case "sendAvailableAttributes":
                    Customer(store, call.Text(0));
                    return null;
                case "finishedDistributionListData2":
                    Customer(store, call.Text(0));
                    return Result("No distribution lists sent");
                case "getSyncStatus":
                    // A sync is processed once it has ended: status 2 (done) with what was uploaded for it, else 1 (in progress).
                    Customer(store, call.Text(0));
                    XElement ended = store.Update("syncs", syncs => syncs.Elements("Sync").LastOrDefault(s => (string) s.Attribute("key") == call.Text(0)
                        && (string) s.Attribute("serial") == call.Text(1) && (string) s.Attribute("state") == "ended"));
                    return Result(new XElement("status", ended == null ? 1 : 2), new XElement("errMsg", ended == null ? "" :
                        "Processed " + string.Join(", ", store.Update("uploads", u => u.Elements("Upload").Where(f => (string) f.Attribute("key") == call.Text(0)
                            && (string) f.Attribute("serial") == call.Text(1)).Select(f => (string) f.Attribute("type") + " " + (string) f.Attribute("file")).ToList()))));
                case "sendRimData":
                    return SendRimData(store, call.Text(0), Referenced(call.Parameters[1]));
                case "finishedRimChunks":
                    string customerId = (string) Customer(store, call.Text(0)).Attribute("id");
                    int deletions = store.Update("rim", rim =>
                    {
                        var gone = rim.Elements("Rim").Where(r => (string) r.Attribute("customer") == customerId && (string) r.Attribute("serial") != call.Text(2)).ToList();
                        gone.ForEach(r => r.Remove());
                        return gone.Count;
                    });
                    return ChunkResult(0, 0, deletions, 0);
                default:
                    return SyncData(store, call) ?? throw new NotSupportedException("operation directory/" + call.Operation + " is not answered");
            }
        }

        /// <summary>Keeps a chunk of BlackBerry user mappings: a new e-mail address is an addition, a changed PIN, URL, platform or model a change.</summary>
        private static XElement SendRimData(Store store, string serial, XElement rimData)
        {
            string customerId = (string) Customer(store, (string) rimData.Element("key")).Attribute("id");
            XElement[] mappings = Referenced(rimData.Element("userMappings")).Elements().Select(Referenced).ToArray();
            int additions = 0, changes = 0;
            store.Update("rim", rim =>
            {
                foreach (XElement mapping in mappings)
                {
                    string email = (string) mapping.Element("primaryEmail");
                    XElement kept = rim.Elements("Rim").FirstOrDefault(r => (string) r.Attribute("customer") == customerId && (string) r.Attribute("email") == email);
                    var values = new[] { "pin", "userPin", "url", "besUrl", "platform", "platformVersion", "model", "modelName" };
                    if (kept == null)
                    {
                        additions++;
                        rim.Add(kept = new XElement("Rim", new XAttribute("customer", customerId), new XAttribute("email", email)));
                    }
                    else if (Enumerable.Range(0, 4).Any(i => (string) kept.Attribute(values[2 * i]) != (string) mapping.Element(values[2 * i + 1])))
                    {
                        changes++;
                    }
                    for (int i = 0; i < 4; i++)
                    {
                        kept.SetAttributeValue(values[2 * i], (string) mapping.Element(values[2 * i + 1]));
                    }
                    kept.SetAttributeValue("serial", serial);
                }
                return true;
            });
            return ChunkResult(additions, changes, 0, mappings.Length);
        }

        private static readonly XNamespace DirectoryTypes = "http://vendor.example/types/DirectoryService";

        private static XElement ChunkResult(int additions, int changes, int deletions, int total)
        {
            return Result(new XElement("errors", 0), new XElement("changes", changes), new XElement("deletions", deletions),
                new XElement("additions", additions), new XElement("totalAccounts", total), new XElement("errorText", ""));
        }

        private static XElement Customer(Store store, string key)
        {
            XElement customer = CustomerOfKey(store, key);
            if (customer == null)
            {
                throw new UnauthorizedAccessException("registration key " + key + " is not known");
            }
            return customer;
        }
    }
}
