 /*
  * Two WinForms dialogs collect the settings for a water-level query. SoundingsWaterTypes offers
  * one checkbox per sounding-type code and returns the checked codes. SoundingsWaterMinMax owns
  * one instance of that dialog and collects a project, a top or bottom level, and an optional map
  * restriction. The restriction is shared through Soundings.GBL: MapAreaBordering 1, 2 and 3 map
  * to none, rectangle and polyline, alongside MapPointsGiven, MapAreaPolyArc and MapProject.
  * UpdateAreaSelections rewrites MapAreaBordering from the radio buttons and can start a drawing
  * prompt, so callers should read the getters only after the dialog closes.
  */
 using System;
 using System.Collections.Generic;
using System.ComponentModel;
 using Acad = Autodesk.AutoCAD.ApplicationServices.Application;
 using Autodesk.AutoCAD.DatabaseServices;
 using Autodesk.AutoCAD.Geometry;
using System.Data;
using System.Windows.Forms;
using System.Drawing;
using System.Linq;
using GARNOTRO.Base.Drawing;
using VidLibNet;

using Cyvovo.Beldalio.SolteVel.Common;


 namespace Cyvovo.Beldalio.SolteVel
{
    public class SoundingsWaterTypes : Form
    {
         #region Variables
         private System.ComponentModel.IContainer components;
         private GroupBox grpSoundingTypes;
        private CheckBox chkVPK;
        private CheckBox chkVP;
        private CheckBox chkVO;
        private CheckBox chkVK;
        private Button btnOk;
        private CheckBox chkHU;
        /// <summary>
        /// Maps each checkbox to its designer Text ("vk", "vo", "vp", "vpk", "hu"), captured before
        /// SetLabels replaces that Text; the values are the codes GetSelection returns.
        /// </summary>
        private Dictionary<CheckBox, string> soundingTypes;
        #endregion

        public SoundingsWaterTypes(NpSOptionsDs soptDs)
        {
            InitializeComponent();
            // RegisterTypes must run before SetLabels because it uses chk.Text as the dictionary
            // key and as the options column name, and SetLabels overwrites that Text.
            RegisterTypes(soptDs);
            SetLabels();
        }

        private void RegisterTypes(NpSOptionsDs soptDs)
        {
            soundingTypes = new Dictionary<CheckBox, string>();
            foreach (Control child in grpSoundingTypes.Controls)
            {
                if (child is CheckBox)
                {
                    var chk = child as CheckBox;
                    soundingTypes[chk] = chk.Text;
                    // An empty options table, a missing column or a value that cannot be cast to
                    // bool throws here, and the checkbox simply keeps its unchecked default.
                    try
                    {
                        chk.Checked = (bool)soptDs.SoundingsType[0][chk.Text];
                    }
                    catch { }
                }
            }
        }

        private void SetLabels()
        {
            foreach (var chk in soundingTypes)
            {
                // Only the visible text changes; the dictionary value keeps the code for
                // GetSelection.
                chk.Key.Text = general.soundingTypes.Labels[chk.Value];
            }
        }

        /// <summary>
        /// Yields an empty list when nothing is checked. ShowDialog hides this form on OK rather
        /// than disposing it, so checks persist between openings.
        /// </summary>
        public List<string> GetSelection()
        {
            return soundingTypes
                .Where(x => x.Key.Checked)
                .Select(x => x.Value)
                .ToList();
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // InitializeComponent never assigns components, so it stays null and this check
                // avoids dereferencing it.
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.grpSoundingTypes = new System.Windows.Forms.GroupBox();
            this.chkVPK = new System.Windows.Forms.CheckBox();
            this.chkVP = new System.Windows.Forms.CheckBox();
            this.chkVO = new System.Windows.Forms.CheckBox();
            this.chkVK = new System.Windows.Forms.CheckBox();
            this.btnOk = new System.Windows.Forms.Button();
            this.chkHU = new System.Windows.Forms.CheckBox();
            this.grpSoundingTypes.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpSoundingTypes
            // 
            this.grpSoundingTypes.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.grpSoundingTypes.Controls.Add(this.chkHU);
            this.grpSoundingTypes.Controls.Add(this.chkVPK);
            this.grpSoundingTypes.Controls.Add(this.chkVP);
            this.grpSoundingTypes.Controls.Add(this.chkVO);
            this.grpSoundingTypes.Controls.Add(this.chkVK);
            this.grpSoundingTypes.Location = new System.Drawing.Point(12, 12);
            this.grpSoundingTypes.Name = "grpSoundingTypes";
            this.grpSoundingTypes.Size = new System.Drawing.Size(214, 150);
            this.grpSoundingTypes.TabIndex = 0;
            this.grpSoundingTypes.TabStop = false;
            this.grpSoundingTypes.Text = "Valitse tutkimustyypit";
            // 
            // chkVPK
            // 
            this.chkVPK.AutoSize = true;
            this.chkVPK.Location = new System.Drawing.Point(17, 94);
            this.chkVPK.Name = "chkVPK";
            this.chkVPK.Size = new System.Drawing.Size(44, 17);
            this.chkVPK.TabIndex = 3;
            this.chkVPK.Text = "vpk";
            this.chkVPK.UseVisualStyleBackColor = true;
            // 
            // chkVP
            // 
            this.chkVP.AutoSize = true;
            this.chkVP.Location = new System.Drawing.Point(17, 71);
            this.chkVP.Name = "chkVP";
            this.chkVP.Size = new System.Drawing.Size(38, 17);
            this.chkVP.TabIndex = 2;
            this.chkVP.Text = "vp";
            this.chkVP.UseVisualStyleBackColor = true;
            // 
            // chkVO
            // 
            this.chkVO.AutoSize = true;
            this.chkVO.Location = new System.Drawing.Point(17, 48);
            this.chkVO.Name = "chkVO";
            this.chkVO.Size = new System.Drawing.Size(38, 17);
            this.chkVO.TabIndex = 1;
            this.chkVO.Text = "vo";
            this.chkVO.UseVisualStyleBackColor = true;
            // 
            // chkVK
            // 
            this.chkVK.AutoSize = true;
            this.chkVK.Location = new System.Drawing.Point(17, 25);
            this.chkVK.Name = "chkVK";
            this.chkVK.Size = new System.Drawing.Size(38, 17);
            this.chkVK.TabIndex = 0;
            this.chkVK.Text = "vk";
            this.chkVK.UseVisualStyleBackColor = true;
            // 
            // btnOk
            // 
            this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Location = new System.Drawing.Point(83, 174);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 2;
            this.btnOk.Text = "Ok";
            this.btnOk.UseVisualStyleBackColor = true;
            // 
            // chkHU
            // 
            this.chkHU.AutoSize = true;
            this.chkHU.Location = new System.Drawing.Point(17, 117);
            this.chkHU.Name = "chkHU";
            this.chkHU.Size = new System.Drawing.Size(38, 17);
            this.chkHU.TabIndex = 4;
            this.chkHU.Text = "hu";
            this.chkHU.UseVisualStyleBackColor = true;
            // 
            // SoundingsWaterTypes
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(238, 209);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.grpSoundingTypes);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SoundingsWaterTypes";
            this.Text = "Tutkimustyypit";
            this.grpSoundingTypes.ResumeLayout(false);
            this.grpSoundingTypes.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
    public class SoundingsWaterMinMax : Form
    {
        /// <summary>
        /// Created once in the constructor and reused on every types-button click, so earlier
        /// checkbox choices survive; GetSelectedSoundingTypes reads from it.
        /// </summary>
        private SoundingsWaterTypes typesDialog;

        public enum SelectedWaterLevel
        {
            Bottom,
            Top
        }
        /// <summary>
        /// Holds element 1 of each picked point row. SelectMapPoints replaces it with a new list
        /// and empties it when more than 1000 are picked.
        /// </summary>
        private List<string> selectedSnrs;

        #region Variables
        private System.ComponentModel.IContainer components;
        private Label lblProject;
        private ComboBox cmbProject;
        private Button btnSoundingTypes;
        private Button btnOk;
        private Button btnCancel;
        private GroupBox grpLevelSelection;
        private RadioButton rbtBottomLevel;
        private RadioButton rbtTopLevel;
        private GroupBox groupBox1;
        private RadioButton rbtPointSelection;
        private RadioButton rbtPlineArea;
        private RadioButton rbtRectangleArea;
        private Button btnPoints;
        private Button btnPline;
        private Button btnRectangle;
        private RadioButton rbtNoArea;
        #endregion

        public SoundingsWaterMinMax(List<string> projects, NpSOptionsDs soptDs)
        {
            InitializeComponent();
            typesDialog = new SoundingsWaterTypes(soptDs);
            selectedSnrs = new List<string>();
            InitControls(projects);
            // Runs last because it reads the radio state set by InitControls; if GBL says
            // rectangle but MapPointsGiven is false, the rectangle prompt starts during
            // construction.
            UpdateForm();
        }

        public string GetSelectedProject()
        {
            return cmbProject.Text;
        }

        public List<string> GetSelectedSoundingTypes()
        {
            return typesDialog.GetSelection();
        }

        public SelectedWaterLevel GetSelectedWaterLevel()
        {
            // Anything other than the top radio counts as Bottom; InitControls checks top by
            // default.
            return rbtTopLevel.Checked ?
                SelectedWaterLevel.Top :
                SelectedWaterLevel.Bottom;
        }

        public List<string> GetSelectedSnrs()
        {
            // Returns the field's current list object; a later pick assigns a new list rather than
            // altering this one.
            return selectedSnrs;
        }

        private void InitControls(List<string> projects)
        {
            rbtTopLevel.Checked = true;
            // Any other value leaves every area radio unchecked, and UpdateAreaSelections then
            // takes no branch and stores 1. Value 1 is also what point selection leaves behind, so
            // point selection is never restored here.
            switch (Soundings.GBL.MapAreaBordering)
            {
                case 1:
                    rbtNoArea.Checked = true;
                    break;
                case 2:
                    rbtRectangleArea.Checked = true;
                    break;
                case 3:
                    rbtPlineArea.Checked = true;
                    break;
            }
            general.fillCombobox2(cmbProject, projects, Soundings.GBL.MapProject);
            if (!String.IsNullOrEmpty(Soundings.GBL.MapProject))
            {
                // IndexOf gives -1 for a project not in the list, which clears the selection. An
                // index change raises SelectedIndexChanged, so UpdateForm can already run here.
                cmbProject.SelectedIndex = cmbProject.Items.IndexOf(Soundings.GBL.MapProject);
            }
        }

        private void btnSoundingTypes_Click(object sender, EventArgs e)
        {
            typesDialog.StartPosition = FormStartPosition.CenterParent;
            typesDialog.ShowDialog();
        }

        private void UpdateForm()
        {
            UpdateAreaSelections();
            UpdateButtons();
        }
        private void UpdateButtons()
        {
            // Example: project "ABC" with the rectangle radio checked but MapPointsGiven false
            // leaves Ok disabled until a rectangle is given.
            btnOk.Enabled =
                !String.IsNullOrEmpty(GetSelectedProject()) &&
                (!rbtRectangleArea.Checked || Soundings.GBL.MapPointsGiven) &&
                (!rbtPlineArea.Checked || Soundings.GBL.MapAreaPolyArc.Count > 0) &&
                (!rbtPointSelection.Checked || selectedSnrs.Count > 0);

            btnPoints.Enabled = rbtPointSelection.Enabled = !String.IsNullOrEmpty(GetSelectedProject());
        }

        private void UpdateAreaSelections()
        {
            // Reset first so any branch that fails to obtain an area leaves "no area". The point
            // branch never sets 2 or 3, because the restriction is carried by selectedSnrs
            // instead.
            Soundings.GBL.MapAreaBordering = 1;

            if (rbtRectangleArea.Checked)
            {
                if (!Soundings.GBL.MapPointsGiven)
                {
                    SetMapRectangle();
                }
                // Checked again because the prompt may fail; on failure SetMapRectangle checks
                // rbtNoArea and the value stays 1.
                if (Soundings.GBL.MapPointsGiven)
                {
                    Soundings.GBL.MapAreaBordering = 2;
                    return;
                }
            }
            else if (rbtPlineArea.Checked)
            {
                if (Soundings.GBL.MapAreaPolyArc.Count == 0)
                {
                    SetMapPline();
                }
                if (Soundings.GBL.MapAreaPolyArc.Count > 0)
                {
                    Soundings.GBL.MapAreaBordering = 3;
                    return;
                }
            }
            else if (rbtPointSelection.Checked)
            {
                if (selectedSnrs.Count == 0)
                {
                    SelectMapPoints();
                }
                // Zero picks, or more than 1000 (the list is then emptied), fall back to no area.
                if (selectedSnrs.Count == 0)
                {
                    rbtNoArea.Checked = true;
                }
            }
        }

        private void btnRectangle_Click(object sender, EventArgs e)
        {
            SetMapRectangle();
        }

        private void SetMapRectangle()
        {
            // The prompt runs inside a WindowHideHelper scope tied to this form, which is disposed
            // even if the prompt throws.
            using (new WindowHideHelper(this))
            {
                if (Soundings.SetMapRectangle())
                {
                    // Setting Checked in code raises no Click event, so UpdateForm is not rerun
                    // from here.
                    rbtRectangleArea.Checked = true;
                }
                else
                {
                    rbtNoArea.Checked = true;
                }
            }
        }

        private void btnPline_Click(object sender, EventArgs e)
        {
            SetMapPline();
        }

        private void SetMapPline()
        {
            var ppr = new RenderSettings();
            PolyArc tmpArc;
            using (new WindowHideHelper(this))
            {
                tmpArc = Soundings.SCad.aci.Utility.GetPolyArc(ref ppr, "\nOsoita kairauksia rajaava murtoviiva:");
            }
            // A null result drops back to no area and leaves the previously stored MapAreaPolyArc
            // untouched.
            if (tmpArc != null)
            {
                Soundings.GBL.MapAreaPolyArc = tmpArc;
                // Set directly, so GBL matches even without a later UpdateAreaSelections call.
                Soundings.GBL.MapAreaBordering = 3;
                rbtPlineArea.Checked = true;
            }
            else
            {
                rbtNoArea.Checked = true;
            }
        }

        private void btnPoints_Click(object sender, EventArgs e)
        {
            SelectMapPoints();
        }

        private void SelectMapPoints()
        {
            using (new WindowHideHelper(this))
            {
                var pointsArr = Soundings.SCad.GetProSnrSymid("Valitse tutkimukset kartalta: ", "G017??T");
                // Takes index 1 of each returned row as the sounding identifier.
                selectedSnrs = pointsArr.Select(x => x[1]).ToList();
                // Example: 1200 picks check rbtNoArea, show the message and clear the list; 0
                // picks check rbtNoArea with no message.
                if (selectedSnrs.Count > 0 && selectedSnrs.Count <= 1000)
                {
                    rbtPointSelection.Checked = true;
                }
                else
                {
                    rbtNoArea.Checked = true;
                }
                if (selectedSnrs.Count > 1000)
                {
                    MessageBox.Show("Valitse enintään 1000 tutkimusta tai käytä toista aluevalintavaihtoehtoa.");
                    selectedSnrs = new List<string>();
                }
            }
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            // Syncs GBL.MapAreaBordering with the final radio state before the button's OK
            // DialogResult closes the form.
            UpdateAreaSelections();
        }

        private void cmbProject_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateForm();
        }

        private void cmbProject_TextChanged(object sender, EventArgs e)
        {
            UpdateForm();
        }

        private void rbtNoArea_Click(object sender, EventArgs e)
        {
            UpdateForm();
        }

        private void rbtRectangleArea_Click(object sender, EventArgs e)
        {
            UpdateForm();
        }

        private void rbtPlineArea_Click(object sender, EventArgs e)
        {
            UpdateForm();
        }

        private void rbtPointSelection_Click(object sender, EventArgs e)
        {
            UpdateForm();
        }

        private void cmbProject_Validated(object sender, EventArgs e)
        {
            // Example: "  abc " typed but not found in the list becomes "ABC"; setting Text raises
            // TextChanged and reruns UpdateForm.
            var project = cmbProject.Text.Trim().ToUpper();
            if (cmbProject.SelectedIndex == -1)
            {
                cmbProject.Text = project;
            }
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // components is never assigned in this class's InitializeComponent, so it is null
                // here as well.
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SoundingsWaterMinMax));
            this.lblProject = new System.Windows.Forms.Label();
            this.cmbProject = new System.Windows.Forms.ComboBox();
            this.btnSoundingTypes = new System.Windows.Forms.Button();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.grpLevelSelection = new System.Windows.Forms.GroupBox();
            this.rbtBottomLevel = new System.Windows.Forms.RadioButton();
            this.rbtTopLevel = new System.Windows.Forms.RadioButton();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.rbtPointSelection = new System.Windows.Forms.RadioButton();
            this.rbtPlineArea = new System.Windows.Forms.RadioButton();
            this.rbtRectangleArea = new System.Windows.Forms.RadioButton();
            this.btnPoints = new System.Windows.Forms.Button();
            this.btnPline = new System.Windows.Forms.Button();
            this.btnRectangle = new System.Windows.Forms.Button();
            this.rbtNoArea = new System.Windows.Forms.RadioButton();
            this.grpLevelSelection.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblProject
            // 
            this.lblProject.AutoSize = true;
            this.lblProject.Location = new System.Drawing.Point(12, 17);
            this.lblProject.Name = "lblProject";
            this.lblProject.Size = new System.Drawing.Size(45, 13);
            this.lblProject.TabIndex = 0;
            this.lblProject.Text = "Projekti:";
            // 
            // cmbProject
            // 
            this.cmbProject.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            this.cmbProject.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
            this.cmbProject.FormattingEnabled = true;
            this.cmbProject.Location = new System.Drawing.Point(72, 14);
            this.cmbProject.Name = "cmbProject";
            this.cmbProject.Size = new System.Drawing.Size(107, 21);
            this.cmbProject.TabIndex = 1;
            this.cmbProject.SelectedIndexChanged += new System.EventHandler(this.cmbProject_SelectedIndexChanged);
            this.cmbProject.TextChanged += new System.EventHandler(this.cmbProject_TextChanged);
            this.cmbProject.Validated += new System.EventHandler(this.cmbProject_Validated);
            // 
            // btnSoundingTypes
            // 
            this.btnSoundingTypes.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSoundingTypes.Location = new System.Drawing.Point(197, 12);
            this.btnSoundingTypes.Name = "btnSoundingTypes";
            this.btnSoundingTypes.Size = new System.Drawing.Size(91, 23);
            this.btnSoundingTypes.TabIndex = 2;
            this.btnSoundingTypes.Text = "Tutkimustyypit...";
            this.btnSoundingTypes.UseVisualStyleBackColor = true;
            this.btnSoundingTypes.Click += new System.EventHandler(this.btnSoundingTypes_Click);
            // 
            // btnOk
            // 
            this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Location = new System.Drawing.Point(132, 210);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 4;
            this.btnOk.Text = "Ok";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(213, 210);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 5;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // grpLevelSelection
            // 
            this.grpLevelSelection.Controls.Add(this.rbtBottomLevel);
            this.grpLevelSelection.Controls.Add(this.rbtTopLevel);
            this.grpLevelSelection.Location = new System.Drawing.Point(15, 54);
            this.grpLevelSelection.Name = "grpLevelSelection";
            this.grpLevelSelection.Size = new System.Drawing.Size(105, 133);
            this.grpLevelSelection.TabIndex = 6;
            this.grpLevelSelection.TabStop = false;
            this.grpLevelSelection.Text = "Pinta";
            // 
            // rbtBottomLevel
            // 
            this.rbtBottomLevel.AutoSize = true;
            this.rbtBottomLevel.Location = new System.Drawing.Point(17, 45);
            this.rbtBottomLevel.Name = "rbtBottomLevel";
            this.rbtBottomLevel.Size = new System.Drawing.Size(63, 17);
            this.rbtBottomLevel.TabIndex = 1;
            this.rbtBottomLevel.TabStop = true;
            this.rbtBottomLevel.Text = "Alapinta";
            this.rbtBottomLevel.UseVisualStyleBackColor = true;
            // 
            // rbtTopLevel
            // 
            this.rbtTopLevel.AutoSize = true;
            this.rbtTopLevel.Location = new System.Drawing.Point(17, 19);
            this.rbtTopLevel.Name = "rbtTopLevel";
            this.rbtTopLevel.Size = new System.Drawing.Size(63, 17);
            this.rbtTopLevel.TabIndex = 0;
            this.rbtTopLevel.TabStop = true;
            this.rbtTopLevel.Text = "Yläpinta";
            this.rbtTopLevel.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.rbtPointSelection);
            this.groupBox1.Controls.Add(this.rbtPlineArea);
            this.groupBox1.Controls.Add(this.rbtRectangleArea);
            this.groupBox1.Controls.Add(this.btnPoints);
            this.groupBox1.Controls.Add(this.btnPline);
            this.groupBox1.Controls.Add(this.btnRectangle);
            this.groupBox1.Controls.Add(this.rbtNoArea);
            this.groupBox1.Location = new System.Drawing.Point(126, 54);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(162, 133);
            this.groupBox1.TabIndex = 8;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Aluerajaus";
            // 
            // rbtPointSelection
            // 
            this.rbtPointSelection.AutoSize = true;
            this.rbtPointSelection.Location = new System.Drawing.Point(17, 100);
            this.rbtPointSelection.Name = "rbtPointSelection";
            this.rbtPointSelection.Size = new System.Drawing.Size(14, 13);
            this.rbtPointSelection.TabIndex = 6;
            this.rbtPointSelection.TabStop = true;
            this.rbtPointSelection.UseVisualStyleBackColor = true;
            this.rbtPointSelection.Click += new System.EventHandler(this.rbtPointSelection_Click);
            // 
            // rbtPlineArea
            // 
            this.rbtPlineArea.AutoSize = true;
            this.rbtPlineArea.Location = new System.Drawing.Point(17, 73);
            this.rbtPlineArea.Name = "rbtPlineArea";
            this.rbtPlineArea.Size = new System.Drawing.Size(14, 13);
            this.rbtPlineArea.TabIndex = 5;
            this.rbtPlineArea.TabStop = true;
            this.rbtPlineArea.UseVisualStyleBackColor = true;
            this.rbtPlineArea.Click += new System.EventHandler(this.rbtPlineArea_Click);
            // 
            // rbtRectangleArea
            // 
            this.rbtRectangleArea.AutoSize = true;
            this.rbtRectangleArea.Location = new System.Drawing.Point(17, 46);
            this.rbtRectangleArea.Name = "rbtRectangleArea";
            this.rbtRectangleArea.Size = new System.Drawing.Size(14, 13);
            this.rbtRectangleArea.TabIndex = 4;
            this.rbtRectangleArea.TabStop = true;
            this.rbtRectangleArea.UseVisualStyleBackColor = true;
            this.rbtRectangleArea.Click += new System.EventHandler(this.rbtRectangleArea_Click);
            // 
            // btnPoints
            // 
            this.btnPoints.Location = new System.Drawing.Point(37, 95);
            this.btnPoints.Name = "btnPoints";
            this.btnPoints.Size = new System.Drawing.Size(104, 23);
            this.btnPoints.TabIndex = 3;
            this.btnPoints.Text = "Tutkimuspisteet <";
            this.btnPoints.UseVisualStyleBackColor = true;
            this.btnPoints.Click += new System.EventHandler(this.btnPoints_Click);
            // 
            // btnPline
            // 
            this.btnPline.Location = new System.Drawing.Point(37, 68);
            this.btnPline.Name = "btnPline";
            this.btnPline.Size = new System.Drawing.Size(104, 23);
            this.btnPline.TabIndex = 2;
            this.btnPline.Text = "Murtoviiva <";
            this.btnPline.UseVisualStyleBackColor = true;
            this.btnPline.Click += new System.EventHandler(this.btnPline_Click);
            // 
            // btnRectangle
            // 
            this.btnRectangle.Location = new System.Drawing.Point(37, 41);
            this.btnRectangle.Name = "btnRectangle";
            this.btnRectangle.Size = new System.Drawing.Size(104, 23);
            this.btnRectangle.TabIndex = 1;
            this.btnRectangle.Text = "Suorakulmio <";
            this.btnRectangle.UseVisualStyleBackColor = true;
            this.btnRectangle.Click += new System.EventHandler(this.btnRectangle_Click);
            // 
            // rbtNoArea
            // 
            this.rbtNoArea.AutoSize = true;
            this.rbtNoArea.Location = new System.Drawing.Point(17, 19);
            this.rbtNoArea.Name = "rbtNoArea";
            this.rbtNoArea.Size = new System.Drawing.Size(101, 17);
            this.rbtNoArea.TabIndex = 0;
            this.rbtNoArea.TabStop = true;
            this.rbtNoArea.Text = "Ei karttarajausta";
            this.rbtNoArea.UseVisualStyleBackColor = true;
            this.rbtNoArea.Click += new System.EventHandler(this.rbtNoArea_Click);
            // 
            // SoundingsWaterMinMax
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(300, 245);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.grpLevelSelection);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnSoundingTypes);
            this.Controls.Add(this.cmbProject);
            this.Controls.Add(this.lblProject);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SoundingsWaterMinMax";
            this.Text = "Vedenpinnan pisteet";
            this.grpLevelSelection.ResumeLayout(false);
            this.grpLevelSelection.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
