// Part of the Datacenter stand-in: the message service's operations that the Harvester's tasks call.
//
// A vault box is known by its registration key (vaultboxes.xml: <VaultBox customer="1" key="..." />).
// Its customer's element of accounts.xml holds the users under manual classification and their policies:
//   <ManualClassification userID="7" systemID="ann@contoso.local">
//     <Policy tag="3" version="1" folder="Inbox\Keep" retainDays="365" createFolder="true" />
//   </ManualClassification>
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

        private static XElement MessageArray(string name, string itemType, ICollection<XElement> items)
        {
            return new XElement(name, new XAttribute(XNamespace.Xmlns + "m", "http://dalronex.com/types/MessageService"),
                new XAttribute(XNamespace.Get("http://schemas.xmlsoap.org/soap/encoding/") + "arrayType", "m:" + itemType + "[" + items.Count + "]"), items);
        }
    }
}
