using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Cyvovo.Beldalio.SolteVel.Common;
using GARNOTRO.Base.Drawing.UI;

namespace Cyvovo.Beldalio.SolteVel
{
    /// <summary>
    /// Dialog for drawing soundings into road cross sections: the project and how far behind and
    /// in front of each section line soundings are searched. The sections themselves come from the
    /// caller (setInfo).
    /// </summary>
    public partial class CrossSection : Form
    {
        private NpSOptionsDs soptDs;
        private List<string> projects = new List<string>();
        private string proj = string.Empty;
        private InputValidator validator;

        public CrossSection(NpSOptionsDs soptDs, List<string> projects)
        {
            this.soptDs = soptDs;
            InitializeComponent();
            this.projects = projects;
            proj = Soundings.GBL.CrossSectionProject;
            general.fillCombobox2(comboBoxProjects, this.projects, proj);
            comboBoxProjects.SelectedIndex = 0;
            SetFields();
            chkOkButton();
            validator = new InputValidator(this);
            validator.AddTextBox(textBoxBackward, InputValidator.ValidationType.Double, "Invalid double value");
            validator.AddTextBox(textBoxForward, InputValidator.ValidationType.Double, "Invalid double value");
            validator.AddTextBox(textBoxMarkingScale, InputValidator.ValidationType.Integer, "Invalid integer value");
        }

        /// <summary>
        /// Shows how many sections are drawn, their stations and scales. Each item is a section:
        /// [2] station (a number or nil), [8] and [9] the horizontal and vertical scale.
        /// </summary>
        public void setInfo(ArrayList infolist)
        {
            List<string> stations = new List<string>();
            string scales = string.Empty;
            foreach (ArrayList item in infolist)
            {
                if (item.Count > 2 && item[2] is double) stations.Add(((double)item[2]).ToString("F2"));
                if (item.Count > 9) scales = "1:" + Convert.ToDouble(item[8]).ToString("F0") + " / 1:" + Convert.ToDouble(item[9]).ToString("F0");
            }
            labelInfo.Text = infolist.Count + " poikkileikkausta" + (stations.Count > 0 ? ", paalut " + string.Join(", ", stations) : "") + (scales != string.Empty ? ", " + scales : "");
        }

        private void SetFields()
        {
            textBoxBackward.Text = soptDs.CrossSection[0].Backward.ToString("F2");
            textBoxForward.Text = soptDs.CrossSection[0].Forward.ToString("F2");
            textBoxMarkingScale.Text = soptDs.CrossSection[0].MarkingScale.ToString();
        }

        /// <summary>
        /// Distances are kept positive; a marking scale under 50 becomes 1000.
        /// </summary>
        private void GetFields()
        {
            proj = comboBoxProjects.Text.Trim().ToUpper();
            soptDs.CrossSection[0].Backward = Math.Abs(Math.Round(Double.Parse(textBoxBackward.Text), 2));
            soptDs.CrossSection[0].Forward = Math.Abs(Math.Round(Double.Parse(textBoxForward.Text), 2));
            int scm = Int32.Parse(textBoxMarkingScale.Text);
            soptDs.CrossSection[0].MarkingScale = scm < 50 ? 1000 : scm;
        }

        /// <summary>
        /// OK needs a project.
        /// </summary>
        private void chkOkButton()
        {
            buttonOK.Enabled = proj != string.Empty;
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            GetFields();
            Soundings.GBL.CrossSectionProject = proj;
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
