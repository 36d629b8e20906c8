// Stand-in for the CAD host's curves: lines, arcs, circles, lightweight polylines with bulges, and
// 2D and 3D polylines with vertex objects. Lengths, parameters, closest points, intersections,
// offsets and extents are computed from the geometry. Arcs lie in planes parallel to XY, and
// intersections are taken in the XY projection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Exception = Autodesk.AutoCAD.Runtime.Exception;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum Intersect { OnBothOperands = 0, ExtendThis = 1, ExtendArgument = 2, ExtendBoth = 3 }

    public enum Vertex2dType { SimpleVertex = 0, SplineControlVertex = 1, SplineFitVertex = 2, CurveFitVertex = 3 }

    public enum Vertex3dType { SimpleVertex = 0, ControlVertex = 1, FitVertex = 2 }

    public enum Poly3dType { SimplePoly = 0, QuadSplinePoly = 1, CubicSplinePoly = 2 }

    /// <summary>One straight or circular piece of a curve, with the curve's parameters at its ends.</summary>
    internal sealed class Segment
    {
        public Point3d Start, End, Center;
        public double Radius, StartAngle, Sweep, P0, P1;
        public bool IsArc;
        public bool ExtendBefore, ExtendAfter;

        public static Segment Straight(Point3d a, Point3d b, double p0, double p1) =>
            new Segment { Start = a, End = b, P0 = p0, P1 = p1 };

        public static Segment Circular(Point3d center, double radius, double startAngle, double sweep, double p0, double p1)
        {
            var s = new Segment { Center = center, Radius = radius, StartAngle = startAngle, Sweep = sweep, IsArc = true, P0 = p0, P1 = p1 };
            s.Start = s.PointAt(0);
            s.End = s.PointAt(1);
            return s;
        }

        /// <summary>The piece from a to b that bulges by the given tangent of a quarter of its angle (positive: counter-clockwise).</summary>
        public static Segment Bulged(Point3d a, Point3d b, double bulge, double p0, double p1)
        {
            var chord = new Vector2d(b.X - a.X, b.Y - a.Y);
            double c = chord.Length;
            if (bulge == 0 || c == 0) return Straight(a, b, p0, p1);
            var u = chord / c;
            double h = c * (1 - bulge * bulge) / (4 * bulge);
            var center = new Point3d((a.X + b.X) / 2 - u.Y * h, (a.Y + b.Y) / 2 + u.X * h, a.Z);
            double radius = Math.Abs(c * (1 + bulge * bulge) / (4 * bulge));
            var s = Circular(center, radius, Math.Atan2(a.Y - center.Y, a.X - center.X), 4 * Math.Atan(bulge), p0, p1);
            s.Start = a;
            s.End = b;
            return s;
        }

        public double Length => IsArc ? Radius * Math.Abs(Sweep) : Start.DistanceTo(End);

        public Point3d PointAt(double t)
        {
            if (!IsArc) return Start + (End - Start) * t;
            double a = StartAngle + Sweep * t;
            return new Point3d(Center.X + Radius * Math.Cos(a), Center.Y + Radius * Math.Sin(a), Center.Z);
        }

        public Vector3d TangentAt(double t)
        {
            if (!IsArc) return End - Start;
            double a = StartAngle + Sweep * t;
            return new Vector3d(-Math.Sin(a), Math.Cos(a), 0) * (Sweep * Radius);
        }

        public double ParamAt(double t) => P0 + (P1 - P0) * t;

        /// <summary>The fraction along this piece nearest to p in the XY projection; outside 0..1 only where the piece is extended.</summary>
        public double Closest(Point3d p, bool extend, bool flat = true)
        {
            double t;
            if (!IsArc)
            {
                var d = new Vector2d(End.X - Start.X, End.Y - Start.Y);
                var len2 = d.DotProduct(d);
                if (len2 == 0 || !flat)
                {
                    len2 = (End - Start).DotProduct(End - Start);
                    t = len2 == 0 ? 0 : (p - Start).DotProduct(End - Start) / len2;
                }
                else t = new Vector2d(p.X - Start.X, p.Y - Start.Y).DotProduct(d) / len2;
                return extend ? t : Math.Max(0, Math.Min(1, t));
            }
            t = AngleFraction(Math.Atan2(p.Y - Center.Y, p.X - Center.X));
            if (t <= 1 || Sweep == 0) return t;
            if (extend) return t > 1 + (2 * Math.PI / Math.Abs(Sweep) - 1) / 2 ? t - 2 * Math.PI / Math.Abs(Sweep) : t;
            return Flat(PointAt(0)).DistanceTo(Flat(p)) <= Flat(PointAt(1)).DistanceTo(Flat(p)) ? 0 : 1;
        }

        /// <summary>Where an angle lies along the arc: 0 at its start, 1 at its end, above 1 off the arc.</summary>
        public double AngleFraction(double angle)
        {
            if (Sweep == 0) return 0;
            double d = Sweep > 0 ? angle - StartAngle : StartAngle - angle;
            d %= 2 * Math.PI;
            if (d < 0) d += 2 * Math.PI;
            double t = d / Math.Abs(Sweep);
            return t > 1 && Math.Abs(d - 2 * Math.PI) * Radius < 1e-9 ? 0 : t;
        }

        private static Point2d Flat(Point3d p) => new Point2d(p.X, p.Y);

        /// <summary>The points where this piece and another cross in the XY projection, each with its fraction on this piece.</summary>
        public IEnumerable<KeyValuePair<double, Point3d>> Crossings(Segment other, bool extendThis, bool extendOther)
        {
            const double eps = 1e-9;
            var found = new List<Point2d>();
            if (!IsArc && !other.IsArc)
            {
                var d1 = new Vector2d(End.X - Start.X, End.Y - Start.Y);
                var d2 = new Vector2d(other.End.X - other.Start.X, other.End.Y - other.Start.Y);
                double den = d1.X * d2.Y - d1.Y * d2.X;
                if (Math.Abs(den) > 1e-15 * d1.Length * d2.Length)
                {
                    var w = new Vector2d(other.Start.X - Start.X, other.Start.Y - Start.Y);
                    found.Add(Flat(Start) + d1 * ((w.X * d2.Y - w.Y * d2.X) / den));
                }
            }
            else if (IsArc && other.IsArc) found.AddRange(CircleCircle(Flat(Center), Radius, Flat(other.Center), other.Radius));
            else if (IsArc) found.AddRange(LineCircle(Flat(other.Start), Flat(other.End), Flat(Center), Radius));
            else found.AddRange(LineCircle(Flat(Start), Flat(End), Flat(other.Center), other.Radius));
            foreach (var q in found)
            {
                var p = new Point3d(q.X, q.Y, 0);
                double t = Fraction(p), u = other.Fraction(p);
                if (!Within(t, extendThis, eps) || !other.Within(u, extendOther, eps)) continue;
                var on = PointAt(t);
                yield return new KeyValuePair<double, Point3d>(t, new Point3d(q.X, q.Y, on.Z));
            }
        }

        private double Fraction(Point3d p)
        {
            if (IsArc) return AngleFraction(Math.Atan2(p.Y - Center.Y, p.X - Center.X));
            var d = new Vector2d(End.X - Start.X, End.Y - Start.Y);
            var len2 = d.DotProduct(d);
            return len2 == 0 ? 0 : new Vector2d(p.X - Start.X, p.Y - Start.Y).DotProduct(d) / len2;
        }

        private bool Within(double t, bool extend, double eps)
        {
            if (IsArc) return extend || t <= 1 + eps / Math.Max(Length, eps) || t * Math.Abs(Sweep) >= 2 * Math.PI - eps / Math.Max(Radius, eps);
            if (t < -eps / Math.Max(Length, eps) && !(extend && ExtendBefore)) return false;
            return t <= 1 + eps / Math.Max(Length, eps) || (extend && ExtendAfter);
        }

        private static IEnumerable<Point2d> LineCircle(Point2d a, Point2d b, Point2d c, double r)
        {
            var d = b - a;
            var f = a - c;
            double qa = d.DotProduct(d), qb = 2 * f.DotProduct(d), qc = f.DotProduct(f) - r * r;
            if (qa == 0) yield break;
            double disc = qb * qb - 4 * qa * qc;
            if (disc < -1e-12 * qb * qb) yield break;
            disc = Math.Sqrt(Math.Max(0, disc));
            yield return a + d * ((-qb - disc) / (2 * qa));
            if (disc > 0) yield return a + d * ((-qb + disc) / (2 * qa));
        }

        private static IEnumerable<Point2d> CircleCircle(Point2d c1, double r1, Point2d c2, double r2)
        {
            double d = c1.DistanceTo(c2);
            if (d == 0 || d > r1 + r2 + 1e-12 || d < Math.Abs(r1 - r2) - 1e-12) yield break;
            double a = (r1 * r1 - r2 * r2 + d * d) / (2 * d);
            double h = Math.Sqrt(Math.Max(0, r1 * r1 - a * a));
            var u = (c2 - c1) / d;
            var m = c1 + u * a;
            yield return m + u.GetPerpendicularVector() * h;
            if (h > 0) yield return m - u.GetPerpendicularVector() * h;
        }

        /// <summary>This piece moved sideways by d, to the right of its direction for positive d; null where an arc shrinks to nothing.</summary>
        public Segment Offset(double d)
        {
            if (!IsArc)
            {
                var n = new Vector3d(End.Y - Start.Y, Start.X - End.X, 0).GetNormal() * d;
                return Straight(Start + n, End + n, P0, P1);
            }
            double r = Radius + (Sweep > 0 ? d : -d);
            return r <= 1e-12 ? null : Circular(Center, r, StartAngle, Sweep, P0, P1);
        }

        /// <summary>Points that bound this piece: its ends and, for an arc, where it passes the axis directions.</summary>
        public IEnumerable<Point3d> ExtentPoints()
        {
            yield return Start;
            yield return End;
            if (!IsArc) yield break;
            for (int k = 0; k < 4; k++)
                if (AngleFraction(k * Math.PI / 2) <= 1) yield return PointAt(AngleFraction(k * Math.PI / 2));
        }
    }

    /// <summary>Shared computations over the pieces of a curve.</summary>
    internal static class CurveGeometry
    {
        public static Point3d? Nearest(IList<Segment> segments, Point3d p)
        {
            if (segments.Count == 0) return null;
            return segments.Select(s => s.PointAt(s.Closest(p, false))).OrderBy(q => q.DistanceTo(p)).First();
        }

        public static Extents3d Extents(IEnumerable<Point3d> points)
        {
            var list = points.ToList();
            if (list.Count == 0) throw new Exception(ErrorStatus.InvalidExtents);
            return new Extents3d(new Point3d(list.Min(p => p.X), list.Min(p => p.Y), list.Min(p => p.Z)),
                new Point3d(list.Max(p => p.X), list.Max(p => p.Y), list.Max(p => p.Z)));
        }

        /// <summary>Signed area inside a closed chain of pieces (counter-clockwise positive).</summary>
        public static double Area(IList<Segment> segments)
        {
            double a = 0;
            foreach (var s in segments)
            {
                a += (s.Start.X * s.End.Y - s.End.X * s.Start.Y) / 2;
                if (s.IsArc) a += s.Radius * s.Radius * (s.Sweep - Math.Sin(s.Sweep)) / 2;
            }
            return a;
        }

        /// <summary>Bulge of a circular piece from its sweep angle.</summary>
        public static double Bulge(Segment s) => s.IsArc ? Math.Tan(s.Sweep / 4) : 0;
    }

    /// <summary>A curve: its points are found by parameter, by distance from its start, or as the nearest to a point.</summary>
    public abstract class Curve : Entity
    {
        /// <summary>The curve's pieces, each with its parameter range.</summary>
        internal abstract List<Segment> Segments();

        internal override Point3d? NearestPoint(Point3d p) => CurveGeometry.Nearest(Segments(), p);
        internal override IEnumerable<Point3d> ExtentPoints() => Segments().SelectMany(s => s.ExtentPoints());
        internal override IEnumerable<Segment> IntersectionSegments() => Segments();

        public virtual Point3d StartPoint { get => GetPointAtParameter(StartParam); set => throw new Exception(ErrorStatus.NotApplicable); }
        public virtual Point3d EndPoint { get => GetPointAtParameter(EndParam); set => throw new Exception(ErrorStatus.NotApplicable); }
        public virtual double StartParam => Segments().Count == 0 ? 0 : Segments()[0].P0;
        public virtual double EndParam => Segments().Count == 0 ? 0 : Segments().Last().P1;
        public bool Closed => IsClosed;
        internal virtual bool IsClosed => false;
        public virtual double Area => Math.Abs(CurveGeometry.Area(Segments()));

        /// <summary>The piece that holds a parameter, its place in the list, and the fraction along it.</summary>
        private Segment At(List<Segment> segs, double param, out int index, out double t)
        {
            if (segs.Count == 0) throw new Exception(ErrorStatus.InvalidInput);
            var lo = Math.Min(segs[0].P0, segs.Last().P1);
            var hi = Math.Max(segs[0].P0, segs.Last().P1);
            if (param < lo - 1e-9 || param > hi + 1e-9) throw new Exception(ErrorStatus.InvalidInput);
            index = segs.FindIndex(x => param <= x.P1 + 1e-12);
            if (index < 0) index = segs.Count - 1;
            var s = segs[index];
            t = s.P1 == s.P0 ? 0 : (param - s.P0) / (s.P1 - s.P0);
            return s;
        }

        internal Point3d GetPointAtParameter(double value) => At(Segments(), value, out _, out var t).PointAt(t);

        public virtual double GetDistanceAtParameter(double value)
        {
            var segs = Segments();
            var s = At(segs, value, out var index, out var t);
            return segs.Take(index).Sum(x => x.Length) + s.Length * t;
        }

        private double GetParameterAtDistance(double dist)
        {
            var segs = Segments();
            if (dist < -1e-9 || segs.Count == 0 || dist > segs.Sum(s => s.Length) + 1e-9) throw new Exception(ErrorStatus.InvalidInput);
            foreach (var s in segs)
            {
                if (dist <= s.Length || s == segs.Last()) return s.ParamAt(s.Length == 0 ? 0 : Math.Min(1, Math.Max(0, dist / s.Length)));
                dist -= s.Length;
            }
            return EndParam;
        }

        public virtual Point3d GetPointAtDist(double value) => GetPointAtParameter(GetParameterAtDistance(value));

        public virtual double GetParameterAtPoint(Point3d point)
        {
            var segs = Segments();
            var best = segs.Select(s => new { s, t = s.Closest(point, false, false) }).OrderBy(x => x.s.PointAt(x.t).DistanceTo(point)).FirstOrDefault();
            if (best == null || best.s.PointAt(best.t).DistanceTo(point) > 1e-6 * Math.Max(1, point.GetAsVector().Length))
                throw new Exception(ErrorStatus.InvalidInput, "Point is not on the curve");
            return best.s.ParamAt(best.t);
        }

        public virtual double GetDistAtPoint(Point3d point) => GetDistanceAtParameter(GetParameterAtPoint(point));

        /// <summary>The point of the curve nearest to the given one; with extend, the curve's end pieces run on past its ends.</summary>
        public virtual Point3d GetClosestPointTo(Point3d givenPoint, bool extend) => Closest(givenPoint, extend, false);

        private Point3d Closest(Point3d givenPoint, bool extend, bool flat)
        {
            var segs = Segments();
            if (segs.Count == 0) throw new Exception(ErrorStatus.InvalidInput);
            Point3d best = segs[0].Start;
            double bestDist = double.MaxValue;
            for (int i = 0; i < segs.Count; i++)
            {
                var s = segs[i];
                double t = s.Closest(givenPoint, extend && (s.IsArc && segs.Count == 1 || i == 0 || i == segs.Count - 1), flat);
                if (extend && !s.IsArc && (i > 0 && t < 0 || i < segs.Count - 1 && t > 1)) t = Math.Max(0, Math.Min(1, t));
                var q = s.PointAt(t);
                var d = !flat ? q.DistanceTo(givenPoint) : new Point2d(q.X, q.Y).DistanceTo(new Point2d(givenPoint.X, givenPoint.Y));
                if (d < bestDist) { bestDist = d; best = q; }
            }
            return best;
        }

        /// <summary>The point of the curve nearest to the given one as seen along a direction.</summary>
        public virtual Point3d GetClosestPointTo(Point3d givenPoint, Vector3d direction, bool extend)
        {
            var dir = direction.GetNormal();
            if (dir.Length == 0 || dir.IsParallelTo(Vector3d.ZAxis)) return Closest(givenPoint, extend, true);
            Point3d best = StartPoint;
            double bestDist = double.MaxValue;
            foreach (var s in Segments())
            {
                // Distance across the direction; searched over the piece and refined around the best sample.
                Func<double, double> across = t => { var v = s.PointAt(t) - givenPoint; return (v - dir * v.DotProduct(dir)).Length; };
                int n = s.IsArc ? 64 : 1;
                double bt = 0;
                if (!s.IsArc)
                {
                    var a = s.Start - givenPoint;
                    var b = s.End - s.Start;
                    var ap = a - dir * a.DotProduct(dir);
                    var bp = b - dir * b.DotProduct(dir);
                    bt = bp.Length == 0 ? 0 : Math.Max(0, Math.Min(1, -ap.DotProduct(bp) / bp.DotProduct(bp)));
                }
                else
                {
                    for (int k = 0; k <= n; k++) if (across((double)k / n) < across(bt)) bt = (double)k / n;
                    double lo = Math.Max(0, bt - 1.0 / n), hi = Math.Min(1, bt + 1.0 / n);
                    for (int k = 0; k < 60; k++)
                    {
                        double m1 = lo + (hi - lo) / 3, m2 = hi - (hi - lo) / 3;
                        if (across(m1) < across(m2)) hi = m2; else lo = m1;
                    }
                    bt = (lo + hi) / 2;
                }
                if (across(bt) < bestDist) { bestDist = across(bt); best = s.PointAt(bt); }
            }
            return best;
        }

        /// <summary>Curves at the given distance to the right of this one (left for a negative distance).</summary>
        public virtual DBObjectCollection GetOffsetCurves(double offsetDist)
        {
            var segs = Segments().Where(s => s.Length > 0).ToList();
            var result = new DBObjectCollection();
            if (segs.Count == 0) return result;
            var moved = segs.Select(s => s.Offset(offsetDist)).ToList();
            if (moved.Any(m => m == null)) return result;
            var pl = new Polyline { Layer = Layer, ColorIndex = ColorIndex, Linetype = Linetype };
            pl.Elevation = segs[0].Start.Z;
            var pts = new List<Point3d> { moved[0].Start };
            for (int i = 0; i + 1 < moved.Count; i++) pts.Add(Join(moved[i], moved[i + 1]));
            pts.Add(moved.Last().End);
            if (Closed && moved.Count > 1)
            {
                var j = Join(moved.Last(), moved[0]);
                pts[0] = j;
                pts[pts.Count - 1] = j;
            }
            for (int i = 0; i < moved.Count; i++)
                pl.AddVertexAt(i, new Point2d(pts[i].X, pts[i].Y), CurveGeometry.Bulge(moved[i]) * (Math.Abs(moved[i].Sweep) > 0 ? 1 : 0), 0, 0);
            if (Closed) pl.Closed = true;
            else pl.AddVertexAt(moved.Count, new Point2d(pts.Last().X, pts.Last().Y), 0, 0, 0);
            result.Add(OffsetResult(pl, offsetDist));
            return result;
        }

        /// <summary>The curve of this type that an offset polyline stands for (a polyline keeps it).</summary>
        internal virtual Entity OffsetResult(Polyline offset, double distance) => offset;

        /// <summary>Where two consecutive offset pieces meet: the crossing of their extensions nearest their old joint.</summary>
        private static Point3d Join(Segment a, Segment b)
        {
            var ea = new Segment { Start = a.Start, End = a.End, Center = a.Center, Radius = a.Radius, StartAngle = a.StartAngle, Sweep = a.Sweep, IsArc = a.IsArc, ExtendBefore = true, ExtendAfter = true };
            var eb = new Segment { Start = b.Start, End = b.End, Center = b.Center, Radius = b.Radius, StartAngle = b.StartAngle, Sweep = b.Sweep, IsArc = b.IsArc, ExtendBefore = true, ExtendAfter = true };
            var joint = new Point3d((a.End.X + b.Start.X) / 2, (a.End.Y + b.Start.Y) / 2, a.End.Z);
            var hits = ea.Crossings(eb, true, true).Select(x => x.Value).OrderBy(p => p.DistanceTo(joint)).ToList();
            return hits.Count > 0 ? new Point3d(hits[0].X, hits[0].Y, a.End.Z) : joint;
        }
    }

    [DxfName("LINE")]
    public class Line : Curve
    {
        private Point3d start, end;

        public Line() { }
        public Line(Point3d pointer1, Point3d pointer2) { start = pointer1; end = pointer2; }

        internal override List<Segment> Segments()
        {
            // A line runs on past both its ends when it is extended, as a polyline's end pieces do.
            var segment = Segment.Straight(start, end, 0, start.DistanceTo(end));
            segment.ExtendBefore = segment.ExtendAfter = true;
            return new List<Segment> { segment };
        }

        public override Point3d StartPoint { get => start; set => start = value; }
        public override Point3d EndPoint { get => end; set => end = value; }

        public override void TransformBy(Matrix3d transform)
        {
            start = start.TransformBy(transform);
            end = end.TransformBy(transform);
        }

        internal override Entity OffsetResult(Polyline offset, double distance) =>
            new Line(offset.GetPoint3dAt(0), offset.GetPoint3dAt(1)) { Layer = Layer, ColorIndex = ColorIndex, Linetype = Linetype };
    }

    [DxfName("ARC")]
    public class Arc : Curve
    {
        private Point3d center;
        private double radius, startAngle, endAngle;

        public Arc() { }

        public Arc(Point3d center, double radius, double startAngle, double endAngle)
        {
            this.center = center;
            this.radius = radius;
            this.startAngle = Norm(startAngle);
            this.endAngle = Norm(endAngle);
        }

        private static double Norm(double a)
        {
            a %= 2 * Math.PI;
            return a < 0 ? a + 2 * Math.PI : a;
        }

        private double Sweep { get { var s = endAngle - startAngle; return s <= 0 ? s + 2 * Math.PI : s; } }

        internal override List<Segment> Segments() =>
            new List<Segment> { Segment.Circular(center, radius, startAngle, Sweep, startAngle, startAngle + Sweep) };

        public Point3d Center { get => center; set => center = value; }
        public double Radius { get => radius; set => radius = value; }
        public override double Area => radius * radius * (Sweep - Math.Sin(Sweep)) / 2;

        public override void TransformBy(Matrix3d transform)
        {
            var x = Vector3d.XAxis.TransformBy(transform);
            var y = Vector3d.YAxis.TransformBy(transform);
            bool mirrored = x.X * y.Y - x.Y * y.X < 0;
            double turn = Math.Atan2(x.Y, x.X);
            var s = mirrored ? turn - endAngle : turn + startAngle;
            var e = mirrored ? turn - startAngle : turn + endAngle;
            center = center.TransformBy(transform);
            radius *= x.Length;
            startAngle = Norm(s);
            endAngle = Norm(e);
        }

        internal override Entity OffsetResult(Polyline offset, double distance)
        {
            double r = radius + distance;
            return new Arc(center, r, startAngle, endAngle) { Layer = Layer, ColorIndex = ColorIndex, Linetype = Linetype };
        }
    }

    [DxfName("CIRCLE")]
    public class Circle : Curve
    {
        private Point3d center;
        private double radius;
        private Vector3d normal = Vector3d.ZAxis;

        public Circle() { }

        public Circle(Point3d center, Vector3d normal, double radius)
        {
            this.center = center;
            this.normal = normal;
            this.radius = radius;
        }

        internal override List<Segment> Segments() => new List<Segment> { Segment.Circular(center, radius, 0, 2 * Math.PI, 0, 2 * Math.PI) };

        public Point3d Center { get => center; set => center = value; }
        public double Radius { get => radius; set => radius = value; }
        public double Diameter { get => 2 * radius; set => radius = value / 2; }
        internal override bool IsClosed => true;
        public override double Area => Math.PI * radius * radius;

        public override void TransformBy(Matrix3d transform)
        {
            radius *= Vector3d.XAxis.TransformBy(transform).Length;
            center = center.TransformBy(transform);
            normal = normal.TransformBy(transform).GetNormal();
        }

        internal override Entity OffsetResult(Polyline offset, double distance) =>
            radius + distance <= 0 ? null : new Circle(center, normal, radius + distance) { Layer = Layer, ColorIndex = ColorIndex, Linetype = Linetype };

        public override DBObjectCollection GetOffsetCurves(double offsetDist)
        {
            var result = new DBObjectCollection();
            var c = OffsetResult(null, offsetDist);
            if (c != null) result.Add(c);
            return result;
        }
    }

    /// <summary>A lightweight polyline (LWPOLYLINE): 2D vertices with bulges and widths at one elevation.</summary>
    [DxfName("LWPOLYLINE")]
    public class Polyline : Curve
    {
        private List<Point2d> points = new List<Point2d>();
        private List<double> bulges = new List<double>();
        private List<double> startWidths = new List<double>();
        private List<double> endWidths = new List<double>();
        private bool closed;
        private double elevation;
        private Vector3d normal = Vector3d.ZAxis;
        private bool plinegen;

        public Polyline() { }
        public Polyline(int vertices) { }

        public int NumberOfVertices => points.Count;
        public new bool Closed { get => closed; set => closed = value; }
        internal override bool IsClosed => closed;
        public double Elevation { get => elevation; set => elevation = value; }
        public Vector3d Normal { get => normal; set => normal = value; }
        public bool Plinegen { get => plinegen; set => plinegen = value; }
        public bool HasWidth => startWidths.Any(w => w != 0) || endWidths.Any(w => w != 0);
        public double ConstantWidth
        {
            get => startWidths.Count == 0 ? 0 : startWidths[0];
            set
            {
                for (int i = 0; i < points.Count; i++) startWidths[i] = endWidths[i] = value;
            }
        }

        internal override List<Segment> Segments()
        {
            var segs = new List<Segment>();
            int n = points.Count;
            int count = closed ? n : n - 1;
            for (int i = 0; i < count; i++)
                segs.Add(Segment.Bulged(GetPoint3dAt(i), GetPoint3dAt((i + 1) % n), bulges[i], i, i + 1));
            if (segs.Count > 0 && !closed)
            {
                segs[0].ExtendBefore = true;
                segs[segs.Count - 1].ExtendAfter = true;
            }
            if (n == 1) segs.Add(Segment.Straight(GetPoint3dAt(0), GetPoint3dAt(0), 0, 0));
            return segs;
        }

        private void Check(int index, int count)
        {
            if (index < 0 || index >= count) throw new Exception(ErrorStatus.InvalidIndex);
        }

        public void AddVertexAt(int index, Point2d pt, double bulge, double startWidth, double endWidth)
        {
            if (index < 0 || index > points.Count) throw new Exception(ErrorStatus.InvalidIndex);
            points.Insert(index, pt);
            bulges.Insert(index, bulge);
            startWidths.Insert(index, startWidth);
            endWidths.Insert(index, endWidth);
        }

        public void RemoveVertexAt(int index)
        {
            Check(index, points.Count);
            points.RemoveAt(index);
            bulges.RemoveAt(index);
            startWidths.RemoveAt(index);
            endWidths.RemoveAt(index);
        }

        public Point2d GetPoint2dAt(int index) { Check(index, points.Count); return points[index]; }
        public Point3d GetPoint3dAt(int index) { Check(index, points.Count); return new Point3d(points[index].X, points[index].Y, elevation); }
        public void SetPointAt(int index, Point2d pt) { Check(index, points.Count); points[index] = pt; }
        public double GetBulgeAt(int index) { Check(index, points.Count); return bulges[index]; }
        public void SetBulgeAt(int index, double bulge) { Check(index, points.Count); bulges[index] = bulge; }
        public double GetStartWidthAt(int index) { Check(index, points.Count); return startWidths[index]; }
        public double GetEndWidthAt(int index) { Check(index, points.Count); return endWidths[index]; }

        /// <summary>
        /// The normal is not touched, and the vertices are kept in a plane parallel to XY at the
        /// first vertex's new Z. AutoCAD turns the polyline's plane and Normal along with the
        /// transform.
        /// </summary>
        public override void TransformBy(Matrix3d transform)
        {
            var x = Vector3d.XAxis.TransformBy(transform);
            var y = Vector3d.YAxis.TransformBy(transform);
            bool mirrored = x.X * y.Y - x.Y * y.X < 0;
            for (int i = 0; i < points.Count; i++)
            {
                var p = GetPoint3dAt(i).TransformBy(transform);
                points[i] = new Point2d(p.X, p.Y);
                if (i == 0) elevation = p.Z;
                if (mirrored) bulges[i] = -bulges[i];
                startWidths[i] *= x.Length;
                endWidths[i] *= x.Length;
            }
        }

        internal override Entity OffsetResult(Polyline offset, double distance)
        {
            offset.plinegen = plinegen;
            return offset;
        }
    }

    /// <summary>A vertex of an old-style polyline; it is a database object of its own, owned by the polyline.</summary>
    public abstract class Vertex : Entity
    {
        internal Point3d position;

        public Point3d Position { get => position; set => position = value; }

        internal override Point3d? NearestPoint(Point3d p) => position;
        internal override IEnumerable<Point3d> ExtentPoints() { yield return position; }
        public override void TransformBy(Matrix3d transform) => position = position.TransformBy(transform);
    }

    [DxfName("VERTEX")]
    public class Vertex2d : Vertex
    {
        private double bulge, startWidth, endWidth;
        private Vertex2dType vertexType;

        public Vertex2d() { }

        /// <summary>
        /// The tangent argument is ignored and no Tangent property exists here, unlike AutoCAD's
        /// Vertex2d, which keeps the tangent given to its constructor.
        /// </summary>
        public Vertex2d(Point3d position, double bulge, double startWidth, double endWidth, double tangent)
        {
            this.position = position;
            this.bulge = bulge;
            this.startWidth = startWidth;
            this.endWidth = endWidth;
        }

        public double Bulge { get => bulge; set => bulge = value; }
        public double StartWidth { get => startWidth; set => startWidth = value; }
        public double EndWidth { get => endWidth; set => endWidth = value; }
        public Vertex2dType VertexType { get => vertexType; set => vertexType = value; }
    }

    [DxfName("VERTEX")]
    public class PolylineVertex3d : Vertex
    {
        private Vertex3dType vertexType;

        public PolylineVertex3d() { }
        public PolylineVertex3d(Point3d point) { position = point; }

        public Vertex3dType VertexType { get => vertexType; set => vertexType = value; }
    }

    /// <summary>
    /// What old-style polylines share: vertices that are database objects of their own. Vertices
    /// given before the polyline is in a database join it with the polyline.
    /// </summary>
    public abstract class VertexPolyline : Curve, IEnumerable
    {
        private List<ObjectId> vertices = new List<ObjectId>();
        [NonSerialized] private List<Vertex> pending = new List<Vertex>();
        private bool closed;

        internal override bool IsClosed => closed;

        internal void SetClosed(bool value) => closed = value;

        internal IEnumerable<Vertex> Vertices =>
            vertices.Where(v => !v.IsErased && v.Target != null).Select(v => (Vertex)v.Target).Concat(pending ?? new List<Vertex>());

        internal void Append(Vertex vertex)
        {
            if (database == null)
            {
                (pending = pending ?? new List<Vertex>()).Add(vertex);
                return;
            }
            vertex.Layer = Layer;
            vertices.Add(database.AddObject(vertex, ObjectId));
        }

        internal override void AddedToDatabase()
        {
            var waiting = pending ?? new List<Vertex>();
            pending = new List<Vertex>();
            foreach (var v in waiting) Append(v);
        }

        public override object Clone()
        {
            var copy = (VertexPolyline)base.Clone();
            copy.vertices = new List<ObjectId>();
            copy.pending = Vertices.Select(v => (Vertex)v.Clone()).ToList();
            return copy;
        }

        internal virtual Point3d Place(Vertex v) => v.position;

        internal override List<Segment> Segments()
        {
            var vs = Vertices.Where(Counts).ToList();
            var segs = new List<Segment>();
            int count = closed ? vs.Count : vs.Count - 1;
            for (int i = 0; i < count; i++)
                segs.Add(Segment.Bulged(Place(vs[i]), Place(vs[(i + 1) % vs.Count]), (vs[i] as Vertex2d)?.Bulge ?? 0, i, i + 1));
            if (vs.Count == 1) segs.Add(Segment.Straight(Place(vs[0]), Place(vs[0]), 0, 0));
            if (segs.Count > 0 && !closed)
            {
                segs[0].ExtendBefore = true;
                segs[segs.Count - 1].ExtendAfter = true;
            }
            return segs;
        }

        /// <summary>Whether a vertex is a corner of the drawn line (spline control points are not).</summary>
        internal virtual bool Counts(Vertex v) => true;

        public double Length => Segments().Sum(s => s.Length);

        public override void TransformBy(Matrix3d transform)
        {
            foreach (var v in Vertices) v.TransformBy(transform);
        }

        public IEnumerator GetEnumerator()
        {
            if (pending != null && pending.Count > 0) throw new Exception(ErrorStatus.NotInDatabase);
            return vertices.Where(v => !v.IsErased).ToList().GetEnumerator();
        }
    }

    [DxfName("POLYLINE")]
    public class Polyline2d : VertexPolyline
    {
        private double elevation;

        public Polyline2d() { }

        public new bool Closed { get => IsClosed; set => SetClosed(value); }
        public double Elevation { get => elevation; set => elevation = value; }

        public void AppendVertex(Vertex2d vertexToAppend)
        {
            if (database == null) throw new Exception(ErrorStatus.NotInDatabase);
            Append(vertexToAppend);
        }

        /// <summary>A vertex's place in the world: its X and Y at the polyline's elevation.</summary>
        public Point3d VertexPosition(Vertex2d vertex) => Place(vertex);

        internal override Point3d Place(Vertex v) => new Point3d(v.position.X, v.position.Y, elevation);

        internal override bool Counts(Vertex v) => ((Vertex2d)v).VertexType != Vertex2dType.SplineControlVertex;

        public override void TransformBy(Matrix3d transform)
        {
            foreach (var v in Vertices) v.position = Place(v).TransformBy(transform);
            var first = Vertices.FirstOrDefault();
            if (first != null) elevation = first.position.Z;
        }
    }

    [DxfName("POLYLINE")]
    public class Polyline3d : VertexPolyline
    {
        private Poly3dType polyType;

        public Polyline3d() { }

        public Polyline3d(Poly3dType type, Point3dCollection vertices, bool closed)
        {
            polyType = type;
            SetClosed(closed);
            foreach (Point3d p in vertices) Append(new PolylineVertex3d(p));
        }

        public new bool Closed { get => IsClosed; set => SetClosed(value); }

        public ObjectId AppendVertex(PolylineVertex3d vertexToAppend)
        {
            if (database == null) throw new Exception(ErrorStatus.NotInDatabase);
            Append(vertexToAppend);
            return vertexToAppend.ObjectId;
        }

        internal override bool Counts(Vertex v) => ((PolylineVertex3d)v).VertexType != Vertex3dType.ControlVertex;
    }
}
