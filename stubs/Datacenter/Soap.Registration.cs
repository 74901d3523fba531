// Part of the Datacenter stand-in: the registration service's operations.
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
                case "registerValdera":
                    return RegisterValdera(store, call.Text(0), call.Text(1), call.Text(2), call.Text(3), call.Text(4));
                case "unregisterValdera":
                    return Result(store.Update("valderas", valderas =>
                    {
                        XElement valdera = valderas.Elements("Valdera").FirstOrDefault(v => (string) v.Attribute("key") == call.Text(0));
                        valdera?.Remove();
                        return valdera != null;
                    }).ToString().ToLowerInvariant());
                case "saveClientVersion":
                    return SaveClientVersion(store, call);
                default:
                    throw new NotSupportedException("operation registration/" + call.Operation + " is not answered");
            }
        }

        private static XElement RegisterValdera(Store store, string user, string password, string name, string address, string port)
        {
            XElement customer = store.Login(user, password);
            if (customer == null)
            {
                return Result(new XElement("status", ServerRefusedLogin), new XElement("registrationKey"));
            }
            string customerId = (string) customer.Attribute("id");
            return store.Update("valderas", valderas =>
            {
                var registered = valderas.Elements("Valdera").Where(v => (string) v.Attribute("customer") == customerId).ToList();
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
                valderas.Add(new XElement("Valdera", new XAttribute("customer", customerId), new XAttribute("name", name),
                    new XAttribute("address", address), new XAttribute("port", port), new XAttribute("key", key)));
                return Result(new XElement("status", Success), new XElement("registrationKey", key));
            });
        }
    }
}
