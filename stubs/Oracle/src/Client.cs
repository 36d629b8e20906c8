// Stand-in for Oracle's managed data provider (Oracle.ManagedDataAccess.Client): connections,
// commands, transactions, readers and the data adapter hand on to PostgreSQL through Npgsql. The
// Oracle connect string becomes PostgreSQL's, the Oracle session statements the parts send are
// translated, values come back as Oracle's provider-specific types when asked for, and every error
// of the server or the login is an OracleException.
using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Text.RegularExpressions;
using Npgsql;
#if DATAACCESS
using Oracle.DataAccess.Types;

// Built a second time as Oracle.DataAccess (DataAccess/): the unmanaged provider has the same classes.
namespace Oracle.DataAccess.Client
#else
using Oracle.ManagedDataAccess.Types;

namespace Oracle.ManagedDataAccess.Client
#endif
{
    public sealed class OracleConnection : DbConnection
    {
        private readonly NpgsqlConnection inner = new NpgsqlConnection();
        private string connectionString = "";

        public OracleConnection() { }
        public OracleConnection(string connectionString) { ConnectionString = connectionString; }

        internal NpgsqlConnection Inner => inner;

        /// <summary>The reader whose rows the server is still sending on this connection.</summary>
        internal OracleDataReader OpenReader;

        public override string ConnectionString
        {
            get => connectionString;
            set => inner.ConnectionString = ToPostgres(connectionString = value ?? "");
        }

        public override string Database => inner.Database;
        public override string DataSource => new DbConnectionStringBuilder { ConnectionString = connectionString }.TryGetValue("Data Source", out var v) ? (string)v : "";
        public override string ServerVersion => inner.ServerVersion;
        public override ConnectionState State => inner.State;

        /// <summary>
        /// "User Id=u;Password=p;Data Source=host[:port]/db" logs in to PostgreSQL as u on database db at
        /// host (a Data Source without '/' names a database on this machine). "Integrated
        /// Security=SSPI" logs in as the user of this process through the server's local socket.
        /// Names are folded to lower case, as PostgreSQL folds the unquoted names that Oracle folds to
        /// upper case.
        /// </summary>
        internal static string ToPostgres(string oracle)
        {
            var given = new DbConnectionStringBuilder { ConnectionString = oracle };
            string Get(string key) => given.TryGetValue(key, out var v) ? Convert.ToString(v, CultureInfo.InvariantCulture).Trim() : "";
            var pg = new NpgsqlConnectionStringBuilder();
            var source = Get("Data Source").TrimStart('/');
            int slash = source.IndexOf('/');
            var host = slash < 0 ? "localhost" : source.Substring(0, slash);
            pg.Database = source.Substring(slash + 1).ToLowerInvariant();
            int colon = host.LastIndexOf(':');
            if (colon >= 0)
            {
                pg.Port = int.Parse(host.Substring(colon + 1), CultureInfo.InvariantCulture);
                host = host.Substring(0, colon);
            }
            pg.Host = host;
            var integrated = Get("Integrated Security").ToLowerInvariant();
            if (integrated == "sspi" || integrated == "true" || integrated == "yes")
            {
                pg.Host = "/var/run/postgresql";
                pg.Username = Environment.UserName;
            }
            else
            {
                pg.Username = Get("User Id").ToLowerInvariant();
                pg.Password = Get("Password");
            }
            if (Get("Pooling") != "") pg.Pooling = bool.Parse(Get("Pooling"));
            return pg.ConnectionString;
        }

        /// <summary>
        /// Opens the connection. From then on ConnectionString no longer tells the password (as
        /// Oracle's with Persist Security Info false): "User Id=u;Data Source=d".
        /// </summary>
        public override void Open()
        {
            OracleException.Run(() => { inner.Open(); return 0; });
            if (!Regex.IsMatch(connectionString, @"Persist\s+Security\s+Info\s*=\s*(true|yes)", RegexOptions.IgnoreCase))
                connectionString = string.Join(";", Array.FindAll(connectionString.Split(';'), part => !Regex.IsMatch(part, @"^\s*Password\s*=", RegexOptions.IgnoreCase)));
        }
        public override void Close() => inner.Close();
        public override void ChangeDatabase(string databaseName) => inner.ChangeDatabase(databaseName);

        public new OracleTransaction BeginTransaction() => (OracleTransaction)base.BeginTransaction();

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            OpenReader?.Buffer();
            return OracleException.Run(() => new OracleTransaction(this, inner.BeginTransaction(isolationLevel)));
        }

        public new OracleCommand CreateCommand() => new OracleCommand { Connection = this };
        protected override DbCommand CreateDbCommand() => CreateCommand();

        protected override void Dispose(bool disposing)
        {
            if (disposing) inner.Dispose();
            base.Dispose(disposing);
        }
    }

    public sealed class OracleTransaction : DbTransaction
    {
        private readonly OracleConnection connection;

        internal OracleTransaction(OracleConnection connection, NpgsqlTransaction inner)
        {
            this.connection = connection;
            Inner = inner;
        }

        internal NpgsqlTransaction Inner { get; }
        protected override DbConnection DbConnection => connection;
        public override IsolationLevel IsolationLevel => Inner.IsolationLevel;
        public override void Commit() => OracleException.Run(() => { Inner.Commit(); return 0; });
        public override void Rollback() => OracleException.Run(() => { Inner.Rollback(); return 0; });
    }

    public sealed class OracleCommand : DbCommand
    {
        private readonly NpgsqlCommand inner = new NpgsqlCommand();

        public OracleCommand() { }
        public OracleCommand(string commandText) { CommandText = commandText; }
        public OracleCommand(string commandText, OracleConnection connection) { CommandText = commandText; Connection = connection; }

        public override string CommandText { get; set; } = "";

        /// <summary>False (Oracle's default): the n-th :name of the text takes the n-th parameter, whatever its name.</summary>
        public bool BindByName { get; set; }

        public new OracleParameterCollection Parameters => new OracleParameterCollection(inner.Parameters);
        public override int CommandTimeout { get => inner.CommandTimeout; set => inner.CommandTimeout = value; }
        public override CommandType CommandType { get; set; } = CommandType.Text;
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        protected override DbConnection DbConnection { get; set; }
        protected override DbTransaction DbTransaction { get; set; }
        protected override DbParameterCollection DbParameterCollection => inner.Parameters;

        protected override DbParameter CreateDbParameter() => CreateParameter();
        public new OracleParameter CreateParameter() => new OracleParameter();
        public override void Cancel() => inner.Cancel();
        public override void Prepare() { }

        public override int ExecuteNonQuery() => Statement(() => Prepared().ExecuteNonQuery(), true);
        public override object ExecuteScalar() => Statement(() => Prepared().ExecuteScalar(), true);
        public new OracleDataReader ExecuteReader() => (OracleDataReader)base.ExecuteReader();

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) =>
            Statement(() => new OracleDataReader(Prepared().ExecuteReader(behavior), (OracleConnection)DbConnection), false);

        /// <summary>
        /// Runs one statement. In a transaction a failing statement is undone alone, as Oracle
        /// does, and the transaction goes on (PostgreSQL would abort all of it): each statement runs
        /// under a savepoint, released after it unless a reader still reads its rows.
        /// </summary>
        private T Statement<T>(Func<T> run, bool release)
        {
            // Oracle reads on with a reader that is left open; PostgreSQL runs one statement at a
            // time on a connection, so the rows still to come are read into memory first.
            ((OracleConnection)DbConnection)?.OpenReader?.Buffer();
            var transaction = ((OracleTransaction)DbTransaction)?.Inner;
            if (transaction == null) return OracleException.Run(run);
            return OracleException.Run(() =>
            {
                transaction.Save("oracle_statement");
                try
                {
                    T result = run();
                    if (release) transaction.Release("oracle_statement");
                    return result;
                }
                catch (PostgresException)
                {
                    transaction.Rollback("oracle_statement");
                    throw;
                }
            });
        }

        private NpgsqlCommand Prepared()
        {
            inner.Connection = ((OracleConnection)DbConnection)?.Inner;
            inner.Transaction = ((OracleTransaction)DbTransaction)?.Inner;
            inner.CommandType = CommandType;
            inner.CommandText = Translate(BindByName ? CommandText : BindByPosition(CommandText));
            // Text goes to the server untyped, so that it is converted to the type of what it
            // meets, as Oracle converts it.
            foreach (NpgsqlParameter parameter in inner.Parameters)
                if (parameter is OracleParameter && parameter.Value is string) parameter.NpgsqlDbType = NpgsqlTypes.NpgsqlDbType.Unknown;
            return inner;
        }

        /// <summary>Names each :name of the text, outside quoted text, after the parameter at its place.</summary>
        private string BindByPosition(string sql)
        {
            var parts = Regex.Split(sql, "('(?:[^']|'')*')");
            int n = 0;
            for (int i = 0; i < parts.Length; i += 2)
                parts[i] = Regex.Replace(parts[i], @"(?<![:\w]):(\w+)", m => n < inner.Parameters.Count ? ":" + inner.Parameters[n++].ParameterName.TrimStart(':') : m.Value);
            return string.Concat(parts);
        }

        /// <summary>The Oracle session statements the parts send, in PostgreSQL's words; other statements go as TranslateQuery makes them.</summary>
        private static string Translate(string sql)
        {
            var m = Regex.Match(sql, @"^\s*ALTER\s+SESSION\s+SET\s+(\w+)\s*=\s*(.*?)\s*;?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (!m.Success) return TranslateStatement(TranslateQuery(sql));
            switch (m.Groups[1].Value.ToUpperInvariant())
            {
                // Unqualified names then resolve in that schema first, as in Oracle; orafce's
                // Oracle functions stay in reach.
                case "CURRENT_SCHEMA": return "SET search_path TO " + m.Groups[2].Value + ", public, oracle";
                // '.' as the decimal separator in number conversions, as '. ' asks.
                case "NLS_NUMERIC_CHARACTERS": return "SET lc_numeric TO 'C'";
                default: return sql;
            }
        }

        /// <summary>
        /// The Oracle forms in the parts' queries that PostgreSQL lacks: the object method call
        /// expr.get_gtype() becomes get_gtype(expr) (the schema's function), and the condition
        /// "rownum &lt; N" of a WHERE becomes LIMIT N-1 at the end of its (sub)query.
        /// </summary>
        private static string TranslateQuery(string sql)
        {
            Match call;
            while ((call = Regex.Match(sql, @"\.(get_gtype)\(\)", RegexOptions.IgnoreCase)).Success)
            {
                // The object is the name (a.GEOM) or the call (f(...)) just before the dot.
                int start = call.Index;
                if (start > 0 && sql[start - 1] == ')')
                    for (int depth = 0; --start >= 0 && (depth += sql[start] == ')' ? 1 : sql[start] == '(' ? -1 : 0) > 0;) { }
                while (start > 0 && (char.IsLetterOrDigit(sql[start - 1]) || sql[start - 1] == '_' || sql[start - 1] == '.' || sql[start - 1] == '$')) start--;
                sql = sql.Substring(0, start) + call.Groups[1].Value + "(" + sql.Substring(start, call.Index - start) + ")" + sql.Substring(call.Index + call.Length);
            }
            Match rownum;
            while ((rownum = Regex.Match(sql, @"\b(where\s+)?rownum\s*<\s*(\d+)(\s+and\b)?|\s+and\s+rownum\s*<\s*(\d+)", RegexOptions.IgnoreCase)).Success)
            {
                string limit = rownum.Groups[2].Success ? rownum.Groups[2].Value : rownum.Groups[4].Value;
                // "where rownum < N and x" keeps "where x"; "where rownum < N" and "and rownum < N" go.
                string kept = rownum.Groups[1].Success && rownum.Groups[3].Success ? rownum.Groups[1].Value : "";
                int end = rownum.Index + rownum.Length;
                for (int depth = 0; end < sql.Length && (depth += sql[end] == '(' ? 1 : sql[end] == ')' ? -1 : 0) >= 0; end++) { }
                sql = sql.Substring(0, rownum.Index) + kept + sql.Substring(rownum.Index + rownum.Length, end - rownum.Index - rownum.Length)
                    + " LIMIT " + (long.Parse(limit, CultureInfo.InvariantCulture) - 1) + sql.Substring(end);
            }
            return sql;
        }

        /// <summary>
        /// Oracle's forms that PostgreSQL lacks, outside quoted text: a number run into a keyword
        /// ("1AND", which Oracle reads as "1 AND"), DELETE without FROM, seq.NEXTVAL, SYSDATE, the
        /// VARRAY constructors of MDSYS (past PostgreSQL's 100 arguments), and the (+) outer join of two tables
        /// (its conditions first after WHERE).
        /// </summary>
        private static string TranslateStatement(string sql)
        {
            var parts = Regex.Split(sql, "('(?:[^']|'')*')");
            for (int i = 0; i < parts.Length; i += 2)
            {
                var part = Regex.Replace(parts[i], @"(\d)(AND)\b", "$1 $2", RegexOptions.IgnoreCase);
                if (i == 0) part = Regex.Replace(part, @"^(\s*DELETE)\s+(?!FROM\b)", "$1 FROM ", RegexOptions.IgnoreCase);
                part = Regex.Replace(part, @"\b(\w+)\.NEXTVAL\b", "nextval('$1')", RegexOptions.IgnoreCase);
                part = Regex.Replace(part, @"\bSYSDATE\b", "LOCALTIMESTAMP(0)", RegexOptions.IgnoreCase);
                part = Regex.Replace(part, @"\b(SDO_\w+_ARRAY)\s*\(([^()]*)\)", "$1(VARIADIC ARRAY[$2])", RegexOptions.IgnoreCase);
                const string outerCondition = @"\w+\.\w+\s*\(\+\)\s*=\s*\w+\.\w+|\w+\.\w+\s*=\s*\w+\.\w+\s*\(\+\)";
                var join = Regex.Match(part, @"\bFROM\s+(\w+)\s+(\w+)\s*,\s*(\w+)\s+(\w+)\s+WHERE\s+((?:" + outerCondition + @")(?:\s+AND\s+(?:" + outerCondition + @"))*)\s*(AND\b)?", RegexOptions.IgnoreCase);
                if (join.Success)
                {
                    // FROM t1 a, t2 b WHERE a.x(+) = b.y [AND b.z = a.w(+) ...]: every row of b, with a's rows where the conditions hold.
                    Func<string, string> table = alias => string.Equals(alias, join.Groups[2].Value, StringComparison.OrdinalIgnoreCase) ? join.Groups[1].Value : join.Groups[3].Value;
                    string outer = Regex.Match(join.Groups[5].Value, @"(\w+)\.\w+\s*\(\+\)").Groups[1].Value;
                    string kept = string.Equals(outer, join.Groups[2].Value, StringComparison.OrdinalIgnoreCase) ? join.Groups[4].Value : join.Groups[2].Value;
                    part = part.Substring(0, join.Index) + "FROM " + table(kept) + " " + kept + " LEFT JOIN " + table(outer) + " " + outer + " ON "
                        + Regex.Replace(join.Groups[5].Value, @"\s*\(\+\)", "") + (join.Groups[6].Success ? " WHERE " : " ") + part.Substring(join.Index + join.Length);
                }
                parts[i] = part;
            }
            return string.Concat(parts);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) inner.Dispose();
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// Rows from the server. Asked for provider-specific values, text comes as OracleString, numbers
    /// as OracleDecimal and dates as OracleDate, null ones included; other values keep their .NET type.
    /// </summary>
    public sealed class OracleDataReader : DbDataReader
    {
        private DbDataReader inner;
        private readonly OracleConnection connection;
        private bool onRow, buffered;

        internal OracleDataReader(NpgsqlDataReader inner, OracleConnection connection)
        {
            this.inner = inner;
            this.connection = connection;
            if (connection != null) connection.OpenReader = this;
        }

        /// <summary>Reads the rows still to come (and keeps the current one) into memory and frees the connection.</summary>
        internal void Buffer()
        {
            var table = new DataTable();
            for (int i = 0; i < inner.FieldCount; i++)
            {
                var name = inner.GetName(i);
                while (table.Columns.Contains(name)) name += "_";
                table.Columns.Add(name, inner.GetFieldType(i));
            }
            var values = new object[inner.FieldCount];
            for (bool row = onRow; row; row = inner.Read())
            {
                inner.GetValues(values);
                table.Rows.Add(values);
            }
            Close();
            inner = table.CreateDataReader();
            buffered = true;
            if (onRow) inner.Read();
        }

        /// <summary>A typed value: from the server as it converts it, from memory converted here.</summary>
        private T As<T>(int ordinal, Func<int, T> get) =>
            buffered ? (T)Convert.ChangeType(inner.GetValue(ordinal), typeof(T), CultureInfo.InvariantCulture) : get(ordinal);

        public override object this[int ordinal] => inner[ordinal];
        public override object this[string name] => inner[name];
        public override int Depth => inner.Depth;
        public override int FieldCount => inner.FieldCount;
        public override bool HasRows => inner.HasRows;
        public override bool IsClosed => inner.IsClosed;
        public override int RecordsAffected => inner.RecordsAffected;

        public override bool Read() => onRow = OracleException.Run(inner.Read);
        public override bool NextResult() => OracleException.Run(inner.NextResult);

        public override void Close()
        {
            inner.Close();
            if (connection?.OpenReader == this) connection.OpenReader = null;
        }

        public override IEnumerator GetEnumerator() => new DbEnumerator(this);

        public override bool GetBoolean(int ordinal) => As(ordinal, inner.GetBoolean);
        public override byte GetByte(int ordinal) => As(ordinal, inner.GetByte);
        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) => inner.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length);
        public override char GetChar(int ordinal) => As(ordinal, inner.GetChar);
        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) => inner.GetChars(ordinal, dataOffset, buffer, bufferOffset, length);
        public override string GetDataTypeName(int ordinal) => inner.GetDataTypeName(ordinal);
        public override DateTime GetDateTime(int ordinal) => As(ordinal, inner.GetDateTime);
        public override decimal GetDecimal(int ordinal) => As(ordinal, inner.GetDecimal);
        public override double GetDouble(int ordinal) => As(ordinal, inner.GetDouble);
        public override Type GetFieldType(int ordinal) => inner.GetFieldType(ordinal);
        public override float GetFloat(int ordinal) => As(ordinal, inner.GetFloat);
        public override Guid GetGuid(int ordinal) => inner.GetGuid(ordinal);
        public override short GetInt16(int ordinal) => As(ordinal, inner.GetInt16);
        public override int GetInt32(int ordinal) => As(ordinal, inner.GetInt32);
        public override long GetInt64(int ordinal) => As(ordinal, inner.GetInt64);
        public override string GetName(int ordinal) => inner.GetName(ordinal);
        public override int GetOrdinal(string name) => inner.GetOrdinal(name);
        public override string GetString(int ordinal) => As(ordinal, inner.GetString);
        public override object GetValue(int ordinal) => inner.GetValue(ordinal);
        public override int GetValues(object[] values) => inner.GetValues(values);
        public override bool IsDBNull(int ordinal) => inner.IsDBNull(ordinal);

        public override Type GetProviderSpecificFieldType(int ordinal)
        {
            var type = inner.GetFieldType(ordinal);
            if (type == typeof(string) || type == typeof(char)) return typeof(OracleString);
            if (type == typeof(DateTime)) return typeof(OracleDate);
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Byte: case TypeCode.Int16: case TypeCode.Int32: case TypeCode.Int64:
                case TypeCode.Single: case TypeCode.Double: case TypeCode.Decimal:
                    return typeof(OracleDecimal);
            }
            return type;
        }

        public override object GetProviderSpecificValue(int ordinal)
        {
            var type = GetProviderSpecificFieldType(ordinal);
            bool isNull = inner.IsDBNull(ordinal);
            if (type == typeof(OracleString)) return isNull ? OracleString.Null : new OracleString(Convert.ToString(inner.GetValue(ordinal), CultureInfo.InvariantCulture));
            if (type == typeof(OracleDecimal)) return isNull ? OracleDecimal.Null : new OracleDecimal(Convert.ToDecimal(inner.GetValue(ordinal), CultureInfo.InvariantCulture));
            if (type == typeof(OracleDate)) return isNull ? OracleDate.Null : new OracleDate(inner.GetDateTime(ordinal));
            return inner.GetValue(ordinal);
        }

        public override int GetProviderSpecificValues(object[] values)
        {
            int n = Math.Min(values.Length, FieldCount);
            for (int i = 0; i < n; i++) values[i] = GetProviderSpecificValue(i);
            return n;
        }

        /// <summary>The server's schema table, with the provider-specific type of each column that a data adapter asks for.</summary>
        public override DataTable GetSchemaTable()
        {
            var table = inner.GetSchemaTable();
            if (table == null) return null;
            var column = table.Columns["ProviderSpecificDataType"] ?? table.Columns.Add("ProviderSpecificDataType", typeof(Type));
            column.ReadOnly = false;
            foreach (DataRow row in table.Rows) row[column] = GetProviderSpecificFieldType((int)row["ColumnOrdinal"]);
            return table;
        }
    }

    /// <summary>A value bound to a :name of a command's text, or an argument of a stored procedure.</summary>
    public sealed class OracleParameter : NpgsqlParameter
    {
        public OracleParameter() { }
        public OracleParameter(string parameterName, object value) : base(parameterName, value) { }
    }

    /// <summary>The parameters of a command.</summary>
    public sealed class OracleParameterCollection
    {
        private readonly NpgsqlParameterCollection inner;

        internal OracleParameterCollection(NpgsqlParameterCollection inner) { this.inner = inner; }

        public OracleParameter Add(OracleParameter parameter)
        {
            inner.Add(parameter);
            return parameter;
        }

        public OracleParameter Add(string parameterName, object value) => Add(new OracleParameter(parameterName, value));

        public void Clear() => inner.Clear();
    }

    public sealed class OracleDataAdapter : DbDataAdapter
    {
        public OracleDataAdapter() { }
        public OracleDataAdapter(OracleCommand selectCommand) { SelectCommand = selectCommand; }
    }

    /// <summary>An error the server, or the login to it, reported.</summary>
    public sealed class OracleException : DbException
    {
        private OracleException(Exception inner) : base(inner.Message, inner) { }

        internal static T Run<T>(Func<T> action)
        {
            try
            {
                return action();
            }
            catch (NpgsqlException e)
            {
                throw new OracleException(e);
            }
        }
    }
}
