/*
 * Provides two AcadDrawer helpers: one finds a layer's visible attribute names in the dynamic
 * _layers collection by matching overrideName, and the other reads a horizontal scale from nested
 * named dictionaries in the drawing and stores it in _scale. Both swallow every exception and fall
 * back to defaults: an empty list, or a scale of 1.0.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Newtonsoft.Json;
using Oracle.ManagedDataAccess.Client;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using Color = Autodesk.AutoCAD.Colors.Color;

namespace GARNOTRO.Base
{
    internal partial class AcadDrawer
    {
        private List<string> GetLayerVisibleAttributesByLayerName(string name)
        {
            var result = new List<string>();
            try
            {
                // Every layer is checked, so if several share the name, the last match's list is
                // returned.
                foreach (dynamic layer in _layers)
                {
                    if (layer.overrideName.Equals(name))
                    {
                        string resultCandidate = layer.visibleAttributes;
                        // Parts are not trimmed, so "A, B" yields "A" and " B".
                        var array = resultCandidate.Split(',');
                        result = array.ToList();
                    }
                }

            }
            catch
            {
            }

            return result;

        }
        private void SetScale(Transaction transaction, Database database)
        {
            var scale = 1.0;
            try
            {
                var namedObjectsDictionary =
                    transaction.GetObject(database.NamedObjectsDictionaryId, OpenMode.ForRead) as DBDictionary;
                var beldaLio =
                    transaction.GetObject(namedObjectsDictionary.GetAt("Beldalio"), OpenMode.ForRead) as DBDictionary;
                var milerexScale =
                    transaction.GetObject(beldaLio.GetAt("MILEREX_SCALE"), OpenMode.ForRead) as DBDictionary;
                var scaleHor =
                    transaction.GetObject(milerexScale.GetAt("NpHorScale"), OpenMode.ForRead) as Xrecord;
                var values = scaleHor?.Data.AsArray();

                // Only an Xrecord holding exactly one value is used; otherwise the scale stays
                // 1.0.
                if (values.Length == 1)
                {
                    var value = (double)values[0].Value;
                    // A stored 500 becomes 0.5.
                    scale = value / (double)1000;
                }

                scaleHor.Dispose();
                milerexScale.Dispose();
                beldaLio.Dispose();
                namedObjectsDictionary.Dispose();
            }
            catch
            {
            }

            // This runs after the catch as well, so _scale is set even when the lookup fails.
            _scale = new Scale3d(scale, scale, scale);
        }
        
    }
}
