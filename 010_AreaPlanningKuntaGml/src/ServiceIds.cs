/*
 * Bundles a GML id, an object identifier and a type name for one plan object. GmlIdentifier joins
 * the type name and the id with a slash, so a PlanOrder with id "a1" gives "PlanOrder/a1".
 */
using Autodesk.AutoCAD.DatabaseServices;

namespace AreaPlanningKuntaGml
{
  public class ServiceIds
  {
    public enum ObjectType
    {
      Undefined = 0,
      SpatialPlan,
      PlanObject,
      PlanOrder,
      Planner,
      PlanRecommendation
    }

    public string GmlId { get; }
    public string PlanObjectTypeName { get; private set; }
    public ObjectType PlanObjectType { get; private set; }
    public string GmlIdentifier { get => PlanObjectTypeName + "/" + GmlId; } 
    public string ObjectIdentifier { get; private set; }

    public ServiceIds(string gmlId, string objectIdentifier, ObjectType objectType)
    {
      GmlId = gmlId;
      ObjectIdentifier = objectIdentifier;
      // Stores the enum member's name as the type name.
      PlanObjectTypeName = objectType.ToString();
    }

    public ServiceIds(string gmlId, string objectIdentifier, string objectTypeName)
    {
      GmlId = gmlId;
      ObjectIdentifier = objectIdentifier;
      PlanObjectTypeName = objectTypeName;
    }
  }
}
