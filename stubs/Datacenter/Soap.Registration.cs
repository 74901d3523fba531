// Part of the Datacenter stand-in: the registration service's operations.
//
// A customer's registered SyncManagers are its keys in accounts.xml that name their instance and
// machine: <Key value="1.GUID" name="Contoso" machine="SERVER1" primary="true" />, primary or
// secondary (primary="false"). getSyncManagerInstances lists the customer's primary ones;
// registerSyncManager adds a key, and a new primary makes the primary of that instance name secondary.
using System;
using System.Linq;
using System.Xml.Linq;

namespace Datacenter
{
    public static partial class Soap
    {
        // Legacy.RegistrationService.RegistrationStatusCodes
        private const int Success = 1, ServerRefusedLogin = 2, DuplicateName = 3, DuplicateAddress = 4;

        private static XElement Registration(Store store, SoapCall call)
        {
            switch (call.Operation)
            {
                case "checkClientVersion":
                    return CheckClientVersion(store, call.Text(0), call.Site);
                case "getCurrentVersion":
                    return CurrentVersion(store);
                case "getCustomerCapabilitiesByKey":
                    return CustomerCapabilities(CustomerOfKey(store, call.Text(0)));
                case "registerValdera":
                    return RegisterValdera(store, call.Text(0), call.Text(1), call.Text(2), call.Text(3), call.Text(4));
                case "unregisterValdera":
                    return Unregister(store, "valderas", "Valdera", call.Text(0));
                case "registerAuthController":
                    return RegisterValdera(store, call.Text(0), call.Text(1), call.Text(2), call.Text(3), "", "auths", "Auth");
                case "unregisterClient":
                    return UnregisterClient(store, call.Text(0));
                case "unregisterAuthController":
                    return Unregister(store, "auths", "Auth", call.Text(0));
                case "unregisterVaultBox":
                    return Unregister(store, "vaultboxes", "VaultBox", call.Text(0));
                case "login":
                case "login2":
                case "login3":
                case "getCustomerCapabilitiesByLogin":
                    return CustomerCapabilities(store.Login(call.Text(0), call.Text(1)));
                case "getBrandingInfo3":
                    return BrandingInfo(store.Login(call.Text(0), call.Text(1)), call.Site);
                case "getPrivateXmlKey":
                    XElement customer = store.Login(call.Text(0), call.Text(1));
                    return Result(customer == null ? "" : (string) customer.Element("PrivateKey") ?? "");
                case "saveClientVersion":
                    return SaveClientVersion(store, call);
                case "getSyncManagerInstances":
                    return SyncManagerInstances(CustomerOfId(store, call.Text(0)));
                case "registerSyncManager":
                    return RegisterSyncManager(store, call.Text(0), call.Text(1), bool.Parse(call.Text(2)), call.Text(3));
                default:
                    throw new NotSupportedException("operation registration/" + call.Operation + " is not answered");
            }
        }

        /// <summary>Registers a VALDERA (or, with another collection, a component such as an Authentication Manager).</summary>
        private static XElement RegisterValdera(Store store, string user, string password, string name, string address, string port,
            string collection = "valderas", string element = "Valdera")
        {
            XElement customer = store.Login(user, password);
            if (customer == null)
            {
                return Result(new XElement("status", ServerRefusedLogin), new XElement("registrationKey"));
            }
            string customerId = (string) customer.Attribute("id");
            return store.Update(collection, valderas =>
            {
                var registered = valderas.Elements(element).Where(v => (string) v.Attribute("customer") == customerId).ToList();
                if (registered.Any(v => string.Equals((string) v.Attribute("name"), name, StringComparison.OrdinalIgnoreCase)))
                {
                    return Result(new XElement("status", DuplicateName), new XElement("registrationKey"));
                }
                if (registered.Any(v => string.Equals((string) v.Attribute("address"), address, StringComparison.OrdinalIgnoreCase)
                                        && (string) v.Attribute("port") == port))
                {
                    return Result(new XElement("status", DuplicateAddress), new XElement("registrationKey"));
                }
                string key = customerId + "." + Guid.NewGuid().ToString("D").ToUpperInvariant();
                valderas.Add(new XElement(element, new XAttribute("customer", customerId), new XAttribute("name", name),
                    new XAttribute("address", address), new XAttribute("port", port), new XAttribute("key", key)));
                return Result(new XElement("status", Success), new XElement("registrationKey", key));
            });
        }

        private static XElement Unregister(Store store, string collection, string element, string key)
        {
            return Result(store.Update(collection, registered =>
            {
                XElement found = registered.Elements(element).FirstOrDefault(v => (string) v.Attribute("key") == key);
                found?.Remove();
                return found != null;
            }).ToString().ToLowerInvariant());
        }

        /// <summary>Unregisters a sync client: its key (a customer's Key in accounts.xml) is removed, so it no longer signs in.</summary>
        private static XElement UnregisterClient(Store store, string key)
        {
            return Result(store.Update("accounts", accounts =>
            {
                XElement found = accounts.Elements("Customer").Elements("Key").FirstOrDefault(k => (string) k.Attribute("value") == key);
                found?.Remove();
                return found != null;
            }).ToString().ToLowerInvariant());
        }

        /// <summary>The customer's primary SyncManagers as RegistrationData items (key, machine and instance name).</summary>
        private static XElement SyncManagerInstances(XElement customer)
        {
            var primaries = customer == null ? new XElement[0] : customer.Elements("Key").Where(k => (string) k.Attribute("primary") == "true").ToArray();
            return Array("result", "t:RegistrationData", primaries.Select(k => new XElement("item", new XElement("registrationKey", (string) k.Attribute("value")),
                new XElement("machineName", (string) k.Attribute("machine")), new XElement("orgName", (string) k.Attribute("name")))).ToList());
        }

        /// <summary>Registers a SyncManager of the customer under a new key (customer id.GUID); an unknown customer is refused.</summary>
        private static XElement RegisterSyncManager(Store store, string customerId, string instanceName, bool isPrimary, string machineName)
        {
            return store.Update("accounts", accounts =>
            {
                XElement customer = accounts.Elements("Customer").FirstOrDefault(c => (string) c.Attribute("id") == customerId);
                if (customer == null)
                {
                    return Result(new XElement("status", ServerRefusedLogin), new XElement("registrationKey"));
                }
                if (isPrimary)
                {
                    foreach (XElement primary in customer.Elements("Key").Where(k => (string) k.Attribute("primary") == "true" && (string) k.Attribute("name") == instanceName))
                    {
                        primary.SetAttributeValue("primary", "false");
                    }
                }
                string key = customerId + "." + Guid.NewGuid().ToString("D").ToUpperInvariant();
                customer.Add(new XElement("Key", new XAttribute("value", key), new XAttribute("name", instanceName),
                    new XAttribute("machine", machineName), new XAttribute("primary", isPrimary ? "true" : "false")));
                return Result(new XElement("status", Success), new XElement("registrationKey", key));
            });
        }

        /// <summary>A LoginResp: the customer's Capability elements (one per value) as name and values.</summary>
        private static XElement CustomerCapabilities(XElement customer)
        {
            if (customer == null)
            {
                return Result(new XElement("status", ServerRefusedLogin));
            }
            var capabilities = customer.Elements("Capability").GroupBy(c => (string) c.Attribute("name")).ToList();
            return Result(new XElement("status", Success), Array("capabilities", "t:CustomerCapability", capabilities.Select(c =>
                new XElement("item", new XElement("capName", c.Key), Array("values", "xsd:string",
                    c.Select(v => new XElement("item", (string) v.Attribute("value"))).ToList()))).ToList()));
        }

        /// <summary>A BrandingInfo from the customer's Branding element; its files are downloaded from /branding/customer id.</summary>
        private static XElement BrandingInfo(XElement customer, string site)
        {
            if (customer == null)
            {
                return Result(new XElement("status", ServerRefusedLogin));
            }
            XElement branding = customer.Element("Branding") ?? new XElement("Branding");
            return Result(new XElement("status", Success),
                customer.Element("Branding") == null ? null : new XElement("downloadURL", site + "/branding/" + (string) customer.Attribute("id")),
                new[] { "abbrvAppName", "fullAppName", "brandName", "installDir" }.Select(n => new XElement(n, (string) branding.Attribute(n) ?? "")));
        }

        private static XElement Array(string name, string itemType, System.Collections.Generic.ICollection<XElement> items)
        {
            return new XElement(name, new XAttribute(XNamespace.Xmlns + "t", "http://dalronex.com/types/RegistrationService"),
                new XAttribute(XNamespace.Xmlns + "xsd", "http://www.w3.org/2001/XMLSchema"),
                new XAttribute(XNamespace.Get("http://schemas.xmlsoap.org/soap/encoding/") + "arrayType", itemType + "[" + items.Count + "]"), items);
        }
    }
}
