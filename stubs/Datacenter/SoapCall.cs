// Part of the Datacenter stand-in: reads an RPC/encoded SOAP request and writes its response.
using System.Linq;
using System.Xml.Linq;

namespace Datacenter
{
    public class SoapCall
    {
        private static readonly XNamespace Envelope = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace Xsi = "http://www.w3.org/2001/XMLSchema-instance";

        public string Operation { get; private set; }
        public XNamespace Namespace { get; private set; }
        public XElement[] Parameters { get; private set; }
        /// <summary>The stand-in's own address as the client called it (scheme, host and port).</summary>
        public string Site { get; set; }

        public static SoapCall Parse(string body)
        {
            XElement operation = XDocument.Parse(body).Root.Element(Envelope + "Body").Elements().First();
            return new SoapCall
            {
                Operation = operation.Name.LocalName,
                Namespace = operation.Name.Namespace,
                Parameters = operation.Elements().ToArray(),
            };
        }

        /// <summary>The text of the parameter at this position (RPC parameters come in the operation's order).</summary>
        public string Text(int position)
        {
            XElement parameter = Parameters[position];
            return parameter.Attribute(Xsi + "nil") != null ? null : parameter.Value;
        }

        public string Response(XElement result)
        {
            XElement response = new XElement(Namespace + (Operation + "Response"));
            if (result != null)
            {
                response.Add(result);
            }
            return new XDocument(new XElement(Envelope + "Envelope",
                new XAttribute(XNamespace.Xmlns + "soap", Envelope),
                new XAttribute(XNamespace.Xmlns + "xsi", Xsi),
                new XElement(Envelope + "Body", response))).ToString(SaveOptions.DisableFormatting);
        }
    }
}
