/*
 * Publishes a drawn base map with -APDBPUBLISHMAP, checks the rows each map table gets, deletes a
 * published map through the APDBMAPS dialog, and writes one polyline's geometry with
 * APDBUPDATEGEOMETRY. Each fact draws objects, queues dialog answers with Answer, runs a command
 * and reads the tables back through Published, Rows and Scalar. Geometry is compared in its text
 * form, a tuple of type, 3067, point, element info and ordinates.
 */
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Xunit;

/// <summary>The base map: publishing it by layer mapping, the list of published maps, one geometry at a time.</summary>
public class MapTests : PlanningSession
{
    /// <summary>
    /// xUnit builds a new instance for each fact, so ClearPlans runs before every one of them.
    /// </summary>
    public MapTests()
    {
        ClearPlans();
    }

    /// <summary>Map objects on the layers of MapPublishLayerMappings.swp, and an info block that is no map object.</summary>
    private static void DrawMap()
    {
        Pline("M01211", false, 0, 0, 100, 0);
        Pline("LUISKA_VIIVAT", false, 0, 5, 100, 5);
        Pline("M03211", true, 10, 10, 30, 10, 30, 20, 10, 20);
        Text("M03800", "Keskuskatu", 50, 2);
        Symbol("M04500", "puu", 70, 30);
        // Drawn on the info-block layer; no published table gets a row for it, so npmjline holds
        // only the first two lines.
        Pline("K00211TGL", false, 0, 0, 5, 5);
    }

    [Fact]
    public void TheBaseMapIsPublishedUnderTheDrawingsNameListedAndDeleted()
    {
        DrawMap();
        Answer(LogOn(User, Password, Database));
        Assert.Contains("PublishMap : True", Run("-APDBPUBLISHMAP"));
        // Rows are numbered from _0 under the drawing name within each table: the two lines become
        // Drawing1.dwg_0 and _1, while the area, text and symbol tables each start again at _0.
        Assert.Equal("Drawing1.dwg_0 12111 M01211 Ajotien reuna (2002,3067,,\"{1,2,1}\",\"{0,0,100,0}\") | Drawing1.dwg_1 12111 LUISKA_VIIVAT  (2002,3067,,\"{1,2,1}\",\"{0,5,100,5}\")",
            Published("npmjline", "mapid, luokka, acadlayer, acadinfo, geometry::text"));
        // The closed rectangle is stored with its first point repeated at the end, ten ordinates
        // from four vertices, and with the line element info 1,2,1.
        Assert.Equal("Drawing1.dwg_0 32111 Rakennus (2002,3067,,\"{1,2,1}\",\"{10,10,30,10,30,20,10,20,10,10}\")", Published("npmjarea", "mapid, luokka, acadinfo, geometry::text"));
        Assert.Equal("Drawing1.dwg_0 Keskuskatu 3.5 LEFT BASELINE Kadunnimi (2001,3067,\"(50,2,)\",,)", Published("npmjtext", "mapid, teksti, textsize, texthorjust, textverjust, acadinfo, geometry::text"));
        // The symbol at 70,30 becomes a closed ring through the four points one unit away from it,
        // with element info 1,2,2.
        Assert.Equal("Drawing1.dwg_0 Puu (2002,3067,,\"{1,2,2}\",\"{71,30,70,31,69,30,70,29,71,30}\")", Published("npmjsymbol", "mapid, acadinfo, geometry::text"));
        Assert.Equal("Drawing1.dwg", Scalar("SELECT batchid FROM npmjmaps"));

        Answer(f =>
        {
            var list = Field<System.Windows.Forms.ListBox>(f, "listBoxMaps");
            list.SetSelected(0, true);
            Press("Poista valitut")(f);
            Assert.Empty(list.Items);
            Press("Sulje")(f);
        });
        Assert.Contains("Drawing1.dwg : Drawing1.dwg, päivitetty ", Run("APDBMAPS"));
        // The null columns pad npmjmaps to npmjline's column count, so one UNION ALL shows that
        // both tables are empty.
        Assert.Empty(Rows("SELECT * FROM npmjline UNION ALL SELECT batchid, null, null, null, null, null FROM npmjmaps"));
    }

    [Fact]
    public void WithoutItsLayerMappingsTheBaseMapIsNotPublishedAndTheOldRowsStay()
    {
        DrawMap();
        Answer(LogOn(User, Password, Database));
        Assert.Contains("PublishMap : True", Run("-APDBPUBLISHMAP"));
        // RootDirectory is pointed at session.Home; the second publish then returns False and
        // leaves the two line rows of the first publish in place.
        using (var key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(KeyPath))
            key.SetValue("RootDirectory", session.Home);
        Assert.Contains("PublishMap : False", Run("-APDBPUBLISHMAP"));
        Assert.Equal(2, Rows("SELECT * FROM npmjline").Count);
    }

    [Fact]
    public void ADrawingWithoutMapObjectsIsNotPublished()
    {
        Pline("K00211TGL", false, 0, 0, 5, 5);
        Answer(LogOn(User, Password, Database));
        var output = Run("-APDBPUBLISHMAP");
        Assert.Contains("Talletettavia karttakohteita ei löytynyt.", output);
        Assert.Contains("PublishMap : False", output);
    }

    [Fact]
    public void OneGeometryIsUpdatedOrInsertedAfterOk()
    {
        var area = Pline("M03211", true, 10, 10, 30, 10, 30, 20, 10, 20);
        Execute("INSERT INTO npmjarea (batchid, mapid) VALUES ('kartta.dwg', 'kartta.dwg_0')");
        // One logon answer, then one OK for each of the two runs below.
        Answer(LogOn(User, Password, Database), Press("OK"), Press("OK"));
        // Arguments are table, geometry column, key column, key value and object handle. A row
        // with MAPID kartta.dwg_0 exists, so this run updates; kartta.dwg_1 has no row, so the
        // next run inserts.
        var output = Run("APDBUPDATEGEOMETRY", "NPMJAREA", "GEOMETRY", "MAPID", "kartta.dwg_0", Handle(area));
        Assert.Contains("UPDATE NPMJAREA SET GEOMETRY = MDSYS.SDO_GEOMETRY(2003, 3067, NULL, MDSYS.SDO_ELEM_INFO_ARRAY(1,1003,1), MDSYS.SDO_ORDINATE_ARRAY(10, 10, 30, 10, 30, 20, 10, 20, 10, 10)) WHERE MAPID = 'kartta.dwg_0'", output);
        Assert.Contains("UpdateGeometryColumn : True", output);
        Assert.Contains("INSERT INTO NPMJAREA (GEOMETRY,MAPID)", Run("APDBUPDATEGEOMETRY", "NPMJAREA", "GEOMETRY", "MAPID", "kartta.dwg_1", Handle(area)));
        // Both rows hold the same polygon, and its text form repeats the SDO_GEOMETRY arguments of
        // the UPDATE above, in the same order.
        Assert.Equal("kartta.dwg_0 (2003,3067,,\"{1,1003,1}\",\"{10,10,30,10,30,20,10,20,10,10}\") | kartta.dwg_1 (2003,3067,,\"{1,1003,1}\",\"{10,10,30,10,30,20,10,20,10,10}\")",
            Published("npmjarea", "mapid, geometry::text"));

        Answer(Press("OK"));
        // ALUE is not a registered geometry column, so the run returns False and reports the
        // metadata error as its last message.
        Assert.Contains("UpdateGeometryColumn : False", Run("APDBUPDATEGEOMETRY", "NPMJAREA", "ALUE", "MAPID", "kartta.dwg_0", Handle(area)));
        Assert.Equal("Tietokantatalletus epäonnistui.: \nGeometriakenttää ei löydy USER_SDO_GEOM_METADATAsta.", messages.Last());
    }
}
