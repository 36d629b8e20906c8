/*
 * Draws each point group in _lines as a 3D polyline in the record fetched from the drawing's block
 * table, but only when its layer group is switched on in _filters. The group's first point
 * supplies the layer, layer group and attributes, which are written to the polyline before its
 * vertices are appended.
 */
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;

namespace GARNOTRO.Base
{
    partial class AcadDrawer
    {
        private void DrawLines(Transaction transaction, Database database)
        {
            var t = FetchBlockTable(transaction, database);
            var ms = FetchBlockTableRecord(transaction, t);

            var myData = new ObjectDataWriter();
            foreach (dynamic item in _lines.Values)
            {
                // Groups whose layer group is missing from _filters are skipped, as are those
                // mapped to false.
                if (_filters.ContainsKey(item[0].layerGroup) && _filters[item[0].layerGroup] == true)
                {
                    var obj = new Polyline3d();
                    obj.SetDatabaseDefaults();
                    ms.AppendEntity(obj);
                    transaction.AddNewlyCreatedDBObject(obj, true);
                    // The placeholder key becomes "kuvaus", holding the layer's description,
                    // before the attributes are written.
                    if (item[0].attributes.ContainsKey("{taso.kuvaus}"))
                    {
                        item[0].attributes["kuvaus"] = GetLayerDescriptionByLayerName(item[0].layer);
                        item[0].attributes.Remove("{taso.kuvaus}");
                    }
                    obj.Layer = item[0].layer;
                    myData.Write(obj.ObjectId, item[0].attributes);
                    // Looked up once per polyline and reused for every vertex.
                    List<string> DraftLayerVisbleAttributes = GetLayerVisibleAttributesByLayerName(item[0].layer);
                    foreach (var coords in item)
                    {
                        PolylineVertex3d vertex = VertexAt(coords);
                        obj.AppendVertex(vertex);
                        transaction.AddNewlyCreatedDBObject(vertex, true);
                        vertex.Dispose();
                        // Runs for each point.
                        HandleVisibleAttributes(DraftLayerVisbleAttributes, coords, ms, transaction, database);
                    }
                    obj.Dispose();
                }
            }
        }
    }
}
