using System;
using System.Diagnostics;
using System.IO;
using Xunit;

// every test that runs the program shares its folder and log, so none runs in parallel
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IxtaLia.Tests
{
    // runs the built IxtaLia.dll as its own process, as a user does
    static class ProgramRun
    {
        public static readonly string AppDir = AppContext.BaseDirectory;
        public static readonly string LogFile = Path.Combine(AppDir, "IxtaLia-log.txt");
        public static readonly string ArchiveDir = Path.Combine(AppDir, "archive");

        public static void Clean()
        {
            File.Delete(LogFile);
            if (Directory.Exists(ArchiveDir)) Directory.Delete(ArchiveDir, true);
            if (File.Exists(ArchiveDir)) File.Delete(ArchiveDir);
        }

        public static (int ExitCode, string Output) Run(params string[] args)
        {
            var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, UseShellExecute = false };
            start.ArgumentList.Add(Path.Combine(AppDir, "IxtaLia.dll"));
            foreach (var a in args) start.ArgumentList.Add(a);
            using var process = Process.Start(start)!;
            string output = process.StandardOutput.ReadToEnd();
            Assert.True(process.WaitForExit(120000), "IxtaLia did not exit");
            return (process.ExitCode, output);
        }
    }
}
