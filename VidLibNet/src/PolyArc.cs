using System.Collections.Generic;

namespace VidLibNet
{
    /// <summary>
    /// A chain of spans through its vertices, each span straight or a circular arc. Every vertex
    /// holds the bulge of the span that starts at it (see Arc); the last vertex's is 0.
    /// </summary>
    public class PolyArc : Geometry
    {
        // The vertices, turned as a polyline is.
        private PolyLine line = new PolyLine();
        private List<double> bulges = new List<double>();

        public PolyArc()
        {
        }

        public PolyArc(PolyArc pa)
        {
            line = new PolyLine(pa.line);
            bulges.AddRange(pa.bulges);
        }

        public PolyArc(Arc arc)
        {
            Merge(arc, false);
        }

        public PolyArc(Line l)
        {
            Append(l.Point1);
            Append(l.Point2);
        }

        public virtual object Clone()
        {
            return new PolyArc(this);
        }

        /// <summary>
        /// The number of vertices.
        /// </summary>
        public int Count { get { return line.Count; } }

        public double Length
        {
            get
            {
                double length = 0;
                for (uint i = 0; i + 1 < line.vertices.Count; i++)
                    length += ArcAt(i).Length;
                return length;
            }
        }

        /// <summary>
        /// True when the last vertex equals the first.
        /// </summary>
        public bool IsClosed { get { return line.vertices.Count > 1 && line.vertices[line.vertices.Count - 1].SameAs(line.vertices[0]); } }

        /// <summary>
        /// True when the span from vertex index to the next one is an arc.
        /// </summary>
        public bool IsBent(uint index)
        {
            return bulges[(int)index] != 0;
        }

        public Point3d get_VertexAt(int index)
        {
            return line.get_VertexAt(index);
        }

        public bool HasCurves { get { return bulges.Exists(b => b != 0); } }

        /// <summary>
        /// Appends the first vertex again unless the last one already equals it.
        /// </summary>
        public void MakeClosed()
        {
            if (line.vertices.Count > 0 && !line.vertices[line.vertices.Count - 1].SameAs(line.vertices[0]))
                Append(line.vertices[0]);
        }

        public void Append(Point3d p)
        {
            Append(p, 0.0, false);
        }

        /// <summary>
        /// Appends p as the end of a span with the given bulge from the last vertex. With
        /// skipSame, a point equal to the last vertex is not appended again.
        /// </summary>
        public void Append(Point3d p, double bulge, bool skipSame)
        {
            if (line.vertices.Count > 0)
            {
                if (skipSame && line.vertices[line.vertices.Count - 1].SameAs(p))
                    return;
                bulges[line.vertices.Count - 1] = bulge;
            }
            line.vertices.Add(p);
            bulges.Add(0.0);
        }

        /// <summary>
        /// Appends the arc as the next span: its start (with skipSame, only when it is not the last
        /// vertex already; otherwise joined by a straight span) and its end.
        /// </summary>
        public void Merge(Arc arc, bool skipSame)
        {
            Append(arc.Point1, 0.0, skipSame);
            Append(arc.Point2, arc.Bulge, false);
        }

        /// <summary>
        /// The span from vertex index to the next one.
        /// </summary>
        public Arc ArcAt(uint index)
        {
            return new Arc(line.vertices[(int)index], line.vertices[(int)index + 1], bulges[(int)index]);
        }

        /// <summary>
        /// The chord of the span from vertex index to the next one.
        /// </summary>
        public Line get_LineAt(int index)
        {
            return new Line(line.vertices[index], line.vertices[index + 1]);
        }

        public override void SetZ(double z)
        {
            for (int i = 0; i < line.vertices.Count; i++)
                line.vertices[i] = new Point3d(line.vertices[i].X, line.vertices[i].Y, z);
        }

        /// <summary>
        /// As PolyLine.Rotate; the arcs keep their bulges.
        /// </summary>
        public void Rotate(Point3d centre, double angle, double unused)
        {
            line.Rotate(centre, angle, unused);
        }

        /// <summary>
        /// As PolyLine.RotateAboutAxis. A turn that sets the XY plane upside down reverses every
        /// arc's direction.
        /// </summary>
        public void RotateAboutAxis(Point3d axis, double angle)
        {
            line.RotateAboutAxis(axis, angle);
            if (new Point3d(0, 0, 1).RotatedAboutAxis(axis, angle).Z < 0)
                for (int i = 0; i < bulges.Count; i++)
                    bulges[i] = -bulges[i];
        }
    }
}
