/*
 * Converts polygon, curve and point geometry in both directions between GML 3.2 XML and AutoCAD
 * entities. Reading walks XElement trees down to pos and posList text and splits that text into
 * numbers. It puts the first two values into the Point2d Y and X slots and passes each point
 * through Transformer.ConvertCoordsToDwg, and the points become GeometryCurve objects or bulge
 * vertices. Writing starts at CreateGeometryElement, which picks a solid, polygon, curve or point
 * builder, then tags the result with srsName and srsDimension. Each written coordinate goes
 * through Transformer.ConvertCoordsToFile and is printed Y first, mirroring the swap on reading.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.AutoCAD.BoundaryRepresentation;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using KmlModifier;

namespace AreaPlanningKuntaGml
{
   internal static class GmlGeometry
   {
      /// <summary>
      /// Sets the number of fixed decimal places used by both AddPos overloads through the F format
      /// specifier; with 12, a value of 1.5 is written as 1.500000000000.
      /// </summary>
      private static readonly int NrOfDecimalsInCoordinates = 12;

      /// <summary>
      /// The GML 3.2 namespace; every element created by CreateGmlElement and every gml-qualified
      /// lookup in the read methods uses it.
      /// </summary>
      internal static System.Xml.Linq.XNamespace NsGml { get; } = "http://www.opengis.net/gml/3.2";
      internal static System.Xml.Linq.XNamespace NsGmlexr { get; } = "http://www.opengis.net/gml/3.3/exr";

      #region read

      /// <summary>
      /// Returns a list of rings, each a list of curves: index 0 is the exterior and any later
      /// entries are interior rings in document order. A null element gives null. An element with
      /// no Polygon or PolygonPatch on its first-child chain, or one without an exterior, gives an
      /// empty list.
      /// </summary>
      internal static List<List<GeometryCurve>> GetPolygon(System.Xml.Linq.XElement polygonElement)
      {
         if (polygonElement == null)
            return null;

         var polygonCurves = new List<List<GeometryCurve>>();
         // Descends through first children only, so a wrapper such as surfaceMember is unwrapped,
         // but a polygon that is not the first child at some level is not found.
         while (polygonElement.HasElements && !IsPolygonElement(polygonElement))
            polygonElement = polygonElement.Elements().First();
         if (!IsPolygonElement(polygonElement))
            return polygonCurves;

         var exteriorElement = polygonElement.Element(NsGml + "exterior");
         if (exteriorElement == null)
            return polygonCurves;

         // Only the first child of exterior is read, which is the LinearRing or Ring element.
         var exteriorCurves = GetRingCurves(exteriorElement.Elements().First());
         polygonCurves.Add(exteriorCurves);

         foreach (var interiorElement in polygonElement.Elements(NsGml + "interior"))
         {
            // Each child of an interior element is a ring element, and each one becomes its own
            // entry in the result.
            foreach (var interiorPolygonElement in interiorElement.Elements())
            {
               var interiorCurves = GetRingCurves(interiorPolygonElement);
               polygonCurves.Add(interiorCurves);
            }
         }

         return polygonCurves;
      }

      private static bool IsPolygonElement(System.Xml.Linq.XElement element)
      {
         return ((element.Name.LocalName == "Polygon") || (element.Name.LocalName == "PolygonPatch"));
      }

      /// <summary>
      /// A LinearRing yields a single curve holding all its positions. Any other ring element is
      /// treated as a Ring, and each of its curveMember children contributes the segments of its
      /// first child curve. A null ring gives an empty list.
      /// </summary>
      private static List<GeometryCurve> GetRingCurves(System.Xml.Linq.XElement ringElement)
      {
         var ringCurves = new List<GeometryCurve>();
         if (ringElement == null)
            return ringCurves;

         if (ringElement.Name.LocalName == "LinearRing")
         {
            ringCurves.Add(GetGeometryCurve(ringElement));
         }
         else
         {
            // Ring
            foreach (var curveMemberElement in ringElement.Elements(NsGml + "curveMember"))
            {
               ringCurves.AddRange(GetCurveSegments(curveMemberElement.Elements().First()));
            }
         }
         return ringCurves;
      }

      /// <summary>
      /// When the first child is pos, the element itself holds the coordinates and is read as one
      /// curve. Otherwise each child of every segments element is read as a segment, and segments
      /// that GeometryCurve reports as not valid are dropped. A null element, or one with no
      /// children, gives an empty list.
      /// </summary>
      private static List<GeometryCurve> GetCurveSegments(System.Xml.Linq.XElement curveElement)
      {
         var segments = new List<GeometryCurve>();

         if (curveElement?.HasElements != true)
            return segments;

         if (curveElement.Elements().First().Name.LocalName == "pos")
         {
            return new List<GeometryCurve>() { GetGeometryCurve(curveElement) };
         }

         foreach (var segmentsElement in curveElement.Elements(NsGml + "segments"))
         {
            foreach (var segmentElement in segmentsElement.Elements())
            {
               var geomCurve = GetGeometryCurve(segmentElement);
               if (geomCurve?.IsValid == true)
                  segments.Add(geomCurve);
            }
         }
         return segments;
      }

      /// <summary>
      /// Collects points from pos and posList children in document order, so mixed children keep
      /// their sequence. The curve is marked as an arc only when the element's local name is
      /// exactly Arc, and other children are ignored.
      /// </summary>
      private static GeometryCurve GetGeometryCurve(System.Xml.Linq.XElement curveElement)
      {
         if (curveElement == null)
            return null;
         var posPoints = new List<Point2d>();
         bool isArc = curveElement.Name.LocalName == "Arc";
         foreach (var curveChildElement in curveElement.Elements())
         {
            if (curveChildElement.Name.LocalName == "pos")
            {
               var posPt = ReadPoint2d(curveChildElement);
               if (posPt != null)
                  posPoints.Add(posPt.Value);
            }
            else if (curveChildElement.Name.LocalName == "posList")
            {
               posPoints.AddRange(ReadPoints(curveChildElement));
            }
         }
         return new GeometryCurve(posPoints, isArc);
      }

      /// <summary>
      /// Needs at least two numbers. The first goes into Y and the second into X before conversion,
      /// and any third value is ignored. If either of the first two fails to parse, the result is
      /// null. For the text "6700000 25000" the point before conversion is (25000, 6700000).
      /// </summary>
      private static Point2d? ReadPoint2d(System.Xml.Linq.XElement posElement)
      {
         var coords = ReadCoords(posElement);
         if (coords.Length < 2)
            return null;
         var x = ReadDouble(coords[0]);
         var y = ReadDouble(coords[1]);
         if ((x != null) && (y != null))
            return Transformer.ConvertCoordsToDwg(new Point2d(y.Value, x.Value), true);
         return null;
      }

      /// <summary>
      /// Reads a whitespace-separated list in groups of numDimensions values and keeps the first
      /// two of each group, with the same swap as ReadPoint2d. With srsDimension 3 and the text "1
      /// 2 3 4 5 6", the points before conversion are (2,1) and (5,4). A single unparsable value
      /// discards the whole list, and trailing values that do not complete a group are dropped.
      /// </summary>
      private static List<Point2d> ReadPoints(System.Xml.Linq.XElement posElement, int numDimensions = 0)
      {
         if (numDimensions == 0)
            numDimensions = GetNumPosDimensions(posElement);
         // Without a usable srsDimension of 2 or 3, nothing is read, because the group size would
         // be unknown.
         if ((numDimensions != 2) && (numDimensions != 3))
            return new List<Point2d>();

         var str = ReadCoords(posElement);
         // The capacity is only an estimate; the list still grows as needed.
         var pts = new List<Point2d>(str.Length / numDimensions);
         int i = 0;
         var coords = new double[numDimensions];
         foreach (var s in str)
         {
            var d = ReadDouble(s);
            if (d == null)
               return new List<Point2d>();
            coords[i++] = d.Value;
            if (i == numDimensions)
            {
               i = 0;
               var pt = new Point2d(coords[1], coords[0]);
               pts.Add(Transformer.ConvertCoordsToDwg(pt, true));
            }
         }
         return pts;
      }

      /// <summary>
      /// Looks for srsDimension on the element itself and then on each ancestor in turn, so a value
      /// on an enclosing geometry element applies to nested posList elements. The nearest attribute
      /// wins. If its value is not an integer, the search stops and returns 0 instead of trying
      /// further ancestors.
      /// </summary>
      private static int GetNumPosDimensions(System.Xml.Linq.XElement posElement)
      {
         var parent = posElement;
         while (parent != null)
         {
            var attr = parent.Attribute("srsDimension");
            if (attr != null)
            {
               if (int.TryParse(attr.Value, out var num))
                  return num;
               return 0;
            }
            parent = parent.Parent;
         }
         return 0;
      }

      internal static string[] ReadCoords(System.Xml.Linq.XElement posElement)
      {
         // A null separator array makes Split break on any whitespace, and RemoveEmptyEntries
         // drops the empty strings left by repeated spaces or line breaks.
         return posElement.Value.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
      }

      internal static double? ReadDouble(string str)
      {
         // Parses with the invariant culture, so a dot is the decimal separator whatever the
         // machine settings. NaN is rejected and returned as null, like any unparsable text.
         if (double.TryParse(str, NumberStyles.Any,
             NumberFormatInfo.InvariantInfo, out var d) && !double.IsNaN(d))
            return d;
         return null;
      }

      /// <summary>
      /// Returns a curve as bulge vertices. Elements whose names begin with LineString or Arc are
      /// converted directly through GetGeometryCurve. A Curve whose first child is segments is
      /// built by converting each segment recursively and joining the results. A null element gives
      /// an empty list.
      /// </summary>
      internal static List<BulgeVertex> GetCurve(System.Xml.Linq.XElement curveElement)
      {
         if (curveElement == null)
            return new List<BulgeVertex>();
         if (curveElement.Name.LocalName.StartsWith("LineString") || curveElement.Name.LocalName.StartsWith("Arc"))
            return GetGeometryCurve(curveElement).BulgeVertices;

         var vertices = new List<BulgeVertex>();

         System.Xml.Linq.XElement curveChildElement = null;
         if (curveElement.Name.LocalName == "Curve" && curveElement.Elements()?.First()?.Name.LocalName == "segments")
         {
            // nested one level 
            foreach (var segmentElement in curveElement.Elements()?.First().Elements())
            {
               var curveSegment = GetCurve(segmentElement);
               // Adjacent segments share an end point. When the new segment starts within 0.0001
               // drawing units of the last stored vertex, that stored vertex is removed, so the
               // joint appears once and the new segment's first vertex, with its bulge, is kept.
               if (curveSegment.Count > 1 && vertices.Any())
               {
                  if (curveSegment.First().Vertex.GetDistanceTo(vertices.Last().Vertex) < 0.0001)
                  {
                     // remove duplicate vertex
                     vertices.RemoveAt(vertices.Count - 1);
                  }
               }
               vertices.AddRange(curveSegment);
            }
         }
         else if (curveElement.Name.LocalName == "Arc")
         {
            curveChildElement = curveElement;
         }
         if (curveChildElement != null)
         {
            var geomCurve = GetGeometryCurve(curveChildElement);
            if (geomCurve?.IsValid == true)
               vertices.AddRange(geomCurve.BulgeVerticesExceptLast);
         }

         return vertices;
      }

      /// <summary>
      /// Reads only a direct gml:pos child of the point element; anything else, or a pos with fewer
      /// than two numbers, gives null.
      /// </summary>
      internal static Point2d? GetPoint(System.Xml.Linq.XElement pointElement)
      {
         if (pointElement == null)
            return null;
         var posElement = pointElement.Element(NsGml + "pos");
         if (posElement != null)
            return ReadPoint2d(posElement);
         return null;
      }

      #endregion read

      #region write

      /// <summary>
      /// Creates a GML-namespaced element, appends it to the parent and returns it, so nested calls
      /// build a chain such as MultiCurve/curveMember in one expression.
      /// </summary>
      private static System.Xml.Linq.XElement CreateGmlElement(System.Xml.Linq.XElement parent, string elementName)
      {
         var el = CreateGmlElement(elementName);
         parent.Add(el);
         return el;
      }

      private static System.Xml.Linq.XElement CreateGmlElement(string elementName)
      {
         return new System.Xml.Linq.XElement(NsGml + elementName);
      }

      /// <summary>
      /// Builds a wrapper element in the caller's namespace and puts the geometry inside it.
      /// Polygon type writes a Solid3d as a solid and any other entity as a polygon, Line type
      /// writes a curve, and every other type a point. A 3D solid gets horizontal and vertical EPSG
      /// URIs separated by a space, with dimension 3; everything else gets the horizontal URI and
      /// dimension 2. The wrapper is returned even when no geometry was added.
      /// </summary>
      internal static System.Xml.Linq.XElement CreateGeometryElement(Entity entity, GmlDocument.GeometryType geometryType,
         string geometryElementName, bool isMultiGeometry, System.Xml.Linq.XNamespace ns)
      {
         var resultElement = new System.Xml.Linq.XElement(ns + geometryElementName);
         System.Xml.Linq.XElement geometryElement;
         bool is3dGeometry = false;
         if (geometryType == GmlDocument.GeometryType.Polygon)
         {
            if (entity is Solid3d solid)
            {
               geometryElement = AddSolid3d(resultElement, entity as Solid3d);
               is3dGeometry = true;
            }
            else
            {
               geometryElement = AddPolygon(resultElement, entity, isMultiGeometry);
            }
         }
         else if (geometryType == GmlDocument.GeometryType.Line)
         {
            geometryElement = AddCurve(resultElement, entity, isMultiGeometry);
         }
         else
         {
            geometryElement = AddPoint(resultElement, entity, isMultiGeometry);
         }

         if (geometryElement != null)
         {
            var strUrn = "http://www.opengis.net/def/crs/EPSG/0/";
            var srsName = strUrn + Transformer.FileHorizontalEPSGCode.ToString();
            if (is3dGeometry)
               srsName += " " + strUrn + Transformer.FileVerticalEPSGCode.ToString();
            AddGmlAttribute(geometryElement, "srsName", srsName);
            AddGmlAttribute(geometryElement, "srsDimension", is3dGeometry ? "3" : "2");
         }

         return resultElement;
      }

      /// <summary>
      /// Adds an attribute without a namespace; a null element, name or value means nothing is
      /// added.
      /// </summary>
      private static void AddGmlAttribute(System.Xml.Linq.XElement element, string attributeName, string attributeValue)
      {
         if (element == null || attributeName == null || attributeValue == null)
            return;
         var attr = new System.Xml.Linq.XAttribute(attributeName, attributeValue);
         element.Add(attr);
      }

      /// <summary>
      /// Accepts Polyline, BlockReference and DBText entities, but only a Polyline produces a curve
      /// element here; the others return null. With isMultiCurve, the curve goes inside
      /// MultiCurve/curveMember, and the element returned is the curve, not the MultiCurve.
      /// </summary>
      internal static System.Xml.Linq.XElement AddCurve(System.Xml.Linq.XElement parent, Entity ent, bool isMultiCurve)
      {
         if (!((ent is Polyline) || (ent is BlockReference) || (ent is DBText)))
            return null;

         var curveParentElement = parent;
         if (isMultiCurve)
            curveParentElement = CreateGmlElement(CreateGmlElement(parent, "MultiCurve"), "curveMember");

         if (ent is Polyline polyline)
            return AddCurve(curveParentElement, ent as Polyline);

         return null;
      }

      /// <summary>
      /// A polyline without arcs becomes one LineString holding all its vertices. With arcs it
      /// becomes a Curve with one LineStringSegment or Arc per polyline segment, and a closed
      /// polyline adds the closing segment back to the first vertex. Fewer than two vertices are
      /// logged and give null.
      /// </summary>
      private static System.Xml.Linq.XElement AddCurve(System.Xml.Linq.XElement parent, Polyline pline)
      {
         if (pline.NumberOfVertices < 2)
         {
            var pt = pline.GetPoint2dAt(0);
            Drawing.WriteLine("Polyline has less than 2 points at : {0},{1}", pt.X, pt.Y);
            return null;
         }

         if (GmlDocument.HasArcs(pline))
         {
            var curveElement = CreateGmlElement(parent, "Curve");
            var segmentsElement = CreateGmlElement(curveElement, "segments");

            var startPt = pline.GetPoint2dAt(0);
            var bulge = pline.GetBulgeAt(0);
            // For a closed polyline the loop runs one step further, and i % NumberOfVertices wraps
            // to vertex 0. With 3 vertices, i takes 1, 2 and 3, and the last step ends at vertex
            // 0.
            int segmentEnd = pline.Closed ? pline.NumberOfVertices + 1 : pline.NumberOfVertices;
            for (int i = 1; i < segmentEnd; i++)
            {
               var endPt = pline.GetPoint2dAt(i % pline.NumberOfVertices);
               // The bulge stored at a vertex describes the segment leaving it, so the bulge read
               // for the previous start vertex decides whether this segment is an arc.
               if (GmlDocument.IsArc(bulge))
               {
                  var distStart = pline.GetDistAtPoint(startPt.AsPoint3d());
                  // The arc's middle point lies halfway along the polyline length between the two
                  // ends. On the closing segment the end is vertex 0, whose distance would be 0,
                  // so the full length at EndParam is used instead.
                  var distEnd = (i == pline.NumberOfVertices) ? pline.GetDistanceAtParameter(pline.EndParam) : pline.GetDistAtPoint(endPt.AsPoint3d());
                  var midPt = pline.GetPointAtDist((distStart + distEnd) / 2);
                  AddArc(segmentsElement, startPt, midPt.AsPoint2d(), endPt);
               }
               else
               {
                  AddLineString(segmentsElement, startPt, endPt, true);
               }
               startPt = endPt;
               bulge = pline.GetBulgeAt(i % pline.NumberOfVertices);
            }
            return curveElement;
         }

         // Add curve element
         return AddLineString(parent, pline);
      }

      /// <summary>
      /// Writes every polyline vertex as a pos child and repeats the first vertex for a closed
      /// polyline; AddPositions sets the minimum counts.
      /// </summary>
      internal static System.Xml.Linq.XElement AddLineString(System.Xml.Linq.XElement parent, Polyline pline, bool isSegment = false)
      {
         var curveElement = CreateGmlElement(parent, isSegment ? "LineStringSegment" : "LineString");

         AddPositions(curveElement, pline);

         return curveElement;
      }

      #region polygon

      /// <summary>
      /// With arcs, or when a multi-surface is requested, the rings go inside a nested member:
      /// MultiSurface/surfaceMember/Polygon or PolyhedralSurface/polygonPatches/PolygonPatch.
      /// Otherwise a single Polygon holds them directly. The outermost element is appended to
      /// parent and returned, so srsName and srsDimension land on it.
      /// </summary>
      internal static System.Xml.Linq.XElement AddPolygon(System.Xml.Linq.XElement parent, Entity ent, bool isMultiSurface = false)
      {
         var addPolygonMembers = GmlDocument.HasArcs(ent);

         System.Xml.Linq.XElement polygonElement;
         System.Xml.Linq.XElement polygonParentElement;
         if (addPolygonMembers || isMultiSurface)
         {
            // Polygon members have child element "curveMember" and child-child element "Curve"
            polygonElement = CreateGmlElement(isMultiSurface ? "MultiSurface" : "PolyhedralSurface");
            polygonParentElement = CreateGmlElement(CreateGmlElement(polygonElement, isMultiSurface ? "surfaceMember" : "polygonPatches"),
                  isMultiSurface ? "Polygon" : "PolygonPatch");
         }
         else
         {
            polygonParentElement = CreateGmlElement("Polygon");
            polygonElement = polygonParentElement;
         }

         if (ent is Polyline pline)
         {
            AddPolygonRing(polygonParentElement, ent as Polyline, addPolygonMembers);
         }
         else if (ent is MPolygon mPolygon)
         {
            AddPolygonRings(polygonParentElement, ent as MPolygon, addPolygonMembers);
         }

         parent.Add(polygonElement);

         return polygonElement;
      }

      /// <summary>
      /// Writes a Solid3d as a Solid with one exterior Shell and one surfaceMember/Polygon per
      /// boundary-representation face. Each face loop becomes a LinearRing, marked exterior or
      /// interior by its loop type. Positions are three-dimensional, and the using block disposes
      /// the Brep after all faces are written.
      /// </summary>
      private static System.Xml.Linq.XElement AddSolid3d(System.Xml.Linq.XElement parent, Solid3d solid3d)
      {
         var solidElement = CreateGmlElement(parent, "Solid");
         var shellElement = CreateGmlElement(CreateGmlElement(solidElement, "exterior"), "Shell");

         using (var brep = new Brep(solid3d))
         {
            foreach (var face in brep.Faces)
            {
               var singlePolygonElement = CreateGmlElement(CreateGmlElement(shellElement, "surfaceMember"), "Polygon");

               foreach (var loop in face.Loops)
               {
                  var loopElement = CreateGmlElement(CreateGmlElement(singlePolygonElement,
                     loop.LoopType == LoopType.LoopExterior ? "exterior" : "interior"), "LinearRing");

                  foreach (var vertex in loop.Vertices)
                  {
                     AddPos(loopElement, vertex.Point);
                  }

                  // A LinearRing must end where it starts, so the first loop vertex is written
                  // again after all the others.
                  AddPos(loopElement, loop.Vertices.First().Point);
               }
            }
         }

         return solidElement;
      }

      /// <summary>
      /// Writes the polyline as the exterior ring only. With arcs, its vertices and bulges become
      /// curve segments inside a Ring. Without arcs, the vertices form a LinearRing of pos
      /// elements, closed by repeating the first point when the polyline is closed.
      /// </summary>
      private static void AddPolygonRing(System.Xml.Linq.XElement polygon, Polyline pline, bool hasArcs)
      {
         var ringElement = CreateGmlElement(CreateGmlElement(polygon, "exterior"), hasArcs ? "Ring" : "LinearRing");
         if (hasArcs)
         {
            var vertices = new List<BulgeVertex>(pline.NumberOfVertices);
            for (int i = 0; i < pline.NumberOfVertices; i++)
            {
               vertices.Add(new BulgeVertex(pline.GetPoint2dAt(i), pline.GetBulgeAt(i)));
            }
            // For a closed polyline the first point is repeated so the bulge of the last vertex
            // writes the closing segment back to the first vertex.
            if (pline.Closed)
               vertices.Add(new BulgeVertex(pline.GetPoint2dAt(0), 0));
            AddCurveSegments(ringElement, vertices);
         }
         else
         {
            AddPositions(ringElement, pline);
         }
      }

      /// <summary>
      /// Writes each MPolygon loop as an exterior or interior ring according to its loop direction,
      /// skipping Annotation loops and loops with fewer than three vertices. With arcs, the bulge
      /// vertices become curve segments. Without arcs, only the vertex positions are written, and
      /// no closing point is added here.
      /// </summary>
      private static void AddPolygonRings(System.Xml.Linq.XElement polygon, MPolygon mPolygon, bool hasArcs)
      {
         for (int i = 0; i < mPolygon.NumMPolygonLoops; i++)
         {
            if (mPolygon.GetLoopDirection(i) != LoopDirection.Annotation)
            {
               var loop = mPolygon.GetMPolygonLoopAt(i);
               if (loop.Count >= 3)
               {
                  bool isInterior = mPolygon.GetLoopDirection(i) == LoopDirection.Interior;
                  var ringElement = CreateGmlElement(CreateGmlElement(polygon, isInterior ? "interior" : "exterior"), hasArcs ? "Ring" : "LinearRing");
                  var vertices = new List<BulgeVertex>(loop.Count);
                  foreach (BulgeVertex vertex in loop)
                  {
                     vertices.Add(vertex);
                  }

                  if (hasArcs)
                  {
                     AddCurveSegments(ringElement, vertices);
                  }
                  else
                  {
                     AddPositions(ringElement, vertices.Select(x => x.Vertex).ToList());
                  }
               }
            }
         }
      }

      /// <summary>
      /// Turns a list of bulge vertices into a curveMember/Curve/segments element with one segment
      /// per consecutive pair, using the bulge of each pair's first vertex. Three vertices give two
      /// segments. An empty list gives null, and a single vertex is logged and gives null.
      /// </summary>
      private static System.Xml.Linq.XElement AddCurveSegments(System.Xml.Linq.XElement ring, List<BulgeVertex> vertices)
      {
         if (!vertices.Any())
            return null;
         if (vertices.Count < 2)
         {
            var pt = vertices.First().Vertex;
            Drawing.WriteLine("Polyline has less than 2 points at : {0},{1}", pt.X, pt.Y);
            return null;
         }

         // Curve element contains child elements segments / LineStringSegment and Arc
         var curveElement = CreateGmlElement(CreateGmlElement(ring, "curveMember"), "Curve");
         var segmentsElement = CreateGmlElement(curveElement, "segments");

         var startVertex = vertices.First().Vertex;
         var bulge = vertices.First().Bulge;
         foreach (var vertex in vertices.Skip(1))
         {
            var endPt = vertex.Vertex;
            if (GmlDocument.IsArc(bulge))
            {
               // A bulge is the sagitta divided by half the chord, so the arc's middle point sits
               // bulge times half the chord length away from the chord midpoint, perpendicular to
               // the chord. Rotating by the chord angle plus 90° points left, and the minus sign
               // sends a positive bulge to the right. For start (0,0), end (2,0) and bulge 1: half
               // chord (1,0), offset (0,-1), midpoint (1,-1), which lies on the semicircle centred
               // at (1,0).
               var startMid = (endPt - startVertex) / 2.0;
               var midPtPerpendicular = ((new Vector2d(1, 0)) * -bulge * startMid.Length).RotateBy(startMid.Angle + Math.PI / 2);
               var midPt = startVertex + startMid + midPtPerpendicular;
               AddArc(segmentsElement, startVertex, midPt, endPt);
            }
            else
            {
               AddLineString(segmentsElement, startVertex, endPt, true);
            }
            startVertex = endPt;
            bulge = vertex.Bulge;
         }
         return curveElement;
      }

      /// <summary>
      /// Writes a two-point LineString, or a LineStringSegment when it is used inside a segments
      /// element.
      /// </summary>
      private static System.Xml.Linq.XElement AddLineString(System.Xml.Linq.XElement parent, Point2d pt1, Point2d pt2, bool isSegment = false)
      {
         var curveElement = CreateGmlElement(parent, isSegment ? "LineStringSegment" : "LineString");
         AddPos(curveElement, pt1);
         AddPos(curveElement, pt2);
         return curveElement;
      }

      /// <summary>
      /// Writes a GML Arc defined by three points: start, a point on the arc, and end.
      /// </summary>
      private static System.Xml.Linq.XElement AddArc(System.Xml.Linq.XElement parent, Point2d pt1, Point2d pt2, Point2d pt3)
      {
         var arc = CreateGmlElement(parent, "Arc");
         AddPos(arc, pt1);
         AddPos(arc, pt2);
         AddPos(arc, pt3);
         return arc;
      }

      private static void AddPos(System.Xml.Linq.XElement parent, Point2d pt)
      {
         var el = CreateGmlElement(parent, "pos");
         // With 12 decimals this becomes "{0:F12} {1:F12}", which fixes the decimal count of both
         // values.
         var format = "{0:F" + NrOfDecimalsInCoordinates + "} {1:F" + NrOfDecimalsInCoordinates + "}";
         var ptConv = Transformer.ConvertCoordsToFile(pt.AsPoint3d());
         // Y is printed before X, matching the read side, which puts the first file value into Y.
         // Converted X = 1.5 and Y = 2.25 give "2.250000000000 1.500000000000".
         el.Value = string.Format(NumberFormatInfo.InvariantInfo, format, ptConv.Y, ptConv.X);
      }

      private static void AddPos(System.Xml.Linq.XElement parent, Point3d pt)
      {
         var el = CreateGmlElement(parent, "pos");
         var format = "{0:F" + NrOfDecimalsInCoordinates + "} {1:F"
            + NrOfDecimalsInCoordinates + "} {2:F" + NrOfDecimalsInCoordinates + "}";
         var ptConv = Transformer.ConvertCoordsToFile(pt);
         // Uses the same axis order as the 2D overload, with Z appended as the third value.
         el.Value = string.Format(NumberFormatInfo.InvariantInfo, format, ptConv.Y, ptConv.X, ptConv.Z);
      }

      private static void AddPositions(System.Xml.Linq.XElement parent, Polyline pline)
      {
         var pts = new List<Point2d>(pline.NumberOfVertices);
         for (int i = 0; i < pline.NumberOfVertices; i++)
         {
            pts.Add(pline.GetPoint2dAt(i));
         }
         AddPositions(parent, pts, pline.Closed);
      }

      /// <summary>
      /// Writes nothing when there are fewer than 2 points, or fewer than 3 when a closing point is
      /// requested, so a closed ring written here has at least four positions.
      /// </summary>
      private static void AddPositions(System.Xml.Linq.XElement parent, List<Point2d> pts, bool addClosingPoint = false)
      {
         if (pts == null || pts.Count < (addClosingPoint ? 3 : 2))
            return;

         foreach (var pt in pts)
            AddPos(parent, pt);
         if (addClosingPoint)
            AddPos(parent, pts[0]);
      }

      #endregion polygon

      #region point

      /// <summary>
      /// Reduces an entity to one point: a DBPoint or BlockReference position, a text anchor, or a
      /// polyline's start point. Other entity types give null. The point is written in 2D, so Z is
      /// dropped.
      /// </summary>
      internal static System.Xml.Linq.XElement AddPoint(System.Xml.Linq.XElement parent, Entity ent, bool isMultiPoint = false)
      {
         if (!((ent is DBPoint) || (ent is BlockReference) || (ent is DBText) || (ent is Polyline)))
            return null;

         var pointParentElement = parent;
         // With isMultiPoint, the Point goes inside MultiPoint/pointMember, and the element
         // returned is the inner Point.
         if (isMultiPoint)
            pointParentElement = CreateGmlElement(CreateGmlElement(parent, "MultiPoint"), "pointMember");

         if (ent is DBPoint point)
            return AddPoint(pointParentElement, (ent as DBPoint).Position);
         if (ent is BlockReference blockReference)
            return AddPoint(pointParentElement, (ent as BlockReference).Position);
         // Text uses AlignmentPoint, except left-justified text, where the insertion position is used.
         if (ent is DBText text)
            return AddPoint(pointParentElement, text.HorizontalMode == TextHorizontalMode.TextLeft &&
               text.VerticalMode == TextVerticalMode.TextBase ? text.Position : text.AlignmentPoint);
         if (ent is Polyline polyline)
            return AddPoint(pointParentElement, (ent as Polyline).StartPoint);

         return null;
      }

      private static System.Xml.Linq.XElement AddPoint(System.Xml.Linq.XElement parent, Point3d pt)
      {
         var pointElement = CreateGmlElement(parent, "Point");
         AddPos(pointElement, pt.AsPoint2d());
         return pointElement;
      }

      #endregion point

      #endregion write
   }
}
