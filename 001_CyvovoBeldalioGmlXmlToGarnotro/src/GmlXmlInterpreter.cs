/*
 * Reads GML geometry elements from an XmlDocument and turns them into IGmlGeometry objects:
 * points, poly-arcs built from line strings, curve segments and arcs, and polygons taken from
 * Polygon, Surface and PolyhedralSurface elements. Each public getter first compares the element's
 * prefixed Name with its tag constant and returns an empty list on a mismatch, so a caller can
 * hand any element to any getter; this also means elements only match when the document uses the
 * prefix gml. Surfaces go through GetPolygonPatch and GetRing, which reuse GetCurve and
 * GetLinearRing for ring outlines, so one set of coordinate rules covers all shapes. All
 * coordinate text passes through StringToPoint3d or StringToPoint3d2dList, which parse with the
 * invariant culture. The purpose string is passed down with each returned geometry.
 */
using System;
using System.Xml;
using VidLibNet;
using System.Globalization;
using System.Collections.Generic;

namespace Cyvovo.Beldalio.GmlXmlToGarnotro
{

    #region Constants

    /// <summary>
    /// Holds only static members; the tag constants are also read by the converter when it writes
    /// XML, so reading and writing share the same names.
    /// </summary>
    public class GmlXmlInterpreter
    {
        #region XML tags

        public const string XmlTagPoint = "gml:Point";

        public const string XmlTagCurve = "gml:Curve";
        public const string XmlTagSegments = "gml:segments";
        public const string XmlTagLineString = "gml:LineString";
        public const string XmlTagArc = "gml:Arc";

        public const string XmlTagPolygon = "gml:Polygon";
        public const string XmlTagLinearRing = "gml:LinearRing";
        public const string XmlTagExterior = "gml:exterior";
        public const string XmlTagInterior = "gml:interior";
        /// <summary>
        /// GML 2 names for polygon boundaries; the converter writes these instead of exterior and
        /// interior when its GmlMode is not 3.
        /// </summary>
        public const string XmlTagExteriorGml2 = "gml:outerBoundaryIs";
        public const string XmlTagInteriorGml2 = "gml:innerBoundaryIs";

        public const string XmlTagSurface = "gml:Surface";
        public const string XmlTagPatches = "gml:patches";
        public const string XmlTagPolyhedralSurface = "gml:PolyhedralSurface";
        public const string XmlTagPolygonPatch = "gml:PolygonPatch";
        public const string XmlTagPolygonPatches = "gml:polygonPatches";
        public const string XmlTagRing = "gml:Ring";
        public const string XmlTagCurveMember = "gml:curveMember";

        public const string XmlTagLineStringSegment = "gml:LineStringSegment";

        public const string XmlTagCoordinateEntry = "gml:pos";
        /// <summary>
        /// GML 2 coordinate element, holding comma-separated tuples; the converter chooses it
        /// outside GML 3 mode.
        /// </summary>
        public const string XmlTagCoordinateEntryGml2 = "gml:coordinates";
        public const string XmlTagIdEntry = "gml:id";
        /// <summary>
        /// These two are attribute names rather than element tags; srsDimension is compared with
        /// "2" or "3" when deciding how to split coordinate text.
        /// </summary>
        public const string XmlTagDimensions = "srsDimension";
        public const string XmlTagSrsName = "srsName";

        /// <summary>
        /// Names of the bounding envelope parts that GetBoundedByAsPolyline reads through an XPath
        /// query.
        /// </summary>
        public const string XmlTagBoundedBy = "gml:boundedBy";
        public const string XmlTagEnvelope = "gml:Envelope";
        public const string XmlTagEnvelopeLowerCorner = "gml:lowerCorner";
        public const string XmlTagEnvelopeUpperCorner = "gml:upperCorner";

        #endregion XML tags

        #region Getters for different data sources

        /// <summary>
        /// Each child element with non-empty text becomes one GmlPoint3d carrying purpose, so a
        /// Point with one gml:pos yields a one-item list. Text, comment and other non-element nodes
        /// are skipped by the type check, and any element not named gml:Point gives an empty list.
        /// </summary>
        public static List<IGmlGeometry> GetPoint(XmlElement x, string purpose)
        {
            List<IGmlGeometry> ret = new List<IGmlGeometry>();
            if (x.Name != GmlXmlInterpreter.XmlTagPoint)
            {
                return ret;
            }
            foreach (object o in x.ChildNodes)
            {
                if (o is XmlElement)
                {
                    XmlElement loc = (XmlElement)o;

                    if (loc.InnerText != "")
                    {
                        ret.Add(new GmlPoint3d(GmlXmlInterpreter.StringToPoint3d(loc.InnerText),purpose));
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Appends to the caller's list instead of returning a new one; each child named
        /// gml:LineString or gml:Curve is read by its own getter, and any other child name adds
        /// nothing. The loop variable is typed XmlElement, so every child node is cast to an
        /// element.
        /// </summary>
        public static void GetLine(ref List<IGmlGeometry> ret, XmlElement loc, string purpose)
        {
            foreach (XmlElement curve in loc.ChildNodes)
            {
                switch (curve.Name)
                {
                    case GmlXmlInterpreter.XmlTagLineString:
                        ret.AddRange(GetLineString(curve,purpose));
                        break;
                    case GmlXmlInterpreter.XmlTagCurve:
                        ret.AddRange(GetCurve(curve, purpose));
                        break;
                }
            }
        }

        /// <summary>
        /// Builds one GmlPolyArc from all child elements, reading each child's text as a single
        /// position: "1 2 3" gives (1,2,3), and only the first two or three numbers of a child are
        /// used. A wrong name or an element with no children gives an empty list.
        /// </summary>
        public static List<IGmlGeometry> GetLineString(XmlElement x, string purpose)
        {
            List<IGmlGeometry> ret = new List<IGmlGeometry>();
            if (x.Name != GmlXmlInterpreter.XmlTagLineString)
            {
                return ret;
            }
            if (x.ChildNodes.Count < 1)
            {
                return ret;
            }
            GmlPolyArc line = new GmlPolyArc();
            line.SetPurpose(purpose);
            foreach (object o in x.ChildNodes)
            {
                if (o is XmlElement)
                {
                    XmlElement e = (XmlElement)o;
                    line.Append(new Point3d(GmlXmlInterpreter.StringToPoint3d(e.InnerText)));
                }
            }
            ret.Add(line);
            return ret;
        }

        /// <summary>
        /// Each gml:segments child yields one GmlPolyArc, so a Curve with two segments elements
        /// returns two poly-arcs rather than one joined line; other children are skipped.
        /// </summary>
        public static List<IGmlGeometry> GetCurve(XmlElement x, string purpose)
        {
            List<IGmlGeometry> ret = new List<IGmlGeometry>();
            if (x.Name != GmlXmlInterpreter.XmlTagCurve)
            {
                return ret;
            }

            foreach (object o in x.ChildNodes)
            {
                if (o is XmlElement)
                {
                    XmlElement e = (XmlElement)o;
                    if (e.Name == XmlTagSegments)
                    {
                        GmlPolyArc s = GetSegmentGeometries(e, purpose);
                        if (s != null)
                        {
                            ret.Add(s);
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Collects every Arc and LineStringSegment child of a segments element into one GmlPolyArc
        /// in document order; it always returns a new object, never null, even when nothing
        /// matched.
        /// </summary>
        private static GmlPolyArc GetSegmentGeometries(XmlElement x, string purpose)
        {
            GmlPolyArc line = new GmlPolyArc();
            line.SetPurpose(purpose);
            foreach (object o in x.ChildNodes)
            {
                if (o is XmlElement)
                {
                    XmlElement e = (XmlElement)o;
                    string name = e.Name;
                    switch (name)
                    {
                        case GmlXmlInterpreter.XmlTagArc:
                            // An Arc needs more than two child nodes; the first three are parsed
                            // as positions and handed together to Append, and an Arc with fewer is
                            // skipped.
                            if (e.ChildNodes.Count > 2)
                            {
                                Point3d p1 = GmlXmlInterpreter.StringToPoint3d(e.ChildNodes[0].InnerText);
                                Point3d p2 = GmlXmlInterpreter.StringToPoint3d(e.ChildNodes[1].InnerText);
                                Point3d p3 = GmlXmlInterpreter.StringToPoint3d(e.ChildNodes[2].InnerText);
                                line.Append(p1, p2, p3);
                            }
                            break;
                        case GmlXmlInterpreter.XmlTagLineStringSegment:
                            foreach (XmlElement se in e.ChildNodes)
                            {
                                // srsDimension="3" means the child holds one 3D position; any
                                // other value or a missing attribute reads the text as x y pairs,
                                // so "1 2 3 4" appends (1,2,0) and (3,4,0).
                                if (se.Attributes.GetNamedItem(XmlTagDimensions) != null && se.Attributes[XmlTagDimensions].Value == "3")
                                {
                                    line.Append(GmlXmlInterpreter.StringToPoint3d(se.InnerText), 0.0, true);
                                }
                                else
                                {
                                    List<Point3d> lst = GmlXmlInterpreter.StringToPoint3d2dList(se.InnerText);
                                    foreach (Point3d p in lst)
                                    {
                                        line.Append(p, 0.0, true);
                                    }
                                }
                            }
                            break;
                    }

                }
            }
            return line;
        }

        /// <summary>
        /// Only gml:exterior children are read, and each LinearRing inside one becomes its own
        /// GmlPolygon with just an exterior; interior children and the GML 2 boundary names are not
        /// examined here.
        /// </summary>
        public static List<IGmlGeometry> GetPolygon(XmlElement x, string purpose)
        {
            List<IGmlGeometry> ret = new List<IGmlGeometry>();
            if (x.Name != GmlXmlInterpreter.XmlTagPolygon)
            {
                return ret;
            }
            foreach (object o in x.ChildNodes)
            {
                if (o is XmlElement)
                {
                    XmlElement e = (XmlElement)o;
                    if (e.Name == GmlXmlInterpreter.XmlTagExterior)
                    {
                        foreach (XmlElement el in e.ChildNodes)
                        {
                            GmlPolyArc l = GetLinearRing(el, purpose);
                            if (l != null)
                            {
                                // Rings of three or more points are closed first; a two-point ring
                                // skips MakeClosed but still becomes a polygon, while a ring of
                                // one point or none is dropped.
                                if (l.Count > 2)
                                {
                                    l.MakeClosed();
                                }

                                if (l.Count > 1)
                                {
                                    GmlPolygon p = new GmlPolygon();
                                    p.SetPurpose(purpose);
                                    p.AddExterior(l);
                                    ret.Add(p);
                                }
                            }
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// The dimension test is the reverse of the one in segments. Here only srsDimension="2", or
        /// a posList without srsDimension, is read as a pair list, and everything else as one 3D
        /// position per child. Returns null when the element is not a LinearRing.
        /// </summary>
        private static GmlPolyArc GetLinearRing(XmlElement ring, string purpose)
        {
            if (ring.Name == GmlXmlInterpreter.XmlTagLinearRing)
            {
                GmlPolyArc gml = new GmlPolyArc();
                foreach (XmlElement e in ring.ChildNodes)
                {
                    if (e.Attributes.GetNamedItem(XmlTagDimensions) != null ? e.Attributes[XmlTagDimensions].Value == "2" : e.LocalName == "posList")
                    {
                        List<Point3d> l = GmlXmlInterpreter.StringToPoint3d2dList(e.InnerText);
                        foreach (Point3d p in l)
                        {
                            gml.Append(p, 0.0, true);
                        }
                    }
                    else
                    {
                        gml.Append(GmlXmlInterpreter.StringToPoint3d(e.InnerText), 0.0, true);
                    }
                }
                return gml;
            }
            return null;
        }

        /// <summary>
        /// Walks polygonPatches and then each PolygonPatch, adding one polygon per patch that has
        /// an exterior into the shared list.
        /// </summary>
        public static List<IGmlGeometry> GetPolyhedralSurface(XmlElement x, string purpose)
        {
            List<IGmlGeometry> ret = new List<IGmlGeometry>();
            if (x.Name != GmlXmlInterpreter.XmlTagPolyhedralSurface)
            {
                return ret;
            }
            foreach (object o in x.ChildNodes)
            {
                if (o is XmlElement)
                {
                    XmlElement e = (XmlElement)o;
                    if (e.Name == XmlTagPolygonPatches)
                    {
                        foreach (XmlElement p in e.ChildNodes)
                        {
                            if (p.Name == XmlTagPolygonPatch)
                            {
                                GetPolygonPatch(ref ret, p, purpose);
                            }
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Same walk as GetPolyhedralSurface, but the container is gml:patches; both feed
        /// GetPolygonPatch through the same list by reference.
        /// </summary>
        public static List<IGmlGeometry> GetSurface(XmlElement x, string purpose)
        {
            List<IGmlGeometry> ret = new List<IGmlGeometry>();
            if (x.Name != XmlTagSurface)
            {
                return ret;
            }
            foreach (object o in x.ChildNodes)
            {
                if (o is XmlElement)
                {
                    XmlElement e = (XmlElement)o;
                    if (e.Name == XmlTagPatches)
                    {
                        foreach (XmlElement p in e.ChildNodes)
                        {
                            if (p.Name == XmlTagPolygonPatch)
                            {
                                GetPolygonPatch(ref ret, p, purpose);
                            }
                        }
                    }
                }
            }
            return ret;
        }
        /// <summary>
        /// Builds one polygon from a patch: the exterior takes only the first ring GetRing returns,
        /// while each interior element adds all of its rings. Only the GML 3 names exterior and
        /// interior are matched, and a patch without an exterior adds nothing to ret.
        /// </summary>
        private static void GetPolygonPatch(ref List<IGmlGeometry> ret, XmlElement x, string purpose)
        {
            GmlPolygon poly = new GmlPolygon();
            poly.SetPurpose(purpose);
            foreach (object o in x.ChildNodes)
            {
                if (o is XmlElement)
                {
                    XmlElement e = (XmlElement)o;
                    switch (e.Name)
                    {
                        case XmlTagExterior:
                            List<GmlPolyArc> l1 = GetRing(e, purpose);
                            if (l1.Count > 0)
                            {
                                poly.AddExterior(l1[0]);
                            }
                            break;
                        case XmlTagInterior:
                            poly.AddInterior(GetRing(e, purpose));
                            break;
                    }
                }
            }
            if (poly.HasExterior())
            {
                ret.Add(poly);
            }
        }
        /// <summary>
        /// Accepts either a gml:Ring made of curveMember/Curve elements or a gml:LinearRing under
        /// the given boundary element. Curves give one poly-arc per segments element, so a Ring
        /// with two curve members yields two entries, not one joined outline. The final loop keeps
        /// only the GmlPolyArc items from the mixed list.
        /// </summary>
        private static List<GmlPolyArc> GetRing(XmlElement x, string purpose)
        {
            List<IGmlGeometry> gmls = new List<IGmlGeometry>();
            foreach (object o in x.ChildNodes)
            {
                if (o is XmlElement)
                {
                    XmlElement e = (XmlElement)o;
                    switch (e.Name)
                    {
                        case XmlTagRing:
                            foreach (XmlElement c in e.ChildNodes)
                            {
                                if (c.Name == XmlTagCurveMember)
                                {
                                    foreach (XmlElement cur in c.ChildNodes)
                                    {
                                        if (cur.Name == XmlTagCurve)
                                        {
                                            gmls.AddRange(GetCurve(cur, purpose));
                                        }
                                    }
                                }
                            }
                            break;
                        case XmlTagLinearRing:
                            GmlPolyArc s = GetLinearRing(e, "");
                            if (s!=null)
                            {
                                gmls.Add(s);
                            }
                            break;
                    }
                }
            }
            List<GmlPolyArc> ret = new List<GmlPolyArc>();
            foreach (IGmlGeometry s in gmls)
            {
                if (s is GmlPolyArc)
                {
                    ret.Add((GmlPolyArc)s);
                }
            }
            return ret;
        }

        #endregion Getters for different data sources

        #region Helper methods
        /// <summary>
        /// Parses one position from whitespace-separated text with the invariant culture: "10.5 20
        /// 3" gives (10.5,20,3), "10.5 20" gives z 0, a single number or empty text gives (0,0,0),
        /// and anything past the third number is ignored. A number that fails to parse makes it
        /// return null instead of throwing.
        /// </summary>
        public static Point3d StringToPoint3d(string pos)
        {
            NumberFormatInfo numFormat = NumberFormatInfo.InvariantInfo;
            // Splits on any whitespace and drops empty parts, so a run of spaces or a newline
            // separates values like a single space.
            string[] parts = pos.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            try
            {
                double x = 0.0;
                double y = 0.0;
                double z = 0.0;
                if (parts.Length >= 2)
                {
                    x = Convert.ToDouble(parts[0], numFormat);
                    y = Convert.ToDouble(parts[1], numFormat);
                    if (parts.Length >= 3)
                    {
                        z = Convert.ToDouble(parts[2], numFormat);
                    }
                }
                return new Point3d(x, y, z);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Reads text as x y pairs with z set to 0: "1 2 3 4 5" gives (1,2,0) and (3,4,0), because
        /// the loop bound drops the unpaired last value. A parse failure ends the loop and returns
        /// the points read before it, so "1 2 x 4" gives just (1,2,0).
        /// </summary>
        public static List<Point3d> StringToPoint3d2dList(string pos)
        {
            NumberFormatInfo numFormat = NumberFormatInfo.InvariantInfo;

            string[] parts = pos.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            List<Point3d> ret = new List<Point3d>();
            try
            {
                double x = 0.0;
                double y = 0.0;

                for (int i = 0; i < parts.Length - 1; i += 2)
                {
                    x = Convert.ToDouble(parts[i], numFormat);
                    y = Convert.ToDouble(parts[i + 1], numFormat);
                    ret.Add(new Point3d(x, y, 0));
                }
            }
            catch (Exception)
            {
            }
            return ret;
        }

        /// <summary>
        /// Turns the gml:Envelope corners into a closed rectangle at z 0, in the order lower-left,
        /// lower-right, upper-right, upper-left: lower "0 0" and upper "10 5" give (0,0), (10,0),
        /// (10,5), (0,5). The namespace manager must bind the gml prefix for the XPath queries, and
        /// both corners must exist with at least two numbers each; a third value in a corner is
        /// ignored.
        /// </summary>
        public static PolyLine GetBoundedByAsPolyline(XmlNode bnode, XmlNamespaceManager nm)
        {
            NumberFormatInfo numFormat = NumberFormatInfo.InvariantInfo;
            PolyLine line = new PolyLine();
            XmlNode lowerCornerNode = bnode.SelectSingleNode("gml:Envelope/gml:lowerCorner", nm);
            XmlNode upperCornerNode = bnode.SelectSingleNode("gml:Envelope/gml:upperCorner", nm);
            string[] lower = lowerCornerNode.InnerText.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            string[] upper = upperCornerNode.InnerText.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            line.Append(new Point3d(Convert.ToDouble(lower[0], numFormat), Convert.ToDouble(lower[1], numFormat), 0.0));
            line.Append(new Point3d(Convert.ToDouble(upper[0], numFormat), Convert.ToDouble(lower[1], numFormat), 0.0));
            line.Append(new Point3d(Convert.ToDouble(upper[0], numFormat), Convert.ToDouble(upper[1], numFormat), 0.0));
            line.Append(new Point3d(Convert.ToDouble(lower[0], numFormat), Convert.ToDouble(upper[1], numFormat), 0.0));
            line.MakeClosed();
            return line;
        }

        #endregion Helper methods

    }

    #endregion Constants
}
