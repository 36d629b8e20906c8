using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace AreaPlanningKuntaGml
{
    /// <summary>
    /// A line string, or an arc string (start, a point on the arc, end, and so on, arc after arc), read
    /// from GML, as polyline vertices with bulges.
    /// </summary>
    internal class GeometryCurve
    {
        private readonly List<Point2d> points;
        private readonly bool isArc;

        internal GeometryCurve(List<Point2d> points, bool isArc)
        {
            this.points = points ?? new List<Point2d>();
            this.isArc = isArc;
        }

        /// <summary>A line needs two points; arcs need an odd number of at least three.</summary>
        public bool IsValid => isArc ? points.Count >= 3 && points.Count % 2 == 1 : points.Count >= 2;

        public List<BulgeVertex> BulgeVertices
        {
            get
            {
                var vertices = new List<BulgeVertex>();
                if (!isArc)
                {
                    vertices.AddRange(points.Select(p => new BulgeVertex(p, 0)));
                    return vertices;
                }
                for (int i = 0; i + 2 < points.Count; i += 2)
                    vertices.Add(new BulgeVertex(points[i], GetBulge(points[i], points[i + 1], points[i + 2])));
                if (points.Any())
                    vertices.Add(new BulgeVertex(points.Last(), 0));
                return vertices;
            }
        }

        public IEnumerable<BulgeVertex> BulgeVerticesExceptLast => BulgeVertices.Take(Math.Max(0, BulgeVertices.Count - 1));

        /// <summary>
        /// The bulge of the arc from start through mid to end: the included angle is twice the
        /// supplement of the angle at mid; positive when the arc turns counterclockwise.
        /// </summary>
        private static double GetBulge(Point2d start, Point2d mid, Point2d end)
        {
            var toStart = start - mid;
            var toEnd = end - mid;
            if (toStart.Length < 1e-12 || toEnd.Length < 1e-12)
                return 0;
            double angleAtMid = toStart.GetAngleTo(toEnd);
            double bulge = Math.Tan((Math.PI - angleAtMid) / 2);
            var chord = end - start;
            var offset = mid - start;
            double cross = chord.X * offset.Y - chord.Y * offset.X;
            return cross > 0 ? -bulge : bulge;
        }
    }

    internal static class StringExtensions
    {
        /// <summary>Replaces the first occurrence of oldValue only; the text is unchanged without one.</summary>
        internal static string ReplaceFirst(this string text, string oldValue, string newValue)
        {
            int i = text.IndexOf(oldValue, StringComparison.Ordinal);
            return i < 0 ? text : text.Substring(0, i) + newValue + text.Substring(i + oldValue.Length);
        }
    }
}
