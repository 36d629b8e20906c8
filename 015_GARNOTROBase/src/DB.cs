/*
 * Tests and remembers Oracle or SQL Server logins and runs batches of prefixed SQL statements on
 * behalf of AutoCAD Lisp commands, handing results back through VID's list conversion. A login
 * made through checkdbs is kept in static fields that vid_sql later reads. getDbConnectionId keeps
 * a separate numbered table of tested connections. vid_sql classifies its statements with
 * AnalysedVidSqlList and then routes them to ExecuteManyQueries, TxManyNonQueries or
 * TxManyActions. Those methods fill a DataSet with tables named Q1, Q2 and so on, or run commands
 * inside one transaction, leaving the last failure text in the errorText field. The static
 * constructor hooks assembly resolution so dependent DLLs are found beside this assembly.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using GARNOTRO.Base;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Exception = System.Exception;

namespace GARNOTRO.Base
{
    /// <summary>
    /// Every instance shares the static login and connection table; each instance has its own
    /// errorText and VID helper.
    /// </summary>
    public class DB
    {
        /// <summary>
        /// Holds the connection string of the last successful checkdbs login; empty means no
        /// connection, and vid_sql refuses to run while it is empty.
        /// </summary>
        static string connstring = string.Empty;
        /// <summary>
        /// Kept with vidpasswd so that checkdbs called with 1 can return the stored user and
        /// password as a Lisp list.
        /// </summary>
        static string viduser = string.Empty;
        static string vidpasswd = string.Empty;
        /// <summary>
        /// Maps connection ids handed out by getDbConnectionId to their details; sorted keys let
        /// the highest id be read as the last key.
        /// </summary>
        static SortedList<int, DBConnInfo> connections = new SortedList<int, DBConnInfo>();
        /// <summary>
        /// A static constructor runs once per AppDomain before any member of DB is used, so the
        /// resolver is in place before dependent types are loaded.
        /// </summary>
        static DB()
        {
            AppDomain.CurrentDomain.AssemblyResolve += ResolveDependentAssembly;
        }
        public static string AssemblyDirectory
        {
            get
            {
                string codeBase = Assembly.GetExecutingAssembly().CodeBase;
                UriBuilder uri = new UriBuilder(codeBase);
                string path = Uri.UnescapeDataString(uri.Path);
                return Path.GetDirectoryName(path);
            }
        }


        // Dynamically loads dlls from the same directory as GARNOTRO.Base.dll
        private static Assembly ResolveDependentAssembly(object sender, ResolveEventArgs args)
        {

            // The requested name is a full display name of the form "Name, Version=...,
            // Culture=..., PublicKeyToken=...".
            String assemblyName = args.Name;
            // Returning null hands resource lookups back to the runtime's normal fallback.
            if (assemblyName.Contains(".resources")) { return null; } // otherwise an exception if the culture is Swedish

        // Check if the assembly is already loaded
        Assembly loadedAssembly = AppDomain.CurrentDomain.GetAssemblies()
            .FirstOrDefault(a => a.FullName == assemblyName);

            // The match compares full names, so a loaded assembly whose version or token differs
            // is not returned here.
            if (loadedAssembly != null)
            {
                return loadedAssembly;
            }

            // Construct the full path to the dependency assembly
            string dllName = assemblyName.Split(',')[0] + ".dll".ToLower();
            // Only the simple name before the first comma is used, so "Oracle.ManagedDataAccess,
            // Version=..." is looked for as "Oracle.ManagedDataAccess.dll" in this assembly's
            // folder.
            string dllPath = Path.Combine(AssemblyDirectory, dllName);

            // Load the assembly from the specified path
            try
            {
                // LoadFrom throws if the file is absent or cannot be loaded, which leads to the
                // message below.
                return Assembly.LoadFrom(dllPath);
            }
            catch (Exception e)
            {
                // The error goes to the active drawing's command line only when a drawing is open;
                // returning null lets the runtime report the failed load to the requester.
                var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                doc?.Editor.WriteMessage($"\nException in ResolveDependentAssembly : {e.Message}");
                return null;
            }

        }


        #region Connection

        /// <summary>
        /// Returns a usable connection id: the given id if its stored connection still opens,
        /// otherwise a new id after building and testing a fresh login. 0 means the user cancelled
        /// or every attempt failed.
        /// </summary>
        public int getDbConnectionId(int connectionId, string user, string datasource, string passwd, Boolean useOSAuthentication) // test and enter for new connections
        {
            errorText = string.Empty;
            // Ids below 2 are never looked up, so 0 or 1 always leads to a new login.
            if (connectionId >= 2 && connections.ContainsKey(connectionId))
            {
                DBConnInfo dbc = connections[connectionId];
                if (dbc.connectString != string.Empty)
                {
                    // If a stored connection no longer opens, the code falls through and registers
                    // a new id; the old entry stays in the table.
                    if (CheckDbs(dbc.connectString)) { return connectionId; }
                }
            }

            string passw = passwd;
            string constr = string.Empty;

            // A false argument can be switched on by the global setting, but a true argument
            // cannot be switched off by it.
            if (!useOSAuthentication) { useOSAuthentication = VID.useOSAuthentication; }
            if (string.IsNullOrWhiteSpace(datasource)) { datasource = VID.dataSource; }
            if (string.IsNullOrWhiteSpace(user)) { user = VID.defaultDbSchema; }

            int tries = 0;
            int maxTries = 3;

            // Three rounds are allowed only while the dialog is used; a password supplied by the
            // caller or OS authentication gets a single attempt.
            while (tries < maxTries)
            {
                errorText = string.Empty;

                if (!useOSAuthentication)
                {
                    // An empty password means the user is asked; the dialog is prefilled with the
                    // current user and data source.
                    if (passw == string.Empty)
                    {

                        DbConnectDia dbc = new DbConnectDia(user, passw, datasource);
                        // Cancelling the dialog ends at once with 0, without using up further
                        // attempts.
                        if (dbc.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                        { return 0; }  // as not OK return null...

                        user = dbc.textBoxUser.Text;
                        passw = dbc.textBoxPasswd.Text;
                        datasource = dbc.textBoxDatasource.Text;
                        useOSAuthentication = dbc.checkBoxOSAuthentication.Checked;
                    }
                    else
                    {
                        maxTries = 1;
                    }
                }
                // Checked again after the dialog because the user may have ticked OS
                // authentication there.
                if (useOSAuthentication) { maxTries = 1; }
                constr = GetConnectString(user, passw, datasource, useOSAuthentication);

                if (!CheckDbs(constr))
                {
                    // errorText holds the message left by CheckDbs for this failed attempt.
                    _ = System.Windows.Forms.MessageBox.Show(errorText);
                    tries++;
                    if (tries >= maxTries)
                    {
                        return 0;
                    }
                    // Clearing the password makes the next round reopen the dialog, keeping the
                    // user and data source that were last entered.
                    passw = string.Empty;
                }
                else
                {
                    // The new id is one above the highest existing key, starting at 2; for
                    // example, keys {2, 5} give 6.
                    int conid = 2;
                    if (connections.Keys.Count > 0)
                    {
                        conid = connections.Keys[connections.Keys.Count - 1] + 1;
                    }
                    connections.Add(conid, new DBConnInfo(user, passw, datasource, constr, useOSAuthentication));
                    return conid;
                }
            }  //while
            return 0;
        }


        /// <summary>
        /// Builds one key/value string used for both providers. For user "u", password "p" and
        /// source "db" it yields "pooling = true;User Id=u;Password=p;Data Source=db"; with OS
        /// authentication the user and password are left out and it yields "pooling =
        /// true;Integrated Security=SSPI;Data Source=db".
        /// </summary>
        public static string GetConnectString(string user, string password, string datasource, bool useOSAuthentication = false)
        {
            string constr = "pooling = true" + (useOSAuthentication ? ";Integrated Security=SSPI" : ";User Id=" + user)
                + (useOSAuthentication ? "" : ";Password=" + password) +
            ";Data Source=" + datasource;

            return constr;
        }


        /// <summary>
        /// Returns the stored details for a known id and null for any other id.
        /// </summary>
        public DBConnInfo getDbConnInfo(int connectionId)
        {
            DBConnInfo obj = new DBConnInfo();
            if (connections.ContainsKey(connectionId))
            {
                return connections[connectionId];
            }
            return null;
        }

        /// <summary>
        /// Removing an unknown id does nothing. Because new ids follow the highest key, removing 6
        /// from {2, 5, 6} means the next new connection is given 6 again.
        /// </summary>
        public void removeDbConnection(int connectionId)
        {
            connections.Remove(connectionId);
        }

        #endregion

        #region Singleton stuff

        /// <summary>
        /// Used for command-line messages and for turning statement lists and DataSets into Lisp
        /// values.
        /// </summary>
        VID vid = new VID();
        public NumberFormatInfo Nfi = Common.Nfi;
        public DateTimeFormatInfo Dtfi = Common.Dti;
        public string Dtfs = Common.Dtfs;

        /// <summary>
        /// Overwritten by each connection test and each batch; callers read it right after a
        /// failure to report the cause.
        /// </summary>
        public string errorText = string.Empty;

        /// <summary>
        /// VID.useSQLServer chooses the provider, and the same flag decides the provider in every
        /// method below.
        /// </summary>
        private bool CheckDbs(string connString)
        {
            if (!VID.useSQLServer)
            {
                return CheckDbsOracle(connString);
            }
            else
            {
                return CheckDbsSqlServer(connString);
            }
        }


        /// <summary>
        /// Opens and closes a connection only as a test; any failure returns false and leaves the
        /// reason in errorText.
        /// </summary>
        private bool CheckDbsSqlServer(string connstr)
        {
            try
            {
                using SqlConnection con = new SqlConnection(connstr);
                con.Open();
                if (con.State == System.Data.ConnectionState.Open)
                {
                    con.Close();
                    return true;
                }
                else
                {
                    errorText = "Connection to database failed.";
                    return false;
                }
            }
            catch (SqlException exc)
            {
                errorText = exc.Message;
                return false;
            }
            catch (Exception ec)
            {
                errorText = ec.Message;
                return false;
            }
        }


        /// <summary>
        /// Oracle counterpart of CheckDbsSqlServer, with the same result and errorText rules.
        /// </summary>
        private bool CheckDbsOracle(string connstr)
        {
            try
            {
                using OracleConnection con = new OracleConnection(connstr);
                con.Open();
                if (con.State == System.Data.ConnectionState.Open)
                {
                    con.Close();
                    return true;
                }
                else
                {
                    errorText = "Connection to database failed : ";
                    return false;
                }
            }
            catch (OracleException exc)
            {
                errorText = exc.Message;
                return false;
            }
            catch (Exception ec)
            {
                errorText = ec.Message;
                return false;
            }
        }
        /// <summary>
        /// to get global connection
        /// </summary>
        /// <returns></returns>
        private object CheckDbs()
        {
            // Tests the stored login; it returns 1 on success, and otherwise writes the reason and
            // returns the TypedValue(5019) that every failure path of these Lisp functions uses.
            if (CheckDbs(connstring))
            {
                return 1;
            }
            else
            {
                vid.WriteMessage(errorText);
                return new TypedValue(5019);
            }
        }
        /// <summary>
        /// checkdbs is called from loadVid().lsp But DB instance is created in jsondbs.lsp before
        /// this calls...Here static members are initialized...
        /// Does the involved user has rights to select from the tables to be used?
        /// I.e. has the role VID?
        /// Set also if useOSAuthentication
        /// </summary>
        /// <param name="rb"></param>
        /// <returns></returns>
        [LispFunction("checkdbs")]
        public object VidCheckDbs(ResultBuffer rb)
        {
            // Accepted argument forms: none, which re-tests the stored login; integer 1, which
            // returns the stored (user password) list; integer 0, which forgets the login; or user
            // and password strings, optionally followed by a data source string and a T atom for
            // OS authentication.
            errorText = string.Empty;
            if (rb == null)
            {
                // Without a stored login there is nothing to test, so it fails at once.
                if (connstring == string.Empty)
                {
                    return new TypedValue(5019);
                }
                return CheckDbs();
            }

            ResultBufferEnumerator rbe = rb.GetEnumerator();
            if (!rbe.MoveNext()) { return new TypedValue(5019); }
            TypedValue tv = rbe.Current;
            // The stored credentials are returned only when a login has been stored.
            if (tv.TypeCode == 5003 && tv.Value.ToString() == "1")
            {
                if (connstring == string.Empty)
                {
                    return new TypedValue(5019);
                }
                ResultBuffer result = new ResultBuffer();
                result.Add(new TypedValue((int)LispDataType.ListBegin));
                result.Add(new TypedValue(5005, viduser));
                result.Add(new TypedValue(5005, vidpasswd));
                result.Add(new TypedValue((int)LispDataType.ListEnd));

                return result;
            }
            else if (tv.TypeCode == 5003 && tv.Value.ToString() == "0")
            {
                // Only the connection string is cleared, so vid_sql refuses to run until the next
                // successful login, while viduser and vidpasswd keep their old values.
                connstring = string.Empty;
                return new TypedValue(5019);
            }
            else if (tv.TypeCode != 5005) { return new TypedValue(5019); }
            // In the login form the first argument must be a string; any other type fails above.
            string user = tv.Value.ToString();

            if (!rbe.MoveNext()) { return new TypedValue(5019); }
            TypedValue tvp = rbe.Current;
            if (tvp.TypeCode != 5005) { return new TypedValue(5019); }
            string passwd = tvp.Value.ToString();

            // A missing or non-string third argument leaves this empty, so the data source comes
            // from VID.dataSource.
            string datasource = string.Empty;
            if (rbe.MoveNext())
            {
                TypedValue tvdb = rbe.Current;
                if (tvdb.TypeCode == 5005)
                {
                    datasource = tvdb.Value.ToString();
                }
            }
            if (datasource == string.Empty) { datasource = VID.dataSource; }

            bool useOSAuthentication = false;
            if (rbe.MoveNext())
            {
                // Only a T atom in fourth position turns OS authentication on; any other value
                // leaves it off.
                useOSAuthentication = rbe.Current.TypeCode == (int)LispDataType.T_atom;
            }
            string conString = GetConnectString(user, passwd, datasource, useOSAuthentication);
            // A failed test leaves the stored login unchanged.
            if (!CheckDbs(conString))
            {
                vid.WriteMessage(errorText);
                return new TypedValue(5019);
            }
            // The globals change only after the new string has opened successfully.
            connstring = conString;
            viduser = user;
            vidpasswd = passwd;

            return 1;
        }

        [LispFunction("set_sql_dbg_on")]
        public object set_sql_dbg_on(ResultBuffer rb)
        {
            // The flag is static, so turning it on makes every instance echo each statement before
            // running it.
            sql_dbg = true;
            vid.WriteMessage("\nSQL_DBG ON ");
            return 1;
        }

        [LispFunction("set_sql_dbg_off")]
        public object set_sql_dbg_off(ResultBuffer rb)
        {
            sql_dbg = false;
            vid.WriteMessage("\nSQL_DBG OFF ");
            return 0;
        }
        public static bool sql_dbg = false;

        /// <summary>
        /// Arguments are an integer result format passed on to dataSetToList, then statement
        /// strings. Each statement starts with a four-character code: "1..." for queries, "2..."
        /// for actions, or other prefixes such as "-1" and "-2" that only TxManyActions interprets.
        /// </summary>
        [LispFunction("vid_sql")]
        public object vid_sql(ResultBuffer rb)
        {
            if (connstring == "")
            {
                errorText = "Connection to database not open.";
                vid.WriteMessage("No connection.");
                return new TypedValue(5019);
            }

            if (rb == null) { return new TypedValue(5019); }
            ResultBufferEnumerator rbe = rb.GetEnumerator();
            if (!rbe.MoveNext()) { return new TypedValue(5019); }
            TypedValue tv = rbe.Current;
            if (tv.TypeCode != 5003) { return new TypedValue(5019); }
            // short.Parse throws if the integer text is out of the Int16 range.
            int itype = short.Parse(tv.Value.ToString());

            ArrayList sqls = vid.strListToArrayList(rbe); // remaining strings after itype
            if (sqls.Count < 1)
            {
                errorText = "Sql database query list is empty.";
                vid.WriteMessage(errorText);
                return new TypedValue(5019);
            }
            int hasdb = 0;

            if (!VID.useSQLServer)
            {
                // On Oracle these session statements are placed first with code "2000", which
                // marks them as actions. The numeric setting makes '.' the decimal character, and
                // the schema statement, when added, ends up before it. Because these entries are
                // always present, hasdb on Oracle always contains 2, so a list of plain queries
                // reaches case 3 rather than case 1.
                sqls.Insert(0, "2000 ALTER SESSION SET NLS_NUMERIC_CHARACTERS = '. '");
                if (VID.useOSAuthentication)
                {
                    sqls.Insert(0, "2000 ALTER SESSION SET CURRENT_SCHEMA=" + VID.defaultDbSchema);
                }
            }
            // hasdb comes back as a bit set: 1 for queries, 2 for actions, 4 for "1000" or a query
            // with a nonzero second digit, and 8 for any other prefix.
            ArrayList sqlsnew = AnalysedVidSqlList(sqls, ref hasdb);

            switch (hasdb)
            {
                case 1: // only querylist
                    {
                        // Codes are already stripped here; each query becomes its own table, Q1,
                        // Q2 and so on. An empty DataSet is how ExecuteManyQueries reports an
                        // error.
                        DataSet ds = ExecuteManyQueries(connstring, sqlsnew, null, true);
                        if (ds == null || ds.Tables.Count == 0)
                        {
                            vid.WriteMessage(errorText);
                            return new TypedValue(5019);
                        }
                        return vid.dataSetToList(ds, itype);
                    }
                case 2: // only nonqueries
                    {
                        // All actions run in one transaction, so either every one is committed or
                        // none is.
                        bool ok = TxManyNonQueries(connstring, sqlsnew);
                        if (ok)
                        {
                            return 1;
                        }
                        else
                        {
                            vid.WriteMessage(errorText);
                            vid.WriteMessage("Database actions failed.");
                            return new TypedValue(5019);
                        }
                    }
                case 3:
                    {
                        // Statements keep their codes, normalised to "code statement", because
                        // TxManyActions decides what to do with each statement from its code.
                        DataSet ds = TxManyActions(connstring, sqlsnew, true); //has nonqueries and queries
                        var list = vid.dataSetToList(ds, itype);
                        return list;
                    }
                default:
                    if (hasdb > 3)  // nonmeaningful querynames
                    {
                        // A value above 3 means bit 4 or 8 is set; statements keep their codes so
                        // that skips, stored values and "#n" substitution take effect. A null
                        // DataSet comes back on an error or on a "-1" stop.
                        DataSet ds = TxManyActions(connstring, sqlsnew, true);
                        if (ds == null)
                        {
                            vid.WriteMessage("Database actions failed.");
                            return new TypedValue(5019);
                        }
                        return vid.dataSetToList(ds, itype);
                    }
                    errorText = "Unsupported sqlscripts.";
                    vid.WriteMessage(errorText);
                    return new TypedValue(5019);
            }
        }

        /// <summary>
        /// Convert from vidql to sql statements
        /// </summary>
        /// <param name="sqls"></param>
        /// <param name="itype"></param>
        public ArrayList AnalysedVidSqlList(ArrayList sqls, ref int itype)
        {
            // Begin with determining what we have...
            foreach (string sql in sqls)
            {
                // itype is only ORed into and never reset, so callers must pass 0. Every string
                // must be non-empty after trimming, and a query code must have at least four
                // characters. Examples: "2000 UPDATE ..." gives 2; "1000 2 0" gives 1|4; "1200
                // SELECT ..." gives 1|4; "1001 SELECT ..." gives only 1; "-2 3" gives 8.
                string sql1 = sql.Trim();
                if (sql1[0] == '1')
                {
                    itype |= 1;
                    if (sql1.Substring(0, 4) == "1000")
                    {
                        itype |= 4;
                    }
                    if (sql1[1] != '0')
                    {
                        itype |= 4; // hasquerynames
                    }
                }
                else if (sql1[0] == '2')
                {
                    itype |= 2;
                }
                else
                {
                    itype |= 8; // unknow
                }
            }
            // trim command'1'
            ArrayList sqlsnew = new ArrayList();
            if (itype == 1 || itype == 2)
            {
                // With only plain queries or only actions, the four-character code is dropped, so
                // "2000 UPDATE t SET x=1" becomes "UPDATE t SET x=1".
                foreach (string sql in sqls)
                {
                    string sql1 = sql.Trim();
                    string sql2 = sql1.Substring(4);
                    sqlsnew.Add(sql2.Trim());
                }
                return sqlsnew;
            }
            else if (itype == 3)
            {
                // Mixed lists keep the code but collapse the gap after it to a single space; for
                // example "2000   DELETE FROM t" becomes "2000 DELETE FROM t".
                foreach (string sql in sqls)
                {
                    string sql1 = sql.Trim();
                    string prefix = sql1.Substring(0, 4);
                    string actionsql = sql1.Substring(4).Trim();
                    actionsql = prefix + " " + actionsql;   // 2000 ALTER SESSION SET NLS_NUMERIC_CHARACTERS = '. '
                    sqlsnew.Add(actionsql);
                }
                return sqlsnew;  // Mixed querynames and actions...
            }
            else if (itype > 3)  // qnames is no meaning...
            {
                // Lists with control codes or named queries are only trimmed, so TxManyActions
                // receives every code unchanged.
                foreach (string sql in sqls)
                {
                    string sql1 = sql.Trim();
                    sqlsnew.Add(sql1);
                }
                return sqlsnew;
            }
            // Reached only when itype is still 0, which happens for an empty list; the input list
            // is returned as it is.
            return sqls;
        }

        #endregion

        /// <summary>
        /// With OS authentication it creates a temporary command on the given connection and sets
        /// the schema, opening the connection if needed; the command is disposed, but the
        /// connection stays open. Without OS authentication the connection is not touched.
        /// </summary>
        public bool SetTargetSchema(OracleConnection con)
        {
            if (VID.useOSAuthentication)
            {
                using var cmd = new OracleCommand();
                cmd.Connection = con;
                return SetTargetSchema(cmd, null);
            }
            else
            {
                return true;
            }
        }
        /// <summary>
        /// Command and connection must be established
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="tx"></param>
        /// <returns></returns>
        public bool SetTargetSchema(OracleCommand cmd, OracleTransaction tx)
        {
            if (VID.useOSAuthentication)
            {
                try
                {

                    // Requires cmd.Connection to be set; a given transaction is attached so the
                    // session change runs inside it.
                    cmd.CommandText = "ALTER SESSION SET CURRENT_SCHEMA=" + VID.defaultDbSchema;
                    if (tx != null) { cmd.Transaction = tx; }
                    // Opening on demand lets callers pass a connection that is still closed, as
                    // ExecuteManyQueries does.
                    if (cmd.Connection.State != System.Data.ConnectionState.Open)
                    {
                        cmd.Connection.Open();
                    }
                    cmd.ExecuteNonQuery();
                }
                catch (OracleException e)
                {
                    // An Oracle error is shown in a message box and reported as false instead of
                    // being thrown.
                    MessageBox.Show(e.ToString(), "Error in setting target db schema",
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Makes the session read string dates in day-month-year order, opening the connection
        /// first if it is closed; it stays open afterwards. A SQL Server error is shown in a
        /// message box and returns false.
        /// </summary>
        public bool SetDateformat(SqlConnection con)
        {
            using (var cmd = new SqlCommand("SET DATEFORMAT dmy", con))
            {
                try
                {
                    if (con.State != System.Data.ConnectionState.Open)
                    {
                        con.Open();
                    }
                    cmd.ExecuteNonQuery();
                }
                catch (SqlException e)
                {
                    MessageBox.Show(e.ToString(), "Error in setting db date format to dmy",
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
            }
            return true;
        }
        public DataSet ExecuteManyQueries(string connstr, ArrayList queries)
        {
            return ExecuteManyQueries(connstr, queries, null);
        }
        /// <summary>
        /// List contains  many queries - no parameters...
        /// </summary>
        /// <param name="connstr"></param>
        /// <param name="queries"></param>
        /// <param name="querynames"></param>
        /// <returns></returns>
        public DataSet ExecuteManyQueries(string connstr, ArrayList queries, List<string> querynames)
        {
            return ExecuteManyQueries(connstr, queries, querynames, false);
        }
        /// <summary>
        /// Runs each query in order into its own table of one DataSet, without a transaction. A
        /// connection left closed is opened and closed by the data adapter itself during Fill.
        /// </summary>
        public DataSet ExecuteManyQueries(string connstr, ArrayList queries, List<string> querynames, bool useSpecificTypes)
        {
            SqlConnection con = null;
            OracleConnection oracon = null;   // connection listener is not used but have to keep anyway
            if (VID.useSQLServer)
            {
                con = new SqlConnection(connstr);
                SetDateformat(con);
            }
            else
            {
                oracon = new OracleConnection(connstr);
                SetTargetSchema(oracon);
            }

            // Any exception discards the partial results and returns an empty DataSet with the
            // reason in errorText; callers treat a DataSet with no tables as failure.
            DataSet mqDS = new DataSet("MQ");  // Mimic consequtive SQL queries - multi-query dataset
            try
            {
                List<Tuple<string, string>> queryItems = GetQueryTableNames(queries, querynames);
                foreach (Tuple<string, string> queryItem in queryItems)
                {
                    var tableName = queryItem.Item1;
                    var queryStatement = queryItem.Item2;
                    if (VID.useSQLServer)
                    {
                        FillDataSet(mqDS, tableName, queryStatement, con, null, useSpecificTypes);
                    }
                    else
                    {
                        FillDataSet(mqDS, tableName, queryStatement, oracon, null, useSpecificTypes);
                    }
                }
            }
            catch (System.Data.ConstraintException exc)
            {
                errorText = exc.Message + "\n" + exc.StackTrace;
                mqDS = new DataSet();
            }
            catch (SqlException exc)
            {
                errorText = "SQLServer: " + exc.Message + "\n" + exc.StackTrace;
                mqDS = new DataSet();
            }
            catch (OracleException exc)
            {
                errorText = "Oracle: " + exc.Message + "\n" + exc.StackTrace;
                mqDS = new DataSet();
            }
            catch (Exception exc)
            {
                errorText = "System: " + exc.Message + "\n" + exc.StackTrace;
                mqDS = new DataSet();
            }
            finally
            {
                // Closes whichever provider's connection was created, even after an exception.
                if (con != null) { con.Close(); }
                if (oracon != null) { oracon.Close(); }
            }
            return mqDS;
        }

        /// <summary>
        /// Split many queries to separate tables. No parameter support
        /// </summary>
        /// <param name="queries"></param>
        /// <param name="querynames"></param>
        /// <returns></returns>
        private List<Tuple<string, string>> GetQueryTableNames(ArrayList queries, List<string> querynames)
        {
            // Table names follow position, Q1, Q2 and so on, unless querynames holds a non-empty
            // name at that index; for example, three queries with names {"", "ROWS"} give Q1, ROWS
            // and Q3.
            List<Tuple<string, string>> retList = new List<Tuple<string, string>>(queries.Count);

            for (int i = 0; i < queries.Count; i++)
            {
                string sql = (string)queries[i];
                if (DB.sql_dbg)
                {
                    vid.WriteMessage("\n" + sql);
                }

                string tableName = "Q" + (i + 1).ToString(); // Note! Q1 is already used in db
                if (querynames != null && querynames.Count > i && querynames[i] != string.Empty)
                {
                    tableName = querynames[i];
                }
                retList.Add(new Tuple<string, string>(tableName, sql));
            }

            return retList;
        }

        /// <summary>
        /// FillSchema runs before Fill so the table takes its column types and keys from the
        /// source. Using a table name again adds rows to the existing table. With useSpecificTypes
        /// the values keep the Oracle provider's own types.
        /// </summary>
        public void FillDataSet(DataSet dS, string sourceTable, string sql, OracleConnection con, OracleTransaction tx, bool useSpecificTypes)
        {
            using (OracleCommand cmd = new OracleCommand(sql.Trim()))
            {
                cmd.Connection = con;
                if (tx != null) { cmd.Transaction = tx; }
                cmd.CommandType = CommandType.Text;
                using OracleDataAdapter adapter = new OracleDataAdapter(cmd);
                if (useSpecificTypes) { adapter.ReturnProviderSpecificTypes = true; }  // Better, if typed values are needed 
                adapter.FillSchema(dS, SchemaType.Source, sourceTable);
                adapter.Fill(dS, sourceTable);
            }
        }
        /// <summary>
        /// SQL Server counterpart of the Oracle FillDataSet, with the same schema-then-fill order.
        /// </summary>
        public void FillDataSet(DataSet dS, string sourceTable, string sql, SqlConnection con, SqlTransaction tx, bool useSpecificTypes)
        {
            using (SqlCommand cmd = new SqlCommand(sql.Trim()))
            {
                cmd.Connection = con;
                if (tx != null) { cmd.Transaction = tx; }
                cmd.CommandType = CommandType.Text;
                using SqlDataAdapter adapter = new SqlDataAdapter(cmd);
                if (useSpecificTypes) { adapter.ReturnProviderSpecificTypes = true; }
                adapter.FillSchema(dS, SchemaType.Source, sourceTable);
                adapter.Fill(dS, sourceTable);
            }
        }
        /// <summary>
        /// List contains many actions as sql commands including queries.
        /// </summary>
        /// <param name="sqls"></param>
        public DataSet TxManyActions(string connstr, ArrayList sqls)
        {
            return (TxManyActions(connstr, sqls, false));
        }
        /// <summary>
        /// Interprets coded statements on one connection inside one transaction. "-2 n" skips the
        /// next n statements. "-1text" prints the text and stops. "1000 c r" skips r statements if
        /// the last query returned rows, and c otherwise. "1d..." runs a query into the next Q
        /// table, and a nonzero d stores its first value for later "#d" use. Any other code runs an
        /// action.
        /// </summary>
        public DataSet TxManyActions(string connstr, ArrayList sqls, bool useSpecificTypes)
        {
            // Slots 1 to 9 hold values captured by queries whose second code digit is nonzero; all
            // slots start as empty strings.
            string[] v = new string[10];
            bool needTranslation = false;
            for (int i2 = 0; i2 < 10; i2++)
            {
                v[i2] = "";
            }
            DataSet mqDS = new DataSet("TMA");  // Mimic consequtive SQL queries - multi-query dataset
            string s = " ";
            char[] onCharacter = s.ToCharArray();

            OracleConnection oracon = null;
            OracleCommand oraCmd = null;
            OracleTransaction oratx = null;

            SqlConnection con = null;
            SqlCommand cmd = null;
            SqlTransaction tx = null;

            if (DB.sql_dbg) { vid.WriteMessage("\n"); }
            // Counts queries so their tables are named Q1, Q2 and so on in the order they run;
            // "1000" tests the table just before qid.
            int qid = 1;

            try
            {
                if (VID.useSQLServer)
                {
                    con = new SqlConnection(connstr);
                    con.Open();
                    SetDateformat(con); //if not incoherent dates will occur
                    tx = con.BeginTransaction();
                    cmd = con.CreateCommand();
                }
                else
                {
                    oracon = new OracleConnection(connstr);
                    oracon.Open();
                    SetTargetSchema(oracon); //must after open if targetserver
                    oratx = oracon.BeginTransaction();
                    oraCmd = oracon.CreateCommand();
                }

                for (int i = 0; i < sqls.Count; i++)
                {
                    string strSql = (string)sqls[i];
                    if (DB.sql_dbg) { vid.WriteMessage(strSql + "\n"); }
                    if (strSql.Substring(0, 2) == "-2")   // Gå fram
                    {
                        string[] arrSql = strSql.Split(onCharacter, StringSplitOptions.RemoveEmptyEntries);
                        // The loop's own increment adds one more, so "-2 3" seen at index 4 moves
                        // on to index 8, skipping 5, 6 and 7.
                        int skip = int.Parse(arrSql[1]);
                        i += skip;
                    }
                    else if (strSql.Substring(0, 2) == "-1") // Return string
                    {
                        // The break still reaches the commits below, so actions already run are
                        // committed, but the caller gets null.
                        mqDS = null;
                        vid.WriteMessage("\n" + strSql.Substring(2));
                        break;
                    }
                    else if (strSql.Length > 4 && strSql.Substring(0, 4) == "1000") // -2 not in first command
                    {
                        // Fields are the code, then c, then r. "1000 2 0" after a Q3 with no rows
                        // skips the next two statements; if Q3 has rows it skips none. It must
                        // follow at least one query.
                        string[] arrSql2 = strSql.Split(onCharacter, StringSplitOptions.RemoveEmptyEntries);
                        int skipC = int.Parse(arrSql2[1]);
                        int skipR = int.Parse(arrSql2[2]);
                        if (mqDS.Tables["Q" + (qid - 1).ToString()].Rows.Count > 0)
                        {
                            i += skipR;
                        }
                        else
                        {
                            i += skipC;
                        }
                    }
                    else if (strSql[0] == '1') //querystatement, the commandid is removed
                    {
                        // The query text starts after the four-character code; any "#n" marker is
                        // replaced first once a value has been stored.
                        string strSql2 = strSql.Substring(4);
                        if (needTranslation) { strSql2 = replaceSharp(strSql2, v); }
                        string tableId = "Q" + qid.ToString();
                        qid++;
                        // Turned off so the keys read by FillSchema do not reject rows while
                        // tables are filled.
                        mqDS.EnforceConstraints = false;
                        if (VID.useSQLServer)
                        {
                            FillDataSet(mqDS, tableId, strSql2, con, tx, useSpecificTypes);
                        }
                        else
                        {
                            FillDataSet(mqDS, tableId, strSql2, oracon, oratx, useSpecificTypes);
                        }
                        // update translation array if needed...
                        if (strSql[1] != '0')
                        {
                            // For example, "1200 SELECT max(id) FROM t" stores the first column of
                            // the first row in v[2], and a later "2000 UPDATE x SET y=#2" receives
                            // that value. An empty result stores "". Substitution stays on for the
                            // rest of the batch.
                            needTranslation = true;
                            int pos = int.Parse(strSql[1].ToString());
                            DataTable dTable = mqDS.Tables[tableId];
                            if (dTable.Rows.Count > 0)
                            {
                                v[pos] = dTable.Rows[0][0].ToString();
                            }
                            else
                            {
                                v[pos] = "";
                            }
                        }
                    }
                    else   //actionStatement, the commandid is removed
                    {
                        // Actions also drop their four-character code and run as non-queries
                        // inside the transaction.
                        string sql2 = strSql.Substring(4);
                        if (needTranslation) { sql2 = replaceSharp(sql2, v); }
                        if (VID.useSQLServer)
                        {
                            cmd.CommandText = sql2.Trim();
                            cmd.Transaction = tx;
                            cmd.ExecuteNonQuery();
                        }
                        else
                        {
                            oraCmd.CommandText = sql2.Trim();
                            oraCmd.Transaction = oratx;
                            oraCmd.ExecuteNonQuery();
                        }
                    }
                }
                // Only the chosen provider's transaction exists, so at most one of these commits
                // runs.
                if (oratx != null)
                {
                    oratx.Commit();
                }
                if (tx != null)
                {
                    tx.Commit();
                }
            }
            catch (System.Data.ConstraintException exc)
            {
                mqDS = null;
                errorText = exc.Message + exc.StackTrace;
                vid.WriteMessage(errorText);
            }
            catch (SqlException exc)
            {
                mqDS = null;
                errorText = exc.Message;
                vid.WriteMessage(errorText);
                if (tx != null) { tx.Rollback(); }
            }
            catch (OracleException exc)
            {
                mqDS = null;
                errorText = exc.Message;
                vid.WriteMessage(errorText);
                if (oratx != null) { oratx.Rollback(); }
            }
            catch (SystemException exc)
            {
                // Catches remaining system errors, such as a malformed control line, and rolls
                // back whichever transaction was started.
                mqDS = null;
                errorText = exc.Message;
                vid.WriteMessage(errorText);
                if (tx != null) { tx.Rollback(); }
                if (oratx != null) { oratx.Rollback(); }
            }
            finally
            {
                // Connections are closed and commands disposed whether the batch succeeded or not.
                if (con != null) { con.Close(); }
                if (oracon != null) { oracon.Close(); }
                cmd?.Dispose();
                oraCmd?.Dispose();
            }
            return mqDS;
        }
        /// <summary>
        /// Top down replacement.. #1-#3. Step one step ahead of recent changes..
        /// </summary>
        /// <param name="str"></param>
        /// <param name="v"></param>
        /// <returns></returns>
        static string replaceSharp(string str, string[] v)
        {
            // Only the first '#' in the string is examined. If a digit from 1 to 9 follows it,
            // every occurrence of that "#d" is replaced by v[d]; other markers are left as they
            // are. For example, "a=#2 AND b=#2 AND c=#3" with v[2]="7" gives "a=7 AND b=7 AND
            // c=#3", while "#0" or "#x" changes nothing.
            string ret = str;
            int pos = str.IndexOf('#');
            if (pos > -1 && pos < str.Length - 1)
            {
                char c = str[pos + 1];
                int no = 0;
                if (c >= '1' && c <= '9')
                {
                    no = int.Parse(c.ToString());
                }
                if (no > 0)
                {
                    string th = str.Substring(pos, 2);
                    ret = str.Replace(th, v[no]);
                }
            }
            return ret;
        }
        /// <summary>
        /// List contains many update/insert/delete sql commands - no parameters
        /// </summary>
        /// <param name="sqls"></param>
        public bool TxManyNonQueries(string connstr, ArrayList sqls)
        {
            // Runs each statement as given, so any codes must already be stripped, as
            // AnalysedVidSqlList does for action-only lists. All statements share one transaction.
            // It returns true only after the commit; the first failure rolls back, sets errorText
            // and returns false.
            SqlConnection con = null;
            SqlCommand cmd = null;
            SqlTransaction tx = null;

            OracleConnection oracon = null;
            OracleCommand oraCmd = null;
            OracleTransaction oratx = null;

            try
            {
                if (VID.useSQLServer)
                {
                    con = new SqlConnection(connstr);
                    con.Open();
                    SetDateformat(con);  // must be after open...
                    cmd = con.CreateCommand();
                    tx = con.BeginTransaction();
                }
                else
                {
                    oracon = new OracleConnection(connstr);
                    oraCmd = oracon.CreateCommand();
                    oracon.Open();
                    // Set after opening and before the transaction begins, so the schema applies
                    // to every statement in the batch.
                    SetTargetSchema(oracon);
                    oratx = oracon.BeginTransaction();
                }

                if (DB.sql_dbg) { vid.WriteMessage("\n"); }
                foreach (string sql in sqls)
                {
                    if (DB.sql_dbg) { vid.WriteMessage(sql + "\n"); }
                    if (VID.useSQLServer)
                    {
                        cmd.CommandText = sql;
                        cmd.Transaction = tx;
                        cmd.ExecuteNonQuery();
                    }
                    else
                    {
                        oraCmd.CommandText = sql;
                        oraCmd.Transaction = oratx;
                        oraCmd.ExecuteNonQuery();
                    }
                }
                // Commits only after every statement has run without an exception.
                if (VID.useSQLServer)
                {
                    tx.Commit();
                }
                else
                {
                    oratx.Commit();
                }
            }
            catch (OracleException exc)
            {
                errorText = exc.Message;
                if (oratx != null) { oratx.Rollback(); }
                return false;
            }
            catch (SqlException exc)
            {
                errorText = exc.Message;
                if (tx != null) { tx.Rollback(); }
                return false;
            }
            catch (SystemException exc)
            {
                // Other system errors roll back whichever provider's transaction was started.
                errorText = exc.Message;
                if (tx != null) { tx.Rollback(); }
                if (oratx != null) { oratx.Rollback(); }
                return false;
            }
            finally
            {
                if (oracon != null) { oracon.Close(); }
                if (con != null) { con.Close(); } //always closes transaction, too.
                cmd?.Dispose();
                oraCmd?.Dispose();
            }
            return true;
        }

    }
}
