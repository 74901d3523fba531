using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Backend.Tests.Datacenter
{
    /// <summary>An HTTP listener on 127.0.0.1 that answers each request with one canned status and body and keeps what it was sent.</summary>
    public sealed class StubHttpServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();

        public StubHttpServer(int status, string contentType, string body)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            BaseUrl = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            _listener.Prefixes.Add(BaseUrl);
            _listener.Start();
            Task.Run(() =>
            {
                while (_listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = _listener.GetContext(); } catch (Exception) { return; }
                    Path = context.Request.Url.AbsolutePath;
                    using (var reader = new StreamReader(context.Request.InputStream))
                        Request = reader.ReadToEnd();
                    byte[] bytes = Encoding.UTF8.GetBytes(body);
                    context.Response.StatusCode = status;
                    context.Response.ContentType = contentType;
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
            });
        }

        public string BaseUrl { get; private set; }
        public string Path { get; private set; }
        public string Request { get; private set; }

        /// <summary>A SOAP 1.1 RPC/encoded reply: the operation's response element holding the result.</summary>
        public static StubHttpServer Soap(string wsdlNamespace, string operation, string result)
        {
            return new StubHttpServer(200, "text/xml; charset=utf-8",
                "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
                "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:soapenc=\"http://schemas.xmlsoap.org/soap/encoding/\">" +
                "<soap:Body soap:encodingStyle=\"http://schemas.xmlsoap.org/soap/encoding/\">" +
                "<tns:" + operation + "Response xmlns:tns=\"" + wsdlNamespace + "\">" + result + "</tns:" + operation + "Response>" +
                "</soap:Body></soap:Envelope>");
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
