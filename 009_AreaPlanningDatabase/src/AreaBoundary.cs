using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace AreaPlanningDatabase
{
    /// <summary>
    /// The area inside a boundary of the drawing, a polyline or an MPolygon, to test drawing
    /// objects against. An infinite area, or one without a boundary, holds every point.
    /// </summary>
    public class AreaBoundary
    {
        // Each ring as points; an arc is followed along by pieces of at most 10 degrees.
        private readonly List<List<Point2d>> rings = new List<List<Point2d>>();
        private bool isClosed;

        public AreaBoundary()
        {
        }

        public AreaBoundary(ObjectId boundaryId)
        {
            BoundaryId = boundaryId;
        }

        /// <summary>Reads the boundary's rings from the drawing.</summary>
        public ObjectId BoundaryId
        {
            set
            {
                rings.Clear();
                isClosed = false;
                if (value.IsNull || !value.IsValid)
                    return;
                using (Transaction tr = Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
                {
                    var entity = tr.GetObject(value, OpenMode.ForRead, false, true);
                    if (entity is Polyline pline)
                    {
                        var ring = new List<Point2d>();
                        for (int i = 0; i < pline.NumberOfVertices; i++)
                            AddPiece(ring, pline.GetPoint2dAt(i), pline.GetPoint2dAt((i + 1) % pline.NumberOfVertices), pline.GetBulgeAt(i));
                        rings.Add(ring);
                        isClosed = pline.NumberOfVertices > 2 && (pline.Closed || pline.GetPoint2dAt(0).IsEqualTo(pline.GetPoint2dAt(pline.NumberOfVertices - 1)));
                    }
                    else if (entity is MPolygon mpolygon)
                    {
                        for (int i = 0; i < mpolygon.NumMPolygonLoops; i++)
                        {
                            if (mpolygon.GetLoopDirection(i) == LoopDirection.Annotation)
                                continue;
                            var vertices = new List<BulgeVertex>();
                            foreach (BulgeVertex vertex in mpolygon.GetMPolygonLoopAt(i))
                                vertices.Add(vertex);
                            var ring = new List<Point2d>();
                            for (int j = 0; j < vertices.Count; j++)
                                AddPiece(ring, vertices[j].Vertex, vertices[(j + 1) % vertices.Count].Vertex, vertices[j].Bulge);
                            rings.Add(ring);
                        }
                        isClosed = rings.Count > 0;
                    }
                    tr.Commit();
                }
            }
        }

        public bool IsClosed => isClosed;

        public bool IsInfinite { get; set; }

        /// <summary>The first point of the boundary.</summary>
        public Point2d StartPoint => rings.Count > 0 && rings[0].Count > 0 ? rings[0][0] : new Point2d(0, 0);

        /// <summary>
        /// Inside the area: an odd number of the boundary's rings go around the point. Without a
        /// closed boundary only an infinite area holds points.
        /// </summary>
        public bool IsInside(Point2d point)
        {
            if (IsInfinite)
                return true;
            if (!isClosed)
                return false;
            bool inside = false;
            foreach (var ring in rings)
            {
                for (int i = 0, j = ring.Count - 1; i < ring.Count; j = i++)
                {
                    if ((ring[i].Y > point.Y) != (ring[j].Y > point.Y) &&
                        point.X < (ring[j].X - ring[i].X) * (point.Y - ring[i].Y) / (ring[j].Y - ring[i].Y) + ring[i].X)
                        inside = !inside;
                }
            }
            return inside;
        }

        /// <summary>Every point is inside.</summary>
        public bool IsInside(Point2dCollection points)
        {
            foreach (Point2d point in points)
            {
                if (!IsInside(point))
                    return false;
            }
            return true;
        }

        /// <summary>Adds the start of the piece from a to b and, for an arc, the points along it.</summary>
        private static void AddPiece(List<Point2d> ring, Point2d a, Point2d b, double bulge)
        {
            ring.Add(a);
            if (bulge == 0)
                return;
            // Included angle 4 atan(bulge), positive counterclockwise, around the arc's centre.
            double angle = 4 * System.Math.Atan(bulge);
            double chord = a.GetDistanceTo(b);
            if (chord == 0)
                return;
            double radius = chord / (2 * System.Math.Sin(System.Math.Abs(angle) / 2));
            var middle = new Point2d((a.X + b.X) / 2, (a.Y + b.Y) / 2);
            // From the chord's middle to the centre: to the left for a counterclockwise arc of less than half a turn.
            double toCentre = radius * System.Math.Cos(angle / 2) * System.Math.Sign(angle);
            var centre = new Point2d(middle.X - (b.Y - a.Y) / chord * toCentre, middle.Y + (b.X - a.X) / chord * toCentre);
            double start = System.Math.Atan2(a.Y - centre.Y, a.X - centre.X);
            int steps = (int)System.Math.Ceiling(System.Math.Abs(angle) / (System.Math.PI / 18));
            for (int k = 1; k < steps; k++)
            {
                double t = start + angle * k / steps;
                ring.Add(new Point2d(centre.X + radius * System.Math.Cos(t), centre.Y + radius * System.Math.Sin(t)));
            }
        }
    }
}
