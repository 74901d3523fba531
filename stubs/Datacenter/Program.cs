// Stand-in for the vendor's Datacenter, a server that can't be had here. It listens on
// 127.0.0.1, answers the SOAP operations (Legacy/*) and REST calls (Services/*) that the
// project's clients make, signs in against the accounts file of its data folder and keeps
// everything sent to it in that folder. It grants nothing that the accounts file does not hold.
//
//   mono bin/Datacenter.exe <port> <data folder>
//
// The data folder holds accounts.xml (written by a test or a run):
//   <Datacenter>
//     <Customer id="1" name="Example" versionStatus="0">
//       <User name="root@example" password="secret" />
//       <Capability name="..." value="..." />   (one element per value)
//       <Branding brandName="..." abbrvAppName="..." fullAppName="..." installDir="..." />
//     </Customer>
//   </Datacenter>
// and the branding files it serves at /branding/<customer id>/<file> (branding/<customer id>/),
// and the recovery archives at /recovery/<customer id>/<file> (see Soap.Recovery.cs).
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace Datacenter
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.WriteLine("Usage: Datacenter <port> <data folder>");
                return;
            }
            Store store = new Store(args[1]);
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", int.Parse(args[0])));
            listener.Start();
            Console.WriteLine("Datacenter stand-in listening on 127.0.0.1:{0}", args[0]);
            while (listener.IsListening)
            {
                HttpListenerContext context = listener.GetContext();
                try
                {
                    Serve(store, context, args[1]);
                }
                catch (Exception e)
                {
                    Console.WriteLine("{0} {1}: {2}", context.Request.HttpMethod, context.Request.Url, e);
                    Reply(context, 500, "text/plain", e.Message);
                }
            }
        }

        private static void Serve(Store store, HttpListenerContext context, string folder)
        {
            MemoryStream raw = new MemoryStream();
            context.Request.InputStream.CopyTo(raw);
            string body = Encoding.UTF8.GetString(raw.ToArray());
            string service = context.Request.Url.Segments[context.Request.Url.Segments.Length - 1].Trim('/');
            if (body.Contains("Envelope"))
            {
                SoapCall call = SoapCall.Parse(body);
                call.Site = context.Request.Url.GetLeftPart(UriPartial.Authority);
                XElement result = Soap.Handle(store, service, call);
                Reply(context, 200, "text/xml; charset=utf-8", call.Response(result));
            }
            else if (context.Request.Url.AbsolutePath.Contains("/foldersync/services/"))
            {
                Rest.FolderSync(store, context, raw.ToArray());
            }
            else if (context.Request.Url.AbsolutePath.StartsWith("/xfile/"))
            {
                Upload.Save(store, folder, context.Request.Url.AbsolutePath, context.Request.ContentType, raw.ToArray());
                Reply(context, 200, "text/plain", "");
            }
            else if (context.Request.Url.AbsolutePath == "/")
            {
                // The site's root sends a browser to the web front end's sign-in.
                context.Response.Redirect(context.Request.Url.GetLeftPart(UriPartial.Authority) + "/WFE/");
                context.Response.Close();
            }
            else if (Rest.InstantMessage(store, context))
            {
            }
            else if (Rest.Attachment(store, context))
            {
            }
            else if (store.Download(DownloadPath(context.Request)) != null && store.MayDownload(context.Request.Url.AbsolutePath, context.Request.Headers["Authorization"]))
            {
                Reply(context, 200, "application/octet-stream", File.ReadAllBytes(store.Download(DownloadPath(context.Request))));
            }
            else
            {
                Reply(context, 404, "text/plain", "unknown resource " + context.Request.Url.AbsolutePath);
            }
        }

        internal static void Reply(HttpListenerContext context, int status, string contentType, string text)
        {
            Reply(context, status, contentType, Encoding.UTF8.GetBytes(text));
        }

        private static void Reply(HttpListenerContext context, int status, string contentType, byte[] bytes)
        {
            context.Response.StatusCode = status;
            context.Response.ContentType = contentType;
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        /// <summary>A user's archive of a recovery archive's content (?userId=N) is the file N.zip in the content's folder.</summary>
        private static string DownloadPath(HttpListenerRequest request)
        {
            string user = request.QueryString["userId"];
            return request.Url.AbsolutePath + (user != null ? "/" + user + ".zip" : "");
        }
    }
}
