using TELLERA.Datacenter;
using TELLERA.Datacenter.Legacy.DirectoryService;
using TELLERA.Datacenter.Legacy.RecoveryService;
using TELLERA.Datacenter.Services.Discovery;
using TELLERA.Datacenter.Services.Registration;
using Xunit;

namespace Backend.Tests.Datacenter
{
    public class DatacenterClientTests
    {
        private static ServicesManager ManagerFor(StubHttpServer server)
        {
            return new ServicesManager(new ServicesConfiguration(server.BaseUrl + "tellera"));
        }

        [Fact]
        public void DirectorySyncStatusIsReadBackFromTheRpcReply()
        {
            using (var server = StubHttpServer.Soap("http://dalronex.com/wsdl/DirectoryService", "getSyncStatus",
                "<result><status>3</status><errMsg>bad users</errMsg><total>7</total><adds>2</adds><removes>1</removes><updates>4</updates></result>"))
            using (var manager = ManagerFor(server))
            {
                SyncResult result = manager.Directory.GetSyncStatus("reg-key", 42, 5);

                Assert.Equal("/tellera/directory", server.Path);
                Assert.Contains("getSyncStatus", server.Request);
                Assert.Contains(">reg-key<", server.Request);
                Assert.Contains(">42<", server.Request);
                Assert.Equal(3, result.status);
                Assert.Equal("bad users", result.errMsg);
                Assert.Equal(new[] { 7, 2, 1, 4 }, new[] { result.total, result.adds, result.removes, result.updates });
            }
        }

        [Fact]
        public void RecoveryIndexFilesAreReadBackAsArchives()
        {
            using (var server = StubHttpServer.Soap("http://dalronex.com/wsdl/RecoveryService", "listAvailableIndexFiles3",
                "<result xmlns:t=\"http://dalronex.com/types/RecoveryService\" soapenc:arrayType=\"t:RecoveryArchive2[1]\"><item><mailboxCount>3</mailboxCount><messageCount>120</messageCount>" +
                "<name>march</name><sizeInBytes>5000</sizeInBytes><url>http://host/a</url><contentUrl>http://host/c</contentUrl>" +
                "<owner>true</owner><archiveType>2</archiveType><reviewerGroupName>legal</reviewerGroupName></item></result>"))
            using (var manager = ManagerFor(server))
            {
                RecoveryArchive2[] archives = manager.Recovery.listAvailableIndexFiles3("user", "secret", "full");

                Assert.Equal("/tellera/recovery", server.Path);
                RecoveryArchive2 archive = Assert.Single(archives);
                Assert.Equal("march", archive.name);
                Assert.Equal(120L, archive.messageCount);
                Assert.True(archive.owner);
                Assert.Equal("legal", archive.reviewerGroupName);
            }
        }

        [Fact]
        public void SuccessfulLoginCarriesTheCustomerCapabilities()
        {
            using (var server = StubHttpServer.Soap("http://dalronex.com/wsdl/RegistrationService", "login2",
                "<result><status>1</status><capabilities xmlns:t=\"http://dalronex.com/types/RegistrationService\" soapenc:arrayType=\"t:CustomerCapability[2]\">" +
                "<item><capName>StubbingEnabled</capName><values soapenc:arrayType=\"xsd:string[1]\"><item>True</item></values></item>" +
                "<item><capName>MessageCapture</capName><values soapenc:arrayType=\"xsd:string[1]\"><item>1</item></values></item></capabilities></result>"))
            using (var manager = ManagerFor(server))
            {
                LoginResponse response = manager.Registration.login("admin@example.org", "secret", "test");

                Assert.Equal("/tellera/registration", server.Path);
                Assert.True(response.IsLoggedIn);
                Assert.Equal(1, response.Capabilities.Status);
                Assert.True(response.Capabilities.StubbingEnabled);
                Assert.False(response.Capabilities.TaggingEnabled);
                Assert.Equal(CustomerCapabilities.MESSAGE_CAPTURE_TYPE.CaptureEventSink, response.Capabilities.MessageCaptureType);
            }
        }

        [Fact]
        public void RefusedLoginHasNoCapabilities()
        {
            using (var server = StubHttpServer.Soap("http://dalronex.com/wsdl/RegistrationService", "login",
                "<result><status>2</status></result>"))
            using (var manager = ManagerFor(server))
            {
                LoginResponse response = manager.Registration.login("admin@example.org", "wrong");

                Assert.False(response.IsLoggedIn);
                Assert.Equal(LoginResponse.LoginStatus.InvalidLogin, response.Status);
                Assert.Null(response.Capabilities);
            }
        }

        [Fact]
        public void DiscoveryFindsTheFolderSyncEntry()
        {
            using (var server = new StubHttpServer(200, "application/json",
                "{\"ServiceEntryList\":{\"ServiceEntry\":[{\"name\":\"TELLERA\",\"id\":1,\"href\":\"http://host/tellera\"}," +
                "{\"name\":\" FolderSyncRESTApi \",\"id\":2,\"href\":\"http://host/wfapi/foldersync\"}]}}"))
            using (var manager = new ServicesManager(ServicesConfiguration.FromDiscoveryUrl(server.BaseUrl)))
            {
                ServiceEntry entry = manager.Discovery.GetFolderSyncRestServiceEntry();

                Assert.StartsWith("/servicediscovery/apis/TELLERAClient/", server.Path);
                Assert.Equal(2, entry.Id);
                Assert.Equal("http://host/wfapi/foldersync", entry.Href);
            }
        }

        [Fact]
        public void AuthTypeEntryFallsBackWhenDiscoveryFails()
        {
            using (var server = new StubHttpServer(404, "text/plain", "missing"))
            using (var manager = new ServicesManager(ServicesConfiguration.FromDiscoveryUrl(server.BaseUrl + "disc")))
            {
                ServiceEntry entry = manager.Discovery.GetAuthenticationTypeServiceEntry();

                Assert.Equal(-1, entry.Id);
                Assert.Equal(server.BaseUrl + "disc/wfe/authtype", entry.Href);
            }
        }
    }
}
