/*
 * Static helpers around an ExchangeService. They resolve a folder's display path from its MAPI
 * path-name property, convert hex entry ids to EWS ids one at a time or in one batch, and collect
 * the ids of all subfolders beneath a set of folders using paged FindFolders calls. Each method
 * makes its own server calls and keeps no state between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Microsoft.Exchange.WebServices.Data;

namespace TELLERA.EWS.Common
{
    public static class EWSUtils
    {
        /// <summary>
        /// Never throws. When the property is absent or any call fails, it returns a bracketed
        /// message containing the folder's UniqueId instead of a path.
        /// </summary>
        public static string GetFolderPath(ExchangeService service, FolderId id)
        {
            string folderPath = string.Empty;

            try
            {
                PropertySet pSet = new PropertySet();
                ExtendedPropertyDefinition dFolderPathName = new ExtendedPropertyDefinition(MapiPropertyTags.PR_FOLDER_PATHNAME, MapiPropertyType.String);

                pSet.Add(dFolderPathName);
                Folder srcFolder = Folder.Bind(service, id, pSet);

                string result = string.Empty;
                if (srcFolder.TryGetProperty<string>(dFolderPathName, out result))
                {
                    // The path is encoded as UTF-16 and written as dash-separated hex pairs. Every
                    // FE-FF pair is swapped for 5C-00 and the dashes are dropped.
                    // HexStringToByteArray then turns the hex back into bytes for decoding. Only
                    // that pair changes; all other characters come back unchanged.
                    folderPath = Encoding.Unicode.GetString(HexStringToByteArray(BitConverter.ToString(Encoding.Unicode.GetBytes(result)).Replace("FE-FF", "5C-00").Replace("-", "")));
                }
                else
                {
                    folderPath = "[Unable to retrieve the folder path for FolderId: " + id.UniqueId + "]";
                }

                return folderPath;
            }
            catch (Exception)
            {
                folderPath = "[Unable to retrieve the folder path for FolderId: " + id.UniqueId + "]";
            }

            return folderPath;
        }

        /// <summary>
        /// Converts one HexEntryId in the given mailbox to EwsId form. Unlike ConvertFolderIds,
        /// errors from ConvertId are not caught or skipped here.
        /// </summary>
        public static string ConvertFolderId(ExchangeService service, string primaryEmailAddress, string hexId)
        {
            AlternateId alternateId = new AlternateId();
            alternateId.Mailbox = primaryEmailAddress;
            alternateId.UniqueId = hexId;
            alternateId.Format = IdFormat.HexEntryId;

            AlternateIdBase convertedId = service.ConvertId(alternateId, IdFormat.EwsId);
            AlternateId convertedAlternateId = (AlternateId)convertedId;
            return convertedAlternateId.UniqueId;
        }

        public static List<string> ConvertFolderIds(ExchangeService service, string primaryEmailAddress, List<string> hexIds)
        {
            List<string> Ids = new List<string>();

            // An empty input returns an empty list without contacting the server.
            if (hexIds.Count <= 0)
            {
                return Ids;
            }

            List<AlternateIdBase> list = new List<AlternateIdBase>();
            foreach (string hexId in hexIds)
            {
                AlternateId alternateId = new AlternateId();
                alternateId.Mailbox = primaryEmailAddress;
                alternateId.UniqueId = hexId;
                alternateId.Format = IdFormat.HexEntryId;
                list.Add(alternateId);
            }

            ServiceResponseCollection<ConvertIdResponse> convertedIds = service.ConvertIds(list, IdFormat.EwsId);
            foreach (ConvertIdResponse response in convertedIds)
            {
                // Failed or empty conversions are skipped silently. The result can therefore be
                // shorter than hexIds, and its positions need not match the input order.
                if (response.Result != ServiceResult.Success || response.ConvertedId == null)
                {
                    continue;
                }
                AlternateId convertedAlternateId = (AlternateId)response.ConvertedId;
                Ids.Add(convertedAlternateId.UniqueId);
            }

            return Ids;
        }

        public static List<string> GetAllFolderIdsUnderFolders(ExchangeService service, FolderTraversal traversalMode, HashSet<string> folders)
        {
            List<string> Ids = new List<string>();

            // Ids from every root go into one list with no de-duplication. With deep traversal, a
            // listed root that lies under another listed root has its subfolders added twice.
            foreach (string f in folders)
            {
                // Pages are requested until the server reports no more subfolders. The
                // listed root folders themselves are not included.
                FolderView fv = new FolderView(Int32.MaxValue);
                fv.Traversal = traversalMode;
                fv.PropertySet = new PropertySet(BasePropertySet.IdOnly);
                FindFoldersResults results;
                do
                {
                    results = service.FindFolders(new FolderId(f), fv);
                    foreach (Folder folder in results)
                    {
                        Ids.Add(folder.Id.UniqueId);
                    }
                    if (results.NextPageOffset.HasValue)
                    {
                        fv.Offset = results.NextPageOffset.Value;
                    }
                }
                while (results.MoreAvailable && results.NextPageOffset.HasValue);
            }

            return Ids;
        }

        private static byte[] HexStringToByteArray(string HexString)
        {
            // Reads two hex digits per byte, e.g. "4100" gives {0x41, 0x00}. The input must have
            // even length, because an odd trailing digit makes Substring throw.
            byte[] arr = new byte[HexString.Length / 2];

            for (int i = 0; i < HexString.Length; i += 2)
            {
                arr[i / 2] = Convert.ToByte(HexString.Substring(i, 2), 16);
            }

            return arr;
        }
    }
}
