using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml;
using Cyvovo.Beldalio.KuntaGml.Common;
using Cyvovo.Beldalio.OracleToGarnotro;
using Garnotro.Base.Drawing.Extensions;
using GARNOTRO.Base.Drawing;
using GARNOTRO.Base.Drawing.Entity;
using VidLibNet;
using Xunit;

// Runs on the database defaultdatabase that .ci/run loads from 024's db/defaultdatabase.sql.
public class OracleToGarnotroTests
{
    private static OracleToGarnotroLink Connected(Action<TableDefs> preset = null)
    {
        var link = new OracleToGarnotroLink();
        preset?.Invoke(link.Defs);
        link.Defs.Password = "npmap";
        Assert.True(link.Connect(), string.Join("\n", ErrorHandler.Errors));
        return link;
    }

    private static readonly BoundingBox Centre = new BoundingBox(384990, 6671990, 385040, 6672070, "EPSG:3067");

    [Fact]
    public void ConnectLoadsTheCoordinateSystemsAndAWrongPasswordFails()
    {
        var link = new OracleToGarnotroLink();
        Assert.True(link.Connect("npmap", "npmap", link.Defs.DataSource));
        Assert.True(link.Connected);
        Assert.Equal(new[] { "3067", "3879", "3047" }, link.Defs.OracleCoordinateSystems.Keys);
        Assert.Equal("3067", link.Defs.OracleSrId);
        Assert.Equal("F4", link.Defs.RequestedCoordinateSystem.CoordinatePrecision);
        Assert.True(link.Disconnect());
        Assert.False(link.Connected);

        int errors = ErrorHandler.Errors.Count;
        Assert.False(new OracleToGarnotroLink().Connect("npmap", "wrong", "defaultDataBase"));
        Assert.Contains("npmap", ErrorHandler.Errors.Skip(errors).Single());
    }

    [Fact]
    public void ReadGivesBlocksTextsArcsLayersAndXdata()
    {
        var link = Connected();
        var progress = new List<int>();
        link.ProgressCallBack = (current, total) => { progress.Add(current); return true; };
        var packets = link.ReadObjects(Centre, new List<string> { "*" });
        Assert.Equal(" where SDO_FILTER(GEOM, MDSYS.SDO_GEOMETRY(2003,3067,NULL,MDSYS.SDO_ELEM_INFO_ARRAY(1,1003,3),MDSYS.SDO_ORDINATE_ARRAY(384990,6671990,385040,6672070)),'querytype=WINDOW') = 'TRUE'", link.LastWhere);
        Assert.Equal(new[] { 0, 1, 2, 3, 4 }, progress);

        var block = (Block)packets.Single(p => p.RenderSettings.Layer == "KAIVOT").Geometry;
        Assert.Equal(new object[] { "KAIVO", 0.5, 12.5 }, new object[] { block.Name, block.RotRad, block.InsertPt.Z });
        Assert.Equal("jätevesi", packets.Single(p => p.RenderSettings.Layer == "KAIVOT").Xdata.Single(x => x.Name == "TYYPPI").Value);
        var text = (Text)packets.Single(p => p.RenderSettings.Layer == "NIMET").Geometry;
        Assert.Equal(new object[] { "Mannerheimintie", 2.5, 385020.0 }, new object[] { text.TextString, text.Height, text.InsertionPoint.X });
        var border = (PolyArc)packets.Single(p => p.RenderSettings.Layer == "RAJAT").Geometry;
        Assert.Equal(new object[] { 3, false, true }, new object[] { border.Count, border.IsBent(0), border.IsBent(1) });
        Assert.Equal(5, border.ArcAt(1).Interpolate(0.5).Y - 6672000, 6);
        var area = (PolyArc)packets.Single(p => p.RenderSettings.Layer == "ALUEET").Geometry;
        Assert.True(area.IsClosed);

        // The same in another coordinate system: the arc comes densified.
        link.Defs.RequestedEpsg = "3879";
        border = (PolyArc)link.ReadObjects(new List<string> { "RAJAT" }).Single().Geometry;
        Assert.False(border.HasCurves);
        Assert.True(border.Count > 4);
        Assert.InRange(border.get_VertexAt(0).X, 25490000, 25510000);

        link.Defs.RequestedEpsg = "";
        link.Defs.MaxElementsToFetch = 1;
        Assert.Single(link.ReadObjects("perus"));
        link.Defs.MaxElementsToFetch = 0;

        var filter = new XmlDocument();
        filter.LoadXml("<ogc:Filter xmlns:ogc='http://www.opengis.net/ogc'><ogc:PropertyIsEqualTo><ogc:PropertyName>tunnus</ogc:PropertyName><ogc:Literal>K9</ogc:Literal></ogc:PropertyIsEqualTo></ogc:Filter>");
        var wells = link.ReadObjectsLike(null, new List<string> { "Kaivo" }, XmlHelper.XpathToWhereQueryPart(filter.DocumentElement));
        Assert.Equal(390000, ((Block)wells.Single().Geometry).InsertPt.X);
        Assert.Equal("ALUEET", link.ReadObjectsLike(Centre, new List<string> { "Alue" }).Single().RenderSettings.Layer);

        var e = Assert.Throws<Exception>(() => link.ReadObjects(new BoundingBox(0, 0, 1, 1, "EPSG:4326")));
        Assert.EndsWith("EPSG:4326", e.Message);
    }

    [Fact]
    public void KryspAndLupapistePresetsReadDataSets()
    {
        var services = Connected(d => d.SetToKryspServicesDefaults()).ReadObjectsDataSet(Centre);
        Assert.Equal("Kirjasto", services.Tables["V_KRYSP_MKPA"].Rows.Cast<DataRow>().Single()["NAME"]);
        Assert.Equal(1, services.Tables["coords"].Rows.Count);

        var addresses = Connected(d => d.SetToKryspAddressesDefaults()).ReadObjectsDataSet(Centre);
        Assert.Equal("Kirjastokatu", addresses.Tables["RR_ADDRESS"].Rows[0]["ADDRESS"]);
        Assert.Equal("1", addresses.Tables["gtypes"].Rows[0]["GTYPE"].ToString());

        Assert.Equal(3, Connected(d => d.SetToKryspNetTopologyDefaults()).ReadObjectsDataSet(BoundingBox.Empty).Tables["coords"].Rows.Count);

        var lupapiste = Connected(d => d.SetToLupapisteDefaults());
        var projects = lupapiste.ReadObjectsDataSet(BoundingBox.Empty);
        Assert.Equal("LP-091-2024-00001", projects.Tables["PMV_PROJECT_YAK"].Rows.Cast<DataRow>().Single()["LUPAPISTE_ID"]);
        Assert.Equal("3", projects.Tables["gtypes"].Rows[0]["GTYPE"].ToString());
        Assert.Equal("Liikennejärjestelyt", lupapiste.ReadConditionObjectsMainDataSet().Tables[0].Rows[0]["TYPE"]);
        Assert.Single(lupapiste.ReadAttachmentObjectsMainDataSet().Tables[0].Rows);
        Assert.Equal("YAK-2024-2", lupapiste.ReadLinkedPermitsObjectsMainDataSet().Tables[0].Rows[0]["LINK2"]);
    }
}
