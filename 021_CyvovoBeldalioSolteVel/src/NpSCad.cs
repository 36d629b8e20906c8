/*
 * Draws and manages sounding data in the active AutoCAD drawing. It reads SolteVel-tagged entities
 * into attribute tuples, then erases them, moves them to other layers, or resolves them into
 * database-backed SoundingsRow objects. SheetActions splits the rows into groups and calls
 * DrawSheet once per group, passing the returned insertion point on so that consecutive sheets
 * step rightward in X. DrawSheet queries the database for each row, fills block attributes,
 * inserts sheet blocks, and draws time-series graphs, depth grids and analysis pages. The small
 * Draw* helpers all share the currentRenderStyle field, so DrawSheet must assign it before any of
 * them runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using GARNOTRO.Base.Drawing;
using VidLibNet;
using System.Windows.Forms;
using System.Text;
using Cyvovo.Beldalio.SolteVel.Common;
using GARNOTRO.Base.Drawing.Entity;
using DataTable = System.Data.DataTable;
using ObjectId = GARNOTRO.Base.Drawing.ObjectId;
using Point3d = VidLibNet.Point3d;
using Line = VidLibNet.Line;
using Arc = VidLibNet.Arc;
using PolyLine = VidLibNet.PolyLine;
using PolyArc = VidLibNet.PolyArc;
using Entity = Autodesk.AutoCAD.DatabaseServices.Entity;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using SelectionFilter = GARNOTRO.Base.Drawing.SelectionFilter;
namespace Cyvovo.Beldalio.SolteVel
{
    /// <summary>
    /// Holds the drawing interface, a default style, and the state shared while sheets are drawn.
    /// The frame counter persists across every DrawSheet call made on one instance.
    /// </summary>
    public class NpSCad
    {
        /// <summary>
        /// Used for rendering, block inserts and redraws by most of the drawing code here. The
        /// selection, erase, relayer and circle code instead goes through Soundings.SCad.aci.
        /// </summary>
        public AutocadInterface aci;
        public RenderSettings rs;
        /// <summary>
        /// Shared by DrawBox, DrawText, DrawLine and DrawYAxisScale. It stays null until DrawSheet
        /// assigns its local rs to it, so those helpers depend on DrawSheet running first. Because
        /// both names then point to the same object, a linetype set through either one is seen by
        /// the other.
        /// </summary>
        private RenderSettings currentRenderStyle;
        /// <summary>
        /// Feeds the frame ids written by drawNpMultiPlotFrame and only ever increases. The first
        /// frame drawn by an instance gets L00001, the next L00002, and so on across all sheets and
        /// pages.
        /// </summary>
        private int sheetNo = 0;
        /// <summary>
        /// Indexed by the paattymistapa code from the sounding row. DrawSheet maps any code outside
        /// 0..9 to 0, which selects the empty first entry; entry 8 is also empty and shows nothing.
        /// </summary>
        public string[] terminationText = { "", "Määräsyvyys", "Tiivis maakerros", "Kivi tai lohkare", "Kivi, lohkare tai kallio", "Kallio", "Varmistettu kallio", "Tanko juuttui kiviin", "", "Koekuopalla varmistettu kallio" };
        /// <summary>
        /// Creates the interface and a default style. currentRenderStyle is left unset here.
        /// </summary>
        public NpSCad()
        {
            aci = new AutocadInterface();
            rs = new RenderSettings();
        }
        #region AcadManagedUtilities
        /// <summary>
        /// Returns the symbol's value only when the first item of the result buffer is LISP text. A
        /// null buffer, an empty buffer or a non-text first item all yield string.Empty. The ref
        /// counter starts at 0 and its returned value is not read.
        /// </summary>
        public static string AcadStringVariable(string variable)
        {
            int n = 0;
            string res = string.Empty;
            ResultBuffer result = GARNOTRO.Base.VID.AcadGetSym(variable, ref n);
            if (result != null)
            {
                ResultBufferEnumerator rse = result.GetEnumerator();
                if (rse.MoveNext())
                {
                    Autodesk.AutoCAD.DatabaseServices.TypedValue tv = rse.Current;
                    if (tv.TypeCode == (int)Autodesk.AutoCAD.Runtime.LispDataType.Text)
                    {
                        res = (string)tv.Value;
                    }
                }
            }
            return res;
        }
        /// <summary>
        /// Builds a new style with only the layer set and every other property at its default. The
        /// local rs hides the field of the same name, and the field is left unchanged.
        /// </summary>
        public RenderSettings RS(string layer)
        {
            RenderSettings rs = new RenderSettings();
            rs.Layer = layer;
            return rs;
        }
        /// <summary>
        /// Prompts for one entity and converts it with arc-preferring polyline conversion. pt is
        /// always assigned: it is the origin when the prompt does not return OK, and otherwise the
        /// picked point flattened to Z = 0. The result is null on a failed prompt, and also
        /// whenever the converted object is not a PolyArc, because of the as cast.
        /// </summary>
        public PolyArc GetPolyArc(string prompt, out Point3d pt)
        {
            Autodesk.AutoCAD.EditorInput.Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            Autodesk.AutoCAD.EditorInput.PromptEntityOptions peo = new PromptEntityOptions(prompt);
            peo.AllowNone = true;
            PromptEntityResult per = ed.GetEntity(prompt);
            pt = new Point3d(0, 0, 0);
            // Returning before the conversion keeps ObjectId from being read off a cancelled or
            // failed result.
            if (per.Status != Autodesk.AutoCAD.EditorInput.PromptStatus.OK) return null;
            pt = new Point3d(per.PickedPoint.X, per.PickedPoint.Y, 0);
            return Soundings.SCad.aci.Utility.GetObjectFromId(new GARNOTRO.Base.Drawing.AutocadSpecific.AutocadObjectId(per.ObjectId), PolyLineConvPreference.PolyArc) as PolyArc;
        }
        /// <summary>
        /// Hands the raw PromptEntityResult back, so the caller must check Status before using
        /// ObjectId or PickedPoint.
        /// </summary>
        public PromptEntityResult GetEntity(string prompt)
        {
            Autodesk.AutoCAD.EditorInput.Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            Autodesk.AutoCAD.EditorInput.PromptEntityOptions peo = new PromptEntityOptions(prompt);
            peo.AllowNone = true;
            return ed.GetEntity(prompt);
        }
        /// <summary>
        /// Thin pass-through: every prompt setting, including keywords and base point, comes from
        /// the caller's options.
        /// </summary>
        public PromptPointResult GetPoint(PromptPointOptions ptopts)
        {
            Autodesk.AutoCAD.EditorInput.Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            return ed.GetPoint(ptopts);
        }
        /// <summary>
        /// Shows a rubber-band line from basepoint while the user picks. It also accepts a bare
        /// Enter, so callers must treat a None status as "no point given" rather than as an error.
        /// </summary>
        public PromptPointResult GetPoint(string prompt, Autodesk.AutoCAD.Geometry.Point3d basepoint)
        {
            Autodesk.AutoCAD.EditorInput.Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            Autodesk.AutoCAD.EditorInput.PromptPointOptions ppo = new PromptPointOptions(prompt);
            ppo.UseBasePoint = true;
            ppo.BasePoint = basepoint;
            ppo.AllowNone = true;
            return ed.GetPoint(ppo);
        }
        /// <summary>
        /// Pass-through for rectangle-style corner picking; the caller's options must already carry
        /// the first corner.
        /// </summary>
        public PromptPointResult GetCorner(PromptCornerOptions pcopts)
        {
            Autodesk.AutoCAD.EditorInput.Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            return ed.GetCorner(pcopts);
        }
        #endregion

        #region handlingSelection
        /// <summary>
        /// Runs a single query through the batch executor and returns only its first table.
        /// errorText is cleared first so the message box shows this call's error and not a stale
        /// one. When no table comes back, the user sees that text and the caller receives null.
        /// </summary>
        private DataTable Select(string query, string connStr)
        {
            ArrayList ar = new ArrayList();
            ar.Add(query);
            Soundings.db.errorText = string.Empty;
            DataSet ds = Soundings.db.ExecuteManyQueries(connStr, ar);
            if (ds.Tables.Count < 1)
            {
                MessageBox.Show(Soundings.db.errorText);
                return null;
            }
            if (ds == null) return null;
            return ds.Tables[0];
        }

        /// <summary>
        /// Lets the user select SolteVel-tagged entities on one layer and returns one six-slot
        /// array per distinct combination. Slot 0 is the layer, and slots 1 to 5 hold the PROJEKTI,
        /// SNR, LAJI, ID and LAYERINDEX xdata values; a slot with no matching xdata stays null.
        /// EraseLaProSnrSymid and ChLayerToSoIdSnr read the slots by these positions, so the order
        /// is a contract between the methods.
        /// </summary>
        public List<string[]> GetLaProSnrSymid(string prompt, string layer)
        {
            SelectionFilter filter = new SelectionFilter();
            filter.XdataAppNames.Add("SolteVel");
            filter.Layers.Add(layer);
            // false here makes the user pick interactively with the prompt; the erase and relayer
            // methods pass true with an empty prompt for their scans.
            List<ObjectId> obs = Soundings.SCad.aci.Utility.GetFilterSelectionSet(filter, false, prompt);
            List<string> pros = new List<string>();
            List<string[]> res = new List<string[]>();
            foreach (ObjectId ob in obs)
            {
                RenderSettings rs = Soundings.SCad.aci.Utility.GetRenderSettings(ob);
                List<Xdata> xdatas = Soundings.SCad.aci.Utility.GetXdataByAppName("SolteVel", ob);
                string[] attrs = new string[6];
                attrs[0] = rs.Layer;
                // Xdata entries can arrive in any order; each recognised name fills its own slot,
                // and unknown names are ignored.
                for (int i = 0; i < xdatas.Count; i++)
                {
                    if (xdatas[i].Name == "PROJEKTI") attrs[1] = xdatas[i].Value.ToString();
                    else if (xdatas[i].Name == "SNR") attrs[2] = xdatas[i].Value.ToString();
                    else if (xdatas[i].Name == "LAJI") attrs[3] = xdatas[i].Value.ToString();
                    else if (xdatas[i].Name == "ID") attrs[4] = xdatas[i].Value.ToString();
                    else if (xdatas[i].Name == "LAYERINDEX") attrs[5] = xdatas[i].Value.ToString();
                }
                // Null slots concatenate as empty text, so a missing value and an empty one give
                // the same key. Two entities of one sounding, for example layer L, project P, snr
                // 12, laji 9, id x, index 3, both produce "L|P|12|9|x|3", and only the first is
                // kept.
                string check = attrs[0] + "|" + attrs[1] + "|" + attrs[2] + "|" + attrs[3] + "|" + attrs[4] + "|" + attrs[5];
                // The list preserves first-seen order, so results follow the selection order.
                if (!pros.Contains(check))
                {
                    res.Add(attrs);
                    pros.Add(check);
                }
            }
            return res;
        }

        /// <summary>
        /// Same selection and deduplication as GetLaProSnrSymid, but with four slots: PROJEKTI,
        /// SNR, LAJI and ID, and no layer or LAYERINDEX. SelectSoundings passes the result to
        /// SelectionToQueryListsByType, which reads project at 0, snr at 1, laji at 2 and id at 3.
        /// </summary>
        public List<string[]> GetProSnrSymid(string prompt, string layer)
        {
            SelectionFilter filter = new SelectionFilter();
            filter.XdataAppNames.Add("SolteVel");
            filter.Layers.Add(layer);
            List<ObjectId> obs = Soundings.SCad.aci.Utility.GetFilterSelectionSet(filter, false, prompt);
            List<string> pros = new List<string>();
            List<string[]> res = new List<string[]>();
            foreach (ObjectId ob in obs)
            {
                RenderSettings rs = Soundings.SCad.aci.Utility.GetRenderSettings(ob);
                List<Xdata> xdatas = Soundings.SCad.aci.Utility.GetXdataByAppName("SolteVel", ob);
                string[] attrs = new string[4];
                for (int i = 0; i < xdatas.Count; i++)
                {
                    if (xdatas[i].Name == "PROJEKTI") attrs[0] = xdatas[i].Value.ToString();
                    else if (xdatas[i].Name == "SNR") attrs[1] = xdatas[i].Value.ToString();
                    else if (xdatas[i].Name == "LAJI") attrs[2] = xdatas[i].Value.ToString();
                    else if (xdatas[i].Name == "ID") attrs[3] = xdatas[i].Value.ToString();
                }
                // Without the layer in the key, identical sounding tags on different layers of the
                // chosen filter collapse into one entry.
                string check = attrs[0] + "|" + attrs[1] + "|" + attrs[2] + "|" + attrs[3];
                if (!pros.Contains(check))
                {
                    res.Add(attrs);
                    pros.Add(check);
                }
            }
            return res;
        }

        /// <summary>
        /// For each combination, scans every SolteVel entity on that combination's layer without
        /// prompting and erases the matches. PROJEKTI, SNR, LAJI and LAYERINDEX are compared
        /// against slots 1, 2, 3 and 5; the ID slot plays no part. The loop stops at the first
        /// mismatching value.
        /// </summary>
        public void EraseLaProSnrSymid(List<string[]> combinations)
        {
            foreach (string[] combination in combinations)
            {
                SelectionFilter filter = new SelectionFilter();
                filter.XdataAppNames.Add("SolteVel");
                filter.Layers.Add(combination[0]);
                foreach (ObjectId ob in Soundings.SCad.aci.Utility.GetFilterSelectionSet(filter, true, ""))
                {
                    List<Xdata> xdatas = Soundings.SCad.aci.Utility.GetXdataByAppName("SolteVel", ob);
                    // check counts matched keys up to the first mismatch. indexLayer records
                    // whether a LAYERINDEX entry was reached at all, whether or not it matched.
                    int check = 0;
                    bool indexLayer = false;
                    int i = 0;
                    for (; i < xdatas.Count; i++)
                    {
                        if (xdatas[i].Name == "PROJEKTI")
                        {
                            if (xdatas[i].Value.ToString() != combination[1]) break;
                            check++;
                        }
                        else if (xdatas[i].Name == "SNR")
                        {
                            if (xdatas[i].Value.ToString() != combination[2]) break;
                            check++;
                        }
                        else if (xdatas[i].Name == "LAJI")
                        {
                            if (xdatas[i].Value.ToString() != combination[3]) break;
                            check++;
                        }
                        else if (xdatas[i].Name == "LAYERINDEX")
                        {
                            indexLayer = true;
                            if (xdatas[i].Value.ToString() != combination[5]) break;
                            check++;
                        }
                    }
                    // Example: PROJEKTI, SNR and LAJI match with no LAYERINDEX entry, giving check
                    // 3 and indexLayer false, so the entity is erased. If those three match and a
                    // differing LAYERINDEX follows, the loop breaks with check 3 but indexLayer
                    // true, and the entity is kept.
                    if (check == 4 || (!indexLayer && check == 3))
                    {
                        Soundings.SCad.aci.Utility.EraseEntity(ob);
                    }
                }
            }
        }
        /// <summary>
        /// For each combination, reads one column from SO_WLOCATION and moves the matching entities
        /// to a new layer. The column is named by slot 4 (the ID) and selected by project and SNR.
        /// Matching entities on the old layer are moved to a layer named old layer + that value +
        /// "$" + SNR. Matching uses PROJEKTI, SNR and LAJI only, stopping at the first mismatch.
        /// </summary>
        public void ChLayerToSoIdSnr(List<string[]> combinations)
        {
            foreach (string[] combination in combinations)
            {
                string layer = combination[4];
                long snr;
                // The column name and number are concatenated into the SQL. IsSqlIdentifier admits
                // only letters, digits and underscores, and long.TryParse rejects non-numbers and
                // null, so such combinations are skipped rather than queried.
                if (!IsSqlIdentifier(layer) || !long.TryParse(combination[2], out snr)) continue;
                DataTable tb = SolteVel.general.getDataFromDb.SelectDataTable("Select " + layer + " from SO_WLOCATION where PROJEKTI = '" + EscapeSql(combination[1]) + "' and SNR = " + snr.ToString());
                // With no row for that project and SNR, nothing on the layer is touched.
                if (tb.Rows.Count >= 1)
                {
                    // Only the first row counts. A DBNull value becomes an empty string, which
                    // gives a name of just old layer + "$" + SNR.
                    string id = tb.Rows[0][0].ToString();
                    // Example: old layer "ABC", looked-up value "7" and SNR "12" give the layer
                    // "ABC7$12".
                    string newlayer = combination[0] + id + "$" + combination[2];
                    SelectionFilter filter = new SelectionFilter();
                    filter.XdataAppNames.Add("SolteVel");
                    filter.Layers.Add(combination[0]);
                    foreach (ObjectId ob in Soundings.SCad.aci.Utility.GetFilterSelectionSet(filter, true, ""))
                    {
                        List<Xdata> xdatas = Soundings.SCad.aci.Utility.GetXdataByAppName("SolteVel", ob);
                        int check = 0;
                        for (int i = 0; i < xdatas.Count; i++)
                        {
                            if (xdatas[i].Name == "PROJEKTI")
                            {
                                if (xdatas[i].Value.ToString() != combination[1]) break;
                                check++;
                            }
                            else if (xdatas[i].Name == "SNR")
                            {
                                if (xdatas[i].Value.ToString() != combination[2]) break;
                                check++;
                            }
                            else if (xdatas[i].Name == "LAJI")
                            {
                                if (xdatas[i].Value.ToString() != combination[3]) break;
                                check++;
                            }
                        }
                        // All three keys must have matched; an entity missing any of them ends
                        // with check below 3 and keeps its layer.
                        if (check == 3)
                        {
                            ChLayer(ob, newlayer);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Moves one entity to a layer through its own transaction. Ids that are not AutoCAD ids
        /// are ignored.
        /// </summary>
        private void ChLayer(ObjectId objId, string layer)
        {
            GARNOTRO.Base.Drawing.AutocadSpecific.AutocadObjectId id = objId as GARNOTRO.Base.Drawing.AutocadSpecific.AutocadObjectId;
            if (id == null)
                return;
            using (TransactionHelper helper = new TransactionHelper())
            {
                Entity ent = helper.CurTransaction.GetObject(id.AcadObjId, OpenMode.ForWrite) as Entity;
                string oldLayer = ent.Layer;
                // AutoCAD refuses to assign a layer name missing from the layer table, so the
                // layer is created first. It takes the entity's current colour, so a new layer
                // starts coloured like the object being moved.
                CreateLayer(layer, ent.Color, helper.CurTransaction);
                ent.Layer = layer;
            }
        }
        /// <summary>
        /// Adds the layer only when the table lacks the name, so an existing layer keeps its own
        /// colour. The table is opened for read and upgraded only when a record must be added.
        /// </summary>
        private void CreateLayer(string layer, Autodesk.AutoCAD.Colors.Color c, Transaction tr)
        {
            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Autodesk.AutoCAD.DatabaseServices.LayerTable acLyrTbl;
            acLyrTbl = tr.GetObject(doc.Database.LayerTableId, OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.LayerTable;
            if (acLyrTbl.Has(layer)) return;

            acLyrTbl.UpgradeOpen();
            Autodesk.AutoCAD.DatabaseServices.LayerTableRecord acLyrTblRec = new Autodesk.AutoCAD.DatabaseServices.LayerTableRecord();

            acLyrTblRec.Name = layer;
            acLyrTblRec.Color = c;

            acLyrTbl.Add(acLyrTblRec);
            // Registers the new record with the transaction, so it is saved on commit and
            // discarded on abort.
            tr.AddNewlyCreatedDBObject(acLyrTblRec, true);
        }
        #endregion

        #region sheetDrawing
        /// <summary>
        /// Gives the linetype for the curve and legend line of sample column 0 to 4 on an analysis
        /// page. Any other index falls back to CONTINUOUS, which matches DrawSheet's limit of five
        /// columns per page.
        /// </summary>
        private string GetSheetViaLineType(int i)
        {
            switch (i)
            {
                case 0: return "CONTINUOUS";
                case 1: return "VIA2";
                case 2: return "VIA10";
                case 3: return "VIA27";
                case 4: return "VIA14";
            }
            return "CONTINUOUS";
        }
        /// <summary>
        /// Parses a fixed-width day.month.year string by position: characters 0–1 are the day, 3–4
        /// the month and 6–9 the year. Separators are not checked. Input shorter than ten
        /// characters throws, and a zero day or month throws when the DateTime is built. DrawSheet
        /// therefore replaces the "00.00.0000" placeholder before calling.
        /// </summary>
        private DateTime TimeString2Date(string date) //dd.mm.yyyy
        {
            int paiva = int.Parse(date.Substring(0, 2));
            int kuukausi = int.Parse(date.Substring(3, 2));
            int vuosi = int.Parse(date.Substring(6, 4));
            return (new DateTime(vuosi, kuukausi, paiva));
        }

        /// <summary>
        /// Draws a closed rectangle whose right edge lies on pt.X and which extends h in -X and l
        /// in +Y. Its corners are (X−h,Y), (X,Y), (X,Y+l) and (X−h,Y+l), which is how DrawSheet
        /// positions both the legend box and the graph box.
        /// </summary>
        public void DrawBox(Point3d pt, double l, double h)
        {
            PolyLine pl = new PolyLine();
            pl.Append(new Point3d(pt.X - h, pt.Y, 0));
            pl.Append(new Point3d(pt.X, pt.Y, 0));
            pl.Append(new Point3d(pt.X, pt.Y + l, 0));
            pl.Append(new Point3d(pt.X - h, pt.Y + l, 0));
            pl.MakeClosed();
            // The continuous linetype stays set on the shared style after the draw, and so also on
            // DrawSheet's rs.
            currentRenderStyle.LineType = new LineType(LineTypeName.CONTINUOUS);
            aci.Renderer.Draw(pl, currentRenderStyle);
        }

        /// <summary>
        /// Draws text turned a quarter turn with the shared style; the height defaults to 2.5 and
        /// the justification to top left.
        /// </summary>
        public void DrawText(Point3d pt, string text, double height = 2.5, GARNOTRO.Base.Drawing.Entity.Text.JustifyType justify = GARNOTRO.Base.Drawing.Entity.Text.JustifyType.TopLeft)
        {
            GARNOTRO.Base.Drawing.Entity.Text text1 = new GARNOTRO.Base.Drawing.Entity.Text(text, pt, height);
            text1.Justify = justify;
            text1.Rotation = Math.PI / 2;//make the text vertical
            aci.Renderer.Draw(text1, currentRenderStyle);
        }
        /// <summary>
        /// When a linetype is given, it applies to this one segment only: the shared style's
        /// previous linetype is saved and put back afterwards. Without one, the segment takes
        /// whatever linetype the shared style currently holds.
        /// </summary>
        public void DrawLine(Point3d start, Point3d end, LineTypeName? lineType = null)
        {
            LineType temp = currentRenderStyle.LineType;
            if (lineType != null)
            {
                currentRenderStyle.LineType = new LineType((LineTypeName)lineType);
            }
            aci.Renderer.Draw(new Line(start, end), currentRenderStyle);
            if (lineType != null)
            {
                currentRenderStyle.LineType = temp;
            }
        }

        /// <summary>
        /// Draws a 20-unit sample of the linetype in +Y from pt, then the label at 25 units,
        /// leaving a 5-unit gap after the sample.
        /// </summary>
        public void DrawLegend(Point3d pt, string text, LineTypeName lineType)
        {

            DrawLine(pt, new Point3d(pt.X, pt.Y + 20, pt.Z), (LineTypeName)lineType);
            DrawText(new Point3d(pt.X, pt.Y + 25, pt.Z), text);
        }
        /// <summary>
        /// Puts step+1 ticks with two-decimal labels along X, starting 5 units in from the
        /// diagram's right edge, so the inner h−10 units split into step intervals. Labels run from
        /// minDepth up to maxDepth, or from maxDepth down when YAxis_Scale_IsReverse is set.
        /// </summary>
        public void DrawYAxisScale(Point3d ptDiagram, double l, double h, double minDepth, double maxDepth, bool YAxis_Scale_IsReverse)
        {
            Point3d start = new Point3d(ptDiagram.X - 5, ptDiagram.Y, 0);
            Point3d end = new Point3d(ptDiagram.X - h + 5, ptDiagram.Y, 0);
            int step = 8;//interval number
            double depthDif = maxDepth - minDepth;
            // Example: a range of 10 to 13 spans 3, so 6 intervals give labels 10.00, 10.50 …
            // 13.00. A range of 2 keeps 8 intervals of 0.25 each.
            if (depthDif > 2.5 && depthDif < 3.5)//setting interval number to 6 for a depth range of about 3
            {
                step = 6;
            }
            // With the full graph width of 105, each interval is 95 / 8 = 11.875 units, or 95 / 6
            // ≈ 15.83 units when 6 intervals are used.
            double lineStep = (h - 10) / step;
            depthDif = depthDif / step;
            for (int i = 0; i <= step; i++)
            {
                double x = start.X - i * lineStep;
                double depth;
                if (YAxis_Scale_IsReverse)
                {
                    depth = maxDepth - i * depthDif;
                }
                else
                {
                    depth = minDepth + i * depthDif;
                }
                // Each tick is 2 units long and straddles the diagram's base line; its label sits
                // 2 units below, right-justified.
                DrawLine(new Point3d(x, end.Y + 1, 0), new Point3d(x, end.Y - 1, 0));
                DrawText(new Point3d(x, end.Y - 2, 0), depth.ToString("F2"), 2.5, GARNOTRO.Base.Drawing.Entity.Text.JustifyType.TopRight);
            }
        }

        /// <summary>
        /// Chooses which rows go on which sheets and draws them in order, chaining each DrawSheet's
        /// returned position into the next call. hv and pm rows appear only in the time-series
        /// pass. Every other row goes to the regular pass, and the groundwater IDs are also added
        /// to the time-series pass when the option is on. All options come from row 0 of the
        /// Section table.
        /// </summary>
        public void SheetActions(List<SoundingsRow> listPlaces, ref Globals GBL, NpSOptionsDs soptDs)
        {
            string[] timeSheetTypes = { "hv", "pm", "vp", "vo", "hu", "vpk", "vk" };
            string[] onlyTimeSheetTypes = { "hv", "pm" };
            string[] groundWaterSheetTypes = { "vp", "vo", "hu", "vpk", "vk" };

            List<SoundingsRow> SoundingsToMakeSheets = listPlaces.Where(x => timeSheetTypes.Contains(x.ID)).ToList();
            // This list holds every row except hv and pm.
            List<SoundingsRow> pointRowListToCacluateArea = listPlaces.Where(x => !onlyTimeSheetTypes.Contains(x.ID)).ToList();
            if (!soptDs.Section[0].GroundWaterGraph)
            {
                SoundingsToMakeSheets.RemoveAll(x => groundWaterSheetTypes.Contains(x.ID));
            }

            Point3d nextSheetPosition = new Point3d(GBL.SheetCornerX, GBL.SheetCornerY, 0);
            // With SheetSamePointToOne, rows are grouped by SNR alone, so rows from different
            // projects with equal SNR share a group. Each multi-row group is drawn as combined
            // sheets, then the single rows as ordinary sheets, then the time-series pass. Example:
            // SNRs 5, 5, 8 give one combined call for the pair of 5s and one ordinary call that
            // holds the 8.
            if (GBL.SheetSamePointToOne)
            {
                IEnumerable<IGrouping<long, SoundingsRow>> query1 = pointRowListToCacluateArea.GroupBy(x => x.Snr);
                List<IGrouping<long, SoundingsRow>> SameIDGroups = query1.Where(x => x.Count() > 1).ToList();
                List<SoundingsRow> SamePointPositionRows = query1.Where(x => x.Count() == 1).SelectMany(x => x.AsEnumerable()).ToList();

                foreach (IGrouping<long, SoundingsRow> SameIDGroup in SameIDGroups)
                {
                    List<SoundingsRow> SameIDRows = SameIDGroup.ToList();
                    nextSheetPosition = DrawSheet(SameIDRows, ref GBL, soptDs, true, false, nextSheetPosition);
                }
                nextSheetPosition = DrawSheet(SamePointPositionRows, ref GBL, soptDs, false, false, nextSheetPosition);
                nextSheetPosition = DrawSheet(SoundingsToMakeSheets, ref GBL, soptDs, false, true, nextSheetPosition);
            }
            else
            {
                nextSheetPosition = DrawSheet(pointRowListToCacluateArea, ref GBL, soptDs, false, false, nextSheetPosition);
                nextSheetPosition = DrawSheet(SoundingsToMakeSheets, ref GBL, soptDs, false, true, nextSheetPosition);
            }

        }

        /// <summary>
        /// Draws the sheets for one list of rows and returns the X/Y where the next sheet should
        /// start. Rows are first filtered in place, so the caller's list loses the removed entries.
        /// Remaining rows are walked in order; with combine set, adjacent rows of equal SNR are
        /// gathered into spList and share one sheet, and otherwise each row is handled alone. For
        /// each row it reads project and sounding data, collects header attributes and depth
        /// bounds, and may draw a time-series graph sheet or analysis pages. A depth-diagram sheet
        /// is drawn after the last row of a group.
        /// </summary>
        private Point3d DrawSheet(List<SoundingsRow> listPlaces, ref Globals GBL, NpSOptionsDs soptDs, bool combine, bool drawTimeSheet, Point3d ptNextSheetStart)
        {
            DataDrawHandler drawHandler = new DataDrawHandler();
            string path = Path.Combine(Globals.LocalizedSheetSymbolPath, "lomake3c." + Soundings.GBL.SymbolExtension);
            string path2 = Path.Combine(Globals.LocalizedSheetSymbolPath, "lomake4c." + Soundings.GBL.SymbolExtension);
            // Sheet blocks and the depth grid go on sheetBlockLayer, while axes, ticks, dates and
            // curves use rs.Layer.
            string sheetBlockLayer = "G01762S";
            RenderSettings rs = new RenderSettings();
            // From here, currentRenderStyle and rs are the same object. A linetype set by DrawBox,
            // or assigned to rs.LineType, carries over to later draws through either name.
            currentRenderStyle = rs;
            rs.Layer = "G01763S";
            rs.LineTypeScale = 1;
            rs.AcadLinetypeGeneration = true;
            DateTime now = DateTime.Now;
            // Day and month are not zero-padded, so single-digit values print as one digit, unlike
            // the padded dates on the graph axes.
            string today = now.Day.ToString() + "." + now.Month.ToString() + "." + now.Year.ToString();
            double sheetWidth = 220;
            // Extra X room taken by analysis pages of the current group. It is added to the
            // advance once the group's sheet is done, then reset to 0.
            double distanceBetweenMultiPlot = 0;
            List<SoundingsRow> spList = new List<SoundingsRow>();
            var s = new Soundings.SymidSorterClass();
            for (int i = 0; i < listPlaces.Count; i++)
            {
                SoundingsRow curSRow = listPlaces[i];
                // Each row's sounding dataset is loaded only to obtain its first data row for the
                // date check, so every remaining row must have one.
                DataTable soundType = DataBaseOperations.GetSoundingDataSetForDraw(curSRow.Project, curSRow.Snr.ToString(), curSRow.ID, general.soundingTypes, GBL.MapMetadata).Tables[general.soundingTypes.Soundings[curSRow.ID]];

                // Removes SymId 1700 rows and rows whose date fails the options check. i steps
                // back because the next row shifts into slot i and would otherwise be skipped.
                if (curSRow.SymId == 1700 || !GeoImageHandler.CheckSoundingTutkDate(soptDs, soundType.Rows[0]))
                {
                    listPlaces.RemoveAt(i);
                    i--;
                }
            }
            for (int i = 0; i < listPlaces.Count; i++)
            {
                SoundingsRow sRow = listPlaces[i];
                spList.Add(sRow);
                // Rows keep accumulating while the next row has the same SNR. This relies on equal
                // SNRs being adjacent, which holds for SheetActions' group calls since each group
                // holds one SNR.
                if (i < listPlaces.Count - 1 && combine == true && listPlaces[i + 1].Snr == sRow.Snr)
                {
                    continue;
                }
                else
                {
                    if (spList.Count > 0)
                    {
                        // Rows of a group are sorted by the sorter before anything is read, so
                        // "first row" below means first after sorting.
                        spList.Sort(s);
                    }
                    string lahdetyo = string.Empty;
                    string proj = string.Empty;
                    string ty_nimi = string.Empty;
                    string la_hloa = string.Empty;
                    string pkairaaja = string.Empty;
                    int nayteNro = -1;
                    string la_selitys = string.Empty;
                    string la_karjen_koko = string.Empty;
                    string tutkpvm = string.Empty;
                    string strLisatiedot = string.Empty;
                    string strTyypit = string.Empty;
                    // -999.9 means "not yet read". The loop takes the first row that gives a value
                    // above -999, and the sheet shows it only in that case.
                    double pohjavpinta = -999.9;
                    // 0 means "not yet read", so each row is tried until one gives a code of at
                    // least 1.
                    int paattymistapa = 0;
                    double zHeight = 0;
                    double minZ = 0, maxZ = 0;
                    string pVg = string.Empty, pVgL = string.Empty, pVgS = string.Empty;
                    // Graph time span used when no date row is found; the end defaults to now.
                    DateTime pvmA = new DateTime(1950, 1, 1), pvmL = DateTime.Now;
                    // Default graph value range of 0 to 1, used when no metering range can be
                    // read.
                    double minValueGW = 0, maxValueGW = 1;
                    string endPaal = "";
                    Attributes attribs = new Attributes();
                    string path3 = Path.Combine(Globals.LocalizedSheetSymbolPath, "pohjavesib." + Soundings.GBL.SymbolExtension);
                    string pohjavMetricType = "taso";
                    string pohjavRangeType = "taso";
                    bool pointIdInUse = soptDs.Map[0].PointId;
                    bool pointIdXYInUse = soptDs.Map[0].PointIdXY;
                    // Example with both options on: XY id "A" and point id "7" give "A/7". With
                    // only one option the label is just that part. The combined label is built
                    // only when the shared record is found.
                    string xyPTunnusInUseString = (pointIdInUse && pointIdXYInUse) ? "/" : string.Empty;
                    for (int j = 0; j < spList.Count; j++)
                    {
                        SoundingsRow cSSR = spList[j];
                        string xkoord = "";
                        string ykoord = "";
                        // The groundwater path requires one of the four SymIds, the groundwater
                        // option on, and the time-series pass; only these rows read pipe data.
                        bool isSoundingTypeIsPohjavesi = ((cSSR.SymId == 1758 || cSSR.SymId == 1719 || cSSR.SymId == 1718 || cSSR.SymId == 1750) && soptDs.Section[0].GroundWaterGraph) && drawTimeSheet;
                        bool hasPipeData = isSoundingTypeIsPohjavesi;
                        bool isSoundingTypeHV = false;
                        bool isSountingTypePM = false;//needed later to flip values
                        if (!isSoundingTypeIsPohjavesi)
                        {
                            isSoundingTypeHV = cSSR.ID == "hv";
                            isSountingTypePM = cSSR.ID == "pm";
                            isSoundingTypeIsPohjavesi = cSSR.ID == "pm" || cSSR.ID == "hv";
                            path3 = Path.Combine(Globals.LocalizedSheetSymbolPath, "lomake_" + cSSR.ID + "." + Soundings.GBL.SymbolExtension);
                            pohjavMetricType = pohjavRangeType = "syvyys";
                            if (cSSR.ID == "pm")
                            {
                                pohjavMetricType = pohjavRangeType = "taso";
                            }//pm metrics are levels
                            if (isSoundingTypeHV)
                                pohjavRangeType = "paine";
                        }

                        double measurementHeigthOffset = 0;
                        // pm values are levels relative to the point, so both the value range and
                        // the plotted points are shifted by Z.
                        if (cSSR.ID == "pm") //settlement values are offset by the point height
                        {
                            measurementHeigthOffset = cSSR.Z;
                        }

                        DataTable dt = general.getDataFromDb.SelectDataTable("select KOORDJARJ,KORKEUSJARJ from SO_PROJECT where PROJTUNNUS = '" + EscapeSql(cSSR.Project) + "'");
                        // Non-string values such as DBNull leave the coordinate system fields
                        // empty instead of throwing on the cast.
                        if (dt.Rows.Count >= 1 && dt.Rows[0].ItemArray.Length >= 2)
                        {
                            if (dt.Rows[0][0] is string)
                            {
                                xkoord = (string)dt.Rows[0][0];
                            }
                            if (dt.Rows[0][1] is string) { ykoord = (string)dt.Rows[0][1]; }
                        }
                        attribs.Add("KKVAL", xkoord);
                        attribs.Add("KJVAL", ykoord);


                        // Loads the row's sounding record; later reads use Rows[0], so the
                        // sounding must exist in its table.
                        dt = general.getDataFromDb.Select("Select * from " + cSSR.SoundingsTable + " where projekti = '" + EscapeSql(cSSR.Project) + "' and snr = " + cSSR.Snr.ToString(), cSSR.SoundingsTable).Tables[cSSR.SoundingsTable];
                        // The header fields come from the first row of the group only; later rows
                        // just widen the depth range and fill fields that are still empty.
                        if (j == 0)
                        {
                            zHeight = 0;
                            // Both bounds start at the first row's Z. maxZ is never raised later,
                            // so the sheet's top level follows the first row while minZ can only
                            // move lower.
                            maxZ = cSSR.Z;
                            minZ = cSSR.Z;
                            lahdetyo = DataBaseOperations.CheckStringColumn(dt, "lahdetyo", 0, "");
                            proj = pointIdInUse ? DataBaseOperations.CheckStringColumn(dt, "ptunnus", 0, "") : string.Empty;
                            // Finds the shared record through the row's TTKEYID, which supplies
                            // the work name, person code, sample number, description, point ids
                            // and end value.
                            DataTable dt2 = general.getDataFromDb.SelectDataTable("Select * from SO_ALLCOMMON where PROJEKTI = '" + EscapeSql(cSSR.Project) + "' and KEYID = " + dt.Rows[0]["TTKEYID"].ToString());
                            if (dt2 != null && dt2.Rows.Count > 0)
                            {
                                ty_nimi = DataBaseOperations.CheckStringColumn(dt2, "ty_nimi", 0, "");
                                la_hloa = DataBaseOperations.CheckStringColumn(dt2, "pk_kairaaja", 0, "");
                                nayteNro = DataBaseOperations.CheckIntColumn(dt2, 0, "la_nro", -1);
                                la_selitys = DataBaseOperations.CheckStringColumn(dt2, "la_selitys", 0, "");
                                la_karjen_koko = DataBaseOperations.CheckStringColumn(dt2, "la_karjen_koko", 0, "");
                                proj = (pointIdXYInUse ? DataBaseOperations.CheckStringColumn(dt2, "XY_PTUNNUS2", 0, "") : string.Empty) + xyPTunnusInUseString + proj;
                                endPaal = DataBaseOperations.CheckStringAndConvert(dt2.Rows[0]["ln_paalu"], "");
                            }
                            else
                            {
                                ty_nimi = "";
                                la_hloa = "";
                                nayteNro = -1;
                                la_selitys = "";
                                endPaal = "";
                            }
                            attribs.Add("D1VAL", lahdetyo);
                            attribs.Add("A3VAL", proj);
                            attribs.Add("A2VAL", ty_nimi);
                            attribs.Add("B2VAL", cSSR.X.ToString("F3"));
                            attribs.Add("B3VAL", cSSR.Y.ToString("F3"));
                            attribs.Add("B4VAL", cSSR.Z.ToString("F3"));
                        }
                        // Gathers the pipe levels, value range and time span that the graph drawn
                        // below needs.
                        if (isSoundingTypeIsPohjavesi)
                        {
                            if (hasPipeData)
                            {
                                double putkennylapkorko = 0;
                                double putkenalapkorko = 0;
                                double siivilaosanpit = 0;
                                // SymId 1750 skips the pipe columns, so its three pipe fields stay
                                // blank.
                                if (cSSR.SymId != 1750)
                                {
                                    putkennylapkorko = DataBaseOperations.CheckDoubleAndConvert(dt.Rows[0]["putkenylapkorko"], 0);
                                    putkenalapkorko = DataBaseOperations.CheckDoubleAndConvert(dt.Rows[0]["putkenalapkorko"], 0);
                                    siivilaosanpit = DataBaseOperations.CheckDoubleAndConvert(dt.Rows[0]["siivilaosanpit"], 0);
                                }
                                // Zero is treated as "missing" for the two levels, and only
                                // positive lengths are shown; a length of 0 leaves E3VAL empty.
                                if (putkennylapkorko != 0)
                                {
                                    pVgL = putkennylapkorko.ToString("F2");
                                }
                                if (siivilaosanpit > 0)
                                {
                                    pVgS = siivilaosanpit.ToString("F2");
                                }
                                if (putkenalapkorko != 0)
                                {
                                    pVg = putkenalapkorko.ToString("F2");
                                }
                            }
                            // Values at or below -9999 are treated as missing readings and kept
                            // out of the range.
                            string sqlStr1 = "Select min(" + pohjavRangeType + "), max(" + pohjavRangeType + ") from " + cSSR.MeteringsTable + " where projekti = '" + EscapeSql(cSSR.Project) + "' and snr = " + cSSR.Snr.ToString() + " and " + pohjavRangeType + " > -9999.0";
                            string sqlStr2 = "Select min(" + pohjavRangeType + "), max(" + pohjavRangeType + ") from " + cSSR.MeteringsTable + " where projekti = '" + EscapeSql(cSSR.Project) + "' and snr = " + cSSR.Snr.ToString() + " and " + pohjavRangeType + " > -9999.0";
                            string sqlStr3 = string.Format("Select substr(to_char(min(pvm),'DD.MM.YYYY'),1,10), substr(to_char(max(pvm),'DD.MM.YYYY'),1,10) from {0} where projekti = '{1}' and snr = {2}", cSSR.MeteringsTable, EscapeSql(cSSR.Project), cSSR.Snr.ToString());

                            string dateTimeLine = string.Empty;
                            // When the time limit is on, reversed begin and end dates are swapped
                            // in the options row itself, so later readers see them in order. The
                            // date clause is added to the range query only when the span is at
                            // least one day.
                            if (soptDs.Section[0].GWGraphTimeLimit)
                            {
                                DateTime begin = soptDs.Section[0].BeginDate;
                                DateTime end = soptDs.Section[0].EndDate;
                                if (begin > end)
                                {
                                    soptDs.Section[0].BeginDate = end;
                                    soptDs.Section[0].EndDate = begin;
                                }
                                TimeSpan ts = soptDs.Section[0].EndDate - soptDs.Section[0].BeginDate;
                                if (ts.Days >= 1)
                                {
                                    begin = soptDs.Section[0].BeginDate;
                                    end = soptDs.Section[0].EndDate;
                                    // Day and month are padded to two digits to match the
                                    // DD.MM.YYYY mask of to_date.
                                    dateTimeLine = " and pvm between to_date('" + begin.Day.ToString().PadLeft(2, '0') + "." + begin.Month.ToString().PadLeft(2, '0') + "." + begin.Year.ToString() + "','DD.MM.YYYY') and to_date('" + end.Day.ToString().PadLeft(2, '0') + "." + end.Month.ToString().PadLeft(2, '0') + "." + end.Year.ToString() + "','DD.MM.YYYY') ";
                                    sqlStr1 += dateTimeLine;
                                }
                            }
                            DataTable dt2 = general.getDataFromDb.SelectDataTable(sqlStr1);
                            DataTable dt3 = general.getDataFromDb.SelectDataTable(sqlStr3);
                            if (dt2 != null && dt2.Rows.Count > 0)
                            {
                                minValueGW = DataBaseOperations.CheckDoubleAndConvert(dt2.Rows[0][0], 0);
                                // A minimum still below -9999 prompts one more query with the same
                                // date clause; when that returns no row, the minimum becomes 0.
                                if (minValueGW < -9999)
                                {
                                    DataTable dt4 = general.getDataFromDb.SelectDataTable(sqlStr2 + dateTimeLine);
                                    if (dt4 != null &&
                                        dt4.Rows.Count > 0)
                                    {
                                        minValueGW = DataBaseOperations.CheckDoubleAndConvert(dt4.Rows[0][0], 0);
                                    }
                                    else
                                    {
                                        minValueGW = 0;
                                    }
                                }
                                maxValueGW = DataBaseOperations.CheckDoubleAndConvert(dt2.Rows[0][1], 0);
                                // A maximum below the minimum is replaced so the range is exactly
                                // one unit tall.
                                if (maxValueGW < minValueGW)
                                {
                                    maxValueGW = minValueGW + 1;
                                }

                                // The pm offset is applied before rounding, so rounding works on
                                // the final plotted values.
                                minValueGW += measurementHeigthOffset;
                                maxValueGW += measurementHeigthOffset;

                                // The range is rounded outward, and widened by one more unit below
                                // when it is under 2.1 units. Example: readings 3.4 to 4.2 give a
                                // max of 5 and a min of floor(3.3) = 3. The span of 2 is under
                                // 2.1, so the min drops to 2. The span of 3 then makes
                                // DrawYAxisScale use 6 intervals.
                                maxValueGW = Math.Ceiling(maxValueGW);
                                minValueGW = Math.Floor(minValueGW - 0.1);
                                if ((maxValueGW - minValueGW) < 2.1)
                                {
                                    minValueGW--;
                                }
                            }
                            else
                            {
                                minValueGW = 0;
                                maxValueGW = 1;
                            }
                            if (dt3 != null && dt3.Rows.Count > 0)
                            {
                                string strMinTime = DataBaseOperations.CheckStringAndConvert(dt3.Rows[0][0], "00.00.0000");
                                string strMaxTime = DataBaseOperations.CheckStringAndConvert(dt3.Rows[0][1], "00.00.0000");
                                // Without a time limit, the span comes from the data, with the
                                // whole current year used when either date is missing.
                                if (!soptDs.Section[0].GWGraphTimeLimit)
                                {
                                    if (strMinTime == "00.00.0000" || strMaxTime == "00.00.0000")
                                    {
                                        string year = DateTime.Now.Year.ToString();
                                        strMinTime = "01.01." + year;
                                        strMaxTime = "31.12." + year;
                                    }
                                    pvmA = TimeString2Date(strMinTime);
                                    pvmL = TimeString2Date(strMaxTime);
                                    TimeSpan ts = pvmL - pvmA;
                                    // Short spans are stretched at the end to 30 days, so 12 days
                                    // of data move the end date 18 days later.
                                    if (ts.Days < 30)
                                    {
                                        pvmL = pvmL.AddDays(30 - ts.Days);
                                    }
                                }
                                else
                                {
                                    // With the time limit on, the option dates set the span even
                                    // when the data covers less.
                                    pvmA = soptDs.Section[0].BeginDate;
                                    pvmL = soptDs.Section[0].EndDate;
                                }
                            }
                            else
                            {
                                // With no date row, the span falls back to the fixed default start
                                // up to now, or to the option dates when limiting.
                                if (!soptDs.Section[0].GWGraphTimeLimit)
                                {
                                    pvmA = new DateTime(1950, 1, 1);
                                    pvmL = DateTime.Now;
                                }
                                else
                                {
                                    pvmA = soptDs.Section[0].BeginDate;
                                    pvmL = soptDs.Section[0].EndDate;
                                }
                            }
                        }
                        else if (cSSR.SymId == 1715 || cSSR.SymId == 1716)
                        {
                            // These types take their depth from the deeper of max(syvyys) and
                            // max(syvyys2); a DBNull maximum keeps 0 through the default. minZ
                            // then drops to Z minus that depth when it is lower.
                            double Syvyys = 0;
                            double Syvyys2 = 0;
                            DataTable dt5 = general.getDataFromDb.SelectDataTable("Select max(syvyys) from " + cSSR.MeteringsTable + " where projekti = '" + EscapeSql(cSSR.Project) + "' and snr = " + cSSR.Snr.ToString());
                            if (dt5 != null && dt5.Rows.Count > 0)
                            {
                                Syvyys = DataBaseOperations.CheckDoubleAndConvert(dt5.Rows[0][0], Syvyys);
                            }
                            dt5 = general.getDataFromDb.SelectDataTable("Select max(syvyys2) from " + cSSR.MeteringsTable + " where projekti = '" + EscapeSql(cSSR.Project) + "' and snr = " + cSSR.Snr.ToString());
                            if (dt5 != null && dt5.Rows.Count > 0)
                            {
                                Syvyys2 = DataBaseOperations.CheckDoubleAndConvert(dt5.Rows[0][0], Syvyys2);
                            }
                            Syvyys = Math.Max(Syvyys, Syvyys2);
                            minZ = Math.Min(minZ, cSSR.Z - Syvyys);
                        }

                        else
                        {
                            // Other types use paattymissyv, defaulting to 0.1. For 1707 it is
                            // scaled by the sine of pystykulma in degrees, which defaults to 100.
                            // Example: a depth of 10 at 60 gives 10·sin(60°) ≈ 8.66 below Z, and
                            // the default angle gives ≈ 9.85.
                            double paattymissyv = 0.1;
                            paattymissyv = DataBaseOperations.CheckDoubleAndConvert(dt.Rows[0]["paattymissyv"], paattymissyv);
                            if (cSSR.SymId == 1707)
                            {
                                double kulmaDegree = DataBaseOperations.CheckDoubleAndConvert(dt.Rows[0]["pystykulma"], 100);
                                double kulma = kulmaDegree / 180 * Math.PI;
                                minZ = Math.Min(minZ, cSSR.Z - paattymissyv * Math.Sin(kulma));
                            }
                            else
                            {
                                minZ = Math.Min(minZ, cSSR.Z - paattymissyv);
                            }
                        }
                        // Only the first non-empty date in the group is used. Everything from its
                        // first space on is cut away, provided that space lies past index 1, so a
                        // date-time string keeps only its date.
                        if (tutkpvm == string.Empty && string.Empty != DataBaseOperations.CheckStringColumn(dt, "tutkpvm", 0, ""))
                        {
                            tutkpvm = DataBaseOperations.CheckStringAndConvert(dt.Rows[0]["tutkpvm"], "");
                            if (tutkpvm != string.Empty)
                            {
                                int ind = tutkpvm.IndexOf(" ");
                                if (ind > 1)
                                {
                                    tutkpvm = tutkpvm.Substring(0, ind);
                                }
                            }
                            attribs.Add("D3VAL", tutkpvm);
                        }
                        // Looks up the person's name once per sheet; when the lookup fails or the
                        // name is empty, the code itself is shown.
                        if (pkairaaja == string.Empty && la_hloa != string.Empty)
                        {
                            DataTable personnelTable = general.getDataFromDb.SelectDataTable("Select nimi from so_personnel where henkilo = '" + EscapeSql(la_hloa) + "'");
                            if (personnelTable != null && personnelTable.Rows.Count > 0)
                            {
                                string kairaaja = DataBaseOperations.CheckStringColumn(personnelTable, "nimi", 0, "");
                                if (kairaaja != string.Empty)
                                {
                                    pkairaaja = kairaaja;
                                }
                                else
                                {
                                    pkairaaja = la_hloa;
                                }
                            }
                            else
                            {
                                pkairaaja = la_hloa;
                            }
                            attribs.Add("F1VAL", pkairaaja);
                        }
                        if (strLisatiedot == string.Empty)
                        {
                            // Built once per sheet: the sample number and a space when it is 0 or
                            // more, then the description. Number 3 with an empty description gives
                            // "3 ".
                            if (nayteNro >= 0 || la_selitys != string.Empty)
                            {
                                if (nayteNro >= 0)
                                    strLisatiedot = nayteNro.ToString() + " ";
                                strLisatiedot += la_selitys;
                                attribs.Add("F3VAL", strLisatiedot);
                            }
                        }

                        // SymIds below 1712, plus 1751 and 1754, add the start hole depth text
                        // from the shared record.
                        if (cSSR.SymId < 1712 || cSSR.SymId == 1751 || cSSR.SymId == 1754)
                        {
                            DataTable dt2 = general.getDataFromDb.SelectDataTable("Select * from SO_ALLCOMMON where PROJEKTI = '" + EscapeSql(cSSR.Project) + "' and KEYID = " + dt.Rows[0]["TTKEYID"].ToString());
                            if (dt2.Rows.Count >= 1)
                            {
                                attribs.Add("D4VAL", GeoImageHandler.GetStartHoleDepthInfo(dt2.Rows[0]));
                            }
                        }
                        if (pohjavpinta < -999)
                        {
                            pohjavpinta = DataBaseOperations.CheckDoubleColumn(dt, "pohjavpinta", 0, -999.9);
                        }
                        if (paattymistapa < 1)
                        {
                            paattymistapa = DataBaseOperations.CheckIntColumn(dt, 0, "paattymistapa", 0);
                        }
                        // Each row adds its type label, comma-separated, so a combined sheet lists
                        // every type in sorted row order.
                        if (strTyypit != string.Empty)
                        {
                            strTyypit += ", ";
                        }
                        strTyypit += general.soundingTypes.Labels[cSSR.ID];
                        // For 1715/1716 with the analysis report option, extra pages are drawn to
                        // the right of the sheet. Each page holds up to five sample columns, one
                        // per metering row in depth order, each with an attribute block and a
                        // curve.
                        if (soptDs.Section[0].AnalysisReport)
                        {
                            if (cSSR.SymId == 1715 || cSSR.SymId == 1716)
                            {
                                DataTable dt2 = general.getDataFromDb.SelectDataTable("Select * from " + cSSR.MeteringsTable + " where projekti = '" + EscapeSql(cSSR.Project) + "' and snr = " + cSSR.Snr.ToString() + " order by syvyys");
                                Attributes sheet4 = new Attributes();
                                // The first page sits one sheet width to the right of the group's
                                // sheet; later pages add further widths.
                                distanceBetweenMultiPlot = sheetWidth;
                                sheet4.Add("KKVAL", xkoord);
                                sheet4.Add("KJVAL", ykoord);
                                sheet4.Add("D1VAL", DataBaseOperations.CheckStringColumn(dt, "lahdetyo", 0, ""));
                                sheet4.Add("A3VAL", proj);
                                sheet4.Add("A2VAL", ty_nimi);
                                sheet4.Add("B2VAL", cSSR.X.ToString("F3"));
                                sheet4.Add("B3VAL", cSSR.Y.ToString("F3"));
                                sheet4.Add("B4VAL", cSSR.Z.ToString("F3"));
                                int page = 1;
                                sheet4.Add("A1VAL", page.ToString());
                                sheet4.Add("PVM", today);
                                Point3d drawPoint = new Point3d(ptNextSheetStart.X + distanceBetweenMultiPlot, ptNextSheetStart.Y, 0);
                                aci.Utility.InsertBlock(drawPoint, path, 1, 1, 0, rs.Layer, sheet4);
                                drawNpMultiPlotFrame(drawPoint);
                                string[] sheet4labels = { "a", "b", "c", "d", "e" };
                                int lIndex = 0;
                                for (int k = 0; k < dt2.Rows.Count; k++)
                                {
                                    DataRow row = dt2.Rows[k];
                                    Attributes sheet5_5 = new Attributes();
                                    sheet5_5.Add("N1", sheet4labels[lIndex]);
                                    string naytenr = DataBaseOperations.CheckStringAndConvert(row["naytenr"], "0").ToString();
                                    string labor = DataBaseOperations.CheckStringAndConvert(row["labor"], "");
                                    sheet5_5.Add("N2", naytenr + "/" + labor);
                                    sheet5_5.Add("N3", endPaal);
                                    double syv = DataBaseOperations.CheckDoubleAndConvert(row["syvyys"], 0);
                                    double syv2 = DataBaseOperations.CheckDoubleAndConvert(row["syvyys2"], 0);
                                    // When a deeper second depth exists, the midpoint is shown:
                                    // 2.0 and 3.0 give 2.50, and the level is Z − 2.5.
                                    if (syv2 > syv)
                                    {
                                        syv = (syv + syv2) / 2;
                                    }
                                    sheet5_5.Add("N4", syv.ToString("F2"));
                                    double taso = cSSR.Z - syv;
                                    sheet5_5.Add("N5", taso.ToString("F2"));

                                    // Every column shows the sounding's date, not a per-row one,
                                    // cut at the first space as above.
                                    if (string.Empty != DataBaseOperations.CheckStringColumn(dt, "tutkpvm", 0, ""))
                                    {
                                        string tutkpkm = DataBaseOperations.CheckStringAndConvert(dt.Rows[0]["tutkpvm"], "");
                                        if (tutkpkm != string.Empty)
                                        {
                                            int ind = tutkpkm.IndexOf(" ");
                                            if (ind > 1)
                                            {
                                                tutkpkm = tutkpkm.Substring(0, ind);
                                            }
                                        }
                                        sheet5_5.Add("N6", tutkpkm);
                                    }

                                    // Missing values read as -1. The first value is padded to a
                                    // fixed width, or replaced by six spaces, so the second value
                                    // stays aligned in the column.
                                    double VG_LB = DataBaseOperations.CheckDoubleAndConvert(row["VG_LB"], -1);
                                    double VGM_LB = DataBaseOperations.CheckDoubleAndConvert(row["VGM_LB"], -1);
                                    string vedenpitnesMita = string.Empty;
                                    if (VG_LB > 0)
                                    {
                                        vedenpitnesMita = VG_LB.ToString("F1").PadLeft(5) + " ";
                                    }
                                    else
                                    {
                                        vedenpitnesMita = "      ";
                                    }
                                    if (VGM_LB > 0)
                                    {
                                        vedenpitnesMita += VGM_LB.ToString("F1");
                                    }
                                    sheet5_5.Add("N7", vedenpitnesMita);

                                    double rsLb = DataBaseOperations.CheckDoubleAndConvert(row["RS_LB"], -1);
                                    // Only positive values are shown here, while the next two
                                    // fields accept 0 as a real value.
                                    if (rsLb > 0)
                                    {
                                        sheet5_5.Add("N8", rsLb.ToString("F2"));
                                    }
                                    double w_lb = DataBaseOperations.CheckDoubleAndConvert(row["W_LB"], -1);
                                    if (w_lb >= 0)
                                    {
                                        sheet5_5.Add("N9", w_lb.ToString("F1"));
                                    }
                                    double hu = DataBaseOperations.CheckDoubleAndConvert(row["HU_LB"], -1);
                                    if (hu >= 0)
                                    {
                                        sheet5_5.Add("N10", hu.ToString("F1"));
                                    }
                                    string rout = DataBaseOperations.CheckStringAndConvert(row["ROUT_LB"], "");
                                    // Case-insensitive: K or 1 gives one label, E or 0 the other,
                                    // and any other value leaves N11 out.
                                    rout = rout.ToUpper();
                                    if (rout == "K" || rout == "1")
                                    {
                                        sheet5_5.Add("N11", "ROUTIVA");
                                    }
                                    else if (rout == "E" || rout == "0")
                                    {
                                        sheet5_5.Add("N11", "ROUTIMATON");
                                    }
                                    string kl = DataBaseOperations.CheckStringAndConvert(row["KL_LB"], "");
                                    sheet5_5.Add("N12", kl);
                                    string hc = DataBaseOperations.CheckStringAndConvert(row["HC_LB"], "");
                                    sheet5_5.Add("N13", hc);
                                    string maalaji = DataBaseOperations.CheckStringAndConvert(row["maalaji"], "");
                                    sheet5_5.Add("N14", maalaji);
                                    string luok = DataBaseOperations.CheckStringAndConvert(row["F_LB"], "");
                                    sheet5_5.Add("N15", luok);
                                    // Each column is 25 units apart, starting 60 units in and
                                    // 211.5 units up from the page point.
                                    Point3d drawPoint2 = new Point3d(drawPoint.X + 60 + lIndex * 25, drawPoint.Y + 3.5 + 208, 0);
                                    aci.Utility.InsertBlock(drawPoint2, path2, 1, 1, 0, rs.Layer, sheet5_5);
                                    // The curve comes from the sample's rows above 0.0006, sorted
                                    // by size; fewer than two rows draw no curve.
                                    DataTable curve = general.getDataFromDb.SelectDataTable("Select SEULAKOKO, LAPAISY from SO_GRANULARITY where projekti = '" + EscapeSql(cSSR.Project) + "' and labor = '" + EscapeSql(labor) + "' and seulakoko > 0.0006 order by seulakoko");
                                    if (curve != null && curve.Rows.Count > 1)
                                    {
                                        PolyLine pl = new PolyLine();
                                        for (int l = 0; l < curve.Rows.Count; l++)
                                        {
                                            double seula = DataBaseOperations.CheckDoubleAndConvert(curve.Rows[l]["SEULAKOKO"], 0);
                                            // Points below 0.0007 or with a negative passing value
                                            // are skipped, so the polyline can end up with fewer
                                            // points than rows.
                                            if (seula < 0.0007)
                                                continue;
                                            double lapaisy = DataBaseOperations.CheckDoubleAndConvert(curve.Rows[l]["LAPAISY"], -1);
                                            if (lapaisy < 0)
                                                continue;
                                            // Size maps on a log10 scale at 27.5 units per decade,
                                            // and the percentage maps linearly at 56.25 units per
                                            // 100. Example: size 1 gives x = 3.222·27.5 + 21.6926
                                            // ≈ 110.30, and 50 gives y = 28.125 + 42.04 = 70.165.
                                            double x = (Math.Log10(seula) + 3.222) * 27.5 + 27.72 - 6.0274;
                                            double y = lapaisy * 56.25 / 100 + 49.04 - 7;
                                            pl.Append(new Point3d(drawPoint.X + x, drawPoint.Y + y, 0));
                                        }
                                        if (pl.Count > 1)
                                        {
                                            Line l1 = new Line(new Point3d(drawPoint2.X + 2.5, drawPoint2.Y + 1, 0), new Point3d(drawPoint2.X + 22, drawPoint2.Y + 1, 0));
                                            // The column's linetype is set on rs and left set, so
                                            // it is also the shared style's linetype for later
                                            // draws.
                                            rs.LineType = new LineType(GetSheetViaLineType(lIndex));
                                            aci.Renderer.Draw(l1, rs);
                                            aci.Renderer.Draw(pl, rs);
                                        }
                                    }
                                    lIndex++;
                                    // A new page is started after five columns only when rows
                                    // remain, so exactly five rows never leave an empty trailing
                                    // page.
                                    if (lIndex == 5)
                                    {
                                        if (k < dt2.Rows.Count - 1)
                                        {
                                            distanceBetweenMultiPlot += sheetWidth;
                                            page++;
                                            drawPoint = new Point3d(ptNextSheetStart.X + distanceBetweenMultiPlot, ptNextSheetStart.Y, 0);
                                            sheet4.Add("A1VAL", page.ToString());
                                            aci.Utility.InsertBlock(drawPoint, path, 1, 1, 0, rs.Layer, sheet4);
                                            drawNpMultiPlotFrame(drawPoint);
                                            lIndex = 0;
                                        }
                                    }
                                }
                            }
                        }
                        // Graph sheet: one per qualifying row. The header repeats the first row's
                        // fields, and the pipe fields are blanked for 1750.
                        if (isSoundingTypeIsPohjavesi)
                        {
                            Attributes sheet1 = new Attributes();
                            sheet1.Add("KKVAL", xkoord);
                            sheet1.Add("KJVAL", ykoord);
                            sheet1.Add("D1VAL", lahdetyo);
                            sheet1.Add("A3VAL", proj);
                            sheet1.Add("A2VAL", ty_nimi);
                            sheet1.Add("B2VAL", cSSR.X.ToString("F3"));
                            sheet1.Add("B3VAL", cSSR.Y.ToString("F3"));
                            sheet1.Add("B4VAL", cSSR.Z.ToString("F3"));
                            sheet1.Add("E1VAL", pVgL);
                            sheet1.Add("E2VAL", pVg);
                            sheet1.Add("E3VAL", pVgS);
                            sheet1.Add("PVM", today);
                            if (cSSR.SymId != 1750)
                            {
                                sheet1.Add("E1VAL", pVgL);
                                sheet1.Add("E2VAL", pVg);
                                sheet1.Add("E3VAL", pVgS);
                            }
                            else
                            {
                                sheet1.Add("E1VAL", "");
                                sheet1.Add("E2VAL", "");
                                sheet1.Add("E3VAL", "");
                            }
                            string titleBasedOnType = "";
                            switch (cSSR.ID)
                            {
                                case "vo":
                                    titleBasedOnType = "Orsivesimittaus";
                                    break;
                                case "vp":
                                    titleBasedOnType = "Pohjavesimittaus";
                                    break;
                                case "vpk":
                                    titleBasedOnType = "Kalliopohjaveden mittaus";
                                    break;
                                case "hu":
                                    titleBasedOnType = "Huokosilmamittaus";
                                    break;
                                case "hv":
                                    titleBasedOnType = "Huokosveden paine";
                                    break;
                                case "pm":
                                    titleBasedOnType = "Painuma";
                                    break;
                                case "vk":
                                    titleBasedOnType = "Vedenkorkeuden mittaus";
                                    break;
                            }
                            sheet1.Add("TUTKIMUSTYYPPI", titleBasedOnType);
                            // The graph block sits 15 units left of the sheet start, and the graph
                            // is drawn only when the insert returns an object.
                            Point3d drawPoint1 = new Point3d(ptNextSheetStart.X - 15, ptNextSheetStart.Y, 0);
                            if (aci.Utility.InsertBlock(drawPoint1, path3, 1, 1, 0, sheetBlockLayer, sheet1) != null)
                            {
                                drawNpMultiPlotFrame(ptNextSheetStart);
                                string dateStr1 = "";
                                if (soptDs.Section[0].GWGraphTimeLimit)
                                {//create date limit queries when data queried
                                    DateTime begin = soptDs.Section[0].BeginDate;
                                    DateTime end = soptDs.Section[0].EndDate;
                                    dateStr1 = " and pvm between to_date('" + begin.Day.ToString().PadLeft(2, '0') + "." + begin.Month.ToString().PadLeft(2, '0') + "." + begin.Year.ToString() + "','DD.MM.YYYY') and to_date('" + end.Day.ToString().PadLeft(2, '0') + "." + end.Month.ToString().PadLeft(2, '0') + "." + end.Year.ToString() + "','DD.MM.YYYY')";
                                }

                                string pvAPaineString = "";
                                if (cSSR.ID == "hv")
                                {
                                    pvAPaineString = ",paine";
                                }
                                // hv also selects paine. Ordering by date hands GetOrderedGraph
                                // the readings in time order.
                                string sqlStr = "Select " + pohjavMetricType + pvAPaineString + ",pvm, kommentti from " + cSSR.MeteringsTable + " where projekti = '" + EscapeSql(cSSR.Project) + "' and snr = " + cSSR.Snr.ToString() + dateStr1 + " order by pvm";

                                DataTable dt3 = general.getDataFromDb.SelectDataTable(sqlStr);
                                List<LineToDraw> lines = MultiLineDiagramHelper.GetOrderedGraph(dt3, measurementHeigthOffset);
                                // The first five multi-point lines get types 2 to 6; after that
                                // isInSameGraph is false and every later multi-point line gets
                                // type 2. Single-point lines are tagged CONTINUOUS.
                                int colorIndex = 2;
                                bool isInSameGraph = true;

                                for (int ltd = 0; ltd < lines.Count; ltd++)//assign line types
                                {
                                    if (lines[ltd].pointList.Count >= 2)
                                    {
                                        lines[ltd].tag = (LineTypeName)colorIndex;
                                        if (isInSameGraph)
                                        {
                                            colorIndex++;
                                            if (colorIndex == 7)
                                            {
                                                colorIndex = 2;
                                                isInSameGraph = false;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        lines[ltd].tag = LineTypeName.CONTINUOUS;//invisible continous with 1 point
                                    }
                                }
                                // The graph box's right edge lies 145 units in from the block
                                // point and 25 units up; it is 105 wide in X and 231.953 long in
                                // Y.
                                Point3d diagram_pt = new Point3d(drawPoint1.X + 145, drawPoint1.Y + 25, 0);
                                double width = 105; //max width
                                double length = 231.953;
                                // hv gets a legend of two entries per row, 5 units apart. Example:
                                // 5 lines need 3 rows, so 15 + 3 units come off the graph width
                                // (105 → 87). The legend box is then placed 90 units to the left.
                                if (isSoundingTypeHV && lines.Count != 0)
                                {
                                    int legend_column_max = 2;
                                    Point3d legend_pt = new Point3d(diagram_pt);
                                    int rows = (lines.Count + legend_column_max - 1) / legend_column_max;
                                    double legend_vgap = 5;
                                    double legend_width = rows * legend_vgap;
                                    double margin = 3;
                                    width -= (legend_width + margin);
                                    legend_pt.X -= (width + margin);
                                    DrawBox(legend_pt, length, legend_width);
                                    for (int ltd = 0; ltd < lines.Count; ltd++)
                                    {
                                        Point3d ptx = new Point3d(legend_pt);
                                        int col = (lines.Count + legend_column_max - 1) / legend_column_max - ltd / legend_column_max - 1;
                                        ptx.X -= (col * legend_vgap + legend_vgap / 2);
                                        ptx.Y += 5;
                                        if (ltd % 2 == 1)
                                        {
                                            ptx.Y += length / 2;
                                        }
                                        DrawLegend(ptx, lines[ltd].label, (LineTypeName)lines[ltd].tag);
                                    }
                                }
                                DrawBox(diagram_pt, length, width);
                                Point3d pt_max = new Point3d(diagram_pt.X, diagram_pt.Y + 5, 0);
                                Point3d pt_min = new Point3d(diagram_pt.X, diagram_pt.Y + length - 5, 0);
                                Point3d pt_endMeterStarts = new Point3d(diagram_pt.X - 5, diagram_pt.Y, 0);
                                Point3d pt_endMeterEnd = new Point3d(diagram_pt.X - width + 5, diagram_pt.Y, 0);
                                // Equal dates would make the day span zero and daysStep infinite,
                                // so the span is widened by a day on each side.
                                if (pvmL == pvmA)
                                {
                                    pvmL = pvmL.AddDays(1);
                                    pvmA = pvmA.AddDays(-1);
                                }
                                TimeSpan timeRange = pvmL - pvmA;
                                // Units per day along Y and per value unit along X, each over the
                                // box size minus 10. Example: 30 days give 221.953 / 30 ≈ 7.40 per
                                // day, and a range of 3 over width 105 gives 95 / 3 ≈ 31.67 per
                                // unit.
                                double daysStep = (length - 10) / timeRange.TotalDays;
                                double sStep = (width - 10) / (maxValueGW - minValueGW);
                                Line l = new Line(new Point3d(pt_max.X - 1, pt_max.Y, 0), new Point3d(pt_max.X + 1, pt_max.Y, 0));
                                aci.Renderer.Draw(l, rs);
                                GARNOTRO.Base.Drawing.Entity.Text t = new GARNOTRO.Base.Drawing.Entity.Text(pvmA.Day.ToString().PadLeft(2, '0') + "." + pvmA.Month.ToString().PadLeft(2, '0') + "." + pvmA.Year.ToString(), new Point3d(pt_max.X + 2, pt_max.Y, 0), 2.5);
                                t.Justify = GARNOTRO.Base.Drawing.Entity.Text.JustifyType.TopLeft;
                                aci.Renderer.Draw(t, rs);
                                l = new Line(new Point3d(pt_min.X - 1, pt_min.Y, 0), new Point3d(pt_min.X + 1, pt_min.Y, 0));
                                aci.Renderer.Draw(l, rs);
                                t = new GARNOTRO.Base.Drawing.Entity.Text(pvmL.Day.ToString().PadLeft(2, '0') + "." + pvmL.Month.ToString().PadLeft(2, '0') + "." + pvmL.Year.ToString(), new Point3d(pt_min.X + 2, pt_min.Y, 0), 2.5);
                                t.Justify = GARNOTRO.Base.Drawing.Entity.Text.JustifyType.TopLeft;
                                aci.Renderer.Draw(t, rs);
                                // pm reverses the scale labels so they match its reversed X
                                // placement below.
                                DrawYAxisScale(diagram_pt, length, width, minValueGW, maxValueGW, isSountingTypePM);
                                RenderSettings rsl = new RenderSettings();
                                rsl.Layer = "G01763D";
                                for (int ltd = 0; ltd < lines.Count; ltd++)
                                {
                                    PolyLine pl = new PolyLine();
                                    List<PolyLine> bl = new List<PolyLine>();
                                    // limit_pt_max holds the Y of the last date label. A new date
                                    // label needs more than 7.5 units of clearance from it and
                                    // from the far end, which keeps labels from overlapping.
                                    Point3d limit_pt_max = new Point3d(pt_endMeterStarts.X, pt_max.Y, 0);
                                    double max_y = limit_pt_max.Y;
                                    double min_y = pt_min.Y;
                                    limit_pt_max.Y -= 7.6;
                                    pt_min.Y += 7.51;
                                    LineToDraw ltdv = lines[ltd];
                                    LineTypeName colLSTypeName = (LineTypeName)ltdv.tag;
                                    for (int k = 0; k < ltdv.pointList.Count; k++)
                                    {
                                        bool dontDrawLine = false;
                                        DataRow row = dt3.Rows[k];
                                        DateTime curTime = ltdv.pointList[k].date;
                                        double syvyys = ltdv.pointList[k].syvyys;
                                        // Values below -9999 are gaps: the current polyline is put
                                        // aside and a new one starts, so the line breaks there.
                                        // The gap's comment, or a default note, is drawn at
                                        // mid-width.
                                        if (syvyys < -9999)
                                        {
                                            dontDrawLine = true;
                                        }
                                        string comment = ltdv.pointList[k].comment;
                                        if (comment != string.Empty)
                                        {
                                            comment = " (" + comment + ") ";
                                        }

                                        TimeSpan timeDif = curTime - pvmA;
                                        double deltaDays = timeDif.TotalDays;
                                        // Y grows with elapsed days from the start date. X moves
                                        // left from the scale start as the value rises above the
                                        // minimum, or for pm as it falls below the maximum.
                                        // Example: value 4 with min 2 and 31.67 per unit lands
                                        // 63.3 units left.
                                        double curY = pt_max.Y + deltaDays * daysStep;
                                        double curX;
                                        if (!isSountingTypePM)
                                            curX = pt_endMeterStarts.X - (syvyys - minValueGW) * sStep;
                                        else
                                            curX = pt_endMeterStarts.X - (maxValueGW - syvyys) * sStep;
                                        if (dontDrawLine && comment == string.Empty)
                                        {
                                            comment = " (tieto puuttuu) ";
                                        }
                                        if (dontDrawLine)
                                        {
                                            bl.Add(pl);
                                            pl = new PolyLine();
                                            curX = (pt_endMeterEnd.X + pt_endMeterStarts.X) / 2;
                                            Point3d ptStop = new Point3d(curX, curY, 0);
                                            Point3d pt3 = new Point3d(curX + 5, curY, 0);
                                            GARNOTRO.Base.Drawing.Entity.Text bText;
                                            bText = new GARNOTRO.Base.Drawing.Entity.Text(comment, pt3, 2.0);
                                            bText.Justify = GARNOTRO.Base.Drawing.Entity.Text.JustifyType.TopLeft;
                                            aci.Renderer.Draw(bText, rsl);
                                            // A gap still gets a date label when there is room,
                                            // and it moves the label limit like a real point.
                                            if (curY - limit_pt_max.Y > 7.5 && pt_min.Y - curY > 7.5)
                                            {
                                                t = new GARNOTRO.Base.Drawing.Entity.Text(curTime.Day.ToString().PadLeft(2, '0') + "." + curTime.Month.ToString().PadLeft(2, '0') + "." + curTime.Year.ToString(), new Point3d(pt_max.X + 2, curY, 0), 2.5);
                                                t.Justify = GARNOTRO.Base.Drawing.Entity.Text.JustifyType.TopLeft;
                                                if (curY - max_y > 7.5 && min_y - curY > 3.5)
                                                {
                                                    aci.Renderer.Draw(t, rs);
                                                    DrawLine(new Point3d(pt_min.X - 1, curY, 0), new Point3d(pt_min.X + 1, curY, 0));
                                                }
                                                limit_pt_max.Y = curY;
                                                limit_pt_max.X = curX;
                                            }
                                        }
                                        else
                                        {
                                            Point3d pt2 = new Point3d(curX, curY, 0);
                                            pl.Append(pt2);
                                            // Every plotted point is drawn, but the circle, the
                                            // value text and the date label appear only when there
                                            // is room for the date label.
                                            aci.Renderer.Draw(pt2, rs);
                                            if (curY - limit_pt_max.Y > 7.5 && pt_min.Y - curY > 7.5)
                                            {
                                                t = new GARNOTRO.Base.Drawing.Entity.Text(curTime.Day.ToString().PadLeft(2, '0') + "." + curTime.Month.ToString().PadLeft(2, '0') + "." + curTime.Year.ToString(), new Point3d(pt_max.X + 2, curY, 0), 2.5);
                                                t.Justify = GARNOTRO.Base.Drawing.Entity.Text.JustifyType.TopLeft;
                                                if (curY - max_y > 7.5 && min_y - curY > 3.5)
                                                {
                                                    aci.Renderer.Draw(t, rs);
                                                    DrawLine(new Point3d(pt_min.X - 1, curY, 0), new Point3d(pt_min.X + 1, curY, 0));
                                                }
                                                drawSheetCircle(pt2, 0.5, rsl);
                                                if (!isSoundingTypeHV)
                                                {
                                                    Point3d pt3 = new Point3d(curX + 5, curY, 0);
                                                    GARNOTRO.Base.Drawing.Entity.Text bText;
                                                    bText = new GARNOTRO.Base.Drawing.Entity.Text(syvyys.ToString("F2") + comment, pt3, 2.0);
                                                    bText.Justify = GARNOTRO.Base.Drawing.Entity.Text.JustifyType.TopLeft;
                                                    // Near the right end (under 40 units), the value
                                                    // text flips to the left of the point,
                                                    // right-justified, with the comment placed before
                                                    // the number.
                                                    if ((pt_endMeterStarts.X - curX) < 40)
                                                    {
                                                        pt3.X = curX - 5;
                                                        bText = new GARNOTRO.Base.Drawing.Entity.Text(comment + syvyys.ToString("F2"), pt3, 2.0);
                                                        bText.Justify = GARNOTRO.Base.Drawing.Entity.Text.JustifyType.TopRight;
                                                    }
                                                    aci.Renderer.Draw(bText, rsl);
                                                }
                                                limit_pt_max.Y = curY;
                                                limit_pt_max.X = curX;
                                            }
                                            else
                                            {
                                                // A crowded point shows only its comment, and only
                                                // when it has one.
                                                if (comment != string.Empty)
                                                {
                                                    Point3d pt3 = new Point3d(curX + 5, curY, 0);
                                                    GARNOTRO.Base.Drawing.Entity.Text bText;
                                                    bText = new GARNOTRO.Base.Drawing.Entity.Text(comment, pt3, 2.0);
                                                    bText.Justify = GARNOTRO.Base.Drawing.Entity.Text.JustifyType.TopLeft;
                                                    if ((pt_endMeterStarts.X - curX) < 40)
                                                    {
                                                        pt3.X = curX - 5;
                                                        bText = new GARNOTRO.Base.Drawing.Entity.Text(comment, pt3, 2.0);
                                                        bText.Justify = GARNOTRO.Base.Drawing.Entity.Text.JustifyType.TopRight;
                                                    }
                                                    aci.Renderer.Draw(bText, rsl);
                                                }
                                            }
                                        }
                                    }
                                    // The last segment is kept too; only segments with two or more
                                    // points are drawn, in the line's assigned type.
                                    bl.Add(pl);
                                    foreach (PolyLine b in bl)
                                    {
                                        if (b.Count > 1)
                                        {
                                            rs.LineType = new LineType(colLSTypeName);
                                            aci.Renderer.Draw(b, rs);
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Non-graph rows draw one depth sheet, after the group's last row,
                            // using values gathered from every row.
                            if (j == spList.Count - 1)
                            {
                                if (pohjavpinta > -999)
                                {
                                    attribs.Add("D2VAL", pohjavpinta.ToString("F2"));
                                }
                                // Codes outside the table fall back to 0, which is an empty entry.
                                if (paattymistapa < 0 || paattymistapa >= terminationText.Length)
                                    paattymistapa = 0;
                                attribs.Add("E4VAL", terminationText[paattymistapa]);
                                attribs.Add("F2VAL", strTyypit);
                                zHeight = maxZ - minZ;
                                int tempScaleY = GBL.SheetScaleY;
                                if (GBL.SheetAutomaticScaleY)
                                {
                                    // Picks the smallest multiple of 50 for which zHeight·1000 /
                                    // scale ≤ 160. Example: a height of 12 gives 240 at 50 and 120
                                    // at 100, so the scale is 100. The original scale is restored
                                    // after the sheet, so auto scaling affects only this sheet.
                                    int scaleTestLimit = 50;
                                    while (zHeight * 1000 / scaleTestLimit > 160)
                                    {
                                        scaleTestLimit += 50;
                                    }
                                    GBL.SheetScaleY = scaleTestLimit;
                                }
                                attribs.Add("MITTAKAAVA", " 1:" + GBL.SheetScaleY.ToString());
                                attribs.Add("PVM", today);
                                // The diagram top sits 190 above the sheet corner, lowered by the
                                // last row's drop below maxZ at the sheet scale. Example: maxZ 20,
                                // Z 19, scale 100 → 10 units lower.
                                double nextTop = ptNextSheetStart.Y + 190;
                                nextTop -= (maxZ - cSSR.Z) * 1000 / GBL.SheetScaleY;
                                string path4 = Path.Combine(Globals.LocalizedSheetSymbolPath, "lomakeb." + Soundings.GBL.SymbolExtension);
                                aci.Utility.InsertBlock(ptNextSheetStart, path4, 1, 1, 0, sheetBlockLayer, attribs);
                                drawNpMultiPlotFrame(ptNextSheetStart);
                                drawHandler.DrawSheetDiagrams(spList, new Point3d(ptNextSheetStart.X + 85, nextTop, 0), ref GBL, soptDs);
                                Point3d ptz = new Point3d(ptNextSheetStart.X + 85, nextTop, 0);
                                // Grid levels start at ceil(maxZ) cut down to a multiple of 5 by
                                // integer division (23.4 → 24 → 20; −3 → 0) and step down by 5
                                // while above minZ. Only levels below the last row's Z are drawn,
                                // each as a dashed line with its value.
                                double z = (int)Math.Ceiling(maxZ) / 5 * 5;
                                RenderSettings rsl = new RenderSettings();
                                rsl.Layer = sheetBlockLayer;
                                rsl.LineType = new LineType(LineTypeName.DASHED);
                                while (z > minZ)
                                {
                                    if (z < cSSR.Z)
                                    {
                                        double d = (cSSR.Z - z) * 1000 / GBL.SheetScaleY;
                                        Line l = new Line(new Point3d(ptz.X - 40, ptz.Y - d, 0), new Point3d(ptz.X + 40, ptz.Y - d, 0));
                                        aci.Renderer.Draw(l, rsl);
                                        GARNOTRO.Base.Drawing.Entity.Text t = new GARNOTRO.Base.Drawing.Entity.Text(z.ToString("F0"), new Point3d(ptz.X - 40, ptz.Y - d + 1, 0), 2.5);
                                        aci.Renderer.Draw(t, rsl);
                                    }
                                    z -= 5;
                                }
                                GBL.SheetScaleY = tempScaleY;
                            }
                        }
                    }
                    // After each sheet the group list is cleared and the start point moves on.
                    aci.Utility.Redraw();
                    spList = new List<SoundingsRow>();
                    // The start moves one sheet width plus any analysis pages: two pages put the
                    // next sheet 220 + 440 = 660 units further.
                    ptNextSheetStart.X += (sheetWidth + distanceBetweenMultiPlot);
                    distanceBetweenMultiPlot = 0;
                }
            }
            aci.Utility.Redraw();
            return ptNextSheetStart;
        }
        /// <summary>
        /// Draws a 180 × 270.5 frame placed 7 units in and 1.5 units up from pt, on its own layer.
        /// It then tags the frame with the next sequential id as xdata under its own app name.
        /// </summary>
        private void drawNpMultiPlotFrame(Point3d pt)
        {
            PolyLine pl = new PolyLine();
            pl.Append(new Point3d(pt.X + 7, pt.Y + 1.5, 0));
            pl.Append(new Point3d(pt.X + 7 + 180, pt.Y + 1.5, 0));
            pl.Append(new Point3d(pt.X + 7 + 180, pt.Y + 1.5 + 270.5, 0));
            pl.Append(new Point3d(pt.X + 7, pt.Y + 272, 0));
            pl.MakeClosed();
            RenderSettings rs1 = new RenderSettings();
            rs1.Layer = "G01770S";
            sheetNo++;
            string pl_id = "L" + sheetNo.ToString().PadLeft(5, '0');
            ObjectId id = aci.Renderer.Draw(pl, rs1);
            AddXdata2(new Xdata("MILEREX_Multiplot", "Lomakkeet", Xdata.Types.VALUE_STRING, pl_id), id);
        }
        //Draw circle using two arcs
        private void drawSheetCircle(Point3d p, double radius, RenderSettings rs)
        {
            // Builds two arcs of the given radius over the same horizontal chord, in opposite
            // directions, and merges them into one PolyArc. It draws through Soundings.SCad.aci,
            // not this instance's aci.
            Point3d p1 = new Point3d(p.X - radius, p.Y, 0);
            Point3d p2 = new Point3d(p.X + radius, p.Y, 0);
            Arc arc1 = new Arc(radius, new Line(p1, p2));
            Arc arc2 = new Arc(radius, new Line(p2, p1));
            PolyArc circle = new PolyArc(arc1);
            circle.Merge(arc2, true);
            Soundings.SCad.aci.Renderer.Draw(circle, rs);
        }
        private string DateTimeForUs(DateTime zeit)
        {
            return zeit.Date.ToString().PadLeft(2, '0') + zeit.Month.ToString().PadLeft(2, '0') + zeit.Year.ToString();
        }
        /// <summary>
        /// Writes one named value as a brace-delimited group under the given app name. Returns
        /// false when the id is not an AutoCAD id or the object does not open as an Entity, and
        /// true otherwise.
        /// </summary>
        private bool AddXdata2(Xdata xdata, ObjectId objId)
        {
            GARNOTRO.Base.Drawing.AutocadSpecific.AutocadObjectId id = objId as GARNOTRO.Base.Drawing.AutocadSpecific.AutocadObjectId;
            if (id == null)
                return false;
            using (TransactionHelper helper = new TransactionHelper())
            {
                Entity ent = helper.CurTransaction.GetObject(id.AcadObjId, OpenMode.ForWrite) as Entity;
                if (ent == null) //the object was probably erased
                    return false;
                //Write XData
                ResultBuffer rd = new ResultBuffer(new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.ExtendedDataRegAppName, xdata.AppName));
                rd.Add(new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.ExtendedDataControlString, "{"));
                rd.Add(new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.ExtendedDataAsciiString, xdata.Name.ToString()));
                rd.Add(new TypedValue((int)xdata.Type, xdata.Value));
                rd.Add(new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.ExtendedDataControlString, "}"));
                // The buffer starts with the app-name entry; WriteXData depends on that when it
                // merges with existing data.
                WriteXData(xdata.AppName, ent, rd, helper.CurTransaction);
            }
            return true;
        }
        /// <summary>
        /// Registers the app name if needed, since AutoCAD rejects xdata for unregistered apps.
        /// With no existing data for the app, rb becomes its xdata. Otherwise rb's items after the
        /// leading app-name entry are appended to the existing buffer, so earlier groups survive:
        /// existing {A} plus new {B} gives the app name, {A}, {B}.
        /// </summary>
        private void WriteXData(string xdataAppName, DBObject obj, ResultBuffer rb, Transaction tr)
        {
            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            RegAppTable rat = tr.GetObject(doc.Database.RegAppTableId, OpenMode.ForRead) as RegAppTable;
            if (!rat.Has(xdataAppName))
            {
                RegAppTableRecord ratr = new RegAppTableRecord();
                ratr.Name = xdataAppName;
                rat.UpgradeOpen();
                rat.Add(ratr);
                tr.TransactionManager.AddNewlyCreatedDBObject(ratr, true);
            }
            ResultBuffer rdNew = obj.GetXDataForApplication(xdataAppName);
            if (rdNew == null)
            {
                obj.XData = rb;
                return;
            }
            ResultBufferEnumerator rbe = rb.GetEnumerator();
            // Skips the first item because the existing buffer already starts with its own
            // app-name entry.
            bool first = true;
            while (rbe.MoveNext())
            {
                if (first)
                {
                    first = false;
                }
                else
                {
                    rdNew.Add(rbe.Current);
                }
            }
            obj.XData = rdNew;
        }
        /// <summary>
        /// Lets the user pick sounding entities and batches the distinct picks by type. Each batch
        /// queries the type's table joined with so_location for coordinates, and every result row
        /// becomes a SoundingsRow. proj is used with LIKE, so wildcards in it widen the match. An
        /// empty selection returns an empty list.
        /// </summary>
        public List<SoundingsRow> SelectSoundings(string prompt, string proj, string layer)
        {
            List<SoundingsRow> spList = new List<SoundingsRow>();
            Autodesk.AutoCAD.EditorInput.Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            List<string[]> selectedSoundings = Soundings.SCad.GetProSnrSymid(prompt, layer);
            if (selectedSoundings.Count > 0)
            {
                ed.WriteMessage("\nHetkinen..");
                var selectionDictionary = SelectionToQueryListsByType(selectedSoundings);
                foreach (var keyValPair in selectionDictionary)
                {
                    string type = keyValPair.Key;
                    string table = general.soundingTypes.Soundings[type];
                    foreach (StringBuilder query in keyValPair.Value)
                    {
                        // The IN clause compares (projekti, snr) as pairs against the
                        // "('project','snr')" tuples built by AddToQueryLists.
                        string sqlString = "Select a.projekti, a.snr, xkoord, ykoord, zkoord from " + table + " a,so_location b where a.projekti = b.projekti and a.snr = b.snr and a.projekti like '" + EscapeSql(proj) + "' and (b.projekti, b.snr) in (" + query + ")";
                        DataTable rtDataTable = general.getDataFromDb.SelectDataTable(sqlString);
                        if (rtDataTable != null)
                        {
                            foreach (DataRow row in rtDataTable.Rows)
                            {
                                SoundingsRow rtSoundingsRow = new SoundingsRow(type);
                                rtSoundingsRow.Alength = 0;
                                rtSoundingsRow.Blength = 0;
                                rtSoundingsRow.Project = row["projekti"].ToString();
                                // int.Parse and double.Parse throw on null or non-numeric values,
                                // so every returned row needs an SNR and all three coordinates.
                                rtSoundingsRow.Snr = int.Parse(row["snr"].ToString());
                                rtSoundingsRow.SoundingsTable = table;
                                rtSoundingsRow.MeteringsTable = general.soundingTypes.Measurements[type];
                                rtSoundingsRow.SymId = int.Parse(general.soundingTypes.Symbols[type]);
                                rtSoundingsRow.X = double.Parse(row["xkoord"].ToString());
                                rtSoundingsRow.Y = double.Parse(row["ykoord"].ToString());
                                rtSoundingsRow.Z = double.Parse(row["zkoord"].ToString());
                                spList.Add(rtSoundingsRow);
                            }
                        }
                    }
                }
            }
            ed.WriteMessage("\n");
            return spList;
        }
        #endregion

        #region queryUtilities
        /// <summary>
        /// Example of the batch limit: a shortest project "P1" with snr 12 gives (2 + 2 + 7)·200 =
        /// 2200 characters, where 7 covers the quotes, comma and brackets. Min throws on an empty
        /// list, so at least one row must be passed.
        /// </summary>
        public static Dictionary<string, List<StringBuilder>> SoundingRowsToQueryListsByType(List<SoundingsRow> soundingRows)
        {
            // converts given rows into grouped lists by sounding ID

            Dictionary<string, List<StringBuilder>> soundingQueryListsByType = new Dictionary<string, List<StringBuilder>>();
            // search for smallest query length as minimum value and x200 for query max length for reasonable amounts of StringBuilders
            int queryListMaxLength = soundingRows.Min(x => x.Project.Length + x.Snr.ToString().Length + 7) * 200;
            foreach (SoundingsRow soundingsRow in soundingRows)
            {
                AddToQueryLists(soundingsRow.ID, soundingsRow.Project, soundingsRow.Snr.ToString(), soundingQueryListsByType, queryListMaxLength);
            }
            return soundingQueryListsByType;
        }

        /// <summary>
        /// Reads the four-slot arrays from GetProSnrSymid. A blank ID falls back to the type found
        /// for LAJI, and LAJI 1720 is always queued under the types for both 1718 and 1719. The
        /// list must be non-empty and have non-null project and snr, or the length computation
        /// throws.
        /// </summary>
        public static Dictionary<string, List<StringBuilder>> SelectionToQueryListsByType(List<string[]> selectedSoundings)
        {
            // converts given selection into grouped lists by sounding ID

            Dictionary<string, List<StringBuilder>> soundingQueryListsByType = new Dictionary<string, List<StringBuilder>>();
            // search for smallest query length as minimum value and x200 for query max length for reasonable amounts of StringBuilders
            int queryListMaxLength = selectedSoundings.Min(x => x[0].Length + x[1].Length + 7) * 200;
            foreach (string[] selectedSounding in selectedSoundings)
            {
                string proj = selectedSounding[0];
                string snr = selectedSounding[1];
                string laji = selectedSounding[2];
                string id = selectedSounding[3];
                if (string.IsNullOrWhiteSpace(id))
                {
                    id = general.soundingTypes.SymbolsReverse[laji];
                }
                string alternativeSoundingId = null;
                if (laji == "1720")
                {
                    id = general.soundingTypes.SymbolsReverse["1718"];
                    alternativeSoundingId = general.soundingTypes.SymbolsReverse["1719"];
                }
                AddToQueryLists(id, proj, snr, soundingQueryListsByType, queryListMaxLength);
                // AddToQueryLists ignores a null type, so this call acts only for 1720.
                AddToQueryLists(alternativeSoundingId, proj, snr, soundingQueryListsByType, queryListMaxLength);
            }
            return soundingQueryListsByType;
        }

        /// <summary>
        /// Appends one "('project','snr')" tuple to the type's newest batch, creating the type's
        /// list on first use. A new batch starts once the current one is already longer than the
        /// limit, so a batch can pass the limit by one tuple. Example with limit 20: three tuples
        /// like "('A','1')" reach 29 characters, so the fourth starts a new builder.
        /// </summary>
        public static void AddToQueryLists(string soundingType, string projectName, string snr, Dictionary<string, List<StringBuilder>> soundingQueryListsByType, int queryListMaxLength)
        {
            if (soundingType == null) return;

            if (!soundingQueryListsByType.TryGetValue(soundingType, out List<StringBuilder> innerList))
            {
                innerList = new List<StringBuilder>() { new StringBuilder() };
                soundingQueryListsByType[soundingType] = innerList;
            }

            StringBuilder latestStringBuilder = innerList.Last();
            if (latestStringBuilder.Length > queryListMaxLength)
            {
                latestStringBuilder = new StringBuilder();
                innerList.Add(latestStringBuilder);
            }
            if (latestStringBuilder.Length != 0)
            {
                latestStringBuilder.Append(",");
            }
            latestStringBuilder.Append("('" + EscapeSql(projectName) + "','" + EscapeSql(snr) + "')");
        }

        /// <summary>
        /// Doubles single quotes so the value can sit inside a quoted SQL literal: "a'b" becomes
        /// "a''b". null is returned as null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? value : value.Replace("'", "''");
        }

        /// <summary>
        /// True only for non-empty names made of letters, digits and underscores.
        /// char.IsLetterOrDigit also accepts non-ASCII letters such as "ä".
        /// </summary>
        private static bool IsSqlIdentifier(string name)
        {
            return !string.IsNullOrEmpty(name) && name.All(c => char.IsLetterOrDigit(c) || c == '_');
        }

        #endregion
    }
}
