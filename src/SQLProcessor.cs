using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Reflection;
using static IxtaLia.CoreLibrary;

namespace IxtaLia
{
    class SQLProcessor
    {
        // !desc - perform all database controller tasks
        public static void SQLController()
        {
            // get connection string values ready for SQL query
            BuildConnectionString();

            // get custom field ID from SQL and assign ID to variable
            GetFieldID("Win 10 Version");

            UpdateWin10Version("10240", "1507");
            UpdateWin10Version("10586", "1511");
            UpdateWin10Version("14393", "1607");
            UpdateWin10Version("15063", "1703");
            UpdateWin10Version("16299", "1709");
            UpdateWin10Version("17134", "1803");
            UpdateWin10Version("17763", "1809");
            UpdateWin10Version("18362", "1903");
            UpdateWin10Version("18363", "1909");
            UpdateWin10Version("19041", "2004");
            UpdateWin10Version("19619", "Fast Ring");
        }

        // /desc - perform all database controller tasks

        // !desc - build connection string for database

        public static void BuildConnectionString()
        {
            // log current method
            LogCOM("method: " + MethodBase.GetCurrentMethod().Name, "PROG");

            // log function activity
            LogCOM("building connection string...", "INFO");
            SQLVars.dbConnectString = "Server = localhost; Database = ksubscribers; Integrated Security=True;";
        }

        // /desc - build connection string for database

        // !desc - get custom field ID number from SQL

        public static void GetFieldID(string fieldName)
        {
            // log current method
            LogCOM("method: " + MethodBase.GetCurrentMethod().Name, "PROG");

            // log function activity
            LogCOM("geting ID for custom field: " + fieldName, "INFO");

            string querySQL;
            // create SQL query
            querySQL = @"
				SELECT id FROM ksubscribers.dbo.auditRsltManualFields
				WHERE fieldName = @fieldName
			";

            // declare SQL connection
            using (SqlConnection dbConnection = new SqlConnection(SQLVars.dbConnectString))
            {
                // create SQL query
                SqlCommand dbCommand = new SqlCommand(querySQL, dbConnection);
                dbCommand.Parameters.AddWithValue("@fieldName", fieldName);

                // open SQL connection
                dbConnection.Open();

                // get return data from SQL query
                SqlDataReader dataReader = dbCommand.ExecuteReader();
                string queryResult;
                int fieldCount = dataReader.FieldCount;

                // while SQL queue has data rows to read
                while (dataReader.Read())
                {
                    for (int iLoop = 0; iLoop < fieldCount; iLoop++)
                    {
                        // assign values from SQL query
                        queryResult = dataReader.GetValue(iLoop).ToString();
                        queryResult = queryResult.Trim();

                        // assign values of result
                        SQLVars.fieldID = queryResult;
                    }

                    // log variable values
                    LogCOM("custom field ID: " + SQLVars.fieldID, "SQL");
                }

                // close the SQL connection
                dataReader.Close();
            }
        }

        // /desc - get custom field ID number from SQL

        public static void UpdateWin10Version(string buildNum, string versionNumStr)
        {
            // log current method
            LogCOM("method: " + MethodBase.GetCurrentMethod().Name, "PROG");

            // log event
            LogCOM("geting list of systems with build " + buildNum + " from SQL...", "INFO");

            // create container for processing incoming data
            List<string> agentFromSQL = new List<string>();

            string querySQL;
            // create SQL query
            querySQL = @"
				SELECT agentGuid
				FROM ksubscribers.dbo.vauditmachinesummary vAudit
				WHERE vAudit.OperatingSystem LIKE '%Windows 10%'
					AND vAudit.OSInformation LIKE '%Build ' + @buildNum + '%'
			";

            // !try block - for SQL connection/queries
            // try block will catch errors in SQL but still log them.
            try
            {
                // declare SQL connection
                using (SqlConnection dbConnection = new SqlConnection(SQLVars.dbConnectString))
                {
                    // create SQL query
                    SqlCommand dbCommand = new SqlCommand(querySQL, dbConnection);
                    dbCommand.Parameters.AddWithValue("@buildNum", buildNum);

                    // open SQL connection
                    dbConnection.Open();

                    // get return data from SQL query
                    SqlDataReader dataReader = dbCommand.ExecuteReader();
                    string queryResult;
                    int fieldCount = dataReader.FieldCount;

                    // while SQL queue has data rows to read
                    while (dataReader.Read())
                    {
                        for (int iLoop = 0; iLoop < fieldCount; iLoop++)
                        {
                            // assign values from SQL query
                            queryResult = dataReader.GetValue(iLoop).ToString();
                            queryResult = queryResult.Trim();

                            // assign values to list
                            agentFromSQL.Add(queryResult);
                        }
                    }

                    // close the SQL connection
                    dataReader.Close();
                }

                // foreach - list of agent GUIDs
                foreach (string agentGUIDsnippet in agentFromSQL)
                {
                    UpdateValue(agentGUIDsnippet, SQLVars.fieldID, versionNumStr);
                }
            }
            catch
            {
                //log event
                LogCOM("SQL query failure", "ERROR");
            }

            // /!try block - for SQL connection/queries
        }

        public static void UpdateValue(string agentGUID, string fieldID, string fieldValue)
        {
            // log current method
            LogCOM("method: " + MethodBase.GetCurrentMethod().Name, "PROG");

            // log function activity
            LogCOM("updating agent: " + agentGUID + " field: " + fieldID + " value: " + fieldValue, "INFO");

            string querySQL;
            // create SQL query
            querySQL = @"

				UPDATE ksubscribers.dbo.auditrsltmanualfieldvalues
				SET ksubscribers.dbo.auditrsltmanualfieldvalues.fieldvalue = @fieldValue
				FROM ksubscribers.dbo.auditrsltmanualfieldvalues fieldVals

				WHERE fieldVals.fieldnamefk = @fieldID
				AND fieldVals.agentGuid = @agentGUID

				IF @@ROWCOUNT = 0
					INSERT INTO ksubscribers.dbo.auditrsltmanualfieldvalues (
						agentguid,
						fieldnamefk,
						fieldvalue
						)
					VALUES (
						@agentGUID,
						@fieldID,
						@fieldValue
						)

			";

            // declare SQL connection
            using (SqlConnection dbConnection = new SqlConnection(SQLVars.dbConnectString))
            {
                // create SQL query
                SqlCommand dbCommand = new SqlCommand(querySQL, dbConnection);
                dbCommand.Parameters.AddWithValue("@agentGUID", agentGUID);
                dbCommand.Parameters.AddWithValue("@fieldID", fieldID);
                dbCommand.Parameters.AddWithValue("@fieldValue", fieldValue);

                // open SQL connection
                dbConnection.Open();

                // get return data from SQL query
                SqlDataReader dataReader = dbCommand.ExecuteReader();

                // close the SQL connection
                dataReader.Close();
            }
        }
    }
}
