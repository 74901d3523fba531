using System.IO;
using System.Linq;
using TELLERA.Components.Config;
using TELLERA.Components.Synchronization;
using Xunit;

namespace Backend.Tests.Core
{
    public class ProviderTests
    {
        [Fact]
        public void DefinitionsLoadFromTheProvidersFolderAndConfigsAreKept()
        {
            string folder = ProgramRunner.NewFolder();
            File.WriteAllText(Path.Combine(folder, "Test.xml"),
                "<providers><definitions>" +
                "<provider><desc sync='mailbox' system='Test' class='Mailbox' name='Test Mailbox' provider='Test.Mailbox'/>" +
                "<impl type='None' config='TELLERA.Components.Synchronization.ProviderConfig, TELLERA' editor='Editor'/></provider>" +
                "<provider><desc sync='rim' system='Test' class='Rim' name='Test Rim' provider='Test.Rim'/>" +
                "<impl type='None' config='TELLERA.Components.Synchronization.ProviderConfig, TELLERA'/></provider>" +
                "</definitions></providers>");
            ConfigManager.Instance.SetValue("PROVIDERS_COMPONENT", "ProviderDirectory", folder);

            var manager = new ProviderManager();

            Assert.Equal(new[] { "Test" }, manager.EnumSystemTypes("Mailbox").Cast<string>());
            Assert.Equal(SyncCapabilities.ClientSync, manager.GetProviderDesc("Test.Mailbox").Capabilities);
            Assert.Equal(SyncCapabilities.HubSync, manager.GetCompatibleProviderDesc("Test.Mailbox", SyncType.Rim).Capabilities);

            Assert.True(manager.SaveProviderConfig("Test.Mailbox", manager.CreateProviderConfig("Test.Mailbox")));
            ProviderConfig loaded = manager.LoadProviderConfig("Test.Mailbox");
            Assert.Equal("Editor", loaded.EditorTypeName);
            Assert.Contains(manager.EnumConfiguredProviders().Cast<ProviderDesc>(), d => d.ID == "Test.Mailbox");
        }
    }
}
