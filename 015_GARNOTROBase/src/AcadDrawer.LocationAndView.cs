/*
 * Turns records with string x, y and z fields into AutoCAD points, stores string data on block
 * references as XData or hidden attributes, and frames the editor view on a bounding box. The
 * point helpers parse each coordinate with Double.Parse, so non-numeric text throws. The view
 * method reads the extents dictionary by the fixed keys minX, maxX, minY and maxY.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Colors;
using IObject = System.Object;
using Oracle.ManagedDataAccess.Client;
using System.Windows.Forms;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Application;
using System.IO.Compression;

namespace GARNOTRO.Base
{
    partial class AcadDrawer
    {
        Point3d LocationOf(dynamic item, Point3d offset = new Point3d())
        {
            double z = Double.Parse(item.z);
            // The z field is parsed before this check, so an unparsable z still throws in 2D mode.
            if (_axes.Equals("2D"))
                z = 0.0;
            // The offset is added per axis: an offset of (10,5,0) with x "2" and y "3" gives
            // (12,8,z).
            var point = new Point3d(offset.X + Double.Parse(item.x), offset.Y + Double.Parse(item.y), offset.Z + z);
            return point;
        }

        Point2d LocationOf2D(dynamic item)
        {
            var point = new Point2d(Double.Parse(item.x), Double.Parse(item.y));
            return point;
        }

        void WriteXDataForBlock(BlockReference block, Dictionary<string, string> data)
        {
            var resultBuffer = new ResultBuffer();
            foreach (var entry in data)
            {
                // Only the values are written and the keys are dropped, so the buffer order
                // follows the dictionary's enumeration order.
                resultBuffer.Add(new TypedValue((int) DxfCode.ExtendedDataAsciiString, entry.Value));
            }
            block.XData = resultBuffer;
            resultBuffer.Dispose();
        }

        void WriteAttributesForBlock(BlockReference block, Dictionary<string, string> attributes)
        {
            var collection = block.AttributeCollection;
            foreach (var entry in attributes)
            {
                // Each key becomes the attribute tag and the attribute is invisible, so the values
                // are stored on the block but not displayed.
                using (var attribute = new AttributeReference()
                {
                    Tag = entry.Key,
                    TextString = entry.Value,
                    Invisible = true
                })
                    collection.AppendAttribute(attribute);
            }
        }

        private void AdjustView(Document document, Dictionary<string, double> extents)
        {
            var width = extents["maxX"] - extents["minX"];
            var height = extents["maxY"] - extents["minY"];
            // The view is centred on the midpoint: minX 0 and maxX 100 give a width of 100 and a
            // centralX of 50.
            var centralX = extents["minX"] + (width/2);
            var centralY = extents["minY"] + (height/2);

            using (var view = new ViewTableRecord())
            {
                view.CenterPoint = new Point2d(centralX, centralY);
                view.Height = height;
                view.Width = width;
                document.Editor.SetCurrentView(view);
            }
        }
    }
}
