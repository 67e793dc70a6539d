/*
 * Holds two process-wide static strings for database access, both null until assigned.
 */
namespace IxtaLia
{
    class SQLVars
    {
        public static string dbConnectString;
        public static string fieldID;
    }
}
