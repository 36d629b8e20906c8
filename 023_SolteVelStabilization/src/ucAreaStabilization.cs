using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Windows;
using SolteVel.Stabilization.Properties;
using acadApp = Autodesk.AutoCAD.ApplicationServices.Application;

namespace SolteVel.Stabilization
{
    /// <summary>
    /// The Area Stabilization palette: one row per stabilization area of the active drawing, by
    /// area code. A row's code, layers, pattern, 3D and visibility are edited in place and written
    /// to the area's xdata; selecting a row highlights the area and zooms to it. The buttons add
    /// an area or a manual column, refresh the list, and open the settings, the report, the
    /// InfraModel export and the import.
    /// </summary>
    public partial class ucAreaStabilization : UserControl
    {
        private PaletteSet _ps;
        /// <summary>
        /// True while the palette itself writes to the grid or the drawing; the drawing's event
        /// handlers leave those changes alone.
        /// </summary>
        private bool _isFillingData = false;
        private ObjectId _idHilighted = ObjectId.Null;

        public ucAreaStabilization(PaletteSet ps)
        {
            InitializeComponent();
            _ps = ps;

            toolTip.SetToolTip(btnAddArea, Resources.ADD_AREA_BTN.Replace("&", ""));
            toolTip.SetToolTip(btnReport, Resources.REPORT_BTN.Replace("&", ""));
            toolTip.SetToolTip(btnSettings, "Settings");
            toolTip.SetToolTip(btnUpdate, "Update");
            toolTip.SetToolTip(btnAddColumn, Resources.PICK_MANUAL_COLUMN_POSITION);

            colAreaCode.HeaderText = Resources.COL_HEADER_AREACODE;
            colArea.HeaderText = Resources.COL_HEADER_AREA;
            colTopLayer.HeaderText = Resources.COL_HEADER_TOPLAYER;
            colBottomLayer.HeaderText = Resources.COL_HEADER_BOTTOMLAYER;
            colPattern.HeaderText = Resources.COL_HEADER_PATTERN;
            colShow3D.HeaderText = Resources.COL_HEADER_SHOW_3D;
            colVisible.HeaderText = Resources.VISIBILITY;
            colPattern.Items.AddRange(Resources.PATTERN_SQUARE, Resources.PATTERN_RECTANGLE, Resources.PATTERN_TRIANGLE,
                Resources.PATTERN_TRIANGLE_ISOSCELES, Resources.PATTERN_LAMELLA, Resources.PATTERN_NOTSELECTED);

            fillDataGridView();
        }

        public bool isProgramFillingData()
        {
            return _isFillingData;
        }

        #region Rows

        /// <summary>
        /// Lists the areas of the active drawing, one row each, in area code order.
        /// </summary>
        private void fillDataGridView()
        {
            bool bWasFilling = _isFillingData;
            _isFillingData = true;
            try
            {
                dgAreas.Rows.Clear();
                if (acadApp.DocumentManager.MdiActiveDocument == null)
                {
                    return;
                }
                foreach (clsStabilization stab in clsStabilization.getAreasFromDrawing(false).Values)
                {
                    int nRowNr = dgAreas.Rows.Add();
                    setRowValues(dgAreas.Rows[nRowNr], stab);
                }
                dgAreas.ClearSelection();
            }
            finally
            {
                _isFillingData = bWasFilling;
            }
        }

        private void setRowValues(DataGridViewRow row, clsStabilization stab)
        {
            row.Tag = stab;
            row.Cells[colAreaCode.Index].Value = stab.AreaCode;
            row.Cells[colArea.Index].Value = stab.getArea().ToString("0.00");
            row.Cells[colTopLayer.Index].Value = stab.getTopLayerName();
            row.Cells[colBottomLayer.Index].Value = stab.getBottomLayerName();
            row.Cells[colPattern.Index].Value = stab.getPatternName();
            row.Cells[colShow3D.Index].Value = stab.Show3D;
            row.Cells[colVisible.Index].Value = stab.Visibility;
        }

        private DataGridViewRow findRow(string handle)
        {
            foreach (DataGridViewRow row in dgAreas.Rows)
            {
                clsStabilization stab = row.Tag as clsStabilization;
                if (stab != null && stab.getAreaHandle() == handle)
                {
                    return row;
                }
            }
            return null;
        }

        private clsStabilization getCurrentStabilization()
        {
            if (dgAreas.CurrentRow == null)
            {
                return null;
            }
            return dgAreas.CurrentRow.Tag as clsStabilization;
        }

        /// <summary>
        /// Selects the row of the area with the given handle and highlights the area. The first
        /// object of a selection (rowIndex 0) makes its row the current one; later ones are added
        /// to the selection. After an edit of the drawing (fromModify) the row is read again.
        /// </summary>
        public void setActiveRowByHandle(string handle, ref int rowIndex, bool fromModify)
        {
            if (string.IsNullOrEmpty(handle))
            {
                return;
            }
            DataGridViewRow row = findRow(handle);
            if (row == null)
            {
                return;
            }
            bool bWasFilling = _isFillingData;
            _isFillingData = true;
            try
            {
                clsStabilization stab = (clsStabilization)row.Tag;
                if (fromModify)
                {
                    setRowValues(row, stab);
                }
                if (rowIndex == 0)
                {
                    dgAreas.ClearSelection();
                    dgAreas.CurrentCell = row.Cells[colAreaCode.Index];
                    _idHilighted = stab.HilightAreaPolyline(_idHilighted);
                }
                row.Selected = true;
            }
            finally
            {
                _isFillingData = bWasFilling;
            }
        }

        private void unhilight(Document doc)
        {
            if (!_idHilighted.IsValid || doc == null || _idHilighted.Database != doc.Database)
            {
                _idHilighted = ObjectId.Null;
                return;
            }
            bool bWasFilling = _isFillingData;
            _isFillingData = true;
            try
            {
                using (clsTransaction tr = new clsTransaction(doc))
                {
                    Entity ent = tr.GetObject(_idHilighted, OpenMode.ForWrite) as Entity;
                    if (ent != null)
                    {
                        ent.Unhighlight();
                    }
                    tr.Commit();
                }
            }
            finally
            {
                _idHilighted = ObjectId.Null;
                _isFillingData = bWasFilling;
            }
        }

        #endregion

        #region Document events

        public void doAfterDocActivated(Document doc)
        {
            _idHilighted = ObjectId.Null;
            fillDataGridView();
        }

        public void doBeforeDocDeactivated(Document doc)
        {
            unhilight(doc);
            dgAreas.Rows.Clear();
        }

        public void doBeforeDocDestroyed(Document doc)
        {
            _idHilighted = ObjectId.Null;
            dgAreas.Rows.Clear();
        }

        /// <summary>
        /// The palette was hidden: the area is no longer highlighted and the list is emptied; it
        /// is filled again when the palette is shown.
        /// </summary>
        public void doAfterUiClosed(Document doc)
        {
            unhilight(doc);
            dgAreas.Rows.Clear();
        }

        #endregion

        #region Import

        public void ImportStabilization(clsStabilization stab)
        {
            bool bWasFilling = _isFillingData;
            _isFillingData = true;
            try
            {
                stab.WriteXdata();
                int nRowNr = dgAreas.Rows.Add();
                setRowValues(dgAreas.Rows[nRowNr], stab);
            }
            finally
            {
                _isFillingData = bWasFilling;
            }
        }

        /// <summary>
        /// Adds a manually placed column of the area: a circle of the area's diameter at the point,
        /// in the colour of manually added columns, tagged with its area and MANUALLY_ADDED.
        /// </summary>
        public void ImportManualColumn(clsStabilization stab, Point3d point, clsTransaction tr)
        {
            if (stab.Diameter == null || stab.Diameter.Value <= 0)
            {
                tr.WriteMessageLine(Resources.ERROR_DIAMETER_NOT_DEFINED);
                return;
            }
            bool bWasFilling = _isFillingData;
            _isFillingData = true;
            try
            {
                clsSettings settings = new clsSettings(tr);
                Circle circle = new Circle(point, new Vector3d(0, 0, 1), stab.Diameter.Value / 2);
                circle.Color = Autodesk.AutoCAD.Colors.Color.FromColor(settings.ColumnManuallyAddedColor);
                tr.AddToModelSpace(circle);

                clsXdataList oList = new clsXdataList();
                oList.addKeyValuePair(clsConst.HANDLE_OWNER, stab.getAreaHandle());
                oList.addKeyValuePair(clsConst.MANUALLY_ADDED, "true");
                clsXdata.XDataAdd(tr, circle.ObjectId, oList);
            }
            finally
            {
                _isFillingData = bWasFilling;
            }
        }

        public void FinishImporting(int numberOfCreatedStabilizations)
        {
            acadApp.DocumentManager.MdiActiveDocument.Editor.WriteMessage(
                "\n" + numberOfCreatedStabilizations + " stabilization area(s) imported.\n");
            fillDataGridView();
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Adds an area: an outline picked or, on Enter, drawn; its direction line; the area code
        /// text, with the next free code. Cancelling any step adds nothing.
        /// </summary>
        private void btnAddArea_Click(object sender, EventArgs e)
        {
            if (acadApp.DocumentManager.MdiActiveDocument == null)
            {
                return;
            }
            List<string> lstUsedCodes = clsStabilization.getAreasFromDrawing(false).Values.Select(x => x.AreaCode).ToList();
            clsStabilization stab = new clsStabilization();
            stab.Pattern = clsConst.eStablizationPattern.kNotSelected;
            stab.AreaCode = lstUsedCodes.Count > 0 ? lstUsedCodes[lstUsedCodes.Count - 1] : "A0";
            stab.AreaCode = stab.getNextAreaCode(lstUsedCodes);

            _isFillingData = true;
            try
            {
                using (clsTransaction tr = new clsTransaction())
                {
                    if (stab.selectAreaForStabilization(tr) == null)
                    {
                        tr.WriteMessage("\n" + Resources.SPECIFY_AREA_PLINE);
                        Polyline pline;
                        clsCommands._bAddingArea = true;
                        try
                        {
                            pline = new clsDrawPolyline().MyPolyJig();
                        }
                        finally
                        {
                            clsCommands._bAddingArea = false;
                        }
                        if (pline == null)
                        {
                            return;
                        }
                        stab.setAreaForStabilization(pline.ObjectId);
                    }

                    tr.WriteMessage("\n" + Resources.SPECIFYING_PATTERN_DIRECTION);
                    if (!stab.selectDirectionForStabilization(tr))
                    {
                        tr.WriteMessageLine(Resources.ERROR_NO_DIRECTION_LINE);
                        return;
                    }
                    if (!stab.createAreaText(tr))
                    {
                        return;
                    }
                    tr.Commit();
                }
                stab.WriteXdata();
            }
            finally
            {
                _isFillingData = false;
            }

            fillDataGridView();
            int nRowIndex = 0;
            setActiveRowByHandle(stab.getAreaHandle(), ref nRowIndex, false);
        }

        /// <summary>
        /// Adds manual columns to the current row's area at the points picked, until Enter.
        /// </summary>
        private void btnAddColumn_Click(object sender, EventArgs e)
        {
            clsStabilization stab = getCurrentStabilization();
            if (stab == null)
            {
                acadApp.DocumentManager.MdiActiveDocument.Editor.WriteMessage("\n" + Resources.ERROR_NO_AREA_HANDLE);
                return;
            }
            using (clsTransaction tr = new clsTransaction())
            {
                Point3d? point;
                while ((point = stab.addColumnManually(tr)) != null)
                {
                    ImportManualColumn(stab, point.Value, tr);
                }
                tr.Commit();
            }
        }

        private void btnUpdate_Click(object sender, EventArgs e)
        {
            fillDataGridView();
        }

        /// <summary>
        /// The settings are kept in the drawing only when the dialog ends with OK.
        /// </summary>
        private void btnSettings_Click(object sender, EventArgs e)
        {
            using (clsTransaction tr = new clsTransaction())
            using (frmSettings frm = new frmSettings(tr))
            {
                if (acadApp.ShowModalDialog(frm) == DialogResult.OK)
                {
                    tr.Commit();
                }
            }
        }

        private void btnReport_Click(object sender, EventArgs e)
        {
            using (frmReport frm = new frmReport())
            {
                acadApp.ShowModalDialog(frm);
            }
        }

        private void btnExport_Click(object sender, EventArgs e)
        {
            using (frmInframodelExport frm = new frmInframodelExport(acadApp.DocumentManager.MdiActiveDocument))
            {
                acadApp.ShowModalDialog(frm);
            }
        }

        private void btnImport_Click(object sender, EventArgs e)
        {
            new clsInframodelImport(acadApp.DocumentManager.MdiActiveDocument, this).Import();
        }

        /// <summary>
        /// An edited cell goes into the row's area, and the area's xdata is written again. The row
        /// then shows what the area holds, so a layer name that the drawing has not got shows the
        /// old layer again.
        /// </summary>
        private void dgAreas_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (_isFillingData) { return; }
            if (e.RowIndex < 0 || e.RowIndex >= dgAreas.Rows.Count) { return; }
            DataGridViewRow row = dgAreas.Rows[e.RowIndex];
            clsStabilization stab = row.Tag as clsStabilization;
            if (stab == null) { return; }

            object value = row.Cells[e.ColumnIndex].Value;
            _isFillingData = true;
            try
            {
                if (e.ColumnIndex == colAreaCode.Index)
                {
                    stab.AreaCode = value as string;
                }
                else if (e.ColumnIndex == colTopLayer.Index)
                {
                    stab.setTopLayerName(value as string ?? "");
                }
                else if (e.ColumnIndex == colBottomLayer.Index)
                {
                    stab.setBottomLayerName(value as string ?? "");
                }
                else if (e.ColumnIndex == colPattern.Index)
                {
                    stab.setPatternName(value as string);
                }
                else if (e.ColumnIndex == colShow3D.Index)
                {
                    stab.Show3D = value is bool && (bool)value;
                }
                else if (e.ColumnIndex == colVisible.Index)
                {
                    stab.Visibility = value is bool && (bool)value;
                }
                else
                {
                    return;
                }
                stab.WriteXdata();
                setRowValues(row, stab);
            }
            finally
            {
                _isFillingData = false;
            }
        }

        /// <summary>
        /// Check boxes and the pattern list take effect at once, not when the cell is left.
        /// </summary>
        private void dgAreas_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            if (dgAreas.IsCurrentCellDirty && !(dgAreas.CurrentCell is DataGridViewTextBoxCell))
            {
                dgAreas.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
        }

        /// <summary>
        /// A pattern without a name in the list (stencil) shows as an empty cell.
        /// </summary>
        private void dgAreas_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            e.ThrowException = false;
        }

        /// <summary>
        /// The user chose a row: its area is highlighted and the view zoomed to it.
        /// </summary>
        private void dgAreas_SelectionChanged(object sender, EventArgs e)
        {
            if (_isFillingData) { return; }
            clsStabilization stab = getCurrentStabilization();
            if (stab == null) { return; }
            _isFillingData = true;
            try
            {
                _idHilighted = stab.HilightAreaPolyline(_idHilighted);
                stab.ZoomTo(false);
            }
            finally
            {
                _isFillingData = false;
            }
        }

        #endregion
    }
}
