namespace Cyvovo.Beldalio.SolteVel
{
    partial class SoundingsPoint
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SoundingsPoint));
            this.buttonSettings = new System.Windows.Forms.Button();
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
            this.comboBoxProjects = new System.Windows.Forms.ComboBox();
            this.labelPointDiagramsProject = new System.Windows.Forms.Label();
            this.groupPointArea = new System.Windows.Forms.GroupBox();
            this.textBoxSelectRadius = new System.Windows.Forms.TextBox();
            this.labelSelectRadius = new System.Windows.Forms.Label();
            this.buttonPointLocation = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.groupBoxScales.SuspendLayout();
            this.groupPointArea.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonSettings
            // 
            this.buttonSettings.Location = new System.Drawing.Point(254, 11);
            this.buttonSettings.Name = "buttonSettings";
            this.buttonSettings.Size = new System.Drawing.Size(76, 23);
            this.buttonSettings.TabIndex = 5;
            this.buttonSettings.Text = "Asetukset..";
            this.buttonSettings.UseVisualStyleBackColor = true;
            this.buttonSettings.Click += new System.EventHandler(this.buttonSettings_Click);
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
            this.groupBoxScales.Size = new System.Drawing.Size(153, 134);
            this.groupBoxScales.TabIndex = 1;
            this.groupBoxScales.TabStop = false;
            this.groupBoxScales.Text = "Mittakaavat";
            // 
            // buttonSelectScale
            // 
            this.buttonSelectScale.Location = new System.Drawing.Point(12, 98);
            this.buttonSelectScale.Name = "buttonSelectScale";
            this.buttonSelectScale.Size = new System.Drawing.Size(129, 23);
            this.buttonSelectScale.TabIndex = 36;
            this.buttonSelectScale.Text = "Hae mittakaavat <";
            this.buttonSelectScale.UseVisualStyleBackColor = true;
            this.buttonSelectScale.Click += new System.EventHandler(this.buttonSelectScale_Click);
            // 
            // labelM1
            // 
            this.labelM1.AutoSize = true;
            this.labelM1.Location = new System.Drawing.Point(64, 20);
            this.labelM1.Name = "labelM1";
            this.labelM1.Size = new System.Drawing.Size(16, 13);
            this.labelM1.TabIndex = 35;
            this.labelM1.Text = "1:";
            this.labelM1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // textBoxMapScale
            // 
            this.textBoxMapScale.Location = new System.Drawing.Point(81, 19);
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
            this.labelV1.Location = new System.Drawing.Point(64, 70);
            this.labelV1.Name = "labelV1";
            this.labelV1.Size = new System.Drawing.Size(16, 13);
            this.labelV1.TabIndex = 32;
            this.labelV1.Text = "1:";
            this.labelV1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelH1
            // 
            this.labelH1.AutoSize = true;
            this.labelH1.Location = new System.Drawing.Point(64, 45);
            this.labelH1.Name = "labelH1";
            this.labelH1.Size = new System.Drawing.Size(16, 13);
            this.labelH1.TabIndex = 29;
            this.labelH1.Text = "1:";
            this.labelH1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // textBoxVerticalScale
            // 
            this.textBoxVerticalScale.Location = new System.Drawing.Point(81, 69);
            this.textBoxVerticalScale.Name = "textBoxVerticalScale";
            this.textBoxVerticalScale.Size = new System.Drawing.Size(59, 20);
            this.textBoxVerticalScale.TabIndex = 2;
            // 
            // textBoxHorizontalScale
            // 
            this.textBoxHorizontalScale.Location = new System.Drawing.Point(81, 44);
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
            // comboBoxProjects
            // 
            this.comboBoxProjects.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            this.comboBoxProjects.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
            this.comboBoxProjects.FormattingEnabled = true;
            this.comboBoxProjects.Location = new System.Drawing.Point(55, 12);
            this.comboBoxProjects.Name = "comboBoxProjects";
            this.comboBoxProjects.Size = new System.Drawing.Size(110, 21);
            this.comboBoxProjects.TabIndex = 0;
            this.comboBoxProjects.SelectedIndexChanged += new System.EventHandler(this.comboBoxProjects_SelectedIndexChanged);
            this.comboBoxProjects.TextChanged += new System.EventHandler(this.comboBoxProjects_TextChanged);
            this.comboBoxProjects.Validated += new System.EventHandler(this.comboBoxProjects_Validated);
            // 
            // labelPointDiagramsProject
            // 
            this.labelPointDiagramsProject.AutoSize = true;
            this.labelPointDiagramsProject.Location = new System.Drawing.Point(9, 13);
            this.labelPointDiagramsProject.Name = "labelPointDiagramsProject";
            this.labelPointDiagramsProject.Size = new System.Drawing.Size(45, 13);
            this.labelPointDiagramsProject.TabIndex = 31;
            this.labelPointDiagramsProject.Text = "Projekti:";
            this.labelPointDiagramsProject.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // groupPointArea
            // 
            this.groupPointArea.Controls.Add(this.textBoxSelectRadius);
            this.groupPointArea.Controls.Add(this.labelSelectRadius);
            this.groupPointArea.Controls.Add(this.buttonPointLocation);
            this.groupPointArea.Location = new System.Drawing.Point(177, 39);
            this.groupPointArea.Name = "groupPointArea";
            this.groupPointArea.Size = new System.Drawing.Size(152, 86);
            this.groupPointArea.TabIndex = 2;
            this.groupPointArea.TabStop = false;
            this.groupPointArea.Text = "Hakuehdot";
            // 
            // textBoxSelectRadius
            // 
            this.textBoxSelectRadius.Location = new System.Drawing.Point(90, 52);
            this.textBoxSelectRadius.Name = "textBoxSelectRadius";
            this.textBoxSelectRadius.Size = new System.Drawing.Size(49, 20);
            this.textBoxSelectRadius.TabIndex = 1;
            this.textBoxSelectRadius.Validated += new System.EventHandler(this.textBoxSelectRadius_Validated);
            // 
            // labelSelectRadius
            // 
            this.labelSelectRadius.AutoSize = true;
            this.labelSelectRadius.Location = new System.Drawing.Point(9, 53);
            this.labelSelectRadius.Name = "labelSelectRadius";
            this.labelSelectRadius.Size = new System.Drawing.Size(76, 13);
            this.labelSelectRadius.TabIndex = 36;
            this.labelSelectRadius.Text = "Hakusäde [m]:";
            // 
            // buttonPointLocation
            // 
            this.buttonPointLocation.Location = new System.Drawing.Point(40, 18);
            this.buttonPointLocation.Name = "buttonPointLocation";
            this.buttonPointLocation.Size = new System.Drawing.Size(100, 23);
            this.buttonPointLocation.TabIndex = 0;
            this.buttonPointLocation.Text = "Pisteen sijainti <";
            this.buttonPointLocation.UseVisualStyleBackColor = true;
            this.buttonPointLocation.Click += new System.EventHandler(this.buttonPointLocation_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(258, 150);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(72, 23);
            this.buttonCancel.TabIndex = 4;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(176, 150);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(72, 23);
            this.buttonOK.TabIndex = 3;
            this.buttonOK.Text = "Ok";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // SoundingsPoint
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(341, 184);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.groupPointArea);
            this.Controls.Add(this.buttonSettings);
            this.Controls.Add(this.groupBoxScales);
            this.Controls.Add(this.comboBoxProjects);
            this.Controls.Add(this.labelPointDiagramsProject);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(357, 223);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(357, 223);
            this.Name = "SoundingsPoint";
            this.Text = "Pistediagrammi";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SoundingsPoint_FormClosing);
            this.groupBoxScales.ResumeLayout(false);
            this.groupBoxScales.PerformLayout();
            this.groupPointArea.ResumeLayout(false);
            this.groupPointArea.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button buttonSettings;
        private System.Windows.Forms.GroupBox groupBoxScales;
        private System.Windows.Forms.Label labelM1;
        private System.Windows.Forms.TextBox textBoxMapScale;
        private System.Windows.Forms.Label labelMapScale;
        private System.Windows.Forms.Label labelV1;
        private System.Windows.Forms.Label labelH1;
        private System.Windows.Forms.TextBox textBoxVerticalScale;
        private System.Windows.Forms.TextBox textBoxHorizontalScale;
        private System.Windows.Forms.Label labelVertical;
        private System.Windows.Forms.Label labelHorizontal;
        private System.Windows.Forms.ComboBox comboBoxProjects;
        private System.Windows.Forms.Label labelPointDiagramsProject;
        private System.Windows.Forms.GroupBox groupPointArea;
        private System.Windows.Forms.Button buttonPointLocation;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.TextBox textBoxSelectRadius;
        private System.Windows.Forms.Label labelSelectRadius;
        private System.Windows.Forms.Button buttonSelectScale;
    }
}
