/*
 * Imports pile groups from an InfraModel XML file into the AutoCAD drawing and passes them to the
 * area stabilization control. Import asks for a file and loads it, then ReadDocument walks each
 * PileGroup and tries CreatePileGroupWithSourceData first. If that fails, it uses
 * CreatePileGroupWithoutSourceData. The first builds a boundary polyline, a direction line, an
 * area code label and a clsStabilization from the Soundings/Stabilization feature properties. The
 * second draws each pile as an extruded solid. Both paths share one list of surface layers made
 * during the import, so each referenced boundary surface is drawn as 3D faces only once, on its
 * own layer.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace SolteVel.Stabilization
{
    class clsInframodelImport
    {
        /// <summary>
        /// Its database's current layer is switched while surface faces are drawn and then
        /// restored, and its editor receives warnings.
        /// </summary>
        private Document curDoc;
        /// <summary>
        /// Receives each imported stabilization, its manually added columns and the final count of
        /// created pile groups.
        /// </summary>
        private ucAreaStabilization control;
        // Maps each surface name to the layer name that was actually created for it.
        private Dictionary<string, string> createdLayerNames = new Dictionary<string, string>();

        public clsInframodelImport(Document _curDoc, ucAreaStabilization _control)
        {
            curDoc = _curDoc;
            control = _control;
        }

        /// <summary>
        /// Nothing happens if the dialog is cancelled or the file fails to load; in both cases no
        /// count is reported to the control.
        /// </summary>
        public void Import()
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "XML File (*.xml)|*.xml";
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                XDocument document = LoadDocument(dialog);
                if (document != null)
                {
                    ReadDocument(document);
                }
            }
        }

        /// <summary>
        /// Returns null after showing the file name and the exception message when the file is
        /// missing or is not well-formed XML.
        /// </summary>
        private static XDocument LoadDocument(OpenFileDialog dialog)
        {
            XDocument document = null;
            try
            {
                document = XDocument.Load(dialog.FileName);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Could not load the file: " + dialog.FileName + "\r\n" + ex.Message);
            }
            return document;
        }

        /// <summary>
        /// Elements are matched by local name only, so PileGroups and PileGroup are found whatever
        /// XML namespace the file uses.
        /// </summary>
        private void ReadDocument(XDocument document)
        {
            var pileGroups = document.Root.Elements()
                .Where(x => x.Name.LocalName == "PileGroups")
                .Elements()
                .Where(x => x.Name.LocalName == "PileGroup");

            // Shared by every group in this import, so a surface referenced by several groups gets
            // its layer and faces only once.
            List<string> createdLayers = new List<string>();
            int numberOfCreatedStabilizations = 0;
            foreach (var pileGroup in pileGroups)
            {
                var feature = pileGroup.Elements()
                     .Where(x =>
                         x.Name.LocalName == "Feature" &&
                         x.Attribute("name") != null &&
                         x.Attribute("name").Value == "Soundings/Stabilization")
                     .FirstOrDefault();

                // A group with the feature whose rich import fails falls through to the simpler
                // import, as does a group without the feature; a group counts if either path
                // returns true.
                if (feature != null && CreatePileGroupWithSourceData(document.Root, pileGroup, feature, createdLayers))
                {
                    numberOfCreatedStabilizations++;
                }
                else if (CreatePileGroupWithoutSourceData(document.Root, pileGroup, createdLayers))
                {
                    numberOfCreatedStabilizations++;
                }
            }

            // The count covers both import paths, so it can be larger than the number of
            // clsStabilization objects handed to the control.
            control.FinishImporting(numberOfCreatedStabilizations);
        }

        /// <summary>
        /// Only Property children in the feature's own namespace are searched. The first one whose
        /// label matches and that has a value attribute wins, and null is returned when none
        /// matches.
        /// </summary>
        private string ReadFeatureProperty(XElement feature, string propertyName)
        {
            XNamespace ns = feature.Name.Namespace;
            XElement property = feature.Elements(ns + "Property").Where(x => x.Attribute("label") != null && x.Attribute("label").Value == propertyName && x.Attribute("value") != null).FirstOrDefault();
            if (property != null)
            {
                return property.Attribute("value").Value;
            }
            return null;
        }

        /// <summary>
        /// Returns false, with nothing drawn, when the boundary or direction data is missing or too
        /// short, and also when any exception occurs; the caller then tries the import without
        /// source data.
        /// </summary>
        private bool CreatePileGroupWithSourceData(XElement root, XElement pileGroup, XElement feature, List<string> createdLayers)
        {
            XNamespace rootNs = root.Name.Namespace;
            XNamespace pileGroupNs = pileGroup.Name.Namespace;

            XElement topBoundaryElement = pileGroup.Element(pileGroupNs + "TopBoundary");
            XElement bottomBoundaryElement = pileGroup.Element(pileGroupNs + "BottomBoundary");
            // The area code boundary comes from the top boundary element's text, or from the
            // bottom boundary when there is no top element.
            XElement areaCodeBoundaryElement = topBoundaryElement ?? bottomBoundaryElement;
            XElement circPileElement = pileGroup.Element(pileGroupNs + "CircPile");
            IEnumerable<XElement> surfaces = root.Elements(rootNs + "Surfaces").Elements(rootNs + "Surface");

            #region XML READ
            XAttribute name = pileGroup.Attribute("name");
            XAttribute targetShearResistance = pileGroup.Attribute("targetShearResistance");
            XAttribute diameter = circPileElement?.Attribute("diameter");
            XAttribute topBoundarySurface = topBoundaryElement?.Attribute("surfaceRef");
            XAttribute bottomBoundarySurface = bottomBoundaryElement?.Attribute("surfaceRef");

            bool visible = ReadFeatureProperty(feature, "Visible") == "true";
            bool show3d = ReadFeatureProperty(feature, "Show3D") == "true";
            string manualPileOIDs = ReadFeatureProperty(feature, "ManuallyAdded");

            string groupName = name?.Value;
            string pattern = ReadFeatureProperty(feature, "Pattern");
            string boundaryString = areaCodeBoundaryElement?.Value;
            string directionString = ReadFeatureProperty(feature, "Direction");
            string areaCodeLocationString = ReadFeatureProperty(feature, "AreaCodeLocation");
            string adjustHeightTop = ReadFeatureProperty(feature, "AdjustHeightTop");
            string adjustHeightBottom = ReadFeatureProperty(feature, "AdjustHeightBottom");
            string diameterString = diameter?.Value;

            // P1 = A, P2 = B, P3 = C, P4 = D
            string p1String = ReadFeatureProperty(feature, "A");
            string p2String = ReadFeatureProperty(feature, "B");
            string p3String = ReadFeatureProperty(feature, "C");
            string p4String = ReadFeatureProperty(feature, "D");

            string targetShearResistanceString = targetShearResistance?.Value;
            string topBoundarySurfaceString = topBoundarySurface?.Value;
            string bottomBoundarySurfaceString = bottomBoundarySurface?.Value;

            // ManuallyAdded holds pile oIDs separated by single spaces; when the property is
            // absent the array is empty and no manual columns are added.
            string[] manualPileOIDsArray = manualPileOIDs != null ? manualPileOIDs.Split(' ') : new string[] { };
            #endregion

            // Remembered so the catch block can drop the layer names this attempt added to the
            // shared list.
            int createdLayersCount = createdLayers.Count;

            try
            {
                List<double> boundaryYXCoords = ParseDoubleListFromString(boundaryString);
                List<double> directionYXCoords = ParseDoubleListFromString(directionString);
                List<double> areaCodeLocationYXCoords = ParseDoubleListFromString(areaCodeLocationString);

                // Values come in pairs (northing, easting), so the count must be even and at least
                // 6, which is three vertices. For example "10 20 30 40 50 60" gives vertices
                // (20,10), (40,30) and (60,50).
                if (boundaryYXCoords == null || boundaryYXCoords.Count % 2 != 0 || boundaryYXCoords.Count < 6)
                {
                    return false;
                }

                // Two points are needed for the direction line; values past the fourth are
                // ignored.
                if (directionYXCoords == null || directionYXCoords.Count < 4)
                {
                    return false;
                }

                // When the label position is missing or incomplete, the label is placed at the
                // first boundary vertex.
                if (areaCodeLocationYXCoords == null || areaCodeLocationYXCoords.Count < 2)
                {
                    areaCodeLocationYXCoords = boundaryYXCoords.Take(2).ToList();
                }

                using (clsTransaction tr = new clsTransaction())
                {
                    #region DRAWING ACTIONS
                    BlockTableRecord btr = tr.getModelSpace(OpenMode.ForWrite);

                    Polyline polyline = CreatePolyline(boundaryYXCoords);
                    Line line = CreateLine(directionYXCoords);
                    MText areaCodeText = CreateAreaCodeText(areaCodeLocationYXCoords, groupName, tr);

                    // The entities must be appended to model space before the area is read back
                    // and the handles are stored in the stabilization below.
                    ObjectId polylineId = btr.AppendEntity(polyline);
                    ObjectId lineId = btr.AppendEntity(line);
                    ObjectId textId = btr.AppendEntity(areaCodeText);

                    tr.AddNewlyCreatedDBObject(polyline, true);
                    tr.AddNewlyCreatedDBObject(line, true);
                    tr.AddNewlyCreatedDBObject(areaCodeText, true);

                    bool topBoundaryCreatedNewLayer;
                    bool bottomBoundaryCreatedNewLayer;

                    // Surface faces are drawn on the current layer, so it is pointed at each new
                    // surface layer in turn and restored afterwards.
                    ObjectId originalLayerID = curDoc.Database.Clayer;
                    ObjectId topBoundaryLayerID = CreateOrGetExistingLayer(topBoundarySurfaceString, createdLayers, out topBoundaryCreatedNewLayer, tr);
                    ObjectId bottomBoundaryLayerID = CreateOrGetExistingLayer(bottomBoundarySurfaceString, createdLayers, out bottomBoundaryCreatedNewLayer, tr);

                    // A surface whose layer was already made earlier in this import is not drawn
                    // again; its existing layer id is still stored on the stabilization.
                    if (topBoundarySurfaceString != null && topBoundaryCreatedNewLayer)
                    {
                        curDoc.Database.Clayer = topBoundaryLayerID;
                        CreateSurfaceOnLayer(rootNs, surfaces, topBoundarySurfaceString, tr);
                    }

                    if (bottomBoundarySurfaceString != null && bottomBoundaryCreatedNewLayer)
                    {
                        curDoc.Database.Clayer = bottomBoundaryLayerID;
                        CreateSurfaceOnLayer(rootNs, surfaces, bottomBoundarySurfaceString, tr);
                    }

                    curDoc.Database.Clayer = originalLayerID;

                    // The area is read back from the appended polyline. The handles of the
                    // polyline, label, line and both boundary layers link the stabilization to the
                    // drawing objects; a missing surface reference gives the handle of
                    // ObjectId.Null. The numeric properties go through TryToDouble, and the
                    // pattern goes through DeserializePattern.
                    clsStabilization stabilization = new clsStabilization(
                        ((Polyline)tr.GetObject(typeof(Polyline), polylineId)).Area, 
                        "", 
                        true, 
                        polylineId.Handle.ToString(), 
                        textId.Handle.ToString(), 
                        lineId.Handle.ToString(), 
                        visible, 
                        show3d, 
                        groupName, 
                        topBoundaryLayerID.Handle.ToString(),
                        bottomBoundaryLayerID.Handle.ToString(), 
                        DeserializePattern(pattern), 
                        clsExtensions.TryToDouble(diameterString), 
                        clsExtensions.TryToDouble(targetShearResistanceString), 
                        clsExtensions.TryToDouble(adjustHeightBottom), 
                        clsExtensions.TryToDouble(adjustHeightTop), 
                        clsExtensions.TryToDouble(p1String), 
                        clsExtensions.TryToDouble(p2String), 
                        clsExtensions.TryToDouble(p3String), 
                        clsExtensions.TryToDouble(p4String));

                    foreach (string manualPileOID in manualPileOIDsArray)
                    {
                        // Each listed oID is looked up among the group's Pile elements; oIDs with
                        // no matching pile, or with a top point that cannot be parsed, are
                        // skipped.
                        XElement pile = pileGroup.Elements(pileGroupNs + "Pile")
                            .Where(x => x.Attribute("oID") != null && x.Attribute("oID").Value == manualPileOID)
                            .FirstOrDefault();
                        if (pile != null)
                        {
                            XAttribute topPoint = pile.Attribute("topPoint");
                            string topPointString = topPoint != null ? topPoint.Value : null;
                            double[] point = ParsePoint(topPointString);
                            if (point != null)
                            {
                                // The stored point is northing first, so index 1 becomes X and
                                // index 0 becomes Y, and the column is placed at Z 0.
                                control.ImportManualColumn(stabilization, new Point3d(point[1], point[0], 0), tr);
                            }
                        }
                    }

                    // Called after the manual columns are attached and before the commit, which is
                    // the last step of the transaction.
                    control.ImportStabilization(stabilization);

                    tr.Commit();
                    #endregion
                }
            }
            catch
            {
                // Layer names recorded during this failed attempt are removed, so the fallback
                // path or a later group treats those surfaces as not yet created.
                createdLayers.RemoveRange(createdLayersCount, createdLayers.Count - createdLayersCount);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns null for null input or for any token that double.Parse rejects. Runs of spaces
        /// are skipped, so "1  2 3" gives three values. Parsing uses the invariant number format,
        /// with a dot as the decimal separator.
        /// </summary>
        private List<double> ParseDoubleListFromString(string doubleListString)
        {
            // Null input is the only case that returns null without parsing. An empty or all-space
            // string yields an empty list, so callers also check Count.
            if (doubleListString == null)
            {
                return null;
            }
            try
            {
                return doubleListString.Split(' ')
                    .Where(x => !string.IsNullOrWhiteSpace(x))
                    .Select(x => double.Parse(x, CultureInfo.InvariantCulture)).ToList();
            }
            catch
            {
                // just in case...
                return null;
            }
        }

        /// <summary>
        /// Returns an array of coordinates in the order N, E, Z
        /// 
        /// Coordinates are kept as-is from the double list string in the InfraModel.
        /// </summary>
        private double[] ParsePoint(string pointString)
        {
            // No length check is done here, so callers must check how many coordinates came back
            // before indexing.
            List<double> list = ParseDoubleListFromString(pointString);
            if (list != null)
            {
                return list.ToArray();
            }
            return null;
        }

        /// <summary>
        /// Draws a named surface from the file's Surfaces list as triangular 3D faces in model
        /// space, and does nothing when no surface has that name. A duplicate or non-integer point
        /// id makes int.Parse or ToDictionary throw, and the exception goes back to the caller.
        /// </summary>
        private void CreateSurfaceOnLayer(XNamespace ns, IEnumerable<XElement> surfaces, string surfaceRef, clsTransaction tr)
        {
            XElement surface = surfaces
                .Where(x => { var attribute = x.Attribute("name"); return attribute != null && attribute.Value == surfaceRef; })
                .FirstOrDefault();

            if (surface == null) { return; }

            // Maps each P element's integer id to its raw coordinate text; P elements without an
            // id are left out and cannot be used by faces.
            Dictionary<int, string> pointIdValues = surface
                .Elements(ns + "Definition")
                .Elements(ns + "Pnts")
                .Elements(ns + "P")
                .Where(x => x.Attribute("id") != null)
                .ToDictionary(x => int.Parse(x.Attribute("id").Value), x => x.Value);

            IEnumerable<string> valueStrings = surface
                .Elements(ns + "Definition")
                .Elements(ns + "Faces")
                .Elements(ns + "F")
                .Select(f => f.Value);

            // A point whose text has fewer than three values, or any value that is not a number,
            // maps to null, and any face using it is skipped. For example "100 200 5" becomes the
            // point (200, 100, 5).
            Dictionary<int, Point3d?> surfacePoints = pointIdValues
                .ToDictionary(
                    x => x.Key,
                    x =>
                {
                    string[] valueStringParts = x.Value.SplitAtWhitespace();
                    if (valueStringParts.Length >= 3)
                    {
                        double?[] points = valueStringParts.Select(y => y.TryToDouble()).ToArray();
                        if (points.All(y => y.HasValue))
                        {
                            // The coordinates are mirrored in the InfraModel, so the actual
                            // Easting (X) is stored in the second point position, and we reverse it.
                            return (Point3d?)new Point3d(points[1].Value, points[0].Value, points[2].Value);
                        }
                    }
                    return null;
                });

            // Each F element must hold at least three integers, which are point ids; any others
            // pass the check but only the first three are used for the face.
            foreach (int[] valueIndexes in valueStrings.Select(f =>
            {
                string[] fIndexParts = f.SplitAtWhitespace();
                if (fIndexParts.Length >= 3)
                {
                    var f1f2f3 = fIndexParts.Select(x => x.TryToInt());
                    if (f1f2f3.All(x => x.HasValue))
                    {
                        return f1f2f3.Select(x => x.Value).ToArray();
                    }
                }
                return null;
            }))
            {
                if (valueIndexes == null)
                {
                    continue;
                }
                // An id that is not among the surface points counts as a missing point, so the
                // face is left out.
                IEnumerable<Point3d?> point3ds = valueIndexes.Select(x => surfacePoints.ContainsKey(x) ? surfacePoints[x] : null);

                if (point3ds.All(x => x.HasValue))
                {
                    Point3d[] points =
                        point3ds.Select(x => x.Value).ToArray();
                    // The three-point constructor gives a triangular 3D face with all edges
                    // visible.
                    Face face = new Face(points[0], points[1], points[2], true, true, true, true);
                    tr.AddToModelSpace(face);
                }
            }
        }

        /// <summary>
        /// The position list is northing first, so index 1 is X and index 0 is Y, and the text sits
        /// at Z 0. The Legend text style is used only if the drawing has it; otherwise the MText
        /// keeps its default style.
        /// </summary>
        private MText CreateAreaCodeText(List<double> areaCodeLocationYXCoords, string text, clsTransaction tr)
        {
            MText areaCode = new MText();
            areaCode.Location = new Point3d(
                areaCodeLocationYXCoords[1],
                areaCodeLocationYXCoords[0],
                0
            );

            areaCode.Contents = text;

            ObjectId legendTextStyle = tr.getTextStyleIdByName("Legend");
            if (legendTextStyle.IsValid)
            {
                areaCode.TextStyleId = legendTextStyle;
            }

            return areaCode;
        }

        /// <summary>
        /// Reads the first four values as two northing and easting pairs. For example "10 20 30 40"
        /// gives a line from (20,10) to (40,30).
        /// </summary>
        private Line CreateLine(List<double> directionYXCoords)
        {
            List<double> p = directionYXCoords;

            return new Line(
                new Point3d(p[1], p[0], 0), 
                new Point3d(p[3], p[2], 0));
        }

        /// <summary>
        /// Each pair becomes one vertex with no bulge or width, and the polyline is closed so its
        /// area is defined.
        /// </summary>
        private Polyline CreatePolyline(List<double> boundaryYXCoords)
        {
            Polyline polyline = new Polyline();

            for (int i = 0; i < boundaryYXCoords.Count; i += 2)
            {
                int pointIndex = i / 2;
                double y = boundaryYXCoords[i];
                double x = boundaryYXCoords[i + 1];
                polyline.AddVertexAt(pointIndex, new Point2d(x, y), 0, 0, 0);
            }

            polyline.Closed = true;

            return polyline;
        }

        /// <summary>
        /// createdLayers holds surface names as they appear in the file, and createdLayerNames maps
        /// each one to the layer name actually used. A blank name returns ObjectId.Null and reports
        /// no new layer.
        /// </summary>
        private ObjectId CreateOrGetExistingLayer(string layerName, List<string> createdLayers, out bool createdNewLayer, clsTransaction tr)
        {
            if (string.IsNullOrWhiteSpace(layerName))
            {
                createdNewLayer = false;
                return ObjectId.Null;
            }

            string actualLayerName = layerName;
            // This lookup is case-sensitive, while the check against existing drawing layers below
            // ignores case.
            if (!createdLayers.Contains(actualLayerName))
            {
                // Make sure that the created layers do not already exist. If they do, append a number.
                int appendedNumber = 1;
                // A suffix is added until the name is free. For example, if the drawing already
                // has Ground and Ground_1, the surface Ground gets the layer Ground_2.
                while (tr.layerNames().Contains(actualLayerName, StringComparer.OrdinalIgnoreCase))
                {
                    actualLayerName = layerName + "_" + appendedNumber++;
                }

                createdLayers.Add(layerName);
                createdLayerNames[layerName] = actualLayerName;
                createdNewLayer = true;
                
                return tr.AddLayer(actualLayerName);
            }
            createdNewLayer = false;
            // A surface already handled in this import reuses the layer made for it, and
            // createdNewLayer is false so its faces are not drawn again.
            return tr.getLayerByName(createdLayerNames[layerName]).Id;
        }

        /// <summary>
        /// Creates the piles and the boundary surfaces of a pile group when the InfraModel file does not contain 
        /// the Soundings-native feature information. 
        /// </summary>
        private bool CreatePileGroupWithoutSourceData(XElement root, XElement pileGroup, List<string> createdLayers)
        {
            XNamespace rootNs = root.Name.Namespace;
            XNamespace pileGroupNs = pileGroup.Name.Namespace;

            // Only Pile elements with both a topPoint and a bottomPoint of at least three
            // coordinates become solids; the others are skipped.
            IEnumerable<XElement> piles = pileGroup.Elements(pileGroupNs + "Pile");
            XElement circPileElement = pileGroup.Element(pileGroupNs + "CircPile");
            XElement squarePileElement = pileGroup.Element(pileGroupNs + "SquarePile");
            XElement topBoundaryElement = pileGroup.Element(pileGroupNs + "TopBoundary");
            XElement bottomBoundaryElement = pileGroup.Element(pileGroupNs + "BottomBoundary");
            XAttribute topBoundarySurface = topBoundaryElement?.Attribute("surfaceRef");
            XAttribute bottomBoundarySurface = bottomBoundaryElement?.Attribute("surfaceRef");
            IEnumerable<XElement> surfaces = root.Elements(rootNs + "Surfaces").Elements(rootNs + "Surface");

            // A circular pile's diameter is used when present; otherwise a square pile's width is
            // used as the diameter of a round cross-section.
            double? diameter = null;
            if (circPileElement != null && circPileElement.Attribute("diameter") != null)
            {
                diameter = circPileElement.Attribute("diameter").Value.TryToDouble();
            }
            else if (squarePileElement != null && squarePileElement.Attribute("width") != null)
            {
                diameter = squarePileElement.Attribute("width").Value.TryToDouble();
            }

            // Without a usable size the group is skipped entirely and not counted, and nothing is
            // drawn for it.
            if (!diameter.HasValue)
            {
                curDoc.Editor.WriteMessage("Could not determine the diameter of a pile group\n");
                return false;
            }

            string topSurfaceName = topBoundarySurface?.Value;
            string bottomSurfaceName = bottomBoundarySurface?.Value;

            using (clsTransaction tr = new clsTransaction())
            {
                clsSettings settings = new clsSettings(tr);
                SweepOptions sweepOptions = new SweepOptions();
                Vector3d circleNormal = new Vector3d(0, 0, 1);
                // Every pile solid gets the column layer colour from the settings, read inside
                // this transaction.
                Autodesk.AutoCAD.Colors.Color pileColor = Autodesk.AutoCAD.Colors.Color.FromColor(settings.ColumnLayersColor);

                foreach (XElement pile in piles)
                {
                    XAttribute topPointAttribute = pile.Attribute("topPoint");
                    XAttribute bottomPointAttribute = pile.Attribute("bottomPoint");
                    if (topPointAttribute != null && bottomPointAttribute != null)
                    {
                        var topPointString = topPointAttribute.Value;
                        var bottomPointString = bottomPointAttribute.Value;
                        double[] topPoint = ParsePoint(topPointString);
                        double[] bottomPoint = ParsePoint(bottomPointString);
                        
                        if (topPoint != null && bottomPoint != null && topPoint.Length >= 3 && bottomPoint.Length >= 3)
                        {
                            // The coordinate axes are swapped in the XML, so N and E need to be swapped.
                            Point3d topPointPoint3d = new Point3d(topPoint[1], topPoint[0], topPoint[2]);
                            Point3d bottomPointPoint3d = new Point3d(bottomPoint[1], bottomPoint[0], bottomPoint[2]);

                            // The pile cross-section is placed at the bottom point and extruded up to the top point.
                            Circle crossSection = new Circle(bottomPointPoint3d, circleNormal, diameter.Value / 2);
                            Vector3d extrusion = topPointPoint3d - bottomPointPoint3d;

                            // Create a 3D solid in place of a pile
                            Solid3d solid = new Solid3d();
                            // The solid is extruded along the full vector from the bottom to the
                            // top point, so it follows inclined piles.
                            solid.CreateExtrudedSolid(crossSection, extrusion, sweepOptions);

                            solid.Color = pileColor;

                            // The solids are added before the current layer is changed below, so
                            // they land on the layer that was current when the import began.
                            tr.AddToModelSpace(solid);
                        }
                    }
                }

                // From here the surfaces are handled the same way as in the import with source
                // data.
                ObjectId originalLayerID = curDoc.Database.Clayer;

                // Create the layers for the boundary surfaces, if they do not already exist.
                bool topSurfaceCreatedNewLayer;
                bool bottomSurfaceCreatedNewLayer;
                ObjectId topSurfaceLayerID = CreateOrGetExistingLayer(topSurfaceName, createdLayers, out topSurfaceCreatedNewLayer, tr);
                ObjectId bottomSurfaceLayerID = CreateOrGetExistingLayer(bottomSurfaceName, createdLayers, out bottomSurfaceCreatedNewLayer, tr);

                if (topSurfaceName != null && topSurfaceCreatedNewLayer)
                {
                    curDoc.Database.Clayer = topSurfaceLayerID;
                    CreateSurfaceOnLayer(rootNs, surfaces, topSurfaceName, tr);
                }

                if (bottomSurfaceName != null && bottomSurfaceCreatedNewLayer)
                {
                    curDoc.Database.Clayer = bottomSurfaceLayerID;
                    CreateSurfaceOnLayer(rootNs, surfaces, bottomSurfaceName, tr);
                }

                curDoc.Database.Clayer = originalLayerID;

                tr.Commit();
            }

            // Returns true once the diameter is known, even if no pile could be drawn.
            return true;
        }

        /// <summary>
        /// Matching is exact and case-sensitive; null or any other text gives kNotSelected.
        /// </summary>
        private clsConst.eStablizationPattern DeserializePattern(string pattern)
        {
            switch (pattern)
            {
                case "triangle":
                    return clsConst.eStablizationPattern.kTriangle;
                case "square":
                    return clsConst.eStablizationPattern.kSquare;
                case "rectangle":
                    return clsConst.eStablizationPattern.kRectangle;
                case "triangleisosceles":
                    return clsConst.eStablizationPattern.kTriangleIsoSceles;
                case "lamella":
                    return clsConst.eStablizationPattern.kLamella;
                case "stencil":
                    return clsConst.eStablizationPattern.kStencil;
                default:
                    return clsConst.eStablizationPattern.kNotSelected;
            }
        }
    }
}
