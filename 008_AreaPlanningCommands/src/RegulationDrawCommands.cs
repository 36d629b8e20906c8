/*
 * Lets the regulation menu draw a plan regulation in two steps: a menu macro calls a Lisp function
 * that keeps the regulation's settings in instance fields, then runs a command that reads them
 * back. The command opens one transaction and makes sure the target layer exists. It then prompts
 * for points or text values and builds a block reference, a polyline with an optional text, or a
 * plain text, and appends each built entity to the current space on that layer. A cancelled prompt
 * or an unreadable symbol file returns before Commit, so nothing drawn or created in the
 * transaction is kept.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using AreaPlanningDatabase;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

[assembly: CommandClass(typeof(AreaPlanningCommands.RegulationDrawCommands))]

namespace AreaPlanningCommands {
    /// <summary>
    /// The regulation menu's macros: "(MILEREX{Ap,Gp}GetRegulationSettings code legend type scale value
    /// size decimals drawbase template [inactive]) MILEREX{Ap,Gp}DrawRegulation", as
    /// RegulationDatabase writes them. The settings are kept for the drawing command, which draws
    /// on the layer legend + "T__" + code, the layer PlanDatabase reads the code from.
    /// </summary>
    public class RegulationDrawCommands {
        /// <summary>
        /// Set only by GetRegulationSettings and read by DrawRegulation and its helpers; code stays
        /// null until a call with enough values, which is how DrawRegulation tells that no
        /// regulation has been chosen.
        /// </summary>
        string code, legendCode, value, template;
        Regulation.DBType type;
        double scale;

        [LispFunction("MILEREXApGetRegulationSettings")]
        public object ApGetRegulationSettings(ResultBuffer args) {
            return GetRegulationSettings(args);
        }

        [LispFunction("MILEREXGpGetRegulationSettings")]
        public object GpGetRegulationSettings(ResultBuffer args) {
            return GetRegulationSettings(args);
        }

        object GetRegulationSettings(ResultBuffer args) {
            // A null argument list becomes empty and fails the length check like a short one; then
            // the Lisp caller gets nil and the earlier settings stay as they were.
            TypedValue[] values = args?.AsArray() ?? new TypedValue[0];
            if (values.Length < 9)
                return null;
            // Values are read by position: 0 code, 1 legend code, 2 type, 3 scale, 4 value, 8
            // template; the invariant culture reads a decimal point whatever the user's locale.
            code = values[0].Value.ToString();
            legendCode = values[1].Value.ToString();
            type = (Regulation.DBType)Convert.ToInt32(values[2].Value, CultureInfo.InvariantCulture);
            scale = Convert.ToDouble(values[3].Value, CultureInfo.InvariantCulture);
            value = values[4].Value.ToString();
            template = values[8].Value.ToString();
            return true;
        }

        [CommandMethod("MILEREXApDrawRegulation")]
        public void ApDrawRegulation() {
            DrawRegulation();
        }

        [CommandMethod("MILEREXGpDrawRegulation")]
        public void GpDrawRegulation() {
            DrawRegulation();
        }

        /// <summary>A symbol (type 1) at a point, a line (type 4) through points with its text beside it, else a text at a point.</summary>
        void DrawRegulation() {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (doc == null)
                return;
            Editor ed = doc.Editor;
            if (code == null) {
                ed.WriteMessage("\nValitse määräys määräysvalikosta.");
                return;
            }
            Database db = doc.Database;
            // Example: legend code K0A1 and code 12 give the layer K0A1T__12.
            string layer = legendCode + "T__" + code;
            using (Transaction tr = db.TransactionManager.StartTransaction()) {
                // The layer is added inside the transaction, so when a later prompt is cancelled
                // and the method returns without Commit, a newly added layer is discarded too.
                CreateLayer(tr, db, layer);
                BlockTableRecord space = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
                List<Entity> drawn = new List<Entity>();
                if (type == Regulation.DBType.Symbol) {
                    PromptPointResult pt = ed.GetPoint("\nSymbolin paikka : ");
                    if (pt.Status != PromptStatus.OK)
                        return;
                    // The block name is the legend code without its first two characters; a failed
                    // read has already printed its message.
                    ObjectId blockId = SymbolBlock(tr, db, legendCode.Substring(2), ed);
                    if (blockId.IsNull)
                        return;
                    // A scale of zero or less falls back to 1.
                    drawn.Add(new BlockReference(pt.Value, blockId) { ScaleFactors = new Scale3d(scale > 0 ? scale : 1) });
                } else if (type == Regulation.DBType.Line) {
                    Polyline pline = DrawLine(ed);
                    if (pline == null)
                        return;
                    drawn.Add(pline);
                    if (template.Contains("%s")) {
                        string text = FillTemplate(ed);
                        if (text == null)
                            return;
                        // The text follows the first segment only: it sits at that segment's
                        // midpoint, is shifted sideways by half the scale along a perpendicular
                        // vector, and is rotated to the segment's direction. Example: from (0,0)
                        // to (0,4) the midpoint is (0,2) and the rotation atan2(1,0) is a quarter
                        // turn.
                        Point3d a = pline.GetPoint3dAt(0), b = pline.GetPoint3dAt(1);
                        Vector3d along = (b - a).GetNormal();
                        Point3d at = a + (b - a) / 2 + along.GetPerpendicularVector() * scale / 2;
                        drawn.Add(CentredText(text, at, Math.Atan2(along.Y, along.X)));
                    }
                } else {
                    // Without %s in the template the plain value is drawn, and the template itself
                    // only when the value is empty.
                    string text = template.Contains("%s") ? FillTemplate(ed) : (value != "" ? value : template);
                    if (text == null)
                        return;
                    PromptPointResult pt = ed.GetPoint("\nTekstin paikka : ");
                    if (pt.Status != PromptStatus.OK)
                        return;
                    drawn.Add(CentredText(text, pt.Value, 0));
                }
                // Each entity gets the layer before it is appended, and AddNewlyCreatedDBObject
                // hands it to the transaction so that Commit keeps it.
                foreach (Entity ent in drawn) {
                    ent.Layer = layer;
                    space.AppendEntity(ent);
                    tr.AddNewlyCreatedDBObject(ent, true);
                }
                tr.Commit();
            }
        }

        /// <summary>A text centred on its point: the plan's texts are read by their alignment point.</summary>
        DBText CentredText(string text, Point3d at, double rotation) {
            return new DBText {
                TextString = text, Height = scale, Rotation = rotation, Position = at,
                HorizontalMode = TextHorizontalMode.TextCenter, AlignmentPoint = at
            };
        }

        /// <summary>Points until Enter; a line ending at its start point is closed.</summary>
        static Polyline DrawLine(Editor ed) {
            List<Point2d> points = new List<Point2d>();
            PromptPointResult pt = ed.GetPoint("\nAlkupiste : ");
            while (pt.Status == PromptStatus.OK) {
                points.Add(new Point2d(pt.Value.X, pt.Value.Y));
                // Each prompt after the first draws a rubber band from the previous point, and
                // AllowNone lets Enter end the loop with status None; Escape ends it with another
                // status, which returns null below.
                pt = ed.GetPoint(new PromptPointOptions("\nSeuraava piste : ") { AllowNone = true, UseBasePoint = true, BasePoint = pt.Value });
            }
            if (pt.Status != PromptStatus.None || points.Count < 2)
                return null;
            Polyline pline = new Polyline();
            // A closing point counts only with more than three picks: A, B, C, A gives a closed
            // triangle of three vertices, while A, B, A stays an open polyline through three
            // points.
            if (points.Count > 3 && points[0].IsEqualTo(points[points.Count - 1])) {
                points.RemoveAt(points.Count - 1);
                pline.Closed = true;
            }
            for (int i = 0; i < points.Count; i++)
                pline.AddVertexAt(i, points[i], 0, 0, 0);
            return pline;
        }

        /// <summary>The template with each %s replaced by a value asked for; null on cancel.</summary>
        string FillTemplate(Editor ed) {
            string text = template;
            int at;
            // Each pass replaces the first %s left in the text, so values are asked for in order:
            // the template k=%s m %s with the answers 2 and 3 gives k=2 m 3.
            while ((at = text.IndexOf("%s")) >= 0) {
                PromptResult res = ed.GetString(new PromptStringOptions("\nArvo : ") { AllowSpaces = true });
                if (res.Status != PromptStatus.OK)
                    return null;
                text = text.Substring(0, at) + res.StringResult + text.Substring(at + 2);
            }
            return text;
        }

        static void CreateLayer(Transaction tr, Database db, string layer) {
            LayerTable layers = (LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForRead);
            if (layers.Has(layer))
                return;
            // The table is opened for read and upgraded to write only when the layer is missing.
            layers.UpgradeOpen();
            LayerTableRecord record = new LayerTableRecord { Name = layer };
            layers.Add(record);
            tr.AddNewlyCreatedDBObject(record, true);
        }

        /// <summary>The symbol's block, read on first use from the install's base/kaava/sym/name.dwg.</summary>
        static ObjectId SymbolBlock(Transaction tr, Database db, string name, Editor ed) {
            BlockTable blocks = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
            if (blocks.Has(name))
                return blocks[name];
            GARNOTRODatabase.FindGARNOTROInstallSettings();
            // A null install root leaves a path relative to the current directory.
            string path = Path.Combine(GARNOTRODatabase.RootDirectory ?? "", "base", "kaava", "sym", name + ".dwg");
            try {
                // The symbol drawing is read into a separate database without a document, and
                // Insert copies it into db as a block named after the symbol.
                using (Database symbolDb = new Database(false, true)) {
                    symbolDb.ReadDwgFile(path, FileShare.Read, true, "");
                    return db.Insert(name, symbolDb, false);
                }
            } catch (System.Exception e) {
                // Any read or insert failure is reported and turned into a null id, on which
                // DrawRegulation returns without drawing.
                ed.WriteMessage("\nSymbolin " + path + " luku ei onnistunut : " + e.Message);
                return ObjectId.Null;
            }
        }
    }
}
