// Part of the Datacenter stand-in: the message service's operations of the Harvester's stubbing task.
//
// retrieveUsersForStubbingPolicy answers the vault box's customer's <StubbingPolicy> elements (policy 0,
// the users in no policy, left out) with all their users. A message of messages.xml that a vault box
// matches for stubbing (matchMessages2 with source Stubbing) and that is found is held for the stubs of
// its recipients and sender: their user ids are kept in its "stubbed" attribute. getPotentialStubOrphans
// answers, per user id asked, the messages held for that user's stubs, "expiring" once the vault box
// reported them unreferenced (unstubMessages); stubMessages (a stub found again) takes them off expiry.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Datacenter
{
    public static partial class Soap
    {
        private const int SourceStubbing = 2;

        private static XElement StubbingPolicies(XElement customer)
        {
            var policies = customer == null ? new XElement[0] : customer.Elements("StubbingPolicy").Where(p => (string) p.Attribute("policyID") != "0");
            return StubbingUsers(new XElement("Customer", policies), policies.Elements("User").Select(u => (string) u.Attribute("systemID")).ToList());
        }

        /// <summary>Adds (or with remove, takes away) these user ids to the message's list of this name.</summary>
        private static void MarkUsers(XElement message, string list, IEnumerable<string> users, bool remove = false)
        {
            var kept = ((string) message.Attribute(list) ?? "").Split(' ').Where(u => u != "");
            message.SetAttributeValue(list, string.Join(" ", remove ? kept.Except(users) : kept.Union(users)));
        }

        private static XElement StubbedMessage(XElement messages, string key, XElement request)
        {
            return messages.Elements("Message").FirstOrDefault(m => (string) m.Attribute("vaultBox") == key
                && (string) m.Attribute("partition") == (string) request.Element("partitionID") && (string) m.Attribute("storage") == (string) request.Element("storageID"));
        }

        /// <summary>The requested messages' users go on expiry (expired) or back to plain stub references (restubbed).</summary>
        private static XElement Expire(Store store, string key, IEnumerable<XElement> requests, bool expired)
        {
            return store.Update("messages", messages =>
            {
                foreach (XElement request in requests)
                {
                    XElement message = StubbedMessage(messages, key, request);
                    if (message != null)
                    {
                        MarkUsers(message, "expiring", new[] { (string) request.Element("userID") }, !expired);
                    }
                }
                return (XElement) null;
            });
        }

        private static XElement StubOrphans(Store store, string key, IEnumerable<string> userIds)
        {
            XElement kept = store.Update("messages", messages => new XElement(messages));
            return MessageArray("result", "OrphanUserResponse", userIds.Select(user => new XElement("item", new XElement("userID", user),
                MessageArray("orphanedMessages", "OrphanMessage", kept.Elements("Message")
                    .Where(m => (string) m.Attribute("vaultBox") == key && ((string) m.Attribute("stubbed") ?? "").Split(' ').Contains(user))
                    .Select(m => new XElement("item", new XElement("partitionID", (string) m.Attribute("partition")), new XElement("storageID", (string) m.Attribute("storage")),
                        new XElement("expiring", ((string) m.Attribute("expiring") ?? "").Split(' ').Contains(user) ? "true" : "false"))).ToList()))).ToList());
        }
    }
}
