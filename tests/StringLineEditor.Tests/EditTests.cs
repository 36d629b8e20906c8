/*
 * Tests StringLineEditor geometry commands on entities built in the drawing. The commands covered
 * are string cleanup, conversions between lines, 2D and 3D polylines, segment deletion, sorting
 * unpaired elevation marks, flow and slope marks, extending lines to a face surface, and building
 * string lines from cross-sections. Input strings stand for what a user types: handles, points as
 * "x,y[,z]", an empty line to end a selection, and letters to answer prompts. Results are checked
 * through the summary messages and the entities left in the drawing. Section and SetPointData
 * build the cross-sections with per-vertex PL xdata used by the last two tests.
 */
using System;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using StringLineEditor;
using Xunit;

public class EditTests : PluginSession
{
    [Fact]
    public void StringsCleanupRemovesDuplicateAndNeedlessPointsAndLinesLyingOnOthers()
    {
        // An empty selection fails before the options dialog, so no dialog handler is needed yet.
        Assert.Contains("Selection failed.", session.Run("MILEREXStringsCleanup", ""));
        // 1.0005 lies within the 0.004 tolerance of 1, and both lie on the chord from 0,0 to 2,0,
        // so both are needless points.
        var points = new[] { new Point3d(0, 0, 0), new Point3d(1, 0, 0), new Point3d(1.0005, 0, 0), new Point3d(2, 0, 0), new Point3d(3, 1, 0) };
        // The second string is the first reversed, and the third lies along their common stretch;
        // the string at y=5 touches nothing and must survive unchanged.
        var handles = Add(Polyline3d(points), Polyline3d(Enumerable.Reverse(points).ToArray()), Polyline3d(new Point3d(0.5, 0, 0), new Point3d(1.5, 0, 0)),
                          Polyline3d(new Point3d(0, 5, 0), new Point3d(3, 5, 0)));
        OnDialog<CleanupOptionsForm>(form =>
        {
            Assert.Equal(0.004, form.Tolerance);
            Assert.True(form.DuplicateLines && form.DuplicatePoints && form.CoPlanarLines && form.CoPlanarPoints);
            Press(form, System.Windows.Forms.DialogResult.OK);
        });

        var output = session.Run("MILEREXStringsCleanup", handles, "");

        // Two lines go, the duplicate string and the short one lying on it, and two points go, at
        // x=1 and x=1.0005.
        Assert.Contains("Poistettiin 2 taiteviivaa ja 2 taitepistettä.", output);
        var lines = All<Polyline3d>();
        Assert.Equal(2, lines.Count);
        Assert.Equal(new[] { new Point3d(0, 5, 0), new Point3d(3, 5, 0) }, Vertices(lines[0]));
        // The surviving string keeps the reversed vertex order, with only the chord points
        // removed.
        Assert.Equal(new[] { new Point3d(3, 1, 0), new Point3d(2, 0, 0), new Point3d(0, 0, 0) }, Vertices(lines[1]));
    }

    [Fact]
    public void Lines23DPolylinesRedrawsLinesAndPolylinesAs3DPolylinesKeepingTheirLookAndData()
    {
        Prepare("APP", "Reuna");
        var line = new Line(new Point3d(0, 0, 1), new Point3d(5, 0, 2)) { Layer = "Reuna", ColorIndex = 3 };
        line.XData = XData("APP", "tieto");
        var pline = Polyline(new Point2d(0, 0), new Point2d(1, 0), new Point2d(1, 1));
        pline.Elevation = 4;
        pline.Closed = true;
        var handles = Add(line, pline);
        // An existing 3D polyline is included in the selection; it is reported and not counted
        // among the converted.
        var existing = Add(Polyline3d(new Point3d(0, 0, 0), new Point3d(1, 1, 1)));

        var output = session.Run("MILEREXLines23DPolylines", handles + " " + existing, "");

        Assert.Contains("Viiva on jo 3d-polyline.", output);
        Assert.Contains("Muutettiin 2 viivaa.", output);
        Assert.Empty(All<Line>());
        Assert.Empty(All<Polyline>());
        // Skip(1) drops the 3D polyline that existed before the command, which comes first in the
        // list.
        var converted = All<Polyline3d>().Skip(1).ToList();
        Assert.Equal("Reuna", converted[0].Layer);
        Assert.Equal(3, converted[0].ColorIndex);
        Assert.Equal("tieto", converted[0].GetXDataForApplication("APP").AsArray()[1].Value);
        Assert.Equal(new[] { new Point3d(0, 0, 1), new Point3d(5, 0, 2) }, Vertices(converted[0]));
        Assert.True(converted[1].Closed);
        // The 2D polyline's Elevation 4 becomes the Z of each vertex, and Closed carries over.
        Assert.Equal(new[] { new Point3d(0, 0, 4), new Point3d(1, 0, 4), new Point3d(1, 1, 4) }, Vertices(converted[1]));
    }

    [Fact]
    public void Polylines3dTo2dRedrawsThemAsPolylinesAtElevationZero()
    {
        var pline = Polyline3d(new Point3d(0, 0, 1), new Point3d(5, 0, 2), new Point3d(5, 5, 3));
        pline.Closed = true;
        pline.ColorIndex = 5;

        // Z values 1, 2 and 3 are dropped, giving a closed polyline at elevation 0 with the same
        // color.
        Assert.Contains("Muutettiin 1 polylineä.", session.Run("MILEREXPolylines3dTo2d", Add(pline), ""));

        Assert.Empty(All<Polyline3d>());
        var flat = All<Polyline>().Single();
        Assert.Equal(new[] { new Point2d(0, 0), new Point2d(5, 0), new Point2d(5, 5) }, Enumerable.Range(0, 3).Select(flat.GetPoint2dAt));
        Assert.Equal(0, flat.Elevation);
        Assert.True(flat.Closed);
        Assert.Equal(5, flat.ColorIndex);
    }

    [Fact]
    public void DeletePolylineSegmentSplitsAnOpenPolylineAndOpensAClosedOne()
    {
        Add(Polyline(new Point2d(0, 0), new Point2d(10, 0), new Point2d(10, 10), new Point2d(20, 10)));

        // 10,4 lies on the middle segment (10,0)–(10,10); removing it leaves two two-vertex
        // pieces.
        session.Run("MILEREXDeletePolylineSegment", "10,4");

        var pieces = All<Polyline>();
        Assert.Equal(2, pieces.Count);
        Assert.Equal(new[] { new Point2d(0, 0), new Point2d(10, 0) }, Enumerable.Range(0, 2).Select(pieces[0].GetPoint2dAt));
        Assert.Equal(new[] { new Point2d(10, 10), new Point2d(20, 10) }, Enumerable.Range(0, 2).Select(pieces[1].GetPoint2dAt));

        var square = Polyline(new Point2d(100, 0), new Point2d(110, 0), new Point2d(110, 10), new Point2d(100, 10));
        square.Closed = true;
        Add(square);
        // 100,5 lies on the closing segment (100,10)–(100,0); removing it opens the same entity,
        // so its handle is unchanged.
        session.Run("MILEREXDeletePolylineSegment", "100,5");
        var opened = All<Polyline>().Last();
        Assert.Equal(square.Handle, opened.Handle);
        Assert.False(opened.Closed);
    }

    [Fact]
    public void SeparateConnectionElevationsMovesMarksWithoutAPairToTheLayerWithC()
    {
        Prepare("APP", "KORKO");
        var paired = new Line(new Point3d(0, 0, 0), new Point3d(10, 0, 0)) { Layer = "KORKO" };
        var pairedText = new DBText { TextString = "12.34", AlignmentPoint = new Point3d(10, 0, 0), Layer = "KORKO" };
        var lonelyText = new DBText { TextString = "13.00", AlignmentPoint = new Point3d(50, 50, 0), Layer = "KORKO" };
        var lonelyLine = new Line(new Point3d(0, 20, 0), new Point3d(10, 20, 0)) { Layer = "KORKO" };
        // A text starting with "c" that has no line is expected to stay on KORKO, unlike the plain
        // lonely text.
        var sectionText = new DBText { TextString = "c 4,141", AlignmentPoint = new Point3d(70, 0, 0), Layer = "KORKO" };
        var handles = Add(paired, pairedText, lonelyText, lonelyLine, sectionText);
        var circle = Add(new Circle(new Point3d(90, 90, 0), Vector3d.ZAxis, 1));

        // After the selection the command asks for a sample mark; a circle is refused and no
        // entity changes layer.
        Assert.Contains("Valittu kohde ei ollut Water&Sewer korkeusmerkintä.",
            session.Run("MILEREXSeparateConnectionElevations", handles, "", circle));
        Assert.All(All<Entity>().Where(e => !(e is Circle)), e => Assert.Equal("KORKO", e.Layer));

        session.Run("MILEREXSeparateConnectionElevations", handles, "", pairedText.Handle.ToString());

        // The text at the paired line's end stays with it; the lonely text and lonely line move to
        // KORKO_c.
        Assert.Equal(new[] { "KORKO", "KORKO", "KORKO_c", "KORKO_c", "KORKO" },
            All<Entity>().Where(e => !(e is Circle)).Select(e => e.Layer));
    }

    [Fact]
    public void FlowDirectionArrowsAreInsertedForEachSegmentAndErasedAgain()
    {
        // Three vertices give two segments and so two arrows.
        var handle = Add(Polyline3d(new Point3d(0, 0, 5), new Point3d(10, 0, 6), new Point3d(20, 0, 4)));

        Assert.Contains("Piirrettiin 2 nuolta.", session.Run("MILEREXDrawFlowDirectionArrows", handle, ""));

        var arrows = All<BlockReference>();
        Assert.All(arrows, a => Assert.Equal("krli01", a.Name));
        Assert.All(arrows, a => Assert.Equal("Virtaussuuntanuolet", a.Layer));
        // The first arrow sits at the segment midpoint with averaged Z: (0+10)/2 = 5 and (5+6)/2 =
        // 5.5.
        Assert.Equal(new Point3d(5, 0, 5.5), arrows[0].Position);
        // The first segment rises from 5 to 6, so its arrow points back toward the start (π); the
        // second falls from 6 to 4, so it points forward (0).
        Assert.Equal(Math.PI, arrows[0].Rotation, 9);
        Assert.Equal(0, arrows[1].Rotation, 9);
        Assert.Contains("Poistettiin 2 kohdetta.", session.Run("MILEREXEraseFlowDirectionArrows", "ALL", ""));
        Assert.Empty(All<BlockReference>());
    }

    [Fact]
    public void SlopeDirectionMarksPointDownhillFromEachContourBetweenThePicks()
    {
        Prepare("APP", "KK");
        // Contours lie at y = 10, 5, 0 with elevations 10, 7.5, 5, so height falls as y falls.
        var contours = new[] { 10.0, 7.5, 5.0 }.Select((z, i) =>
        {
            var c = Polyline(new Point2d(0, 10 - 5 * i), new Point2d(20, 10 - 5 * i));
            c.Elevation = z;
            c.Layer = "KK";
            return c;
        }).ToArray();
        Add(contours);
        var text = Add(new DBText { TextString = "x", Position = new Point3d(50, 50, 0) });
        Assert.Contains("Osoitettu kohde ei ollut viivakohde.", session.Run("MILEREXDrawSlopeDirectionMarks", text));

        // The two picks span all three contours along x=5, starting at the low end.
        var output = session.Run("MILEREXDrawSlopeDirectionMarks", "5,0,5", "5,10,10");

        Assert.Contains("vaihdetaan", output);
        Assert.Contains("Piirrettiin 3 viettoviivaa.", output);
        var marks = All<Line>();
        Assert.All(marks, m => Assert.Equal("Viettoviiva", m.Layer));
        // One mark starts where the pick line crosses each contour, at that contour's elevation;
        // the order is compared by Y, since creation order is not fixed.
        Assert.Equal(new[] { new Point3d(5, 10, 10), new Point3d(5, 5, 7.5), new Point3d(5, 0, 5) }.OrderBy(p => p.Y),
            marks.Select(m => m.StartPoint).OrderBy(p => p.Y));
        // Each mark runs 0.5 toward lower y, which here is downhill.
        Assert.All(marks, m => Assert.Equal(m.StartPoint + new Vector3d(0, -0.5, 0), m.EndPoint));
        Assert.Contains("Poistettiin 3 kohdetta.", session.Run("MILEREXEraseSlopeDirectionMarks", "ALL", ""));
    }

    [Fact]
    public void ExtendLinesToSurfaceTrimsLinesCrossingTheTrianglesAndExtendsThoseShortOfThem()
    {
        // The two faces cover the square from 0 to 10 at z=0 and act as the surface.
        var faces = Add(new Face(new Point3d(0, 0, 0), new Point3d(10, 0, 0), new Point3d(0, 10, 0), true, true, true, true),
                        new Face(new Point3d(10, 0, 0), new Point3d(10, 10, 0), new Point3d(0, 10, 0), true, true, true, true));
        // shortLine stops at z=1 above the surface and is extended down to it; crossing passes
        // through it and is cut at z=0.
        var shortLine = new Line(new Point3d(5, 5, 5), new Point3d(5, 5, 1));
        var crossing = new Line(new Point3d(2, 2, 3), new Point3d(2, 2, -1));
        var pline = Polyline3d(new Point3d(8, 8, 4), new Point3d(8, 8, 2), new Point3d(8, 8, -2), new Point3d(8, 8, -6));
        var lines = Add(shortLine, crossing, pline);

        var output = session.Run("MILEREXExtendLinesToSurface", faces, "", lines, "");

        // crossing and the 3D polyline are trimmed and shortLine is extended.
        Assert.Contains("Katkaistiin 2 viivaa, jatkettiin 1 viivaa.", output);
        var result = All<Line>();
        Assert.Equal(new Point3d(5, 5, 0), result[0].EndPoint);
        Assert.Equal(new Point3d(2, 2, 3), result[1].StartPoint);
        Assert.Equal(new Point3d(2, 2, 0), result[1].EndPoint);
        // The end nearer to the crossing is moved there, so the shorter part goes.
        Assert.Equal(new[] { new Point3d(8, 8, 0), new Point3d(8, 8, -2), new Point3d(8, 8, -6) }, Vertices(All<Polyline3d>().Single()));
    }

    /// <summary>
    /// Cross-sections are drawn on this layer, so results can be told apart from them later.
    /// </summary>
    private const string SectionLayer = "Poikkileikkausviivat";

    /// <summary>A cross-section at a station: its points lie at the given X, at Y = station, Z = X / 10.</summary>
    private static Polyline3d Section(double station, params double[] xs)
    {
        // For example, x = -5 gives the point (-5, station, -0.5).
        var points = xs.Select(x => new Point3d(x, station, x / 10)).ToArray();
        var pline = Polyline3d(points);
        pline.Layer = SectionLayer;
        return pline;
    }

    /// <summary>Gives each vertex its point data: code, surface height, station, section edge flag.</summary>
    private static void SetPointData(Polyline3d section, double station, double[] codes, double[] edges)
    {
        // codes and edges are read by vertex index, so each needs at least one entry per vertex;
        // the xdata holds code, the vertex's own Z, station and edge flag.
        using (var tr = Db.TransactionManager.StartTransaction())
        {
            int i = 0;
            foreach (ObjectId id in section)
            {
                var v = (PolylineVertex3d)tr.GetObject(id, OpenMode.ForWrite);
                v.XData = XData("PL", codes[i], v.Position.Z, station, edges[i]);
                i++;
            }
            tr.Commit();
        }
    }

    [Fact]
    public void CombineCrossSectionsJoinsPointsOfTheSameCodeIntoStringLines()
    {
        Prepare("PL", SectionLayer);
        var stations = new[] { 0.0, 10.0, 20.0 };
        // The middle section has no point at x=0, so code 121 is missing at station 10.
        var sections = stations.Select((s, i) => i == 1 ? Section(s, -5, 5) : Section(s, -5, 0, 5)).ToArray();
        Add(sections);
        for (int i = 0; i < 3; i++)
            SetPointData(sections[i], stations[i], i == 1 ? new[] { 122.0, 122 } : new[] { 122.0, 121, 122 }, new double[3]);
        var handles = string.Join(" ", sections.Select(s => s.Handle.ToString()));

        // Answering E yields two string lines; the next run's default answer yields three, one
        // more than E.
        Assert.Contains("Piirrettiin 2 taiteviivaa 3 poikkileikkauksesta.", session.Run("MILEREXCombineCrossSections", handles, "", "E"));
        // Enter answers the default, K.
        Assert.Contains("Piirrettiin 3 taiteviivaa 3 poikkileikkauksesta.", session.Run("MILEREXCombineCrossSections", handles, "", ""));

        // Indexes 2 and 3 are lines from the second run, since the first run added the first two.
        var lines = All<Polyline3d>().Where(p => p.Layer != SectionLayer).ToList();
        Assert.Equal(new[] { "", "122", "name", "122_1" }, Info(lines[2]));
        // The code-122 points at x=-5 join across all three stations, with Z = -5/10.
        Assert.Equal(new[] { new Point3d(-5, 0, -0.5), new Point3d(-5, 10, -0.5), new Point3d(-5, 20, -0.5) }, Vertices(lines[2]));
        Assert.Equal(new[] { "", "121", "name", "121_1" }, Info(lines[3]));
        // The code-121 line joins stations 0 and 20 directly, skipping the middle section that
        // lacks it.
        Assert.Equal(new[] { new Point3d(0, 0, 0), new Point3d(0, 20, 0) }, Vertices(lines[3]));
    }

    [Fact]
    public void CrossSectionCleanupRemovesVerticesOnTheChordButKeepsSectionEdgesWhenAsked()
    {
        Prepare("PL", SectionLayer);
        // With Z = x/10, all five points lie on the chord, so every inner point is a removal
        // candidate.
        var section = Section(0, -10, -5, 0, 5, 10);
        var handle = Add(section);
        SetPointData(section, 0, new double[5], new double[] { 0, 1, 0, 0, 0 });

        // A non-numeric tolerance is rejected with a message.
        Assert.Contains("Virheellinen toleranssin arvo.", session.Run("MILEREXCrossSectionCleanup", handle, "", "abc"));
        var output = session.Run("MILEREXCrossSectionCleanup", handle, "", "0.005", "K");

        // K keeps section edges: x=0 and x=5 are removed, x=-5 stays because its edge flag is 1,
        // and both ends stay.
        Assert.Contains("Poistettu 2 taitepistettä 1 viivasta.", output);
        Assert.Equal(new[] { -10.0, -5, 10 }, Vertices(All<Polyline3d>().Single()).Select(p => p.X));
    }
}
