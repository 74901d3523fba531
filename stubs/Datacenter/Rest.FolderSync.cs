// Part of the Datacenter stand-in: the folder-sync REST service (011's FolderSyncWebService) under
// <site>/<path>/foldersync/services/. A client's registration (its Authorization header) names a
// folder sync zone of accounts.xml:
//   <Customer id="1" ...><FolderSyncZone registration="VB-1"><User id="7" email="ann@contoso.local" retentionDays="0" /></FolderSyncZone></Customer>
// Each uploaded payload zip is kept in foldersync/ of the data folder and read at once: its folder
// hierarchy (*_fhs_*.json) and folder items (*_fis_*.json) changes are counted, the folders' sync
// states kept, and the file is Finished. The files are listed in folderSyncFiles.xml.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;

namespace Datacenter
{
    public static partial class Rest
    {
        public static void FolderSync(Store store, HttpListenerContext context, byte[] body)
        {
            string path = context.Request.Url.AbsolutePath;
            string resource = path.Substring(path.IndexOf("/foldersync/services/") + "/foldersync/services/".Length);
            XElement zone = store.Accounts.Descendants("FolderSyncZone").FirstOrDefault(z => (string)z.Attribute("registration") == context.Request.Headers["Authorization"]);
            if (zone == null)
            {
                Reply(context, 401, "unknown client registration");
                return;
            }
            int customerId = (int)zone.Parent.Attribute("id");
            string[] parts = resource.Split('/');
            if (parts[0] == "zones" && parts.Length == 3 && parts[2] == "users")
            {
                if (parts[1] != (string)zone.Attribute("registration"))
                {
                    Reply(context, 404, "no folder sync zone for " + parts[1]);
                    return;
                }
                var users = zone.Elements("User").Select(u => new JObject { ["PrimaryEmail"] = (string)u.Attribute("email"), ["UserId"] = (int)u.Attribute("id"), ["RetentionDays"] = (int?)u.Attribute("retentionDays") ?? 0 });
                Reply(context, 200, new JObject { ["FolderSyncZoneUserList"] = new JObject { ["UserList"] = new JArray(users) } }.ToString());
            }
            else if (resource == "files/users" && context.Request.HttpMethod == "PUT")
            {
                JToken request = JObject.Parse(Encoding.UTF8.GetString(body))["UserIdList"];
                var files = new JObject();
                store.Update("folderSyncFiles", root =>
                {
                    foreach (int userId in request["UserIds"].Select(u => (int)u))
                    {
                        XElement last = LastFile(root, customerId, userId);
                        if (last != null) files[userId.ToString()] = FileState(last);
                    }
                    return 0;
                });
                Reply(context, 200, new JObject { ["SyncFileMap"] = new JObject { ["SyncFiles"] = files } }.ToString());
            }
            else if (parts[0] == "syncState" && parts.Length == 4 && int.Parse(parts[2]) == customerId)
            {
                int userId = int.Parse(parts[3]);
                bool errorsOnly = context.Request.QueryString["resyncOnly"] == "true";
                XElement last = store.Update("folderSyncFiles", root => LastFile(root, customerId, userId));
                var folders = last == null || errorsOnly ? new JArray() : new JArray(last.Elements("Folder").Select(f => new JObject
                    { ["folderId"] = (string)f.Attribute("id"), ["syncState"] = (string)f.Attribute("syncState"), ["displayName"] = (string)f.Attribute("displayName") }));
                var states = new JObject { ["userId"] = userId, ["lastSuccessfulFHSState"] = last == null ? null : (string)last.Attribute("fhsState"), ["folderSyncState"] = folders };
                Reply(context, 200, new JObject { ["FolderSyncStateResponseList"] = new JObject { ["responses"] = new JArray(states) } }.ToString());
            }
            else if (resource == "upload-service/upload" && context.Request.HttpMethod == "POST")
            {
                Upload(store, context, body, customerId);
            }
            else
            {
                Reply(context, 404, "unknown resource " + path);
            }
        }

        /// <summary>Takes the zip of a multipart form (registration_user_sequence.zip); a sequence id not above the user's last is refused.</summary>
        private static void Upload(Store store, HttpListenerContext context, byte[] body, int customerId)
        {
            string boundary = "--" + context.Request.ContentType.Split(new[] { "boundary=" }, StringSplitOptions.None)[1].Trim('"');
            string text = Encoding.GetEncoding("iso-8859-1").GetString(body);
            int nameAt = text.IndexOf("filename=\"") + "filename=\"".Length;
            string fileName = Path.GetFileName(text.Substring(nameAt, text.IndexOf('"', nameAt) - nameAt));
            int start = text.IndexOf("\r\n\r\n", nameAt) + 4;
            byte[] zip = body.Skip(start).Take(text.IndexOf("\r\n" + boundary, start) - start).ToArray();
            string[] name = Path.GetFileNameWithoutExtension(fileName).Split('_');
            int userId = int.Parse(name[name.Length - 2]), sequenceId = int.Parse(name[name.Length - 1]);

            string folder = Path.Combine(store.Folder, "foldersync");
            Directory.CreateDirectory(folder);
            string token = Guid.NewGuid().ToString();
            string refused = store.Update("folderSyncFiles", root =>
            {
                XElement last = LastFile(root, customerId, userId);
                if (last != null && (int)last.Attribute("sequenceId") >= sequenceId)
                    return "File " + fileName + " rejected due to: sequence id is out of order (last " + (int)last.Attribute("sequenceId") + ")";
                File.WriteAllBytes(Path.Combine(folder, fileName), zip);
                root.Add(Process(zip, new XElement("File", new XAttribute("customerId", customerId), new XAttribute("userId", userId), new XAttribute("fileName", fileName.ToLowerInvariant()),
                    new XAttribute("sequenceId", sequenceId), new XAttribute("token", token), new XAttribute("receivedDate", DateTime.UtcNow.ToString("o")))));
                return null;
            });
            if (refused != null)
            {
                Reply(context, 409, refused);
                return;
            }
            var tokenInfo = new JObject { ["UserId"] = userId, ["FileName"] = fileName, ["Token"] = token };
            Reply(context, 200, new JObject { ["UploadSyncFileResponse"] = new JObject { ["ResponseTokens"] = new JArray(tokenInfo) } }.ToString());
        }

        /// <summary>Reads the payload files of the zip: counts their changes and keeps the folders' sync states.</summary>
        private static XElement Process(byte[] zip, XElement file)
        {
            int folderChanges = 0, itemChanges = 0;
            using (var archive = new ZipArchive(new MemoryStream(zip)))
            {
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    JObject payload;
                    using (var reader = new StreamReader(entry.Open())) payload = JObject.Parse(reader.ReadToEnd());
                    if (payload["FolderHierarchySync"] != null)
                    {
                        folderChanges += payload["FolderHierarchySync"]["FolderChangeList"].Count();
                        file.SetAttributeValue("fhsState", (string)payload["FolderHierarchySync"]["SyncState"]);
                    }
                    foreach (JToken folder in payload["FolderItemsSync"] == null ? new JArray() : payload["FolderItemsSync"]["FolderChangeList"])
                    {
                        itemChanges += folder["ItemChangeList"].Count();
                        file.Elements("Folder").Where(f => (string)f.Attribute("id") == (string)folder["FolderId"]).Remove();
                        file.Add(new XElement("Folder", new XAttribute("id", (string)folder["FolderId"]), new XAttribute("syncState", (string)folder["SyncState"] ?? ""), new XAttribute("displayName", (string)folder["DisplayName"] ?? "")));
                    }
                }
            }
            file.Add(new XAttribute("state", "Finished"), new XAttribute("fhsSuccesses", folderChanges), new XAttribute("fisSuccesses", itemChanges), new XAttribute("finishedDate", DateTime.UtcNow.ToString("o")));
            return file;
        }

        private static XElement LastFile(XElement root, int customerId, int userId)
        {
            return root.Elements("File").Where(f => (int)f.Attribute("customerId") == customerId && (int)f.Attribute("userId") == userId)
                .OrderBy(f => (int)f.Attribute("sequenceId")).LastOrDefault();
        }

        private static JObject FileState(XElement file)
        {
            return new JObject
            {
                ["FileName"] = (string)file.Attribute("fileName"), ["CustomerId"] = (int)file.Attribute("customerId"), ["UserId"] = (int)file.Attribute("userId"),
                ["State"] = (string)file.Attribute("state"), ["ReceivedDate"] = (string)file.Attribute("receivedDate"), ["FinishedDate"] = (string)file.Attribute("finishedDate"),
                ["SequenceId"] = (int)file.Attribute("sequenceId"), ["Token"] = (string)file.Attribute("token"),
                ["FHSSuccesses"] = (int)file.Attribute("fhsSuccesses"), ["FHSFailures"] = 0, ["FISSuccesses"] = (int)file.Attribute("fisSuccesses"), ["FISFailures"] = 0
            };
        }

        private static void Reply(HttpListenerContext context, int status, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            context.Response.StatusCode = status;
            context.Response.ContentType = status == 200 ? "application/json" : "text/plain";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}
