/*
 * Draws each point in _points whose layer group is enabled in _filters, adding the entities to the
 * drawing inside the caller's transaction. Each point first becomes a block reference that uses a
 * block named after its layer. If that path throws, it becomes a plain DBPoint instead. In both
 * paths the layer-description placeholder is resolved, visible attributes are drawn, and the
 * attribute dictionary is stored as object data.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.EditorInput;
using System.Windows.Forms;
using GARNOTRO.Base;

namespace GARNOTRO.Base
{
    partial class AcadDrawer
	{
        private void DrawPoints(Transaction transaction, Database database)
        {
            BlockTable blockTable = FetchBlockTable(transaction, database);
            BlockTableRecord blockTableRecord = FetchBlockTableRecord(transaction, blockTable);
            ObjectDataWriter objectDataWriter = new ObjectDataWriter();
            foreach (dynamic point in _points)
            {
                // A layer group missing from _filters counts as hidden, so only groups explicitly
                // set to true are drawn.
                bool visible =
                    _filters.ContainsKey(point.layerGroup) &&
                    (_filters[point.layerGroup] == true) ;
                    
                if (visible)
                {
                    try
                    {
                        // The block definition is looked up by the point's layer name, so this
                        // path needs a block with the same name as the layer.
                        BlockReference blockRef = new BlockReference(
                            LocationOf(point),
                            blockTable[point.layer]);

                        blockTableRecord.AppendEntity(blockRef);
                        blockRef.Layer = point.layer;
                        blockRef.ScaleFactors = _scale;
                        transaction.AddNewlyCreatedDBObject(blockRef, true);

                        // The placeholder key is swapped for a "kuvaus" entry holding the layer
                        // description before the object data is written.
                        if (point.attributes.ContainsKey("{taso.kuvaus}"))
                        {
                            point.attributes["kuvaus"] = GetLayerDescriptionByLayerName(point.layer);
                            point.attributes.Remove("{taso.kuvaus}");
                        }

                        List<string> visibleAttributes = GetLayerVisibleAttributesByLayerName(point.layer);

                        if (visibleAttributes.Count > 0)
                        {
                            HandleVisibleAttributes(visibleAttributes, point, blockTableRecord, transaction, database);
                        }

                        objectDataWriter.Write(blockRef.ObjectId, point.attributes);
                        blockRef.Dispose();
                    }
                    catch (System.Exception)
                    {
                        // Any exception in the block path lands here. A plain point is drawn at
                        // the same location, and the database's point mode and size are reset to
                        // the defaults.
                        DBPoint dbPoint = new DBPoint(LocationOf(point));
                        blockTableRecord.AppendEntity(dbPoint);
                        dbPoint.Layer = point.layer;
                        transaction.AddNewlyCreatedDBObject(dbPoint, true);
                        database.Pdmode = defaultPointMode;
                        database.Pdsize = defaultPointSize;

                        if (point.attributes.ContainsKey("{taso.kuvaus}"))
                        {
                            point.attributes["kuvaus"] = GetLayerDescriptionByLayerName(point.layer);
                            point.attributes.Remove("{taso.kuvaus}");
                        }

                        objectDataWriter.Write(dbPoint.ObjectId, point.attributes);
                        dbPoint.Dispose();
                        
                        List<string> visibleAttributes = GetLayerVisibleAttributesByLayerName(point.layer);

                        HandleVisibleAttributes(visibleAttributes, point, blockTableRecord, transaction, database);
                    }
                }
            }
        }
	}
}
