/*
 * Tests of the string line editor's file commands, run in a plug-in session: importing alignments
 * and strings, updating alignment elements from xdata, exporting lines, faces and plan features,
 * merging files and splitting surfaces into separate files. Each test writes its input into the
 * session's home folder with Write, runs a command whose prompt answers follow as further lines,
 * and checks the printed messages and the XML the command wrote. A dialog's answer is set up with
 * OnDialog before the command that shows it runs. Property reads one value out of a Feature, so
 * most checks on the written file go through it.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using StringLineEditor;
using Xunit;

public class FileTests : PluginSession
{
    /// <summary>
    /// Namespace of every element the tests read; a name without it does not match.
    /// </summary>
    private static readonly XNamespace im = "http://www.inframodel.fi/inframodel";

    /// <summary>
    /// Finds the one Feature with the code and, inside it, the one Property with the label, then
    /// returns that Property's value attribute. Single throws if either is missing or repeated,
    /// which fails the test.
    /// </summary>
    private static string Property(XElement parent, string code, string label) =>
        (string)parent.Elements(im + "Feature").Single(f => (string)f.Attribute("code") == code)
            .Elements(im + "Property").Single(p => (string)p.Attribute("label") == label).Attribute("value");

    [Fact]
    public void UpdateAlignmentElementsWritesTheSwitchDataOfDrawnElementsIntoTheFile()
    {
        var path = Write("road.xml", SampleFile);
        session.Run("MILEREXImportAlignments", path);
        var line = All<Line>().Single();
        using (var tr = Db.TransactionManager.StartTransaction())
        {
            ((Line)tr.GetObject(line.ObjectId, OpenMode.ForWrite)).XData = new ResultBuffer(
                new[] { "MILEREXInfraModelInfo", "IM_switch", "121", "name", "V1", "switchType", "YV54", "switchJoint", "1" }
                    .Select((v, i) => new TypedValue(i == 0 ? 1001 : 1000, v)).ToArray());
            tr.Commit();
        }
        // An empty answer at the selection prompt selects nothing, and the command prints the
        // message checked here.
        Assert.Contains("Ei valittu geometriaelementtejä.", session.Run("MILEREXUpdateAlignmentElements", path, ""));

        var output = session.Run("MILEREXUpdateAlignmentElements", path, "ALL", "");

        Assert.Contains("Päivitettiin 1 elementin tietoja.", output);
        // The line element takes the name V1 and an IM_switch Feature with the type and joint. The
        // curve had no xdata and gets no Feature.
        var element = XDocument.Load(path).Descendants(im + "Line").Single();
        Assert.Equal("V1", (string)element.Attribute("name"));
        Assert.Equal("YV54", Property(element, "IM_switch", "switchType"));
        Assert.Equal("1", Property(element, "IM_switch", "switchJoint"));
        Assert.Empty(XDocument.Load(path).Descendants(im + "Curve").Single().Elements(im + "Feature"));
    }

    [Fact]
    public void ExportStringsRefusesABaseFileThatIsNoInfraModelFile()
    {
        // The export options are accepted as they are, so the check on the base file is reached.
        OnDialog<ExportOptionsForm>(form => Press(form, System.Windows.Forms.DialogResult.OK));

        var output = session.Run("MILEREXExportStrings", Write("other.xml", "<root><a/></root>"));

        // A base file with some other root stops the command before any selection prompt, and no
        // _u copy is written.
        Assert.Contains("Tiedosto ei ollut InfraModel- tai LandXML-siirtotiedosto.", output);
        Assert.DoesNotContain("Valitse", output);
        Assert.False(File.Exists(Path.Combine(session.Home, "other_u.xml")));
    }

    [Fact]
    public void ExportStringsWritesLinesSurfaceAndPlanFeaturesIntoANewFile()
    {
        session.Run("MILEREXImportStrings", Write("road.xml", SampleFile));
        session.Run("MILEREXImportSurface", Path.Combine(session.Home, "road.xml"));
        var lines = string.Join(" ", All<Polyline3d>().Select(p => p.Handle.ToString()));
        var first = All<Face>()[0];
        // The added face repeats the first face's vertices in rotated order. Export removes it as
        // a duplicate, so one removal is reported and two faces are written.
        Add(new Face(first.GetVertexAt(1), first.GetVertexAt(2), first.GetVertexAt(0), true, true, true, true));
        var faces = string.Join(" ", All<Face>().Select(f => f.Handle.ToString()));
        var fence = new Polyline();
        fence.AddVertexAt(0, new Point2d(0, 0), 0, 0, 0);
        fence.AddVertexAt(1, new Point2d(5, 5), 0, 0, 0);
        fence.Layer = "0";
        // The fence is moved below to the new layer M21100. The export maps that layer to a plan
        // feature with coding 311100 and the layer name as proprietary coding.
        var fenceHandle = Add(fence);
        using (var tr = Db.TransactionManager.StartTransaction())
        {
            var layers = (LayerTable)tr.GetObject(Db.LayerTableId, OpenMode.ForWrite);
            var layer = new LayerTableRecord { Name = "M21100" };
            layers.Add(layer);
            tr.AddNewlyCreatedDBObject(layer, true);
            ((Entity)tr.GetObject(fence.ObjectId, OpenMode.ForWrite)).Layer = "M21100";
            tr.Commit();
        }
        // A sign plate of the road sign application, read through its Lisp function.
        session.Run("NETLOAD GarnotroRoadSigns.dll");
        // The sign plate becomes the last plan feature, named from its sign code and coded from
        // its layer code.
        var plate = Add(new GarnotroRoadSigns.TrafficSignPlate { Position = new Point3d(30, 40, 0), SignCode = "A11", LayerCode = "M11101" });
        // The project name and the plan features name set here are read back from the file below.
        OnDialog<ExportOptionsForm>(form =>
        {
            form.WriteNewFile = true;
            form.IsSourceData = false;
            form.ProjectName = "Testi";
            form.PlanFeaturesName = "Varusteet";
            Press(form, System.Windows.Forms.DialogResult.OK);
        });
        var output = Path.Combine(session.Home, "new.xml");

        // After the output path, the answers fill the selection prompts in turn: the line handles,
        // the face handles, then the fence and plate handles together. An empty line follows each
        // group.
        var text = session.Run("MILEREXExportStrings", output, lines, "", faces, "", fenceHandle + " " + plate, "");

        Assert.Contains("Poistettiin 1 duplikaattikolmiota.", text);
        // The printed text is passed as the assertion's message, so a failure shows what the
        // command wrote.
        Assert.True(text.Contains("2 taiteviivaa, 2 väylävarustetta, 2 kolmiota ja 4 pistettä kirjoitettu tiedostoon " + output), text);
        var root = XDocument.Load(output).Root;
        Assert.Equal("Testi", (string)root.Element(im + "Project").Attribute("name"));
        Assert.Equal("Dalremex Oy", (string)root.Element(im + "Application").Attribute("manufacturer"));
        var surface = root.Element(im + "Surfaces").Element(im + "Surface");
        // Surface points are written with six decimals and alignment points with three.
        Assert.Equal("100.000000 200.000000 10.000000", surface.Descendants(im + "P").First().Value);
        Assert.Equal(2, surface.Descendants(im + "F").Count());
        var alignments = root.Element(im + "Alignments");
        var l1 = alignments.Elements(im + "Alignment").First();
        Assert.Equal("L1", (string)l1.Attribute("name"));
        Assert.Equal("100.000 200.000 10.000 110.000 200.000 11.000 120.000 200.000 12.000", l1.Descendants(im + "PntList3D").Single().Value);
        Assert.Equal("Päällysteen reuna", Property(l1, "IM_coding", "infraCodingDesc"));
        // The lines are listed from left to right of the centre line (code 121).
        var stringlineLayers = alignments.Elements(im + "Feature").Single(f => (string)f.Attribute("code") == "IM_stringlineLayers");
        Assert.Equal("L1,CL", Property(stringlineLayers, "IM_stringlineLayer", "alignments"));
        var feature = root.Element(im + "PlanFeatures").Element(im + "PlanFeature");
        Assert.Equal("311100", Property(feature, "IM_coding", "infraCoding"));
        Assert.Equal("M21100", Property(feature, "IM_proprietaryCoding", "proprietaryCoding"));
        Assert.Equal("Aita", Property(feature, "IM_proprietaryCoding", "proprietaryCodingDesc"));
        var sign = root.Element(im + "PlanFeatures").Elements(im + "PlanFeature").Last();
        Assert.Equal("rsp-A11", (string)sign.Attribute("name"));
        // The location is Y before X: the plate at (30, 40, 0) is written as 40 30 0.
        Assert.Equal("40.000 30.000 0.000", sign.Element(im + "Location").Value);
        Assert.Equal("326100", Property(sign, "IM_coding", "infraCoding"));
        // The mapping files are read as Windows-1252.
        Assert.Equal("Valaisinpylväs", Property(sign, "IM_proprietaryCoding", "proprietaryCodingDesc"));
    }

    [Fact]
    public void ExportStringsKeepsTheStoredCodeOfALineWithoutANameOnAMappedLayer()
    {
        session.Run("MILEREXImportStrings", Write("road.xml", SampleFile));
        var line = All<Polyline3d>()[1];
        using (var tr = Db.TransactionManager.StartTransaction())
        {
            var layers = (LayerTable)tr.GetObject(Db.LayerTableId, OpenMode.ForWrite);
            var layer = new LayerTableRecord { Name = "M21100" };
            layers.Add(layer);
            tr.AddNewlyCreatedDBObject(layer, true);
            var entity = (Entity)tr.GetObject(line.ObjectId, OpenMode.ForWrite);
            entity.Layer = "M21100";
            // The line is given an empty name and stored code 122. On M21100 the export would
            // otherwise code it 311100, as the previous test shows, but it keeps 122.
            entity.XData = XData("MILEREXInfraModelInfo", "", "122", "name", "");
            tr.Commit();
        }
        OnDialog<ExportOptionsForm>(form =>
        {
            form.WriteNewFile = true;
            form.IsSourceData = true;
            Press(form, System.Windows.Forms.DialogResult.OK);
        });
        var output = Path.Combine(session.Home, "new.xml");

        session.Run("MILEREXExportStrings", output, line.Handle.ToString(), "", "");

        Assert.Equal("122", Property(XDocument.Load(output).Descendants(im + "Breakline").Single(), "IM_coding", "infraCoding"));
    }

    [Fact]
    public void MergeFilesAddsTheCollectionsOfTheOtherFilesToACopyOfTheBaseFile()
    {
        var basePath = Write("road.xml", SampleFile);
        var notIm = Write("other.xml", "<root><a/></root>");
        // The only added file is invalid, so the command reports it, saves nothing and writes no
        // road_u.xml.
        var output = session.Run("MILEREXMergeFiles", basePath, notIm);
        Assert.Contains("Tiedosto " + notIm + " ei ollut kelvollinen InfraModel- tai LandXML-siirtotiedosto.", output);
        Assert.Contains("Ei lisäyksiä, tiedostoa ei talletettu.", output);
        Assert.False(File.Exists(Path.Combine(session.Home, "road_u.xml")));

        var added = Write("added.xml", "<LandXML xmlns=\"http://www.inframodel.fi/inframodel\"><PlanFeatures name=\"P2\">" +
            "<PlanFeature name=\"g1\"><Location>1 2 3</Location></PlanFeature><PlanFeature name=\"g2\"><Location>4 5 6</Location></PlanFeature>" +
            "</PlanFeatures></LandXML>");
        // Several files go in one answer, separated by ';'. The invalid one is skipped, while the
        // valid file's two plan features are added.
        output = session.Run("MILEREXMergeFiles", basePath, added + ";" + notIm);

        Assert.Contains("Lisättiin tiedostoon 2 elementtiä.", output);
        // The merged copy is written beside the base as road_u.xml. The added features follow the
        // base's f1 to f3, and the base still has exactly one Alignments.
        var merged = XDocument.Load(Path.Combine(session.Home, "road_u.xml")).Root;
        Assert.Equal(new[] { "f1", "f2", "f3", "g1", "g2" },
            merged.Element(im + "PlanFeatures").Elements(im + "PlanFeature").Select(p => (string)p.Attribute("name")));
        Assert.Single(merged.Elements(im + "Alignments"));
    }

    [Fact]
    public void SplitFilesWritesEachSurfaceIntoAFileOfItsOwnBesideTheInput()
    {
        // Renaming Surfaces to Other leaves the file without any surface, so nothing is split.
        Assert.Contains("Tiedostossa ei ollut yhtään pintaa.",
            session.Run("MILEREXSplitFiles", Write("none.xml", SampleFile.Replace("Surfaces", "Other"))));

        // A second surface named Pohja is added. Each surface goes to a file named S plus its name
        // plus .xml in the home folder, holding only Units and a Surfaces element with that one
        // surface.
        var path = Write("road.xml", SampleFile.Replace("</Surfaces>", "<Surface name=\"Pohja\"><Definition/></Surface></Surfaces>"));
        var output = session.Run("MILEREXSplitFiles", path);

        Assert.Contains("Pinta Pohja kirjoitettiin tiedostoon " + Path.Combine(session.Home, "SPohja.xml"), output);
        var first = XDocument.Load(Path.Combine(session.Home, "SPinta.xml")).Root;
        Assert.Equal(new[] { "Units", "Surfaces" }, first.Elements().Select(e => e.Name.LocalName));
        Assert.Equal("Pinta", (string)first.Element(im + "Surfaces").Elements(im + "Surface").Single().Attribute("name"));
        var second = XDocument.Load(Path.Combine(session.Home, "SPohja.xml")).Root;
        Assert.Equal("Pohja", (string)second.Element(im + "Surfaces").Elements(im + "Surface").Single().Attribute("name"));
    }
}
