// Part of the Datacenter stand-in: the VALDERA service's operations (what a VALDERA server polls for)
// and the registration service's saveClientVersion that it sends on start.
//
// A VALDERA is known by the registration key that registerValdera gave it (valderas.xml). Its
// customer's element of accounts.xml may hold the configuration it is given:
//   <ValderaConfig version="1" rewriteSuffix="-ex" />      the VALDERAs are the customer's registered ones
//   <EventSinkConfig version="1"><Address>a@example.com</Address></EventSinkConfig>
//   <ReplicationConfig version="1"><User>a@example.com</User><Server name="..." vaultBox="..." /></ReplicationConfig>
//   <ExchangeServer dn="..." />                            the sink servers that may connect
//   <RimPush message="1" pin="2100000a" besServer="http://127.0.0.1:9000/push" data="..." />
// Each configuration is sent when the VALDERA's version differs from it, each push once (rimpushes.xml);
// the server data a VALDERA sends is kept in servers.xml.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Datacenter
{
    public static partial class Soap
    {
        private static readonly XNamespace SoapEnc = "http://schemas.xmlsoap.org/soap/encoding/";
        private static readonly XNamespace XsiNamespace = "http://www.w3.org/2001/XMLSchema-instance";

        // Legacy.ValderaService.RimDataResponse.status
        private const int RimKnown = 1, RimUnknown = 2;

        private static XElement Valdera(Store store, SoapCall call)
        {
            XElement customer = CustomerOfValdera(store, call.Text(0));
            switch (call.Operation)
            {
                case "getRimConfig":
                    return GetRimConfig(store, customer, Referenced(call.Parameters[1]));
                case "sendServerData":
                    store.Update("servers", servers =>
                    {
                        servers.Elements("Servers").Where(s => (string) s.Attribute("key") == call.Text(0)).Remove();
                        servers.Add(new XElement("Servers", new XAttribute("key", call.Text(0)),
                            Referenced(call.Parameters[3]).Elements().Select(Referenced).Select(s => new XElement("Server",
                                s.Elements().Select(e => new XAttribute(e.Name.LocalName, e.Value))))));
                        return true;
                    });
                    return EncodedStrings(customer == null ? new string[0]
                        : customer.Elements("ExchangeServer").Select(s => (string) s.Attribute("dn")));
                default:
                    throw new NotSupportedException("operation valdera/" + call.Operation + " is not answered");
            }
        }

        private static XElement SaveClientVersion(Store store, SoapCall call)
        {
            store.Update("valderas", valderas =>
            {
                foreach (XElement valdera in valderas.Elements("Valdera").Where(v => (string) v.Attribute("key") == call.Text(0)))
                {
                    valdera.SetAttributeValue("version", call.Text(1));
                }
                return true;
            });
            return null;
        }

        private static XElement CustomerOfValdera(Store store, string key)
        {
            string customerId = store.Update("valderas", valderas => valderas.Elements("Valdera")
                .Where(v => (string) v.Attribute("key") == key).Select(v => (string) v.Attribute("customer")).FirstOrDefault());
            return customerId == null ? null : store.Accounts.Elements("Customer").FirstOrDefault(c => (string) c.Attribute("id") == customerId);
        }

        private static XElement GetRimConfig(Store store, XElement customer, XElement request)
        {
            if (customer == null)
            {
                return Result(new XElement("status", RimUnknown));
            }
            XElement result = Result(new XElement("status", RimKnown),
                new XAttribute(XNamespace.Xmlns + "soapenc", SoapEnc), new XAttribute(XNamespace.Xmlns + "xsd", "http://www.w3.org/2001/XMLSchema"));
            XElement valdera = ChangedConfig(customer, "ValderaConfig", request, "valderaConfigVersion");
            string customerId = (string) customer.Attribute("id");
            if (valdera != null)
            {
                List<XElement> registered = store.Update("valderas", valderas => valderas.Elements("Valdera")
                    .Where(v => (string) v.Attribute("customer") == customerId).ToList());
                result.Add(new XElement("valderaConfig", new XElement("versionNumber", (string) valdera.Attribute("version")),
                    new XElement("rewriteSuffix", (string) valdera.Attribute("rewriteSuffix")),
                    EncodedStrings(registered.Select(v => (string) v.Attribute("address")), "addrs"),
                    EncodedStrings(registered.Select(v => (string) v.Attribute("name")), "names"),
                    EncodedList("ports", "xsd:int", registered.Select(v => (string) v.Attribute("port")))));
            }
            XElement sink = ChangedConfig(customer, "EventSinkConfig", request, "sinkConfigVersion");
            if (sink != null)
            {
                result.Add(new XElement("eventSinkConfig", new XElement("versionNumber", (string) sink.Attribute("version")),
                    EncodedStrings(sink.Elements("Address").Select(a => a.Value), "rewriteAddrs")));
            }
            XElement replication = ChangedConfig(customer, "ReplicationConfig", request, "replicationConfigVersion");
            if (replication != null)
            {
                result.Add(new XElement("replicationConfig", new XElement("customerID", (string) customer.Attribute("id")),
                    new XElement("versionNumber", (string) replication.Attribute("version")),
                    EncodedStrings(replication.Elements("User").Select(u => u.Value), "enabledUsers"),
                    new XElement("replicationServers", new XAttribute(XsiNamespace + "type", "soapenc:Array"),
                        new XAttribute(SoapEnc + "arrayType", "types:ReplicationServer[" + replication.Elements("Server").Count() + "]"),
                        new XAttribute(XNamespace.Xmlns + "types", "http://dalronex.com/types/ValderaService"),
                        replication.Elements("Server").Select(s => new XElement("item", new XAttribute(XsiNamespace + "type", "types:ReplicationServer"),
                            new XElement("serverInternalName", (string) s.Attribute("name")),
                            new XElement("vaultBoxAddress", (string) s.Attribute("vaultBox")))))));
            }
            List<XElement> pushes = store.Update("rimpushes", sent =>
            {
                List<XElement> all = customer.Elements("RimPush").ToList(), pending = new List<XElement>();
                for (int i = 0; i < all.Count; i++)
                {
                    if (!sent.Elements("Sent").Any(s => (string) s.Attribute("customer") == customerId && (int) s.Attribute("index") == i))
                    {
                        pending.Add(all[i]);
                        sent.Add(new XElement("Sent", new XAttribute("customer", customerId), new XAttribute("index", i)));
                    }
                }
                return pending;
            });
            if (pushes.Count > 0)
            {
                result.Add(new XElement("rimConfig",
                    EncodedList("pushMessages", "xsd:int", pushes.Select(p => (string) p.Attribute("message"))),
                    EncodedStrings(pushes.Select(p => (string) p.Attribute("pin")), "pushPins"),
                    EncodedStrings(pushes.Select(p => (string) p.Attribute("besServer")), "besServers"),
                    EncodedStrings(pushes.Select(p => (string) p.Attribute("data")), "pushData")));
            }
            return result;
        }

        /// <summary>The customer's configuration element of this name, when its version is not the one the VALDERA holds.</summary>
        private static XElement ChangedConfig(XElement customer, string name, XElement request, string versionField)
        {
            XElement config = customer.Element(name);
            return config != null && (string) config.Attribute("version") != request.Element(versionField).Value ? config : null;
        }

        /// <summary>An RPC/encoded value that stands elsewhere in the body (href="#id") is read from there.</summary>
        private static XElement Referenced(XElement element)
        {
            string href = (string) element.Attribute("href");
            return href == null ? element : element.Document.Descendants().First(e => (string) e.Attribute("id") == href.Substring(1));
        }

        private static XElement EncodedStrings(IEnumerable<string> items, string name = "result")
        {
            return EncodedList(name, "xsd:string", items);
        }

        private static XElement EncodedList(string name, string type, IEnumerable<string> items)
        {
            List<string> list = items.ToList();
            return new XElement(name, new XAttribute(XNamespace.Xmlns + "soapenc", SoapEnc),
                new XAttribute(XNamespace.Xmlns + "xsd", "http://www.w3.org/2001/XMLSchema"),
                new XAttribute(XsiNamespace + "type", "soapenc:Array"), new XAttribute(SoapEnc + "arrayType", type + "[" + list.Count + "]"),
                list.Select(item => new XElement("item", item)));
        }
    }
}
