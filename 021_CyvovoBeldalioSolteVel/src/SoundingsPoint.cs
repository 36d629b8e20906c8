/*
 * Lets the user choose a project, the diagram scales, a point picked in the CAD drawing and a
 * search radius, then stores them in the shared Soundings.GBL settings when OK is clicked. The
 * constructor copies the stored values into fields and text boxes through SetFields, and GetFields
 * reads them back, replacing values that are too small with defaults. A temporary circle on its
 * own layer shows the search area around the picked point. It is redrawn when the point or radius
 * changes and erased on OK, Cancel and closing. OK stays disabled until a project is set and a
 * point has been picked.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using GARNOTRO.Base.Drawing;
using GARNOTRO.Base.Drawing.UI;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;

using Cyvovo.Beldalio.SolteVel.Common;
using Autodesk.AutoCAD.EditorInput;

#endregion

namespace Cyvovo.Beldalio.SolteVel
{
    public partial class SoundingsPoint : Form
    {
        /// <summary>
        /// Only passed on to the settings dialog.
        /// </summary>
        NpSOptionsDs soptDs = null;
        private List<string> projects = new List<string>();
        private string proj = string.Empty;
        /// <summary>
        /// These defaults last only until SetFields overwrites them from Soundings.GBL in the
        /// constructor.
        /// </summary>
        int scx = 100;
        int scy = 100;
        int scm = 1000;

        /// <summary>
        /// The corner values are read from Soundings.GBL and written back unchanged; nothing in
        /// this form edits them.
        /// </summary>
        double cornerX = 0.0;
        double cornerY = 0.0;
        /// <summary>
        /// A location of exactly (0,0) means no point has been picked. chkOkButton,
        /// drawSelectionCircle and the pick prompt all test for it.
        /// </summary>
        double locationX = 0.0;
        double locationY = 0.0;
        double radius = 10.0;

        InputValidator validator = null;
        #region Constructor

        /// <summary>
        /// Constructor for SoundingsPoint Form.
        /// </summary>
        /// <param name="soptDs">SolteVelParams DataSet.</param>
        /// <param name="projects">list of projects.</param>
        public SoundingsPoint(NpSOptionsDs soptDs, List<string> projects)
        {
            this.soptDs = soptDs;
            InitializeComponent();
            this.projects = projects;
            // The stored project is passed to fillCombobox2 as the value to preselect.
            this.proj = Soundings.GBL.PointDiagramsProject;

            general.fillCombobox2(this.comboBoxProjects, this.projects, this.proj);
            // Setting the index raises SelectedIndexChanged when the index changes, which sets
            // proj from the combo text. It requires the list to hold at least one item.
            this.comboBoxProjects.SelectedIndex = 0;

            // SetFields must run before chkOkButton and drawSelectionCircle, because both read the
            // location loaded from Soundings.GBL.
            InitializeValidation();
            SetFields();
            chkOkButton();
            drawSelectionCircle(false);
        }

        #endregion

        #region private methods

        #region validation methods

        /// <summary>
        /// Initialize validation.
        /// </summary>
        private void InitializeValidation()
        {
            // The map scale box is not registered because SetFields disables it.
            this.validator = new InputValidator(this);
            this.validator.AddTextBox(this.textBoxHorizontalScale, InputValidator.ValidationType.Integer, "Invalid integer value");
            this.validator.AddTextBox(this.textBoxVerticalScale, InputValidator.ValidationType.Integer, "Invalid integer value");
            this.validator.AddTextBox(this.textBoxSelectRadius, InputValidator.ValidationType.Double, "Invalid double value");
        }

        #endregion

        #region fields and button methods


        /// <summary>
        /// Set Form fields
        /// </summary>
        private void SetFields()
        {
            this.scx = Soundings.GBL.PointDiagramsScaleX;
            this.scy = Soundings.GBL.PointDiagramsScaleY;
            this.scm = Soundings.GBL.MapScale;
            this.cornerX = Soundings.GBL.PointDiagramsCornerX;
            this.cornerY = Soundings.GBL.PointDiagramsCornerY;
            this.locationX = Soundings.GBL.PointLocationX;
            this.locationY = Soundings.GBL.PointLocationY;
            this.radius = Soundings.GBL.PointDiagramsSelectRadius;
            this.textBoxMapScale.Text = this.scm.ToString();
            this.textBoxMapScale.Enabled = false;
            this.textBoxHorizontalScale.Text = this.scx.ToString();
            this.textBoxVerticalScale.Text = this.scy.ToString();
            // One decimal, matching the rounding in GetFields and textBoxSelectRadius_Validated.
            this.textBoxSelectRadius.Text = this.radius.ToString("F1");
        }


        /// <summary>
        /// Get Form fields
        /// </summary>
        private void GetFields()
        {
            this.proj = this.comboBoxProjects.Text.Trim().ToUpper();
            // Each value below its minimum is reset to a default and written back to the box. For
            // example, a horizontal scale of 5 becomes 100.
            this.scx = Int32.Parse(this.textBoxHorizontalScale.Text);
            if (this.scx < 10) { this.scx = 100; this.textBoxHorizontalScale.Text = this.scx.ToString(); }
            this.scy = Int32.Parse(this.textBoxVerticalScale.Text);
            if (this.scy < 10) { this.scy = 100; this.textBoxVerticalScale.Text = this.scy.ToString(); }
            this.scm = Int32.Parse(this.textBoxMapScale.Text);
            if (this.scm < 50) { this.scm = 1000; this.textBoxMapScale.Text = this.scm.ToString(); }
            // The radius is rounded before the check. So 0.04 rounds to 0.0 and becomes 1.0, while
            // 2.46 becomes 2.5.
            this.radius = Math.Round(Double.Parse(this.textBoxSelectRadius.Text), 1);
            if (this.radius < 0.1) { this.radius = 1.0; this.textBoxSelectRadius.Text = this.radius.ToString("F1"); }
        }


        /// <summary>
        /// Check OK Button.
        /// </summary>
        private void chkOkButton()
        {
            // Both a non-empty project and a picked (non-origin) point are needed.
            if (this.proj != string.Empty)
            {
                if (this.locationX != 0.0 || this.locationY != 0.0)
                {
                    this.buttonOK.Enabled = true;
                    return;
                }
            }
            this.buttonOK.Enabled = false;
        }

        #endregion

        #region event methods

        /// <summary>
        /// Show the SolteVel Parameters dialog in SoundingsPoint page.
        /// </summary>
        /// <param name="sender">The sender of this event.</param>
        /// <param name="e">Event parameters.</param>
        private void buttonSettings_Click(object sender, EventArgs e)
        {
            SolteVelParams frm = new SolteVelParams(this.soptDs);
            // Opens the parameters dialog on page 11. This form does not reload its own fields
            // afterwards.
            frm.DefaultPage(11);
            frm.ShowDialog();
        }

        /// <summary>
        /// Point location.
        /// </summary>
        /// <param name="sender">The sender of this event.</param>
        /// <param name="e">Event parameters.</param>
        private void buttonPointLocation_Click(object sender, EventArgs e)
        {
            // Refreshes proj and radius from the controls so the circle drawn after the pick uses
            // the current radius.
            this.GetFields();
            string prompt = "\nOsoita kairauspiste kartalta: ";
            PromptPointOptions opts = new PromptPointOptions(prompt);
            opts.BasePoint = new Point3d(this.locationX, this.locationY, 0.0);
            opts.UseBasePoint = true;
            // The base point, which gives the rubber-band line, is turned off when no point exists
            // yet. Otherwise the previous point is added to the prompt with three decimals, e.g. "
            // (1234.500,678.000):".
            if (this.locationX == 0.0 && this.locationY == 0.0)
            {
                opts.UseBasePoint = false;
                prompt += ": ";
            }
            else
            {
                opts.UseBasePoint = true;
                prompt += " (" + this.locationX.ToString("F3", Soundings.NfiAcad) + ","
                    + this.locationY.ToString("F3", Soundings.NfiAcad) + "):";
            }
            opts.Message = prompt;
            // Pressing Enter then returns PromptStatus.None instead of a point. The check below
            // treats it like a cancel, so the old location and circle remain.
            opts.AllowNone = true;
            PromptPointResult res = Soundings.SCad.GetPoint(opts);
            if (res.Status != PromptStatus.OK) return;
            Point3d p = res.Value;
            // Z is dropped; only plan coordinates are kept.
            this.locationX = p.X; this.locationY = p.Y;
            drawSelectionCircle(false);
            chkOkButton();
        }

        /// <summary>
        /// Every call first clears the whole layer, so at most one circle drawn by this method
        /// exists. The circle is two arcs of the radius, joined into one polyarc, that meet at the
        /// ends of a horizontal diameter. For a point (100,200) with radius 10, those ends are
        /// (90,200) and (110,200).
        /// </summary>
        private void drawSelectionCircle(bool onlyerase)
        {
            string layer = "TMPPOINTCIRCLE";
            Soundings.SCad.aci.Utility.EraseFromLayer(layer);
            if (onlyerase) {
                Soundings.SCad.aci.Utility.Redraw();
                return;
            }
            // No circle is drawn while no point has been picked.
            if (this.locationX == 0.0 && this.locationY == 0.0) return;
            RenderSettings rs = new RenderSettings();
            rs.Layer = layer;
            VidLibNet.Point3d sp = new VidLibNet.Point3d(locationX - radius, locationY, 0.0);
            VidLibNet.Point3d mp = new VidLibNet.Point3d(locationX + radius, locationY, 0.0);
            VidLibNet.Arc arc1 = new VidLibNet.Arc(this.radius, new VidLibNet.Line(sp, mp));
            VidLibNet.Arc arc2 = new VidLibNet.Arc(this.radius, new VidLibNet.Line(mp, sp));
            VidLibNet.PolyArc pa = new VidLibNet.PolyArc(arc1);
            pa.Merge(arc2, true);
            
            Soundings.SCad.aci.Renderer.Draw(pa, rs);
            Soundings.SCad.aci.Utility.Redraw();
        }

        /// <summary>
        /// OK.
        /// </summary>
        /// <param name="sender">The sender of this event.</param>
        /// <param name="e">Event parameters.</param>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            // Erases the circle before the values are saved. The button's DialogResult then closes
            // the form.
            drawSelectionCircle(true);
            GetFields();
            // Writes all values back to Soundings.GBL so the next dialog starts from them.
            Soundings.GBL.PointDiagramsProject = this.proj;
            Soundings.GBL.MapScale = this.scm;
            Soundings.GBL.PointDiagramsScaleX = this.scx;
            Soundings.GBL.PointDiagramsScaleY = this.scy;
            Soundings.GBL.PointDiagramsCornerX = this.cornerX;
            Soundings.GBL.PointDiagramsCornerY = this.cornerY;
            Soundings.GBL.PointLocationX = this.locationX;
            Soundings.GBL.PointLocationY = this.locationY;
            Soundings.GBL.PointDiagramsSelectRadius = this.radius;
        }

        /// <summary>
        /// Project is changed, check ok button
        /// </summary>
        /// <param name="sender">The sender of this event.</param>
        /// <param name="e">Event parameters.</param>
        private void comboBoxProjects_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.proj = this.comboBoxProjects.Text.Trim().ToUpper();
            chkOkButton();
        }

        private void comboBoxProjects_Validated(object sender, EventArgs e)
        {
            this.proj = this.comboBoxProjects.Text.Trim().ToUpper();
            // Text typed that matches no list item is replaced by its trimmed uppercase form.
            if (this.comboBoxProjects.SelectedIndex == -1)
            {
                this.comboBoxProjects.Text = this.proj;
            }
            chkOkButton();
        }
        /// <summary>
        /// Cancel.
        /// </summary>
        /// <param name="sender">The sender of this event.</param>
        /// <param name="e">Event parameters.</param>
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // FormClosing also erases the circle, so closing the window by other means removes it
            // as well.
            drawSelectionCircle(true);
        }

        private void SoundingsPoint_FormClosing(object sender, FormClosingEventArgs e)
        {
            drawSelectionCircle(true);
        }
        #endregion

        #endregion

        private void textBoxSelectRadius_Validated(object sender, EventArgs e)
        {
            // Uses the same rounding and minimum as GetFields, then redraws the circle so it
            // follows the new radius.
            this.radius = Math.Round(Double.Parse(this.textBoxSelectRadius.Text), 1);
            if (this.radius < 0.1) { this.radius = 1.0; this.textBoxSelectRadius.Text = this.radius.ToString("F1"); }
            drawSelectionCircle(false);
        }

        private void comboBoxProjects_TextChanged(object sender, EventArgs e)
        {
            // Closes the drop-down list while the user types.
            this.comboBoxProjects.DroppedDown = false;
        }

        private void buttonSelectScale_Click(object sender, EventArgs e)
        {
            // A scale of zero or less in the result leaves that text box unchanged.
            Cyvovo.Beldalio.SolteVel.Common.DiagramScales res = general.SelectDiagramScales(this);
            if (res.X > 0) this.textBoxHorizontalScale.Text = res.X.ToString();
            if (res.Y > 0) this.textBoxVerticalScale.Text = res.Y.ToString();
        }
    }
}
