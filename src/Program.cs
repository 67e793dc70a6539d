using System;
using static IxtaLia.CoreLibrary;

namespace IxtaLia
{
    class Program
    {
        /// <summary>
        /// Log and dump housekeeping runs before environment setup and argument parsing. Arguments
        /// come from Environment.GetCommandLineArgs, whose first element is the executable path,
        /// unlike args.
        /// </summary>
        static void Main(string[] args)
        {
            // archive log
            // also handles log / dump space outage
            ArchiveLog();

            // purge old log entries from system
            PurgeLOG();

            // purge old data and json dump entries from system
            PurgeDATA();

            // set env vars to be used/overwritten by functions
            CoreLibrary.SetENVIRON();

            // place incoming command line args into object so
            // param processing tools can use the values.
            CoreVars.cmdArgs = Environment.GetCommandLineArgs();

            // pass command line args to command line builder
            ParamProcessor.ParamSetOpt(CoreVars.cmdArgs);

            // log the current log file path
            LogCOM("log: " + CoreVars.logFileCMD, "PROG");

            // run the main operation of function
            KaseyaAPIFunctions.KaseyaAPIController();

            // exit application - cleanly
            ExitAPP();
        }
    }
}
