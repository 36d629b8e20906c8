namespace Cyvovo.Beldalio.SolteVel
{
    partial class SoundingsSheet
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.labelSheetProject = new System.Windows.Forms.Label();
            this.comboBoxProjects = new System.Windows.Forms.ComboBox();
            this.buttonSettings = new System.Windows.Forms.Button();
            this.groupBoxSelection = new System.Windows.Forms.GroupBox();
            this.radioButtonArea = new System.Windows.Forms.RadioButton();
            this.buttonArea = new System.Windows.Forms.Button();
            this.radioButtonSoundings = new System.Windows.Forms.RadioButton();
            this.buttonSelectSoundings = new System.Windows.Forms.Button();
            this.labelSelection = new System.Windows.Forms.Label();
            this.groupBoxScale = new System.Windows.Forms.GroupBox();
            this.labelVertical = new System.Windows.Forms.Label();
            this.textBoxVerticalScale = new System.Windows.Forms.TextBox();
            this.checkBoxAutomaticScale = new System.Windows.Forms.CheckBox();
            this.checkBoxSamePointToOne = new System.Windows.Forms.CheckBox();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.groupBoxSelection.SuspendLayout();
            this.groupBoxScale.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelSheetProject
            // 
            this.labelSheetProject.AutoSize = true;
            this.labelSheetProject.Location = new System.Drawing.Point(12, 15);
            this.labelSheetProject.Text = "Projekti:";
            // 
            // comboBoxProjects
            // 
            this.comboBoxProjects.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            this.comboBoxProjects.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
            this.comboBoxProjects.Location = new System.Drawing.Point(70, 12);
            this.comboBoxProjects.Size = new System.Drawing.Size(160, 21);
            this.comboBoxProjects.TabIndex = 0;
            this.comboBoxProjects.SelectedIndexChanged += new System.EventHandler(this.comboBoxProjects_SelectedIndexChanged);
            this.comboBoxProjects.Validated += new System.EventHandler(this.comboBoxProjects_SelectedIndexChanged);
            // 
            // buttonSettings
            // 
            this.buttonSettings.Location = new System.Drawing.Point(254, 11);
            this.buttonSettings.Size = new System.Drawing.Size(76, 23);
            this.buttonSettings.TabIndex = 6;
            this.buttonSettings.Text = "Asetukset..";
            this.buttonSettings.Click += new System.EventHandler(this.buttonSettings_Click);
            // 
            // groupBoxSelection
            // 
            this.groupBoxSelection.Controls.Add(this.radioButtonArea);
            this.groupBoxSelection.Controls.Add(this.buttonArea);
            this.groupBoxSelection.Controls.Add(this.radioButtonSoundings);
            this.groupBoxSelection.Controls.Add(this.buttonSelectSoundings);
            this.groupBoxSelection.Controls.Add(this.labelSelection);
            this.groupBoxSelection.Location = new System.Drawing.Point(12, 42);
            this.groupBoxSelection.Size = new System.Drawing.Size(318, 96);
            this.groupBoxSelection.TabIndex = 1;
            this.groupBoxSelection.Text = "Tutkimukset";
            // 
            // radioButtonArea
            // 
            this.radioButtonArea.AutoSize = true;
            this.radioButtonArea.Location = new System.Drawing.Point(10, 20);
            this.radioButtonArea.Text = "Alueelta";
            this.radioButtonArea.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // buttonArea
            // 
            this.buttonArea.Location = new System.Drawing.Point(170, 17);
            this.buttonArea.Size = new System.Drawing.Size(138, 23);
            this.buttonArea.Text = "Valitse alue <";
            this.buttonArea.Click += new System.EventHandler(this.buttonArea_Click);
            // 
            // radioButtonSoundings
            // 
            this.radioButtonSoundings.AutoSize = true;
            this.radioButtonSoundings.Location = new System.Drawing.Point(10, 46);
            this.radioButtonSoundings.Text = "Valitut tutkimukset";
            this.radioButtonSoundings.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // buttonSelectSoundings
            // 
            this.buttonSelectSoundings.Location = new System.Drawing.Point(170, 43);
            this.buttonSelectSoundings.Size = new System.Drawing.Size(138, 23);
            this.buttonSelectSoundings.Text = "Valitse tutkimukset <";
            this.buttonSelectSoundings.Click += new System.EventHandler(this.buttonSelectSoundings_Click);
            // 
            // labelSelection
            // 
            this.labelSelection.Location = new System.Drawing.Point(10, 72);
            this.labelSelection.Size = new System.Drawing.Size(298, 18);
            // 
            // groupBoxScale
            // 
            this.groupBoxScale.Controls.Add(this.labelVertical);
            this.groupBoxScale.Controls.Add(this.textBoxVerticalScale);
            this.groupBoxScale.Controls.Add(this.checkBoxAutomaticScale);
            this.groupBoxScale.Location = new System.Drawing.Point(12, 144);
            this.groupBoxScale.Size = new System.Drawing.Size(318, 74);
            this.groupBoxScale.TabIndex = 2;
            this.groupBoxScale.Text = "Pystymittakaava";
            // 
            // labelVertical
            // 
            this.labelVertical.AutoSize = true;
            this.labelVertical.Location = new System.Drawing.Point(10, 22);
            this.labelVertical.Text = "1:";
            // 
            // textBoxVerticalScale
            // 
            this.textBoxVerticalScale.Location = new System.Drawing.Point(30, 19);
            this.textBoxVerticalScale.Size = new System.Drawing.Size(80, 20);
            this.textBoxVerticalScale.TabIndex = 0;
            // 
            // checkBoxAutomaticScale
            // 
            this.checkBoxAutomaticScale.AutoSize = true;
            this.checkBoxAutomaticScale.Location = new System.Drawing.Point(10, 46);
            this.checkBoxAutomaticScale.Text = "Automaattinen mittakaava";
            this.checkBoxAutomaticScale.TabIndex = 1;
            // 
            // checkBoxSamePointToOne
            // 
            this.checkBoxSamePointToOne.AutoSize = true;
            this.checkBoxSamePointToOne.Location = new System.Drawing.Point(12, 226);
            this.checkBoxSamePointToOne.Text = "Saman pisteen tutkimukset samalle lomakkeelle";
            this.checkBoxSamePointToOne.TabIndex = 3;
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(176, 254);
            this.buttonOK.Size = new System.Drawing.Size(72, 23);
            this.buttonOK.TabIndex = 4;
            this.buttonOK.Text = "Ok";
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(258, 254);
            this.buttonCancel.Size = new System.Drawing.Size(72, 23);
            this.buttonCancel.TabIndex = 5;
            this.buttonCancel.Text = "Cancel";
            // 
            // SoundingsSheet
            // 
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(341, 288);
            this.Controls.Add(this.labelSheetProject);
            this.Controls.Add(this.comboBoxProjects);
            this.Controls.Add(this.buttonSettings);
            this.Controls.Add(this.groupBoxSelection);
            this.Controls.Add(this.groupBoxScale);
            this.Controls.Add(this.checkBoxSamePointToOne);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SoundingsSheet";
            this.Text = "Tutkimuslomakkeet";
            this.groupBoxSelection.ResumeLayout(false);
            this.groupBoxSelection.PerformLayout();
            this.groupBoxScale.ResumeLayout(false);
            this.groupBoxScale.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label labelSheetProject;
        private System.Windows.Forms.ComboBox comboBoxProjects;
        private System.Windows.Forms.Button buttonSettings;
        private System.Windows.Forms.GroupBox groupBoxSelection;
        private System.Windows.Forms.RadioButton radioButtonArea;
        private System.Windows.Forms.Button buttonArea;
        private System.Windows.Forms.RadioButton radioButtonSoundings;
        private System.Windows.Forms.Button buttonSelectSoundings;
        private System.Windows.Forms.Label labelSelection;
        private System.Windows.Forms.GroupBox groupBoxScale;
        private System.Windows.Forms.Label labelVertical;
        private System.Windows.Forms.TextBox textBoxVerticalScale;
        private System.Windows.Forms.CheckBox checkBoxAutomaticScale;
        private System.Windows.Forms.CheckBox checkBoxSamePointToOne;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
    }
}
