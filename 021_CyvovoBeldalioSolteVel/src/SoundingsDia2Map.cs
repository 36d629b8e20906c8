/*
 * Dialog for map-diagram settings: it edits a project name, horizontal, vertical and marking
 * scales, and a list of soundings rows. The constructor loads these from Soundings.GBL into fields
 * and text boxes. The OK click parses the boxes and writes everything back to Soundings.GBL. The
 * fields proj and soundingsRows are shared by the handlers, and chkOkButton reads them to enable
 * the selection and OK buttons. Project text is always trimmed and uppercased before it is stored.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Cyvovo.Beldalio.SolteVel.Common;
using GARNOTRO.Base.Drawing.UI;

namespace Cyvovo.Beldalio.SolteVel
{
	public partial class SoundingsDia2Map : Form
	{
		NpSOptionsDs soptDs;
		List<string> projects = new List<string>();
		List<SoundingsRow> soundingsRows = new List<SoundingsRow>();
		string proj = string.Empty;
		int scx = 100;
		int scy = 100;
		int scm = 1000;

		private InputValidator validator;

		/// <summary>
		/// When bIs3d is true, the dialog shows the show-mode radio buttons and hides the
		/// vertical-scale row and the scale picker.
		/// </summary>
		public SoundingsDia2Map(NpSOptionsDs soptDs, List<string> projects, bool bIs3d)
		{
			this.soptDs = soptDs;

			// soptDs is assigned before the controls exist, because the settings button passes it
			// on later.
			InitializeComponent();

			this.projects = projects;
			proj = Soundings.GBL.Dia2MapProject;
			general.fillCombobox2(comboBoxProjects, this.projects, proj);
			comboBoxProjects.SelectedIndex = 0;

			// SetFields must run before chkOkButton, which reads the soundingsRows that SetFields
			// loads from Soundings.GBL.
			this.SetFields();
			this.chkOkButton();
			this.InitializeValidation();

			radioButtonShowMode1.Visible = bIs3d;
			radioButtonShowMode1.Checked = true;
			radioButtonShowMode2.Visible = bIs3d;
			groupBoxShowMode.Visible = bIs3d;

			// Locks the dialog at its current size, so only the group box shrinks in 3D mode.
			this.MaximumSize = this.MinimumSize = this.Size;

			if (bIs3d)
			{
				this.Text = "3D Karttadiagrammit";
				textBoxVerticalScale.Visible = false;
				labelVertical.Visible = false;
				labelM1.Visible = false;
				buttonSelectScale.Visible = false;
				// Reduces the group from 134 to 78 pixels, taking up the space left by the hidden
				// vertical row and button.
				groupBoxScales.Height -= 56;
			}
		}

		private void InitializeValidation()
		{
			validator = new InputValidator(this);
			validator.AddTextBox(textBoxHorizontalScale, InputValidator.ValidationType.iNumeric, "Invalid integer value");
			validator.AddTextBox(textBoxVerticalScale, InputValidator.ValidationType.iNumeric, "Invalid integer value");
			validator.AddTextBox(textBoxMarkingScale, InputValidator.ValidationType.iNumeric, "Invalid integer value");
		}

		private void SetFields()
		{
			scx = Soundings.GBL.Dia2MapScaleX;
			scy = Soundings.GBL.Dia2MapScaleY;
			scm = Soundings.GBL.Dia2MapMarkingScale;
			soundingsRows = Soundings.GBL.Dia2MapSoundingsRows;
			textBoxHorizontalScale.Text = scx.ToString();
			// The marking scale is shown but not editable, yet GetFields still parses it.
			textBoxMarkingScale.Enabled = false;
			textBoxVerticalScale.Text = scy.ToString();
			textBoxMarkingScale.Text = scm.ToString();
		}

		/// <summary>
		/// int.Parse throws on non-integer text. Too-small values are replaced and written back;
		/// for example, a horizontal scale of 5 becomes 100, and a marking scale of 40 becomes
		/// 1000.
		/// </summary>
		private void GetFields()
		{
			proj = comboBoxProjects.Text.Trim().ToUpper();
			scx = int.Parse(textBoxHorizontalScale.Text);
			if (scx < 10) { scx = 100; textBoxHorizontalScale.Text = scx.ToString(); }
			scy = int.Parse(textBoxVerticalScale.Text);
			if (scy < 10) { scy = 100; textBoxVerticalScale.Text = scy.ToString(); }
			scm = int.Parse(textBoxMarkingScale.Text);
			if (scm < 50) { scm = 1000; textBoxMarkingScale.Text = scm.ToString(); }
		}

		/// <summary>
		/// Picking soundings needs only a project; OK also needs at least one selected row.
		/// </summary>
		private void chkOkButton()
		{
			if (proj != string.Empty) { buttonSelectSoundings.Enabled = true; }
			else { buttonSelectSoundings.Enabled = false; }
			if ((soundingsRows.Count > 0) && (proj != string.Empty)) { buttonOK.Enabled = true; }
			else { buttonOK.Enabled = false; }
		}

		private void buttonSettings_Click(object sender, EventArgs e)
		{
			SolteVelParams npsp = new SolteVelParams(this.soptDs);
			npsp.DefaultPage(11);
			npsp.ShowDialog();
		}

		private void comboBoxProjects_SelectedIndexChanged(object sender, EventArgs e)
		{
			proj = comboBoxProjects.Text.Trim().ToUpper();
			// Text typed outside the list has index -1, so the normalized text is written back
			// into the box.
			if (comboBoxProjects.SelectedIndex == -1) comboBoxProjects.Text = proj;
			chkOkButton();
		}

		/// <summary>
		/// buttonOK has DialogResult OK, so the form closes after this handler stores the values.
		/// </summary>
		private void buttonOK_Click(object sender, EventArgs e)
		{
			GetFields();
			Soundings.GBL.Dia2MapProject = proj;
			Soundings.GBL.Dia2MapMarkingScale = scm;
			Soundings.GBL.Dia2MapScaleX = scx;
			Soundings.GBL.Dia2MapScaleY = scy;
			Soundings.GBL.Dia2MapSoundingsRows = soundingsRows;
		}

		private void buttonSelectSoundings_Click(object sender, EventArgs e)
		{
			proj = comboBoxProjects.Text.Trim().ToUpper();
			if (proj == string.Empty) return;

			// The selection runs inside the WindowHideHelper's using block, which is disposed when
			// the pick returns.
			using (new WindowHideHelper(this))
			{
				soundingsRows = Soundings.SCad.SelectSoundings("Valitse tutkimukset kartalta: ", proj, "G017??T");
			}

			chkOkButton();
		}

		private void comboBoxProjects_Validated(object sender, EventArgs e)
		{
			proj = comboBoxProjects.Text.Trim().ToUpper();
			if (comboBoxProjects.SelectedIndex == -1) comboBoxProjects.Text = proj;
			chkOkButton();
		}

		private void comboBoxProjects_TextChanged(object sender, EventArgs e)
		{
			comboBoxProjects.DroppedDown = false;
		}

		private void buttonSelectScale_Click(object sender, EventArgs e)
		{
			DiagramScales ds = general.SelectDiagramScales(this);
			// A zero or negative value leaves the existing text unchanged.
			if (ds.X > 0) textBoxHorizontalScale.Text = ds.X.ToString();
			if (ds.Y > 0) textBoxVerticalScale.Text = ds.Y.ToString();
		}
	}
}
