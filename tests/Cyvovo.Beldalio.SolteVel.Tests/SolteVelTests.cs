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
    private const string Login = "(ChkDbFirstTime '(0 \"SOLTEVEL\" \"soltevel\" \"localhost/soltevel\"))";
    private readonly HostSession session = new HostSession();

    public SolteVelTests()
    {
        session.Run("NETLOAD Cyvovo.Beldalio.SolteVel.dll", Login);
    }

    public void Dispose()
    {
        var map = Soundings.soptDs.Map[0];
        map.SearchLimitByStartDate = map.SearchLimitByEndDate = false;
        Soundings.soptDs.Diagram[0].InterpretatedSoilTypes = false;
        session.Dispose();
    }

    /// <summary>Answers the next window of type T that the code opens.</summary>
    private static void Answer<T>(Action<T> answer) where T : Form
    {
        EventHandler handler = null;
        handler = (sender, e) =>
        {
            var form = Application.OpenForms.OfType<T>().LastOrDefault(f => f.Visible);
            if (form == null) return;
            Application.Idle -= handler;
            answer(form);
        };
        Application.Idle += handler;
    }

    /// <summary>A control (or other field) of a form by its field name.</summary>
    private static T Field<T>(Form form, string name) =>
        (T)form.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(form);

    private static void Click(Form form, string button) => Field<Button>(form, button).PerformClick();

    private static object Symbol(string name) => CoreApp.DocumentManager.MdiActiveDocument.GetLispSymbol(name);

    /// <summary>Type, layer, text, extended data and handle of each entity of model space.</summary>
    private static List<(string Type, string Layer, string Text, string Xdata, string Handle)> Drawn()
    {
        var db = CoreApp.DocumentManager.MdiActiveDocument.Database;
        var result = new List<(string, string, string, string, string)>();
        using (var tr = db.TransactionManager.StartTransaction())
        {
            foreach (ObjectId id in (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForRead))
            {
                var e = (Entity)tr.GetObject(id, OpenMode.ForRead);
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
            for (int i = 0; i < xy.Length / 2; i++) pl.AddVertexAt(i, new Point2d(xy[2 * i], xy[2 * i + 1]), 0, 0, 0);
            var space = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
            space.AppendEntity(pl);
            tr.AddNewlyCreatedDBObject(pl, true);
            tr.Commit();
            return pl.Handle.ToString();
        }
    }

    [Fact]
    public void LoginSetsTheSymbolsAndOptionsAndAWrongPasswordFails()
    {
        Soundings.soptDs.Database[0].Datasource = "";
        session.Run(Login);
        var output = session.Run("(SetSoundingsInfraFormat)", "(ChkSoundingsDb)");
        Assert.Contains("(\"2\" \"SOLTEVEL\" \"\" \"localhost/soltevel\" nil)", output);
        Assert.EndsWith("T\n", output);
        Assert.Equal("soltevel", Symbol("#passwd"));
        Assert.Equal("localhost/soltevel", Symbol("#asidbname"));
        Assert.Equal("2", Symbol("np_soundings_infra_format"));
        Assert.Contains("<Datasource>localhost/soltevel</Datasource>", File.ReadAllText(NpSoDirectory.NpSOptionsFile));
        Assert.EndsWith("\nT\n", session.Run("(TestConnString '(\"User Id=soltevel;Password=soltevel;Data Source=localhost/soltevel\"))"));

        session.Run("(DisconnectDb)");
        Answer<Form>(box => box.Close());
        Assert.EndsWith("nil\n", session.Run("(ChkDbFirstTime '(0 \"SOLTEVEL\" \"wrong\" \"localhost/soltevel\"))"));
        Assert.Equal("0", Symbol("np_soundings_infra_format"));
        Assert.Contains("Tietokannan versio: SOLTEVEL - 18.00.16", session.Run(Login));
    }

    [Fact]
    public void LogoutReturnsTheConnectionAndResettingOsAuthenticationDropsIt()
    {
        var id = int.Parse(session.Run("(DisconnectDb)").Trim().Split('\n').Last());
        Assert.True(id >= 2);
        Assert.Equal("0", Symbol("np_soundings_infra_format"));
        Assert.EndsWith("\n0\n", session.Run("(DisconnectDb)"));

        session.Run(Login);
        Soundings.soptDs.Database[0].UseOSAuthentication = true;
        session.Run("MILEREX_SoundingsResetOSAuthentication");
        Assert.Contains("<UseOSAuthentication>false</UseOSAuthentication>", File.ReadAllText(NpSoDirectory.NpSOptionsFile));
        Assert.Null(Soundings.db.getDbConnInfo(id + 1));
    }

    [Fact]
    public void OptionsDialogHidesTypesWithoutTablesAndSavesTheOptions()
    {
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
        Assert.True(output.EndsWith("1\n"), output);
        Assert.False(cuShown);
        Assert.True(paShown);
        Assert.Equal("Painokairaus", paLabel);
        var saved = File.ReadAllText(NpSoDirectory.NpSOptionsFile);
        Assert.Contains("<cu>false</cu>", saved);
        Assert.Contains("<pa>true</pa>", saved);
        File.Delete(NpSoDirectory.NpSOptionsFile);
        Assert.EndsWith("1\n", session.Run("(SaveOptions)"));
        Assert.True(File.Exists(NpSoDirectory.NpSOptionsFile));
    }

    [Fact]
    public void MapSymbolsAreDrawnWithTheirTextsAndXdataWithinAnArea()
    {
        Assert.EndsWith("1\n", session.Run("(SolteVelMap 1 \"P1\")"));
        var drawn = Drawn();
        Assert.Equal(new[] { "G01700T", "G01701T", "G01701T", "G01713T", "G01714T", "G01718T" }, drawn.Where(d => d.Type == "BlockReference").Select(d => d.Layer).OrderBy(l => l));
        Assert.Contains(drawn, d => d.Layer == "G01701X" && d.Text == "P102" && d.Xdata == "SolteVel|{|PROJEKTI|P1|}|{|SNR|2|}|{|LAJI|1701|}|{|ID|pa|}");
        Assert.Contains(drawn, d => d.Layer == "G01701X" && d.Text == "KA");

        EraseAll();
        var area = AddPolyline(384990, 6676990, 385025, 6676990, 385025, 6677015, 384990, 6677015);
        Assert.EndsWith("1\n", session.Run("(SolteVelMap 1 \"P1\" (handent \"" + area + "\"))"));
        Assert.Equal(3, Drawn().Count(d => d.Type == "BlockReference"));

        var line = AddPolyline(0, 0, 10, 0);
        var output = session.Run("(SolteVelMap 1 \"P1\" (handent \"" + line + "\"))");
        Assert.Contains("Aluerajauksessa pitää olla vähintään 3 pistettä.", output);
        Assert.EndsWith("nil\n", output);
    }

    /// <summary>Picks every map symbol in the dialog and presses OK.</summary>
    private static void PickSymbolsAndAccept(Form dialog)
    {
        Click(dialog, "buttonSelectSoundings");
        Click(dialog, "buttonOK");
    }

    [Fact]
    public void MapDiagramsAreDrawnAtThePickedSoundingsSkippingThoseOutsideTheDateLimit()
    {
        session.Run("(SolteVelMap 1 \"P1\")");
        var map = Soundings.soptDs.Map[0];
        map.SearchLimitByStartDate = true;
        map.SearchLimitStartDate = new DateTime(2020, 1, 1);
        var second = Drawn().First(d => d.Type == "BlockReference" && d.Xdata.Contains("|SNR|2|")).Handle;
        Answer<SoundingsDia2Map>(PickSymbolsAndAccept);
        Assert.EndsWith("1\n", session.Run("(SolteVelDiagrams2Map)", second, ""));
        Assert.DoesNotContain(Drawn(), d => d.Layer.EndsWith("D"));
        Answer<SoundingsDia2Map>(PickSymbolsAndAccept);
        session.Run("(SolteVelDiagrams2Map)", "ALL", "");
        var diagrams = Drawn().Where(d => d.Layer.EndsWith("D")).ToList();
        Assert.Contains(diagrams, d => d.Type == "Polyline" && d.Layer == "G01701D" && d.Xdata.Contains("|SNR|1|"));
        Assert.Contains(diagrams, d => d.Type == "DBText" && d.Text == "Mr" && d.Xdata.Contains("|SNR|1|"));

        map.SearchLimitByStartDate = false;
        EraseAll();
        session.Run("(SolteVelMap 1 \"P1\")");
        Answer<SoundingsDia2Map>(PickSymbolsAndAccept);
        Assert.EndsWith("1\n", session.Run("(SolteVelDiagrams2Map3D)", "ALL", ""));
        Assert.Contains(Drawn(), d => d.Type == "Polyline3d" && d.Xdata.Contains("|SNR|2|") && d.Xdata.Contains("|KOORDJARJ|ETRS-GK25|") && d.Xdata.Contains("|TYYPPI|Painokairaus|"));
    }
}
