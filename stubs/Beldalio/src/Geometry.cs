// Stand-in for the modelling host's geometry types (Cyvovo.Core.Math) that the import readers use.
using System.Collections;
using System.Collections.Generic;

namespace Cyvovo.Core.Math
{
    public struct Point3D
    {
        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public Point3D(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double Distance(Point3D other)
        {
            double dx = other.X - X, dy = other.Y - Y, dz = other.Z - Z;
            return System.Math.Sqrt(dx * dx + dy * dy + dz * dz);
        }

        public override string ToString()
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0} {1} {2})", X, Y, Z);
        }
    }

    public struct Point2D
    {
        public double X { get; }
        public double Y { get; }

        public Point2D(double x, double y)
        {
            X = x;
            Y = y;
        }

        public override string ToString()
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0} {1})", X, Y);
        }
    }

    /// <summary>
    /// A polyline of 3D points.
    /// </summary>
    public class LineString3D : IEnumerable<Point3D>
    {
        private readonly List<Point3D> points = new List<Point3D>();

        public int Count => points.Count;


        public void Add(Point3D point)
        {
            points.Add(point);
        }

        public void AddRange(IEnumerable<Point3D> range)
        {
            points.AddRange(range);
        }

        public IEnumerator<Point3D> GetEnumerator()
        {
            return points.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return points.GetEnumerator();
        }

        public override string ToString()
        {
            return string.Join(" ", points);
        }
    }
}
