using Autodesk.AutoCAD.Geometry;

namespace KmlModifier
{
    /// <summary>
    /// Conversions between plane and space points: a plane point gets height 0, a space point
    /// loses its height.
    /// </summary>
    public static class PointExtensions
    {
        public static Point3d AsPoint3d(this Point2d pt) => new Point3d(pt.X, pt.Y, 0);

        public static Point2d AsPoint2d(this Point3d pt) => new Point2d(pt.X, pt.Y);
    }
}
