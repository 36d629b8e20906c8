/*
 * Runs each import command of the plug-in on a small InfraModel sample and checks what ends up in
 * model space. Each command reads the same file: breaklines, plan features, surface triangles,
 * with or without a duplicate-point check, and alignments. Each test asserts on the reported
 * message, the entities, their layers and coordinates, and the xdata written under
 * MILEREXInfraModelInfo. The sample's coordinates are north first, so every expected drawing point
 * swaps the file's first two numbers.
 */
using System;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Xunit;

public class ImportTests : PluginSession
{
    [Fact]
    public void ImportStringsDrawsEachBreaklineAsA3DPolylineWithItsNameAndCode()
    {
        // A well-formed XML file whose root is not LandXML must be refused with a message, before
        // anything is drawn.
        var notIm = Write("other.xml", "<root><a/></root>");
        Assert.Contains("Tiedosto ei ollut InfraModel- tai LandXML-siirtotiedosto.", session.Run("MILEREXImportStrings", notIm));
        Assert.Empty(All<Polyline3d>());

        var output = session.Run("MILEREXImportStrings", Write("road.xml", SampleFile));

        Assert.Contains("2 taiteviivaa piirrettiin kuvaan.", output);
        var lines = All<Polyline3d>();
        // Polylines come back in drawing order, which follows the breaklines' order in the file.
        // The type field is empty, and the code is the breakline's infraCoding value.
        Assert.Equal(new[] { "", "122", "name", "L1" }, Info(lines[0]));
        Assert.Equal(new[] { "", "121", "name", "CL" }, Info(lines[1]));
        // "N E Z" in the file: the drawing's X is the second number.
        Assert.Equal(new[] { new Point3d(200, 100, 10), new Point3d(200, 110, 11), new Point3d(200, 120, 12) }, Vertices(lines[0]));
    }

    [Fact]
    public void ImportPlanFeaturesDrawsLinesAndSymbolsOnTheLayersOfTheMappingFile()
    {
        var output = session.Run("MILEREXImportPlanFeatures", Write("road.xml", SampleFile));

        // Code 999999 is not in the mapping, but f3 is still drawn, so the count is 3: one line
        // and two blocks.
        Assert.Contains("Tuntemattomat InfraCoding-koodit : 999999", output);
        Assert.Contains("3 väylävarustetta piirrettiin kuvaan.", output);
        // The fence's IrregularLine has zero elevations and is drawn as a 2D polyline, not a 3D
        // one.
        var fence = All<Polyline>().Single();
        Assert.Equal("M21100", fence.Layer);
        // The type is the code of the feature that is not IM_coding, and its properties follow as
        // key/value pairs. The name field is empty here, although the plan feature has a name.
        Assert.Equal(new[] { "IM_fence", "311100", "name", "", "fenceType", "verkko" }, Info(fence));
        var inserts = All<BlockReference>();
        // The unknown code falls back to block 0000 on layer M00000. The known code 326110 gets
        // block 1101 on layer M11101.
        Assert.Equal(new[] { "1101", "0000" }, inserts.Select(b => b.Name));
        Assert.Equal(new[] { "M11101", "M00000" }, inserts.Select(b => b.Layer));
        // Location "20 10 1.5" becomes X 10, Y 20, Z 1.5.
        Assert.Equal(new Point3d(10, 20, 1.5), inserts[0].Position);
        using (var tr = Db.TransactionManager.StartTransaction())
        {
            var korko = (AttributeReference)tr.GetObject(inserts[0].AttributeCollection.Cast<ObjectId>().Single(), OpenMode.ForRead);
            Assert.Equal("KORKO", korko.Tag);
            // The block's single attribute carries the elevation 1.5, written with two decimals.
            Assert.Equal("1.50", korko.TextString);
        }
    }

    [Fact]
    public void ImportSurfaceDrawsTheTrianglesAsFacesOnTheSurfaceLayer()
    {
        var output = session.Run("MILEREXImportSurface", Write("road.xml", SampleFile));

        // The sample surface has two faces and four points.
        Assert.Contains("2 kolmiota ja 4 pistettä piirrettiin kuvaan pinnasta 'Pinta'.", output);
        var faces = All<Face>();
        Assert.Equal(2, faces.Count);
        // The layer name is "T", then the surfaceCoding 201100, then "_", then the surface name.
        Assert.All(faces, f => Assert.Equal("T201100_Pinta", f.Layer));
        // Face "1 2 3" uses points 100 200 10, 110 200 11 and 100 210 12, which swap to the three
        // points below.
        Assert.Equal(new[] { new Point3d(200, 100, 10), new Point3d(200, 110, 11), new Point3d(210, 100, 12) },
            Enumerable.Range(0, 3).Select(i => faces[0].GetVertexAt((short)i)));
    }

    [Fact]
    public void ImportSurfaceWithCheckReportsPointsCloserThanTheToleranceAndRefusesOneThatIsNoNumber()
    {
        // "1 1 2" repeats a point, so it is not a real triangle. Point 5 lies 0.0005 horizontally
        // from point 4 (0.0004 and 0.0003 apart) and 0.2 higher.
        var path = Write("road.xml", SampleFile.Replace("<F>2 4 3</F>", "<F>2 4 3</F><F>1 1 2</F>")
            .Replace("</Pnts>", "<P id=\"5\">110.0004 210.0003 13.2</P></Pnts>"));
        // A tolerance that is not a number stops the command before any face is drawn.
        Assert.Contains("Virheellinen toleranssin arvo.", session.Run("MILEREXImportSurfaceWithCheck", path, "abc"));
        Assert.Empty(All<Face>());

        // Enter takes the default tolerance, 0.001.
        var output = session.Run("MILEREXImportSurfaceWithCheck", path, "");

        Assert.Contains("Hylättiin 1 virheellistä kolmiota.", output);
        // The reported difference, 0.2, is the height gap between points 5 and 4. The points are
        // printed as X,Y,Z.
        Assert.Contains("Dulikaattipiste pintamallissa : 210.0003,110.0004,13.2 -- 210,110,13 ero = 0.2", output);
        Assert.Single(output.Split('\n'), l => l.StartsWith("Dulikaattipiste"));
        // Only the two original triangles are drawn. The rejected "1 1 2" adds no face, and the
        // unused point 5 adds none either.
        Assert.Equal(2, All<Face>().Count);
    }

    [Fact]
    public void ImportAlignmentsDrawsLinesArcsAndSpiralsWithTheirNames()
    {
        // Replacing the name renames both the opening and closing tags, so the file stays valid
        // but has no alignment.
        Assert.Contains("Tiedostossa ei ollut yhtään linjageometriaa.",
            session.Run("MILEREXImportAlignments", Write("empty.xml", SampleFile.Replace("Alignments", "Other"))));

        var output = session.Run("MILEREXImportAlignments", Write("road.xml", SampleFile));

        Assert.Contains("Piirrettiin 1 linjageometriaa.", output);
        // Line e1 runs from 0 0 to 0 100 in the file, which is (0,0) to (100,0) in the drawing.
        var line = All<Line>().Single();
        var arc = All<Arc>().Single();
        var spiral = All<Polyline>().Single();
        // Every element goes on "Linja_" followed by the alignment's name.
        Assert.All(new Entity[] { line, arc, spiral }, e => Assert.Equal("Linja_CL", e.Layer));
        Assert.Equal(new Point3d(0, 0, 0), line.StartPoint);
        Assert.Equal(new Point3d(100, 0, 0), line.EndPoint);
        // The file center "-100 100" swaps to (100,-100). The radius is 100, the distance to both
        // ends.
        Assert.Equal(new Point3d(100, -100, 0), arc.Center);
        Assert.Equal(100, arc.Radius);
        // Clockwise from (100,0) to (200,-100): drawn counter-clockwise from the end to the start.
        Assert.Equal(new Point3d(200, -100, 0), arc.StartPoint);
        // The computed end point carries floating-point error, so it is compared within a
        // tolerance.
        Assert.Equal(new Point3d(100, 0, 0), arc.EndPoint, new PointComparer());
        Assert.Equal(new Point2d(200, -100), spiral.GetPoint2dAt(0));
        // Spiral end "-150 300" swaps to (300,-150). The spiral is drawn as a polyline, so only
        // its first and last vertices are checked.
        Assert.Equal(new Point2d(300, -150), spiral.GetPoint2dAt(spiral.NumberOfVertices - 1));
        // The arc carries the alignment's code 121 but its own element name, e2.
        Assert.Equal(new[] { "", "121", "name", "e2" }, Info(arc));
    }

    /// <summary>
    /// Treats points as equal when they are less than 1e-9 apart.
    /// </summary>
    private sealed class PointComparer : System.Collections.Generic.IEqualityComparer<Point3d>
    {
        public bool Equals(Point3d a, Point3d b) => a.DistanceTo(b) < 1e-9;
        /// <summary>
        /// A constant hash puts every point in one bucket, so Equals alone decides equality.
        /// </summary>
        public int GetHashCode(Point3d p) => 0;
    }
}
