/*
 * Drives the SolteVel Lisp functions through a HostSession that has loaded the plug-in and logged
 * in. The tests then check what ends up in the current space, the Lisp symbols, the options file
 * and the static state of Soundings. Modal dialogs that a command opens are answered by Idle
 * handlers that Answer queues before the Run that opens them. Drawn, EraseAll and AddPolyline each
 * work in their own transaction, so a test can seed geometry, pass its handle to a Lisp prompt and
 * compare the entities afterwards. Dispose unhooks answers that never fired and resets the static
 * options the tests change.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Cyvovo.Beldalio.SolteVel;
using TestSupport;
using Xunit;
using CoreApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

/// <summary>The Lisp jobs of 021, logged in to the soundings database of 021's db/soltevel.sql.</summary>
public class SolteVelTests : IDisposable
{
    /// <summary>
    /// The second string is what #passwd holds after login and the third is what #asidbname holds,
    /// as the login test asserts.
    /// </summary>
    private const string Login = "(ChkDbFirstTime '(0 \"SOLTEVEL\" \"soltevel\" \"localhost/soltevel\"))";
    private readonly HostSession session = new HostSession();

    public SolteVelTests()
    {
        // Login goes in the same Run as NETLOAD, after it, so ChkDbFirstTime is already defined
        // when it runs; each test starts connected.
        session.Run("NETLOAD Cyvovo.Beldalio.SolteVel.dll", Login);
    }

    public void Dispose()
    {
        // A handler whose dialog never appeared is still hooked to Idle and would answer a dialog
        // of a later test; answered handlers have already removed themselves, and removing them
        // again does nothing.
        foreach (var handler in answers) Application.Idle -= handler;
        // These options are static, so a date limit or bordering set by one test would otherwise
        // also restrict the searches of the next one.
        var map = Soundings.soptDs.Map[0];
        map.SearchLimitByStartDate = map.SearchLimitByEndDate = false;
        Soundings.GBL.MapAreaBordering = 1;
        session.Dispose();
    }

    /// <summary>
    /// Idle handlers queued by this instance, kept only so Dispose can unhook them.
    /// </summary>
    private readonly List<EventHandler> answers = new List<EventHandler>();
    /// <summary>
    /// Static because closed forms can linger in OpenForms past one test; without it a later Answer
    /// of the same type could pick a form that was already answered.
    /// </summary>
    private static readonly HashSet<Form> answered = new HashSet<Form>();

    /// <summary>Answers the next window of type T that the code opens (closed ones may linger in OpenForms).</summary>
    private void Answer<T>(Action<T> answer) where T : Form
    {
        // Declared as null first so the lambda can refer to itself when it unhooks.
        EventHandler handler = null;
        handler = (sender, e) =>
        {
            // Modal and Visible leave out forms that are not shown yet or are already closed;
            // LastOrDefault takes the newest. With no match the handler stays hooked and tries
            // again on the next Idle.
            var form = Application.OpenForms.OfType<T>().LastOrDefault(f => f.Modal && f.Visible && !answered.Contains(f));
            if (form == null) return;
            // Unhooked before anything else so that one Answer handles exactly one form, even if
            // Idle fires again before the timer ticks.
            Application.Idle -= handler;
            answered.Add(form);
            // A moment later, from the dialog's own message loop: not while it is still being shown.
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            // The timer is disposed on its first tick, so the answer runs once, about 50 ms after
            // the form was found.
            timer.Tick += (s, t) =>
            {
                timer.Dispose();
                answer(form);
            };
            timer.Start();
        };
        // Nested calls work too: an answer may call Answer again before it clicks, to catch a
        // message box that the click will open.
        answers.Add(handler);
        Application.Idle += handler;
    }

    /// <summary>A control (or other field) of a form by its field name.</summary>
    private static T Field<T>(Form form, string name) =>
        (T)form.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(form);

    /// <summary>The text of a message box (Mono's form keeps it in a field).</summary>
    private static string MessageText(Form box) => (string)box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box);

    private static void Click(Form form, string button) => Field<Button>(form, button).PerformClick();

    /// <summary>Chooses project P1 in the dialog and presses its button.</summary>
    private static void InP1(Form form, string button)
    {
        Field<ComboBox>(form, "comboBoxProjects").SelectedItem = "P1";
        Click(form, button);
    }

    /// <summary>
    /// Reads a Lisp variable of the active document; the tests compare the result with strings.
    /// </summary>
    private static object Symbol(string name) => CoreApp.DocumentManager.MdiActiveDocument.GetLispSymbol(name);

    /// <summary>Type, layer, text, extended data and handle of each entity of model space.</summary>
    private static List<(string Type, string Layer, string Text, string Xdata, string Handle)> Drawn()
    {
        // One tuple per entity, in the order the block record enumerates them; the sheets test
        // skips the first entries by count and so relies on new entities coming after the old
        // ones.
        var db = CoreApp.DocumentManager.MdiActiveDocument.Database;
        var result = new List<(string, string, string, string, string)>();
        using (var tr = db.TransactionManager.StartTransaction())
        {
            foreach (ObjectId id in (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForRead))
            {
                var e = (Entity)tr.GetObject(id, OpenMode.ForRead);
                // The xdata values are joined with "|", so app name, braces and strings read like
                // "SolteVel|{|SNR|2|}"; the tests match fragments such as "|SNR|2|". Entities
                // without xdata give "", and entities that are not DBText give null text.
                var xdata = e.XData == null ? "" : string.Join("|", e.XData.AsArray().Select(v => v.Value));
                result.Add((e.GetType().Name, e.Layer, (e as DBText)?.TextString, xdata, e.Handle.ToString()));
            }
            tr.Commit();
        }
        return result;
    }

    private static void EraseAll()
    {
        var db = CoreApp.DocumentManager.MdiActiveDocument.Database;
        using (var tr = db.TransactionManager.StartTransaction())
        {
            foreach (ObjectId id in (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForRead))
                tr.GetObject(id, OpenMode.ForWrite).Erase();
            tr.Commit();
        }
    }

    private static string AddPolyline(params double[] xy)
    {
        var db = CoreApp.DocumentManager.MdiActiveDocument.Database;
        using (var tr = db.TransactionManager.StartTransaction())
        {
            var pl = new Polyline();
            // Values are taken as x,y pairs with zero bulge and width; for example, 8 values give
            // 4 vertices, and an odd last value is dropped by the integer division. The polyline
            // is left open.
            for (int i = 0; i < xy.Length / 2; i++) pl.AddVertexAt(i, new Point2d(xy[2 * i], xy[2 * i + 1]), 0, 0, 0);
            var space = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
            space.AppendEntity(pl);
            tr.AddNewlyCreatedDBObject(pl, true);
            tr.Commit();
            // The handle exists once the entity is appended; its hex string is what tests put into
            // (handent "...") or type at a selection prompt.
            return pl.Handle.ToString();
        }
    }

    [Fact]
    public void LoginSetsTheSymbolsAndOptionsAndAWrongPasswordFails()
    {
        // Clearing the datasource first shows that the login writes it back, which the options
        // file check below confirms.
        Soundings.soptDs.Database[0].Datasource = "";
        session.Run(Login);
        var output = session.Run("(SetSoundingsInfraFormat)", "(ChkSoundingsDb)");
        Assert.Contains("(\"2\" \"SOLTEVEL\" \"\" \"localhost/soltevel\" nil)", output);
        // Each function's result is echoed, so the output ends with the T returned by
        // ChkSoundingsDb.
        Assert.EndsWith("T\n", output);
        Assert.Equal("soltevel", Symbol("#passwd"));
        Assert.Equal("localhost/soltevel", Symbol("#asidbname"));
        Assert.Equal("2", Symbol("np_soundings_infra_format"));
        Assert.Contains("<Datasource>localhost/soltevel</Datasource>", File.ReadAllText(NpSoDirectory.NpSOptionsFile));
        Assert.EndsWith("\nT\n", session.Run("(TestConnString '(\"User Id=soltevel;Password=soltevel;Data Source=localhost/soltevel\"))"));

        session.Run("(DisconnectDb)");
        // Closes whatever modal box the failed login shows; the answer is queued before the Run
        // that opens it.
        Answer<Form>(box => box.Close());
        Assert.EndsWith("nil\n", session.Run("(ChkDbFirstTime '(0 \"SOLTEVEL\" \"wrong\" \"localhost/soltevel\"))"));
        // A failed login leaves the format symbol at "0", the same value a logout sets.
        Assert.Equal("0", Symbol("np_soundings_infra_format"));
        Assert.Contains("Tietokannan versio: SOLTEVEL - 18.00.16", session.Run(Login));
    }

    [Fact]
    public void LogoutReturnsTheConnectionAndResettingOsAuthenticationDropsIt()
    {
        // The last output line of DisconnectDb is the id of the connection it returned; with
        // nothing open, a second call answers 0.
        var id = int.Parse(session.Run("(DisconnectDb)").Trim().Split('\n').Last());
        Assert.True(id >= 2);
        Assert.Equal("0", Symbol("np_soundings_infra_format"));
        Assert.EndsWith("\n0\n", session.Run("(DisconnectDb)"));

        session.Run(Login);
        // Set only in memory; the reset command must write false to the options file and drop the
        // connection that the re-login took, expected to have id + 1.
        Soundings.soptDs.Database[0].UseOSAuthentication = true;
        session.Run("MILEREX_SoundingsResetOSAuthentication");
        Assert.Contains("<UseOSAuthentication>false</UseOSAuthentication>", File.ReadAllText(NpSoDirectory.NpSOptionsFile));
        Assert.Null(Soundings.db.getDbConnInfo(id + 1));
    }

    [Fact]
    public void OptionsDialogHidesTypesWithoutTablesAndSavesTheOptions()
    {
        // Deleting the options file makes the dialog start from defaults. The flags start at the
        // opposite of the expected values, so the asserts fail if the answer never ran.
        File.Delete(NpSoDirectory.NpSOptionsFile);
        bool cuShown = true, paShown = false;
        string paLabel = null;
        Answer<SolteVelParams>(dialog =>
        {
            cuShown = Field<CheckBox>(dialog, "checkBoxCU").Enabled;
            paShown = Field<CheckBox>(dialog, "checkBoxPA").Enabled;
            paLabel = Field<CheckBox>(dialog, "checkBoxPA").Text;
            Field<CheckBox>(dialog, "checkBoxSaveSettings").Checked = true;
            Click(dialog, "buttonOK");
        });
        var output = session.Run("(SolteVelParameters)");
        // The output is passed as the failure message, so a failed assert shows what the Lisp side
        // printed.
        Assert.True(output.EndsWith("1\n"), output);
        Assert.False(cuShown);
        Assert.True(paShown);
        Assert.Equal("Painokairaus", paLabel);
        var saved = File.ReadAllText(NpSoDirectory.NpSOptionsFile);
        Assert.Contains("<cu>false</cu>", saved);
        Assert.Contains("<pa>true</pa>", saved);
        // Deleted again so that its reappearance can only come from SaveOptions.
        File.Delete(NpSoDirectory.NpSOptionsFile);
        Assert.EndsWith("1\n", session.Run("(SaveOptions)"));
        Assert.True(File.Exists(NpSoDirectory.NpSOptionsFile));
    }

    [Fact]
    public void MapSymbolsAreDrawnWithTheirTextsAndXdataWithinAnArea()
    {
        Assert.EndsWith("1\n", session.Run("(SolteVelMap 1 \"P1\")"));
        var drawn = Drawn();
        // Six symbols sorted by layer, two of them on the same layer; the block layers end in T,
        // while the texts go to the X layer with the project, SNR, LAJI and ID xdata.
        Assert.Equal(new[] { "G01700T", "G01701T", "G01701T", "G01713T", "G01714T", "G01718T" }, drawn.Where(d => d.Type == "BlockReference").Select(d => d.Layer).OrderBy(l => l));
        Assert.Contains(drawn, d => d.Layer == "G01701X" && d.Text == "P102" && d.Xdata == "SolteVel|{|PROJEKTI|P1|}|{|SNR|2|}|{|LAJI|1701|}|{|ID|pa|}");
        Assert.Contains(drawn, d => d.Layer == "G01701X" && d.Text == "KA");

        EraseAll();
        // A rectangle with corners 384990..385025 by 6676990..6677015 limits the same query to 3
        // of the symbols.
        var area = AddPolyline(384990, 6676990, 385025, 6676990, 385025, 6677015, 384990, 6677015);
        Assert.EndsWith("1\n", session.Run("(SolteVelMap 1 \"P1\" (handent \"" + area + "\"))"));
        Assert.Equal(3, Drawn().Count(d => d.Type == "BlockReference"));

        // With only two vertices the area is refused: a message is printed and nil is returned.
        var line = AddPolyline(0, 0, 10, 0);
        var output = session.Run("(SolteVelMap 1 \"P1\" (handent \"" + line + "\"))");
        Assert.Contains("Aluerajauksessa pitää olla vähintään 3 pistettä.", output);
        Assert.EndsWith("nil\n", output);
    }

    /// <summary>Picks every map symbol in the dialog and presses OK.</summary>
    private void PickSymbolsAndAccept(Form dialog)
    {
        InP1(dialog, "buttonSelectSoundings");
        Click(dialog, "buttonOK");
    }

    [Fact]
    public void MapDiagramsAreDrawnAtThePickedSoundingsSkippingThoseOutsideTheDateLimit()
    {
        session.Run("(SolteVelMap 1 \"P1\")");
        var map = Soundings.soptDs.Map[0];
        map.SearchLimitByStartDate = true;
        map.SearchLimitStartDate = new DateTime(2020, 1, 1);
        // Sounding SNR 2 is before the start date set above, so picking only its symbol must draw
        // no diagram layer (layers ending in D).
        var second = Drawn().First(d => d.Type == "BlockReference" && d.Xdata.Contains("|SNR|2|")).Handle;
        // The dialog answer is queued before each Run because the command blocks in the modal
        // dialog until it is closed; the prompt answers after the call are used in order, and ""
        // ends the selection.
        Answer<SoundingsDia2Map>(PickSymbolsAndAccept);
        Assert.EndsWith("1\n", session.Run("(SolteVelDiagrams2Map)", second, ""));
        Assert.DoesNotContain(Drawn(), d => d.Layer.EndsWith("D"));
        Answer<SoundingsDia2Map>(PickSymbolsAndAccept);
        session.Run("(SolteVelDiagrams2Map)", "ALL", "");
        var diagrams = Drawn().Where(d => d.Layer.EndsWith("D")).ToList();
        Assert.Contains(diagrams, d => d.Type == "Polyline" && d.Layer == "G01701D" && d.Xdata.Contains("|SNR|1|"));
        Assert.Contains(diagrams, d => d.Type == "DBText" && d.Text == "Mr" && d.Xdata.Contains("|SNR|1|"));

        // With the date limit off again, the 3D command also draws SNR 2, as a Polyline3d whose
        // xdata carries the coordinate system and sounding type.
        map.SearchLimitByStartDate = false;
        EraseAll();
        session.Run("(SolteVelMap 1 \"P1\")");
        Answer<SoundingsDia2Map>(PickSymbolsAndAccept);
        Assert.EndsWith("1\n", session.Run("(SolteVelDiagrams2Map3D)", "ALL", ""));
        Assert.Contains(Drawn(), d => d.Type == "Polyline3d" && d.Xdata.Contains("|SNR|2|") && d.Xdata.Contains("|KOORDJARJ|ETRS-GK25|") && d.Xdata.Contains("|TYYPPI|Painokairaus|"));
    }

    [Fact]
    public void CrossSectionDiagramsAreDrawnOnTheGridWithTheStationWhenGiven()
    {
        // The {0} slot is the station: 125.5 is drawn as "PL 125.50" with two decimals, while nil
        // gives no station text at all.
        const string section = "0 0 {0} (384990.0 6677000.0 0.0) (385030.0 6677000.0 0.0) (0.0 0.0 0.0) 10.0 0.0 200.0 100.0";
        Answer<CrossSection>(dialog => InP1(dialog, "buttonOK"));
        Assert.EndsWith("1\n", session.Run("(SolteVelCrossSection '((" + string.Format(section, "125.5") + ")))"));
        var drawn = Drawn();
        Assert.Contains(drawn, d => d.Text == "PL 125.50");
        Assert.Contains(drawn, d => d.Type == "Polyline" && d.Layer == "G01701D" && d.Xdata.Contains("|SNR|2|"));

        EraseAll();
        Answer<CrossSection>(dialog => InP1(dialog, "buttonOK"));
        session.Run("(SolteVelCrossSection '((" + string.Format(section, "nil") + ")))");
        Assert.DoesNotContain(Drawn(), d => d.Text != null && d.Text.StartsWith("PL "));
    }

    [Fact]
    public void ProfileDiagramsAreDrawnAlongTheAlignmentAndAnErasedOneIsRefused()
    {
        var alignment = AddPolyline(384990, 6677000, 385050, 6677040);
        // The profile list holds the alignment entity found by handle, followed by fixed numbers;
        // the same text is reused after the alignment has been erased.
        string profile = "(SolteVelProfile (list (handent \"" + alignment + "\") '(0.0 0.0 0.0) 10.0 1000.0 100.0 1000.0))";
        Answer<SoundingsProfile>(dialog => InP1(dialog, "buttonOK"));
        Assert.EndsWith("1\n", session.Run(profile));
        Assert.Contains(Drawn(), d => d.Type == "Polyline" && d.Layer == "G01701D" && d.Xdata.Contains("|SNR|1|"));

        EraseAll();
        string message = null;
        Answer<SoundingsProfile>(dialog =>
        {
            // Queued inside the dialog's answer, before OK is pressed, so it catches the message
            // box that pressing OK opens.
            Answer<Form>(box => { message = MessageText(box); box.Close(); });
            InP1(dialog, "buttonOK");
        });
        // With the alignment erased, the command returns 0 and draws nothing.
        Assert.EndsWith("0\n", session.Run(profile));
        Assert.Equal("Horizontal geometry is missing.", message);
        Assert.Empty(Drawn());
    }

    [Fact]
    public void PolylineSectionDrawsItsGridEndBlocksAndDiagramsButNothingWithoutSoundings()
    {
        var line = AddPolyline(384990, 6677000, 385050, 6677040);
        Answer<PlineDiagrams>(dialog =>
        {
            InP1(dialog, "buttonPlineSelection");
            Click(dialog, "buttonOK");
        });
        // The prompts take the polyline handle and then the insertion point "0,0".
        Assert.EndsWith("1\n", session.Run("(SolteVelPolyline)", line, "0,0"));
        var drawn = Drawn();
        Assert.Equal(new[] { "G01791PL", "G01792PL" }, drawn.Where(d => d.Type == "BlockReference").Select(d => d.Layer).OrderBy(l => l));
        Assert.Contains(drawn, d => d.Layer == "G01790" && d.Xdata == "SolteVelMittakaavat|{|VAAKAMITTAKAAVA|1000|}|{|PYSTYMITTAKAAVA|100|}");
        Assert.Contains(drawn, d => d.Type == "Polyline" && d.Layer == "G01701D");
        // A temporary layer used while drawing must not remain on any entity.
        Assert.DoesNotContain(drawn, d => d.Layer == "TMPPLSECTION");

        var far = AddPolyline(0, 0, 100, 0);
        Answer<PlineDiagrams>(dialog =>
        {
            InP1(dialog, "buttonPlineSelection");
            Click(dialog, "buttonOK");
        });
        // A polyline far from every sounding gives the message about automatic height limits, and
        // 0 is returned.
        var output = session.Run("(SolteVelPolyline)", far, "0,0");
        Assert.Contains("Automaattisilla korkeusrajoilla ei piirretty pohjaa, koska kairauksia ei löytynyt.", output);
        Assert.EndsWith("0\n", output);
    }

    [Fact]
    public void LineSectionDrawsTheLineEndBlocksGridAndDiagrams()
    {
        Answer<SoundingsSection>(dialog =>
        {
            InP1(dialog, "buttonLineSelection");
            Click(dialog, "buttonOK");
        });
        // Start point, end point and insertion point are answered in that order.
        Assert.EndsWith("1\n", session.Run("(SolteVelSection)", "384990,6677000", "385050,6677040", "0,100"));
        var drawn = Drawn();
        Assert.Contains(drawn, d => d.Type == "Line" && d.Layer == "G01791");
        Assert.Equal(new[] { "G01791", "G01792" }, drawn.Where(d => d.Type == "BlockReference").Select(d => d.Layer).OrderBy(l => l));
        Assert.Contains(drawn, d => d.Layer == "G01790" && d.Text != null && d.Text.StartsWith("LEIKKAUS"));
        Assert.Contains(drawn, d => d.Type == "Polyline" && d.Layer == "G01701D" && d.Xdata.Contains("|SNR|1|"));
    }

    [Fact]
    public void PointDiagramsShowTheSoundingsWithinTheRadiusAndARadiusOfZeroIsOne()
    {
        Answer<SoundingsPoint>(dialog =>
        {
            InP1(dialog, "buttonPointLocation");
            // Radius 0 is typed; the command stores 1 instead, and only SNR 1 lies within that
            // radius of the picked point.
            Field<TextBox>(dialog, "textBoxSelectRadius").Text = "0";
            Click(dialog, "buttonOK");
        });
        Assert.EndsWith("1\n", session.Run("(SolteVelPoint)", "385000,6677000", "0,0"));
        Assert.Equal(1.0, Soundings.GBL.PointDiagramsSelectRadius);
        var drawn = Drawn();
        Assert.Contains(drawn, d => d.Type == "Polyline" && d.Layer == "G01701D" && d.Xdata.Contains("|SNR|1|"));
        Assert.DoesNotContain(drawn, d => d.Xdata.Contains("|SNR|2|"));
    }

    [Fact]
    public void SheetsAreDrawnForThePickedSoundingsAndNoneWithoutSoundings()
    {
        session.Run("(SolteVelMap 1 \"P1\")");
        // Count of the map entities, used to skip them and look only at what the sheets command
        // adds.
        var symbols = Drawn().Count;
        Answer<SoundingsSheet>(dialog =>
        {
            InP1(dialog, "buttonSelectSoundings");
            Click(dialog, "buttonOK");
        });
        Assert.EndsWith("1\n", session.Run("(SolteVelSheets)", "ALL", "", "0,0"));
        var drawn = Drawn().Skip(symbols).ToList();
        Assert.Contains(drawn, d => d.Type == "BlockReference" && d.Layer == "G01762S");
        Assert.Contains(drawn, d => d.Type == "Polyline" && d.Layer == "G01770S" && d.Xdata.StartsWith("MILEREX_Multiplot|{|Lomakkeet|L"));
        Assert.Contains(drawn, d => d.Type == "AttributeReference" || d.Type == "BlockReference");

        Answer<SoundingsSheet>(dialog =>
        {
            InP1(dialog, "buttonSelectSoundings");
            Click(dialog, "buttonOK");
        });
        // With the selection ended at once, no soundings are picked, the insertion point is
        // answered, and the command returns 0.
        Assert.EndsWith("0\n", session.Run("(SolteVelSheets)", "", "0,0"));
    }

    [Fact]
    public void EraseTakesTheSelectedSoundingsAndLeavesOtherEntities()
    {
        session.Run("(SolteVelMap 1 \"P1\")");
        // The erase selects ALL, but only sounding entities may go: the handle of this polyline
        // must be the only one left.
        var other = AddPolyline(0, 0, 1, 1);
        Assert.EndsWith("1\n", session.Run("(SolteVelEraseSoundings)", "ALL", ""));
        Assert.Equal(other, Drawn().Single().Handle);
    }

    [Fact]
    public void LayerChangeMovesSymbolTextsToTheIdLayerAndSkipsABadIdColumn()
    {
        session.Run("(SolteVelMap 1 \"P1\")");
        var db = CoreApp.DocumentManager.MdiActiveDocument.Database;
        using (var tr = db.TransactionManager.StartTransaction())
        {
            // An extra symbol text whose SNR is 9 and whose ID is not a plain column name; the
            // layer change must skip it, so it stays on G01701X.
            var text = new DBText { TextString = "X", Layer = "G01701X" };
            ((BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite)).AppendEntity(text);
            tr.AddNewlyCreatedDBObject(text, true);
            // Group codes follow DXF: 1001 is the registered app name, 1002 an opening or closing
            // brace and 1000 a string.
            text.XData = new ResultBuffer(new TypedValue(1001, "SolteVel"), new TypedValue(1002, "{"), new TypedValue(1000, "PROJEKTI"), new TypedValue(1000, "P1"),
                new TypedValue(1002, "}"), new TypedValue(1002, "{"), new TypedValue(1000, "SNR"), new TypedValue(1000, "9"), new TypedValue(1002, "}"),
                new TypedValue(1002, "{"), new TypedValue(1000, "ID"), new TypedValue(1000, "pa; drop"), new TypedValue(1002, "}"));
            tr.Commit();
        }
        Assert.EndsWith("1\n", session.Run("(SolteVelChLayerToSoIdSnr)", "ALL", ""));
        var layers = Drawn().Select(d => d.Layer).ToList();
        // The other texts move to layers built from their own values, as in G01701XK1$1.
        Assert.Contains("G01701XK1$1", layers);
        Assert.Contains("G01701XK2$2", layers);
        Assert.Contains("G01718XPVP1$3", layers);
        Assert.Contains("G01701X", layers);
        Assert.Contains("G01701T", layers);
    }

    [Fact]
    public void WaterLevelPointsAreTheHighestLevelsAndNeedAProject()
    {
        bool okWithoutProject = true;
        Answer<SoundingsWaterMinMax>(dialog =>
        {
            var project = Field<ComboBox>(dialog, "cmbProject");
            // Both the index and the text are cleared so that no project is chosen; OK must then
            // be disabled. The flag starts true, so the assert fails if the answer never ran.
            project.SelectedIndex = -1;
            project.Text = "";
            okWithoutProject = Field<Button>(dialog, "btnOk").Enabled;
            project.SelectedItem = "P1";
            Click(dialog, "btnOk");
        });
        var output = session.Run("(NpWaterMinMax)");
        Assert.False(okWithoutProject);
        Assert.Contains("Yht: 1 kpl.", output);
        var db = CoreApp.DocumentManager.MdiActiveDocument.Database;
        using (var tr = db.TransactionManager.StartTransaction())
        {
            // The single point is the highest water level found for the project, placed with that
            // level as z.
            var point = ((BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForRead)).Cast<ObjectId>().Select(id => tr.GetObject(id, OpenMode.ForRead)).OfType<DBPoint>().Single();
            Assert.Equal("G01215TWmax", point.Layer);
            Assert.Equal(new Point3d(385010, 6677030, 9.8), point.Position);
        }
    }

    [Fact]
    public void SmallFunctionsSetTheirFlagsAndCheckTheirArguments()
    {
        Assert.EndsWith("\"ff\"\n", session.Run("(Int2HexaString 255)"));
        Assert.EndsWith("\"Kyselyalueen piirto asetettu.\"\n", session.Run("(Set_drawQueryArea_on)"));
        Assert.EndsWith("\"Murtoviivan hakualue suorakulmiona.\"\n", session.Run("(Set_Pline2QueryArea_on)"));
        var line = AddPolyline(384990, 6677000, 385050, 6677040);
        Answer<PlineDiagrams>(dialog =>
        {
            InP1(dialog, "buttonPlineSelection");
            Click(dialog, "buttonOK");
        });
        // With both flags on, the search area is drawn as a rectangle: two polylines on layer 0.
        Assert.Contains("Hakualue asetettu suorakulmioksi", session.Run("(SolteVelPolyline)", line, "0,0"));
        Assert.Equal(2, Drawn().Count(d => d.Type == "Polyline" && d.Layer == "0"));
        session.Run("(Set_drawQueryArea_off)", "(Set_Pline2QueryArea_off)");
        Assert.Contains("aluehaussa on 500", session.Run("(SetMaxArguments 500)"));
        // 50 is raised to 100, and the non-integer argument is refused, so the property stays at
        // 100.
        Assert.Contains("aluehaussa on 100", session.Run("(SetMaxArguments 50)"));
        Assert.Contains("Pametrin on oltava kokonaisluku", session.Run("(SetMaxArguments \"x\")"));
        Assert.Equal(100, general.dbOps.SdoRelateArguments);
        session.Run("(SetMaxArguments 999)");
    }

    [Fact]
    public void TestFunctionDrawsTheLinesAndTextAndSixteenTurnedCopies()
    {
        session.Run("(ctest_mma)");
        var drawn = Drawn();
        // One set of texts and lines plus sixteen turned copies: 17 texts, and 68 / 17 = 4
        // entities in each set.
        Assert.Equal(68, drawn.Count);
        Assert.Equal(17, drawn.Count(d => d.Type == "DBText"));
    }

    [Fact]
    public void ScalePickerTakesTheScalesOfAPickedGridAndWarnsWhenThereAreNone()
    {
        Answer<SoundingsSection>(dialog =>
        {
            InP1(dialog, "buttonLineSelection");
            Click(dialog, "buttonOK");
        });
        session.Run("(SolteVelSection)", "384990,6677000", "385050,6677040", "0,100");
        // The section grid is the entity whose xdata starts with SolteVelMittakaavat; its handle
        // is typed at the scale pick.
        var grid = Drawn().First(d => d.Xdata.StartsWith("SolteVelMittakaavat")).Handle;
        string horizontal = null, message = null;
        Answer<SoundingsPoint>(dialog =>
        {
            Field<TextBox>(dialog, "textBoxHorizontalScale").Text = "1";
            // The first pick takes the grid and replaces the typed 1 with its horizontal scale of
            // 1000. The second pick gets an empty answer and shows a message box, which the inner
            // Answer catches.
            Click(dialog, "buttonSelectScale");
            horizontal = Field<TextBox>(dialog, "textBoxHorizontalScale").Text;
            Answer<Form>(box => { message = MessageText(box); box.Close(); });
            Click(dialog, "buttonSelectScale");
            Click(dialog, "buttonCancel");
        });
        session.Run("(SolteVelPoint)", grid, "", "");
        Assert.Equal("1000", horizontal);
        Assert.Equal("Valinnasta ei löytynyt mittakaavoja.", message);
    }

    [Fact]
    public void FormatAndDbDialogReturnsTheTypedLoginAndNeedsAPassword()
    {
        // Both flags start at the opposite of the expected value, so the asserts fail if the
        // answer never ran.
        bool okWithPassword = false, okWithoutPassword = true;
        Answer<FormatAndDb>(dialog =>
        {
            okWithPassword = Field<Button>(dialog, "button1").Enabled;
            Field<TextBox>(dialog, "textBoxPasswd18").Text = "";
            okWithoutPassword = Field<Button>(dialog, "button1").Enabled;
            Field<TextBox>(dialog, "textBoxPasswd18").Text = "x";
            Field<TextBox>(dialog, "textBoxUser18").Text = "OTHER";
            Click(dialog, "button1");
        });
        // Shown directly, without Lisp; after OK the public fields carry what was typed.
        using (var dialog = new FormatAndDb(true, "SOLTEVEL", "soltevel", "localhost/soltevel", "", "", ""))
        {
            Assert.Equal(DialogResult.OK, dialog.ShowDialog());
            Assert.Equal("OTHER", dialog.user18);
            Assert.Equal("x", dialog.passwd18);
        }
        Assert.True(okWithPassword);
        Assert.False(okWithoutPassword);
    }

}
