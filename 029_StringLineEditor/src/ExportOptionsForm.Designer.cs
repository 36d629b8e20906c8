namespace StringLineEditor
{
    partial class ExportOptionsForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
        private System.Windows.Forms.CheckBox checkBoxWriteNewFile;
        private System.Windows.Forms.CheckBox checkBoxIsIM3;
        private System.Windows.Forms.CheckBox checkBoxIsSourceData;
        private System.Windows.Forms.CheckBox checkBoxEraseIrregularLinesFromFile;
        private System.Windows.Forms.CheckBox checkBoxEraseSourceDataFromFile;
        private System.Windows.Forms.CheckBox checkBoxEraseSurfacesFromFile;
        private System.Windows.Forms.CheckBox checkBoxRemoveDuplicateTriangles;
        private System.Windows.Forms.Label labelSurfaceCodingSystem;
        private System.Windows.Forms.ComboBox comboBoxSurfaceCodingSystem;
        private System.Windows.Forms.Label labelSurfaceCode;
        private System.Windows.Forms.TextBox textBoxSurfaceCode;
        private System.Windows.Forms.Label labelSurfaceName;
        private System.Windows.Forms.TextBox textBoxSurfaceName;
        private System.Windows.Forms.Label labelProjectName;
        private System.Windows.Forms.TextBox textBoxProjectName;
        private System.Windows.Forms.Label labelProjectDesc;
        private System.Windows.Forms.TextBox textBoxProjectDesc;
        private System.Windows.Forms.Label labelCreatedByName;
        private System.Windows.Forms.TextBox textBoxCreatedByName;
        private System.Windows.Forms.Label labelCreatedByEmail;
        private System.Windows.Forms.TextBox textBoxCreatedByEmail;
        private System.Windows.Forms.Label labelCreatedByCompany;
        private System.Windows.Forms.TextBox textBoxCreatedByCompany;
        private System.Windows.Forms.Label labelCreatedByCompanyUrl;
        private System.Windows.Forms.TextBox textBoxCreatedByCompanyUrl;
        private System.Windows.Forms.Label labelCsEpsgName;
        private System.Windows.Forms.TextBox textBoxCsEpsgName;
        private System.Windows.Forms.Label labelCsEpsgCode;
        private System.Windows.Forms.TextBox textBoxCsEpsgCode;
        private System.Windows.Forms.Label labelCsHorizontalName;
        private System.Windows.Forms.TextBox textBoxCsHorizontalName;
        private System.Windows.Forms.Label labelCsVerticalName;
        private System.Windows.Forms.TextBox textBoxCsVerticalName;
        private System.Windows.Forms.Label labelRoadwayName;
        private System.Windows.Forms.TextBox textBoxRoadwayName;
        private System.Windows.Forms.Label labelRoadwayDesc;
        private System.Windows.Forms.TextBox textBoxRoadwayDesc;
        private System.Windows.Forms.Label labelAlignmentRefs;
        private System.Windows.Forms.TextBox textBoxAlignmentRefs;
        private System.Windows.Forms.Label labelPlanFeaturesName;
        private System.Windows.Forms.TextBox textBoxPlanFeaturesName;
        private System.Windows.Forms.Button buttonOk;
        private System.Windows.Forms.Button buttonCancel;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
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
            this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.checkBoxWriteNewFile = new System.Windows.Forms.CheckBox();
            this.checkBoxIsIM3 = new System.Windows.Forms.CheckBox();
            this.checkBoxIsSourceData = new System.Windows.Forms.CheckBox();
            this.checkBoxEraseIrregularLinesFromFile = new System.Windows.Forms.CheckBox();
            this.checkBoxEraseSourceDataFromFile = new System.Windows.Forms.CheckBox();
            this.checkBoxEraseSurfacesFromFile = new System.Windows.Forms.CheckBox();
            this.checkBoxRemoveDuplicateTriangles = new System.Windows.Forms.CheckBox();
            this.labelSurfaceCodingSystem = new System.Windows.Forms.Label();
            this.comboBoxSurfaceCodingSystem = new System.Windows.Forms.ComboBox();
            this.labelSurfaceCode = new System.Windows.Forms.Label();
            this.textBoxSurfaceCode = new System.Windows.Forms.TextBox();
            this.labelSurfaceName = new System.Windows.Forms.Label();
            this.textBoxSurfaceName = new System.Windows.Forms.TextBox();
            this.labelProjectName = new System.Windows.Forms.Label();
            this.textBoxProjectName = new System.Windows.Forms.TextBox();
            this.labelProjectDesc = new System.Windows.Forms.Label();
            this.textBoxProjectDesc = new System.Windows.Forms.TextBox();
            this.labelCreatedByName = new System.Windows.Forms.Label();
            this.textBoxCreatedByName = new System.Windows.Forms.TextBox();
            this.labelCreatedByEmail = new System.Windows.Forms.Label();
            this.textBoxCreatedByEmail = new System.Windows.Forms.TextBox();
            this.labelCreatedByCompany = new System.Windows.Forms.Label();
            this.textBoxCreatedByCompany = new System.Windows.Forms.TextBox();
            this.labelCreatedByCompanyUrl = new System.Windows.Forms.Label();
            this.textBoxCreatedByCompanyUrl = new System.Windows.Forms.TextBox();
            this.labelCsEpsgName = new System.Windows.Forms.Label();
            this.textBoxCsEpsgName = new System.Windows.Forms.TextBox();
            this.labelCsEpsgCode = new System.Windows.Forms.Label();
            this.textBoxCsEpsgCode = new System.Windows.Forms.TextBox();
            this.labelCsHorizontalName = new System.Windows.Forms.Label();
            this.textBoxCsHorizontalName = new System.Windows.Forms.TextBox();
            this.labelCsVerticalName = new System.Windows.Forms.Label();
            this.textBoxCsVerticalName = new System.Windows.Forms.TextBox();
            this.labelRoadwayName = new System.Windows.Forms.Label();
            this.textBoxRoadwayName = new System.Windows.Forms.TextBox();
            this.labelRoadwayDesc = new System.Windows.Forms.Label();
            this.textBoxRoadwayDesc = new System.Windows.Forms.TextBox();
            this.labelAlignmentRefs = new System.Windows.Forms.Label();
            this.textBoxAlignmentRefs = new System.Windows.Forms.TextBox();
            this.labelPlanFeaturesName = new System.Windows.Forms.Label();
            this.textBoxPlanFeaturesName = new System.Windows.Forms.TextBox();
            this.buttonOk = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.tableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel
            // 
            this.tableLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel.AutoScroll = true;
            this.tableLayoutPanel.ColumnCount = 2;
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 160F));
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel.Controls.Add(this.checkBoxWriteNewFile, 0, 0);
            this.tableLayoutPanel.SetColumnSpan(this.checkBoxWriteNewFile, 2);
            this.tableLayoutPanel.Controls.Add(this.checkBoxIsIM3, 0, 1);
            this.tableLayoutPanel.SetColumnSpan(this.checkBoxIsIM3, 2);
            this.tableLayoutPanel.Controls.Add(this.checkBoxIsSourceData, 0, 2);
            this.tableLayoutPanel.SetColumnSpan(this.checkBoxIsSourceData, 2);
            this.tableLayoutPanel.Controls.Add(this.checkBoxEraseIrregularLinesFromFile, 0, 3);
            this.tableLayoutPanel.SetColumnSpan(this.checkBoxEraseIrregularLinesFromFile, 2);
            this.tableLayoutPanel.Controls.Add(this.checkBoxEraseSourceDataFromFile, 0, 4);
            this.tableLayoutPanel.SetColumnSpan(this.checkBoxEraseSourceDataFromFile, 2);
            this.tableLayoutPanel.Controls.Add(this.checkBoxEraseSurfacesFromFile, 0, 5);
            this.tableLayoutPanel.SetColumnSpan(this.checkBoxEraseSurfacesFromFile, 2);
            this.tableLayoutPanel.Controls.Add(this.checkBoxRemoveDuplicateTriangles, 0, 6);
            this.tableLayoutPanel.SetColumnSpan(this.checkBoxRemoveDuplicateTriangles, 2);
            this.tableLayoutPanel.Controls.Add(this.labelSurfaceCodingSystem, 0, 7);
            this.tableLayoutPanel.Controls.Add(this.comboBoxSurfaceCodingSystem, 1, 7);
            this.tableLayoutPanel.Controls.Add(this.labelSurfaceCode, 0, 8);
            this.tableLayoutPanel.Controls.Add(this.textBoxSurfaceCode, 1, 8);
            this.tableLayoutPanel.Controls.Add(this.labelSurfaceName, 0, 9);
            this.tableLayoutPanel.Controls.Add(this.textBoxSurfaceName, 1, 9);
            this.tableLayoutPanel.Controls.Add(this.labelProjectName, 0, 10);
            this.tableLayoutPanel.Controls.Add(this.textBoxProjectName, 1, 10);
            this.tableLayoutPanel.Controls.Add(this.labelProjectDesc, 0, 11);
            this.tableLayoutPanel.Controls.Add(this.textBoxProjectDesc, 1, 11);
            this.tableLayoutPanel.Controls.Add(this.labelCreatedByName, 0, 12);
            this.tableLayoutPanel.Controls.Add(this.textBoxCreatedByName, 1, 12);
            this.tableLayoutPanel.Controls.Add(this.labelCreatedByEmail, 0, 13);
            this.tableLayoutPanel.Controls.Add(this.textBoxCreatedByEmail, 1, 13);
            this.tableLayoutPanel.Controls.Add(this.labelCreatedByCompany, 0, 14);
            this.tableLayoutPanel.Controls.Add(this.textBoxCreatedByCompany, 1, 14);
            this.tableLayoutPanel.Controls.Add(this.labelCreatedByCompanyUrl, 0, 15);
            this.tableLayoutPanel.Controls.Add(this.textBoxCreatedByCompanyUrl, 1, 15);
            this.tableLayoutPanel.Controls.Add(this.labelCsEpsgName, 0, 16);
            this.tableLayoutPanel.Controls.Add(this.textBoxCsEpsgName, 1, 16);
            this.tableLayoutPanel.Controls.Add(this.labelCsEpsgCode, 0, 17);
            this.tableLayoutPanel.Controls.Add(this.textBoxCsEpsgCode, 1, 17);
            this.tableLayoutPanel.Controls.Add(this.labelCsHorizontalName, 0, 18);
            this.tableLayoutPanel.Controls.Add(this.textBoxCsHorizontalName, 1, 18);
            this.tableLayoutPanel.Controls.Add(this.labelCsVerticalName, 0, 19);
            this.tableLayoutPanel.Controls.Add(this.textBoxCsVerticalName, 1, 19);
            this.tableLayoutPanel.Controls.Add(this.labelRoadwayName, 0, 20);
            this.tableLayoutPanel.Controls.Add(this.textBoxRoadwayName, 1, 20);
            this.tableLayoutPanel.Controls.Add(this.labelRoadwayDesc, 0, 21);
            this.tableLayoutPanel.Controls.Add(this.textBoxRoadwayDesc, 1, 21);
            this.tableLayoutPanel.Controls.Add(this.labelAlignmentRefs, 0, 22);
            this.tableLayoutPanel.Controls.Add(this.textBoxAlignmentRefs, 1, 22);
            this.tableLayoutPanel.Controls.Add(this.labelPlanFeaturesName, 0, 23);
            this.tableLayoutPanel.Controls.Add(this.textBoxPlanFeaturesName, 1, 23);
            this.tableLayoutPanel.Location = new System.Drawing.Point(12, 12);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            this.tableLayoutPanel.RowCount = 24;
            this.tableLayoutPanel.Size = new System.Drawing.Size(416, 632);
            this.tableLayoutPanel.TabIndex = 0;
            // 
            // checkBoxWriteNewFile
            // 
            this.checkBoxWriteNewFile.AutoSize = true;
            this.checkBoxWriteNewFile.Name = "checkBoxWriteNewFile";
            this.checkBoxWriteNewFile.TabIndex = 1;
            this.checkBoxWriteNewFile.Text = "Kirjoitetaan uusi tiedosto";
            this.checkBoxWriteNewFile.UseVisualStyleBackColor = true;
            // 
            // checkBoxIsIM3
            // 
            this.checkBoxIsIM3.AutoSize = true;
            this.checkBoxIsIM3.Name = "checkBoxIsIM3";
            this.checkBoxIsIM3.TabIndex = 2;
            this.checkBoxIsIM3.Text = "InfraModel 3.0.1 (muuten 4.0.4)";
            this.checkBoxIsIM3.UseVisualStyleBackColor = true;
            // 
            // checkBoxIsSourceData
            // 
            this.checkBoxIsSourceData.AutoSize = true;
            this.checkBoxIsSourceData.Name = "checkBoxIsSourceData";
            this.checkBoxIsSourceData.TabIndex = 3;
            this.checkBoxIsSourceData.Text = "Taiteviivat pinnan lähtötietoina";
            this.checkBoxIsSourceData.UseVisualStyleBackColor = true;
            // 
            // checkBoxEraseIrregularLinesFromFile
            // 
            this.checkBoxEraseIrregularLinesFromFile.AutoSize = true;
            this.checkBoxEraseIrregularLinesFromFile.Name = "checkBoxEraseIrregularLinesFromFile";
            this.checkBoxEraseIrregularLinesFromFile.TabIndex = 4;
            this.checkBoxEraseIrregularLinesFromFile.Text = "Poistetaan tiedoston vanhat taiteviivat";
            this.checkBoxEraseIrregularLinesFromFile.UseVisualStyleBackColor = true;
            // 
            // checkBoxEraseSourceDataFromFile
            // 
            this.checkBoxEraseSourceDataFromFile.AutoSize = true;
            this.checkBoxEraseSourceDataFromFile.Name = "checkBoxEraseSourceDataFromFile";
            this.checkBoxEraseSourceDataFromFile.TabIndex = 5;
            this.checkBoxEraseSourceDataFromFile.Text = "Poistetaan tiedoston pintojen lähtötiedot";
            this.checkBoxEraseSourceDataFromFile.UseVisualStyleBackColor = true;
            // 
            // checkBoxEraseSurfacesFromFile
            // 
            this.checkBoxEraseSurfacesFromFile.AutoSize = true;
            this.checkBoxEraseSurfacesFromFile.Name = "checkBoxEraseSurfacesFromFile";
            this.checkBoxEraseSurfacesFromFile.TabIndex = 6;
            this.checkBoxEraseSurfacesFromFile.Text = "Poistetaan tiedoston pinnat";
            this.checkBoxEraseSurfacesFromFile.UseVisualStyleBackColor = true;
            // 
            // checkBoxRemoveDuplicateTriangles
            // 
            this.checkBoxRemoveDuplicateTriangles.AutoSize = true;
            this.checkBoxRemoveDuplicateTriangles.Name = "checkBoxRemoveDuplicateTriangles";
            this.checkBoxRemoveDuplicateTriangles.TabIndex = 7;
            this.checkBoxRemoveDuplicateTriangles.Text = "Poistetaan duplikaattikolmiot";
            this.checkBoxRemoveDuplicateTriangles.UseVisualStyleBackColor = true;
            // 
            // labelSurfaceCodingSystem
            // 
            this.labelSurfaceCodingSystem.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labelSurfaceCodingSystem.AutoSize = true;
            this.labelSurfaceCodingSystem.Name = "labelSurfaceCodingSystem";
            this.labelSurfaceCodingSystem.TabIndex = 8;
            this.labelSurfaceCodingSystem.Text = "Pinnan koodisto";
            // 
            // comboBoxSurfaceCodingSystem
            // 
            this.comboBoxSurfaceCodingSystem.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxSurfaceCodingSystem.FormattingEnabled = true;
            this.comboBoxSurfaceCodingSystem.Items.AddRange(new object[] {
            "surfaceCoding",
            "infraCoding",
            "terrainCoding"});
            this.comboBoxSurfaceCodingSystem.Name = "comboBoxSurfaceCodingSystem";
            this.comboBoxSurfaceCodingSystem.TabIndex = 9;
            // 
            // labelSurfaceCode
            // 
            this.labelSurfaceCode.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labelSurfaceCode.AutoSize = true;
            this.labelSurfaceCode.Name = "labelSurfaceCode";
            this.labelSurfaceCode.TabIndex = 10;
            this.labelSurfaceCode.Text = "Pinnan koodi";
            // 
            // textBoxSurfaceCode
            // 
            this.textBoxSurfaceCode.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxSurfaceCode.Name = "textBoxSurfaceCode";
            this.textBoxSurfaceCode.TabIndex = 11;
            // 
            // labelSurfaceName
            // 
            this.labelSurfaceName.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labelSurfaceName.AutoSize = true;
            this.labelSurfaceName.Name = "labelSurfaceName";
            this.labelSurfaceName.TabIndex = 12;
            this.labelSurfaceName.Text = "Pinnan nimi";
            // 
            // textBoxSurfaceName
            // 
            this.textBoxSurfaceName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxSurfaceName.Name = "textBoxSurfaceName";
            this.textBoxSurfaceName.TabIndex = 13;
            // 
            // labelProjectName
            // 
            this.labelProjectName.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labelProjectName.AutoSize = true;
            this.labelProjectName.Name = "labelProjectName";
            this.labelProjectName.TabIndex = 14;
            this.labelProjectName.Text = "Projektin nimi";
            // 
            // textBoxProjectName
            // 
            this.textBoxProjectName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxProjectName.Name = "textBoxProjectName";
            this.textBoxProjectName.TabIndex = 15;
            // 
            // labelProjectDesc
            // 
            this.labelProjectDesc.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labelProjectDesc.AutoSize = true;
            this.labelProjectDesc.Name = "labelProjectDesc";
            this.labelProjectDesc.TabIndex = 16;
            this.labelProjectDesc.Text = "Projektin kuvaus";
            // 
            // textBoxProjectDesc
            // 
            this.textBoxProjectDesc.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxProjectDesc.Name = "textBoxProjectDesc";
            this.textBoxProjectDesc.TabIndex = 17;
            // 
            // labelCreatedByName
            // 
            this.labelCreatedByName.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labelCreatedByName.AutoSize = true;
            this.labelCreatedByName.Name = "labelCreatedByName";
            this.labelCreatedByName.TabIndex = 18;
            this.labelCreatedByName.Text = "Tekijä";
            // 
            // textBoxCreatedByName
            // 
            this.textBoxCreatedByName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxCreatedByName.Name = "textBoxCreatedByName";
            this.textBoxCreatedByName.TabIndex = 19;
            // 
            // labelCreatedByEmail
            // 
            this.labelCreatedByEmail.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labelCreatedByEmail.AutoSize = true;
            this.labelCreatedByEmail.Name = "labelCreatedByEmail";
            this.labelCreatedByEmail.TabIndex = 20;
            this.labelCreatedByEmail.Text = "Sähköposti";
            // 
            // textBoxCreatedByEmail
            // 
            this.textBoxCreatedByEmail.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxCreatedByEmail.Name = "textBoxCreatedByEmail";
            this.textBoxCreatedByEmail.TabIndex = 21;
            // 
            // labelCreatedByCompany
            // 
            this.labelCreatedByCompany.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labelCreatedByCompany.AutoSize = true;
            this.labelCreatedByCompany.Name = "labelCreatedByCompany";
            this.labelCreatedByCompany.TabIndex = 22;
            this.labelCreatedByCompany.Text = "Yritys";
            // 
            // textBoxCreatedByCompany
            // 
            this.textBoxCreatedByCompany.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxCreatedByCompany.Name = "textBoxCreatedByCompany";
            this.textBoxCreatedByCompany.TabIndex = 23;
            // 
            // labelCreatedByCompanyUrl
            // 
            this.labelCreatedByCompanyUrl.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labelCreatedByCompanyUrl.AutoSize = true;
            this.labelCreatedByCompanyUrl.Name = "labelCreatedByCompanyUrl";
            this.labelCreatedByCompanyUrl.TabIndex = 24;
            this.labelCreatedByCompanyUrl.Text = "Yrityksen www-osoite";
            // 
            // textBoxCreatedByCompanyUrl
            // 
            this.textBoxCreatedByCompanyUrl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxCreatedByCompanyUrl.Name = "textBoxCreatedByCompanyUrl";
            this.textBoxCreatedByCompanyUrl.TabIndex = 25;
            // 
            // labelCsEpsgName
            // 
            this.labelCsEpsgName.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labelCsEpsgName.AutoSize = true;
            this.labelCsEpsgName.Name = "labelCsEpsgName";
            this.labelCsEpsgName.TabIndex = 26;
            this.labelCsEpsgName.Text = "Koordinaatisto";
            // 
            // textBoxCsEpsgName
            // 
            this.textBoxCsEpsgName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxCsEpsgName.Name = "textBoxCsEpsgName";
            this.textBoxCsEpsgName.TabIndex = 27;
            // 
            // labelCsEpsgCode
            // 
            this.labelCsEpsgCode.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labelCsEpsgCode.AutoSize = true;
            this.labelCsEpsgCode.Name = "labelCsEpsgCode";
            this.labelCsEpsgCode.TabIndex = 28;
            this.labelCsEpsgCode.Text = "EPSG-koodi";
            // 
            // textBoxCsEpsgCode
            // 
            this.textBoxCsEpsgCode.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxCsEpsgCode.Name = "textBoxCsEpsgCode";
            this.textBoxCsEpsgCode.TabIndex = 29;
            // 
            // labelCsHorizontalName
            // 
            this.labelCsHorizontalName.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labelCsHorizontalName.AutoSize = true;
            this.labelCsHorizontalName.Name = "labelCsHorizontalName";
            this.labelCsHorizontalName.TabIndex = 30;
            this.labelCsHorizontalName.Text = "Tasokoordinaatisto";
            // 
            // textBoxCsHorizontalName
            // 
            this.textBoxCsHorizontalName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxCsHorizontalName.Name = "textBoxCsHorizontalName";
            this.textBoxCsHorizontalName.TabIndex = 31;
            // 
            // labelCsVerticalName
            // 
            this.labelCsVerticalName.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labelCsVerticalName.AutoSize = true;
            this.labelCsVerticalName.Name = "labelCsVerticalName";
            this.labelCsVerticalName.TabIndex = 32;
            this.labelCsVerticalName.Text = "Korkeusjärjestelmä";
            // 
            // textBoxCsVerticalName
            // 
            this.textBoxCsVerticalName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxCsVerticalName.Name = "textBoxCsVerticalName";
            this.textBoxCsVerticalName.TabIndex = 33;
            // 
            // labelRoadwayName
            // 
            this.labelRoadwayName.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labelRoadwayName.AutoSize = true;
            this.labelRoadwayName.Name = "labelRoadwayName";
            this.labelRoadwayName.TabIndex = 34;
            this.labelRoadwayName.Text = "Väylän nimi";
            // 
            // textBoxRoadwayName
            // 
            this.textBoxRoadwayName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxRoadwayName.Name = "textBoxRoadwayName";
            this.textBoxRoadwayName.TabIndex = 35;
            // 
            // labelRoadwayDesc
            // 
            this.labelRoadwayDesc.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labelRoadwayDesc.AutoSize = true;
            this.labelRoadwayDesc.Name = "labelRoadwayDesc";
            this.labelRoadwayDesc.TabIndex = 36;
            this.labelRoadwayDesc.Text = "Väylän kuvaus";
            // 
            // textBoxRoadwayDesc
            // 
            this.textBoxRoadwayDesc.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxRoadwayDesc.Name = "textBoxRoadwayDesc";
            this.textBoxRoadwayDesc.TabIndex = 37;
            // 
            // labelAlignmentRefs
            // 
            this.labelAlignmentRefs.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labelAlignmentRefs.AutoSize = true;
            this.labelAlignmentRefs.Name = "labelAlignmentRefs";
            this.labelAlignmentRefs.TabIndex = 38;
            this.labelAlignmentRefs.Text = "Väylän linjat";
            // 
            // textBoxAlignmentRefs
            // 
            this.textBoxAlignmentRefs.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxAlignmentRefs.Name = "textBoxAlignmentRefs";
            this.textBoxAlignmentRefs.TabIndex = 39;
            // 
            // labelPlanFeaturesName
            // 
            this.labelPlanFeaturesName.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labelPlanFeaturesName.AutoSize = true;
            this.labelPlanFeaturesName.Name = "labelPlanFeaturesName";
            this.labelPlanFeaturesName.TabIndex = 40;
            this.labelPlanFeaturesName.Text = "Väylävarusteiden nimi";
            // 
            // textBoxPlanFeaturesName
            // 
            this.textBoxPlanFeaturesName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxPlanFeaturesName.Name = "textBoxPlanFeaturesName";
            this.textBoxPlanFeaturesName.TabIndex = 41;
            // 
            // buttonOk
            // 
            this.buttonOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOk.Location = new System.Drawing.Point(12, 656);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(75, 23);
            this.buttonOk.TabIndex = 42;
            this.buttonOk.Text = "Ok";
            this.buttonOk.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(104, 656);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 43;
            this.buttonCancel.Text = "Peruuta";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // ExportOptionsForm
            // 
            this.AcceptButton = this.buttonOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(440, 691);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.tableLayoutPanel);
            this.Name = "ExportOptionsForm";
            this.Text = "InfraModel-tiedoston kirjoitus";
            this.tableLayoutPanel.ResumeLayout(false);
            this.tableLayoutPanel.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
