// Part of the Datacenter stand-in: the REST calls of the Lync archive service (036). The discovery
// service lists the customer's APIs (an <Api name="..." path="..."/> element of its Customer in
// accounts.xml, href = this site + "/" + path), and the instant message API answers the customer's
// retention (<Customer imRetentionDays="n">; 404 when the customer is not enabled for instant
// messaging). Both ask for a registration key of the customer (<Key value="..."/>) as Authorization.
using System.Linq;
using System.Net;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;

namespace Datacenter
{
    public static partial class Rest
    {
        /// <summary>Answers GET .../servicediscovery/apis/{client}/{version}/{customer id} and
        /// GET .../retentionpolicy/{customer id}; returns false for any other call.</summary>
        public static bool InstantMessage(Store store, HttpListenerContext context)
        {
            string[] parts = context.Request.Url.AbsolutePath.Trim('/').Split('/');
            bool discovery = parts.Length >= 5 && parts[parts.Length - 5] == "servicediscovery";
            if (!discovery && (parts.Length < 2 || parts[parts.Length - 2] != "retentionpolicy"))
            {
                return false;
            }
            string key = context.Request.Headers["Authorization"];
            XElement customer = store.Accounts.Elements("Customer").FirstOrDefault(c =>
                (string) c.Attribute("id") == parts[parts.Length - 1] && c.Elements("Key").Any(k => (string) k.Attribute("value") == key));
            if (customer == null)
            {
                Program.Reply(context, 401, "text/plain", "unknown registration key for customer " + parts[parts.Length - 1]);
            }
            else if (discovery)
            {
                string site = context.Request.Url.GetLeftPart(System.UriPartial.Authority) + "/";
                var entries = customer.Elements("Api").Select((api, i) => new JObject(new JProperty("name", (string) api.Attribute("name")),
                    new JProperty("id", i + 1), new JProperty("href", site + (string) api.Attribute("path"))));
                Program.Reply(context, 200, "application/json", new JObject(new JProperty("ServiceEntryList",
                    new JObject(new JProperty("ServiceEntry", new JArray(entries))))).ToString());
            }
            else if (customer.Attribute("imRetentionDays") == null)
            {
                Program.Reply(context, 404, "text/plain", "customer is not enabled for instant messaging");
            }
            else
            {
                Program.Reply(context, 200, "application/json", new JObject(new JProperty("IMRetentionPolicyResult",
                    new JObject(new JProperty("maxRetentionPeriod", (int) customer.Attribute("imRetentionDays"))))).ToString());
            }
            return true;
        }
    }
}
