using System;

namespace IxtaLia
{
    public static class SqlKaseyaVars
    {
        public static string appsessionId;
        public static string app26Rand;
        public static string sqlServer = "10.0.1.33";
        public static string DBUser = "sa";
        public static string DBPass = "YOUR_DB_PASSWORD";
        public static string DBname = "ksubscribers";
        public static string oosMachinegroupID = "";
        public static string oosName = "oos";

        public static class helperFunc
        {
            public static string create26CharSeed()
            {
                var rand = new Random();
                long rand1 = rand.NextLong(100000000000000000, 999999999999999999);
                long rand2 = rand.NextLong(10000000, 99999999);
                string seed2 = rand1.ToString() + rand2.ToString();
                app26Rand = seed2;
                appsessionId = rand2.ToString();
                return seed2;
            }

        }



    }
}
