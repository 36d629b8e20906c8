/*
 * Lets the user set up sounding sheets and keeps every choice in the shared Soundings.GBL
 * settings: the constructor reads them into the controls, and buttonOK_Click writes them back.
 * Picking an area or picking soundings hides the dialog for a drawing prompt and stores the result
 * in Soundings.GBL at once, so Cancel does not undo it. ShowSelection refreshes the selection
 * label and enables OK only when a project name is set; it runs after each change of project, mode
 * or selection.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Cyvovo.Beldalio.SolteVel.Common;
using GARNOTRO.Base.Drawing;
using GARNOTRO.Base.Drawing.UI;

namespace Cyvovo.Beldalio.SolteVel
{
    /// <summary>
    /// Dialog for sounding sheets: the project, which soundings (those inside a polyline, or those
    /// picked on the map), the vertical scale (or an automatic one per sheet) and whether a point's
    /// soundings share one sheet.
    /// </summary>
    public partial class SoundingsSheet : Form
    {
        /// <summary>
        /// Passed on to the settings dialog; this form reads it nowhere else.
        /// </summary>
        private NpSOptionsDs soptDs;
        private List<string> projects = new List<string>();
        /// <summary>
        /// The combo box text, trimmed and upper-cased; while it is empty, OK stays disabled.
        /// </summary>
        private string proj = string.Empty;
        private InputValidator validator;

        public SoundingsSheet(NpSOptionsDs soptDs, List<string> projects)
        {
            this.soptDs = soptDs;
            InitializeComponent();
            this.projects = projects;
            proj = Soundings.GBL.SheetProject;
            general.fillCombobox2(comboBoxProjects, this.projects, proj);
            comboBoxProjects.SelectedIndex = 0;
            // SheetMethod 1 means the polyline area; any other value falls back to picked
            // soundings.
            radioButtonArea.Checked = Soundings.GBL.SheetMethod == 1;
            radioButtonSoundings.Checked = Soundings.GBL.SheetMethod != 1;
            textBoxVerticalScale.Text = Soundings.GBL.SheetScaleY.ToString();
            checkBoxAutomaticScale.Checked = Soundings.GBL.SheetAutomaticScaleY;
            checkBoxSamePointToOne.Checked = Soundings.GBL.SheetSamePointToOne;
            ShowSelection();
            validator = new InputValidator(this);
            validator.AddTextBox(textBoxVerticalScale, InputValidator.ValidationType.Integer, "Invalid integer value");
        }

        private void ShowSelection()
        {
            // An area counts as chosen only with more than two vertices, so a two-point line reads
            // as not chosen.
            labelSelection.Text = radioButtonArea.Checked
                ? (Soundings.GBL.SheetPolyArc.Count > 2 ? "Alue valittu." : "Aluetta ei ole valittu.")
                : Soundings.GBL.SheetSoundingsRows.Count + " tutkimusta valittu.";
            buttonOK.Enabled = proj != string.Empty;
        }

        private void buttonArea_Click(object sender, EventArgs e)
        {
            // Hides the dialog while the user picks in the drawing.
            using (new WindowHideHelper(this))
            {
                RenderSettings rs = new RenderSettings();
                VidLibNet.PolyArc area = Soundings.SCad.aci.Utility.GetPolyArc(ref rs, "\nOsoita tutkimuksia rajaava murtoviiva:");
                // A null result keeps the area chosen earlier.
                if (area != null) Soundings.GBL.SheetPolyArc = area;
            }
            // Setting Checked raises radioButton_CheckedChanged only on a change; the call below
            // covers an already checked button.
            radioButtonArea.Checked = true;
            ShowSelection();
        }

        private void buttonSelectSoundings_Click(object sender, EventArgs e)
        {
            // Read first because the map selection is limited to this project.
            proj = comboBoxProjects.Text.Trim().ToUpper();
            using (new WindowHideHelper(this))
            {
                Soundings.GBL.SheetSoundingsRows = Soundings.SCad.SelectSoundings("Valitse tutkimukset kartalta: ", proj, "G017??T");
            }
            radioButtonSoundings.Checked = true;
            ShowSelection();
        }

        /// <summary>
        /// A vertical scale under 10 becomes 100.
        /// </summary>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            proj = comboBoxProjects.Text.Trim().ToUpper();
            // Parse relies on the validator having rejected non-integer text; for example 5 is
            // stored as 100, while 10 is kept.
            int scy = Int32.Parse(textBoxVerticalScale.Text);
            Soundings.GBL.SheetProject = proj;
            // 1 stores area mode and 2 picked soundings, matching the constructor's test.
            Soundings.GBL.SheetMethod = radioButtonArea.Checked ? 1 : 2;
            Soundings.GBL.SheetScaleY = scy < 10 ? 100 : scy;
            Soundings.GBL.SheetAutomaticScaleY = checkBoxAutomaticScale.Checked;
            Soundings.GBL.SheetSamePointToOne = checkBoxSamePointToOne.Checked;
        }

        private void buttonSettings_Click(object sender, EventArgs e)
        {
            SolteVelParams npsp = new SolteVelParams(soptDs);
            npsp.DefaultPage(11);
            npsp.ShowDialog();
        }

        /// <summary>
        /// Also wired to the combo's Validated event, so typed names are normalized too; text not
        /// in the list is written back upper-cased.
        /// </summary>
        private void comboBoxProjects_SelectedIndexChanged(object sender, EventArgs e)
        {
            proj = comboBoxProjects.Text.Trim().ToUpper();
            if (comboBoxProjects.SelectedIndex == -1) comboBoxProjects.Text = proj;
            ShowSelection();
        }

        /// <summary>
        /// Shared by both radio buttons, so it runs for both the button being unchecked and the one
        /// being checked.
        /// </summary>
        private void radioButton_CheckedChanged(object sender, EventArgs e)
        {
            ShowSelection();
        }
    }
}
