using TELLERA.Components.Registration;
using Xunit;

namespace Backend.Tests.Core
{
    public class RegistrationTests
    {
        [Fact]
        public void LocalRegistrationSavedIsLoadedBack()
        {
            // The installer writes the root parameters that LocalRegistration loads first.
            TELLERA.Utils.Registry.TELLERARootRegistryParameters.SaveWebservicesUrl("http://localhost:8080/ws");
            var saved = new LocalRegistration { Key = "REG-123", OrgName = "Example Org", WebServicesUrl = "http://localhost:8080/ws" };
            saved.Save();

            var loaded = new LocalRegistration();
            loaded.Load();
            Assert.Equal("REG-123", loaded.Key);
            Assert.Equal("Example Org", loaded.OrgName);
            Assert.True(loaded.OrgNameConfigured);
            Assert.Equal("http://localhost:8080/ws", loaded.WebServicesUrl);
        }
    }
}
