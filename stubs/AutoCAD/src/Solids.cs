// Stand-in for the CAD host's 3D objects: solids and swept surfaces kept as polyhedra (flat
// faces; arcs of a profile become chords of at most 10 degrees), polyface meshes, and the boundary
// representation that reads a solid's faces, loops and vertices.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Exception = Autodesk.AutoCAD.Runtime.Exception;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class SweepOptions : DisposableWrapper
    {
        internal SweepOptionsAlignOption align = SweepOptionsAlignOption.NoAlignment;
    }

    public enum SweepOptionsAlignOption { NoAlignment = 0, AlignSweepEntityToPath = 1, TranslateSweepEntityToPath = 2, TranslatePathToSweepEntity = 3 }

    public class SweepOptionsBuilder
    {
        public SweepOptionsAlignOption Align { get; set; }
        public SweepOptions ToSweepOptions() => new SweepOptions { align = Align };
    }

    /// <summary>What solids and surfaces share: a set of flat faces, each a ring of corners.</summary>
    public abstract class Polyhedron : Entity
    {
        internal List<List<Point3d>> faces = new List<List<Point3d>>();

        internal override IEnumerable<Point3d> ExtentPoints() => faces.SelectMany(f => f);

        internal override Point3d? NearestPoint(Point3d p) =>
            faces.SelectMany(f => f.Select((q, i) => Segment.Straight(q, f[(i + 1) % f.Count], 0, 1)))
                .Select(s => (Point3d?)s.PointAt(s.Closest(p, false, false))).OrderBy(q => q.Value.DistanceTo(p)).FirstOrDefault();

        public override void TransformBy(Matrix3d transform)
        {
            foreach (var f in faces)
                for (int i = 0; i < f.Count; i++) f[i] = f[i].TransformBy(transform);
        }

        /// <summary>The corners of a closed planar curve, in order.</summary>
        internal static List<Point3d> Profile(Entity e)
        {
            if (!(e is Curve c) || !c.Closed) throw new Exception(ErrorStatus.InvalidInput, "The profile must be a closed curve");
            var pts = new List<Point3d>();
            foreach (var s in c.Segments())
            {
                int n = s.IsArc ? Math.Max(1, (int)Math.Ceiling(Math.Abs(s.Sweep) / (Math.PI / 18))) : 1;
                for (int k = 0; k < n; k++) pts.Add(s.PointAt((double)k / n));
            }
            if (pts.Count < 3) throw new Exception(ErrorStatus.InvalidInput, "The profile has no area");
            return pts;
        }
    }

    [DxfName("3DSOLID")]
    public class Solid3d : Polyhedron
    {
        public Solid3d() { }

        /// <summary>The closed profile moved along the direction: its two caps and one side face per edge.</summary>
        public void CreateExtrudedSolid(Entity sweepEnt, Vector3d directionVec, SweepOptions sweepOptions)
        {
            // sweepOptions is ignored here, so the solid is a straight prism; AutoCAD applies the
            // options' draft angle, twist and scale.
            if (directionVec.Length == 0) throw new Exception(ErrorStatus.InvalidInput);
            var bottom = Profile(sweepEnt);
            var top = bottom.Select(p => p + directionVec).ToList();
            faces = new List<List<Point3d>> { Enumerable.Reverse(bottom).ToList(), top };
            for (int i = 0; i < bottom.Count; i++)
            {
                int j = (i + 1) % bottom.Count;
                faces.Add(new List<Point3d> { bottom[i], bottom[j], top[j], top[i] });
            }
        }
    }

    public abstract class Surface : Polyhedron { }

    [DxfName("SWEPTSURFACE")]
    public class SweptSurface : Surface
    {
        public SweptSurface() { }

        /// <summary>
        /// The profile carried along the path's corners. Aligned to the path, the profile is turned at
        /// each corner to stand across the path's direction there, its centre on the path.
        /// </summary>
        public void CreateSweptSurface(Entity sweepEntity, Entity pathEntity, SweepOptions sweepOptions)
        {
            if (!(pathEntity is Curve path)) throw new Exception(ErrorStatus.InvalidInput, "The path must be a curve");
            var profile = Profile(sweepEntity);
            var center = new Point3d(profile.Average(p => p.X), profile.Average(p => p.Y), profile.Average(p => p.Z));
            var segs = path.Segments().Where(s => s.Length > 0).ToList();
            if (segs.Count == 0) throw new Exception(ErrorStatus.InvalidInput, "The path has no length");
            // Only each path segment's end points are used, so an arc in the path is swept as one
            // straight chord, unlike AutoCAD, which follows the arc.
            var stations = segs.Select(s => s.Start).Concat(new[] { segs.Last().End }).ToList();
            var normal = (profile[1] - profile[0]).CrossProduct(profile[2] - profile[0]).GetNormal();
            // Only AlignSweepEntityToPath changes the result here; the other align choices and the
            // rest of the sweep options are ignored, while AutoCAD applies them.
            bool align = sweepOptions != null && sweepOptions.align == SweepOptionsAlignOption.AlignSweepEntityToPath;
            var rings = new List<List<Point3d>>();
            for (int i = 0; i < stations.Count; i++)
            {
                var dir = (i == 0 ? segs[0].TangentAt(0) : i == stations.Count - 1 ? segs.Last().TangentAt(1) : segs[i - 1].TangentAt(1).GetNormal() + segs[i].TangentAt(0).GetNormal()).GetNormal();
                var m = Matrix3d.Displacement(stations[i] - (align ? center : stations[0]));
                if (align && !normal.IsParallelTo(dir)) m = m * Matrix3d.Rotation(normal.GetAngleTo(dir), normal.CrossProduct(dir), center);
                else if (align && normal.DotProduct(dir) < 0) m = m * Matrix3d.Rotation(Math.PI, normal.GetPerpendicularVector(), center);
                rings.Add(profile.Select(p => p.TransformBy(m)).ToList());
            }
            faces = new List<List<Point3d>>();
            for (int i = 0; i + 1 < rings.Count; i++)
                for (int k = 0; k < profile.Count; k++)
                {
                    int l = (k + 1) % profile.Count;
                    faces.Add(new List<Point3d> { rings[i][k], rings[i][l], rings[i + 1][l], rings[i + 1][k] });
                }
        }
    }

    /// <summary>A mesh of numbered vertices and faces that name them (1-based); each is an object of its own.</summary>
    [DxfName("POLYLINE")]
    public class PolyFaceMesh : Entity, IEnumerable
    {
        private List<ObjectId> children = new List<ObjectId>();

        public IEnumerator GetEnumerator() => children.Where(c => !c.IsErased).ToList().GetEnumerator();

        private IEnumerable<Point3d> Positions => children.Select(c => c.Target).OfType<PolyFaceMeshVertex>().Select(v => v.Position);

        internal override IEnumerable<Point3d> ExtentPoints() => Positions;
        internal override Point3d? NearestPoint(Point3d p) => Positions.Select(q => (Point3d?)q).OrderBy(q => q.Value.DistanceTo(p)).FirstOrDefault();

        public override void TransformBy(Matrix3d transform)
        {
            foreach (var v in children.Select(c => c.Target).OfType<PolyFaceMeshVertex>()) v.TransformBy(transform);
        }
    }

    [DxfName("VERTEX")]
    public class PolyFaceMeshVertex : Vertex { }

    [DxfName("VERTEX")]
    public class FaceRecord : Vertex
    {
        /// <summary>
        /// Nothing here sets these numbers, so every corner reads 0; AutoCAD's FaceRecord takes
        /// them in its constructor and through SetVertexAt.
        /// </summary>
        private short[] vertexIndexes = new short[4];

        /// <summary>The 1-based number of a corner's vertex in the mesh (negative for an invisible edge).</summary>
        public short GetVertexAt(short faceIndex)
        {
            if (faceIndex < 0 || faceIndex > 3) throw new Exception(ErrorStatus.InvalidIndex);
            return vertexIndexes[faceIndex];
        }
    }
}

namespace Autodesk.AutoCAD.BoundaryRepresentation
{
    using Autodesk.AutoCAD.DatabaseServices;

    public enum LoopType { LoopUnclassified = 0, LoopExterior = 1, LoopInterior = 2, LoopWinding = 3 }

    /// <summary>The faces of a solid or surface, read from its polyhedron.</summary>
    public class Brep : IDisposable
    {
        private readonly List<List<Point3d>> faces;

        public Brep(Entity entity)
        {
            if (!(entity is Polyhedron p)) throw new Runtime.Exception(Runtime.ErrorStatus.NotApplicable);
            faces = p.faces;
        }

        public IEnumerable<Face> Faces => faces.Select(f => new Face(f)).ToList();
        public void Dispose() { }
    }

    public class Face
    {
        private readonly List<Point3d> corners;
        internal Face(List<Point3d> corners) { this.corners = corners; }
        public IEnumerable<BoundaryLoop> Loops => new[] { new BoundaryLoop(corners) };
    }

    public class BoundaryLoop
    {
        private readonly List<Point3d> corners;
        internal BoundaryLoop(List<Point3d> corners) { this.corners = corners; }
        /// <summary>
        /// Each face here has exactly one loop, always exterior; in AutoCAD a face with holes also
        /// has interior loops.
        /// </summary>
        public LoopType LoopType => LoopType.LoopExterior;
        public IEnumerable<Vertex> Vertices => corners.Select(c => new Vertex(c)).ToList();
    }

    public class Vertex
    {
        internal Vertex(Point3d point) { Point = point; }
        public Point3d Point { get; }
    }
}
