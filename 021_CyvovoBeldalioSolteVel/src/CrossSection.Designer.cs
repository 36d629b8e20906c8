namespace Cyvovo.Beldalio.SolteVel
{
    partial class CrossSection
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
            this.labelProject = new System.Windows.Forms.Label();
            this.comboBoxProjects = new System.Windows.Forms.ComboBox();
            this.buttonSettings = new System.Windows.Forms.Button();
            this.groupBoxArea = new System.Windows.Forms.GroupBox();
            this.labelBackward = new System.Windows.Forms.Label();
            this.textBoxBackward = new System.Windows.Forms.TextBox();
            this.labelForward = new System.Windows.Forms.Label();
            this.textBoxForward = new System.Windows.Forms.TextBox();
            this.labelMarkingScale = new System.Windows.Forms.Label();
            this.textBoxMarkingScale = new System.Windows.Forms.TextBox();
            this.labelInfo = new System.Windows.Forms.Label();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.groupBoxArea.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelProject
            // 
            this.labelProject.AutoSize = true;
            this.labelProject.Location = new System.Drawing.Point(12, 15);
            this.labelProject.Name = "labelProject";
            this.labelProject.Text = "Projekti:";
            // 
            // comboBoxProjects
            // 
            this.comboBoxProjects.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            this.comboBoxProjects.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
            this.comboBoxProjects.Location = new System.Drawing.Point(70, 12);
            this.comboBoxProjects.Name = "comboBoxProjects";
            this.comboBoxProjects.Size = new System.Drawing.Size(160, 21);
            this.comboBoxProjects.TabIndex = 0;
            this.comboBoxProjects.SelectedIndexChanged += new System.EventHandler(this.comboBoxProjects_SelectedIndexChanged);
            this.comboBoxProjects.Validated += new System.EventHandler(this.comboBoxProjects_SelectedIndexChanged);
            // 
            // buttonSettings
            // 
            this.buttonSettings.Location = new System.Drawing.Point(254, 11);
            this.buttonSettings.Name = "buttonSettings";
            this.buttonSettings.Size = new System.Drawing.Size(76, 23);
            this.buttonSettings.TabIndex = 4;
            this.buttonSettings.Text = "Asetukset..";
            this.buttonSettings.UseVisualStyleBackColor = true;
            this.buttonSettings.Click += new System.EventHandler(this.buttonSettings_Click);
            // 
            // groupBoxArea
            // 
            this.groupBoxArea.Controls.Add(this.labelBackward);
            this.groupBoxArea.Controls.Add(this.textBoxBackward);
            this.groupBoxArea.Controls.Add(this.labelForward);
            this.groupBoxArea.Controls.Add(this.textBoxForward);
            this.groupBoxArea.Controls.Add(this.labelMarkingScale);
            this.groupBoxArea.Controls.Add(this.textBoxMarkingScale);
            this.groupBoxArea.Location = new System.Drawing.Point(12, 42);
            this.groupBoxArea.Name = "groupBoxArea";
            this.groupBoxArea.Size = new System.Drawing.Size(318, 100);
            this.groupBoxArea.TabIndex = 1;
            this.groupBoxArea.TabStop = false;
            this.groupBoxArea.Text = "Hakualue";
            // 
            // labelBackward
            // 
            this.labelBackward.AutoSize = true;
            this.labelBackward.Location = new System.Drawing.Point(10, 22);
            this.labelBackward.Name = "labelBackward";
            this.labelBackward.Text = "Taaksepäin [m]:";
            // 
            // textBoxBackward
            // 
            this.textBoxBackward.Location = new System.Drawing.Point(180, 19);
            this.textBoxBackward.Name = "textBoxBackward";
            this.textBoxBackward.Size = new System.Drawing.Size(80, 20);
            this.textBoxBackward.TabIndex = 0;
            // 
            // labelForward
            // 
            this.labelForward.AutoSize = true;
            this.labelForward.Location = new System.Drawing.Point(10, 48);
            this.labelForward.Name = "labelForward";
            this.labelForward.Text = "Eteenpäin [m]:";
            // 
            // textBoxForward
            // 
            this.textBoxForward.Location = new System.Drawing.Point(180, 45);
            this.textBoxForward.Name = "textBoxForward";
            this.textBoxForward.Size = new System.Drawing.Size(80, 20);
            this.textBoxForward.TabIndex = 1;
            // 
            // labelMarkingScale
            // 
            this.labelMarkingScale.AutoSize = true;
            this.labelMarkingScale.Location = new System.Drawing.Point(10, 74);
            this.labelMarkingScale.Name = "labelMarkingScale";
            this.labelMarkingScale.Text = "Merkintöjen mittakaava 1:";
            // 
            // textBoxMarkingScale
            // 
            this.textBoxMarkingScale.Location = new System.Drawing.Point(180, 71);
            this.textBoxMarkingScale.Name = "textBoxMarkingScale";
            this.textBoxMarkingScale.Size = new System.Drawing.Size(80, 20);
            this.textBoxMarkingScale.TabIndex = 2;
            // 
            // labelInfo
            // 
            this.labelInfo.Location = new System.Drawing.Point(12, 150);
            this.labelInfo.Name = "labelInfo";
            this.labelInfo.Size = new System.Drawing.Size(318, 30);
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(176, 186);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(72, 23);
            this.buttonOK.TabIndex = 2;
            this.buttonOK.Text = "Ok";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(258, 186);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(72, 23);
            this.buttonCancel.TabIndex = 3;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // CrossSection
            // 
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(341, 220);
            this.Controls.Add(this.labelProject);
            this.Controls.Add(this.comboBoxProjects);
            this.Controls.Add(this.buttonSettings);
            this.Controls.Add(this.groupBoxArea);
            this.Controls.Add(this.labelInfo);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CrossSection";
            this.Text = "Poikkileikkaukset";
            this.groupBoxArea.ResumeLayout(false);
            this.groupBoxArea.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label labelProject;
        private System.Windows.Forms.ComboBox comboBoxProjects;
        private System.Windows.Forms.Button buttonSettings;
        private System.Windows.Forms.GroupBox groupBoxArea;
        private System.Windows.Forms.Label labelBackward;
        private System.Windows.Forms.TextBox textBoxBackward;
        private System.Windows.Forms.Label labelForward;
        private System.Windows.Forms.TextBox textBoxForward;
        private System.Windows.Forms.Label labelMarkingScale;
        private System.Windows.Forms.TextBox textBoxMarkingScale;
        private System.Windows.Forms.Label labelInfo;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
    }
}
