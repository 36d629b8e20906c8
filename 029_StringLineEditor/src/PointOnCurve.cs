using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace StringLineEditor
{
    /// <summary>
    /// A point on a curve with the curve's direction there.
    /// </summary>
    internal class PointOnCurve
    {
        private static readonly double step = 0.001;

        internal PointOnCurve(Curve curve, Point3d pt)
        {
            Curve = curve;
            Pt3d = pt;
            // The chord between the curve's points a millimetre before and after the point.
            double length = curve.GetDistanceAtParameter(curve.EndParam);
            double dist = curve.GetDistAtPoint(pt);
            Point3d before = curve.GetPointAtDist(Math.Max(0.0, dist - step));
            Point3d after = curve.GetPointAtDist(Math.Min(length, dist + step));
            Direction = new Vector2d(after.X - before.X, after.Y - before.Y);
        }

        internal Curve Curve { get; private set; }
        internal Point3d Pt3d { get; private set; }
        internal Point2d Pt
        {
            get { return Pt3d.AsPoint2d(); }
        }
        internal double Z
        {
            get { return Pt3d.Z; }
        }

        /// <summary>
        /// The plan direction of the curve at the point.
        /// </summary>
        internal Vector2d Direction { get; private set; }
    }
}
