/*
 * Registers the plugin's command-line commands, each a static or instance method tagged with
 * CommandMethod that reads or writes InfraModel files, or edits entities in the active drawing.
 * Most commands follow one pattern: return silently when no document is active, gather input
 * through the Drawing prompt and selection helpers or through InfraModelFile.Load, then do the
 * work inside a single transaction. That transaction is committed once after the loop, and the
 * counts are reported with Drawing.WriteLine. The only state shared between commands is the two
 * layer names. The draw commands create objects on those layers, and the matching erase commands
 * filter on the same names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Windows;
using Group = System.Tuple<string, Autodesk.AutoCAD.DatabaseServices.ObjectId>;
using Document = Autodesk.AutoCAD.ApplicationServices.Document;
using Entry = System.Tuple<string, System.Collections.Generic.List<Autodesk.AutoCAD.DatabaseServices.ObjectId>>;

namespace StringLineEditor
{
    /// <summary>
    /// Holds only command entry points. Every command builds its own InfraModelFile, selection and
    /// transaction, so no data carries over from one command run to the next.
    /// </summary>
    public class MILEREXCommands
    {
        /// <summary>
        /// The flow-arrow draw command creates this layer and the flow-arrow erase command erases
        /// by it, so changing the name affects both commands at once.
        /// </summary>
        private static readonly string flowArrowLayerName = "Virtaussuuntanuolet";
        /// <summary>
        /// Shared the same way by the slope-mark draw and erase commands; marks drawn under an
        /// older name would no longer be found by the erase command.
        /// </summary>
        private static readonly string SlopeDirectionMarksLayerName = "Viettoviiva";

        /// <summary>
        /// Loads an InfraModel file and draws its breaklines in the active drawing. Draw is called
        /// without a transaction argument, unlike the plan-feature import.
        /// </summary>
        [CommandMethod("MILEREXImportStrings")]
        public static void ImportStrings()
        {
            // Every command begins with this guard, because all later prompts, selections and
            // drawing go to the active document.
            if (Application.DocumentManager.MdiActiveDocument == null)
            {
                return;
            }

            // The false argument is the same flag that ExportStrings takes from
            // Settings.WriteNewFile, so here the file is opened as an existing file to read.
            var inputFile = new InfraModelFile(false);

            // A false result ends the command with no message of its own, whether the user
            // cancelled or loading failed.
            if (!inputFile.Load("Luettava InfraModel-tiedosto"))
            {
                return;
            }

            var sourceData = inputFile.ReadSourceDataLines();
            // ReadSourceDataLines signals "no breaklines" with null rather than an empty
            // collection, so this check has to be for null.
            if (sourceData == null)
            {
                Drawing.WriteLine("No surface breaklines in file.");
                return;
            }

            sourceData.Draw();

            Drawing.WriteLine(
                "{0} taiteviivaa piirrettiin kuvaan.", sourceData.Lines.Count);
        }

        /// <summary>
        /// Reads plan features from a file and draws them inside one transaction, reporting both
        /// the count read and the count actually drawn.
        /// </summary>
        [CommandMethod("MILEREXImportPlanFeatures")]
        public static void ImportPlanFeatures()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;

            if (doc == null)
            {
                return;
            }

            var inputFile = new InfraModelFile(false);

            if (!inputFile.Load("Luettava InfraModel-tiedosto"))
            {
                return;
            }

            var planFeatures = inputFile.ReadPlanFeatures();
            
            // An empty list means nothing to draw, so no transaction is started.
            if (planFeatures.Count == 0)
            {
                Drawing.WriteLine("Tiedostossa ei ollut väylävarusteita.");
                return;
            }

            Drawing.WriteLine("Luetttiin " + planFeatures.Count.ToString() + " väylävarustetta.");

            // Disposing a transaction without Commit aborts its changes, so the Commit below is
            // what keeps the drawn features.
            using (Transaction t = doc.Database.TransactionManager.StartTransaction())
            {
                int featuresDrawn;
                // featuresDrawn can be lower than planFeatures.Count when some features are not
                // drawn. That is why both numbers are written out.
                PlanFeature.DrawFeatures(t, planFeatures, out featuresDrawn);

                Drawing.WriteLine(
                    "{0} väylävarustetta piirrettiin kuvaan.", featuresDrawn);

                t.Commit();
            }
        }

        /// <summary>
        /// Imports surfaces with a tolerance of 0 for the duplicate-point check; the WithCheck
        /// variant below asks the user for the tolerance instead.
        /// </summary>
        [CommandMethod("MILEREXImportSurface")]
        public static void ImportSurface()
        {
            if (Application.DocumentManager.MdiActiveDocument == null)
            {
                return;
            }

            var inputFile = new InfraModelFile(false);

            if (!inputFile.Load("Luettava InfraModel-tiedosto"))
            {
                return;
            }

            DrawSurfaces(inputFile.ReadSurfaces(true, 0));
        }

        [CommandMethod("MILEREXImportSurfaceWithCheck")]
        public static void ImportSurfaceWithCheck()
        {
            if (Application.DocumentManager.MdiActiveDocument == null)
            {
                return;
            }

            var inputFile = new InfraModelFile(false);

            if (!inputFile.Load("Luettava InfraModel-tiedosto"))
            {
                return;
            }

            // Offers 0.001 m as the default. A null result is treated as an invalid entry and
            // stops the command before any surface is read.
            var distanceTolerance = Drawing.PromptForValue(
                "Anna duplikaattipisteiden tarkistuksen toleranssi m : ", 0.001);
            if (distanceTolerance == null)
            {
                Drawing.WriteLine("Virheellinen toleranssin arvo.");
                return;
            }
            // Value is read only after the null check above, so the tolerance is always a real
            // number here.
            DrawSurfaces(inputFile.ReadSurfaces(true, distanceTolerance.Value));
        }

        /// <summary>
        /// Draws each surface in list order and reports its triangle count, point count and name.
        /// An empty list draws and prints nothing.
        /// </summary>
        private static void DrawSurfaces(List<Surface> surfaces)
        {
            foreach (var surface in surfaces)
            {
                surface.Draw();
                Drawing.WriteLine(
                    "{0} kolmiota ja {1} pistettä piirrettiin kuvaan pinnasta '{2}'.",
                        surface.NumTriangles, surface.NumPoints, surface.Name);
            }
        }

        /// <summary>
        /// This is an instance method, unlike the others, but it touches no instance state. Each
        /// alignment is drawn in the same transaction.
        /// </summary>
        [CommandMethod("MILEREXImportAlignments")]
        public void ImportAlignments()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;

            if (doc == null)
            {
                return;
            }

            var inputFile = new InfraModelFile(false);
            if (!inputFile.Load("InfraModel-tiedosto jonka geometriat piirretään"))
            {
                return;
            }

            var alignments = inputFile.ReadAlignments();

            if (alignments.Count == 0)
            {
                Drawing.WriteLine("Tiedostossa ei ollut yhtään linjageometriaa.");
                return;
            }

            // n counts only the alignments whose Draw returned true, so it can be lower than
            // alignments.Count.
            int n = 0;
            using (Transaction t = doc.TransactionManager.StartTransaction())
            {
                foreach (var alignment in alignments)
                {
                    if (alignment.Draw(t)) n++;
                }
                t.Commit();
            }

            Drawing.WriteLine("Piirrettiin " + n.ToString() + " linjageometriaa.");
        }

        /// <summary>
        /// Writes data from selected drawing elements back into an InfraModel file. It saves only
        /// when at least one element matched and was updated.
        /// </summary>
        [CommandMethod("MILEREXUpdateAlignmentElements")]
        public static void UpdateAlignmentElements()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;

            if (doc == null)
            {
                return;
            }

            var inputFile = new InfraModelFile(false);

            if (!inputFile.Load("Päivitettävä InfraModel-tiedosto"))
            {
                return;
            }

            // Only LINE, ARC and LWPOLYLINE objects on the layers in Alignment.LayerFilter can be
            // picked.
            var entityIds = Drawing.SelectObjects(
                "Valitse päivitettävät geometriaelementit : ",
                        "LINE,ARC,LWPOLYLINE", Alignment.LayerFilter);
            // Both null and an empty result end the command, so the transaction below never starts
            // without something to read.
            if (entityIds == null || entityIds.Length == 0)
            {
                Drawing.WriteLine("Ei valittu geometriaelementtejä.");
                return;
            }

            using (Transaction t = doc.Database.TransactionManager.StartTransaction())
            {
                int n = 0;
                foreach (var entityId in entityIds)
                {
                    // The objects are only read. A non-entity object gives null from the cast and
                    // is skipped, with its handle in the message.
                    var entity = t.GetObject(entityId, OpenMode.ForRead) as Entity;
                    if (entity == null)
                    {
                        Drawing.WriteLine(
                           "Geometriaelementin tietojen luku ei onnistunut (" + entityId.Handle.ToString() + ")");
                        continue;
                    }
                    // Each entity is wrapped in an AlignmentElement, and the file decides whether
                    // it matches something to update. A non-matching element simply doesn't add to
                    // n.
                    var element = new AlignmentElement(entity);
                    if (inputFile.UpdateAlignmentElement(element)) n++;
                }
                
                // The transaction only read entities, so committing before the file is saved
                // changes nothing in the drawing.
                t.Commit();

                // Because of short-circuiting, Save is never attempted when n is 0. A failed save
                // and "nothing updated" print the same message.
                if (n == 0 || !inputFile.Save(false, false))
                {
                    Drawing.WriteLine("Ei päivitetty elementtitietoja.");
                    return;
                }

                Drawing.WriteLine("Päivitettiin " + n.ToString() + " elementin tietoja.");
            }
        }

        /// <summary>
        /// Selects breaklines into a StringLines collection and runs its Cleanup. No transaction is
        /// opened here.
        /// </summary>
        [CommandMethod("MILEREXStringsCleanup")]
        public static void StringsCleanup()
        {
            if (Application.DocumentManager.MdiActiveDocument == null)
            {
                return;
            }
            
            var sourceLines = new StringLines();

            if (!sourceLines.Select("Valitse siivottavat taiteviivat : "))
            {
                Drawing.WriteLine("Selection failed.");
                return;
            }

            sourceLines.Cleanup();
        }

        /// <summary>
        /// Replaces each selected line or polyline with a 3D polyline through the same vertices and
        /// erases the original.
        /// </summary>
        [CommandMethod("MILEREXLines23DPolylines")]
        public static void Lines23DPolylines()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;

            if (doc == null)
            {
                return;
            }

            // The *POLYLINE wildcard matches both LWPOLYLINE and POLYLINE, so 2D and 3D polylines
            // are both offered, together with LINE.
            var entityIds = Drawing.SelectObjects(
                "Valitse muutettavat line- ja/tai polyline-viivat : ", "LINE,*POLYLINE", null);
            // Only null is checked; an empty selection just runs the loop zero times and reports
            // 0.
            if (entityIds == null)
            {
                Drawing.WriteLine("Ei valittu viivoja.");
                return;
            }

            using (Transaction t = doc.Database.TransactionManager.StartTransaction())
            {
                int draws = 0;
                foreach (ObjectId entityId in entityIds)
                {
                    var line = t.GetObject(entityId, OpenMode.ForRead) as Entity;
                    // Objects that are already 3D polylines are left as they are, with a message,
                    // and are not counted.
                    if (line is Polyline3d)
                    {
                        Drawing.WriteLine("Viiva on jo 3d-polyline.");
                        continue;
                    }

                    bool isClosed;
                    // isClosed is handed on so that the new polyline keeps the original's open or
                    // closed state.
                    Point3dCollection vertices = Drawing.GetVertices(line, t, out isClosed);
                    // At least two vertices are needed to make a polyline, so shorter results are
                    // skipped.
                    if (vertices.Count < 2)
                    {
                        Drawing.WriteLine("Viivasta ei saatu luettuja taitepisteitä.");
                        continue;
                    }

                    // The try block covers a single object, so one failed conversion is reported
                    // and the loop goes on with the rest.
                    try
                    {
                        var pline = Drawing.Draw3DPolyline(t, line, vertices, isClosed);
                        // The original is erased only when a new polyline was created, so a failed
                        // draw leaves the source in place. UpgradeOpen is required because the
                        // object was opened ForRead and Erase needs write access.
                        if (!pline.IsNull)
                        {
                            line.UpgradeOpen();
                            line.Erase();
                            draws++;
                        }
                    }
                    catch (System.Exception x)
                    {
                        Drawing.WriteLine("Viivan muuntaminen ei onnistunut, virhe :" + x.Message);
                    }
                }
                // All conversions and erasures are committed together, once, after the loop.
                t.Commit();

                Drawing.WriteLine("Muutettiin " + draws.ToString() + " viivaa.");
            }
        }

        /// <summary>
        /// Removes the segment of a line or polyline that lies at the point the user picked on it.
        /// </summary>
        [CommandMethod("MILEREXDeletePolylineSegment")]
        public static void DeletePolylineSegment()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;

            if (doc == null)
            {
                return;
            }
            
            Point3d pickedPoint;
            var objectId = Drawing.PickEntity(
                "Osoita poistettava viivasegmentti : ", out pickedPoint);
            
            if (objectId.IsNull)
            {
                Drawing.WriteLine("Ei valittu viivoja.");
                return;
            }

            using (Transaction t = doc.Database.TransactionManager.StartTransaction())
            {
                var line = t.GetObject(objectId, OpenMode.ForRead) as Entity;
                // Other entity types end the command without Commit. Nothing was changed at this
                // point, so the aborted transaction loses nothing.
                if (!(line is Polyline3d || line is Polyline2d || line is Polyline || line is Line))
                {
                    return;
                }

                try
                {
                    // The catch reports any error, and the Commit below runs whether or not the
                    // removal threw.
                    Drawing.RemoveSegmentAtPoint(line, t, pickedPoint);
                }
                catch (System.Exception x)
                {
                    Drawing.WriteLine("Segmentin poistaminen ei onnistunut, virhe :" + x.Message);
                }
                t.Commit();
            }
        }

        /// <summary>
        /// Moves the selected text and line objects that relate to a picked reference elevation
        /// mark onto that reference's layer. Drawing.ChangeConnectionElevationsLayer decides which
        /// objects qualify.
        /// </summary>
        [CommandMethod("MILEREXSeparateConnectionElevations")]
        public static void SeparateConnectionElevations()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;

            if (doc == null)
            {
                return;
            }

            var entityIds = Drawing.SelectObjects(
                "Valitse käsiteltävät kohteet : ", "TEXT,LINE", null);
            if (entityIds == null)
            {
                Drawing.WriteLine("Ei valittu kohteita.");
                return;
            }

            // The reference object is picked after the main selection. Its layer becomes the
            // target layer passed on below.
            var origEntityId = Drawing.PickEntity(
                "Valitse korkeusmerkintä jonka tasolta erotellaan : ");

            using (Transaction t = doc.Database.TransactionManager.StartTransaction())
            {
                try
                {
                    var origEntity = t.GetObject(origEntityId, OpenMode.ForRead) as Entity;

                    // The reference must be a Line or DBText, the same two types the selection
                    // filter above allows.
                    if (!(origEntity is Line || origEntity is DBText))
                    {
                        Drawing.WriteLine("Valittu kohde ei ollut Water&Sewer korkeusmerkintä.");
                        // Only a read took place, so committing before the early return has no
                        // effect on the drawing.
                        t.Commit();
                        return;
                    }

                    Drawing.ChangeConnectionElevationsLayer(entityIds, origEntity.Layer, t);
                }
                catch (System.Exception x)
                {
                    Drawing.WriteLine("Merkintöjen erottelu ei onnistunut, virhe :" + x.Message);
                }

                t.Commit();
            }
        }


        /// <summary>
        /// Replaces selected 3D polylines with polylines built from their vertices, using the same
        /// draw-then-erase order as Lines23DPolylines.
        /// </summary>
        [CommandMethod("MILEREXPolylines3dTo2d")]
        public static void Polylines3dTo2d()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;

            if (doc == null)
            {
                return;
            }

            int draws = 0;

            // The POLYLINE filter matches old-style 2D and 3D polylines alike, which is why the
            // loop checks the type again.
            var entityIds = Drawing.SelectObjects(
                "Valitse 3D-polylinet jotka muutetaan 2D : ", "POLYLINE", null);
            if (entityIds == null)
            {
                Drawing.WriteLine("Ei valittu viivoja.");
                return;
            }

            using (Transaction t = doc.Database.TransactionManager.StartTransaction())
            {
                foreach (ObjectId entityId in entityIds)
                {
                    var line = t.GetObject(entityId, OpenMode.ForRead) as Entity;
                    // Anything that is not a Polyline3d is skipped silently, without a message and
                    // without being counted.
                    if (!(line is Polyline3d)) continue;

                    bool isClosed;
                    Point3dCollection vertices = Drawing.GetVertices(line, t, out isClosed);
                    if (vertices.Count < 2)
                    {
                        Drawing.WriteLine("Murtoviivasta ei saatu luettuja taitepisteitä.");
                        continue;
                    }
                   
                    try
                    {
                        var pline = Drawing.DrawPolyline(t, line, vertices, isClosed, true);
                        // The source 3D polyline is erased only after a replacement was drawn. A
                        // failed or null result keeps the original.
                        if (!pline.IsNull)
                        {
                            line.UpgradeOpen();
                            line.Erase();
                            draws++;
                        }
                    }
                    catch  (System.Exception x)
                    {
                        Drawing.WriteLine("Virhe murtoviivan muuttamisessa : " + x.Message);
                    }
                }
                
                t.Commit();

                Drawing.WriteLine("Muutettiin " + draws.ToString() + " polylineä.");
            }
        }

        /// <summary>
        /// Places one arrow on each segment between consecutive vertices, oriented from the earlier
        /// vertex to the later one, on the flow-arrow layer.
        /// </summary>
        [CommandMethod("MILEREXDrawFlowDirectionArrows")]
        public static void DrawFlowDirectionArrows()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;

            if (doc == null)
            {
                return;
            }

            var entityIds = Drawing.SelectObjects(
                "Valitse 3D-polylinet joille suuntanuolet : ", "POLYLINE", null);
            if (entityIds == null)
            {
                Drawing.WriteLine("Ei valittu viivoja.");
                return;
            }

            using (var t = doc.Database.TransactionManager.StartTransaction())
            {
                // The layer is created in the same transaction as the arrows, so both are
                // committed or aborted together.
                var layerId = Drawing.CreateLayer(flowArrowLayerName, t, 7);
                int arrows = 0;

                foreach (ObjectId entityId in entityIds)
                {
                    var line = t.GetObject(entityId, OpenMode.ForRead) as Entity;
                    // Old-style 2D polylines, which also match the POLYLINE filter, are skipped;
                    // only other entities go on to vertex extraction.
                    if (line is Polyline2d) continue;

                    bool isClosed;
                    // isClosed is read but not used here, so arrows go only between consecutive
                    // vertices in the order GetVertices returns them.
                    Point3dCollection vertices = Drawing.GetVertices(line, t, out isClosed);
                    if (vertices.Count < 2)
                    {
                        Drawing.WriteLine("Viivasta ei saatu luettuja taitepisteitä.");
                        continue;
                    }

                    var start = vertices[0];
                    // Walks adjacent vertex pairs. For example, 4 vertices give 3 arrow attempts:
                    // 0→1, 1→2 and 2→3.
                    for (int i = 1; i < vertices.Count; i++)
                    {
                        var end = vertices[i];
                        // An arrow counts only when InsertArrow returns a non-null id.
                        if (!Drawing.InsertArrow(t, layerId, start, end).IsNull)
                        {
                            arrows++;
                        }
                        // The end of one segment becomes the start of the next, so each vertex is
                        // read only once.
                        start = end;
                    }
                }

                t.Commit();

                Drawing.WriteLine("Piirrettiin " + arrows.ToString() + " nuolta.");
            }
        }


        /// <summary>
        /// Draws 0.5 m ticks on every polyline on the top contour's layer that crosses the line
        /// between two picked contour points. Each tick is perpendicular to its contour, points
        /// toward the lower pick and sits at the contour's elevation.
        /// </summary>
        [CommandMethod("MILEREXDrawSlopeDirectionMarks")]
        public static void DrawSlopeDirectionMarks()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            
            if (doc == null)
            {
                return;
            }

            using (var t = doc.Database.TransactionManager.StartTransaction())
            {
                // PickPointOnCurve returns null when the pick fails. An early return here leaves
                // the transaction uncommitted, but nothing has been created yet.
                var topPointOnCurve = Drawing.PickPointOnCurve(t, "Osoita ylin korkeuskäyrä kohdasta johon viettoviiva : ");
                if (topPointOnCurve == null)
                {
                    return;
                }

                var bottomPointOnCurve = Drawing.PickPointOnCurve(t, "Osoita alin korkeuskäyrä kohdasta johon viettoviiva : ");
                if (bottomPointOnCurve == null)
                {
                    return;
                }

                // top point required to be higher or same level as bottom point
                // (pick in wrong order?)
                if (topPointOnCurve.Z < bottomPointOnCurve.Z - 0.0001)
                {
                    // The swap only happens when the top pick is lower by more than 0.0001. For
                    // example, a top Z of 10.0 and a bottom Z of 10.00005 are treated as level and
                    // kept in the order picked.
                    Drawing.WriteLine("Ylimmän käyrän osoitettu piste alempana kuin alimman käyrän piste, vaihdetaan.");
                    var pos = bottomPointOnCurve;
                    bottomPointOnCurve = topPointOnCurve;
                    topPointOnCurve = pos;
                }

                // This two-vertex polyline is never added to the database. It exists only as the
                // operand for IntersectWith, built from the 2D positions of the two picks.
                var topLine = new Polyline(2);
                topLine.AddVertexAt(0, topPointOnCurve.Pt, 0, 0, 0);
                topLine.AddVertexAt(1, bottomPointOnCurve.Pt, 0, 0, 0);
                // The vector from the top pick to the bottom pick is the downhill direction that
                // each tick is turned toward.
                var dirLine = bottomPointOnCurve.Pt - topPointOnCurve.Pt;
                double len = 0.5;   // half metre
                // The candidate curves are all polylines on the top contour's layer, so contours
                // on other layers get no ticks.
                var ids = Drawing.SelectObjects(null, "*POLYLINE", topPointOnCurve.Curve.Layer);
                if (ids == null)
                {
                    Drawing.WriteLine("Ei löydetty viivoja ylimmän käyrän tasolta.");
                    return;
                }

                var layerId = Drawing.CreateLayer(SlopeDirectionMarksLayerName, t, 7);
                // IntersectWith projects both curves onto this XY plane, so contours at any
                // elevation can meet the flat reference line.
                var ecs = new Plane(Point3d.Origin, Vector3d.ZAxis);
                int marksDrawn = 0;

                foreach (var id in ids)
                {
                    var curve = t.GetObject(id, OpenMode.ForRead) as Curve;
                    if (curve == null) continue;

                    var ptColl = new Point3dCollection();
                    // OnBothOperands keeps only real crossings within both curves' extents, so
                    // contours that end short of the reference line are skipped.
                    curve.IntersectWith(topLine, Intersect.OnBothOperands, ecs, ptColl, IntPtr.Zero, IntPtr.Zero);
                    if (ptColl.Count == 0) continue;

                    foreach (Point3d pt in ptColl)
                    {
                        var pointOnCurve = Drawing.GetPointOnCurve(curve, pt);
                        // Of the curve's two normals, the one with the smaller angle to the
                        // downhill vector is used. For example, with a curve direction of (1,0)
                        // and a downhill vector of (0,-5), the normal (0,-1) at angle 0 wins over
                        // (0,1) at angle π.
                        var vec90 = pointOnCurve.Direction.GetPerpendicularVector();
                        var vec270 = vec90.Negate();
                        var vec = vec90.GetAngleTo(dirLine) < vec270.GetAngleTo(dirLine) ? vec90 : vec270;
                        // The tick's end lies 0.5 units along the unit normal from the
                        // intersection point.
                        var dirPt = pointOnCurve.Pt + vec.GetNormal() * len;
                        // Both ends of the tick take the contour point's Z, so each tick is level
                        // at the height of its own contour.
                        Drawing.DrawLine(t, layerId, pointOnCurve.Pt3d, new Point3d(dirPt.X, dirPt.Y, pointOnCurve.Z), 256);
                        marksDrawn++;
                    }
                }
                t.Commit();

                Drawing.WriteLine("Piirrettiin " + marksDrawn.ToString() + " viettoviivaa.");
            }
        }

        /// <summary>
        /// Erases block references and lightweight polylines on the flow-arrow layer, which are the
        /// object kinds this command treats as arrows.
        /// </summary>
        [CommandMethod("MILEREXEraseFlowDirectionArrows")]
        public static void EraseFlowDirectionArrows()
        {
            Drawing.EraseObjects(
                "virtaussuuntanuolet", "INSERT,LWPOLYLINE", flowArrowLayerName);
        }

        /// <summary>
        /// Erases line objects on the slope-mark layer, which is the type DrawSlopeDirectionMarks
        /// creates there.
        /// </summary>
        [CommandMethod("MILEREXEraseSlopeDirectionMarks")]
        public static void EraseSlopeDirectionMarks()
        {
            Drawing.EraseObjects(
                "viettoviivat", "LINE", SlopeDirectionMarksLayerName);
        }

        /// <summary>
        /// This and the following Edit commands differ only in the InfraModelType they pass to
        /// PlanFeature.EditAttributes.
        /// </summary>
        [CommandMethod("MILEREXEditInfraModelCable")]
        public static void EditCable()
        {
            PlanFeature.EditAttributes(InfraModelInfo.InfraModelType.Cable);
        }

        [CommandMethod("MILEREXEditInfraModelFooting")]
        public static void EditFooting()
        {
            PlanFeature.EditAttributes(InfraModelInfo.InfraModelType.Footing);
        }

        [CommandMethod("MILEREXEditInfraModelRailing")]
        public static void EditRailing()
        {
            PlanFeature.EditAttributes(InfraModelInfo.InfraModelType.Railing);
        }

        [CommandMethod("MILEREXEditInfraModelFence")]
        public static void EditFence()
        {
            PlanFeature.EditAttributes(InfraModelInfo.InfraModelType.Fence);
        }

        [CommandMethod("MILEREXEditInfraModelSurfaceStructure")]
        public static void EditSurfaceStructure()
        {
            PlanFeature.EditAttributes(InfraModelInfo.InfraModelType.SurfaceStructure);
        }

        [CommandMethod("MILEREXEditInfraModelPlanFeature")]
        public static void EditPlanFeature()
        {
            PlanFeature.EditAttributes(InfraModelInfo.InfraModelType.PlanFeature);
        }
        
        /// <summary>
        /// Unlike the other Edit commands, this one picks the entity here and passes it with the
        /// Switch type and true to the EditAttributes overload.
        /// </summary>
        [CommandMethod("MILEREXEditInfraModelSwitchPart")]
        public static void EditSwitchPart()
        {
            var entityId = Drawing.PickEntity("Valitse muutettava vaihteen liitos : ");
            if (entityId.IsNull)
            {
                return;
            }
            PlanFeature.EditAttributes(entityId, InfraModelInfo.InfraModelType.Switch, true);
        }
            
        /// <summary>
        /// Collects switch-connection picks, each with a user-confirmed number, until Enter, then
        /// edits them as one switch.
        /// </summary>
        [CommandMethod("MILEREXEditInfraModelSwitch")]
        public static void EditSwitch()
        {
            var idAndNumberTuples = new List<Tuple<string, ObjectId>>();
            
            // n is the default number offered at the next prompt. A numeric answer moves the
            // sequence on: entering 5 at the first prompt makes the next default 6.
            int n = 1;
            for ( ; ; )
            {
                var entityId = Drawing.PickEntity("Valitse muutettavan vaihteen liitos <enter> = lopetus : ");
                if (entityId.IsNull)
                {
                    break;
                }

                var strVal = Drawing.PromptForValue("Liitoksen numero", n.ToString());

                int val;
                // A non-numeric answer is still stored as typed, and n simply moves on from its
                // previous value. For example, with a default of 2, typing A stores "A" and makes
                // the next default 3.
                if (int.TryParse(strVal, out val))
                {
                    n = val;
                }

                idAndNumberTuples.Add(Tuple.Create(strVal, entityId));
                n++;
            }

            // A switch needs at least two connection picks, so fewer than two ends the command
            // without editing anything.
            if (idAndNumberTuples.Count < 2)
            {
                Drawing.WriteLine(
                        "Ei osoitettu tarpeeksi vaihteen liitoselementtejä.");
                return;
            }

            AlignmentElement.EditSwitchAttributes(idAndNumberTuples);
        }

        /// <summary>
        /// Trims or extends each selected line or polyline to a surface built from the selected
        /// 3DFace triangles, counting trimmed and extended lines separately.
        /// </summary>
        [CommandMethod("MILEREXExtendLinesToSurface")]
        public static void ExtendLinesToSurface()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;

            if (doc == null)
            {
                return;
            }

            var surface = new Surface();
            if (!surface.Select("Valitse 3DFace-kolmiot joihin jatketaan/katkaistaan : "))
            {
                Drawing.WriteLine("Ei valittu kolmioita.");
                return;
            }

            var entityIds = Drawing.SelectObjects(
                "Valitse jatkettavat/katkaistavat 3dPolyline- tai line-viivat : ",
                        "POLYLINE,LINE",
                            null);
            if (entityIds == null)
            {
                Drawing.WriteLine("Ei valittu viivoja.");
                return;
            }

            using (Transaction t = doc.Database.TransactionManager.StartTransaction())
            {
                int extends = 0;
                int intersects = 0;

                foreach (ObjectId entityId in entityIds)
                {
                    // The call is passed 100.0. Any returned state other than Intersects,
                    // ExtendsAtStart or ExtendsAtEnd is counted in neither total.
                    var state = surface.TrimOrExtendToSurface(t, entityId, 100.0);
                    if (state == Surface.IntersectionMode.Intersects)
                    {
                        intersects++;
                    }
                    else if (state == Surface.IntersectionMode.ExtendsAtStart
                        || state == Surface.IntersectionMode.ExtendsAtEnd)
                    {
                        extends++;
                    }
                }

                t.Commit();

                Drawing.WriteLine("Katkaistiin " + intersects.ToString() +
                    " viivaa, jatkettiin " + extends.ToString() + " viivaa.");
            }
        }

        /// <summary>
        /// Builds breaklines from the cross-section polylines on CrossSectionLine.lineLayer. The
        /// Yes or No answer becomes the boolean argument, and Cancel ends the command.
        /// </summary>
        [CommandMethod("MILEREXCombineCrossSections")]
        public static void CombineCrossSections()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            
            if (doc == null)
            {
                return;
            }

            var ids = Drawing.SelectObjects("Valitse yhdistettävät poikkileikkausviivat : ",
                            "POLYLINE", CrossSectionLine.lineLayer);
            if (ids == null)
            {
                Drawing.WriteLine("Selection failed.");
                return;
            }

            var confirmation = Drawing.AskForConfirmation(
                "Yritetäänkö jatkaa taiteviivoja muutoskohdissa", false);

            if (confirmation == Drawing.ConfirmationStatus.Cancel)
            {
                return;
            }

            using (var t = doc.Database.TransactionManager.StartTransaction())
            {
                CrossSectionLine.DrawStringLinesFromCrossSectionLines(t, ids,
                        confirmation == Drawing.ConfirmationStatus.Yes);
                t.Commit();
            }
        }

        /// <summary>
        /// Removes unnecessary vertices from each selected cross-section line within a user
        /// tolerance (0.005 m by default). It reports the total vertices removed and the number of
        /// lines changed.
        /// </summary>
        [CommandMethod("MILEREXCrossSectionCleanup")]
        public static void CrossSectionCleanup()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;

            if (doc == null)
            {
                return;
            }

            var ids = Drawing.SelectObjects("Valitse siivottavat poikkileikkausviivat : ",
                            "POLYLINE", CrossSectionLine.lineLayer);
            if (ids == null)
            {
                Drawing.WriteLine("Selection failed.");
                return;
            }

            var distanceTolerance = Drawing.PromptForValue(
                "Anna turhien pisteiden poiston toleranssi m : ", 0.005);
            if (distanceTolerance == null)
            {
                Drawing.WriteLine("Virheellinen toleranssin arvo.");
                return;
            }

            var confirmation = Drawing.AskForConfirmation(
                "Estetäänkö pintojen liitoskohtien siivous", false);

            if (confirmation == Drawing.ConfirmationStatus.Cancel)
            {
                return;
            }

            using (var t = doc.Database.TransactionManager.StartTransaction())
            {
                int removedVertices = 0;
                int editedLines = 0;

                foreach (var id in ids)
                {
                    // Each cross-section line is built and cleaned inside the same transaction, so
                    // all edits are committed together.
                    var crossSectionLine = new CrossSectionLine(t, id);
                    var r = crossSectionLine.RemoveUnnecessaryVertices(t, distanceTolerance.Value,
                            confirmation == Drawing.ConfirmationStatus.Yes);
                    removedVertices += r;
                    // Only lines that lost at least one vertex count as edited. For example,
                    // removals of 4, 0 and 2 give 6 vertices removed from 2 lines.
                    if (r != 0) editedLines++;
                }

                Drawing.WriteLine("Poistettu " + removedVertices.ToString()
                    + " taitepistettä " + editedLines.ToString() + " viivasta.");

                t.Commit();
            }
        }

        /// <summary>
        /// Writes the selected surface triangles, breaklines and plan features into an InfraModel
        /// file. Any failed write step returns before Save, so the file is saved only if every step
        /// succeeds.
        /// </summary>
        [CommandMethod("MILEREXExportStrings")]
        public static void ExportStrings()
        {
            if (Application.DocumentManager.MdiActiveDocument == null)
            {
                return;
            }

            // Edit settings
            if (!Settings.EditExportOptions())
            {
                return;
            }

            // Read option affects behaviour
            var overridePreviousFile = Settings.WriteNewFile;

            // The prompt label reflects the option: a new file to write, or an existing file to
            // use as the base.
            var target = overridePreviousFile ? "Kirjoitettava" : "Pohjana käytettävä";
            var exportFile = new InfraModelFile(overridePreviousFile);
            if (!exportFile.Load(target + " InfraModel-tiedosto"))
            {
                return;
            }
            
            var sourceLines = new StringLines();
            // Declining the selection doesn't stop the export; sourceLines is still passed to
            // WriteLines below.
            var selectOk = sourceLines.Select(
                "Valitse kirjoitettavat taiteviivat, <enter> = ei kirjoiteta taiteviivoja : ");
            if (!selectOk)
            {
                Drawing.WriteLine("Ei kirjoiteta taiteviivoja.");
            }

            Surface surface = new Surface();
            bool selectOk2 = surface.Select(
                "Valitse kirjoitettavat kolmiot, <enter> = ei kirjoiteta kolmioita : ");
            if (!selectOk2)
            {
                Drawing.WriteLine("Ei kirjoiteta kolmioita.");
            }

            // Plan features are offered for selection only when the roadway or plan-feature option
            // is on.
            bool selectOk3 = Settings.UseRoadway || Settings.UsePlanFeatures;
            List<PlanFeature> planFeatures = null;
            if (selectOk3)
            {
                planFeatures = PlanFeature.Select(
                    "Valitse kirjoitettavat väylävarusteet, <enter> = ei kirjoiteta väylävarusteita : ");
            }
           
            // With the null-conditional, a skipped selection gives null, and null == 0 is false,
            // so this message appears only when a selection ran and returned nothing.
            if (planFeatures?.Count == 0)
            {
                Drawing.WriteLine("Ei kirjoiteta väylävarusteita.");
            }
            
            // Headers are written before any content section.
            exportFile.WriteHeaders();

            // Duplicate removal runs on the surface whenever the option is set, even when no
            // triangles were selected.
            if (Settings.RemoveDuplicateTriangles)
            {
                Drawing.WriteLine("Poistettiin {0} duplikaattikolmiota.", surface.FixDuplicates());
            }
            if (!exportFile.WriteSurface(surface))
            {
                Drawing.WriteLine("Kolmioiden kirjoitus ei onnistunut, lopetetaan.");
                return;
            }

            int linesWritten;
            // selectOk2, whether triangles were selected, is passed along with the lines.
            if (!exportFile.WriteLines(sourceLines, out linesWritten, selectOk2))
            {
                Drawing.WriteLine("Taiteviivojen kirjoitus ei onnistunut, lopetetaan");
                return;
            }

            int planFeaturesWritten = 0;
            // Short-circuiting means WritePlanFeatures is called only when plan features were
            // offered; otherwise the written count stays 0.
            if (selectOk3 && !exportFile.WritePlanFeatures(planFeatures, out planFeaturesWritten))
            {
                Drawing.WriteLine("Väylävarusteiden kirjoitus ei onnistunut, lopetetaan.");
                return;
            }

            // Checksums are requested only when no triangles were selected and duplicate removal
            // is on. For example, selecting triangles always gives false.
            bool generateChecksums = !selectOk2 && Settings.RemoveDuplicateTriangles;
            // A failed save ends the command without the summary line.
            if (!exportFile.Save(true, generateChecksums))
            {
                return;
            }

            Drawing.WriteLine("{0} taiteviivaa, {1} väylävarustetta, {2} kolmiota ja {3} pistettä kirjoitettu tiedostoon {4}.",
                linesWritten, planFeaturesWritten, surface.NumTriangles, surface.NumPoints, exportFile.OutputFilePath);
        }


        /// <summary>
        /// Appends elements from one or more chosen files to a base InfraModel file, saving only
        /// when at least one element was added.
        /// </summary>
        [CommandMethod("MILEREXMergeFiles")]
        public static void MergeFiles()
        {
            if (Application.DocumentManager.MdiActiveDocument == null)
            {
                return;
            }

            var mainFile = new InfraModelFile(false);

            var target = "Pohjana käytettävä InfraModel-tiedosto";
            if (!mainFile.Load(target))
            {
                return;
            }
            
            // The dialog allows several files with any extension, with xml as the default
            // extension.
            OpenFileDialog dialog = new OpenFileDialog(
                    "Lisättävät tiedostot", "", "xml", "MILEREXImportFiles",
                        OpenFileDialog.OpenFileDialogFlags.AllowMultiple
                      | OpenFileDialog.OpenFileDialogFlags.AllowAnyExtension);

            // ShowModal returns a nullable bool, so comparing with true treats both false and null
            // as a cancel.
            if (dialog.ShowModal() != true)
            {
                Drawing.WriteLine("Tiedostoa ei valittu.");
                return;
            }

            var fileNames = dialog.GetFilenames();

            int sum = 0;
            // AddFile adds its element count to sum by reference, so sum ends up as the total over
            // all the chosen files.
            foreach (var name in fileNames)
            {
                mainFile.AddFile(name, ref sum);
            }

            if (sum != 0)
            {
                Drawing.WriteLine("Kirjoitetaan tiedosto " + mainFile.OutputFilePath);
                // Save's result is not checked here, so the count message is printed even if
                // saving fails.
                mainFile.Save(true, false);
                Drawing.WriteLine("Lisättiin tiedostoon " + sum.ToString() + " elementtiä.");
            }
            else
            {
                Drawing.WriteLine("Ei lisäyksiä, tiedostoa ei talletettu.");
            }
        }

        /// <summary>
        /// Loads one InfraModel file and has it write each of its surfaces to a separate file.
        /// </summary>
        [CommandMethod("MILEREXSplitFiles")]
        public static void SplitFiles()
        {
           if (Application.DocumentManager.MdiActiveDocument == null)
            {
                return;
            }

            var mainFile = new InfraModelFile(false);

            var target = "Valitse pilkottava InfraModel-tiedosto";
            if (!mainFile.Load(target))
            {
                return;
            }

            mainFile.ExtractSurfacesToSeparateFiles();

        }
   
}

}
