using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;
using AreaPlanningDatabase;
using Autodesk.AutoCAD.DatabaseServices;
using TestSupport;
using Xunit;

/// <summary>The area-planning commands, typed in the host after NETLOAD AreaPlanningCommands.dll.</summary>
public class CommandsTests : KuntaGmlSession
{
    public CommandsTests()
    {
        ClearPlans();
        // Each session is a new host process: the plug-in's start-up runs again.
        typeof(AreaPlanningCommands.AreaPlanningDrawCommands).GetField("initialized", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, false);
        Assert.DoesNotContain("Cannot load", Run("NETLOAD " + Path.Combine(HostSession.BinDirectory, "AreaPlanningCommands.dll")));
    }

    private static string Attribute(ObjectId block) => Open<AttributeReference>(Open<BlockReference>(block).AttributeCollection.Cast<ObjectId>().First()).TextString;

    private static void SetLinkDescription(ObjectId block, string description)
    {
        using (var tr = block.Database.TransactionManager.StartTransaction())
        {
            var reference = (BlockReference)tr.GetObject(block, OpenMode.ForWrite);
            if (reference.Hyperlinks.Count > 0)
                reference.Hyperlinks[0].Description = description;
            else
                reference.Hyperlinks.Add(new HyperLink { Name = "https://kunta.example/b.pdf", Description = description });
            tr.Commit();
        }
    }

    [Fact]
    public void LoadedTheLinkTextFollowsTheLinkInOpenAndNewDrawings()
    {
        Assert.Contains("Dokumenttilinkki", Run("MILEREXApCreateDocumentLink", "https://kunta.example/a.pdf", "Selostus", "120,90"));
        var link = Model().Last();
        SetLinkDescription(link, "Kaavaselostus");
        Assert.Equal("Kaavaselostus", Attribute(link));

        // A drawing opened after loading is watched too; a 1599 block without a link is left alone.
        var file = Path.Combine(session.Home, "linkit.dwg");
        Run("SAVEAS", file, "OPEN", file);
        var opened = Model().Last();
        Assert.NotEqual(link.Database, opened.Database);
        SetLinkDescription(opened, "Kaavakartta");
        Assert.Equal("Kaavakartta", Attribute(opened));
        ObjectId unlinked;
        using (var tr = opened.Database.TransactionManager.StartTransaction())
        {
            var reference = (BlockReference)tr.GetObject(opened, OpenMode.ForRead);
            var copy = new BlockReference(reference.Position, reference.BlockTableRecord) { Layer = reference.Layer };
            var space = (BlockTableRecord)tr.GetObject(reference.OwnerId, OpenMode.ForWrite);
            unlinked = space.AppendEntity(copy);
            tr.AddNewlyCreatedDBObject(copy, true);
            var text = new AttributeReference { Tag = "KUVAUS", TextString = "Oma teksti" };
            copy.AttributeCollection.AppendAttribute(text);
            tr.AddNewlyCreatedDBObject(text, true);
            tr.Commit();
        }
        using (var tr = opened.Database.TransactionManager.StartTransaction())
        {
            ((BlockReference)tr.GetObject(unlinked, OpenMode.ForWrite)).Position = new Autodesk.AutoCAD.Geometry.Point3d(130, 90, 0);
            tr.Commit();
        }
        Assert.Equal("Oma teksti", Attribute(unlinked));
    }

    [Fact]
    public void RegulationsAreFetchedIntoTheMenuFilesAndNotOnCancel()
    {
        File.Delete(MenuFile("ap"));
        Answer(Press("Peruuta"));
        Run("MILEREXApGetRegulationsToTreemenu");
        Assert.False(File.Exists(MenuFile("ap")));

        Answer(LogOn(User, Password, Database), Library("Asemakaavamerkinnät"));
        Run("MILEREXApGetRegulationsToTreemenu");
        Assert.Contains("(MILEREXApGetRegulationSettings \"A_001\"", File.ReadAllText(MenuFile("ap"), Encoding.GetEncoding(1252)));
        Answer(LogOn(User, Password, Database), Library("Yleiskaavamerkinnät"));
        Run("MILEREXGpGetRegulationsToTreemenu");
        Assert.Contains("(MILEREXGpGetRegulationSettings \"Y_A\"", File.ReadAllText(MenuFile("gp"), Encoding.GetEncoding(1252)));
        Assert.Empty(messages);
    }

    private static TreeView Palette() => Application.OpenForms.Cast<Form>().Where(f => f.Visible && f.Text == "Määräykset ja käyttötarkoitukset")
        .Select(f => f.Controls[0].Controls[0].Controls[0]).OfType<TreeView>().FirstOrDefault();

    /// <summary>Chooses a menu item in the palette, as a click does: its macro is queued for the command line.</summary>
    private static void Choose(TreeView tree, string folder, string item) =>
        tree.SelectedNode = tree.Nodes.Cast<TreeNode>().Single(n => n.Text == folder).Nodes.Cast<TreeNode>().First(n => n.Text.StartsWith(item));

    [Fact]
    public void TheRegulationMenuOpensAsAPaletteWhoseItemsDrawTheirRegulations()
    {
        var menu = File.ReadAllBytes(MenuFile("ap"));
        File.Delete(MenuFile("ap"));
        Run("MILEREXApShowRegulationList");
        Assert.Null(Palette());

        File.WriteAllBytes(MenuFile("ap"), menu);
        Run("MILEREXApShowRegulationList");
        var tree = Palette();
        Assert.Equal(new[] { "Tietokanta : " + Database + ",  tunnus : kaavoittaja", "Aluerajat", "Käyttötarkoitukset", "Pikavalinnat", "Määräykset" },
            tree.Nodes.Cast<TreeNode>().Select(n => n.Text).Where(t => !t.StartsWith("Asemakaava")));
        Choose(tree, "Käyttötarkoitukset", "(AK)");
        Run("50,50");
        Choose(tree, "Määräykset", "(0101");
        Run("20,20", "80,20", "", "4");
        Choose(tree, "Määräykset", "(0301");
        Run("60,40");
        Choose(tree, "Aluerajat", "Korttelin raja");
        Run("10,10", "90,10", "90,70", "10,70", "10,10", "");
        var drawn = Model().Select(id => Open<Entity>(id)).ToList();
        // Texts are centred on their point: readers take it from the alignment point.
        var usage = (DBText)drawn.Single(e => e.Layer == "K00214T__A_001");
        Assert.Equal("AK", usage.TextString);
        Assert.Equal(new Autodesk.AutoCAD.Geometry.Point3d(50, 50, 0), usage.AlignmentPoint);
        Assert.Equal(2, ((Polyline)drawn.Single(e => e.Layer == "K01201T__A_0101" && e is Polyline)).NumberOfVertices);
        var lineText = (DBText)drawn.Single(e => e.Layer == "K01201T__A_0101" && e is DBText);
        Assert.Equal("4 m", lineText.TextString);
        Assert.Equal(new Autodesk.AutoCAD.Geometry.Point3d(50, 21.25, 0), lineText.AlignmentPoint);
        Assert.Equal("1301", ((BlockReference)drawn.Single(e => e.Layer == "K01301T__A_0301")).Name);
        Assert.True(((Polyline)drawn.Single(e => e.Layer == "K00268T__BL840")).Closed);

        // The drawn objects are the regulations that the menu file gives back.
        var plan = new PlanDatabase();
        plan.ReadDescriptionsFromRegulationFile();
        Assert.Equal("Asuinkerrostalojen korttelialue", PlanDatabase.GetRegulation("A_001").Description);
        Assert.Equal(Regulation.DBType.Symbol, PlanDatabase.GetRegulation("A_0301").Type);
    }

    [Fact]
    public void TheMenuFileIsSavedAndLoadedOrNotOnCancel()
    {
        var saved = Path.Combine(Path.GetTempPath().TrimEnd('/'), "asemakaava-" + System.Guid.NewGuid().ToString("N") + ".mn6");
        Answer(ChooseFile(saved));
        Assert.Contains("Tiedosto talletettu.", Run("MILEREXApSaveRegulationFile"));
        Assert.Equal(File.ReadAllBytes(MenuFile("ap")), File.ReadAllBytes(saved));
        File.WriteAllText(saved, "|windowTitle=Arkistosta\r\n");
        Answer(ChooseFile(saved));
        Assert.Contains("Tiedosto otettu käyttöön.", Run("MILEREXApLoadRegulationFile"));
        Assert.Equal("|windowTitle=Arkistosta\r\n", File.ReadAllText(MenuFile("ap")));
        File.Delete(saved);

        Answer(Press("Cancel"), Press("OK"), Press("Cancel"), Press("OK"));
        Run("MILEREXApSaveRegulationFile");
        Run("MILEREXApLoadRegulationFile");
        Assert.Equal(new[] { "Asetusten talletus: Määräysasetuksia ei talletettu.", "Asetusten haku: Määräysasetuksia ei ladattu." }, messages);
    }

    [Fact]
    public void ADocumentLinkIsMadeAndAttachedAndANonLinkIsNot()
    {
        var d = DrawPlan();
        Run("MILEREXApCreateDocumentLink", "https://kunta.example/91-123.pdf", "Kaavaselostus", "120,90");
        var link = Model().Last();
        Assert.Equal("K01599T__DL", Open<Entity>(link).Layer);
        Assert.Contains("Dokumenttilinkki liitetty kohteeseen " + Handle(d.Info), Run("MILEREXApAttachDocumentLink", Handle(link), Handle(d.Info)));
        Assert.Equal(Handle(d.Info), XData(link)["centroidHandle"]);

        Assert.Contains("Valittu kohde ei ole dokumenttilinkki.", Run("MILEREXApAttachDocumentLink", Handle(d.Usage)));
        Assert.Equal(Handle(d.Centroid), XData(d.Usage)["centroidHandle"]);
    }

    [Fact]
    public void ThePlanInfoBlockIsMadeOrNotOnCancel()
    {
        Answer(Info("91-123"));
        Run("MILEREXApEditAreaPlanInfo", "", "10,20");
        var block = Open<BlockReference>(Model().Single());
        Assert.Equal("K00211TGL", block.Layer);
        Assert.Equal("91-123", Open<AttributeReference>(block.AttributeCollection.Cast<ObjectId>().First(id => Open<AttributeReference>(id).Tag == "kaavatunnus")).TextString);

        Answer(Press("Peruuta"));
        Run("MILEREXGpEditAreaPlanInfo", "", "50,20");
        Assert.Single(Model());
    }

    [Fact]
    public void APlanDesignIsSavedAfterTheRegulationsAreRefreshed()
    {
        InfoBlock("91-123", 150, 100);
        Pline("K00260T__BL820", true, 0, 0, 200, 0, 200, 150, 0, 150);
        Text("K00214T__A_001", "AK", 50, 50);
        File.WriteAllText(MenuFile("ap"), "");
        Answer(LogOn(User, Password, Database), Press("OK"));
        Assert.Contains("Suunnitelma talletettu.", Run("MILEREXApSavePlanDesign"));
        Assert.Contains("A_001", File.ReadAllText(MenuFile("ap")));
        Assert.Equal(new object[] { "A_001", "AK" }, Rows("SELECT regcode, usagetext FROM npapusage").Single());
        Assert.Empty(messages);
    }

    [Fact]
    public void APlanIsPublishedAndNotWithTwoBorders()
    {
        var empty = Path.Combine(session.Home, "tyhja.dwg");
        Run("SAVEAS", empty);
        // A VID plan: its objects' regulations in their XData. No login saved: the command-line
        // version asks for it once, and with two borders it publishes nothing.
        InfoBlock("91-124", 150, 100);
        Pline("K00260T__BL820", true, 0, 0, 200, 0, 200, 150, 0, 150);
        SetXData(Pline("K00162TPL_AK", true, 10, 10, 90, 10, 90, 70, 10, 70), "regulation", "A_001");
        SetXData(Pline("K01201", false, 20, 20, 80, 20), "regulation", "A_0101");
        var second = Pline("K00260T__BL820", true, 300, 0, 400, 0, 400, 100, 300, 100);
        Microsoft.Win32.Registry.CurrentUser.OpenSubKey(KeyPath, true).DeleteValue("LoginUserName", false);
        Answer(LogOn(User, Password, Database), Press("OK"));
        Assert.Contains("Kuvassa useampi kuin yksi kaava-alueen raja.", Run("-MILEREXApPublishVidPlan"));
        Assert.Equal("Kaavan julkaisu: Kaavaa ei talletettu.", messages.Single());
        Assert.Empty(Rows("SELECT * FROM npapplanp"));

        // The connection stays open, so now it asks nothing.
        EraseAll(new[] { second });
        Run("-MILEREXApPublishVidPlan");
        Assert.Single(messages);
        Assert.Equal("91-124", Scalar("SELECT plancode FROM npapplanp"));
        Assert.Equal("A_001 AK", string.Join(" ", Rows("SELECT regcode, usagetext FROM npapboundaryp").Single()));

        // A plan published by picking its info block and border, in another drawing.
        ClearPlans();
        Run("OPEN", empty);
        var d = DrawPlan();
        Answer(LogOn(User, Password, Database), Press("OK"));
        Run("MILEREXApPublishPlan", Handle(d.Info), Handle(d.Border), "ALL", "");
        Assert.Equal("91-123", Scalar("SELECT plancode FROM npapplanp"));
        Assert.Single(messages);
    }

    [Fact]
    public void PlanInfoAreasAndLegendArePublished()
    {
        var d = DrawPlan();
        Answer(LogOn(User, Password, Database), Press("OK"));
        Run("MILEREXApPublishPlanInfo", Handle(d.Info), Handle(d.Border));
        Assert.Equal("91-123", Scalar("SELECT plancode FROM npapplanp"));

        ClearPlans();
        Answer(LogOn(User, Password, Database));
        Run("MILEREXApPublishPlanAreas", "ALL", "", "ALL", "");
        Assert.Equal("91-123", Scalar("SELECT plancode FROM npapplanp"));

        // The legend logs in with the saved user and its own password, which this database refuses.
        SaveLogin(User, Database);
        Answer(Press("OK"));
        Run("MILEREXApPublishPlanLegend");
        Assert.StartsWith("Kirjautuminen epäonnistui: ", messages.Single());

        // On a fresh login, its own account and database take it.
        Execute("DELETE FROM npaplegendp", "devorac");
        Text("K01900T__S_001", "Selitys", 320, 100);
        Microsoft.Win32.Registry.CurrentUser.OpenSubKey(KeyPath, true).DeleteValue("LoginUserName", false);
        Answer(LogOn("appub", "<password>", "devorac"), Press("OK"));
        Run("MILEREXApPublishPlanLegend", Handle(d.Info), Handle(d.Border), "ALL", "");
        Assert.Equal("Selitys", Rows("SELECT text FROM npaplegendp", "devorac").Single()[0]);
        Assert.Single(messages);
    }

    [Fact]
    public void PublishedAndSavedPlansAreListedAndDeleted()
    {
        var d = DrawPlan();
        Answer(LogOn(User, Password, Database), Press("OK"));
        Run("MILEREXApPublishPlanInfo", Handle(d.Info), Handle(d.Border));
        Answer(LogOn(User, Password, Database), f =>
        {
            var list = Field<ListBox>(f, "listBoxPlans");
            Assert.Equal("91-123, versio 1 : Keskusta 91-123", list.Items.Cast<string>().Single());
            list.SetSelected(0, true);
            Press("Poista valitut")(f);
            Press("Sulje")(f);
        });
        Run("MILEREXApManagePublishedPlans");
        Assert.Empty(Rows("SELECT * FROM npapplanp"));

        // The saved plans' list, with the login of the save.
        Answer(LogOn(User, Password, Database), Press("OK"));
        Run("MILEREXApSavePlanDesign");
        Answer(f =>
        {
            Assert.Equal("91-123, versio 1 : Keskusta 91-123", Field<ListBox>(f, "listBoxPlans").Items.Cast<string>().Single());
            Press("Sulje")(f);
        });
        Run("MILEREXApManageSavedPlans");
        Assert.Empty(messages);
    }

    [Fact]
    public void TheBaseMapIsPublishedListedAndDeleted()
    {
        Pline("M01211", false, 0, 0, 100, 0);
        Text("M03800", "Keskuskatu", 50, 2);
        // On a fresh login the command-line version logs in as its own account.
        Microsoft.Win32.Registry.CurrentUser.OpenSubKey(KeyPath, true).DeleteValue("LoginUserName", false);
        Answer(LogOn("mappub", "<password>", Database));
        Run("-MILEREXApPublishMap");
        Assert.Equal(2L, Scalar("SELECT (SELECT count(*) FROM npmjline) + (SELECT count(*) FROM npmjtext)"));

        Answer(LogOn(User, Password, Database), Press("OK"));
        Assert.Contains("Talletettavia karttakohteita ei löytynyt.", Run("MILEREXApPublishMap", ""));
        Assert.Equal("Kartan julkaisu: Karttaa ei talletettu.", messages.Single());

        // The connection stays open: the command-line version publishes all map objects.
        Run("-MILEREXApPublishMap");
        Assert.Equal(2L, Scalar("SELECT (SELECT count(*) FROM npmjline) + (SELECT count(*) FROM npmjtext)"));

        Answer(LogOn(User, Password, Database), f =>
        {
            var list = Field<ListBox>(f, "listBoxMaps");
            list.SetSelected(0, true);
            Press("Poista valitut")(f);
            Press("Sulje")(f);
        });
        Run("MILEREXApManagePublishedMaps");
        Assert.Empty(Rows("SELECT * FROM npmjmaps"));
    }

    [Fact]
    public void OneGeometryIsUpdatedAndNotWithoutATable()
    {
        var area = Pline("M03211", true, 10, 10, 30, 10, 30, 20, 10, 20);
        Execute("INSERT INTO npmjarea (batchid, mapid) VALUES ('kartta.dwg', 'kartta.dwg_0')");
        Answer(LogOn(User, Password, Database), Press("OK"));
        Run("MILEREXApUpdateGeometry", "NPMJAREA", "GEOMETRY", "MAPID", "kartta.dwg_0", Handle(area));
        Assert.Equal("(2003,3067,,\"{1,1003,1}\",\"{10,10,30,10,30,20,10,20,10,10}\")", Scalar("SELECT geometry::text FROM npmjarea"));

        Answer(LogOn(User, Password, Database));
        Assert.Contains("Geometriaa ei päivitetty.", Run("MILEREXApUpdateGeometry", ""));
    }

    [Fact]
    public void AGeneralPlanIsExportedToKuntaGmlAndImported()
    {
        Answer(LogOn(User, Password, Database), Library("Yleiskaavamerkinnät"));
        Run("MILEREXGpGetRegulationsToTreemenu");
        DrawPlan();
        Assert.Contains("Kirjoitettiin 6 kohdetta.", Run("MILEREXGeneralPlanKuntaGmlExport"));
        var file = Path.Combine(ExportDirectory, "KuntaGmlExport.xml");
        File.Delete(file);
        Assert.Contains("Tiedosto kirjoitettu.", Run("-MILEREXGeneralPlanKuntaGmlExport"));
        EraseAll(Model());
        Assert.Contains("Luettiin tiedostosta 6 kohdetta.", Run("MILEREXGeneralPlanKuntaGmlImport", file));
        Assert.Contains(Model(), id => (Open<Entity>(id) as DBText)?.TextString == "AK");
        Assert.Empty(messages);

        File.WriteAllText(file, "<ei kuntagml");
        Answer(Press("OK"));
        Run("MILEREXGeneralPlanKuntaGmlImport", file);
        Assert.Equal("Virhe: KuntaGML-tiedoston luku ei onnistunut.", messages.Single());
        // The area plan's KuntaGML commands do nothing.
        int count = Model().Count;
        Assert.DoesNotContain("Unknown", Run("MILEREXAreaPlanKuntaGmlExport", "MILEREXAreaPlanKuntaGmlImport"));
        Assert.Equal(count, Model().Count);
    }

    [Fact]
    public void ThePlanIsExportedWithItsGeneratedAreasWhichAreErasedAfter()
    {
        var d = DrawPlan();
        EraseAll(new[] { d.Area, d.Centroid });
        var border = Pline("K00262T__BL890", true, 10, 10, 90, 10, 90, 70, 10, 70);
        foreach (var id in new[] { d.Usage, d.Line, d.Tree })
            Attach(id, border, PlanDatabase.AreaType.Site);
        int count = Model().Count;
        Run("MILEREXApNationalSchemaExport", "k");
        var export = XDocument.Load(ExportFile);
        var area = export.Root.Elements(Plan + "featureMember").Elements().Single(f => ((string)f.Element(Plan + "producerSpecificIdentifier")).Contains("-BL890-"));
        Assert.Equal("PlanObject", area.Name.LocalName);
        var usage = Feature(export, "ak-k91-91-123-001-" + Handle(d.Usage));
        Assert.Equal("#" + (string)area.Attribute(Gml + "id"), (string)usage.Element(Plan + "target").Attribute(Xlink + "href"));
        Assert.Equal(count, Model().Count);
        var areaId = XData(border)["objectIdentifier"];

        // Sent again, the area keeps its identifier.
        Run("MILEREXApNationalSchemaExport", "k");
        Assert.Equal(areaId, (string)XDocument.Load(ExportFile).Root.Elements(Plan + "featureMember").Elements()
            .Single(f => ((string)f.Element(Plan + "producerSpecificIdentifier")).Contains("-BL890-")).Element(Plan + "objectIdentifier"));

        // Without a border the export is not made; the batch command exports without generating.
        EraseAll(new[] { d.Border });
        Answer(Press("OK"));
        Assert.Contains("Ei kaava-alueen rajaa.", Run("MILEREXApNationalSchemaExport"));
        Assert.Equal("Virhe: Kaavatietomallitiedoston vienti ei onnistunut.", messages.Single());
        Assert.Equal(count - 1, Model().Count);
        Pline("K00260T__BL820", true, 0, 0, 200, 0, 200, 150, 0, 150);
        File.Delete(ExportFile);
        Assert.Contains("Tiedostoa ei lähetetty palveluun.", Run("-MILEREXApNationalSchemaExport", "e"));
        Assert.DoesNotContain(XDocument.Load(ExportFile).Descendants(Plan + "producerSpecificIdentifier"), e => e.Value.Contains("-BL890-"));
    }

    [Fact]
    public void AnExportedPlanIsImported()
    {
        DrawPlan();
        Run("MILEREXApNationalSchemaExport", "e");
        EraseAll(Model());
        Assert.Contains("Luettiin tiedostosta 5 kohdetta.", Run("MILEREXApNationalSchemaImport", ""));
        Assert.Contains(Model(), id => Open<Entity>(id).Layer == "K00260T__BL820");
        Assert.Contains(Model(), id => (Open<Entity>(id) as DBText)?.TextString == "Keskuskatu");

        // Cancel at the file prompt reads nothing.
        int count = Model().Count;
        Answer(Press("OK"));
        Assert.Contains("Peruutus", Run("MILEREXGpNationalSchemaImport"));
        Assert.Equal(count, Model().Count);
    }

    [Fact]
    public void TheServiceCheckLogsTheRefusalOfAnUnknownAccount()
    {
        // The check goes on after the command has returned, as the host's messages are handled.
        int start = session.Output.ToString().Length;
        Run("VNNPAPTEST");
        for (int i = 0; i < 200 && !session.Output.ToString().Substring(start).Contains("Exception"); i++)
        {
            Application.DoEvents();
            System.Threading.Thread.Sleep(50);
        }
        Assert.Contains("StatusCodeException: (401) Unauthorized", session.Output.ToString().Substring(start));
    }
}
