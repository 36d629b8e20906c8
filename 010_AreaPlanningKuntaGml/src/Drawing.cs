using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

namespace AreaPlanningKuntaGml
{
    /// <summary>
    /// The drawing helpers of the exports and imports: command line messages, layers, marking
    /// positions, highlighted areas, groups, questions and the view.
    /// </summary>
    internal static class Drawing
    {
        private static readonly HashSet<ObjectId> highlightedIds = new HashSet<ObjectId>();

        private static Document ActiveDocument => Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

        /// <summary>
        /// The leading newline makes every message start on its own command line row.
        /// </summary>
        internal static void WriteLine(string format, params object[] values)
        {
            ActiveDocument?.Editor.WriteMessage("\n" + format, values);
        }

        internal static void WriteLine(string text)
        {
            ActiveDocument?.Editor.WriteMessage("\n" + text);
        }

        /// <summary>The layer of the name, made with the colour when the drawing lacks it.</summary>
        internal static ObjectId CreateLayer(Transaction tr, string layerName, short colorIndex = 7)
        {
            var layers = (LayerTable)tr.GetObject(ActiveDocument.Database.LayerTableId, OpenMode.ForRead);
            if (layers.Has(layerName))
                return layers[layerName];
            var layer = new LayerTableRecord { Name = layerName, Color = Autodesk.AutoCAD.Colors.Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByAci, colorIndex) };
            layers.UpgradeOpen();
            var id = layers.Add(layer);
            tr.AddNewlyCreatedDBObject(layer, true);
            return id;
        }

        /// <summary>
        /// Where a marking text of the object goes, and the height of its texts: inside an area, at
        /// the middle of a line, at a symbol's or a text's point. Null for no object.
        /// </summary>
        internal static Tuple<Point2d, double> GetMarkingPosition(Transaction tr, ObjectId objId)
        {
            if (objId.IsNull || !objId.IsValid)
                return null;
            var ent = tr.GetObject(objId, OpenMode.ForRead, false, true) as Entity;
            Point2d? position = null;
            double height = 2.5;
            if (ent is MPolygon mPolygon && mPolygon.NumMPolygonLoops > 0)
            {
                var loop = mPolygon.GetMPolygonLoopAt(0).Cast<BulgeVertex>().Select(v => v.Vertex).ToList();
                position = Transformer.GetAreaPoint(new List<GeometryCurve> { new GeometryCurve(loop, false) }, true);
            }
            else if (ent is Polyline pline && pline.Closed)
            {
                var points = Enumerable.Range(0, pline.NumberOfVertices).Select(i => pline.GetPoint2dAt(i)).ToList();
                position = Transformer.GetAreaPoint(new List<GeometryCurve> { new GeometryCurve(points, false) }, true);
            }
            else if (ent is Curve curve)
            {
                var mid = curve.GetPointAtDist(curve.GetDistanceAtParameter(curve.EndParam) / 2);
                position = new Point2d(mid.X, mid.Y);
            }
            else if (ent is DBText text)
            {
                position = new Point2d(text.Position.X, text.Position.Y);
                height = text.Height;
            }
            else if (ent is BlockReference block)
                position = new Point2d(block.Position.X, block.Position.Y);
            else if (ent is DBPoint point)
                position = new Point2d(point.Position.X, point.Position.Y);
            else if (ent?.Bounds != null)
            {
                var bounds = ent.Bounds.Value;
                position = new Point2d((bounds.MinPoint.X + bounds.MaxPoint.X) / 2, (bounds.MinPoint.Y + bounds.MaxPoint.Y) / 2);
            }
            return position.HasValue ? Tuple.Create(position.Value, height) : null;
        }

        /// <summary>Highlights the object; UnHighlightAreas takes every highlight away again.</summary>
        internal static void Highlight(Transaction tr, ObjectId objId)
        {
            if (objId.IsNull || !objId.IsValid)
                return;
            (tr.GetObject(objId, OpenMode.ForRead, false, true) as Entity)?.Highlight();
            highlightedIds.Add(objId);
        }

        internal static void UnHighlightAreas(Transaction tr)
        {
            foreach (var id in highlightedIds.Where(id => id.IsValid && !id.IsErased))
                (tr.GetObject(id, OpenMode.ForRead, false, true) as Entity)?.Unhighlight();
            highlightedIds.Clear();
        }

        /// <summary>The drawing's groups by name, each with its objects in the group's order.</summary>
        internal static Dictionary<string, ObjectId[]> CollectGroups(Transaction tr)
        {
            var groups = new Dictionary<string, ObjectId[]>();
            var groupDictionary = (DBDictionary)tr.GetObject(ActiveDocument.Database.GroupDictionaryId, OpenMode.ForRead);
            foreach (DBDictionaryEntry entry in groupDictionary)
            {
                if (tr.GetObject(entry.Value, OpenMode.ForRead) is Group group)
                    groups[entry.Key] = group.GetAllEntityIds();
            }
            return groups;
        }

        internal enum ConfirmationStatus { Yes, No, Cancel };

        /// <summary>"k" or Enter is yes, "e" no; a cancelled question is Cancel.</summary>
        internal static ConfirmationStatus AskForConfirmation(string prompt)
        {
            var doc = ActiveDocument;
            if (doc == null)
                return ConfirmationStatus.Cancel;
            var result = doc.Editor.GetString(new PromptStringOptions(prompt) { AllowSpaces = false });
            if (result.Status != PromptStatus.OK)
                return ConfirmationStatus.Cancel;
            return result.StringResult.ToUpper().StartsWith("E") ? ConfirmationStatus.No : ConfirmationStatus.Yes;
        }

        /// <summary>Shows the extents with a margin of the given percent of their size around them.</summary>
        internal static void ZoomTo(Extents3d extents, double marginPercent)
        {
            var ed = ActiveDocument?.Editor;
            if (ed == null)
                return;
            double scale = 1 + 2 * marginPercent / 100;
            var view = ed.GetCurrentView();
            view.CenterPoint = new Point2d((extents.MinPoint.X + extents.MaxPoint.X) / 2, (extents.MinPoint.Y + extents.MaxPoint.Y) / 2);
            view.Width = Math.Max(extents.MaxPoint.X - extents.MinPoint.X, 1) * scale;
            view.Height = Math.Max(extents.MaxPoint.Y - extents.MinPoint.Y, 1) * scale;
            ed.SetCurrentView(view);
        }

        /// <summary>The extents of the object, or null for no object or one without extents.</summary>
        internal static Extents3d? GetEntityExtents(Transaction tr, ObjectId objId)
        {
            if (objId.IsNull || !objId.IsValid)
                return null;
            return (tr.GetObject(objId, OpenMode.ForRead, false, true) as Entity)?.Bounds;
        }
    }
}
