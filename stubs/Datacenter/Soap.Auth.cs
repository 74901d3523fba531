// Part of the Datacenter stand-in: the auth service, which hands the Windows sign-in requests of
// pendingAuth.xml to the authentication manager and keeps its replies and reported status there.
//   <pendingAuth>
//     <Request id="1" key="<manager's registration key>" userName="ann" password="..." domain="CORP" />
//   </pendingAuth>
// A reply sets status="0" (signed in), "1" (denied) or "-1" (not decided) on its request, which is
// then no longer handed out. The manager's last reported status is kept as <Manager key= orgName= status= reported= />;
// one that reported itself unavailable (2) gets no requests until it reports OK (1).
using System;
using System.Linq;
using System.Xml.Linq;

namespace Datacenter
{
    public static partial class Soap
    {
        private const int StatusControllerOk = 1, StatusControllerUnavailable = 2;

        private static XElement Auth(Store store, SoapCall call)
        {
            string key = call.Text(0);
            switch (call.Operation)
            {
                case "getAuthenticationRequests":
                    return store.Update("pendingAuth", pending =>
                    {
                        int status = int.Parse(call.Text(2));
                        XElement manager = pending.Elements("Manager").FirstOrDefault(m => (string) m.Attribute("key") == key);
                        if (status == StatusControllerOk || status == StatusControllerUnavailable)
                        {
                            manager?.Remove();
                            pending.AddFirst(manager = new XElement("Manager", new XAttribute("key", key), new XAttribute("orgName", call.Text(1) ?? ""),
                                new XAttribute("status", status), new XAttribute("reported", DateTime.Now.ToString("s"))));
                        }
                        XElement[] requests = (int?) manager?.Attribute("status") == StatusControllerUnavailable ? new XElement[0]
                            : pending.Elements("Request").Where(r => (string) r.Attribute("key") == key && r.Attribute("status") == null)
                                .Select(r => new XElement("item", new XElement("id", (string) r.Attribute("id")),
                                    new XElement("userName", (string) r.Attribute("userName")), new XElement("password", (string) r.Attribute("password")),
                                    new XElement("domain", (string) r.Attribute("domain")))).ToArray();
                        return EncodedArray("AuthenticationRequest", requests);
                    });
                case "sendAuthenticationReplies":
                    store.Update("pendingAuth", pending =>
                    {
                        foreach (XElement reply in Items(call, 1))
                        {
                            XElement request = pending.Elements("Request").FirstOrDefault(
                                r => (string) r.Attribute("key") == key && (string) r.Attribute("id") == (string) reply.Element("id"));
                            request?.SetAttributeValue("status", (int) reply.Element("status"));
                        }
                        return true;
                    });
                    return null;
                default:
                    throw new NotSupportedException("operation auth/" + call.Operation + " is not answered");
            }
        }

        private static readonly XNamespace SoapEncoding = "http://schemas.xmlsoap.org/soap/encoding/", AuthTypes = "http://dalronex.com/types/AuthService";
        private static readonly XName XsiType = XName.Get("type", "http://www.w3.org/2001/XMLSchema-instance");

        /// <summary>An RPC/encoded array result of items of this type of the auth service.</summary>
        private static XElement EncodedArray(string type, XElement[] items)
        {
            foreach (XElement item in items)
            {
                item.SetAttributeValue(XsiType, "auth:" + type);
            }
            return Result(new XAttribute(XNamespace.Xmlns + "auth", AuthTypes), new XAttribute(XNamespace.Xmlns + "soapenc", SoapEncoding),
                new XAttribute(XsiType, "soapenc:Array"), new XAttribute(SoapEncoding + "arrayType", "auth:" + type + "[" + items.Length + "]"), items);
        }

        /// <summary>The items of an RPC/encoded array parameter, following the references (href="#id") the client sends.</summary>
        private static XElement[] Items(SoapCall call, int position)
        {
            Func<XElement, XElement> follow = e => e.Attribute("href") == null ? e
                : e.Document.Descendants().First(d => "#" + (string) d.Attribute("id") == (string) e.Attribute("href"));
            return follow(call.Parameters[position]).Elements().Select(follow).ToArray();
        }
    }
}
