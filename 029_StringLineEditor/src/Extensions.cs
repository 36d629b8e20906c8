using System.Xml;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace StringLineEditor
{
    internal static class Extensions
    {
        internal static Point2d AsPoint2d(this Point3d pt) => new Point2d(pt.X, pt.Y);

        internal static Point3d AsPoint3d(this Point2d pt) => new Point3d(pt.X, pt.Y, 0.0);

        /// <summary>
        /// True for a closed lightweight, 2D or 3D polyline; any other entity counts as open.
        /// </summary>
        internal static bool IsClosedPolyline(this Entity ent)
        {
            if (ent is Polyline pline)
                return pline.Closed;
            if (ent is Polyline2d pline2d)
                return pline2d.Closed;
            return ent is Polyline3d pline3d && pline3d.Closed;
        }

        internal static void SetClosed(this Entity ent, bool closed)
        {
            if (ent is Polyline pline)
                pline.Closed = closed;
            else if (ent is Polyline2d pline2d)
                pline2d.Closed = closed;
            else if (ent is Polyline3d pline3d)
                pline3d.Closed = closed;
        }

        /// <summary>
        /// The code attribute of an InfraModel Feature node, null when it has none.
        /// </summary>
        internal static string GetCode(this XmlNode node) => InfraModelXml.ReadAttribute(node, "code");
    }
}
