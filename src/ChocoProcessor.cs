/*
 * Installs or upgrades the package named in ChocoVars.packageName through Chocolatey on Windows,
 * preparing whatever that needs first. ChocoManager sets the order: PowerShellValidator checks the
 * registry for PowerShell, parses its version into ChocoVars.psVersion and may install an .msu
 * update through wusa. VerifyChoco then installs Chocolatey if choco.exe is missing, by
 * downloading install.ps1 or writing an embedded copy and running it through powershell.exe. Each
 * child process reports through the shared CoreVars.cmdReadOutput and cmdReadExit fields. Failures
 * that cannot be recovered call CoreLibrary.ExitAPP.
 */
using Microsoft.Win32;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;

namespace IxtaLia
{
    class ChocoProcessor
    {
        /// <summary>
        /// PowerShell is checked first because the Chocolatey installer is a PowerShell script, and
        /// the upgrade comes last because it runs choco.exe from its fixed install path.
        /// </summary>
        public static void ChocoManager()
        {
            CoreLibrary.LogCOM("method: " + System.Reflection.MethodBase.GetCurrentMethod().Name, "PROG");
            PowerShellValidator();
            VerifyChoco();
            InstallUpgradePackage(ChocoVars.packageName);
        }

        /// <summary>
        /// The same fixed path is checked again after InstallChoco, so an installer run that leaves
        /// no choco.exe behind ends the program instead of reaching the upgrade.
        /// </summary>
        public static void VerifyChoco()
        {
            CoreLibrary.LogCOM("method: " + System.Reflection.MethodBase.GetCurrentMethod().Name, "PROG");

            CoreLibrary.LogCOM("validating choco install...", "CHECK");

            var chocoExe = @"C:\ProgramData\chocolatey\bin\choco.exe";
            if (!File.Exists(chocoExe))
            {
                CoreLibrary.LogCOM("chocolatey not present. installing...", "INFO");
                InstallChoco();
                if (!File.Exists(chocoExe))
                {
                    CoreLibrary.LogCOM("chocolatey install still not present. ending process", "ERROR");
                    CoreLibrary.ExitAPP();
                }
            }
            else
            {
                CoreLibrary.LogCOM("chocolatey is present", "INFO");
            }
        }

        /// <summary>
        /// The -y flag answers choco's prompts so the run needs no user input. The combined exit
        /// code and trimmed output are logged after the try, whether or not it succeeded.
        /// </summary>
        public static void InstallUpgradePackage(string packageName)
        {
            CoreLibrary.LogCOM("installing\\upgrading package: " + packageName, "CHOCO");

            var chocoArgs = "upgrade " + packageName + " -y --allow-empty-checksums";
            try
            {
                System.Diagnostics.ProcessStartInfo procStartInfo = new System.Diagnostics.ProcessStartInfo(@"C:\ProgramData\chocolatey\bin\choco.exe", chocoArgs)
                {
                    RedirectStandardOutput = true,
                    UseShellExecute = false,
                    CreateNoWindow = true
                };
                System.Diagnostics.Process process = new System.Diagnostics.Process();
                process.StartInfo = procStartInfo;
                process.Start();
                // Standard output is read to the end before WaitForExit so that a child with a
                // full output pipe cannot block while this process waits on it.
                CoreVars.cmdReadOutput = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                CoreVars.cmdReadOutput = CoreVars.cmdReadOutput.TrimEnd();
                CoreVars.cmdReadExit = process.ExitCode.ToString();
            }
            catch (Exception ex)
            {
                // When starting the process fails, the shared fields keep the values from the last
                // command run, and those are what the two log lines below print.
                CoreLibrary.LogCOM("CmdREAD failure" + ex, "ERROR");
            }
            CoreLibrary.LogCOM("Exit code: " + CoreVars.cmdReadExit, "RESULTX");
            CoreLibrary.LogCOM(CoreVars.cmdReadOutput, "RESULTX");
        }

        /// <summary>
        /// An existing script at psInstallerPath is reused as is. The second File.Exists check
        /// covers both the download and the generated fallback, so the program ends only when
        /// neither produced a file.
        /// </summary>
        public static void InstallChoco()
        {
            CoreLibrary.LogCOM("method: " + System.Reflection.MethodBase.GetCurrentMethod().Name, "PROG");

            if (!File.Exists(ChocoVars.psInstallerPath))
            {
                CoreLibrary.LogCOM("choco PS1 installer not present", "INFO");
                GetMakePS1();
            }
            if (File.Exists(ChocoVars.psInstallerPath))
            {
                CoreLibrary.LogCOM("choco PS1 installer is present", "INFO");
                CoreLibrary.LogCOM("running PS1...", "PS");
                PS1RunnerCMD(ChocoVars.psInstallerPath, true);
            }
            else
            {
                CoreLibrary.LogCOM("choco PS1 installer still not present. ending process", "ERROR");
                CoreLibrary.ExitAPP();
            }
        }

        public static void GetMakePS1()
        {
            CoreLibrary.LogCOM("method: " + System.Reflection.MethodBase.GetCurrentMethod().Name, "PROG");

            try
            {
                CoreLibrary.LogCOM("dowloading PS1 installer from choco over TLS...", "WEB");
                // This setting is process-wide, so it also applies to later WebClient downloads in
                // this process, including the one in UpdatePowerShell.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Ssl3 | SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                using (WebClient webClient = new WebClient())
                {
                    webClient.DownloadFile("http://chocolatey.org/install.ps1", ChocoVars.psInstallerPath);
                }
            }
            catch (Exception ex)
            {
                // Any download failure falls back to the embedded script. A file left by a partial
                // download is deleted first because GeneratePS1 appends to the file rather than
                // replacing it.
                CoreLibrary.LogCOM("choco download error" + ex, "ERROR");
                CoreLibrary.LogCOM("bypassing download. generating PS1 from MEM...", "GEN");
                if (File.Exists(ChocoVars.psInstallerPath))
                {
                    File.Delete(ChocoVars.psInstallerPath);
                }
                GeneratePS1();
            }
        }

        public static void GeneratePS1()
        {
            CoreLibrary.LogCOM("method: " + System.Reflection.MethodBase.GetCurrentMethod().Name, "PROG");

            try
            {
                // The second argument opens the file in append mode, so the embedded content is
                // added after any existing content. This is why the callers only write when the
                // file is absent or has just been deleted.
                StreamWriter fs = new StreamWriter(ChocoVars.psInstallerPath, true);
                fs.WriteLine(ChocoPS1.psInstallerContent);
                fs.Close();
            }
            catch (Exception ex)
            {
                CoreLibrary.LogCOM("PS1 creation error" + ex, "ERROR");
                CoreLibrary.LogCOM("ending process bc cannot get or generate choco PS1", "ERROR");
                CoreLibrary.ExitAPP();
            }
        }

        /// <summary>
        /// A missing ps1File makes this method return without logging anything. A missing
        /// powershell.exe ends the program. The exit code and output are logged only when logReturn
        /// is true.
        /// </summary>
        public static void PS1RunnerCMD(string ps1File, bool logReturn)
        {
            CoreLibrary.LogCOM("method: " + System.Reflection.MethodBase.GetCurrentMethod().Name, "PROG");
            if (File.Exists(ps1File))
            {
                if (File.Exists(@"C:\windows\system32\windowspowershell\v1.0\powershell.exe"))
                {
                    try
                    {
                        File.GetAttributes(ps1File);
                        // Path.Combine returns ps1File unchanged when it is already absolute. A
                        // relative path is resolved against the current working directory.
                        string fileFull = Path.Combine(Directory.GetCurrentDirectory(), ps1File);
                        System.Diagnostics.Process process = new System.Diagnostics.Process();
                        process.StartInfo.UseShellExecute = false;
                        process.StartInfo.RedirectStandardOutput = true;
                        process.StartInfo.FileName = @"C:\windows\system32\windowspowershell\v1.0\powershell.exe";
                        // For a file C:\temp\a b.ps1 the arguments become -NoProfile
                        // -ExecutionPolicy Bypass "&'C:\temp\a b.ps1'". The call operator and
                        // single quotes let PowerShell run a path that contains spaces.
                        string cmdArgsPS = @"-NoProfile -ExecutionPolicy Bypass " + "\"" + "&'" + fileFull + "'" + "\"";
                        process.StartInfo.Arguments = cmdArgsPS;
                        process.Start();
                        CoreVars.cmdReadOutput = process.StandardOutput.ReadToEnd();
                        process.WaitForExit();
                        CoreVars.cmdReadOutput = CoreVars.cmdReadOutput.TrimEnd();
                        CoreVars.cmdReadExit = process.ExitCode.ToString();
                    }
                    catch (Exception ex)
                    {
                        CoreLibrary.LogCOM("PS Run failure" + ex, "ERROR");
                    }
                    if (logReturn)
                    {
                        CoreLibrary.LogCOM("Exit code: " + CoreVars.cmdReadExit, "RESULTX");
                        CoreLibrary.LogCOM(CoreVars.cmdReadOutput, "RESULTX");
                    }
                }
                else
                {
                    CoreLibrary.LogCOM(@"powershell.exe not present", "ERROR");
                    CoreLibrary.ExitAPP();
                }
            }
        }

        /// <summary>
        /// Versions starting with 2., 3. or 4. trigger UpdatePowerShell, and 5. passes. Any other
        /// value, such as 1.x, 6 or later, or an unparsed string, continues without an update. For
        /// example, 5.1.17763.1 takes the 5. branch.
        /// </summary>
        public static void PowerShellValidator()
        {
            CoreLibrary.LogCOM("method: " + System.Reflection.MethodBase.GetCurrentMethod().Name, "PROG");

            if (PowerShellExists())
            {
                CoreLibrary.LogCOM("powershell is installed", "CHECK");
                GetPSVersionCMD();
                if (ChocoVars.psVersion.StartsWith("2."))
                {
                    CoreLibrary.LogCOM("legacy 2.x powershell detected.", "INFO");
                    UpdatePowerShell();
                }
                else if (ChocoVars.psVersion.StartsWith("3."))
                {
                    CoreLibrary.LogCOM("legacy 3.x powershell detected.", "INFO");
                    UpdatePowerShell();
                }
                else if (ChocoVars.psVersion.StartsWith("4."))
                {
                    CoreLibrary.LogCOM("legacy 4.x powershell detected. proceeding?", "INFO");
                    UpdatePowerShell();
                }
                else if (ChocoVars.psVersion.StartsWith("5."))
                {
                    CoreLibrary.LogCOM("powershell is modern. proceeding", "INFO");
                }
                else
                {
                    CoreLibrary.LogCOM("could not determine powershell version. proceed w hali mary...", "INFO");
                }
            }
            else
            {
                CoreLibrary.LogCOM("powershell not installed. halting process", "ERROR");
                CoreLibrary.ExitAPP();
            }
        }

        /// <summary>
        /// The OS checks are separate ifs, not else-ifs, so a later match would overwrite psLink.
        /// Exact equality keeps 2012 and 2012R2 apart. A combination that matches none leaves
        /// psLink empty when the download starts.
        /// </summary>
        public static void UpdatePowerShell()
        {
            CoreLibrary.LogCOM("method: " + System.Reflection.MethodBase.GetCurrentMethod().Name, "PROG");

            CoreLibrary.LogCOM("downloaing then upgrading PowerShell", "WEB");

            string psLink = "";

            // GetOSFull is called before the branches read CoreVars.osBitness and
            // CoreVars.osVersion.
            CoreLibrary.GetOSFull();


            // Any bitness string containing 64 selects the x64 packages, and everything else
            // selects the x86 ones.
            if (CoreVars.osBitness.Contains("64"))
            {
                if (CoreVars.osVersion.Contains("win7") || CoreVars.osVersion.Contains("2008"))
                {
                    psLink = @"https://download.microsoft.com/download/2/C/6/2C6E1B4A-EBE5-48A6-B225-2D2058A9CEFB/Win7AndW2K8R2-KB3134760-x64.msu";
                }
                if (CoreVars.osVersion == "2012")
                {
                    psLink = @"https://download.microsoft.com/download/2/C/6/2C6E1B4A-EBE5-48A6-B225-2D2058A9CEFB/W2K12-KB3134759-x64.msu";
                }
                if (CoreVars.osVersion == "2012R2")
                {
                    psLink = @"https://download.microsoft.com/download/2/C/6/2C6E1B4A-EBE5-48A6-B225-2D2058A9CEFB/Win8.1AndW2K12R2-KB3134758-x64.msu";
                }
                if (CoreVars.osVersion == "win81")
                {
                    psLink = @"https://download.microsoft.com/download/2/C/6/2C6E1B4A-EBE5-48A6-B225-2D2058A9CEFB/Win8.1AndW2K12R2-KB3134758-x64.msu";
                }
            }
            else
            {
                if (CoreVars.osVersion.Contains("win7"))
                {
                    psLink = @"https://download.microsoft.com/download/2/C/6/2C6E1B4A-EBE5-48A6-B225-2D2058A9CEFB/Win7-KB3134760-x86.msu";
                }
                if (CoreVars.osVersion.Contains("win81"))
                {
                    psLink = @"https://download.microsoft.com/download/2/C/6/2C6E1B4A-EBE5-48A6-B225-2D2058A9CEFB/Win8.1-KB3134758-x86.msu";
                }
            }

            try
            {
                using (WebClient webClient = new WebClient())
                {
                    webClient.DownloadFile(psLink, ChocoVars.psUpDoanloadPath);
                    CoreLibrary.LogCOM("download complete", "WEB");
                }
                // wusa installs the downloaded .msu with /quiet and /norestart. The new PowerShell
                // only takes effect after a reboot, so the rest of this run still uses the old
                // version.
                CoreVars.cmdString = "wusa " + "\"" + ChocoVars.psUpDoanloadPath + "\"" + " /quiet /norestart";
                CoreLibrary.CmdREADX(CoreVars.cmdString, true, true);
                CoreLibrary.LogCOM("PS upgrade installed. will attempt to proceed but will be good after next reboot", "UPDATE");
            }
            catch (Exception ex)
            {
                CoreLibrary.LogCOM("PS upgrade download failure: " + ex, "ERROR");
                CoreLibrary.LogCOM("halting process", "ERROR");
                CoreLibrary.ExitAPP();
            }
        }

        /// <summary>
        /// Returns true only when the Install value under the PowerShell\1 key equals "1". If the
        /// key or value is missing, GetValue returns the null default, ToString throws, and the
        /// catch turns that into false.
        /// </summary>
        public static bool PowerShellExists()
        {
            CoreLibrary.LogCOM("method: " + System.Reflection.MethodBase.GetCurrentMethod().Name, "PROG");

            const string RegistryKeyPath = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\PowerShell\1";
            string InstalledVersion;
            try
            {
                InstalledVersion = Registry.GetValue(RegistryKeyPath, "Install", null).ToString();
                if (InstalledVersion.Equals("1"))
                    return true;
            }
            catch
            {
                CoreLibrary.LogCOM("problem querying registry for PS installed or not", "ERROR");
            }
            return false;
        }

        /// <summary>
        /// Runs powershell.exe $PSVersionTable through CmdREADX and scans its output line by line.
        /// If several lines contain PSVersion, the last one wins. Exceptions are logged and leave
        /// ChocoVars.psVersion as it was.
        /// </summary>
        public static void GetPSVersionCMD()
        {
            CoreLibrary.LogCOM("method: " + System.Reflection.MethodBase.GetCurrentMethod().Name, "PROG");

            try
            {
                string psExe = @"C:\windows\system32\windowspowershell\v1.0\powershell.exe $PSVersionTable";
                CoreLibrary.CmdREADX(psExe, false, false);
                string psVersionOut = CoreVars.cmdReadOutput;
                // Splitting on Environment.NewLine with RemoveEmptyEntries drops the blank lines
                // that the table output contains.
                foreach (string line in psVersionOut.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries))
                {
                    if (line.Contains("PSVersion"))
                    {
                        ChocoVars.psVersion = line;
                    }
                }
                // validate and clean
                if (ChocoVars.psVersion.Any(char.IsDigit))
                {
                    // Removing every whitespace character and then the label leaves only the
                    // number. For example, "PSVersion      5.1.17763.1" becomes
                    // "PSVersion5.1.17763.1" and then "5.1.17763.1", which PowerShellValidator
                    // matches by prefix.
                    ChocoVars.psVersion = Regex.Replace(ChocoVars.psVersion, @"\s", "");
                    ChocoVars.psVersion = ChocoVars.psVersion.Trim();
                    ChocoVars.psVersion = ChocoVars.psVersion.Replace("PSVersion", "");
                }
                else
                {
                    // Without a digit, psVersion keeps the matched line or its earlier value, and
                    // PowerShellValidator then falls into its branch for an unknown version.
                    CoreLibrary.LogCOM("could not parse PS version", "ERROR");
                }
                // The ?? guard keeps the log call from receiving null when no version was ever
                // set.
                CoreLibrary.LogCOM(ChocoVars.psVersion ?? "", "VER");
            }
            catch (Exception ex)
            {
                CoreLibrary.LogCOM("PS Run failure" + ex, "ERROR");
            }
        }
    }
}
