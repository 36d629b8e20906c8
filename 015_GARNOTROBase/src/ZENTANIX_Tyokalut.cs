/*
 * Provides an AutoCAD WPF dialog that drives a native TIN volume routine, and a separate layer
 * tooltip feature. The dialog command loads the native module, fills two layer lists from the
 * drawing, and on OK or preview parses the text boxes and passes everything to the native export.
 * The window hides while the user works in the drawing and shows again afterwards. A preview
 * writes the three returned volumes into the window, and a full run closes it. Tooltip hooks every
 * open and newly created document's point monitor once, and two commands switch a shared flag that
 * decides whether the hovered entity's layer description or name is shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using AcApp = Autodesk.AutoCAD.ApplicationServices.Application;
using Core = Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Colors;
using System.Windows.Controls;
using System.Windows;

namespace GARNOTRO.Base
{
    public partial class TinVOL : System.Windows.Window
    {
        /// <summary>
        /// The argument order and types must match the native export exactly. previewResults is a
        /// caller-allocated array of three doubles that the native code fills when preview is true.
        /// </summary>
        [System.Runtime.InteropServices
            .DllImport("tinvol.arx", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl,
             CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "VidTinVolExported")]
        static extern void VidTinVolExported(
            int surf1_type, int surf2_type, double elevate_tin1_by,
            double m_z, double digDepth, double elevationInterval, double curveInterval,
            string layer1, string layer2, string file1, string file2,
            string resultFilePath, string reportTemplate,
            bool useBorder, bool calculateDigDepth, bool colorAreas, bool drawCurves, bool colorCurves, bool drawReport, bool preview,
            double[] previewResults);

        /// <summary>
        /// The native editor writes the template into the buffer, so its capacity must be set
        /// before the call.
        /// </summary>
        [System.Runtime.InteropServices
            .DllImport("tinvol.arx", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl,
             CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "EditReportTemplateExported")]
        static extern void EditReportTemplateExported(System.Text.StringBuilder report);

        /// <summary>
        /// Stays empty until the report editor has been used, and is passed to the native routine
        /// unchanged on every calculation.
        /// </summary>
        string reportTemplate = "";

        #region DialogCommand

        [CommandMethod("MILEREX_GARNOTRO_TV")]
        public static void TinVolDialog()
        {
            // The module is loaded before the window exists, so it is already in the process when
            // the buttons call its exports.
            LoadTinVolArx();
            TinVOL window = new TinVOL();
            Autodesk.AutoCAD.ApplicationServices.Application.ShowModalWindow(
                Autodesk.AutoCAD.ApplicationServices.Application.MainWindow.Handle, window, false);
        }

        static void LoadTinVolArx()
        {
            dynamic app = Autodesk.AutoCAD.ApplicationServices.Application.AcadApplication;
            string p = app.Path;
            // The last four characters of the install path are parsed as a release year. A path
            // ending in "2021" selects the Base24 folder, and 2020 or earlier selects Base23. A
            // path that does not end in four digits throws here.
            int idx = int.Parse(p.Substring(p.Length - 4));
            string version = "23";
            if (idx > 2020) { version = "24"; }
            string path = @"C:\Program Files\Ixsato Systems\AS Value Pack for Infra\Base" + version + @"\TinVol.arx";
            Autodesk.AutoCAD.Runtime.SystemObjects.DynamicLinker.LoadModule(path, false, false);
        }

        #endregion DialogCommand

        public TinVOL()
        {
            // Both combo boxes get the same layer names in the same order, so a selection index
            // means the same layer in either list.
            InitializeComponent();

            foreach (string layerName in ListOfLayers())
            {
                Tin1_layer_combo_box.Items.Add(layerName);
                Tin2_layer_combo_box.Items.Add(layerName);
            }
        }

        #region FileActions

        /// <summary>
        /// Collects the names of all layers in the active drawing's layer table.
        /// </summary>
        private List<string> ListOfLayers()
        {
            Document doc = AcApp.DocumentManager.MdiActiveDocument;
            Database database = doc.Database;

            List<string> list = new List<string>();
            // Start the transaction

            using (OpenCloseTransaction tr = database.TransactionManager.StartOpenCloseTransaction())
            {
                LayerTable lt = tr.GetObject(database.LayerTableId, OpenMode.ForRead) as LayerTable;
                foreach (ObjectId id in lt)
                {
                    LayerTableRecord ltr = tr.GetObject(id, OpenMode.ForWrite) as LayerTableRecord;

                    list.Add(ltr.Name);
                }
            }
            return list;
        }

        /// <summary>
        /// The path box is only updated when the dialog is confirmed. Cancelling keeps the previous
        /// path.
        /// </summary>
        private void ReportFileLocation_Button_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog();

            dialog.FileName = "result";
            dialog.DefaultExt = ".txt";
            dialog.Filter = "Text documents (.txt)|*.txt";

            Nullable<bool> result = dialog.ShowDialog();

            if (result == true)
            {
                Report_file_path_text_box.Text = dialog.FileName;
            }
        }

        private void EditReport_Button_Click(object sender, RoutedEventArgs e)
        {
            // The window stays hidden while the native template editor runs and is shown again
            // once the call returns.
            Hide();
            StringBuilder report = new StringBuilder(10000);
            EditReportTemplateExported(report);
            reportTemplate = report.ToString();
            Show();
        }

        #endregion FileActions

        #region GUI

        private int Tin1SurfaceType()
        {
            // Surface 1 always passes type 1 to the native routine.
            int selectedIndex = 1;
            return selectedIndex;
        }

        private int Tin2SurfaceType()
        {
            // Surface 2 passes 3 when the z radio button is checked and 1 otherwise.
            int selectedIndex = 1;

            if (Tin2_z_radio_button.IsChecked == true)
            {
                selectedIndex = 3;
            }
            return selectedIndex;
        }

        private string ComboBoxSelectedValue(ComboBox comboBox)
        {
            // Returns null when nothing is selected, and that null is passed on to the native
            // routine.
            return (string)comboBox.SelectedItem;
        }

        /// <summary>
        /// Runs a full calculation, or a preview when preview is true. Any exception, including a
        /// parse failure, is caught, the window is shown again and the message is displayed.
        /// </summary>
        private void Calculate(bool preview = false)
        {
            double[] previewResults = new double[3];

            try
            {
                int surf1_type = Tin1SurfaceType();
                int surf2_type = Tin2SurfaceType();
                // All five numbers are parsed with the current culture before the native call. If
                // one fails, the native routine is not reached.
                double tin1Elevate = double.Parse(Tin1_elevate_input_box.Text);
                double z = double.Parse(Tin2_z_input_box.Text);
                double digDepth = double.Parse(Dig_depth_text_box.Text);
                double elevationInterval = double.Parse(Elevation_interval_text_box.Text);
                double curveInterval = double.Parse(Draw_curves_text_box.Text);

                string layer1 = ComboBoxSelectedValue(Tin1_layer_combo_box);
                string layer2 = ComboBoxSelectedValue(Tin2_layer_combo_box);

                // The file inputs are always passed as empty strings.
                string file1 = "";
                string file2 = "";

                string resultFilePath = Report_file_path_text_box.Text;

                bool useBorder = Use_border_check_box.IsChecked == true;
                bool calculateDigDepth = Dig_depth_check_box.IsChecked == true;
                bool colorAreas = Color_areas_check_box.IsChecked == true;
                bool drawCurves = Draw_curves_check_box.IsChecked == true;
                bool colorCurves = Color_curves_check_box.IsChecked == true;
                bool drawReport = Draw_report_check_box.IsChecked == true;

                // The window is hidden for every full run, and for a preview only when the border
                // option is used.
                if ((!preview) | (useBorder))
                {
                    Hide();
                }

                VidTinVolExported(surf1_type, surf2_type, tin1Elevate, z, digDepth, elevationInterval, curveInterval,
                    layer1, layer2, file1, file2, resultFilePath, reportTemplate,
                    useBorder, calculateDigDepth, colorAreas, drawCurves, colorCurves, drawReport, preview,
                    previewResults);

                if (preview)
                {
                    // After a preview with the border option the window is shown again, because it
                    // was hidden above.
                    if (useBorder)
                    {
                        Show();
                    }
                    PrintPreview(previewResults);
                }
                else
                {
                    Close();
                }
            }
            catch (System.Exception error)
            {
                // Show is called even if the window was never hidden, so the error is always shown
                // over a visible dialog.
                Show();
                System.Windows.MessageBox.Show("Virheilmoitus: " + error.Message);
            }
        }

        private void OK_Button_Click(object sender, RoutedEventArgs e)
        {
            Calculate();
        }

        private void PrintPreview(double[] previewResults)
        {
            // Finnish formatting uses a comma for decimals and a space to group thousands. For
            // example, 1234.5 is shown as "1 234,50 m³".
            System.Globalization.CultureInfo cci = new System.Globalization.CultureInfo("fi-FI");

            Preview_text_block.Text =
                "Täyttö:\n"
                + String.Format(cci, "{0:N2} ", previewResults[0])
                + "m³"
                + "\n\nLeikkaus:\n"
                + String.Format(cci, "{0:N2} ", previewResults[1])
                + "m³"
                + "\n\nTilavuusero:\n"
                + String.Format(cci, "{0:N2} ", previewResults[2])
                + "m³";
        }

        private void Close_Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Calculate_Preview_Click(object sender, RoutedEventArgs e)
        {
            Calculate(true);
        }

        private void SelectAndWriteLayerToComboBox(ComboBox comboBox)
        {
            Document doc = AcApp.DocumentManager.MdiActiveDocument;
            Database database = doc.Database;
            Editor editor = doc.Editor;

            // The picked entity's layer is selected only if it already exists in the list. If the
            // pick is cancelled or no item matches, the current selection is left as it is.
            // The window is hidden while the object is picked, so the drawing can be reached.
            Hide();
            PromptEntityResult sel = editor.GetEntity("\nOsoita objekti, jonka taso valitaan pinnaksi");
            Show();
            doc.Editor.WriteMessage("\n");

            if (sel.Status == PromptStatus.OK)
            {
                // The selected layer name is compared with each list item by exact, case-sensitive
                // equality.
                using (Transaction tr = database.TransactionManager.StartTransaction())
                {
                    DBObject obj = tr.GetObject(sel.ObjectId, OpenMode.ForRead);

                    // The cast assumes that whatever GetEntity returned is an Entity.
                    Entity entity = (Entity)obj;
                    string layer = entity.Layer.ToString();

                    for (int i = 0; i < comboBox.Items.Count; i++)
                    {
                        string s = comboBox.Items[i].ToString();

                        if (s.Equals(layer))
                        {
                            comboBox.SelectedIndex = i;
                            return;
                        }
                    }
                }
            }
        }

        private void Select_Tin1_Layer_Button_Click(object sender, RoutedEventArgs e)
        {
            SelectAndWriteLayerToComboBox(Tin1_layer_combo_box);
        }

        private void Select_Tin2_Layer_Button_Click(object sender, RoutedEventArgs e)
        {
            SelectAndWriteLayerToComboBox(Tin2_layer_combo_box);
        }

        #endregion GUI
    }

    /// <summary>
    /// Layer tooltips for hovered entities, kept in static state that is shared by all documents.
    /// </summary>
    public class Tooltip 
    {
        static bool initialized = false;
        /// <summary>
        /// Records each document that already has the point monitor attached, so no document gets
        /// the handler twice.
        /// </summary>
        static Hashtable ht = new Hashtable();
        /// <summary>
        /// Starts off, so no tooltip text is added until the enable command runs.
        /// </summary>
        static bool showToolTips = false; 

        public static void Initialize()
        {
            // The DocumentCreated handler is attached only on the first call, so documents opened
            // later are hooked too.
            if (!initialized) {
                Core.Application.DocumentManager.DocumentCreated += 
                    new DocumentCollectionEventHandler(
                        DocumentManager_DocumentCreated
                    );
                initialized = true;
            }
            // Catches up on documents that were open before the first call or that have not been
            // recorded yet.
            foreach (Document doc in Core.Application.DocumentManager)
            {
                if (!ht.Contains(doc))
                {
                    doc.Editor.PointMonitor +=
                        new PointMonitorEventHandler(Editor_PointMonitor);
                    ht[doc] = true;
                }
            }
        }

        [CommandMethod("VNNPFVP_TOOLTIPS_ENABLE")]
        public static void EnableToolTips()
        {
            // Both commands call Initialize, so the handlers exist whichever one is run first. The
            // flag alone decides whether text is added.
            Initialize();
            showToolTips = true;
        }

        [CommandMethod("VNNPFVP_TOOLTIPS_DISABLE")]
        public static void DisableToolTips()
        {
            Initialize();
            showToolTips = false;
        }

        /// <summary>
        /// Runs on every cursor move in a hooked document. It returns early when tooltips are off,
        /// when nothing is under the cursor, or when there is no active document.
        /// </summary>
        static void Editor_PointMonitor(object sender, PointMonitorEventArgs e)
        {

            if (!showToolTips)
                return;

            FullSubentityPath[] entPaths =
              e.Context.GetPickedEntities();

            if (entPaths.Length == 0)
                return;

            // Only the first picked entity is used, and within its path only the first object id.
            FullSubentityPath selEntPath = entPaths[0];

            Document doc =
              Core.Application.DocumentManager.MdiActiveDocument;
            if (doc == null)
                return;

            Transaction tr =
              doc.Database.TransactionManager.StartTransaction();
            using (tr)
            {
                try
                {
                    Entity selEnt =
                      (Entity)tr.GetObject(
                        selEntPath.GetObjectIds()[0],
                        OpenMode.ForRead
                      );

                    // The tooltip uses the layer's description when it is non-empty, and the layer
                    // name otherwise.
                    ObjectId layId = selEnt.LayerId;
                    LayerTableRecord ltr =
                      tr.GetObject(layId, OpenMode.ForRead) as LayerTableRecord;

                    if (ltr == null)
                        return;

                    // Give the tip some custom text.

                    if (ltr.Description != null && ltr.Description != "")
                    {
                        e.AppendToolTipText(ltr.Description);
                    }
                    else
                    {
                        e.AppendToolTipText(ltr.Name);
                    }
                    // The transaction only reads, so committing changes nothing in the drawing.
                    tr.Commit();
                }
                catch
                {
                    // Any error while reading the entity or layer is dropped, and no tooltip text
                    // is added.
                    return;
                }
            }
        }

        static void DocumentManager_DocumentCreated(
          object sender, DocumentCollectionEventArgs e
        )
        {
            // A new document cannot already be in the table, so it is hooked without a check.
            e.Document.Editor.PointMonitor +=
              new PointMonitorEventHandler(Editor_PointMonitor);
            ht[e.Document] = true;
        }
    }    
}
