using System.Reflection;
using static IxtaLia.CoreLibrary;

namespace IxtaLia
{
    /// <summary>
    /// Runs a fixed executable path, so it only starts on a machine that has that file at that
    /// location.
    /// </summary>
    public class AppFunctions
    {
        // !desc - runs main operation of app
        public static void RunMainOp()
        {
            // log current method
            LogCOM("method: " + MethodBase.GetCurrentMethod().Name, "PROG");

            // example log entry
            LogCOM("example log entry", "INFO");

            // executes program
            string execPATH = @"C:\Windows\System32\notepad.exe";
            CmdREADX(execPATH, true, true);
        }

        // /desc - runs main operation of app
    }
}
