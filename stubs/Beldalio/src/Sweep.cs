// Stand-in for the modelling host's sweep modeller (Cyvovo.Beldalio.Core.Modeler.Extrusion): sweeps a
// circular or rectangular profile, hollow when it has a wall thickness, along a feature's curve.
using System;
using System.Collections.Generic;
using System.Linq;
using Cyvovo.Core.Math;
using Cyvovo.Core.UI.Progress;

namespace Cyvovo.Beldalio.Core.Modeler.Extrusion
{
    /// <summary>
    /// What to sweep: the features whose curves are followed, the profile (mode 0 a circle of the
    /// inner diameter, mode 1 a rectangle of the inner width and height, both widened by the wall
    /// thickness) and where the curve runs in the profile (the values of a pipe's reference
    /// location: 1 top centre inside, 4 centre, 7 bottom centre inside, 9 bottom centre outside).
    /// The host's other sweep options are taken and not used.
    /// </summary>
    public class SweepUISelection
    {
        public QuadriFeatureSet FeaturesToFollow { get; }
        public double InnerDiameter { get; }
        public double InnerWidth { get; }
        public double Thickness { get; }
        public int ProfileMode { get; }
        public int ReferenceLocation { get; }

        public SweepUISelection(QuadriFeatureSet featuresToFollow, QuadriFeatureTypeSet featureTypes, double innerDiameter, double innerWidth, double thickness,
            int profileMode, int referenceLocation, bool option8, bool option9, object option10, bool option11, object option12, object option13,
            object option14, object option15, bool option16, object option17, object option18, object option19, object option20, object option21,
            object option22, object option23, object option24, object option25, object option26, object option27, bool option28)
        {
            FeaturesToFollow = featuresToFollow;
            InnerDiameter = innerDiameter;
            InnerWidth = innerWidth;
            Thickness = thickness;
            ProfileMode = profileMode;
            ReferenceLocation = referenceLocation;
        }
    }

    public static class CreateSweepWrapper
    {
        private const int CircleSegments = 16;

        /// <summary>
        /// Makes, in output, one feature of the followed feature's type per followed feature, with a
        /// solid swept along its first curve; its index in output goes to outputSet. A feature with
        /// no curve, or whose type has no solid, gives an error (message, index of the feature).
        /// </summary>
        public static List<KeyValuePair<string, int>> CreateSweep(QuadriFeatureSet output, SweepUISelection selection, List<int> outputSet, bool createEndFaces, IProgressItem progressItem)
        {
            var errors = new List<KeyValuePair<string, int>>();
            for (int i = 0; i < selection.FeaturesToFollow.Count; i++)
            {
                var feature = selection.FeaturesToFollow.GetItem(i);
                var path = feature.SpatialAttributes.OfType<QuadriCurve3DAttribute>().SelectMany(a => a.Curves).Select(c => c.LineString).FirstOrDefault(l => l.Count >= 2);
                var solidType = feature.FeatureType.SpatialAttributeTypes.FirstOrDefault(t => t.Kind == "solid");
                if (path == null)
                {
                    errors.Add(new KeyValuePair<string, int>("No curve to sweep along", i));
                    continue;
                }
                if (solidType == null)
                {
                    errors.Add(new KeyValuePair<string, int>("Feature type " + feature.FeatureType.Name + " has no solid", i));
                    continue;
                }
                var item = output.CreateNewFeature(feature.FeatureType.Id);
                item.Name = feature.Name;
                Sweep(path.ToList(), selection, (QuadriSolidAttribute)item.SpatialAttributes.CreateNewAttribute(solidType.Id));
                outputSet.Add(output.Count - 1);
            }
            return errors;
        }

        private static void Sweep(List<Point3D> path, SweepUISelection s, QuadriSolidAttribute solid)
        {
            double halfHeight = s.InnerDiameter / 2;
            double halfWidth = s.ProfileMode == 1 ? s.InnerWidth / 2 : halfHeight;
            double t = s.Thickness;
            // How far the profile's centre lies above the curve.
            double lift = s.ReferenceLocation == 1 ? -halfHeight : s.ReferenceLocation == 7 ? halfHeight : s.ReferenceLocation == 9 ? halfHeight + t : 0;
            for (int i = 0; i < path.Count; i++)
            {
                var tangent = Unit(Sub(path[Math.Min(i + 1, path.Count - 1)], path[Math.Max(i - 1, 0)]));
                // The profile's up is the world's up across the curve; across a vertical curve, X.
                var up = Sub(new Point3D(0, 0, 1), Scale(tangent, tangent.Z));
                if (Length(up) < 1e-9)
                {
                    up = Sub(new Point3D(1, 0, 0), Scale(tangent, tangent.X));
                }
                up = Unit(up);
                var side = Cross(tangent, up);
                var centre = Add(path[i], Scale(up, lift));
                solid.OuterLoops.Add(Profile(centre, side, up, halfWidth + t, halfHeight + t, s.ProfileMode));
                if (t > 0)
                {
                    solid.InnerLoops.Add(Profile(centre, side, up, halfWidth, halfHeight, s.ProfileMode));
                }
            }
        }

        private static List<Point3D> Profile(Point3D centre, Point3D side, Point3D up, double halfWidth, double halfHeight, int mode)
        {
            if (mode == 1)
            {
                return new[] { (-1, -1), (1, -1), (1, 1), (-1, 1) }
                    .Select(c => Add(centre, Add(Scale(side, c.Item1 * halfWidth), Scale(up, c.Item2 * halfHeight)))).ToList();
            }
            return Enumerable.Range(0, CircleSegments).Select(k => 2 * Math.PI * k / CircleSegments)
                .Select(a => Add(centre, Add(Scale(side, halfWidth * Math.Cos(a)), Scale(up, halfHeight * Math.Sin(a))))).ToList();
        }

        private static Point3D Add(Point3D a, Point3D b) => new Point3D(a.X + b.X, a.Y + b.Y, a.Z + b.Z);

        private static Point3D Sub(Point3D a, Point3D b) => new Point3D(a.X - b.X, a.Y - b.Y, a.Z - b.Z);

        private static Point3D Scale(Point3D a, double f) => new Point3D(a.X * f, a.Y * f, a.Z * f);

        private static double Length(Point3D a) => Math.Sqrt(a.X * a.X + a.Y * a.Y + a.Z * a.Z);

        private static Point3D Unit(Point3D a) => Scale(a, 1 / Length(a));

        private static Point3D Cross(Point3D a, Point3D b) => new Point3D(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
    }
}
