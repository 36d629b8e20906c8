/*
 * Builds and reads plan:PlanData XML documents, in which every feature sits in its own
 * featureMember and features refer to each other by xlink:href values made of # plus a gml:id.
 * Writing starts with Create, which sets the plan and spatial plan ids that later calls use for
 * group ids and targets. AddSpatialPlan, AddPlanObject and AddPlanRegulations then append features
 * in call order, using FindFeature to write most ids once, and WriteToFile saves the result.
 * Reading starts with ReadFrom, which sets the spatial plan id from the parsed document; the query
 * properties and static getters then pick features, targets and values out of it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using AreaPlanningDatabase;
using Autodesk.AutoCAD.DatabaseServices;

namespace AreaPlanningKuntaGml
{
    /// <summary>
    /// A plan in the national plan data model ("kaavatietomalli"): a collection of features, each
    /// in its own plan:featureMember: the SpatialPlan with its boundary and Planner, PlanObjects with
    /// their geometry, and PlanRegulations, PlanRecommendations and PlanRegulationGroups with their
    /// values and targets. Every feature has a gml:id, its producerSpecificIdentifier and, once the
    /// store has given one, its objectIdentifier. Geometries are GML 3.2, by GmlGeometry.
    /// </summary>
    internal class NationalSchemaDocument
    {
        internal static readonly XNamespace nsPlan = "http://tietomallit.ymparisto.fi/kaavatiedot/xml/1.0";
        internal static readonly XNamespace nsXlink = "http://www.w3.org/1999/xlink";
        private static XNamespace nsGml => GmlGeometry.NsGml;

        internal static readonly string PlanTypePrefixAreaPlan = "A_";
        internal static readonly string PlanTypePrefixGeneralPlan = "Y_";

        private readonly bool isGeneralPlan;
        /// <summary>
        /// Null until Create or ReadFrom is called; every member that goes through Features needs
        /// one of them first.
        /// </summary>
        private XDocument doc;
        /// <summary>
        /// Used only to build regulation group ids.
        /// </summary>
        private string planId;
        /// <summary>
        /// The target of general regulations and the spatialPlan reference of every PlanObject; set
        /// by Create when writing and by ReadFrom when reading.
        /// </summary>
        private string spatialPlanGmlId;

        /// <summary>The names of the regulation groups written.</summary>
        internal HashSet<string> UsedGroupNames { get; } = new HashSet<string>();

        /// <summary>The document links of the drawing, written with what they are attached to.</summary>
        internal List<DocumentLink> DocumentLinks { get; set; } = new List<DocumentLink>();

        internal NationalSchemaDocument(bool isGeneralPlan)
        {
            this.isGeneralPlan = isGeneralPlan;
        }

        private string PlanTypePrefix => isGeneralPlan ? PlanTypePrefixGeneralPlan : PlanTypePrefixAreaPlan;

        /// <summary>
        /// Each featureMember holds its feature as a child, so the features are the children of all
        /// featureMembers, in document order.
        /// </summary>
        private IEnumerable<XElement> Features => doc.Root.Elements(nsPlan + "featureMember").SelectMany(m => m.Elements());

        #region write

        internal void Create(string planId, string gmlId)
        {
            this.planId = planId;
            spatialPlanGmlId = gmlId;
            // The root carries the namespace declarations and a gml:id of data- plus the spatial
            // plan's id: gmlId P1 gives data-P1.
            doc = new XDocument(new XDeclaration("1.0", "UTF-8", null),
                new XElement(nsPlan + "PlanData",
                    new XAttribute(XNamespace.Xmlns + "plan", nsPlan), new XAttribute(XNamespace.Xmlns + "gml", nsGml),
                    new XAttribute(XNamespace.Xmlns + "xlink", nsXlink), new XAttribute(nsGml + "id", "data-" + gmlId)));
        }

        internal void WriteToFile(string fileName) => doc.Save(fileName);

        /// <summary>
        /// Features are appended at the end of the document, so their order is the order of the
        /// calls; objectIdentifier is written only when it is non-empty.
        /// </summary>
        private XElement AddFeature(string typeName, string gmlId, string producerSpecificId, string objectIdentifier)
        {
            var feature = new XElement(nsPlan + typeName, new XAttribute(nsGml + "id", gmlId),
                new XElement(nsPlan + "producerSpecificIdentifier", producerSpecificId));
            if (!string.IsNullOrEmpty(objectIdentifier))
                feature.Add(new XElement(nsPlan + "objectIdentifier", objectIdentifier));
            doc.Root.Add(new XElement(nsPlan + "featureMember", feature));
            return feature;
        }

        /// <summary>
        /// A linear scan over every feature; the Add methods use it to write each plan object and
        /// regulation id once.
        /// </summary>
        private XElement FindFeature(string gmlId) => Features.FirstOrDefault(f => GetGmlId(f) == gmlId);

        /// <summary>
        /// References carry a leading #, which GetTargetGmlIds and GetPlanOrderGroupMemberGmlIds
        /// strip when reading.
        /// </summary>
        private static XElement Reference(string name, string gmlId) => new XElement(nsPlan + name, new XAttribute(nsXlink + "href", "#" + gmlId));

        private static XElement Text(string name, string value, string language = null)
        {
            // A null value becomes an empty element rather than no element; a language adds
            // xml:lang.
            var element = new XElement(nsPlan + name, value ?? "");
            if (language != null)
                element.Add(new XAttribute(XNamespace.Xml + "lang", language));
            return element;
        }

        /// <summary>The documents linked to the plan (attached to the plan area) or to one of the objects.</summary>
        private void AddDocumentLinks(XElement feature, System.Func<DocumentLink, bool> isLinked)
        {
            // Each matching link gets its own relatedDocument element with the link's id, its url
            // and a Finnish description.
            foreach (var link in DocumentLinks.Where(isLinked))
                feature.Add(new XElement(nsPlan + "relatedDocument",
                    new XElement(nsPlan + "DocumentLink", new XAttribute(nsGml + "id", link.Id), Text("url", link.Url), Text("description", link.Description, "fin"))));
        }

        /// <summary>
        /// The SpatialPlan of the info block's values, the border as its boundary, and its Planner;
        /// false, writing nothing, when the plan has no identifier.
        /// </summary>
        internal bool AddSpatialPlan(Entity border, BlockAttributes infoBlockAttributes, IEnumerable<PlanEntity> generalRegulations, string planId, Mapping mapping)
        {
            var planIdentifier = infoBlockAttributes.GetValue("kaavatunnus");
            // Checked before anything is added, so a plan without an identifier leaves the
            // document unchanged.
            if (string.IsNullOrWhiteSpace(planIdentifier))
                return false;
            // The spatial plan's gml:id doubles as its producer-specific id.
            var plan = AddFeature("SpatialPlan", spatialPlanGmlId, spatialPlanGmlId, infoBlockAttributes.ObjectIdentifier);
            plan.Add(Text("planIdentifier", planIdentifier), Text("name", infoBlockAttributes.GetValue("kaavanimi1"), "fin"),
                Text("type", infoBlockAttributes.GetValue("kaavatyyppi")), Text("lifecycleStatus", infoBlockAttributes.GetValue("kaavanvaihe")),
                GmlGeometry.CreateGeometryElement(border, GmlDocument.GeometryType.Polygon, "boundary", false, nsPlan));
            // The id as read before the planner's name is fetched, kept to compare with the id
            // read after it.
            var storedPlannerGmlId = infoBlockAttributes.PlannerGmlId;
            var plannerName = infoBlockAttributes.GetValue("kaavanlaatija");
            if (!string.IsNullOrWhiteSpace(plannerName))
            {
                // GetValue gave the planner's id; it goes into the info block's XData, where the store's answer is matched.
                var plannerGmlId = infoBlockAttributes.PlannerGmlId;
                // The info block is updated only when the two readings of PlannerGmlId differ.
                if (plannerGmlId != storedPlannerGmlId)
                    infoBlockAttributes.Update();
                // The Planner is a feature of its own, its gml:id also serving as its
                // producer-specific id, and the plan points to it by reference.
                AddFeature("Planner", plannerGmlId, plannerGmlId, infoBlockAttributes.PlannerObjectIdentifier).Add(Text("name", plannerName));
                plan.Add(Reference("planner", plannerGmlId));
            }
            AddDocumentLinks(plan, link => link.AttachedAreaType == PlanDatabase.AreaType.PlanArea);
            return true;
        }

        /// <summary>
        /// Same rule as the exporter's: polygon boundaries, 3D areas and closed polylines are
        /// polygons, other polylines are lines, and the rest are points.
        /// </summary>
        private static GmlDocument.GeometryType GetGeometryType(PlanEntity planEntity) =>
            planEntity.IsPolygonBoundary || planEntity.Is3DArea || planEntity.IsClosedPolyline ? GmlDocument.GeometryType.Polygon
            : planEntity.IsPolyline ? GmlDocument.GeometryType.Line : GmlDocument.GeometryType.Point;

        /// <summary>A PlanObject of the entity's geometry in the plan, once.</summary>
        internal void AddPlanObject(Entity entity, PlanEntity planEntity)
        {
            // A null entity, or a gml:id already written, adds nothing, so an object shared by
            // several regulations is written once.
            if (entity == null || FindFeature(planEntity.GmlId) != null)
                return;
            var planObject = AddFeature("PlanObject", planEntity.GmlId, planEntity.ProducerSpecificId, planEntity.ObjectIdentifier);
            planObject.Add(GmlGeometry.CreateGeometryElement(entity, GetGeometryType(planEntity), "geometry", false, nsPlan),
                Reference("spatialPlan", spatialPlanGmlId));
            // Links attached either to the object itself or to its centroid object go with the
            // PlanObject.
            AddDocumentLinks(planObject, link => link.AttachTargetObjId == planEntity.ObjId || link.AttachTargetObjId == planEntity.CentroidObjId);
        }

        /// <summary>
        /// The regulation of the entity with what is connected to it, targeting the parent (the plan
        /// for general regulations); or, for a group met for the first time, the group with all its
        /// regulations. True when written, or written before.
        /// </summary>
        internal bool AddPlanRegulations(Transaction tr, string parentGmlId, PlanEntity planEntity, Mapping mapping,
            HashSet<PlanEntity> connectedPlanEntities, bool isGeneralRegulation,
            System.Tuple<string, Dictionary<PlanEntity, HashSet<PlanEntity>>> group)
        {
            // General regulations, and those with no parent, target the spatial plan; all others
            // target their parent's gml:id.
            var targetGmlId = isGeneralRegulation || parentGmlId == null ? spatialPlanGmlId : parentGmlId;
            // Without a group name, the single regulation is written directly with its target.
            if (group?.Item1 == null)
                return AddRegulation(tr, planEntity, mapping, connectedPlanEntities, targetGmlId);

            // XmlConvert.EncodeName makes the group name usable inside an id: plan K1 and group "A
            // 1" give K1-G-A_x0020_1.
            var groupGmlId = planId + "-G-" + XmlConvert.EncodeName(group.Item1);
            // No FindFeature check is made for groups; UsedGroupNames records each group name
            // written.
            var groupElement = AddFeature("PlanRegulationGroup", groupGmlId, groupGmlId, null);
            groupElement.Add(Text("groupName", group.Item1));
            foreach (var member in group.Item2)
                if (AddRegulation(tr, member.Key, mapping, member.Value, null))
                    groupElement.Add(Reference("regulation", member.Key.GmlId));
            // The group's target follows its regulation references; AddToPlanOrderGroupTargets can
            // add more targets later.
            groupElement.Add(Reference("target", targetGmlId));
            UsedGroupNames.Add(group.Item1);
            return true;
        }

        /// <summary>Adds a target to the group of the name; isUnique adds none that it already has.</summary>
        internal void AddToPlanOrderGroupTargets(string groupName, string targetGmlId, bool isUnique)
        {
            // The group is found by its groupName text among all features; an unknown name changes
            // nothing.
            var group = Features.FirstOrDefault(f => f.Name == nsPlan + "PlanRegulationGroup" && (string)f.Element(nsPlan + "groupName") == groupName);
            if (group == null || (isUnique && GetTargetGmlIds(group).Contains(targetGmlId)))
                return;
            group.Add(Reference("target", targetGmlId));
        }

        private bool AddRegulation(Transaction tr, PlanEntity planEntity, Mapping mapping, HashSet<PlanEntity> connectedPlanEntities, string targetGmlId)
        {
            // A regulation already written counts as success and is left as it is, so the
            // connected values and target of this later call are not added.
            if (FindFeature(planEntity.GmlId) != null)
                return true;
            // The code decides between PlanRecommendation and PlanRegulation; the Regulations
            // property reads both kinds back.
            var regulation = AddFeature(PlanEntity.IsRecommendation(planEntity.Code) ? "PlanRecommendation" : "PlanRegulation",
                planEntity.GmlId, planEntity.ProducerSpecificId, planEntity.ObjectIdentifier);
            // The mapping value of the code becomes the type link; an unmapped code writes no
            // type.
            var type = mapping.FindValue(planEntity.Code, out _);
            if (type != null)
                regulation.Add(new XElement(nsPlan + "type", new XAttribute(nsXlink + "href", type)));
            // A regulation drawn as a polyline carries its own geometry as a value.
            if (planEntity.IsPolyline)
                regulation.Add(GeometryValue(tr, planEntity.ObjId, GetGeometryType(planEntity)));
            AddTextValue(regulation, planEntity);
            // Each connected entity adds one of three things: supplementary information from its
            // code and its parameter value or marking text, a text value, or otherwise its
            // geometry. A null set adds nothing.
            foreach (var connected in connectedPlanEntities ?? new HashSet<PlanEntity>())
            {
                var entity = tr.GetObject(connected.ObjId, OpenMode.ForRead, false, true) as Entity;
                if (connected.IsSupplementaryInfo)
                    regulation.Add(SupplementaryInformation(tr, new SupplementaryInfo(connected.Code, connected.ParameterValue ?? connected.MarkingText, entity), mapping));
                else if (connected.IsText)
                    AddTextValue(regulation, connected);
                else
                    regulation.Add(GeometryValue(tr, connected.ObjId, GetGeometryType(connected)));
            }
            // Group members pass a null target and get none.
            if (targetGmlId != null)
                regulation.Add(Reference("target", targetGmlId));
            // Only links attached to the regulation's own object are added, not links on its
            // connected objects.
            AddDocumentLinks(regulation, link => link.AttachTargetObjId == planEntity.ObjId);
            return true;
        }

        /// <summary>
        /// The value in the marking text: the part in place of the template's %s, or the whole text
        /// when the regulation has no template; none when the template is the whole marking.
        /// </summary>
        private void AddTextValue(XElement regulation, PlanEntity planEntity)
        {
            // With no parameter value and a blank template, the whole marking text is the value;
            // with no parameter value but a template, nothing is written.
            var text = planEntity.ParameterValue;
            if (text == null && string.IsNullOrWhiteSpace(PlanEntity.GetMarkingTextTemplate(PlanTypePrefix, planEntity.Code)))
                text = planEntity.MarkingText;
            if (!string.IsNullOrWhiteSpace(text))
                regulation.Add(Value(new PlanValue(text, "fin")));
        }

        private static XElement Value(PlanValue value)
        {
            XElement content;
            // A range writes both bounds and a number writes one value; anything else is written
            // as a text with its language.
            if (value.Type == PlanValue.ValueType.NumericRange)
                content = new XElement(nsPlan + "NumericRange", Text("minimumValue", value.Value), Text("maximumValue", value.Value2));
            else if (value.Type == PlanValue.ValueType.Numeric)
                content = Text("NumericValue", value.Value);
            else
                content = Text("TextValue", value.Value, value.Lang);
            return new XElement(nsPlan + "value", content);
        }

        private static XElement GeometryValue(Transaction tr, ObjectId objId, GmlDocument.GeometryType geometryType)
        {
            // The entity is reopened by id, erased objects included, and written as a GML geometry
            // inside GeometryValue.
            var entity = tr.GetObject(objId, OpenMode.ForRead, false, true) as Entity;
            return new XElement(nsPlan + "value", new XElement(nsPlan + "GeometryValue",
                GmlGeometry.CreateGeometryElement(entity, geometryType, "value", false, nsPlan)));
        }

        /// <summary>A supplementary information: its kind (the mapping's value of its code, ending in the code's last two digits) and value.</summary>
        private static XElement SupplementaryInformation(Transaction tr, SupplementaryInfo info, Mapping mapping)
        {
            // The lookup key is "20" plus the code: code 15 looks up 2015, and an unmapped key
            // writes the code itself as the type.
            var information = new XElement(nsPlan + "SupplementaryInformation",
                new XElement(nsPlan + "type", new XAttribute(nsXlink + "href", mapping.FindValue("20" + info.Code, out _) ?? info.Code)));
            // A geometry value needs both a geometry type and an entity; polylines become lines
            // and other entities become points. Otherwise a non-blank value is written as Finnish
            // text, and when neither applies no value is written.
            if (info.Value?.Type == PlanValue.ValueType.Geometry && info.GeometryEntity != null)
                information.Add(GeometryValue(tr, info.GeometryEntity.ObjectId, info.GeometryEntity is Polyline ? GmlDocument.GeometryType.Line : GmlDocument.GeometryType.Point));
            else if (!string.IsNullOrWhiteSpace(info.Value?.Value))
                information.Add(Value(new PlanValue(info.Value.Value, "fin")));
            return new XElement(nsPlan + "supplementaryInformation", information);
        }

        #endregion write

        #region read

        /// <summary>False, with a message, when the text holds no spatial plan; XML errors are thrown.</summary>
        internal bool ReadFrom(string text)
        {
            // Malformed XML throws from Parse before the field is assigned; otherwise the new
            // document replaces any earlier one.
            doc = XDocument.Parse(text);
            if (SpatialPlanElement == null)
            {
                Drawing.WriteLine("Tiedostossa ei ole kaavaa.");
                return false;
            }
            // Setting the spatial plan id is what lets GeneralOrders find the regulations that
            // target the plan.
            spatialPlanGmlId = GetGmlId(SpatialPlanElement);
            return true;
        }

        /// <summary>The ids the store gave, by the producer-specific id that each feature was sent with.</summary>
        internal Dictionary<string, ServiceIds> ReadIdMapping()
        {
            // Features without a producer-specific id are skipped; when an id repeats, the later
            // feature's ids win.
            var mapping = new Dictionary<string, ServiceIds>();
            foreach (var feature in Features)
            {
                var producerSpecificId = GetProducerSpesificId(feature);
                if (producerSpecificId != null)
                    mapping[producerSpecificId] = new ServiceIds(GetGmlId(feature), GetObjectIdentifier(feature), feature.Name.LocalName);
            }
            return mapping;
        }

        /// <summary>
        /// The first SpatialPlan in document order, or null when there is none.
        /// </summary>
        internal XElement SpatialPlanElement => Features.FirstOrDefault(f => f.Name == nsPlan + "SpatialPlan");

        private IEnumerable<XElement> Regulations => Features.Where(f => f.Name == nsPlan + "PlanRegulation" || f.Name == nsPlan + "PlanRecommendation");

        /// <summary>The regulations of the whole plan: those that target the spatial plan.</summary>
        internal List<XElement> GeneralOrders => Regulations.Where(r => GetTargetGmlIds(r).Contains(spatialPlanGmlId)).ToList();

        /// <summary>
        /// Materialized, so later additions to the document do not change the list.
        /// </summary>
        internal IEnumerable<XElement> PlanObjectElements => Features.Where(f => f.Name == nsPlan + "PlanObject").ToList();

        /// <summary>
        /// The href is compared as written, # included, with the object's two target references;
        /// unlike GetTargetGmlIds, nothing is stripped.
        /// </summary>
        private static bool Targets(XElement element, PlanObject planObject) =>
            element.Elements(nsPlan + "target").Any(t => (string)t.Attribute(nsXlink + "href") == planObject.TargetRefGmlId
                || (string)t.Attribute(nsXlink + "href") == planObject.TargetRefProducerSpesificId);

        internal IEnumerable<XElement> GetPlanOrders(PlanObject planObject) => Regulations.Where(r => Targets(r, planObject)).ToList();

        /// <summary>
        /// Groups are matched to their target object the same way as regulations.
        /// </summary>
        internal IEnumerable<XElement> GetPlanOrderGroups(PlanObject planObject) =>
            Features.Where(f => f.Name == nsPlan + "PlanRegulationGroup" && Targets(f, planObject)).ToList();

        /// <summary>
        /// Member ids with the leading # removed; a reference without an href gives null.
        /// </summary>
        internal IEnumerable<string> GetPlanOrderGroupMemberGmlIds(XElement group) =>
            group.Elements(nsPlan + "regulation").Select(r => ((string)r.Attribute(nsXlink + "href"))?.TrimStart('#'));

        private static IEnumerable<string> GetTargetGmlIds(XElement element) =>
            element.Elements(nsPlan + "target").Select(t => ((string)t.Attribute(nsXlink + "href"))?.TrimStart('#'));

        /// <summary>
        /// These getters return null for a null element or an absent child instead of throwing.
        /// </summary>
        internal static string GetGmlId(XElement element) => (string)element?.Attribute(nsGml + "id");
        internal static string GetObjectIdentifier(XElement element) => element?.Element(nsPlan + "objectIdentifier")?.Value;
        internal static string GetProducerSpesificId(XElement element) => element?.Element(nsPlan + "producerSpecificIdentifier")?.Value;

        /// <summary>The drawing's regulation code, which the producer-specific id keeps.</summary>
        internal static string GetRegulationCode(XElement element) => PlanEntity.GetRegulationCode(GetProducerSpesificId(element));

        /// <summary>
        /// Only the first target is returned, or null for a null element or one without targets.
        /// </summary>
        internal static string GetTargetGmlId(XElement element) => element == null ? null : GetTargetGmlIds(element).FirstOrDefault();
        internal static string GetPlanIdentifier(XElement element) => element?.Element(nsPlan + "planIdentifier")?.Value;
        internal static string GetPlanType(XElement element) => element?.Element(nsPlan + "type")?.Value;
        internal static string GetlifecycleStatus(XElement element) => element?.Element(nsPlan + "lifecycleStatus")?.Value;
        internal static XElement GetPlanObjectGeometry(XElement element) => element?.Element(nsPlan + "geometry");
        internal static XElement GetPlanBoundaryGeometry(XElement element) => element?.Element(nsPlan + "boundary");
        /// <summary>
        /// Unlike the getters above, this throws on a null element; each value element is parsed by
        /// PlanValue.
        /// </summary>
        internal static List<PlanValue> GetValues(XElement element) => element.Elements(nsPlan + "value").Select(v => new PlanValue(v)).ToList();

        /// <summary>
        /// One SupplementaryInfo for each supplementaryInformation element, in document order.
        /// </summary>
        internal static List<SupplementaryInfo> GetSupplementaryInfos(XElement element) =>
            element.Elements(nsPlan + "supplementaryInformation").Select(i => new SupplementaryInfo(i)).ToList();

        #endregion read
    }
}
