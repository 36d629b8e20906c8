/*
 * Represents the plan itself: its identifiers, boundary rings and general orders read from a GML
 * element, plus the info block attributes supplied by the caller. Draw runs three steps in order:
 * insert the info block at an internal point of the boundary, draw each general order against that
 * block, then draw the boundary polygon on its own layer. Each step catches its own exceptions,
 * and any failure stops the sequence with false. AttachOrders targets InfoBlockAttributes.BlockId,
 * so it runs after the block insertion.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using AreaPlanningKuntaGml;
using AreaPlanningDatabase;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace AreaPlanningKuntaGml
{
  internal class SpatialPlan
  {
    public string PlanId { get; }
    public string PlanType { get; }
    public string LifecycleStatus { get; }
    public string GmlId { get; }
    public string ObjectIdentifier { get; }
    public List<List<GeometryCurve>> Boundary { get; }

    public ObjectId BoundaryObjId { get; private set; }
    public bool IsGeneralPlan { get; }
    public Point2d? InternalPoint { get; private set; }
    public ObjectId CentroidObjId { get; private set; }
    internal BlockAttributes InfoBlockAttributes { get; }
    internal List<PlanOrder> GeneralOrders { get; } = new List<PlanOrder>();

    internal SpatialPlan(XElement element, List<XElement> generalOrderElements, BlockAttributes infoBlockAttributes, bool isGeneralPlan)
    {
      // A null element leaves Boundary null, which Draw then reports as an invalid boundary.
      if (element == null) return;
      PlanId = NationalSchemaDocument.GetPlanIdentifier(element);
      PlanType = NationalSchemaDocument.GetPlanType(element);
      LifecycleStatus = NationalSchemaDocument.GetlifecycleStatus(element);
      GmlId = NationalSchemaDocument.GetGmlId(element);
      ObjectIdentifier = NationalSchemaDocument.GetObjectIdentifier(element);
      var boundaryElement = NationalSchemaDocument.GetPlanBoundaryGeometry(element);
      // The boundary is a list of rings, each a list of curves.
      Boundary = GmlGeometry.GetPolygon(boundaryElement);
      foreach (var order in generalOrderElements)
      {
        // Each order inherits the plan's general-plan flag, which selects the regulation prefix
        // used when it is drawn.
        var planOrder = new PlanOrder(order, isGeneralPlan);
        GeneralOrders.Add(planOrder);
      }
      InfoBlockAttributes = infoBlockAttributes;
      IsGeneralPlan = isGeneralPlan;
    }

    internal bool Draw(Transaction tr)
    {
      // A missing or empty boundary is rejected before anything is inserted into the drawing.
      if (Boundary == null || !Boundary.Any())
      {
        Drawing.WriteLine("Invalid plan area boundary.");
        return false;
      }
      //Draw insu info block and attach orders
      try
      {
        if (!DrawPlanInfo(tr)) return false; //insu block
      }
      catch (System.Exception ex)
      {
        Drawing.WriteLine("Error drawing plan info symbol : {0}", ex.Message);
        return false;
      }
      try
      {
        // Individual order failures are only logged inside AttachOrders. Only an exception makes
        // this step fail.
        AttachOrders(tr);
      }
      catch (System.Exception ex)
      {
        Drawing.WriteLine("Error attaching orders to plan info symbol : {0}", ex.Message);
        return false; //Orders
      }
      //Draw area boundary 
      try
      {
        var layerId = Drawing.CreateLayer(tr, PlanBoundaryLayerName);
        if (layerId.IsNull) return false;
        var boundaryObjs = new List<ObjectId>();
        if (!Importer.DrawPolygon(tr, Boundary, layerId, boundaryObjs))
        {
          Drawing.WriteLine("Error drawing plan boundary.");
          return false;
        }
        // The first object produced by the polygon drawing is kept as the boundary object.
        BoundaryObjId = boundaryObjs.First();
      }
      catch (System.Exception ex)
      {
        Drawing.WriteLine("Error drawing plan boundary : {0}", ex.Message);
        return false;
      }
      return true;
    }

    public static string PlanBoundaryLayerName = "K00260T__BL820";

    private bool DrawPlanInfo(Transaction tr)
    {
      // The internal point is taken from the first ring only.
      var insuPoint = Transformer.GetAreaPoint(Boundary.First(), true);
      if (!insuPoint.HasValue)
      {
        Drawing.WriteLine("Failed finding plan area internal point.");
        return false;
      }
      InfoBlockAttributes.SetValue("kaavatunnus", PlanId);
      InfoBlockAttributes.SetValue("kaavanvaihe", LifecycleStatus);
      InfoBlockAttributes.SetValue("kaavatyyppi", PlanType);
      // Both the block insertion and the attribute update must succeed.
      if (!InfoBlockAttributes.InsertBlock(tr, insuPoint.Value, IsGeneralPlan ? 10 : 1)) return false;
      return InfoBlockAttributes.Update();
    }

    internal void AttachOrders(Transaction tr)
    {
      // Starts at 8.0, and each order's Draw adds to it by reference, so the texts of successive
      // orders sit below one another.
      var markingTargetPointOffset = 8.0;
      foreach (var generalOrder in GeneralOrders)
      {
        if (!generalOrder.Draw(tr, InfoBlockAttributes.BlockId, PlanDatabase.AreaType.GeneralPlanArea, ref markingTargetPointOffset))
        {
          Drawing.WriteLine("Failed drawing general plan order {0}", generalOrder.GmlId);
        }
      }
    }
  }
}
