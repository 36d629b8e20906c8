/*
 * Turns a KuntaGML file into drawing objects. The constructor loads the regulation descriptions
 * from the plan type's menu file. Import then walks the file's features inside one transaction.
 * For each feature, a marking code is found through the mapping or the marking code element. The
 * code picks a regulation and a layer, and the geometry is drawn by the static helpers, with the
 * marking text placed either as the whole object or as a label. Every object drawn goes through
 * AddEntity, which puts it on its layer in the current space and hands it to the caller's
 * transaction, so nothing stays unless that transaction commits.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using AreaPlanningDatabase;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace AreaPlanningKuntaGml
{
    /// <summary>
    /// What the imports share: the plan with the regulations of the regulation menu file, and
    /// drawing geometries and texts; on its own it imports a KuntaGML file.
    /// </summary>
    public class Importer
    {
        /// <summary>
        /// Chooses both the regulation menu file and the plan type prefix, so a general plan
        /// importer looks up Y_ codes and an area plan importer looks up A_ codes.
        /// </summary>
        protected readonly bool _isGeneralPlan;

        public PlanDatabase Plan { get; } = new PlanDatabase();

        public Importer(bool isGeneralPlan)
        {
            _isGeneralPlan = isGeneralPlan;
            Plan.regulationMenuFileName = isGeneralPlan ? "milerex_gp_regulations.mn6" : "milerex_ap_regulations.mn6";
            Plan.ReadDescriptionsFromRegulationFile();
        }

        /// <summary>
        /// Prefixed to each marking code for the regulation lookup and the layer name: code 123
        /// becomes A_123 in an area plan and Y_123 in a general plan.
        /// </summary>
        private string PlanTypePrefix => _isGeneralPlan ? NationalSchemaDocument.PlanTypePrefixGeneralPlan : NationalSchemaDocument.PlanTypePrefixAreaPlan;

        /// <summary>
        /// Reads a KuntaGML file chosen at the file prompt and draws each feature on the layer of its
        /// marking code's regulation, with its marking text.
        /// </summary>
        public bool Import()
        {
            // Without the coordinate systems nothing is read, and the import reports failure.
            if (!Transformer.InitCoordinateSystems())
                return false;
            // The prompt starts in the export directory with the exporter's file name, so a file
            // written by KuntaGmlExporter is offered first; xml and gml are listed, and any other
            // extension is allowed too.
            var dialog = new Autodesk.AutoCAD.Windows.OpenFileDialog("Valitse sisäänluettava KuntaGML-tiedosto",
                Path.Combine(Transformer.ExportDirectory, KuntaGmlExporter.FileName), "xml; gml", "MILEREXKuntaGmlImporterOpenFileDialog",
                Autodesk.AutoCAD.Windows.OpenFileDialog.OpenFileDialogFlags.AllowAnyExtension);
            // A cancelled prompt is not a failure: a message is written and true is returned.
            if (dialog.ShowModal() != true)
            {
                Drawing.WriteLine("\nPeruutus");
                return true;
            }
            var file = new KuntaGmlFile();
            if (!file.Read(dialog.Filename))
                return false;
            // Uses the same mapping file the exporter writes by; below, GetSection looks up a
            // section by an attribute's name, and GetValue turns the attribute's value into a
            // code.
            var mapping = new Mapping(true, KuntaGmlExporter.MappingFileName);
            mapping.Read();

            // Counts only features that produced something; a feature whose geometry draws nothing
            // is left out.
            int count = 0;
            // All features share one transaction; if anything throws before Commit, disposing the
            // transaction discards every object drawn so far.
            using (Transaction tr = Application.DocumentManager.MdiActiveDocument.TransactionManager.StartTransaction())
            {
                foreach (System.Xml.XmlNode feature in file.GetFeatures())
                {
                    var attributes = file.GetAttributes(feature);
                    string code = null, marking;
                    // The first attribute whose name has a mapping section and whose value maps
                    // (compared without regard to case) gives the code; later attributes cannot
                    // replace it.
                    foreach (var attribute in attributes)
                        code = code ?? mapping.GetSection(attribute.Key)?.GetValue(attribute.Value, true);
                    // Without a mapped attribute, the raw value of the marking code element is
                    // used, which is what the exporter writes for a code that has no mapping
                    // section.
                    if (code == null && attributes.TryGetValue(KuntaGmlExporter.MarkingNodeName, out marking))
                        code = marking;
                    // An unknown or absent code still imports: a new line regulation of this plan
                    // type supplies the layer, symbol and size.
                    var reg = PlanDatabase.GetRegulation(PlanTypePrefix + code) ?? new Regulation(Regulation.DBType.RegulationGeometryLine, false, _isGeneralPlan);
                    // Example: regulation layer X and code 123 in an area plan give the layer
                    // XT__A_123, which keeps features of different codes apart under one
                    // regulation.
                    var layerId = Drawing.CreateLayer(tr, reg.Layer + "T__" + PlanTypePrefix + code);
                    var geometry = GmlDocument.ToGml32(file.GetGeometryNode(feature));
                    // This TryGetValue reuses marking, so the marking code read by the fallback
                    // above is overwritten; from here on, marking is the marking text or null.
                    bool hasMarking = attributes.TryGetValue("kaavamerkinta", out marking) && !string.IsNullOrWhiteSpace(marking);
                    // A text or usage regulation at a point is its marking text alone.
                    var textPoint = hasMarking && (reg.Type == Regulation.DBType.Text || reg.Type == Regulation.DBType.AreaUsage)
                        && geometry?.Name.LocalName == "Point" ? GmlGeometry.GetPoint(geometry) : null;
                    // A point of a text or usage regulation becomes text alone, 2.5 high unless
                    // the regulation has a size, and counts as one feature.
                    if (textPoint.HasValue)
                    {
                        DrawText(tr, layerId, ObjectId.Null, textPoint.Value, 2.5, marking, _isGeneralPlan, reg.Size);
                        count++;
                        continue;
                    }
                    // Other features draw their geometry, with the regulation's symbol used for
                    // points; an empty result means the geometry was unknown or degenerate, and
                    // the feature is skipped uncounted.
                    var ids = DrawGeometry(tr, layerId, geometry, reg.SymbolName);
                    if (!ids.Any())
                        continue;
                    count++;
                    if (hasMarking)
                    {
                        // The label goes where Drawing.GetMarkingPosition puts it for the first
                        // object drawn, with the height it returns; a null position leaves the
                        // object unlabelled.
                        var position = Drawing.GetMarkingPosition(tr, ids.First());
                        if (position != null)
                            DrawText(tr, layerId, ObjectId.Null, position.Item1, position.Item2, marking, _isGeneralPlan, reg.Size);
                    }
                }
                tr.Commit();
            }
            Drawing.WriteLine("\nLuettiin tiedostosta " + count + " kohdetta.");
            return true;
        }

        /// <summary>
        /// Draws a GML geometry (the element or the first GML element within it) on the layer:
        /// points as the symbol's block where the drawing has it, else as points; curves as
        /// polylines; surfaces as polygons. The objects drawn, none when the geometry is unknown.
        /// </summary>
        internal static List<ObjectId> DrawGeometry(Transaction tr, ObjectId layerId, XElement geometryElement, string symbolName)
        {
            var ids = new List<ObjectId>();
            var element = geometryElement;
            // Wrappers outside the GML namespace are descended through their first child only, so
            // a plan:geometry holding a gml:Polygon yields the polygon; a chain that ends without
            // a GML element draws nothing.
            while (element != null && element.Name.Namespace != GmlGeometry.NsGml)
                element = element.Elements().FirstOrDefault();
            if (element == null)
                return ids;
            switch (element.Name.LocalName)
            {
                case "Point":
                    var point = GmlGeometry.GetPoint(element);
                    if (point.HasValue)
                        ids.Add(DrawPoint(tr, layerId, point.Value, symbolName));
                    break;
                case "MultiPoint":
                case "MultiCurve":
                    // Members sit two levels down (pointMember then Point, curveMember then the
                    // curve), so each grandchild is drawn by recursion and its ids are collected.
                    foreach (var member in element.Elements().SelectMany(m => m.Elements()))
                        ids.AddRange(DrawGeometry(tr, layerId, member, symbolName));
                    break;
                case "LineString":
                case "Curve":
                    var vertices = GmlGeometry.GetCurve(element);
                    // A curve with fewer than two vertices cannot make a polyline and is dropped.
                    if (vertices.Count >= 2)
                        ids.Add(AddEntity(tr, layerId, ToPolyline(vertices, false)));
                    break;
                default:
                    // Every other GML name is tried as a polygon; GetPolygon's result decides, and
                    // a null or empty one adds nothing.
                    DrawPolygon(tr, GmlGeometry.GetPolygon(element), layerId, ids);
                    break;
            }
            return ids;
        }

        /// <summary>A text at the position: its height the size, or the given height when the size is none.</summary>
        internal static ObjectId DrawText(Transaction tr, ObjectId layerId, ObjectId styleId, Point2d position, double textHeight,
            string text, bool isGeneralPlan, double size)
        {
            // Centred on the position: the plan's texts are read by their alignment point.
            var dbText = new DBText
            {
                Position = new Point3d(position.X, position.Y, 0),
                Height = size > 0 ? size : textHeight,
                TextString = text,
                HorizontalMode = TextHorizontalMode.TextCenter,
                AlignmentPoint = new Point3d(position.X, position.Y, 0)
            };
            // With ObjectId.Null, which Import passes, no style is assigned here.
            if (!styleId.IsNull)
                dbText.TextStyleId = styleId;
            return AddEntity(tr, layerId, dbText);
        }

        /// <summary>One polygon of the rings (exterior first) on the layer; false when a ring has under three vertices.</summary>
        internal static bool DrawPolygon(Transaction tr, List<List<GeometryCurve>> polygon, ObjectId layerId, List<ObjectId> objIds)
        {
            // A null or empty ring list draws nothing and reports false.
            if (polygon == null || !polygon.Any())
                return false;
            var mPolygon = new MPolygon();
            foreach (var ring in polygon)
            {
                var vertices = new List<BulgeVertex>();
                foreach (var curve in ring.Where(c => c?.IsValid == true))
                {
                    // Consecutive curves share their joint, which is kept once.
                    if (vertices.Any() && vertices.Last().Vertex.GetDistanceTo(curve.BulgeVertices.First().Vertex) < 0.0001)
                        vertices.RemoveAt(vertices.Count - 1);
                    // Bulges travel with their vertices, so arcs in the ring survive into the
                    // polyline.
                    vertices.AddRange(curve.BulgeVertices);
                }
                // A ring that returns to its start repeats the first vertex; the repeat is dropped
                // because the polyline is closed. Example: a square given as five vertices, the
                // last equal to the first, keeps four.
                if (vertices.Count > 1 && vertices.Last().Vertex.GetDistanceTo(vertices.First().Vertex) < 0.0001)
                    vertices.RemoveAt(vertices.Count - 1);
                // One short ring abandons the whole polygon: the MPolygon is never added, so no
                // part of it is drawn.
                if (vertices.Count < 3)
                    return false;
                // Each ring becomes one loop of the same MPolygon, with the same 0.0001 tolerance
                // as the joint checks.
                mPolygon.AppendLoopFromBoundary(ToPolyline(vertices, true), false, 0.0001);
            }
            // The finished MPolygon adds one id to objIds, however many rings it has.
            objIds.Add(AddEntity(tr, layerId, mPolygon));
            return true;
        }

        /// <summary>
        /// Vertex i of the polyline is vertex i of the list, with its bulge and zero widths; closed
        /// decides whether the last vertex joins the first.
        /// </summary>
        private static Polyline ToPolyline(List<BulgeVertex> vertices, bool closed)
        {
            var pline = new Polyline(vertices.Count) { Closed = closed };
            for (int i = 0; i < vertices.Count; i++)
                pline.AddVertexAt(i, vertices[i].Vertex, vertices[i].Bulge, 0, 0);
            return pline;
        }

        /// <summary>
        /// Places the symbol's block at the point when the drawing's block table has that name;
        /// otherwise places a plain point entity.
        /// </summary>
        private static ObjectId DrawPoint(Transaction tr, ObjectId layerId, Point2d point, string symbolName)
        {
            var db = Application.DocumentManager.MdiActiveDocument.Database;
            var blocks = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
            if (symbolName != null && blocks.Has(symbolName))
                return AddEntity(tr, layerId, new BlockReference(new Point3d(point.X, point.Y, 0), blocks[symbolName]));
            return AddEntity(tr, layerId, new DBPoint(new Point3d(point.X, point.Y, 0)));
        }

        /// <summary>
        /// SetDatabaseDefaults runs before the layer is set, so the defaults cannot replace the
        /// layer. The entity is appended to the current space, opened for write in this
        /// transaction, and registered with AddNewlyCreatedDBObject, so the transaction commits or
        /// discards it.
        /// </summary>
        private static ObjectId AddEntity(Transaction tr, ObjectId layerId, Entity ent)
        {
            var db = Application.DocumentManager.MdiActiveDocument.Database;
            ent.SetDatabaseDefaults();
            ent.SetLayerId(layerId, true);
            var space = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
            var id = space.AppendEntity(ent);
            tr.AddNewlyCreatedDBObject(ent, true);
            return id;
        }
    }
}
