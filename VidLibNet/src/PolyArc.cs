using System;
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

        /// <summary>
        /// Through the points, bulges[i] being the bulge of the span from points[i]; closed adds
        /// the span from the last point back to the first.
        /// </summary>
        public PolyArc(Point3d[] points, double[] bulges, bool closed)
        {
            for (int i = 0; i < points.Length; i++)
                Append(points[i], i > 0 ? bulges[i - 1] : 0.0, false);
            if (closed && points.Length > 1 && !points[points.Length - 1].SameAs(points[0]))
                Append(points[0], bulges[points.Length - 1], false);
        }

        /// <summary>
        /// Straight spans through the polyline's vertices.
        /// </summary>
        public PolyArc(PolyLine pl)
        {
            foreach (Point3d p in pl.vertices)
                Append(p);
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

        public Point3d GetVertexAt(int index)
        {
            return line.get_VertexAt(index);
        }

        public double BulgeAt(uint index)
        {
            return bulges[(int)index];
        }

        public Line GetLineAt(int index)
        {
            return get_LineAt(index);
        }

        /// <summary>
        /// The length along the spans in the XY plane.
        /// </summary>
        public double GeomLength
        {
            get
            {
                double length = 0;
                for (uint i = 0; i + 1 < line.vertices.Count; i++)
                    length += ArcAt(i).FlatLength;
                return length;
            }
        }

        /// <summary>
        /// The point at the distance dist along the spans (XY); seg and ratio give the span it lies
        /// on and the fraction of the way along it. Distances past either end give the end.
        /// </summary>
        public Point3d Interpolate(double dist, ref uint seg, ref double ratio)
        {
            Locate(dist, out seg, out ratio);
            return ArcAt(seg).Interpolate(ratio);
        }

        /// <summary>
        /// The unit direction of travel at the distance dist along the spans.
        /// </summary>
        public Point3d GetTangentVectorAtDist(double dist)
        {
            Locate(dist, out uint seg, out double ratio);
            return ArcAt(seg).TangentAt(ratio);
        }

        private void Locate(double dist, out uint seg, out double ratio)
        {
            seg = 0;
            ratio = 0;
            for (uint i = 0; i + 1 < line.vertices.Count; i++)
            {
                double length = ArcAt(i).FlatLength;
                seg = i;
                ratio = length == 0 ? 0 : Math.Max(0, dist / length);
                if (dist <= length || i + 2 == line.vertices.Count)
                {
                    ratio = Math.Min(1, ratio);
                    return;
                }
                dist -= length;
            }
        }

        /// <summary>
        /// The span nearest to p in the XY plane; its DistanceOnPolyArc is the distance along the
        /// spans to its point nearest to p.
        /// </summary>
        public Arc NearestArc(Point3d p)
        {
            Arc best = null;
            double bestDistance = double.MaxValue, along = 0;
            for (uint i = 0; i + 1 < line.vertices.Count; i++)
            {
                Arc a = ArcAt(i);
                double t = a.NearestFraction(p);
                double d = a.Interpolate(t).DistanceToXY(p);
                if (d < bestDistance)
                {
                    bestDistance = d;
                    best = a;
                    best.DistanceOnPolyArc = along + t * a.FlatLength;
                }
                along += a.FlatLength;
            }
            return best;
        }

        /// <summary>
        /// Drops every vertex closer than tol in the XY plane to the one kept before it.
        /// </summary>
        public void RemoveSuccessiveXYDups(double tol)
        {
            for (int i = 1; i < line.vertices.Count; )
            {
                if (line.vertices[i].DistanceToXY(line.vertices[i - 1]) < tol)
                {
                    // The span from the dropped vertex goes on from the kept one.
                    bulges[i - 1] = bulges[i];
                    line.vertices.RemoveAt(i);
                    bulges.RemoveAt(i);
                }
                else
                    i++;
            }
        }

        /// <summary>
        /// The vertices of the spans cut into straight pieces at most maxLength long (XY); with
        /// onlyArcs, straight spans are kept whole.
        /// </summary>
        public PolyLine Split(double maxLength, bool onlyArcs)
        {
            var pl = new PolyLine();
            if (line.vertices.Count > 0)
                pl.Append(line.vertices[0]);
            for (uint i = 0; i + 1 < line.vertices.Count; i++)
            {
                Arc a = ArcAt(i);
                int pieces = onlyArcs && !a.IsBent ? 1 : Math.Max(1, (int)Math.Ceiling(a.FlatLength / maxLength));
                for (int k = 1; k <= pieces; k++)
                    pl.Append(a.Interpolate((double)k / pieces));
            }
            return pl;
        }

        /// <summary>
        /// The spans moved sideways by dist, to the left of the direction of travel for a positive
        /// dist: straight spans in parallel, arcs about their centres. Spans that no longer meet
        /// are joined where their lines cross, or by a straight span.
        /// </summary>
        public PolyArc Offset(double dist)
        {
            var spans = new List<Arc>();
            for (uint i = 0; i + 1 < line.vertices.Count; i++)
            {
                Arc a = ArcAt(i);
                if (a.Point1.DistanceToXY(a.Point2) == 0)
                    continue;
                Point3d t1 = a.TangentAt(0), t2 = a.TangentAt(1);
                var p1 = new Point3d(a.Point1.X - t1.Y * dist, a.Point1.Y + t1.X * dist, a.Point1.Z);
                var p2 = new Point3d(a.Point2.X - t2.Y * dist, a.Point2.Y + t2.X * dist, a.Point2.Z);
                spans.Add(new Arc(p1, p2, a.Bulge));
            }
            var result = new PolyArc();
            for (int i = 0; i < spans.Count; i++)
            {
                Arc a = spans[i];
                Point3d start = a.Point1;
                if (i > 0 && !a.IsBent && !spans[i - 1].IsBent)
                {
                    Point3d cross = PolyLine.LineCrossing(spans[i - 1].Point1, spans[i - 1].Point2, a.Point1, a.Point2);
                    if (cross != null)
                    {
                        result.line.vertices[result.Count - 1] = cross;
                        start = cross;
                    }
                }
                result.Append(start, 0.0, true);
                result.Append(a.Point2, a.Bulge, false);
            }
            return result;
        }

        /// <summary>
        /// The same spans run the other way.
        /// </summary>
        public void Reverse()
        {
            line.vertices.Reverse();
            var reversed = new List<double>();
            for (int i = bulges.Count - 2; i >= 0; i--)
                reversed.Add(-bulges[i]);
            reversed.Add(0.0);
            bulges = reversed;
        }

        /// <summary>
        /// Appends the spans of pa after the last vertex; its first vertex is joined by a straight
        /// span (with skipSame, only when it is not the last vertex already).
        /// </summary>
        public void Merge(PolyArc pa, bool skipSame)
        {
            for (int i = 0; i < pa.Count; i++)
                Append(pa.line.vertices[i], i > 0 ? pa.bulges[i - 1] : 0.0, i == 0 && skipSame);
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
