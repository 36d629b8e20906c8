/*
 * Reads a drawing entity back into plan terms, mainly from fixed character positions in its layer
 * name and from its XData. The constructor derives the regulation code, the plan type prefix, the
 * entity kind (polyline, closed area, 3D area, symbol, text, guide line, arrow head), the area
 * type and any area part code. It also derives the marking text and a parameter value taken out of
 * it, and the centroid links. It fills in the identifiers, creating a producer-specific gml id
 * when the XData has none. Static helpers build and split producer-specific ids, resolve hex
 * handle strings to ObjectIds, and look up regulation descriptions and text templates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using AreaPlanningDatabase;

namespace AreaPlanningKuntaGml
{
    internal class PlanEntity
    {
        public bool IsValid { get; }

        public bool IsPolyline { get; }
        public bool IsClosedPolyline { get; }
        public bool Is3DArea { get; }
        public bool IsArrowHead { get; }
        public bool IsSymbol { get; }
        public bool IsText { get; }
        public bool IsGuideLine { get; }
        public string MarkingText { get; }
        public string MarkingTextSecondLanguage { get; }
        public bool HasWidth { get; }
        public string Code { get; }
        public ObjectId ObjId { get; }
        public ObjectId CentroidObjId { get; }
        public ObjectId AttachedAreaCentroidObjId { get; }
        public PlanDatabase.AreaType AttachedPlanAreaType { get; }
        public PlanDatabase.AreaType PlanAreaType { get; }
        /// <summary>
        /// Two characters taken from the layer name for non-boundary entities. Boundaries keep it
        /// empty. It is prepended to Code for every regulation lookup.
        /// </summary>
        readonly string PlanTypePrefix = string.Empty;
        public ServiceIds.ObjectType ServiceObjectType
        {
            // PlanOrder is chosen only for entities that are not a polygon boundary, not a 3D
            // area, have no area part code, are not a symbol, and are not a guide line with code
            // "0403". Every other entity is a PlanObject.
            get
            {
                return (!IsPolygonBoundary && !Is3DArea && AreaPartTypeCode == null && (!IsGuideLine || Code != "0403") && !IsSymbol ? ServiceIds.ObjectType.PlanOrder : ServiceIds.ObjectType.PlanObject);
            }
        }
        public string ObjectIdentifier { get; private set; }
        public string ProducerSpecificId { get; private set; }
        public ServiceIds ServiceIds {
            get { return new ServiceIds(GmlId, ObjectIdentifier, ServiceObjectType); }
        }
        public string GmlId { get; private set; }
        public string Description => GetDescription(PlanTypePrefix, Code);
        public string DescriptionSecondLanguage => GetDescription(PlanTypePrefix, Code, true);
        public bool IsBlockNumber => (Code == "093");
        public bool IsPlannedSiteNumber => (Code == "094");
        public bool IsConfirmedSiteNumber => (Code == "088");
        public bool IsAreaUsage { get; private set; }
        public List<string> GroupCodeParts { get; } = new List<string>();
        public string AreaPartTypeCode { get; private set; }
        public bool isAreaPart => AreaPartTypeCode == "850";
        public bool isUndergroundAreaPart => AreaPartTypeCode == "902";
        public bool IsBuildingSite => AreaPartTypeCode == "900";
        public bool IsDirectiveAreaPart => AreaPartTypeCode == "860" || AreaPartTypeCode == "905";
        static readonly List<string> areaPartTypeCodes = new List<string>() { "850", "902", "900", "860", "905" };
        public bool IsSupplementaryInfo => SupplementaryInfo.IsSupplementaryInfo(Code);
        public bool IsPolygonBoundary { get; }
        public int GroupCodeIndexNr { get; }
        public string ParameterValue { get; }
        public Dictionary<string, string> Attributes { get; }

        public PlanEntity(Transaction tr, Entity ent, PlanDatabase plan, bool isBoundary)
        {
            // Bails out before anything is set, so IsValid stays false. The length check also
            // guarantees that the fixed Substring offsets used below stay within the layer name.
            if (ent == null || ent.Layer.Length < 12)
                return;
            Is3DArea = isBoundary && ent is Solid3d;
            // Boundaries that are not 3D areas take the code from index 12, and all other entities
            // take it from index 11. For a 15-character non-boundary layer, the prefix is
            // characters 9–10 and Code is characters 11–14.
            Code = ent.Layer.Substring(isBoundary && !Is3DArea ? 12 : 11);
            if (isBoundary)
            {
                if (Code == "T_kem")
                    Code = "T/kem";
                else if (Code == "_s")
                    Code = "/s";
            }
            PlanTypePrefix = isBoundary ? String.Empty : ent.Layer.Substring(9, 2);
            var polyline = ent as Polyline;
            IsPolyline = polyline != null;
            // A polyline with fewer than two vertices leaves here with only Code and
            // PlanTypePrefix set. IsValid stays false and Attributes stays null.
            if (polyline?.NumberOfVertices < 2)
                return;
            ObjId = ent.ObjectId;
            IsClosedPolyline = polyline?.Closed ?? false;
            if (IsClosedPolyline || Is3DArea)
            {
                // Only closed polylines and 3D areas whose layer has "__BL" at characters 7–10 can
                // carry an area part code, read from index 11. Any value outside areaPartTypeCodes
                // is cleared to null on the next lines.
                if (ent.Layer.Length > 13 && ent.Layer.Substring(7, 4) == "__BL")
                    AreaPartTypeCode = ent.Layer.Substring(11);
            }
            if (!areaPartTypeCodes.Contains(AreaPartTypeCode))
                AreaPartTypeCode = null;

            IsPolygonBoundary = isBoundary && ent is MPolygon;

            if (IsPolygonBoundary || Is3DArea)
            {
                // Determine area type
                int areaTypeCode;
                // A numeric Code is cast straight to an area type. For polygon boundaries, a
                // number that appears as a value in AreaTypeXDataMapping is replaced by the first
                // key that maps to it.
                if (Int32.TryParse(Code, out areaTypeCode))
                {
                    PlanAreaType = (PlanDatabase.AreaType)areaTypeCode;
                    if (IsPolygonBoundary && PlanDatabase.AreaTypeXDataMapping.ContainsValue(areaTypeCode))
                        PlanAreaType = PlanDatabase.AreaTypeXDataMapping.First(x => x.Value == areaTypeCode).Key;
                }
            }
            IsGuideLine = IsGuideLineEntity(polyline);
            bool hasWidth = polyline?.HasWidth ?? false;
            // Only the first segment is checked. Start and end widths that differ by more than
            // 0.0001 mark the polyline as an arrow head.
            IsArrowHead = hasWidth && Math.Abs(polyline.GetStartWidthAt(0) - polyline.GetEndWidthAt(0)) > 0.0001;
            IsSymbol = ent is BlockReference;
            IsText = ent is DBText;
            if (IsText)
                MarkingText = (ent as DBText)?.TextString;
            else if (polyline != null)
                MarkingText = PlanDatabase.GetLineText(tr, polyline, 20d);
            MarkingTextSecondLanguage = DwgSelection.GetSecondLanguageText(ent);

            IsAreaUsage = IsText && ent.Layer.ToUpper().StartsWith("K00214");
            Attributes = DwgSelection.GetXData(ent);
            // A 3D area acts as its own centroid, so its own handle is stored where other entities
            // keep a link to a separate centroid.
            if (Is3DArea)
            {
                Attributes["centroidHandle"] = ent.Handle.ToString();
            }
            string attValue;
            // For polygon boundaries and 3D areas, the stored handle is the entity's own centroid.
            // That centroid's XData may in turn point to an attached area's centroid, and a link
            // back to itself is dropped. For all other entities, the handle points directly at the
            // attached area's centroid.
            if (Attributes.TryGetValue("centroidHandle", out attValue))
            {
                ObjectId id = GetObjectId(ent.Database, attValue);
                if (IsPolygonBoundary || Is3DArea)
                {
                    CentroidObjId = id;
                    // Get linked attachment object; a centroid no longer in the drawing has none.
                    Entity centroid = id.IsNull ? null : tr.GetObject(id, OpenMode.ForRead, false, true) as Entity;
                    Dictionary<string, string> centroidXData = DwgSelection.GetXData(centroid);
                    if (centroidXData.TryGetValue("centroidHandle", out attValue))
                        AttachedAreaCentroidObjId = GetObjectId(ent.Database, attValue);
                    if (AttachedAreaCentroidObjId == CentroidObjId)
                        AttachedAreaCentroidObjId = ObjectId.Null;
                }
                else
                    AttachedAreaCentroidObjId = id;
            }
            // The attached area type is read only when an attached centroid was resolved.
            if (!AttachedAreaCentroidObjId.IsNull && Attributes.TryGetValue("areaType", out attValue))
            {
                AttachedPlanAreaType = (PlanDatabase.AreaType)int.Parse(attValue);
            }
            if (Attributes.TryGetValue("objectIdentifier", out attValue))
                ObjectIdentifier = attValue;
            ProducerSpecificId = GetProducerSpesificId(ent.Handle, plan.PlanId, PlanAreaType, Code);
            // Without a stored gmlId, the producer-specific id becomes the gml id and is written
            // back into Attributes, so later XData writes carry it.
            if (Attributes.TryGetValue("gmlId", out attValue))
                GmlId = attValue;
            else
            {
                GmlId = ProducerSpecificId;
                Attributes["gmlId"] = GmlId;
            }
            // A grouped code is split into its parts and an optional index. For example, "A+B-2"
            // gives GroupCodeParts ["A", "B"] and GroupCodeIndexNr 2.
            if (Code.Contains("+")) // Multiple recommendations in one PlanOrder
            {
                string[] strs = Code.Split('-');
                GroupCodeParts = strs[0].Split('+').ToList();
                if (strs.Length > 1
                    && Int32.TryParse(strs[1], out int nr))
                {
                    GroupCodeIndexNr = nr;
                }
            }

            // The parameter value is taken out of the marking text using the regulation's
            // template. Its start is the position of "%s" in the template, and its end is where
            // the template text that follows the token appears in the marking text. For example,
            // the template "e=%s m" with the text "e=12 m" gives start 2, the following text " m"
            // found at 4, so the value is "12". The template "e=%s" with the text "e=12" has
            // nothing after the token, so the end stays at the text length and the value is also
            // "12".
            string markingTextTemplate = PlanDatabase.GetRegulation(PlanTypePrefix + Code)?.TextTemplate;
            string insertToken = "%s";
            if (!String.IsNullOrWhiteSpace(MarkingText) && markingTextTemplate != null && markingTextTemplate.Contains(insertToken))
            {
                // Determine parameter value
                int start, end = MarkingText.Length;
                start = markingTextTemplate.IndexOf(insertToken);
                int afterValue = start + insertToken.Length;
                if (markingTextTemplate.Length > afterValue && start <= MarkingText.Length)
                {
                    string after = markingTextTemplate.Substring(afterValue);
                    int nextTokenI = markingTextTemplate.IndexOf(insertToken, afterValue);
                    if (nextTokenI > 0)
                        after = markingTextTemplate.Substring(afterValue, nextTokenI - afterValue);
                    end = MarkingText.IndexOf(after, start);
                    // When the full following text is not found, the search falls back to its
                    // first character. If that is also missing, end is -1 and no value is set.
                    if (end < 0)
                        end = MarkingText.IndexOf(after.Substring(0, 1), start);
                }
                if (end > start)
                    ParameterValue = MarkingText.Substring(start, end - start);
            }
            // Reached only when every earlier early return was passed.
            IsValid = true;
        }
        /// <summary>
        /// Replaces both identifiers and mirrors them into Attributes, so the two stay in
        /// agreement.
        /// </summary>
        public void SetServiceIds(ServiceIds ids)
        {
            GmlId = ids.GmlId;
            ObjectIdentifier = ids.ObjectIdentifier;
            Attributes["gmlId"] = GmlId;
            Attributes["objectIdentifier"] = ObjectIdentifier;
        }
        public MappingSection GetMappingSection(Mapping mappings)
        {
            MappingSection dummy;
            mappings.FindValue(Code, out dummy);
            return dummy;
        }
        public override string ToString()
        {
            return Code + (MarkingText == null ? "" : " (" + MarkingText + ")");
        }
        /// <summary>
        /// Hashes by the drawing object, so entities read from the same object hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return ObjId.GetHashCode();
        }
        public static string GetDescription(string planTypePrefix, string regulationCode, bool isSecondLanguage = false)
        {
            Regulation reg = PlanDatabase.GetRegulation(planTypePrefix + regulationCode);
            return isSecondLanguage ? reg?.DescriptionSwe : reg?.Description;
        }
        public static string GetMarkingTextTemplate(string planTypePrefix, string regulationCode)
        {
            return PlanDatabase.GetRegulation(planTypePrefix + regulationCode)?.TextTemplate;
        }
        /// <summary>
        /// Parses a hexadecimal handle string and resolves it in the given database. For example,
        /// "1A3" becomes handle 419. Any failure is written to the command line and returns
        /// ObjectId.Null, and an unknown handle gets its own message.
        /// </summary>
        public static ObjectId GetObjectId(Database db, string handleStr)
        {
            ObjectId result = ObjectId.Null;
            try
            {
                long v = Convert.ToInt64(handleStr, 16);
                Handle h = new Handle(v);
                result = db.GetObjectId(false, h, 0);
            }
            catch (Autodesk.AutoCAD.Runtime.Exception e)
            {
                if (e.ErrorStatus == ErrorStatus.UnknownHandle)
                    Drawing.WriteLine("Alueviittauksen kohdetta ei ollut enää kuvassa.");
                else
                    Drawing.WriteLine("Autocad error in GetObjectId : {0}", e.Message);
                return ObjectId.Null;
            }
            catch (System.Exception e)
            {
                Drawing.WriteLine("Error in GetObjectId : " + e.Message);
                return ObjectId.Null;
            }
            return result;
        }
        /// <summary>
        /// Builds "ak-{planId}-{code or BL + area type number}-{handle}" and replaces every "+"
        /// with "_". For example, planId "P1", an undefined area type, code "A+B" and handle 1A3
        /// give "ak-P1-A_B-1A3".
        /// </summary>
        public static string GetProducerSpesificId(Autodesk.AutoCAD.DatabaseServices.Handle handle, string planId, PlanDatabase.AreaType planAreaType, string code)
        {
            return ("ak-" + planId + "-" + (planAreaType == PlanDatabase.AreaType.Undefined ? code : "BL" + (int)planAreaType) + "-" + handle).Replace("+", "_");
        }
        internal static string GetRegulationCode(string producerSpesificId)
        {
            // Takes the second-to-last '-' token when there are more than three tokens, otherwise
            // returns null. "ak-P1-BL5-1A3" yields "BL5". A token that parses as a defined area
            // type, by name or number, is rewritten as "BL" plus its number.
            string[] tokens = producerSpesificId?.Split('-');
            string obj = tokens != null && tokens.Length > 3 ? tokens[tokens.Length - 2] : null;
            // Map area type to BL#
            PlanDatabase.AreaType areaType;
            if (Enum.TryParse(obj, out areaType) && Enum.IsDefined(typeof(PlanDatabase.AreaType), areaType))
            {
                obj = "BL" + (int)areaType;
            }
            return obj;
        }
        internal static bool IsGuideLineEntity(Entity ent)
        {
            // Only polylines whose layer has "TGL" at characters 6–8 qualify. The constructor
            // calls it only after checking that the layer has at least 12 characters.
            return ent != null && ent is Polyline && ent.Layer.Substring(6, 3) == "TGL";
        }
        public static bool IsRecommendation(string code)
        {
            // True only for four-character codes that begin with "30".
            return (code.StartsWith("30") && code.Length == 4);
        }
    }
}
