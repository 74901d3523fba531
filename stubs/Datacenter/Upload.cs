// Part of the Datacenter stand-in: the file uploads of the sync tasks (REST, POST of a form with one
// file to /xfile/<kind>/<key>/<serial>[/<type>/<run type>]). The file is kept as
// uploads/<key>/<serial>/<file name> in the data folder and listed in uploads.xml.
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace Datacenter
{
    public static class Upload
    {
        public static void Save(Store store, string folder, string path, string contentType, byte[] body)
        {
            string[] parts = path.Trim('/').Split('/');
            if (!store.Accounts.Elements("Customer").Any(c => c.Elements("Key").Any(k => (string) k.Attribute("value") == parts[2])))
            {
                throw new UnauthorizedAccessException("registration key " + parts[2] + " is not known");
            }
            // The form's one part: its headers end at the first empty line, its content at the closing boundary.
            string boundary = "--" + contentType.Split(new[] { "boundary=" }, StringSplitOptions.None)[1].Trim('"');
            string text = Encoding.GetEncoding("ISO-8859-1").GetString(body);
            int start = text.IndexOf("\r\n\r\n", StringComparison.Ordinal) + 4;
            int end = text.IndexOf("\r\n" + boundary, start, StringComparison.Ordinal);
            string header = text.Substring(0, start);
            string name = Path.GetFileName(header.Split(new[] { "filename=\"" }, StringSplitOptions.None)[1].Split('"')[0]);
            string target = Path.Combine(folder, "uploads", parts[2], parts[3]);
            Directory.CreateDirectory(target);
            File.WriteAllBytes(Path.Combine(target, name), body.Skip(start).Take(end - start).ToArray());
            store.Update("uploads", uploads =>
            {
                uploads.Add(new XElement("Upload", new XAttribute("kind", parts[1]), new XAttribute("key", parts[2]), new XAttribute("serial", parts[3]),
                    new XAttribute("type", parts.Length > 4 ? parts[4] : parts[1]), new XAttribute("file", name)));
                return true;
            });
        }
    }
}
