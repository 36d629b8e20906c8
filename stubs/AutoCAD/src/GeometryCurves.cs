// Stand-in for more of the CAD host's Autodesk.AutoCAD.Geometry: scale factors, and the line and
// arc pieces that hatch loops and measurements use, computed plainly in doubles.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.AutoCAD.Geometry
{
    public struct Scale3d
    {
        public Scale3d(double factor) : this(factor, factor, factor) { }
        public Scale3d(double x, double y, double z) { X = x; Y = y; Z = z; }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public override string ToString() => "(" + Point2d.F(X) + "," + Point2d.F(Y) + "," + Point2d.F(Z) + ")";
    }

    public class DoubleCollection : List<double>
    {
        public DoubleCollection() { }
    }

    public class LineSegment3d
    {
        public LineSegment3d(Point3d point1, Point3d point2) { StartPoint = point1; EndPoint = point2; }

        public Point3d StartPoint { get; }
        public Point3d EndPoint { get; }

        /// <summary>Distance from a point to the nearest point of the segment.</summary>
        public double GetDistanceTo(Point3d point)
        {
            var d = EndPoint - StartPoint;
            var len2 = d.DotProduct(d);
            var t = len2 == 0 ? 0 : Math.Max(0, Math.Min(1, (point - StartPoint).DotProduct(d) / len2));
            return (StartPoint + d * t).DistanceTo(point);
        }
    }

    /// <summary>A 2D curve piece of a hatch loop.</summary>
    public abstract class Curve2d
    {
        internal abstract Point2d PointAt(double t);

        /// <summary>Points spread evenly along the curve, its ends included.</summary>
        public Point2d[] GetSamplePoints(int numSample)
        {
            int n = Math.Max(2, numSample);
            return Enumerable.Range(0, n).Select(i => PointAt((double)i / (n - 1))).ToArray();
        }
    }

    /// <summary>A 2D line, bounded at the ends that it has.</summary>
    public class Line2d : Curve2d
    {
        private readonly Point2d start, end;
        private readonly bool bounded;

        public Line2d(Point2d point1, Point2d point2) { start = point1; end = point2; }
        internal Line2d(Point2d point1, Point2d point2, bool bounded) : this(point1, point2) { this.bounded = bounded; }

        public bool HasStartPoint => bounded;
        public bool HasEndPoint => bounded;
        public Point2d StartPoint => start;
        public Point2d EndPoint => end;
        internal override Point2d PointAt(double t) => start + (end - start) * t;
    }

    public class LineSegment2d : Line2d
    {
        public LineSegment2d(Point2d point1, Point2d point2) : base(point1, point2, true) { }
    }

    public class CircularArc2d : Curve2d
    {
        private readonly Point2d center;
        private readonly double radius, startAngle, endAngle;

        /// <summary>The arc from the start angle to the end angle (clockwise when the end angle is the smaller).</summary>
        internal CircularArc2d(Point2d center, double radius, double startAngle, double endAngle)
        {
            this.center = center;
            this.radius = radius;
            this.startAngle = startAngle;
            this.endAngle = endAngle;
        }

        internal override Point2d PointAt(double t)
        {
            var a = startAngle + (endAngle - startAngle) * t;
            return new Point2d(center.X + radius * Math.Cos(a), center.Y + radius * Math.Sin(a));
        }
    }

    public class Curve2dCollection : List<Curve2d> { }
}
