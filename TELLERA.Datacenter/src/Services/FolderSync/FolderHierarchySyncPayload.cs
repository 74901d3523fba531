/*
 * Writes a folder hierarchy sync payload to a numbered JSON file in a working directory; the
 * payload is a user's folder changes plus mailbox identifiers. FolderSyncPayloadBase holds the
 * store routine, and the subclass supplies four hooks. StoreToDisk asks the subclass whether there
 * is anything to store, picks a free file name from the GetFileName pattern, serializes through
 * SerializeToJSON into a temp file and renames it. It then calls ResetPayload on every path.
 * FolderHierarchySyncPayload implements those hooks and empties its change list after each store
 * attempt, so changes must be added again before the next StoreToDisk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace TELLERA.Datacenter.Services.FolderSync
{
    /// <summary>
    /// One folder change entry; it carries no opt-in attribute, so all of its public fields go into
    /// the JSON unless they are null.
    /// </summary>
    public class FolderHierarchySyncChange
    {
        public string ChangeType;
        public string DisplayName;
        public string FolderId;
        public string ParentFolderId;
        public string EntryId;
        public string ParentEntryId;
        public bool EnableFolderItemsSync;
        public string WellKnownFolderName;
    }

    public abstract class FolderSyncPayloadBase
    {
        /// <summary>
        /// _jsonExt ends the final file name, and _tempExt is appended after it for the file being
        /// written, e.g. 7_fhs_0.json.temp before the rename to 7_fhs_0.json.
        /// </summary>
        protected string _jsonExt = ".json";
        protected string _tempExt = ".temp";
        /// <summary>
        /// Set only through the WorkingDirectory setter; GetFileFullPath combines every numbered
        /// file name with it.
        /// </summary>
        protected string _workingDirectory;
        private static readonly ILog _logger = LogManager.GetLogger(typeof(FolderSyncPayloadBase));

        abstract protected bool CheckBeforeStoring();
        abstract protected string GetFileName();

        abstract protected void SerializeToJSON(JsonSerializer serializer, JsonWriter jsonWriter);
        abstract protected void ResetPayload();

        /// <summary>
        /// Write-only; setting it creates the directory first if it does not exist, so the later
        /// temp file write and rename have a place to go.
        /// </summary>
        public string WorkingDirectory
        {
            set
            {
                if (!System.IO.Directory.Exists(value))
                {
                    System.IO.Directory.CreateDirectory(value);
                }
                _workingDirectory = value;
            }
        }

        /// <summary>
        /// Returns true only when a file was written and renamed into place. It returns false when
        /// there is nothing to store or when any exception occurs; the exception is logged with
        /// userInfo and not thrown.
        /// </summary>
        public bool StoreToDisk(string userInfo)
        {
            try
            {
                if (!CheckBeforeStoring())
                {
                    return false;
                }

                // The final name is chosen before writing, and the content goes to a temp file
                // beside it that is then moved, so the .json name only appears once the content is
                // complete.
                string fileFullPathWithJsonExt = GetFileFullPath();
                string fileTemp = fileFullPathWithJsonExt + _tempExt;
                var serializer = new JsonSerializer();
                // The converter only changes how DateTime values are written; null members are
                // left out of the JSON entirely.
                serializer.Converters.Add(new JavaScriptDateTimeConverter());
                serializer.NullValueHandling = NullValueHandling.Ignore;
                using (var sw = new StreamWriter(fileTemp))
                using (JsonWriter writer = new JsonTextWriter(sw))
                {
                    SerializeToJSON(serializer, writer);
                }
                // File.Move throws if the target name already exists by now; that lands in the
                // catch below and the method returns false.
                File.Move(fileTemp, fileFullPathWithJsonExt);

                _logger.Debug(userInfo + ", completed storing TELLERA folder sync payload to disk, filename: " +
                              fileFullPathWithJsonExt);

                return true;
            }
            catch (Exception ex)
            {
                _logger.Error(userInfo + ", unable to store the folder sync payload to disk", ex);
            }
            finally
            {
                // Runs on every path, including the early false return, so the payload's changes
                // are dropped even when nothing was written.
                ResetPayload();
            }
            return false;
        }

        /// <summary>
        /// Fills the {0} in the GetFileName pattern with 0, 1, 2 and so on until no file of that
        /// name exists; e.g. with 7_fhs_0.json and 7_fhs_1.json present, it returns the path for
        /// 7_fhs_2.json.
        /// </summary>
        protected string GetFileFullPath()
        {
            int num = 0;
            bool loop = true;
            string fileName = GetFileName();
            string fileFullPath = string.Empty;
            while (loop)
            {
                fileFullPath = Path.Combine(_workingDirectory, string.Format(fileName, num));
                if (File.Exists(fileFullPath))
                {
                    num++;
                }
                else
                {
                    loop = false;
                }
            }
            return fileFullPath;
        }
    }

    /// <summary>
    /// Opt-in serialization writes only members marked JsonProperty, so the working directory, the
    /// extension fields and NumOfFolderChanges stay out of the file.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn, Title = "FolderHierarchySync")]
    public class FolderHierarchySyncPayload : FolderSyncPayloadBase
    {
        // ReSharper disable once IdentifierTypo
        private static readonly ILog logger = LogManager.GetLogger(typeof(FolderHierarchySyncPayload));

        public FolderHierarchySyncPayload()
        {
            FolderChangeList = new List<FolderHierarchySyncChange>();
        }
        [JsonProperty]
        public string MsgFolderRootFolderId;
        [JsonProperty]
        public string StoreEntryId;
        [JsonProperty]
        public bool FullSync;
        [JsonProperty]
        public string SyncState;
        [JsonProperty]
        public string SyncDateTime;
        [JsonProperty]
        public int CustomerId { get; set; }
        [JsonProperty]
        public int UserId { get; set; }
        [JsonProperty]
        public string PrimarySmtpEmailAddress { get; set; }
        [JsonProperty]
        public List<FolderHierarchySyncChange> FolderChangeList { get; set; }

        /// <summary>
        /// Throws NullReferenceException if FolderChangeList has been set to null.
        /// </summary>
        public int NumOfFolderChanges
        {
            get { return FolderChangeList.Count; }
        }

        /// <summary>
        /// FullSync is true when the incoming sync state is null or empty; the state string is used
        /// for nothing else here. Setting WorkingDirectory in the initializer creates
        /// payloadDirectory if it is missing.
        /// </summary>
        public static FolderHierarchySyncPayload CreateNew(int customerId, string payloadDirectory, string folderHierarchySyncState,
            int userId, string primarySmtpEmailAddress, string msgFolderRootFolderId, string storeEntryId)
        {
            return new FolderHierarchySyncPayload
            {
                FullSync = string.IsNullOrEmpty(folderHierarchySyncState),
                CustomerId = customerId,
                WorkingDirectory = payloadDirectory,
                UserId = userId,
                PrimarySmtpEmailAddress = primarySmtpEmailAddress,
                MsgFolderRootFolderId = msgFolderRootFolderId,
                StoreEntryId = storeEntryId,
                FolderChangeList = new List<FolderHierarchySyncChange>()
            };
        }

        /// <summary>
        ///     Checks if the file should be stored.
        /// </summary>
        /// <returns></returns>
        protected override bool CheckBeforeStoring()
        {
            if (FolderChangeList == null)
            {
                logger.Warn("FolderList is null, there is nothing to store, thus exit");
                return false;
            }
            if (FolderChangeList.Count <= 0)
            {
                logger.Warn("For user: " + PrimarySmtpEmailAddress +
                            ", FolderChangeList is empty, there is nothing to store, thus exit");
                return false;
            }
            return true;
        }

        protected override string GetFileName()
        {
            // Returns a format pattern, not a finished name: UserId 7 gives 7_fhs_{0}.json, which
            // GetFileFullPath then numbers.
            return UserId + "_fhs_{0}" + _jsonExt;
        }

        protected override void SerializeToJSON(JsonSerializer serializer, JsonWriter writer)
        {
            // Nests the payload under a FolderHierarchySync property, so the file's top-level
            // object has that single key.
            var payload = new RootObject
            {
                FolderHierarchySync = this
            };
            serializer.Serialize(writer, payload);
        }

        protected override void ResetPayload()
        {
            // Assigns a new list instead of clearing the old one, so a reference to the previous
            // list held elsewhere keeps its items.
            FolderChangeList = new List<FolderHierarchySyncChange>();
        }

        /// <summary>
        ///     This retunred the JSON root object.
        /// </summary>
        internal class RootObject
        {
            public FolderHierarchySyncPayload FolderHierarchySync;
        }
    }
}
