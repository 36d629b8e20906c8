namespace Cyvovo.Beldalio.SolteVel
{
    partial class SoundingsProfile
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
            this.labelProfileProject = new System.Windows.Forms.Label();
            this.comboBoxProjects = new System.Windows.Forms.ComboBox();
            this.buttonSettings = new System.Windows.Forms.Button();
            this.groupBoxSides = new System.Windows.Forms.GroupBox();
            this.labelLeft = new System.Windows.Forms.Label();
            this.textBoxLeft = new System.Windows.Forms.TextBox();
            this.labelRight = new System.Windows.Forms.Label();
            this.textBoxRight = new System.Windows.Forms.TextBox();
            this.labelInfo = new System.Windows.Forms.Label();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.groupBoxSides.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelProfileProject
            // 
            this.labelProfileProject.AutoSize = true;
            this.labelProfileProject.Location = new System.Drawing.Point(12, 15);
            this.labelProfileProject.Text = "Projekti:";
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
            this.buttonSettings.TabIndex = 4;
            this.buttonSettings.Text = "Asetukset..";
            this.buttonSettings.Click += new System.EventHandler(this.buttonSettings_Click);
            // 
            // groupBoxSides
            // 
            this.groupBoxSides.Controls.Add(this.labelLeft);
            this.groupBoxSides.Controls.Add(this.textBoxLeft);
            this.groupBoxSides.Controls.Add(this.labelRight);
            this.groupBoxSides.Controls.Add(this.textBoxRight);
            this.groupBoxSides.Location = new System.Drawing.Point(12, 42);
            this.groupBoxSides.Size = new System.Drawing.Size(318, 74);
            this.groupBoxSides.TabIndex = 1;
            this.groupBoxSides.Text = "Sivuetäisyydet linjasta";
            // 
            // labelLeft
            // 
            this.labelLeft.AutoSize = true;
            this.labelLeft.Location = new System.Drawing.Point(10, 22);
            this.labelLeft.Text = "Vasemmalle [m]:";
            // 
            // textBoxLeft
            // 
            this.textBoxLeft.Location = new System.Drawing.Point(180, 19);
            this.textBoxLeft.Size = new System.Drawing.Size(80, 20);
            this.textBoxLeft.TabIndex = 0;
            // 
            // labelRight
            // 
            this.labelRight.AutoSize = true;
            this.labelRight.Location = new System.Drawing.Point(10, 48);
            this.labelRight.Text = "Oikealle [m]:";
            // 
            // textBoxRight
            // 
            this.textBoxRight.Location = new System.Drawing.Point(180, 45);
            this.textBoxRight.Size = new System.Drawing.Size(80, 20);
            this.textBoxRight.TabIndex = 1;
            // 
            // labelInfo
            // 
            this.labelInfo.Location = new System.Drawing.Point(12, 124);
            this.labelInfo.Size = new System.Drawing.Size(318, 30);
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(176, 160);
            this.buttonOK.Size = new System.Drawing.Size(72, 23);
            this.buttonOK.TabIndex = 2;
            this.buttonOK.Text = "Ok";
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(258, 160);
            this.buttonCancel.Size = new System.Drawing.Size(72, 23);
            this.buttonCancel.TabIndex = 3;
            this.buttonCancel.Text = "Cancel";
            // 
            // SoundingsProfile
            // 
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(341, 194);
            this.Controls.Add(this.labelProfileProject);
            this.Controls.Add(this.comboBoxProjects);
            this.Controls.Add(this.buttonSettings);
            this.Controls.Add(this.groupBoxSides);
            this.Controls.Add(this.labelInfo);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SoundingsProfile";
            this.Text = "Pituusleikkaus";
            this.groupBoxSides.ResumeLayout(false);
            this.groupBoxSides.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label labelProfileProject;
        private System.Windows.Forms.ComboBox comboBoxProjects;
        private System.Windows.Forms.Button buttonSettings;
        private System.Windows.Forms.GroupBox groupBoxSides;
        private System.Windows.Forms.Label labelLeft;
        private System.Windows.Forms.TextBox textBoxLeft;
        private System.Windows.Forms.Label labelRight;
        private System.Windows.Forms.TextBox textBoxRight;
        private System.Windows.Forms.Label labelInfo;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
    }
}
