/*
 * Edits a layer mapping XML file, held in one XmlDocument, through a Windows Forms window. The
 * main tree shows the root element and two levels below it, and each TreeNode carries its XmlNode
 * in Tag. Selecting a node fills the right-hand controls from its attributes, falling back to the
 * parent element's value, and rebuilds a full-depth sub tree whose top node is then selected. Each
 * editable control carries its XML attribute name in Tag, and its TextChanged writes straight into
 * the node selected in the sub tree, unless freezeAttributeUpdates is set while the controls are
 * being filled. The reverse tab builds a LayerReverseMapper from the file path and lists its
 * layers; double-clicking one finds that layer in the main tree.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace Cyvovo.Beldalio.KuntaGml.LayerMappingEditor
{
    public class MainForm : System.Windows.Forms.Form
    {
        private System.Windows.Forms.TextBox textBoxLayer;
        private System.Windows.Forms.TextBox textBoxLabelLayer;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TreeView treeViewSub;
        private System.Windows.Forms.ComboBox comboBoxReverseLayer;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox textBoxAttribute;
        private System.Windows.Forms.Button buttonDeleteAttribute;
        private System.Windows.Forms.Button buttonAddAttribute;
        private System.Windows.Forms.Button buttonAddAttributeSet;
		private System.Windows.Forms.Button buttonSave;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripDropDownButton toolStripButton1;
        private System.Windows.Forms.ToolStripMenuItem loadToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem saveToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem quitToolStripMenuItem;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox textBoxBlockTranslationBeldalio2;
        private System.Windows.Forms.TextBox textBoxBlockTranslationKuntaGml2;
        private System.Windows.Forms.TextBox textBoxBlockTranslationBeldalio1;
        private System.Windows.Forms.TextBox textBoxBlockTranslationKuntaGml1;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.ComboBox comboBoxValueType;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.TextBox textBoxValue;
        private System.Windows.Forms.ComboBox comboBoxUom;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.TextBox textBoxMaxValue;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.TextBox textBoxMinValue;
        private System.Windows.Forms.TreeView treeViewMain;
        private System.Windows.Forms.ComboBox comboBoxPurpose;
        private System.Windows.Forms.ComboBox comboBoxLinePurpose;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.ListBox listBoxReverseLayers;
        private System.Windows.Forms.Button buttonReload;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.TextBox textBoxTextPrefix;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.TextBox textBoxFreeTextElement;
        private System.Windows.Forms.TreeView treeViewReverseLayerMappingObject;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.TextBox textBoxTextSuffix;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.TextBox textBoxBlockLayer;
        private System.Windows.Forms.ToolStripMenuItem exportSchemaMappingToolStripMenuItem;
        private System.Windows.Forms.Label labelMapIdAsLink;
        private System.Windows.Forms.ComboBox comboBoxMapIdAsLink;
        private IContainer components;
        private System.Windows.Forms.Label labelBlockRotation;
        private System.Windows.Forms.ComboBox comboBoxBlockRotation;
        private System.Windows.Forms.Label label19;
        private System.Windows.Forms.TextBox textBoxBlockOffset;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and lays out the controls and wires their events, with SuspendLayout and
        /// ResumeLayout around the setup so layout runs once at the end. Every text and combo box
        /// on the forward tab except textBoxAttribute and the four block-translation boxes is wired
        /// to AttributeTextChanged; those four use SetBlockTranlationAttribute.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.textBoxLayer = new System.Windows.Forms.TextBox();
            this.textBoxLabelLayer = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.textBoxBlockOffset = new System.Windows.Forms.TextBox();
            this.label19 = new System.Windows.Forms.Label();
            this.labelBlockRotation = new System.Windows.Forms.Label();
            this.comboBoxBlockRotation = new System.Windows.Forms.ComboBox();
            this.labelMapIdAsLink = new System.Windows.Forms.Label();
            this.comboBoxMapIdAsLink = new System.Windows.Forms.ComboBox();
            this.label18 = new System.Windows.Forms.Label();
            this.textBoxBlockLayer = new System.Windows.Forms.TextBox();
            this.label17 = new System.Windows.Forms.Label();
            this.textBoxTextSuffix = new System.Windows.Forms.TextBox();
            this.label16 = new System.Windows.Forms.Label();
            this.textBoxTextPrefix = new System.Windows.Forms.TextBox();
            this.label15 = new System.Windows.Forms.Label();
            this.textBoxFreeTextElement = new System.Windows.Forms.TextBox();
            this.buttonReload = new System.Windows.Forms.Button();
            this.comboBoxPurpose = new System.Windows.Forms.ComboBox();
            this.comboBoxLinePurpose = new System.Windows.Forms.ComboBox();
            this.label9 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.treeViewMain = new System.Windows.Forms.TreeView();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.label7 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.textBoxBlockTranslationBeldalio2 = new System.Windows.Forms.TextBox();
            this.textBoxBlockTranslationKuntaGml2 = new System.Windows.Forms.TextBox();
            this.textBoxBlockTranslationBeldalio1 = new System.Windows.Forms.TextBox();
            this.textBoxBlockTranslationKuntaGml1 = new System.Windows.Forms.TextBox();
            this.buttonSave = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.label14 = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.textBoxValue = new System.Windows.Forms.TextBox();
            this.comboBoxUom = new System.Windows.Forms.ComboBox();
            this.label12 = new System.Windows.Forms.Label();
            this.textBoxMaxValue = new System.Windows.Forms.TextBox();
            this.label11 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.textBoxMinValue = new System.Windows.Forms.TextBox();
            this.comboBoxValueType = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.textBoxAttribute = new System.Windows.Forms.TextBox();
            this.buttonDeleteAttribute = new System.Windows.Forms.Button();
            this.buttonAddAttribute = new System.Windows.Forms.Button();
            this.treeViewSub = new System.Windows.Forms.TreeView();
            this.buttonAddAttributeSet = new System.Windows.Forms.Button();
            this.comboBoxReverseLayer = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.treeViewReverseLayerMappingObject = new System.Windows.Forms.TreeView();
            this.label5 = new System.Windows.Forms.Label();
            this.listBoxReverseLayers = new System.Windows.Forms.ListBox();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripButton1 = new System.Windows.Forms.ToolStripDropDownButton();
            this.loadToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exportSchemaMappingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.quitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // textBoxLayer
            // 
            this.textBoxLayer.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.textBoxLayer.Location = new System.Drawing.Point(254, 22);
            this.textBoxLayer.Name = "textBoxLayer";
            this.textBoxLayer.Size = new System.Drawing.Size(181, 20);
            this.textBoxLayer.TabIndex = 1;
            this.textBoxLayer.TextChanged += new System.EventHandler(this.AttributeTextChanged);
            // 
            // textBoxLabelLayer
            // 
            this.textBoxLabelLayer.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.textBoxLabelLayer.Location = new System.Drawing.Point(254, 61);
            this.textBoxLabelLayer.Name = "textBoxLabelLayer";
            this.textBoxLabelLayer.Size = new System.Drawing.Size(181, 20);
            this.textBoxLabelLayer.TabIndex = 2;
            this.textBoxLabelLayer.TextChanged += new System.EventHandler(this.AttributeTextChanged);
            // 
            // label1
            // 
            this.label1.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(251, 6);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(33, 13);
            this.label1.TabIndex = 3;
            this.label1.Text = "Layer";
            // 
            // tabControl1
            // 
            this.tabControl1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Location = new System.Drawing.Point(12, 32);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(953, 524);
            this.tabControl1.TabIndex = 4;
            this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.textBoxBlockOffset);
            this.tabPage1.Controls.Add(this.label19);
            this.tabPage1.Controls.Add(this.labelBlockRotation);
            this.tabPage1.Controls.Add(this.comboBoxBlockRotation);
            this.tabPage1.Controls.Add(this.labelMapIdAsLink);
            this.tabPage1.Controls.Add(this.comboBoxMapIdAsLink);
            this.tabPage1.Controls.Add(this.label18);
            this.tabPage1.Controls.Add(this.textBoxBlockLayer);
            this.tabPage1.Controls.Add(this.label17);
            this.tabPage1.Controls.Add(this.textBoxTextSuffix);
            this.tabPage1.Controls.Add(this.label16);
            this.tabPage1.Controls.Add(this.textBoxTextPrefix);
            this.tabPage1.Controls.Add(this.label15);
            this.tabPage1.Controls.Add(this.textBoxFreeTextElement);
            this.tabPage1.Controls.Add(this.buttonReload);
            this.tabPage1.Controls.Add(this.comboBoxPurpose);
            this.tabPage1.Controls.Add(this.comboBoxLinePurpose);
            this.tabPage1.Controls.Add(this.label9);
            this.tabPage1.Controls.Add(this.label8);
            this.tabPage1.Controls.Add(this.treeViewMain);
            this.tabPage1.Controls.Add(this.groupBox2);
            this.tabPage1.Controls.Add(this.buttonSave);
            this.tabPage1.Controls.Add(this.groupBox1);
            this.tabPage1.Controls.Add(this.comboBoxReverseLayer);
            this.tabPage1.Controls.Add(this.label3);
            this.tabPage1.Controls.Add(this.label2);
            this.tabPage1.Controls.Add(this.label1);
            this.tabPage1.Controls.Add(this.textBoxLayer);
            this.tabPage1.Controls.Add(this.textBoxLabelLayer);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(945, 498);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "Forward Mapping";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // textBoxBlockOffset
            // 
            this.textBoxBlockOffset.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.textBoxBlockOffset.Location = new System.Drawing.Point(818, 141);
            this.textBoxBlockOffset.Name = "textBoxBlockOffset";
            this.textBoxBlockOffset.Size = new System.Drawing.Size(83, 20);
            this.textBoxBlockOffset.TabIndex = 50;
            this.textBoxBlockOffset.TextChanged += new System.EventHandler(this.AttributeTextChanged);
            // 
            // label19
            // 
            this.label19.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.label19.AutoSize = true;
            this.label19.Location = new System.Drawing.Point(828, 124);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(35, 13);
            this.label19.TabIndex = 49;
            this.label19.Text = "Offset";
            // 
            // labelBlockRotation
            // 
            this.labelBlockRotation.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.labelBlockRotation.AutoSize = true;
            this.labelBlockRotation.Location = new System.Drawing.Point(756, 124);
            this.labelBlockRotation.Name = "labelBlockRotation";
            this.labelBlockRotation.Size = new System.Drawing.Size(72, 13);
            this.labelBlockRotation.TabIndex = 48;
            this.labelBlockRotation.Text = "Block rotation";
            // 
            // comboBoxBlockRotation
            // 
            this.comboBoxBlockRotation.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.comboBoxBlockRotation.FormattingEnabled = true;
            this.comboBoxBlockRotation.Items.AddRange(new object[] {
            "",
            "45",
            "90",
            "135",
            "180",
            "225",
            "270",
            "315"});
            this.comboBoxBlockRotation.Location = new System.Drawing.Point(759, 140);
            this.comboBoxBlockRotation.Name = "comboBoxBlockRotation";
            this.comboBoxBlockRotation.Size = new System.Drawing.Size(53, 21);
            this.comboBoxBlockRotation.TabIndex = 47;
            this.comboBoxBlockRotation.TextChanged += new System.EventHandler(this.AttributeTextChanged);
            // 
            // labelMapIdAsLink
            // 
            this.labelMapIdAsLink.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.labelMapIdAsLink.AutoSize = true;
            this.labelMapIdAsLink.Location = new System.Drawing.Point(637, 124);
            this.labelMapIdAsLink.Name = "labelMapIdAsLink";
            this.labelMapIdAsLink.Size = new System.Drawing.Size(78, 13);
            this.labelMapIdAsLink.TabIndex = 46;
            this.labelMapIdAsLink.Text = "Map Id As Link";
            // 
            // comboBoxMapIdAsLink
            // 
            this.comboBoxMapIdAsLink.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.comboBoxMapIdAsLink.FormattingEnabled = true;
            this.comboBoxMapIdAsLink.Items.AddRange(new object[] {
            "",
            "orderarea",
            "usagearea",
            "linkidorderarea",
            "linkidusagearea"});
            this.comboBoxMapIdAsLink.Location = new System.Drawing.Point(632, 139);
            this.comboBoxMapIdAsLink.Name = "comboBoxMapIdAsLink";
            this.comboBoxMapIdAsLink.Size = new System.Drawing.Size(121, 21);
            this.comboBoxMapIdAsLink.TabIndex = 45;
            this.comboBoxMapIdAsLink.TextChanged += new System.EventHandler(this.AttributeTextChanged);
            // 
            // label18
            // 
            this.label18.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.label18.AutoSize = true;
            this.label18.Location = new System.Drawing.Point(251, 85);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(60, 13);
            this.label18.TabIndex = 43;
            this.label18.Text = "BlockLayer";
            // 
            // textBoxBlockLayer
            // 
            this.textBoxBlockLayer.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.textBoxBlockLayer.Location = new System.Drawing.Point(254, 101);
            this.textBoxBlockLayer.Name = "textBoxBlockLayer";
            this.textBoxBlockLayer.Size = new System.Drawing.Size(181, 20);
            this.textBoxBlockLayer.TabIndex = 42;
            this.textBoxBlockLayer.TextChanged += new System.EventHandler(this.AttributeTextChanged);
            // 
            // label17
            // 
            this.label17.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.label17.AutoSize = true;
            this.label17.Location = new System.Drawing.Point(537, 124);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(57, 13);
            this.label17.TabIndex = 41;
            this.label17.Text = "Text Suffix";
            // 
            // textBoxTextSuffix
            // 
            this.textBoxTextSuffix.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.textBoxTextSuffix.Location = new System.Drawing.Point(540, 140);
            this.textBoxTextSuffix.Name = "textBoxTextSuffix";
            this.textBoxTextSuffix.Size = new System.Drawing.Size(85, 20);
            this.textBoxTextSuffix.TabIndex = 40;
            this.textBoxTextSuffix.TextChanged += new System.EventHandler(this.AttributeTextChanged);
            // 
            // label16
            // 
            this.label16.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.label16.AutoSize = true;
            this.label16.Location = new System.Drawing.Point(441, 124);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(57, 13);
            this.label16.TabIndex = 39;
            this.label16.Text = "Text Prefix";
            // 
            // textBoxTextPrefix
            // 
            this.textBoxTextPrefix.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.textBoxTextPrefix.Location = new System.Drawing.Point(444, 140);
            this.textBoxTextPrefix.Name = "textBoxTextPrefix";
            this.textBoxTextPrefix.Size = new System.Drawing.Size(85, 20);
            this.textBoxTextPrefix.TabIndex = 38;
            this.textBoxTextPrefix.TextChanged += new System.EventHandler(this.AttributeTextChanged);
            // 
            // label15
            // 
            this.label15.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(441, 85);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(93, 13);
            this.label15.TabIndex = 37;
            this.label15.Text = "Free Text Element";
            // 
            // textBoxFreeTextElement
            // 
            this.textBoxFreeTextElement.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.textBoxFreeTextElement.Location = new System.Drawing.Point(444, 101);
            this.textBoxFreeTextElement.Name = "textBoxFreeTextElement";
            this.textBoxFreeTextElement.Size = new System.Drawing.Size(181, 20);
            this.textBoxFreeTextElement.TabIndex = 36;
            this.textBoxFreeTextElement.TextChanged += new System.EventHandler(this.AttributeTextChanged);
            // 
            // buttonReload
            // 
            this.buttonReload.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.buttonReload.Location = new System.Drawing.Point(818, 186);
            this.buttonReload.Name = "buttonReload";
            this.buttonReload.Size = new System.Drawing.Size(75, 23);
            this.buttonReload.TabIndex = 35;
            this.buttonReload.Text = "Reload";
            this.buttonReload.UseVisualStyleBackColor = true;
            this.buttonReload.Click += new System.EventHandler(this.buttonReload_Click);
            // 
            // comboBoxPurpose
            // 
            this.comboBoxPurpose.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.comboBoxPurpose.FormattingEnabled = true;
            this.comboBoxPurpose.Items.AddRange(new object[] {
            "akaava:sijainti/akaava:AlueSijainti"});
            this.comboBoxPurpose.Location = new System.Drawing.Point(444, 60);
            this.comboBoxPurpose.Name = "comboBoxPurpose";
            this.comboBoxPurpose.Size = new System.Drawing.Size(181, 21);
            this.comboBoxPurpose.TabIndex = 34;
            this.comboBoxPurpose.TextChanged += new System.EventHandler(this.AttributeTextChanged);
            // 
            // comboBoxLinePurpose
            // 
            this.comboBoxLinePurpose.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.comboBoxLinePurpose.FormattingEnabled = true;
            this.comboBoxLinePurpose.Items.AddRange(new object[] {
            "kanta:reunaviiva"});
            this.comboBoxLinePurpose.Location = new System.Drawing.Point(444, 20);
            this.comboBoxLinePurpose.Name = "comboBoxLinePurpose";
            this.comboBoxLinePurpose.Size = new System.Drawing.Size(181, 21);
            this.comboBoxLinePurpose.TabIndex = 33;
            this.comboBoxLinePurpose.TextChanged += new System.EventHandler(this.AttributeTextChanged);
            // 
            // label9
            // 
            this.label9.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(441, 44);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(46, 13);
            this.label9.TabIndex = 32;
            this.label9.Text = "Purpose";
            // 
            // label8
            // 
            this.label8.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(441, 6);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(69, 13);
            this.label8.TabIndex = 31;
            this.label8.Text = "Line Purpose";
            // 
            // treeViewMain
            // 
            this.treeViewMain.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.treeViewMain.Location = new System.Drawing.Point(6, 6);
            this.treeViewMain.Name = "treeViewMain";
            this.treeViewMain.Size = new System.Drawing.Size(224, 486);
            this.treeViewMain.TabIndex = 30;
            this.treeViewMain.MouseClick += new System.Windows.Forms.MouseEventHandler(this.treeViewMain_MouseClick);
            this.treeViewMain.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeViewMain_AfterSelect);
            // 
            // groupBox2
            // 
            this.groupBox2.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.groupBox2.Controls.Add(this.label7);
            this.groupBox2.Controls.Add(this.label6);
            this.groupBox2.Controls.Add(this.textBoxBlockTranslationBeldalio2);
            this.groupBox2.Controls.Add(this.textBoxBlockTranslationKuntaGml2);
            this.groupBox2.Controls.Add(this.textBoxBlockTranslationBeldalio1);
            this.groupBox2.Controls.Add(this.textBoxBlockTranslationKuntaGml1);
            this.groupBox2.Location = new System.Drawing.Point(637, 6);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(239, 111);
            this.groupBox2.TabIndex = 23;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Block Translations";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(119, 32);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(56, 13);
            this.label7.TabIndex = 24;
            this.label7.Text = "Beldalio";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(11, 32);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(53, 13);
            this.label6.TabIndex = 23;
            this.label6.Text = "KuntaGml";
            // 
            // textBoxBlockTranslationBeldalio2
            // 
            this.textBoxBlockTranslationBeldalio2.Location = new System.Drawing.Point(122, 79);
            this.textBoxBlockTranslationBeldalio2.Name = "textBoxBlockTranslationBeldalio2";
            this.textBoxBlockTranslationBeldalio2.Size = new System.Drawing.Size(110, 20);
            this.textBoxBlockTranslationBeldalio2.TabIndex = 22;
            this.textBoxBlockTranslationBeldalio2.TextChanged += new System.EventHandler(this.SetBlockTranlationAttribute);
            // 
            // textBoxBlockTranslationKuntaGml2
            // 
            this.textBoxBlockTranslationKuntaGml2.Location = new System.Drawing.Point(6, 79);
            this.textBoxBlockTranslationKuntaGml2.Name = "textBoxBlockTranslationKuntaGml2";
            this.textBoxBlockTranslationKuntaGml2.Size = new System.Drawing.Size(110, 20);
            this.textBoxBlockTranslationKuntaGml2.TabIndex = 21;
            this.textBoxBlockTranslationKuntaGml2.TextChanged += new System.EventHandler(this.SetBlockTranlationAttribute);
            // 
            // textBoxBlockTranslationBeldalio1
            // 
            this.textBoxBlockTranslationBeldalio1.Location = new System.Drawing.Point(122, 53);
            this.textBoxBlockTranslationBeldalio1.Name = "textBoxBlockTranslationBeldalio1";
            this.textBoxBlockTranslationBeldalio1.Size = new System.Drawing.Size(110, 20);
            this.textBoxBlockTranslationBeldalio1.TabIndex = 20;
            this.textBoxBlockTranslationBeldalio1.TextChanged += new System.EventHandler(this.SetBlockTranlationAttribute);
            // 
            // textBoxBlockTranslationKuntaGml1
            // 
            this.textBoxBlockTranslationKuntaGml1.Location = new System.Drawing.Point(6, 53);
            this.textBoxBlockTranslationKuntaGml1.Name = "textBoxBlockTranslationKuntaGml1";
            this.textBoxBlockTranslationKuntaGml1.Size = new System.Drawing.Size(110, 20);
            this.textBoxBlockTranslationKuntaGml1.TabIndex = 19;
            this.textBoxBlockTranslationKuntaGml1.TextChanged += new System.EventHandler(this.SetBlockTranlationAttribute);
            // 
            // buttonSave
            // 
            this.buttonSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonSave.Location = new System.Drawing.Point(826, 465);
            this.buttonSave.Name = "buttonSave";
            this.buttonSave.Size = new System.Drawing.Size(75, 23);
            this.buttonSave.TabIndex = 15;
            this.buttonSave.Text = "Save";
            this.buttonSave.UseVisualStyleBackColor = true;
            this.buttonSave.Click += new System.EventHandler(this.buttonSave_Click);
            this.buttonSave.Leave += new System.EventHandler(this.buttonSave_Leave);
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.groupBox3);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.textBoxAttribute);
            this.groupBox1.Controls.Add(this.buttonDeleteAttribute);
            this.groupBox1.Controls.Add(this.buttonAddAttribute);
            this.groupBox1.Controls.Add(this.treeViewSub);
            this.groupBox1.Controls.Add(this.buttonAddAttributeSet);
            this.groupBox1.Location = new System.Drawing.Point(248, 162);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(564, 326);
            this.groupBox1.TabIndex = 14;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Attributes";
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.label14);
            this.groupBox3.Controls.Add(this.label13);
            this.groupBox3.Controls.Add(this.textBoxValue);
            this.groupBox3.Controls.Add(this.comboBoxUom);
            this.groupBox3.Controls.Add(this.label12);
            this.groupBox3.Controls.Add(this.textBoxMaxValue);
            this.groupBox3.Controls.Add(this.label11);
            this.groupBox3.Controls.Add(this.label10);
            this.groupBox3.Controls.Add(this.textBoxMinValue);
            this.groupBox3.Controls.Add(this.comboBoxValueType);
            this.groupBox3.Location = new System.Drawing.Point(298, 127);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(255, 147);
            this.groupBox3.TabIndex = 30;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Attribute Values";
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(13, 66);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(34, 13);
            this.label14.TabIndex = 30;
            this.label14.Text = "Value";
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(131, 17);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(105, 13);
            this.label13.TabIndex = 34;
            this.label13.Text = "Unit of Measurement";
            // 
            // textBoxValue
            // 
            this.textBoxValue.Location = new System.Drawing.Point(16, 82);
            this.textBoxValue.Name = "textBoxValue";
            this.textBoxValue.Size = new System.Drawing.Size(230, 20);
            this.textBoxValue.TabIndex = 29;
            this.textBoxValue.TextChanged += new System.EventHandler(this.AttributeTextChanged);
            // 
            // comboBoxUom
            // 
            this.comboBoxUom.FormattingEnabled = true;
            this.comboBoxUom.Items.AddRange(new object[] {
            "cm",
            "m",
            "aste"});
            this.comboBoxUom.Location = new System.Drawing.Point(134, 33);
            this.comboBoxUom.Name = "comboBoxUom";
            this.comboBoxUom.Size = new System.Drawing.Size(112, 21);
            this.comboBoxUom.TabIndex = 33;
            this.comboBoxUom.TextChanged += new System.EventHandler(this.AttributeTextChanged);
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(131, 105);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(57, 13);
            this.label12.TabIndex = 32;
            this.label12.Text = "Max Value";
            // 
            // textBoxMaxValue
            // 
            this.textBoxMaxValue.Location = new System.Drawing.Point(134, 121);
            this.textBoxMaxValue.Name = "textBoxMaxValue";
            this.textBoxMaxValue.Size = new System.Drawing.Size(112, 20);
            this.textBoxMaxValue.TabIndex = 31;
            this.textBoxMaxValue.TextChanged += new System.EventHandler(this.AttributeTextChanged);
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(13, 105);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(54, 13);
            this.label11.TabIndex = 30;
            this.label11.Text = "Min Value";
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(13, 17);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(61, 13);
            this.label10.TabIndex = 29;
            this.label10.Text = "Value Type";
            // 
            // textBoxMinValue
            // 
            this.textBoxMinValue.Location = new System.Drawing.Point(16, 121);
            this.textBoxMinValue.Name = "textBoxMinValue";
            this.textBoxMinValue.Size = new System.Drawing.Size(112, 20);
            this.textBoxMinValue.TabIndex = 29;
            this.textBoxMinValue.TextChanged += new System.EventHandler(this.AttributeTextChanged);
            // 
            // comboBoxValueType
            // 
            this.comboBoxValueType.FormattingEnabled = true;
            this.comboBoxValueType.Items.AddRange(new object[] {
            "double"});
            this.comboBoxValueType.Location = new System.Drawing.Point(16, 33);
            this.comboBoxValueType.Name = "comboBoxValueType";
            this.comboBoxValueType.Size = new System.Drawing.Size(112, 21);
            this.comboBoxValueType.TabIndex = 29;
            this.comboBoxValueType.TextChanged += new System.EventHandler(this.AttributeTextChanged);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(300, 43);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(46, 13);
            this.label4.TabIndex = 15;
            this.label4.Text = "Attribute";
            // 
            // textBoxAttribute
            // 
            this.textBoxAttribute.Location = new System.Drawing.Point(352, 40);
            this.textBoxAttribute.Name = "textBoxAttribute";
            this.textBoxAttribute.Size = new System.Drawing.Size(197, 20);
            this.textBoxAttribute.TabIndex = 15;
            // 
            // buttonDeleteAttribute
            // 
            this.buttonDeleteAttribute.Location = new System.Drawing.Point(472, 66);
            this.buttonDeleteAttribute.Name = "buttonDeleteAttribute";
            this.buttonDeleteAttribute.Size = new System.Drawing.Size(77, 23);
            this.buttonDeleteAttribute.TabIndex = 14;
            this.buttonDeleteAttribute.Text = "Delete";
            this.buttonDeleteAttribute.UseVisualStyleBackColor = true;
            this.buttonDeleteAttribute.Click += new System.EventHandler(this.buttonDeleteAttribute_Click);
            // 
            // buttonAddAttribute
            // 
            this.buttonAddAttribute.Location = new System.Drawing.Point(389, 66);
            this.buttonAddAttribute.Name = "buttonAddAttribute";
            this.buttonAddAttribute.Size = new System.Drawing.Size(77, 23);
            this.buttonAddAttribute.TabIndex = 13;
            this.buttonAddAttribute.Text = "Add";
            this.buttonAddAttribute.UseVisualStyleBackColor = true;
            this.buttonAddAttribute.Click += new System.EventHandler(this.buttonAddAttribute_Click);
            // 
            // treeViewSub
            // 
            this.treeViewSub.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.treeViewSub.Location = new System.Drawing.Point(6, 24);
            this.treeViewSub.Name = "treeViewSub";
            this.treeViewSub.Size = new System.Drawing.Size(286, 296);
            this.treeViewSub.TabIndex = 10;
            this.treeViewSub.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeViewSub_AfterSelect);
            // 
            // buttonAddAttributeSet
            // 
            this.buttonAddAttributeSet.Location = new System.Drawing.Point(306, 66);
            this.buttonAddAttributeSet.Name = "buttonAddAttributeSet";
            this.buttonAddAttributeSet.Size = new System.Drawing.Size(77, 23);
            this.buttonAddAttributeSet.TabIndex = 12;
            this.buttonAddAttributeSet.Text = "Add Set";
            this.buttonAddAttributeSet.UseVisualStyleBackColor = true;
            this.buttonAddAttributeSet.Click += new System.EventHandler(this.buttonAddAttributeSet_Click);
            // 
            // comboBoxReverseLayer
            // 
            this.comboBoxReverseLayer.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.comboBoxReverseLayer.FormattingEnabled = true;
            this.comboBoxReverseLayer.Location = new System.Drawing.Point(254, 140);
            this.comboBoxReverseLayer.Name = "comboBoxReverseLayer";
            this.comboBoxReverseLayer.Size = new System.Drawing.Size(181, 21);
            this.comboBoxReverseLayer.TabIndex = 9;
            this.comboBoxReverseLayer.TextChanged += new System.EventHandler(this.AttributeTextChanged);
            // 
            // label3
            // 
            this.label3.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(251, 124);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(116, 13);
            this.label3.TabIndex = 6;
            this.label3.Text = "ReverseLayer (Unique)";
            // 
            // label2
            // 
            this.label2.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(251, 45);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(59, 13);
            this.label2.TabIndex = 4;
            this.label2.Text = "LabelLayer";
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.treeViewReverseLayerMappingObject);
            this.tabPage2.Controls.Add(this.label5);
            this.tabPage2.Controls.Add(this.listBoxReverseLayers);
            this.tabPage2.Location = new System.Drawing.Point(4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(945, 498);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Reverse Mapping";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // treeViewReverseLayerMappingObject
            // 
            this.treeViewReverseLayerMappingObject.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.treeViewReverseLayerMappingObject.Location = new System.Drawing.Point(212, 32);
            this.treeViewReverseLayerMappingObject.Name = "treeViewReverseLayerMappingObject";
            this.treeViewReverseLayerMappingObject.Size = new System.Drawing.Size(700, 420);
            this.treeViewReverseLayerMappingObject.TabIndex = 2;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(6, 16);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(41, 13);
            this.label5.TabIndex = 1;
            this.label5.Text = "Layers:";
            // 
            // listBoxReverseLayers
            // 
            this.listBoxReverseLayers.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)));
            this.listBoxReverseLayers.FormattingEnabled = true;
            this.listBoxReverseLayers.Location = new System.Drawing.Point(6, 32);
            this.listBoxReverseLayers.Name = "listBoxReverseLayers";
            this.listBoxReverseLayers.Size = new System.Drawing.Size(181, 420);
            this.listBoxReverseLayers.TabIndex = 0;
            this.listBoxReverseLayers.SelectedIndexChanged += new System.EventHandler(this.listBoxReverseLayers_SelectedIndexChanged);
            this.listBoxReverseLayers.DoubleClick += new System.EventHandler(this.listBoxReverseLayers_DoubleClick);
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButton1});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(977, 25);
            this.toolStrip1.TabIndex = 5;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // toolStripButton1
            // 
            this.toolStripButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripButton1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.loadToolStripMenuItem,
            this.saveToolStripMenuItem,
            this.exportSchemaMappingToolStripMenuItem,
            this.quitToolStripMenuItem});
            this.toolStripButton1.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton1.Image")));
            this.toolStripButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton1.Name = "toolStripButton1";
            this.toolStripButton1.Size = new System.Drawing.Size(38, 22);
            this.toolStripButton1.Text = "File";
            // 
            // loadToolStripMenuItem
            // 
            this.loadToolStripMenuItem.Name = "loadToolStripMenuItem";
            this.loadToolStripMenuItem.Size = new System.Drawing.Size(203, 22);
            this.loadToolStripMenuItem.Text = "Load";
            this.loadToolStripMenuItem.Click += new System.EventHandler(this.loadToolStripMenuItem_Click);
            // 
            // saveToolStripMenuItem
            // 
            this.saveToolStripMenuItem.Name = "saveToolStripMenuItem";
            this.saveToolStripMenuItem.Size = new System.Drawing.Size(203, 22);
            this.saveToolStripMenuItem.Text = "Save";
            this.saveToolStripMenuItem.Click += new System.EventHandler(this.saveToolStripMenuItem_Click);
            // 
            // exportSchemaMappingToolStripMenuItem
            // 
            this.exportSchemaMappingToolStripMenuItem.Name = "exportSchemaMappingToolStripMenuItem";
            this.exportSchemaMappingToolStripMenuItem.Size = new System.Drawing.Size(203, 22);
            this.exportSchemaMappingToolStripMenuItem.Text = "Export Schema Mapping";
            this.exportSchemaMappingToolStripMenuItem.Click += new System.EventHandler(this.exportSchemaMappingToolStripMenuItem_Click);
            // 
            // quitToolStripMenuItem
            // 
            this.quitToolStripMenuItem.Name = "quitToolStripMenuItem";
            this.quitToolStripMenuItem.Size = new System.Drawing.Size(203, 22);
            this.quitToolStripMenuItem.Text = "Quit";
            this.quitToolStripMenuItem.Click += new System.EventHandler(this.quitToolStripMenuItem_Click);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(977, 568);
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.tabControl1);
            this.Name = "MainForm";
            this.ShowIcon = false;
            this.Text = "KuntaGML Layer Mapping Editor";
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.tabPage2.ResumeLayout(false);
            this.tabPage2.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

		/// <summary>
		/// Chains to the parameterless constructor first, so the controls, doc and the control Tags
		/// all exist before the given file is loaded and the main tree is filled.
		/// </summary>
		public MainForm(string fileName)
			:this()
		{
			lastFileName = fileName;
			QuickLoadDoc();
		}
		/// <summary>
		/// Path of the current file, shared by quick save, Reload, the reverse tab and the file
		/// dialogs; empty means no file has been chosen yet, and the reverse tab then does nothing.
		/// </summary>
		private string lastFileName = "";

		public MainForm()
		{
			InitializeComponent();
			doc = new XmlDocument();
			// SetTags must follow InitializeComponent because the controls are null until then. It
			// must also run before any selection, because controls without a string Tag are
			// skipped when attributes are filled and written.
			SetTags();
            
		}

		private void quitToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Yes saves through the Save As dialog before closing, No closes without saving, and
			// Cancel or dismissing the box leaves the form open.
			switch (MessageBox.Show("Do you want to save?", "", MessageBoxButtons.YesNoCancel))
			{
				case DialogResult.Yes:
					SaveDoc();
					Close();
					break;
				case DialogResult.No:
					Close();
					break;
				default:
					break;
			}
		}

		//XML doc
		private XmlDocument doc;

		/// <summary>
		/// An empty FileName after the dialog marks that no file was picked; a true return tells
		/// the caller to rebuild the main tree.
		/// </summary>
		private bool LoadDoc()
		{
			OpenFileDialog ofd = new OpenFileDialog();
			ofd.ShowDialog();
			if (ofd.FileName != "")
			{
				// lastFileName is updated before Load, so from here on quick save and Reload use
				// the chosen file.
				lastFileName = ofd.FileName;
				doc.Load(ofd.FileName);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Reloads lastFileName without a dialog and rebuilds the main tree, replacing any unsaved
		/// edits held in doc; used by the file-name constructor and the Reload button.
		/// </summary>
		private void QuickLoadDoc()
		{
			doc.Load(lastFileName);
			LoadMainTree();
		}

		/// <summary>
		/// Uses the same empty-FileName test as LoadDoc; a saved path becomes the target of later
		/// quick saves.
		/// </summary>
		private bool SaveDoc()
		{

			SaveFileDialog sfd = new SaveFileDialog();
			sfd.ShowDialog();
			if (sfd.FileName != "")
			{
				lastFileName = sfd.FileName;
				doc.Save(sfd.FileName);
				return true;
			}

			return false;
		}

		private void QuickSaveDoc()
		{
			doc.Save(lastFileName);
		}

		/// <summary>
		/// Builds only the root and two levels below it; deeper elements appear only in the sub
		/// tree. Each TreeNode keeps its XmlNode in Tag, which the handlers cast back to edit the
		/// document directly. ChildNodes also holds non-element nodes such as comments, and these
		/// show up as tree nodes too.
		/// </summary>
		private void LoadMainTree()
		{
            treeViewMain.Nodes.Clear();
            TreeNode tn = treeViewMain.Nodes.Add(doc.DocumentElement.Name);
			tn.Tag = doc.DocumentElement;

			//Add mappings
			foreach (XmlNode xn in doc.DocumentElement.ChildNodes)
			{
				TreeNode tnMapping = tn.Nodes.Add(xn.Name);
				tnMapping.Tag = xn;
				foreach (XmlNode mappingChildNode in xn.ChildNodes)
				{
					TreeNode tnMappingChildIndividual = tnMapping.Nodes.Add(mappingChildNode.Name);
					tnMappingChildIndividual.Tag = mappingChildNode;
				}
			}
		}

		private void buttonSave_Click(object sender, EventArgs e)
		{
			QuickSaveDoc();
			// The current color is kept before the button turns red as a saved marker;
			// buttonSave_Leave restores it when focus moves away.
			defColor = buttonSave.BackColor;
			buttonSave.BackColor = Color.Red;

		}

		private void loadToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// The tree is rebuilt only when a file was actually loaded, so a cancelled dialog
			// keeps the old tree.
			if (LoadDoc())
				LoadMainTree();
		}

		private void treeViewMain_AfterSelect(object sender, TreeViewEventArgs e)
		{
			// Sender is always treeViewMain here, including the refresh calls that pass a null
			// event argument, so the node is read from SelectedNode rather than from e.
			if (sender is TreeView && ((TreeView)sender).SelectedNode == null) return;
			TreeNode tn = ((TreeView)sender).SelectedNode;
			SetMainAttributeTexts(tn);
			// Rebuilding the sub tree selects its top node. That fires treeViewSub_AfterSelect,
			// which fills the fields again from the same XML node.
			SetSubTree((XmlNode)tn.Tag);
		}

		private void SetMainAttributeTexts(TreeNode tn)
		{
			// The freeze stops the TextChanged handlers from writing the displayed, possibly
			// inherited, values back into the document while the controls are filled.
			freezeAttributeUpdates = true;

			SetMainAttributeText(textBoxLayer, tn);
			SetMainAttributeText(textBoxLabelLayer, tn);
			SetMainAttributeText(textBoxBlockLayer, tn);
			SetMainAttributeText(comboBoxReverseLayer, tn);
			SetMainAttributeText(comboBoxLinePurpose, tn);
			SetMainAttributeText(comboBoxPurpose, tn);
			SetMainAttributeText(textBoxFreeTextElement, tn);
			SetMainAttributeText(textBoxTextPrefix, tn);
			SetMainAttributeText(textBoxTextSuffix, tn);
			SetMainAttributeText(comboBoxMapIdAsLink, tn);
			SetMainAttributeText(comboBoxBlockRotation, tn);
			SetMainAttributeText(textBoxBlockOffset, tn);
			// Block translations are read from the node itself without inheritance, unlike the
			// fields above. Doing this under the freeze matters: SetBlockTranslationTexts clears
			// the four boxes one at a time, and each change would otherwise rewrite the attribute
			// from half-cleared boxes.
			SetBlockTranslationTexts(GetAttribute("blocktranslation", tn));

			freezeAttributeUpdates = false;
		}

		/// <summary>
		/// Fills the value fields from the node's own attributes only; no parent fallback applies
		/// here.
		/// </summary>
		private void SetSubAttributeTexts(TreeNode tn)
		{

			freezeAttributeUpdates = true;
			//Sub tab
			textBoxAttribute.Text = tn.Name;

			textBoxValue.Text = GetAttribute("value", tn);
			comboBoxValueType.Text = GetAttribute("valuetype", tn);
			comboBoxUom.Text = GetAttribute("uom", tn);
			textBoxMinValue.Text = GetAttribute("minvalue", tn);
			textBoxMaxValue.Text = GetAttribute("maxvalue", tn);

			freezeAttributeUpdates = false;
		}

		/// <summary>
		/// Reads the attribute named by the control's Tag and gives inherited values a yellow
		/// background, own values a white one. Controls without a string Tag are left unchanged.
		/// </summary>
		private void SetMainAttributeText(object sender, TreeNode tn)
		{
			if (sender is TextBox)
			{
				TextBox tb = (TextBox)sender;
				if (tb.Tag is string)
				{
					bool isInherited;
					tb.Text = GetAttributeWithInheritance((string)tb.Tag, tn, out isInherited);
					if (isInherited) tb.BackColor = Color.Yellow;
					else tb.BackColor = Color.White;
				}
			}
			if (sender is ComboBox)
			{
				ComboBox cb = (ComboBox)sender;
				if (cb.Tag is string)
				{
					bool isInherited;
					cb.Text = GetAttributeWithInheritance((string)cb.Tag, tn, out isInherited);
					if (isInherited) cb.BackColor = Color.Yellow;
					else cb.BackColor = Color.White;
				}
			}
			if (sender is CheckBox)
			{
				CheckBox cb = (CheckBox)sender;
				if (cb.Tag is string)
				{
					bool isInherited;
					string value = GetAttributeWithInheritance((string)cb.Tag, tn, out isInherited);
					// Only the exact text "true" checks the box; any other value, including an
					// empty one, clears it.
					if (value == "true") cb.Checked = true;
					else cb.Checked = false;
					if (isInherited) cb.BackColor = Color.Yellow;
					else cb.BackColor = Color.White;
				}
			}

		}

		/// <summary>
		/// The parent is read from the XML, so the sub tree's top node, which has no parent in its
		/// tree, inherits as well. Returns null for the root element.
		/// </summary>
		private XmlElement GetParentXmlElement(TreeNode tn)
		{
			XmlNode xnParent = ((XmlNode)tn.Tag).ParentNode;
			if (xnParent is XmlElement)
			{
				XmlElement xe = (XmlElement)xnParent;
				return xe;
			}
			return null;
		}
		/// <summary>
		/// Non-element nodes such as comments have no attributes and read as empty. An absent
		/// attribute and one set to an empty string both give "", which every caller treats as
		/// unset.
		/// </summary>
		private string GetAttribute(string xmlTag, XmlNode xn)
		{
			if (xn is XmlElement)
			{
				XmlElement xe = (XmlElement)xn;
				string s = xe.GetAttribute(xmlTag);
				return s;
			}
			return "";
		}
		private string GetAttribute(string xmlTag, TreeNode tn)
		{
			XmlNode xn = (XmlNode)tn.Tag;
			return GetAttribute(xmlTag, xn);
		}

		/// <summary>
		/// Looks one level up only: the node's own value wins, else the parent element's value, and
		/// a grandparent's value is never used. Example: the parent has layer="A" and the child has
		/// none, so "A" is returned with isInherited true; if the child has layer="B", "B" is
		/// returned and isInherited stays false.
		/// </summary>
		private string GetAttributeWithInheritance(string xmlTag, TreeNode tn, out bool isInherited)
		{
			isInherited = false;
			//1. Look for an attribute on the TreeNode
			string att = GetAttribute(xmlTag, tn);
			if (att != "") return att;

			//2. Look for an attribute from the parentTreeNode
			XmlElement xe = GetParentXmlElement(tn);
			if (xe != null)
			{
				string fromParent = xe.GetAttribute(xmlTag);
				if(fromParent != "")
				{
					isInherited = true;
					return fromParent;
				}
			}
			return "";
		}

		/// <summary>
		/// An empty value means unset: the attribute is removed if present, and nothing is created.
		/// Otherwise an existing attribute is overwritten in place, or a new one is appended.
		/// </summary>
		private void SetAttribute(string xmlTag, string value, XmlNode xn)
		{
			if (value == "")
			{
				if (GetAttribute(xmlTag, xn) != "")
				{
					//RemoveAttribute
					xn.Attributes.RemoveNamedItem(xmlTag);
				}
			}
			else
			{
				if (GetAttribute(xmlTag, xn) != "")
				{
					//Allready exists
					xn.Attributes[xmlTag].Value = value;
				}
				else
				{
					//Create new
					XmlAttribute xa = doc.CreateAttribute(xmlTag);
					xa.Value = value;
					xn.Attributes.Append(xa);

				}
			}
		}

		/// <summary>
		/// Writes the control's text, or "true" for a checked box, to the attribute named by its
		/// Tag. The background turns white because the value now lives on the node itself rather
		/// than coming from its parent.
		/// </summary>
		private void SetAttribute(object sender, XmlNode xn)
		{
			if (sender is TextBox)
			{
				TextBox tb = (TextBox)sender;
				if (tb.Tag is string)
				{
					SetAttribute((string)tb.Tag, tb.Text, xn);
				}
				if (tb.BackColor != Color.White)
					tb.BackColor = Color.White;
			}
			if (sender is ComboBox)
			{
				ComboBox cb = (ComboBox)sender;
				if (cb.Tag is string)
				{
					SetAttribute((string)cb.Tag, cb.Text, xn);
				}
				if (cb.BackColor != Color.White)
					cb.BackColor = Color.White;
			}
			if (sender is CheckBox)
			{
				CheckBox cb = (CheckBox)sender;
				if (cb.Tag is string)
				{
					// Unchecking removes the attribute rather than storing "false", which matches
					// the reader treating anything but "true" as unchecked.
					if (cb.Checked)
						SetAttribute((string)cb.Tag, "true", xn);
					else
						SetAttribute((string)cb.Tag, "", xn);
				}
				if (cb.BackColor != Color.White)
					cb.BackColor = Color.White;
			}

		}

		private void treeViewSub_AfterSelect(object sender, TreeViewEventArgs e)
		{
			if (sender is TreeView && ((TreeView)sender).SelectedNode == null)
			{
				ClearAttributeTexts();
				return;
			}
			TreeNode tn = ((TreeView)sender).SelectedNode;
            // AttributeSet nodes only group attribute elements and carry no values of their own,
            // so the fields are cleared instead of filled.
            if (tn.Text == "mapping:AttributeSet")
            {
                ClearAttributeTexts();
                return;
            }
			// The main fields are refilled from the selected sub node too, so they show that
			// node's values and edits to them land on it.
			SetMainAttributeTexts(tn);
			SetSubAttributeTexts(tn);

		}

		/// <summary>
		/// Clears the value fields and three of the main fields without setting the freeze. In both
		/// callers the resulting TextChanged calls find either no selection, and reset the control,
		/// or an AttributeSet, and return, so nothing is written.
		/// </summary>
		private void ClearAttributeTexts()
		{
			textBoxAttribute.Text = "";

			textBoxValue.Text = "";
			comboBoxValueType.Text = "";
			comboBoxUom.Text = "";
			textBoxMinValue.Text = "";
			textBoxMaxValue.Text = "";
			comboBoxMapIdAsLink.Text = "";
			comboBoxBlockRotation.Text = "";
			textBoxBlockOffset.Text = "";
		}

		/// <summary>
		/// Each Tag is the XML attribute name that its control reads and writes, and the attribute
		/// handlers key on these strings. textBoxAttribute and the block-translation boxes get none
		/// and are handled separately.
		/// </summary>
		private void SetTags()
		{
			textBoxLayer.Tag = "layer";
			textBoxLabelLayer.Tag = "labellayer";
			textBoxBlockLayer.Tag = "blocklayer";
			comboBoxReverseLayer.Tag = "reverselayer";
			comboBoxLinePurpose.Tag = "linepurpose";
			comboBoxPurpose.Tag = "purpose";
			textBoxFreeTextElement.Tag = "freetextelement";
			textBoxTextPrefix.Tag = "textprefix";
			textBoxTextSuffix.Tag = "textsuffix";

			textBoxValue.Tag = "value";
			comboBoxValueType.Tag = "valuetype";
			comboBoxUom.Tag = "uom";
			textBoxMinValue.Tag = "minvalue";
			textBoxMaxValue.Tag = "maxvalue";
			comboBoxMapIdAsLink.Tag = "mapidaslink";
			comboBoxBlockRotation.Tag = "blockrotation";
			textBoxBlockOffset.Tag = "blockoffset";

		}

		private void SetSubTree(XmlNode xNode)
		{
            treeViewSub.Nodes.Clear();
            treeViewSub.Nodes.Add(AddSubNodesToTree(xNode));
            // Setting SelectedNode fires treeViewSub_AfterSelect for the top node, which stands
            // for the XML node chosen in the main tree.
            treeViewSub.SelectedNode = treeViewSub.Nodes[0];
		}

		/// <summary>
		/// Recursively mirrors the whole XML subtree, each TreeNode holding its XmlNode in Tag.
		/// </summary>
		private TreeNode AddSubNodesToTree(XmlNode xNode)
		{
			TreeNode tnSub = new TreeNode(xNode.Name);
			tnSub.Tag = xNode;
			foreach (XmlNode xnChild in xNode.ChildNodes)
			{
				tnSub.Nodes.Add(AddSubNodesToTree(xnChild));
			}
			return tnSub;
		}
		

		/// <summary>
		/// Appends an empty mapping:AttributeSet element under the XML node selected in the sub
		/// tree. The sub tree is then rebuilt through the main tree's select handler, which moves
		/// the sub selection back to the top node.
		/// </summary>
		private void buttonAddAttributeSet_Click(object sender, EventArgs e)
		{
			XmlNode xn = (XmlNode)treeViewSub.SelectedNode.Tag;
			XmlElement xel = GeneralXmlExporter.CreateElement(doc, "mapping:AttributeSet");
			xn.AppendChild(xel);
			treeViewMain_AfterSelect(treeViewMain, null);
		}

		private void buttonAddAttribute_Click(object sender, EventArgs e)
		{
			if (textBoxAttribute.Text == "")
			{
				MessageBox.Show("Please give the name for the new attribute first");
				return;
			}
            // Under a selected AttributeSet, the new element gets the current value fields as
            // attributes. Otherwise an element with no attributes is appended to the node selected
            // in the main tree, not the one in the sub tree.
            if (treeViewSub.SelectedNode.Text == "mapping:AttributeSet")
            {
                XmlNode xElement = GeneralXmlExporter.CreateElement(doc, textBoxAttribute.Text);
                SetAttributes(xElement);
                XmlNode xn = (XmlNode)treeViewSub.SelectedNode.Tag;  //XmlElement where the element should be added
                xn.AppendChild(xElement);
            }
            else
            {
                XmlNode xn = (XmlNode)treeViewMain.SelectedNode.Tag;  //XmlElement where the element should be added
                XmlElement el = GeneralXmlExporter.CreateElement(doc, textBoxAttribute.Text);
                xn.AppendChild(el);
            }
            
			// Refreshing through the main handler rebuilds the sub tree, so the new element
			// appears.
			treeViewMain_AfterSelect(treeViewMain, null);
		}

		/// <summary>
		/// Copies the five value fields onto xn; empty fields add nothing because SetAttribute
		/// treats "" as unset.
		/// </summary>
		private void SetAttributes(XmlNode xn)
		{
			SetAttribute("value", textBoxValue.Text, xn);
			SetAttribute("valuetype", comboBoxValueType.Text, xn);
			SetAttribute("uom", comboBoxUom.Text, xn);
			SetAttribute("minvalue", textBoxMinValue.Text, xn);
			SetAttribute("maxvalue", textBoxMaxValue.Text, xn);
		}

		private void buttonDeleteAttribute_Click(object sender, EventArgs e)
		{
			// The sub tree's top node stands for the main-tree selection itself, so it is never
			// deleted here; removing any other node drops its whole XML subtree.
			if (treeViewSub.SelectedNode.Parent == null) return;
			XmlNode xn = (XmlNode)treeViewSub.SelectedNode.Tag;
			xn.ParentNode.RemoveChild(xn);
			treeViewMain_AfterSelect(treeViewMain, null);
		}

		/// <summary>
		/// True while code fills the controls, so AttributeTextChanged and
		/// SetBlockTranlationAttribute ignore the change events this causes.
		/// </summary>
		private bool freezeAttributeUpdates = false;
		/// <summary>
		/// Writes a user edit to the node selected in the sub tree, which is not necessarily the
		/// one selected in the main tree.
		/// </summary>
		private void AttributeTextChanged(object sender, EventArgs e)
		{
			if (freezeAttributeUpdates) return;
			// With no target node the edit is undone, so a field never shows a value that was not
			// stored.
			if (treeViewSub.SelectedNode == null)
			{
				if (sender is TextBox)
					((TextBox)sender).Text = "";
				if (sender is ComboBox)
					((ComboBox)sender).Text = "";
				if (sender is CheckBox)
					((CheckBox)sender).Checked = false;
				return;
			}
			// AttributeSet elements are never given attributes through the fields.
			if (treeViewSub.SelectedNode.Text == "mapping:AttributeSet") return;
			XmlNode xn = (XmlNode)treeViewSub.SelectedNode.Tag;
			SetAttribute(sender, xn);
		}

		/// <summary>
		/// Always asks for a path, unlike the Save button, which writes straight to lastFileName.
		/// </summary>
		private void saveToolStripMenuItem_Click(object sender, EventArgs e)
		{
			SaveDoc();
		}

		/// <summary>
		/// Parses the blocktranslation format "kuntagml,beldalio;kuntagml,beldalio", for example
		/// "a,b;c,d", which fills both rows. Only the first two pairs are shown.
		/// </summary>
		private void SetBlockTranslationTexts(string blockTranslationString)
		{
			// Clearing all four boxes first leaves blanks for a node with no blocktranslation
			// attribute or with only one pair.
			textBoxBlockTranslationKuntaGml1.Text = "";
			textBoxBlockTranslationBeldalio1.Text = "";
			textBoxBlockTranslationKuntaGml2.Text = "";
			textBoxBlockTranslationBeldalio2.Text = "";
			if (blockTranslationString != "")
			{
				string[] trans1and2 = blockTranslationString.Split(';');
				string[] trans1 = trans1and2[0].Split(',');
				// A first pair without a comma, such as "a", shows as a blank first row.
				if (trans1.Length > 1)
				{
					textBoxBlockTranslationKuntaGml1.Text = trans1[0];
					textBoxBlockTranslationBeldalio1.Text = trans1[1];
				}
				if (trans1and2.Length > 1)
				{
					string[] trans2 = trans1and2[1].Split(',');
					textBoxBlockTranslationKuntaGml2.Text = trans2[0];
					textBoxBlockTranslationBeldalio2.Text = trans2[1];
				}
			}

		}

		/// <summary>
		/// Builds the inverse of SetBlockTranslationTexts. A row is written only when both of its
		/// boxes are filled. A filled second row with an empty first row gives "c,d", which
		/// SetBlockTranslationTexts can read back.
		/// </summary>
		private string GetBlockTranslationStringFromTexts()
		{
			string bTrans = "";
			if (textBoxBlockTranslationKuntaGml1.Text != "" && textBoxBlockTranslationBeldalio1.Text != "")
			{
				bTrans += textBoxBlockTranslationKuntaGml1.Text + "," + textBoxBlockTranslationBeldalio1.Text;
			}
			if (textBoxBlockTranslationKuntaGml2.Text != "" && textBoxBlockTranslationBeldalio2.Text != "")
			{
				bTrans += (bTrans != "" ? ";" : "") + textBoxBlockTranslationKuntaGml2.Text + "," + textBoxBlockTranslationBeldalio2.Text;
			}
			return bTrans;
		}

		/// <summary>
		/// Rebuilds the whole attribute from all four boxes on every change. When neither row is
		/// complete the string is empty and the attribute is removed. Example: boxes "a", "b", "c"
		/// and "" give "a,b".
		/// </summary>
		private void SetBlockTranlationAttribute(object sender, EventArgs e)
		{
			if (freezeAttributeUpdates) return;
			TreeNode tn = treeViewSub.SelectedNode;
			XmlNode xn = (XmlNode)tn.Tag;
			SetAttribute("blocktranslation", GetBlockTranslationStringFromTexts(), xn);
		}

		/// <summary>
		/// Acts on the tree's current selection, not on the node under the cursor. Ctrl+right-click
		/// deletes that node's element from both the XML and the tree, keeping the root. A plain
		/// right-click asks AddMainNode for a name and appends a new child element.
		/// </summary>
		private void treeViewMain_MouseClick(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right && (ModifierKeys & Keys.Control) == Keys.Control)
			{
				if (treeViewMain.SelectedNode == null || treeViewMain.SelectedNode.Parent == null) return;
                if (MessageBox.Show("Delete " + treeViewMain.SelectedNode.Text + "?", "", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    XmlNode xn = (XmlNode)treeViewMain.SelectedNode.Tag;
                     xn.ParentNode.RemoveChild(xn);
                    TreeNode toRemove = treeViewMain.SelectedNode;
                     TreeNode tnNew = toRemove.Parent;
                     // The parent becomes the selection, so the fields refill from a node that
                     // still exists.
                     tnNew.Nodes.Remove(toRemove);
                     treeViewMain.SelectedNode = tnNew;
                }
			}
            else if (e.Button == MouseButtons.Right)
            {
                if (treeViewMain.SelectedNode == null) return;
                AddMainNode form = new AddMainNode(treeViewMain.SelectedNode);
                form.ShowDialog();
                if (form.DialogResult == DialogResult.OK)
                {
                    // The duplicate check compares the names shown by the selected node's
                    // children.
                    if (GetSubNode(treeViewMain.SelectedNode, form.textBoxNodeName.Text) == null)
                    {
                        // The new TreeNode is tied to its element through Tag, like the nodes
                        // built by LoadMainTree; the sub tree is not refreshed here.
                        TreeNode tnNew = new TreeNode(form.textBoxNodeName.Text);
                        XmlNode xnParent = (XmlNode)treeViewMain.SelectedNode.Tag;
                        XmlElement newElement = GeneralXmlExporter.CreateElement(doc, form.textBoxNodeName.Text);
                        xnParent.AppendChild(newElement);
                        tnNew.Tag = newElement;
                        treeViewMain.SelectedNode.Nodes.Add(tnNew);
                    }
                    else
                    {
                        MessageBox.Show("A node with that name " + form.textBoxNodeName.Text + " already exists on the selected node");
                    }
                }
            }
		}

		private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Without a file name there is nothing to build the reverse mapper from.
			if (lastFileName == "") return;
			try 
			{
				if (tabControl1.SelectedTab == tabPage2)
				{
					// The list is rebuilt each time this tab is chosen, and the mapper is built
					// from the path in lastFileName rather than from doc.
					listBoxReverseLayers.Items.Clear();
					
					//Load with standard functions
					LayerReverseMapper lrm = new LayerReverseMapper(lastFileName, new LayerReverseMapper.AddTranslationSwitchDelegate(GeneralMainInterpreter.AddTranslationSwitchDelegate), "", "", false);
					// The mapper is kept in the list box's Tag for the selection and double-click
					// handlers, which check its type before using it.
					listBoxReverseLayers.Tag = lrm;
                    foreach (KeyValuePair<string, ReverseMappingObject> kvp in lrm.ReverseMap)
                    {
                        listBoxReverseLayers.Items.Add(kvp.Key);
                    }
                    // Layers found only in ForwardMap are appended after the reverse ones, and the
                    // Contains check lists each key once. Example: ReverseMap {A, B} and
                    // ForwardMap {B, C} list A, B, C.
                    foreach (KeyValuePair<string, ReverseMappingObject> kvp in lrm.ForwardMap)
                    {
                        if (!listBoxReverseLayers.Items.Contains(kvp.Key))
                        {
                            listBoxReverseLayers.Items.Add(kvp.Key);
                        }
                    }
					
				}
			}
			catch (Exception ex) { MessageBox.Show(ex.ToString()); }
		}
		private void listBoxReverseLayers_DoubleClick(object sender, EventArgs e)
		{
			Point point = listBoxReverseLayers.PointToClient(Cursor.Position);
			// The hit test rejects double-clicks on empty space below the items, where the index
			// is -1.
			int index = listBoxReverseLayers.IndexFromPoint(point);
			if (index == -1) return;

			if (!(listBoxReverseLayers.Tag is LayerReverseMapper)) return;
			LayerReverseMapper lrm = (LayerReverseMapper)listBoxReverseLayers.Tag;
			string s = (string)listBoxReverseLayers.SelectedItem;
			// The mapper's path is walked one segment at a time from the root. A segment equal to
			// the current node's text, or with no matching child, is skipped. Example: "root/A/B"
			// stays on root, then moves to child A, then to A's child B.
			string roPath = lrm.GetPath(s);
			string[] folders = roPath.Split('/');
			TreeNode currentTn = treeViewMain.Nodes[0];
			foreach (string folder in folders)
			{
				if (currentTn.Text != folder && GetSubNode(currentTn, folder) != null)
				{
					currentTn = GetSubNode(currentTn, folder);
				}
			}
			treeViewMain.SelectedNode = currentTn;
			// Switching back to the forward tab after selecting lets AfterSelect fill the fields
			// for the found node.
			tabControl1.SelectedTab = tabPage1;
			

		}
		/// <summary>
		/// Returns the first direct child whose text matches exactly, or null.
		/// </summary>
		private TreeNode GetSubNode(TreeNode tn, string name)
		{
			foreach(TreeNode tnsub in tn.Nodes)
			{
				if (tnsub.Text == name) return tnsub;
			}
			return null;
		}

		private void buttonReload_Click(object sender, EventArgs e)
		{
			QuickLoadDoc();
		}

		private void listBoxReverseLayers_SelectedIndexChanged(object sender, EventArgs e)
		{
			TreeView treeView = treeViewReverseLayerMappingObject;
			// The detail tree is cleared first, so a click that hits no item leaves it empty.
			treeView.Nodes.Clear(); 
			Point point = listBoxReverseLayers.PointToClient(Cursor.Position);
			int index = listBoxReverseLayers.IndexFromPoint(point);
			if (index == -1) return;

			if (!(listBoxReverseLayers.Tag is LayerReverseMapper)) return;
			LayerReverseMapper lrm = (LayerReverseMapper)listBoxReverseLayers.Tag;

            // The list box Text is the selected item's text, which is the layer key added when the
            // tab was opened.
            ReverseMappingObject rmo = lrm.GetReverseMapObject(listBoxReverseLayers.Text);
			treeView.Nodes.Add("Name=" + rmo.Name);
			treeView.Nodes.Add("Layer=" + rmo.Layer);
			treeView.Nodes.Add("LabelLayer=" + rmo.LabelLayer);
			foreach (string s in rmo.ReverseLayers)
			{
				treeView.Nodes.Add("ReverseLayer=" + s);
			}
			treeView.Nodes.Add("BlockTranslations=" + rmo.BlockTranslations);
			treeView.Nodes.Add("LinePurpose=" + rmo.LinePurpose);
			treeView.Nodes.Add("Purpose=" + rmo.Purpose);
			treeView.Nodes.Add("FreeTextElement=" + rmo.FreeTextElement);
			treeView.Nodes.Add("TextPrefix=" + rmo.TextPrefix);
			treeView.Nodes.Add("TextSuffix=" + rmo.TextSuffix);
			TreeNode attributeNode = treeView.Nodes.Add("Attributes");
			foreach (MappingPropertyObject mpo in rmo.Attributes)
			{
				// Each attribute shows its type, with one child line holding the default, minimum
				// and maximum separated by spaces, for example "5 0 10".
				TreeNode newNode = attributeNode.Nodes.Add(mpo.Type);
				double min = 0, max = 0;
				string def = "";
				mpo.GetDefaultValue(out def);
				mpo.GetMinMaxValues(out min, out max);
				newNode.Nodes.Add(def + " " + min + " " + max);
			}

		}

        /// <summary>
        /// Opens the schema export dialog modally; it is given nothing from this form.
        /// </summary>
        private void exportSchemaMappingToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SchemaExport form = new SchemaExport();
            form.ShowDialog();
        }

        /// <summary>
        /// Button color saved by buttonSave_Click before the button turns red.
        /// </summary>
        Color defColor;
        /// <summary>
        /// Restores that color when focus leaves the button, ending the red saved marker.
        /// </summary>
        private void buttonSave_Leave(object sender, EventArgs e)
        {
            buttonSave.BackColor = defColor;
            
        }

	}
}
