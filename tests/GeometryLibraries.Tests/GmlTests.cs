/*
 * Unit tests for the GML geometry classes: GmlXmlInterpreter reads GML elements into points,
 * curves with arc segments, polygons and envelope outlines, and GmlXmlToGarnotroConverter writes
 * them back in its default mode and in mode 2. A third test covers cloning and splitting a polygon
 * into base geometries with xdata. Reading checks wrap each fragment with Gml so the gml prefix
 * resolves, then compare counts, lengths and coordinates to nine decimals through Near. The
 * writing test appends every geometry to one root element and checks the children by position, so
 * the order of the AddGeometry calls matters.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Cyvovo.Beldalio.GmlXmlToGarnotro;
using GARNOTRO.Base.Drawing;
using VidLibNet;
using Xunit;

public class GmlTests
{
    /// <summary>
    /// Parses the fragment inside a root that declares the gml prefix, so fragments can use gml:
    /// without their own declaration. It returns the root's first child cast to XmlElement, so the
    /// fragment must begin with an element.
    /// </summary>
    private static XmlElement Gml(string xml)
    {
        var doc = new XmlDocument();
        doc.LoadXml("<r xmlns:gml='http://www.opengis.net/gml'>" + xml + "</r>");
        return (XmlElement)doc.DocumentElement.FirstChild;
    }

    /// <summary>
    /// Compares only X and Y, each to nine decimal places, so Z never affects the result.
    /// </summary>
    private static void Near(double x, double y, Point3d p)
    {
        Assert.Equal(x, p.X, 9);
        Assert.Equal(y, p.Y, 9);
    }

    [Fact]
    public void ReadsPointsCurvesWithArcsSurfacesAndEnvelope()
    {
        var point = (GmlPoint3d)GmlXmlInterpreter.GetPoint(Gml("<gml:Point><gml:pos>1.5 2 3</gml:pos></gml:Point>"), "p").Single();
        Assert.Equal(new[] { 1.5, 2, 3 }, new[] { point.X, point.Y, point.Z });

        // The half circle through (1,0), (0,1) and (-1,0) has radius 1 and length π, and the line
        // from (-1,0) to (-1,-2) adds 2, giving the π+2 checked below. The segment's start repeats
        // the arc's end, and Count is 3.
        var curve = (GmlPolyArc)GmlXmlInterpreter.GetCurve(Gml("<gml:Curve><gml:segments>" +
            "<gml:Arc><gml:pos>1 0</gml:pos><gml:pos>0 1</gml:pos><gml:pos>-1 0</gml:pos></gml:Arc>" +
            "<gml:LineStringSegment><gml:posList>-1 0 -1 -2</gml:posList></gml:LineStringSegment></gml:segments></gml:Curve>"), "raja").Single();
        Assert.Equal(3, curve.Count);
        Assert.Equal("raja", curve.GetPurpose());
        Assert.Equal(System.Math.PI + 2, curve.Length, 9);
        // A quarter of the half circle is at 45 degrees, which is (√0.5, √0.5). Landing there
        // shows the middle pos was read as a point on the arc rather than as a corner.
        Near(System.Math.Sqrt(0.5), System.Math.Sqrt(0.5), curve.ArcAt(0).Interpolate(0.25));
        Assert.False(curve.ArcAt(1).IsBent);

        var surface = (GmlPolygon)GmlXmlInterpreter.GetSurface(Gml("<gml:Surface><gml:patches><gml:PolygonPatch>" +
            "<gml:exterior><gml:LinearRing><gml:posList srsDimension='2'>0 0 10 0 10 10 0 10</gml:posList></gml:LinearRing></gml:exterior>" +
            "<gml:interior><gml:LinearRing><gml:posList srsDimension='2'>2 2 4 2 4 4 2 2</gml:posList></gml:LinearRing></gml:interior>" +
            "</gml:PolygonPatch></gml:patches></gml:Surface>"), "alue").Single();
        // The exterior lists four corners without repeating the first, yet has five vertices, so
        // an open ring is closed. The interior already ends where it starts and keeps its four.
        Assert.Equal(5, surface.Exterior.Count);
        Assert.Equal(4, surface.Interiors.Single().Count);
        // A ring's posList without srsDimension holds pairs, as a segment's does.
        var polygon = (GmlPolygon)GmlXmlInterpreter.GetPolygon(Gml("<gml:Polygon><gml:exterior><gml:LinearRing>" +
            "<gml:posList>0 0 10 0 10 10 0 10</gml:posList></gml:LinearRing></gml:exterior></gml:Polygon>"), "alue").Single();
        Assert.Equal(5, polygon.Exterior.Count);

        // The envelope becomes a closed rectangle from lowerCorner (0,0) to upperCorner (10,5).
        // Its vertices run (0,0), (10,0), (10,5), (0,5) and back to (0,0), which is five in all.
        var box = GmlXmlInterpreter.GetBoundedByAsPolyline(Gml("<gml:boundedBy><gml:Envelope><gml:lowerCorner>0 0</gml:lowerCorner><gml:upperCorner>10 5</gml:upperCorner></gml:Envelope></gml:boundedBy>"),
            Cyvovo.Beldalio.KuntaGml.Common.XmlHelper.NamespaceManager);
        Assert.Equal(5, box.Count);
        Near(10, 0, box.get_VertexAt(1));
        Near(0, 5, box.get_VertexAt(3));

        // Asking for a polygon from a Point element gives an empty sequence rather than an
        // exception.
        Assert.Empty(GmlXmlInterpreter.GetPolygon(Gml("<gml:Point><gml:pos>1 2</gml:pos></gml:Point>"), "p"));
    }

    [Fact]
    public void WritesPointsArcsHoledPolygonsAndTextsAsGml3OrGml2()
    {
        var doc = new XmlDocument();
        var root = (XmlElement)doc.AppendChild(doc.CreateElement("r"));
        // In the default mode the converter writes GML 3 elements such as Curve and
        // PolyhedralSurface, until GmlMode is set to 2 below.
        var writer = new GmlXmlToGarnotroConverter(doc, 2);

        var point = new GmlPoint3d(new Point3d(1, 2, 3), "");
        // The slash in the attribute name becomes nesting: the expected output has a kulma element
        // holding arvo with uom rad, written right after the point.
        point.GetAttributes().Add("kulma/arvo", "0.5");
        writer.AddGeometry(root, point);
        // A clockwise arc: its middle lies below the chord.
        var arc = new GmlPolyArc();
        arc.Append(new Point3d(1, 0, 0), new Point3d(0, -1, 0), new Point3d(-1, 0, 0));
        writer.AddGeometry(root, arc);
        var ring = new GmlPolyArc();
        ring.Append(new List<Point3d> { new Point3d(0, 0, 0), new Point3d(10, 0, 0), new Point3d(10, 10, 0), new Point3d(0, 10, 0) });
        var hole = new GmlPolyArc();
        hole.Append(new List<Point3d> { new Point3d(2, 2, 0), new Point3d(4, 2, 0), new Point3d(4, 4, 0) });
        var polygon = new GmlPolygon();
        polygon.AddExterior(ring);
        polygon.AddInterior(hole);
        writer.AddGeometry(root, polygon);
        writer.AddGeometry(root, new GmlText("teksti", new Point3d(5, 6, 0), 2));
        var zeroLength = new GmlPolyArc();
        zeroLength.Append(new List<Point3d> { new Point3d(1, 1, 0), new Point3d(1, 1, 0) });
        // Both points of this line coincide, so it has no length and adds no child. The count of
        // five children checked below rests on that.
        writer.AddGeometry(root, zeroLength);

        // The point is written with X and Y only, at four decimals, so its Z of 3 is dropped. The
        // arc becomes a Curve holding one Arc segment with its three positions in the given order.
        Assert.Equal("<gml:Point xmlns:gml=\"http://www.opengis.net/gml\"><gml:pos>1.0000 2.0000</gml:pos></gml:Point>" +
            "<kulma><arvo uom=\"rad\">0.5</arvo></kulma>" +
            "<gml:Curve xmlns:gml=\"http://www.opengis.net/gml\"><gml:segments><gml:Arc><gml:pos>1.0000 0.0000</gml:pos><gml:pos>0.0000 -1.0000</gml:pos><gml:pos>-1.0000 0.0000</gml:pos></gml:Arc></gml:segments></gml:Curve>",
            string.Concat(root.ChildNodes.Cast<XmlNode>().Take(3).Select(n => n.OuterXml)));
        Assert.Equal("gml:PolyhedralSurface", root.ChildNodes[3].Name);
        // The XPath begins with //, so it counts Ring elements in the whole document. The count of
        // two, for the outer ring and the hole, holds only because no other child has rings.
        Assert.Equal(2, root.ChildNodes[3].SelectNodes("//*[local-name()='Ring']").Count);
        Assert.Equal("5.0000 6.0000", root.ChildNodes[4].InnerText);
        Assert.Equal(5, root.ChildNodes.Count);

        // In mode 2 a polygon is written with outerBoundaryIs and a coordinates list of
        // comma-joined X,Y pairs separated by spaces. The open ring is closed by repeating (0,0).
        writer.GmlMode = 2;
        polygon.ClearInterior();
        writer.AddGeometry(root, polygon);
        Assert.Equal("gml:outerBoundaryIs", root.LastChild.FirstChild.Name);
        Assert.Equal("0.0000,0.0000 10.0000,0.0000 10.0000,10.0000 0.0000,10.0000 0.0000,0.0000", root.LastChild.SelectSingleNode("*/*/*[local-name()='coordinates']").InnerText);
    }

    [Fact]
    public void ClonesKeepOwnAttributesAndPolygonRingsCarryTheirTagsAsXdata()
    {
        var point = new GmlPoint3d(new Point3d(1, 2, 3), "p");
        point.GetAttributes().Add("a", "1");
        var clone = (GmlPoint3d)point.Clone();
        // Changing the clone's attribute leaves the original at "1", so the clone has its own
        // attribute collection, while Z is carried over.
        clone.GetAttributes()["a"] = "2";
        Assert.Equal("1", point.GetAttributes()["a"]);
        Assert.Equal(3, clone.Z);

        var ring = new GmlPolyArc();
        ring.Append(new List<Point3d> { new Point3d(0, 0, 0), new Point3d(10, 0, 0), new Point3d(10, 10, 0) });
        var hole = new GmlPolyArc();
        hole.Append(new List<Point3d> { new Point3d(2, 2, 0), new Point3d(4, 2, 0), new Point3d(4, 4, 0) });
        // The number given to the constructor comes back as the value of both xdata records
        // checked below.
        var polygon = new GmlPolygon(7);
        polygon.AddExterior(ring);
        polygon.AddInterior(hole);
        polygon.SetZ(5);
        // Each part pairs a base geometry with its xdata: the exterior is tagged GML_POLYGON and
        // the interior GML_POLYGON_INTERIOR, both under the KuntaGml application name.
        var parts = polygon.GetBaseGeometriesWithXdata();
        Assert.Equal(new[] { "KuntaGml GML_POLYGON 7", "KuntaGml GML_POLYGON_INTERIOR 7" },
            parts.Select(p => string.Join(" ", p.Value.Select(x => x.AppName + " " + x.Name + " " + x.Value))));
        // SetZ(5) reaches the parts, as the interior's first point shows. The ring passed in keeps
        // its three vertices and gets no attributes.
        Assert.Equal(5, ((PolyArc)parts[1].Key).ArcAt(0).Point1.Z);
        Assert.Equal(3, ring.Count);
        Assert.Empty(ring.GetAttributes());

        var line = new GmlPolyArc();
        line.Append(new List<Point3d> { new Point3d(0, 0, 0), new Point3d(10, 0, 0) });
        var flat = new GmlPolygon();
        flat.AddExterior(line);
        // A polygon whose exterior is just a two-point line gives no parts at all.
        Assert.Empty(flat.GetBaseGeometriesWithXdata());
    }
}
