using System.IO;
using Xunit;

namespace IxtaLia.Tests
{
    public class ParamProcessorTests
    {
        const string Usage = "-user [] -password [] -url []";

        [Fact]
        public void MissingUrlIsLoggedWithUsageAndPasswordHidden()
        {
            ProgramRun.Clean();
            var (exitCode, output) = ProgramRun.Run("-user", "kadmin", "-password", "Tr0ub4dor&3");
            string log = File.ReadAllText(ProgramRun.LogFile);

            Assert.Equal(1, exitCode);
            Assert.Contains("[ERROR] url: FAILED TO GET ITEM", log);
            Assert.Contains("[SET] password: *************", log);
            Assert.DoesNotContain("Tr0ub4dor", log);
            Assert.Contains(Usage, output);
        }

        [Fact]
        public void HelpPrintsUsage()
        {
            ProgramRun.Clean();
            var (exitCode, output) = ProgramRun.Run("-help");

            Assert.Equal(0, exitCode);
            Assert.Contains(Usage, output);
            Assert.DoesNotContain("FAILED TO GET ITEM", output);
        }
    }
}
