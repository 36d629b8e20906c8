using System;
using System.Collections.Generic;

namespace VidLibNet
{
    /// <summary>
    /// A chain of straight segments through its vertices.
    /// </summary>
    public class PolyLine : Geometry
    {
        internal List<Point3d> vertices = new List<Point3d>();

        public PolyLine()
        {
        }

        public PolyLine(PolyLine pl)
        {
            foreach (Point3d p in pl.vertices)
                vertices.Add(new Point3d(p));
        }

        public int Count { get { return vertices.Count; } }

        /// <summary>
        /// The length along the segments.
        /// </summary>
        public double Length
        {
            get
            {
                double length = 0;
                for (int i = 0; i + 1 < vertices.Count; i++)
                    length += vertices[i].DistanceTo(vertices[i + 1]);
                return length;
            }
        }

        public Point3d get_VertexAt(int index)
        {
            return vertices[index];
        }

        public void Append(Point3d p)
        {
            vertices.Add(p);
        }

        public void Append(Point3d[] points)
        {
            vertices.AddRange(points);
        }

        /// <summary>
        /// Appends the line's start, unless it is the last vertex already, and its end.
        /// </summary>
        public void AddLine(Line l)
        {
            if (vertices.Count == 0 || !vertices[vertices.Count - 1].SameAs(l.Point1))
                vertices.Add(l.Point1);
            vertices.Add(l.Point2);
        }

        /// <summary>
        /// The segments moved sideways by dist, to the left of the direction of travel for a
        /// positive dist, joined where their lines cross.
        /// </summary>
        public PolyLine Offset(double dist)
        {
            var moved = new List<Point3d[]>();
            for (int i = 0; i + 1 < vertices.Count; i++)
            {
                Point3d a = vertices[i], b = vertices[i + 1];
                double len = a.DistanceToXY(b);
                if (len == 0)
                    continue;
                double nx = -(b.Y - a.Y) / len * dist, ny = (b.X - a.X) / len * dist;
                moved.Add(new[] { new Point3d(a.X + nx, a.Y + ny, a.Z), new Point3d(b.X + nx, b.Y + ny, b.Z) });
            }
            var result = new PolyLine();
            for (int i = 0; i < moved.Count; i++)
            {
                if (i == 0)
                    result.Append(moved[i][0]);
                else
                {
                    Point3d cross = LineCrossing(moved[i - 1][0], moved[i - 1][1], moved[i][0], moved[i][1]);
                    result.vertices[result.Count - 1] = cross ?? moved[i - 1][1];
                    if (cross == null)
                        result.Append(moved[i][0]);
                }
                result.Append(moved[i][1]);
            }
            return result;
        }

        /// <summary>
        /// Where the lines through a1-a2 and b1-b2 cross in the XY plane (at a2's height); null
        /// when they are parallel.
        /// </summary>
        internal static Point3d LineCrossing(Point3d a1, Point3d a2, Point3d b1, Point3d b2)
        {
            double dax = a2.X - a1.X, day = a2.Y - a1.Y, dbx = b2.X - b1.X, dby = b2.Y - b1.Y;
            double den = dax * dby - day * dbx;
            if (Math.Abs(den) < 1e-12 * (dax * dax + day * day + dbx * dbx + dby * dby))
                return null;
            double t = ((b1.X - a1.X) * dby - (b1.Y - a1.Y) * dbx) / den;
            return new Point3d(a1.X + t * dax, a1.Y + t * day, a2.Z);
        }

        /// <summary>
        /// Drops the vertices that lie within tol of the line between the ones kept around them
        /// (Douglas-Peucker), then rounds the coordinates to 1/accuracy.
        /// </summary>
        public void Simplify(double tol, double accuracy)
        {
            if (vertices.Count > 2)
            {
                var keep = new bool[vertices.Count];
                keep[0] = keep[vertices.Count - 1] = true;
                MarkKept(0, vertices.Count - 1, tol, keep);
                var kept = new List<Point3d>();
                for (int i = 0; i < vertices.Count; i++)
                    if (keep[i])
                        kept.Add(vertices[i]);
                vertices = kept;
            }
            for (int i = 0; i < vertices.Count; i++)
                vertices[i] = new Point3d(Math.Round(vertices[i].X * accuracy) / accuracy, Math.Round(vertices[i].Y * accuracy) / accuracy, Math.Round(vertices[i].Z * accuracy) / accuracy);
        }

        private void MarkKept(int first, int last, double tol, bool[] keep)
        {
            Point3d a = vertices[first], b = vertices[last];
            double len = a.DistanceToXY(b), worst = -1;
            int index = -1;
            for (int i = first + 1; i < last; i++)
            {
                Point3d p = vertices[i];
                double d = len == 0 ? p.DistanceToXY(a) : Math.Abs((b.X - a.X) * (a.Y - p.Y) - (a.X - p.X) * (b.Y - a.Y)) / len;
                if (d > worst)
                {
                    worst = d;
                    index = i;
                }
            }
            if (worst > tol)
            {
                keep[index] = true;
                MarkKept(first, index, tol, keep);
                MarkKept(index, last, tol, keep);
            }
        }

        /// <summary>
        /// Appends the first vertex again unless the last one already equals it.
        /// </summary>
        public void MakeClosed()
        {
            if (vertices.Count > 0 && !vertices[vertices.Count - 1].SameAs(vertices[0]))
                vertices.Add(vertices[0]);
        }

        /// <summary>
        /// Turns the vertices by angle (radians, counter-clockwise) in the XY plane about centre.
        /// The meaning of the last argument is not known from the callers, who pass 0; it is not
        /// used.
        /// </summary>
        public void Rotate(Point3d centre, double angle, double unused)
        {
            for (int i = 0; i < vertices.Count; i++)
                vertices[i] = vertices[i].RotatedXY(centre, angle);
        }

        /// <summary>
        /// Turns the vertices by angle (radians) about the axis through the origin in the
        /// direction of axis.
        /// </summary>
        public void RotateAboutAxis(Point3d axis, double angle)
        {
            for (int i = 0; i < vertices.Count; i++)
                vertices[i] = vertices[i].RotatedAboutAxis(axis, angle);
        }
    }
}
