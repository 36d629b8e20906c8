using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace StringLineEditor
{
    /// <summary>
    /// A cross-section drawn as a 3D polyline whose vertices carry their point data as XData (see
    /// PointInfo): point code, surface height, station and whether the point is a section edge,
    /// where the design surface meets the terrain.
    /// </summary>
    internal class CrossSectionLine
    {
        /// <summary>
        /// The layer cross-sections are drawn on.
        /// </summary>
        internal static string lineLayer = "Poikkileikkausviivat";

        private readonly List<ObjectId> vertexIds = new List<ObjectId>();
        private readonly List<Point3d> points = new List<Point3d>();
        private readonly List<PointInfo> infos = new List<PointInfo>();

        internal CrossSectionLine(Transaction tr, ObjectId id)
        {
            var pline = tr.GetObject(id, OpenMode.ForRead) as Polyline3d;
            if (pline == null)
            {
                return;
            }
            foreach (ObjectId vertexId in pline)
            {
                var vertex = tr.GetObject(vertexId, OpenMode.ForRead) as PolylineVertex3d;
                if (vertex == null || vertex.VertexType != Vertex3dType.SimpleVertex)
                {
                    continue;
                }
                vertexIds.Add(vertexId);
                points.Add(vertex.Position);
                infos.Add(new PointInfo(null, vertex));
            }
        }

        /// <summary>
        /// The station of the section, in millimetres: that of its first point with data.
        /// </summary>
        private int? StationId
        {
            get { return infos.FirstOrDefault(i => i.IsOk)?.StationId; }
        }

        /// <summary>
        /// Erases the vertices that lie, with every vertex erased before them, within tol of the
        /// straight line between the kept neighbours. Section edges stay when keepSurfaceJoints is
        /// set. Returns how many vertices were erased.
        /// </summary>
        internal int RemoveUnnecessaryVertices(Transaction tr, double tol, bool keepSurfaceJoints)
        {
            var needless = new List<ObjectId>();
            int anchor = 0;
            for (int i = 1; i < points.Count - 1; i++)
            {
                var chord = new LineSegment3d(points[anchor], points[i + 1]);
                bool remove = !(keepSurfaceJoints && infos[i].IsSectionEdge);
                for (int k = anchor + 1; k <= i && remove; k++)
                {
                    remove = chord.GetDistanceTo(points[k]) <= tol;
                }
                if (remove)
                {
                    needless.Add(vertexIds[i]);
                }
                else
                {
                    anchor = i;
                }
            }
            foreach (var vertexId in needless)
            {
                tr.GetObject(vertexId, OpenMode.ForWrite).Erase();
            }
            return needless.Count;
        }

        /// <summary>
        /// The section's points by key: the point code and how many points of that code came
        /// before it along the section, so that e.g. both edges of a pavement keep apart.
        /// </summary>
        private Dictionary<string, Point3d> KeyedPoints()
        {
            var keyed = new Dictionary<string, Point3d>();
            var counts = new Dictionary<int, int>();
            for (int i = 0; i < points.Count; i++)
            {
                if (!infos[i].IsOk)
                {
                    continue;
                }
                int code = infos[i].LayerId;
                counts[code] = counts.TryGetValue(code, out var n) ? n + 1 : 1;
                keyed[code.ToString() + "_" + counts[code].ToString()] = points[i];
            }
            return keyed;
        }

        /// <summary>
        /// Joins the points of the same key in successive sections (by station) into string lines,
        /// 3D polylines coded with the point code. A section without the key ends the line, unless
        /// extend is set: then the line goes on to the next section that has it.
        /// </summary>
        internal static void DrawStringLinesFromCrossSectionLines(Transaction tr, ObjectId[] ids, bool extend)
        {
            var sections = ids.Select(id => new CrossSectionLine(tr, id))
                .Where(s => s.StationId != null)
                .OrderBy(s => s.StationId.Value)
                .Select(s => s.KeyedPoints())
                .ToList();
            int drawn = 0;
            foreach (var key in sections.SelectMany(s => s.Keys).Distinct().ToList())
            {
                var run = new Point3dCollection();
                foreach (var section in sections)
                {
                    if (section.TryGetValue(key, out var pt))
                    {
                        run.Add(pt);
                    }
                    else if (!extend)
                    {
                        drawn += DrawStringLine(tr, key, run);
                        run = new Point3dCollection();
                    }
                }
                drawn += DrawStringLine(tr, key, run);
            }
            Drawing.WriteLine("Piirrettiin {0} taiteviivaa {1} poikkileikkauksesta.", drawn, sections.Count);
        }

        private static int DrawStringLine(Transaction tr, string key, Point3dCollection points)
        {
            if (points.Count < 2)
            {
                return 0;
            }
            var pline = new Polyline3d(Poly3dType.SimplePoly, points, false);
            pline.SetDatabaseDefaults();
            Drawing.AddToModelSpace(tr, ObjectId.Null, pline);
            var info = new InfraModelInfo(InfraModelInfo.InfraModelType.None, key);
            info.InfraCode = key.Substring(0, key.IndexOf('_'));
            info.AttachTo(pline);
            return 1;
        }
    }
}
