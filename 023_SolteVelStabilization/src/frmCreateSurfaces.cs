/*
 * Shows the mapping from surface indices to drawing layers, lets the user edit it, and builds
 * surfaces from it. On load, Init relabels the grid and fillDataGridView reads each index's stored
 * layer handle and description from the settings dictionary through clsTransaction, adding one row
 * per surface whose Tag holds a clsCreateSurfaces that the later handlers read and change. The
 * button column lets the user pick a drawing object, stores it and its layer on the row's object,
 * and builds that surface at once; Update rebuilds the surface of every tagged row. Both use the
 * maximum distance typed below the grid. New rows typed by the user get the next index of 25000 or
 * more, and the Delete key clears an index's mapping in the dictionary, removing the row as well
 * for such user indices.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Globalization;
using Autodesk.AutoCAD.DatabaseServices;

namespace SolteVel.Stabilization
{
    public partial class frmCreateSurfaces : Form
    {
        #region Members

        /// <summary>
        /// Set while rows are added from code, so that dgSurfaces_RowsAdded returns at once instead
        /// of tagging those rows as new user rows.
        /// </summary>
        bool _isFillingData = false;
        /// <summary>
        /// Counts the standard rows added by fillDataGridView; Init clears the grid but does not
        /// reset this count.
        /// </summary>
        short _defaultRowCount=0;

        #endregion Members

        #region Constructors

        public frmCreateSurfaces()
        {
            InitializeComponent();
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Runs Init on each load, so the grid is rebuilt from the dictionary every time the form
        /// is shown.
        /// </summary>
        private void frmCreateSurfaces_Load(object sender, EventArgs e)
        {
            TopLevel = true; // Still weird, but this will at least move it deeper in the z-order than an MDI child.
            Init();
        }

        public void Init()
        {
            // Titles and headers come from resources and replace the designer texts; the button
            // column header is left blank.
            this.Text = Properties.Resources.CREATESURF_CREATE_SURFACES;
            dgSurfaces.Rows.Clear();
            dgSurfaces.Columns[colSurfaceName.Index].HeaderText = Properties.Resources.CREATESURF_SURFACE_NAME;
            dgSurfaces.Columns[colLayerName.Index].HeaderText = Properties.Resources.CREATESURF_LAYER_NAME;
            dgSurfaces.Columns[colSelectLayerButton.Index].HeaderText = "";
            fillDataGridView();
        }

        /// <summary>
        /// Fills data grid view
        /// </summary>
        private void fillDataGridView()
        {
            // Guards against re-entry; the flag also keeps dgSurfaces_RowsAdded from acting on
            // each Rows.Add below.
            if (_isFillingData) { return; }
            _isFillingData = true;
            foreach (KeyValuePair<short, string> kvp in getListOfstandardSurfaces())
            {
                int nRowNr = dgSurfaces.Rows.Add();
                // Only standard rows are counted here, not the user rows added by the second loop.
                _defaultRowCount++;
                DataGridViewRow row = dgSurfaces.Rows[nRowNr];
                string sLayerName = "";
                ObjectId layerId =  ObjectId.Null;
                short nCurIndex = kvp.Key;
                // Each standard index gets its own transaction, used only for reading.
                using ( clsTransaction tr = new clsTransaction())
                {
                    Handle? handleLayer = tr.readSettingFromDictionaryHandle(
                        "MILEREX_MODELING_GEO_DICT\\SURFACE_INDEX_LAYER_MAPPINGS\\" + nCurIndex.ToString() , "HANDLE");

                    // A standard row is still added when no handle is stored, with an empty layer
                    // name and ObjectId.Null.
                    if (handleLayer != null)
                    {
                        layerId = tr.GetObjectId(handleLayer.ToString());
                        sLayerName = tr.getLayerNameById(layerId);
                    }

                    tr.readSettingFromDictionaryString(
                        "MILEREX_MODELING_GEO_DICT\\SURFACE_INDEX_LAYER_MAPPINGS\\" + nCurIndex.ToString() , "DESCRIPTION");

                }
                
                // For standard rows the surface name comes from the hard-coded list, not from the
                // stored description.
                addRowInternal(row,
                                nCurIndex,
                                kvp.Value, // Surface name
                                sLayerName,
                                layerId,
                                true);

            }  // Standard surface names list

            // Then we read the variable surfaces and fill the list
            for (short nKey = 25000; nKey < 25100; nKey++)
            {
                using (clsTransaction tr = new clsTransaction())
                {

                    // User-defined surfaces use indices 25000 to 25099, read in order. An index
                    // with no stored handle or an invalid layer id is skipped, and the scan goes on.
                    Handle? handleLayer = tr.readSettingFromDictionaryHandle(
                                                    "MILEREX_MODELING_GEO_DICT\\SURFACE_INDEX_LAYER_MAPPINGS\\" + nKey.ToString() , "HANDLE");

                    string sLayerDescriptionTest = tr.readSettingFromDictionaryString(
                        "MILEREX_MODELING_GEO_DICT\\SURFACE_INDEX_LAYER_MAPPINGS\\" + nKey.ToString(), "DESCRIPTION");


                    // The description was already read above, but it is used only when a handle
                    // exists and resolves to a valid id.
                    if (handleLayer == null) { continue; }

                    ObjectId layerId = tr.GetObjectId(handleLayer.ToString());
                    if (!layerId.IsValid) { continue; }
                    string sLayerName = tr.getLayerNameById(layerId);

                    // For user rows the stored description becomes the surface name, and the row
                    // is read-only like the standard ones.
                    int nRowNr = dgSurfaces.Rows.Add();
                    DataGridViewRow row = dgSurfaces.Rows[nRowNr];
                    addRowInternal(row,
                                    nKey,
                                    sLayerDescriptionTest, // Surface name
                                    sLayerName,
                                    layerId,
                                    true);

                }
            }
            _isFillingData = false;
        }

        /// <summary>
        /// Fills the three cells and then tags the row with a new clsCreateSurfaces built from the
        /// same values. The Tag is set last, so CellValueChanged, raised by the value writes on a
        /// fresh row, finds no Tag and does nothing. The casts expect the text and button column
        /// types from the designer.
        /// </summary>
        private void addRowInternal(DataGridViewRow row,
                                    short nCurIndex,
                                    string sLayerDescription,
                                    string sLayerName,
                                    ObjectId layerId,
                                    bool bReadonly)
        {
            DataGridViewTextBoxCell cell;
            cell = row.Cells[colSurfaceName.Index] as DataGridViewTextBoxCell;
            cell.ReadOnly = bReadonly;
            cell.Value = sLayerDescription;

            // Surface layer
            cell = row.Cells[colLayerName.Index] as DataGridViewTextBoxCell;
            // The layer name is always read-only, because it changes only through the select
            // button.
            cell.ReadOnly = true;
            cell.Value = sLayerName;

            // Button
            DataGridViewButtonCell cellSelectLayer = row.Cells[colSelectLayerButton.Index] as DataGridViewButtonCell;
            cellSelectLayer.Value = "..";

            

            // Store object
            row.Tag = new clsCreateSurfaces(nCurIndex, sLayerName, layerId, sLayerDescription);
        }

        /// <summary>
        /// Keys must be distinct, since the collection initializer calls Add, which throws on a
        /// duplicate key. A new dictionary is built on every call.
        /// </summary>
        private Dictionary<short, string> getListOfstandardSurfaces()
        {
            // Returns list of standard surfaces (hardcoded surfaces which can not be deleted)
            return new Dictionary<short, string>
            {
                {(short) clsCreateSurfaces.SurfaceIndex.SURFACE_BEDROCK_GEOMODEL, "kallionpinta"},
                {(short) clsCreateSurfaces.SurfaceIndex.SURFACE_WATER_LEVEL, "vedenpinta"},
                {(short) clsCreateSurfaces.SurfaceIndex.SURFACE_GEOTECHNICAL_MODEL_LAYER_DIVIDER, "tutkimustulosten perusteella arvioitu maalajiraja"},
                {(short) clsCreateSurfaces.SurfaceIndex.SURFACE_PEAT_BOTTOM, "turpeen alapinnan arvioitu korkeustaso"},
                {(short) clsCreateSurfaces.SurfaceIndex.SURFACE_LIMUS_BOTTOM, "liejun alapinnan arvioitu korkeustaso"},
                {(short) clsCreateSurfaces.SurfaceIndex.SURFACE_CLAY_BOTTOM, "saven alapinnan arvioitu korkeustaso" },
                {(short) clsCreateSurfaces.SurfaceIndex.SURFACE_SILT_BOTTOM, "siltin alapinnan arvioitu korkeustaso" },
                {(short) clsCreateSurfaces.SurfaceIndex.SURFACE_SAND_TOP, "hiekan yläpinnan arvioitu korkeustaso" },
                {(short) clsCreateSurfaces.SurfaceIndex.SURFACE_GRAVEL_TOP, "soran yläpinnan arvioitu korkeustaso" },
                {(short) clsCreateSurfaces.SurfaceIndex.SURFACE_MORAINE_TOP, "moreenin yläpinnan arvioitu korkeustaso" },
                {(short) clsCreateSurfaces.SurfaceIndex.SURFACE_BEDROCK_TOP, "kalliopinnan arvioitu korkeustaso" },
                {(short) clsCreateSurfaces.SurfaceIndex.SURFACE_TOP_GROUNDWATER_LEVEL, "ylemmän pohjavedenpinnan arvioitu korkeustaso" },
                {(short) clsCreateSurfaces.SurfaceIndex.SURFACE_BOTTOM_GROUNDWATER_LEVEL, "alemman pohjavedenpinnan arvioitu korkeustaso" },
            };
        }
        /// <summary>Gets selected or focused row</summary>
        private DataGridViewRow getCurrentRow()
        {
            // Returns the row of the current cell, or null when no cell is current.
            DataGridViewCell cell = dgSurfaces.CurrentCell;
            if(cell == null) { return null; }
            return dgSurfaces.Rows[cell.RowIndex];
        }
        
        /// <summary>
        /// Returns null for a missing row, a missing Tag or a Tag of another type, so callers need
        /// a single null check.
        /// </summary>
        private clsCreateSurfaces getObjectFromRow(DataGridViewRow row)
        {
            if (row == null) { return null; }
            if (row.Tag == null) { return null; }
            if (!(row.Tag is clsCreateSurfaces)) { return null; }
            return row.Tag as clsCreateSurfaces;
        }
        #endregion Methods

        #region EventHandlers

        private void dgSurfaces_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // Header clicks arrive with index -1 and are ignored here.
            if (e.RowIndex < 0 || e.RowIndex >= dgSurfaces.Rows.Count) { return; }
            if (e.ColumnIndex < 0 || e.ColumnIndex >= dgSurfaces.ColumnCount) { return; }

            DataGridViewRow row = dgSurfaces.Rows[e.RowIndex];
            if (row == null) { return; }
            if (row.Tag == null) { return; }
            if (!(row.Tag is clsCreateSurfaces)) { return; }
            clsCreateSurfaces createSurfaceInfo = row.Tag as clsCreateSurfaces;
            if (row.Tag == null) { return; }

            // Only the select button column acts; clicks on the other columns do nothing.
            if (e.ColumnIndex ==  colSelectLayerButton.Index)
            {
                Application.DoEvents(); // Try to make picturebox refresh
                // The form may have been closed while DoEvents ran, so TopLevel is changed only on
                // a live form.
                if (!this.IsDisposed)
                {
                    TopLevel = false; //otherwise this will not bring Autocad forwards
                }
                // The layer name cell is updated only when a pick succeeded. Writing it raises
                // CellValueChanged, which acts only on the surface name column.
                if (selectLayerfromObject(createSurfaceInfo))
                {
                    row.Cells[colLayerName.Index].Value = createSurfaceInfo.LayerName;                        
                }
                if (!this.IsDisposed)
                {
                    TopLevel = true; //otherwise this will not bring Autocad forwards
                }
            }
        } // dgSurfaces_CellClick

        /// <summary>
        /// Returns false without touching oCreateSurfaces if the distance text does not parse or no
        /// valid object is picked. Otherwise it stores the picked object's id as LayerId, reads its
        /// layer name, builds the surface and commits, all in one transaction.
        /// </summary>
        public bool selectLayerfromObject(clsCreateSurfaces oCreateSurfaces)
        {
            double maxDist;
            if (!GetMaxDistance(out maxDist)) return false;

            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            IntPtr maincadwindow = clsAcadInteraction.MyGetDesktopWindow();
            IntPtr handleThis = this.Handle;
            // pause quick edit interaction
            using (doc.Editor.StartUserInteraction(handleThis))
            {
                // The main window state is saved before the repaint and written back afterwards,
                // so the window keeps its size.
                Autodesk.AutoCAD.Windows.Window.State windowState = Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.WindowState;
                clsAcadInteraction.MyPaintWindow(doc.Window.Handle);
                Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.WindowState = windowState;
                clsAcadInteraction.MySetForegroundWindow(maincadwindow);
                using (clsTransaction tr = new clsTransaction())
                {
                    tr.Document.Editor.UpdateScreen();

                    ObjectId objId = clsAcadInteraction.selectObjectToDefinecSurfaceLayer(tr);
                    // Returning here leaves the using blocks without calling Commit.
                    if (!objId.IsValid) return false;

                    oCreateSurfaces.LayerId = objId;
                    oCreateSurfaces.LayerName  = tr.getLayerNameById(objId);

                    // The surface is built inside the same transaction that records the new layer,
                    // so both are committed together.
                    oCreateSurfaces.createSurfaces(tr, maxDist);
  
                    tr.Commit();
                }
            }

            return true;
        }

        private void dgSurfaces_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {

        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Closes GUI
            this.Close();
        }

        private bool GetMaxDistance(out double maxDist)
        {
            // A comma is turned into a dot before parsing with invariant rules, so "1,5" and "1.5"
            // both give 1.5. "1,000.5" becomes "1.000.5" and fails. The designer default "100.0"
            // gives 100.
            if (!double.TryParse(textMaxDistance.Text.Replace(",", "."), NumberStyles.Any,
                                 NumberFormatInfo.InvariantInfo, out maxDist))
            {
                MessageBox.Show(this, "Maximum distance should be numberic value, now it's not: " + textMaxDistance.Text,
                                "Invalid parameter", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                // On failure a warning is shown and maxDist is left at 0 by TryParse; callers
                // stop.
                return false;
            }

            return true;
        }

        private void btnUpdate_Click(object sender, EventArgs e)
        {
            double maxDist;
            // Nothing is built when the distance text is invalid.
            if (!GetMaxDistance(out maxDist)) return;

            foreach(DataGridViewRow x in dgSurfaces.Rows)
            {
                if(x.Tag == null || !(x.Tag is clsCreateSurfaces)) continue;

                // Each row is built and committed in its own transaction, so if one row throws,
                // the rows before it stay committed and the loop stops.
                using (clsTransaction tr = new clsTransaction())
                {
                    (x.Tag as clsCreateSurfaces).createSurfaces(tr, maxDist);

                    tr.Commit();

                }
            }
        }

        private void dgSurfaces_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
        {

            // Returns at once for rows added by fillDataGridView, and for rows added by the code
            // below.
            if (_isFillingData) { return; }
            _isFillingData = true;


            // Find out next index, it must be at least 25000
            short nIndex = 24999;
            // A row added at index 0 gets no Tag.
            if (e.RowIndex > 0)
            {

                // Takes the largest index among tagged rows, starting from 24999, so the result is
                // at least 25000. The scan stops at the first untagged row. Example: rows tagged
                // up to 25003 give 25004, and with no user rows the new index is 25000.
                foreach (DataGridViewRow x in dgSurfaces.Rows)
                {
                    if (x.Tag == null) break;
                    if (x.Tag is clsCreateSurfaces)
                        nIndex = Math.Max(((clsCreateSurfaces)x.Tag).Index, nIndex);
                }

                // The row just above the one added receives the Tag, with an editable name, an
                // empty layer and ObjectId.Null.
                DataGridViewRow row = dgSurfaces.Rows[e.RowIndex -1];
                short nCurIndex = (short)(nIndex+1);

                addRowInternal(row,
                    nCurIndex,
                   "", // Surface name
                    "",
                    ObjectId.Null,
                    false);

            }

            _isFillingData = false;
        }

        /// <summary>
        /// Only edits to the surface name column are copied into LayerDescription; changes to the
        /// layer name are ignored.
        /// </summary>
        private void dgSurfaces_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0 || e.RowIndex >= dgSurfaces.Rows.Count) { return; }
            if (e.ColumnIndex < 0 || e.ColumnIndex >= dgSurfaces.ColumnCount) { return; }

            DataGridViewRow row = dgSurfaces.Rows[e.RowIndex];
            if (row == null) { return; }
            if (row.Tag == null) { return; }
            clsCreateSurfaces createSurfaceInfo = row.Tag as clsCreateSurfaces;
            if (row.Tag == null) { return; }

            if(e.ColumnIndex == colSurfaceName.Index)
            {
                createSurfaceInfo.LayerDescription = (string)row.Cells[e.ColumnIndex].Value;
            }
 
         } // dgSurfaces_CellValueChanged

        /// <summary>
        /// Clears the shared reference held in clsCommands._frmCreateSurfaces when this form
        /// closes.
        /// </summary>
        private void frmCreateSurfaces_FormClosed(object sender, FormClosedEventArgs e)
        {
            clsCommands._frmCreateSurfaces = null;
        }

        private void dgSurfaces_KeyUp(object sender, KeyEventArgs e)
        {
            if(e.KeyCode == Keys.Delete)
            {
                DataGridViewRow row = getCurrentRow();
                clsCreateSurfaces cs = getObjectFromRow(row);
                if(cs == null) { return; }
                string sConfirmQuestion = "";
                // Indices below 25000 are the standard rows, which are kept and only cleared, so
                // they get a different question from user rows.
                if (cs.Index < 25000)
                {
                    sConfirmQuestion = Properties.Resources.DELETE_ROW_DATA_QUESTION;
                }
                else
                    sConfirmQuestion = Properties.Resources.DELETE_ROW_QUESTION;

                DialogResult diagRes = MessageBox.Show(sConfirmQuestion, "",
                                                        MessageBoxButtons.YesNo);
                if(diagRes == DialogResult.Yes)
                {
                    // The surface name cell keeps its text; only the object's description and
                    // layer id and the layer name cell are cleared.
                    cs.LayerDescription = null;
                    cs.LayerId = ObjectId.Null;
                    DataGridViewTextBoxCell cell = row.Cells[colLayerName.Index] as DataGridViewTextBoxCell;
                    if (cell != null)
                    {
                        cell.Value = "";
                    }

                    // Clear setting records in dictionary
                    using (clsTransaction tr = new clsTransaction())
                    {
                        // Both settings for the index are overwritten with empty strings, and the
                        // transaction is committed before the row is removed.
                        tr.writeSettingToDictionary("MILEREX_MODELING_GEO_DICT\\SURFACE_INDEX_LAYER_MAPPINGS\\" + cs.Index.ToString(), "HANDLE", "");
                        tr.writeSettingToDictionary("MILEREX_MODELING_GEO_DICT\\SURFACE_INDEX_LAYER_MAPPINGS\\" + cs.Index.ToString(), "DESCRIPTION", "");

                        tr.Commit();
                    }

                    // If  row was variable row (25000+), then this row will be removed 
                    if (cs.Index >= 25000)
                    {

                        // Standard rows stay in the grid with an empty layer, while user rows of
                        // 25000 or more are removed.
                        dgSurfaces.Rows.Remove(row);
                    }
                }

            }
        }


        #endregion EventHandlers
    }
}
