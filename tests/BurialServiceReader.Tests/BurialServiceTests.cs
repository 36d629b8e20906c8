using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using TestSupport;
using Xunit;

// The burial register stand-in on a free port of 127.0.0.1 and the library's example run against it.
public class BurialServiceTests : IDisposable
{
    /// <summary>
    /// These constants are passed to the program as its congregation, user and password arguments.
    /// </summary>
    private const string Congregation = "Järvelän seurakunta";
    private const string User = "hautaus";
    private const string Password = "Kuusi-2024";
    private readonly HostSession session = new HostSession();
    /// <summary>
    /// Collects the server's request log; it is handed over wrapped in a synchronized writer so
    /// that the server's writes and the reads here do not interleave.
    /// </summary>
    private readonly StringWriter log = new StringWriter();
    private readonly BurialService.Server server;
    private readonly string url;

    public BurialServiceTests()
    {
        // The port is picked first and built into the URL. The server then takes the port back
        // from that URL, so the two always agree.
        url = "http://127.0.0.1:" + FreePort() + "/dortevio/services/Burial/webservice.asmx";
        server = new BurialService.Server(new Uri(url).Port, Path.Combine(HostSession.BinDirectory, "burialregister.xml"), TextWriter.Synchronized(log));
        server.Start();
    }

    public void Dispose()
    {
        server.Stop();
        session.Dispose();
    }

    /// <summary>
    /// Binding to port 0 makes the OS assign a free loopback port. The probe is stopped right away
    /// so that the server can bind the same number.
    /// </summary>
    private static int FreePort()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    // Runs the example program with the queries and returns its output, one block per query.
    private string[] Example(string serviceUrl, string password, string debugFolder, params string[] queries)
    {
        // Console.Out is process-wide, so it is swapped only for this call and restored in
        // finally, even when Main throws or the assertion fails.
        var output = new StringWriter();
        var old = Console.Out;
        Console.SetOut(output);
        try
        {
            // Main must return 0 even when the service refuses a query, because refusals show up
            // only in the output text.
            Assert.Equal(0, BurialServiceExample.Program.Main(new[] { serviceUrl, Congregation, User, password, debugFolder }.Concat(queries).ToArray()));
        }
        finally
        {
            Console.SetOut(old);
        }
        // Output starts with "== ", and RemoveEmptyEntries drops the empty piece before it. As a
        // result each block begins with its query name, for example "check\n...".
        return output.ToString().Split(new[] { "== " }, StringSplitOptions.RemoveEmptyEntries);
    }

    /// <summary>
    /// Uses the correct password and the session folder as the debug folder.
    /// </summary>
    private string[] Run(params string[] queries) => Example(url, Password, session.Home, queries);

    /// <summary>
    /// The trailing space keeps "GetGraves" from also counting lines that start with
    /// "GetGravesByContractNumber".
    /// </summary>
    private int Requests(string operation) => log.ToString().Split('\n').Count(l => l.StartsWith(operation + " "));

    [Fact]
    public void CemeteriesOfTheCongregationAndUrlCheck()
    {
        var blocks = Run("check", "cemeteries");

        // Blocks use "\n" line endings whatever the platform.
        Assert.StartsWith("check\nCheckWebService: True, OkUrl: True", blocks[0]);
        Assert.Contains("Table: 2 row(s)", blocks[1]);
        Assert.Contains(Congregation + "\t01\tVanha hautausmaa", blocks[1]);
        Assert.Contains(Congregation + "\t02\tUusi hautausmaa", blocks[1]);

        server.Stop();
        // With the server stopped, the check reports both flags False and names the unused URL.
        var closed = Run("check");
        Assert.Contains("CheckWebService: False, OkUrl: False, Antamasi url: " + url + " ei ole käytössä.", closed[0]);
    }

    [Fact]
    public void SectionsRowsAndAreaInfo()
    {
        // Ten arguments form three queries, "sections 01", "rows 01 A" and "area 01 A 12 3", which
        // become blocks 0 to 2.
        var blocks = Run("sections", "01", "rows", "01", "A", "area", "01", "A", "12", "3");

        Assert.Contains("Table: 2 row(s)", blocks[0]);
        Assert.Contains("\t01\tA\n", blocks[0]);
        Assert.Contains("\t01\tB\n", blocks[0]);
        Assert.Contains("\tA\t12\n", blocks[1]);
        Assert.Contains("\tA\t13\n", blocks[1]);
        Assert.Contains("Table: 1 row(s)", blocks[2]);
        Assert.Contains("\tA\t12\t3\t2.0\t2.5\t2", blocks[2]);

        // A wrong password still lets Main return 0; the first two queries print an error line and
        // the third prints an empty table set.
        var refused = Example(url, "wrong", session.Home, "sections", "01", "rows", "01", "A", "area", "01", "A", "12", "3");
        Assert.Contains("null: Virhe tietojen haussa.", refused[0]);
        Assert.Contains("null: Virhe tietojen haussa.", refused[1]);
        Assert.Contains("0 table(s)", refused[2]);
    }

    [Fact]
    public void GravesOfASectionAreCachedForSingleGraveLookups()
    {
        var blocks = Run("graves", "Grave", "01", "A", "grave", "01", "A", "12", "3", "grave", "01", "A", "12", "9");

        // Column 4 of each row is the grave number, and the rows come back in the order 1, 1, 2,
        // 3.
        var graves = blocks[0].Split('\n').Where(l => l.StartsWith(Congregation)).Select(l => l.Split('\t')[4]);
        Assert.Equal(new[] { "1", "1", "2", "3" }, graves);
        Assert.Contains("Table: 1 row(s)", blocks[1]);
        Assert.Contains("\t12,1\t3\t1043\tVirtanen Aino", blocks[1]);
        Assert.Contains("Table: 0 row(s)", blocks[2]);
        // Three queries made a single GetGraves request, so both single-grave lookups were
        // answered from the section's graves fetched by the first query.
        Assert.Equal(1, Requests("GetGraves"));

        Run("grave", "01", "A", "12", "3", "clear", "grave", "01", "A", "12", "3");
        // The log persists across runs, so 3 = 1 earlier + 1 for the first lookup in the new run +
        // 1 after "clear" empties the cache.
        Assert.Equal(3, Requests("GetGraves"));
    }

    [Fact]
    public void TreatmentsAndDeceasedOfAGrave()
    {
        // The empty argument is passed through as the first parameter of "treatments".
        var blocks = Run("treatments", "", "01", "A", "grave-treatments", "01", "A", "12", "3", "grave-deceased", "01", "A", "12", "3");

        Assert.Contains("Table: 3 row(s)", blocks[0]);
        Assert.Contains("Table: 2 row(s)", blocks[1]);
        Assert.Contains("\t3\tKukkaistutus\t2023", blocks[1]);
        Assert.Contains("\t3\tHoito kesä\t2024", blocks[1]);
        // One GetTreatments request covers both treatment queries, so the per-grave treatments
        // came from rows already fetched.
        Assert.Equal(1, Requests("GetTreatments"));
        Assert.Contains("Table: 2 row(s)", blocks[2]);
        Assert.Contains("\t3\tVirtanen Matti\t1998-03-14", blocks[2]);
        Assert.Contains("\t3\tVirtanen Helmi\t2011-11-02", blocks[2]);

        var refused = Example(url, "wrong", session.Home, "grave-treatments", "01", "A", "12", "3", "grave-deceased", "01", "A", "12", "3");
        Assert.Contains("null: Virhe tietojen haussa.", refused[0]);
        Assert.Contains("null: Virhe tietojen haussa.", refused[1]);
    }

    [Fact]
    public void SearchesByNameAndContractReturnAtMostMaxValueRows()
    {
        // The queries yield blocks 0 to 6. "max 1" is block 4 and prints nothing checked here; it
        // lowers the row limit, so the repeated possessor search in block 5 returns 1 row where
        // block 3 returned 2.
        var blocks = Run("graves-by-deceased", "Virtanen", "deceased-by-name", "DeceasedName", "01", "A", "virtanen",
            "graves-by-contract", "1100", "graves-by-possessor", "virtanen", "max", "1", "graves-by-possessor", "virtanen",
            "graves-by-possessor", "Nobody");

        Assert.Contains("Table: 2 row(s)", blocks[0]);
        Assert.Contains("\t12,1\t3\t1043", blocks[0]);
        Assert.Contains("\t13,1\t1\t1010", blocks[0]);
        // Column 5 holds the deceased's name, and the rows come back sorted by it.
        var names = blocks[1].Split('\n').Where(l => l.StartsWith(Congregation)).Select(l => l.Split('\t')[5]);
        Assert.Equal(new[] { "Virtanen Helmi", "Virtanen Kalle", "Virtanen Matti" }, names);
        Assert.Contains("Table: 1 row(s)", blocks[2]);
        Assert.Contains("\tB\t1,1\t1\t1100\tLaine Toivo", blocks[2]);
        Assert.Contains("Table: 2 row(s)", blocks[3]);
        Assert.Contains("Table: 1 row(s)", blocks[5]);
        Assert.Contains("1 table(s)\nTable: 0 row(s)", blocks[6]);
    }

    [Fact]
    public void LocalHashEqualsTheServicesAndAsyncCallEqualsPlainCall()
    {
        var blocks = Run("hash", "hautaus-Kuusi-2024-100-Järvelä", "cemeteries", "cemeteries-async");

        // Skip(1) drops the query-name line, and each remaining line keeps the text after its
        // first colon, which leaves a local hash and the service's hash.
        var hashes = blocks[0].Split('\n').Skip(1).Where(l => l != "").Select(l => l.Substring(l.IndexOf(':') + 1).Trim()).ToArray();
        Assert.Equal(2, hashes.Length);
        // 64 uppercase hex digits, that is a 32-byte digest.
        Assert.Matches("^[0-9A-F]{64}$", hashes[0]);
        Assert.Equal(hashes[0], hashes[1]);
        // Each block's own query name is cut off, so the plain and async results must match
        // character for character.
        Assert.Equal(blocks[1].Substring("cemeteries".Length), blocks[2].Substring("cemeteries-async".Length));
        Assert.Contains("Table: 2 row(s)", blocks[2]);
    }

    [Fact]
    public void SuccessfulCallsWriteTheDebugLogAndTallennaXmlSavesTiedot()
    {
        // The current directory is set to the session folder so that "save" writes tiedot.xml
        // there; the setting is process-wide and is not restored.
        Directory.SetCurrentDirectory(session.Home);
        var debug = Path.Combine(session.Home, "debug");
        Directory.CreateDirectory(debug);

        Example(url, Password, debug, "graves-by-contract", "1043", "save");

        Assert.Contains("<ContractNumber>1043</ContractNumber>", File.ReadAllText(Path.Combine(debug, "logburial.xml")));
        var text = File.ReadAllText(Path.Combine(debug, "logburial.txt"), Encoding.GetEncoding(1252));
        // "\r" is removed first, so the check holds whichever line endings the log was written
        // with.
        Assert.Contains("username: hautaus\npassword: ****\nmaxvalue: 100\nsopimusnro: 1043\nKäytetty metodi:\nGetGravesByContractNumber", text.Replace("\r", ""));
        // The text log masks the password with asterisks and must not contain the real one
        // anywhere.
        Assert.DoesNotContain(Password, text);
        Assert.Contains("<ContractNumber>1043</ContractNumber>", File.ReadAllText(Path.Combine(session.Home, "tiedot.xml")));

        var missing = Path.Combine(session.Home, "missing");
        var blocks = Example(url, Password, missing, "graves-by-contract", "1043");
        Assert.Contains("Table: 1 row(s)", blocks[0]);
        // A debug folder that does not exist is not created, and no log files land in the session
        // folder instead, yet the query still succeeds.
        Assert.False(Directory.Exists(missing));
        Assert.Empty(Directory.GetFiles(session.Home, "*logburial*"));
    }
}
