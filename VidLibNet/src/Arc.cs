using System;

namespace VidLibNet
{
    /// <summary>
    /// A circular arc in the XY plane from Point1 to Point2, held as its bulge: the tangent of a
    /// quarter of the included angle, positive when the arc turns counter-clockwise. A bulge of 0
    /// is a straight segment. Z changes evenly along the arc.
    /// </summary>
    public class Arc : Geometry
    {
        private Point3d point1;
        private Point3d point2;
        private double bulge;

        /// <summary>
        /// The arc from the chord's start to its end through the point onArc. A point on the
        /// chord's line gives a straight segment.
        /// </summary>
        public Arc(Line chord, Point3d onArc)
        {
            point1 = chord.Point1;
            point2 = chord.Point2;
            double ax = point1.X - onArc.X, ay = point1.Y - onArc.Y;
            double bx = point2.X - onArc.X, by = point2.Y - onArc.Y;
            // Twice the signed area of the triangle; negative when onArc lies right of the chord,
            // that is when the arc runs counter-clockwise.
            double cross = (point2.X - point1.X) * (onArc.Y - point1.Y) - (point2.Y - point1.Y) * (onArc.X - point1.X);
            // The angle at onArc is half of what the rest of the circle subtends, so the bulge is
            // the cotangent of half that angle.
            if (cross != 0)
                bulge = -(Math.Sqrt((ax * ax + ay * ay) * (bx * bx + by * by)) + ax * bx + ay * by) / cross;
        }

        /// <summary>
        /// The shorter arc of the given radius over the chord: counter-clockwise for a positive
        /// radius, clockwise for a negative one. A chord longer than the diameter gives a half
        /// circle.
        /// </summary>
        public Arc(double radius, Line chord)
        {
            point1 = chord.Point1;
            point2 = chord.Point2;
            double half = Math.Asin(Math.Min(1.0, point1.DistanceToXY(point2) / (2 * Math.Abs(radius))));
            bulge = Math.Sign(radius) * Math.Tan(half / 2);
        }

        internal Arc(Point3d p1, Point3d p2, double bulge)
        {
            point1 = p1;
            point2 = p2;
            this.bulge = bulge;
        }

        public Point3d Point1 { get { return point1; } }

        public Point3d Point2 { get { return point2; } }

        public bool IsBent { get { return bulge != 0; } }

        /// <summary>
        /// The distance along the PolyArc that gave this span (PolyArc.NearestArc) to the point of
        /// the span nearest to the point asked for.
        /// </summary>
        public double DistanceOnPolyArc { get; internal set; }

        public Point3d Center { get { return Centre(); } }

        public double Radius { get { return point1.DistanceToXY(point2) / (2 * Math.Abs(Math.Sin(IncludedAngle / 2))); } }

        /// <summary>
        /// The direction from the centre to Point1, radians counter-clockwise from the X axis.
        /// </summary>
        public double StartAngle { get { return Centre().Angle(point1); } }

        /// <summary>
        /// The direction from the centre to Point2.
        /// </summary>
        public double EndAngle { get { return Centre().Angle(point2); } }

        /// <summary>
        /// The points where the segment l crosses the arc in the XY plane (a straight span: the
        /// chord), in order along l; empty when they do not meet.
        /// </summary>
        public Point3d[] Crossing(Line l)
        {
            var result = new System.Collections.Generic.List<Point3d>();
            double dx = l.X2 - l.X1, dy = l.Y2 - l.Y1;
            if (!IsBent)
            {
                double ex = point2.X - point1.X, ey = point2.Y - point1.Y;
                double den = dx * ey - dy * ex;
                if (den == 0)
                    return result.ToArray();
                double t = ((point1.X - l.X1) * ey - (point1.Y - l.Y1) * ex) / den;
                double u = ((point1.X - l.X1) * dy - (point1.Y - l.Y1) * dx) / den;
                if (t >= 0 && t <= 1 && u >= 0 && u <= 1)
                    result.Add(new Point3d(l.X1 + t * dx, l.Y1 + t * dy, point1.Z + u * (point2.Z - point1.Z)));
                return result.ToArray();
            }
            Point3d c = Centre();
            double r = Radius;
            double fx = l.X1 - c.X, fy = l.Y1 - c.Y;
            double a = dx * dx + dy * dy, b = 2 * (fx * dx + fy * dy), cc = fx * fx + fy * fy - r * r;
            double disc = b * b - 4 * a * cc;
            if (a == 0 || disc < 0)
                return result.ToArray();
            double root = Math.Sqrt(disc);
            foreach (double t in disc == 0 ? new[] { -b / (2 * a) } : new[] { (-b - root) / (2 * a), (-b + root) / (2 * a) })
            {
                if (t < 0 || t > 1)
                    continue;
                var p = new Point3d(l.X1 + t * dx, l.Y1 + t * dy, 0);
                // The share of the sweep from Point1 to p, in the arc's own direction.
                double swept = (bulge > 0 ? c.Angle(p) - StartAngle : StartAngle - c.Angle(p)) % (2 * Math.PI);
                if (swept < 0)
                    swept += 2 * Math.PI;
                double share = swept / Math.Abs(IncludedAngle);
                if (share <= 1 + 1e-9)
                    result.Add(new Point3d(p.X, p.Y, point1.Z + share * (point2.Z - point1.Z)));
            }
            return result.ToArray();
        }

        internal double Bulge { get { return bulge; } }

        /// <summary>
        /// The bulge with the opposite sign: positive when the arc turns clockwise.
        /// </summary>
        public double Curvature { get { return -bulge; } }

        /// <summary>
        /// The point at the fraction t of the way along the arc from Point1 (0) to Point2 (1).
        /// </summary>
        public Point3d Interpolate(double t)
        {
            double z = point1.Z + t * (point2.Z - point1.Z);
            if (!IsBent)
                return new Point3d(point1.X + t * (point2.X - point1.X), point1.Y + t * (point2.Y - point1.Y), z);
            Point3d p = point1.RotatedXY(Centre(), t * IncludedAngle);
            return new Point3d(p.X, p.Y, z);
        }

        /// <summary>
        /// The length along the arc, the rise in Z included.
        /// </summary>
        /// <summary>
        /// The length in the XY plane.
        /// </summary>
        internal double FlatLength
        {
            get
            {
                double flat = point1.DistanceToXY(point2);
                return IsBent ? flat / (2 * Math.Abs(Math.Sin(IncludedAngle / 2))) * Math.Abs(IncludedAngle) : flat;
            }
        }

        /// <summary>
        /// The unit direction of travel at the fraction t of the way along the arc (XY, Z 0).
        /// </summary>
        internal Point3d TangentAt(double t)
        {
            double angle = point1.Angle(point2) - IncludedAngle / 2 + t * IncludedAngle;
            return new Point3d(Math.Cos(angle), Math.Sin(angle), 0);
        }

        /// <summary>
        /// The fraction of the way along the arc of its point nearest to p in the XY plane.
        /// </summary>
        internal double NearestFraction(Point3d p)
        {
            if (!IsBent)
            {
                double dx = point2.X - point1.X, dy = point2.Y - point1.Y, len2 = dx * dx + dy * dy;
                return len2 == 0 ? 0 : Math.Max(0, Math.Min(1, ((p.X - point1.X) * dx + (p.Y - point1.Y) * dy) / len2));
            }
            Point3d c = Centre();
            double swept = (bulge > 0 ? c.Angle(p) - StartAngle : StartAngle - c.Angle(p)) % (2 * Math.PI);
            if (swept < 0)
                swept += 2 * Math.PI;
            double share = swept / Math.Abs(IncludedAngle);
            if (share <= 1)
                return share;
            // Beyond the ends: the nearer end.
            return p.DistanceToXY(point1) <= p.DistanceToXY(point2) ? 0 : 1;
        }

        internal double Length
        {
            get
            {
                double dx = point2.X - point1.X, dy = point2.Y - point1.Y, dz = point2.Z - point1.Z;
                double flat = Math.Sqrt(dx * dx + dy * dy);
                if (IsBent)
                    flat = flat / (2 * Math.Abs(Math.Sin(IncludedAngle / 2))) * Math.Abs(IncludedAngle);
                return Math.Sqrt(flat * flat + dz * dz);
            }
        }

        private double IncludedAngle { get { return 4 * Math.Atan(bulge); } }

        private Point3d Centre()
        {
            // The centre lies on the chord's perpendicular bisector, left of the chord for a
            // counter-clockwise arc.
            double h = 0.5 / Math.Tan(IncludedAngle / 2);
            double dx = point2.X - point1.X, dy = point2.Y - point1.Y;
            return new Point3d((point1.X + point2.X) / 2 - dy * h, (point1.Y + point2.Y) / 2 + dx * h, 0);
        }
    }
}
