/*
 * Writes IGmlGeometry objects back out as GML elements in an XmlDocument, the reverse of the
 * interpreter's reading. AddGeometry picks a writer by runtime type: points, poly-arcs as
 * LineString parts or as a Curve with segments, and polygons as either a plain Polygon or a
 * PolyhedralSurface with rings. Every element is made through CreateElement, which resolves its
 * prefix through NameSpaceMap, and every coordinate through Point3dTo3dGmlCoordinateString.
 * GmlMode picks GML 3 output when it is 3 (gml:pos, exterior/interior, space-separated values) and
 * GML 2 output for any other value (gml:coordinates, outerBoundaryIs/innerBoundaryIs,
 * comma-separated tuples); the mode and precision fields are read at write time, so set them
 * before adding geometries.
 */
using System;
using System.Xml;
using System.Globalization;
using VidLibNet;
using System.Collections.Generic;
using GARNOTRO.Base.Drawing;
using GARNOTRO.Base.Drawing.Entity;

namespace Cyvovo.Beldalio.GmlXmlToGarnotro
{
    public class GmlXmlToGarnotroConverter
    {
        public const string XmlnsGml = "http://www.opengis.net/gml";

        private XmlDocument doc;
        /// <summary>
        /// Maps element prefixes to namespace URIs for CreateElement; it starts with gml only, so
        /// callers add entries before writing attribute elements that use other prefixes.
        /// </summary>
        public Dictionary<string, string> NameSpaceMap;
        private int dimensions = 3;

        /// <summary>
        /// .NET numeric format strings for X/Y and for Z; "F4" writes 1.5 as "1.5000".
        /// </summary>
        public string CoordinatePrecision = "F4";
        public string HeightPrecision = "F3";
        public int GmlMode = 3;

        public GmlXmlToGarnotroConverter(XmlDocument doc, int dimensions)
        {
            this.doc = doc;
            this.dimensions = dimensions;
            NameSpaceMap = new Dictionary<string, string>();
            NameSpaceMap.Add("gml", XmlnsGml);
        }

        /// <summary>
        /// Qualified names keep their prefix and get the mapped namespace, so "gml:Point" gets the
        /// GML namespace. A prefix missing from the map is used itself as the namespace URI, and a
        /// name without a colon looks up the empty prefix, falling back to an empty namespace.
        /// </summary>
        private XmlElement CreateElement(string name)
        {
            string pref = "";
            if (name.Contains(":"))
            {
                pref = name.Split(':')[0];
            }
            string ns = pref;
            if (NameSpaceMap.ContainsKey(pref))
            {
                ns = NameSpaceMap[pref];
            }
            XmlElement ret = doc.CreateElement(name, ns);
            return ret;
        }

        /// <summary>
        /// Polygons need an exterior longer than 1, and IsComplex chooses between the surface form
        /// and the plain Polygon form; poly-arcs of length 0 are skipped. A Text entity is written
        /// as a point at its alignment point with an empty purpose.
        /// </summary>
        public void AddGeometry(XmlElement parent, IGmlGeometry g)
        {
            if (g is GmlPolygon)
            {
                GmlPolygon p = (GmlPolygon)g;
                if (p.Exterior != null && p.Exterior.Length > 1)
                {
                    if (p.IsComplex())
                    {
                        AddGeometryComplexPolygon(doc, parent, p);
                    }
                    else
                    {
                        AddGeometrySimplePolygon(parent, p);
                    }
                }
            }
            if (g is GmlPolyArc)
            {
                GmlPolyArc line = (GmlPolyArc)g;
                if (line.Length > 0)
                {
                    AddGeometryPolyArc(parent, line);
                }
            }
            if (g is GmlPoint3d)
            {
                GmlPoint3d p = (GmlPoint3d)g;
                AddGeometryPoint(parent, p);
            }
            if (g is GARNOTRO.Base.Drawing.Entity.Text)
            {
                GARNOTRO.Base.Drawing.Entity.Text t = (GARNOTRO.Base.Drawing.Entity.Text)g;
                GmlPoint3d p = new GmlPoint3d(t.AlignmentPoint,"");
                AddGeometryPoint(parent, p);
            }
           
        }

        /// <summary>
        /// The point element and then its attribute elements are appended to e as siblings, not
        /// inside the point. A key without a slash becomes one element holding the value; a key
        /// "a/b" with value "0.5" becomes element a containing element b with text 0.5 and
        /// uom="rad", and parts after the second are not used.
        /// </summary>
        public void AddGeometryPoint(XmlElement e, GmlPoint3d p)
        {
            XmlElement point = CreateElement(GmlXmlInterpreter.XmlTagPoint);
            string tag = XmlTagCoordinateEntryCurrent;
            XmlElement coord = CreateElement(tag);
            string c = Point3dTo3dGmlCoordinateString(p);
            coord.InnerText = c;
            point.AppendChild(coord);
            e.AppendChild(point);
            if (p.GetAttributes().Count>0)
            {
                foreach(KeyValuePair<string,string> kvp in p.GetAttributes())
                {
                    if (!kvp.Key.Contains("/"))
                    {
                        XmlElement attrEl = CreateElement(kvp.Key);
                        attrEl.InnerText = kvp.Value;
                        e.AppendChild(attrEl);
                    }
                    else
                    {
                        string[] vals = kvp.Key.Split('/');
                        XmlElement attrElMain = CreateElement(vals[0]);
                        XmlElement attrElSub = CreateElement(vals[1]);
                        attrElSub.InnerText = kvp.Value;

                        XmlAttribute attrEl = doc.CreateAttribute("uom", "");
                        attrEl.Value = "rad";
                        attrElSub.Attributes.Append(attrEl);

                        attrElMain.AppendChild(attrElSub);
                        e.AppendChild(attrElMain);
                    }
                }
            }
        }

        /// <summary>
        /// Writes one coordinateParentTag element for the vertices of pl. In GML 3 mode each vertex
        /// gets its own pos element; otherwise all vertices go into one coordinates element joined
        /// by spaces, so two 3D points give "1.0000,2.0000,0.000 3.0000,4.0000,0.000".
        /// </summary>
        public void AddGeometryLineStringPart(XmlDocument doc, XmlElement e, PolyLine pl,string coordinateParentTag)
        {
            XmlElement curve = CreateElement(coordinateParentTag);
            if (GmlMode == 3)
            {
                for (int i = 0; i < pl.Count; i++)
                {
                    Point3d p = pl.get_VertexAt(i);
                    XmlElement pos = CreateElement(XmlTagCoordinateEntryCurrent);
                    pos.InnerText = Point3dTo3dGmlCoordinateString(p);
                    curve.AppendChild(pos);
                }
            }
            else
            {
                XmlElement pos = CreateElement(XmlTagCoordinateEntryCurrent);
                for (int i = 0; i < pl.Count; i++)
                {
                    Point3d p = pl.get_VertexAt(i);
                    if (i > 0)
                    {
                        pos.InnerText += " ";
                    }
                    pos.InnerText += Point3dTo3dGmlCoordinateString(p);
                }
                curve.AppendChild(pos);
            }
            e.AppendChild(curve);
        }

        /// <summary>
        /// Splits the poly-arc into runs: straight segments are gathered into plandarc and written
        /// as one coordinateParentTag part, and each bent segment first flushes the pending run and
        /// is then written as gml:Arc with start, middle and end positions. Segments straight,
        /// straight, bent, straight therefore give a part, an Arc and a part, all appended directly
        /// to e in that order.
        /// </summary>
        public void AddGeometryPolyArc(XmlDocument doc, XmlElement e, GmlPolyArc p, string coordinateParentTag)
        {
            PolyLine plandarc = new PolyLine();
            for (uint i = 0; i < p.Count - 1; i++)
            {
                Arc a = p.ArcAt(i);
                if (!a.IsBent)
                {
                    plandarc.AddLine(p.get_LineAt(Convert.ToInt32(i)));
                }
                else
                {
                    if (plandarc.Count > 0)
                    {
                        AddGeometryLineStringPart(doc, e, plandarc, coordinateParentTag);
                        plandarc = new PolyLine();
                    }
                    XmlElement xa = CreateElement(GmlXmlInterpreter.XmlTagArc);
                    XmlElement pos = CreateElement(XmlTagCoordinateEntryCurrent);
                    pos.InnerText = Point3dTo3dGmlCoordinateString(a.Point1);
                    xa.AppendChild(pos);
                    XmlElement posp = CreateElement(XmlTagCoordinateEntryCurrent);
                    posp.InnerText = Point3dTo3dGmlCoordinateString(GetArcCenterPoint(a));
                    xa.AppendChild(posp);
                    XmlElement pose = CreateElement(XmlTagCoordinateEntryCurrent);
                    pose.InnerText = Point3dTo3dGmlCoordinateString(a.Point2);
                    xa.AppendChild(pose);
                    e.AppendChild(xa);
                }
            }
            if (plandarc.Count > 0)
            {
                AddGeometryLineStringPart(doc, e, plandarc, coordinateParentTag);
            }
        }

        /// <summary>
        /// A poly-arc with curves goes inside Curve/segments with LineStringSegment parts, the
        /// layout the interpreter's GetCurve reads; without curves it is written straight into e as
        /// LineString parts.
        /// </summary>
        public void AddGeometryPolyArc(XmlElement e, GmlPolyArc p)
        {
            if (p.HasCurves)
            {
                XmlElement curve = CreateElement(GmlXmlInterpreter.XmlTagCurve);
                XmlElement segments = CreateElement(GmlXmlInterpreter.XmlTagSegments);
                curve.AppendChild(segments);
                e.AppendChild(curve);
                AddGeometryPolyArc(doc, segments, p,GmlXmlInterpreter.XmlTagLineStringSegment);
            }
            else
            {
                AddGeometryPolyArc(doc, e, p,GmlXmlInterpreter.XmlTagLineString);
            }
        }

        /// <summary>
        /// The exterior is written as LinearRing parts inside the mode's exterior element;
        /// interiors are not written in this form.
        /// </summary>
        public void AddGeometrySimplePolygon(XmlElement e, GmlPolygon p)
        {
            XmlElement poly = CreateElement(GmlXmlInterpreter.XmlTagPolygon);
            XmlElement ext = CreateElement(XmlTagExteriorCurrent);
            if (p.Exterior != null)
            {
                AddGeometryPolyArc(doc, ext, p.Exterior, GmlXmlInterpreter.XmlTagLinearRing);
            }
            poly.AppendChild(ext);
            e.AppendChild(poly);
        }

        /// <summary>
        /// Writes the polygon as a PolyhedralSurface with one PolygonPatch, holding the exterior
        /// and one interior element per entry in Interiors, each ring nested as
        /// Ring/curveMember/Curve/segments. In GML 3 mode this is the nesting GetPolyhedralSurface
        /// and GetRing expect when reading.
        /// </summary>
        public void AddGeometryComplexPolygon(XmlDocument doc, XmlElement e, GmlPolygon p)
        {
            XmlElement surface = CreateElement(GmlXmlInterpreter.XmlTagPolyhedralSurface);
            XmlElement patches = CreateElement(GmlXmlInterpreter.XmlTagPolygonPatches);
            XmlElement patch = CreateElement(GmlXmlInterpreter.XmlTagPolygonPatch);
            XmlElement ext = CreateElement(XmlTagExteriorCurrent);
            if (p.Exterior != null)
            {
                AddGeometryComplexPolygonRing(doc, ext, p.Exterior);
            }
            patch.AppendChild(ext);
            foreach (GmlPolyArc exterior in p.Interiors)
            {
                XmlElement ring = CreateElement(XmlTagInteriorCurrent);
                AddGeometryComplexPolygonRing(doc, ring, exterior);
                patch.AppendChild(ring);
            }
            patches.AppendChild(patch);
            surface.AppendChild(patches);
            e.AppendChild(surface);
        }

        public void AddGeometryComplexPolygonRing(XmlDocument doc, XmlElement e, GmlPolyArc p)
        {
            XmlElement ring = CreateElement(GmlXmlInterpreter.XmlTagRing);
            XmlElement curveMember = CreateElement(GmlXmlInterpreter.XmlTagCurveMember);
            XmlElement curve = CreateElement(GmlXmlInterpreter.XmlTagCurve);
            XmlElement segments = CreateElement(GmlXmlInterpreter.XmlTagSegments);
            AddGeometryPolyArc(doc, segments, p,GmlXmlInterpreter.XmlTagLineStringSegment);
            curve.AppendChild(segments);
            curveMember.AppendChild(curve);
            ring.AppendChild(curveMember);
            e.AppendChild(ring);
        }

        #region point coordinate/string conversions

        public string Point3dTo3dGmlCoordinateString(Point3d p)
        {
            return Point3dTo3dGmlCoordinateString(p,dimensions);
        }

        /// <summary>
        /// Formats with the invariant culture: (1.5, 2, 3.25) gives "1.5000 2.0000 3.250" in GML 3
        /// mode and "1.5000,2.0000,3.250" otherwise, and dimensions 2 leaves out Z.
        /// </summary>
        public string Point3dTo3dGmlCoordinateString(Point3d p, int dimensions)
        {
            NumberFormatInfo numFormat = NumberFormatInfo.InvariantInfo;
            double xOffset = 0;
            double yOffset = 0;
            string pos = "";
            if (GmlMode == 3)
            {
                if (dimensions == 2)
                {
                    pos += (p.X + xOffset).ToString(CoordinatePrecision, numFormat) + " " + (p.Y + yOffset).ToString(CoordinatePrecision, numFormat);
                }
                else
                {
                    pos += (p.X + xOffset).ToString(CoordinatePrecision, numFormat) + " " + (p.Y + yOffset).ToString(CoordinatePrecision, numFormat) + " " + p.Z.ToString(HeightPrecision, numFormat);
                }
            }
            else
            {
                if (dimensions == 2)
                {
                    pos += (p.X + xOffset).ToString(CoordinatePrecision, numFormat) + "," + (p.Y + yOffset).ToString(CoordinatePrecision, numFormat);
                }
                else
                {
                    pos += (p.X + xOffset).ToString(CoordinatePrecision, numFormat) + "," + (p.Y + yOffset).ToString(CoordinatePrecision, numFormat) + "," + p.Z.ToString(HeightPrecision, numFormat);
                }
            }
            return pos;
        }

        /// <summary>
        /// A GML arc is given by three points on it; this returns the arc's Interpolate value at
        /// 0.5 to serve as the middle one.
        /// </summary>
        public Point3d GetArcCenterPoint(Arc a)
        {
            return a.Interpolate(0.5);
        }

        #endregion point coordinate/string conversions

        /// <summary>
        /// These tag getters pick the GML 3 name when GmlMode is 3 and the GML 2 name otherwise,
        /// checked at each call.
        /// </summary>
        private string XmlTagCoordinateEntryCurrent
        {
            get
            {
                if(GmlMode == 3)
                {
                    return GmlXmlInterpreter.XmlTagCoordinateEntry;
                }
                else
                {
                    return GmlXmlInterpreter.XmlTagCoordinateEntryGml2;
                }
            }
        }

        private string XmlTagExteriorCurrent
        {
            get
            {
                if (GmlMode == 3)
                {
                    return GmlXmlInterpreter.XmlTagExterior;
                }
                else
                {
                    return GmlXmlInterpreter.XmlTagExteriorGml2;
                }
            }
        }

        private string XmlTagInteriorCurrent
        {
            get
            {
                if (GmlMode == 3)
                {
                    return GmlXmlInterpreter.XmlTagInterior;
                }
                else
                {
                    return GmlXmlInterpreter.XmlTagInteriorGml2;
                }
            }
        }

    }
}
