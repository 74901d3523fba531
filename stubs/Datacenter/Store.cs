// Part of the Datacenter stand-in: the accounts file and what the clients send, kept in the data folder.
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Datacenter
{
    public class Store
    {
        private readonly string m_folder;
        private readonly object m_lock = new object();

        public Store(string folder)
        {
            m_folder = folder;
            Directory.CreateDirectory(folder);
        }

        public string Folder
        {
            get { return m_folder; }
        }

        public XElement Accounts
        {
            get { return XDocument.Load(Path.Combine(m_folder, "accounts.xml")).Root; }
        }

        /// <summary>The customer whose user signs in with this name and password, or null.</summary>
        public XElement Login(string user, string password)
        {
            return Accounts.Elements("Customer").FirstOrDefault(customer => customer.Elements("User").Any(
                u => (string) u.Attribute("name") == user && (string) u.Attribute("password") == password));
        }

        /// <summary>The file of the data folder that a download path names (/branding or /recovery/customer id/file name), or null.</summary>
        public string Download(string path)
        {
            string[] parts = path.Trim('/').Split('/');
            string file = parts.Length == 3 && (parts[0] == "branding" || parts[0] == "recovery") || parts.Length == 4 && parts[0] == "recovery" ? Path.Combine(m_folder, Path.Combine(parts)) : null;
            return file != null && File.Exists(file) ? file : null;
        }

        /// <summary>Branding files are open; a recovery file only to a user of its customer (HTTP Basic: user:password).</summary>
        public bool MayDownload(string path, string authorization)
        {
            string[] parts = path.Trim('/').Split('/');
            if (parts[0] != "recovery")
            {
                return true;
            }
            if (authorization == null || !authorization.StartsWith("Basic "))
            {
                return false;
            }
            string[] credentials = System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(authorization.Substring(6))).Split(new[] { ':' }, 2);
            XElement customer = credentials.Length == 2 ? Login(credentials[0], credentials[1]) : null;
            return customer != null && (string) customer.Attribute("id") == parts[1];
        }

        /// <summary>Reads, changes and writes back one kept collection (a file of the data folder) under a lock.</summary>
        public T Update<T>(string collection, System.Func<XElement, T> change)
        {
            lock (m_lock)
            {
                string file = Path.Combine(m_folder, collection + ".xml");
                XElement root = File.Exists(file) ? XDocument.Load(file).Root : new XElement(collection);
                T result = change(root);
                root.Save(file);
                return result;
            }
        }
    }
}
