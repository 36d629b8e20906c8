using System;

namespace VidLibNet
{
    /// <summary>
    /// A straight segment from Point1 to Point2.
    /// </summary>
    public class Line : Geometry
    {
        private Point3d point1;
        private Point3d point2;

        public Line(Point3d p1, Point3d p2)
        {
            point1 = p1;
            point2 = p2;
        }

        public Line(double x1, double y1, double z1, double x2, double y2, double z2)
            : this(new Point3d(x1, y1, z1), new Point3d(x2, y2, z2))
        {
        }

        /// <summary>
        /// The segment of the length len from p in the direction angle (radians, counter-clockwise
        /// from the X axis); both ends at the height z.
        /// </summary>
        public Line(Point3d p, double angle, double len, double z)
            : this(new Point3d(p.X, p.Y, z), new Point3d(p, len, angle, z))
        {
        }

        public Point3d Point1 { get { return point1; } set { point1 = value; } }

        public Point3d Point2 { get { return point2; } set { point2 = value; } }

        public double X1 { get { return point1.X; } }

        public double Y1 { get { return point1.Y; } }

        public double X2 { get { return point2.X; } }

        public double Y2 { get { return point2.Y; } }

        public Point3d MidPoint
        {
            get { return new Point3d((point1.X + point2.X) / 2, (point1.Y + point2.Y) / 2, (point1.Z + point2.Z) / 2); }
        }

        /// <summary>
        /// The direction from Point1 to Point2 in the XY plane, as Point3d.Angle.
        /// </summary>
        public double Angle { get { return point1.Angle(point2); } }
    }
}
