/*
 * Draws each stored point group as a 2D polyline in the drawing's block table record, but only
 * when the group's layer group has a true entry in the filters. The first point of each group
 * supplies the layer and attribute set for the whole polyline. Those attributes are written as
 * object data before any vertex is added, and each point is then passed on for visible-attribute
 * handling.
 */
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;

namespace GARNOTRO.Base
{
    internal partial class AcadDrawer
    {
        private void DrawLines2D(Transaction transaction, Database database)
        {
            BlockTable blockTable = FetchBlockTable(transaction, database);
            BlockTableRecord blockTableRecord = FetchBlockTableRecord(transaction, blockTable);

            var writer = new ObjectDataWriter();


            foreach (dynamic value in _lines.Values)
            {
                // Filter allowed layerGroups
                if (_filters.ContainsKey(value[0].layerGroup) && _filters[value[0].layerGroup] == true)
                {
                    Polyline2d polyline2d = new Polyline2d();
                    polyline2d.SetDatabaseDefaults();
                    // The polyline is appended and registered with the transaction first, because
                    // AutoCAD needs it in the database before vertices can be appended.
                    blockTableRecord.AppendEntity(polyline2d);
                    transaction.AddNewlyCreatedDBObject(polyline2d, true);

                    // Set description from Description-layer
                    if (value[0].attributes.ContainsKey("{taso.kuvaus}"))
                    {
                        // The placeholder key is replaced by a "kuvaus" entry holding the layer's
                        // description, and the placeholder itself is removed so it is not written.
                        value[0].attributes["kuvaus"] = GetLayerDescriptionByLayerName(value[0].layer);

                        value[0].attributes.Remove("{taso.kuvaus}");
                    }

                    polyline2d.Layer = value[0].layer;

                    // This relies on the ObjectId that exists once the polyline has been appended.
                    writer.Write(polyline2d.ObjectId, value[0].attributes);

                    // Check visible attributes for layers
                    List<string>
                        visibleAttributesByLayer = GetLayerVisibleAttributesByLayerName(value[0].layer);

                    // Every point in the group becomes one vertex, in stored order, including the
                    // first point that supplied the attributes.
                    foreach (var point2d in value)
                    {
                        Vertex2d vertex2d = Vertex2DAt(point2d);
                        polyline2d.AppendVertex(vertex2d);
                        transaction.AddNewlyCreatedDBObject(vertex2d, true);
                        vertex2d.Dispose();

                        HandleVisibleAttributes(visibleAttributesByLayer, point2d, blockTableRecord, transaction,
                            database);
                    }

                    polyline2d.Dispose();
                }
            }
        }
    }
}
