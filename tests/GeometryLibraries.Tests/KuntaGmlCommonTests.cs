/*
 * Tests the KuntaGML helpers: XmlHelper reading and writing nodes through its shared
 * NamespaceManager with kanta and gml prefixes, OGC filters turned into XPath predicates and SQL
 * like-clauses over a properties column, and Conversions packing xdata, blocks and text into
 * delimited strings and building GeometryPackets from table rows.
 */
using System.Data;
using System.Linq;
using System.Xml;
using Cyvovo.Beldalio.KuntaGml.Common;
using GARNOTRO.Base.Drawing;
using GARNOTRO.Base.Drawing.Entity;
using KuntaGML.Common;
using VidLibNet;
using Xunit;

public class KuntaGmlCommonTests
{
    private static XmlDocument Xml(string xml)
    {
        var doc = new XmlDocument();
        doc.LoadXml(xml);
        return doc;
    }

    [Fact]
    public void XmlHelperGetsSetsAndAppendsThroughItsNamespaces()
    {
        var doc = Xml("<kanta:Rakennus xmlns:kanta='http://www.paikkatietopalvelu.fi/gml/kantakartta' xmlns:gml='http://www.opengis.net/gml'>" +
            "<kanta:korkeus>12.5</kanta:korkeus><kanta:nimi>talo</kanta:nimi><gml:pos/><gml:pos/></kanta:Rakennus>");
        XmlNode root = doc.DocumentElement;
        // An attribute path adds the attribute to the existing nimi element; its text is set by
        // the next call.
        XmlHelper.SetNodeText(root, "kanta:nimi/@tila", "uusi");
        XmlHelper.SetNodeText(root, "kanta:nimi", "koulu");
        // Every matching gml:pos gets the attribute, so both count below.
        XmlHelper.SetMultipleAttributeText(root, "gml:pos", "srsDimension", "2");
        // The appended node has no prefix and is read back with the plain path.
        XmlHelper.AppendNode(root, "huom", "ok");

        Assert.Equal("uusi", XmlHelper.GetAttributeText(root, "kanta:nimi/@tila"));
        Assert.Equal("koulu", XmlHelper.GetAttributeText(root, "kanta:nimi"));
        Assert.Equal(2, root.SelectNodes("gml:pos[@srsDimension='2']", XmlHelper.NamespaceManager).Count);
        Assert.Equal("ok", XmlHelper.GetSingleNodeIfNotNull(root, "huom"));
        Assert.Equal(12.5m, XmlHelper.GetSingleNodeAsDecimalIfNotNull(root, "kanta:korkeus"));
        // Text that is not a number gives null, not an error.
        Assert.Null(XmlHelper.GetSingleNodeAsDecimalIfNotNull(root, "kanta:nimi"));
    }

    [Fact]
    public void OgcFilterBecomesXpathAndPropertiesQuery()
    {
        var filter = Xml("<ogc:Filter xmlns:ogc='http://www.opengis.net/ogc'><ogc:And>" +
            "<ogc:PropertyIsEqualTo><ogc:PropertyName>nimi</ogc:PropertyName><ogc:Literal>O'Neil</ogc:Literal></ogc:PropertyIsEqualTo>" +
            "<ogc:PropertyIsNotEqualTo><ogc:PropertyName>tila</ogc:PropertyName><ogc:Literal>1</ogc:Literal></ogc:PropertyIsNotEqualTo>" +
            "</ogc:And></ogc:Filter>").DocumentElement;

        var features = Xml("<r xmlns:kanta='http://www.paikkatietopalvelu.fi/gml/kantakartta'>" +
            "<kanta:K><kanta:nimi>O'Neil</kanta:nimi></kanta:K><kanta:K><kanta:nimi>O'Neil</kanta:nimi><kanta:tila>1</kanta:tila></kanta:K><kanta:K><kanta:nimi>X</kanta:nimi></kanta:K></r>");
        // GetExp writes the filter as a predicate with the kanta prefix; only the first K has nimi
        // O'Neil without tila 1.
        var found = features.SelectNodes("//kanta:K[" + XmlHelper.GetExp(filter, "kanta") + "]", XmlHelper.NamespaceManager);
        Assert.Equal("O'Neil", found.Cast<XmlNode>().Single().InnerText);
        // Name and value are joined by ¤ and followed by #, each inside a like pattern, and the
        // apostrophe is doubled for SQL.
        Assert.Equal("(((properties like '%nimi¤O''Neil#%') )) and (((properties not like '%tila¤1#%') ))",
            XmlHelper.XpathToWhereQueryPart(filter));

        var noLiteral = Xml("<ogc:PropertyIsEqualTo xmlns:ogc='http://www.opengis.net/ogc'><ogc:PropertyName>nimi</ogc:PropertyName></ogc:PropertyIsEqualTo>").DocumentElement;
        // A comparison without a literal gives an empty string.
        Assert.Equal("", XmlHelper.XpathToWhereQueryPart(noLiteral));
    }

    [Fact]
    public void ColumnStringsRoundTripAndRowsBecomePackets()
    {
        // Entries split on #, name from value on ¤; "rikki" has no ¤ and is dropped, so
        // serializing returns the other two.
        var xdata = Conversions.DeserializeXdataList("NIMI¤talo#rikki#TILA¤1", "KuntaGml");
        Assert.Equal(new[] { "KuntaGml NIMI talo", "KuntaGml TILA 1" }, xdata.Select(x => x.AppName + " " + x.Name + " " + x.Value));
        Assert.Equal("NIMI¤talo#TILA¤1", Conversions.SerializeXdataList(xdata));

        var block = new Block(new Point3d(1, 2, 0), "KAIVO", 2, 1, 0.5);
        block.Attributes.Add("NRO", "7");
        string blockData = Conversions.SerializeBlock(block);
        // Key and value of the attribute are joined by £; ScaleX 2 is written, the YScale of 1 is
        // not.
        Assert.Equal("BlockName¤KAIVO#Rotation¤0.5#BlockKey¤NRO£BlockValue¤7#ScaleX¤2", blockData);
        var text = new Text("Katu", new Point3d(0, 0, 0), 2.5) { Rotation = 1 };
        Assert.Equal("TextString¤Katu#Rotation¤1#TextHeight¤2.5", Conversions.SerializeText(text));

        var table = new DataTable();
        foreach (string column in new[] { "XDATA", "LAYER", "BLOCKDATA", "TEXTDATA" })
            table.Columns.Add(column);
        var rs = new RenderSettings { Layer = "POHJA" };
        table.Rows.Add("NIMI¤talo", "KAIVOT", blockData, "");
        table.Rows.Add("", "", "", "TextString¤Katu#TextHeight¤2.5");

        // BLOCKDATA gives a block at the given point; the row's LAYER sets the packet's layer
        // while the passed settings keep POHJA, and XDATA becomes the packet's xdata.
        var packet = Conversions.ConvertDataRow(table.Rows[0], new Point3d(1, 2, 0), rs, "KuntaGml");
        var b = (Block)packet.Geometry;
        Assert.Equal(new object[] { "KAIVO", 2.0, 1.0, 0.5, "7", 2.0, "KAIVOT", "POHJA", "talo" },
            new object[] { b.Name, b.XScale, b.YScale, b.RotRad, b.Attributes.Get("NRO"), b.InsertPt.Y, packet.RenderSettings.Layer, rs.Layer, packet.Xdata.Single().Value });
        // A text row without rotation reads 0, and justification comes out Middle.
        var t = (Text)Conversions.ConvertDataRow(table.Rows[1], new Point3d(3, 4, 0), rs, "KuntaGml").Geometry;
        Assert.Equal(new object[] { "Katu", 2.5, 0.0, Text.JustifyType.Middle, 4.0 }, new object[] { t.TextString, t.Height, t.Rotation, t.Justify, t.InsertionPoint.Y });
        var line = new PolyLine();
        // A geometry that is not a point is used as given, whatever the row holds.
        Assert.Same(line, Conversions.ConvertDataRow(table.Rows[0], line, rs, "KuntaGml").Geometry);
    }
}
