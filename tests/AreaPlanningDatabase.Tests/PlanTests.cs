/*
 * Drives the plan commands end to end: the info dialog creates an attributed block on K00211TGL,
 * APDBSAVEPLAN writes the drawn plan to the npap working tables, and the publish commands fill the
 * published tables from the info block, the boundary and the objects inside it. A regulation code
 * comes from the layer name after T__, or from a regulation XData entry when the layer carries
 * none, and an unknown code yields a null regulation name. Each fact queues its dialog answers
 * with Answer before Run and then reads the rows back, while the shared messages list collects the
 * reported errors.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Xunit;

/// <summary>The plan info block, saving and publishing plans, plan lists.</summary>
public class PlanTests : PlanningSession
{
    /// <summary>
    /// xUnit creates a new instance for each fact, so every test starts after ClearPlans.
    /// </summary>
    public PlanTests()
    {
        ClearPlans();
    }

    /// <summary>
    /// Maps each attribute tag of the block reference to its text; if a tag repeats, the last value
    /// wins.
    /// </summary>
    private static Dictionary<string, string> Attributes(ObjectId block)
    {
        var values = new Dictionary<string, string>();
        foreach (ObjectId id in Open<BlockReference>(block).AttributeCollection)
        {
            var attribute = Open<AttributeReference>(id);
            values[attribute.Tag] = attribute.TextString;
        }
        return values;
    }

    /// <summary>The objects of a small plan: borders, a regulation line with its text, a usage text, a street name, a tree symbol.</summary>
    /// <returns>The plan's boundary.</returns>
    private static ObjectId DrawPlan()
    {
        // This closed outer border is returned so that its handle can be passed to the publish
        // commands as the plan boundary.
        var boundary = Pline("K00260T__BL820", true, 0, 0, 200, 0, 200, 150, 0, 150);
        Pline("K00260T__BL840", false, 10, 10, 90, 10);
        Pline("K00298T__BP_AK", true, 10, 10, 90, 10, 90, 70, 10, 70);
        Pline("K01201T__A_0101", false, 20, 20, 80, 20);
        Text("K01201T__A_0101", "4 m", 50, 22);
        Text("K00214T__A_001", "AK", 50, 50);
        Text("K01401T__A_0401", "Keskuskatu", 100, 100);
        Symbol("K01301T__A_0301", "puu", 60, 40);
        return boundary;
    }

    [Fact]
    public void ANewInfoBlockGetsTheDialogsValuesAsAttributesAndXData()
    {
        // The per-user commune number joins the kaavatunnus in the plan id: k + 91 + - + 91-123
        // gives k91-91-123.
        using (var key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(KeyPath))
            key.SetValue("ApCommuneNr", "91");
        Answer(Info("91-123"));
        // The prompt answers are E, an empty answer and the insertion point 10,20.
        var output = Run("APDBPLANINFO", "E", "", "10,20");
        Assert.Contains("EditPlanInfo : True", output);
        Assert.Contains("PlanId : k91-91-123", output);
        Assert.Contains("XData legalityStatus : -1", output);
        var block = Open<BlockReference>(Model().Single());
        Assert.Equal("K00211TGL", block.Layer);
        Assert.Equal("Kaavan infosymboli", block.Hyperlinks[0].Description);
        var attributes = Attributes(block.ObjectId);
        Assert.Equal(21, attributes.Count);
        Assert.Equal("91-123", attributes["kaavatunnus"]);
        Assert.Equal("Maija Meikäläinen", attributes["kaavanlaatija"]);
        Assert.Equal("3", attributes["kaavanvaihe"]);
        Assert.Equal("1.2.2024", attributes["vireilletulopvm"]);
        Assert.Equal("0", AreaPlanningDatabase.DwgSelection.GetXData(block)["undergroundStatus"]);

        // Cancelling the dialog returns False and adds no second block.
        Answer(Press("Peruuta"));
        Assert.Contains("EditPlanInfo : False", Run("APDBPLANINFO", "E", "", "50,20"));
        Assert.Single(Model());
    }

    [Fact]
    public void APlanDesignIsSavedToTheWorkingTables()
    {
        WriteRegulations();
        InfoBlock("91-123", 150, 100);
        DrawPlan();
        Answer(LogOn(User, Password, Database), Press("OK"));
        var output = Run("APDBSAVEPLAN");
        Assert.Contains("Suunnitelma talletettu.", output);
        Assert.Contains("SavePlanDesign : True", output);
        var plan = Rows("SELECT planid, plancode, planversion, planname, planlang, plantypeid, communenumber FROM npapplan").Single();
        // Skip(1) on both sides leaves the generated planid out of the comparison.
        Assert.Equal(new object[] { 9100001L, "91-123", "1", "Keskusta 91-123", "fi-FI", "0", "91" }.Skip(1), plan.Skip(1));
        // bordertype is the number after BL in the layer name, 820 or 840; ORDER BY 1 sorts the
        // concatenated text, and the closed border gets its first point appended.
        Assert.Equal(new[] { "820 (2002,3067,,\"{1,2,1}\",\"{0,0,200,0,200,150,0,150,0,0}\")", "840 (2002,3067,,\"{1,2,1}\",\"{10,10,90,10}\")" },
            Rows("SELECT bordertype || ' ' || bordergeometry FROM npapborder ORDER BY 1").Select(r => r[0]));
        // The code is the layer suffix after T__, so K01201T__A_0101 gives A_0101; the text on the
        // same layer becomes that line's linetext.
        Assert.Equal(new object[] { "A_0101", "4 m" }, Rows("SELECT regcode, linetext FROM npapline").Single());
        Assert.Equal(new object[] { "A_001", "AK" }, Rows("SELECT regcode, usagetext FROM npapusage").Single());
        Assert.Equal(new object[] { "A_0401", "Keskuskatu" }, Rows("SELECT regcode, text FROM npaptext").Single());
        Assert.Equal(new object[] { "A_0301", 1m }, Rows("SELECT regcode, symbolscale FROM npapsymbol").Single());
    }

    [Fact]
    public void APlanWithoutKaavatunnusIsNotSaved()
    {
        WriteRegulations();
        // With an empty kaavatunnus, the save reports the required-field message and no plan row
        // is written.
        InfoBlock("", 150, 100);
        DrawPlan();
        Answer(LogOn(User, Password, Database), Press("OK"));
        var output = Run("APDBSAVEPLAN");
        Assert.Contains("Kaavatunnus pakollinen.", output);
        Assert.Contains("SavePlanDesign : False", output);
        Assert.Empty(Rows("SELECT * FROM npapplan"));
    }

    [Fact]
    public void APlanIsPublishedWithItsBoundaryAndObjects()
    {
        WriteRegulations();
        var info = InfoBlock("91-123", 150, 100);
        var boundary = DrawPlan();
        Answer(LogOn(User, Password, Database), Press("OK"));
        // The prompt answers are E, E, the info block and boundary handles, then ALL and an empty
        // answer.
        var output = Run("APDBPUBLISHPLAN", "E", "E", Handle(info), Handle(boundary), "ALL", "");
        Assert.Contains("PublishPlanDesign : True", output);
        // The info block's insertion point becomes infoposition, and the closed boundary becomes a
        // polygon with element info 1,1003,1.
        Assert.Equal("91-123 1 Keskusta 91-123 suomi Kaavaehdotus asemakaava (150,100,) (2003,3067,,\"{1,1003,1}\",\"{0,0,200,0,200,150,0,150,0,0}\")",
            Published("npapplanp", "plancode, planversion, planname, planlang, planphase, plantype, infoposition::text, planboundary::text"));
        // Only the 840 border reaches npapborderp, because the 820 border is the plan boundary;
        // borderpid is the plan id plus _0.
        Assert.Equal(Scalar("SELECT planid FROM npapplanp") + "_0 840 Korttelin raja", Published("npapborderp", "borderpid, bordertype, bordername"));
        // The BP_AK rectangle carries the usage text AK, which lies inside it at 50,50.
        Assert.Equal("BP_AK Asuinkerrostalojen korttelialueen rajaus AK (2003,3067,,\"{1,1003,1}\",\"{10,10,90,10,90,70,10,70,10,10}\")",
            Published("npapboundaryp", "regcode, regname, usagetext, pggeometry::text"));
        Assert.Equal("A_0101 Rakennusalan raja\\nja sen etäisyys tontin rajasta", Published("npaplinep", "regcode, regname"));
        Assert.Equal("A_001 AK 3.5", Published("npapusagep", "regcode, usagetext, usagetextsize"));
        // Both free texts, the line's 4 m and the street name, get size 3.5 in npaptextp; the
        // usage text AK is not among them.
        Assert.Equal("4 m 3.5 LEFT BASELINE Standard | Keskuskatu 3.5 LEFT BASELINE Standard", Published("npaptextp", "text, textsize, texthorjust, textverjust, textstyle"));
        // The tree symbol is published as a ring one unit around 60,40 in npapsymbolline, and
        // npapsymbolp stays empty.
        Assert.Equal("A_0301 (2002,3067,,\"{1,2,2}\",\"{61,40,60,41,59,40,60,39,61,40}\")", Published("npapsymbolline", "regcode, linegeometry::text"));
        Assert.Empty(Rows("SELECT * FROM npapsymbolp"));
        Assert.Empty(messages);
    }

    [Fact]
    public void AnObjectWithoutARegulationInTheMenuFileIsPublishedWithoutARegulationName()
    {
        WriteRegulations();
        var info = InfoBlock("91-123", 150, 100);
        var boundary = DrawPlan();
        Pline("K01201T__A_9999", false, 20, 30, 80, 30);
        Answer(LogOn(User, Password, Database), Press("OK"));
        var output = Run("APDBPUBLISHPLAN", "E", "E", Handle(info), Handle(boundary), "ALL", "");
        Assert.Contains("PublishPlanDesign : True", output);
        Assert.Empty(messages);
        // The A_9999 line is still published; its unknown code gives a null regname and no
        // message.
        Assert.Contains(Rows("SELECT regcode, regname FROM npaplinep"), r => (string)r[0] == "A_9999" && r[1] is System.DBNull);
    }

    [Fact]
    public void AVidPlanIsPublishedByTheRegulationCodesOfItsObjects()
    {
        WriteRegulations();
        InfoBlock("91-124", 150, 100);
        Pline("K00260T__BL820", true, 0, 0, 200, 0, 200, 150, 0, 150);
        Pline("K00162", false, 10, 10, 90, 10);
        var usage = Pline("K00162TPL_AK", true, 10, 10, 90, 10, 90, 70, 10, 70);
        var line = Pline("K01201", false, 20, 20, 80, 20);
        // These layers have no code after T__, so the regulations are attached as regulation XData
        // entries in one transaction.
        using (var tr = usage.Database.TransactionManager.StartTransaction())
        {
            AreaPlanningDatabase.DwgSelection.SetXData(tr, new Dictionary<string, string> { { "regulation", "A_001" } }, usage);
            AreaPlanningDatabase.DwgSelection.SetXData(tr, new Dictionary<string, string> { { "regulation", "A_0101" } }, line);
            tr.Commit();
        }
        Answer(LogOn(User, Password, Database));
        // The K answers pass no handles, yet the plan is still published, with the code 91-124
        // taken from the info block.
        Assert.Contains("PublishPlanDesign : True", Run("APDBPUBLISHPLAN", "K", "K"));
        Assert.Equal("91-124", Scalar("SELECT plancode FROM npapplanp"));
        // The K00162 line is published as border type 840.
        Assert.Equal("840 Korttelin raja", Published("npapborderp", "bordertype, bordername"));
        Assert.Equal("A_001 AK", Published("npapboundaryp", "regcode, usagetext"));
        Assert.Equal("A_0101", Published("npaplinep", "regcode"));
        Assert.Empty(messages);
    }

    [Fact]
    public void PlanInfoAloneIsPublished()
    {
        var info = InfoBlock("91-125", 150, 100);
        var boundary = DrawPlan();
        Answer(LogOn(User, Password, Database), Press("OK"));
        Assert.Contains("PublishPlanInfo : True", Run("APDBPUBLISHINFO", Handle(info), Handle(boundary)));
        Assert.Equal("91-125 (2003,3067,,\"{1,1003,1}\",\"{0,0,200,0,200,150,0,150,0,0}\")", Published("npapplanp", "plancode, planboundary::text"));
    }

    [Fact]
    public void PlanAreasArePublishedEachWithTheOneInfoBlockInside()
    {
        // 91-201 lies in the first area, while 91-202 and 91-203 both lie in the second.
        InfoBlock("91-201", 50, 50);
        InfoBlock("91-202", 250, 50);
        InfoBlock("91-203", 260, 60);
        Pline("K00260T__BL820", true, 0, 0, 100, 0, 100, 100, 0, 100);
        Pline("K00267T__BL820", true, 200, 0, 300, 0, 300, 100, 200, 100);
        Answer(LogOn(User, Password, Database));
        var output = Run("APDBPUBLISHAREAS", "ALL", "", "ALL", "");
        Assert.Contains("PublishPlanAreas : True", output);
        // The second area, named by its first vertex (200,0), is skipped with both codes listed,
        // so only 91-201 gets a row.
        Assert.Contains("Kaava-alueen sisältä löytyi useita infoblokkeja, ei talleteta : (200,0) '91-202' '91-203'", output);
        Assert.Equal("91-201 (2003,3067,,\"{1,1003,1}\",\"{0,0,100,0,100,100,0,100,0,0}\")", Published("npapplanp", "plancode, planboundary::text"));
    }

    [Fact]
    public void ALegendIsPublishedFromItsUpperLeftCorner()
    {
        WriteRegulations();
        Run("APDBREADREGULATIONS", "", "");
        var info = InfoBlock("91-126", 150, 100);
        var boundary = DrawPlan();
        // Legend coordinates are taken relative to the box's upper-left corner 300,100: the box
        // becomes 0,0 10,0 10,-5 0,-5, and the text at 312,96 becomes 12,-4.
        Pline("K01900T__S_001", true, 300, 100, 310, 100, 310, 95, 300, 95);
        Text("K01900T__S_001", "AK", 312, 96);
        // The \P break splits the MText into two numbered rows, both at x 20 relative to the
        // corner.
        Add(new MText { Layer = "K01900T__S_001", Location = new Point3d(320, 100, 0), Contents = "Asuinkerrostalojen\\Pkorttelialue" });
        Answer(LogOn(User, Password, Database), Press("OK"));
        Assert.Contains("PublishPlanLegend : True", Run("APDBPUBLISHLEGEND", Handle(info), Handle(boundary), "ALL", ""));
        // The polyline row has empty text, hence the double space before S_001.
        Assert.Equal("AK S_001 (2001,3067,\"(12,-4,)\",,) |  S_001 (2002,3067,,\"{1,2,1}\",\"{0,0,10,0,10,-5,0,-5,0,0}\")",
            Published("npaplegendp", "text, regcode, geometry::text"));
        Assert.Equal("1 Asuinkerrostalojen (20,-2.5,) | 2 korttelialue (20,-6.6666666666666714,)", Published("npaplegendtp", "rownr, text, textpt::text"));
    }

    [Fact]
    public void ChosenPlansAreDeletedFromTheList()
    {
        var info = InfoBlock("91-127", 150, 100);
        var boundary = DrawPlan();
        // Before any logon the list asks for one.
        Answer(LogOn(User, Password, Database), Press("Sulje"));
        // No plan has been published yet, so the listing contains no versio entry.
        Assert.DoesNotContain("versio", Run("APDBPLANS", "K"));
        Answer(Press("OK"));
        Run("APDBPUBLISHINFO", Handle(info), Handle(boundary));
        var planId = Scalar("SELECT planid FROM npapplanp");
        Answer(f =>
        {
            var list = Field<System.Windows.Forms.ListBox>(f, "listBoxPlans");
            // Each entry reads code, versio version : name.
            Assert.Equal("91-127, versio 1 : Keskusta 91-127", list.Items.Cast<string>().Single());
            list.SetSelected(0, true);
            Press("Poista valitut")(f);
            Assert.Empty(list.Items);
            Press("Sulje")(f);
        });
        // The command output still names the plan with its planid, but the published table is
        // empty afterwards.
        Assert.Contains(planId + " : 91-127, versio 1 : Keskusta 91-127", Run("APDBPLANS", "K"));
        Assert.Empty(Rows("SELECT * FROM npapplanp"));
        Assert.Empty(messages);
    }
}
