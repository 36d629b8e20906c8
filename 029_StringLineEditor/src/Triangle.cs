using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.AutoCAD.Geometry;

namespace StringLineEditor
{
    /// <summary>
    /// A face of a TIN surface: the ids of its three points, as an InfraModel F element lists them
    /// ("i j k").
    /// </summary>
    internal class Triangle
    {
        private int[] indexes = new int[3];

        internal Triangle()
        {
        }

        internal Triangle(int[] ptIndexes)
        {
            indexes = (int[])ptIndexes.Clone();
        }

        internal IEnumerable<int> Indexes
        {
            get { return indexes; }
        }

        /// <summary>
        /// Three distinct point ids, each above zero.
        /// </summary>
        internal bool IsValid
        {
            get { return indexes.Length == 3 && indexes.All(i => i > 0) && indexes.Distinct().Count() == 3; }
        }

        /// <summary>
        /// Reads the text of an F element: exactly three whole numbers separated by white space.
        /// </summary>
        internal bool Read(string text)
        {
            if (text == null)
                return false;

            string[] split = text.Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            if (split.Length != 3)
                return false;

            int[] read = new int[3];
            for (int i = 0; i < 3; i++)
            {
                if (!int.TryParse(split[i], NumberStyles.Integer, CultureInfo.InvariantCulture, out read[i]))
                    return false;
            }
            indexes = read;
            return true;
        }

        /// <summary>
        /// The same three points, in any order.
        /// </summary>
        internal bool IsSimilar(Triangle other)
        {
            return other != null && indexes.OrderBy(i => i).SequenceEqual(other.indexes.OrderBy(i => i));
        }

        public override string ToString()
        {
            return string.Join(" ", indexes);
        }

        /// <summary>
        /// The point where the segment pt1..pt2 passes through the triangle, null when it misses it
        /// or runs in the triangle's plane.
        /// </summary>
        internal static Point3d? IntersectWithLine(Point3d pt1, Point3d pt2, List<Point3d> corners)
        {
            if (corners == null || corners.Count < 3)
                return null;

            const double eps = 1e-9;
            Vector3d dir = pt2 - pt1;
            Vector3d edge1 = corners[1] - corners[0];
            Vector3d edge2 = corners[2] - corners[0];
            Vector3d p = dir.CrossProduct(edge2);
            double det = edge1.DotProduct(p);
            if (Math.Abs(det) < eps)
                return null;

            Vector3d s = pt1 - corners[0];
            double u = s.DotProduct(p) / det;
            if (u < -eps || u > 1 + eps)
                return null;

            Vector3d q = s.CrossProduct(edge1);
            double v = dir.DotProduct(q) / det;
            if (v < -eps || u + v > 1 + eps)
                return null;

            double t = edge2.DotProduct(q) / det;
            if (t < -eps || t > 1 + eps)
                return null;

            return pt1 + dir * t;
        }
    }
}
