/*
 * Wraps AutoCAD editor prompts, layer creation, entity insertion, selection and erasing for the
 * active document behind small instance and static helpers. Database writes go through
 * TransactionHelper, whose single static transaction is shared: the first helper opened starts it,
 * nested helpers reuse it, and only the outermost one commits it on dispose. Point prompts flatten
 * picked points to Z = 0 and report either a pick or a keyword through ref parameters. Selections
 * are built from the local SelectionFilter class, turned into a DXF filter list and then either
 * taken silently or prompted for. Two small disposables hide a WPF or WinForms window for the span
 * of a using block.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Soundigit
{
    internal class AcadLib1 {
        public AcadLib1() { }
        public void WriteMessage(string story) {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            ed.WriteMessage(story);
        }
        /// <summary>
        /// Cancel or any status other than OK and None returns a default Point3d (the origin),
        /// while an empty reply (None, when the options allow it) returns defaultPoint.
        /// </summary>
        public Point3d GetPoint(PromptPointOptions ptopts, Point3d defaultPoint) {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            PromptPointOptions opts = ptopts;
            PromptPointResult res = doc.Editor.GetPoint(opts);
            if (res.Status == PromptStatus.OK) {
                return new Point3d(res.Value.X, res.Value.Y, 0);
            }
            else if (res.Status == PromptStatus.None) {
                return defaultPoint;
            }
            else {
                return new Point3d();
            }
        }
        /// <summary>
        /// Follows GetPoint's pattern: OK gives the typed text, None gives defaultStr, and any
        /// other status yields an empty string.
        /// </summary>
        public string GetString(PromptStringOptions options, string defaultStr) {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            PromptResult res = doc.Editor.GetString(options);
            if (res.Status == PromptStatus.OK) {
                return res.StringResult;
            }
            else if (res.Status == PromptStatus.None) {
                return defaultStr;
            }
            else {
                return "";
            }
        }
        /// <summary>
        /// Each character of keywords becomes its own keyword, so "ABQ" gives keywords A, B and Q,
        /// appended to the prompt text. An empty string adds none; keywords must not be null, since
        /// Length is read directly. The base point, when given, anchors the rubber-band line drawn
        /// while picking.
        /// </summary>
        public PromptPointOptions doPromptPointOptions(string message, string keywords, bool allowNone, Point3d? basePoint, bool useDashedLine) {
            PromptPointOptions ppo = new PromptPointOptions(message);
            ppo.AllowNone = allowNone;
            if (keywords.Length > 0) {
                for (int n = 0; n < keywords.Length; n++) {
                    ppo.Keywords.Add(keywords.Substring(n, 1));
                }
                ppo.AppendKeywordsToMessage = true;
            }
            else {
                ppo.AppendKeywordsToMessage = false;
            }
            ppo.UseBasePoint = basePoint.HasValue;
            if (basePoint.HasValue) {
                ppo.BasePoint = basePoint.Value;
            }
            ppo.UseDashedLine = useDashedLine;
            return ppo;
        }
        public void Regen() {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            doc.Editor.Regen();
        }
        public void Redraw() {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            doc.Editor.UpdateScreen();
        }
        /// <summary>
        /// Builds a prompt whose text gets an extra parenthetical only for the first depth, with
        /// its wording chosen by startDepthOnRightSide, then asks for a point with a dashed line
        /// from previousPt. Empty input is not allowed, and the result is PickPoint's.
        /// </summary>
        public bool PickDepthPoint(string optionsPrompt, string keywords, bool isFirstDepth, Point3d previousPt, ref Point3d pt, ref string key, bool startDepthOnRightSide = false) {
            string message = "\nOsoita seuraavan syvyyden vastuspiste";
            if (isFirstDepth) {
                message += " (alkukairaussyyys putken " + (startDepthOnRightSide ? "oikealta puolelta" : "sisältä") + ")";
            }
            message += ", " + optionsPrompt + " : ";
            PromptPointOptions opts = doPromptPointOptions(message, keywords, false, previousPt, true);
            return PickPoint(opts, ref pt, ref key);
        }
        /// <summary>
        /// On a pick, pt gets the point with Z forced to 0 and key becomes "P"; on a keyword, key
        /// gets the upper-cased keyword and pt is left as it was. Both return true. Any other
        /// status returns false and leaves pt and key untouched.
        /// </summary>
        public bool PickPoint(PromptPointOptions opts, ref Point3d pt, ref string key) {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            PromptPointResult ppr = doc.Editor.GetPoint(opts);
            if (ppr.Status == PromptStatus.OK) {
                pt = new Point3d(ppr.Value.X, ppr.Value.Y, 0);
                key = "P";
                return true;
            }
            else if (ppr.Status == PromptStatus.Keyword) {
                key = ppr.StringResult.ToUpper();
                return true;
            }
            return false;
        }
        /// <summary>
        /// An existing layer is returned by name without changing its colour, linetype or
        /// lineweight. A new layer gets ACI colour c, a lineweight only when one above zero is
        /// given, and a linetype looked up in the drawing or loaded from acadiso.lin.
        /// </summary>
        public string MakeLayer(string layer, short c, string linetype, double lineweight) {
            using (TransactionHelper th = new TransactionHelper()) {
                Document doc = Application.DocumentManager.MdiActiveDocument;
                LayerTable lt = th.CurTransaction.GetObject(doc.Database.LayerTableId, OpenMode.ForRead) as LayerTable;
                if (lt.Has(layer)) {
                    return layer;
                }
                lt.UpgradeOpen();
                LayerTableRecord ltr = new LayerTableRecord();
                ltr.Name = layer;
                ltr.Color = Color.FromColorIndex(ColorMethod.ByAci, c);
                if (lineweight > 0) {
                    ltr.LineWeight = (LineWeight)lineweight;
                }
                // An empty linetype name falls back to CONTINUOUS; if lookup and loading both
                // fail, the new layer keeps its default linetype.
                if (linetype == "") {
                    linetype = "CONTINUOUS";
                }
                ObjectId linetypeId = new ObjectId();
                if (LoadLineType(linetype, "acadiso.lin", th.CurTransaction, ref linetypeId)) {
                    ltr.LinetypeObjectId = linetypeId;
                }
                lt.Add(ltr);
                th.CurTransaction.AddNewlyCreatedDBObject(ltr, true);
                return layer;
            }
        }
        /// <summary>
        /// Runs inside the caller's transaction and does nothing if the layer already exists, so
        /// the given colour only applies to layers created here.
        /// </summary>
        internal static void CreateLayer(string layer, Color c, Transaction tr) {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            LayerTable lt = tr.GetObject(doc.Database.LayerTableId, OpenMode.ForRead) as LayerTable;
            if (lt.Has(layer)) {
                return;
            }
            lt.UpgradeOpen();
            LayerTableRecord ltr = new LayerTableRecord();
            ltr.Name = layer;
            ltr.Color = c;
            lt.Add(ltr);
            tr.AddNewlyCreatedDBObject(ltr, true);
        }
        /// <summary>
        /// Returns true with ltOId set when the linetype is already in the table or becomes present
        /// after loading it from filename. Any exception is caught and reported as false, leaving
        /// ltOId unchanged.
        /// </summary>
        internal static bool LoadLineType(string linetype, string filename, Transaction tr, ref ObjectId ltOId) {
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            Database curDb = HostApplicationServices.WorkingDatabase;
            try {
                LinetypeTable ltTbl = (LinetypeTable)tr.GetObject(curDb.LinetypeTableId, OpenMode.ForRead);
                if (ltTbl.Has(linetype)) {
                    ltOId = ltTbl[linetype];
                    return true;
                }
                HostApplicationServices.WorkingDatabase.LoadLineTypeFile(linetype, filename);
                // The table is checked again after loading because LoadLineTypeFile adds the
                // record to the database rather than returning its id.
                if (ltTbl.Has(linetype)) {
                    ltOId = ltTbl[linetype];
                }
                return ltTbl.Has(linetype);
            }
            catch {
                return false;
            }
        }
        /// <summary>
        /// A negative c means the layer, when created here, gets ACI colour 7 and the entity's own
        /// colour is left as it was. Otherwise c is used for both. The entity is appended to model
        /// space in the shared transaction, and its new ObjectId is returned.
        /// </summary>
        public ObjectId AddEntityToDb(Entity ent, string layer, short c) {
            using (TransactionHelper th = new TransactionHelper()) {
                Document doc = Application.DocumentManager.MdiActiveDocument;
                short col = 7;
                if (c >= 0) {
                    col = c;
                }
                CreateLayer(layer, Color.FromColorIndex(ColorMethod.ByAci, col), th.CurTransaction);
                BlockTable bt = th.CurTransaction.GetObject(doc.Database.BlockTableId, OpenMode.ForRead, false) as BlockTable;
                BlockTableRecord btr = th.CurTransaction.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite, false) as BlockTableRecord;
                ent.Layer = layer;
                if (c >= 0) {
                    ent.Color = Color.FromColorIndex(ColorMethod.ByAci, c);
                }
                btr.AppendEntity(ent);
                th.CurTransaction.AddNewlyCreatedDBObject(ent, true);
                return ent.ObjectId;
            }
        }
        /// <summary>
        /// Same as AddEntityToDb, except that no layer is created, so the caller must make sure the
        /// layer already exists.
        /// </summary>
        public ObjectId AddEntityToDbLEX(Entity ent, string layer, short c) {
            using (TransactionHelper th = new TransactionHelper()) {
                Document doc = Application.DocumentManager.MdiActiveDocument;
                BlockTable bt = th.CurTransaction.GetObject(doc.Database.BlockTableId, OpenMode.ForRead, false) as BlockTable;
                BlockTableRecord btr = th.CurTransaction.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite, false) as BlockTableRecord;
                ent.Layer = layer;
                if (c >= 0) {
                    ent.Color = Color.FromColorIndex(ColorMethod.ByAci, c);
                }
                btr.AppendEntity(ent);
                th.CurTransaction.AddNewlyCreatedDBObject(ent, true);
                return ent.ObjectId;
            }
        }
        /// <summary>
        /// Any exception while opening or erasing the object is swallowed and reported as false.
        /// </summary>
        public bool EraseEntity(ObjectId id) {
            try {
                using (TransactionHelper th = new TransactionHelper()) {
                    th.CurTransaction.GetObject(id, OpenMode.ForWrite).Erase();
                    return true;
                }
            }
            catch { }
            return false;
        }
        /// <summary>
        /// Builds up to three OR groups (layers, xdata application names, entity types), which
        /// AutoCAD combines with AND at the top level. For example, Layers {A, B} with Types
        /// LINE|TEXT yields &lt;OR, layer A, layer B, OR&gt;, &lt;OR, LINE, TEXT, OR&gt;. A group
        /// whose list is empty is left out, so Type.ALL places no limit on entity type.
        /// </summary>
        public List<ObjectId> GetFilterSelectionSet(SelectionFilter filter, bool silent, string prompt) {
            List<TypedValue> tvs = new List<TypedValue>();
            List<ObjectId> oids = new List<ObjectId>();
            if (filter.Layers.Count > 0) {
                tvs.Add(new TypedValue((int)DxfCode.Operator, "<OR"));
                foreach (string l in filter.Layers) {
                    tvs.Add(new TypedValue((int)DxfCode.LayerName, l));
                }
                tvs.Add(new TypedValue((int)DxfCode.Operator, "OR>"));
            }
            if (filter.XdataAppNames.Count > 0) {
                tvs.Add(new TypedValue((int)DxfCode.Operator, "<OR"));
                foreach (string a in filter.XdataAppNames) {
                    tvs.Add(new TypedValue((int)DxfCode.ExtendedDataRegAppName, a));
                }
                tvs.Add(new TypedValue((int)DxfCode.Operator, "OR>"));
            }
            List<string> l2 = new List<string>();
            if ((filter.Types & SelectionFilter.Type.LINE) == SelectionFilter.Type.LINE) {
                l2.Add("LINE");
            }
            if ((filter.Types & SelectionFilter.Type.POINT) == SelectionFilter.Type.POINT) {
                l2.Add("POINT");
            }
            if ((filter.Types & SelectionFilter.Type.POLYLINE) == SelectionFilter.Type.POLYLINE) {
                l2.Add("POLYLINE");
            }
            if ((filter.Types & SelectionFilter.Type.TEXT) == SelectionFilter.Type.TEXT) {
                l2.Add("TEXT");
            }
            if (l2.Count > 0) {
                tvs.Add(new TypedValue((int)DxfCode.Operator, "<OR"));
                foreach (string type in l2) {
                    tvs.Add(new TypedValue((int)DxfCode.Start, type));
                }
                tvs.Add(new TypedValue((int)DxfCode.Operator, "OR>"));
            }
            Autodesk.AutoCAD.EditorInput.SelectionFilter f = new Autodesk.AutoCAD.EditorInput.SelectionFilter(tvs.ToArray());
            PromptSelectionResult res = null;
            // Silent mode selects matching entities from the whole drawing without asking;
            // otherwise the user picks, under prompt when one is given.
            if (silent) {
                res = Application.DocumentManager.MdiActiveDocument.Editor.SelectAll(f);
            }
            else {
                PromptSelectionOptions opts = new PromptSelectionOptions();
                if (prompt != null) {
                    opts.MessageForAdding = prompt;
                }
                res = Application.DocumentManager.MdiActiveDocument.Editor.GetSelection(opts, f);
            }
            // A cancelled, failed or empty selection returns an empty list rather than null.
            if (res.Status != PromptStatus.OK) {
                return oids;
            }
            SelectionSet selectedSet = res.Value;
            if (selectedSet == null) {
                return oids;
            }
            foreach (ObjectId oid in selectedSet.GetObjectIds()) {
                oids.Add(oid);
            }
            return oids;
        }
        /// <summary>
        /// Selects everything on the given layers silently and erases each entity, each through its
        /// own TransactionHelper. That means a separate transaction per entity unless an outer
        /// helper is already open.
        /// </summary>
        public void EraseFromLayers(System.Collections.ArrayList layers) {
            SelectionFilter sf = new SelectionFilter();
            sf.Layers.AddRange(layers);
            List<ObjectId> oids = GetFilterSelectionSet(sf, true, "");
            foreach (ObjectId oid in oids) {
                EraseEntity(oid);
            }
        }
        public void EraseFromLayer(string layer) {
            SelectionFilter sf = new SelectionFilter();
            sf.Layers.Add(layer);
            List<ObjectId> oids = GetFilterSelectionSet(sf, true, "");
            foreach (ObjectId oid in oids) {
                EraseEntity(oid);
            }
        }
    }
    /// <summary>
    /// Opening helpers in nested using blocks makes them share one transaction. Only the helper
    /// that started it commits, disposes and clears the static field, so the next outermost helper
    /// starts a fresh one. Helpers must be disposed in reverse order of creation.
    /// </summary>
    internal class TransactionHelper : IDisposable {
        private bool existingTr;
        private static Transaction tr;
        public TransactionHelper() {
            if (tr == null) {
                tr = Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction();
            }
            else {
                // Marks this helper as nested so its Dispose leaves the shared transaction open
                // for the outer helper.
                this.existingTr = true;
            }
        }
        public Transaction CurTransaction {
            get { return tr; }
        }
        public void Dispose() {
            if (this.existingTr) {
                return;
            }
            tr.Commit();
            tr.Dispose();
            tr = null;
        }
    }
    /// <summary>
    /// The layer and xdata lists start empty and Types starts as ALL, so a new filter adds no
    /// condition until the caller fills it.
    /// </summary>
    public class SelectionFilter {
        private System.Collections.ArrayList layers;
        private System.Collections.ArrayList xdata;
        private Type types;
        public SelectionFilter() {
            layers = new System.Collections.ArrayList();
            xdata = new System.Collections.ArrayList();
            types = Type.ALL;
        }
        public System.Collections.ArrayList Layers {
            get { return layers; }
        }
        public System.Collections.ArrayList XdataAppNames {
            get { return xdata; }
        }
        public Type Types {
            get { return types; }
            set { types = value; }
        }
        /// <summary>
        /// Flags are combined with |, and ALL is zero, so it sets no bit and a type test against it
        /// never adds a type.
        /// </summary>
        [Flags]
        public enum Type {
            ALL = 0,
            POLYLINE = 1,
            LINE = 2,
            POINT = 4,
            TEXT = 8
        }
    }
    /// <summary>
    /// Hides the window on construction and shows it again on Dispose, so a using block keeps it
    /// hidden only for the code inside, such as a drawing prompt.
    /// </summary>
    public class WindowHideHelper : IDisposable {
        private System.Windows.Window form;
        public WindowHideHelper(System.Windows.Window form) {
            this.form = form;
            this.form.Hide();
        }
        public void Dispose() {
            form.Show();
        }
    }
    /// <summary>
    /// The WinForms counterpart of WindowHideHelper: the form is hidden on construction and shown
    /// again on Dispose.
    /// </summary>
    public class WindowsFormHideHelper : IDisposable {
        private System.Windows.Forms.Form form;
        public WindowsFormHideHelper(System.Windows.Forms.Form form) {
            this.form = form;
            this.form.Hide();
        }
        public void Dispose() {
            form.Show();
        }
    }
}
