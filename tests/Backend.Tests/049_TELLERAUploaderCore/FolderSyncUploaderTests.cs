using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using Backend.Tests.Datacenter;
using TELLERA.Datacenter.Services.FolderSync;
using TELLERA.Uploader.Core;
using Xunit;

namespace Backend.Tests.UploaderCore
{
    public class FolderSyncUploaderTests
    {
        private static FolderSyncUploader Uploader(StubHttpServer server, string folder, bool parallel)
        {
            var service = new FolderSyncWebService(server.BaseUrl.TrimEnd('/'), "vb-registration", 7);
            return new FolderSyncUploader(service, folder) { EnableParallelUpload = parallel, NumUploadRetry = 1 };
        }

        private static void WaitFor(System.Func<bool> done)
        {
            for (int i = 0; i < 100 && !done(); i++) Thread.Sleep(100);
        }

        [Fact]
        public void UploadsEachPayloadZipDeletesItAndKeepsTheUsersUploadToken()
        {
            string folder = ProgramRunner.NewFolder();
            string payload = Path.Combine(folder, "7.abc_42_3.zip");
            File.WriteAllText(payload, "PAYLOAD-42-3");
            using (var server = new StubHttpServer(200, "application/json",
                "{\"UploadSyncFileResponse\":{\"ResponseTokens\":[{\"UserId\":42,\"FileName\":\"7.abc_42_3.zip\",\"Token\":\"tok-1\"}]}}"))
            {
                FolderSyncUploader uploader = Uploader(server, folder, true);
                uploader.Start();
                string tokenFile = Path.Combine(folder, "UploadToken", "42.txt");
                WaitFor(() => File.Exists(tokenFile));
                uploader.Stop();

                Assert.Equal("/foldersync/services/upload-service/upload", server.Path);
                Assert.Contains("PAYLOAD-42-3", server.Request);
                Assert.False(File.Exists(payload));
                using (var stream = File.OpenRead(tokenFile))
                {
                    var token = (TELLERAUploadTokenInfo)new BinaryFormatter().Deserialize(stream);
                    Assert.Equal("tok-1", token.Token);
                    Assert.Equal(42, token.UserId);
                }
            }
        }

        [Fact]
        public void ARefusedUploadKeepsThePayloadForTheNextScan()
        {
            string folder = ProgramRunner.NewFolder();
            string payload = Path.Combine(folder, "7.abc_42_4.zip");
            File.WriteAllText(payload, "PAYLOAD-42-4");
            using (var server = new StubHttpServer(500, "text/plain", "storage unavailable"))
            {
                FolderSyncUploader uploader = Uploader(server, folder, false);
                uploader.Start();
                WaitFor(() => server.Path != null);
                Thread.Sleep(500);
                uploader.Stop();

                Assert.True(File.Exists(payload));
                Assert.Empty(Directory.GetFiles(Path.Combine(folder, "UploadToken")));
            }
        }
    }
}
