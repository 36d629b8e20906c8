using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;

using Caup = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace NetworkMap
{
  partial class MapDrawing
  {
    internal static DBObject GetDBObject(Transaction tr, ObjectId objId)
    {
      return GetDBObject(tr, objId, OpenMode.ForRead);
    }

    /// <summary>
    /// Finds the layer by name, or adds it with the given colour and linetype. The ids are kept
    /// until the next Init, so each layer is looked up once per run.
    /// </summary>
    private ObjectId CreateLayer(Transaction tr, string layerName, int colorIndex, string linetypeName,
      string specification)
    {
      ObjectId layerId;
      if (m_layerIds.TryGetValue(layerName, out layerId) && layerId.IsValid && !layerId.IsErased)
        return layerId;

      Database dwgDb = Caup.DocumentManager.MdiActiveDocument.Database;
      layerId = GetNonErasedTableRecordId(tr, dwgDb.LayerTableId, layerName);
      if (layerId.IsNull)
      {
        LayerTableRecord layer = new LayerTableRecord();
        layer.Name = layerName;
        layer.Color = Color.FromColorIndex(ColorMethod.ByAci, (short)colorIndex);
        ObjectId linetypeId = LoadLinetype(tr, linetypeName);
        if (!linetypeId.IsNull)
          layer.LinetypeObjectId = linetypeId;

        LayerTable layerTable = (LayerTable)tr.GetObject(dwgDb.LayerTableId, OpenMode.ForWrite);
        layerId = layerTable.Add(layer);
        tr.AddNewlyCreatedDBObject(layer, true);
      }

      m_layerIds[layerName] = layerId;
      return layerId;
    }
  }
}
