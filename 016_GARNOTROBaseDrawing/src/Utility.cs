using System.Collections.Generic;
using System.IO;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using GARNOTRO.Base.Drawing.AutocadSpecific;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using AcadPoint = Autodesk.AutoCAD.Geometry.Point3d;

namespace GARNOTRO.Base.Drawing
{
    /// <summary>
    /// Asks the user, reads and changes the CAD host's active drawing.
    /// </summary>
    public class Utility
    {
        private static Autodesk.AutoCAD.ApplicationServices.Document Doc { get { return AcadApp.DocumentManager.MdiActiveDocument; } }

        /// <summary>
        /// The objects the user selects (all of the drawing's, without asking, when all is set)
        /// that pass the filter; empty on cancel.
        /// </summary>
        public List<ObjectId> GetFilterSelectionSet(SelectionFilter filter, bool all, string prompt)
        {
            var values = new List<TypedValue>();
            AddAlternatives(values, DxfCode.LayerName, filter.Layers);
            AddAlternatives(values, DxfCode.ExtendedDataRegAppName, filter.XdataAppNames);
            var acadFilter = new Autodesk.AutoCAD.EditorInput.SelectionFilter(values.ToArray());
            PromptSelectionResult res;
            if (all)
                res = Doc.Editor.SelectAll(acadFilter);
            else
            {
                var opts = new PromptSelectionOptions();
                opts.MessageForAdding = prompt;
                res = Doc.Editor.GetSelection(opts, acadFilter);
            }
            var ids = new List<ObjectId>();
            if (res.Status == PromptStatus.OK && res.Value != null)
                foreach (var id in res.Value.GetObjectIds())
                    ids.Add(new AutocadObjectId(id));
            return ids;
        }

        private static void AddAlternatives(List<TypedValue> values, DxfCode code, List<string> alternatives)
        {
            if (alternatives.Count == 0)
                return;
            values.Add(new TypedValue((int)DxfCode.Operator, "<OR"));
            foreach (string a in alternatives)
                values.Add(new TypedValue((int)code, a));
            values.Add(new TypedValue((int)DxfCode.Operator, "OR>"));
        }

        /// <summary>
        /// The named values of the object's extended data of the application, written as groups
        /// "{" name value "}".
        /// </summary>
        public List<Xdata> GetXdataByAppName(string appName, ObjectId id)
        {
            var result = new List<Xdata>();
            using (Transaction tr = Doc.Database.TransactionManager.StartTransaction())
            {
                ResultBuffer rb = tr.GetObject(((AutocadObjectId)id).AcadObjId, OpenMode.ForRead).GetXDataForApplication(appName);
                if (rb != null)
                {
                    TypedValue[] values = rb.AsArray();
                    for (int i = 1; i + 1 < values.Length; i++)
                        if (values[i].TypeCode == (int)DxfCode.ExtendedDataAsciiString && values[i - 1].TypeCode == (int)DxfCode.ExtendedDataControlString)
                            result.Add(new Xdata(appName, values[i].Value.ToString(), (Xdata.Types)values[i + 1].TypeCode, values[i + 1].Value.ToString()));
                }
                tr.Commit();
            }
            return result;
        }

        /// <summary>
        /// The layer and linetype the entity is drawn with.
        /// </summary>
        public RenderSettings GetRenderSettings(ObjectId id)
        {
            using (Transaction tr = Doc.Database.TransactionManager.StartTransaction())
            {
                var ent = (Autodesk.AutoCAD.DatabaseServices.Entity)tr.GetObject(((AutocadObjectId)id).AcadObjId, OpenMode.ForRead);
                var rs = new RenderSettings(ent.Layer);
                if (ent.Linetype != "ByLayer")
                    rs.LineType = new LineType(ent.Linetype);
                rs.LineTypeScale = ent.LinetypeScale;
                tr.Commit();
                return rs;
            }
        }

        public void EraseEntity(ObjectId id)
        {
            using (Transaction tr = Doc.Database.TransactionManager.StartTransaction())
            {
                DBObject obj = tr.GetObject(((AutocadObjectId)id).AcadObjId, OpenMode.ForWrite, true);
                if (!obj.IsErased)
                    obj.Erase();
                tr.Commit();
            }
        }

        /// <summary>
        /// Erases everything on the layer.
        /// </summary>
        public void EraseFromLayer(string layer)
        {
            var filter = new SelectionFilter();
            filter.Layers.Add(layer);
            foreach (ObjectId id in GetFilterSelectionSet(filter, true, ""))
                EraseEntity(id);
        }

        public void Redraw()
        {
            Doc.Editor.Regen();
        }

        /// <summary>
        /// Shows the rectangle of the two corners.
        /// </summary>
        public void ZoomWindow(VidLibNet.Point3d p1, VidLibNet.Point3d p2)
        {
            ViewTableRecord view = Doc.Editor.GetCurrentView();
            view.CenterPoint = new Autodesk.AutoCAD.Geometry.Point2d((p1.X + p2.X) / 2, (p1.Y + p2.Y) / 2);
            view.Width = System.Math.Abs(p2.X - p1.X);
            view.Height = System.Math.Abs(p2.Y - p1.Y);
            Doc.Editor.SetCurrentView(view);
        }

        public void Write(string text)
        {
            Doc.Editor.WriteMessage(text);
        }

        public VidLibNet.Geometry GetObjectFromId(ObjectId id, PolyLineConvPreference preference)
        {
            return GetObjectFromId(id);
        }

        /// <summary>
        /// The entity as geometry: a point, a line, a polyline as a PolyArc (a closed one ends at
        /// its first vertex); null for others.
        /// </summary>
        public VidLibNet.Geometry GetObjectFromId(ObjectId id)
        {
            using (Transaction tr = Doc.Database.TransactionManager.StartTransaction())
            {
                DBObject obj = tr.GetObject(((AutocadObjectId)id).AcadObjId, OpenMode.ForRead);
                VidLibNet.Geometry g = null;
                if (obj is Polyline pl)
                {
                    var points = new VidLibNet.Point3d[pl.NumberOfVertices];
                    var bulges = new double[pl.NumberOfVertices];
                    for (int i = 0; i < points.Length; i++)
                    {
                        points[i] = Point(pl.GetPoint3dAt(i));
                        bulges[i] = pl.GetBulgeAt(i);
                    }
                    g = new VidLibNet.PolyArc(points, bulges, pl.Closed);
                }
                else if (obj is Line l)
                    g = new VidLibNet.Line(Point(l.StartPoint), Point(l.EndPoint));
                else if (obj is DBPoint p)
                    g = Point(p.Position);
                tr.Commit();
                return g;
            }
        }

        private static VidLibNet.Point3d Point(AcadPoint p)
        {
            return new VidLibNet.Point3d(p.X, p.Y, p.Z);
        }

        /// <summary>
        /// The polyline the user picks, as a PolyArc; rs becomes the settings it is drawn with.
        /// Null when nothing, or no polyline, is picked.
        /// </summary>
        public VidLibNet.PolyArc GetPolyArc(ref RenderSettings rs, string prompt)
        {
            PromptEntityResult per = Doc.Editor.GetEntity(prompt);
            if (per.Status != PromptStatus.OK)
                return null;
            var id = new AutocadObjectId(per.ObjectId);
            var pa = GetObjectFromId(id) as VidLibNet.PolyArc;
            if (pa != null)
                rs = GetRenderSettings(id);
            return pa;
        }

        /// <summary>
        /// Inserts the drawing of the file (path separators '\' or '/') as a block of its name,
        /// defined from the file the first time, at the point, scaled and turned (radians), on the
        /// layer; the block's attributes take the given values by tag. Null when the file is not
        /// there.
        /// </summary>
        public ObjectId InsertBlock(VidLibNet.Point3d pt, string dwgPath, double xScale, double yScale, double rotation, string layer, Attributes attributes)
        {
            if (!File.Exists(dwgPath.Replace('\\', Path.DirectorySeparatorChar)))
                return null;
            var block = new Entity.Block(pt, dwgPath, xScale, yScale, rotation);
            block.Attributes = attributes ?? new Attributes();
            return new Renderer().Draw(block, new RenderSettings(layer));
        }
    }
}
