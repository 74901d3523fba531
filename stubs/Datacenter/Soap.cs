// Part of the Datacenter stand-in: the SOAP operations (Legacy/*), by service and operation.
using System;
using System.Linq;
using System.Xml.Linq;

namespace Datacenter
{
    public static partial class Soap
    {
        /// <summary>Answers one operation of a service (the last segment of the proxy's URL).</summary>
        public static XElement Handle(Store store, string service, SoapCall call)
        {
            if (service == "valdera" && call.Operation == "getValderaConfigByKey")
            {
                return ValderaConfig(store, call.Text(0));
            }
            if (service == "directory" && call.Operation == "getServerInfoForOrgByKey")
            {
                return ServerInfo(CustomerOfKey(store, call.Text(0)), call.Text(1));
            }
            if (service == "registration" && new[] { "loginUsingRegistration", "registerOutlookUsers", "logDistributedSyncData" }.Contains(call.Operation))
            {
                return SyncRegistration(store, call);
            }
            switch (service)
            {
                case "directory":
                    return Directory(store, call);
                case "registration":
                    return Registration(store, call);
                case "valdera":
                    return Valdera(store, call);
                case "auth":
                    return Auth(store, call);
                case "message":
                    return Message(store, call);
                case "recovery":
                    return Recovery(store, call);
                case "log":
                    return Log(store, call);
                default:
                    throw new NotSupportedException("service " + service + " is not answered");
            }
        }

        private static XElement Result(params object[] content)
        {
            return new XElement("result", content);
        }
    }
}
