/*
 * Tests the reading of sounding transfer files at each stage. InfraReader splits a file into
 * header rows and blocks of typed rows. TransferFileChecker rewrites text, dropping lines it
 * rejects and filling missing ids and dates. TransferFileReader turns the checked text into the
 * InternalDatabase tables. The dropped-line handler lists rejected lines. The Read helper chains
 * the checker into the reader and counts its progress events. Most reader tests vary the
 * one-sounding Soundings text with string Replace, and each test runs in a fresh HostSession home
 * directory.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using Cyvovo.Beldalio.SolteVel.Common;
using GARNOTRO.Soundings.InfraFileReader;
using TestSupport;
using Xunit;

public class TransferFileTests : IDisposable
{
    /// <summary>
    /// This date fills missing dates; it appears as 01062020 in the checker's output.
    /// </summary>
    private static readonly DateTime Date = new DateTime(2020, 6, 1);
    // A temporary folder, the current one while a test runs (the reader looks for maalajimuunnokset.ini there).
    private readonly HostSession session = new HostSession();
    private string dir => session.Home;

    /// <summary>
    /// A single PA sounding of fifteen lines, with two depth rows; the LB, VH and HM lines follow
    /// the 0.40 row.
    /// </summary>
    private const string Soundings =
        "FO INFRA 2.1\n" +
        "KJ EPSG:3067 N2000\n" +
        "OM PROJ1\n" +
        "TY 12 Urakoitsija\n" +
        "PK 5 MATTI TARK KASIT - -\n" +
        "TT PA 1 P101 - -\n" +
        "LA 3 selitys 50\n" +
        "XY 6677000.00 385000.00 12.50 01.06.2020 P101B\n" +
        "AL 0.50 Ap Sa\n" +
        "0.20 1.0 12 Sa\n" +
        "0.40 1.0 15 Sa\n" +
        "LB W 25.5\n" +
        "VH 0.40\n" +
        "HM kommentti tekstiä\n" +
        "-1 KA\n";

    public TransferFileTests()
    {
        Directory.SetCurrentDirectory(dir);
    }

    public void Dispose() => session.Dispose();

    private static InternalDatabase Read(string text, out int steps)
    {
        var s = new SoundingTypeSelector();
        // The checker's output text, not the raw input, is what the reader parses; both share the
        // selector, which the checker sets up with the Infra version.
        var reader = new TransferFileReader(new TransferFileChecker(s, text, "A", 1, Date, false).CheckEverything(), Date, "", 1, s, "P");
        int count = 0;
        reader.ParseProgressStepEvent += () => count++;
        InternalDatabase db = reader.ReadEverything();
        steps = count;
        return db;
    }

    [Fact]
    public void InfraReaderReadsBlocksOfTypedRowsWithMissingIdsFilled()
    {
        string path = Path.Combine(dir, "infra.txt");
        File.WriteAllText(path,
            "FO 2.3 Test 1.0\nKJ EUREF_FIN_TM35FIN N2000\nOM Pääprojekti\nTT PA 1 - - -\n" +
            "XY 6675000.0 25496000.0 12.50 05032019 P1\n0.20 0.5 12 -\n0.40 1.0 8 Sa\nQQ x\n-1 KI\n" +
            "TT PA 1 P2 - -\nXY 6675010.0 25496000.0 12.00 5.3.2019 P2\n0.20 1.0 20 Sa\n-1 KA\n", Encoding.Default);

        InfraFile file = new InfraReader(new MissingDataOptions { IdCounterStart = 1, Date = Date }).Read(path);

        // FO and KJ go to Headers, so block 0 starts at its OM row.
        Assert.Equal(new object[] { "FO", "KJ" }, new[] { file.Headers[0][0], file.Headers[1][0] });
        Assert.Equal(2, file.Count);
        Assert.Equal("Pääprojekti", file[0][0].GetString(1));
        // The TT row's missing id is filled as "A1" from IdCounterStart 1.
        Assert.Equal("A1", file[0][1].GetString(3));
        // "05032019" parses as 5 March 2019.
        Assert.Equal(new DateTime(2019, 3, 5), file[0][2].GetDate(4));
        Assert.Equal(12.5, file[0][2].GetDouble(3));
        Assert.Equal(12L, file[0][3].GetLong(2));
        // The "-" in "0.20 0.5 12 -" reads as null, while 12 in field 2 reads as a long.
        Assert.True(file[0][3].IsNull(3));
        // The QQ line is dropped, so the block runs from OM to its -1 row.
        Assert.Equal(new object[] { "-1", "KI" }, file[0][5].Fields);
        // The six rows are OM, TT, XY, the two depth rows and "-1 KI".
        Assert.Equal(6, file[0].Count);
        // The dotted date "5.3.2019" in block 1's XY row reads as null.
        Assert.True(file[1][1].IsNull(4));
    }

    [Fact]
    public void CheckerTakesVersionFromFoAndFillsDatesAndSecondaryIds()
    {
        var s = new SoundingTypeSelector();
        var checker = new TransferFileChecker(s, "FO 1.0\nKJ EPSG:3067 N2000\nTT PA 1\nXY 1.0 2.0 3.0\n", "K", 7, Date, true);

        string checkedText = checker.CheckEverything();

        Assert.Equal(TransferFileDataLink.InfraVersion.IM10, s.InfraTransferMap.CurrentInfraVersion);
        // The KJ line is dropped. TT gets the id K7 from prefix "K" and start 7, and XY gets the
        // fill date and the next id, K8.
        Assert.Equal("FO 1.0\r\nTT PA 1 K7\r\nXY 1.0 2.0 3.0 01062020 K8\r\n".Replace("\r\n", Environment.NewLine), checkedText);
        Assert.Equal(1, checker.DroppedLines.Count);
        Assert.Equal(2, checker.DroppedLines.droppedLines[0].Number);
        Assert.Null(TransferFileChecker.lineN);
    }

    [Fact]
    public void TransferFileReaderFillsSoundingTables()
    {
        File.WriteAllText(Path.Combine(dir, "maalajimuunnokset.ini"), "Sa\tHkSa\n");

        int steps;
        InternalDatabase db = Read(Soundings, out steps);

        // There are 15 steps, one for each line of Soundings.
        Assert.Equal(15, steps);
        var location = (InternalDatabase.SO_LOCATIONRow)db.Tables["SO_LOCATION"].Rows[0];
        Assert.Equal(new[] { 6677000m, 385000m, 12.5m }, new[] { location.XKOORD, location.YKOORD, location.ZKOORD });
        DataRow common = db.Tables["SO_ALLCOMMON"].Rows[0];
        Assert.Equal("PROJ1", common["OM_NIMI"]);
        Assert.Equal("Urakoitsija", common["TY_NIMI"]);
        Assert.Equal(5m, common["PK_NRO"]);
        // Through maalajimuunnokset.ini, "Sa" maps to "HkSa", separated by a tab.
        Assert.Equal("HkSa", common["AL_MAALAJI"]);
        DataRow sounding = db.Tables["PA_SOUNDING"].Rows[0];
        Assert.Equal("P101", sounding["PTUNNUS"]);
        Assert.Equal("5", sounding["PAATTYMISTAPA"]);
        // This equals the XY height 12.50 minus the VH depth 0.40.
        Assert.Equal(12.1m, sounding["POHJAVPINTA"]);
        DataTable measure = db.Tables["PA_MEASURE"];
        Assert.Equal(2, measure.Rows.Count);
        // LB, VH and HM attach to the last depth row, index 1 at 0.40.
        Assert.Equal(0.4, measure.Rows[1]["SYVYYS"]);
        Assert.Equal(15, measure.Rows[1]["PUOLIKIERROKSET"]);
        Assert.Equal("HkSa", measure.Rows[1]["MAALAJI"]);
        Assert.Equal("kommentti tekstiä", measure.Rows[1]["KOMMENTTI"]);
        Assert.Equal("25.5", measure.Rows[1]["W_LB"]);
    }

    [Fact]
    public void RepeatedDepthIsNotAddedAndMarksPreviousRowAndLocation()
    {
        int steps;
        // The second depth row is changed to repeat 0.20, so it is rejected.
        InternalDatabase db = Read(Soundings.Replace("0.40 1.0 15 Sa", "0.20 1.0 15 -"), out steps);

        DataTable measure = db.Tables["PA_MEASURE"];
        Assert.Equal(1, measure.Rows.Count);
        Assert.Contains("Virhe: duplikaatti syvyys", measure.Rows[0].RowError);
        // The error is set on the previous measure row and on the location, with the rejected line
        // quoted.
        Assert.Contains("duplikaatti syvyys. Virheet:\n0.20 1.0 15 -", db.Tables["SO_LOCATION"].Rows[0].RowError);
        // The lines after the rejected depth belong to it and are skipped.
        Assert.True(db.Tables["PA_SOUNDING"].Rows[0].IsNull("POHJAVPINTA"));
    }

    [Fact]
    public void TextLinesStayWithTheirOwnSounding()
    {
        int steps;
        InternalDatabase db = Read(Soundings.Replace("TT PA 1 P101 - -", "TX eka\nTT PA 1 P101 - -") +
            "TX toka\nTT PA 1 P102 - -\nXY 6677010.00 385000.00 12.00 01.06.2020\n0.20 1.0 10 Sa\n-1 KA\n", out steps);

        // Each TX line comes before its TT and is stored in SO_ALLCOMMON2 with its sounding, so
        // the order stays "eka", "toka".
        Assert.Equal(new[] { "eka", "toka" },
            db.Tables["SO_ALLCOMMON2"].Rows.Cast<DataRow>().Where(r => (string)r[1] == "TX").Select(r => (string)r[2]));
    }

    [Fact]
    public void UnreadableLineGivesReaderExceptionNamingIt()
    {
        int steps;
        var e = Assert.Throws<TransferFileReaderException>(() => Read(Soundings.Replace("AL 0.50 Ap Sa", "AL x"), out steps));

        // The message quotes the bad line and names the sounding type.
        Assert.StartsWith("Virhe käsitellessä siirtotiedoston riviä:\n\nAL x", e.Message);
        Assert.Contains("Tutkimuslaji: Painokairaus", e.Message);
    }

    [Fact]
    public void SoundingEndedWithJaIsContinuedByTheNext()
    {
        int steps;
        // After "-1 JA", a second TT at the same XY continues the sounding, so its 0.60 row joins
        // the first two.
        InternalDatabase db = Read(Soundings.Replace("-1 KA", "-1 JA\nTT PA 1 P102 - -\nXY 6677000.00 385000.00 12.50 01.06.2020\n0.60 1.0 20 Sa\n-1 KA"), out steps);

        Assert.Equal(1, db.Tables["PA_SOUNDING"].Rows.Count);
        Assert.Equal(3, db.Tables["PA_MEASURE"].Rows.Count);
        Assert.Equal("5", db.Tables["PA_SOUNDING"].Rows[0]["PAATTYMISTAPA"]);
    }

    [Fact]
    public void DroppedLinesAreListedInATable()
    {
        var handler = new TransferFileDroppedLineHandler();
        handler.AddLine("QQ x", "Tuntematon rivin tunnus QQ", "Virhe");

        // Differing only in spaces, this matches the last added line, so nothing is added.
        handler.CheckLastErrorLine("QQ   x");
        Assert.Equal(1, handler.Count);
        // "ZZ y" does not match, so it is added with the default reason checked below.
        handler.CheckLastErrorLine("ZZ y");

        TransferFileDataSet.DroppedDataTable table = handler.GetLinesInDataTable();
        Assert.Equal("Dropped", table.TableName);
        Assert.Equal(new object[] { 0, "QQ x", "Tuntematon rivin tunnus QQ", "Virhe" }, table.Rows[0].ItemArray);
        Assert.Equal("Virheellinen rivi poistettiin tuntemattomasta syystä", table.Rows[1]["Reason"]);
        // AddLine was given no line number, so Number stays null.
        Assert.Null(handler.droppedLines[0].Number);

        // With nothing dropped yet, the line is recorded.
        var empty = new TransferFileDroppedLineHandler();
        empty.CheckLastErrorLine("ZZ y");
        Assert.Equal(1, empty.Count);
    }
}
