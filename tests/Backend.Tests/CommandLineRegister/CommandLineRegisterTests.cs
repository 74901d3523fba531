using System.IO;
using Xunit;

namespace Backend.Tests.CommandLineRegister
{
    public class CommandLineRegisterTests
    {
        private const string Accounts =
            "<Datacenter><Customer id='1' name='Example'><User name='root@example' password='secret' /></Customer></Datacenter>";

        [Fact]
        public void RegistersValderaOnceAndRefusesDuplicateNameAndWrongPassword()
        {
            using (DatacenterStandIn datacenter = new DatacenterStandIn(Accounts))
            {
                string first = ProgramRunner.RunMain("CommandLineRegister", "root@example", "secret", "valdera1", "host1", "9000");
                string again = ProgramRunner.RunMain("CommandLineRegister", "root@example", "secret", "valdera1", "host2", "9001");
                string refused = ProgramRunner.RunMain("CommandLineRegister", "root@example", "wrong", "valdera2", "host3", "9002");

                Assert.StartsWith("SUCCESS!", first);
                string key = first.Split(new[] { "Registration key: " }, System.StringSplitOptions.None)[1].Trim();
                Assert.Contains(key, File.ReadAllText(Path.Combine(datacenter.DataFolder, "valderas.xml")));
                Assert.Contains("There is already a registered VALDERA with that name.", again);
                Assert.Contains("Registration failed: could not login.", refused);
            }
        }
    }
}
