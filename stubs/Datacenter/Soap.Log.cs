// Part of the Datacenter stand-in: the log service's operations that the Vault Box monitor calls.
//
// What is sent is kept in log.xml of the data folder, one element per call:
//   <Message key="<registration key>">text</Message>
//   <Status key="<registration key>"><Entry name="Disk Space" status="true" /></Status>
using System;
using System.Linq;
using System.Xml.Linq;

namespace Datacenter
{
    public static partial class Soap
    {
        private static XElement Log(Store store, SoapCall call)
        {
            XElement kept;
            switch (call.Operation)
            {
                case "log":
                    kept = new XElement("Message", new XAttribute("key", call.Text(0)), call.Text(1));
                    break;
                case "sendVaultBoxStatus":
                    kept = new XElement("Status", new XAttribute("key", call.Text(0)), Items(call, 1).Select(entry =>
                        new XElement("Entry", new XAttribute("name", entry.Element("name").Value), new XAttribute("status", entry.Element("status").Value))));
                    break;
                default:
                    throw new NotSupportedException("operation log/" + call.Operation + " is not answered");
            }
            return store.Update("log", log => { log.Add(kept); return (XElement) null; });
        }
    }
}
