using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace StringLineEditor
{
    /// <summary>
    /// A string line (breakline): its name, infra code and 3D points, and the 3D polyline it was
    /// read from or drawn as.
    /// </summary>
    internal class StringLine : InfraModelXml
    {
        internal string AlignmentName { get; set; }
        internal string InfraCode { get; set; }
        internal bool IsCenterline { get; set; }
        internal List<Point3d> Points { get; private set; } = new List<Point3d>();
        internal ObjectId EntityId { get; set; } = ObjectId.Null;

        /// <summary>
        /// Reads a PntList3D text ("N E Z" triples); false when it holds fewer than two points or
        /// anything that is not a number.
        /// </summary>
        internal bool ReadPoints(string pntList3D)
        {
            var points = ReadPts(pntList3D);
            if (points == null)
            {
                return false;
            }
            Points = points;
            return true;
        }

        /// <summary>
        /// Writes the line under parentNode: as an Alignment with an IrregularLine, or as a
        /// Breakline of a surface's source data. Both carry the line's coding.
        /// </summary>
        internal bool AddToXml(XmlNode parentNode, bool asAlignment)
        {
            if (parentNode == null || Points.Count < 2)
            {
                return false;
            }
            var pntList = string.Join(" ", Points.Select(WritePt));
            XmlNode lineNode;
            if (asAlignment)
            {
                lineNode = AddNode(parentNode, "Alignment");
                AddAttribute(lineNode, "name", AlignmentName);
                AddAttribute(lineNode, "length", Length.ToString("F3", CultureInfo.InvariantCulture));
                AddAttribute(lineNode, "staStart", "0.000");
                var irregularLine = AddNode(AddNode(lineNode, "CoordGeom"), "IrregularLine");
                AddNode(irregularLine, "Start", WritePt(Points.First()));
                AddNode(irregularLine, "End", WritePt(Points.Last()));
                AddNode(irregularLine, "PntList3D", pntList);
            }
            else
            {
                lineNode = AddNode(parentNode, "Breakline");
                AddAttribute(lineNode, "name", AlignmentName);
                AddAttribute(lineNode, "brkType", "standard");
                AddNode(lineNode, "PntList3D", pntList);
            }
            var coding = new InfraCoding(InfraCode, null, null, null);
            coding.UpdateInfraDesc();
            coding.WriteTo(lineNode);
            return true;
        }

        /// <summary>
        /// Plan length.
        /// </summary>
        internal double Length
        {
            get
            {
                double length = 0;
                for (int i = 1; i < Points.Count; i++)
                {
                    length += (Points[i].AsPoint2d() - Points[i - 1].AsPoint2d()).Length;
                }
                return length;
            }
        }

        /// <summary>
        /// Signed plan distance of pt from this line: positive on the left, seen along the line.
        /// </summary>
        internal double OffsetOf(Point3d pt)
        {
            var p = pt.AsPoint2d();
            double best = double.MaxValue;
            double offset = 0;
            for (int i = 1; i < Points.Count; i++)
            {
                var a = Points[i - 1].AsPoint2d();
                var b = Points[i].AsPoint2d();
                var dir = b - a;
                if (dir.Length == 0)
                {
                    continue;
                }
                var t = System.Math.Max(0, System.Math.Min(1, (p - a).DotProduct(dir) / (dir.Length * dir.Length)));
                var dist = (p - (a + dir * t)).Length;
                if (dist < best)
                {
                    best = dist;
                    offset = dir.X * (p.Y - a.Y) - dir.Y * (p.X - a.X) >= 0 ? dist : -dist;
                }
            }
            return offset;
        }

        /// <summary>
        /// Removes each point lying within tol of the point kept before it; returns how many.
        /// </summary>
        internal int RemoveDuplicatePoints(double tol)
        {
            int before = Points.Count;
            var kept = new List<Point3d>();
            foreach (var pt in Points)
            {
                if (kept.Count == 0 || kept[kept.Count - 1].DistanceTo(pt) > tol)
                {
                    kept.Add(pt);
                }
            }
            Points = kept;
            return before - kept.Count;
        }

        /// <summary>
        /// Removes needless vertices: those that lie, with every vertex removed before them, within
        /// tol of the straight 3D line between the kept neighbours. Returns how many.
        /// </summary>
        internal int RemoveCoPlanarPoints(double tol)
        {
            if (Points.Count < 3)
            {
                return 0;
            }
            var kept = new List<Point3d> { Points[0] };
            int anchor = 0;
            for (int i = 1; i < Points.Count - 1; i++)
            {
                var chord = new LineSegment3d(Points[anchor], Points[i + 1]);
                bool needless = true;
                for (int k = anchor + 1; k <= i && needless; k++)
                {
                    needless = chord.GetDistanceTo(Points[k]) <= tol;
                }
                if (!needless)
                {
                    kept.Add(Points[i]);
                    anchor = i;
                }
            }
            kept.Add(Points[Points.Count - 1]);
            int removed = Points.Count - kept.Count;
            Points = kept;
            return removed;
        }

        /// <summary>
        /// True when every point of this line lies within tol of other.
        /// </summary>
        internal bool LiesOn(StringLine other, double tol)
        {
            if (other.Points.Count < 2)
            {
                return false;
            }
            return Points.All(pt => Enumerable.Range(1, other.Points.Count - 1)
                .Any(i => new LineSegment3d(other.Points[i - 1], other.Points[i]).GetDistanceTo(pt) <= tol));
        }

        /// <summary>
        /// The same points within tol, in either direction.
        /// </summary>
        internal bool IsDuplicateOf(StringLine other, double tol)
        {
            if (other.Points.Count != Points.Count)
            {
                return false;
            }
            var reversed = Enumerable.Reverse(other.Points).ToList();
            return Points.Select((pt, i) => pt.DistanceTo(other.Points[i]) <= tol).All(x => x)
                || Points.Select((pt, i) => pt.DistanceTo(reversed[i]) <= tol).All(x => x);
        }
    }
}
