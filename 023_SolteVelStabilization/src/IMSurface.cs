using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;

namespace SolteVel.Stabilization
{
    /// <summary>
    /// A triangulated surface on its way to an InfraModel file: each distinct point with its id
    /// (ids start at 1), and each face as three point ids.
    /// </summary>
    public class IMSurface
    {
        public Dictionary<Point3d, int> Points { get; private set; }
        public List<int[]> Faces { get; private set; }

        public IMSurface()
        {
            Points = new Dictionary<Point3d, int>();
            Faces = new List<int[]>();
        }
    }
}
