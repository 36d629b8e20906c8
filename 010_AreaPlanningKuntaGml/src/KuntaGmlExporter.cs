/*
 * Writes the selected plan objects into a KuntaGML file once the coordinate systems and the plan
 * are ready. Each valid selected boundary, text, symbol, line, guide line and border becomes one
 * feature. Its geometry type comes from the plan entity, and its marking code is written under the
 * mapping section's name or under the default marking element. Temporary objects are deleted and
 * the file is written only after the transaction commits.
 */
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace AreaPlanningKuntaGml
{
    /// <summary>
    /// Writes the plan's objects into a KuntaGML file, a feature each: areas, lines and points
    /// with their marking code (mapped by the KuntaGML mapping file), marking text and regulation.
    /// </summary>
    public class KuntaGmlExporter : Exporter
    {
        /// <summary>
        /// The importer uses these same names for its mapping file and default input, so an
        /// exported file reads back through the same mapping.
        /// </summary>
        internal static string MappingFileName { get; set; } = "KuntaGmlVastaavuudet.xml";
        internal static string FileName { get; set; } = "KuntaGmlExport.xml";

        /// <summary>The element that holds a feature's marking code, when the mapping has no section for the code.</summary>
        internal static string MarkingNodeName { get; } = "kaavamerkintakoodi";

        public KuntaGmlExporter(bool isGeneralPlan) : base(MappingFileName, isGeneralPlan) { }

        public bool Export(bool isAutomatic)
        {
            if (!Transformer.InitCoordinateSystems() || !GetPlan(isAutomatic))
                return false;

            var file = new KuntaGmlFile();
            file.Create(_isGeneralPlan, Transformer.FileHorizontalEPSGCode.ToString());
            var objects = Plan.PlanObjects;
            // Boundaries come first and are kept as a list, because the loop asks of each object
            // whether it is one of them.
            var boundaries = objects.Selected3DBoundaries.Concat(objects.SelectedBoundaries).ToList();
            var others = objects.SelectedUsageTexts.Concat(objects.SelectedTexts).Concat(objects.SelectedSymbols)
                .Concat(objects.SelectedLines).Concat(objects.SelectedGuideLines).Concat(objects.SelectedBorders);
            int count = 0;
            using (Transaction tr = Application.DocumentManager.MdiActiveDocument.TransactionManager.StartTransaction())
            {
                foreach (var objId in boundaries.Concat(others))
                {
                    var ent = tr.GetObject(objId, OpenMode.ForRead, false, true) as Entity;
                    var planEntity = new PlanEntity(tr, ent, Plan, boundaries.Contains(objId));
                    if (!planEntity.IsValid)
                        continue;
                    // Closed or area objects become polygons, other polylines become lines, and
                    // everything else becomes a point.
                    var geometryType = planEntity.IsPolygonBoundary || planEntity.Is3DArea || planEntity.IsClosedPolyline ? GmlDocument.GeometryType.Polygon
                        : planEntity.IsPolyline ? GmlDocument.GeometryType.Line : GmlDocument.GeometryType.Point;
                    var featureName = geometryType == GmlDocument.GeometryType.Polygon ? KuntaGmlDocument.YleiskaavaAlueName
                        : geometryType == GmlDocument.GeometryType.Line ? "YleiskaavaViiva" : "YleiskaavaPiste";
                    // A mapped code writes its mapped value under its section's name; an unmapped
                    // one writes the code itself under the marking code element, where Importer
                    // looks for it.
                    var marking = _mapping.FindValue(planEntity.Code, out var section) ?? planEntity.Code;
                    file.AddFeatureMember(featureName, geometryType, ent, section?.Name ?? MarkingNodeName, marking,
                        planEntity.MarkingText, planEntity.Description);
                    count++;
                }
                tr.Commit();
            }
            Plan.PlanObjects.DeleteTemporaryObjects();
            Directory.CreateDirectory(Transformer.ExportDirectory);
            if (!file.Write(Path.Combine(Transformer.ExportDirectory, FileName)))
                return false;
            Drawing.WriteLine("Kirjoitettiin " + count + " kohdetta.");
            return true;
        }
    }
}
