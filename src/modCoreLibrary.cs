using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using Microsoft.Win32;

namespace IxtaLia
{
    public static class CoreLibrary
    {
        // !desc - write a log entry to the log file and the screen
        public static void LogCOM(string text, string type)
        {
            string logLine = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " [" + type + "] " + text;
            File.AppendAllText(CoreVars.logFile, logLine + Environment.NewLine);
            if (CoreVars.logtoScreen == "yes")
            {
                Console.WriteLine(logLine);
            }
        }

        // !desc - exit application
        public static void ExitAPP()
        {
            // log current method
            LogCOM("method: " + MethodBase.GetCurrentMethod().Name, "PROG");
            LogCOM("exiting " + CoreVars.appTitle + " " + CoreVars.appVersion, "EXIT");
            Environment.Exit(0);
        }

        // !desc - hold so a halt message stays readable
        public static void CmdPAUSE()
        {
            Thread.Sleep(CoreVars.waitTIME);
        }

        // !desc - run a command line and read its output
        public static void CmdREADX(string command, bool logReturn, bool waitForExit)
        {
            // log current method
            LogCOM("method: " + MethodBase.GetCurrentMethod().Name, "PROG");
            // clear the last command's results so a failure or no wait leaves none
            CoreVars.cmdReadOutput = "";
            CoreVars.cmdReadExit = "";
            try
            {
                ProcessStartInfo procStartInfo = new ProcessStartInfo("cmd.exe", "/c " + command)
                {
                    RedirectStandardOutput = true,
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    WindowStyle = ProcessWindowStyle.Hidden
                };
                using Process process = new Process();
                process.StartInfo = procStartInfo;
                process.Start();
                CoreVars.cmdReadOutput = process.StandardOutput.ReadToEnd().Trim();
                if (waitForExit)
                {
                    process.WaitForExit();
                    CoreVars.cmdReadExit = process.ExitCode.ToString();
                }
            }
            catch (Exception ex)
            {
                LogCOM("CmdREAD failure" + ex, "ERROR");
            }
            if (logReturn)
            {
                LogCOM("Exit code: " + CoreVars.cmdReadExit, "RESULTX");
                LogCOM(CoreVars.cmdReadOutput, "RESULTX");
            }
        }

        // !desc - get OS name, bitness and short version key
        public static void GetOSFull()
        {
            // log current method
            LogCOM("method: " + MethodBase.GetCurrentMethod().Name, "PROG");
            CoreVars.osFull = Convert.ToString(Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion", "ProductName", ""));
            CoreVars.osBitness = Environment.Is64BitOperatingSystem ? "64-bit" : "32-bit";
            if (CoreVars.osFull.Contains("Windows 7")) { CoreVars.osVersion = "win7"; }
            else if (CoreVars.osFull.Contains("2008")) { CoreVars.osVersion = "2008"; }
            else if (CoreVars.osFull.Contains("2012 R2")) { CoreVars.osVersion = "2012R2"; }
            else if (CoreVars.osFull.Contains("2012")) { CoreVars.osVersion = "2012"; }
            else if (CoreVars.osFull.Contains("Windows 8.1")) { CoreVars.osVersion = "win81"; }
            else if (CoreVars.osFull.Contains("Windows 10")) { CoreVars.osVersion = "win10"; }
            else { CoreVars.osVersion = ""; }
            LogCOM(CoreVars.osFull + " " + CoreVars.osBitness + " (" + CoreVars.osVersion + ")", "OS");
        }

        // !desc - set environment vars used by functions
        public static void SetENVIRON()
        {
            // log current method
            LogCOM("method: " + MethodBase.GetCurrentMethod().Name, "PROG");
            CoreVars.userName = Environment.UserName;
            CoreVars.sysName = Environment.MachineName;
            CoreVars.desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            CoreVars.myDocPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            CoreVars.singleSlashLiteral = @"\";
            CoreVars.doubleSlashLiteral = @"\\";
        }

        // !desc - move the last run's log into the archive
        public static void ArchiveLog()
        {
            string archivedLog = "none";
            if (File.Exists(CoreVars.logFile))
            {
                archivedLog = CoreVars.ArchiveDir + "/" + CoreVars.appFilePrefix + "-log-" + DateTime.Now.ToString("yyyyMMdd-HHmmss-fff") + ".txt";
                try
                {
                    Directory.CreateDirectory(CoreVars.ArchiveDir);
                    File.Move(CoreVars.logFile, archivedLog);
                }
                catch (Exception)
                {
                    // no space or locked: drop the old log so logging can go on
                    try
                    {
                        File.Delete(CoreVars.logFile);
                        archivedLog = "could not archive, deleted";
                    }
                    catch (Exception)
                    {
                        // locked too: keep it and log on after it
                        archivedLog = "could not archive, kept";
                    }
                }
            }
            // log current method
            LogCOM("method: " + MethodBase.GetCurrentMethod().Name, "PROG");
            LogCOM("last log archived: " + archivedLog, "ARCHIVE");
        }

        // !desc - delete archived logs older than 30 days
        public static void PurgeLOG()
        {
            // log current method
            LogCOM("method: " + MethodBase.GetCurrentMethod().Name, "PROG");
            if (Directory.Exists(CoreVars.ArchiveDir))
            {
                foreach (string archivedLog in Directory.GetFiles(CoreVars.ArchiveDir))
                {
                    if (File.GetLastWriteTime(archivedLog) < DateTime.Now.AddDays(-30))
                    {
                        File.Delete(archivedLog);
                        LogCOM("purged: " + archivedLog, "PURGE");
                    }
                }
            }
        }

        // !desc - delete data files left by an earlier run
        public static void PurgeDATA()
        {
            // log current method
            LogCOM("method: " + MethodBase.GetCurrentMethod().Name, "PROG");
            foreach (string dataFile in new[] { CoreVars.appData, CoreVars.tempFile, CoreVars.appField, CoreVars.appField2, CoreVars.appError })
            {
                if (File.Exists(dataFile))
                {
                    File.Delete(dataFile);
                    LogCOM("purged: " + dataFile, "PURGE");
                }
            }
        }
    }
}
