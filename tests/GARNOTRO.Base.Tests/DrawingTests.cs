/*
 * Checks the drawing commands in a HostSession that loads the library and opens the test drawing
 * before each test, asserting on printed Lisp results and on DUMP listings of entities.
 * DataHandler parses a file against a RowFormat definition, can change or add rows, and exports
 * them as text or, with "acad", as objects for drawing. The Drawer helper hands those objects to
 * an AcadDrawer through its setters; the survey test then creates the drawing, inspects its
 * layers, blocks and object data, saves and reopens it, and goes on to the text export, the older
 * RowReader and error reporting.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using GARNOTRO.Base;
using TestSupport;
using Xunit;
using CoreApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

/// <summary>
/// The drawing jobs on data/kartta.dwg (an LWPOLYLINE 15 on layer RAJA "Kiinteistöraja", lines 16
/// and 17 crossing at 5,5 and line 18 five units up, horizontal scale 500) and data/mittaus.gt.
/// </summary>
public class DrawingTests : IDisposable
{
    /// <summary>
    /// Test data folder under the host binaries, holding kartta.dwg and mittaus.gt.
    /// </summary>
    private static readonly string Data = Path.Combine(HostSession.BinDirectory, "garnotro-tests");
    /// <summary>
    /// The readin configuration folder one level above the binaries, holding the gt and layers
    /// definitions and the sym symbol drawings.
    /// </summary>
    private static readonly string Config = Path.Combine(Directory.GetParent(HostSession.BinDirectory).FullName, "config", "readin");
    private readonly HostSession session = new HostSession();

    public DrawingTests()
    {
        session.Run("NETLOAD GARNOTRO.Base.dll", "OPEN " + Path.Combine(Data, "kartta.dwg"));
    }

    public void Dispose() => session.Dispose();

    [Fact]
    public void GlrevpReversesAPolylineAndRefusesALine()
    {
        // Returns 1 after reversing; DUMP then lists the vertices from (10,10) back to (0,0).
        Assert.EndsWith("\n1\n", session.Run("(ads_glrevp (handent \"15\"))"));
        Assert.Contains("points=[(10,10),(10,0),(0,0)] bulges=[-0.5,0,0]", session.Run("DUMP"));
        // A line is refused with a message and nil.
        Assert.EndsWith("Entity is not polyline.nil\n", session.Run("(ads_glrevp (handent \"16\"))"));
    }

    [Fact]
    public void GlintIntersectsTwoEntitiesOrALineThroughTwoPointsWithAnEntity()
    {
        Assert.EndsWith("\n((5.0 5.0 0.0))\n", session.Run("(ads_glint (handent \"16\") (handent \"17\"))"));
        // Segments 16 and 18 do not meet; with 32 as the last argument the call returns 20,20,
        // with 33 it returns nil.
        Assert.EndsWith("\nnil\n", session.Run("(ads_glint (handent \"16\") (handent \"18\"))"));
        Assert.EndsWith("\n((20.0 20.0 0.0))\n", session.Run("(ads_glint (handent \"16\") (handent \"18\") 32)"));
        Assert.EndsWith("\nnil\n", session.Run("(ads_glint (handent \"16\") (handent \"18\") 33)"));
        // A line given by two points, here y = 5, meets polyline 15 at 12.5,5; a trailing 1 gives
        // nil instead.
        Assert.EndsWith("\n((12.5 5.0 0.0))\n", session.Run("(ads_glint '(0.0 5.0) '(1.0 5.0) (handent \"15\"))"));
        Assert.EndsWith("\nnil\n", session.Run("(ads_glint '(0.0 5.0) '(1.0 5.0) (handent \"15\") 1)"));
    }

    [Fact]
    public void TooltipsShowTheLayerDescriptionOrNameOfTheEntityUnderTheCursor()
    {
        // Enabled tooltips show the layer description (Kiinteistöraja for RAJA) or else the layer
        // name (0 at the crossing); on empty space, or once disabled, only the host's echo is
        // printed.
        session.Run("VNNPFVP_TOOLTIPS_ENABLE");
        Assert.EndsWith("\nKiinteistöraja\n", session.Run("HOVER 15"));
        Assert.EndsWith("\n0\n", session.Run("HOVER 5,5"));
        Assert.EndsWith("Hover over:  100,100\n", session.Run("HOVER 100,100"));
        session.Run("VNNPFVP_TOOLTIPS_DISABLE");
        Assert.EndsWith("Hover over:  15\n", session.Run("HOVER 15"));
    }

    [Fact]
    public void FixedWidthDefinitionIsWrittenBackInItsColumns()
    {
        var format = Path.Combine(session.Home, "kiintea.dsj");
        // Two fixed columns of widths 4 and 6: "101 " and "Kaivo ".
        File.WriteAllText(format, "{\"name\":\"k\",\"type\":\"row\",\"category\":{\"data\":{\"structure\":\"fixed\",\"field\":{\"label\":[\"name\",\"description\"],\"width\":[4,6]}}}}");
        var file = Path.Combine(session.Home, "kiintea.txt");
        File.WriteAllText(file, "101 Kaivo \n201 Putki \n");
        var definition = new DataHandler(new RowFormat(format), file);
        // Row 2 gets Johto padded to 6 characters in its column; row 1 is written back unchanged.
        definition.ChangeValue(2, "description", "Johto");
        Assert.Equal("101 Kaivo \n201 Johto \n", definition.Export());
    }

    /// <summary>An AcadDrawer given what FileDrawer.SetData and FindLayerSymbols hand it (FileDrawer's WPF fields keep it from loading here).</summary>
    private static AcadDrawer Drawer(List<ExpandoObject> layers, List<ExpandoObject> data)
    {
        var drawer = new AcadDrawer();
        // Each layer gets dwgPath, the symbol drawing named by its dwg field under sym.
        foreach (dynamic layer in layers) layer.dwgPath = Path.Combine(Config, "sym", layer.dwg + ".dwg");
        drawer.SetLayers(layers);
        // Existing layers are those the data rows use, once each.
        drawer.SetExistingLayers(data.Select(d => (string)((dynamic)d).layer).Distinct().ToList());
        drawer.SetPoints(data.Where(d => (string)((dynamic)d).shape == "point").ToList());
        // Line rows are grouped by their group field, giving one list of vertices per group name.
        drawer.SetLines(data.Where(d => (string)((dynamic)d).shape == "line").GroupBy(d => (string)((dynamic)d).group).ToDictionary(g => g.Key, g => g.ToList()));
        drawer.SetFilters(new Dictionary<string, bool> { { "1", true }, { "2", false }, { "9", true } });
        drawer.SetExtents(new Dictionary<string, double> { { "minX", 1000 }, { "maxX", 1020 }, { "minY", 2000 }, { "maxY", 2010 } });
        drawer.SetAxes("XY");
        return drawer;
    }

    [Fact]
    public void SurveyFileIsDrawnOnItsLayersWithSymbolsLinesLabelsAndObjectDataAndSaved()
    {
        // The command's window is WPF, which does not run here: the host says why and goes on.
        Assert.Contains("PresentationFramework", session.Run("VNNPFVP_ReadFile"));

        // The one gt format serves the survey, the bad file and the RowReader below.
        var gt = new RowFormat(Path.Combine(Config, "gt.dsj"));
        var layerDefinition = new DataHandler(new RowFormat(Path.Combine(Config, "layers.dsj")), Path.Combine(Config, "layers.txt"));
        var survey = new DataHandler(gt, Path.Combine(Data, "mittaus.gt"));
        Assert.Empty(survey.GetErrors());
        // Both handlers export in the acad form the Drawer helper reads through dynamic.
        var drawer = Drawer(layerDefinition.Export("acad"), survey.Export("acad"));

        var db = drawer.CreateDrawing(false).Database;
        var dump = session.Run("DUMP");
        // Exactly one block reference is drawn: the point on KAIVO at its survey x, y and z, with
        // scale 0.5.
        var symbol = dump.Split('\n').Single(l => l.Contains(" BlockReference "));
        Assert.Contains("Layer=\"KAIVO\"", symbol);
        Assert.Contains("position=(1000,2000,10)", symbol);
        Assert.Contains("scaleFactors=(0.5,0.5,0.5)", symbol);
        // Each point carries an object data record of its id and layer code.
        Assert.Contains("tableName=\"ObjectDataTable0\" values=[\"1\",\"101\"]", dump);
        Assert.Contains("tableName=\"ObjectDataTable0\" values=[\"2\",\"201\"]", dump);
        // The line's label goes on a layer named after the line's layer plus _id, at its vertex,
        // with height 0.5.
        var label = dump.Split('\n').Single(l => l.Contains("Layer=\"PUTKI_id\"") && l.Contains("position=(1010,2005,11)"));
        Assert.Contains("textString=\"3\" height=0.5", label);
        // Nothing is drawn at the survey point 1020,2010.
        Assert.DoesNotContain("(1020,2010,12)", dump);
        // The layer rows of layers.txt are applied: description, colour 255,0,0 and the comma
        // decimals 0,25 and 0,50 read as lineweights 0.25 and 0.50.
        using (var tr = db.TransactionManager.StartTransaction())
        {
            var layers = (LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForRead);
            var kaivo = (LayerTableRecord)tr.GetObject(layers["KAIVO"], OpenMode.ForRead);
            Assert.Equal("Kaivo", kaivo.Description);
            Assert.Equal("255,0,0", kaivo.Color.ToString());
            Assert.Equal(LineWeight.LineWeight025, kaivo.LineWeight);
            var putki = (LayerTableRecord)tr.GetObject(layers["PUTKI"], OpenMode.ForRead);
            Assert.Equal(LineWeight.LineWeight050, putki.LineWeight);
            Assert.True(((BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead)).Has("KAIVO"));
            // The first POLYLINE in the current space is the drawn line, on PUTKI.
            var line = tr.GetObject(((BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForRead)).Cast<ObjectId>().First(id => id.ObjectClass.DxfName == "POLYLINE"), OpenMode.ForRead);
            Assert.Equal("PUTKI", ((Entity)line).Layer);
        }
        Assert.Equal(3, db.Pdmode);

        // Saved as a new drawing; the message box that confirms it is answered.
        HostSession.Answer(box => box.Close());
        var saved = Path.Combine(session.Home, "mittaus.dwg");
        // CreateDrawing(true) builds the drawing handed to SaveDrawing; the host output is the
        // failure message if no file appears.
        drawer.SaveDrawing(saved, drawer.CreateDrawing(true));
        Assert.True(File.Exists(saved), session.Output.ToString());
        Assert.Contains("values=[\"2\",\"201\"]", session.Run("OPEN " + saved, "DUMP"));

        // The layer definition edited and written back, as its table does.
        layerDefinition.ChangeValue(1, "description", "Tarkastuskaivo");
        // AddDataPoint takes a row in the file's own semicolon form; Export writes every row back
        // in order, with the edit and the new row.
        layerDefinition.AddDataPoint("301;VESI;Vesijohto;;Continuous;0,18;0,255,0;id");
        Assert.Equal("101;KAIVO;Tarkastuskaivo;0000;Continuous;0,25;255,0,0;id\n201;PUTKI;Putki;;Continuous;0,50;0,0,255;id\n301;VESI;Vesijohto;;Continuous;0,18;0,255,0;id\n", layerDefinition.Export());

        // The older row reader prints the rows, a note joined to its row (rows with every field, as it needs).
        var lines = Path.Combine(session.Home, "linja.gt");
        // The note line sits between two rows; the printed indexes 0 and 2 show it counts as a
        // line and its text joins row 0.
        File.WriteAllText(lines, "2 201 1000 2000 10 1 line A\n# uusi\n3 201 1010 2005 11 1 line A\n");
        var reader = new RowReader();
        reader.SetFormat(gt);
        reader.SetFile(lines);
        reader.Read();
        Assert.Contains("\n0 :: id:2, layer:201, x:1000, y:2000, z:10, layerGroup:1, shape:line, group:A, note:uusi\n2 :: id:3,", session.Output.ToString());

        // A row without its mandatory fields is reported.
        var bad = Path.Combine(session.Home, "virhe.gt");
        File.WriteAllText(bad, "1 101 1000 2000 10 1 point\n2 101 1010\n");
        Assert.Contains("rivi 2 puutteelliset tiedot", new DataHandler(gt, bad).GetErrors());
    }
}
