/*
 * Carries one plan object element from the parsed document into the drawing. The constructor pulls
 * the ids, geometry and regulation code out of the XML and treats a "BL" code as an area boundary.
 * Draw places the geometry on a layer named from the regulation and tags the first drawn object
 * with objectIdentifier and gmlId XData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using AreaPlanningDatabase;

namespace AreaPlanningKuntaGml
{
    internal class PlanObject
    {
        public ObjectId GeometryObjId { get; private set; }
        public string GmlId { get; }
        public string ObjectIdentifier { get; }
        public string ProducerSpesificId { get; }
        public string TargetRefGmlId => "#" + GmlId;
        public string TargetRefProducerSpesificId => "#" + ProducerSpesificId;
        public ObjectId CentroidObjId { get; private set; }
        public PlanDatabase.AreaType PlanAreaType { get; }
        public bool IsAreaBoundary => PlanAreaType != PlanDatabase.AreaType.Undefined;
        public bool IsGeneralPlan { get; }
        public XElement GeometryElement { get; }
        public string RegulationCode { get; }

        internal PlanObject(XElement element, string spatialPlanGmlId, bool isGeneralPlan)
        {
            IsGeneralPlan = isGeneralPlan;
            GmlId = NationalSchemaDocument.GetGmlId(element);
            ObjectIdentifier = NationalSchemaDocument.GetObjectIdentifier(element);
            ProducerSpesificId = NationalSchemaDocument.GetProducerSpesificId(element);
            GeometryElement = NationalSchemaDocument.GetPlanObjectGeometry(element);
            RegulationCode = NationalSchemaDocument.GetRegulationCode( element );
            PlanDatabase.AreaType tempAreaType;
            // A code such as "BL5" becomes area type 5 when the part after "BL" parses as an
            // AreaType. Otherwise PlanAreaType keeps its default value.
            if (RegulationCode != null && RegulationCode.StartsWith("BL")
                  && Enum.TryParse(RegulationCode.Substring(2), out tempAreaType)) // Remove "BL"
            {
                PlanAreaType = tempAreaType;
            }
        }
        /// <summary>
        /// Returns the id of the first drawn object. ObjectId.Null means failure, which the
        /// importer reports before skipping the object and its orders.
        /// </summary>
        internal ObjectId Draw(Transaction tr)
        {
            var reg = PlanDatabase.GetRegulation(RegulationCode);
            // An unknown regulation code falls back to a plain geometry-line regulation, so a
            // layer and symbol name can still be formed.
            if (reg == null)
                reg = new Regulation(Regulation.DBType.RegulationGeometryLine, false, IsGeneralPlan);
            string symbolName = reg.SymbolName;
            // Non-boundary objects get the general-plan or area-plan prefix between "T__" and the
            // regulation code. Area boundaries go straight from "T__" to the code.
            string layerName = reg.Layer + "T__";
            if (!IsAreaBoundary)
                layerName += IsGeneralPlan ? NationalSchemaDocument.PlanTypePrefixGeneralPlan : NationalSchemaDocument.PlanTypePrefixAreaPlan;
            layerName += RegulationCode;
            var layer = Drawing.CreateLayer(tr, layerName, 7);
            if (GeometryElement != null)
            {
                List<ObjectId> objIds = Importer.DrawGeometry(tr, layer, GeometryElement, symbolName);

                if (!objIds.Any())
                {
                    Drawing.WriteLine("Failed drawing plan object '{0}' geometry element.", reg.Description);
                    return ObjectId.Null;
                }
                // Only the first drawn object gets the id XData and is returned. For area
                // boundaries, it also serves as the centroid that plan orders are drawn against.
                GeometryObjId = objIds.First();
                if (IsAreaBoundary)
                    CentroidObjId = GeometryObjId;
                Dictionary<string, string> XDataTable = new Dictionary<string, string>();
                XDataTable["objectIdentifier"] = ObjectIdentifier;
                XDataTable["gmlId"] = GmlId;
                DwgSelection.SetXData(tr, XDataTable, GeometryObjId);
            }
            return GeometryObjId;
        }
    }
}
