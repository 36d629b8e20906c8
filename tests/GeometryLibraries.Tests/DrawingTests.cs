/*
 * Tests the drawing library's geometry types: BoundingBox ordering its corners, formatting,
 * partitioning and ring output, and SwitchXy on each kind of GeometryPacket, including a mapped
 * packet and an empty geometry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Garnotro.Base.Drawing.Extensions;
using GARNOTRO.Base.Drawing;
using GARNOTRO.Base.Drawing.Entity;
using VidLibNet;
using Xunit;

public class DrawingTests
{
    /// <summary>
    /// Rounding to nine decimals hides floating-point error from the arc math, so exact comparison
    /// works.
    /// </summary>
    private static void Near(double x, double y, double z, Point3d p)
    {
        Assert.Equal(new[] { x, y, z }, new[] { Math.Round(p.X, 9), Math.Round(p.Y, 9), Math.Round(p.Z, 9) });
    }

    [Fact]
    public void BoundingBoxNormalisesCornersAndPartitions()
    {
        // Corners given upper right first come out ordered, and the EPSG code is taken from the
        // end of the srs name.
        var box = new BoundingBox(4, 4, 0, 0, "http://www.opengis.net/gml/srs/epsg.xml#3067");
        Assert.Equal("0,0,4,4", box.ToString());
        Assert.Equal("0,0,4,4,EPSG:3067", box.ToStringWithEpsg());
        Assert.Equal(box.ToString(), new BoundingBox(new Point3d(0, 0, 0), new Point3d(4, 4, 0)).ToString());
        Assert.Equal("0 0", box.LowerLeftAsString);
        Assert.Equal("4 4", box.UpperRightAsString);
        Assert.Equal(16, box.GetArea());
        Assert.True(BoundingBox.Empty.IsEmpty);
        Assert.False(box.IsEmpty);

        // Partition(1) cuts the 4 by 4 box into 16 unit cells, stepping along x first, then y.
        Assert.Equal(new[] { "0,0,1,1", "1,0,2,1", "0,1,1,2", "1,1,2,2" }, box.Partition(1).Take(4).Select(b => b.ToString()));
        Assert.Equal(16, box.Partition(1).Count);
        // Every cell keeps the parent's EPSG code.
        Assert.Equal(new[] { "3067" }, box.Partition().Select(b => b.Epsg).Distinct());
        // Closed ring: five vertices, starting at 0,0, going to 4,0, and the fifth repeating the
        // first.
        var ring = box.ToPolyline();
        Assert.Equal(5, ring.Count);
        Near(4, 0, 0, ring.get_VertexAt(1));
        Near(0, 0, 0, ring.get_VertexAt(4));
    }

    [Fact]
    public void SwitchXySwapsEveryKindOfGeometry()
    {
        var polyLine = new PolyLine();
        polyLine.Append(new[] { new Point3d(1, 2, 3), new Point3d(4, 5, 6) });
        // A half circle from (1,0) to (-1,0) through (0,1).
        var arc = new PolyArc(new Arc(new Line(new Point3d(1, 0, 0), new Point3d(-1, 0, 0)), new Point3d(0, 1, 0)));
        var block = new Block(new Point3d(1, 2, 0), "KAIVO", 2, 3, 0.5) { ZScale = 4 };
        var aligned = new Text("a", new Point3d(1, 2, 0), 1) { AlignmentPoint = new Point3d(3, 4, 0), Justify = Text.JustifyType.Middle };
        var plain = new Text("b", new Point3d(5, 6, 0), 1);
        var xdata = new List<Xdata>();
        var packets = new GeometryPacket[]
        {
            new GeometryPacket(new Point3d(1, 2, 3)), new GeometryPacket(new Line(new Point3d(1, 2, 3), new Point3d(4, 5, 6))),
            new GeometryPacket(polyLine), new GeometryPacket(arc), new GeometryPacket(block), new GeometryPacket(aligned),
            new MappedGeometryPacket(new GeometryPacket(plain, new RenderSettings(), xdata), "tie", new Dictionary<string, string>()),
            new GeometryPacket(new Geometry()),
        };
        foreach (var packet in packets)
            packet.SwitchXy();

        Near(2, 1, 3, (Point3d)packets[0].Geometry);
        Near(5, 4, 6, ((Line)packets[1].Geometry).Point2);
        // The polyline is replaced by a new one with x and y swapped and z negated; the original
        // keeps its vertices.
        var switchedLine = (PolyLine)packets[2].Geometry;
        Near(2, 1, -3, switchedLine.get_VertexAt(0));
        Near(1, 2, 3, polyLine.get_VertexAt(0));
        // The half circle through (0, 1) becomes the one through (1, 0).
        Near(1, 0, 0, ((PolyArc)packets[3].Geometry).ArcAt(0).Interpolate(0.5));
        var b = (Block)packets[4].Geometry;
        Near(2, 1, 0, b.InsertPt);
        // Scales and rotation are kept, and the attributes collection is the same object, not a
        // copy.
        Assert.Equal(new object[] { "KAIVO", 2.0, 3.0, 4.0, 0.5 }, new object[] { b.Name, b.XScale, b.YScale, b.ZScale, b.RotRad });
        Assert.Same(block.Attributes, b.Attributes);
        // Aligned text swaps its alignment point and keeps its justification; plain text still has
        // none.
        var t = (Text)packets[5].Geometry;
        Near(4, 3, 0, t.AlignmentPoint);
        Assert.Equal(Text.JustifyType.Middle, t.Justify);
        var mapped = (MappedGeometryPacket)packets[6];
        Near(6, 5, 0, ((Text)mapped.Geometry).InsertionPoint);
        Assert.Null(((Text)mapped.Geometry).AlignmentPoint);
        Assert.Same(xdata, mapped.Xdata);
        // A packet with an empty Geometry ends up with null.
        Assert.Null(packets[7].Geometry);
    }
}
