/*
 * Creates a text entity for each listed attribute of a drawing item and puts each one on a layer
 * named from the item's layer plus the attribute name. An entry may add options after a '~'.
 * Option A names a quoted substring, and the text is shifted so that substring's centre lands on
 * the item's location. HandleVisibleAttributes parses each entry and asks GetOffsetForStringAlign
 * for that shift. It then appends the text to the given block table record inside the caller's
 * transaction. Text height is _scale.X throughout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Newtonsoft.Json.Linq;
using acadApp = Autodesk.AutoCAD.ApplicationServices.Application;

namespace GARNOTRO.Base
{
    partial class AcadDrawer
    {
        /// <summary>
        /// Entries are either a bare attribute name or a form like Tag~{A["-"]}, where the braces
        /// hold comma-separated options, each a single letter followed by a bracketed value.
        /// </summary>
        private void HandleVisibleAttributes(List<string> visibleAttributes, dynamic item, BlockTableRecord blockTableRecord, Transaction transaction, Database database)
        {
            foreach(var visibleAttribute in visibleAttributes)
            {
                // Any exception while handling one entry skips that entry and continues with the
                // next.
                try
                {
                    using (DBText dbText1 = new DBText())
                    {
                        string[] d = visibleAttribute.Split('~');
                        var property = "";
                        Point3d point = default;
                        var isValidPoint3d = false;
                        if (d.Length > 1)
                        {
                            property = d[0];
                            isValidPoint3d = true;
                        }
                        else
                        {
                            property = visibleAttribute;
                        }
                        var val = (string)item.attributes[property];
                        if (isValidPoint3d)
                        {
                            // Joining the remaining pieces without separators drops any later '~'
                            // before the braces are read.
                            string p3d = string.Join("", d.Skip(1));
                            // Only the text between the first '{' and the next '}' is read, so
                            // Tag~{A["-"]} yields the single option A["-"]; a missing brace throws
                            // here.
                            string[] splitAttrs = p3d.Split('{')[1].Split('}')[0].Split(',');
                            foreach(var attr in splitAttrs)
                            {
                                char key = attr[0]; //Of single char
                                // For A["-"] the key is 'A' and the value is "-" including its
                                // quotes.
                                string value = attr.Split('[')[1].Split(']')[0];
                                if(key == 'A')
                                {
                                    string[] splitQutoeAttrs = value.Split('"');
                                    // Exactly one pair of quotes is accepted: "-" splits into an
                                    // empty string, -, and an empty string, and the middle part is
                                    // the alignment text; otherwise point stays at the origin.
                                    if (splitQutoeAttrs.Length == 3)
                                    {
                                        point = GetOffsetForStringAlign(splitQutoeAttrs[1], val);
                                    }
                                    
                                }

                            }
                        }
                        dbText1.Position = LocationOf(item, point);
                        dbText1.TextString = val;
                        dbText1.Height = _scale.X;
                        blockTableRecord.AppendEntity(dbText1);
                        var layerTable = transaction.GetObject(database.LayerTableId, OpenMode.ForWrite) as LayerTable;
                        // Any failure creating the layer is ignored, so the assignment below still
                        // puts the text on a layer of that name if one already exists.
                        try
                        {
                            var layerTableRecord = new LayerTableRecord()
                            {
                                Name = ((string)item.layer) + "_" + property,
                            };           
                            layerTable.Add(layerTableRecord);
                            transaction.AddNewlyCreatedDBObject(layerTableRecord, true);            
                        }
                        catch
                        {

                        }
                        dbText1.Layer = ((string)item.layer) + "_" + property;
                        transaction.AddNewlyCreatedDBObject(dbText1, true);
                    }
                }
                catch
                {

                }
                
            }
        }

        private Point3d GetOffsetForStringAlign(string alignWith, string fullText)
        {
            // Split with a char array breaks at any single character of alignWith, not at the
            // whole substring.
            string[] splits = fullText.Split(alignWith.ToCharArray());
            if(splits.Length == 1)
            {
                return default;
            }
            var leftStr = splits[0] + alignWith;
            var rightStr = alignWith + string.Join("", splits.Skip(1));
            var lWidth = MeasureTextWidth(leftStr, _scale.X);
            var rWidth = MeasureTextWidth(rightStr, _scale.X);
            var fullWidth = MeasureTextWidth(fullText, _scale.X);
            var keyHeight = MeasureTextHeight(alignWith, _scale.X);
            var sumWidth = lWidth + rWidth;
            var diffWidth = sumWidth - fullWidth;
            // With full text 12-34, align text -, and every character width w: left is 3w, right
            // is 3w, full is 5w, diff is w, so xOffset is 2.5w, the centre of the dash.
            var xOffset = lWidth - diffWidth/2;
            var halfHeight = keyHeight/2;
            // The negative offsets move the text left and down so the aligned substring's centre
            // sits at the anchor point.
            var point = new Point3d(-xOffset, -halfHeight, 0);
            return point;
        }

        private double MeasureTextWidth(string text, double height)
        {
            // The temporary text is never added to a database; its bounding box supplies the
            // extent at the given height.
            using (var dbText = new DBText())
            {
                dbText.TextString = text;
                dbText.Height = height;
                return dbText.Bounds.Value.MaxPoint.X - dbText.Bounds.Value.MinPoint.X;
            }
        }
        private double MeasureTextHeight(string text, double height)
        {
            // Uses the same measurement as the width helper, but takes the vertical span of the
            // bounding box.
            using (var dbText = new DBText())
            {
                dbText.TextString = text;
                dbText.Height = height;
                return dbText.Bounds.Value.MaxPoint.Y - dbText.Bounds.Value.MinPoint.Y;
            }
        }
    }
}
