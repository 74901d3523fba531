// Part of the Datacenter stand-in: the recovery service's operations. A customer's archives are its
// Archive elements in accounts.xml (<Archive name="..." file="..." content="..." mailboxes="2"
// messages="10" type="1" owner="true" reviewerGroup="" />, type 1 recovery, 2 discovery); their files
// lie in recovery/<customer id>/ of the data folder and are downloaded from /recovery/<customer id>/<file>.
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Datacenter
{
    public static partial class Soap
    {
        private static XElement Recovery(Store store, SoapCall call)
        {
            switch (call.Operation)
            {
                case "listAvailableIndexFiles":
                case "listAvailableArchives":
                    return Archives(store, CustomerOfId(store, call.Text(0)), null, call.Site, false);
                case "listAvailableIndexFiles2":
                    return Archives(store, store.Login(call.Text(0), call.Text(1)), call.Text(2), call.Site, false);
                case "listAvailableIndexFiles3":
                    return Archives(store, store.Login(call.Text(0), call.Text(1)), call.Text(2), call.Site, true);
                default:
                    throw new System.NotSupportedException("operation recovery/" + call.Operation + " is not answered");
            }
        }

        private static XElement CustomerOfId(Store store, string id)
        {
            return store.Accounts.Elements("Customer").FirstOrDefault(c => (string) c.Attribute("id") == id);
        }

        /// <summary>The customer's archives (of one type, when named), as RecoveryArchive or RecoveryArchive2 items; none when the sign-in failed.</summary>
        private static XElement Archives(Store store, XElement customer, string type, string site, bool withOwner)
        {
            string id = customer == null ? null : (string) customer.Attribute("id");
            var archives = customer == null ? new XElement[0] : customer.Elements("Archive")
                .Where(a => string.IsNullOrEmpty(type) || (string) a.Attribute("type") == type).ToArray();
            var items = archives.Select(a =>
            {
                string file = (string) a.Attribute("file"), content = (string) a.Attribute("content");
                string path = store.Download("/recovery/" + id + "/" + file);
                var item = new XElement("item",
                    new XElement("mailboxCount", (string) a.Attribute("mailboxes") ?? "0"),
                    new XElement("messageCount", (string) a.Attribute("messages") ?? "0"),
                    new XElement("name", (string) a.Attribute("name")),
                    new XElement("sizeInBytes", path == null ? -1 : new FileInfo(path).Length),
                    new XElement("url", site + "/recovery/" + id + "/" + file),
                    new XElement("contentUrl", content == null ? null : site + "/recovery/" + id + "/" + content));
                if (withOwner)
                {
                    item.Add(new XElement("owner", (string) a.Attribute("owner") ?? "true"),
                        new XElement("archiveType", (string) a.Attribute("type") ?? "1"),
                        new XElement("reviewerGroupName", (string) a.Attribute("reviewerGroup") ?? ""));
                }
                return item;
            }).ToList();
            return Result(new XAttribute(XNamespace.Xmlns + "t", "http://dalronex.com/types/RecoveryService"),
                new XAttribute(XNamespace.Get("http://schemas.xmlsoap.org/soap/encoding/") + "arrayType",
                    (withOwner ? "t:RecoveryArchive2[" : "t:RecoveryArchive[") + items.Count + "]"), items);
        }
    }
}
