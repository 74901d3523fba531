// Part of the Datacenter stand-in: the registration service's version checks and the capabilities
// of a registered installation.
//
// The versions come from accounts.xml's <Version current="7.1.0.0" supported="7.0.0.0"
// description="..." downloadUrl="..." url="..." />: a client at the current version is Current (2),
// one at or above the supported version Supported (1), any other, or any without that element,
// OutOfDate (0). An installation is known by the registration key a customer's <Key value="..." />
// holds.
using System;
using System.Linq;
using System.Xml.Linq;

namespace Datacenter
{
    public static partial class Soap
    {
        private static XElement CheckClientVersion(Store store, string clientVersion, string site)
        {
            XElement version = store.Accounts.Element("Version");
            int status = 0;
            if (version != null && Version.Parse(clientVersion) == Version.Parse((string) version.Attribute("current")))
            {
                status = 2;
            }
            else if (version != null && Version.Parse(clientVersion) >= Version.Parse((string) version.Attribute("supported") ?? "99.0"))
            {
                status = 1;
            }
            return Result(new XElement("status", status), new XElement("name", clientVersion),
                new XElement("url", (string) version?.Attribute("url") ?? site + "/tellera"));
        }

        private static XElement CurrentVersion(Store store)
        {
            XElement version = store.Accounts.Element("Version") ?? new XElement("Version");
            return Result(new XElement("name", (string) version.Attribute("current") ?? ""),
                new XElement("description", (string) version.Attribute("description") ?? ""),
                new XElement("downloadUrl", (string) version.Attribute("downloadUrl") ?? ""));
        }

        private static XElement CustomerOfKey(Store store, string key)
        {
            return store.Accounts.Elements("Customer").FirstOrDefault(c => c.Elements("Key").Any(k => (string) k.Attribute("value") == key));
        }
    }
}
