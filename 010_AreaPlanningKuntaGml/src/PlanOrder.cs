/*
 * Represents one plan regulation read from a national-schema GML element and draws it into the
 * AutoCAD drawing. The constructor copies identifiers, values, supplementary infos and the
 * regulation code out of the element through NationalSchemaDocument helpers. Draw looks up the
 * regulation definition and builds a layer from it. It then draws any geometry values and writes
 * one text marking per non-geometry value, linking the results to the target area. The caller
 * passes a running vertical offset by reference, so that successive orders marked at the same
 * target stack downwards.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using AreaPlanningKuntaGml;
using AreaPlanningDatabase;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Linq;

namespace AreaPlanningKuntaGml
{

  internal class PlanOrder
  {
    public ObjectId ObjId { get; private set; }
    public string TargetGmlId { get; }
    public string GmlId { get; }
    public string ObjectIdentifier { get; }
    public string ProducerSpesificId { get; }
    public XElement GeometryElement { get; }
    public bool IsGeneralPlan { get; }
    public string RegulationCode { get; }
    public List<PlanValue> Values { get; }
    public List<SupplementaryInfo> SupplementaryInfos { get; }

    internal PlanOrder(XElement element, bool isGeneralPlan)
    {
      TargetGmlId = NationalSchemaDocument.GetTargetGmlId(element);
      GmlId = NationalSchemaDocument.GetGmlId(element);
      ObjectIdentifier = NationalSchemaDocument.GetObjectIdentifier(element);
      ProducerSpesificId = NationalSchemaDocument.GetProducerSpesificId(element);
      Values = NationalSchemaDocument.GetValues(element);
      SupplementaryInfos = NationalSchemaDocument.GetSupplementaryInfos(element);
      IsGeneralPlan = isGeneralPlan;
      RegulationCode = NationalSchemaDocument.GetRegulationCode(element);
    }

    /// <summary>
    /// Returns false only when a geometry value draws nothing or no marking position is found. A
    /// failed text is logged and skipped. Each text placed at the target itself adds reg.Size + 0.1
    /// to targetMarkingPointOffset for the next marking.
    /// </summary>
    internal bool Draw(Transaction tr, ObjectId targetObjId, PlanDatabase.AreaType targetAreaType, ref double targetMarkingPointOffset)
    {
      var reg = PlanDatabase.GetRegulation((IsGeneralPlan ? NationalSchemaDocument.PlanTypePrefixGeneralPlan : NationalSchemaDocument.PlanTypePrefixAreaPlan) + RegulationCode);
      // An unknown code falls back to a default rule regulation, so the order is still drawn.
      if (reg == null) reg = new Regulation(Regulation.DBType.Rule, false, IsGeneralPlan);
      // The layer name is the regulation's layer, then "T__", then the plan-type prefix, then the
      // regulation code.
      var layerName = reg.Layer + "T__";
      layerName += IsGeneralPlan ? NationalSchemaDocument.PlanTypePrefixGeneralPlan : NationalSchemaDocument.PlanTypePrefixAreaPlan;
      layerName += RegulationCode;
      var layerId = Drawing.CreateLayer(tr, layerName);
      var markingTargetObjId = targetObjId;
      var text = reg.TextTemplate.Replace("%%%%", "%%");

      // With no values, the template text becomes the only value, so at least one marking is
      // written.
      if (!Values.Any())
      {
        Values.Add(new PlanValue(text, PlanValue.ValueType.Text));
      }
      bool geomExists = false;
      // Every object drawn for a geometry value is linked to the target area. The first object of
      // the last geometry value becomes the anchor for the text markings.
      foreach (var geomValue in Values.FindAll(x => x.Type == PlanValue.ValueType.Geometry))
      {
        var geomIds = Importer.DrawGeometry(tr, layerId, geomValue.Geometry, reg.SymbolName);
        if (!geomIds.Any())
        {
          Drawing.WriteLine("Failed drawing order geometry element.");
          return false;
        }
        foreach (var geomId in geomIds)
        {
          Transformer.AttachRegulationToArea(tr, geomId, targetObjId, targetAreaType);
        }
        if (geomIds.Any())
        {
          geomExists = true;
          markingTargetObjId = geomIds.First();
        }
      }
      // The position and text height come from the anchor, which is either the target itself or
      // the drawn geometry.
      var posMarkingValues = Drawing.GetMarkingPosition(tr, markingTargetObjId);
      if (posMarkingValues == null)
      {
        Drawing.WriteLine("Failed finding text marking position for regulation " + RegulationCode);
        return false;
      }
      var posMarking = posMarkingValues.Item1;
      var textHeight = posMarkingValues.Item2;
      foreach (var regValue in Values.FindAll(x => x.Type != PlanValue.ValueType.Geometry && !string.IsNullOrWhiteSpace(x.Value)))
      {
        if (reg.NumTextParams > 0)
        {
          string valueText = regValue.ToString();
          // The text persists across iterations, so each value fills the next "%s" in turn. With
          // template "a %s b %s" and values 1 and 2, the texts drawn are "a 1 b %s" and then "a 1
          // b 2". The first supplementary value is appended on each pass.
          text = text.ReplaceFirst("%s", valueText);
          if (SupplementaryInfos.Any()) text += SupplementaryInfos.First().Value.ToString();
        }
        else if (string.IsNullOrWhiteSpace(reg.TextTemplate))
        {
          // With no template, the value's own text is used.
          text = regValue.ToString();
        }
        // Only markings anchored at the target are shifted down by the accumulated offset.
        // Markings at drawn geometry use the raw position.
        var pos = markingTargetObjId == targetObjId ? posMarking - new Vector2d(0, targetMarkingPointOffset) : posMarking;
        var markTextId = Importer.DrawText(tr, layerId, ObjectId.Null, pos, textHeight, text, IsGeneralPlan, reg.Size);
        if (markTextId.IsNull)
        {
          Drawing.WriteLine("Failed drawing regulation text {0}", text);
          continue;
        }
        if (markingTargetObjId == targetObjId) targetMarkingPointOffset += reg.Size + 0.1;
        // Texts carry their own link to the target only when no geometry was drawn.
        if (!geomExists && !AttachToTarget(tr, markTextId, targetObjId, targetAreaType))
        {
          Drawing.WriteLine("Failed attaching plan order {0} to plan object {1}", markTextId.Handle, targetObjId.Handle);
        }
      }
      return true;
    }

    /// <summary>
    /// Writes objectIdentifier and gmlId as xdata, then links the object to the target area.
    /// Returns false if either step fails.
    /// </summary>
    private bool AttachToTarget(Transaction tr, ObjectId objId, ObjectId targetObjId, PlanDatabase.AreaType targetAreaType)
    {
      var xdata = new Dictionary<string, string>();
      xdata["objectIdentifier"] = ObjectIdentifier;
      xdata["gmlId"] = GmlId;
      if (!DwgSelection.SetXData(tr, xdata, objId)) return false;
      return Transformer.AttachRegulationToArea(tr, objId, targetObjId, targetAreaType);
    }


  }

}
