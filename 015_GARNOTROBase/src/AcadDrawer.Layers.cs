/*
 * Prepares a drawing database before layered content is drawn. One step reads each selected
 * layer's symbol DWG and inserts it into the target database as a block named by the layer's
 * override name. The other step creates a layer table record for every existing layer name and
 * sets its description, linetype, color and lineweight from per-layer lookups. Each lookup is
 * wrapped in its own try block, so one bad value leaves only that property at its default.
 */
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using System;
using System.Dynamic;
using System.Globalization;
using System.IO;

using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace GARNOTRO.Base
{
    internal partial class AcadDrawer
    {
        private void AddLayerSymbolsToDatabase(Database database)
        {
            foreach (dynamic l in _layers)
            {
                // Only entries whose override name is in _existingLayers, or whose name is the
                // default symbol, are imported.
                if (!(_existingLayers.IndexOf(l.overrideName) > -1 || l.name.Equals(_defaultSymbolName))) continue;

                using (var extDB = new Database(false, true))
                {
                    try
                    {
                        extDB.ReadDwgFile(l.dwgPath, FileShare.Read, true, "");
                        // The side database is inserted as a block definition named by the
                        // override name; an unreadable file or failed insert is ignored and that
                        // symbol is simply absent.
                        database.Insert(l.overrideName, extDB, true);
                    }
                    catch (System.Exception)
                    {

                    }
                }
            }
        }

        private void CreateLayers(Transaction transaction, Database database)
        {
            LayerTable layerTable =
                transaction.GetObject(database.LayerTableId, OpenMode.ForWrite) as LayerTable;
            int indexOfDefulat = _existingLayers.IndexOf(_defaultSymbolName);

            foreach (string layerName in _existingLayers)
            {
                string name = layerName;
                try
                {
                    // If several entries share this name, the last one's override name wins.
                    foreach (dynamic l in _layers) if (l.name == layerName) name = l.overrideName;
                }
                catch { }

                LayerTableRecord layerRecord = new LayerTableRecord { Name = name };
                try
                {
                    // Add fails on a name the table already holds; that layer is then skipped and
                    // never added to the transaction.
                    layerTable.Add(layerRecord);
                }
                catch
                {
                    continue;
                }

                // The description is looked up by the original name, while linetype, color and
                // lineweight below use the possibly overridden record name.
                layerRecord.Description = GetLayerDescriptionByLayerName(layerName);

                try
                {
                    string ltName = GetLayerLineTypeByLayerName(layerRecord.Name);
                    LinetypeTable linetypes =
                        transaction.GetObject(database.LinetypeTableId, OpenMode.ForRead) as LinetypeTable;
                    if (linetypes.Has(ltName))
                    {
                        layerRecord.LinetypeObjectId = linetypes[ltName];
                    }
                }
                catch
                {

                }

                try
                {
                    string[] rbg = GetLayerColorByLayerName(layerRecord.Name).Split(',');
                    for (int n = 0; n < rbg.Length; ++n)
                    {
                        rbg[n] = rbg[n].Trim(); // remove the cr and space
                    }
                    // A value such as "255, 0, 128" becomes 255,0,128; fewer than three parts or a
                    // non-number throws, and the layer keeps its default color.
                    int[] rgb = Array.ConvertAll(rbg, int.Parse);
                    var color = Color.FromRgb((byte)rgb[0], (byte)rgb[1], (byte)rgb[2]);
                    layerRecord.Color = color;
                }
                catch
                {

                }

                try
                {
                    string weightoflayer = GetLayerLineWeightByName(layerRecord.Name);

                    weightoflayer = weightoflayer.Replace(",", ".");
                    if (!string.IsNullOrEmpty(weightoflayer))
                    {
                        // "0,25" becomes "0.25", then 0.25 × 100 = 25, which maps to
                        // LineWeight025.
                        int value = int.Parse((double.Parse(weightoflayer, CultureInfo.InvariantCulture) * 100).ToString());
                        layerRecord.LineWeight = GetLineWeightEnumNameByCode(value);
                    }

                }
                catch
                {

                }

                // The record is registered with the transaction only after all its properties are
                // set.
                transaction.AddNewlyCreatedDBObject(layerRecord, true);
            }
        }

        public static LineWeight GetLineWeightEnumNameByCode(int code)
        {
            // The enum values are hundredths of a millimetre, so code 25 returns LineWeight025;
            // codes matching no member fall back to LineWeight000.
            foreach (LineWeight lw in Enum.GetValues(typeof(LineWeight)))
            {
                if (code == (int)lw)
                    return lw;
            }
            return LineWeight.LineWeight000; // return a default value if code doesn't match
        }
    }
}
