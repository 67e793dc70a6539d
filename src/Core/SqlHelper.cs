/*
 * Wraps a SQL Server connection in a disposable class and uses it from a nested static class to
 * read and change agent, organization, machine-group and session data. The constructor opens the
 * connection. A caller then calls SqlQuery to create the command, may add parameters to the public
 * _cmd, and runs QueryEx to get a DataTable or NonQueryEx to execute it without results; Dispose
 * closes the connection. Each static method in the nested class opens its own instance with the
 * same shared static credentials, and several of them map result rows by column position into
 * small property-only classes. A Random extension adds uniform 64-bit values by rejection
 * sampling.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Security.Cryptography;

namespace IxtaLia
{
    /// <summary>
    /// One instance owns one connection from construction to Dispose, and holds at most one current
    /// command and one last-filled table; a new SqlQuery call replaces the command.
    /// </summary>
    class ZaldatixDBConnectionLibrary : IDisposable
    {
        /// <summary>
        /// Set once in the constructor and read by SqlQuery, QueryEx and NonQueryEx to choose a
        /// branch.
        /// </summary>
        private bool useMySqlNotSQL;
        /// <summary>
        /// The connection is opened inside the constructor, so a wrong server, database or login
        /// makes construction itself throw, and callers need no separate open step.
        /// </summary>
        public ZaldatixDBConnectionLibrary(string UserId, string UserPassword, string Server, string Database, bool UseMySqlNotSQL = false)
        {
            userid = UserId;
            userpassword = UserPassword;
            server = Server;
            database = Database;
            useMySqlNotSQL = UseMySqlNotSQL;

            if (UseMySqlNotSQL)
            {
            }
            else       //Mssql's Code
            {
                // The connection string is built from the four arguments in the order Server,
                // Database, User Id, Password, each followed by a semicolon.
                _con = new SqlConnection("Server = " + server + "; Database = " + database + "; User Id = " + userid + "; Password = " + userpassword + ";");
                _con.Open();
            }

        }

        private SqlConnection _con;
        private string userid;
        private string userpassword;
        private string server = "";
        private string database = "";

        /// <summary>
        /// Public so callers can add parameters after SqlQuery creates the command and before
        /// QueryEx or NonQueryEx runs it; parameters added before SqlQuery are lost with the old
        /// command.
        /// </summary>
        public SqlCommand _cmd;
        private SqlDataAdapter _adpt;
        private DataTable _dt;

        /// <summary>
        /// Must run before QueryEx or NonQueryEx on each new statement, since both of them use
        /// whatever command is currently stored in _cmd.
        /// </summary>
        public void SqlQuery(string queryText)
        {
            if (useMySqlNotSQL)
            {
            }
            else
            {

                _cmd = new SqlCommand(queryText, _con);
            }
        }

        /// <summary>
        /// Wraps each column name in square brackets and appends each value verbatim, so values
        /// must already be SQL literals, for example quoted strings. With table T, columns
        /// {"A","B"} and values {"1","'x'"} the result is "INSERT INTO T ( [A],  [B] )Values( 1,
        /// 'x' ) ". The two arrays are joined independently and their lengths are not compared.
        /// </summary>
        public string SqlInsertBuilder(string TableName, string[] ColumnsToInsert, string[] InsertDataMatchColumns, string EntireWhereStatement = "")
        {
            string wholeString = "INSERT INTO " + TableName + " ";
            string coloumnstring = "(";
            string valuestring = "(";
            int i = 0;
            foreach (string columnName in ColumnsToInsert)
            {
                // Every item except the last gets a trailing comma, and the last closes the
                // parenthesis; an empty array leaves the opening parenthesis unclosed.
                if (ColumnsToInsert.Length - 1 > i)
                {
                    coloumnstring = coloumnstring + " [" + columnName + "], ";
                }
                else
                {
                    coloumnstring = coloumnstring + " [" + columnName + "] )";
                }
                i += 1;
            }
            i = 0;
            foreach (string insertData in InsertDataMatchColumns)
            {
                if (InsertDataMatchColumns.Length - 1 > i)
                {
                    valuestring = valuestring + " " + insertData + ", ";
                }
                else
                {
                    valuestring = valuestring + " " + insertData + " )";
                }
                i += 1;
            }


            // The fourth argument is appended after a space as it stands, so any WHERE or other
            // clause must include its own keyword.
            wholeString = wholeString + coloumnstring + "Values" + valuestring + " " + EntireWhereStatement;
            return wholeString;
        }

        /// <summary>
        /// With table T and columns {"A","B"} the result is "Select  [A],  [B] FROM T "; an empty
        /// column array gives "Select FROM T ".
        /// </summary>
        public string SqlSelectBuilder(string TableName, string[] ColumnsToSelect, string EntireWhereStatement = "")
        {
            //SELECT Column1, Column2, Column3... FROM TableName
            string wholeString = "Select ";
            string coloumnstring = "";

            int i = 0;
            foreach (string columnName in ColumnsToSelect)
            {
                if (ColumnsToSelect.Length - 1 > i)
                {
                    coloumnstring = coloumnstring + " [" + columnName + "], ";
                }
                else
                {
                    coloumnstring = coloumnstring + " [" + columnName + "] ";
                }
                i += 1;
            }


            wholeString = wholeString + coloumnstring + "FROM " + TableName + " " + EntireWhereStatement;
            return wholeString;
        }

        /// <summary>
        /// Creates a fresh adapter and DataTable on every call. Because the connection is already
        /// open, Fill leaves it open for the next command on the same instance.
        /// </summary>
        public DataTable QueryEx()
        {
            if (useMySqlNotSQL)
            {
                return _dt;
            }
            else
            {
                _adpt = new SqlDataAdapter(_cmd);
                _dt = new DataTable();

                _adpt.Fill(_dt);
                return _dt;
            }
        }

        /// <summary>
        /// The affected-row count from ExecuteNonQuery is not returned.
        /// </summary>
        public void NonQueryEx()
        {
            if (useMySqlNotSQL)
            {
            }
            else
            {
                _cmd.ExecuteNonQuery();
            }
        }

        // close the connection the constructor opened
        public void Dispose()
        {
            _con?.Dispose();
        }

        /// <summary>
        /// Every method here constructs its own connection with the same static credentials, and
        /// the using declarations dispose it when the method returns. Nested types can reach the
        /// outer class's private members, which is how _con is used directly below.
        /// </summary>
        public static class kaseyaSQL
        {
            /// <summary>
            /// Returns true only when the table already existed. When it is missing, the method
            /// creates it and still returns false, so callers cannot tell a fresh build from an
            /// existing table by the result.
            /// </summary>
            public static bool SQlCheckMakeTable()
            {
                CoreLibrary.LogCOM("method: " + System.Reflection.MethodBase.GetCurrentMethod().Name, "PROG");
                string returnVal = "";
                bool tableExists = false;
                // OBJECT_ID with type 'U' looks only for a user table, and the CASE turns the
                // result into a single 1 or 0.
                string querystring = "SELECT CASE WHEN OBJECT_ID('dbo.BRALELINOosMachineMoveLog', 'U') IS NOT NULL THEN 1 ELSE 0 END";

                ZaldatixDBConnectionLibrary mySQL = new ZaldatixDBConnectionLibrary(SqlKaseyaVars.DBUser, SqlKaseyaVars.DBPass, SqlKaseyaVars.sqlServer, SqlKaseyaVars.DBname);

                mySQL.SqlQuery(querystring);
                // Disposing _con here closes the connection before the log calls below, and the
                // wrapper itself is not disposed.
                using (mySQL._con)
                {
                    // Each pass overwrites returnVal, so with several rows or columns only the
                    // last value read survives. This query yields one row with one column.
                    SqlDataReader rdr = mySQL._cmd.ExecuteReader();
                    int countColumn = rdr.FieldCount;
                    while (rdr.Read())
                    {
                        for (int i = 0; i < countColumn; i++)
                        {
                            returnVal = rdr.GetValue(i).ToString() + "";
                        }
                    }
                    rdr.Close();
                }

                CoreLibrary.LogCOM("table exists value: " + returnVal, "SQL");

                // Compares as text because the reader value was converted to a string above.
                if (returnVal.Contains("1"))
                {
                    CoreLibrary.LogCOM("dbo.BRALELINOrgAgentCounts exists", "INFO");
                    tableExists = true;
                }
                else
                {
                    CoreLibrary.LogCOM("dbo.BRALELINOrgAgentCounts does not exist", "INFO");
                    tableExists = false;
                    // Runs only on the missing-table path, since CREATE TABLE fails if the table
                    // already exists.
                    SQLBuildTable();
                }

                return tableExists;
            }

            private static void SQLBuildTable()
            {
                CoreLibrary.LogCOM("method: " + System.Reflection.MethodBase.GetCurrentMethod().Name, "PROG");
                CoreLibrary.LogCOM("running table build query...", "SQL");
                // PID is an identity key starting at 1 and incrementing by 1. Every other column
                // is NOT NULL, so inserts must supply all five of them.
                string wholeQuery = @"
						                CREATE TABLE [dbo].[BRALELINOosMachineMoveLog](
						                	[PID] [int] IDENTITY(1,1) NOT NULL,
						                	[lastCheckinTime] [datetime] NOT NULL,
						                	[OrgID] [varchar](32) NOT NULL,
						                	[MachineGroupName] [varchar](255) NOT NULL,
						                	[MachineGroupID] [varchar](32) NOT NULL,
						                	[agentID] [varchar](32) NOT NULL,
						                PRIMARY KEY CLUSTERED 
						                (
						                	[PID] ASC
						                )WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]
						                ) ON [PRIMARY]";

                using ZaldatixDBConnectionLibrary zaldatixQuery = new ZaldatixDBConnectionLibrary(SqlKaseyaVars.DBUser, SqlKaseyaVars.DBPass, SqlKaseyaVars.sqlServer, SqlKaseyaVars.DBname);
                // Runs on a second connection of its own, separate from the one used for the
                // existence check.
                zaldatixQuery.SqlQuery(wholeQuery);
                zaldatixQuery.NonQueryEx();
            }

            /// <summary>
            /// Creates or renews one application session row and returns nothing. The numeric
            /// session id inside the batch is not passed back to the caller.
            /// </summary>
            public static void getSessionID(string AdminForLog)
            {
                // Runs before the batch text is built, because app26Rand is concatenated into the
                // SQL at that point.
                SqlKaseyaVars.helperFunc.create26CharSeed();
                // The batch casts the seed to numeric(26,0), turns it into text and takes 8
                // characters from position 19; for a 26-digit value these are its last 8 digits,
                // which become the int app session id. The timeout comes from siteparams and is
                // 1800 seconds when that value is absent. An existing row with that id only gets
                // its expiration pushed out. Otherwise a row is inserted from administrators
                // joined to adminIdTab on the admin name, and no row is added when the name
                // matches no admin.
                string wholeQuery = @"BEGIN
                declare 
                @SessionId [numeric](26, 0)
                set @SessionId = " + SqlKaseyaVars.app26Rand + @"
                
                DECLARE @ExistingAppSession INT, @sSessionId nvarchar(26), @sAppSessionId nvarchar(8), @newAppSessionId INT, @sessionPeriod INT, @adminName nvarchar(100)
                
                set @sSessionId = cast(@SessionId as nvarchar(26))
                set @sAppSessionId = substring(@sSessionId,19,8)
                set @newAppSessionId = cast(@sAppSessionId as int)
                
                SET @sessionPeriod = (SELECT isnull((
                				  SELECT sessionPeriod 
                				  FROM siteparams),1800)) --default timeout to 30 minutes 
                
                SET @adminName = @adminForLog
                --(select userName from dbo.wsSession where SessionID=@SessionId)
                
                set @ExistingAppSession = (select top 1 AppSessionId 
                	from [dbo].[appSession] --we will reuse any expired session for this guy
                	where appSessionId = @newAppSessionId)
                
                if isnull(@ExistingAppSession,0)>0
                	BEGIN
                		update [dbo].[appSession]
                			set sessionExpiration=dateadd(s, @sessionPeriod,getdate())
                			where appSessionId = @ExistingAppSession
                	END
                ELSE
                	BEGIN
                		insert into [dbo].[appSession]
                		(
                			appSessionId,
                			adminId,
                			partitionId,
                			machineIdFil,
                			groupIdFil,
                			rowPerPage,
                			startRow,
                			adminGroupId,
                			adminScopeFK,
                			activeViewId,
                			sessionExpiration,
                			sortField,
                			sortOrder
                		) 
                		select 
                			@newAppSessionId appSessionId,
                			adminIdTab.adminId adminId, 
                			administrators.partitionStr partitionId, 
                			'' machineIdFil,
                			'' groupIdFil,
                			100 rowPerPage,
                			0 startRow,
                			administrators.lastAdminGroupId adminGroupId,
                			administrators.lastAdminScopeStr adminScopeFK,
                			0 activeViewId,
                			dateadd(s, @sessionPeriod,getdate()) sessionExpiration,
                			NULL sortField,
                			NULL sortOrder
                		from [dbo].[administrators], [dbo].[adminIdTab] 
                		where administrators.adminName = adminIdTab.adminName and administrators.adminName = @adminName
                	END
                Print @newAppSessionId
                END;";
                using ZaldatixDBConnectionLibrary zaldatixQuery = new ZaldatixDBConnectionLibrary(SqlKaseyaVars.DBUser, SqlKaseyaVars.DBPass, SqlKaseyaVars.sqlServer, SqlKaseyaVars.DBname);
                zaldatixQuery.SqlQuery(wholeQuery);
                // A null admin name is sent as an empty string rather than DBNull.
                zaldatixQuery._cmd.Parameters.AddWithValue("@adminForLog", AdminForLog ?? string.Empty);
                zaldatixQuery.NonQueryEx();
            }

            /// <summary>
            /// Calls sp_RenameAgent with a fixed session admin of 'System' and partition 1. The
            /// four caller values are sent as parameters, with null turned into an empty string.
            /// </summary>
            public static void execMoveProc(string newNameExec, string agentGuidExec, string newMachGroup, string newMachGroupName)
            {
                string wholeQuery = @"exec [dbo].[sp_RenameAgent]
								@sessionAdmin='System',
								@newName=@newNameExec,
								@agentGuid=@agentGuidExec,
								@newMachGroup=@newMachGroupExec,
								@newMachGroupName=@newMachGroupNameExec,
								@partitionId=1";
                using ZaldatixDBConnectionLibrary zaldatixQuery = new ZaldatixDBConnectionLibrary(SqlKaseyaVars.DBUser, SqlKaseyaVars.DBPass, SqlKaseyaVars.sqlServer, SqlKaseyaVars.DBname);
                zaldatixQuery.SqlQuery(wholeQuery);
                zaldatixQuery._cmd.Parameters.AddWithValue("@newNameExec", newNameExec ?? string.Empty);
                zaldatixQuery._cmd.Parameters.AddWithValue("@agentGuidExec", agentGuidExec ?? string.Empty);
                zaldatixQuery._cmd.Parameters.AddWithValue("@newMachGroupExec", newMachGroup ?? string.Empty);
                zaldatixQuery._cmd.Parameters.AddWithValue("@newMachGroupNameExec", newMachGroupName ?? string.Empty);
                zaldatixQuery.NonQueryEx();
            }

            /// <summary>
            /// Returns one row per agent that has a non-null firstCheckin, ordered by OrgID. The
            /// columns come in the order OrgID, MachineGroupID, AgentGUID, MachineId,
            /// lastCheckinTime, and getInfoFormatted relies on this order. OrgID is NULL when the
            /// left joins find no organization. MachineGroupID is NULL for an agent without a group
            /// mapping, because the THEN branch runs only when no mapping rows exist. Otherwise it
            /// is the mapped group whose REF is longest. An empty or null display name becomes 'No
            /// Data'.
            /// </summary>
            public static DataTable getInfo()
            {
                string wholeQuery = @"
								SELECT ksubscribers.kasadmin.organization.id AS 'OrgID',
								MachineGroupID = (
								SELECT CASE 
								WHEN COUNT(1) < 1
								THEN (
									SELECT ksubscribers.dbo.vComputedDenormalizedMachGroupToMach.MachGroupGuid
								FROM ksubscribers.dbo.vComputedDenormalizedMachGroupToMach
								WHERE ksubscribers.dbo.vComputedDenormalizedMachGroupToMach.agentGuid = ksubscribers.dbo.vAgents_AgentStatus.agentGuid
									)
								ELSE (
									SELECT TOP 1 ksubscribers.dbo.vComputedDenormalizedMachGroupToMach.MachGroupGuid
									FROM ksubscribers.dbo.vComputedDenormalizedMachGroupToMach
									LEFT JOIN ksubscribers.kasadmin.vbo_Organizations_MachGroups
									ON ksubscribers.kasadmin.vbo_Organizations_MachGroups.ID = ksubscribers.dbo.vComputedDenormalizedMachGroupToMach.MachGroupGuid
									WHERE ksubscribers.dbo.vComputedDenormalizedMachGroupToMach.agentGuid = ksubscribers.dbo.vAgents_AgentStatus.agentGuid
									ORDER BY LEN(ksubscribers.kasadmin.vbo_Organizations_MachGroups.REF) DESC
									)
								END
								FROM ksubscribers.dbo.vComputedDenormalizedMachGroupToMach
								WHERE ksubscribers.dbo.vComputedDenormalizedMachGroupToMach.agentGuid = ksubscribers.dbo.vAgents_AgentStatus.agentGuid
								),
								ksubscribers.dbo.vAgents_AgentStatus.agentGuid AS 'AgentGUID',
								COALESCE(NULLIF(ksubscribers.dbo.vAgents_AgentStatus.displayName, ''), 'No Data') AS 'MachineId',
								ksubscribers.dbo.vAgents_AgentStatus.lastCheckinTime

								FROM ksubscribers.dbo.vAgents_AgentStatus
								LEFT JOIN ksubscribers.dbo.vComputedDenormalizedOrgToMach
									ON ksubscribers.dbo.vComputedDenormalizedOrgToMach.AgentGuid = ksubscribers.dbo.vAgents_AgentStatus.agentGuid
								LEFT JOIN ksubscribers.kasadmin.organization
									ON ksubscribers.kasadmin.organization.orgFK = ksubscribers.dbo.vComputedDenormalizedOrgToMach.OrgId
								WHERE ksubscribers.dbo.vAgents_AgentStatus.firstCheckin IS NOT NULL
								ORDER BY OrgID";

                using ZaldatixDBConnectionLibrary myQuery = new ZaldatixDBConnectionLibrary(SqlKaseyaVars.DBUser, SqlKaseyaVars.DBPass, SqlKaseyaVars.sqlServer, SqlKaseyaVars.DBname);
                myQuery.SqlQuery(wholeQuery);
                DataTable preFinalTable = myQuery.QueryEx();
                return preFinalTable;
            }

            /// <summary>
            /// Uses the same query as getInfo plus an OrgID LIKE filter, so the caller supplies any
            /// wildcards: "ab%" matches ids starting with ab, and a value without wildcards matches
            /// exactly. Null becomes an empty string, and rows whose OrgID is NULL never match.
            /// </summary>
            public static List<sqlGetInfoReturn> getInfoFormatted(string ordIDFilter)
            {
                string wholeQuery = @"
								SELECT ksubscribers.kasadmin.organization.id AS 'OrgID',
								MachineGroupID = (
								SELECT CASE 
								WHEN COUNT(1) < 1
								THEN (
									SELECT ksubscribers.dbo.vComputedDenormalizedMachGroupToMach.MachGroupGuid
								FROM ksubscribers.dbo.vComputedDenormalizedMachGroupToMach
								WHERE ksubscribers.dbo.vComputedDenormalizedMachGroupToMach.agentGuid = ksubscribers.dbo.vAgents_AgentStatus.agentGuid
									)
								ELSE (
									SELECT TOP 1 ksubscribers.dbo.vComputedDenormalizedMachGroupToMach.MachGroupGuid
									FROM ksubscribers.dbo.vComputedDenormalizedMachGroupToMach
									LEFT JOIN ksubscribers.kasadmin.vbo_Organizations_MachGroups
									ON ksubscribers.kasadmin.vbo_Organizations_MachGroups.ID = ksubscribers.dbo.vComputedDenormalizedMachGroupToMach.MachGroupGuid
									WHERE ksubscribers.dbo.vComputedDenormalizedMachGroupToMach.agentGuid = ksubscribers.dbo.vAgents_AgentStatus.agentGuid
									ORDER BY LEN(ksubscribers.kasadmin.vbo_Organizations_MachGroups.REF) DESC
									)
								END
								FROM ksubscribers.dbo.vComputedDenormalizedMachGroupToMach
								WHERE ksubscribers.dbo.vComputedDenormalizedMachGroupToMach.agentGuid = ksubscribers.dbo.vAgents_AgentStatus.agentGuid
								),
								ksubscribers.dbo.vAgents_AgentStatus.agentGuid AS 'AgentGUID',
								COALESCE(NULLIF(ksubscribers.dbo.vAgents_AgentStatus.displayName, ''), 'No Data') AS 'MachineId',
								ksubscribers.dbo.vAgents_AgentStatus.lastCheckinTime

								FROM ksubscribers.dbo.vAgents_AgentStatus
								LEFT JOIN ksubscribers.dbo.vComputedDenormalizedOrgToMach
									ON ksubscribers.dbo.vComputedDenormalizedOrgToMach.AgentGuid = ksubscribers.dbo.vAgents_AgentStatus.agentGuid
								LEFT JOIN ksubscribers.kasadmin.organization
									ON ksubscribers.kasadmin.organization.orgFK = ksubscribers.dbo.vComputedDenormalizedOrgToMach.OrgId
								WHERE ksubscribers.dbo.vAgents_AgentStatus.firstCheckin IS NOT NULL AND OrgID LIKE @ordIDFilter
								ORDER BY OrgID";

                using ZaldatixDBConnectionLibrary myQuery = new ZaldatixDBConnectionLibrary(SqlKaseyaVars.DBUser, SqlKaseyaVars.DBPass, SqlKaseyaVars.sqlServer, SqlKaseyaVars.DBname);
                myQuery.SqlQuery(wholeQuery);
                myQuery._cmd.Parameters.AddWithValue("@ordIDFilter", ordIDFilter ?? string.Empty);
                DataTable preFinalTable = myQuery.QueryEx();
                List<sqlGetInfoReturn> queryReturnFinal = new List<sqlGetInfoReturn>();

                foreach (DataRow dr in preFinalTable.Rows)
                {
                    // Fields are read by position: 0 OrgID, 1 MachineGroupID, 2 AgentGUID, 3
                    // MachineId, 4 lastCheckinTime. DBNull.ToString gives an empty string, so a
                    // NULL OrgID or group becomes "". A NULL check-in time becomes "", which makes
                    // DateTime.Parse throw FormatException.
                    sqlGetInfoReturn sqlGetInfoReturnEntry = new sqlGetInfoReturn { OrgID = dr[0].ToString(), MachineGroupID = dr[1].ToString(), AgentGUID = dr[2].ToString(), MachineID = dr[3].ToString(), LastCheckinTime = DateTime.Parse(dr[4].ToString()) };
                    queryReturnFinal.Add(sqlGetInfoReturnEntry);
                }

                return queryReturnFinal;
            }

            /// <summary>
            /// Returns every machine group that has an organization, because of the inner join,
            /// ordered by org ref. Parent fields come from a left join and become empty strings for
            /// top-level groups, since DBNull.ToString gives "".
            /// </summary>
            public static List<sqlGetHolyGrailInfoReturn> getHolyGrailList()
            {
                string wholeQuery = @"SELECT org.id AS 'OrgId',
										org.ref AS 'OrgRef',
										org.orgName AS 'OrgNameStr',
										machGroup.machGroupGuid AS 'MachGroupID',
										machGroup.groupId AS 'MachGroupRef',
										machGroup.groupName AS 'MachGroupName',
										machGroup.reverseName 'MachGroupRevName',
										mgParent.MachGroupGuid AS 'ParentMachGroupID',
										mgParent.groupName AS 'ParentGroupName'
									FROM dbo.machGroup AS machGroup
									INNER JOIN kasadmin.org AS org ON org.id = machGroup.orgFK
									LEFT JOIN dbo.machGroup AS mgParent ON mgParent.machGroupGuid = machGroup.parentGroupGuid
									ORDER BY org.ref";

                using ZaldatixDBConnectionLibrary myQuery = new ZaldatixDBConnectionLibrary(SqlKaseyaVars.DBUser, SqlKaseyaVars.DBPass, SqlKaseyaVars.sqlServer, SqlKaseyaVars.DBname);
                myQuery.SqlQuery(wholeQuery);
                DataTable preFinalTable = myQuery.QueryEx();
                List<sqlGetHolyGrailInfoReturn> queryReturnFinal = new List<sqlGetHolyGrailInfoReturn>();

                foreach (DataRow dr in preFinalTable.Rows)
                {
                    // The ordinals 0 to 8 follow the SELECT list order, so reordering the query
                    // columns requires changing this mapping too.
                    sqlGetHolyGrailInfoReturn sqlgethglist = new sqlGetHolyGrailInfoReturn { OrgID = dr[0].ToString(), OrgRef = dr[1].ToString(), OrgNameStr = dr[2].ToString(), MachineGroupID = dr[3].ToString(), MachGroupRef = dr[4].ToString(), MachGroupName = dr[5].ToString(), MachGroupRevName = dr[6].ToString(), ParentMachGroupID = dr[7].ToString(), ParentGroupName = dr[8].ToString() };
                    queryReturnFinal.Add(sqlgethglist);
                }
                return queryReturnFinal;
            }

            public static void createMachineGroup(string orgName, string groupNameToBeMade, string appSessionId, string parentGroup = null)
            {
                string wholeQuery = "";
                if (parentGroup == null)
                {
                    wholeQuery = @"exec [dbo].[sp_AddOrgMachGroup] @PARTITIONID=1,@orgName=@orgNameValue,@groupName=@groupNameValue,@parentName=NULL,@appSessionId=@appSessionIdValue";
                }
                else
                {
                    wholeQuery = @"exec [dbo].[sp_AddOrgMachGroup] @PARTITIONID=1,@orgName=@orgNameValue,@groupName=@groupNameValue,@parentName=@parentNameValue,@appSessionId=@appSessionIdValue";
                }
                using ZaldatixDBConnectionLibrary zaldatixQuery = new ZaldatixDBConnectionLibrary(SqlKaseyaVars.DBUser, SqlKaseyaVars.DBPass, SqlKaseyaVars.sqlServer, SqlKaseyaVars.DBname);
                zaldatixQuery.SqlQuery(wholeQuery);
                zaldatixQuery._cmd.Parameters.AddWithValue("@orgNameValue", orgName ?? string.Empty);
                zaldatixQuery._cmd.Parameters.AddWithValue("@groupNameValue", groupNameToBeMade ?? string.Empty);
                zaldatixQuery._cmd.Parameters.AddWithValue("@appSessionIdValue", appSessionId ?? string.Empty);
                // The parameter is added only when the text refers to it, which matches the choice
                // made above.
                if (parentGroup != null)
                {
                    zaldatixQuery._cmd.Parameters.AddWithValue("@parentNameValue", parentGroup);
                }
                zaldatixQuery.NonQueryEx();
            }

            /// <summary>
            /// Keeps one move-log row per agent. It reads the whole table, looks for an exact,
            /// case-sensitive AgentID match in C#, and then either inserts a new row or updates the
            /// existing one on the same connection. SqlQuery replaces the read command before each
            /// write.
            /// </summary>
            public static void writeSqlLog(sqlLogObject logToWrite)
            {
                using ZaldatixDBConnectionLibrary zaldatixQuery = new ZaldatixDBConnectionLibrary(SqlKaseyaVars.DBUser, SqlKaseyaVars.DBPass, SqlKaseyaVars.sqlServer, SqlKaseyaVars.DBname);

                string wholeQuery = @"
                                           SELECT 
                                               [PID]
                                              ,[lastCheckinTime]
                                              ,[OrgID]
                                              ,[MachineGroupName]
                                              ,[MachineGroupID]
                                              ,[agentID]
                                          FROM [ksubscribers].[dbo].[BRALELINOosMachineMoveLog]";
                zaldatixQuery.SqlQuery(wholeQuery);
                DataTable preFinalTable = zaldatixQuery.QueryEx();
                List<sqlLogObject> queryReturnFinal = new List<sqlLogObject>();

                foreach (DataRow dr in preFinalTable.Rows)
                {
                    // PID at position 0 is skipped; positions 1 to 5 map to the log fields.
                    sqlLogObject sqlLogObjectEntry = new sqlLogObject { lastCheckinTime = DateTime.Parse(dr[1].ToString()), OrgID = dr[2].ToString(), MachineGroupName = dr[3].ToString(), MachineGroupID = dr[4].ToString(), AgentID = dr[5].ToString() };
                    queryReturnFinal.Add(sqlLogObjectEntry);
                }

                bool resultFound = false;

                // The loop does not stop at the first match, but the result is the same because it
                // only ever sets the flag to true.
                foreach (sqlLogObject o in queryReturnFinal)
                {
                    if (logToWrite.AgentID == o.AgentID)
                    {
                        resultFound = true;
                    }
                }

                if (!resultFound) //insert as new entry
                {
                    string wholeQueryInsert = @"INSERT INTO [ksubscribers].[dbo].[BRALELINOosMachineMoveLog] 
                                    (lastCheckinTime, OrgID, MachineGroupName, MachineGroupID, agentID)
                                    VALUES 
                                    (@lastCheckinTime, @OrgID, @MachineGroupName, @MachineGroupID, @agentID);";
                    zaldatixQuery.SqlQuery(wholeQueryInsert);
                    zaldatixQuery._cmd.Parameters.AddWithValue("@lastCheckinTime", logToWrite.lastCheckinTime);
                    zaldatixQuery._cmd.Parameters.AddWithValue("@OrgID", logToWrite.OrgID ?? string.Empty);
                    zaldatixQuery._cmd.Parameters.AddWithValue("@MachineGroupName", logToWrite.MachineGroupName ?? string.Empty);
                    zaldatixQuery._cmd.Parameters.AddWithValue("@MachineGroupID", logToWrite.MachineGroupID ?? string.Empty);
                    zaldatixQuery._cmd.Parameters.AddWithValue("@agentID", logToWrite.AgentID ?? string.Empty);
                    zaldatixQuery.NonQueryEx();
                }
                else //update entry
                {
                    // The update changes check-in time and group fields but leaves OrgID as first
                    // inserted. Matching uses LIKE, so '%' or '_' in an agent id act as wildcards
                    // and can update more than one row.
                    string wholeQueryInsert = @"UPDATE [ksubscribers].[dbo].[BRALELINOosMachineMoveLog] SET 
                                    lastCheckinTime = @lastCheckinTime,  MachineGroupName = @MachineGroupName, MachineGroupID = @MachineGroupID
                                    WHERE agentID LIKE @agentID;";
                    zaldatixQuery.SqlQuery(wholeQueryInsert);
                    zaldatixQuery._cmd.Parameters.AddWithValue("@lastCheckinTime", logToWrite.lastCheckinTime);
                    zaldatixQuery._cmd.Parameters.AddWithValue("@MachineGroupName", logToWrite.MachineGroupName ?? string.Empty);
                    zaldatixQuery._cmd.Parameters.AddWithValue("@MachineGroupID", logToWrite.MachineGroupID ?? string.Empty);
                    zaldatixQuery._cmd.Parameters.AddWithValue("@agentID", logToWrite.AgentID ?? string.Empty);
                    zaldatixQuery.NonQueryEx();
                }
            }

            /// <summary>
            /// Returns the rows whose agentID matches the LIKE pattern, or an empty list when none
            /// match. Null becomes an empty string, which matches only empty ids.
            /// </summary>
            public static List<sqlLogObject> ReadSQLLog(string agentID)
            {
                List<sqlLogObject> logShadowCopies = new List<sqlLogObject>();

                using ZaldatixDBConnectionLibrary zaldatixQuery = new ZaldatixDBConnectionLibrary(SqlKaseyaVars.DBUser, SqlKaseyaVars.DBPass, SqlKaseyaVars.sqlServer, SqlKaseyaVars.DBname);

                string wholeQuery = @"
                                           SELECT 
                                               [PID]
                                              ,[lastCheckinTime]
                                              ,[OrgID]
                                              ,[MachineGroupName]
                                              ,[MachineGroupID]
                                              ,[agentID]
                                          FROM [ksubscribers].[dbo].[BRALELINOosMachineMoveLog]
                                          WHERE agentID LIKE @agentID";
                zaldatixQuery.SqlQuery(wholeQuery);
                zaldatixQuery._cmd.Parameters.AddWithValue("@agentID", agentID ?? string.Empty);
                DataTable preFinalTable = zaldatixQuery.QueryEx();

                foreach (DataRow dr in preFinalTable.Rows)
                {
                    sqlLogObject sqlLogObjectEntry = new sqlLogObject { lastCheckinTime = DateTime.Parse(dr[1].ToString()), OrgID = dr[2].ToString(), MachineGroupName = dr[3].ToString(), MachineGroupID = dr[4].ToString(), AgentID = dr[5].ToString() };
                    logShadowCopies.Add(sqlLogObjectEntry);
                }
                return logShadowCopies;
            }

            /// <summary>
            /// Deletes every row whose agentID matches the LIKE pattern, so a wildcard can remove
            /// several agents' rows at once; with no match nothing is deleted.
            /// </summary>
            public static void RemoveSQLLog(string agentID)
            {
                using ZaldatixDBConnectionLibrary zaldatixQuery = new ZaldatixDBConnectionLibrary(SqlKaseyaVars.DBUser, SqlKaseyaVars.DBPass, SqlKaseyaVars.sqlServer, SqlKaseyaVars.DBname);

                string wholeQuery = @"
                                           DELETE FROM 
                                           [ksubscribers].[dbo].[BRALELINOosMachineMoveLog]
                                           WHERE agentID LIKE @agentID";
                zaldatixQuery.SqlQuery(wholeQuery);
                zaldatixQuery._cmd.Parameters.AddWithValue("@agentID", agentID ?? string.Empty);

                zaldatixQuery.NonQueryEx();
            }

            /// <summary>
            /// Reads distinct rows from orgIdMap and drops any whose orgFK reads "0". partitionId
            /// is selected but not mapped.
            /// </summary>
            public static List<orgListReturn> GetOrgListSQLLog()
            {
                List<orgListReturn> logShadowCopies = new List<orgListReturn>();

                using ZaldatixDBConnectionLibrary zaldatixQuery = new ZaldatixDBConnectionLibrary(SqlKaseyaVars.DBUser, SqlKaseyaVars.DBPass, SqlKaseyaVars.sqlServer, SqlKaseyaVars.DBname);

                string wholeQuery = @"
                                           SELECT Distinct
                                            [orgId]
                                           ,[orgFK]
                                           ,[partitionId]
                                           FROM[ksubscribers].[kasadmin].[orgIdMap]";
                zaldatixQuery.SqlQuery(wholeQuery);
                DataTable preFinalTable = zaldatixQuery.QueryEx();

                foreach (DataRow dr in preFinalTable.Rows)
                {
                    if(dr[1].ToString() != "0")
                    {
                        // orgFK at position 1 is stored as OrgID and orgId at position 0 as
                        // OrgRef.
                        orgListReturn orglistReturnEntry = new orgListReturn { OrgID = dr[1].ToString(), OrgRef = dr[0].ToString() };
                        logShadowCopies.Add(orglistReturnEntry);
                    }
                }
                return logShadowCopies;
            }

        }
    }

    /// <summary>
    /// Holds one organization entry from GetOrgListSQLLog.
    /// </summary>
    public class orgListReturn
    {
        public string OrgID { set; get; }
        public string OrgRef { set; get; }
    }

    /// <summary>
    /// Holds one agent row from getInfoFormatted; string fields are "" where the query returned
    /// NULL.
    /// </summary>
    public class sqlGetInfoReturn
    {
        public string OrgID { set; get; }
        public string MachineGroupID { set; get; }
        public string AgentGUID { set; get; }
        public string MachineID { set; get; }
        public DateTime LastCheckinTime { set; get; }
    }

    /// <summary>
    /// Holds one machine group with its organization and optional parent from getHolyGrailList.
    /// </summary>
    public class sqlGetHolyGrailInfoReturn
    {
        public string OrgID { set; get; }
        public string OrgRef { set; get; }
        public string OrgNameStr { set; get; }
        public string MachineGroupID { set; get; }
        public string MachGroupRef { set; get; }
        public string MachGroupName { set; get; }
        public string MachGroupRevName { set; get; }
        public string ParentMachGroupID { set; get; }
        public string ParentGroupName { set; get; }
    }

    public static class RandomExtensionMethods
    {
        /// <summary>
        /// Returns a value in [min, max), so max itself is never produced; max not above min
        /// throws. It draws 64 random bits and rejects draws above a limit so that the remaining
        /// values split evenly into uRange buckets. For uRange 10 the limit is ulong.MaxValue minus
        /// 6, leaving a count of accepted values that is a multiple of 10.
        /// </summary>
        public static long NextLong(this Random random, long min, long max)
        {
            if (max <= min)
                throw new ArgumentOutOfRangeException("max", "max must be > min!");

            //Working with ulong so that modulo works correctly with values > long.MaxValue
            ulong uRange = (ulong)(max - min);

            //Prevent a modolo bias; see http://stackoverflow.com/a/10984975/238419
            //for more information.
            //In the worst case, the expected number of calls is 2 (though usually it's
            //much closer to 1) so this loop doesn't really hurt performance at all.
            ulong ulongRand;
            // Usually ends after one draw, because the rejected tail is smaller than uRange.
            do
            {
                byte[] buf = new byte[8];
                random.NextBytes(buf);
                // Reading signed bytes and casting to ulong covers the full unsigned 64-bit range.
                ulongRand = (ulong)BitConverter.ToInt64(buf, 0);
            } while (ulongRand > ulong.MaxValue - ((ulong.MaxValue % uRange) + 1) % uRange);

            // In the default unchecked context the cast can wrap a large remainder to a negative
            // long, and adding min wraps it back, which still gives min plus the remainder.
            return (long)(ulongRand % uRange) + min;
        }

        /// <summary>
        /// Generates a random long from 0 to max
        /// </summary>
        public static long NextLong(this Random random, long max)
        {
            // A max of zero or below throws, because the lower bound here is 0.
            return random.NextLong(0, max);
        }

        /// <summary>
        /// Generates a random long in the range Int64.MinValue to Int64.MaxValue
        /// </summary>
        public static long NextLong(this Random random)
        {
            // max minus min wraps to -1, which casts to ulong.MaxValue, so every long except
            // long.MaxValue can be returned.
            return random.NextLong(Int64.MinValue, Int64.MaxValue);
        }
    }

    /// <summary>
    /// Holds one move-log row; PID is not carried, and AgentID is the key used for matching in
    /// writeSqlLog.
    /// </summary>
    public class sqlLogObject
    {
        public string OrgID { set; get; }
        public string MachineGroupName { set; get; }
        public string MachineGroupID { set; get; }
        public string AgentID { set; get; }
        public DateTime lastCheckinTime { set; get; }
    }
}
