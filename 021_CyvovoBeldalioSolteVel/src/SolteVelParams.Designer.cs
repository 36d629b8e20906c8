namespace Cyvovo.Beldalio.SolteVel
{
    partial class SolteVelParams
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
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SolteVelParams));
            this.tabControlSettings = new System.Windows.Forms.TabControl();
            this.tabPageSoundingsTypes = new System.Windows.Forms.TabPage();
            this.groupBoxSoundingsTypes = new System.Windows.Forms.GroupBox();
            this.checkBoxHU = new System.Windows.Forms.CheckBox();
            this.npSOptionsDs1 = new Cyvovo.Beldalio.SolteVel.Common.NpSOptionsDs();
            this.checkBoxVPK = new System.Windows.Forms.CheckBox();
            this.checkBoxPS = new System.Windows.Forms.CheckBox();
            this.checkBoxPM = new System.Windows.Forms.CheckBox();
            this.checkBoxCP = new System.Windows.Forms.CheckBox();
            this.checkBoxPR = new System.Windows.Forms.CheckBox();
            this.checkBoxLY = new System.Windows.Forms.CheckBox();
            this.checkBoxPI = new System.Windows.Forms.CheckBox();
            this.checkBoxHV = new System.Windows.Forms.CheckBox();
            this.checkBoxHE = new System.Windows.Forms.CheckBox();
            this.checkBoxVK = new System.Windows.Forms.CheckBox();
            this.checkBoxMW = new System.Windows.Forms.CheckBox();
            this.checkBoxKR = new System.Windows.Forms.CheckBox();
            this.buttonSelectAll = new System.Windows.Forms.Button();
            this.buttonClearAll = new System.Windows.Forms.Button();
            this.checkBoxTU = new System.Windows.Forms.CheckBox();
            this.checkBoxVP = new System.Windows.Forms.CheckBox();
            this.checkBoxNO = new System.Windows.Forms.CheckBox();
            this.checkBoxNE = new System.Windows.Forms.CheckBox();
            this.checkBoxVO = new System.Windows.Forms.CheckBox();
            this.checkBoxPO = new System.Windows.Forms.CheckBox();
            this.checkBoxCU = new System.Windows.Forms.CheckBox();
            this.checkBoxHP = new System.Windows.Forms.CheckBox();
            this.checkBoxKO = new System.Windows.Forms.CheckBox();
            this.checkBoxKE = new System.Windows.Forms.CheckBox();
            this.checkBoxPT = new System.Windows.Forms.CheckBox();
            this.checkBoxSI = new System.Windows.Forms.CheckBox();
            this.checkBoxHK = new System.Windows.Forms.CheckBox();
            this.checkBoxPA = new System.Windows.Forms.CheckBox();
            this.checkBoxTR = new System.Windows.Forms.CheckBox();
            this.tabPageMapSettings = new System.Windows.Forms.TabPage();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.radioButtonSampleUpdated = new System.Windows.Forms.RadioButton();
            this.radioButtonSampleDate = new System.Windows.Forms.RadioButton();
            this.checkBoxByEndDate = new System.Windows.Forms.CheckBox();
            this.dateTimePickerMapStartDate = new System.Windows.Forms.DateTimePicker();
            this.checkBoxByStartDate = new System.Windows.Forms.CheckBox();
            this.dateTimePickerMapEndDate = new System.Windows.Forms.DateTimePicker();
            this.checkBoxMapWorkAbove = new System.Windows.Forms.CheckBox();
            this.checkBoxMapEstimatedSoilType = new System.Windows.Forms.CheckBox();
            this.groupBoxMapGeneralData = new System.Windows.Forms.GroupBox();
            this.checkBoxPistetunnus = new System.Windows.Forms.CheckBox();
            this.checkBoxMapYearText = new System.Windows.Forms.CheckBox();
            this.checkBoxMapSamples = new System.Windows.Forms.CheckBox();
            this.checkBoxMapTermination = new System.Windows.Forms.CheckBox();
            this.checkBoxMapPointId = new System.Windows.Forms.CheckBox();
            this.checkBoxMapCoordinates = new System.Windows.Forms.CheckBox();
            this.groupBoxMapProjOrWork = new System.Windows.Forms.GroupBox();
            this.radioButtonMapWorkNumberId = new System.Windows.Forms.RadioButton();
            this.radioButtonMapNoProjOrWork = new System.Windows.Forms.RadioButton();
            this.radioButtonMapProject = new System.Windows.Forms.RadioButton();
            this.groupBoxMapElevationLevels = new System.Windows.Forms.GroupBox();
            this.checkBoxMapTerminatioLevel = new System.Windows.Forms.CheckBox();
            this.checkBoxMapGroundLevel = new System.Windows.Forms.CheckBox();
            this.tabPageDiagramOptions = new System.Windows.Forms.TabPage();
            this.checkBoxDeltaTriangle = new System.Windows.Forms.CheckBox();
            this.checkBox3dDraw = new System.Windows.Forms.CheckBox();
            this.groupBoxDrawPipe = new System.Windows.Forms.GroupBox();
            this.radioButtonDrawPipeAsLine = new System.Windows.Forms.RadioButton();
            this.radioButtonDrawPipeAsPipe = new System.Windows.Forms.RadioButton();
            this.radioButtonDrawPipeAuto = new System.Windows.Forms.RadioButton();
            this.checkBoxDiaRemarkText = new System.Windows.Forms.CheckBox();
            this.groupBoxDiaGroundWater = new System.Windows.Forms.GroupBox();
            this.checkBoxDiaGWDate = new System.Windows.Forms.CheckBox();
            this.checkBoxDiaGWValue = new System.Windows.Forms.CheckBox();
            this.checkBoxDiaGWLine = new System.Windows.Forms.CheckBox();
            this.groupBoxDiaSoilNotations = new System.Windows.Forms.GroupBox();
            this.checkBoxDiaExploratoryText = new System.Windows.Forms.CheckBox();
            this.checkBoxDiaSoilTypeBorders = new System.Windows.Forms.CheckBox();
            this.checkBoxDiaInterpretedSoilTypes = new System.Windows.Forms.CheckBox();
            this.checkBoxDiaEstimatedSoilTypes = new System.Windows.Forms.CheckBox();
            this.groupBoxDiaElevations = new System.Windows.Forms.GroupBox();
            this.checkBoxDiaTerminationLevel = new System.Windows.Forms.CheckBox();
            this.checkBoxDiaGroundLevel = new System.Windows.Forms.CheckBox();
            this.groupBoxDiaScales = new System.Windows.Forms.GroupBox();
            this.checkBoxDiaSoundingsScales = new System.Windows.Forms.CheckBox();
            this.checkBoxDiaLaboratoryScales = new System.Windows.Forms.CheckBox();
            this.checkBoxDiaScaleOverNotation = new System.Windows.Forms.CheckBox();
            this.groupBoxDiaGeneralDataIds = new System.Windows.Forms.GroupBox();
            this.radioButtonDiaNoProjOrWork = new System.Windows.Forms.RadioButton();
            this.checkBoxDiaGeneralDataInSamples = new System.Windows.Forms.CheckBox();
            this.radioButtonDiaWorkNumberId = new System.Windows.Forms.RadioButton();
            this.radioButtonDiaProjectId = new System.Windows.Forms.RadioButton();
            this.groupBoxDiaGeneralData = new System.Windows.Forms.GroupBox();
            this.checkBoxDiaYearText = new System.Windows.Forms.CheckBox();
            this.checkBoxDiaLeftRightText = new System.Windows.Forms.CheckBox();
            this.checkBoxDiaDistanceText = new System.Windows.Forms.CheckBox();
            this.checkBoxDiaIdentifications = new System.Windows.Forms.CheckBox();
            this.checkBoxDiaCoordinates = new System.Windows.Forms.CheckBox();
            this.tabPageSection = new System.Windows.Forms.TabPage();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.groupBoxSectionBaseFormat = new System.Windows.Forms.GroupBox();
            this.textBoxSectionHorLinesDistance = new System.Windows.Forms.TextBox();
            this.labelDistanceOfHorLines = new System.Windows.Forms.Label();
            this.checkBoxSectionBaseHorizontalLines = new System.Windows.Forms.CheckBox();
            this.textBoxSectionVertLinesDistance = new System.Windows.Forms.TextBox();
            this.labelDistanceOfVertLines = new System.Windows.Forms.Label();
            this.checkBoxSectionBaseVerticalLines = new System.Windows.Forms.CheckBox();
            this.groupBoxSectionGrainCurves = new System.Windows.Forms.GroupBox();
            this.checkBoxCompactGrainCurves = new System.Windows.Forms.CheckBox();
            this.checkBoxDrawGrainCurves = new System.Windows.Forms.CheckBox();
            this.groupBoxSectionSheetPrinting = new System.Windows.Forms.GroupBox();
            this.labelEndDate = new System.Windows.Forms.Label();
            this.labelBeginDate = new System.Windows.Forms.Label();
            this.dateTimePickerEndDate = new System.Windows.Forms.DateTimePicker();
            this.dateTimePickerBeginDate = new System.Windows.Forms.DateTimePicker();
            this.checkBoxSectionGWGraphTimeLimit = new System.Windows.Forms.CheckBox();
            this.checkBoxSectionGroundWaterGraph = new System.Windows.Forms.CheckBox();
            this.checkBoxSectionAnalysisReport = new System.Windows.Forms.CheckBox();
            this.groupBoxSectionDistanceText = new System.Windows.Forms.GroupBox();
            this.radioButtonSectionFbIntersectionUnder = new System.Windows.Forms.RadioButton();
            this.radioButtonSectionFbSoundingsUnder = new System.Windows.Forms.RadioButton();
            this.radioButtonSectionLrIntersectionUnder = new System.Windows.Forms.RadioButton();
            this.radioButtonSectionLrSoundingsUnder = new System.Windows.Forms.RadioButton();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.checkBoxSaveSettings = new System.Windows.Forms.CheckBox();
            this.radioButtonEnglish = new System.Windows.Forms.RadioButton();
            this.radioButtonSwedish = new System.Windows.Forms.RadioButton();
            this.radioButtonFinnish = new System.Windows.Forms.RadioButton();
            this.groupBoxLanguage = new System.Windows.Forms.GroupBox();
            this.tabControlSettings.SuspendLayout();
            this.tabPageSoundingsTypes.SuspendLayout();
            this.groupBoxSoundingsTypes.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.npSOptionsDs1)).BeginInit();
            this.tabPageMapSettings.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.groupBoxMapGeneralData.SuspendLayout();
            this.groupBoxMapProjOrWork.SuspendLayout();
            this.groupBoxMapElevationLevels.SuspendLayout();
            this.tabPageDiagramOptions.SuspendLayout();
            this.groupBoxDrawPipe.SuspendLayout();
            this.groupBoxDiaGroundWater.SuspendLayout();
            this.groupBoxDiaSoilNotations.SuspendLayout();
            this.groupBoxDiaElevations.SuspendLayout();
            this.groupBoxDiaScales.SuspendLayout();
            this.groupBoxDiaGeneralDataIds.SuspendLayout();
            this.groupBoxDiaGeneralData.SuspendLayout();
            this.tabPageSection.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBoxSectionBaseFormat.SuspendLayout();
            this.groupBoxSectionGrainCurves.SuspendLayout();
            this.groupBoxSectionSheetPrinting.SuspendLayout();
            this.groupBoxSectionDistanceText.SuspendLayout();
            this.groupBoxLanguage.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControlSettings
            // 
            this.tabControlSettings.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControlSettings.Controls.Add(this.tabPageSoundingsTypes);
            this.tabControlSettings.Controls.Add(this.tabPageMapSettings);
            this.tabControlSettings.Controls.Add(this.tabPageDiagramOptions);
            this.tabControlSettings.Controls.Add(this.tabPageSection);
            this.tabControlSettings.Location = new System.Drawing.Point(37, 37);
            this.tabControlSettings.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.tabControlSettings.Name = "tabControlSettings";
            this.tabControlSettings.SelectedIndex = 0;
            this.tabControlSettings.Size = new System.Drawing.Size(883, 439);
            this.tabControlSettings.TabIndex = 1;
            // 
            // tabPageSoundingsTypes
            // 
            this.tabPageSoundingsTypes.Controls.Add(this.groupBoxSoundingsTypes);
            this.tabPageSoundingsTypes.Location = new System.Drawing.Point(4, 25);
            this.tabPageSoundingsTypes.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.tabPageSoundingsTypes.Name = "tabPageSoundingsTypes";
            this.tabPageSoundingsTypes.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.tabPageSoundingsTypes.Size = new System.Drawing.Size(875, 410);
            this.tabPageSoundingsTypes.TabIndex = 0;
            this.tabPageSoundingsTypes.Text = "Tutkimuslajit";
            this.tabPageSoundingsTypes.UseVisualStyleBackColor = true;
            // 
            // groupBoxSoundingsTypes
            // 
            this.groupBoxSoundingsTypes.Controls.Add(this.checkBoxHU);
            this.groupBoxSoundingsTypes.Controls.Add(this.checkBoxVPK);
            this.groupBoxSoundingsTypes.Controls.Add(this.checkBoxPS);
            this.groupBoxSoundingsTypes.Controls.Add(this.checkBoxPM);
            this.groupBoxSoundingsTypes.Controls.Add(this.checkBoxCP);
            this.groupBoxSoundingsTypes.Controls.Add(this.checkBoxPR);
            this.groupBoxSoundingsTypes.Controls.Add(this.checkBoxLY);
            this.groupBoxSoundingsTypes.Controls.Add(this.checkBoxPI);
            this.groupBoxSoundingsTypes.Controls.Add(this.checkBoxHV);
            this.groupBoxSoundingsTypes.Controls.Add(this.checkBoxHE);
            this.groupBoxSoundingsTypes.Controls.Add(this.checkBoxVK);
            this.groupBoxSoundingsTypes.Controls.Add(this.checkBoxMW);
            this.groupBoxSoundingsTypes.Controls.Add(this.checkBoxKR);
            this.groupBoxSoundingsTypes.Controls.Add(this.buttonSelectAll);
            this.groupBoxSoundingsTypes.Controls.Add(this.buttonClearAll);
            this.groupBoxSoundingsTypes.Controls.Add(this.checkBoxTU);
            this.groupBoxSoundingsTypes.Controls.Add(this.checkBoxVP);
            this.groupBoxSoundingsTypes.Controls.Add(this.checkBoxNO);
            this.groupBoxSoundingsTypes.Controls.Add(this.checkBoxNE);
            this.groupBoxSoundingsTypes.Controls.Add(this.checkBoxVO);
            this.groupBoxSoundingsTypes.Controls.Add(this.checkBoxPO);
            this.groupBoxSoundingsTypes.Controls.Add(this.checkBoxCU);
            this.groupBoxSoundingsTypes.Controls.Add(this.checkBoxHP);
            this.groupBoxSoundingsTypes.Controls.Add(this.checkBoxKO);
            this.groupBoxSoundingsTypes.Controls.Add(this.checkBoxKE);
            this.groupBoxSoundingsTypes.Controls.Add(this.checkBoxPT);
            this.groupBoxSoundingsTypes.Controls.Add(this.checkBoxSI);
            this.groupBoxSoundingsTypes.Controls.Add(this.checkBoxHK);
            this.groupBoxSoundingsTypes.Controls.Add(this.checkBoxPA);
            this.groupBoxSoundingsTypes.Controls.Add(this.checkBoxTR);
            this.groupBoxSoundingsTypes.Location = new System.Drawing.Point(28, 22);
            this.groupBoxSoundingsTypes.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.groupBoxSoundingsTypes.Name = "groupBoxSoundingsTypes";
            this.groupBoxSoundingsTypes.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.groupBoxSoundingsTypes.Size = new System.Drawing.Size(836, 327);
            this.groupBoxSoundingsTypes.TabIndex = 0;
            this.groupBoxSoundingsTypes.TabStop = false;
            this.groupBoxSoundingsTypes.Text = "Tutkimuslajit";
            // 
            // checkBoxHU
            // 
            this.checkBoxHU.AutoSize = true;
            this.checkBoxHU.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.npSOptionsDs1, "SoundingsType.hu", true));
            this.checkBoxHU.Location = new System.Drawing.Point(655, 36);
            this.checkBoxHU.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxHU.Name = "checkBoxHU";
            this.checkBoxHU.Size = new System.Drawing.Size(46, 21);
            this.checkBoxHU.TabIndex = 29;
            this.checkBoxHU.Text = "hu";
            this.checkBoxHU.UseVisualStyleBackColor = true;
            // 
            // npSOptionsDs1
            // 
            this.npSOptionsDs1.DataSetName = "NpSOptionsDs";
            this.npSOptionsDs1.SchemaSerializationMode = System.Data.SchemaSerializationMode.IncludeSchema;
            // 
            // checkBoxVPK
            // 
            this.checkBoxVPK.AutoSize = true;
            this.checkBoxVPK.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.npSOptionsDs1, "SoundingsType.vpk", true));
            this.checkBoxVPK.Location = new System.Drawing.Point(451, 262);
            this.checkBoxVPK.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxVPK.Name = "checkBoxVPK";
            this.checkBoxVPK.Size = new System.Drawing.Size(52, 21);
            this.checkBoxVPK.TabIndex = 28;
            this.checkBoxVPK.Text = "vpk";
            this.checkBoxVPK.UseVisualStyleBackColor = true;
            // 
            // checkBoxPS
            // 
            this.checkBoxPS.AutoSize = true;
            this.checkBoxPS.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.npSOptionsDs1, "SoundingsType.ps", true));
            this.checkBoxPS.Location = new System.Drawing.Point(451, 234);
            this.checkBoxPS.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxPS.Name = "checkBoxPS";
            this.checkBoxPS.Size = new System.Drawing.Size(45, 21);
            this.checkBoxPS.TabIndex = 27;
            this.checkBoxPS.Text = "ps";
            this.checkBoxPS.UseVisualStyleBackColor = true;
            // 
            // checkBoxPM
            // 
            this.checkBoxPM.AutoSize = true;
            this.checkBoxPM.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.npSOptionsDs1, "SoundingsType.pm", true));
            this.checkBoxPM.Location = new System.Drawing.Point(451, 207);
            this.checkBoxPM.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxPM.Name = "checkBoxPM";
            this.checkBoxPM.Size = new System.Drawing.Size(49, 21);
            this.checkBoxPM.TabIndex = 26;
            this.checkBoxPM.Text = "pm";
            this.checkBoxPM.UseVisualStyleBackColor = true;
            // 
            // checkBoxCP
            // 
            this.checkBoxCP.AutoSize = true;
            this.checkBoxCP.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.npSOptionsDs1, "SoundingsType.cp", true));
            this.checkBoxCP.Location = new System.Drawing.Point(451, 177);
            this.checkBoxCP.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxCP.Name = "checkBoxCP";
            this.checkBoxCP.Size = new System.Drawing.Size(45, 21);
            this.checkBoxCP.TabIndex = 25;
            this.checkBoxCP.Text = "cp";
            this.checkBoxCP.UseVisualStyleBackColor = true;
            // 
            // checkBoxPR
            // 
            this.checkBoxPR.AutoSize = true;
            this.checkBoxPR.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.npSOptionsDs1, "SoundingsType.pr", true));
            this.checkBoxPR.Location = new System.Drawing.Point(451, 149);
            this.checkBoxPR.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxPR.Name = "checkBoxPR";
            this.checkBoxPR.Size = new System.Drawing.Size(43, 21);
            this.checkBoxPR.TabIndex = 24;
            this.checkBoxPR.Text = "pr";
            this.checkBoxPR.UseVisualStyleBackColor = true;
            // 
            // checkBoxLY
            // 
            this.checkBoxLY.AutoSize = true;
            this.checkBoxLY.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.npSOptionsDs1, "SoundingsType.ly", true));
            this.checkBoxLY.Location = new System.Drawing.Point(451, 121);
            this.checkBoxLY.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxLY.Name = "checkBoxLY";
            this.checkBoxLY.Size = new System.Drawing.Size(40, 21);
            this.checkBoxLY.TabIndex = 23;
            this.checkBoxLY.Text = "ly";
            this.checkBoxLY.UseVisualStyleBackColor = true;
            // 
            // checkBoxPI
            // 
            this.checkBoxPI.AutoSize = true;
            this.checkBoxPI.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.npSOptionsDs1, "SoundingsType.pi", true));
            this.checkBoxPI.Location = new System.Drawing.Point(451, 92);
            this.checkBoxPI.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxPI.Name = "checkBoxPI";
            this.checkBoxPI.Size = new System.Drawing.Size(41, 21);
            this.checkBoxPI.TabIndex = 22;
            this.checkBoxPI.Text = "pi";
            this.checkBoxPI.UseVisualStyleBackColor = true;
            // 
            // checkBoxHV
            // 
            this.checkBoxHV.AutoSize = true;
            this.checkBoxHV.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.npSOptionsDs1, "SoundingsType.hv", true));
            this.checkBoxHV.Location = new System.Drawing.Point(44, 177);
            this.checkBoxHV.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxHV.Name = "checkBoxHV";
            this.checkBoxHV.Size = new System.Drawing.Size(45, 21);
            this.checkBoxHV.TabIndex = 21;
            this.checkBoxHV.Text = "hv";
            this.checkBoxHV.UseVisualStyleBackColor = true;
            // 
            // checkBoxHE
            // 
            this.checkBoxHE.AutoSize = true;
            this.checkBoxHE.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.npSOptionsDs1, "SoundingsType.he", true));
            this.checkBoxHE.Location = new System.Drawing.Point(43, 92);
            this.checkBoxHE.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxHE.Name = "checkBoxHE";
            this.checkBoxHE.Size = new System.Drawing.Size(46, 21);
            this.checkBoxHE.TabIndex = 20;
            this.checkBoxHE.Text = "he";
            this.checkBoxHE.UseVisualStyleBackColor = true;
            // 
            // checkBoxVK
            // 
            this.checkBoxVK.AutoSize = true;
            this.checkBoxVK.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.npSOptionsDs1, "SoundingsType.vk", true));
            this.checkBoxVK.Location = new System.Drawing.Point(44, 206);
            this.checkBoxVK.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxVK.Name = "checkBoxVK";
            this.checkBoxVK.Size = new System.Drawing.Size(44, 21);
            this.checkBoxVK.TabIndex = 19;
            this.checkBoxVK.Text = "vk";
            this.checkBoxVK.UseVisualStyleBackColor = true;
            // 
            // checkBoxMW
            // 
            this.checkBoxMW.AutoSize = true;
            this.checkBoxMW.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.npSOptionsDs1, "SoundingsType.mw", true));
            this.checkBoxMW.Location = new System.Drawing.Point(451, 36);
            this.checkBoxMW.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxMW.Name = "checkBoxMW";
            this.checkBoxMW.Size = new System.Drawing.Size(50, 21);
            this.checkBoxMW.TabIndex = 18;
            this.checkBoxMW.Text = "mw";
            this.checkBoxMW.UseVisualStyleBackColor = true;
            // 
            // checkBoxKR
            // 
            this.checkBoxKR.AutoSize = true;
            this.checkBoxKR.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.npSOptionsDs1, "SoundingsType.kr", true));
            this.checkBoxKR.Location = new System.Drawing.Point(451, 64);
            this.checkBoxKR.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxKR.Name = "checkBoxKR";
            this.checkBoxKR.Size = new System.Drawing.Size(42, 21);
            this.checkBoxKR.TabIndex = 17;
            this.checkBoxKR.Text = "kr";
            this.checkBoxKR.UseVisualStyleBackColor = true;
            // 
            // buttonSelectAll
            // 
            this.buttonSelectAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonSelectAll.Location = new System.Drawing.Point(535, 292);
            this.buttonSelectAll.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.buttonSelectAll.Name = "buttonSelectAll";
            this.buttonSelectAll.Size = new System.Drawing.Size(141, 28);
            this.buttonSelectAll.TabIndex = 1;
            this.buttonSelectAll.Text = "Valitse kaikki";
            this.buttonSelectAll.UseVisualStyleBackColor = true;
            this.buttonSelectAll.Click += new System.EventHandler(this.buttonSelectAll_Click);
            // 
            // buttonClearAll
            // 
            this.buttonClearAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonClearAll.Location = new System.Drawing.Point(684, 292);
            this.buttonClearAll.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.buttonClearAll.Name = "buttonClearAll";
            this.buttonClearAll.Size = new System.Drawing.Size(144, 28);
            this.buttonClearAll.TabIndex = 0;
            this.buttonClearAll.Text = "Tyhjennä kaikki";
            this.buttonClearAll.UseVisualStyleBackColor = true;
            this.buttonClearAll.Click += new System.EventHandler(this.buttonClearAll_Click);
            // 
            // checkBoxTU
            // 
            this.checkBoxTU.AutoSize = true;
            this.checkBoxTU.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.npSOptionsDs1, "SoundingsType.tu", true));
            this.checkBoxTU.Location = new System.Drawing.Point(247, 262);
            this.checkBoxTU.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxTU.Name = "checkBoxTU";
            this.checkBoxTU.Size = new System.Drawing.Size(42, 21);
            this.checkBoxTU.TabIndex = 16;
            this.checkBoxTU.Text = "tu";
            this.checkBoxTU.UseVisualStyleBackColor = true;
            // 
            // checkBoxVP
            // 
            this.checkBoxVP.AutoSize = true;
            this.checkBoxVP.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.npSOptionsDs1, "SoundingsType.vp", true));
            this.checkBoxVP.Location = new System.Drawing.Point(247, 92);
            this.checkBoxVP.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxVP.Name = "checkBoxVP";
            this.checkBoxVP.Size = new System.Drawing.Size(45, 21);
            this.checkBoxVP.TabIndex = 11;
            this.checkBoxVP.Text = "vp";
            this.checkBoxVP.UseVisualStyleBackColor = true;
            // 
            // checkBoxNO
            // 
            this.checkBoxNO.AutoSize = true;
            this.checkBoxNO.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.npSOptionsDs1, "SoundingsType.no", true));
            this.checkBoxNO.Location = new System.Drawing.Point(247, 177);
            this.checkBoxNO.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxNO.Name = "checkBoxNO";
            this.checkBoxNO.Size = new System.Drawing.Size(46, 21);
            this.checkBoxNO.TabIndex = 13;
            this.checkBoxNO.Text = "no";
            this.checkBoxNO.UseVisualStyleBackColor = true;
            // 
            // checkBoxNE
            // 
            this.checkBoxNE.AutoSize = true;
            this.checkBoxNE.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.npSOptionsDs1, "SoundingsType.ne", true));
            this.checkBoxNE.Location = new System.Drawing.Point(247, 206);
            this.checkBoxNE.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxNE.Name = "checkBoxNE";
            this.checkBoxNE.Size = new System.Drawing.Size(46, 21);
            this.checkBoxNE.TabIndex = 14;
            this.checkBoxNE.Text = "ne";
            this.checkBoxNE.UseVisualStyleBackColor = true;
            // 
            // checkBoxVO
            // 
            this.checkBoxVO.AutoSize = true;
            this.checkBoxVO.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.npSOptionsDs1, "SoundingsType.vo", true));
            this.checkBoxVO.Location = new System.Drawing.Point(247, 64);
            this.checkBoxVO.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxVO.Name = "checkBoxVO";
            this.checkBoxVO.Size = new System.Drawing.Size(45, 21);
            this.checkBoxVO.TabIndex = 10;
            this.checkBoxVO.Text = "vo";
            this.checkBoxVO.UseVisualStyleBackColor = true;
            // 
            // checkBoxPO
            // 
            this.checkBoxPO.AutoSize = true;
            this.checkBoxPO.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.npSOptionsDs1, "SoundingsType.po", true));
            this.checkBoxPO.Location = new System.Drawing.Point(247, 36);
            this.checkBoxPO.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxPO.Name = "checkBoxPO";
            this.checkBoxPO.Size = new System.Drawing.Size(46, 21);
            this.checkBoxPO.TabIndex = 9;
            this.checkBoxPO.Text = "po";
            this.checkBoxPO.UseVisualStyleBackColor = true;
            // 
            // checkBoxCU
            // 
            this.checkBoxCU.AutoSize = true;
            this.checkBoxCU.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.npSOptionsDs1, "SoundingsType.cu", true));
            this.checkBoxCU.Location = new System.Drawing.Point(44, 262);
            this.checkBoxCU.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxCU.Name = "checkBoxCU";
            this.checkBoxCU.Size = new System.Drawing.Size(45, 21);
            this.checkBoxCU.TabIndex = 8;
            this.checkBoxCU.Text = "cu";
            this.checkBoxCU.UseVisualStyleBackColor = true;
            // 
            // checkBoxHP
            // 
            this.checkBoxHP.AutoSize = true;
            this.checkBoxHP.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.npSOptionsDs1, "SoundingsType.hp", true));
            this.checkBoxHP.Location = new System.Drawing.Point(44, 234);
            this.checkBoxHP.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxHP.Name = "checkBoxHP";
            this.checkBoxHP.Size = new System.Drawing.Size(46, 21);
            this.checkBoxHP.TabIndex = 7;
            this.checkBoxHP.Text = "hp";
            this.checkBoxHP.UseVisualStyleBackColor = true;
            // 
            // checkBoxKO
            // 
            this.checkBoxKO.AutoSize = true;
            this.checkBoxKO.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.npSOptionsDs1, "SoundingsType.ko", true));
            this.checkBoxKO.Location = new System.Drawing.Point(247, 149);
            this.checkBoxKO.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxKO.Name = "checkBoxKO";
            this.checkBoxKO.Size = new System.Drawing.Size(45, 21);
            this.checkBoxKO.TabIndex = 12;
            this.checkBoxKO.Text = "ko";
            this.checkBoxKO.UseVisualStyleBackColor = true;
            // 
            // checkBoxKE
            // 
            this.checkBoxKE.AutoSize = true;
            this.checkBoxKE.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.npSOptionsDs1, "SoundingsType.ke", true));
            this.checkBoxKE.Location = new System.Drawing.Point(247, 234);
            this.checkBoxKE.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxKE.Name = "checkBoxKE";
            this.checkBoxKE.Size = new System.Drawing.Size(45, 21);
            this.checkBoxKE.TabIndex = 15;
            this.checkBoxKE.Text = "ke";
            this.checkBoxKE.UseVisualStyleBackColor = true;
            // 
            // checkBoxPT
            // 
            this.checkBoxPT.AutoSize = true;
            this.checkBoxPT.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.npSOptionsDs1, "SoundingsType.pt", true));
            this.checkBoxPT.Location = new System.Drawing.Point(44, 149);
            this.checkBoxPT.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxPT.Name = "checkBoxPT";
            this.checkBoxPT.Size = new System.Drawing.Size(42, 21);
            this.checkBoxPT.TabIndex = 6;
            this.checkBoxPT.Text = "pt";
            this.checkBoxPT.UseVisualStyleBackColor = true;
            // 
            // checkBoxSI
            // 
            this.checkBoxSI.AutoSize = true;
            this.checkBoxSI.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.npSOptionsDs1, "SoundingsType.si", true));
            this.checkBoxSI.Location = new System.Drawing.Point(247, 121);
            this.checkBoxSI.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxSI.Name = "checkBoxSI";
            this.checkBoxSI.Size = new System.Drawing.Size(40, 21);
            this.checkBoxSI.TabIndex = 5;
            this.checkBoxSI.Text = "si";
            this.checkBoxSI.UseVisualStyleBackColor = true;
            // 
            // checkBoxHK
            // 
            this.checkBoxHK.AutoSize = true;
            this.checkBoxHK.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.npSOptionsDs1, "SoundingsType.hk", true));
            this.checkBoxHK.Location = new System.Drawing.Point(43, 121);
            this.checkBoxHK.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxHK.Name = "checkBoxHK";
            this.checkBoxHK.Size = new System.Drawing.Size(45, 21);
            this.checkBoxHK.TabIndex = 4;
            this.checkBoxHK.Text = "hk";
            this.checkBoxHK.UseVisualStyleBackColor = true;
            // 
            // checkBoxPA
            // 
            this.checkBoxPA.AutoSize = true;
            this.checkBoxPA.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.npSOptionsDs1, "SoundingsType.pa", true));
            this.checkBoxPA.Location = new System.Drawing.Point(43, 64);
            this.checkBoxPA.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxPA.Name = "checkBoxPA";
            this.checkBoxPA.Size = new System.Drawing.Size(46, 21);
            this.checkBoxPA.TabIndex = 3;
            this.checkBoxPA.Text = "pa";
            this.checkBoxPA.UseVisualStyleBackColor = true;
            // 
            // checkBoxTR
            // 
            this.checkBoxTR.AutoSize = true;
            this.checkBoxTR.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.npSOptionsDs1, "SoundingsType.tr", true));
            this.checkBoxTR.Location = new System.Drawing.Point(43, 36);
            this.checkBoxTR.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxTR.Name = "checkBoxTR";
            this.checkBoxTR.Size = new System.Drawing.Size(39, 21);
            this.checkBoxTR.TabIndex = 2;
            this.checkBoxTR.Text = "tr";
            this.checkBoxTR.UseVisualStyleBackColor = true;
            // 
            // tabPageMapSettings
            // 
            this.tabPageMapSettings.Controls.Add(this.groupBox1);
            this.tabPageMapSettings.Controls.Add(this.checkBoxMapWorkAbove);
            this.tabPageMapSettings.Controls.Add(this.checkBoxMapEstimatedSoilType);
            this.tabPageMapSettings.Controls.Add(this.groupBoxMapGeneralData);
            this.tabPageMapSettings.Controls.Add(this.groupBoxMapProjOrWork);
            this.tabPageMapSettings.Controls.Add(this.groupBoxMapElevationLevels);
            this.tabPageMapSettings.Location = new System.Drawing.Point(4, 25);
            this.tabPageMapSettings.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.tabPageMapSettings.Name = "tabPageMapSettings";
            this.tabPageMapSettings.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.tabPageMapSettings.Size = new System.Drawing.Size(875, 410);
            this.tabPageMapSettings.TabIndex = 1;
            this.tabPageMapSettings.Text = "Kartta";
            this.tabPageMapSettings.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.radioButtonSampleUpdated);
            this.groupBox1.Controls.Add(this.radioButtonSampleDate);
            this.groupBox1.Controls.Add(this.checkBoxByEndDate);
            this.groupBox1.Controls.Add(this.dateTimePickerMapStartDate);
            this.groupBox1.Controls.Add(this.checkBoxByStartDate);
            this.groupBox1.Controls.Add(this.dateTimePickerMapEndDate);
            this.groupBox1.Location = new System.Drawing.Point(20, 231);
            this.groupBox1.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.groupBox1.Size = new System.Drawing.Size(391, 169);
            this.groupBox1.TabIndex = 8;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Haku rajaukset päivämäärällä";
            // 
            // radioButtonSampleUpdated
            // 
            this.radioButtonSampleUpdated.AutoSize = true;
            this.radioButtonSampleUpdated.Location = new System.Drawing.Point(13, 132);
            this.radioButtonSampleUpdated.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.radioButtonSampleUpdated.Name = "radioButtonSampleUpdated";
            this.radioButtonSampleUpdated.Size = new System.Drawing.Size(146, 21);
            this.radioButtonSampleUpdated.TabIndex = 10;
            this.radioButtonSampleUpdated.TabStop = true;
            this.radioButtonSampleUpdated.Text = "Tutkimus päivitetty";
            this.radioButtonSampleUpdated.UseVisualStyleBackColor = true;
            // 
            // radioButtonSampleDate
            // 
            this.radioButtonSampleDate.AutoSize = true;
            this.radioButtonSampleDate.Location = new System.Drawing.Point(13, 103);
            this.radioButtonSampleDate.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.radioButtonSampleDate.Name = "radioButtonSampleDate";
            this.radioButtonSampleDate.Size = new System.Drawing.Size(160, 21);
            this.radioButtonSampleDate.TabIndex = 9;
            this.radioButtonSampleDate.TabStop = true;
            this.radioButtonSampleDate.Text = "Tutkimuspäivämäärä";
            this.radioButtonSampleDate.UseVisualStyleBackColor = true;
            // 
            // checkBoxByEndDate
            // 
            this.checkBoxByEndDate.AutoSize = true;
            this.checkBoxByEndDate.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.npSOptionsDs1, "Map.SearchLimitByEndDate", true));
            this.checkBoxByEndDate.Location = new System.Drawing.Point(13, 60);
            this.checkBoxByEndDate.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxByEndDate.Name = "checkBoxByEndDate";
            this.checkBoxByEndDate.Size = new System.Drawing.Size(205, 21);
            this.checkBoxByEndDate.TabIndex = 8;
            this.checkBoxByEndDate.Text = "Rajaa &päättymispäivämäärä";
            this.checkBoxByEndDate.UseVisualStyleBackColor = true;
            this.checkBoxByEndDate.CheckedChanged += new System.EventHandler(this.checkBoxByEndDate_CheckedChanged);
            // 
            // dateTimePickerMapStartDate
            // 
            this.dateTimePickerMapStartDate.DataBindings.Add(new System.Windows.Forms.Binding("Value", this.npSOptionsDs1, "Map.SearchLimitStartDate", true));
            this.dateTimePickerMapStartDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dateTimePickerMapStartDate.Location = new System.Drawing.Point(245, 25);
            this.dateTimePickerMapStartDate.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.dateTimePickerMapStartDate.Name = "dateTimePickerMapStartDate";
            this.dateTimePickerMapStartDate.Size = new System.Drawing.Size(124, 22);
            this.dateTimePickerMapStartDate.TabIndex = 5;
            // 
            // checkBoxByStartDate
            // 
            this.checkBoxByStartDate.AutoSize = true;
            this.checkBoxByStartDate.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.npSOptionsDs1, "Map.SearchLimitByStartDate", true));
            this.checkBoxByStartDate.Location = new System.Drawing.Point(13, 28);
            this.checkBoxByStartDate.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxByStartDate.Name = "checkBoxByStartDate";
            this.checkBoxByStartDate.Size = new System.Drawing.Size(171, 21);
            this.checkBoxByStartDate.TabIndex = 7;
            this.checkBoxByStartDate.Text = "Rajaa &alkupäivämäärä";
            this.checkBoxByStartDate.UseVisualStyleBackColor = true;
            this.checkBoxByStartDate.CheckedChanged += new System.EventHandler(this.checkBoxByStartDate_CheckedChanged);
            // 
            // dateTimePickerMapEndDate
            // 
            this.dateTimePickerMapEndDate.DataBindings.Add(new System.Windows.Forms.Binding("Value", this.npSOptionsDs1, "Map.SearchLimitEndDate", true));
            this.dateTimePickerMapEndDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dateTimePickerMapEndDate.Location = new System.Drawing.Point(245, 60);
            this.dateTimePickerMapEndDate.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.dateTimePickerMapEndDate.Name = "dateTimePickerMapEndDate";
            this.dateTimePickerMapEndDate.Size = new System.Drawing.Size(124, 22);
            this.dateTimePickerMapEndDate.TabIndex = 6;
            // 
            // checkBoxMapWorkAbove
            // 
            this.checkBoxMapWorkAbove.AutoSize = true;
            this.checkBoxMapWorkAbove.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.npSOptionsDs1, "Map.WorkAbove", true));
            this.checkBoxMapWorkAbove.Location = new System.Drawing.Point(265, 133);
            this.checkBoxMapWorkAbove.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxMapWorkAbove.Name = "checkBoxMapWorkAbove";
            this.checkBoxMapWorkAbove.Size = new System.Drawing.Size(127, 38);
            this.checkBoxMapWorkAbove.TabIndex = 2;
            this.checkBoxMapWorkAbove.Text = "Työnumero\r\nvaakasuuntaan";
            this.checkBoxMapWorkAbove.UseVisualStyleBackColor = true;
            // 
            // checkBoxMapEstimatedSoilType
            // 
            this.checkBoxMapEstimatedSoilType.AutoSize = true;
            this.checkBoxMapEstimatedSoilType.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.npSOptionsDs1, "Map.EstimatedSoilType", true));
            this.checkBoxMapEstimatedSoilType.Location = new System.Drawing.Point(453, 142);
            this.checkBoxMapEstimatedSoilType.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxMapEstimatedSoilType.Name = "checkBoxMapEstimatedSoilType";
            this.checkBoxMapEstimatedSoilType.Size = new System.Drawing.Size(195, 21);
            this.checkBoxMapEstimatedSoilType.TabIndex = 4;
            this.checkBoxMapEstimatedSoilType.Text = "Arvioidut maalajimerkinnät";
            this.checkBoxMapEstimatedSoilType.UseVisualStyleBackColor = true;
            // 
            // groupBoxMapGeneralData
            // 
            this.groupBoxMapGeneralData.Controls.Add(this.checkBoxPistetunnus);
            this.groupBoxMapGeneralData.Controls.Add(this.checkBoxMapYearText);
            this.groupBoxMapGeneralData.Controls.Add(this.checkBoxMapSamples);
            this.groupBoxMapGeneralData.Controls.Add(this.checkBoxMapTermination);
            this.groupBoxMapGeneralData.Controls.Add(this.checkBoxMapPointId);
            this.groupBoxMapGeneralData.Controls.Add(this.checkBoxMapCoordinates);
            this.groupBoxMapGeneralData.Location = new System.Drawing.Point(20, 17);
            this.groupBoxMapGeneralData.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.groupBoxMapGeneralData.Name = "groupBoxMapGeneralData";
            this.groupBoxMapGeneralData.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.groupBoxMapGeneralData.Size = new System.Drawing.Size(221, 207);
            this.groupBoxMapGeneralData.TabIndex = 0;
            this.groupBoxMapGeneralData.TabStop = false;
            this.groupBoxMapGeneralData.Text = "Yleistiedot";
            // 
            // checkBoxPistetunnus
            // 
            this.checkBoxPistetunnus.AutoSize = true;
            this.checkBoxPistetunnus.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.npSOptionsDs1, "Map.PointIdXY", true));
            this.checkBoxPistetunnus.Location = new System.Drawing.Point(13, 80);
            this.checkBoxPistetunnus.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxPistetunnus.Name = "checkBoxPistetunnus";
            this.checkBoxPistetunnus.Size = new System.Drawing.Size(104, 21);
            this.checkBoxPistetunnus.TabIndex = 5;
            this.checkBoxPistetunnus.Text = "Pistetunnus";
            this.checkBoxPistetunnus.UseVisualStyleBackColor = true;
            // 
            // checkBoxMapYearText
            // 
            this.checkBoxMapYearText.AutoSize = true;
            this.checkBoxMapYearText.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.npSOptionsDs1, "Map.YearText", true));
            this.checkBoxMapYearText.Location = new System.Drawing.Point(13, 137);
            this.checkBoxMapYearText.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxMapYearText.Name = "checkBoxMapYearText";
            this.checkBoxMapYearText.Size = new System.Drawing.Size(120, 21);
            this.checkBoxMapYearText.TabIndex = 4;
            this.checkBoxMapYearText.Text = "Tutkimusvuosi";
            this.checkBoxMapYearText.UseVisualStyleBackColor = true;
            // 
            // checkBoxMapSamples
            // 
            this.checkBoxMapSamples.AutoSize = true;
            this.checkBoxMapSamples.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.npSOptionsDs1, "Map.Samples", true));
            this.checkBoxMapSamples.Location = new System.Drawing.Point(13, 165);
            this.checkBoxMapSamples.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxMapSamples.Name = "checkBoxMapSamples";
            this.checkBoxMapSamples.Size = new System.Drawing.Size(130, 21);
            this.checkBoxMapSamples.TabIndex = 3;
            this.checkBoxMapSamples.Text = "Myös näytteisiin";
            this.checkBoxMapSamples.UseVisualStyleBackColor = true;
            // 
            // checkBoxMapTermination
            // 
            this.checkBoxMapTermination.AutoSize = true;
            this.checkBoxMapTermination.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.npSOptionsDs1, "Map.Termination", true));
            this.checkBoxMapTermination.Location = new System.Drawing.Point(13, 108);
            this.checkBoxMapTermination.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxMapTermination.Name = "checkBoxMapTermination";
            this.checkBoxMapTermination.Size = new System.Drawing.Size(119, 21);
            this.checkBoxMapTermination.TabIndex = 2;
            this.checkBoxMapTermination.Text = "Päättymistapa";
            this.checkBoxMapTermination.UseVisualStyleBackColor = true;
            // 
            // checkBoxMapPointId
            // 
            this.checkBoxMapPointId.AutoSize = true;
            this.checkBoxMapPointId.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.npSOptionsDs1, "Map.PointId", true));
            this.checkBoxMapPointId.Location = new System.Drawing.Point(13, 52);
            this.checkBoxMapPointId.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxMapPointId.Name = "checkBoxMapPointId";
            this.checkBoxMapPointId.Size = new System.Drawing.Size(196, 21);
            this.checkBoxMapPointId.TabIndex = 1;
            this.checkBoxMapPointId.Text = "Tutkimuskohtainen tunnus";
            this.checkBoxMapPointId.UseVisualStyleBackColor = true;
            // 
            // checkBoxMapCoordinates
            // 
            this.checkBoxMapCoordinates.AutoSize = true;
            this.checkBoxMapCoordinates.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.npSOptionsDs1, "Map.Coordinates", true));
            this.checkBoxMapCoordinates.Location = new System.Drawing.Point(13, 25);
            this.checkBoxMapCoordinates.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxMapCoordinates.Name = "checkBoxMapCoordinates";
            this.checkBoxMapCoordinates.Size = new System.Drawing.Size(106, 21);
            this.checkBoxMapCoordinates.TabIndex = 0;
            this.checkBoxMapCoordinates.Text = "Koordinaatit";
            this.checkBoxMapCoordinates.UseVisualStyleBackColor = true;
            // 
            // groupBoxMapProjOrWork
            // 
            this.groupBoxMapProjOrWork.Controls.Add(this.radioButtonMapWorkNumberId);
            this.groupBoxMapProjOrWork.Controls.Add(this.radioButtonMapNoProjOrWork);
            this.groupBoxMapProjOrWork.Controls.Add(this.radioButtonMapProject);
            this.groupBoxMapProjOrWork.Location = new System.Drawing.Point(265, 17);
            this.groupBoxMapProjOrWork.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.groupBoxMapProjOrWork.Name = "groupBoxMapProjOrWork";
            this.groupBoxMapProjOrWork.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.groupBoxMapProjOrWork.Size = new System.Drawing.Size(161, 108);
            this.groupBoxMapProjOrWork.TabIndex = 1;
            this.groupBoxMapProjOrWork.TabStop = false;
            this.groupBoxMapProjOrWork.Text = "Projekti/Työnumero";
            // 
            // radioButtonMapWorkNumberId
            // 
            this.radioButtonMapWorkNumberId.AutoSize = true;
            this.radioButtonMapWorkNumberId.Location = new System.Drawing.Point(8, 80);
            this.radioButtonMapWorkNumberId.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.radioButtonMapWorkNumberId.Name = "radioButtonMapWorkNumberId";
            this.radioButtonMapWorkNumberId.Size = new System.Drawing.Size(101, 21);
            this.radioButtonMapWorkNumberId.TabIndex = 2;
            this.radioButtonMapWorkNumberId.TabStop = true;
            this.radioButtonMapWorkNumberId.Tag = "2";
            this.radioButtonMapWorkNumberId.Text = "Työnumero";
            this.radioButtonMapWorkNumberId.UseVisualStyleBackColor = true;
            // 
            // radioButtonMapNoProjOrWork
            // 
            this.radioButtonMapNoProjOrWork.AutoSize = true;
            this.radioButtonMapNoProjOrWork.Location = new System.Drawing.Point(8, 23);
            this.radioButtonMapNoProjOrWork.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.radioButtonMapNoProjOrWork.Name = "radioButtonMapNoProjOrWork";
            this.radioButtonMapNoProjOrWork.Size = new System.Drawing.Size(99, 21);
            this.radioButtonMapNoProjOrWork.TabIndex = 0;
            this.radioButtonMapNoProjOrWork.TabStop = true;
            this.radioButtonMapNoProjOrWork.Tag = "0";
            this.radioButtonMapNoProjOrWork.Text = "Ei tulosteta";
            this.radioButtonMapNoProjOrWork.UseVisualStyleBackColor = true;
            // 
            // radioButtonMapProject
            // 
            this.radioButtonMapProject.AutoSize = true;
            this.radioButtonMapProject.Location = new System.Drawing.Point(8, 53);
            this.radioButtonMapProject.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.radioButtonMapProject.Name = "radioButtonMapProject";
            this.radioButtonMapProject.Size = new System.Drawing.Size(76, 21);
            this.radioButtonMapProject.TabIndex = 1;
            this.radioButtonMapProject.TabStop = true;
            this.radioButtonMapProject.Tag = "1";
            this.radioButtonMapProject.Text = "Projekti";
            this.radioButtonMapProject.UseVisualStyleBackColor = true;
            // 
            // groupBoxMapElevationLevels
            // 
            this.groupBoxMapElevationLevels.Controls.Add(this.checkBoxMapTerminatioLevel);
            this.groupBoxMapElevationLevels.Controls.Add(this.checkBoxMapGroundLevel);
            this.groupBoxMapElevationLevels.Location = new System.Drawing.Point(453, 17);
            this.groupBoxMapElevationLevels.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.groupBoxMapElevationLevels.Name = "groupBoxMapElevationLevels";
            this.groupBoxMapElevationLevels.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.groupBoxMapElevationLevels.Size = new System.Drawing.Size(411, 108);
            this.groupBoxMapElevationLevels.TabIndex = 3;
            this.groupBoxMapElevationLevels.TabStop = false;
            this.groupBoxMapElevationLevels.Text = "Korkeustasot";
            // 
            // checkBoxMapTerminatioLevel
            // 
            this.checkBoxMapTerminatioLevel.AutoSize = true;
            this.checkBoxMapTerminatioLevel.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.npSOptionsDs1, "Map.TerminationLevel", true));
            this.checkBoxMapTerminatioLevel.Location = new System.Drawing.Point(11, 53);
            this.checkBoxMapTerminatioLevel.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxMapTerminatioLevel.Name = "checkBoxMapTerminatioLevel";
            this.checkBoxMapTerminatioLevel.Size = new System.Drawing.Size(122, 21);
            this.checkBoxMapTerminatioLevel.TabIndex = 1;
            this.checkBoxMapTerminatioLevel.Text = "Päättymistasot";
            this.checkBoxMapTerminatioLevel.UseVisualStyleBackColor = true;
            // 
            // checkBoxMapGroundLevel
            // 
            this.checkBoxMapGroundLevel.AutoSize = true;
            this.checkBoxMapGroundLevel.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.npSOptionsDs1, "Map.GroundLevel", true));
            this.checkBoxMapGroundLevel.Location = new System.Drawing.Point(11, 25);
            this.checkBoxMapGroundLevel.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxMapGroundLevel.Name = "checkBoxMapGroundLevel";
            this.checkBoxMapGroundLevel.Size = new System.Drawing.Size(96, 21);
            this.checkBoxMapGroundLevel.TabIndex = 0;
            this.checkBoxMapGroundLevel.Text = "Maanpinta";
            this.checkBoxMapGroundLevel.UseVisualStyleBackColor = true;
            // 
            // tabPageDiagramOptions
            // 
            this.tabPageDiagramOptions.Controls.Add(this.checkBoxDeltaTriangle);
            this.tabPageDiagramOptions.Controls.Add(this.checkBox3dDraw);
            this.tabPageDiagramOptions.Controls.Add(this.groupBoxDrawPipe);
            this.tabPageDiagramOptions.Controls.Add(this.checkBoxDiaRemarkText);
            this.tabPageDiagramOptions.Controls.Add(this.groupBoxDiaGroundWater);
            this.tabPageDiagramOptions.Controls.Add(this.groupBoxDiaSoilNotations);
            this.tabPageDiagramOptions.Controls.Add(this.groupBoxDiaElevations);
            this.tabPageDiagramOptions.Controls.Add(this.groupBoxDiaScales);
            this.tabPageDiagramOptions.Controls.Add(this.groupBoxDiaGeneralDataIds);
            this.tabPageDiagramOptions.Controls.Add(this.groupBoxDiaGeneralData);
            this.tabPageDiagramOptions.Location = new System.Drawing.Point(4, 25);
            this.tabPageDiagramOptions.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.tabPageDiagramOptions.Name = "tabPageDiagramOptions";
            this.tabPageDiagramOptions.Size = new System.Drawing.Size(875, 410);
            this.tabPageDiagramOptions.TabIndex = 9;
            this.tabPageDiagramOptions.Text = "Diagrammit";
            this.tabPageDiagramOptions.UseVisualStyleBackColor = true;
            // 
            // checkBoxDeltaTriangle
            // 
            this.checkBoxDeltaTriangle.AutoSize = true;
            this.checkBoxDeltaTriangle.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.npSOptionsDs1, "Diagram.DrawDepthDeltaAsTriangle", true));
            this.checkBoxDeltaTriangle.Location = new System.Drawing.Point(575, 238);
            this.checkBoxDeltaTriangle.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxDeltaTriangle.Name = "checkBoxDeltaTriangle";
            this.checkBoxDeltaTriangle.Size = new System.Drawing.Size(127, 21);
            this.checkBoxDeltaTriangle.TabIndex = 9;
            this.checkBoxDeltaTriangle.Text = "Näytä näyteväli";
            this.checkBoxDeltaTriangle.UseVisualStyleBackColor = true;
            // 
            // checkBox3dDraw
            // 
            this.checkBox3dDraw.AutoSize = true;
            this.checkBox3dDraw.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.npSOptionsDs1, "Diagram.DrawAs3D", true));
            this.checkBox3dDraw.Location = new System.Drawing.Point(575, 281);
            this.checkBox3dDraw.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBox3dDraw.Name = "checkBox3dDraw";
            this.checkBox3dDraw.Size = new System.Drawing.Size(122, 21);
            this.checkBox3dDraw.TabIndex = 8;
            this.checkBox3dDraw.Text = "3D-diagrammit";
            this.checkBox3dDraw.UseVisualStyleBackColor = true;
            // 
            // groupBoxDrawPipe
            // 
            this.groupBoxDrawPipe.Controls.Add(this.radioButtonDrawPipeAsLine);
            this.groupBoxDrawPipe.Controls.Add(this.radioButtonDrawPipeAsPipe);
            this.groupBoxDrawPipe.Controls.Add(this.radioButtonDrawPipeAuto);
            this.groupBoxDrawPipe.Location = new System.Drawing.Point(575, 130);
            this.groupBoxDrawPipe.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.groupBoxDrawPipe.Name = "groupBoxDrawPipe";
            this.groupBoxDrawPipe.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.groupBoxDrawPipe.Size = new System.Drawing.Size(293, 106);
            this.groupBoxDrawPipe.TabIndex = 7;
            this.groupBoxDrawPipe.TabStop = false;
            this.groupBoxDrawPipe.Text = "Putken esitystapa";
            // 
            // radioButtonDrawPipeAsLine
            // 
            this.radioButtonDrawPipeAsLine.AutoSize = true;
            this.radioButtonDrawPipeAsLine.Location = new System.Drawing.Point(8, 79);
            this.radioButtonDrawPipeAsLine.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.radioButtonDrawPipeAsLine.Name = "radioButtonDrawPipeAsLine";
            this.radioButtonDrawPipeAsLine.Size = new System.Drawing.Size(117, 21);
            this.radioButtonDrawPipeAsLine.TabIndex = 2;
            this.radioButtonDrawPipeAsLine.TabStop = true;
            this.radioButtonDrawPipeAsLine.Text = "Kaikki viivoina";
            this.radioButtonDrawPipeAsLine.UseVisualStyleBackColor = true;
            // 
            // radioButtonDrawPipeAsPipe
            // 
            this.radioButtonDrawPipeAsPipe.AutoSize = true;
            this.radioButtonDrawPipeAsPipe.Location = new System.Drawing.Point(8, 53);
            this.radioButtonDrawPipeAsPipe.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.radioButtonDrawPipeAsPipe.Name = "radioButtonDrawPipeAsPipe";
            this.radioButtonDrawPipeAsPipe.Size = new System.Drawing.Size(116, 21);
            this.radioButtonDrawPipeAsPipe.TabIndex = 1;
            this.radioButtonDrawPipeAsPipe.TabStop = true;
            this.radioButtonDrawPipeAsPipe.Text = "Kaikki putkina";
            this.radioButtonDrawPipeAsPipe.UseVisualStyleBackColor = true;
            // 
            // radioButtonDrawPipeAuto
            // 
            this.radioButtonDrawPipeAuto.AutoSize = true;
            this.radioButtonDrawPipeAuto.Location = new System.Drawing.Point(8, 26);
            this.radioButtonDrawPipeAuto.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.radioButtonDrawPipeAuto.Name = "radioButtonDrawPipeAuto";
            this.radioButtonDrawPipeAuto.Size = new System.Drawing.Size(138, 21);
            this.radioButtonDrawPipeAuto.TabIndex = 0;
            this.radioButtonDrawPipeAuto.TabStop = true;
            this.radioButtonDrawPipeAuto.Text = "mk > 500 viivoina";
            this.radioButtonDrawPipeAuto.UseVisualStyleBackColor = true;
            // 
            // checkBoxDiaRemarkText
            // 
            this.checkBoxDiaRemarkText.AutoSize = true;
            this.checkBoxDiaRemarkText.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.npSOptionsDs1, "Diagram.RemarkText", true));
            this.checkBoxDiaRemarkText.Location = new System.Drawing.Point(575, 258);
            this.checkBoxDiaRemarkText.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxDiaRemarkText.Name = "checkBoxDiaRemarkText";
            this.checkBoxDiaRemarkText.Size = new System.Drawing.Size(139, 21);
            this.checkBoxDiaRemarkText.TabIndex = 0;
            this.checkBoxDiaRemarkText.Text = "Huomautustekstit";
            this.checkBoxDiaRemarkText.UseVisualStyleBackColor = true;
            // 
            // groupBoxDiaGroundWater
            // 
            this.groupBoxDiaGroundWater.Controls.Add(this.checkBoxDiaGWDate);
            this.groupBoxDiaGroundWater.Controls.Add(this.checkBoxDiaGWValue);
            this.groupBoxDiaGroundWater.Controls.Add(this.checkBoxDiaGWLine);
            this.groupBoxDiaGroundWater.Location = new System.Drawing.Point(575, 17);
            this.groupBoxDiaGroundWater.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.groupBoxDiaGroundWater.Name = "groupBoxDiaGroundWater";
            this.groupBoxDiaGroundWater.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.groupBoxDiaGroundWater.Size = new System.Drawing.Size(293, 107);
            this.groupBoxDiaGroundWater.TabIndex = 5;
            this.groupBoxDiaGroundWater.TabStop = false;
            this.groupBoxDiaGroundWater.Text = "Pohjavesihavainto";
            // 
            // checkBoxDiaGWDate
            // 
            this.checkBoxDiaGWDate.AutoSize = true;
            this.checkBoxDiaGWDate.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.npSOptionsDs1, "Diagram.GWDate", true));
            this.checkBoxDiaGWDate.Location = new System.Drawing.Point(8, 80);
            this.checkBoxDiaGWDate.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxDiaGWDate.Name = "checkBoxDiaGWDate";
            this.checkBoxDiaGWDate.Size = new System.Drawing.Size(105, 21);
            this.checkBoxDiaGWDate.TabIndex = 2;
            this.checkBoxDiaGWDate.Text = "Päivämäärä";
            this.checkBoxDiaGWDate.UseVisualStyleBackColor = true;
            // 
            // checkBoxDiaGWValue
            // 
            this.checkBoxDiaGWValue.AutoSize = true;
            this.checkBoxDiaGWValue.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.npSOptionsDs1, "Diagram.GWValue", true));
            this.checkBoxDiaGWValue.Location = new System.Drawing.Point(8, 53);
            this.checkBoxDiaGWValue.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxDiaGWValue.Name = "checkBoxDiaGWValue";
            this.checkBoxDiaGWValue.Size = new System.Drawing.Size(80, 21);
            this.checkBoxDiaGWValue.TabIndex = 1;
            this.checkBoxDiaGWValue.Text = "Lukema";
            this.checkBoxDiaGWValue.UseVisualStyleBackColor = true;
            // 
            // checkBoxDiaGWLine
            // 
            this.checkBoxDiaGWLine.AutoSize = true;
            this.checkBoxDiaGWLine.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.npSOptionsDs1, "Diagram.GWLine", true));
            this.checkBoxDiaGWLine.Location = new System.Drawing.Point(8, 23);
            this.checkBoxDiaGWLine.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxDiaGWLine.Name = "checkBoxDiaGWLine";
            this.checkBoxDiaGWLine.Size = new System.Drawing.Size(60, 21);
            this.checkBoxDiaGWLine.TabIndex = 0;
            this.checkBoxDiaGWLine.Text = "Viiva";
            this.checkBoxDiaGWLine.UseVisualStyleBackColor = true;
            // 
            // groupBoxDiaSoilNotations
            // 
            this.groupBoxDiaSoilNotations.Controls.Add(this.checkBoxDiaExploratoryText);
            this.groupBoxDiaSoilNotations.Controls.Add(this.checkBoxDiaSoilTypeBorders);
            this.groupBoxDiaSoilNotations.Controls.Add(this.checkBoxDiaInterpretedSoilTypes);
            this.groupBoxDiaSoilNotations.Controls.Add(this.checkBoxDiaEstimatedSoilTypes);
            this.groupBoxDiaSoilNotations.Location = new System.Drawing.Point(297, 191);
            this.groupBoxDiaSoilNotations.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.groupBoxDiaSoilNotations.Name = "groupBoxDiaSoilNotations";
            this.groupBoxDiaSoilNotations.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.groupBoxDiaSoilNotations.Size = new System.Drawing.Size(265, 108);
            this.groupBoxDiaSoilNotations.TabIndex = 4;
            this.groupBoxDiaSoilNotations.TabStop = false;
            this.groupBoxDiaSoilNotations.Text = "Maalajimerkinnät";
            // 
            // checkBoxDiaExploratoryText
            // 
            this.checkBoxDiaExploratoryText.AutoSize = true;
            this.checkBoxDiaExploratoryText.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.npSOptionsDs1, "Diagram.ExploratoryText", true));
            this.checkBoxDiaExploratoryText.Location = new System.Drawing.Point(8, 80);
            this.checkBoxDiaExploratoryText.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxDiaExploratoryText.Name = "checkBoxDiaExploratoryText";
            this.checkBoxDiaExploratoryText.Size = new System.Drawing.Size(221, 21);
            this.checkBoxDiaExploratoryText.TabIndex = 3;
            this.checkBoxDiaExploratoryText.Text = "Tärykairaukseen maalajitekstit";
            this.checkBoxDiaExploratoryText.UseVisualStyleBackColor = true;
            // 
            // checkBoxDiaSoilTypeBorders
            // 
            this.checkBoxDiaSoilTypeBorders.AutoSize = true;
            this.checkBoxDiaSoilTypeBorders.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.npSOptionsDs1, "Diagram.SoilTypeBorder", true));
            this.checkBoxDiaSoilTypeBorders.Location = new System.Drawing.Point(8, 52);
            this.checkBoxDiaSoilTypeBorders.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxDiaSoilTypeBorders.Name = "checkBoxDiaSoilTypeBorders";
            this.checkBoxDiaSoilTypeBorders.Size = new System.Drawing.Size(215, 21);
            this.checkBoxDiaSoilTypeBorders.TabIndex = 2;
            this.checkBoxDiaSoilTypeBorders.Text = "Kairausputkiin maalajien rajat";
            this.checkBoxDiaSoilTypeBorders.UseVisualStyleBackColor = true;
            // 
            // checkBoxDiaInterpretedSoilTypes
            // 
            this.checkBoxDiaInterpretedSoilTypes.AutoSize = true;
            this.checkBoxDiaInterpretedSoilTypes.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.npSOptionsDs1, "Diagram.InterpretatedSoilTypes", true));
            this.checkBoxDiaInterpretedSoilTypes.Location = new System.Drawing.Point(8, 23);
            this.checkBoxDiaInterpretedSoilTypes.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxDiaInterpretedSoilTypes.Name = "checkBoxDiaInterpretedSoilTypes";
            this.checkBoxDiaInterpretedSoilTypes.Size = new System.Drawing.Size(76, 21);
            this.checkBoxDiaInterpretedSoilTypes.TabIndex = 0;
            this.checkBoxDiaInterpretedSoilTypes.Text = "Tulkitut";
            this.checkBoxDiaInterpretedSoilTypes.UseVisualStyleBackColor = true;
            // 
            // checkBoxDiaEstimatedSoilTypes
            // 
            this.checkBoxDiaEstimatedSoilTypes.AutoSize = true;
            this.checkBoxDiaEstimatedSoilTypes.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.npSOptionsDs1, "Diagram.EstimatedSoilTypes", true));
            this.checkBoxDiaEstimatedSoilTypes.Location = new System.Drawing.Point(133, 23);
            this.checkBoxDiaEstimatedSoilTypes.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxDiaEstimatedSoilTypes.Name = "checkBoxDiaEstimatedSoilTypes";
            this.checkBoxDiaEstimatedSoilTypes.Size = new System.Drawing.Size(85, 21);
            this.checkBoxDiaEstimatedSoilTypes.TabIndex = 1;
            this.checkBoxDiaEstimatedSoilTypes.Text = "Arvioidut";
            this.checkBoxDiaEstimatedSoilTypes.UseVisualStyleBackColor = true;
            // 
            // groupBoxDiaElevations
            // 
            this.groupBoxDiaElevations.Controls.Add(this.checkBoxDiaTerminationLevel);
            this.groupBoxDiaElevations.Controls.Add(this.checkBoxDiaGroundLevel);
            this.groupBoxDiaElevations.Location = new System.Drawing.Point(297, 110);
            this.groupBoxDiaElevations.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.groupBoxDiaElevations.Name = "groupBoxDiaElevations";
            this.groupBoxDiaElevations.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.groupBoxDiaElevations.Size = new System.Drawing.Size(265, 74);
            this.groupBoxDiaElevations.TabIndex = 3;
            this.groupBoxDiaElevations.TabStop = false;
            this.groupBoxDiaElevations.Text = "Korkeustasot";
            // 
            // checkBoxDiaTerminationLevel
            // 
            this.checkBoxDiaTerminationLevel.AutoSize = true;
            this.checkBoxDiaTerminationLevel.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.npSOptionsDs1, "Diagram.TerminationLevel", true));
            this.checkBoxDiaTerminationLevel.Location = new System.Drawing.Point(8, 46);
            this.checkBoxDiaTerminationLevel.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxDiaTerminationLevel.Name = "checkBoxDiaTerminationLevel";
            this.checkBoxDiaTerminationLevel.Size = new System.Drawing.Size(223, 21);
            this.checkBoxDiaTerminationLevel.TabIndex = 1;
            this.checkBoxDiaTerminationLevel.Text = "Päättymissyvyys ja kallionpinta";
            this.checkBoxDiaTerminationLevel.UseVisualStyleBackColor = true;
            // 
            // checkBoxDiaGroundLevel
            // 
            this.checkBoxDiaGroundLevel.AutoSize = true;
            this.checkBoxDiaGroundLevel.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.npSOptionsDs1, "Diagram.GroudLevel", true));
            this.checkBoxDiaGroundLevel.Location = new System.Drawing.Point(8, 18);
            this.checkBoxDiaGroundLevel.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxDiaGroundLevel.Name = "checkBoxDiaGroundLevel";
            this.checkBoxDiaGroundLevel.Size = new System.Drawing.Size(96, 21);
            this.checkBoxDiaGroundLevel.TabIndex = 0;
            this.checkBoxDiaGroundLevel.Text = "Maanpinta";
            this.checkBoxDiaGroundLevel.UseVisualStyleBackColor = true;
            // 
            // groupBoxDiaScales
            // 
            this.groupBoxDiaScales.Controls.Add(this.checkBoxDiaSoundingsScales);
            this.groupBoxDiaScales.Controls.Add(this.checkBoxDiaLaboratoryScales);
            this.groupBoxDiaScales.Controls.Add(this.checkBoxDiaScaleOverNotation);
            this.groupBoxDiaScales.Location = new System.Drawing.Point(297, 17);
            this.groupBoxDiaScales.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.groupBoxDiaScales.Name = "groupBoxDiaScales";
            this.groupBoxDiaScales.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.groupBoxDiaScales.Size = new System.Drawing.Size(265, 85);
            this.groupBoxDiaScales.TabIndex = 2;
            this.groupBoxDiaScales.TabStop = false;
            this.groupBoxDiaScales.Text = "Skaala-asteikot";
            // 
            // checkBoxDiaSoundingsScales
            // 
            this.checkBoxDiaSoundingsScales.AutoSize = true;
            this.checkBoxDiaSoundingsScales.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.npSOptionsDs1, "Diagram.SoundingsScales", true));
            this.checkBoxDiaSoundingsScales.Location = new System.Drawing.Point(133, 23);
            this.checkBoxDiaSoundingsScales.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxDiaSoundingsScales.Name = "checkBoxDiaSoundingsScales";
            this.checkBoxDiaSoundingsScales.Size = new System.Drawing.Size(78, 21);
            this.checkBoxDiaSoundingsScales.TabIndex = 1;
            this.checkBoxDiaSoundingsScales.Text = "Kairaus";
            this.checkBoxDiaSoundingsScales.UseVisualStyleBackColor = true;
            // 
            // checkBoxDiaLaboratoryScales
            // 
            this.checkBoxDiaLaboratoryScales.AutoSize = true;
            this.checkBoxDiaLaboratoryScales.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.npSOptionsDs1, "Diagram.LaboratoryScales", true));
            this.checkBoxDiaLaboratoryScales.Location = new System.Drawing.Point(8, 23);
            this.checkBoxDiaLaboratoryScales.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxDiaLaboratoryScales.Name = "checkBoxDiaLaboratoryScales";
            this.checkBoxDiaLaboratoryScales.Size = new System.Drawing.Size(103, 21);
            this.checkBoxDiaLaboratoryScales.TabIndex = 0;
            this.checkBoxDiaLaboratoryScales.Text = "Laboratorio";
            this.checkBoxDiaLaboratoryScales.UseVisualStyleBackColor = true;
            // 
            // checkBoxDiaScaleOverNotation
            // 
            this.checkBoxDiaScaleOverNotation.AutoSize = true;
            this.checkBoxDiaScaleOverNotation.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.npSOptionsDs1, "Diagram.ScaleOverNotation", true));
            this.checkBoxDiaScaleOverNotation.Location = new System.Drawing.Point(8, 53);
            this.checkBoxDiaScaleOverNotation.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxDiaScaleOverNotation.Name = "checkBoxDiaScaleOverNotation";
            this.checkBoxDiaScaleOverNotation.Size = new System.Drawing.Size(203, 21);
            this.checkBoxDiaScaleOverNotation.TabIndex = 2;
            this.checkBoxDiaScaleOverNotation.Text = "Ylitysmerkinnät asteikkoihin";
            this.checkBoxDiaScaleOverNotation.UseVisualStyleBackColor = true;
            // 
            // groupBoxDiaGeneralDataIds
            // 
            this.groupBoxDiaGeneralDataIds.Controls.Add(this.radioButtonDiaNoProjOrWork);
            this.groupBoxDiaGeneralDataIds.Controls.Add(this.checkBoxDiaGeneralDataInSamples);
            this.groupBoxDiaGeneralDataIds.Controls.Add(this.radioButtonDiaWorkNumberId);
            this.groupBoxDiaGeneralDataIds.Controls.Add(this.radioButtonDiaProjectId);
            this.groupBoxDiaGeneralDataIds.Location = new System.Drawing.Point(17, 191);
            this.groupBoxDiaGeneralDataIds.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.groupBoxDiaGeneralDataIds.Name = "groupBoxDiaGeneralDataIds";
            this.groupBoxDiaGeneralDataIds.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.groupBoxDiaGeneralDataIds.Size = new System.Drawing.Size(263, 108);
            this.groupBoxDiaGeneralDataIds.TabIndex = 1;
            this.groupBoxDiaGeneralDataIds.TabStop = false;
            this.groupBoxDiaGeneralDataIds.Text = "Yleistietojen tunnukset";
            // 
            // radioButtonDiaNoProjOrWork
            // 
            this.radioButtonDiaNoProjOrWork.AutoSize = true;
            this.radioButtonDiaNoProjOrWork.Location = new System.Drawing.Point(8, 79);
            this.radioButtonDiaNoProjOrWork.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.radioButtonDiaNoProjOrWork.Name = "radioButtonDiaNoProjOrWork";
            this.radioButtonDiaNoProjOrWork.Size = new System.Drawing.Size(126, 21);
            this.radioButtonDiaNoProjOrWork.TabIndex = 3;
            this.radioButtonDiaNoProjOrWork.TabStop = true;
            this.radioButtonDiaNoProjOrWork.Text = "Ei kumpaakaan";
            this.radioButtonDiaNoProjOrWork.UseVisualStyleBackColor = true;
            // 
            // checkBoxDiaGeneralDataInSamples
            // 
            this.checkBoxDiaGeneralDataInSamples.AutoSize = true;
            this.checkBoxDiaGeneralDataInSamples.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.npSOptionsDs1, "Diagram.GeneralDataInSamples", true));
            this.checkBoxDiaGeneralDataInSamples.Location = new System.Drawing.Point(139, 36);
            this.checkBoxDiaGeneralDataInSamples.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxDiaGeneralDataInSamples.Name = "checkBoxDiaGeneralDataInSamples";
            this.checkBoxDiaGeneralDataInSamples.Size = new System.Drawing.Size(99, 55);
            this.checkBoxDiaGeneralDataInSamples.TabIndex = 2;
            this.checkBoxDiaGeneralDataInSamples.Text = "Yleistiedot \r\nmyös \r\nnäytteisiin";
            this.checkBoxDiaGeneralDataInSamples.UseVisualStyleBackColor = true;
            // 
            // radioButtonDiaWorkNumberId
            // 
            this.radioButtonDiaWorkNumberId.AutoSize = true;
            this.radioButtonDiaWorkNumberId.Location = new System.Drawing.Point(8, 52);
            this.radioButtonDiaWorkNumberId.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.radioButtonDiaWorkNumberId.Name = "radioButtonDiaWorkNumberId";
            this.radioButtonDiaWorkNumberId.Size = new System.Drawing.Size(101, 21);
            this.radioButtonDiaWorkNumberId.TabIndex = 1;
            this.radioButtonDiaWorkNumberId.TabStop = true;
            this.radioButtonDiaWorkNumberId.Text = "Työnumero";
            this.radioButtonDiaWorkNumberId.UseVisualStyleBackColor = true;
            // 
            // radioButtonDiaProjectId
            // 
            this.radioButtonDiaProjectId.AutoSize = true;
            this.radioButtonDiaProjectId.Location = new System.Drawing.Point(8, 22);
            this.radioButtonDiaProjectId.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.radioButtonDiaProjectId.Name = "radioButtonDiaProjectId";
            this.radioButtonDiaProjectId.Size = new System.Drawing.Size(119, 21);
            this.radioButtonDiaProjectId.TabIndex = 0;
            this.radioButtonDiaProjectId.TabStop = true;
            this.radioButtonDiaProjectId.Text = "Projektitunnus";
            this.radioButtonDiaProjectId.UseVisualStyleBackColor = true;
            // 
            // groupBoxDiaGeneralData
            // 
            this.groupBoxDiaGeneralData.Controls.Add(this.checkBoxDiaYearText);
            this.groupBoxDiaGeneralData.Controls.Add(this.checkBoxDiaLeftRightText);
            this.groupBoxDiaGeneralData.Controls.Add(this.checkBoxDiaDistanceText);
            this.groupBoxDiaGeneralData.Controls.Add(this.checkBoxDiaIdentifications);
            this.groupBoxDiaGeneralData.Controls.Add(this.checkBoxDiaCoordinates);
            this.groupBoxDiaGeneralData.Location = new System.Drawing.Point(17, 17);
            this.groupBoxDiaGeneralData.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.groupBoxDiaGeneralData.Name = "groupBoxDiaGeneralData";
            this.groupBoxDiaGeneralData.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.groupBoxDiaGeneralData.Size = new System.Drawing.Size(263, 166);
            this.groupBoxDiaGeneralData.TabIndex = 0;
            this.groupBoxDiaGeneralData.TabStop = false;
            this.groupBoxDiaGeneralData.Text = "Yleistiedot";
            // 
            // checkBoxDiaYearText
            // 
            this.checkBoxDiaYearText.AutoSize = true;
            this.checkBoxDiaYearText.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.npSOptionsDs1, "Diagram.YearText", true));
            this.checkBoxDiaYearText.Location = new System.Drawing.Point(8, 80);
            this.checkBoxDiaYearText.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxDiaYearText.Name = "checkBoxDiaYearText";
            this.checkBoxDiaYearText.Size = new System.Drawing.Size(120, 21);
            this.checkBoxDiaYearText.TabIndex = 4;
            this.checkBoxDiaYearText.Text = "Tutkimusvuosi";
            this.checkBoxDiaYearText.UseVisualStyleBackColor = true;
            // 
            // checkBoxDiaLeftRightText
            // 
            this.checkBoxDiaLeftRightText.AutoSize = true;
            this.checkBoxDiaLeftRightText.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.npSOptionsDs1, "Diagram.LeftRightText", true));
            this.checkBoxDiaLeftRightText.Location = new System.Drawing.Point(8, 137);
            this.checkBoxDiaLeftRightText.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxDiaLeftRightText.Name = "checkBoxDiaLeftRightText";
            this.checkBoxDiaLeftRightText.Size = new System.Drawing.Size(214, 21);
            this.checkBoxDiaLeftRightText.TabIndex = 3;
            this.checkBoxDiaLeftRightText.Text = "Vasen/Oikea (pituusleikkaus)";
            this.checkBoxDiaLeftRightText.UseVisualStyleBackColor = true;
            // 
            // checkBoxDiaDistanceText
            // 
            this.checkBoxDiaDistanceText.AutoSize = true;
            this.checkBoxDiaDistanceText.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.npSOptionsDs1, "Diagram.DistanceText", true));
            this.checkBoxDiaDistanceText.Location = new System.Drawing.Point(8, 108);
            this.checkBoxDiaDistanceText.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxDiaDistanceText.Name = "checkBoxDiaDistanceText";
            this.checkBoxDiaDistanceText.Size = new System.Drawing.Size(216, 21);
            this.checkBoxDiaDistanceText.TabIndex = 2;
            this.checkBoxDiaDistanceText.Text = "Etäisyysteksti (poikkileikkaus)";
            this.checkBoxDiaDistanceText.UseVisualStyleBackColor = true;
            // 
            // checkBoxDiaIdentifications
            // 
            this.checkBoxDiaIdentifications.AutoSize = true;
            this.checkBoxDiaIdentifications.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.npSOptionsDs1, "Diagram.Identifications", true));
            this.checkBoxDiaIdentifications.Location = new System.Drawing.Point(8, 52);
            this.checkBoxDiaIdentifications.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxDiaIdentifications.Name = "checkBoxDiaIdentifications";
            this.checkBoxDiaIdentifications.Size = new System.Drawing.Size(97, 21);
            this.checkBoxDiaIdentifications.TabIndex = 1;
            this.checkBoxDiaIdentifications.Text = "Tunnukset";
            this.checkBoxDiaIdentifications.UseVisualStyleBackColor = true;
            this.checkBoxDiaIdentifications.CheckedChanged += new System.EventHandler(this.checkBoxDiaIdentifications_CheckedChanged);
            // 
            // checkBoxDiaCoordinates
            // 
            this.checkBoxDiaCoordinates.AutoSize = true;
            this.checkBoxDiaCoordinates.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.npSOptionsDs1, "Diagram.Coordinates", true));
            this.checkBoxDiaCoordinates.Location = new System.Drawing.Point(8, 23);
            this.checkBoxDiaCoordinates.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxDiaCoordinates.Name = "checkBoxDiaCoordinates";
            this.checkBoxDiaCoordinates.Size = new System.Drawing.Size(106, 21);
            this.checkBoxDiaCoordinates.TabIndex = 0;
            this.checkBoxDiaCoordinates.Text = "Koordinaatit";
            this.checkBoxDiaCoordinates.UseVisualStyleBackColor = true;
            // 
            // tabPageSection
            // 
            this.tabPageSection.Controls.Add(this.groupBox2);
            this.tabPageSection.Controls.Add(this.groupBoxSectionBaseFormat);
            this.tabPageSection.Controls.Add(this.groupBoxSectionGrainCurves);
            this.tabPageSection.Controls.Add(this.groupBoxSectionSheetPrinting);
            this.tabPageSection.Controls.Add(this.groupBoxSectionDistanceText);
            this.tabPageSection.Location = new System.Drawing.Point(4, 25);
            this.tabPageSection.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.tabPageSection.Name = "tabPageSection";
            this.tabPageSection.Size = new System.Drawing.Size(875, 410);
            this.tabPageSection.TabIndex = 7;
            this.tabPageSection.Text = "Lomakkeet ja tekstit";
            this.tabPageSection.UseVisualStyleBackColor = true;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.checkBox1);
            this.groupBox2.Location = new System.Drawing.Point(20, 305);
            this.groupBox2.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.groupBox2.Size = new System.Drawing.Size(313, 52);
            this.groupBox2.TabIndex = 4;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Skaala-asteikkojen piirtäminen";
            // 
            // checkBox1
            // 
            this.checkBox1.AutoSize = true;
            this.checkBox1.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.npSOptionsDs1, "Section.DrawOnlyOneScalePerSampleType", true));
            this.checkBox1.Location = new System.Drawing.Point(12, 25);
            this.checkBox1.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.Size = new System.Drawing.Size(185, 21);
            this.checkBox1.TabIndex = 0;
            this.checkBox1.Text = "Yksi skaala/tutkimustapa";
            this.checkBox1.UseVisualStyleBackColor = true;
            // 
            // groupBoxSectionBaseFormat
            // 
            this.groupBoxSectionBaseFormat.Controls.Add(this.textBoxSectionHorLinesDistance);
            this.groupBoxSectionBaseFormat.Controls.Add(this.labelDistanceOfHorLines);
            this.groupBoxSectionBaseFormat.Controls.Add(this.checkBoxSectionBaseHorizontalLines);
            this.groupBoxSectionBaseFormat.Controls.Add(this.textBoxSectionVertLinesDistance);
            this.groupBoxSectionBaseFormat.Controls.Add(this.labelDistanceOfVertLines);
            this.groupBoxSectionBaseFormat.Controls.Add(this.checkBoxSectionBaseVerticalLines);
            this.groupBoxSectionBaseFormat.Location = new System.Drawing.Point(20, 167);
            this.groupBoxSectionBaseFormat.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.groupBoxSectionBaseFormat.Name = "groupBoxSectionBaseFormat";
            this.groupBoxSectionBaseFormat.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.groupBoxSectionBaseFormat.Size = new System.Drawing.Size(313, 129);
            this.groupBoxSectionBaseFormat.TabIndex = 1;
            this.groupBoxSectionBaseFormat.TabStop = false;
            this.groupBoxSectionBaseFormat.Text = "Leikkauspohjan muoto";
            // 
            // textBoxSectionHorLinesDistance
            // 
            this.textBoxSectionHorLinesDistance.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.npSOptionsDs1, "Section.HorLinesDistance", true, System.Windows.Forms.DataSourceUpdateMode.OnValidation, null, "N1"));
            this.textBoxSectionHorLinesDistance.Location = new System.Drawing.Point(228, 95);
            this.textBoxSectionHorLinesDistance.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.textBoxSectionHorLinesDistance.Name = "textBoxSectionHorLinesDistance";
            this.textBoxSectionHorLinesDistance.Size = new System.Drawing.Size(76, 22);
            this.textBoxSectionHorLinesDistance.TabIndex = 5;
            // 
            // labelDistanceOfHorLines
            // 
            this.labelDistanceOfHorLines.AutoSize = true;
            this.labelDistanceOfHorLines.Location = new System.Drawing.Point(8, 100);
            this.labelDistanceOfHorLines.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelDistanceOfHorLines.Name = "labelDistanceOfHorLines";
            this.labelDistanceOfHorLines.Size = new System.Drawing.Size(147, 17);
            this.labelDistanceOfHorLines.TabIndex = 4;
            this.labelDistanceOfHorLines.Text = "Vaakaviivojen väli [m]:";
            // 
            // checkBoxSectionBaseHorizontalLines
            // 
            this.checkBoxSectionBaseHorizontalLines.AutoSize = true;
            this.checkBoxSectionBaseHorizontalLines.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.npSOptionsDs1, "Section.HorizontalLines", true));
            this.checkBoxSectionBaseHorizontalLines.Location = new System.Drawing.Point(8, 75);
            this.checkBoxSectionBaseHorizontalLines.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxSectionBaseHorizontalLines.Name = "checkBoxSectionBaseHorizontalLines";
            this.checkBoxSectionBaseHorizontalLines.Size = new System.Drawing.Size(203, 21);
            this.checkBoxSectionBaseHorizontalLines.TabIndex = 3;
            this.checkBoxSectionBaseHorizontalLines.Text = "Leikkauspohjan vaakaviivat";
            this.checkBoxSectionBaseHorizontalLines.UseVisualStyleBackColor = true;
            // 
            // textBoxSectionVertLinesDistance
            // 
            this.textBoxSectionVertLinesDistance.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.npSOptionsDs1, "Section.VertLinesDistance", true, System.Windows.Forms.DataSourceUpdateMode.OnValidation, null, "N1"));
            this.textBoxSectionVertLinesDistance.Location = new System.Drawing.Point(228, 43);
            this.textBoxSectionVertLinesDistance.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.textBoxSectionVertLinesDistance.Name = "textBoxSectionVertLinesDistance";
            this.textBoxSectionVertLinesDistance.Size = new System.Drawing.Size(76, 22);
            this.textBoxSectionVertLinesDistance.TabIndex = 2;
            // 
            // labelDistanceOfVertLines
            // 
            this.labelDistanceOfVertLines.AutoSize = true;
            this.labelDistanceOfVertLines.Location = new System.Drawing.Point(8, 48);
            this.labelDistanceOfVertLines.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelDistanceOfVertLines.Name = "labelDistanceOfVertLines";
            this.labelDistanceOfVertLines.Size = new System.Drawing.Size(141, 17);
            this.labelDistanceOfVertLines.TabIndex = 1;
            this.labelDistanceOfVertLines.Text = "Pystyviivojen väli [m]:";
            // 
            // checkBoxSectionBaseVerticalLines
            // 
            this.checkBoxSectionBaseVerticalLines.AutoSize = true;
            this.checkBoxSectionBaseVerticalLines.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.npSOptionsDs1, "Section.VerticalLines", true));
            this.checkBoxSectionBaseVerticalLines.Location = new System.Drawing.Point(8, 23);
            this.checkBoxSectionBaseVerticalLines.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxSectionBaseVerticalLines.Name = "checkBoxSectionBaseVerticalLines";
            this.checkBoxSectionBaseVerticalLines.Size = new System.Drawing.Size(206, 21);
            this.checkBoxSectionBaseVerticalLines.TabIndex = 0;
            this.checkBoxSectionBaseVerticalLines.Text = "Leikkauspohjaan pystyviivat";
            this.checkBoxSectionBaseVerticalLines.UseVisualStyleBackColor = true;
            // 
            // groupBoxSectionGrainCurves
            // 
            this.groupBoxSectionGrainCurves.Controls.Add(this.checkBoxCompactGrainCurves);
            this.groupBoxSectionGrainCurves.Controls.Add(this.checkBoxDrawGrainCurves);
            this.groupBoxSectionGrainCurves.Location = new System.Drawing.Point(361, 262);
            this.groupBoxSectionGrainCurves.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.groupBoxSectionGrainCurves.Name = "groupBoxSectionGrainCurves";
            this.groupBoxSectionGrainCurves.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.groupBoxSectionGrainCurves.Size = new System.Drawing.Size(507, 95);
            this.groupBoxSectionGrainCurves.TabIndex = 3;
            this.groupBoxSectionGrainCurves.TabStop = false;
            this.groupBoxSectionGrainCurves.Text = "Rakeisuuskäyrät";
            // 
            // checkBoxCompactGrainCurves
            // 
            this.checkBoxCompactGrainCurves.AutoSize = true;
            this.checkBoxCompactGrainCurves.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.npSOptionsDs1, "Section.CompactGrainCurves", true));
            this.checkBoxCompactGrainCurves.Location = new System.Drawing.Point(8, 48);
            this.checkBoxCompactGrainCurves.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxCompactGrainCurves.Name = "checkBoxCompactGrainCurves";
            this.checkBoxCompactGrainCurves.Size = new System.Drawing.Size(176, 21);
            this.checkBoxCompactGrainCurves.TabIndex = 1;
            this.checkBoxCompactGrainCurves.Text = "Tiivistetyssä muodossa";
            this.checkBoxCompactGrainCurves.UseVisualStyleBackColor = true;
            // 
            // checkBoxDrawGrainCurves
            // 
            this.checkBoxDrawGrainCurves.AutoSize = true;
            this.checkBoxDrawGrainCurves.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.npSOptionsDs1, "Section.DrawGrainCurves", true));
            this.checkBoxDrawGrainCurves.Location = new System.Drawing.Point(8, 23);
            this.checkBoxDrawGrainCurves.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxDrawGrainCurves.Name = "checkBoxDrawGrainCurves";
            this.checkBoxDrawGrainCurves.Size = new System.Drawing.Size(135, 21);
            this.checkBoxDrawGrainCurves.TabIndex = 0;
            this.checkBoxDrawGrainCurves.Text = "Käyrät piirretään";
            this.checkBoxDrawGrainCurves.UseVisualStyleBackColor = true;
            // 
            // groupBoxSectionSheetPrinting
            // 
            this.groupBoxSectionSheetPrinting.Controls.Add(this.groupBoxLanguage);
            this.groupBoxSectionSheetPrinting.Controls.Add(this.labelEndDate);
            this.groupBoxSectionSheetPrinting.Controls.Add(this.labelBeginDate);
            this.groupBoxSectionSheetPrinting.Controls.Add(this.dateTimePickerEndDate);
            this.groupBoxSectionSheetPrinting.Controls.Add(this.dateTimePickerBeginDate);
            this.groupBoxSectionSheetPrinting.Controls.Add(this.checkBoxSectionGWGraphTimeLimit);
            this.groupBoxSectionSheetPrinting.Controls.Add(this.checkBoxSectionGroundWaterGraph);
            this.groupBoxSectionSheetPrinting.Controls.Add(this.checkBoxSectionAnalysisReport);
            this.groupBoxSectionSheetPrinting.Location = new System.Drawing.Point(361, 17);
            this.groupBoxSectionSheetPrinting.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.groupBoxSectionSheetPrinting.Name = "groupBoxSectionSheetPrinting";
            this.groupBoxSectionSheetPrinting.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.groupBoxSectionSheetPrinting.Size = new System.Drawing.Size(507, 237);
            this.groupBoxSectionSheetPrinting.TabIndex = 2;
            this.groupBoxSectionSheetPrinting.TabStop = false;
            this.groupBoxSectionSheetPrinting.Text = "Lomaketulostus";
            // 
            // labelEndDate
            // 
            this.labelEndDate.AutoSize = true;
            this.labelEndDate.Location = new System.Drawing.Point(8, 140);
            this.labelEndDate.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelEndDate.Name = "labelEndDate";
            this.labelEndDate.Size = new System.Drawing.Size(122, 17);
            this.labelEndDate.TabIndex = 5;
            this.labelEndDate.Text = "Loppupäivämäärä";
            this.labelEndDate.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelBeginDate
            // 
            this.labelBeginDate.AutoSize = true;
            this.labelBeginDate.Location = new System.Drawing.Point(8, 112);
            this.labelBeginDate.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelBeginDate.Name = "labelBeginDate";
            this.labelBeginDate.Size = new System.Drawing.Size(109, 17);
            this.labelBeginDate.TabIndex = 3;
            this.labelBeginDate.Text = "Alkupäivämäärä";
            this.labelBeginDate.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // dateTimePickerEndDate
            // 
            this.dateTimePickerEndDate.CustomFormat = "dd.MM.yyyy";
            this.dateTimePickerEndDate.DataBindings.Add(new System.Windows.Forms.Binding("Value", this.npSOptionsDs1, "Section.EndDate", true, System.Windows.Forms.DataSourceUpdateMode.OnValidation, null, "d"));
            this.dateTimePickerEndDate.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dateTimePickerEndDate.Location = new System.Drawing.Point(157, 135);
            this.dateTimePickerEndDate.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.dateTimePickerEndDate.Name = "dateTimePickerEndDate";
            this.dateTimePickerEndDate.Size = new System.Drawing.Size(173, 22);
            this.dateTimePickerEndDate.TabIndex = 6;
            // 
            // dateTimePickerBeginDate
            // 
            this.dateTimePickerBeginDate.CustomFormat = "dd.MM.yyyy";
            this.dateTimePickerBeginDate.DataBindings.Add(new System.Windows.Forms.Binding("Value", this.npSOptionsDs1, "Section.BeginDate", true, System.Windows.Forms.DataSourceUpdateMode.OnValidation, null, "d"));
            this.dateTimePickerBeginDate.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dateTimePickerBeginDate.Location = new System.Drawing.Point(157, 107);
            this.dateTimePickerBeginDate.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.dateTimePickerBeginDate.Name = "dateTimePickerBeginDate";
            this.dateTimePickerBeginDate.Size = new System.Drawing.Size(173, 22);
            this.dateTimePickerBeginDate.TabIndex = 4;
            // 
            // checkBoxSectionGWGraphTimeLimit
            // 
            this.checkBoxSectionGWGraphTimeLimit.AutoSize = true;
            this.checkBoxSectionGWGraphTimeLimit.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.npSOptionsDs1, "Section.GWGraphTimeLimit", true));
            this.checkBoxSectionGWGraphTimeLimit.Location = new System.Drawing.Point(8, 80);
            this.checkBoxSectionGWGraphTimeLimit.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxSectionGWGraphTimeLimit.Name = "checkBoxSectionGWGraphTimeLimit";
            this.checkBoxSectionGWGraphTimeLimit.Size = new System.Drawing.Size(217, 21);
            this.checkBoxSectionGWGraphTimeLimit.TabIndex = 2;
            this.checkBoxSectionGWGraphTimeLimit.Text = "Pohjavesikuvaajan aikarajaus";
            this.checkBoxSectionGWGraphTimeLimit.UseVisualStyleBackColor = true;
            // 
            // checkBoxSectionGroundWaterGraph
            // 
            this.checkBoxSectionGroundWaterGraph.AutoSize = true;
            this.checkBoxSectionGroundWaterGraph.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.npSOptionsDs1, "Section.GroundWaterGraph", true));
            this.checkBoxSectionGroundWaterGraph.Location = new System.Drawing.Point(8, 52);
            this.checkBoxSectionGroundWaterGraph.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxSectionGroundWaterGraph.Name = "checkBoxSectionGroundWaterGraph";
            this.checkBoxSectionGroundWaterGraph.Size = new System.Drawing.Size(140, 21);
            this.checkBoxSectionGroundWaterGraph.TabIndex = 1;
            this.checkBoxSectionGroundWaterGraph.Text = "Pohjavesikuvaaja";
            this.checkBoxSectionGroundWaterGraph.UseVisualStyleBackColor = true;
            // 
            // checkBoxSectionAnalysisReport
            // 
            this.checkBoxSectionAnalysisReport.AutoSize = true;
            this.checkBoxSectionAnalysisReport.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.npSOptionsDs1, "Section.AnalysisReport", true));
            this.checkBoxSectionAnalysisReport.Location = new System.Drawing.Point(8, 23);
            this.checkBoxSectionAnalysisReport.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxSectionAnalysisReport.Name = "checkBoxSectionAnalysisReport";
            this.checkBoxSectionAnalysisReport.Size = new System.Drawing.Size(139, 21);
            this.checkBoxSectionAnalysisReport.TabIndex = 0;
            this.checkBoxSectionAnalysisReport.Text = "Tutkimusselostus";
            this.checkBoxSectionAnalysisReport.UseVisualStyleBackColor = true;
            // 
            // groupBoxSectionDistanceText
            // 
            this.groupBoxSectionDistanceText.Controls.Add(this.radioButtonSectionFbIntersectionUnder);
            this.groupBoxSectionDistanceText.Controls.Add(this.radioButtonSectionFbSoundingsUnder);
            this.groupBoxSectionDistanceText.Controls.Add(this.radioButtonSectionLrIntersectionUnder);
            this.groupBoxSectionDistanceText.Controls.Add(this.radioButtonSectionLrSoundingsUnder);
            this.groupBoxSectionDistanceText.Location = new System.Drawing.Point(19, 17);
            this.groupBoxSectionDistanceText.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.groupBoxSectionDistanceText.Name = "groupBoxSectionDistanceText";
            this.groupBoxSectionDistanceText.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.groupBoxSectionDistanceText.Size = new System.Drawing.Size(315, 143);
            this.groupBoxSectionDistanceText.TabIndex = 0;
            this.groupBoxSectionDistanceText.TabStop = false;
            this.groupBoxSectionDistanceText.Text = "Etäisyystekstit";
            // 
            // radioButtonSectionFbIntersectionUnder
            // 
            this.radioButtonSectionFbIntersectionUnder.AutoSize = true;
            this.radioButtonSectionFbIntersectionUnder.Location = new System.Drawing.Point(8, 108);
            this.radioButtonSectionFbIntersectionUnder.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.radioButtonSectionFbIntersectionUnder.Name = "radioButtonSectionFbIntersectionUnder";
            this.radioButtonSectionFbIntersectionUnder.Size = new System.Drawing.Size(275, 21);
            this.radioButtonSectionFbIntersectionUnder.TabIndex = 3;
            this.radioButtonSectionFbIntersectionUnder.TabStop = true;
            this.radioButtonSectionFbIntersectionUnder.Text = "Edessä/Takana leikkausten alapuolelle";
            this.radioButtonSectionFbIntersectionUnder.UseVisualStyleBackColor = true;
            // 
            // radioButtonSectionFbSoundingsUnder
            // 
            this.radioButtonSectionFbSoundingsUnder.AutoSize = true;
            this.radioButtonSectionFbSoundingsUnder.Location = new System.Drawing.Point(8, 80);
            this.radioButtonSectionFbSoundingsUnder.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.radioButtonSectionFbSoundingsUnder.Name = "radioButtonSectionFbSoundingsUnder";
            this.radioButtonSectionFbSoundingsUnder.Size = new System.Drawing.Size(270, 21);
            this.radioButtonSectionFbSoundingsUnder.TabIndex = 2;
            this.radioButtonSectionFbSoundingsUnder.TabStop = true;
            this.radioButtonSectionFbSoundingsUnder.Text = "Edessä/Takana kairausten alapuolelle";
            this.radioButtonSectionFbSoundingsUnder.UseVisualStyleBackColor = true;
            // 
            // radioButtonSectionLrIntersectionUnder
            // 
            this.radioButtonSectionLrIntersectionUnder.AutoSize = true;
            this.radioButtonSectionLrIntersectionUnder.Location = new System.Drawing.Point(8, 52);
            this.radioButtonSectionLrIntersectionUnder.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.radioButtonSectionLrIntersectionUnder.Name = "radioButtonSectionLrIntersectionUnder";
            this.radioButtonSectionLrIntersectionUnder.Size = new System.Drawing.Size(260, 21);
            this.radioButtonSectionLrIntersectionUnder.TabIndex = 1;
            this.radioButtonSectionLrIntersectionUnder.TabStop = true;
            this.radioButtonSectionLrIntersectionUnder.Text = "Vasen/Oikea leikkauksen alapuolelle";
            this.radioButtonSectionLrIntersectionUnder.UseVisualStyleBackColor = true;
            // 
            // radioButtonSectionLrSoundingsUnder
            // 
            this.radioButtonSectionLrSoundingsUnder.AutoSize = true;
            this.radioButtonSectionLrSoundingsUnder.Location = new System.Drawing.Point(8, 23);
            this.radioButtonSectionLrSoundingsUnder.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.radioButtonSectionLrSoundingsUnder.Name = "radioButtonSectionLrSoundingsUnder";
            this.radioButtonSectionLrSoundingsUnder.Size = new System.Drawing.Size(252, 21);
            this.radioButtonSectionLrSoundingsUnder.TabIndex = 0;
            this.radioButtonSectionLrSoundingsUnder.TabStop = true;
            this.radioButtonSectionLrSoundingsUnder.Text = "Vasen/Oikea kairausten alapuolelle";
            this.radioButtonSectionLrSoundingsUnder.UseVisualStyleBackColor = true;
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(689, 484);
            this.buttonOK.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(100, 28);
            this.buttonOK.TabIndex = 3;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(815, 484);
            this.buttonCancel.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(100, 28);
            this.buttonCancel.TabIndex = 4;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // checkBoxSaveSettings
            // 
            this.checkBoxSaveSettings.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.checkBoxSaveSettings.AutoSize = true;
            this.checkBoxSaveSettings.Location = new System.Drawing.Point(16, 494);
            this.checkBoxSaveSettings.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBoxSaveSettings.Name = "checkBoxSaveSettings";
            this.checkBoxSaveSettings.Size = new System.Drawing.Size(273, 21);
            this.checkBoxSaveSettings.TabIndex = 6;
            this.checkBoxSaveSettings.Text = "Asetukset talletetaan oletusasetuksiksi";
            this.checkBoxSaveSettings.UseVisualStyleBackColor = true;
            // 
            // radioButtonEnglish
            // 
            this.radioButtonEnglish.AutoSize = true;
            this.radioButtonEnglish.Location = new System.Drawing.Point(161, 20);
            this.radioButtonEnglish.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.radioButtonEnglish.Name = "radioButtonEnglish";
            this.radioButtonEnglish.Size = new System.Drawing.Size(80, 21);
            this.radioButtonEnglish.TabIndex = 9;
            this.radioButtonEnglish.TabStop = true;
            this.radioButtonEnglish.Text = "Englanti";
            this.radioButtonEnglish.UseVisualStyleBackColor = true;
            // 
            // radioButtonSwedish
            // 
            this.radioButtonSwedish.AutoSize = true;
            this.radioButtonSwedish.Location = new System.Drawing.Point(84, 20);
            this.radioButtonSwedish.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.radioButtonSwedish.Name = "radioButtonSwedish";
            this.radioButtonSwedish.Size = new System.Drawing.Size(69, 21);
            this.radioButtonSwedish.TabIndex = 8;
            this.radioButtonSwedish.TabStop = true;
            this.radioButtonSwedish.Text = "Ruotsi";
            this.radioButtonSwedish.UseVisualStyleBackColor = true;
            // 
            // radioButtonFinnish
            // 
            this.radioButtonFinnish.AutoSize = true;
            this.radioButtonFinnish.Location = new System.Drawing.Point(8, 20);
            this.radioButtonFinnish.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.radioButtonFinnish.Name = "radioButtonFinnish";
            this.radioButtonFinnish.Size = new System.Drawing.Size(68, 21);
            this.radioButtonFinnish.TabIndex = 7;
            this.radioButtonFinnish.TabStop = true;
            this.radioButtonFinnish.Text = "Suomi";
            this.radioButtonFinnish.UseVisualStyleBackColor = true;
            // 
            // groupBoxLanguage
            // 
            this.groupBoxLanguage.Controls.Add(this.radioButtonFinnish);
            this.groupBoxLanguage.Controls.Add(this.radioButtonEnglish);
            this.groupBoxLanguage.Controls.Add(this.radioButtonSwedish);
            this.groupBoxLanguage.Location = new System.Drawing.Point(11, 173);
            this.groupBoxLanguage.Name = "groupBoxLanguage";
            this.groupBoxLanguage.Size = new System.Drawing.Size(489, 53);
            this.groupBoxLanguage.TabIndex = 10;
            this.groupBoxLanguage.TabStop = false;
            this.groupBoxLanguage.Text = "Kieli";
            // 
            // SolteVelParams
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(939, 533);
            this.Controls.Add(this.checkBoxSaveSettings);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.tabControlSettings);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(838, 459);
            this.Name = "SolteVelParams";
            this.Text = "Asetukset";
            this.Load += new System.EventHandler(this.SolteVelParams_Load);
            this.tabControlSettings.ResumeLayout(false);
            this.tabPageSoundingsTypes.ResumeLayout(false);
            this.groupBoxSoundingsTypes.ResumeLayout(false);
            this.groupBoxSoundingsTypes.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.npSOptionsDs1)).EndInit();
            this.tabPageMapSettings.ResumeLayout(false);
            this.tabPageMapSettings.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBoxMapGeneralData.ResumeLayout(false);
            this.groupBoxMapGeneralData.PerformLayout();
            this.groupBoxMapProjOrWork.ResumeLayout(false);
            this.groupBoxMapProjOrWork.PerformLayout();
            this.groupBoxMapElevationLevels.ResumeLayout(false);
            this.groupBoxMapElevationLevels.PerformLayout();
            this.tabPageDiagramOptions.ResumeLayout(false);
            this.tabPageDiagramOptions.PerformLayout();
            this.groupBoxDrawPipe.ResumeLayout(false);
            this.groupBoxDrawPipe.PerformLayout();
            this.groupBoxDiaGroundWater.ResumeLayout(false);
            this.groupBoxDiaGroundWater.PerformLayout();
            this.groupBoxDiaSoilNotations.ResumeLayout(false);
            this.groupBoxDiaSoilNotations.PerformLayout();
            this.groupBoxDiaElevations.ResumeLayout(false);
            this.groupBoxDiaElevations.PerformLayout();
            this.groupBoxDiaScales.ResumeLayout(false);
            this.groupBoxDiaScales.PerformLayout();
            this.groupBoxDiaGeneralDataIds.ResumeLayout(false);
            this.groupBoxDiaGeneralDataIds.PerformLayout();
            this.groupBoxDiaGeneralData.ResumeLayout(false);
            this.groupBoxDiaGeneralData.PerformLayout();
            this.tabPageSection.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBoxSectionBaseFormat.ResumeLayout(false);
            this.groupBoxSectionBaseFormat.PerformLayout();
            this.groupBoxSectionGrainCurves.ResumeLayout(false);
            this.groupBoxSectionGrainCurves.PerformLayout();
            this.groupBoxSectionSheetPrinting.ResumeLayout(false);
            this.groupBoxSectionSheetPrinting.PerformLayout();
            this.groupBoxSectionDistanceText.ResumeLayout(false);
            this.groupBoxSectionDistanceText.PerformLayout();
            this.groupBoxLanguage.ResumeLayout(false);
            this.groupBoxLanguage.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TabControl tabControlSettings;
        private System.Windows.Forms.TabPage tabPageSoundingsTypes;
        private System.Windows.Forms.TabPage tabPageMapSettings;
        private System.Windows.Forms.GroupBox groupBoxMapGeneralData;
        private System.Windows.Forms.CheckBox checkBoxMapPointId;
        private System.Windows.Forms.CheckBox checkBoxMapCoordinates;
        private System.Windows.Forms.GroupBox groupBoxMapProjOrWork;
        private System.Windows.Forms.RadioButton radioButtonMapWorkNumberId;
        private System.Windows.Forms.RadioButton radioButtonMapProject;
        private System.Windows.Forms.RadioButton radioButtonMapNoProjOrWork;
        private System.Windows.Forms.GroupBox groupBoxMapElevationLevels;
        private System.Windows.Forms.CheckBox checkBoxMapEstimatedSoilType;
        private System.Windows.Forms.TabPage tabPageDiagramOptions;
        private System.Windows.Forms.TabPage tabPageSection;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.GroupBox groupBoxDiaGeneralData;
        private System.Windows.Forms.GroupBox groupBoxDiaGeneralDataIds;
        private System.Windows.Forms.RadioButton radioButtonDiaProjectId;
        private System.Windows.Forms.CheckBox checkBoxDiaGeneralDataInSamples;
        private System.Windows.Forms.RadioButton radioButtonDiaWorkNumberId;
        private System.Windows.Forms.GroupBox groupBoxDiaScales;
        private System.Windows.Forms.GroupBox groupBoxDiaElevations;
        private System.Windows.Forms.CheckBox checkBoxDiaScaleOverNotation;
        private System.Windows.Forms.GroupBox groupBoxDiaSoilNotations;
        private System.Windows.Forms.CheckBox checkBoxDiaExploratoryText;
        private System.Windows.Forms.CheckBox checkBoxDiaSoilTypeBorders;
        private System.Windows.Forms.CheckBox checkBoxDiaInterpretedSoilTypes;
        private System.Windows.Forms.CheckBox checkBoxDiaEstimatedSoilTypes;
        private System.Windows.Forms.CheckBox checkBoxDiaCoordinates;
        private System.Windows.Forms.CheckBox checkBoxDiaIdentifications;
        private System.Windows.Forms.CheckBox checkBoxDiaLaboratoryScales;
        private System.Windows.Forms.CheckBox checkBoxDiaSoundingsScales;
        private System.Windows.Forms.CheckBox checkBoxDiaTerminationLevel;
        private System.Windows.Forms.CheckBox checkBoxDiaGroundLevel;
        private System.Windows.Forms.CheckBox checkBoxDiaLeftRightText;
        private System.Windows.Forms.CheckBox checkBoxDiaDistanceText;
        private System.Windows.Forms.GroupBox groupBoxDiaGroundWater;
        private System.Windows.Forms.CheckBox checkBoxDiaGWDate;
        private System.Windows.Forms.CheckBox checkBoxDiaGWValue;
        private System.Windows.Forms.CheckBox checkBoxDiaGWLine;
        private System.Windows.Forms.CheckBox checkBoxDiaRemarkText;
        private System.Windows.Forms.GroupBox groupBoxSectionDistanceText;
        private System.Windows.Forms.RadioButton radioButtonSectionFbIntersectionUnder;
        private System.Windows.Forms.RadioButton radioButtonSectionFbSoundingsUnder;
        private System.Windows.Forms.RadioButton radioButtonSectionLrIntersectionUnder;
        private System.Windows.Forms.RadioButton radioButtonSectionLrSoundingsUnder;
        private System.Windows.Forms.GroupBox groupBoxSectionSheetPrinting;
        private System.Windows.Forms.CheckBox checkBoxSectionGWGraphTimeLimit;
        private System.Windows.Forms.CheckBox checkBoxSectionGroundWaterGraph;
        private System.Windows.Forms.CheckBox checkBoxSectionAnalysisReport;
        private System.Windows.Forms.DateTimePicker dateTimePickerEndDate;
        private System.Windows.Forms.DateTimePicker dateTimePickerBeginDate;
        private System.Windows.Forms.GroupBox groupBoxSectionGrainCurves;
        private System.Windows.Forms.Label labelEndDate;
        private System.Windows.Forms.Label labelBeginDate;
        private System.Windows.Forms.GroupBox groupBoxSectionBaseFormat;
        private System.Windows.Forms.CheckBox checkBoxSectionBaseVerticalLines;
        private System.Windows.Forms.CheckBox checkBoxCompactGrainCurves;
        private System.Windows.Forms.CheckBox checkBoxDrawGrainCurves;
        private System.Windows.Forms.TextBox textBoxSectionHorLinesDistance;
        private System.Windows.Forms.Label labelDistanceOfHorLines;
        private System.Windows.Forms.CheckBox checkBoxSectionBaseHorizontalLines;
        private System.Windows.Forms.TextBox textBoxSectionVertLinesDistance;
        private System.Windows.Forms.Label labelDistanceOfVertLines;
        private System.Windows.Forms.CheckBox checkBoxMapSamples;
        private System.Windows.Forms.CheckBox checkBoxMapTermination;
        private System.Windows.Forms.CheckBox checkBoxMapTerminatioLevel;
        private System.Windows.Forms.CheckBox checkBoxMapGroundLevel;
        private System.Windows.Forms.GroupBox groupBoxSoundingsTypes;
        private System.Windows.Forms.CheckBox checkBoxNO;
        private System.Windows.Forms.CheckBox checkBoxNE;
        private System.Windows.Forms.CheckBox checkBoxVO;
        private System.Windows.Forms.CheckBox checkBoxPO;
        private System.Windows.Forms.CheckBox checkBoxCU;
        private System.Windows.Forms.CheckBox checkBoxHP;
        private System.Windows.Forms.CheckBox checkBoxKO;
        private System.Windows.Forms.CheckBox checkBoxKE;
        private System.Windows.Forms.CheckBox checkBoxPT;
        private System.Windows.Forms.CheckBox checkBoxSI;
        private System.Windows.Forms.CheckBox checkBoxHK;
        private System.Windows.Forms.CheckBox checkBoxPA;
        private System.Windows.Forms.CheckBox checkBoxTR;
        private System.Windows.Forms.CheckBox checkBoxTU;
        private System.Windows.Forms.CheckBox checkBoxVP;
        private System.Windows.Forms.Button buttonSelectAll;
        private System.Windows.Forms.Button buttonClearAll;
        private Common.NpSOptionsDs npSOptionsDs1;
        private System.Windows.Forms.CheckBox checkBoxSaveSettings;
        private System.Windows.Forms.CheckBox checkBoxMapWorkAbove;
        private System.Windows.Forms.GroupBox groupBoxDrawPipe;
        private System.Windows.Forms.RadioButton radioButtonDrawPipeAsLine;
        private System.Windows.Forms.RadioButton radioButtonDrawPipeAsPipe;
        private System.Windows.Forms.RadioButton radioButtonDrawPipeAuto;
        private System.Windows.Forms.CheckBox checkBoxMapYearText;
        private System.Windows.Forms.CheckBox checkBoxDiaYearText;
        private System.Windows.Forms.RadioButton radioButtonDiaNoProjOrWork;
        private System.Windows.Forms.CheckBox checkBoxMW;
        private System.Windows.Forms.CheckBox checkBoxKR;
        private System.Windows.Forms.CheckBox checkBoxVK;
        private System.Windows.Forms.CheckBox checkBox3dDraw;
        private System.Windows.Forms.CheckBox checkBoxHE;
        private System.Windows.Forms.CheckBox checkBoxDeltaTriangle;
        private System.Windows.Forms.DateTimePicker dateTimePickerMapEndDate;
        private System.Windows.Forms.DateTimePicker dateTimePickerMapStartDate;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.CheckBox checkBoxByStartDate;
        private System.Windows.Forms.CheckBox checkBoxByEndDate;
        private System.Windows.Forms.RadioButton radioButtonSampleDate;
        private System.Windows.Forms.RadioButton radioButtonSampleUpdated;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.CheckBox checkBox1;
        private System.Windows.Forms.CheckBox checkBoxHV;
        private System.Windows.Forms.CheckBox checkBoxPI;
        private System.Windows.Forms.CheckBox checkBoxLY;
        private System.Windows.Forms.CheckBox checkBoxPR;
        private System.Windows.Forms.CheckBox checkBoxCP;
        private System.Windows.Forms.CheckBox checkBoxPM;
        private System.Windows.Forms.CheckBox checkBoxPS;
        private System.Windows.Forms.CheckBox checkBoxVPK;
        private System.Windows.Forms.CheckBox checkBoxHU;
        private System.Windows.Forms.CheckBox checkBoxPistetunnus;
        private System.Windows.Forms.GroupBox groupBoxLanguage;
        private System.Windows.Forms.RadioButton radioButtonFinnish;
        private System.Windows.Forms.RadioButton radioButtonEnglish;
        private System.Windows.Forms.RadioButton radioButtonSwedish;
    }
}
