/*
 * Exports the active drawing's plan to an XML document in the national schema, uploads it to a web
 * store, and then writes the identifiers the store assigns back onto the drawing's entities as
 * xdata. Export runs ProcessPlanEntities twice over the same traversal: first with no response,
 * filling the xmlDoc field; then with the service response parsed into a gmlId-to-ServiceIds
 * mapping, so that the same steps store ids instead of writing XML. Each pass rebuilds the shared
 * dictionaries from the plan's selected objects, keyed by area centroid or entity ObjectId. It
 * also resets the group bookkeeping, so xmlDoc must exist before either pass starts.
 */
using System;
using System.IO;
using System.Net;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using AcAp = Autodesk.AutoCAD.ApplicationServices.Application;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using AreaPlanningDatabase;
using ServiceIds = AreaPlanningKuntaGml.ServiceIds;

namespace AreaPlanningKuntaGml
{
    /// <summary>
    /// The base Exporter is given the mapping file name and the plan kind; _mapping and
    /// _isGeneralPlan, used below, are taken from it.
    /// </summary>
    public class NationalSchemaExporter : Exporter
    {
        /// <summary>
        /// Created fresh in Export for each run; the first pass fills it, SendToService saves it to
        /// disk, and both passes clear its UsedGroupNames.
        /// </summary>
        private NationalSchemaDocument xmlDoc { get; set; }
        // The store's address is the HKLM setting KaatioStoreAddress beside the install's other settings.
        private string serviceUrl = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(GARNOTRODatabase.GarnotroRegistryKeyName)?.GetValue("KaatioStoreAddress") as string
            ?? "https://kaatio.spatineo-devops.com/v1/store";
        /// <summary>
        /// Maps the ObjectId that entities attach to (an area centroid, the plan border or the info
        /// block) to the set of entities attached there; a key may hold an empty set.
        /// </summary>
        private Dictionary<ObjectId, HashSet<PlanEntity>> AttachedPlanEntities { get; set; }
            = new Dictionary<ObjectId, HashSet<PlanEntity>>();
        /// <summary>
        /// Every valid entity that is not a block or site number, keyed by its own ObjId, whether
        /// or not it is attached to anything.
        /// </summary>
        private Dictionary<ObjectId, PlanEntity> PlanEntities { get; set; }
            = new Dictionary<ObjectId, PlanEntity>();
        /// <summary>
        /// Area boundary entities keyed by their centroid ObjectId, so that an attachment key can
        /// be resolved back to the area it belongs to.
        /// </summary>
        private Dictionary<ObjectId, PlanEntity> AreaCentroids { get; set; }
            = new Dictionary<ObjectId, PlanEntity>();
        /// <summary>
        /// Texts recognised as document links; they never become PlanEntity instances and are only
        /// used to mark connections.
        /// </summary>
        private Dictionary<ObjectId, DocumentLink> DocumentLinks { get; set; }
            = new Dictionary<ObjectId, DocumentLink>();
        /// <summary>
        /// Group name to member ids, as read from the drawing; the order of members matters to
        /// GetEqualUsedGroupName.
        /// </summary>
        private Dictionary<string, ObjectId[]> Groups { get; set; }
            = new Dictionary<string, ObjectId[]>();
        /// <summary>
        /// Names of groups already emitted during the current pass, so that each group is written
        /// only once per pass.
        /// </summary>
        private HashSet<string> UsedGroupNames { get; set; }
            = new HashSet<string>();

        public NationalSchemaExporter(bool isGeneralPlan)
            : base(MappingFileName, isGeneralPlan)
        {
        }

        /// <summary>
        /// The mapping file name is static and settable, so it has to be set before the constructor
        /// reads it.
        /// </summary>
        internal static string MappingFileName { get; set; } = "KaavatietomallinVastaavuudet.xml";

        /// <summary>
        /// Returns true both after a completed upload-and-update and when the user declines to
        /// send; every failure path writes a message to the command line and returns false.
        /// </summary>
        public bool Export(bool isAutomatic = false)
        {
            try
            {
                // Coordinate systems have to be ready before any geometry is written or marked.
                if (!Transformer.InitCoordinateSystems())
                {
                    Drawing.WriteLine("Koordinaattimuunnoksen alustus ei onnistunut.");
                    return false;
                }

                if (!GetPlan(isAutomatic))
                    return false;

                // A plan border is required because the spatial plan and the plan-area marking are
                // both built from it.
                if (Plan.planBorderId.IsNull || !Plan.planBorderId.IsValid)
                {
                    Drawing.WriteLine("Ei kaava-alueen rajaa.");
                    return false;
                }

                // When the info block has no gml id, one is derived from the info block's handle
                // and the plan id and saved back to the block, so later exports reuse the same id.
                if (String.IsNullOrWhiteSpace(Plan.infoBlockAttributes.GmlId))
                {
                    Plan.infoBlockAttributes.GmlId = PlanEntity.GetProducerSpesificId(Plan.infoBlockAttributes.BlockId.Handle,
                        Plan.PlanId, PlanDatabase.AreaType.PlanArea, null);
                    Plan.infoBlockAttributes.Update();
                }

                // The document is created only after the plan id and gml id are known, because
                // Create takes both.
                xmlDoc = new NationalSchemaDocument(_isGeneralPlan);
                xmlDoc.Create(Plan.PlanId, Plan.infoBlockAttributes.GmlId);

                // First pass: the mapping is empty, so entities are written to xmlDoc and nothing
                // is stored in xdata.
                if (!ProcessPlanEntities(null))
                    return false;

                string responseXml = null;

                try
                {
                    responseXml = SendToService();
                }
                catch
                {
                    Drawing.WriteLine("Failed sending export file to service.");
                    return false;
                }

                // An empty string is how SendToService reports a declined upload; it counts as
                // success because the local XML file has already been written.
                if (String.Empty == responseXml)
                {
                    // the user responded with the 'No' option
                    Drawing.WriteLine("Tiedostoa ei lähetetty palveluun.");
                    return true;
                }

                try
                {
                    // Second pass: the response's id mapping is written into xdata on the same
                    // entities; any exception thrown here is reported as a failed update.
                    ProcessPlanEntities(responseXml);
                }
                catch
                {
                    Drawing.WriteLine("Failed updating dwg objects from service response.");
                    return false;
                }
            }
            catch (System.Exception ex)
            {
                // Unexpected errors are logged and the method returns false.
                Drawing.WriteLine("Error in export : {0}", ex.ToString());
                return false;
            }

            return true;
        }

        /// <summary>
        /// Process plan entities.
        /// </summary>
        /// <param name="responseXml">
        /// If null, create an xml file that can be uploaded to the service.
        /// Otherwise update dwg with ids returned by the service in the string argument.
        /// </param>
        /// <returns></returns>
        private bool ProcessPlanEntities(string responseXml)
        {
            // With no active document there is nothing to read or update, so the pass reports
            // failure.
            Document doc = AcAp.DocumentManager.MdiActiveDocument;
            if (doc == null)
                return false;

            var idMapping = new Dictionary<string, ServiceIds>();
            if (responseXml != null)
            {
                // This local document only parses the response; this.xmlDoc, which the first pass
                // built, is still used further down for group bookkeeping.
                var xmlDoc = new NationalSchemaDocument(_isGeneralPlan);
                try
                {
                    xmlDoc.ReadFrom(responseXml);
                }
                catch (Exception ex)
                {
                    Drawing.WriteLine("Error reading response from service : {0}", ex.Message);
                    throw;
                }
                // The mapping is keyed by the gml ids sent in the upload, and each value carries
                // the ids the store assigned.
                idMapping = xmlDoc.ReadIdMapping();
            }

            using (Transaction tr = doc.TransactionManager.StartTransaction())
            {
                // Highlighting from an earlier run is removed first, because the marking calls
                // below add it again.
                Drawing.UnHighlightAreas(tr);
                // Group state is reset per pass so that the second pass walks the groups exactly
                // as the first pass did.
                Groups = Drawing.CollectGroups(tr);
                UsedGroupNames.Clear();
                this.xmlDoc.UsedGroupNames.Clear();

                // When nothing is attached anywhere, the plan info and entity steps are skipped,
                // but temporary objects are still deleted and the transaction is committed.
                if (CollectAttachedPlanEntities(tr))
                {
                    // A false result only raises an alert; the attached entities are still
                    // processed.
                    if (!ProcessPlanInfo(tr, idMapping))
                        AcAp.ShowAlertDialog("Kaavan yleistiedot puutteelliset, kaava-aluetta ei kirjoitettu/päivitetty.");

                    // This set is shared by all attachment keys, so an entity reachable from
                    // several areas is written or updated only once.
                    var processedPlanEntities = new HashSet<ObjectId>();
                    foreach (var regSet in AttachedPlanEntities)
                    {
                        // Keys created for areas that have nothing attached to them are skipped.
                        if (!regSet.Value.Any())
                            continue;
                        PlanEntity reg;
                        // the key is centroid or area boundary for planning area layers
                        if (!AreaCentroids.TryGetValue(regSet.Key, out reg)
                            // for normal planning layers, key is the plan entity itself
                            && !PlanEntities.TryGetValue(regSet.Key, out reg)
                            // or could be planning area or border
                            && regSet.Key != Plan.planBorderId && regSet.Key != Plan.infoBlockAttributes.BlockId)
                        {
                            continue;
                        }

                        bool isGeneralRegulation = regSet.Key == Plan.planBorderId || regSet.Key == Plan.infoBlockAttributes.BlockId;

                        // A plan order is not handled here; the recursive call processes it
                        // together with its attached set as its connected entities.
                        if (reg != null && reg.ServiceObjectType != ServiceIds.ObjectType.PlanOrder)
                            // Processes centroid / boundary of recognized type
                            ProcessPlanEntity(tr, null, reg, processedPlanEntities, idMapping, null, isGeneralRegulation);

                        try
                        {
                            ProcessPlanEntities(tr, reg, regSet.Value, processedPlanEntities, 0, idMapping, isGeneralRegulation);
                        }
                        catch (System.Exception ex)
                        {
                            // On a recursion or processing error, the work done so far in this
                            // transaction is kept by the commit, and the pass reports failure.
                            Drawing.WriteLine("Virhe: " + ex.Message);
                            tr.Commit();
                            return false;
                        }
                    }
                }
                // Temporary objects are removed inside the same transaction, before the commit.
                Plan.PlanObjects.DeleteTemporaryObjects();
                tr.Commit();
            }
            return true;
        }

        /// <summary>
        /// Gets the service generated id from idMapping by the GmlId key
        /// and updates this id to the plan entity in DWG.
        /// Adds the id also to planEntity.GmlId / ServiceIds in memory.
        /// </summary>
        private bool UpdatePlanEntityId(Transaction tr, PlanEntity planEntity, Dictionary<string, ServiceIds> idMapping)
            => UpdatePlanEntityId(tr, planEntity, planEntity.IsPolygonBoundary ? planEntity.CentroidObjId : planEntity.ObjId, planEntity.GmlId, idMapping);

        /// <summary>
        /// Used when there is no in-memory PlanEntity, as for the info block, so only the xdata is
        /// updated.
        /// </summary>
        private bool UpdatePlanEntityId(Transaction tr, ObjectId planEntityObjId, string gmlId, Dictionary<string, ServiceIds> idMapping)
            => UpdatePlanEntityId(tr, null, planEntityObjId, gmlId, idMapping);

        /// <summary>
        /// Stores the service ids in the entity's xdata and, when a PlanEntity is given, in memory
        /// too; returns false when the entity can't be opened or the mapping has no entry for it.
        /// </summary>
        private bool UpdatePlanEntityId(Transaction tr, PlanEntity planEntity, ObjectId planEntityObjId,
            string gmlId, Dictionary<string, ServiceIds> idMapping)
        {
            // The entity is opened for write, erased objects included, because its xdata is
            // changed below.
            Entity entity = tr.GetObject(planEntityObjId, OpenMode.ForWrite, false, true) as Entity;
            if (entity == null)
            {
                Drawing.WriteLine("Failed opening plan entity {0} for write", planEntityObjId.Handle);
                return false;
            }

            // get plan entity xdata
            var xData = DwgSelection.GetXData(entity);
            // With no xdata, a new dictionary is started, so the ids still get stored.
            if (xData == null || !xData.Any())
                xData = new Dictionary<string, string>();

            // use plcId, rct text or issue gml_id as gmlId in mapping
            string plcIdGmlId;
            // An xdata gmlId overrides the gmlId argument, because that is the key the exported
            // XML carried.
            if (xData.TryGetValue("gmlId", out plcIdGmlId))
                gmlId = plcIdGmlId;
            // An entity that already holds an objectIdentifier returns true with nothing changed,
            // and its in-memory ids are not set.
            if (xData.TryGetValue("objectIdentifier", out var objectIdentifier) && !String.IsNullOrEmpty(objectIdentifier))
                return true; //Allready processed.
            // get the mapping by the gml_id (or rct text or feature type code with a counter suffix)
            ServiceIds ids;
            if (!idMapping.TryGetValue(gmlId, out ids))
            {
                Drawing.WriteLine("No match found from response for gmlId {0} ({1})", gmlId, planEntityObjId.Handle);
                return false;
            }

            // these ids are needed also for mapping the relations
            xData["objectIdentifier"] = ids.ObjectIdentifier;
            xData["gmlId"] = ids.GmlId;

            string plannerGmlId;
            // A planner reference is looked up separately; a missing match fails the whole update
            // for the entity, before any xdata is written.
            if (xData.TryGetValue("plannerGmlId", out plannerGmlId) && !String.IsNullOrEmpty(plannerGmlId))
            {
                ServiceIds plannerIds;
                if (!idMapping.TryGetValue(plannerGmlId, out plannerIds))
                {
                    Drawing.WriteLine("No match found from response for plannerGmlId {0} ({1})", plannerGmlId, planEntityObjId.Handle);
                    return false;
                }

                // these ids are needed also for mapping the relations
                xData["plannerObjectIdentifier"] = plannerIds.ObjectIdentifier;
                xData["plannerGmlId"] = plannerIds.GmlId;
            }

            // All changed keys are written back in a single call, after both lookups have
            // succeeded.
            DwgSelection.SetXData(tr, xData, entity);

            if (planEntity != null)
                planEntity.SetServiceIds(ids);
            return true;
        }

        /// <summary>
        /// Writes xmlDoc to a fixed file under the user's Documents folder, asks the user, then
        /// uploads it; returns the response text, an empty string on decline, or rethrows after
        /// logging.
        /// </summary>
        private string SendToService()
        {
            string baseDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "AS Value Pack for Infra");

            try
            {
                // CreateDirectory does nothing when the folder already exists, so it only fails on
                // real errors, such as access rights.
                Directory.CreateDirectory(baseDir);
            }
            catch (Exception ex)
            {
                Drawing.WriteLine("Error creating directory {0} : {1}", baseDir, ex.Message);
                throw;
            }

            string kaatioExportXmlPath = Path.Combine(baseDir, "KaavatietomalliExport.xml");
            // Each export overwrites the same file, and the file is written before the prompt, so
            // it exists even if the user declines.
            xmlDoc.WriteToFile(kaatioExportXmlPath);

            // Only an explicit No stops the upload; any other answer goes on to send the file.
            if (Drawing.ConfirmationStatus.No == Drawing.AskForConfirmation("\nLähetetäänkö palveluun k/<e> : "))
            {
                // the user responded 'No' so return empty string
                return string.Empty;
            }

            try
            {
                // UploadFile sends the file as a multipart POST and returns the raw body; the body
                // is decoded as UTF-8 and saved beside the export for inspection.
                using (WebClient client = new WebClient())
                {
                    // if HTTP Method is not specified as POST with parameter method:"POST"
                    // the UploadFile method uses its default POST method
                    byte[] rawResponse = client.UploadFile(serviceUrl, kaatioExportXmlPath);
                    string response = Encoding.UTF8.GetString(rawResponse);
                    File.WriteAllText(Path.Combine(baseDir, "KaavatietomalliResponse.xml"), response);
                    return response;
                }
            }
            catch (WebException ex)
            {
                // Errors are logged with their detail and rethrown; Export catches them and writes
                // its own short message.
                Drawing.WriteLine("WebException sending file to service : " + ex.Message);
                throw;
            }
            catch (Exception ex)
            {
                Drawing.WriteLine("Exception sending file to service : " + ex.Message + " " + ex.InnerException?.Message);
                throw;
            }
        }

        /// <summary>
        /// Gets the attached document links and plan entities belonging to planning areas.
        /// </summary>
        private bool CollectAttachedPlanEntities(Transaction tr)
        {
            // All collections are cleared so that the second pass rebuilds them from the current
            // drawing state.
            PlanEntities.Clear();
            AreaCentroids.Clear();
            AttachedPlanEntities.Clear();
            DocumentLinks.Clear();

            // Area boundaries, both 3D and plain, go in with isBoundary set so that they are keyed
            // by their centroid; the other selections are attached by their own centroid
            // reference.
            foreach (var objId in Plan.PlanObjects.Selected3DBoundaries)
            {
                AddToAttachments(tr, objId, true);
            }

            foreach (var objId in Plan.PlanObjects.SelectedBoundaries)
            {
                AddToAttachments(tr, objId, true);
            }

            foreach (var objId in Plan.PlanObjects.SelectedUsageTexts)
            {
                AddToAttachments(tr, objId);
            }

            foreach (var objId in Plan.PlanObjects.SelectedTexts)
            {
                AddToAttachments(tr, objId);
            }

            foreach (var objId in Plan.PlanObjects.SelectedSymbols)
            {
                AddToAttachments(tr, objId);
            }

            foreach (var objId in Plan.PlanObjects.SelectedLines)
            {
                AddToAttachments(tr, objId);
            }

            foreach (var objId in Plan.PlanObjects.SelectedGuideLines)
            {
                AddToAttachments(tr, objId);
            }

            foreach (var objId in Plan.PlanObjects.SelectedBorders)
            {
                AddToAttachments(tr, objId);
            }

            // The document links are handed to xmlDoc so that it can emit them with the entities
            // they point to.
            xmlDoc.DocumentLinks = DocumentLinks.Values.ToList();

            // True only when at least one attachment key exists, even if its set is empty.
            return AttachedPlanEntities.Count > 0;
        }

        /// <summary>
        /// Creates a plan entity or DocumentLink wrapper from objId and adds it to attachments
        /// or document links.
        /// </summary>
        private void AddToAttachments(Transaction tr, ObjectId objId, bool isBoundary = false)
        {
            // Objects that can't be opened as entities are skipped silently.
            Entity planEntity = tr.GetObject(objId, OpenMode.ForRead, false, true) as Entity;
            if (planEntity == null)
                return;

            // The document-link test comes first, so a text recognised as a link is never also
            // registered as a plan entity.
            var link = DocumentLink.TryCreate(planEntity, Plan.PlanId);
            if (link != null)
            {
                // Documents are the only attachments that
                // can be attached alone on top of DBText.
                // This is called a document link.
                DocumentLinks.Add(objId, link);
                return;
            }

            // layer check also removes plan number, usage code and document annotations
            // that are attached to zoning areas
            if (planEntity.Layer.Length >= 13)
            {
                var entity = new PlanEntity(tr, planEntity, Plan, isBoundary);
                if (isBoundary)
                    AddAreaToAttachments(entity);
                else
                    AddToAttachments(entity);
            }
        }

        /// <summary>
        /// Add boundary to the attachments handling centroid as key.
        /// </summary>
        private bool AddAreaToAttachments(PlanEntity planEntity)
        {
            // A boundary without a valid centroid is not recorded at all.
            if (!planEntity.IsValid || planEntity.CentroidObjId.IsNull)
                return false;

            // The key is created even when nothing else is attached, so the area still appears
            // among the attachment keys.
            if (!AttachedPlanEntities.ContainsKey(planEntity.CentroidObjId))
            {
                AttachedPlanEntities[planEntity.CentroidObjId] = new HashSet<PlanEntity>();
            }

            AreaCentroids[planEntity.CentroidObjId] = planEntity;

            // The boundary is also registered by its ObjId and attached to its own attached
            // centroid, if it has one, which nests areas under other areas.
            AddToAttachments(planEntity);
            return true;
        }

        /// <summary>
        /// Add plan entity to attached entities using ObjId as key.
        /// Or if the plan entity has AttachedAreaCentroidObjId defined,
        /// using that as key.
        /// </summary>
        private bool AddToAttachments(PlanEntity planEntity)
        {
            // Invalid entities are dropped before being registered anywhere.
            if (!planEntity.IsValid)
                return false;

            // Filters out plan numbers and job numbers in right side parameters
            if (planEntity.IsBlockNumber || planEntity.IsPlannedSiteNumber)
                return false;

            // Registration happens before the centroid test, so unattached entities are still
            // found by key lookups in ProcessPlanEntities.
            PlanEntities[planEntity.ObjId] = planEntity;

            // A null centroid id means the entity is registered but belongs to no area, and false
            // is returned.
            var centroidObjId = planEntity.AttachedAreaCentroidObjId;
            if (centroidObjId.IsNull)
                return false;

            if (!AttachedPlanEntities.ContainsKey(centroidObjId))
            {
                AttachedPlanEntities[centroidObjId] = new HashSet<PlanEntity>();
            }
            AttachedPlanEntities[centroidObjId].Add(planEntity);
            return true;
        }

        /// <summary>
        /// Process the given plan entities and their connected plan entities recursively.
        /// </summary>
        /// <param name="planEntities"></param>
        /// <param name="writtenPlanEntities"></param>
        private void ProcessPlanEntities(Transaction tr,
            PlanEntity parentPlanEntity, HashSet<PlanEntity> planEntities,
            HashSet<ObjectId> writtenPlanEntities,
            int recursionLevel, Dictionary<string, ServiceIds> idMapping,
            bool isGeneralRegulation)
        {
            // The level is raised before the check; the first call passes 0, so an exception is
            // thrown once the nesting goes past 20 levels, which catches attachment cycles.
            if (++recursionLevel > 20)
            {
                throw new Exception("Kiertoviittaus kohdeliitoksissa, keskeytys.");
            }

            // A plan order parent is written once with the whole set as its connected entities,
            // and the members are not visited one by one.
            if (parentPlanEntity?.ServiceObjectType == ServiceIds.ObjectType.PlanOrder)
            {
                ProcessPlanEntity(tr, null, parentPlanEntity, writtenPlanEntities, idMapping, planEntities, isGeneralRegulation);
                return;
            }

            foreach (var planEntity in planEntities)
            {
                HashSet<PlanEntity> connectedEntities;
                // Entities that others attach to directly are keys by their own ObjId.
                var hasConnectedPlanEntities = AttachedPlanEntities.TryGetValue(planEntity.ObjId, out connectedEntities);
                // A plan order with attachments takes them as connected entities and is not
                // recursed into.
                if (hasConnectedPlanEntities && planEntity.ServiceObjectType == ServiceIds.ObjectType.PlanOrder)
                {
                    ProcessPlanEntity(tr, parentPlanEntity, planEntity, writtenPlanEntities, idMapping, connectedEntities, isGeneralRegulation);
                    continue;
                }
                else
                {
                    ProcessPlanEntity(tr, parentPlanEntity, planEntity, writtenPlanEntities, idMapping, null, isGeneralRegulation);
                }

                if (hasConnectedPlanEntities)
                {
                    // Otherwise the attached entities are processed with this entity as their
                    // parent, one level deeper.
                    ProcessPlanEntities(tr, planEntity, connectedEntities, writtenPlanEntities, recursionLevel, idMapping, isGeneralRegulation);
                }
            }
        }

        private void ProcessPlanEntity(Transaction tr, PlanEntity parentPlanEntity, PlanEntity planEntity,
            HashSet<ObjectId> processedPlanEntities, Dictionary<string, ServiceIds> idMapping, HashSet<PlanEntity> connectedPlanEntities,
            bool isGeneralRegulation)
        {
            // A null set becomes empty, so the connection loop below needs no null check.
            connectedPlanEntities = connectedPlanEntities ?? new HashSet<PlanEntity>();
            // Boundaries are tracked by centroid and other entities by ObjId, which keeps them in
            // line with the attachment keys.
            var planEntityObjId = planEntity.CentroidObjId.IsNull ? planEntity.ObjId : planEntity.CentroidObjId;
            if (processedPlanEntities.Contains(planEntityObjId))
                return;

            // A non-empty mapping means the update pass; otherwise XML is written.
            bool isUpdatingIds = idMapping.Any();
            if (planEntity.ServiceObjectType == ServiceIds.ObjectType.PlanObject)
            {
                // plan objects are written with their own gml so they
                // only have to be written the first time they pop up
                var objId = tr.GetObject(planEntity.ObjId, OpenMode.ForRead, false, true) as Entity;
                if (isUpdatingIds)
                    UpdatePlanEntityId(tr, planEntity, idMapping);
                else
                    xmlDoc.AddPlanObject(objId, planEntity);

                Transformer.MarkArea(tr, objId, planEntity.PlanAreaType, isUpdatingIds);
            }
            else
            {
                // The group is looked up before the membership test below, and the lookup also
                // records the group name as used.
                var group = GetGroupedRegulations(tr, planEntity, parentPlanEntity?.GmlId);

                // A group member under any parent other than a plan object returns without being
                // marked processed, so it can still be handled later under a plan object parent.
                if (Groups.Any(x => x.Value.Contains(planEntity.ObjId))
                    // If we found the group, ignores regulations which should be bundled with the group.
                    && parentPlanEntity?.ServiceObjectType != ServiceIds.ObjectType.PlanObject)
                {
                    return;
                }

                // Connections are marked only when the write or update succeeds, but the entity is
                // recorded as processed either way.
                if (
                    isUpdatingIds ? UpdatePlanEntityId(tr, planEntity, idMapping)
                    : xmlDoc.AddPlanRegulations(tr, parentPlanEntity?.GmlId,
                    planEntity, _mapping, connectedPlanEntities, isGeneralRegulation, group))
                {
                    // Connections take the parent's area type, or the plan area when there is no
                    // parent, as for general regulations.
                    var areaType = parentPlanEntity?.PlanAreaType ?? PlanDatabase.AreaType.PlanArea;
                    Transformer.MarkConnection(tr, planEntity.ObjId,
                        planEntity.AttachedAreaCentroidObjId, areaType, isUpdatingIds);
                    // Document links that target this entity are marked as connected to it.
                    foreach (var link in DocumentLinks.Where(x => x.Value.AttachTargetObjId == planEntity.ObjId))
                    {
                        Transformer.MarkConnection(tr, link.Key,
                            planEntity.ObjId, areaType, isUpdatingIds);
                    }

                    foreach (var connPlanEnt in connectedPlanEntities)
                    {
                        Transformer.MarkConnection(tr, connPlanEnt.ObjId, planEntity.ObjId,
                            planEntity.PlanAreaType, isUpdatingIds);
                    }
                }
            }
            // Recording after processing means a second path to the same entity returns early at
            // the check above.
            processedPlanEntities.Add(planEntityObjId);
        }

        /// <summary>
        /// Returns the group name and, for each member, a PlanEntity mapped to its attached set;
        /// the name is null with an empty map when there is no group, the group was already used,
        /// or an identical group was.
        /// </summary>
        private Tuple<string, Dictionary<PlanEntity, HashSet<PlanEntity>>> GetGroupedRegulations(Transaction tr, PlanEntity reg, string parentGmlId)
        {
            var regSet = new Dictionary<PlanEntity, HashSet<PlanEntity>>();
            var theGroup = Groups.Where(x => x.Value.Contains(reg.ObjId)).ToList();
            // A regulation found in several groups triggers a warning, and only the first group is
            // used.
            if (theGroup.Count > 1)
            {
                Drawing.WriteLine("Varoitus: Määräys " + reg?.ToString() + " kuuluu useampaan kuin yhteen määräysryhmään, käytetään ensimmäistä löydettyä.");
            }
            if (!theGroup.Any())
                // Nothing to do, no group
                return new Tuple<string, Dictionary<PlanEntity, HashSet<PlanEntity>>>(null, regSet);
            var group = theGroup[0];
            var groupName = group.Key;
            // A group is emitted only the first time in a pass; later members get a null name.
            if (UsedGroupNames.Contains(groupName))
                return new Tuple<string, Dictionary<PlanEntity, HashSet<PlanEntity>>>(null, regSet);

            // To cover the case where two planning areas have almost identical groups.
            var equalUsedGroupName = GetEqualUsedGroupName(tr, groupName);
            if (equalUsedGroupName != null)
            {
                if (parentGmlId != null)
                    xmlDoc.AddToPlanOrderGroupTargets(equalUsedGroupName, parentGmlId, true);
                return new Tuple<string, Dictionary<PlanEntity, HashSet<PlanEntity>>>(null, regSet);
            }

            foreach (var id in group.Value)
            {
                var entity = tr.GetObject(id, OpenMode.ForRead, false, true) as Entity;
                // Members are wrapped as non-boundary entities; invalid ones are left out of the
                // map.
                var x = new PlanEntity(tr, entity, Plan, false);
                if (x.IsValid)
                {
                    HashSet<PlanEntity> set;
                    AttachedPlanEntities.TryGetValue(id, out set);
                    // Members with no attachments get an empty set rather than null.
                    regSet[x] = set ?? new HashSet<PlanEntity>();
                }
            }
            // The name is recorded only after the members have been gathered.
            UsedGroupNames.Add(groupName);
            return new Tuple<string, Dictionary<PlanEntity, HashSet<PlanEntity>>>(groupName, regSet);
        }

        /// <summary>
        /// Finds a used group with the same texts in the same order; for example members reading
        /// A1, A2 match a used group reading A1, A2, but not one reading A2, A1.
        /// </summary>
        private string GetEqualUsedGroupName(Transaction tr, string groupName)
        {
            var group = this.Groups[groupName];
            foreach (var usedGroupName in UsedGroupNames)
            {
                var exisGroup = Groups[usedGroupName];
                // Groups of different sizes are never equal, so their texts are not read.
                if (group.Length == exisGroup.Length)
                {
                    bool textsAreEqual = true;
                    for (int i = 0; i < group.Length; i++)
                    {
                        var id1 = group[i];
                        var id2 = exisGroup[i];
                        var text1 = tr.GetObject(id1, OpenMode.ForRead, false, true) as DBText;
                        var text2 = tr.GetObject(id2, OpenMode.ForRead, false, true) as DBText;
                        // Any member that is not a DBText makes the comparison fail.
                        if (text1 == null || text2 == null || text1.TextString != text2.TextString)
                        {
                            textsAreEqual = false;
                            break;
                        }
                    }

                    if (textsAreEqual)
                        // found a matching existing group
                        return usedGroupName;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the marking text of the first area-usage entity attached to the area's centroid,
        /// or null when there is no centroid, no attachments or no such entity.
        /// </summary>
        private string GetAreaUsageCode(PlanEntity zoningArea)
        {
            HashSet<PlanEntity> attached;
            if (zoningArea.CentroidObjId.IsNull || !AttachedPlanEntities.TryGetValue(zoningArea.CentroidObjId, out attached))
                return null;
            return attached.FirstOrDefault(x => x.IsAreaUsage)?.MarkingText;
        }

        /// <summary>
        /// Creates plannumber, infoblock and boundaries to planspatialarea.
        /// </summary>
        private bool ProcessPlanInfo(Transaction tr, Dictionary<string, ServiceIds> idMapping)
        {
            // Builds or updates the spatial plan from the border, the info block and their
            // attachments; false makes the caller show an alert.
            if (Plan.planBorderId.IsNull)
                return false;

            var planEntity = tr.GetObject(Plan.planBorderId, OpenMode.ForRead, false, true) as Entity;
            if (planEntity == null)
                return false;

            var gmlId = Plan.infoBlockAttributes.GmlId;
            // Collects the entities attached to either the border or the info block; the query is
            // lazy and is enumerated by whichever branch runs.
            var infoBlockBoundaries = AttachedPlanEntities
                .Where(regSet => regSet.Key == Plan.planBorderId || regSet.Key == Plan.infoBlockAttributes.BlockId)
                .SelectMany(regSet => regSet.Value, (regSet, reg) => reg);

            var isWriteXml = false;
            var isUpdatingIds = idMapping.Any();
            if (isUpdatingIds)
            {
                // Each border or info block attachment that updates successfully is marked as
                // connected to its area.
                foreach (var regulation in infoBlockBoundaries)
                {
                    if (UpdatePlanEntityId(tr, regulation, idMapping))
                        Transformer.MarkConnection(tr, regulation.ObjId, regulation.AttachedAreaCentroidObjId,
                            PlanDatabase.AreaType.PlanArea, isUpdatingIds);
                }

                // In the update pass, the outcome depends on updating the info block's own id.
                isWriteXml = UpdatePlanEntityId(tr, Plan.infoBlockAttributes.BlockId, Plan.infoBlockAttributes.GmlId, idMapping);
            }
            else
                isWriteXml = xmlDoc.AddSpatialPlan(
                    planEntity, Plan.infoBlockAttributes, infoBlockBoundaries, Plan.PlanId, this._mapping);

            // On success, the plan area is marked along with every document link attached to the
            // plan-area type.
            if (isWriteXml)
            {
                Transformer.MarkArea(tr, planEntity, PlanDatabase.AreaType.PlanArea, isUpdatingIds);
                foreach (var link in DocumentLinks.Where(x => x.Value.AttachedAreaType == PlanDatabase.AreaType.PlanArea))
                {
                    Transformer.MarkConnection(tr, link.Key, link.Value.AttachTargetObjId, link.Value.AttachedAreaType, isUpdatingIds);
                }
            }
            return isWriteXml;
        }
    }
}
