using System;

namespace VidLibNet
{
    /// <summary>
    /// A point in space. It is a class, so a point may be null where none is given.
    /// </summary>
    public class Point3d : Geometry
    {
        private double x;
        private double y;
        private double z;

        public Point3d()
        {
        }

        public Point3d(Point3d p)
            : this(p.X, p.Y, p.Z)
        {
        }

        public Point3d(double x, double y, double z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        /// <summary>
        /// The point of the coordinates x, y, z (a third value is optional).
        /// </summary>
        public Point3d(double[] xyz)
            : this(xyz[0], xyz[1], xyz.Length > 2 ? xyz[2] : 0.0)
        {
        }

        /// <summary>
        /// The point at the distance dist from basePoint in the direction angle (radians,
        /// counter-clockwise from the X axis), at the height z.
        /// </summary>
        public Point3d(Point3d basePoint, double dist, double angle, double z)
            : this(basePoint.X + dist * Math.Cos(angle), basePoint.Y + dist * Math.Sin(angle), z)
        {
        }

        public double X { get { return x; } set { x = value; } }

        public double Y { get { return y; } set { y = value; } }

        public double Z { get { return z; } set { z = value; } }

        public virtual object Clone()
        {
            return new Point3d(this);
        }

        public double DistanceTo(Point3d p)
        {
            double dx = p.x - x, dy = p.y - y, dz = p.z - z;
            return Math.Sqrt(dx * dx + dy * dy + dz * dz);
        }

        /// <summary>
        /// The distance to p in the XY plane.
        /// </summary>
        public double DistanceToXY(Point3d p)
        {
            double dx = p.x - x, dy = p.y - y;
            return Math.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>
        /// The direction from this point to p in the XY plane: radians counter-clockwise from the
        /// X axis, -π to π.
        /// </summary>
        public double Angle(Point3d p)
        {
            return Math.Atan2(p.y - y, p.x - x);
        }

        /// <summary>
        /// True when all three coordinates are exactly the same.
        /// </summary>
        internal bool SameAs(Point3d p)
        {
            return x == p.x && y == p.y && z == p.z;
        }

        /// <summary>
        /// This point turned by angle (radians, counter-clockwise) in the XY plane about centre;
        /// Z is kept.
        /// </summary>
        internal Point3d RotatedXY(Point3d centre, double angle)
        {
            double cos = Math.Cos(angle);
            double sin = Math.Sin(angle);
            double dx = x - centre.x;
            double dy = y - centre.y;
            return new Point3d(centre.x + dx * cos - dy * sin, centre.y + dx * sin + dy * cos, z);
        }

        /// <summary>
        /// This point turned by angle (radians, right-handed) about the axis through the origin in
        /// the direction of axis.
        /// </summary>
        internal Point3d RotatedAboutAxis(Point3d axis, double angle)
        {
            double len = Math.Sqrt(axis.x * axis.x + axis.y * axis.y + axis.z * axis.z);
            double kx = axis.x / len, ky = axis.y / len, kz = axis.z / len;
            double cos = Math.Cos(angle);
            double sin = Math.Sin(angle);
            double dot = (kx * x + ky * y + kz * z) * (1 - cos);
            return new Point3d(
                x * cos + (ky * z - kz * y) * sin + kx * dot,
                y * cos + (kz * x - kx * z) * sin + ky * dot,
                z * cos + (kx * y - ky * x) * sin + kz * dot);
        }
    }
}
