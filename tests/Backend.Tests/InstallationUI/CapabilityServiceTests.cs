using System;
using LANDETRO.OneMail.Installation.UI.Services;
using Xunit;

namespace Backend.Tests.InstallationUI
{
    /// <summary>
    /// The installer's credentials validation (CredentialsValidationPane's call) against the
    /// Datacenter stand-in.
    /// </summary>
    public class CapabilityServiceTests
    {
        [Fact]
        public void AuthenticateGrantsTheCustomersCapabilitiesAndRefusesAWrongPassword()
        {
            const string accounts = "<Datacenter><Customer id='1' name='Example'><User name='root@example' password='secret' />" +
                "<Capability name='MultipleSyncMgrs' value='True' /></Customer></Datacenter>";
            using (DatacenterStandIn datacenter = new DatacenterStandIn(accounts))
            {
                ICapabilityService service = new DataCenterCapabilityService();
                Uri url = new Uri(datacenter.Url + "/tellera");
                ServiceCapabilities capabilities = service.Authenticate("root@example", "secret", url);
                Assert.True(capabilities.DistributedSyncEnabled);
                Assert.Null(service.Authenticate("root@example", "wrong", url));
            }
        }
    }
}
