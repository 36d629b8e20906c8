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

        internal Arc(Point3d p1, Point3d p2, double bulge)
        {
            point1 = p1;
            point2 = p2;
            this.bulge = bulge;
        }

        public Point3d Point1 { get { return point1; } }

        public Point3d Point2 { get { return point2; } }

        public bool IsBent { get { return bulge != 0; } }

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
