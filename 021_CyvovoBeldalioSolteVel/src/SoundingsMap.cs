/*
 * Lets the user edit the map settings kept in Soundings.GBL: project, work number, metadata,
 * scale, area bordering and zoom. The constructor fills the three combo boxes from the given
 * lists, SetFields copies the stored scale, bordering and zoom into the controls, and
 * InitializeValidation attaches an integer check to the scale box. The bordering controls write
 * the bordering code (1 none, 2 rectangle, 3 polyline) to Soundings.GBL at once, while GetFields
 * writes the remaining values only when OK is clicked. chkButtonOK keeps OK disabled while the
 * project text is empty.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using VidLibNet;
using System.Collections.Generic;
using Cyvovo.Beldalio.SolteVel.Common;

namespace Cyvovo.Beldalio.SolteVel
{
    public partial class SoundingsMap : Form
    {
        public SoundingsMap(NpSOptionsDs soptDs, List<string> projects, List<string> works, List<string> metadatas)
        {
            this.soptDs = soptDs;
            InitializeComponent();

            // Add projects to combobox and select current.
            proj = Soundings.GBL.MapProject;
            this.projects = projects;
            work = Soundings.GBL.MapWorkNumber;
            this.works = works;

            general.fillCombobox2(comboBoxMapProjects, this.projects, proj);
            general.fillCombobox2(comboBoxWorkNumber, this.works, work);

            this.metadatas = metadatas;
            metadata = Soundings.GBL.MapMetadata;
            general.fillCombobox2(comboBoxMetadata, this.metadatas, metadata);

            // Setting index 0 needs each list to hold at least one item; an empty combo box throws
            // here.
            comboBoxMapProjects.SelectedIndex = 0;
            comboBoxWorkNumber.SelectedIndex = 0;
            comboBoxMetadata.SelectedIndex = 0;

            SetFields();
            InitializeValidation();
        }

        private void InitializeValidation()
        {
            validator = new GARNOTRO.Base.Drawing.UI.InputValidator(this);
            validator.AddTextBox(this.textBoxMapScale, GARNOTRO.Base.Drawing.UI.InputValidator.ValidationType.Integer, "Invalid integer value");
        }
        private void SetFields()
        {
            textBoxMapScale.Text = Soundings.GBL.MapScale.ToString();
            // Bordering code 3 selects polyline and 2 selects rectangle; any other value,
            // including 1, falls through to no bordering.
            if (Soundings.GBL.MapAreaBordering == 3)
            {
                radioButtonPolyline.Checked = true;
            }
            else if (Soundings.GBL.MapAreaBordering == 2)
            {
                radioButtonRectangle.Checked = true;
            }
            else
            {
                radioButtonNoBorder.Checked = true;
            }
            radioButtonMapZoom.Checked = Soundings.GBL.MapZoom;
            // Both zoom radio buttons share a group box, so NoZoom is checked explicitly to leave
            // exactly one of them selected when the stored zoom is off.
            if (!radioButtonMapZoom.Checked)
            {
                radioButtonMapNoZoom.Checked = true;
            }
            // Besides enabling OK, this refreshes proj from the project combo box text.
            chkButtonOK();

        }
        private void GetFields()
        {
            Soundings.GBL.MapProject = comboBoxMapProjects.Text.Trim().ToUpper();
            Soundings.GBL.MapWorkNumber = comboBoxWorkNumber.Text.Trim().ToUpper();
            Soundings.GBL.MapMetadata = comboBoxMetadata.Text.Trim();
            // Int32.Parse throws on text that is not an integer, such as empty text.
            Soundings.GBL.MapScale = Int32.Parse(textBoxMapScale.Text);
            // A scale below 10 is replaced, so entering 5 stores 1000, while 10 is kept as is.
            if (Soundings.GBL.MapScale < 10) { Soundings.GBL.MapScale = 1000; };
            Soundings.GBL.MapZoom = radioButtonMapZoom.Checked;
        }
        private void chkButtonOK()
        {
            // Trimmed and uppercased text is used, so a project of only spaces counts as empty and
            // disables OK.
            proj = comboBoxMapProjects.Text.Trim().ToUpper();
            if (proj == string.Empty)
            {
                buttonMapOK.Enabled = false;
                return;
            }
            buttonMapOK.Enabled = true;
            return;
        }
        private void buttonSettings_Click(object sender, EventArgs e)
        {
            SolteVelParams f = new SolteVelParams(soptDs);
            f.DefaultPage(10);
            f.ShowDialog();
        }
        private void buttonMapRectangle_Click(object sender, EventArgs e)
        {
            // The helper is disposed as soon as the pick returns, whether or not a rectangle was
            // given.
            using (new WindowHideHelper(this))
            {
                // Only the radio button changes here; radioButtonRectangle_Click sets the
                // bordering code after checking MapPointsGiven.
                if (SolteVel.Soundings.SetMapRectangle())
                {
                    radioButtonRectangle.Checked = true;
                }
            }
        }
        private void buttonMapPolyline_Click(object sender, EventArgs e)
        {
            GARNOTRO.Base.Drawing.RenderSettings renderSettings = new GARNOTRO.Base.Drawing.RenderSettings();
            PolyArc polyArc;
            using (new WindowHideHelper(this))
            {
                polyArc = ((GARNOTRO.Base.Drawing.DrawingInterface)Soundings.SCad.aci).Utility.GetPolyArc(ref renderSettings, "\nOsoita kairauksia rajaava murtoviiva:");
            }
            // A null result leaves the earlier polyline and bordering code unchanged.
            if (polyArc != null)
            {
                Soundings.GBL.MapAreaPolyArc = polyArc;
                this.radioButtonPolyline.Checked = true;
                Soundings.GBL.MapAreaBordering = 3;
            }
        }

        private void buttonMapOK_Click(object sender, EventArgs e)
        {
            // The button's DialogResult is OK, so the form closes with OK after the values are
            // written.
            GetFields();
        }

        private void buttonMapCancel_Click(object sender, EventArgs e)
        {

        }

        private void comboBoxMapProjects_SelectedIndexChanged(object sender, EventArgs e)
        {
            chkButtonOK();
        }

        private void radioButtonRectangle_Click(object sender, EventArgs e)
        {
            // With no points yet, the rectangle pick runs first; the second check then sees its
            // outcome and falls back to no bordering (code 1) if it still failed.
            if (!Soundings.GBL.MapPointsGiven)
            {
                this.buttonMapRectangle_Click(null, null);
            }
            if (!Soundings.GBL.MapPointsGiven)
            {
                this.radioButtonNoBorder.Checked = true;
                Soundings.GBL.MapAreaBordering = 1;
            }
            else
            {
                this.radioButtonRectangle.Checked = true;
                Soundings.GBL.MapAreaBordering = 2;
            }
        }

        private void radioButtonPolyline_Click(object sender, EventArgs e)
        {
            // Same pattern as the rectangle: an empty polyline starts a pick, and a still-empty
            // one falls back to code 1.
            if (Soundings.GBL.MapAreaPolyArc.Count < 1)
            {
                this.buttonMapPolyline_Click(null, null);
            }
            if (Soundings.GBL.MapAreaPolyArc.Count < 1)
            {
                this.radioButtonNoBorder.Checked = true;
                Soundings.GBL.MapAreaBordering = 1;
            }
            else
            {
                this.radioButtonPolyline.Checked = true;
                Soundings.GBL.MapAreaBordering = 3;
            }
        }

        private void radioButtonNoBorder_Click(object sender, EventArgs e)
        {
            Soundings.GBL.MapAreaBordering = 1;
        }

        private void comboBoxMapProjects_Validated(object sender, EventArgs e)
        {
            proj = comboBoxMapProjects.Text.Trim().ToUpper();
            // Text that matches no list item is rewritten trimmed and uppercased, matching what
            // GetFields stores.
            if (comboBoxMapProjects.SelectedIndex == -1) { comboBoxMapProjects.Text = proj; }
            chkButtonOK();
        }

        private void comboBoxMapProjects_TextChanged(object sender, EventArgs e)
        {
            // Keeps the drop-down closed while the user types a project name.
            comboBoxMapProjects.DroppedDown = false;
        }

        private void SoundingsMap_Load(object sender, EventArgs e)
        {
            // Pinning both size limits to the loaded size stops the user from resizing the form.
            this.MaximumSize = this.MinimumSize = this.Size;
        }
    }
}
