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
