using System;
using System.IO;
using Xunit;

namespace IxtaLia.Tests
{
    public class CoreLibraryTests
    {
        [Fact]
        public void EachRunArchivesTheLastLogAndPurgesOldArchivesAndData()
        {
            ProgramRun.Clean();
            ProgramRun.Run("-user", "firstrun", "-help");
            ProgramRun.Run("-user", "secondrun", "-help");

            string archived = Assert.Single(Directory.GetFiles(ProgramRun.ArchiveDir));
            Assert.Contains("firstrun", File.ReadAllText(archived));
            Assert.DoesNotContain("secondrun", File.ReadAllText(archived));
            Assert.Contains("secondrun", File.ReadAllText(ProgramRun.LogFile));
            Assert.DoesNotContain("firstrun", File.ReadAllText(ProgramRun.LogFile));

            string oldLog = Path.Combine(ProgramRun.ArchiveDir, "old.txt");
            string recentLog = Path.Combine(ProgramRun.ArchiveDir, "recent.txt");
            string dataFile = Path.Combine(ProgramRun.AppDir, "IxtaLia-data.txt");
            File.WriteAllText(oldLog, "old");
            File.WriteAllText(recentLog, "recent");
            File.WriteAllText(dataFile, "data");
            File.SetLastWriteTime(oldLog, DateTime.Now.AddDays(-31));
            File.SetLastWriteTime(recentLog, DateTime.Now.AddDays(-1));
            ProgramRun.Run("-help");

            Assert.False(File.Exists(oldLog));
            Assert.True(File.Exists(recentLog));
            Assert.False(File.Exists(dataFile));
        }

        [Fact]
        public void LastLogIsDeletedWhenItCannotBeArchived()
        {
            ProgramRun.Clean();
            File.WriteAllText(ProgramRun.ArchiveDir, "a file where the archive folder should be");
            ProgramRun.Run("-user", "firstrun", "-help");
            ProgramRun.Run("-user", "secondrun", "-help");

            string log = File.ReadAllText(ProgramRun.LogFile);
            Assert.DoesNotContain("firstrun", log);
            Assert.Contains("secondrun", log);
        }
    }
}
