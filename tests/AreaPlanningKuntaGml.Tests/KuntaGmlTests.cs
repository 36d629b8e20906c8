/*
 * Exercises the plan exchange commands end to end. Each test draws a plan through the session
 * base, runs commands by name with their prompt answers, and then checks two things: the command's
 * output text, and what the command left behind. That is either the exported XML read back with
 * LINQ to XML, or the entities in model space. The import test reuses the export route: it
 * exports, erases the model and reads the same file back, so both commands meet at one file name
 * under the export directory.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Xunit;

/// <summary>KuntaGML export and import, and document links.</summary>
public class KuntaGmlTests : KuntaGmlSession
{
    /// <summary>
    /// The namespace that qualifies the child elements of each exported feature. The gml:id
    /// attribute sits in the separate GML namespace instead.
    /// </summary>
    private static readonly XNamespace Ykaava = "http://www.kuntatietopalvelu.fi/gml/yleiskaava";
    /// <summary>
    /// This is recomputed on every use, so it follows whatever ExportDirectory returns at that
    /// moment.
    /// </summary>
    private static string KuntaGmlFile => Path.Combine(ExportDirectory, "KuntaGmlExport.xml");

    [Fact]
    public void ThePlansObjectsAreExportedToKuntaGmlAFeatureEach()
    {
        // The returned value carries the drawn objects; its Usage and Info members are used for
        // handles further on.
        var d = DrawPlan();
        var output = Run("APKGKUNTAGMLEXPORT", "E");
        // The count in the message must match the five features checked below.
        Assert.Contains("Kirjoitettiin 5 kohdetta.", output);
        Assert.Contains("Export : True", output);
        var features = XDocument.Load(KuntaGmlFile).Root.Element(XNamespace.Get("http://www.opengis.net/gml") + "featureMembers").Elements().ToList();
        // Names are sorted before comparing, so the order of features in the file does not matter;
        // the file holds one area, three points and one line.
        Assert.Equal(new[] { "YleiskaavaAlue", "YleiskaavaPiste", "YleiskaavaPiste", "YleiskaavaPiste", "YleiskaavaViiva" },
            features.Select(f => f.Name.LocalName).OrderBy(n => n));
        // Single fails if no feature, or more than one, carries the AK marking, so that marking
        // must be exported exactly once.
        var usage = features.Single(f => (string)f.Element(Ykaava + "kaavamerkinta") == "AK");
        Assert.Equal("AK", (string)usage.Element(Ykaava + "kaavamerkintakoodi"));
        Assert.Equal("Asuinkerrostalojen korttelialue", (string)usage.Element(Ykaava + "merkintaaKoskevaMaarays"));
        // The id joins the feature type and the drawing object's handle, so each feature can be
        // traced back to its entity; the usage object is exported as a point feature.
        Assert.Equal("YleiskaavaPiste-" + Handle(d.Usage), (string)usage.Attribute(XNamespace.Get("http://www.opengis.net/gml") + "id"));

        // Once every entity on this layer is gone, the same export reports False, so this export's
        // success depends on something being on that layer.
        EraseAll(Model().Where(id => Open<Entity>(id).Layer == "K00211TGL"));
        Assert.Contains("Export : False", Run("APKGKUNTAGMLEXPORT", "E"));
    }

    [Fact]
    public void AKuntaGmlFileIsImportedOnItsCodesLayersWithMarkings()
    {
        DrawPlan();
        Assert.Contains("Export : True", Run("APKGKUNTAGMLEXPORT", "E"));
        // With the model emptied, every entity found afterwards can only have come from the
        // import.
        EraseAll(Model());
        // The file path is passed as a further prompt answer after the mode answer.
        var output = Run("APKGKUNTAGMLIMPORT", "E", KuntaGmlFile);
        Assert.Contains("Luettiin tiedostosta 5 kohdetta.", output);
        var drawn = Model().Select(id => Open<Entity>(id)).ToList();
        Assert.Contains(drawn, e => e is Polyline && e.Layer == "K01201T__A_0101");
        Assert.Contains(drawn, e => e is DBText t && t.TextString == "4 m" && e.Layer == "K01201T__A_0101");
        Assert.Contains(drawn, e => e is DBText t && t.TextString == "AK" && e.Layer == "K00214T__A_001");
        // The area comes back as an MPolygon, while the line's geometry comes back as a Polyline
        // on its code layer.
        Assert.Contains(drawn, e => e is MPolygon);

        var broken = Path.Combine(ExportDirectory, "rikki.xml");
        // An unclosed tag makes the file malformed XML; the import reports the path and a False
        // result rather than failing the test run.
        File.WriteAllText(broken, "<ei kuntagml");
        output = Run("APKGKUNTAGMLIMPORT", "E", broken);
        Assert.Contains("Tiedoston " + broken + " luku ei onnistunut", output);
        Assert.Contains("Import : False", output);
    }

    [Fact]
    public void ADocumentLinkIsMadeTiedToThePlanAndExportedWithIt()
    {
        var d = DrawPlan();
        // The arguments answer the prompts in order: the address, the text shown on the link, and
        // a position.
        var output = Run("APKGCREATELINK", "https://kunta.example/kaavat/91-123.pdf", "Kaavaselostus ja liitteet", "120,90");
        // This takes the most recently added entity as the new link, which relies on model
        // enumeration ending with it.
        var link = Model().Last();
        Assert.Contains("Dokumenttilinkki " + Handle(link) + " lisätty.", output);
        var block = Open<BlockReference>(link);
        Assert.Equal("K01599T__DL", block.Layer);
        Assert.Equal("https://kunta.example/kaavat/91-123.pdf", block.Hyperlinks[0].Name);
        // The link block carries exactly one attribute, which holds the description text.
        Assert.Equal("Kaavaselostus ja liitteet", Open<AttributeReference>(block.AttributeCollection.Cast<ObjectId>().Single()).TextString);

        Run("APKGATTACHLINK", Handle(link), Handle(d.Info));
        // Attaching stores the target's handle under the centroidHandle key of the link's extended
        // data.
        Assert.Equal(Handle(d.Info), XData(link)["centroidHandle"]);
        Assert.Contains("Export : True", Run("APKGEXPORT", "E", "e"));
        var document = XDocument.Load(ExportFile).Descendants(Plan + "DocumentLink").Single();
        // The DocumentLink must sit two levels below SpatialPlan, not directly under it.
        Assert.Equal("SpatialPlan", document.Parent.Parent.Name.LocalName);
        Assert.Equal("https://kunta.example/kaavat/91-123.pdf", (string)document.Element(Plan + "url"));

        // A link that is no web address is not exported.
        Run("APKGCREATELINK", @"\\palvelin\kaavat\91-123.pdf", "Kaavakartta", "130,90");
        Run("APKGATTACHLINK", Handle(Model().Last()), Handle(d.Info));
        Assert.Contains("Export : True", Run("APKGEXPORT", "E", "e"));
        // Both links are now attached to the same object, yet exactly one DocumentLink is written.
        Assert.Single(XDocument.Load(ExportFile).Descendants(Plan + "DocumentLink"));
    }
}
