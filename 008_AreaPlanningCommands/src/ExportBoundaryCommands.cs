/*
 * Two pairs of AutoCAD commands, one Ap and one Gp doing the same work, create and erase temporary
 * MPolygon areas built from closed border polylines in model space. Generate matches each
 * polyline's layer against the border pattern and reads the area type from its three-digit suffix.
 * It skips plan borders and types without an XData number, creates the target layer when it is
 * missing, copies the border's XData plus its handle onto the new polygon, and records the
 * polygon's id. Erase removes only the polygons whose ids are held in that list.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using AreaPlanningDatabase;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;

[assembly: CommandClass(typeof(AreaPlanningCommands.ExportBoundaryCommands))]

namespace AreaPlanningCommands {
    /// <summary>
    /// The area boundaries of a national-schema export: before it, a polygon on K00298T__BP_n
    /// (n the area type's XData number) for each closed area border K0####T__BL### of the drawing,
    /// the border as its centroid (XData centroidHandle) and its ids, as the exporter reads areas; after it,
    /// the polygons erased again.
    /// </summary>
    public class ExportBoundaryCommands {
        /// <summary>
        /// Ids are added by each generate run and kept until the next erase. Running generate twice
        /// without erasing adds a second set of polygons for the same borders.
        /// </summary>
        List<ObjectId> generated = new List<ObjectId>();

        [CommandMethod("MILEREXApGenerateNationalSchemaExport")]
        public void ApGenerateNationalSchemaExport() {
            GenerateExportBoundaries();
        }

        [CommandMethod("MILEREXGpGenerateNationalSchemaExport")]
        public void GpGenerateNationalSchemaExport() {
            GenerateExportBoundaries();
        }

        [CommandMethod("MILEREXApEraseExportBoundaries")]
        public void ApEraseExportBoundaries() {
            EraseExportBoundaries();
        }

        [CommandMethod("MILEREXGpEraseExportBoundaries")]
        public void GpEraseExportBoundaries() {
            EraseExportBoundaries();
        }

        void GenerateExportBoundaries() {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (doc == null)
                return;
            Database db = doc.Database;
            // Group 1 is the three-digit area type number, so K00123T__BL005 gives 5; case is
            // ignored.
            Regex borderLayer = new Regex(@"^K0\d{4}T__BL(\d{3})$", RegexOptions.IgnoreCase);
            using (Transaction tr = db.TransactionManager.StartTransaction()) {
                BlockTableRecord space = (BlockTableRecord)tr.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(db), OpenMode.ForWrite);
                LayerTable layers = (LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForRead);
                foreach (ObjectId id in space) {
                    Polyline border = tr.GetObject(id, OpenMode.ForRead) as Polyline;
                    Match match = border == null ? null : borderLayer.Match(border.Layer);
                    // Open polylines, and those with fewer than three vertices, are skipped.
                    if (match == null || !match.Success || !border.Closed || border.NumberOfVertices < 3)
                        continue;
                    // The cast accepts any number; the check below drops plan areas and types
                    // without an XData number.
                    PlanDatabase.AreaType areaType = (PlanDatabase.AreaType)int.Parse(match.Groups[1].Value);
                    // The plan's own border is the plan area, not an area of it.
                    if (areaType == PlanDatabase.AreaType.PlanArea || areaType == PlanDatabase.AreaType.GeneralPlanArea
                        || !PlanDatabase.AreaTypeXDataMapping.ContainsKey(areaType))
                        continue;
                    string layer = "K00298T__BP_" + PlanDatabase.AreaTypeXDataMapping[areaType];
                    if (!layers.Has(layer)) {
                        // The layer table is opened for write only when a layer has to be added.
                        layers.UpgradeOpen();
                        LayerTableRecord record = new LayerTableRecord { Name = layer };
                        layers.Add(record);
                        tr.AddNewlyCreatedDBObject(record, true);
                    }
                    MPolygon area = new MPolygon();
                    area.AppendLoopFromBoundary(border, false, 0.0001);
                    area.Layer = layer;
                    space.AppendEntity(area);
                    tr.AddNewlyCreatedDBObject(area, true);
                    // The border's ids from earlier exports go with it, so the area keeps them.
                    Dictionary<string, string> values = DwgSelection.GetXData(border);
                    // The handle overwrites any centroidHandle the border's own XData already
                    // held.
                    values["centroidHandle"] = border.Handle.ToString();
                    DwgSelection.SetXData(tr, values, area);
                    generated.Add(area.ObjectId);
                }
                // Nothing reaches the drawing unless the commit is reached.
                tr.Commit();
            }
        }

        void EraseExportBoundaries() {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (doc == null)
                return;
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction()) {
                foreach (ObjectId id in generated)
                    if (id.IsValid && !id.IsErased)
                        tr.GetObject(id, OpenMode.ForWrite).Erase();
                tr.Commit();
            }
            // The list is cleared after the commit, so the next generate starts from an empty
            // list.
            generated.Clear();
        }
    }
}
