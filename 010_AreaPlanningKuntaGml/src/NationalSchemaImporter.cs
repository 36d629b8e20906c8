/*
 * Imports a plan from an XML or GML file chosen by the user and draws it into the active AutoCAD
 * document. It checks the install settings and coordinate systems, parses the file into a
 * NationalSchemaDocument, and draws the spatial plan first. It then draws each plan object and
 * that object's plan orders, all inside one transaction. Each drawn item is counted, and its
 * extents are merged into the hasExtents/extents pair. The view is zoomed to those extents after
 * the commit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using AreaPlanningDatabase;

namespace AreaPlanningKuntaGml
{
    public class NationalSchemaImporter : Importer
    {
        /// <summary>
        /// Bounding box of everything drawn in the current import. extents is meaningful only while
        /// hasExtents is true, because the first merged entity overwrites it instead of growing it.
        /// </summary>
        private bool hasExtents;
        private Extents3d extents;

        public NationalSchemaImporter(bool isGeneralPlan) : base(isGeneralPlan) { }

        /// <summary>
        /// Returns false when there is no active document, no install root, no coordinate systems,
        /// no dialog result, or the file fails to parse or the spatial plan fails to draw. Returns
        /// true when the user cancels or the import finishes.
        /// </summary>
        public bool Import(bool isAutomatic)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            if (doc == null)
                return false;
            Autodesk.AutoCAD.DatabaseServices.TransactionManager tm = doc.Database.TransactionManager;
            // The install settings are looked up first, because RootDirectory is read right after
            // and is expected to be set by this call.
            GARNOTRODatabase.FindGARNOTROInstallSettings();

            if (GARNOTRODatabase.RootDirectory == null)
            {
                Drawing.WriteLine("\nValuePack-asennusta ei lötynyt.");
                return false;
            }

            if (!Transformer.InitCoordinateSystems())
            {
                Drawing.WriteLine("Koordinaattimuunnoksen alustus ei onnistunut.");
                return false;
            }

            Autodesk.AutoCAD.Windows.OpenFileDialog openFileDialog =
                new Autodesk.AutoCAD.Windows.OpenFileDialog("Valitse sisäänluettava tiedosto", Transformer.DefaultFileName, "xml; gml", "MILEREXNationalSchemaImporterOpenFileDialog", Autodesk.AutoCAD.Windows.OpenFileDialog.OpenFileDialogFlags.AllowAnyExtension);

            // A null result means the dialog gave no answer and is treated as a failure. An
            // explicit false is a user cancel and still counts as success.
            bool? result = openFileDialog.ShowModal();
            if (!result.HasValue)
                return false;
            if (!result.Value)
            {
                Drawing.WriteLine("\nPeruutus");
                return true;
            }

            string fName = openFileDialog.Filename;
            NationalSchemaDocument doc2 = new NationalSchemaDocument(_isGeneralPlan);
            try
            {
                string txt = System.IO.File.ReadAllText(fName);
                if (!doc2.ReadFrom(txt))
                    return false;
            }
            catch (System.Exception e)
            {
                Drawing.WriteLine("Error reading from file : {0}", e.Message);
                // The message is written to the command line and the exception is rethrown, so
                // read errors reach the caller instead of returning false.
                throw;
            }
            // Resets the box left over from a previous import, so the zoom covers only this file's
            // objects.
            hasExtents = false;
            int count = 0;
            using (Transaction tr = tm.StartTransaction())
            {
                // The spatial plan is drawn before any plan object, because its GmlId is handed to
                // every PlanObject built below.
                SpatialPlan spatialPlan = new SpatialPlan(doc2.SpatialPlanElement, doc2.GeneralOrders, Plan.infoBlockAttributes, _isGeneralPlan);

                if (!spatialPlan.Draw(tr))
                {
                    Drawing.WriteLine("Failed drawing spatial plan.");
                    // Returning here skips tr.Commit, so disposing the transaction aborts whatever
                    // was already added to the drawing.
                    return false;
                }
                AddToExtents(tr, spatialPlan.BoundaryObjId);
                count++;

                foreach (var planObject in doc2.PlanObjectElements)
                {
                    PlanObject planObject2 = new PlanObject(planObject, spatialPlan.GmlId, _isGeneralPlan);
                    if (planObject2.Draw(tr).IsNull)
                    {
                        Drawing.WriteLine("Failed drawing Plan Object " + planObject2.GmlId);
                        continue;
                    }
                    AddToExtents(tr, planObject2.GeometryObjId);
                    count++;

                    var planOrderIds = new List<string>();
                    // Shared by reference across all orders of one plan object, so each Draw call
                    // can read and update it. It starts again at 0 for the next object.
                    double planMarkingAngle = 0;
                    // These orders are not drawn here; their member ids are only collected and
                    // their object, if one exists, is added to extents and count.
                    foreach (var planOrderGroup in doc2.GetPlanOrderGroups(planObject2))
                    {
                        PlanOrder planOrder = new PlanOrder(planOrderGroup, _isGeneralPlan);
                        foreach (var member in doc2.GetPlanOrderGroupMemberGmlIds(planOrderGroup))
                        {
                            planOrderIds.Add(member);
                        }
                        if (planOrder.ObjId.IsNull)
                            continue;
                        AddToExtents(tr, planOrder.ObjId);
                        count++;
                    }
                    foreach (var planOrderGovernment in doc2.GetPlanOrders(planObject2))
                    {
                        PlanOrder planOrder = new PlanOrder(planOrderGovernment, _isGeneralPlan);
                        if (!planOrder.Draw(tr, planObject2.CentroidObjId, planObject2.PlanAreaType, ref planMarkingAngle))
                        {
                            Drawing.WriteLine("Failed drawing Plan Order " + planOrder.GmlId + " in Plan object " + planObject2.GmlId);
                            continue;
                        }
                        AddToExtents(tr, planOrder.ObjId);
                        count++;
                    }
                }

                // Nothing drawn above is kept unless this commit runs.
                tr.Commit();
            }
            // The count covers the spatial plan and every item drawn successfully. For example, a
            // plan with 2 objects that each have 3 drawn orders reports 1 + 2 + 6 = 9.
            Drawing.WriteLine("\nLuettiin tiedostosta " + count + " kohdetta.");
            if (hasExtents)
                Drawing.ZoomTo(extents, 10);
            return true;
        }
        /// <summary>
        /// Entities for which GetEntityExtents gives null are skipped. The first real box is copied
        /// into a new Extents3d, and later boxes grow it with AddExtents.
        /// </summary>
        private void AddToExtents(Transaction tr, ObjectId objId)
        {
            Extents3d? entityExtents = Drawing.GetEntityExtents(tr, objId);
            if (entityExtents != null)
            {
                if (hasExtents)
                    extents.AddExtents(((Extents3d)entityExtents));
                else
                    extents = new Extents3d(((Extents3d)entityExtents).MinPoint, ((Extents3d)entityExtents).MaxPoint);
                hasExtents = true;
            }
        }
    }
}
