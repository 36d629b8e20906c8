using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace AreaPlanningDatabase
{
    /// <summary>
    /// Writes the SQL of the plan and map tables: SELECT, INSERT, UPDATE and DELETE statements with
    /// their values as literals, and drawing geometry as Oracle Spatial values (MDSYS.SDO_GEOMETRY in
    /// the coordinate system SrId, MDSYS.SDO_POINT_TYPE), every coordinate less originPt.
    /// </summary>
    public class SqlBuilder
    {
        public enum ColumnType
        {
            /// <summary>An MDSYS.SDO_POINT_TYPE column, written with PointToString.</summary>
            Point,
            /// <summary>An MDSYS.SDO_GEOMETRY column, written with BuildValue.</summary>
            AnyGeometry
        }

        /// <summary>
        /// The geometry columns of the plan and map tables. Their values are SQL expressions and go
        /// into a statement as they are; all other values are quoted.
        /// </summary>
        public Dictionary<string, ColumnType> ColumnTypes { get; } = new Dictionary<string, ColumnType>
        {
            { "PLANBOUNDARY", ColumnType.AnyGeometry },
            { "BORDERGEOMETRY", ColumnType.AnyGeometry },
            { "LINEGEOMETRY", ColumnType.AnyGeometry },
            { "PGGEOMETRY", ColumnType.AnyGeometry },
            { "GEOMETRY", ColumnType.AnyGeometry },
            { "INFOPOSITION", ColumnType.Point },
            { "TEXTPT", ColumnType.Point },
            { "LINETEXTPT", ColumnType.Point },
            { "USAGEPT", ColumnType.Point },
            { "SYMBOLPT", ColumnType.Point },
        };

        /// <summary>The SRID of the geometries written; empty gives none (NULL).</summary>
        public string SrId { get; set; } = "";

        /// <summary>The point that becomes (0,0), such as the upper left corner of a plan legend.</summary>
        public Point2d originPt { get; set; } = new Point2d(0, 0);

        public string BuildSelect(string tableName, List<string> columns, Dictionary<string, string> keyData)
        {
            return "SELECT " + string.Join(",", columns) + " FROM " + tableName + Where(keyData);
        }

        public string BuildInsert(string tableName, Dictionary<string, string> columnData)
        {
            return "INSERT INTO " + tableName + " (" + string.Join(",", columnData.Keys) + ") VALUES ("
                + string.Join(",", columnData.Select(column => Value(column.Key, column.Value))) + ")";
        }

        public string BuildUpdate(string tableName, Dictionary<string, string> columnData, Dictionary<string, string> keyData)
        {
            return "UPDATE " + tableName + " SET " + string.Join(",", columnData.Select(column => column.Key + " = " + Value(column.Key, column.Value)))
                + Where(keyData);
        }

        public string BuildDelete(string tableName, Dictionary<string, string> keyData)
        {
            return "DELETE FROM " + tableName + Where(keyData);
        }

        private string Where(Dictionary<string, string> keyData)
        {
            if (keyData == null || keyData.Count == 0)
                return "";
            return " WHERE " + string.Join(" AND ", keyData.Select(key => key.Key + (key.Value == null ? " IS NULL" : " = " + Value(key.Key, key.Value))));
        }

        private string Value(string column, string value)
        {
            if (value == null)
                return "NULL";
            if (ColumnTypes.ContainsKey(column))
                return value == "" ? "NULL" : value;
            return "'" + value.Replace("'", "''") + "'";
        }

        public string DoubleToString(double value)
        {
            return value.ToString("R", CultureInfo.InvariantCulture);
        }

        public string PointToString(Point2d point)
        {
            return "MDSYS.SDO_POINT_TYPE(" + Coordinates(point) + ", NULL)";
        }

        public string PointToString(Point3d point)
        {
            return PointToString(new Point2d(point.X, point.Y));
        }

        public string JustificationToString(TextHorizontalMode mode)
        {
            switch (mode)
            {
                case TextHorizontalMode.TextCenter: return "CENTER";
                case TextHorizontalMode.TextRight: return "RIGHT";
                case TextHorizontalMode.TextAlign: return "ALIGNED";
                case TextHorizontalMode.TextMid: return "MIDDLE";
                case TextHorizontalMode.TextFit: return "FIT";
                default: return "LEFT";
            }
        }

        public string JustificationToString(TextVerticalMode mode)
        {
            switch (mode)
            {
                case TextVerticalMode.TextBottom: return "BOTTOM";
                case TextVerticalMode.TextVerticalMid: return "MIDDLE";
                case TextVerticalMode.TextTop: return "TOP";
                default: return "BASELINE";
            }
        }

        /// <summary>A point geometry.</summary>
        public string BuildValue(Point3d point)
        {
            return "MDSYS.SDO_GEOMETRY(2001, " + Srid + ", " + PointToString(point) + ", NULL, NULL)";
        }

        /// <summary>A line, or with isPolygon an area bounded by the polyline; "" for too few vertices.</summary>
        public string BuildValue(Polyline pline, bool isPolygon)
        {
            var chain = new Chain();
            for (int i = 0; i < pline.NumberOfVertices; i++)
                chain.Add(pline.GetPoint2dAt(i), pline.GetBulgeAt(i));
            return isPolygon ? Polygon(new List<Chain> { chain }) : Line(chain, pline.Closed);
        }

        /// <summary>An area of the exterior loops of the MPolygon less its interior loops.</summary>
        public string BuildValue(MPolygon mpolygon)
        {
            var rings = new List<Chain>();
            for (int i = 0; i < mpolygon.NumMPolygonLoops; i++)
            {
                var direction = mpolygon.GetLoopDirection(i);
                if (direction == LoopDirection.Annotation)
                    continue;
                var chain = new Chain { IsHole = direction == LoopDirection.Interior };
                foreach (BulgeVertex vertex in mpolygon.GetMPolygonLoopAt(i))
                    chain.Add(vertex.Vertex, vertex.Bulge);
                rings.Add(chain);
            }
            return Polygon(rings);
        }

        /// <summary>
        /// The geometry of a drawing entity: curves as lines (or, with isPolygon, as the areas they
        /// bound), fills and faces as areas, a block reference as its insertion point; "" for an
        /// entity that has no such geometry, such as a text.
        /// </summary>
        public string BuildValue(Entity entity, bool isPolygon, Transaction tr)
        {
            var chain = new Chain();
            switch (entity)
            {
                case Polyline pline:
                    return BuildValue(pline, isPolygon);
                case MPolygon mpolygon:
                    return BuildValue(mpolygon);
                case BlockReference blockRef:
                    return BuildValue(blockRef.Position);
                case Polyline2d pline2d:
                    foreach (ObjectId vertexId in pline2d)
                    {
                        var vertex = tr.GetObject(vertexId, OpenMode.ForRead) as Vertex2d;
                        var position = pline2d.VertexPosition(vertex);
                        chain.Add(new Point2d(position.X, position.Y), vertex.Bulge);
                    }
                    return isPolygon ? Polygon(new List<Chain> { chain }) : Line(chain, pline2d.Closed);
                case Line line:
                    chain.Add(line.StartPoint, 0);
                    chain.Add(line.EndPoint, 0);
                    return Line(chain, false);
                case Arc arc:
                    double length = arc.GetDistanceAtParameter(arc.EndParam) - arc.GetDistanceAtParameter(arc.StartParam);
                    chain.Add(arc.GetPointAtDist(0), arc.GetPointAtDist(length / 2));
                    chain.Add(arc.GetPointAtDist(length), 0);
                    return Line(chain, false);
                case Circle circle:
                    // Two half circles.
                    chain.Add(circle.Center.Add(new Vector3d(circle.Radius, 0, 0)), 1);
                    chain.Add(circle.Center.Add(new Vector3d(-circle.Radius, 0, 0)), 1);
                    return isPolygon ? Polygon(new List<Chain> { chain }) : Line(chain, true);
                case Solid solid:
                    // A solid's corners go 0, 1, 3, 2 around it; a triangle repeats its last corner.
                    foreach (short corner in new short[] { 0, 1, 3, 2 })
                        chain.Add(solid.GetPointAt(corner), 0);
                    return Polygon(new List<Chain> { chain });
                case Face face:
                    for (short corner = 0; corner < 4; corner++)
                        chain.Add(face.GetVertexAt(corner), 0);
                    return Polygon(new List<Chain> { chain });
                case Hatch hatch:
                    return BuildValue(hatch);
            }
            return "";
        }

        /// <summary>The area of a hatch: its first loop, less the loops after it.</summary>
        private string BuildValue(Hatch hatch)
        {
            var rings = new List<Chain>();
            for (int i = 0; i < hatch.NumberOfLoops; i++)
            {
                var loop = hatch.GetLoopAt(i);
                var chain = new Chain { IsHole = i > 0 };
                if (loop.LoopType == HatchLoopTypes.Polyline)
                {
                    foreach (BulgeVertex vertex in loop.Polyline)
                        chain.Add(vertex.Vertex, vertex.Bulge);
                }
                else
                {
                    // Each curve by its start, its middle and its end: a straight piece or an arc.
                    foreach (Curve2d curve in loop.Curves)
                    {
                        var points = curve.GetSamplePoints(3);
                        if (points.Length == 3)
                            chain.Add(points[0], Chain.IsStraight(points[0], points[1], points[2]) ? (Point2d?)null : points[1]);
                    }
                }
                rings.Add(chain);
            }
            return Polygon(rings);
        }

        private string Srid => SrId == null || SrId == "" ? "NULL" : SrId;

        private string Coordinates(Point2d point)
        {
            return DoubleToString(point.X - originPt.X) + ", " + DoubleToString(point.Y - originPt.Y);
        }

        private string Line(Chain chain, bool closed)
        {
            closed |= chain.DropRepeatedEnd();
            if (chain.Count < 2)
                return "";
            var elemInfo = new List<int>();
            var ordinates = new List<Point2d>();
            chain.Write(closed, 2, 4, elemInfo, ordinates);
            return Geometry(2002, elemInfo, ordinates);
        }

        /// <summary>An area of rings; a ring of fewer than 3 vertices is left out, and "" if none is left.</summary>
        private string Polygon(List<Chain> rings)
        {
            var elemInfo = new List<int>();
            var ordinates = new List<Point2d>();
            int exteriors = 0;
            foreach (var ring in rings)
            {
                ring.DropRepeatedEnd();
                if (ring.Count < 3)
                    continue;
                // Exterior rings go counterclockwise, holes clockwise.
                if (ring.IsHole == ring.SignedArea() > 0)
                    ring.Reverse();
                ring.Write(true, ring.IsHole ? 2003 : 1003, ring.IsHole ? 2005 : 1005, elemInfo, ordinates);
                if (!ring.IsHole)
                    exteriors++;
            }
            if (exteriors == 0)
                return "";
            return Geometry(exteriors > 1 ? 2007 : 2003, elemInfo, ordinates);
        }

        private string Geometry(int gtype, List<int> elemInfo, List<Point2d> ordinates)
        {
            return "MDSYS.SDO_GEOMETRY(" + gtype + ", " + Srid + ", NULL, MDSYS.SDO_ELEM_INFO_ARRAY(" + string.Join(",", elemInfo)
                + "), MDSYS.SDO_ORDINATE_ARRAY(" + string.Join(", ", ordinates.Select(Coordinates)) + "))";
        }

        /// <summary>
        /// Vertices, each with the middle point of the arc that starts from it, or null for a straight
        /// piece.
        /// </summary>
        private class Chain
        {
            private List<Point2d> vertices = new List<Point2d>();
            private List<Point2d?> middles = new List<Point2d?>();
            private List<double> bulges = new List<double>();

            public bool IsHole;
            public int Count => vertices.Count;

            public void Add(Point2d vertex, Point2d? middle)
            {
                vertices.Add(vertex);
                middles.Add(middle);
                bulges.Add(0);
            }

            public void Add(Point3d vertex, Point3d middle)
            {
                Add(new Point2d(vertex.X, vertex.Y), new Point2d(middle.X, middle.Y));
            }

            public void Add(Point3d vertex, double bulge)
            {
                Add(new Point2d(vertex.X, vertex.Y), bulge);
            }

            /// <summary>A vertex whose bulge (the tangent of a quarter of the arc's angle, positive counterclockwise) bends the piece to the next one.</summary>
            public void Add(Point2d vertex, double bulge)
            {
                vertices.Add(vertex);
                middles.Add(null);
                bulges.Add(bulge);
            }

            public static bool IsStraight(Point2d a, Point2d b, Point2d c)
            {
                return Math.Abs((b.X - a.X) * (c.Y - a.Y) - (b.Y - a.Y) * (c.X - a.X)) <= 1e-9 * (1 + a.GetDistanceTo(c) * a.GetDistanceTo(c));
            }

            /// <summary>Turns bulges into arc middles, once the vertex after each is known.</summary>
            private void Resolve()
            {
                for (int i = 0; i < bulges.Count; i++)
                {
                    if (middles[i] != null || Math.Abs(bulges[i]) < 1e-12)
                        continue;
                    var a = vertices[i];
                    var b = vertices[(i + 1) % vertices.Count];
                    // The arc's middle lies bulge * half the chord to the right of the chord's middle.
                    middles[i] = new Point2d((a.X + b.X) / 2 + bulges[i] * (b.Y - a.Y) / 2, (a.Y + b.Y) / 2 - bulges[i] * (b.X - a.X) / 2);
                }
                bulges.Clear();
            }

            /// <summary>Drops a last vertex that repeats the first; true if there was one.</summary>
            public bool DropRepeatedEnd()
            {
                Resolve();
                if (vertices.Count < 2 || !vertices[0].IsEqualTo(vertices[vertices.Count - 1]))
                    return false;
                vertices.RemoveAt(vertices.Count - 1);
                middles.RemoveAt(middles.Count - 1);
                return true;
            }

            /// <summary>Twice the area the straight pieces enclose, positive counterclockwise.</summary>
            public double SignedArea()
            {
                double area = 0;
                for (int i = 0; i < vertices.Count; i++)
                {
                    var a = vertices[i];
                    var b = vertices[(i + 1) % vertices.Count];
                    area += a.X * b.Y - b.X * a.Y;
                }
                return area;
            }

            public void Reverse()
            {
                int n = vertices.Count;
                var reversedMiddles = new List<Point2d?>();
                for (int j = 0; j < n; j++)
                    reversedMiddles.Add(middles[((n - 2 - j) % n + n) % n]);
                vertices.Reverse();
                middles = reversedMiddles;
            }

            /// <summary>
            /// Adds the chain to the element info and ordinates: as one element of straight pieces
            /// (interpretation 1) or arcs (2), or as a compound element of such runs.
            /// </summary>
            public void Write(bool closed, int etype, int compoundEtype, List<int> elemInfo, List<Point2d> ordinates)
            {
                int first = ordinates.Count;
                var runs = new List<int[]>();
                ordinates.Add(vertices[0]);
                int pieces = closed ? vertices.Count : vertices.Count - 1;
                for (int i = 0; i < pieces; i++)
                {
                    int interpretation = middles[i] == null ? 1 : 2;
                    if (runs.Count == 0 || runs[runs.Count - 1][1] != interpretation)
                        runs.Add(new[] { 2 * (ordinates.Count - 1) + 1, interpretation });
                    if (middles[i] != null)
                        ordinates.Add(middles[i].Value);
                    ordinates.Add(vertices[(i + 1) % vertices.Count]);
                }
                if (runs.Count == 1)
                {
                    elemInfo.AddRange(new[] { 2 * first + 1, etype, runs[0][1] });
                    return;
                }
                elemInfo.AddRange(new[] { 2 * first + 1, compoundEtype, runs.Count });
                foreach (var run in runs)
                    elemInfo.AddRange(new[] { run[0], 2, run[1] });
            }
        }
    }
}
