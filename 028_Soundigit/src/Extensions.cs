/*
 * Provides extension helpers that flatten a 3D point to 2D by dropping Z, and append straight,
 * uniform-width vertices to the end of a polyline.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Soundigit
{
    internal static class Extensions
    {
        internal static Point2d AsPoint2d(this Point3d pt) => new Point2d(pt.X, pt.Y);

        internal static void AppendVertex(this Polyline poly, double x, double y, double? width = null)
        {
            // A null width falls back to PAmeasure.PolylineWidth, which is read again on each
            // call.
            if (!width.HasValue) width = PAmeasure.PolylineWidth;
            poly.AddVertexAt(poly.NumberOfVertices, new Point2d(x, y), 0, width.Value, width.Value);
        }
    }
}
