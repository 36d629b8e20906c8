/*
 * Runs the interactive picking of a plan's border, info block and objects, then sorts the picked
 * lines and texts by regulation. The border and the info block can come from a given ObjectId or
 * from a prompt, and either route ends with planBorderId or infoBlockAttributes set.
 * CombineLineRegulationObjects works on planObjects after a selection has been made. It needs the
 * regulation table loaded first, because plain lines are matched through GetRegulation. Its result
 * is the shared layerLineTexts map that GetLineText later reads.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Microsoft.Win32;


using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;

namespace AreaPlanningDatabase
{
    public partial class PlanDatabase : GARNOTRODatabase
    {

        public bool SelectPlanBorder() { 
            // This local list is separate from the static borderTypes field of the same name. Only
            // Polyline and MPolygon entities are offered for picking.
            List<RXClass> borderTypes = new List<RXClass>(); 
            borderTypes.Add ( RXObject.GetClass(typeof(Autodesk.AutoCAD.DatabaseServices.Polyline)) );
            borderTypes.Add ( RXObject.GetClass(typeof(Autodesk.AutoCAD.DatabaseServices.MPolygon)) );

            // Activate AreaPlan boundary pick mode so that the boundary dwg item can be selected  
            planBorderId = planObjects.Select("\nValitse kaava-alueen raja : ", borderTypes);
            // planBorderId has already been overwritten here, so a cancelled pick also clears any
            // earlier border.
            if ( planBorderId == ObjectId.Null ) {
                 return false;
            }
            return true;
        }

        public bool SelectPlanObjects(string prompt, ObjectId boundaryId, string includeLayerFilter, System.Collections.Generic.List<string> excludedLayers) { 
            return planObjects.Select(prompt, boundaryId, includeLayerFilter, excludedLayers);
        }

        public DwgSelection PlanObjects
        {
            get {
                return planObjects;
            }
        }

        /// <summary>
        /// A null id means no block was given: the user picks or inserts one and edits it in the
        /// dialog. Otherwise the attributes are read straight from the given block and no dialog is
        /// shown.
        /// </summary>
        public bool SelectPlanInfo(ObjectId infoId, bool isGeneralPlan)
        {
            if ( infoId.IsNull ) { 
                if ( EditPlanInfo(false, isGeneralPlan) == false) {
                    return false;
                }
            } else { 
                if ( infoBlockAttributes.Read(infoId) == false ) { 
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// A null id falls back to the interactive pick. An invalid id returns false and keeps the
        /// earlier planBorderId. A valid id is stored without the entity type check that the
        /// interactive pick applies.
        /// </summary>
        public bool SelectPlanBorder(ObjectId borderId) {
            if ( borderId.IsNull ) { 
                if ( SelectPlanBorder() == false ) {
                    return false;
                }
            }
            else {
                if ( ! borderId.IsValid ) { 
                    return false;
                }
                planBorderId = borderId;
            }
            return true;
        }

        /// <summary>
        /// Builds the code-to-texts buckets in three passes. Guide lines open a bucket for their
        /// code. Text-carrying plain lines either drop out of SelectedLines, when a guide line
        /// already uses their code, or open a bucket. Texts whose layer code has a bucket then move
        /// out of SelectedTexts into that bucket.
        /// </summary>
        public void CombineLineRegulationObjects() { 

            using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction()) {

                // The map is static, so buckets from an earlier selection are dropped before
                // rebuilding.
                layerLineTexts.Clear();

                HashSet<string> foundGuideLayers =  new HashSet<string>();

                // First process the guide lines and collect their layers to a hashset
                foreach (Autodesk.AutoCAD.DatabaseServices.ObjectId id in planObjects.SelectedGuideLines) {

                    if ( ! id.IsValid ) {
                        continue;
                    }

                    Autodesk.AutoCAD.DatabaseServices.Polyline pline = tr.GetObject(id, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead, false, true) as Autodesk.AutoCAD.DatabaseServices.Polyline;

                    if ( pline != null ) {
                        string regulationCode = GetDbRegulationCode(pline.Layer);
                        if (regulationCode != null) {
                            // A second guide line on the same layer only replaces a collection
                            // that is still empty, because texts are added later.
                            layerLineTexts[regulationCode] = new ObjectIdCollection();
                            foundGuideLayers.Add(regulationCode);
                        }
                    }
                }

                Autodesk.AutoCAD.DatabaseServices.ObjectIdCollection removedLineIds = new Autodesk.AutoCAD.DatabaseServices.ObjectIdCollection();

                // Process the plain lines and find wich of them are actually
                // guidelines without ending icon and insert them to the hash set
                foreach (Autodesk.AutoCAD.DatabaseServices.ObjectId id in planObjects.SelectedLines) {

                    if ( ! id.IsValid ) {

                        removedLineIds.Add(id);
                        continue;
                    }

                    Autodesk.AutoCAD.DatabaseServices.Polyline pline = tr.GetObject(id, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead, false, true) as Autodesk.AutoCAD.DatabaseServices.Polyline;

                    // Erased ids and entities that are not polylines are dropped from the plain
                    // lines.
                    if (pline == null) {

                        removedLineIds.Add (id) ;
                        continue;
                    }


                    string regulationCode = GetDbRegulationCode(pline.Layer);
                    Regulation regulation = GetRegulation(regulationCode);
                    // Only regulations flagged IsLineWithText count here. If regulations were
                    // never loaded, only guide-line codes get buckets.
                    if (regulation != null && regulation.IsLineWithText) {

                        if ( foundGuideLayers.Contains (regulationCode) ) {
                            removedLineIds.Add(id);
                        }
                        else {
                            if (layerLineTexts.ContainsKey(regulationCode) == false) {
                                layerLineTexts[regulationCode] = new ObjectIdCollection();
                            }
                        }
                    }
                }

                // Remove the actual guide lines from , in effect, reclassifying them 
                foreach ( ObjectId id in removedLineIds ) {
                    // Removal waits until the loop ends so that SelectedLines is not changed while
                    // it is being enumerated.
                    planObjects.SelectedLines.Remove(id);
                }


                // Collect texts that are actual texts not layerLineTexts list, in effect,
                // classifying the rest as guide line texts
                ObjectIdCollection removedTextIds = new ObjectIdCollection();
                foreach (ObjectId id in planObjects.SelectedTexts) {
                    if ( ! id.IsValid ) {
                        removedTextIds.Add(id);
                        continue;
                    }
                    // Anything that does not cast to DBText, such as an MText, is removed from the
                    // texts just like an erased id.
                    DBText textEntity = tr.GetObject(id, OpenMode.ForRead, false, true) as DBText;

                    if ( textEntity == null ) {
                        removedTextIds.Add(id);
                        continue;
                    }
                    ObjectIdCollection texts = null;

                    string regulationCode = GetDbRegulationCode(textEntity.Layer);
                    // A text whose layer is too short gives a null code, and TryGetValue throws on
                    // a null key, so such a text stays among the ordinary texts.
                    if (regulationCode != null && layerLineTexts.TryGetValue(regulationCode, out texts)) {
                        // For example, with a bucket for code "ABC", a text on layer
                        // "123456789ABC" moves into it, while one on "123456789XYZ" stays an
                        // ordinary text.
                        removedTextIds.Add(id);
                        texts.Add(id);
                        layerLineTexts[regulationCode] = texts;
                    }
                }
                foreach ( ObjectId id in removedTextIds ) {
                    planObjects.SelectedTexts.Remove(id);
                }

                // Nothing was opened for write, so committing only ends the transaction.
                tr.Commit();
            }
        }
    }
}
