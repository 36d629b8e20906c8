/*
 * Runs a fixed-size WinForms dialog that collects the settings for a diagram along a polyline
 * picked or drawn in AutoCAD: project, map and diagram scales, side distances, elevation limits
 * and a section id. SetFields loads the stored values from Soundings.GBL into the fields and text
 * boxes, GetFields parses the boxes back into the fields and corrects out-of-range values, and
 * buttonOK_Click writes the fields back to Soundings.GBL and soptDs. Picking or drawing a polyline
 * stores it in parc and marks its two ends with blocks on the temporary layer TMPPLSECTION, which
 * OK erases. chkOkButton must run after parc or proj changes, since it alone decides whether OK
 * and the side-distance button are enabled.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using VidLibNet;
using GARNOTRO.Base.Drawing;
using Cyvovo.Beldalio.SolteVel.Common;
using GARNOTRO.Base.Drawing.UI;
using Autodesk.AutoCAD.EditorInput;


namespace Cyvovo.Beldalio.SolteVel
{
    public class PlineDiagrams : System.Windows.Forms.Form
    {
        private NpSOptionsDs soptDs;
        private System.ComponentModel.IContainer components = null;
        private ComboBox comboBoxProjects;
        private Label labelPlineDiagramsProject;
        private Button buttonSettings;
        private GroupBox groupPlineArea;
        private TextBox textBoxPlineDiagramsLeft;
        private Button buttonPlineSelection;
        private Button buttonPlineDiagramsLeft;
        private TextBox textBoxPlineDiagramsRight;
        private Label labelRightSide;
        private Label labelLeftSide;
        private Label labelSideDistances;
        private GroupBox groupBoxScalePlaceElevations;
        private TextBox textBoxUpperElevation;
        private Label labelUpperElevation;
        private Label labelLowerElevation;
        private TextBox textBoxLowerElevation;
        private CheckBox checkBoxDefaultElevations;
        private Button buttonCancel;
        private Button buttonOK;
        private GroupBox groupBoxScales;
        private Label labelVertical;
        private Label labelHorizontal;
        private Label labelV1;
        private Label labelH1;
        private TextBox textBoxVerticalScale;
        private TextBox textBoxHorizontalScale;
        private Label labelM1;
        private TextBox textBoxMapScale;
        private Label labelMapScale;
        private CheckBox checkBoxTerrainModelInterpolation;
        /// <summary>
        /// Project names shown in the combo; the constructor replaces this list with the caller's
        /// list.
        /// </summary>
        private List<string> projects = new List<string>();
        private string proj = string.Empty;
        /// <summary>
        /// Scales here are denominators, so 100 means 1:100; these defaults are overwritten by
        /// SetFields.
        /// </summary>
        private int scx = 100;
        private int scy = 100;
        private int scm = 1000;
        private double left = 0.0;
        private double right = 0.0;
        private double upper = 20.0;
        private double lower = 0.0;
        private bool defelevations = true;
        private bool interpolation;
        /// <summary>
        /// Set only while SetFields fills the boxes, so the elevation TextChanged handlers do not
        /// uncheck the default-elevations box.
        /// </summary>
        private bool disableUiEvents = false;
        private string id = string.Empty;
        private TextBox textBoxPlineId;
        private Label labelPlineId;
        private Button buttonPlineDraw;
        private Label label2;
        private Button buttonSelectScale;
        private InputValidator validator;
        /// <summary>
        /// The current polyline; its Length must exceed 1.0 before OK or side-distance picking is
        /// enabled.
        /// </summary>
        private PolyArc parc = new PolyArc();

        //      Constructor

        public PlineDiagrams(NpSOptionsDs soptDs, List<string> projects)
        {
            // InitializeComponent must run before the combo is filled and the fields are set,
            // because those steps use the controls it creates.
            this.soptDs = soptDs;
            InitializeComponent();
            this.projects = projects;
            proj = Soundings.GBL.PlineDiagramsProject;
            general.fillCombobox2(comboBoxProjects, this.projects, proj);
            // Setting SelectedIndex raises SelectedIndexChanged when the index changes, and that
            // handler replaces proj with the uppercased combo text.
            comboBoxProjects.SelectedIndex = 0;
            // chkOkButton follows SetFields because it reads parc, which SetFields loads from
            // Soundings.GBL.
            SetFields();
            chkOkButton();
            InitializeValidation();
        }

        /// <summary>
        /// Registers seven text boxes with the validator: the three scales as integers, and the two
        /// elevations and two side distances as doubles.
        /// </summary>
        private void InitializeValidation()
        {
            validator = new InputValidator(this);

            validator.AddTextBox(
                textBoxMapScale,
                InputValidator.ValidationType.Integer,
                "Invalid integer value");

            validator.AddTextBox(
                textBoxHorizontalScale,
                InputValidator.ValidationType.Integer,
                "Invalid integer value");

            validator.AddTextBox(
                textBoxVerticalScale,
                InputValidator.ValidationType.Integer,
                "Invalid integer value");

            validator.AddTextBox(
                textBoxLowerElevation,
                InputValidator.ValidationType.Double,
                "Invalid double value");

            validator.AddTextBox(
                textBoxUpperElevation,
                InputValidator.ValidationType.Double,
                "Invalid double value");

            validator.AddTextBox(
                textBoxPlineDiagramsLeft,
                InputValidator.ValidationType.Double,
                "Invalid double value");

            validator.AddTextBox(
                textBoxPlineDiagramsRight,
                InputValidator.ValidationType.Double,
                "Invalid double value");
        }

        private void SetFields()
        {
            // Raised for the whole load, because writing the elevation boxes below would otherwise
            // fire their TextChanged handlers and clear the default-elevations check.
            disableUiEvents = true;
            left = Soundings.GBL.PlineDiagramsLeft;
            right = Soundings.GBL.PlineDiagramsRight;
            scx = Soundings.GBL.PlineDiagramsScaleX;
            scy = Soundings.GBL.PlineDiagramsScaleY;
            scm = Soundings.GBL.MapScale;
            lower = Soundings.GBL.PlineDiagramsLowerElevation;
            upper = Soundings.GBL.PlineDiagramsUpperElevation;
            id = Soundings.GBL.PlineDiagramsID;
            interpolation = Soundings.soptDs.AddedCommon[0].TerrainModelInterpolation;
            defelevations = Soundings.GBL.PlineDiagramsDefaultElevations;
            // Side distances show two decimals and elevations three, matching the rounding
            // GetFields applies; for example 3.456 shows as "3.46".
            textBoxPlineDiagramsLeft.Text = left.ToString("F2");
            textBoxPlineDiagramsRight.Text = right.ToString("F2");
            textBoxMapScale.Text = scm.ToString();
            textBoxHorizontalScale.Text = scx.ToString();
            textBoxVerticalScale.Text = scy.ToString();
            textBoxVerticalScale.Enabled = true;
            textBoxPlineId.Text = id;
            parc = Soundings.GBL.PlineDiagramsParc;
            textBoxLowerElevation.Text = lower.ToString("F3");
            textBoxUpperElevation.Text = upper.ToString("F3");
            checkBoxDefaultElevations.Checked = defelevations;
            checkBoxTerrainModelInterpolation.Checked = interpolation;
            disableUiEvents = false;
        }

        /// <summary>
        /// Parses every box with Parse, so the text must be a valid number when this runs. Scales
        /// below their minimum are reset to a default and written back to the box: a horizontal
        /// scale of 5 becomes 100, and a map scale of 20 becomes 1000.
        /// </summary>
        private void GetFields()
        {
            proj = comboBoxProjects.Text.Trim().ToUpper();
            left = Math.Round(Double.Parse(textBoxPlineDiagramsLeft.Text), 2);
            right = Math.Round(Double.Parse(textBoxPlineDiagramsRight.Text), 2);
            scx = Int32.Parse(textBoxHorizontalScale.Text);
            id = textBoxPlineId.Text.Trim();
            if (scx < 10)
            {
                scx = 100;
                textBoxHorizontalScale.Text = scx.ToString();
            }
            scy = Int32.Parse(textBoxVerticalScale.Text);
            if (scy < 10)
            {
                scy = 100;
                textBoxVerticalScale.Text = scy.ToString();
            }
            scm = Int32.Parse(textBoxMapScale.Text);
            if (scm < 50)
            {
                scm = 1000;
                textBoxMapScale.Text = scm.ToString();
            }
            lower = Math.Round(Double.Parse(textBoxLowerElevation.Text), 3);
            upper = Math.Round(Double.Parse(textBoxUpperElevation.Text), 3);
            defelevations = checkBoxDefaultElevations.Checked;
            // Manual limits are only corrected when automatic elevations are off. Lower 12 and
            // upper 8 are swapped to 8 and 12. With lower 10 and upper 10.4 the span is under 1.0,
            // so upper becomes 15.
            if (!defelevations)
            {
                if (lower > upper)
                {
                    double tmp = lower;
                    lower = upper;
                    upper = tmp;
                }
                if ((upper - lower) < 1.0) upper = lower + 5.0;
            }
            interpolation = checkBoxTerrainModelInterpolation.Checked;
        }

        private void chkOkButton()
        {
            bool plineok = false;
            // A polyline no longer than 1.0 counts as missing, which disables side-distance
            // picking as well as OK.
            if (parc.Length > 1.0) plineok = true;
            buttonPlineDiagramsLeft.Enabled = plineok;
            if ((proj != string.Empty) && (parc.Length > 1.0)) 
                buttonOK.Enabled = true;
            else buttonOK.Enabled = false;
        }

        private void buttonPlineSelection_Click(object sender, EventArgs e)
        {
            // GetFields runs first so that id holds the current box text before drawPlineId labels
            // the new polyline.
            GetFields();
            RenderSettings rs = new RenderSettings();
            Point3d p;
            PolyArc pline;
            // WindowHideHelper hides the dialog only while the user picks in the drawing.
            using (new WindowHideHelper(this))
            {
                pline = Soundings.SCad.GetPolyArc("\nOsoita murtoviiva kuvasta: ", out p);
            }
            if (pline != null)
            {
                Arc arc = pline.NearestArc(p);
                // Reverses the polyline when the picked point lies in its far half, so the end
                // nearest the pick becomes the start. For example, with a length of 100 and a pick
                // at 70 along it, the polyline is reversed.
                if(arc.DistanceOnPolyArc > (pline.GeomLength / 2.0)) pline.Reverse();
                parc = pline;
                drawPlineId();
            }
            chkOkButton();
        }

        /// <summary>
        /// Clears the temporary layer, then inserts a start block and an end block, each rotated to
        /// the tangent direction at its end and tagged with id in the NIMI attribute. Block scale
        /// is the stored map scale divided by 1000, so 2000 gives 2.0. That value is read from
        /// Soundings.GBL, not from the text box. Callers invoke this only after parc holds at least
        /// one vertex.
        /// </summary>
        private void drawPlineId()
        {
            RenderSettings rs = new RenderSettings();
            rs.Layer = "TMPPLSECTION";
            Soundings.SCad.aci.Utility.EraseFromLayer(rs.Layer);
            int np = parc.Count;
            Point3d ps = parc.get_VertexAt(0);
            Point3d pe = parc.get_VertexAt(np - 1);
            Point3d psv = parc.GetTangentVectorAtDist(0.0);
            double rots = Math.Atan2(psv.Y, psv.X);
            Point3d pev = parc.GetTangentVectorAtDist(parc.GeomLength);
            double rote = Math.Atan2(pev.Y, pev.X);
            string file = System.IO.Path.Combine(Globals.SymbolPath, "1791PL." + Soundings.GBL.SymbolExtension);
            double ms = Soundings.GBL.MapScale / 1000.0;
            Attributes atts = new Attributes();
            atts.Add("NIMI", id);
            Soundings.SCad.aci.Utility.InsertBlock(ps, file, ms, ms, rots, rs.Layer, atts);
            file = System.IO.Path.Combine(Globals.SymbolPath, "1792PL." + Soundings.GBL.SymbolExtension);
            Soundings.SCad.aci.Utility.InsertBlock(pe, file, ms, ms, rote, rs.Layer, atts);
            Soundings.SCad.aci.Utility.Redraw();
        }

        private void buttonSettings_Click(object sender, EventArgs e)
        {
            SolteVelParams sp = new SolteVelParams(soptDs);
            // Opens the parameters dialog modally on page 11.
            sp.DefaultPage(11);
            sp.ShowDialog();
        }
        private void comboBoxProjects_SelectedIndexChanged(object sender, EventArgs e)
        {
            proj = comboBoxProjects.Text.Trim().ToUpper();
            // When the typed text matches no list item, the box is rewritten in uppercase so it
            // shows the same value as proj.
            if (comboBoxProjects.SelectedIndex == -1) comboBoxProjects.Text = proj;
            chkOkButton();
        }

        private void buttonPlineDiagramsLeft_Click(object sender, EventArgs e)
        {
            using (new WindowHideHelper(this))
            {
                SideDistances();
            }
            // The boxes are refreshed from left and right, which keep their old values if
            // SideDistances returned early.
            textBoxPlineDiagramsLeft.Text = left.ToString("F2");
            textBoxPlineDiagramsRight.Text = right.ToString("F2");
        }

        /// <summary>
        /// Measures both side distances against a baseline through the point that
        /// parc.Interpolate(0.5, ...) returns, with the baseline running along the tangent there.
        /// Geodetic.AbLength gives the pick's offset y from that baseline; left takes y and right
        /// takes -y, so the two sides are measured with opposite signs.
        /// </summary>
        private void SideDistances()
        {
            GetFields();
            UInt32 seg = 0;
            double rat = 0.0;
            Point3d op = parc.Interpolate(0.5, ref seg, ref rat);
            string title = "\nOsoita vasen sivuetäisyys <" + left.ToString("F2", Soundings.NfiAcad) + "[m]>: ";
            double newleft = left;
            double newright = right;
            Point3d lvec = parc.GetTangentVectorAtDist(0.5);
            double rot = Math.Atan2(lvec.Y, lvec.X);
            Line bline = new Line(op, rot, 10.0, 0.0);
            double x = 0.0;
            double y = 0.0;

            PromptPointOptions p1 = new PromptPointOptions(title);
            p1.BasePoint = new Autodesk.AutoCAD.Geometry.Point3d(op.X, op.Y, op.Z);
            p1.UseBasePoint = true;
            // AllowNone lets Enter keep the current value: a None status leaves newleft or
            // newright unchanged.
            p1.AllowNone = true;
            PromptPointResult l = Soundings.SCad.GetPoint(p1);
            if (l.Status == PromptStatus.OK)
            {
                Geodetic.AbLength(bline.X1, bline.Y1, bline.X2, bline.Y2, l.Value.X, l.Value.Y, ref x, ref y);
                newleft = y;
            }
            else if (l.Status != PromptStatus.None)
            {
                // Any other non-OK status, such as a cancel, returns at once, so neither side
                // changes even if the left side was already picked.
                return;
            }
            title = "\nOsoita oikea sivuetäisyys <" + right.ToString("F2", Soundings.NfiAcad) + "[m]>: ";
            p1.Message = title;
            l = Soundings.SCad.GetPoint(p1);
            if (l.Status == PromptStatus.OK)
            {
                Geodetic.AbLength(bline.X1, bline.Y1, bline.X2, bline.Y2, l.Value.X, l.Value.Y, ref x, ref y);
                newright = -y;
            }
            else if (l.Status != PromptStatus.None)
            {
                return;
            }
            // Both values are committed together, only after both prompts finish with OK or None.
            left = newleft;
            right = newright;
        }

        private void buttonOK_Click(object sender, System.EventArgs e)
        {
            // GetFields runs before the copy so that any clamped or swapped values are the ones
            // stored; the designer's DialogResult.OK then closes the dialog.
            GetFields();
            Soundings.GBL.PlineDiagramsProject = proj;
            Soundings.GBL.PlineDiagramsLeft = left;
            Soundings.GBL.PlineDiagramsRight = right;
            Soundings.GBL.MapScale = scm;
            Soundings.GBL.PlineDiagramsScaleX = scx;
            Soundings.GBL.PlineDiagramsScaleY = scy;
            Soundings.GBL.PlineDiagramsLowerElevation = lower;
            Soundings.GBL.PlineDiagramsUpperElevation = upper;
            Soundings.GBL.PlineDiagramsDefaultElevations = defelevations;
            Soundings.GBL.PlineDiagramsParc = parc;
			Soundings.soptDs.AddedCommon[0].TerrainModelInterpolation = interpolation;
            Soundings.GBL.PlineDiagramsID = id;
            // The temporary end markers are removed once the settings are accepted.
            Soundings.SCad.aci.Utility.EraseFromLayer("TMPPLSECTION");
        }

        /// <summary>
        /// Repeats the SelectedIndexChanged logic, so a project name typed without choosing a list
        /// item is still picked up when focus leaves the combo.
        /// </summary>
        private void comboBoxProjects_Validated(object sender, EventArgs e)
        {
            proj = comboBoxProjects.Text.Trim().ToUpper();
            if (comboBoxProjects.SelectedIndex == -1) comboBoxProjects.Text = proj;
            chkOkButton();
        }

        private void buttonPlineDraw_Click(object sender, EventArgs e)
        {
            ObjectId ID = null;
            RenderSettings rs = new RenderSettings();
            // The form is hidden by hand here instead of with WindowHideHelper, and Visible is
            // restored after the loop.
            Visible = false;

            PolyArc pline = new PolyArc();
            PromptPointOptions p1 = new PromptPointOptions("Osoita murtoviivan pisteet");
            p1.BasePoint = new Autodesk.AutoCAD.Geometry.Point3d();
            p1.UseBasePoint = true;
            p1.AllowNone = true;
            PromptPointResult l = Soundings.SCad.GetPoint(p1);
            // The message is cleared after the first prompt, so later point prompts show no text.
            p1.Message = "";

            VidLibNet.Point3d ptf = null, ptfp = null;
            List<ObjectId> ids = new List<ObjectId>();
            // Collects points until the prompt returns something other than OK, such as Enter,
            // which returns None because AllowNone is set. Each point after the first draws a
            // temporary segment from the previous point, and the next prompt uses the last point
            // as its base.
            while (l.Status == PromptStatus.OK)
            {
                ptfp = ptf;
                ptf = new VidLibNet.Point3d(l.Value.X, l.Value.Y, l.Value.Z);
                pline.Append(ptf);
                if ((ptf != null) && (ptfp != null)) ids.Add(Soundings.SCad.aci.Renderer.Draw(new VidLibNet.Line(ptfp, ptf), rs));
                p1.BasePoint = l.Value;
                l = Soundings.SCad.GetPoint(p1);
            }
            // The temporary segments are erased, and the whole polyline is drawn only if it has at
            // least two points.
            foreach (ObjectId id in ids) Soundings.SCad.aci.Utility.EraseEntity(id);
            if (pline.Count > 1) ID = Soundings.SCad.aci.Renderer.Draw(pline, rs);

            Visible = true;
            // ID stays null when fewer than two points were given, so parc and the markers are
            // then left unchanged.
            if (ID != null)
            {
                GetFields();
                parc = pline;
                drawPlineId();
                chkOkButton();
            }
        }

        private void comboBoxProjects_TextChanged(object sender, EventArgs e)
        {
            // Closes the drop-down list while the user types into the combo.
            comboBoxProjects.DroppedDown = false;
        }

        private void textBoxUpperElevation_TextChanged(object sender, EventArgs e)
        {
            // A manual edit of either elevation switches off automatic elevations, so GetFields
            // will use and correct the typed limits.
            if (!disableUiEvents) checkBoxDefaultElevations.Checked = false;
        }

        private void textBoxLowerElevation_TextChanged(object sender, EventArgs e)
        {
            if (!disableUiEvents) checkBoxDefaultElevations.Checked = false;
        }

        private void buttonSelectScale_Click(object sender, EventArgs e)
        {
            DiagramScales ds = general.SelectDiagramScales(this);
            // A non-positive X or Y leaves its box unchanged, so only the values the selector
            // returns are applied.
            if (ds.X > 0) textBoxHorizontalScale.Text = ds.X.ToString();
            if (ds.Y > 0) textBoxVerticalScale.Text = ds.Y.ToString();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls and wires their events. OK and Cancel carry DialogResult values that
        /// close the modal dialog, and equal minimum and maximum sizes keep the window at a fixed
        /// size.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PlineDiagrams));
            this.comboBoxProjects = new System.Windows.Forms.ComboBox();
            this.labelPlineDiagramsProject = new System.Windows.Forms.Label();
            this.buttonSettings = new System.Windows.Forms.Button();
            this.groupPlineArea = new System.Windows.Forms.GroupBox();
            this.textBoxPlineId = new System.Windows.Forms.TextBox();
            this.labelPlineId = new System.Windows.Forms.Label();
            this.buttonPlineDraw = new System.Windows.Forms.Button();
            this.buttonPlineSelection = new System.Windows.Forms.Button();
            this.buttonPlineDiagramsLeft = new System.Windows.Forms.Button();
            this.textBoxPlineDiagramsRight = new System.Windows.Forms.TextBox();
            this.labelRightSide = new System.Windows.Forms.Label();
            this.labelLeftSide = new System.Windows.Forms.Label();
            this.labelSideDistances = new System.Windows.Forms.Label();
            this.textBoxPlineDiagramsLeft = new System.Windows.Forms.TextBox();
            this.groupBoxScalePlaceElevations = new System.Windows.Forms.GroupBox();
            this.label2 = new System.Windows.Forms.Label();
            this.textBoxUpperElevation = new System.Windows.Forms.TextBox();
            this.labelUpperElevation = new System.Windows.Forms.Label();
            this.labelLowerElevation = new System.Windows.Forms.Label();
            this.textBoxLowerElevation = new System.Windows.Forms.TextBox();
            this.checkBoxDefaultElevations = new System.Windows.Forms.CheckBox();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.groupBoxScales = new System.Windows.Forms.GroupBox();
            this.buttonSelectScale = new System.Windows.Forms.Button();
            this.labelM1 = new System.Windows.Forms.Label();
            this.textBoxMapScale = new System.Windows.Forms.TextBox();
            this.labelMapScale = new System.Windows.Forms.Label();
            this.labelV1 = new System.Windows.Forms.Label();
            this.labelH1 = new System.Windows.Forms.Label();
            this.textBoxVerticalScale = new System.Windows.Forms.TextBox();
            this.textBoxHorizontalScale = new System.Windows.Forms.TextBox();
            this.labelVertical = new System.Windows.Forms.Label();
            this.labelHorizontal = new System.Windows.Forms.Label();
            this.checkBoxTerrainModelInterpolation = new System.Windows.Forms.CheckBox();
            this.groupPlineArea.SuspendLayout();
            this.groupBoxScalePlaceElevations.SuspendLayout();
            this.groupBoxScales.SuspendLayout();
            this.SuspendLayout();
            // 
            // comboBoxProjects
            // 
            this.comboBoxProjects.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            this.comboBoxProjects.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
            this.comboBoxProjects.FormattingEnabled = true;
            this.comboBoxProjects.Location = new System.Drawing.Point(55, 12);
            this.comboBoxProjects.Name = "comboBoxProjects";
            this.comboBoxProjects.Size = new System.Drawing.Size(128, 21);
            this.comboBoxProjects.TabIndex = 0;
            this.comboBoxProjects.SelectedIndexChanged += new System.EventHandler(this.comboBoxProjects_SelectedIndexChanged);
            this.comboBoxProjects.TextChanged += new System.EventHandler(this.comboBoxProjects_TextChanged);
            this.comboBoxProjects.Validated += new System.EventHandler(this.comboBoxProjects_Validated);
            // 
            // labelPlineDiagramsProject
            // 
            this.labelPlineDiagramsProject.AutoSize = true;
            this.labelPlineDiagramsProject.Location = new System.Drawing.Point(9, 13);
            this.labelPlineDiagramsProject.Name = "labelPlineDiagramsProject";
            this.labelPlineDiagramsProject.Size = new System.Drawing.Size(45, 13);
            this.labelPlineDiagramsProject.TabIndex = 15;
            this.labelPlineDiagramsProject.Text = "Projekti:";
            this.labelPlineDiagramsProject.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // buttonSettings
            // 
            this.buttonSettings.Location = new System.Drawing.Point(309, 11);
            this.buttonSettings.Name = "buttonSettings";
            this.buttonSettings.Size = new System.Drawing.Size(76, 23);
            this.buttonSettings.TabIndex = 7;
            this.buttonSettings.Text = "Asetukset..";
            this.buttonSettings.UseVisualStyleBackColor = true;
            this.buttonSettings.Click += new System.EventHandler(this.buttonSettings_Click);
            // 
            // groupPlineArea
            // 
            this.groupPlineArea.Controls.Add(this.textBoxPlineId);
            this.groupPlineArea.Controls.Add(this.labelPlineId);
            this.groupPlineArea.Controls.Add(this.buttonPlineDraw);
            this.groupPlineArea.Controls.Add(this.buttonPlineSelection);
            this.groupPlineArea.Controls.Add(this.buttonPlineDiagramsLeft);
            this.groupPlineArea.Controls.Add(this.textBoxPlineDiagramsRight);
            this.groupPlineArea.Controls.Add(this.labelRightSide);
            this.groupPlineArea.Controls.Add(this.labelLeftSide);
            this.groupPlineArea.Controls.Add(this.labelSideDistances);
            this.groupPlineArea.Controls.Add(this.textBoxPlineDiagramsLeft);
            this.groupPlineArea.Location = new System.Drawing.Point(195, 39);
            this.groupPlineArea.Name = "groupPlineArea";
            this.groupPlineArea.Size = new System.Drawing.Size(189, 166);
            this.groupPlineArea.TabIndex = 3;
            this.groupPlineArea.TabStop = false;
            this.groupPlineArea.Text = "Hakuehdot";
            // 
            // textBoxPlineId
            // 
            this.textBoxPlineId.Location = new System.Drawing.Point(110, 19);
            this.textBoxPlineId.Name = "textBoxPlineId";
            this.textBoxPlineId.Size = new System.Drawing.Size(66, 20);
            this.textBoxPlineId.TabIndex = 0;
            // 
            // labelPlineId
            // 
            this.labelPlineId.AutoSize = true;
            this.labelPlineId.Location = new System.Drawing.Point(10, 20);
            this.labelPlineId.Name = "labelPlineId";
            this.labelPlineId.Size = new System.Drawing.Size(85, 13);
            this.labelPlineId.TabIndex = 32;
            this.labelPlineId.Text = "Leikkaustunnus:";
            // 
            // buttonPlineDraw
            // 
            this.buttonPlineDraw.Location = new System.Drawing.Point(109, 43);
            this.buttonPlineDraw.Name = "buttonPlineDraw";
            this.buttonPlineDraw.Size = new System.Drawing.Size(66, 23);
            this.buttonPlineDraw.TabIndex = 2;
            this.buttonPlineDraw.Text = "Piirrä<";
            this.buttonPlineDraw.UseVisualStyleBackColor = true;
            this.buttonPlineDraw.Click += new System.EventHandler(this.buttonPlineDraw_Click);
            // 
            // buttonPlineSelection
            // 
            this.buttonPlineSelection.Location = new System.Drawing.Point(10, 43);
            this.buttonPlineSelection.Name = "buttonPlineSelection";
            this.buttonPlineSelection.Size = new System.Drawing.Size(66, 23);
            this.buttonPlineSelection.TabIndex = 1;
            this.buttonPlineSelection.Text = "Valitse <";
            this.buttonPlineSelection.UseVisualStyleBackColor = true;
            this.buttonPlineSelection.Click += new System.EventHandler(this.buttonPlineSelection_Click);
            // 
            // buttonPlineDiagramsLeft
            // 
            this.buttonPlineDiagramsLeft.Location = new System.Drawing.Point(108, 80);
            this.buttonPlineDiagramsLeft.Name = "buttonPlineDiagramsLeft";
            this.buttonPlineDiagramsLeft.Size = new System.Drawing.Size(66, 23);
            this.buttonPlineDiagramsLeft.TabIndex = 3;
            this.buttonPlineDiagramsLeft.Text = "Osoita <";
            this.buttonPlineDiagramsLeft.UseVisualStyleBackColor = true;
            this.buttonPlineDiagramsLeft.Click += new System.EventHandler(this.buttonPlineDiagramsLeft_Click);
            // 
            // textBoxPlineDiagramsRight
            // 
            this.textBoxPlineDiagramsRight.Location = new System.Drawing.Point(109, 132);
            this.textBoxPlineDiagramsRight.Name = "textBoxPlineDiagramsRight";
            this.textBoxPlineDiagramsRight.Size = new System.Drawing.Size(66, 20);
            this.textBoxPlineDiagramsRight.TabIndex = 5;
            // 
            // labelRightSide
            // 
            this.labelRightSide.AutoSize = true;
            this.labelRightSide.Location = new System.Drawing.Point(22, 133);
            this.labelRightSide.Name = "labelRightSide";
            this.labelRightSide.Size = new System.Drawing.Size(55, 13);
            this.labelRightSide.TabIndex = 26;
            this.labelRightSide.Text = "Oikea [m]:";
            this.labelRightSide.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelLeftSide
            // 
            this.labelLeftSide.AutoSize = true;
            this.labelLeftSide.Location = new System.Drawing.Point(22, 108);
            this.labelLeftSide.Name = "labelLeftSide";
            this.labelLeftSide.Size = new System.Drawing.Size(57, 13);
            this.labelLeftSide.TabIndex = 25;
            this.labelLeftSide.Text = "Vasen [m]:";
            this.labelLeftSide.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelSideDistances
            // 
            this.labelSideDistances.AutoSize = true;
            this.labelSideDistances.Location = new System.Drawing.Point(10, 85);
            this.labelSideDistances.Name = "labelSideDistances";
            this.labelSideDistances.Size = new System.Drawing.Size(75, 13);
            this.labelSideDistances.TabIndex = 25;
            this.labelSideDistances.Text = "Sivuetäisyydet";
            // 
            // textBoxPlineDiagramsLeft
            // 
            this.textBoxPlineDiagramsLeft.Location = new System.Drawing.Point(109, 107);
            this.textBoxPlineDiagramsLeft.Name = "textBoxPlineDiagramsLeft";
            this.textBoxPlineDiagramsLeft.Size = new System.Drawing.Size(66, 20);
            this.textBoxPlineDiagramsLeft.TabIndex = 4;
            // 
            // groupBoxScalePlaceElevations
            // 
            this.groupBoxScalePlaceElevations.Controls.Add(this.label2);
            this.groupBoxScalePlaceElevations.Controls.Add(this.textBoxUpperElevation);
            this.groupBoxScalePlaceElevations.Controls.Add(this.labelUpperElevation);
            this.groupBoxScalePlaceElevations.Controls.Add(this.labelLowerElevation);
            this.groupBoxScalePlaceElevations.Controls.Add(this.textBoxLowerElevation);
            this.groupBoxScalePlaceElevations.Controls.Add(this.checkBoxDefaultElevations);
            this.groupBoxScalePlaceElevations.Location = new System.Drawing.Point(12, 178);
            this.groupBoxScalePlaceElevations.Name = "groupBoxScalePlaceElevations";
            this.groupBoxScalePlaceElevations.Size = new System.Drawing.Size(172, 133);
            this.groupBoxScalePlaceElevations.TabIndex = 2;
            this.groupBoxScalePlaceElevations.TabStop = false;
            this.groupBoxScalePlaceElevations.Text = "Asteikon  korkeustasot";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(10, 50);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(83, 13);
            this.label2.TabIndex = 38;
            this.label2.Text = "Korkeuslukemat";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // textBoxUpperElevation
            // 
            this.textBoxUpperElevation.Location = new System.Drawing.Point(101, 74);
            this.textBoxUpperElevation.Name = "textBoxUpperElevation";
            this.textBoxUpperElevation.Size = new System.Drawing.Size(60, 20);
            this.textBoxUpperElevation.TabIndex = 1;
            this.textBoxUpperElevation.TextChanged += new System.EventHandler(this.textBoxUpperElevation_TextChanged);
            // 
            // labelUpperElevation
            // 
            this.labelUpperElevation.AutoSize = true;
            this.labelUpperElevation.Location = new System.Drawing.Point(14, 75);
            this.labelUpperElevation.Name = "labelUpperElevation";
            this.labelUpperElevation.Size = new System.Drawing.Size(69, 13);
            this.labelUpperElevation.TabIndex = 36;
            this.labelUpperElevation.Text = "Yläreuna [m]:";
            this.labelUpperElevation.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelLowerElevation
            // 
            this.labelLowerElevation.AutoSize = true;
            this.labelLowerElevation.Location = new System.Drawing.Point(14, 100);
            this.labelLowerElevation.Name = "labelLowerElevation";
            this.labelLowerElevation.Size = new System.Drawing.Size(69, 13);
            this.labelLowerElevation.TabIndex = 34;
            this.labelLowerElevation.Text = "Alareuna [m]:";
            this.labelLowerElevation.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // textBoxLowerElevation
            // 
            this.textBoxLowerElevation.Location = new System.Drawing.Point(101, 99);
            this.textBoxLowerElevation.Name = "textBoxLowerElevation";
            this.textBoxLowerElevation.Size = new System.Drawing.Size(60, 20);
            this.textBoxLowerElevation.TabIndex = 2;
            this.textBoxLowerElevation.TextChanged += new System.EventHandler(this.textBoxLowerElevation_TextChanged);
            // 
            // checkBoxDefaultElevations
            // 
            this.checkBoxDefaultElevations.AutoSize = true;
            this.checkBoxDefaultElevations.Location = new System.Drawing.Point(13, 24);
            this.checkBoxDefaultElevations.Name = "checkBoxDefaultElevations";
            this.checkBoxDefaultElevations.Size = new System.Drawing.Size(151, 17);
            this.checkBoxDefaultElevations.TabIndex = 0;
            this.checkBoxDefaultElevations.Text = "Automaattiset korkeusrajat";
            this.checkBoxDefaultElevations.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(310, 288);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 6;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(225, 288);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 5;
            this.buttonOK.Text = "Ok";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // groupBoxScales
            // 
            this.groupBoxScales.Controls.Add(this.buttonSelectScale);
            this.groupBoxScales.Controls.Add(this.labelM1);
            this.groupBoxScales.Controls.Add(this.textBoxMapScale);
            this.groupBoxScales.Controls.Add(this.labelMapScale);
            this.groupBoxScales.Controls.Add(this.labelV1);
            this.groupBoxScales.Controls.Add(this.labelH1);
            this.groupBoxScales.Controls.Add(this.textBoxVerticalScale);
            this.groupBoxScales.Controls.Add(this.textBoxHorizontalScale);
            this.groupBoxScales.Controls.Add(this.labelVertical);
            this.groupBoxScales.Controls.Add(this.labelHorizontal);
            this.groupBoxScales.Location = new System.Drawing.Point(12, 39);
            this.groupBoxScales.Name = "groupBoxScales";
            this.groupBoxScales.Size = new System.Drawing.Size(171, 134);
            this.groupBoxScales.TabIndex = 1;
            this.groupBoxScales.TabStop = false;
            this.groupBoxScales.Text = "Mittakaavat";
            // 
            // buttonSelectScale
            // 
            this.buttonSelectScale.Location = new System.Drawing.Point(12, 98);
            this.buttonSelectScale.Name = "buttonSelectScale";
            this.buttonSelectScale.Size = new System.Drawing.Size(147, 23);
            this.buttonSelectScale.TabIndex = 36;
            this.buttonSelectScale.Text = "Hae mittakaavat <";
            this.buttonSelectScale.UseVisualStyleBackColor = true;
            this.buttonSelectScale.Click += new System.EventHandler(this.buttonSelectScale_Click);
            // 
            // labelM1
            // 
            this.labelM1.AutoSize = true;
            this.labelM1.Location = new System.Drawing.Point(83, 20);
            this.labelM1.Name = "labelM1";
            this.labelM1.Size = new System.Drawing.Size(16, 13);
            this.labelM1.TabIndex = 35;
            this.labelM1.Text = "1:";
            this.labelM1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // textBoxMapScale
            // 
            this.textBoxMapScale.Location = new System.Drawing.Point(99, 19);
            this.textBoxMapScale.Name = "textBoxMapScale";
            this.textBoxMapScale.Size = new System.Drawing.Size(59, 20);
            this.textBoxMapScale.TabIndex = 0;
            // 
            // labelMapScale
            // 
            this.labelMapScale.AutoSize = true;
            this.labelMapScale.Location = new System.Drawing.Point(10, 20);
            this.labelMapScale.Name = "labelMapScale";
            this.labelMapScale.Size = new System.Drawing.Size(35, 13);
            this.labelMapScale.TabIndex = 33;
            this.labelMapScale.Text = "Kartta";
            this.labelMapScale.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelV1
            // 
            this.labelV1.AutoSize = true;
            this.labelV1.Location = new System.Drawing.Point(83, 70);
            this.labelV1.Name = "labelV1";
            this.labelV1.Size = new System.Drawing.Size(16, 13);
            this.labelV1.TabIndex = 32;
            this.labelV1.Text = "1:";
            this.labelV1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelH1
            // 
            this.labelH1.AutoSize = true;
            this.labelH1.Location = new System.Drawing.Point(83, 45);
            this.labelH1.Name = "labelH1";
            this.labelH1.Size = new System.Drawing.Size(16, 13);
            this.labelH1.TabIndex = 29;
            this.labelH1.Text = "1:";
            this.labelH1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // textBoxVerticalScale
            // 
            this.textBoxVerticalScale.Location = new System.Drawing.Point(99, 69);
            this.textBoxVerticalScale.Name = "textBoxVerticalScale";
            this.textBoxVerticalScale.Size = new System.Drawing.Size(59, 20);
            this.textBoxVerticalScale.TabIndex = 2;
            // 
            // textBoxHorizontalScale
            // 
            this.textBoxHorizontalScale.Location = new System.Drawing.Point(99, 44);
            this.textBoxHorizontalScale.Name = "textBoxHorizontalScale";
            this.textBoxHorizontalScale.Size = new System.Drawing.Size(59, 20);
            this.textBoxHorizontalScale.TabIndex = 1;
            // 
            // labelVertical
            // 
            this.labelVertical.AutoSize = true;
            this.labelVertical.Location = new System.Drawing.Point(10, 70);
            this.labelVertical.Name = "labelVertical";
            this.labelVertical.Size = new System.Drawing.Size(32, 13);
            this.labelVertical.TabIndex = 30;
            this.labelVertical.Text = "Pysty";
            this.labelVertical.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelHorizontal
            // 
            this.labelHorizontal.AutoSize = true;
            this.labelHorizontal.Location = new System.Drawing.Point(10, 45);
            this.labelHorizontal.Name = "labelHorizontal";
            this.labelHorizontal.Size = new System.Drawing.Size(38, 13);
            this.labelHorizontal.TabIndex = 29;
            this.labelHorizontal.Text = "Vaaka";
            this.labelHorizontal.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // checkBoxTerrainModelInterpolation
            // 
            this.checkBoxTerrainModelInterpolation.AutoSize = true;
            this.checkBoxTerrainModelInterpolation.Location = new System.Drawing.Point(209, 216);
            this.checkBoxTerrainModelInterpolation.Name = "checkBoxTerrainModelInterpolation";
            this.checkBoxTerrainModelInterpolation.Size = new System.Drawing.Size(124, 30);
            this.checkBoxTerrainModelInterpolation.TabIndex = 4;
            this.checkBoxTerrainModelInterpolation.Text = "Hae pintamallit\r\nmaastotietokannasta";
            this.checkBoxTerrainModelInterpolation.UseVisualStyleBackColor = true;
            // 
            // PlineDiagrams
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(396, 322);
            this.Controls.Add(this.checkBoxTerrainModelInterpolation);
            this.Controls.Add(this.groupBoxScales);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.groupBoxScalePlaceElevations);
            this.Controls.Add(this.groupPlineArea);
            this.Controls.Add(this.buttonSettings);
            this.Controls.Add(this.comboBoxProjects);
            this.Controls.Add(this.labelPlineDiagramsProject);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(412, 361);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(412, 361);
            this.Name = "PlineDiagrams";
            this.Text = "Murtoviivadiagrammi";
            this.groupPlineArea.ResumeLayout(false);
            this.groupPlineArea.PerformLayout();
            this.groupBoxScalePlaceElevations.ResumeLayout(false);
            this.groupBoxScalePlaceElevations.PerformLayout();
            this.groupBoxScales.ResumeLayout(false);
            this.groupBoxScales.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
