/*
 * Holds program-wide settings and file locations as static fields that any code can read or
 * overwrite. At type initialization, the file paths are built from the folder of the entry
 * assembly. Each file gets two spellings: a forward-slash form, and a backslash form whose name
 * ends in CMD. Static initializers run in textual order, so each derived path must come after the
 * fields it uses. The system-info and processing fields without initializers start as null or
 * zero.
 */
using System;
using System.IO;
using System.Reflection;
using System.Net.Http;

namespace IxtaLia
{
	public static class CoreVars
    {
        // ############################# Command Line args
        public static string[] cmdArgs;
        public static string userName;
        public static string desktopPath;
        public static string myDocPath;
        
    	/// <summary>
    	/// Both fields start as null here.
    	/// </summary>
    	public static string singleSlashLiteral;
    	public static string doubleSlashLiteral;
        
    	// ############################# System Info
    	public static string appTitle = "IxtaLia";
    	public static string appVersion = "v1.0.1.0";
    	public static int appBitness;
    	public static string osBitness;
    	public static string sysName;
    	public static string osBuild;
    	public static string osCaption;
    	public static string osFull;
    	public static string osWin10Name;
    	public static string osVersion;
    	public static string sysType;
    	public static string osInceptDate;
    	public static string convertUTC;
    	public static string cmdString;
    	public static string fileName;
    	public static string filePath;
    	public static string regSubKey;
    	public static string regGUID;
    	public static string fileVersion;
    	
    	// ############################# File System
    	public static string logtoScreen = "yes";
    	/// <summary>
    	/// Flags are held as the strings "yes" and "no", not as booleans.
    	/// </summary>
    	public static string colorScreen = "no";
    	/// <summary>
    	/// Copied from appTitle once, at initialization; a later change to appTitle changes neither
    	/// this prefix nor the paths built from it.
    	/// </summary>
    	public static string appFilePrefix = appTitle;
        /// <summary>
        /// This is the directory of the running executable, so C:\Apps\IxtaLia\IxtaLia.exe gives
        /// C:\Apps\IxtaLia.
        /// </summary>
        public static string appRunPath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
        public static string appDirCMD = appRunPath;

    	/// <summary>
    	/// Only the backslashes are swapped, so C:\Apps\IxtaLia becomes C:/Apps/IxtaLia.
    	/// </summary>
    	public static string appDir = appDirCMD.Replace("\\", "/");
        public static string ArchiveDirCMD = appDirCMD + @"\archive";
    	public static string ArchiveDir = appDir + @"/archive";
    	
    	public static string logPathCMD = appDirCMD;
    	public static string logPath = appDir;
    	/// <summary>
    	/// With the example folder, this gives C:/Apps/IxtaLia/IxtaLia-log.txt.
    	/// </summary>
    	public static string logFile = appDir + "/" + appFilePrefix + "-log.txt";
    	public static string logFileCMD = appDirCMD + @"\" + appFilePrefix + "-log.txt";
    	
    	public static string tempFile = appDir + "/" + appFilePrefix + "-temp.txt";
    	
    	public static string appData = appDir + "/" + appFilePrefix + "-data.txt";
    	public static string appDataCMD = appDirCMD + @"\" + appFilePrefix + "-data.txt";
    	
    	public static string appField = appDir + "/" + appFilePrefix + "-cField.txt";
    	public static string appFieldCMD = appDirCMD + @"\" + appFilePrefix + "-cField.txt";
    	
    	public static string appField2 = appDir + "/" + appFilePrefix + "-cField2.txt";
    	public static string appFieldCMD2 = appDirCMD + @"\" + appFilePrefix + "-cField2.txt";
    	
    	public static string appError = appDir + "/" + appFilePrefix + "-errors.txt";
    	public static string appErrorCMD = appDirCMD + @"\" + appFilePrefix + "-errors.txt";
    	
    	// ############################# Processing
    	public static string opParam = "onetime";
    	public static int waitTIME = 8000;
    	public static string psReadOutput;
    	/// <summary>
    	/// Starts as an empty string, while psReadOutput starts as null.
    	/// </summary>
    	public static string cmdReadOutput = "";
    	public static string cmdReadExit = "";
    	public static string assimalatedText;
    }
}
