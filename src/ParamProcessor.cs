using System;
using System.Reflection;

namespace IxtaLia
{
    public class ParamProcessor
    {
        /// <summary>
        /// write params needed for this script
        /// </summary>
        /// <param name="inputPB"></param>
        static void addParamBuilderPrams(ParamBuilder inputPB)
        {
            ParamVars.paramBuilder.paramAdd("user", "required. username to log into the kaseya server", true, false);
            ParamVars.paramBuilder.paramAdd("password", "required. password to log into the kaseya server", true, true);
            ParamVars.paramBuilder.paramAdd("url", "required. the kaseya server URL", true, false);

        }

        public static void ParamSetOpt(string[] args)
        {
            CoreLibrary.LogCOM("method: " + System.Reflection.MethodBase.GetCurrentMethod().Name, "PROG");
            CMDArgParser inputArgs = new CMDArgParser();
            try
            {
                addParamBuilderPrams(ParamVars.paramBuilder);
                inputArgs.Parse(args);
                string argsString = "";
                bool hideNext = false;
                foreach (string a in args)
                {
                    argsString += (hideNext ? "*************" : a) + " ";
                    hideNext = a == "-password";
                }
                CoreLibrary.LogCOM(argsString,"RESULTX");
                if (inputArgs.Arguments.ContainsKey("help")) { ParamHelp(); }
                if (inputArgs.Arguments.ContainsKey("?")) { ParamHelp(); }

                //start cataloging requests and pass to global struct in ParamVars
                foreach (ParamBuilder.ParamStruct pValue in ParamVars.paramBuilder.LiveData)
                {
                    if (inputArgs.Arguments.ContainsKey(pValue.pramName))
                    {
                        if (inputArgs.Arguments[pValue.pramName].Length == 0 || inputArgs.Arguments[pValue.pramName][0] == null)
                        {
                            pValue.returnedData = "FAILED";
                        }
                        else
                        {
                            pValue.returnedData = inputArgs.Arguments[pValue.pramName][0].Trim();
                        }
                    }
                    else
                    {
                        pValue.returnedData = "FAILED";
                    }

                }

                CheckMode();
            }
            catch (Exception)
            {

                throw;
            }


        }

        public static void CheckMode()
        {
            CoreLibrary.LogCOM("method: " + System.Reflection.MethodBase.GetCurrentMethod().Name, "PROG");
            foreach (ParamBuilder.ParamStruct p in ParamVars.paramBuilder.LiveData)
            {
                if (!string.IsNullOrEmpty(p.returnedData) && p.returnedData != "FAILED")
                {
                    if (p.shouldBeHidden == false)
                    {
                        CoreLibrary.LogCOM(p.pramName + ": " + p.returnedData, "SET");
                    }
                    else
                    {
                        CoreLibrary.LogCOM(p.pramName + ": *************", "SET");
                    }

                }
                else
                {
                    //item has failed any way we cut it
                    if (p.isrequired)
                    {
                        ParamVars.paramGood = false;
                        CoreLibrary.LogCOM(p.pramName + ": FAILED TO GET ITEM", "ERROR");
                    }
                    else
                    {
                        CoreLibrary.LogCOM(p.pramName + ": FAILED TO GET ITEM, not required", "SET");
                    }
                }
            }
            if (!ParamVars.paramGood)
            {
                ParamHelp();
            }
        }

        public static void ParamHelp()
        {

            CoreLibrary.LogCOM(" ", "RESULTX");
            CoreLibrary.LogCOM("no parameters available for the script. Please use:", "RESULTX");
            CoreLibrary.LogCOM(" ", "RESULTX");
            string exeHelpReturn = AppDomain.CurrentDomain.FriendlyName + ".exe ";
            foreach (ParamBuilder.ParamStruct p in ParamVars.paramBuilder.LiveData)
            {
                exeHelpReturn = exeHelpReturn + "-" + p.pramName + " [] ";
            }
            CoreLibrary.LogCOM(exeHelpReturn, "RESULTX");
            exeHelpReturn = "";
            foreach (ParamBuilder.ParamStruct p in ParamVars.paramBuilder.LiveData)
            {
                exeHelpReturn = exeHelpReturn + "  -" + p.pramName + ": \t" + p.pramWarning + " \n";
            }
            CoreLibrary.LogCOM(exeHelpReturn, "RESULTX");
            Environment.Exit(ParamVars.paramGood ? 0 : 1);
        }
    }
}
