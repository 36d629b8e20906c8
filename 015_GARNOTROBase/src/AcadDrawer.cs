/*
 * Builds an AutoCAD drawing from point, line and layer data that the setter methods hand in,
 * drawing either into a new document or into the active one. CreateDrawing locks the document and
 * uses two transactions. The first renames layers and creates layers and symbols, and the second
 * sets the scale and draws points and lines. It then sets the point display and fits the view to
 * the extents. SetAxes must be called before CreateDrawing, because CreateDrawing calls Equals on
 * _axes. SaveDrawing writes the document to disk and then closes it without saving again.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;

using System.Windows.Forms;

using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.Gis.Map.ObjectData;
using Encoding = System.Text.Encoding;
using Autodesk.Gis.Map;

namespace GARNOTRO.Base
{
    partial class AcadDrawer
    {
        private List<ExpandoObject> _data = new List<ExpandoObject>();
        private List<ExpandoObject> _points = new List<ExpandoObject>();
        private List<ExpandoObject> _linePoints = new List<ExpandoObject>();
        private Dictionary<string, List<ExpandoObject>> _lines = new Dictionary<string, List<ExpandoObject>>();
        private List<ExpandoObject> _layers = new List<ExpandoObject>();
        private List<string> _existingLayers = new List<string>();

        private string _axes;
        private string _defaultSymbolName = "KOODITON";
        /// <summary>
        /// Written to the database's Pdmode and Pdsize only after all points are drawn.
        /// </summary>
        private int defaultPointMode = 3;
        private int defaultPointSize = 1;
        private Scale3d _scale = new Scale3d(1, 1, 1);
        private Dictionary<string, double> _extents;
        private Dictionary<string, bool> _filters;
        /// <summary>
        /// Object data tables of the active Map project, read once when the drawer is constructed.
        /// </summary>
        Autodesk.Gis.Map.ObjectData.Tables tables = HostMapApplicationServices.Application.ActiveProject.ODTables;

        public AcadDrawer() { }
        public Document CreateDrawing(bool toNewDocument)
        {
            try
            {
                Document doc;

                if (toNewDocument)
                {
                    DocumentCollection dm = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager;
                    doc = dm.Add("New document");
                }
                else
                {
                    doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                }

                // The lock covers both transactions and the point system-variable changes, so the
                // database can be written to.
                using (doc.LockDocument())
                {
                    Database db = doc.Database;

                    // Piirtotason luominen
                    using (Transaction transaction = db.TransactionManager.StartTransaction())
                    {
                        // Renaming comes first, so points and lines already carry their override
                        // layer names when layers are created and objects are drawn.
                        OverrideLayerNames();
                        AddLayerSymbolsToDatabase(db);

                        CreateLayers(transaction, db);
                        // Layers are committed in their own transaction before any drawing starts.
                        transaction.Commit();
                    }
                    // Pisteiden luominen
                    using (Transaction transaction = db.TransactionManager.StartTransaction())
                    {
                        SetScale(transaction, db);
                        DrawPoints(transaction, db);

                        // Linjojen luominen
                        if (_axes.Equals("2D"))
                        {
                            DrawLines2D(transaction,db);
                        }
                        else
                        {
                            DrawLines(transaction, db);
                        }

                        transaction.Commit();
                    }

                    // Pdmode and Pdsize are database-wide, so they apply to every point in the
                    // drawing.
                    db.Pdmode = defaultPointMode;
                    db.Pdsize = defaultPointSize;

                    AdjustView(doc, _extents);

                    return doc;
                }

            }
            catch (System.Exception exception)
            {
                // Only this exact message gets the dialog about duplicate layer names. Every
                // failure is written to the editor and returns null, so callers must check for
                // null.
                if (exception.Message == "eDuplicateRecordName")
                {
                    System.Windows.Forms.MessageBox.Show("Tiedoston piirtäminen epäonnistui sillä saman nimisiä tasoja löydettiin jo dokumentista" + "\n\n" + "Avaa uusi dokumentti ja yritä uudelleen", "Tiedoston piirtäminen epäonnistui", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                }
                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(exception.Message);

                return null;
            }

        }
        public void SaveDrawing(string filePathAndName, Document document)
        {
            try
            {

                document.LockDocument();

                string saveAsName = document.Name;


                // A DWGTITLED value of 0 means the drawing has never been named. In that case it
                // is saved to the given path, and otherwise over its current name.
                Object sysvar = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("DWGTITLED");


                if (Convert.ToInt16(sysvar) == 0)
                {
                    saveAsName = filePathAndName; ;
                }
               
                document.Database.SaveAs(saveAsName, true, DwgVersion.AC1032, document.Database.SecurityParameters);


                // Discards without prompting. The saved file on disk is the result.
                document.CloseAndDiscard();

                // The success dialog appears only if the file is found at the saved name.
                // Otherwise nothing is shown.
                if (System.IO.File.Exists(saveAsName))
                {
                    System.Windows.Forms.MessageBox.Show("Tiedosto tallennettu onnistuneesti " + "\n\n" + saveAsName);
                }


            }
            catch (System.Exception ex)
            {
               
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(ex.Message);
            }
        }
        /// <summary>
        /// The setters store the caller's references, so the renaming in OverrideLayerNames changes
        /// the caller's objects and existing-layer list.
        /// </summary>
        public void SetLayers(List<ExpandoObject> layers)
        {
            _layers = layers;
        }
        public void SetFilters(Dictionary<string, bool> filters)
        {
            _filters = filters;
        }
        public void SetExistingLayers(List<string> existingLayers)
        {
            _existingLayers = existingLayers;
        }
        public void SetPoints(List<ExpandoObject> points)
        {
            _points = points;
        }
        public void SetLines(Dictionary<string, List<ExpandoObject>> lines)
        {
            _lines = lines;
        }
        public void SetExtents(Dictionary<string, double> extents)
        {
            _extents = extents;
        }
        public void SetAxes(string axes)
        {
            _axes = axes;
        }
        /// <summary>
        /// Applies the renaming to the points and to every line group in _lines.
        /// </summary>
        private void OverrideLayerNames()
        {
            OverrideLayerNames(_points);

            foreach (var linesObjects in _lines)
            {
                OverrideLayerNames(linesObjects.Value);
            }
            
        }
        /// <summary>
        /// For each object, the first layer definition whose name equals the object's layer
        /// replaces it with overrideName. For example, an object on layer "A" with a definition
        /// {name "A", overrideName "B"} moves to "B", and "B" is added to _existingLayers if it is
        /// missing. Objects with no matching definition keep their layer.
        /// </summary>
        private void OverrideLayerNames(List<ExpandoObject> objects)
        {
            foreach (dynamic o in objects)
            {
                foreach (dynamic layer in _layers)
                {
                    if (layer.name == o.layer)
                    {
                        o.layer = layer.overrideName;

                        // Both branches stop at the first match. This check only keeps
                        // _existingLayers free of duplicates.
                        if(_existingLayers.IndexOf(layer.overrideName)!=-1)
                        {
                            break;
                        }

                        _existingLayers.Add(layer.overrideName);
                        break;
                    }

                }
            }

        }
    }
}
