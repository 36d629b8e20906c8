/*
 * Looks up one property of a layer entry in _layers, a collection of dynamic objects read by
 * member name. Each method scans the entries in order, stops at the first match, and returns a
 * fallback value when nothing matches. The description lookup matches on name, while every other
 * lookup matches on overrideName.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Dynamic;
using System.Windows.Media.TextFormatting;
using System.Data.Common;
using Autodesk.AutoCAD.DatabaseServices;
using System.Windows.Media.Animation;
using Newtonsoft.Json;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using System.Windows;

namespace GARNOTRO.Base
{
    partial class AcadDrawer
    {
        /// <summary>
        /// Matches on name rather than overrideName, and returns the name itself when no entry
        /// matches, so the caller still gets some text.
        /// </summary>
        private string GetLayerDescriptionByLayerName(string name)
        {
            string description = name;
            // The break means the first matching entry wins and later duplicates are ignored.
            foreach(dynamic layer in _layers)
            {
                if(layer.name.Equals(name))
                {
                    description = layer.description;
                    break;
                }
                
            }

            return description;
        }

        //-------------------------------------------------------
        private string GetLayerSymbologyByLayerName(string name)
        {
            // This text is returned when no entry's overrideName equals the given name.
            string symbology = "there's no layer symbology";
            foreach(dynamic layer in _layers)
            {
                if(layer.overrideName.Equals(name))
                {
                    symbology = layer.dwg;
                    break;
                }
                
            }

            return symbology;
        }

        //-------------------------------------------------------

        private string GetLayerLineTypeByLayerName(string name)
        {
            string lineType = "";
            foreach (dynamic layer in _layers)
            {
                if (layer.overrideName.Equals(name))
                {
                    lineType = layer.lineType;
                    break;
                }

            }

            return lineType;
        }

        //----------------------------------------------------

        private string GetLayerLineWeightByName(string name)
        {
            string lineWeight = "";
            foreach(dynamic layer in _layers)
            {
                // The cast requires each entry to implement IDictionary<string, object>. Entries
                // without lineWidth are skipped, so a later entry with the same overrideName can
                // still supply the value.
                if (layer.overrideName.Equals(name) && ((IDictionary<string, object>)layer).ContainsKey("lineWidth"))
                {
                    lineWeight = layer.lineWidth;
                    break;
                }

            }

            return lineWeight;
        }

        //-------------------------------

        private string GetLayerColorByLayerName(string name)
        {
            // An empty string means no entry matched.
            string layerColor = "";
            foreach (dynamic layer in _layers)
            {
                if (layer.overrideName.Equals(name))
                {
                    layerColor = layer.color;
                    break;
                }

            }

            return layerColor;
        }
    }
}
