/*
 * Exercises OracleToGarnotroLink and its helpers against a live Oracle schema. Connected creates a
 * link, lets a preset adjust its Defs, then sets the password and connects, failing with every
 * collected error text. Reads turn rows into GeometryPackets by box, batch name, or type and
 * filter, or into DataSets under the presets. Writes replace a batch and are read back, and
 * bounds, plain SQL, transactions and SDO_GEOMETRY text building are checked apart.
 * ErrorHandler.Errors keeps growing across tests, so a test notes its count before an action and
 * compares the difference.
 */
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
    /// <summary>
    /// The preset changes Defs before Connect so its table settings apply to the session; the
    /// assert message joins all errors to show why a connect failed.
    /// </summary>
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
        // Connecting loads the systems the database lists, in this order, and makes 3067 the
        // default with precision F4.
        Assert.Equal(new[] { "3067", "3879", "3047" }, link.Defs.OracleCoordinateSystems.Keys);
        Assert.Equal("3067", link.Defs.OracleSrId);
        Assert.Equal("F4", link.Defs.RequestedCoordinateSystem.CoordinatePrecision);
        Assert.True(link.Disconnect());
        Assert.False(link.Connected);

        // The wrong password must add exactly one error, and that error names the user.
        int errors = ErrorHandler.Errors.Count;
        Assert.False(new OracleToGarnotroLink().Connect("npmap", "wrong", "defaultDataBase"));
        Assert.Contains("npmap", ErrorHandler.Errors.Skip(errors).Single());
    }

    [Fact]
    public void ReadGivesBlocksTextsArcsLayersAndXdata()
    {
        var link = Connected();
        var progress = new List<int>();
        // Records each current value reported during the read and returns true every time.
        link.ProgressCallBack = (current, total) => { progress.Add(current); return true; };
        var packets = link.ReadObjects(Centre, new List<string> { "*" });
        // LastWhere shows how a box becomes a spatial filter: an optimized rectangle with element
        // info 1,1003,3 and the box's two corners as ordinates, matched with querytype WINDOW.
        Assert.Equal(" where SDO_FILTER(GEOM, MDSYS.SDO_GEOMETRY(2003,3067,NULL,MDSYS.SDO_ELEM_INFO_ARRAY(1,1003,3),MDSYS.SDO_ORDINATE_ARRAY(384990,6671990,385040,6672070)),'querytype=WINDOW') = 'TRUE'", link.LastWhere);
        Assert.Equal(new[] { 0, 1, 2, 3, 4 }, progress);

        var block = (Block)packets.Single(p => p.RenderSettings.Layer == "KAIVOT").Geometry;
        Assert.Equal(new object[] { "KAIVO", 0.5, 12.5 }, new object[] { block.Name, block.RotRad, block.InsertPt.Z });
        Assert.Equal("jätevesi", packets.Single(p => p.RenderSettings.Layer == "KAIVOT").Xdata.Single(x => x.Name == "TYYPPI").Value);
        var text = (Text)packets.Single(p => p.RenderSettings.Layer == "NIMET").Geometry;
        Assert.Equal(new object[] { "Mannerheimintie", 2.5, 385020.0 }, new object[] { text.TextString, text.Height, text.InsertionPoint.X });
        var border = (PolyArc)packets.Single(p => p.RenderSettings.Layer == "RAJAT").Geometry;
        // Three vertices: a straight first segment, then an arc whose midpoint lies 5 above
        // 6672000.
        Assert.Equal(new object[] { 3, false, true }, new object[] { border.Count, border.IsBent(0), border.IsBent(1) });
        Assert.Equal(5, border.ArcAt(1).Interpolate(0.5).Y - 6672000, 6);
        var area = (PolyArc)packets.Single(p => p.RenderSettings.Layer == "ALUEET").Geometry;
        Assert.True(area.IsClosed);

        // The same in another coordinate system: the arc comes densified.
        link.Defs.RequestedEpsg = "3879";
        // In 3879 the arc is returned as straight pieces only, with more than four vertices, and
        // only the range of the first X is checked.
        border = (PolyArc)link.ReadObjects(Centre).Single(p => p.RenderSettings.Layer == "RAJAT").Geometry;
        Assert.False(border.HasCurves);
        Assert.True(border.Count > 4);
        Assert.InRange(border.get_VertexAt(0).X, 25490000, 25510000);

        // An empty RequestedEpsg falls back to the default system; MaxElementsToFetch 1 caps the
        // batch read at one packet and is set back to 0 right after.
        link.Defs.RequestedEpsg = "";
        link.Defs.MaxElementsToFetch = 1;
        Assert.Single(link.ReadObjects("perus"));
        link.Defs.MaxElementsToFetch = 0;

        var filter = new XmlDocument();
        filter.LoadXml("<ogc:Filter xmlns:ogc='http://www.opengis.net/ogc'><ogc:PropertyIsEqualTo><ogc:PropertyName>tunnus</ogc:PropertyName><ogc:Literal>K9</ogc:Literal></ogc:PropertyIsEqualTo></ogc:Filter>");
        // The OGC filter becomes a where part, and with a null box the well at X 390000, outside
        // Centre, is still found, so null sets no spatial limit.
        var wells = link.ReadObjectsLike(null, new List<string> { "Kaivo" }, XmlHelper.XpathToWhereQueryPart(filter.DocumentElement));
        Assert.Equal(390000, ((Block)wells.Single().Geometry).InsertPt.X);
        Assert.Equal("ALUEET", link.ReadObjectsLike(Centre, new List<string> { "Alue" }).Single().RenderSettings.Layer);

        // A box in a system the database does not list throws, with the code at the end of the
        // message.
        var e = Assert.Throws<Exception>(() => link.ReadObjects(new BoundingBox(0, 0, 1, 1, "EPSG:4326")));
        Assert.EndsWith("EPSG:4326", e.Message);
    }

    [Fact]
    public void KryspAndLupapistePresetsReadDataSets()
    {
        // Presets switch the link to other tables; each DataSet holds the data table plus helper
        // tables such as coords or gtypes.
        var services = Connected(d => d.SetToKryspServicesDefaults()).ReadObjectsDataSet(Centre);
        Assert.Equal("Kirjasto", services.Tables["V_KRYSP_MKPA"].Rows.Cast<DataRow>().Single()["NAME"]);
        Assert.Equal(1, services.Tables["coords"].Rows.Count);

        var addresses = Connected(d => d.SetToKryspAddressesDefaults()).ReadObjectsDataSet(Centre);
        Assert.Equal("Kirjastokatu", addresses.Tables["RR_ADDRESS"].Rows[0]["ADDRESS"]);
        Assert.Equal("1", addresses.Tables["gtypes"].Rows[0]["GTYPE"].ToString());

        // With BoundingBox.Empty rows still come back, three coords rows here.
        Assert.Equal(3, Connected(d => d.SetToKryspNetTopologyDefaults()).ReadObjectsDataSet(BoundingBox.Empty).Tables["coords"].Rows.Count);

        var lupapiste = Connected(d => d.SetToLupapisteDefaults());
        var projects = lupapiste.ReadObjectsDataSet(BoundingBox.Empty);
        Assert.Equal("LP-091-2024-00001", projects.Tables["PMV_PROJECT_YAK"].Rows.Cast<DataRow>().Single()["LUPAPISTE_ID"]);
        Assert.Equal("3", projects.Tables["gtypes"].Rows[0]["GTYPE"].ToString());
        // The Lupapiste preset also reads conditions, attachments and linked permits through their
        // own main DataSets.
        Assert.Equal("Liikennejärjestelyt", lupapiste.ReadConditionObjectsMainDataSet().Tables[0].Rows[0]["TYPE"]);
        Assert.Single(lupapiste.ReadAttachmentObjectsMainDataSet().Tables[0].Rows);
        Assert.Equal("YAK-2024-2", lupapiste.ReadLinkedPermitsObjectsMainDataSet().Tables[0].Rows[0]["LINK2"]);
    }

    [Fact]
    public void WriteReplacesTheBatchAndLeavesOutWhatItCannotWrite()
    {
        var link = Connected();
        link.BatchName = "testi";
        var border = new PolyArc();
        border.Append(new Point3d(385500, 6673000, 1));
        border.Append(new Point3d(385510, 6673000, 1));
        // The arc runs from 385510 to 385530 through 385520,6673010: a half circle of radius 10
        // about 385520,6673000 whose midpoint is that top point, checked after reading back.
        border.Merge(new Arc(new Line(new Point3d(385510, 6673000, 1), new Point3d(385530, 6673000, 1)), new Point3d(385520, 6673010, 1)), true);
        var tags = new List<Xdata> { new Xdata("KuntaGml", "TUNNUS", Xdata.Types.String, "T1") };
        // One packet each: a block with xdata, a text, a polyarc, a line, an empty geometry, and a
        // point on a 300-character layer.
        var packets = new List<GeometryPacket>
        {
            new GeometryPacket(new Block(new Point3d(385501, 6673001, 2), "KAIVO", 1, 1, 0.25), new RenderSettings("KAIVOT"), tags),
            new GeometryPacket(new Text("Testikatu", new Point3d(385502, 6673002, 0), 2), new RenderSettings("NIMET")),
            new GeometryPacket(border, new RenderSettings("RAJAT")),
            new GeometryPacket(new Line(new Point3d(385500, 6673020, 0), new Point3d(385540, 6673020, 0)), new RenderSettings("VIIVAT")),
            new GeometryPacket(new Geometry(), new RenderSettings("TUNTEMATON")),
            new GeometryPacket(new Point3d(385503, 6673003, 0), new RenderSettings(new string('L', 300))),
        };
        int errors = ErrorHandler.Errors.Count;
        Assert.True(link.WriteObjects(packets));
        // Writing twice under the same BatchName replaces the first write, so the read-back below
        // has one packet per layer, not two.
        Assert.True(link.WriteObjects(packets));
        // The too long layer name fails alone, each time; the packet without geometry is not sent.
        Assert.Equal(2, ErrorHandler.Errors.Count - errors);

        var back = link.ReadObjects("testi");
        Assert.Equal(new[] { "KAIVOT", "NIMET", "RAJAT", "VIIVAT" }, back.Select(p => p.RenderSettings.Layer).OrderBy(l => l));
        var block = (Block)back.Single(p => p.RenderSettings.Layer == "KAIVOT").Geometry;
        // Name, rotation, X and Z of the block and its xdata survive the round trip.
        Assert.Equal(new object[] { "KAIVO", 0.25, 385501.0, 2.0, "T1" }, new object[] { block.Name, block.RotRad, block.InsertPt.X, block.InsertPt.Z, back[0].Xdata.Single().Value });
        Assert.Equal("Testikatu", ((Text)back.Single(p => p.RenderSettings.Layer == "NIMET").Geometry).TextString);
        var arc = (PolyArc)back.Single(p => p.RenderSettings.Layer == "RAJAT").Geometry;
        Assert.Equal(new object[] { 3, false, true }, new object[] { arc.Count, arc.IsBent(0), arc.IsBent(1) });
        Assert.Equal(6673010, arc.ArcAt(1).Interpolate(0.5).Y, 6);
        Assert.Equal(2, ((PolyArc)back.Single(p => p.RenderSettings.Layer == "VIIVAT").Geometry).Count);
        // A batch whose name holds a LIKE wildcard replaces only its own rows.
        link.BatchName = "tes_i";
        Assert.True(link.WriteObjects(packets));
        // testi still holds four packets, so the underscore, which LIKE matches as any single
        // character, did not make the delete reach the testi rows.
        Assert.Equal(4, link.ReadObjects("testi").Count);

        link.BatchName = "testi-kuvattu";
        // A mapped packet stores its mapping name and property pairs; the filter below expects
        // each pair stored as name¤value#.
        var mapped = new MappedGeometryPacket(packets[0], "kanta:Testikaivo", new Dictionary<string, string> { { "tunnus", "T1" } });
        Assert.True(link.WriteObjects(new List<MappedGeometryPacket> { mapped }));
        Assert.Single(link.ReadObjectsLike(null, new List<string> { "Testikaivo" }, "properties like '%tunnus¤T1#%'"));
    }

    [Fact]
    public void BoundsArePerTypeAndQuotesEscaped()
    {
        var link = Connected();
        link.UpdateSimpleBounds(new List<string> { "kanta:O'Brien", "kanta:Kaivo" });
        // The second call for the same mapping leaves one row per mapping rather than adding
        // another, and the quote in the name does not break the SQL.
        link.UpdateSimpleBounds(new List<string> { "kanta:O'Brien" });
        var rows = link.GetCapabilityDataSet().Tables["BOUNDS"].Rows.Cast<DataRow>().ToList();
        // BOX holds min X, min Y, max X, max Y joined by commas.
        Assert.Equal("385000,6672000,390000,6680000", rows.Single(r => (string)r["MAPPING"] == "kanta:O'Brien")["BOX"]);
        Assert.Single(rows, r => (string)r["MAPPING"] == "kanta:Kaivo");

        link.Defs.RequestedEpsg = "3879";
        // For another system the bounding query transforms the aggregated MBR to that SRID.
        Assert.Contains("SDO_CS.TRANSFORM(mdsys.sdo_aggr_mbr(GEOM), 3879)", link.BuildSimpleBoundingBoxQuery());
        Assert.True(link.UpdateBoundingBoxes(link.BuildSimpleBoundingBoxInsertQueries(new List<string> { "kanta:Raja" })));
        // Afterwards BOUNDS holds a single row, so these insert queries replaced the earlier rows,
        // and its box is in 3879 coordinates.
        var box = (string)link.GetCapabilityDataSet().Tables["BOUNDS"].Rows.Cast<DataRow>().Single()["BOX"];
        Assert.StartsWith("2549", box);
    }

    [Fact]
    public void PlainSqlRunsAndAFailedUpdateRollsAllBack()
    {
        var ol = Connected().OracleLink;
        ol.UpdateDepth("P1", "1", "TU");
        Assert.Equal("7.25", ol.SelectSingleValue("select AL_SYVYYS from SO_ALLCOMMON where SNR = 1"));
        // Row 2 is removed without a transaction and reinserted with a NULL depth, and checkdepth
        // then sets it: the function result and a reader query both give 9.
        Assert.True(ol.ExecuteNonQueryWithoutTransaction("delete from SO_ALLCOMMON where SNR = 2"));
        Assert.True(ol.ExecuteUpdateQuery("insert into SO_ALLCOMMON values ('P1', 2, NULL)"));
        Assert.Equal("9", ol.ExecuteFunction("checkdepth('TU', 'P1', '2')", "(select AL_SYVYYS from SO_ALLCOMMON where SNR = 2)"));
        Assert.Equal("9", ol.SelectSingleValueWithReader("select AL_SYVYYS from SO_ALLCOMMON where SNR = 2"));
        // Each query fills the table named at the same position: m from TU_MEASURE, c from
        // SO_ALLCOMMON.
        var both = ol.SelectMany(new List<string> { "select * from TU_MEASURE", "select * from SO_ALLCOMMON" }, new List<string> { "m", "c" });
        Assert.Equal(new[] { 3, 2 }, new[] { both.Tables["m"].Rows.Count, both.Tables["c"].Rows.Count });

        int errors = ErrorHandler.Errors.Count;
        // The update and the failing insert run as one unit: false, one error naming the table,
        // and the depth of SNR 1 still 7.25.
        Assert.False(ol.UpdateDataSet(new ArrayList { "update SO_ALLCOMMON set AL_SYVYYS = 1" }, new ArrayList(), new ArrayList { "insert into NO_SUCH_TABLE values (1)" }));
        Assert.Contains("NO_SUCH_TABLE", ErrorHandler.Errors.Last());
        Assert.Equal(errors + 1, ErrorHandler.Errors.Count);
        Assert.Equal("7.25", ol.SelectSingleValue("select AL_SYVYYS from SO_ALLCOMMON where SNR = 1"));
        // A failing select gives a DataSet without tables instead of throwing.
        Assert.Empty(ol.Select("select * from NO_SUCH_TABLE", "t").Tables);

        var tr = new OracleLinkSingleTransactionObject(ref ol);
        tr.Start();
        // The second statement fails, yet the first update stays visible inside the transaction
        // until Rollback restores 7.25.
        Assert.Equal(1, tr.ExecuteNonQuery(new List<string> { "update SO_ALLCOMMON set AL_SYVYYS = 3", "update NO_SUCH_TABLE set x = 1" }));
        Assert.Equal("3", tr.SelectSingleValue("select AL_SYVYYS from SO_ALLCOMMON where SNR = 1"));
        tr.Rollback();
        Assert.Equal("7.25", ol.SelectSingleValue("select AL_SYVYYS from SO_ALLCOMMON where SNR = 1"));
    }

    [Fact]
    public void SdoGeometryTextIsBuiltAndPointsParsed()
    {
        var defs = new TableDefs { OracleCoordinateSystems = new Dictionary<string, CoordinateSystem> { { "3067", new CoordinateSystem("3067", "0") } } };
        var conv = new OracleConversions(defs);
        string point = conv.PointToOracleMdsysString(new Point3d(1.5, -2, 3));
        // A point becomes gtype 3001 with SDO_POINT_TYPE and no SRID, and it parses back exactly.
        Assert.Equal("MDSYS.SDO_GEOMETRY(3001,NULL,MDSYS.SDO_POINT_TYPE(1.5,-2,3),NULL,NULL)", point);
        var p = (Point3d)OracleConversions.OracleMdsysStringToGeometry(point);
        Assert.Equal(new[] { 1.5, -2, 3 }, new[] { p.X, p.Y, p.Z });
        string line = conv.LineToOracleMdsysString(new Line(new Point3d(0, 0, 0), new Point3d(1, 1, 0)));
        Assert.Equal("MDSYS.SDO_GEOMETRY(3002,NULL,NULL,MDSYS.SDO_ELEM_INFO_ARRAY(1,2,1),MDSYS.SDO_ORDINATE_ARRAY(0,0,0,1,1,0))", line);
        // Parsing this line returns null, unlike the point.
        Assert.Null(OracleConversions.OracleMdsysStringToGeometry(line));
        // The box is given with its corners swapped, yet the rectangle lists 0,0 before 2,1, the
        // lower corner first.
        Assert.Equal("MDSYS.SDO_GEOMETRY(2003,NULL,NULL,MDSYS.SDO_ELEM_INFO_ARRAY(1,1003,3),MDSYS.SDO_ORDINATE_ARRAY(0,0,2,1))",
            conv.RectangleFToOracleMdsysString(new BoundingBox(2, 1, 0, 0, "EPSG:3067")));
        string arc = conv.ArcToOracleMdsysString(new Arc(new Line(new Point3d(-1, 0, 0), new Point3d(1, 0, 0)), new Point3d(0, 1, 0)));
        Assert.StartsWith("MDSYS.SDO_GEOMETRY(3002,NULL,NULL,MDSYS.SDO_ELEM_INFO_ARRAY(1,2,2),MDSYS.SDO_ORDINATE_ARRAY(-1,0,0,", arc);
        // Element info 1,2,2 marks a circular arc whose ordinates run start, middle, end; only the
        // middle point's X is left unchecked.
        Assert.EndsWith(",1,0,1,0,0))", arc);
        var ring = new PolyArc();
        ring.Append(new Point3d(0, 0, 0));
        ring.Append(new Point3d(2, 0, 0));
        ring.Merge(new Arc(new Line(new Point3d(2, 0, 0), new Point3d(0, 0, 0)), new Point3d(1, 1, 0)), true);
        // Element info 1,1005,2 opens a compound ring of two parts. 1,2,1 is a straight part from
        // ordinate 1, and 4,2,2 is an arc from ordinate 4, the X of the second vertex (2,0,0), so
        // the parts share that vertex.
        Assert.Equal("MDSYS.SDO_GEOMETRY(3003,NULL,NULL,MDSYS.SDO_ELEM_INFO_ARRAY(1,1005,2,1,2,1,4,2,2),MDSYS.SDO_ORDINATE_ARRAY(0,0,0,2,0,0,1,1,0,0,0,0))",
            conv.PolyArcToOracleMdsysString(ring));

        var props = conv.OracleStringToProperties(conv.PropertiesToOracleString(new Dictionary<string, string> { { "a", "1" }, { "b", "2" } }));
        Assert.Equal("2", props["b"]);

        var table = new DataTable("KAIVO");
        table.Columns.Add("NIMI", typeof(string));
        table.Columns.Add("SYVYYS", typeof(decimal));
        table.Columns.Add("PVM", typeof(DateTime));
        table.Columns.Add("GEOM", typeof(string));
        var row = table.Rows.Add("O'Neil", 2.5m, new DateTime(2024, 5, 17, 8, 30, 0), point);
        Assert.Equal("INSERT INTO KAIVO (NIMI,SYVYYS,PVM,GEOM) VALUES ('O''Neil',2.5,to_date('05/17/2024 08:30:00', 'mm/dd/yyyy hh24:mi:ss')," + point + ")",
            OracleConversions.BuildInsertQuery(row, "geom"));
        Assert.StartsWith("UPDATE KAIVO SET NIMI='O''Neil',SYVYYS=2.5,", OracleConversions.BuildUpdateQuery(row, "GEOM", "where ID=1"));
        table.Columns.Add("N", typeof(int));
        row["N"] = 1;
        // An int column is not handled and throws.
        Assert.Throws<Exception>(() => OracleConversions.BuildInsertQuery(row, "GEOM"));
    }
}
