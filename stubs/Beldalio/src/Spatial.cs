// Stand-in for the modelling host's spatial attributes (Cyvovo.Beldalio.Core): 3D points, 3D curves
// and swept solids, of the spatial attribute types that the feature's type allows.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Cyvovo.Core.Math;

namespace Cyvovo.Beldalio.Core
{
    public class QuadriSpatialAttributeSet : IEnumerable<QuadriBaseSpatialAttribute>
    {
        private readonly QuadriFeatureType featureType;
        private readonly List<QuadriBaseSpatialAttribute> attributes = new List<QuadriBaseSpatialAttribute>();

        public QuadriSpatialAttributeSet(QuadriFeatureType featureType)
        {
            this.featureType = featureType;
        }

        public int Count => attributes.Count;

        public QuadriBaseSpatialAttribute CreateNewAttribute(int typeId)
        {
            var type = featureType.SpatialAttributeTypes.FirstOrDefault(t => t.Id == typeId);
            if (type == null)
            {
                throw new ArgumentException("Spatial attribute type " + typeId + " is not an attribute of " + featureType.Name);
            }
            QuadriBaseSpatialAttribute attribute;
            switch (type.Kind)
            {
                case "point": attribute = new QuadriPoint3DAttribute(type); break;
                case "curve": attribute = new QuadriCurve3DAttribute(type); break;
                case "solid": attribute = new QuadriSolidAttribute(type); break;
                default: throw new ArgumentException("Unknown spatial attribute kind " + type.Kind);
            }
            attributes.Add(attribute);
            return attribute;
        }

        /// <summary>
        /// Adds the attributes of another feature's set, of types this feature's type allows.
        /// </summary>
        public void CreateFromSpatialAttribute(QuadriSpatialAttributeSet other)
        {
            foreach (var attribute in other)
            {
                if (!featureType.SpatialAttributeTypes.Contains(attribute.SpatialAttributeType))
                {
                    throw new ArgumentException("Spatial attribute type " + attribute.SpatialAttributeType.Id + " is not an attribute of " + featureType.Name);
                }
                attributes.Add(attribute);
            }
        }

        public IEnumerator<QuadriBaseSpatialAttribute> GetEnumerator()
        {
            return attributes.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return attributes.GetEnumerator();
        }
    }

    public abstract class QuadriBaseSpatialAttribute
    {
        public QuadriSpatialAttributeType SpatialAttributeType { get; }

        protected QuadriBaseSpatialAttribute(QuadriSpatialAttributeType type)
        {
            SpatialAttributeType = type;
        }
    }

    public class QuadriPoint3DAttribute : QuadriBaseSpatialAttribute
    {
        public QuadriPoint3DAttribute(QuadriSpatialAttributeType type) : base(type) { }

        public QuadriPointSet Points { get; } = new QuadriPointSet();
    }

    public class QuadriPointSet : IEnumerable<QuadriPoint>
    {
        private readonly List<QuadriPoint> points = new List<QuadriPoint>();

        public int Count => points.Count;

        public QuadriPoint GetPointAt(int i) => points[i];

        public QuadriPoint CreatePoint(QuadriSpatialAttributeType type)
        {
            var point = new QuadriPoint();
            points.Add(point);
            return point;
        }

        public IEnumerator<QuadriPoint> GetEnumerator() => points.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => points.GetEnumerator();
    }

    public class QuadriPoint
    {
        public Point3D Point { get; private set; }

        public void UpdatePoint3D(Point3D point) => Point = point;
    }

    public class QuadriCurve3DAttribute : QuadriBaseSpatialAttribute
    {
        public QuadriCurve3DAttribute(QuadriSpatialAttributeType type) : base(type) { }

        public QuadriCurveSet Curves { get; } = new QuadriCurveSet();
    }

    public class QuadriCurveSet : IEnumerable<QuadriCurve>
    {
        private readonly List<QuadriCurve> curves = new List<QuadriCurve>();

        public int Count => curves.Count;

        public QuadriCurve GetCurveAt(int i) => curves[i];

        public QuadriCurve CreateCurve(QuadriSpatialAttributeType type)
        {
            var curve = new QuadriCurve();
            curves.Add(curve);
            return curve;
        }

        public IEnumerator<QuadriCurve> GetEnumerator() => curves.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => curves.GetEnumerator();
    }

    public class QuadriCurve
    {
        public LineString3D LineString { get; private set; } = new LineString3D();

        public void SetLineString3D(LineString3D lineString)
        {
            LineString = new LineString3D();
            LineString.AddRange(lineString);
        }
    }

    /// <summary>
    /// A solid swept along a path: one cross-section per path point, each an outer loop and, for
    /// a hollow profile, an inner loop; the solid is the body between consecutive sections.
    /// </summary>
    public class QuadriSolidAttribute : QuadriBaseSpatialAttribute
    {
        public QuadriSolidAttribute(QuadriSpatialAttributeType type) : base(type) { }

        public List<List<Point3D>> OuterLoops { get; } = new List<List<Point3D>>();

        public List<List<Point3D>> InnerLoops { get; } = new List<List<Point3D>>();
    }
}
