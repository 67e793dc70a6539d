/*
 * Shared static strings; the two paths are built once from CoreVars when this class initializes.
 */
namespace IxtaLia
{
    class ChocoVars
    {
        public static string packageName, psVersion;
        public static string psInstallerPath = CoreVars.appDir + "/" + CoreVars.appFilePrefix + "-install.ps1";
        public static string psUpDoanloadPath = CoreVars.appDir + "/Powershell5.msu";
    }
}
