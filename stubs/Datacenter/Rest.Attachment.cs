// Part of the Datacenter stand-in: the vault's attachment download that unstubbing (029's
// MessageAttachmentRequester) calls, GET /wfe/retrieveAttachmentInternal.do?registrationKey=K&keys=S_P_H...
// The archived attachments of message S in partition P are the files of the data folder's
// vault/S_P/; H is the Base64 MD5 of a file's content. Only a known vault box key (vaultboxes.xml) is answered.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace Datacenter
{
    public static partial class Rest
    {
        /// <summary>Answers the download with "Part S H size\n", the content and "\n" per attachment found; returns false for any other call.</summary>
        public static bool Attachment(Store store, HttpListenerContext context)
        {
            if (!context.Request.Url.AbsolutePath.EndsWith("/retrieveAttachmentInternal.do", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            string key = context.Request.QueryString["registrationKey"];
            if (!store.Update("vaultboxes", v => v.Elements("VaultBox").Any(b => (string) b.Attribute("key") == key)))
            {
                Program.Reply(context, 403, "text/plain", "unknown vault box");
                return true;
            }
            var reply = new MemoryStream();
            foreach (string[] id in (context.Request.QueryString.GetValues("keys") ?? new string[0]).Select(k => k.Split(new[] { '_' }, 3)))
            {
                string folder = Path.Combine(store.Folder, "vault", id[0] + "_" + id[1]);
                foreach (string file in Directory.Exists(folder) ? Directory.GetFiles(folder) : new string[0])
                {
                    byte[] content = File.ReadAllBytes(file);
                    string hash = Convert.ToBase64String(MD5.Create().ComputeHash(content));
                    if (hash == id[2])
                    {
                        byte[] header = Encoding.ASCII.GetBytes("Part " + id[0] + " " + hash + " " + content.Length + "\n");
                        reply.Write(header, 0, header.Length);
                        reply.Write(content, 0, content.Length);
                        reply.WriteByte(10);
                    }
                }
            }
            context.Response.ContentType = "application/octet-stream";
            context.Response.ContentLength64 = reply.Length;
            reply.WriteTo(context.Response.OutputStream);
            context.Response.Close();
            return true;
        }
    }
}
