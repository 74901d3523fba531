using System.IO;
using Xunit;

namespace Backend.Tests.ScrubLogFile
{
    public class ScrubLogFileTests
    {
        [Fact]
        public void WritesScrubbedCopyWithoutThePasswords()
        {
            string folder = ProgramRunner.NewFolder();
            string log = Path.Combine(folder, "install.log");
            File.WriteAllLines(log, new[]
            {
                "Property(S): SERVICE_PASSWORD=\"s3cret!\"; next",
                "Setting TELLERA_ROOT_PASSWORD to topsecret",
                "nothing to hide here",
            });

            ProgramRunner.RunMain("ScrubLogFile", log);

            string[] scrubbed = File.ReadAllLines(Path.Combine(folder, "install (scrubbed).log"));
            Assert.Equal(new[]
            {
                "Property(S): SERVICE_PASSWORD=\"\"; next",
                "Setting TELLERA_ROOT_PASSWORD to ",
                "nothing to hide here",
            }, scrubbed);
        }
    }
}
