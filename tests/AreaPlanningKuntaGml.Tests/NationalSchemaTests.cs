/*
 * Tests the export of a drawn plan to the national plan data model's XML, its sending to the plan
 * data store, and its import back into the drawing. Each test draws the same plan with DrawPlan
 * and runs the commands with their prompt answers given as Run arguments. It then checks the
 * export file, the store's response file, the store log and the objects' XData. Feature ids are
 * rebuilt from entity handles in the form "ak-", plan id, a code, and then the handle, so the
 * tests can find each object's feature without knowing its order.
 */
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using AreaPlanningDatabase;
using Xunit;

/// <summary>The national plan data model: export, the store's ids, import.</summary>
public class NationalSchemaTests : KuntaGmlSession
{
    [Fact]
    public void APlanIsExportedSentToTheStoreAndGetsItsIds()
    {
        var d = DrawPlan();
        var output = Run("APKGEXPORT", "E", "K");
        Assert.Contains("Export : True", output);
        var export = XDocument.Load(ExportFile);
        // The plan id joins the Info dialog's municipality code "91" and its kaavatunnus "91-123"
        // after a "k", which gives "k91-91-123".
        string planId = "k91-91-123", info = "ak-" + planId + "-BL820-" + Handle(d.Info);
        var plan = Feature(export, info);
        Assert.Equal("SpatialPlan", plan.Name.LocalName);
        Assert.Equal("91-123", (string)plan.Element(Plan + "planIdentifier"));
        Assert.NotNull(plan.Element(Plan + "boundary").Element(Gml + "Polygon"));
        Assert.Equal("Planner", Feature(export, "planner-Maija_Meikäläinen").Name.LocalName);

        // The area's id carries BL840, although the polygon was drawn on K00298T__BP_3; the import
        // test finds it again on K00268T__BL840.
        var area = "ak-" + planId + "-BL840-" + Handle(d.Area);
        Assert.Equal("PlanObject", Feature(export, area).Name.LocalName);
        var ring = Feature(export, area).Descendants(Gml + "pos").Select(p => p.Value).ToList();
        // The first corner is written with twelve decimals. The ring is closed by repeating its
        // first position, so four corners give five positions.
        Assert.Equal("10.000000000000 10.000000000000", ring.First());
        Assert.Equal(ring.First(), ring.Last());
        Assert.Equal(5, ring.Count);
        var usage = Feature(export, "ak-" + planId + "-001-" + Handle(d.Usage));
        // The usage text's XData points at the centroid point, and the area's XData points at the
        // same centroid, so the export resolves the usage's target to the area feature.
        Assert.Equal("#" + area, (string)usage.Element(Plan + "target").Attribute(Xlink + "href"));
        Assert.EndsWith("RY_Kaavamaarayslaji_AK/code/0101", (string)usage.Element(Plan + "type").Attribute(Xlink + "href"));
        Assert.Empty(usage.Elements(Plan + "value"));
        var line = Feature(export, "ak-" + planId + "-0101-" + Handle(d.Line));
        // The value "4" comes from the text "4 m" through the menu file's "%s m" template; the
        // last test changes that template.
        Assert.Equal(new[] { "GeometryValue", "NumericValue" }, line.Elements(Plan + "value").Select(v => v.Elements().First().Name.LocalName));
        Assert.Equal("4", line.Descendants(Plan + "NumericValue").Single().Value);
        Assert.Equal("PlanObject", Feature(export, "ak-" + planId + "-0301-" + Handle(d.Tree)).Name.LocalName);
        var street = Feature(export, "ak-" + planId + "-0401-" + Handle(d.Street));
        // The street name is attached to the info block, so it targets the plan feature rather
        // than an area.
        Assert.Equal("#" + info, (string)street.Element(Plan + "target").Attribute(Xlink + "href"));
        Assert.Equal("Keskuskatu", street.Descendants(Plan + "TextValue").Single().Value);

        // The store's answer is kept, and its ids are written into the objects' XData.
        var answer = XDocument.Load(Path.Combine(ExportDirectory, "KaavatietomalliResponse.xml"));
        Assert.Contains("200 POST /v1/store", storeLog.ToString());
        var stored = Feature(answer, "ak-" + planId + "-001-" + Handle(d.Usage));
        var usageIds = XData(d.Usage);
        Assert.Equal((string)stored.Element(Plan + "objectIdentifier"), usageIds["objectIdentifier"]);
        // After sending, the store's objectIdentifier is written into XData, and gmlId is that
        // identifier prefixed with "id-".
        Assert.Equal("id-" + usageIds["objectIdentifier"], usageIds["gmlId"]);
        // In the store's answer, the target points at the centroid's new gmlId, not at the local
        // "ak-" id.
        Assert.Equal("#" + XData(d.Centroid)["gmlId"], (string)stored.Element(Plan + "target").Attribute(Xlink + "href"));
        Assert.Equal(PlanDatabase.AreaType.Block.ToString("d"), usageIds["areaType"]);
        var infoIds = XData(d.Info);
        Assert.Equal((string)Feature(answer, info).Element(Plan + "objectIdentifier"), infoIds["objectIdentifier"]);
        Assert.Equal((string)Feature(answer, "planner-Maija_Meikäläinen").Element(Plan + "objectIdentifier"), infoIds["plannerObjectIdentifier"]);
        Assert.True(XData(d.Tree).ContainsKey("objectIdentifier"));

        // Sent again, the plan keeps its identifiers.
        Assert.Contains("Export : True", Run("APKGEXPORT", "E", ""));
        // The second export reads the identifiers back from XData, so the new file carries the
        // same objectIdentifier.
        Assert.Equal(usageIds["objectIdentifier"], (string)Feature(XDocument.Load(ExportFile), "ak-" + planId + "-001-" + Handle(d.Usage)).Element(Plan + "objectIdentifier"));
        Assert.Equal(usageIds["objectIdentifier"], XData(d.Usage)["objectIdentifier"]);
    }

    [Fact]
    public void AnExportIsNotMadeWithoutABorderAndNotSentOnNo()
    {
        var d = DrawPlan();
        // Without a border the command stops before writing any file.
        EraseAll(new[] { d.Border });
        var output = Run("APKGEXPORT", "E");
        Assert.Contains("Ei kaava-alueen rajaa.", output);
        Assert.Contains("Export : False", output);
        Assert.False(File.Exists(ExportFile));

        // The border is drawn again with the same rectangle. The "e" answer then writes the file,
        // but no response file is made and no identifiers reach XData.
        Pline("K00260T__BL820", true, 0, 0, 200, 0, 200, 150, 0, 150);
        output = Run("APKGEXPORT", "E", "e");
        Assert.Contains("Tiedostoa ei lähetetty palveluun.", output);
        Assert.True(File.Exists(ExportFile));
        Assert.False(File.Exists(Path.Combine(ExportDirectory, "KaavatietomalliResponse.xml")));
        Assert.False(XData(d.Usage).ContainsKey("objectIdentifier"));
    }

    [Fact]
    public void AnExportedPlanIsImportedWithItsObjectsAndRegulations()
    {
        var d = DrawPlan();
        Assert.Contains("Export : True", Run("APKGEXPORT", "E", "e"));
        // Everything is erased, so whatever is in the drawing after the import comes from the
        // export file.
        EraseAll(Model());
        var output = Run("APKGIMPORT", "E", "");
        Assert.Contains("Luettiin tiedostosta 5 kohdetta.", output);
        Assert.Contains("Import : True", output);
        var drawn = Model().Select(id => Open<Autodesk.AutoCAD.DatabaseServices.Entity>(id)).ToList();
        var info = drawn.OfType<Autodesk.AutoCAD.DatabaseServices.BlockReference>().Single(b => b.Layer == "K00211TGL");
        Assert.Equal(1.0, info.ScaleFactors.X);
        var border = drawn.OfType<Autodesk.AutoCAD.DatabaseServices.MPolygon>().Single(p => p.Layer == "K00260T__BL820");
        // The border was drawn as a closed polyline but comes back as an MPolygon; its area is 200
        // × 150 = 30000.
        Assert.Equal(200 * 150, border.Area, 6);
        var area = drawn.OfType<Autodesk.AutoCAD.DatabaseServices.MPolygon>().Single(p => p.Layer == "K00268T__BL840");
        Assert.Equal("ak-k91-91-123-BL840-" + Handle(d.Area), XData(area.ObjectId)["gmlId"]);
        var usage = drawn.OfType<Autodesk.AutoCAD.DatabaseServices.DBText>().Single(t => t.Layer == "K00214T__A_001");
        Assert.Equal("AK", usage.TextString);
        // After import, the usage text points at the imported area polygon's own handle, as no
        // separate centroid point is drawn.
        Assert.Equal(Handle(area.ObjectId), XData(usage.ObjectId)["centroidHandle"]);
        Assert.Contains(drawn, e => e.Layer == "K01201T__A_0101" && e is Autodesk.AutoCAD.DatabaseServices.Polyline);
        Assert.Contains(drawn, e => e.Layer == "K01201T__A_0101" && (e as Autodesk.AutoCAD.DatabaseServices.DBText)?.TextString == "4 m");
        var street = drawn.OfType<Autodesk.AutoCAD.DatabaseServices.DBText>().Single(t => t.TextString == "Keskuskatu");
        Assert.Equal(Handle(info.ObjectId), XData(street.ObjectId)["centroidHandle"]);

        // When the second prompt is left unanswered, the output contains "Peruutus" instead of an
        // import.
        Assert.Contains("Peruutus", Run("APKGIMPORT", "E"));
    }

    [Fact]
    public void ATextShorterThanItsTemplateAndAnAreaWhoseCentroidIsGoneAreExported()
    {
        var d = DrawPlan();
        // The building line's template puts its value after a word that its text "4 m" lacks.
        var menu = MenuFile("ap");
        // The file is read and rewritten with Encoding.Default, which the session set to
        // Windows-1252, so its other characters keep their bytes.
        File.WriteAllText(menu, File.ReadAllText(menu, Encoding.Default).Replace("\"%s m\"", "\"Raja %s m\""), Encoding.Default);

        Assert.Contains("Export : True", Run("APKGEXPORT", "E", "e"));
        // "4 m" does not match "Raja %s m", so no numeric value is exported, yet the export still
        // succeeds.
        Assert.Empty(Feature(XDocument.Load(ExportFile), "ak-k91-91-123-0101-" + Handle(d.Line)).Descendants(Plan + "NumericValue"));

        // The area's centroid is no longer in the drawing: the area is left out.
        SetXData(d.Area, "centroidHandle", "FFFF0");
        // "FFFF0" is a handle not in the drawing. The export reports this, leaves the area out and
        // still returns True.
        var output = Run("APKGEXPORT", "E", "e");
        Assert.Contains("Alueviittauksen kohdetta ei ollut enää kuvassa.", output);
        Assert.Contains("Export : True", output);
        Assert.DoesNotContain("BL840-" + Handle(d.Area), File.ReadAllText(ExportFile));
    }
}
