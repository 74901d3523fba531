using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Xml.Linq;
using TELLERA.Datacenter.Services.FolderSync;
using TELLERA.Uploader.Core;
using Xunit;

namespace Backend.Tests.UploaderCore
{
    /// <summary>The folder sync uploader against the Datacenter stand-in's folder-sync REST service (zone VB-1, user 7).</summary>
    public class FolderSyncUploaderTests
    {
        private const string Accounts = "<Datacenter><Customer id=\"1\" name=\"Example\">" +
            "<FolderSyncZone registration=\"VB-1\"><User id=\"7\" email=\"ann@contoso.local\" retentionDays=\"0\" /></FolderSyncZone></Customer></Datacenter>";

        /// <summary>A payload zip of user 7 as the folder sync writes it (customer.token_user_sequence.zip); the next one is newer.</summary>
        private static string Payload(string folder, int sequenceId)
        {
            Thread.Sleep(20);
            string file = Path.Combine(folder, "1.abc_7_" + sequenceId + ".zip");
            using (ZipArchive zip = ZipFile.Open(file, ZipArchiveMode.Create))
            using (var writer = new StreamWriter(zip.CreateEntry("7_fhs_0.json").Open()))
            {
                writer.Write("{\"FolderHierarchySync\":{\"SyncState\":\"fhs-" + sequenceId + "\",\"FolderChangeList\":[]}}");
            }
            return file;
        }

        /// <summary>Runs the uploader over the folder, one upload at a time, until the payload is gone.</summary>
        private static void UploadUntilGone(DatacenterStandIn datacenter, string folder, string payload)
        {
            var service = new FolderSyncWebService(datacenter.Url + "/tellera", "VB-1", 1);
            var uploader = new FolderSyncUploader(service, folder) { EnableParallelUpload = false, NumUploadRetry = 1 };
            uploader.Start();
            for (int i = 0; i < 100 && File.Exists(payload); i++) Thread.Sleep(100);
            uploader.Stop();
        }

        /// <summary>The sequence ids and tokens of user 7's files the Datacenter accepted.</summary>
        private static XElement[] Accepted(DatacenterStandIn datacenter)
        {
            return XElement.Load(Path.Combine(datacenter.DataFolder, "folderSyncFiles.xml")).Elements("File").ToArray();
        }

        private static string KeptToken(string folder)
        {
            using (var stream = File.OpenRead(Path.Combine(folder, "UploadToken", "7.txt")))
            {
                return ((TELLERAUploadTokenInfo)new BinaryFormatter().Deserialize(stream)).Token;
            }
        }

        [Fact]
        public void UploadsThePayloadZipsInOrderDeletesThemAndKeepsTheUsersLastToken()
        {
            using (var datacenter = new DatacenterStandIn(Accounts))
            {
                string folder = ProgramRunner.NewFolder();
                string first = Payload(folder, 1), second = Payload(folder, 2);

                UploadUntilGone(datacenter, folder, second);

                Assert.False(File.Exists(first));
                XElement[] accepted = Accepted(datacenter);
                Assert.Equal(new[] { "1", "2" }, accepted.Select(f => (string)f.Attribute("sequenceId")));
                Assert.Equal("fhs-2", (string)accepted[1].Attribute("fhsState"));
                Assert.Equal((string)accepted[1].Attribute("token"), KeptToken(folder));
            }
        }

        [Fact]
        public void AReplayedSequenceIsRefusedAndDroppedAsUploadedWhenTheDatacenterFinishedIt()
        {
            using (var datacenter = new DatacenterStandIn(Accounts))
            {
                string folder = ProgramRunner.NewFolder();
                UploadUntilGone(datacenter, folder, Payload(folder, 3));
                string token = KeptToken(folder);

                UploadUntilGone(datacenter, folder, Payload(folder, 3));

                Assert.Single(Accepted(datacenter));
                Assert.Equal(token, KeptToken(folder));
                Assert.Empty(Directory.GetFiles(folder));
            }
        }
    }
}
