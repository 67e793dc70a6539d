/*
 * Holds one open connection to either MySQL or SQL Server, chosen by a flag at construction, and
 * runs text commands on it. The constructor opens the connection, SqlQuery wraps text (often
 * produced by SqlInsertBuilder or SqlSelectBuilder) in a command, and then QueryEx reads rows or
 * NonQueryEx runs a write. The flag decides which of each paired MySql/Sql field is used, and
 * SqlQuery must run before either executor so the command exists. Dispose closes whichever
 * connection was opened.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using MySql.Data;
using MySql.Data.MySqlClient;




namespace IxtaLia.gen
{
    class ZaldatixDBConnectionLibrary : IDisposable
    {
        bool useMySqlNotSQL;
        /// <summary>
        /// These starting values are always replaced by the constructor.
        /// </summary>
        string server = "203.0.113.2", database = "identityserver4";
        string userid;
        string userpassword;
        MySqlConnection _mycon;
        public MySqlCommand _mycmd;
        MySqlDataAdapter _myadpt;
        SqlConnection _con;
        public SqlCommand _cmd;
        SqlDataAdapter _adpt;
        DataTable _dt;

        /// <summary>
        /// The connection opens right here, so any connection error is thrown from the constructor.
        /// MySQL takes Uid/Pwd keys, while SQL Server takes User Id/Password.
        /// </summary>
        public  ZaldatixDBConnectionLibrary(string UserId, string UserPassword, string Server, string Database, bool UseMySqlNotSQL = false)
        {
            userid = UserId;
            userpassword = UserPassword;
            server = Server;
            database = Database;
            useMySqlNotSQL = UseMySqlNotSQL;

            if (UseMySqlNotSQL)
            {
                _mycon = new MySqlConnection(
                    "Server = " + server + "; Database = " + database + "; Uid = " + userid + "; Pwd = " + userpassword
                          );
                _mycon.Open();
            }
            else
            {
                _con = new SqlConnection(
                    "Server = " + server + "; Database = " + database + "; User Id = " + userid +"; Password = " + userpassword + ";"
                    );
                _con.Open();

            }

        }
        /// <summary>
        /// Each call replaces the previous command, so an instance holds only one pending command.
        /// </summary>
        public void SqlQuery(string queryText)
        {
            if (useMySqlNotSQL)  _mycmd = new MySqlCommand(queryText, _mycon);
            else                 _cmd =   new SqlCommand(queryText, _con);
        }

        /// <summary>
        /// Example on SQL Server: table "t", columns {"a","b"} and data {"1","'x'"} give "INSERT
        /// INTO t ( [a],  [b] )Values( 1,  'x' ) ". Data items are copied as written, so they must
        /// already be literals or parameter names.
        /// </summary>
        public string SqlInsertBuilder(string TableName,  string[] ColumnsToInsert, string[] InsertDataMatchColumns, string EntireWhereStatement = "")
        {
            string TEXT = "INSERT INTO " + TableName + " ";
            string ColText = "(";
            string DatText = "(";

            int counter = 0;
            foreach (var item in ColumnsToInsert)
            {

                // Every item but the last gets a trailing comma; the last closes the parenthesis.
                if (ColumnsToInsert.Length - 1 > counter)
                {
                    ColText += " " + QuoteName(item) + ", ";
                }
                else
                {
                    ColText += " " + QuoteName(item) + " )";
                }
                counter++;
            }
            counter = 0;

            foreach (var item in InsertDataMatchColumns)
            {
                if (InsertDataMatchColumns.Length - 1 > counter)
                {
                    DatText += " " + item + ", ";
                }
                else
                {
                    DatText += " " + item + " )";
                }
                counter++;
            }



            TEXT = TEXT + ColText + "Values" + DatText + " " + EntireWhereStatement;



            return TEXT;
        }

        /// <summary>
        /// Example on SQL Server: table "t" with columns {"id","name"} gives "Select  [id],  [name]
        /// FROM t ".
        /// </summary>
        public string SqlSelectBuilder(string TableName, string[] ColumnsToSelect, string EntireWhereStatement = "")
        {
            string TEXT = "Select ";
            int counter = 0;
            string columns = "";
            foreach (var item in ColumnsToSelect)
            {             
                if (ColumnsToSelect.Length - 1 > counter)
                {
                    columns += " " + QuoteName(item) + ", ";
                }
                else
                {
                    columns += " " + QuoteName(item) + " ";
                }
                counter++;
            }

            TEXT = TEXT + columns + "FROM " + TableName + " " + EntireWhereStatement;

            return TEXT;
        }

        // backticks quote a name on MySQL, brackets on SQL Server
        string QuoteName(string name)
        {
            return useMySqlNotSQL ? "`" + name + "`" : "[" + name + "]";
        }

        /// <summary>
        /// The connection is already open, so Fill leaves it open. Each call returns a new table,
        /// which is also kept in _dt.
        /// </summary>
        public DataTable QueryEx()
        {
            if (useMySqlNotSQL)
            {
                _myadpt = new MySqlDataAdapter(_mycmd);
                _dt = new DataTable();
                _myadpt.Fill(_dt);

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
        public void NonQueryEx()
        {
            if(useMySqlNotSQL)
            {
                // The affected-row count is discarded.
                _mycmd.ExecuteNonQuery();
            }
            else
            {
                _cmd.ExecuteNonQuery();
            }

        }

        // close the connection the constructor opened
        public void Dispose()
        {
            // The null checks are needed because only the connection matching the flag was ever
            // created.
            _mycon?.Dispose();
            _con?.Dispose();
        }

    }
}
