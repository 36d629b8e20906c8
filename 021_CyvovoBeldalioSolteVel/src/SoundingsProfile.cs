using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Cyvovo.Beldalio.SolteVel.Common;
using GARNOTRO.Base.Drawing.UI;

namespace Cyvovo.Beldalio.SolteVel
{
    /// <summary>
    /// Dialog for drawing soundings into a profile: the project and how far left and right of the
    /// alignment soundings are searched. The alignment and the profile grid come from the caller
    /// (setInfo).
    /// </summary>
    public partial class SoundingsProfile : Form
    {
        private NpSOptionsDs soptDs;
        private List<string> projects = new List<string>();
        private string proj = string.Empty;
        private InputValidator validator;

        public SoundingsProfile(NpSOptionsDs soptDs, List<string> projects)
        {
            this.soptDs = soptDs;
            InitializeComponent();
            this.projects = projects;
            proj = Soundings.GBL.ProfileDiagramsProject;
            general.fillCombobox2(comboBoxProjects, this.projects, proj);
            comboBoxProjects.SelectedIndex = 0;
            textBoxLeft.Text = soptDs.Profile[0].Left.ToString("F2");
            textBoxRight.Text = soptDs.Profile[0].Right.ToString("F2");
            chkOkButton();
            validator = new InputValidator(this);
            validator.AddTextBox(textBoxLeft, InputValidator.ValidationType.Double, "Invalid double value");
            validator.AddTextBox(textBoxRight, InputValidator.ValidationType.Double, "Invalid double value");
        }

        /// <summary>
        /// Shows the profile's grid: the first item is [0] the alignment, [1] the grid corner, [2]
        /// its elevation, [3] and [4] the horizontal and vertical scale.
        /// </summary>
        public void setInfo(ArrayList infolist)
        {
            if (infolist.Count < 1 || ((ArrayList)infolist[0]).Count < 5) return;
            ArrayList first = (ArrayList)infolist[0];
            labelInfo.Text = "Korkeus nollapisteessä " + Convert.ToDouble(first[2]).ToString("F2") + ", mittakaava 1:" + Convert.ToDouble(first[3]).ToString("F0") + " / 1:" + Convert.ToDouble(first[4]).ToString("F0");
        }

        /// <summary>
        /// OK needs a project.
        /// </summary>
        private void chkOkButton()
        {
            buttonOK.Enabled = proj != string.Empty;
        }

        /// <summary>
        /// The side distances are kept positive.
        /// </summary>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            proj = comboBoxProjects.Text.Trim().ToUpper();
            soptDs.Profile[0].Left = Math.Abs(Math.Round(Double.Parse(textBoxLeft.Text), 2));
            soptDs.Profile[0].Right = Math.Abs(Math.Round(Double.Parse(textBoxRight.Text), 2));
            Soundings.GBL.ProfileDiagramsProject = proj;
        }

        private void buttonSettings_Click(object sender, EventArgs e)
        {
            SolteVelParams npsp = new SolteVelParams(soptDs);
            npsp.DefaultPage(11);
            npsp.ShowDialog();
        }

        private void comboBoxProjects_SelectedIndexChanged(object sender, EventArgs e)
        {
            proj = comboBoxProjects.Text.Trim().ToUpper();
            if (comboBoxProjects.SelectedIndex == -1) comboBoxProjects.Text = proj;
            chkOkButton();
        }
    }
}
