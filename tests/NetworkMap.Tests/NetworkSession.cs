using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Oracle.ManagedDataAccess.Client;
using TestSupport;

/// <summary>
/// A host session on the drawing data/verkko.dwg with NetworkMap loaded, its settings found on the
/// support path and the database named by the install's registry (MONO_REGISTRY_PATH). The network
/// database's rows are put back as network.sql has them, before and after.
/// </summary>
public sealed class NetworkSession : IDisposable
{
    public const string DrawP1 = "(milerex_garnotro_kr_drawfromdb '(\"P1\") nil '(\"1\" \"1\" \"1\" \"1\" \"1\" \"1\" \"1\" \"0\" \"0\" \"0\" \"1\") '(\"J\" \"K\" \"I\") T 500.0 nil)";
    private static readonly string Data = Path.Combine(HostSession.BinDirectory, "network-tests");

    static NetworkSession()
    {
        // Read by Mono when the registry is first used, which is after this.
        Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(HostSession.BinDirectory, "..", "registry"));
    }

    public NetworkSession()
    {
        ResetDatabase();
        Session = new HostSession();
        Session.Run("OPEN " + Path.Combine(Data, "verkko.dwg"),
                    "(setenv \"ACAD\" \"" + Path.Combine(HostSession.BinDirectory, "..", "base", "kurecad") + "\")",
                    "NETLOAD NetworkMap.dll");
    }

    public HostSession Session { get; }

    public string Run(params string[] lines) => Session.Run(lines);

    public void Dispose()
    {
        Session.Dispose();
        ResetDatabase();
    }

    /// <summary>The handle of the drawn entity that carries the database id (its KR__APHA record).</summary>
    public static string Main(string dump, string dbId) =>
        Regex.Match(dump, @"^(\w+) \w+ .*\(1001,!System.String!""KR__APHA""\),\(1002,!System.String!""\{""\),\(1000,!System.String!""" + dbId + @"""\)", RegexOptions.Multiline).Groups[1].Value;

    /// <summary>The DUMP line of that entity.</summary>
    public static string MainLine(string dump, string dbId) => dump.Split('\n').Single(l => l.StartsWith(Main(dump, dbId) + " "));

    /// <summary>The DUMP lines of the entities on a layer.</summary>
    public static string[] OnLayer(string dump, string layer) =>
        dump.Split('\n').Where(l => l.Contains(" Layer=\"" + layer + "\"")).ToArray();

    /// <summary>Rows of a query, their values joined with '|'.</summary>
    public static string[] Rows(string sql)
    {
        using (var connection = Connect())
        using (var reader = new OracleCommand(sql, connection).ExecuteReader())
        {
            var rows = new System.Collections.Generic.List<string>();
            while (reader.Read())
                rows.Add(string.Join("|", Enumerable.Range(0, reader.FieldCount).Select(i => Convert.ToString(reader.GetValue(i), System.Globalization.CultureInfo.InvariantCulture))));
            return rows.ToArray();
        }
    }

    public static void Execute(string sql)
    {
        using (var connection = Connect())
            new OracleCommand(sql, connection).ExecuteNonQuery();
    }

    private static OracleConnection Connect()
    {
        var connection = new OracleConnection("User Id=npuser;Password=verkko;Data Source=localhost:5432/network");
        connection.Open();
        return connection;
    }

    private static void ResetDatabase()
    {
        var sql = File.ReadAllText(Path.Combine(Data, "network.sql"));
        var inserts = Regex.Matches(sql, @"^INSERT INTO (\w+).*?;\s*$", RegexOptions.Multiline | RegexOptions.Singleline).Cast<Match>().ToList();
        using (var connection = Connect())
        {
            foreach (var table in inserts.Select(m => m.Groups[1].Value).Distinct())
                new OracleCommand("DELETE FROM " + table, connection).ExecuteNonQuery();
            foreach (Match insert in inserts)
                new OracleCommand(insert.Value.TrimEnd().TrimEnd(';'), connection).ExecuteNonQuery();
            foreach (Match sequence in Regex.Matches(sql, @"CREATE SEQUENCE (\w+) START (\d+)"))
                new OracleCommand("SELECT setval('" + sequence.Groups[1].Value + "', " + sequence.Groups[2].Value + ", false)", connection).ExecuteReader().Dispose();
        }
    }
}
