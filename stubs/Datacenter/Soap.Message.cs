// Part of the Datacenter stand-in: the message service's operations that the Harvester's tasks call.
//
// A vault box is known by its registration key (vaultboxes.xml: <VaultBox customer="1" key="..." />).
// Its customer's element of accounts.xml holds the users under manual classification and their policies:
//   <ManualClassification userID="7" systemID="ann@contoso.local">
//     <Policy tag="3" version="1" folder="Inbox\Keep" retainDays="365" createFolder="true" />
//   </ManualClassification>
// and its storage (stubbing) policies with their users, policy 0 holding the users in none:
//   <StubbingPolicy policyID="2" policyName="Older than 30 days" ageThreshold="30" inlineSizeThreshold="1024" attachmentSizeThreshold="1024">
//     <User userID="7" systemID="ann@contoso.local" />
//   </StubbingPolicy>
// The messages the vault boxes match are kept in messages.xml (<Message vaultBox="..." keys="..."
// recipients="..." partition="1" storage="n" />): a message is known by its SMTP key, its mail server key
// or one of its hashes, and kept for the recipients (user ids) the vault boxes name. The classifications
// (tags) the vault boxes send are kept in classifications.xml (<Classification vaultBox="..." partitionID="1"
// storageID="n" userID="7" tag="3" ... />).
// The messages a vault box reports unstubbed are kept in unstubbed.xml. The stubbing task's operations are in Soap.Stubbing.cs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Datacenter
{
    public static partial class Soap
    {
        private static XElement Message(Store store, SoapCall call)
        {
            switch (call.Operation)
            {
                case "retrieveManualClassificationUsers":
                    return ManualClassificationUsers(CustomerOfVaultBox(store, call.Text(0)));
                case "retrieveStubbingUsers":
                    return StubbingUsers(CustomerOfVaultBox(store, call.Text(0)), Items(call, 1).Select(i => i.Value).ToList());
                case "tagMessages":
                    store.Update("classifications", kept =>
                    {
                        kept.Add(Referenced(call.Parameters[1]).Elements().Select(Referenced).Select(r => new XElement("Classification", new XAttribute("vaultBox", call.Text(0)),
                            r.Elements().Where(e => e.Attribute("href") == null).Select(e => new XAttribute(e.Name.LocalName, e.Value)))));
                        return true;
                    });
                    return null;
                case "matchMessages2":
                    return MatchMessages(store, call.Text(1), Referenced(call.Parameters[0]).Elements().Select(Referenced), int.Parse(call.Text(2)), int.Parse(call.Text(3)));
                case "unstubMessages":
                    Expire(store, call.Text(0), Items(call, 1), true);
                    return Unstubbed(store, call.Text(0), Items(call, 1));
                case "retrieveUsersForStubbingPolicy":
                    return StubbingPolicies(CustomerOfVaultBox(store, call.Text(0)));
                case "getPotentialStubOrphans":
                    return StubOrphans(store, call.Text(0), Items(call, 1).Select(i => i.Value));
                case "stubMessages":
                    return Expire(store, call.Text(0), Items(call, 1), false);
                default:
                    throw new NotSupportedException("operation message/" + call.Operation + " is not answered");
            }
        }

        private static XElement CustomerOfVaultBox(Store store, string key)
        {
            string customerId = store.Update("vaultboxes", vaultboxes => vaultboxes.Elements("VaultBox")
                .Where(v => (string) v.Attribute("key") == key).Select(v => (string) v.Attribute("customer")).FirstOrDefault());
            return customerId == null ? null : store.Accounts.Elements("Customer").FirstOrDefault(c => (string) c.Attribute("id") == customerId);
        }

        /// <summary>The users of the vault box's customer under manual classification, none for an unknown vault box.</summary>
        private static XElement ManualClassificationUsers(XElement customer)
        {
            var users = customer == null ? new List<XElement>() : customer.Elements("ManualClassification").ToList();
            return MessageArray("result", "ManualClassificationUserResponse", users.Select(user => new XElement("item",
                new XElement("userID", (string) user.Attribute("userID")),
                new XElement("systemID", (string) user.Attribute("systemID")),
                MessageArray("policies", "ManualClassificationPolicyResponse", user.Elements("Policy").Select(policy => new XElement("item",
                    new[] { "tag", "version", "folder", "retainDays", "createFolder" }.Where(n => policy.Attribute(n) != null)
                        .Select(n => new XElement(n, (string) policy.Attribute(n))))).ToList()))).ToList());
        }

        /// <summary>The storage policies that hold any of these users, each with only those users.</summary>
        private static XElement StubbingUsers(XElement customer, ICollection<string> systemIds)
        {
            var policies = customer == null ? new List<XElement>() : customer.Elements("StubbingPolicy").ToList();
            return MessageArray("result", "StubbingPolicyUserInfoResponse", policies.Select(policy => new { policy, users = policy.Elements("User")
                .Where(u => systemIds.Contains((string) u.Attribute("systemID"))).ToList() }).Where(p => p.users.Count > 0).Select(p => new XElement("item",
                new[] { "policyID", "policyName", "ageThreshold", "inlineSizeThreshold", "attachmentSizeThreshold" }.Where(n => p.policy.Attribute(n) != null)
                    .Select(n => new XElement(n, (string) p.policy.Attribute(n))),
                PrimitiveArray("userIDs", "int", p.users.Select(u => (string) u.Attribute("userID"))),
                PrimitiveArray("systemIDs", "string", p.users.Select(u => (string) u.Attribute("systemID"))))).ToList());
        }

        /// <summary>Keeps the messages the vault box reports restored (unstubbed.xml).</summary>
        private static XElement Unstubbed(Store store, string key, IEnumerable<XElement> requests)
        {
            return store.Update("unstubbed", unstubbed =>
            {
                unstubbed.Add(requests.Select(r => new XElement("Message", new XAttribute("vaultbox", key),
                    r.Elements().Select(e => new XAttribute(e.Name.LocalName, e.Value)))));
                return (XElement) null;
            });
        }

        private static XElement PrimitiveArray(string name, string type, IEnumerable<string> values)
        {
            var items = values.Select(v => new XElement("item", v)).ToList();
            return new XElement(name, new XAttribute(XNamespace.Xmlns + "xsd", "http://www.w3.org/2001/XMLSchema"),
                new XAttribute(XNamespace.Get("http://schemas.xmlsoap.org/soap/encoding/") + "arrayType", "xsd:" + type + "[" + items.Count + "]"), items);
        }

        // MessageImportStatus Found, NotFound, PresentForSpecifiedUsers, NotPresentForSpecifiedUsers; MessageStoreMatches StoreNever, StoreUpdateOnly.
        private const int Found = 0, NotFound = 2, Present = 4, NotPresent = 5, StoreNever = 1, StoreUpdateOnly = 3;

        /// <summary>
        /// Each message not found, found (with where it is stored), or found but not for all the recipients the call names;
        /// a found message asked for users the Datacenter knows by address only (recipient id -1, the archive users) is present for them;
        /// a message or recipient not found is kept unless the call says not to store it. A message found for stubbing is held for the stubs of its users.
        /// </summary>
        private static XElement MatchMessages(Store store, string key, IEnumerable<XElement> constraints, int source, int storeMatches)
        {
            bool keep = storeMatches != StoreNever && storeMatches != StoreUpdateOnly;
            return store.Update("messages", messages => MessageArray("result", "MessageMatchResponse", constraints.Select(c =>
            {
                string[] keys = Referenced(c.Element("hashes")).Elements().Select(h => Referenced(h).Value)
                    .Concat(new[] { "smtp:" + (string) c.Element("smtpKey"), "server:" + (string) c.Element("mailServerKey") }).Where(k => !k.EndsWith(":")).ToArray();
                string[] recipients = Referenced(c.Element("recipientIds")).Elements().Select(r => Referenced(r).Value).ToArray();
                XElement known = messages.Elements("Message").FirstOrDefault(m => (string) m.Attribute("vaultBox") == key && ((string) m.Attribute("keys")).Split(' ').Intersect(keys).Any());
                int status = known == null ? NotFound : recipients.Except(((string) known.Attribute("recipients")).Split(' ')).Any() ? NotPresent
                    : recipients.Length > 0 && recipients.All(r => r == "-1") ? Present : Found;
                if (known == null && keep)
                {
                    messages.Add(known = new XElement("Message", new XAttribute("vaultBox", key), new XAttribute("keys", string.Join(" ", keys)),
                        new XAttribute("recipients", ""), new XAttribute("partition", 1), new XAttribute("storage", messages.Elements().Count() + 1)));
                }
                if (status == Found && source == SourceStubbing)
                {
                    MarkUsers(known, "stubbed", recipients.Concat(new[] { (string) c.Element("senderId") }).Where(u => u != null && u != "0"));
                }
                if (known != null && keep)
                {
                    known.SetAttributeValue("recipients", string.Join(" ", ((string) known.Attribute("recipients")).Split(' ').Union(recipients).Where(r => r != "")));
                }
                return new XElement("item", new XElement("matchType", status), new XElement("partitionID", status == NotFound ? "0" : (string) known.Attribute("partition")),
                    new XElement("storageID", status == NotFound ? "0" : (string) known.Attribute("storage")));
            }).ToList()));
        }

        private static XElement MessageArray(string name, string itemType, ICollection<XElement> items)
        {
            return new XElement(name, new XAttribute(XNamespace.Xmlns + "m", "http://dalronex.com/types/MessageService"),
                new XAttribute(XNamespace.Get("http://schemas.xmlsoap.org/soap/encoding/") + "arrayType", "m:" + itemType + "[" + items.Count + "]"), items);
        }
    }
}
