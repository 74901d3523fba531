using TELLERA.Components.Config;
using TELLERA.Utils.Registry;
using Xunit;

namespace Backend.Tests.Core
{
    public class ConfigTests
    {
        [Fact]
        public void ValuesAndObjectsWrittenToTheRegistryReadBack()
        {
            ConfigManager config = ConfigManager.Instance;
            config.SetValue("SYNC_MANAGER_COMPONENT", "Instance Name", "north");
            Assert.Equal("north", config.GetValue<string>("SYNC_MANAGER_COMPONENT", "Instance Name"));

            config.SaveObject("TELLERA_COMPONENT", new TELLERARootRegistryParameters
            {
                WebservicesUrl = "http://localhost:8080/services",
                CustomerID = 42,
            }, typeof(TELLERARootRegistryParameters));
            TELLERARootRegistryParameters root = TELLERARootRegistryParameters.LoadConfiguration();
            Assert.Equal("http://localhost:8080/services", root.WebservicesUrl);
            Assert.Equal(42, root.CustomerID);
        }
    }
}
