using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using DevExpress.Data;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using Oracle.ManagedDataAccess.Client;

namespace RegulationEditor
{
    /// <summary>
    /// Summary description for mainForm.
    /// </summary>
    public class mainForm : System.Windows.Forms.Form
    {


        #region Properties
        /// <summary>
        /// Exposes the static regus list, which CommonTools.WriteRegulationsTree fills by reference
        /// and which DrawRegulationTree, SearchFromRegulationsTree and the close-database handler
        /// read or clear; because the field is static, every mainForm instance sees the same list.
        /// </summary>
        public List<Regulation> Regus
        {
            get { return regus; }
            set { regus = value; }
        }
        #endregion


        #region Constructors
        public mainForm()
        {
            // Set before the check further down; while it stays true, the classification combos,
            // the classified-tree check box and their label stay visible, and the splitter keeps
            // its larger height.
            torsaniaversio = true;
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            // Must come after InitializeComponent, because it fills cmbEditMaaraystyypit, which
            // only exists once InitializeComponent has built it.
            InitializeCmb();

            // The horizontal DPI, stored under the name dpiy, scales the splitter: ratio = dpi /
            // 96, so 96 dpi gives 1.0 and 120 dpi gives 1.25.
            double dpiy = CreateGraphics().DpiX;  // 96, 120, 144
            double ratio = dpiy / 96.0;

            // At 144 dpi the ratio of 1.5 is multiplied again, to 1.665, so the top pane becomes
            // (int)(55 * 1.665) = 91 px and not 82 px.
            if (dpiy == 144)
                ratio *= 1.11d;

            // The top pane of splitVaaka holds the search box, the clear button and the classified
            // check box, and needs 55 px at 96 dpi.
            splitVaaka.SplitterPosition = (int)(55 * ratio);

            //Torsaniaen piilotetut...
            if (!torsaniaversio)
            {
                comboBoxEditMainClass.Hide();
                comboBoxEditSubClass.Hide();
                checkEditTreeClassified.Hide();
                lblClassification.Hide();
                // With the classification controls hidden, the pane shrinks to 35 base pixels, for
                // example (int)(35 * 1.25) = 43 px at 120 dpi.
                splitVaaka.SplitterPosition = (int)(35 * ratio);
            }

            // The search runs when txtEditHae validates, which happens when it loses focus or when
            // Enter is pressed (ValidateOnEnterKey is set in InitializeComponent).
            txtEditHae.Validating += txtEditHae_Validating;

            // comtools is created last. InitializeCmbMainAndSubClass and most handlers use it, so
            // nothing that calls them may run before this line. The Load handler runs after the
            // constructor, so it is safe there.
            comtools = new CommonTools();
        }
        #endregion


        #region Methods

        #region InitializeComponent
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only the component container is disposed, and only when disposing is true;
            // base.Dispose runs in both cases.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds every control, menu and toolbar button and wires the events. Most detail editors
        /// start ReadOnly, and the edit, add and delete menu items and three of the toolbar buttons
        /// start disabled, so the form opens in the state that MakeReadOnly would give.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(mainForm));
            System.Windows.Forms.TreeNode treeNode1 = new System.Windows.Forms.TreeNode("Määräykset");
            System.Windows.Forms.TreeNode treeNode2 = new System.Windows.Forms.TreeNode("Käyttötarkoitukset");
            System.Windows.Forms.TreeNode treeNode3 = new System.Windows.Forms.TreeNode("Pikavalinnat");
            this.mainMenu1 = new System.Windows.Forms.MainMenu(this.components);
            this.menuItemFile = new System.Windows.Forms.MenuItem();
            this.menuItemFileConnect = new System.Windows.Forms.MenuItem();
            this.menuItemFileCloseDb = new System.Windows.Forms.MenuItem();
            this.menuItemFileViiva1 = new System.Windows.Forms.MenuItem();
            this.menuItemFileExport = new System.Windows.Forms.MenuItem();
            this.menuItemFileUpdateRegTree = new System.Windows.Forms.MenuItem();
            this.menuItemFileViiva2 = new System.Windows.Forms.MenuItem();
            this.menuItemFileClose = new System.Windows.Forms.MenuItem();
            this.menuItemEdit = new System.Windows.Forms.MenuItem();
            this.menuItemEditUpdateRegulation = new System.Windows.Forms.MenuItem();
            this.menuItemEditDiscardChanges = new System.Windows.Forms.MenuItem();
            this.menuItemEditSaveChanges = new System.Windows.Forms.MenuItem();
            this.menuItemShow = new System.Windows.Forms.MenuItem();
            this.menuItemShowClearSearch = new System.Windows.Forms.MenuItem();
            this.menuItemAdd = new System.Windows.Forms.MenuItem();
            this.menuItem29 = new System.Windows.Forms.MenuItem();
            this.menuItemAddAddRegulation = new System.Windows.Forms.MenuItem();
            this.menuItemDelete = new System.Windows.Forms.MenuItem();
            this.menuItem32 = new System.Windows.Forms.MenuItem();
            this.menuItemDeleteRemoveRegulation = new System.Windows.Forms.MenuItem();
            this.menuItemTools = new System.Windows.Forms.MenuItem();
            this.menuItemToolsStatus = new System.Windows.Forms.MenuItem();
            this.menuItemToolsViiva1 = new System.Windows.Forms.MenuItem();
            this.menuItemToolsTrans = new System.Windows.Forms.MenuItem();
            this.menuItemToolsTransExport = new System.Windows.Forms.MenuItem();
            this.menuItemToolsTransImport = new System.Windows.Forms.MenuItem();
            this.menuIteToolsTransImportAll = new System.Windows.Forms.MenuItem();
            this.menuIteToolsTransImportNew = new System.Windows.Forms.MenuItem();
            this.menuIteToolsTransImportNewAndChanged = new System.Windows.Forms.MenuItem();
            this.menuItemHelp = new System.Windows.Forms.MenuItem();
            this.menuItemHelpHelp = new System.Windows.Forms.MenuItem();
            this.menuItemHelpAbout = new System.Windows.Forms.MenuItem();
            this.toolBarDatabase = new System.Windows.Forms.ToolBar();
            this.toolBarButtonNewRegToggle = new System.Windows.Forms.ToolBarButton();
            this.toolBarButtonModifyToggle = new System.Windows.Forms.ToolBarButton();
            this.toolBarButtonDiscardChanges = new System.Windows.Forms.ToolBarButton();
            this.toolBarButtonSaveToDataBase = new System.Windows.Forms.ToolBarButton();
            this.imageListMain = new System.Windows.Forms.ImageList(this.components);
            this.contextMenuInTree = new System.Windows.Forms.ContextMenu();
            this.treeViewRegulations = new System.Windows.Forms.TreeView();
            this.lblHelper = new System.Windows.Forms.Label();
            this.dataTableKartanPiirtoKuvaus = new System.Data.DataTable();
            this.dataColPiirtokoodi = new System.Data.DataColumn();
            this.dataColPiirtokuvaus = new System.Data.DataColumn();
            this.dataSetRegulations = new System.Data.DataSet();
            this.dataTableRegulations = new System.Data.DataTable();
            this.groupBoxKartta = new System.Windows.Forms.GroupBox();
            this.picBoxKartta = new System.Windows.Forms.PictureBox();
            this.sBtHae = new DevExpress.XtraEditors.SimpleButton();
            this.lblMaaraysKoodi = new System.Windows.Forms.Label();
            this.lblSelitysS = new System.Windows.Forms.Label();
            this.lblSelitysR = new System.Windows.Forms.Label();
            this.lblTyyppi = new System.Windows.Forms.Label();
            this.groupBxTeksti = new System.Windows.Forms.GroupBox();
            this.cmbEditLisakoodi = new DevExpress.XtraEditors.ComboBoxEdit();
            this.lblPiirto = new System.Windows.Forms.Label();
            this.lblTaso = new System.Windows.Forms.Label();
            this.lblKorkeus = new System.Windows.Forms.Label();
            this.lblLisakoodi = new System.Windows.Forms.Label();
            this.lblMuoto = new System.Windows.Forms.Label();
            this.cmbEditPiirtokuvaus = new DevExpress.XtraEditors.ComboBoxEdit();
            this.txtEditMuoto = new DevExpress.XtraEditors.TextEdit();
            this.txtEditTaso = new DevExpress.XtraEditors.TextEdit();
            this.txtEditKorkeus = new DevExpress.XtraEditors.TextEdit();
            this.cmbEditMaaraystyypit = new DevExpress.XtraEditors.ComboBoxEdit();
            this.memoEditSelitysFin = new DevExpress.XtraEditors.MemoEdit();
            this.memoEditSelitysSwe = new DevExpress.XtraEditors.MemoEdit();
            this.chkEditPikavalinta = new DevExpress.XtraEditors.CheckEdit();
            this.txtEditKoodi = new DevExpress.XtraEditors.TextEdit();
            this.groupBoxSelitys = new System.Windows.Forms.GroupBox();
            this.picBoxSelitys = new System.Windows.Forms.PictureBox();
            this.chkEditKatkaisu = new DevExpress.XtraEditors.CheckEdit();
            this.checkEditPassiivinen = new DevExpress.XtraEditors.CheckEdit();
            this.splitPysty = new DevExpress.XtraEditors.SplitContainerControl();
            this.splitVaaka = new DevExpress.XtraEditors.SplitContainerControl();
            this.checkEditTreeClassified = new DevExpress.XtraEditors.CheckEdit();
            this.sBtClear = new DevExpress.XtraEditors.SimpleButton();
            this.txtEditHae = new DevExpress.XtraEditors.TextEdit();
            this.tvRegulations = new System.Windows.Forms.TreeView();
            this.lblInfo = new System.Windows.Forms.Label();
            this.memoEditInfo = new DevExpress.XtraEditors.MemoEdit();
            this.checkEditKaavakohtainen = new DevExpress.XtraEditors.CheckEdit();
            this.lblClassification = new System.Windows.Forms.Label();
            this.comboBoxEditSubClass = new DevExpress.XtraEditors.ComboBoxEdit();
            this.comboBoxEditMainClass = new DevExpress.XtraEditors.ComboBoxEdit();
            this.selitysosanPiirtoKuvausViivaDs2 = new RegulationEditor.SelitysosanPiirtoKuvausViivaDs();
            this.selitysosanPiirtoKuvausMuutDs1 = new RegulationEditor.SelitysosanPiirtoKuvausMuutDs();
            this.kartanPiirtoKuvausMuutDs1 = new RegulationEditor.KartanPiirtoKuvausMuutDs();
            this.kartanPiirtoKuvausViivaDs1 = new RegulationEditor.KartanPiirtoKuvausViivaDs();
            this.kartanPiirtoKuvausViivaDs4 = new RegulationEditor.KartanPiirtoKuvausViivaDs();
            ((System.ComponentModel.ISupportInitialize)(this.dataTableKartanPiirtoKuvaus)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataSetRegulations)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataTableRegulations)).BeginInit();
            this.groupBoxKartta.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picBoxKartta)).BeginInit();
            this.groupBxTeksti.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cmbEditLisakoodi.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmbEditPiirtokuvaus.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtEditMuoto.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtEditTaso.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtEditKorkeus.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmbEditMaaraystyypit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.memoEditSelitysFin.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.memoEditSelitysSwe.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkEditPikavalinta.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtEditKoodi.Properties)).BeginInit();
            this.groupBoxSelitys.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picBoxSelitys)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkEditKatkaisu.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEditPassiivinen.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitPysty)).BeginInit();
            this.splitPysty.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitVaaka)).BeginInit();
            this.splitVaaka.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.checkEditTreeClassified.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtEditHae.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.memoEditInfo.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEditKaavakohtainen.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxEditSubClass.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxEditMainClass.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.selitysosanPiirtoKuvausViivaDs2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.selitysosanPiirtoKuvausMuutDs1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.kartanPiirtoKuvausMuutDs1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.kartanPiirtoKuvausViivaDs1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.kartanPiirtoKuvausViivaDs4)).BeginInit();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemFile,
            this.menuItemEdit,
            this.menuItemShow,
            this.menuItemAdd,
            this.menuItemDelete,
            this.menuItemTools,
            this.menuItemHelp});
            // 
            // menuItemFile
            // 
            this.menuItemFile.Index = 0;
            this.menuItemFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemFileConnect,
            this.menuItemFileCloseDb,
            this.menuItemFileViiva1,
            this.menuItemFileExport,
            this.menuItemFileUpdateRegTree,
            this.menuItemFileViiva2,
            this.menuItemFileClose});
            this.menuItemFile.Text = "Tiedosto";
            // 
            // menuItemFileConnect
            // 
            this.menuItemFileConnect.Index = 0;
            this.menuItemFileConnect.Text = "Yhdistä tietokantaan";
            this.menuItemFileConnect.Click += new System.EventHandler(this.menuItemFileConnect_Click);
            // 
            // menuItemFileCloseDb
            // 
            this.menuItemFileCloseDb.Index = 1;
            this.menuItemFileCloseDb.Text = "Sulje tietokantayhteys";
            this.menuItemFileCloseDb.Click += new System.EventHandler(this.menuItemFileCloseDb_Click);
            // 
            // menuItemFileViiva1
            // 
            this.menuItemFileViiva1.Index = 2;
            this.menuItemFileViiva1.Text = "-";
            // 
            // menuItemFileExport
            // 
            this.menuItemFileExport.Index = 3;
            this.menuItemFileExport.Text = "Vie tiedostoon..";
            this.menuItemFileExport.Click += new System.EventHandler(this.menuItemFileExport_Click);
            // 
            // menuItemFileUpdateRegTree
            // 
            this.menuItemFileUpdateRegTree.Index = 4;
            this.menuItemFileUpdateRegTree.Text = "Päivitä määräysluettelo";
            this.menuItemFileUpdateRegTree.Click += new System.EventHandler(this.menuItemFileUpdateRegTree_Click);
            // 
            // menuItemFileViiva2
            // 
            this.menuItemFileViiva2.Index = 5;
            this.menuItemFileViiva2.Text = "-";
            // 
            // menuItemFileClose
            // 
            this.menuItemFileClose.Index = 6;
            this.menuItemFileClose.Text = "Sulje";
            this.menuItemFileClose.Click += new System.EventHandler(this.menuItemClose_Click);
            // 
            // menuItemEdit
            // 
            this.menuItemEdit.Index = 1;
            this.menuItemEdit.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemEditUpdateRegulation,
            this.menuItemEditDiscardChanges,
            this.menuItemEditSaveChanges});
            this.menuItemEdit.Text = "Muokkaa";
            // 
            // menuItemEditUpdateRegulation
            // 
            this.menuItemEditUpdateRegulation.Enabled = false;
            this.menuItemEditUpdateRegulation.Index = 0;
            this.menuItemEditUpdateRegulation.Text = "Muokkaa valittua määräystä";
            this.menuItemEditUpdateRegulation.Click += new System.EventHandler(this.menuItemEditUpdateRegulation_Click);
            // 
            // menuItemEditDiscardChanges
            // 
            this.menuItemEditDiscardChanges.Enabled = false;
            this.menuItemEditDiscardChanges.Index = 1;
            this.menuItemEditDiscardChanges.Text = "Hylkää muutokset";
            this.menuItemEditDiscardChanges.Click += new System.EventHandler(this.menuItemEditDiscardChanges_Click);
            // 
            // menuItemEditSaveChanges
            // 
            this.menuItemEditSaveChanges.Enabled = false;
            this.menuItemEditSaveChanges.Index = 2;
            this.menuItemEditSaveChanges.Text = "Tallenna muutokset";
            this.menuItemEditSaveChanges.Click += new System.EventHandler(this.menuItemEditSaveChanges_Click);
            // 
            // menuItemShow
            // 
            this.menuItemShow.Index = 2;
            this.menuItemShow.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemShowClearSearch});
            this.menuItemShow.Text = "Näytä";
            // 
            // menuItemShowClearSearch
            // 
            this.menuItemShowClearSearch.Index = 0;
            this.menuItemShowClearSearch.Text = "Poista kaikki rajaukset";
            this.menuItemShowClearSearch.Click += new System.EventHandler(this.menuItemShowClearSearch_Click);
            // 
            // menuItemAdd
            // 
            this.menuItemAdd.Index = 3;
            this.menuItemAdd.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem29,
            this.menuItemAddAddRegulation});
            this.menuItemAdd.Text = "Lisää";
            // 
            // menuItem29
            // 
            this.menuItem29.Enabled = false;
            this.menuItem29.Index = 0;
            this.menuItem29.Text = "Lisää käyttötarkoitus";
            this.menuItem29.Visible = false;
            // 
            // menuItemAddAddRegulation
            // 
            this.menuItemAddAddRegulation.Enabled = false;
            this.menuItemAddAddRegulation.Index = 1;
            this.menuItemAddAddRegulation.Text = "Lisää uusi määräys valitun pohjalta";
            this.menuItemAddAddRegulation.Click += new System.EventHandler(this.menuItemAddRegulation_Click);
            // 
            // menuItemDelete
            // 
            this.menuItemDelete.Index = 4;
            this.menuItemDelete.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem32,
            this.menuItemDeleteRemoveRegulation});
            this.menuItemDelete.Text = "Poista";
            // 
            // menuItem32
            // 
            this.menuItem32.Enabled = false;
            this.menuItem32.Index = 0;
            this.menuItem32.Text = "Poista käyttötarkoitus";
            this.menuItem32.Visible = false;
            // 
            // menuItemDeleteRemoveRegulation
            // 
            this.menuItemDeleteRemoveRegulation.Enabled = false;
            this.menuItemDeleteRemoveRegulation.Index = 1;
            this.menuItemDeleteRemoveRegulation.Text = "Poista valittu määräys";
            this.menuItemDeleteRemoveRegulation.Click += new System.EventHandler(this.menuItemDeleteRemoveRegulation_Click);
            // 
            // menuItemTools
            // 
            this.menuItemTools.Index = 5;
            this.menuItemTools.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemToolsStatus,
            this.menuItemToolsViiva1,
            this.menuItemToolsTrans});
            this.menuItemTools.Text = "Työkalut";
            // 
            // menuItemToolsStatus
            // 
            this.menuItemToolsStatus.Index = 0;
            this.menuItemToolsStatus.Text = "Tietokannan tila";
            this.menuItemToolsStatus.Click += new System.EventHandler(this.menuItemToolsStatus_Click);
            // 
            // menuItemToolsViiva1
            // 
            this.menuItemToolsViiva1.Index = 1;
            this.menuItemToolsViiva1.Text = "-";
            // 
            // menuItemToolsTrans
            // 
            this.menuItemToolsTrans.Index = 2;
            this.menuItemToolsTrans.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemToolsTransExport,
            this.menuItemToolsTransImport});
            this.menuItemToolsTrans.Text = "Tiedonsiirto";
            // 
            // menuItemToolsTransExport
            // 
            this.menuItemToolsTransExport.Index = 0;
            this.menuItemToolsTransExport.Text = "Kirjoitus";
            this.menuItemToolsTransExport.Click += new System.EventHandler(this.menuItemToolsTransExport_Click_1);
            // 
            // menuItemToolsTransImport
            // 
            this.menuItemToolsTransImport.Index = 1;
            this.menuItemToolsTransImport.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuIteToolsTransImportAll,
            this.menuIteToolsTransImportNew,
            this.menuIteToolsTransImportNewAndChanged});
            this.menuItemToolsTransImport.Text = "Luku";
            this.menuItemToolsTransImport.Click += new System.EventHandler(this.menuItemToolsTransImport_Click);
            // 
            // menuIteToolsTransImportAll
            // 
            this.menuIteToolsTransImportAll.Index = 0;
            this.menuIteToolsTransImportAll.Text = "Kaikki määräykset";
            this.menuIteToolsTransImportAll.Click += new System.EventHandler(this.menuIteToolsTransImportAll_Click);
            // 
            // menuIteToolsTransImportNew
            // 
            this.menuIteToolsTransImportNew.Index = 1;
            this.menuIteToolsTransImportNew.Text = "Uudet määräykset";
            this.menuIteToolsTransImportNew.Click += new System.EventHandler(this.menuIteToolsTransImportNew_Click);
            // 
            // menuIteToolsTransImportNewAndChanged
            // 
            this.menuIteToolsTransImportNewAndChanged.Index = 2;
            this.menuIteToolsTransImportNewAndChanged.Text = "Uudet ja muuttuneet";
            this.menuIteToolsTransImportNewAndChanged.Click += new System.EventHandler(this.menuIteToolsTransImportNewAndChanged_Click);
            // 
            // menuItemHelp
            // 
            this.menuItemHelp.Index = 6;
            this.menuItemHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemHelpHelp,
            this.menuItemHelpAbout});
            this.menuItemHelp.Text = "Ohje";
            // 
            // menuItemHelpHelp
            // 
            this.menuItemHelpHelp.Index = 0;
            this.menuItemHelpHelp.Text = "Ohje";
            this.menuItemHelpHelp.Click += new System.EventHandler(this.menuItemHelpHelp_Click);
            // 
            // menuItemHelpAbout
            // 
            this.menuItemHelpAbout.Index = 1;
            this.menuItemHelpAbout.Text = "Tietoa ohjelmasta";
            this.menuItemHelpAbout.Click += new System.EventHandler(this.menuItemHelpAbout_Click);
            // 
            // toolBarDatabase
            // 
            this.toolBarDatabase.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
            this.toolBarButtonNewRegToggle,
            this.toolBarButtonModifyToggle,
            this.toolBarButtonDiscardChanges,
            this.toolBarButtonSaveToDataBase});
            this.toolBarDatabase.DropDownArrows = true;
            this.toolBarDatabase.ImageList = this.imageListMain;
            this.toolBarDatabase.Location = new System.Drawing.Point(0, 0);
            this.toolBarDatabase.Name = "toolBarDatabase";
            this.toolBarDatabase.ShowToolTips = true;
            this.toolBarDatabase.Size = new System.Drawing.Size(842, 28);
            this.toolBarDatabase.TabIndex = 0;
            this.toolBarDatabase.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBarDatabase_ButtonClick_1);
            // 
            // toolBarButtonNewRegToggle
            // 
            this.toolBarButtonNewRegToggle.ImageIndex = 3;
            this.toolBarButtonNewRegToggle.Name = "toolBarButtonNewRegToggle";
            this.toolBarButtonNewRegToggle.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
            this.toolBarButtonNewRegToggle.Tag = "toolBarButtonNewRegToggle";
            this.toolBarButtonNewRegToggle.ToolTipText = "Tee uusi määräys valitun pohjalta";
            // 
            // toolBarButtonModifyToggle
            // 
            this.toolBarButtonModifyToggle.Enabled = false;
            this.toolBarButtonModifyToggle.ImageIndex = 0;
            this.toolBarButtonModifyToggle.Name = "toolBarButtonModifyToggle";
            this.toolBarButtonModifyToggle.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
            this.toolBarButtonModifyToggle.Tag = "toolBarButtonModifyToggle";
            this.toolBarButtonModifyToggle.ToolTipText = "Muokkaa valittua määräystä";
            // 
            // toolBarButtonDiscardChanges
            // 
            this.toolBarButtonDiscardChanges.Enabled = false;
            this.toolBarButtonDiscardChanges.ImageIndex = 1;
            this.toolBarButtonDiscardChanges.Name = "toolBarButtonDiscardChanges";
            this.toolBarButtonDiscardChanges.Tag = "toolBarButtonDiscardChanges";
            this.toolBarButtonDiscardChanges.ToolTipText = "Hylkää muutokset";
            // 
            // toolBarButtonSaveToDataBase
            // 
            this.toolBarButtonSaveToDataBase.Enabled = false;
            this.toolBarButtonSaveToDataBase.ImageIndex = 2;
            this.toolBarButtonSaveToDataBase.Name = "toolBarButtonSaveToDataBase";
            this.toolBarButtonSaveToDataBase.Tag = "toolBarButtonSaveToDataBase";
            this.toolBarButtonSaveToDataBase.ToolTipText = "Tallenna muutokset";
            // 
            // imageListMain
            // 
            this.imageListMain.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListMain.ImageStream")));
            this.imageListMain.TransparentColor = System.Drawing.Color.Silver;
            this.imageListMain.Images.SetKeyName(0, "");
            this.imageListMain.Images.SetKeyName(1, "");
            this.imageListMain.Images.SetKeyName(2, "");
            this.imageListMain.Images.SetKeyName(3, "");
            // 
            // treeViewRegulations
            // 
            this.treeViewRegulations.Location = new System.Drawing.Point(16, 8);
            this.treeViewRegulations.Name = "treeViewRegulations";
            treeNode1.Name = "";
            treeNode1.Text = "Määräykset";
            treeNode2.Name = "";
            treeNode2.Text = "Käyttötarkoitukset";
            treeNode3.Name = "";
            treeNode3.Text = "Pikavalinnat";
            this.treeViewRegulations.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            treeNode1,
            treeNode2,
            treeNode3});
            this.treeViewRegulations.Size = new System.Drawing.Size(168, 72);
            this.treeViewRegulations.TabIndex = 0;
            // 
            // lblHelper
            // 
            this.lblHelper.Location = new System.Drawing.Point(311, 8);
            this.lblHelper.Name = "lblHelper";
            this.lblHelper.Size = new System.Drawing.Size(517, 16);
            this.lblHelper.TabIndex = 2;
            // 
            // dataTableKartanPiirtoKuvaus
            // 
            this.dataTableKartanPiirtoKuvaus.Columns.AddRange(new System.Data.DataColumn[] {
            this.dataColPiirtokoodi,
            this.dataColPiirtokuvaus});
            this.dataTableKartanPiirtoKuvaus.TableName = "KartanPiirtoKuvaus";
            // 
            // dataColPiirtokoodi
            // 
            this.dataColPiirtokoodi.Caption = "Piirtokoodi";
            this.dataColPiirtokoodi.ColumnName = "Piirtokoodi";
            this.dataColPiirtokoodi.DataType = typeof(int);
            // 
            // dataColPiirtokuvaus
            // 
            this.dataColPiirtokuvaus.Caption = "Piirtokuvaus";
            this.dataColPiirtokuvaus.ColumnName = "Piirtokuvaus";
            // 
            // dataSetRegulations
            // 
            this.dataSetRegulations.DataSetName = "dataSetRegulations";
            this.dataSetRegulations.Locale = new System.Globalization.CultureInfo("fi-FI");
            this.dataSetRegulations.Tables.AddRange(new System.Data.DataTable[] {
            this.dataTableRegulations});
            // 
            // dataTableRegulations
            // 
            this.dataTableRegulations.TableName = "dataTableRegulations";
            // 
            // groupBoxKartta
            // 
            this.groupBoxKartta.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxKartta.Controls.Add(this.picBoxKartta);
            this.groupBoxKartta.ForeColor = System.Drawing.Color.Black;
            this.groupBoxKartta.Location = new System.Drawing.Point(383, 442);
            this.groupBoxKartta.Name = "groupBoxKartta";
            this.groupBoxKartta.Size = new System.Drawing.Size(132, 96);
            this.groupBoxKartta.TabIndex = 34;
            this.groupBoxKartta.TabStop = false;
            this.groupBoxKartta.Text = "Kartta";
            // 
            // picBoxKartta
            // 
            this.picBoxKartta.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.picBoxKartta.Image = ((System.Drawing.Image)(resources.GetObject("picBoxKartta.Image")));
            this.picBoxKartta.Location = new System.Drawing.Point(8, 16);
            this.picBoxKartta.Name = "picBoxKartta";
            this.picBoxKartta.Size = new System.Drawing.Size(120, 74);
            this.picBoxKartta.TabIndex = 0;
            this.picBoxKartta.TabStop = false;
            // 
            // sBtHae
            // 
            this.sBtHae.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.sBtHae.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.sBtHae.Location = new System.Drawing.Point(238, 7);
            this.sBtHae.Name = "sBtHae";
            this.sBtHae.Size = new System.Drawing.Size(41, 22);
            this.sBtHae.TabIndex = 17;
            this.sBtHae.Text = "Hae";
            this.sBtHae.ToolTip = "Hakee annettua merkkijonoa";
            this.sBtHae.Visible = false;
            this.sBtHae.Click += new System.EventHandler(this.sBtHae_Click);
            // 
            // lblMaaraysKoodi
            // 
            this.lblMaaraysKoodi.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblMaaraysKoodi.Location = new System.Drawing.Point(16, 11);
            this.lblMaaraysKoodi.Name = "lblMaaraysKoodi";
            this.lblMaaraysKoodi.Size = new System.Drawing.Size(90, 14);
            this.lblMaaraysKoodi.TabIndex = 2;
            this.lblMaaraysKoodi.Text = "Määräysnumero:";
            this.lblMaaraysKoodi.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblSelitysS
            // 
            this.lblSelitysS.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblSelitysS.Location = new System.Drawing.Point(15, 76);
            this.lblSelitysS.Name = "lblSelitysS";
            this.lblSelitysS.Size = new System.Drawing.Size(200, 20);
            this.lblSelitysS.TabIndex = 3;
            this.lblSelitysS.Text = "Merkinnän selitys:";
            this.lblSelitysS.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblSelitysR
            // 
            this.lblSelitysR.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblSelitysR.Location = new System.Drawing.Point(16, 217);
            this.lblSelitysR.Name = "lblSelitysR";
            this.lblSelitysR.Size = new System.Drawing.Size(200, 24);
            this.lblSelitysR.TabIndex = 4;
            this.lblSelitysR.Text = "Förklaring:";
            this.lblSelitysR.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblTyyppi
            // 
            this.lblTyyppi.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.lblTyyppi.Location = new System.Drawing.Point(47, 458);
            this.lblTyyppi.Name = "lblTyyppi";
            this.lblTyyppi.Size = new System.Drawing.Size(112, 12);
            this.lblTyyppi.TabIndex = 7;
            this.lblTyyppi.Text = "Kaavamääräystyyppi:";
            this.lblTyyppi.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // groupBxTeksti
            // 
            this.groupBxTeksti.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBxTeksti.Controls.Add(this.cmbEditLisakoodi);
            this.groupBxTeksti.Controls.Add(this.lblPiirto);
            this.groupBxTeksti.Controls.Add(this.lblTaso);
            this.groupBxTeksti.Controls.Add(this.lblKorkeus);
            this.groupBxTeksti.Controls.Add(this.lblLisakoodi);
            this.groupBxTeksti.Controls.Add(this.lblMuoto);
            this.groupBxTeksti.Controls.Add(this.cmbEditPiirtokuvaus);
            this.groupBxTeksti.Location = new System.Drawing.Point(15, 479);
            this.groupBxTeksti.Name = "groupBxTeksti";
            this.groupBxTeksti.Size = new System.Drawing.Size(360, 160);
            this.groupBxTeksti.TabIndex = 16;
            this.groupBxTeksti.TabStop = false;
            // 
            // cmbEditLisakoodi
            // 
            this.cmbEditLisakoodi.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbEditLisakoodi.EditValue = "";
            this.cmbEditLisakoodi.Location = new System.Drawing.Point(146, 96);
            this.cmbEditLisakoodi.Name = "cmbEditLisakoodi";
            this.cmbEditLisakoodi.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cmbEditLisakoodi.Properties.ReadOnly = true;
            this.cmbEditLisakoodi.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cmbEditLisakoodi.Size = new System.Drawing.Size(200, 20);
            this.cmbEditLisakoodi.TabIndex = 14;
            this.cmbEditLisakoodi.SelectedIndexChanged += new System.EventHandler(this.cmbEditLisakoodi_SelectedIndexChanged);
            // 
            // lblPiirto
            // 
            this.lblPiirto.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.lblPiirto.Location = new System.Drawing.Point(6, 120);
            this.lblPiirto.Name = "lblPiirto";
            this.lblPiirto.Size = new System.Drawing.Size(138, 20);
            this.lblPiirto.TabIndex = 13;
            this.lblPiirto.Text = "Selitysosan piirtokuvaus:";
            this.lblPiirto.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblTaso
            // 
            this.lblTaso.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.lblTaso.Location = new System.Drawing.Point(6, 48);
            this.lblTaso.Name = "lblTaso";
            this.lblTaso.Size = new System.Drawing.Size(138, 20);
            this.lblTaso.TabIndex = 10;
            this.lblTaso.Text = "Kartan tasonimen alkuosa:";
            this.lblTaso.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblKorkeus
            // 
            this.lblKorkeus.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.lblKorkeus.Location = new System.Drawing.Point(6, 72);
            this.lblKorkeus.Name = "lblKorkeus";
            this.lblKorkeus.Size = new System.Drawing.Size(138, 20);
            this.lblKorkeus.TabIndex = 11;
            this.lblKorkeus.Text = "Tekstikorkeus [mm]:";
            this.lblKorkeus.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblLisakoodi
            // 
            this.lblLisakoodi.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.lblLisakoodi.Location = new System.Drawing.Point(6, 96);
            this.lblLisakoodi.Name = "lblLisakoodi";
            this.lblLisakoodi.Size = new System.Drawing.Size(138, 20);
            this.lblLisakoodi.TabIndex = 12;
            this.lblLisakoodi.Text = "Kartan piirtokuvaus:";
            this.lblLisakoodi.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblMuoto
            // 
            this.lblMuoto.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.lblMuoto.Location = new System.Drawing.Point(6, 24);
            this.lblMuoto.Name = "lblMuoto";
            this.lblMuoto.Size = new System.Drawing.Size(138, 20);
            this.lblMuoto.TabIndex = 9;
            this.lblMuoto.Text = "Karttaan tuleva teksti:";
            this.lblMuoto.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // cmbEditPiirtokuvaus
            // 
            this.cmbEditPiirtokuvaus.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbEditPiirtokuvaus.EditValue = "";
            this.cmbEditPiirtokuvaus.Location = new System.Drawing.Point(146, 120);
            this.cmbEditPiirtokuvaus.Name = "cmbEditPiirtokuvaus";
            this.cmbEditPiirtokuvaus.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cmbEditPiirtokuvaus.Properties.ReadOnly = true;
            this.cmbEditPiirtokuvaus.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cmbEditPiirtokuvaus.Size = new System.Drawing.Size(200, 20);
            this.cmbEditPiirtokuvaus.TabIndex = 9;
            this.cmbEditPiirtokuvaus.SelectedIndexChanged += new System.EventHandler(this.cmbEditPiirtokuvaus_SelectedIndexChanged);
            // 
            // txtEditMuoto
            // 
            this.txtEditMuoto.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.txtEditMuoto.EditValue = "";
            this.txtEditMuoto.Location = new System.Drawing.Point(161, 503);
            this.txtEditMuoto.Name = "txtEditMuoto";
            this.txtEditMuoto.Properties.MaxLength = 20;
            this.txtEditMuoto.Properties.ReadOnly = true;
            this.txtEditMuoto.Size = new System.Drawing.Size(200, 20);
            this.txtEditMuoto.TabIndex = 5;
            // 
            // txtEditTaso
            // 
            this.txtEditTaso.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.txtEditTaso.EditValue = "";
            this.txtEditTaso.Location = new System.Drawing.Point(161, 527);
            this.txtEditTaso.Name = "txtEditTaso";
            this.txtEditTaso.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtEditTaso.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.txtEditTaso.Properties.MaxLength = 4;
            this.txtEditTaso.Properties.ReadOnly = true;
            this.txtEditTaso.Size = new System.Drawing.Size(200, 20);
            this.txtEditTaso.TabIndex = 6;
            // 
            // txtEditKorkeus
            // 
            this.txtEditKorkeus.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.txtEditKorkeus.EditValue = "";
            this.txtEditKorkeus.Location = new System.Drawing.Point(161, 551);
            this.txtEditKorkeus.Name = "txtEditKorkeus";
            this.txtEditKorkeus.Properties.MaxLength = 5;
            this.txtEditKorkeus.Properties.ReadOnly = true;
            this.txtEditKorkeus.Size = new System.Drawing.Size(200, 20);
            this.txtEditKorkeus.TabIndex = 7;
            // 
            // cmbEditMaaraystyypit
            // 
            this.cmbEditMaaraystyypit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbEditMaaraystyypit.EditValue = "";
            this.cmbEditMaaraystyypit.Location = new System.Drawing.Point(161, 453);
            this.cmbEditMaaraystyypit.Name = "cmbEditMaaraystyypit";
            this.cmbEditMaaraystyypit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cmbEditMaaraystyypit.Properties.ReadOnly = true;
            this.cmbEditMaaraystyypit.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cmbEditMaaraystyypit.Size = new System.Drawing.Size(200, 20);
            this.cmbEditMaaraystyypit.TabIndex = 4;
            this.cmbEditMaaraystyypit.SelectedIndexChanged += new System.EventHandler(this.cmbEditMaaraystyypit_SelectedIndexChanged);
            // 
            // memoEditSelitysFin
            // 
            this.memoEditSelitysFin.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.memoEditSelitysFin.EditValue = "";
            this.memoEditSelitysFin.Location = new System.Drawing.Point(15, 99);
            this.memoEditSelitysFin.Name = "memoEditSelitysFin";
            this.memoEditSelitysFin.Properties.Appearance.Options.UseTextOptions = true;
            this.memoEditSelitysFin.Properties.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.memoEditSelitysFin.Properties.AppearanceDisabled.Options.UseTextOptions = true;
            this.memoEditSelitysFin.Properties.AppearanceDisabled.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.memoEditSelitysFin.Properties.AppearanceFocused.Options.UseTextOptions = true;
            this.memoEditSelitysFin.Properties.AppearanceFocused.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.memoEditSelitysFin.Properties.LinesCount = 10;
            this.memoEditSelitysFin.Properties.ReadOnly = true;
            this.memoEditSelitysFin.Properties.WordWrap = false;
            this.memoEditSelitysFin.Size = new System.Drawing.Size(500, 115);
            this.memoEditSelitysFin.TabIndex = 2;
            this.memoEditSelitysFin.ToolTip = "Määräyksen suomenkielinen teksti.";
            this.memoEditSelitysFin.UseOptimizedRendering = true;
            this.memoEditSelitysFin.Validated += new System.EventHandler(this.memoEditSelitysFin_Validated);
            // 
            // memoEditSelitysSwe
            // 
            this.memoEditSelitysSwe.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.memoEditSelitysSwe.EditValue = "";
            this.memoEditSelitysSwe.Location = new System.Drawing.Point(15, 244);
            this.memoEditSelitysSwe.Name = "memoEditSelitysSwe";
            this.memoEditSelitysSwe.Properties.ReadOnly = true;
            this.memoEditSelitysSwe.Properties.WordWrap = false;
            this.memoEditSelitysSwe.Size = new System.Drawing.Size(500, 102);
            this.memoEditSelitysSwe.TabIndex = 3;
            this.memoEditSelitysSwe.ToolTip = "Määräyksen ruotsinkielinen teksti.";
            this.memoEditSelitysSwe.UseOptimizedRendering = true;
            this.memoEditSelitysSwe.Validated += new System.EventHandler(this.memoEditSelitysSwe_Validated);
            // 
            // chkEditPikavalinta
            // 
            this.chkEditPikavalinta.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.chkEditPikavalinta.Location = new System.Drawing.Point(437, 25);
            this.chkEditPikavalinta.Name = "chkEditPikavalinta";
            this.chkEditPikavalinta.Properties.Caption = "Pikavalinta";
            this.chkEditPikavalinta.Properties.GlyphAlignment = DevExpress.Utils.HorzAlignment.Far;
            this.chkEditPikavalinta.Size = new System.Drawing.Size(78, 19);
            this.chkEditPikavalinta.TabIndex = 32;
            this.chkEditPikavalinta.ToolTip = "Lisää määräyksen pikavalinta-listaan.";
            this.chkEditPikavalinta.CheckedChanged += new System.EventHandler(this.chkEditPikavalinta_CheckedChanged);
            // 
            // txtEditKoodi
            // 
            this.txtEditKoodi.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.txtEditKoodi.EditValue = "";
            this.txtEditKoodi.Location = new System.Drawing.Point(104, 8);
            this.txtEditKoodi.Name = "txtEditKoodi";
            this.txtEditKoodi.Properties.ReadOnly = true;
            this.txtEditKoodi.Size = new System.Drawing.Size(128, 20);
            this.txtEditKoodi.TabIndex = 1;
            this.txtEditKoodi.ToolTip = "Määräyskoodi on peruskoodi + jokin tunniste (esim. 001-001).";
            // 
            // groupBoxSelitys
            // 
            this.groupBoxSelitys.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxSelitys.Controls.Add(this.picBoxSelitys);
            this.groupBoxSelitys.ForeColor = System.Drawing.Color.Black;
            this.groupBoxSelitys.Location = new System.Drawing.Point(383, 544);
            this.groupBoxSelitys.Name = "groupBoxSelitys";
            this.groupBoxSelitys.Size = new System.Drawing.Size(132, 95);
            this.groupBoxSelitys.TabIndex = 33;
            this.groupBoxSelitys.TabStop = false;
            this.groupBoxSelitys.Text = "Selitysosa";
            // 
            // picBoxSelitys
            // 
            this.picBoxSelitys.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.picBoxSelitys.Image = ((System.Drawing.Image)(resources.GetObject("picBoxSelitys.Image")));
            this.picBoxSelitys.Location = new System.Drawing.Point(8, 19);
            this.picBoxSelitys.Name = "picBoxSelitys";
            this.picBoxSelitys.Size = new System.Drawing.Size(120, 71);
            this.picBoxSelitys.TabIndex = 1;
            this.picBoxSelitys.TabStop = false;
            // 
            // chkEditKatkaisu
            // 
            this.chkEditKatkaisu.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.chkEditKatkaisu.Location = new System.Drawing.Point(371, 7);
            this.chkEditKatkaisu.Name = "chkEditKatkaisu";
            this.chkEditKatkaisu.Properties.Caption = "Selitystä ei saa katkaista";
            this.chkEditKatkaisu.Properties.GlyphAlignment = DevExpress.Utils.HorzAlignment.Far;
            this.chkEditKatkaisu.Size = new System.Drawing.Size(144, 19);
            this.chkEditKatkaisu.TabIndex = 35;
            this.chkEditKatkaisu.ToolTip = "Estää tekstin katkaisun selitysosassa.";
            // 
            // checkEditPassiivinen
            // 
            this.checkEditPassiivinen.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.checkEditPassiivinen.Location = new System.Drawing.Point(426, 42);
            this.checkEditPassiivinen.Name = "checkEditPassiivinen";
            this.checkEditPassiivinen.Properties.Caption = "Pois käytöstä";
            this.checkEditPassiivinen.Properties.GlyphAlignment = DevExpress.Utils.HorzAlignment.Far;
            this.checkEditPassiivinen.Size = new System.Drawing.Size(89, 19);
            this.checkEditPassiivinen.TabIndex = 36;
            this.checkEditPassiivinen.ToolTip = "Poistettu käytöstä jolloin ei näy kaavasovelluksessa";
            // 
            // splitPysty
            // 
            this.splitPysty.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.splitPysty.Location = new System.Drawing.Point(8, 32);
            this.splitPysty.Name = "splitPysty";
            // 
            // splitPysty.Panel1
            // 
            this.splitPysty.Panel1.Controls.Add(this.splitVaaka);
            this.splitPysty.Panel1.MinSize = 150;
            this.splitPysty.Panel1.Text = "splitContainerControl1_Panel1";
            // 
            // splitPysty.Panel2
            // 
            this.splitPysty.Panel2.Controls.Add(this.lblInfo);
            this.splitPysty.Panel2.Controls.Add(this.memoEditInfo);
            this.splitPysty.Panel2.Controls.Add(this.checkEditKaavakohtainen);
            this.splitPysty.Panel2.Controls.Add(this.lblClassification);
            this.splitPysty.Panel2.Controls.Add(this.comboBoxEditSubClass);
            this.splitPysty.Panel2.Controls.Add(this.comboBoxEditMainClass);
            this.splitPysty.Panel2.Controls.Add(this.checkEditPassiivinen);
            this.splitPysty.Panel2.Controls.Add(this.chkEditKatkaisu);
            this.splitPysty.Panel2.Controls.Add(this.groupBoxSelitys);
            this.splitPysty.Panel2.Controls.Add(this.txtEditKoodi);
            this.splitPysty.Panel2.Controls.Add(this.chkEditPikavalinta);
            this.splitPysty.Panel2.Controls.Add(this.memoEditSelitysSwe);
            this.splitPysty.Panel2.Controls.Add(this.memoEditSelitysFin);
            this.splitPysty.Panel2.Controls.Add(this.cmbEditMaaraystyypit);
            this.splitPysty.Panel2.Controls.Add(this.txtEditKorkeus);
            this.splitPysty.Panel2.Controls.Add(this.txtEditTaso);
            this.splitPysty.Panel2.Controls.Add(this.txtEditMuoto);
            this.splitPysty.Panel2.Controls.Add(this.groupBxTeksti);
            this.splitPysty.Panel2.Controls.Add(this.lblTyyppi);
            this.splitPysty.Panel2.Controls.Add(this.lblSelitysR);
            this.splitPysty.Panel2.Controls.Add(this.lblSelitysS);
            this.splitPysty.Panel2.Controls.Add(this.lblMaaraysKoodi);
            this.splitPysty.Panel2.Controls.Add(this.sBtHae);
            this.splitPysty.Panel2.Controls.Add(this.groupBoxKartta);
            this.splitPysty.Panel2.MinSize = 375;
            this.splitPysty.Panel2.Text = "splitPanel2";
            this.splitPysty.Size = new System.Drawing.Size(824, 650);
            this.splitPysty.SplitterPosition = 280;
            this.splitPysty.TabIndex = 1;
            this.splitPysty.Text = "splitContainerControl1";
            // 
            // splitVaaka
            // 
            this.splitVaaka.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.splitVaaka.Horizontal = false;
            this.splitVaaka.Location = new System.Drawing.Point(0, 0);
            this.splitVaaka.Name = "splitVaaka";
            // 
            // splitVaaka.Panel1
            // 
            this.splitVaaka.Panel1.Controls.Add(this.checkEditTreeClassified);
            this.splitVaaka.Panel1.Controls.Add(this.sBtClear);
            this.splitVaaka.Panel1.Controls.Add(this.txtEditHae);
            this.splitVaaka.Panel1.Text = "splitContainerControl2_Panel1";
            // 
            // splitVaaka.Panel2
            // 
            this.splitVaaka.Panel2.Controls.Add(this.tvRegulations);
            this.splitVaaka.Panel2.Text = "splitContainerControl2_Panel2";
            this.splitVaaka.Size = new System.Drawing.Size(272, 642);
            this.splitVaaka.SplitterPosition = 55;
            this.splitVaaka.TabIndex = 0;
            this.splitVaaka.Text = "splitContainerControl2";
            // 
            // checkEditTreeClassified
            // 
            this.checkEditTreeClassified.Location = new System.Drawing.Point(0, 35);
            this.checkEditTreeClassified.Name = "checkEditTreeClassified";
            this.checkEditTreeClassified.Properties.Caption = "Näytä luokiteltuna";
            this.checkEditTreeClassified.Size = new System.Drawing.Size(267, 19);
            this.checkEditTreeClassified.TabIndex = 19;
            this.checkEditTreeClassified.CheckedChanged += new System.EventHandler(this.checkEditTreeClassified_CheckedChanged);
            // 
            // sBtClear
            // 
            this.sBtClear.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.sBtClear.Location = new System.Drawing.Point(192, 8);
            this.sBtClear.Name = "sBtClear";
            this.sBtClear.Size = new System.Drawing.Size(75, 22);
            this.sBtClear.TabIndex = 18;
            this.sBtClear.Text = "Tyhjennä";
            this.sBtClear.Click += new System.EventHandler(this.sBtClear_Click);
            // 
            // txtEditHae
            // 
            this.txtEditHae.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtEditHae.EditValue = "Haku...";
            this.txtEditHae.EnterMoveNextControl = true;
            this.txtEditHae.Location = new System.Drawing.Point(0, 8);
            this.txtEditHae.Name = "txtEditHae";
            this.txtEditHae.Properties.ValidateOnEnterKey = true;
            this.txtEditHae.Size = new System.Drawing.Size(184, 20);
            this.txtEditHae.TabIndex = 0;
            this.txtEditHae.ToolTip = "Syötä hakuteksti";
            // 
            // tvRegulations
            // 
            this.tvRegulations.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tvRegulations.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tvRegulations.ContextMenu = this.contextMenuInTree;
            this.tvRegulations.Location = new System.Drawing.Point(0, 0);
            this.tvRegulations.Name = "tvRegulations";
            this.tvRegulations.Size = new System.Drawing.Size(272, 583);
            this.tvRegulations.TabIndex = 2;
            this.tvRegulations.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvRegulations_AfterSelect);
            this.tvRegulations.MouseDown += new System.Windows.Forms.MouseEventHandler(this.tvRegulations_MouseDown);
            // 
            // lblInfo
            // 
            this.lblInfo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblInfo.Location = new System.Drawing.Point(15, 349);
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Size = new System.Drawing.Size(197, 18);
            this.lblInfo.TabIndex = 42;
            this.lblInfo.Text = "Info:";
            this.lblInfo.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // memoEditInfo
            // 
            this.memoEditInfo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.memoEditInfo.Location = new System.Drawing.Point(15, 370);
            this.memoEditInfo.MinimumSize = new System.Drawing.Size(0, 20);
            this.memoEditInfo.Name = "memoEditInfo";
            this.memoEditInfo.Properties.ReadOnly = true;
            this.memoEditInfo.Size = new System.Drawing.Size(500, 54);
            this.memoEditInfo.TabIndex = 41;
            this.memoEditInfo.ToolTip = "Lisätietoja määräyksen käytöstä";
            this.memoEditInfo.UseOptimizedRendering = true;
            // 
            // checkEditKaavakohtainen
            // 
            this.checkEditKaavakohtainen.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.checkEditKaavakohtainen.Location = new System.Drawing.Point(413, 59);
            this.checkEditKaavakohtainen.Name = "checkEditKaavakohtainen";
            this.checkEditKaavakohtainen.Properties.Caption = "Kaavakohtainen";
            this.checkEditKaavakohtainen.Properties.GlyphAlignment = DevExpress.Utils.HorzAlignment.Far;
            this.checkEditKaavakohtainen.Size = new System.Drawing.Size(102, 19);
            this.checkEditKaavakohtainen.TabIndex = 40;
            this.checkEditKaavakohtainen.ToolTip = "Kaavakohtainen yleismääräys";
            // 
            // lblClassification
            // 
            this.lblClassification.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblClassification.Location = new System.Drawing.Point(16, 32);
            this.lblClassification.Name = "lblClassification";
            this.lblClassification.Size = new System.Drawing.Size(78, 14);
            this.lblClassification.TabIndex = 39;
            this.lblClassification.Text = "Luokittelu:";
            this.lblClassification.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // comboBoxEditSubClass
            // 
            this.comboBoxEditSubClass.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxEditSubClass.Location = new System.Drawing.Point(104, 52);
            this.comboBoxEditSubClass.Name = "comboBoxEditSubClass";
            this.comboBoxEditSubClass.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.comboBoxEditSubClass.Properties.DropDownRows = 12;
            this.comboBoxEditSubClass.Size = new System.Drawing.Size(257, 20);
            this.comboBoxEditSubClass.TabIndex = 38;
            this.comboBoxEditSubClass.ToolTip = "Määräyksen alalaji";
            // 
            // comboBoxEditMainClass
            // 
            this.comboBoxEditMainClass.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxEditMainClass.Location = new System.Drawing.Point(104, 30);
            this.comboBoxEditMainClass.Name = "comboBoxEditMainClass";
            this.comboBoxEditMainClass.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.comboBoxEditMainClass.Properties.DropDownRows = 12;
            this.comboBoxEditMainClass.Size = new System.Drawing.Size(257, 20);
            this.comboBoxEditMainClass.TabIndex = 37;
            this.comboBoxEditMainClass.ToolTip = "Määräyksen laji";
            this.comboBoxEditMainClass.SelectedIndexChanged += new System.EventHandler(this.comboBoxEditMainClass_SelectedIndexChanged);
            // 
            // selitysosanPiirtoKuvausViivaDs2
            // 
            this.selitysosanPiirtoKuvausViivaDs2.DataSetName = "SelitysosanPiirtoKuvausViivaDs";
            this.selitysosanPiirtoKuvausViivaDs2.Locale = new System.Globalization.CultureInfo("en-US");
            this.selitysosanPiirtoKuvausViivaDs2.SchemaSerializationMode = System.Data.SchemaSerializationMode.IncludeSchema;
            // 
            // selitysosanPiirtoKuvausMuutDs1
            // 
            this.selitysosanPiirtoKuvausMuutDs1.DataSetName = "SelitysosanPiirtoKuvausMuutDs";
            this.selitysosanPiirtoKuvausMuutDs1.Locale = new System.Globalization.CultureInfo("en-US");
            this.selitysosanPiirtoKuvausMuutDs1.SchemaSerializationMode = System.Data.SchemaSerializationMode.IncludeSchema;
            // 
            // kartanPiirtoKuvausMuutDs1
            // 
            this.kartanPiirtoKuvausMuutDs1.DataSetName = "KartanPiirtoKuvausMuutDs";
            this.kartanPiirtoKuvausMuutDs1.Locale = new System.Globalization.CultureInfo("en-US");
            this.kartanPiirtoKuvausMuutDs1.SchemaSerializationMode = System.Data.SchemaSerializationMode.IncludeSchema;
            // 
            // kartanPiirtoKuvausViivaDs1
            // 
            this.kartanPiirtoKuvausViivaDs1.DataSetName = "KartanPiirtoKuvausViivaDs";
            this.kartanPiirtoKuvausViivaDs1.Locale = new System.Globalization.CultureInfo("en-US");
            this.kartanPiirtoKuvausViivaDs1.SchemaSerializationMode = System.Data.SchemaSerializationMode.IncludeSchema;
            // 
            // kartanPiirtoKuvausViivaDs4
            // 
            this.kartanPiirtoKuvausViivaDs4.DataSetName = "KartanPiirtoKuvausViivaDs";
            this.kartanPiirtoKuvausViivaDs4.Locale = new System.Globalization.CultureInfo("en-US");
            this.kartanPiirtoKuvausViivaDs4.SchemaSerializationMode = System.Data.SchemaSerializationMode.IncludeSchema;
            // 
            // mainForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(842, 696);
            this.Controls.Add(this.lblHelper);
            this.Controls.Add(this.splitPysty);
            this.Controls.Add(this.toolBarDatabase);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Menu = this.mainMenu1;
            this.MinimumSize = new System.Drawing.Size(850, 735);
            this.Name = "mainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Beldalio kaavamääräystietokanta";
            this.Load += new System.EventHandler(this.mainForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dataTableKartanPiirtoKuvaus)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataSetRegulations)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataTableRegulations)).EndInit();
            this.groupBoxKartta.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.picBoxKartta)).EndInit();
            this.groupBxTeksti.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.cmbEditLisakoodi.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmbEditPiirtokuvaus.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtEditMuoto.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtEditTaso.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtEditKorkeus.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmbEditMaaraystyypit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.memoEditSelitysFin.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.memoEditSelitysSwe.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkEditPikavalinta.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtEditKoodi.Properties)).EndInit();
            this.groupBoxSelitys.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.picBoxSelitys)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkEditKatkaisu.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEditPassiivinen.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitPysty)).EndInit();
            this.splitPysty.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitVaaka)).EndInit();
            this.splitVaaka.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.checkEditTreeClassified.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtEditHae.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.memoEditInfo.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEditKaavakohtainen.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxEditSubClass.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxEditMainClass.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.selitysosanPiirtoKuvausViivaDs2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.selitysosanPiirtoKuvausMuutDs1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.kartanPiirtoKuvausMuutDs1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.kartanPiirtoKuvausViivaDs1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.kartanPiirtoKuvausViivaDs4)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion




        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // CheckXml returns the name of the first of the four XML files that fails to load, or
            // "" when all load. A non-empty result stops start-up before any form exists, and the
            // name goes into the message.
            if (CheckXml() != "")
            {
                MessageBox.Show("Xml-tiedosto \"" + CheckXml().ToString() + "\" puuttuu, eikä ohjelmaa voida käynnistää.");
                // No message loop is running yet, so it is the return below that actually ends
                // Main.
                Application.Exit();
                return;
            }

            // Visual styles have to be enabled before any control is created, so this comes before
            // the mainForm constructor runs.
            Application.EnableVisualStyles();
            Application.DoEvents();
            // Blocks until the form closes. The Load handler opens the database, and a failed
            // logon closes the form, which ends Run.
            Application.Run(new mainForm());
        }


        /// <summary>
        /// Returns true when koodi is in the fixed list of protected codes, which means the
        /// regulation may NOT be changed or deleted. In that case it also fills
        /// vakiomaaraysmessage, which the caller shows. The match is exact and case-sensitive, so a
        /// code that still ends in "$n" never matches; the delete handler strips that suffix first.
        /// The list has gaps (for example A_082 to A_086, A_089 and A_112 are absent), so those
        /// codes pass as editable.
        /// </summary>
        private bool CheckIfEditAllowed(string koodi)
        {
            //These codes may not be modified, but userselected material can be saved
            string[] koodiarr = ("A_001,A_002,A_003,A_004,A_005,A_006,A_007,A_008,A_009,A_010,A_011,A_012," +
                "A_013,A_014,A_015,A_016,A_017,A_018,A_019,A_020,A_021,A_022,A_023,A_024,A_025,A_026,A_027,A_028,A_029," +
                "A_030,A_031,A_032,A_033,A_034,A_035,A_036,A_037,A_038,A_039,A_040,A_041,A_042,A_043,A_044,A_045,A_046,A_047,A_048," +
                "A_049,A_050,A_051,A_052,A_053,A_054,A_055,A_056,A_057,A_058,A_059,A_060,A_061,A_062,A_063,A_064,A_065,A_066,A_067," +
                "A_068,A_069,A_070,A_071,A_072,A_073,A_074,A_075,A_076,A_077,A_078,A_079,A_080,A_081,A_087,A_088,A_090,A_091,A_092,A_093,A_094,A_095,A_096,A_097,A_098," +
                "A_099,A_100,A_101,A_102,A_103,A_104,A_105,A_106,A_107,A_108,A_109,A_110,A_111,A_113,A_114,A_115,A_116,A_117,A_118,A_119,A_120,A_121,A_122,A_123,A_124,A_125,A_126,A_127,A_128,A_129," +
                "A_130,A_131,A_132,A_133,A_134,A_135,A_136,A_137,A_138,A_139,A_140,A_141,A_142,A_143,A_144,A_145,A_146,A_147,A_148,A_149,A_150,A_151,A_152,A_153,A_154,A_155,A_156,A_157,A_158,A_159,A_160,A_161,A_162,A_163,A_164,A_165,A_166," +
                "A_167,A_168,A_169,A_170,A_171,A_172,A_173,A_174,A_175,A_176,A_177,A_178,A_179,A_180,A_181,A_182,A_183,A_184,A_185,A_186,A_187,A_188,A_189").Split(new Char[] { ',' });
            // The list is split again on every call and scanned in order until the first equal
            // entry.
            foreach (string id in koodiarr)
                if (id == koodi)
                {
                    vakiomaaraysmessage = "Tätä määräystä ei voi muuttaa/poistaa. Voit tallentaa uuden määräyksen tämän pohjalta.";
                    return true;
                }
            return false;
        }


        /// <summary>
        /// Tries the four files in a fixed order and stops at the first one that fails. The catch
        /// takes every exception, so a missing file and unreadable XML both give the file name
        /// back.
        /// </summary>
        private static string CheckXml()
        {
            var xmldocf2 = new XmlDataDocument();
            try
            {
                xmldocf2.Load(Path.Combine(Application.StartupPath, "SelitysosanPiirtoKuvausMuut.xml"));
            }
            catch
            {
                return "SelitysosanPiirtoKuvausMuut.xml";
            }

            var xmldocf1 = new XmlDataDocument();
            try
            {
                xmldocf1.Load(Path.Combine(Application.StartupPath, "KartanPiirtoKuvausMuut.xml"));
            }
            catch
            {
                return "KartanPiirtoKuvausMuut.xml";
            }


            var xmldoc2 = new XmlDataDocument();
            try
            {
                xmldoc2.Load(Path.Combine(Application.StartupPath, "SelitysosanPiirtoKuvausViiva.xml"));
            }
            catch
            {
                return "SelitysosanPiirtoKuvausViiva.xml";
            }

            var xmldoc1 = new XmlDataDocument();
            try
            {
                xmldoc1.Load(Path.Combine(Application.StartupPath, "KartanPiirtoKuvausViiva.xml"));
            }
            catch
            {
                return "KartanPiirtoKuvausViiva.xml";
            }
            // An empty string means all four files loaded; Main compares against "" to decide
            // whether to start.
            return "";
        }

        /// <summary>
        /// Rebuilds the type list from the four Regulation.Maaraystyyppi names in a fixed order.
        /// ChangeCmbEditMaaraystyypit removes items from this list, so the editing helpers call
        /// this first to restore all four. Every type comparison in the form compares
        /// SelectedItem.ToString() with these enum names.
        /// </summary>
        private void InitializeCmb()
        {
            cmbEditMaaraystyypit.Properties.Items.Clear();
            cmbEditMaaraystyypit.Properties.Items.Insert(0, Regulation.Maaraystyyppi.Aluekäyttötarkoitus.ToString());
            cmbEditMaaraystyypit.Properties.Items.Insert(1, Regulation.Maaraystyyppi.Symbolimääräys.ToString());
            cmbEditMaaraystyypit.Properties.Items.Insert(2, Regulation.Maaraystyyppi.Tekstimääräys.ToString());
            cmbEditMaaraystyypit.Properties.Items.Insert(3, Regulation.Maaraystyyppi.Viivamääräys.ToString());
        }

        /// <summary>
        /// Fills the main-class combo with each distinct main-class description found among the
        /// mainclassDescsBySubclassId values, in the order they are first met. It then selects the
        /// description stored under sub-class key "0" and fills the sub-class combo for it. If
        /// either dictionary is null, both combos are left empty. The "0" key must exist, otherwise
        /// the dictionary indexer throws.
        /// </summary>
        private void InitializeCmbMainAndSubClass()
        {
            comboBoxEditMainClass.EditValue = null;
            comboBoxEditMainClass.Properties.Items.Clear();
            if (comtools.mainclassDescsBySubclassId == null || comtools.subclassIdsByDesc == null)
                return;
            foreach (string description in comtools.mainclassDescsBySubclassId.Values)
                if (!comboBoxEditMainClass.Properties.Items.Contains(description))
                    comboBoxEditMainClass.Properties.Items.Add(description);
            string first = comtools.mainclassDescsBySubclassId["0"];
            comboBoxEditMainClass.SelectedItem = first;
            InitializeCmbSubClass(first);
        }

        /// <summary>
        /// Lists every sub-class whose main-class description equals mainClassText. The sub-class
        /// text is looked up in subclassDescsById under the same key, and the first entry is then
        /// selected. A null or empty main class leaves the sub-class combo empty. The main-class
        /// SelectedIndexChanged handler calls this, so choosing a main class always refills this
        /// list.
        /// </summary>
        private void InitializeCmbSubClass(string mainClassText)
        {
            comboBoxEditSubClass.EditValue = null;
            comboBoxEditSubClass.Properties.Items.Clear();
            if (comtools.mainclassDescsBySubclassId == null)
                return;
            if (mainClassText == null || mainClassText == "")
                return;
            foreach (KeyValuePair<string, string> pair in comtools.mainclassDescsBySubclassId)
                if (pair.Value.ToString() == mainClassText)
                    comboBoxEditSubClass.Properties.Items.Add(comtools.subclassDescsById[pair.Key]);
            comboBoxEditSubClass.SelectedIndex = 0;
        }

        /// <summary>
        /// Resets the selitysosa drawing combo and its preview, then reloads
        /// SelitysosanPiirtoKuvausMuut.xml. The file is read as three parallel node lists
        /// (PiirtoKoodi, PiirtoKuvaus, PiirtoKuva) that are paired by position i, so the file must
        /// give each record all three elements in the same order.
        /// </summary>
        private void InitializeCmbPiirtoMuut()
        {
            cmbEditPiirtokuvaus.SelectedIndex = -1;
            cmbEditPiirtokuvaus.Properties.Items.Clear();
            if (File.Exists(Path.Combine(Application.StartupPath, "images/blank.gif")))
                picBoxSelitys.Image = Image.FromFile(Path.Combine(Application.StartupPath, "images/blank.gif"));
            var xmldocf2 = new XmlDataDocument();
            xmldocf2.Load(Path.Combine(Application.StartupPath, "SelitysosanPiirtoKuvausMuut.xml"));

            XmlNodeList elemListKoodiI =
                xmldocf2.SelectNodes("//SelitysosanPiirtoKuvausMuutDs/SelitysosanPiirtoKuvausMuut/" + "PiirtoKoodi");
            XmlNodeList elemListKuvausI =
                xmldocf2.SelectNodes("//SelitysosanPiirtoKuvausMuutDs/SelitysosanPiirtoKuvausMuut/" +
                                     "PiirtoKuvaus");
            XmlNodeList elemListKuvaI = xmldocf2.SelectNodes("//SelitysosanPiirtoKuvausMuutDs/SelitysosanPiirtoKuvausMuut/" + "PiirtoKuva");
            for (int i = 0; i < elemListKoodiI.Count; i++)
            {
                SelitysosanPiirtoKuvausMuutDs.SelitysosanPiirtoKuvausMuutRow row =
                    selitysosanPiirtoKuvausMuutDs1.SelitysosanPiirtoKuvausMuut.NewSelitysosanPiirtoKuvausMuutRow();
                // int.Parse throws FormatException if a PiirtoKoodi is not an integer, and nothing
                // in this method catches it.
                row.PiirtoKoodi = int.Parse(elemListKoodiI[i].InnerXml);
                row.PiirtoKuvaus = elemListKuvausI[i].InnerXml;
                row.PiirtoKuva = elemListKuvaI[i].InnerXml;
                // Rows are added to the typed table without clearing it first, so every later call
                // appends another full set after the first. The preview handler reads the row at
                // the combo's SelectedIndex, which lands in the first set.
                selitysosanPiirtoKuvausMuutDs1.SelitysosanPiirtoKuvausMuut.AddSelitysosanPiirtoKuvausMuutRow(row);
                // Each description goes in at the index given by its own code, so the combo index
                // equals the code only when the codes run 0, 1, 2… in file order. A code larger
                // than the current item count makes Insert throw.
                cmbEditPiirtokuvaus.Properties.Items.Insert(row.PiirtoKoodi, row.PiirtoKuvaus);
            }
        }

        /// <summary>
        /// Same pattern as InitializeCmbPiirtoMuut for the map drawing list: it reads
        /// KartanPiirtoKuvausMuut.xml into kartanPiirtoKuvausMuutDs1 and cmbEditLisakoodi, and
        /// resets picBoxKartta.
        /// </summary>
        private void InitializeCmbLisakoodiMuut()
        {
            cmbEditLisakoodi.SelectedIndex = -1;
            cmbEditLisakoodi.Properties.Items.Clear();
            if (File.Exists(Path.Combine(Application.StartupPath, "images/blank.gif")))
                picBoxKartta.Image = Image.FromFile(Path.Combine(Application.StartupPath, "images/blank.gif"));
            var xmldocf1 = new XmlDataDocument();
            xmldocf1.Load(Path.Combine(Application.StartupPath, "KartanPiirtoKuvausMuut.xml"));

            XmlNodeList elemListKoodiI =
                xmldocf1.SelectNodes("//KartanPiirtoKuvausMuutDs/KartanPiirtoKuvausMuut/PiirtoKoodi");
            XmlNodeList elemListKuvausI =
                xmldocf1.SelectNodes("//KartanPiirtoKuvausMuutDs/KartanPiirtoKuvausMuut/PiirtoKuvaus");
            XmlNodeList elemListKuvaI =
                xmldocf1.SelectNodes("//KartanPiirtoKuvausMuutDs/KartanPiirtoKuvausMuut/PiirtoKuva");
            for (int i = 0; i < elemListKoodiI.Count; i++)
            {
                KartanPiirtoKuvausMuutDs.KartanPiirtoKuvausMuutRow row =
                    kartanPiirtoKuvausMuutDs1.KartanPiirtoKuvausMuut.NewKartanPiirtoKuvausMuutRow();
                row.PiirtoKoodi = int.Parse(elemListKoodiI[i].InnerXml);
                row.PiirtoKuvaus = elemListKuvausI[i].InnerXml;
                row.PiirtoKuva = elemListKuvaI[i].InnerXml;
                kartanPiirtoKuvausMuutDs1.KartanPiirtoKuvausMuut.AddKartanPiirtoKuvausMuutRow(row);
                cmbEditLisakoodi.Properties.Items.Insert(row.PiirtoKoodi, row.PiirtoKuvaus);
            }
        }

        /// <summary>
        /// Line-type version of the selitysosa list: it reads SelitysosanPiirtoKuvausViiva.xml into
        /// selitysosanPiirtoKuvausViivaDs2. The preview handler reads that same dataset when the
        /// type is Viivamääräys.
        /// </summary>
        private void InitializeCmbPiirtoViiva()
        {
            cmbEditPiirtokuvaus.SelectedIndex = -1;
            cmbEditPiirtokuvaus.Properties.Items.Clear();
            if (File.Exists(Path.Combine(Application.StartupPath, "images/blank.gif")))
                picBoxSelitys.Image = Image.FromFile(Path.Combine(Application.StartupPath, "images/blank.gif"));
            var xmldoc2 = new XmlDataDocument();
            xmldoc2.Load(Path.Combine(Application.StartupPath, "SelitysosanPiirtoKuvausViiva.xml"));

            XmlNodeList elemListKoodi = xmldoc2.SelectNodes("//SelitysosanPiirtoKuvausViivaDs/SelitysosanPiirtoKuvausViiva/" + "PiirtoKoodi");
            XmlNodeList elemListKuvaus = xmldoc2.SelectNodes("//SelitysosanPiirtoKuvausViivaDs/SelitysosanPiirtoKuvausViiva/" + "PiirtoKuvaus");
            XmlNodeList elemListKuva = xmldoc2.SelectNodes("//SelitysosanPiirtoKuvausViivaDs/SelitysosanPiirtoKuvausViiva/" + "PiirtoKuva");
            for (int i = 0; i < elemListKoodi.Count; i++)
            {
                SelitysosanPiirtoKuvausViivaDs.SelitysosanPiirtoKuvausViivaRow row = selitysosanPiirtoKuvausViivaDs2.SelitysosanPiirtoKuvausViiva.NewSelitysosanPiirtoKuvausViivaRow();
                row.PiirtoKoodi = int.Parse(elemListKoodi[i].InnerXml);
                row.PiirtoKuvaus = elemListKuvaus[i].InnerXml;
                row.PiirtoKuva = elemListKuva[i].InnerXml;
                selitysosanPiirtoKuvausViivaDs2.SelitysosanPiirtoKuvausViiva.AddSelitysosanPiirtoKuvausViivaRow(row);
                cmbEditPiirtokuvaus.Properties.Items.Insert(row.PiirtoKoodi, row.PiirtoKuvaus);
            }
        }

        /// <summary>
        /// Line-type version of the map list: it reads KartanPiirtoKuvausViiva.xml into
        /// kartanPiirtoKuvausViivaDs4, which cmbEditLisakoodi_SelectedIndexChanged also reads for
        /// line regulations.
        /// </summary>
        private void InitializeCmbLisakoodiViiva()
        {
            cmbEditLisakoodi.SelectedIndex = -1;
            cmbEditLisakoodi.Properties.Items.Clear();
            if (File.Exists(Path.Combine(Application.StartupPath, "images/blank.gif")))
                picBoxKartta.Image = Image.FromFile(Path.Combine(Application.StartupPath, "images/blank.gif"));
            var xmldoc1 = new XmlDataDocument();
            xmldoc1.Load(Path.Combine(Application.StartupPath, "KartanPiirtoKuvausViiva.xml"));

            XmlNodeList elemListKoodi = xmldoc1.SelectNodes("//KartanPiirtoKuvausViivaDs/KartanPiirtoKuvausViiva/" + "PiirtoKoodi");
            XmlNodeList elemListKuvaus = xmldoc1.SelectNodes("//KartanPiirtoKuvausViivaDs/KartanPiirtoKuvausViiva/" + "PiirtoKuvaus");
            XmlNodeList elemListKuva = xmldoc1.SelectNodes("//KartanPiirtoKuvausViivaDs/KartanPiirtoKuvausViiva/" + "PiirtoKuva");
            for (int i = 0; i < elemListKoodi.Count; i++)
            {
                KartanPiirtoKuvausViivaDs.KartanPiirtoKuvausViivaRow row = kartanPiirtoKuvausViivaDs4.KartanPiirtoKuvausViiva.NewKartanPiirtoKuvausViivaRow();
                row.PiirtoKoodi = int.Parse(elemListKoodi[i].InnerXml);
                row.PiirtoKuvaus = elemListKuvaus[i].InnerXml;
                row.PiirtoKuva = elemListKuva[i].InnerXml;
                kartanPiirtoKuvausViivaDs4.KartanPiirtoKuvausViiva.AddKartanPiirtoKuvausViivaRow(row);
                cmbEditLisakoodi.Properties.Items.Insert(row.PiirtoKoodi, row.PiirtoKuvaus);
            }
        }

        /// <summary>
        /// Applies the editing or the fully read-only state according to the static designMode, and
        /// returns designMode. MakeReadOnly disables the whole detail panel even when a regulation
        /// is selected, so callers that want it visible re-apply MakeEnabledReadOnly afterwards.
        /// </summary>
        private bool CheckDesignmode()
        {
            if (designMode)
            {
                MakeEditable();
                return true;
            }

            MakeReadOnly();
            return false;
        }

        private bool CheckSelected()
        {
            // A node counts as a regulation only when its Tag is set and is not a string; group
            // headers and classification nodes carry string tags.
            if (tvRegulations.SelectedNode != null &&
                tvRegulations.SelectedNode.Tag != null && tvRegulations.SelectedNode.Tag.GetType() != typeof (string))
            {
                // CheckDesignmode runs first, and the branch below then re-applies the state. In
                // edit mode MakeEditable therefore runs twice. Outside edit mode
                // MakeEnabledReadOnly replaces MakeReadOnly, so the fields stay readable but
                // cannot be changed.
                CheckDesignmode();
                if (designMode)
                    MakeEditable();
                else
                    MakeEnabledReadOnly();
                return true;
            }

            // With no regulation selected, the panel is locked and the tree and search are enabled
            // again.
            MakeReadOnly();
            return false;
        }

        /// <summary>
        /// Greys out the labels and the text editors. The other combos and the check boxes are
        /// disabled by CmbEnabledFalse and MakeReadOnly instead.
        /// </summary>
        private void EnableFalse()
        {
            lblMaaraysKoodi.Enabled = false;
            lblClassification.Enabled = false;
            lblSelitysS.Enabled = false;
            lblSelitysR.Enabled = false;
            lblTyyppi.Enabled = false;
            lblTaso.Enabled = false;
            lblKorkeus.Enabled = false;
            lblPiirto.Enabled = false;
            lblLisakoodi.Enabled = false;
            lblMuoto.Enabled = false;
            memoEditSelitysFin.Enabled = false;
            memoEditSelitysSwe.Enabled = false;
            memoEditInfo.Enabled = false;
            txtEditMuoto.Enabled = false;
            txtEditKorkeus.Enabled = false;
            txtEditTaso.Enabled = false;
            txtEditKoodi.Enabled = false;
            cmbEditLisakoodi.Enabled = false;
        }

        /// <summary>
        /// Enables the same set again. Callers then disable the type-specific controls (taso,
        /// lisakoodi, piirto) that the chosen type does not use.
        /// </summary>
        private void EnableTrue()
        {
            lblMaaraysKoodi.Enabled = true;
            lblClassification.Enabled = true;
            lblSelitysS.Enabled = true;
            lblSelitysR.Enabled = true;
            lblTyyppi.Enabled = true;
            lblMuoto.Enabled = true;
            lblPiirto.Enabled = true;
            lblTaso.Enabled = true;
            lblKorkeus.Enabled = true;
            lblLisakoodi.Enabled = true;
            txtEditKoodi.Enabled = true;
            memoEditSelitysFin.Enabled = true;
            memoEditSelitysSwe.Enabled = true;
            memoEditInfo.Enabled = true;
            txtEditMuoto.Enabled = true;
            txtEditTaso.Enabled = true;
            txtEditKorkeus.Enabled = true;
            cmbEditLisakoodi.Enabled = true;
        }

        /// <summary>
        /// Locks all text editors and combos. The check boxes are not in this set; they are locked
        /// by being disabled.
        /// </summary>
        private void ReadOnlyTrue()
        {
            memoEditSelitysFin.Properties.ReadOnly = true;
            memoEditSelitysSwe.Properties.ReadOnly = true;
            memoEditInfo.Properties.ReadOnly = true;
            cmbEditMaaraystyypit.Properties.ReadOnly = true;
            comboBoxEditMainClass.Properties.ReadOnly = true;
            comboBoxEditSubClass.Properties.ReadOnly = true;
            cmbEditPiirtokuvaus.Properties.ReadOnly = true;
            txtEditKorkeus.Properties.ReadOnly = true;
            cmbEditLisakoodi.Properties.ReadOnly = true;
            txtEditMuoto.Properties.ReadOnly = true;
            txtEditTaso.Properties.ReadOnly = true;
            txtEditKoodi.Properties.ReadOnly = true;
        }

        /// <summary>
        /// Unlocks the text fields and the three check boxes. The combos' ReadOnly setting is left
        /// as it is.
        /// </summary>
        private void ReadOnlyFalse()
        {
            memoEditSelitysFin.Properties.ReadOnly = false;
            memoEditSelitysSwe.Properties.ReadOnly = false;
            memoEditInfo.Properties.ReadOnly = false;
            txtEditKorkeus.Properties.ReadOnly = false;
            cmbEditLisakoodi.Properties.ReadOnly = false;
            txtEditMuoto.Properties.ReadOnly = false;
            txtEditTaso.Properties.ReadOnly = false;
            chkEditPikavalinta.Properties.ReadOnly = false;
            chkEditKatkaisu.Properties.ReadOnly = false;
            checkEditPassiivinen.Properties.ReadOnly = false;
        }

        private void SearchTrue()
        {
            txtEditHae.Enabled = true;
            txtEditHae.Properties.ReadOnly = false;
            sBtClear.Enabled = true;
        }

        /// <summary>
        /// The search text is emptied as the search is disabled for editing; emptying the text does
        /// not start a search, because searching only happens on validation.
        /// </summary>
        private void SearchFalse()
        {
            txtEditHae.Text = "";
            txtEditHae.Enabled = false;
            sBtHae.Enabled = false;
            sBtClear.Enabled = false;
        }

        /// <summary>
        /// selreg must be set. Copying Pika into Checked raises chkEditPikavalinta_CheckedChanged,
        /// which adds or removes the matching Pikavalinnat node.
        /// </summary>
        private void PikaValintaTrue()
        {
            chkEditPikavalinta.Enabled = true;
            chkEditPikavalinta.Checked = selreg.Pika;
        }

        private void KatkaisuEstoTrue()
        {
            chkEditKatkaisu.Enabled = true;
            chkEditKatkaisu.Checked = selreg.Katkaisu;
        }

        private void KaavakohtainenTrue()
        {
            checkEditKaavakohtainen.Enabled = true;
            checkEditKaavakohtainen.Checked = selreg.Kaavakohtainen;
        }

        private void PassiivinenTrue()
        {
            checkEditPassiivinen.Enabled = true;
            checkEditPassiivinen.Checked = selreg.Passiivinen;
        }

        /// <summary>
        /// While editing, only discard and save are enabled. Both toggles are disabled, so the mode
        /// cannot change in the middle of an edit.
        /// </summary>
        private void StoppingEditToolBarButtonsTrue()
        {
            toolBarButtonDiscardChanges.Enabled = true;
            toolBarButtonSaveToDataBase.Enabled = true;
            toolBarButtonNewRegToggle.Enabled = false;
            toolBarButtonModifyToggle.Enabled = false;
        }

        /// <summary>
        /// Only discard and save are disabled here; ShowSelected is what enables the two toggles
        /// again.
        /// </summary>
        private void StoppingEditToolBarButtonsFalse()
        {
            toolBarButtonDiscardChanges.Enabled = false;
            toolBarButtonSaveToDataBase.Enabled = false;
        }

        /// <summary>
        /// cmbEditLisakoodi is left out on purpose, because whether it is enabled depends on the
        /// regulation type and is set by the type-specific code.
        /// </summary>
        private void CmbEnabledTrue()
        {
            cmbEditMaaraystyypit.Enabled = true;
            comboBoxEditMainClass.Enabled = true;
            comboBoxEditSubClass.Enabled = true;            
            cmbEditPiirtokuvaus.Enabled = true;
        }

        private void CmbEnabledFalse()
        {
            cmbEditMaaraystyypit.Enabled = false;
            comboBoxEditMainClass.Enabled = false;
            comboBoxEditSubClass.Enabled = false;
            cmbEditPiirtokuvaus.Enabled = false;  
        }

        /// <summary>
        /// During an edit only discard and save are available. Connecting, closing the database,
        /// refreshing, clearing the search and the tools menu are all disabled, so the list and the
        /// connection cannot change under the edit.
        /// </summary>
        private void MenuDesignmodeEditable()
        {
            menuItemEditDiscardChanges.Enabled = true;
            menuItemEditSaveChanges.Enabled = true;
            menuItemEditUpdateRegulation.Enabled = false;
            menuItemAddAddRegulation.Enabled = false;
            menuItemDeleteRemoveRegulation.Enabled = false;
            menuItemFileConnect.Enabled = false;
            menuItemFileCloseDb.Enabled = false;
            menuItemFileUpdateRegTree.Enabled = false;
            menuItemShowClearSearch.Enabled = false;
            menuItemTools.Enabled = false;
        }

        /// <summary>
        /// State with no regulation selected. Connect is not touched here; only
        /// menuItemFileCloseDb_Click enables it again.
        /// </summary>
        private void MenuDesignmodeReadonly()
        {
            menuItemEditDiscardChanges.Enabled = false;
            menuItemEditSaveChanges.Enabled = false;
            menuItemEditUpdateRegulation.Enabled = false;
            menuItemAddAddRegulation.Enabled = false;
            menuItemDeleteRemoveRegulation.Enabled = false;
            menuItemFileCloseDb.Enabled = true;
            menuItemFileUpdateRegTree.Enabled = true;
            menuItemShowClearSearch.Enabled = true;
            menuItemTools.Enabled = true;
        }

        /// <summary>
        /// State with a regulation shown read-only: update, add and delete become available.
        /// </summary>
        private void MenuDesignmodeReadonlySelected()
        {
            menuItemEditDiscardChanges.Enabled = false;
            menuItemEditSaveChanges.Enabled = false;
            menuItemEditUpdateRegulation.Enabled = true;
            menuItemAddAddRegulation.Enabled = true;
            menuItemDeleteRemoveRegulation.Enabled = true;
            menuItemFileCloseDb.Enabled = true;
            menuItemFileUpdateRegTree.Enabled = true;
            menuItemShowClearSearch.Enabled = true;
            menuItemTools.Enabled = true;
        }

        /// <summary>
        /// Unlocks fields according to the type. Aluekäyttötarkoitus: korkeus and muoto are
        /// editable, while taso, lisakoodi and piirtokuvaus stay locked. Symbolimääräys: taso,
        /// piirtokuvaus, muoto and korkeus are editable, lisakoodi is locked. Tekstimääräys and
        /// Viivamääräys: all four of taso, lisakoodi, muoto and piirtokuvaus are editable.
        /// cmbEditMaaraystyypit must have a selected item, because ToString() is called on it.
        /// </summary>
        private void ColorsAndEditableForEditing()
        {
            // Editing style when designmode is true
            if (cmbEditMaaraystyypit.SelectedItem.ToString() != Regulation.Maaraystyyppi.Symbolimääräys.ToString() &&
               cmbEditMaaraystyypit.SelectedItem.ToString() != "" && cmbEditMaaraystyypit.SelectedItem != null)
            {
                if (cmbEditMaaraystyypit.SelectedItem.ToString() == Regulation.Maaraystyyppi.Aluekäyttötarkoitus.ToString())
                {
                    // An area regulation without a text height gets "5.0"; a value already present
                    // is kept.
                    if (txtEditKorkeus.Text == "")
                        txtEditKorkeus.Text = "5.0";
                    txtEditMuoto.Properties.MaxLength = 20;
                }
            }

            memoEditSelitysFin.Properties.ReadOnly = false;
            memoEditSelitysSwe.Properties.ReadOnly = false;
            memoEditInfo.Properties.ReadOnly = false;
            cmbEditMaaraystyypit.Properties.ReadOnly = false;
            comboBoxEditMainClass.Properties.ReadOnly = false;
            comboBoxEditSubClass.Properties.ReadOnly = false;

            if (cmbEditMaaraystyypit.SelectedItem.ToString() != Regulation.Maaraystyyppi.Aluekäyttötarkoitus.ToString())
            {
                if (cmbEditMaaraystyypit.SelectedItem.ToString() != Regulation.Maaraystyyppi.Symbolimääräys.ToString() &&
                   cmbEditMaaraystyypit.SelectedItem.ToString() != "" && cmbEditMaaraystyypit.SelectedItem != null)
                {
                    cmbEditLisakoodi.Properties.ReadOnly = false;
                    txtEditMuoto.Properties.ReadOnly = false;
                }
                else
                {
                    cmbEditLisakoodi.Properties.ReadOnly = true;
                    txtEditMuoto.Properties.ReadOnly = false;
                }
                txtEditTaso.Properties.ReadOnly = false;
                cmbEditPiirtokuvaus.Properties.ReadOnly = false;

            }
            else
            {
                cmbEditLisakoodi.Properties.ReadOnly = true;
                txtEditTaso.Properties.ReadOnly = true;
                cmbEditPiirtokuvaus.Properties.ReadOnly = true;
                txtEditMuoto.Properties.ReadOnly = false;
            }
            txtEditKorkeus.Properties.ReadOnly = false;
            // The code can never be typed here; it comes from the GenerateNewCode wizard or from
            // the loaded record.
            txtEditKoodi.Properties.ReadOnly = true;

            chkEditPikavalinta.Properties.ReadOnly = false;
            chkEditKatkaisu.Properties.ReadOnly = false;
            // The check boxes are unlocked for editing, but whether they can be clicked still
            // depends on the Enabled values set by the PikaValintaTrue-style helpers.
            checkEditKaavakohtainen.Properties.ReadOnly = false;
        }

        /// <summary>
        /// Narrows the type list so a regulation cannot move between the area family and the other
        /// family. Any type other than Aluekäyttötarkoitus removes Aluekäyttötarkoitus and leaves
        /// the other three. Aluekäyttötarkoitus removes the other three and leaves only itself.
        /// InitializeCmb has to run first so that the full list is there to narrow.
        /// </summary>
        private void ChangeCmbEditMaaraystyypit()
        {
            if (cmbEditMaaraystyypit.SelectedItem.ToString() != Regulation.Maaraystyyppi.Aluekäyttötarkoitus.ToString())
            {
                CmbEnabledTrue();
                if (cmbEditMaaraystyypit.Properties.Items.Contains(Regulation.Maaraystyyppi.Aluekäyttötarkoitus.ToString()))
                    cmbEditMaaraystyypit.Properties.Items.Remove(Regulation.Maaraystyyppi.Aluekäyttötarkoitus.ToString());
            }
            else
            {
                cmbEditMaaraystyypit.Enabled = true;
                comboBoxEditMainClass.Enabled = true;
                comboBoxEditSubClass.Enabled = true;
                cmbEditPiirtokuvaus.Enabled = false;

                if (cmbEditMaaraystyypit.Properties.Items.Contains(Regulation.Maaraystyyppi.Symbolimääräys.ToString()))
                    cmbEditMaaraystyypit.Properties.Items.Remove(Regulation.Maaraystyyppi.Symbolimääräys.ToString());
                if (cmbEditMaaraystyypit.Properties.Items.Contains(Regulation.Maaraystyyppi.Tekstimääräys.ToString()))
                    cmbEditMaaraystyypit.Properties.Items.Remove(Regulation.Maaraystyyppi.Tekstimääräys.ToString());
                if (cmbEditMaaraystyypit.Properties.Items.Contains(Regulation.Maaraystyyppi.Viivamääräys.ToString()))
                    cmbEditMaaraystyypit.Properties.Items.Remove(Regulation.Maaraystyyppi.Viivamääräys.ToString());

                // Area regulations use no layer, map code or selitysosa drawing, so those controls
                // are greyed out.
                lblTaso.Enabled = false;
                lblLisakoodi.Enabled = false;
                lblPiirto.Enabled = false;
                txtEditTaso.Enabled = false;
                cmbEditLisakoodi.Enabled = false;
            }
        }

        /// <summary>
        /// Edit state for a regulation that GenerateNewCode has just given a code. It differs from
        /// MakeEditable only for Symbolimääräys, where it also disables piirtokuvaus and leaves
        /// MaxLength as it is. ColorsAndEditableForEditing then decides ReadOnly. The tree is
        /// disabled so the selection cannot change until save or discard, and MakeReadOnly or
        /// MakeEnabledReadOnly enables it again.
        /// </summary>
        private void MakeEditableNew()
        {
            EnableTrue();

            if (cmbEditMaaraystyypit.SelectedItem.ToString() == Regulation.Maaraystyyppi.Aluekäyttötarkoitus.ToString())
            {
                lblTaso.Enabled = false;
                lblLisakoodi.Enabled = false;
                lblPiirto.Enabled = false;
                txtEditTaso.Enabled = false;
                cmbEditLisakoodi.Enabled = false;
                cmbEditPiirtokuvaus.Enabled = false;
            }

            if (cmbEditMaaraystyypit.SelectedItem.ToString() == Regulation.Maaraystyyppi.Symbolimääräys.ToString())
            {
                lblLisakoodi.Enabled = false;
                cmbEditLisakoodi.Enabled = false;
                cmbEditPiirtokuvaus.Enabled = false;
            }

            InitializeCmb();
            ChangeCmbEditMaaraystyypit();

            PikaValintaTrue();
            KatkaisuEstoTrue();
            KaavakohtainenTrue();
            PassiivinenTrue();
            ColorsAndEditableForEditing();
            SearchFalse();
            StoppingEditToolBarButtonsTrue();
            MenuDesignmodeEditable();

            tvRegulations.Enabled = false;
        }

        /// <summary>
        /// Edit state for an existing regulation. Same sequence as MakeEditableNew, except that
        /// symbol regulations keep piirtokuvaus enabled and get the 20-character MaxLength on
        /// muoto.
        /// </summary>
        private void MakeEditable()
        {
            EnableTrue();

            if (cmbEditMaaraystyypit.SelectedItem.ToString() == Regulation.Maaraystyyppi.Aluekäyttötarkoitus.ToString())
            {
                lblTaso.Enabled = false;
                lblLisakoodi.Enabled = false;
                lblPiirto.Enabled = false;
                txtEditTaso.Enabled = false;
                cmbEditLisakoodi.Enabled = false;
                cmbEditPiirtokuvaus.Enabled = false;
            }

            if (cmbEditMaaraystyypit.SelectedItem.ToString() == Regulation.Maaraystyyppi.Symbolimääräys.ToString())
            {
                lblLisakoodi.Enabled = false;
                txtEditMuoto.Properties.MaxLength = 20;
                cmbEditLisakoodi.Enabled = false;
            }

            InitializeCmb();
            ChangeCmbEditMaaraystyypit();
            PikaValintaTrue();
            KatkaisuEstoTrue();
            KaavakohtainenTrue();
            PassiivinenTrue();
            ColorsAndEditableForEditing();
            SearchFalse();
            StoppingEditToolBarButtonsTrue();
            MenuDesignmodeEditable();
            tvRegulations.Enabled = false;
        }

        /// <summary>
        /// Nothing-selected state: every detail control is disabled and locked, search and tree are
        /// enabled, and save and discard are off.
        /// </summary>
        private void MakeReadOnly()
        {
            EnableFalse();
            CmbEnabledFalse();
            chkEditPikavalinta.Enabled = false;
            chkEditKatkaisu.Enabled = false;
            checkEditKaavakohtainen.Enabled = false;
            checkEditPassiivinen.Enabled = false;
            ReadOnlyTrue();
            SearchTrue();
            StoppingEditToolBarButtonsFalse();
            MenuDesignmodeReadonly();
            tvRegulations.Enabled = true;
        }

        /// <summary>
        /// Shows a selected regulation without allowing edits. Its controls are enabled so the
        /// values are not greyed out, but they are ReadOnly, and the check boxes are disabled. The
        /// type-specific branches grey out what the type does not use.
        /// </summary>
        private void MakeEnabledReadOnly()
        {
            EnableTrue();
            if (cmbEditMaaraystyypit.SelectedItem.ToString() == Regulation.Maaraystyyppi.Aluekäyttötarkoitus.ToString())
            {
                lblTaso.Enabled = false;
                lblLisakoodi.Enabled = false;
                lblPiirto.Enabled = false;
                txtEditTaso.Enabled = false;
                cmbEditLisakoodi.Enabled = false;
            }

            if (cmbEditMaaraystyypit.SelectedItem.ToString() == Regulation.Maaraystyyppi.Symbolimääräys.ToString())
            {
                lblLisakoodi.Enabled = false;
                cmbEditLisakoodi.Enabled = false;
            }

            // CmbEnabledTrue enables all four combos; piirtokuvaus is then disabled again only for
            // Aluekäyttötarkoitus.
            CmbEnabledTrue();
            if (cmbEditMaaraystyypit.SelectedItem.ToString() == Regulation.Maaraystyyppi.Aluekäyttötarkoitus.ToString())
                cmbEditPiirtokuvaus.Enabled = false;
            else if (cmbEditMaaraystyypit.SelectedItem.ToString() != Regulation.Maaraystyyppi.Symbolimääräys.ToString())
                cmbEditPiirtokuvaus.Enabled = true;
            else
                cmbEditPiirtokuvaus.Enabled = true;
            // ReadOnlyTrue runs after the enabling steps, so the combos and text fields can be
            // read but not changed.
            ReadOnlyTrue();

            if (cmbEditMaaraystyypit.SelectedItem.ToString() == Regulation.Maaraystyyppi.Aluekäyttötarkoitus.ToString())
            {
                txtEditTaso.Properties.ReadOnly = false;
                txtEditMuoto.Properties.ReadOnly = false;
            }
            if (cmbEditMaaraystyypit.SelectedItem.ToString() == Regulation.Maaraystyyppi.Symbolimääräys.ToString())
            {
                txtEditTaso.Properties.ReadOnly = true;
                txtEditKorkeus.Properties.ReadOnly = true;
                cmbEditPiirtokuvaus.Properties.ReadOnly = true;
            }

            SearchTrue();
            StoppingEditToolBarButtonsFalse();

            chkEditPikavalinta.Enabled = false;
            chkEditKatkaisu.Enabled = false;
            checkEditKaavakohtainen.Enabled = false;
            checkEditPassiivinen.Enabled = false;
            MenuDesignmodeReadonlySelected();
            tvRegulations.Enabled = true;
        }

        /// <summary>
        /// Used when the database is refused. It clears the search text, applies the selection
        /// state and disables refresh and clear-search, so no tree is built from the refused
        /// database.
        /// </summary>
        private void OpenOldDatabase()
        {
            // Let's make certain that search is not active and all items visible on tree
            txtEditHae.Text = "";
            CheckSelected();

            menuItemFileUpdateRegTree.Enabled = false;
            menuItemShowClearSearch.Enabled = false;
        }

        private void OpenDatabase()
        {
            // Logon returns null when no connection is made; the else branch at the end then
            // closes the form, which at start-up ends the application.
            oConnection = rdb.Logon();
            if (oConnection != null)
            {
                string versio = rdb.DBVersion.ToString();   // 7.19.05
                if (versio.IndexOf(".") >= 0)
                {
                    // The version is computed as major + minor / 100, and any third part is
                    // ignored. "7.21" gives 7 + 0.21 = 7.21 and is accepted. "7.19.05" gives 7.19
                    // and is refused. "7.3" gives 7.03 and is also refused.
                    var verarr = versio.Split(new Char[] { '.' });
                    var varbeforedecimal = comtools.ParseDouble(verarr[0]);
                    var varafterdecimal = comtools.ParseDouble(verarr[1]) / 100;
                    var var = varbeforedecimal + varafterdecimal;
                    // ToString follows the current culture, so under a comma decimal separator
                    // "7,21" is rewritten to "7.21" before it is stored here and in the static
                    // CommonTools.TietoKantaVersio.
                    tietoKantaVersio = var.ToString().Replace(",", ".");
                    CommonTools.TietoKantaVersio = var.ToString().Replace(",", ".");
                    if (var < 7.21)
                    {
                        MessageBox.Show("Tietokannan versio pitää olla vähintään 7.21. Valitsemasi tietokannan versio on " +
                            versio + ", eikä ohjelma voi avata sitä.", "Tietokannan versio");
                        OpenOldDatabase();
                    }
                    else
                    {
                        // CheckSelected resets the detail panel before the tree is rebuilt.
                        CheckSelected();
                        // WriteRegulationsTree fills regus through the ref argument, using the
                        // classified flag, and the tree is redrawn only when it returns true.
                        if (comtools.WriteRegulationsTree(oConnection, ref regus, checkEditTreeClassified.Checked))
                        {
                            DrawRegulationTree(false);
                        }
                        menuItemShowClearSearch.Enabled = true;
                        menuItemFileUpdateRegTree.Enabled = true;
                    }
                    // Showing database name in the title bar, like for example: USER@DATASOURCE
                    int index = oConnection.ConnectionString.ToString().Substring(8).IndexOf(';');
                    if (index != -1)
                        kannannimi = oConnection.ConnectionString.ToString().Substring(8, index) + "@" + oConnection.DataSource.ToString();
                    else
                        kannannimi = "Kannan nimeä ei voitu selvittää.";
                    Text = "Beldalio kaavamääräystietokanta <" + kannannimi + ">";
                    tietoKanta = kannannimi;

                    // After a refused version too, connect is disabled and close is enabled, so
                    // the user has to close this connection before trying another.
                    menuItemFileConnect.Enabled = false;
                    menuItemFileCloseDb.Enabled = true;
                    menuItemFileExport.Enabled = true;

                }
                else
                {
                    // A version with no '.' cannot be parsed and is treated like a refused
                    // version, but the title is built from rdb's own user and database names.
                    MessageBox.Show("Tietokannan versiotietoa ei ole saatavilla, eikä tietokantaa voida avata.",
                        "Tietokannan versio");
                    OpenOldDatabase();
                    kannannimi = rdb.UserName + "@" + rdb.DatabaseName;
                    Text = "Beldalio kaavamääräystietokanta <" + kannannimi + ">";
                    tietoKanta = kannannimi;

                    menuItemFileConnect.Enabled = false;
                    menuItemFileCloseDb.Enabled = true;
                    menuItemFileExport.Enabled = true;
                }
            }
            else
                Close();
        }

        #endregion


        #region EventHandlers


        /// <summary>
        /// The database is opened here, after construction, when comtools and every control exist.
        /// A failed logon closes the form before it is first shown.
        /// </summary>
        private void mainForm_Load(object sender, EventArgs e)
        {
            XPThemeHelper.FormLoad(this);
            OpenDatabase();
        }

        #endregion


        #region SearchFromRegulationsTree(string hakuteksti)
        /// <summary>
        /// Searches the whole loaded list without regard to case by upper-casing both sides, and
        /// matches Arvo, finselite, sweselite and Koodi. The placeholder "Haku..." becomes
        /// "HAKU..." and is treated as empty. An empty string matches every regulation because
        /// IndexOf("") is 0, so an empty search shows the full list, expanded.
        /// </summary>
        public void SearchFromRegulationsTree(string hakuteksti)
        {
            hakuteksti = hakuteksti.ToUpper();
            if (hakuteksti == "HAKU...")
                hakuteksti = "";
            
            if (Regus == null)
                return;

            // haetutRegus is static and reused, so each search replaces the previous result
            // instead of adding to it.
            if (haetutRegus == null)
                haetutRegus = new List<Regulation>();
            else
                haetutRegus.Clear(); 

            foreach (Regulation regul in Regus) {//Find words from all regulation fields
                if (regul.Arvo.ToUpper().IndexOf(hakuteksti) >= 0 ||
                    regul.finselite.ToUpper().IndexOf(hakuteksti) >= 0 ||
                    regul.sweselite.ToUpper().IndexOf(hakuteksti) >= 0 ||
                    regul.Koodi.ToUpper().IndexOf(hakuteksti) >= 0) {
                    haetutRegus.Add(regul);
                }
            }
            // The field keeps the last search flag. DrawRegulationTree receives its own argument,
            // so later calls that pass false show the full list.
            haettu = true;
            DrawRegulationTree(haettu);
        }
        #endregion


        #region DrawRegulationTree(haettu)
        /// <summary>
        /// Draw luettelo määräyksistä
        /// </summary>
        /// <param name="haettu"></param>
        public void DrawRegulationTree(bool haettu)
        {
            // Rebuilds the whole tree. The four group TreeNode fields are reused objects, emptied
            // here and added again below. ClearSelection runs first so that no detail field still
            // shows a node that is about to disappear.
            ClearSelection();
            tvRegulations.Nodes.Clear();
            tvRegulations.Controls.Clear();
            maaraykset.Nodes.Clear();
            classified.Nodes.Clear();
            tarkoitukset.Nodes.Clear();
            pikavalinnat.Nodes.Clear();
            string fullCode = ""; string fintxt = ""; string code = ""; string swetxt = ""; string rivino = ""; string short_code = "";

            bool isClassified = checkEditTreeClassified.Checked;
            List<Regulation> regus = Regus;
            if (haettu)
            {
                regus = haetutRegus;
            }

            // First pass for the classified view: it creates the main-class and sub-class nodes,
            // keyed by PaaluokkaKey and AliluokkaKey, for regulations with a non-empty Aliluokka.
            // ContainsKey prevents duplicates. These nodes are added before the fixed groups, so
            // they appear above them.
            if (isClassified)
            {
                foreach (Regulation regul in regus)
                {
                    if (regul.Aliluokka != "")
                    {
                        if (!tvRegulations.Nodes.ContainsKey(regul.PaaluokkaKey))
                        {
                            tvRegulations.Nodes.Add(regul.PaaluokkaKey, regul.Paaluokka);
                        }
                        if (!tvRegulations.Nodes[regul.PaaluokkaKey].Nodes.ContainsKey(regul.AliluokkaKey))
                        {
                            tvRegulations.Nodes[regul.PaaluokkaKey].Nodes.Add(regul.AliluokkaKey, regul.Aliluokka);
                        }
                    }
                }
            }

            // Group headers get string Tags; the code throughout the form tells headers from
            // regulations by that string Tag.
            tarkoitukset.Text = "Käyttötarkoitukset";
            tarkoitukset.Tag = "Käyttötarkoitukset";
            tvRegulations.Nodes.Add(tarkoitukset);
            maaraykset.Text = "Määräykset";
            maaraykset.Tag = "Määräykset";
            tvRegulations.Nodes.Add(maaraykset);
            pikavalinnat.Text = "Pikavalinnat";
            pikavalinnat.Tag = "Pikavalinnat";
            tvRegulations.Nodes.Add(pikavalinnat);

            foreach (Regulation reg in regus)
            {
                fullCode = reg.Koodi;
                // rivino is the text after '$' when '$' is at index 1 or later. Otherwise it is
                // "1", and "$1" is appended to the local fullCode only. For example "A_123$2"
                // gives "2", and "A_123" becomes "A_123$1" with rivino "1". reg.Koodi itself is
                // not changed.
                if (fullCode.IndexOf("$") > 0)
                    rivino = fullCode.Substring(fullCode.IndexOf("$") + 1);
                else
                {
                    rivino = "1";
                    fullCode += "$1";
                }
                fintxt = reg.finselite;
                if (fullCode.IndexOf("A_") >= 0)
                    code = fullCode.Replace("A_", "");
                else
                    code = fullCode;
                short_code = CommonTools.CleanCode(fullCode);
                swetxt = reg.sweselite;
                string realValue = reg.Arvo;
                reg.riviNo = rivino;
                TreeNode node = new TreeNode();
                TreeNode newpika = new TreeNode();
                // In the unclassified view an area regulation's node gets short_code + "?" + Arvo
                // as the second CreateNode argument; in the classified view it gets short_code
                // alone.
                if (reg.Tyyppi == "Aluekäyttötarkoitus")
                {
                    
                    if (isClassified && reg.Aliluokka != "")
                    {
                        node = comtools.CreateNode(fintxt, short_code, fullCode, swetxt, reg);
                        // The class nodes are guaranteed to exist, because the first pass used the
                        // same condition (isClassified and a non-empty Aliluokka). Setting the
                        // parent Tag to the sub-class text marks it as a header.
                        tvRegulations.Nodes[reg.PaaluokkaKey].Nodes[reg.AliluokkaKey].Nodes.Add(node);
                        node.Parent.Tag = reg.Aliluokka;
                    }
                    else
                    {
                        node = comtools.CreateNode(fintxt, short_code + "?" + realValue, fullCode, swetxt, reg);
                        tarkoitukset.Nodes.Add(node);
                        node.Parent.Tag = "Käyttötarkoitukset";
                    }
                    // A quick-pick regulation also gets a second node under Pikavalinnat with the
                    // same Regulation as its Tag, so one regulation can have two nodes in the
                    // tree.
                    if (reg.Pika)
                    {
                        newpika = comtools.CreateNode(fintxt, short_code + "?" + realValue, fullCode, swetxt, reg);
                        pikavalinnat.Nodes.Add(newpika);
                        newpika.Parent.Tag = "Pikavalinnat";
                    }
                }
                else
                {
                    if (isClassified && reg.Aliluokka != "")
                    {
                        node = comtools.CreateNode(fintxt, short_code, fullCode, swetxt, reg);
                        tvRegulations.Nodes[reg.PaaluokkaKey].Nodes[reg.AliluokkaKey].Nodes.Add(node);
                        node.Parent.Tag = reg.Aliluokka;
                    }
                    else
                    {
                        node = comtools.CreateNode(fintxt, short_code, fullCode, swetxt, reg);
                        maaraykset.Nodes.Add(node);
                        node.Parent.Tag = "Määräykset";
                    }
                    if (reg.Pika)
                    {
                        newpika = comtools.CreateNode(fintxt, short_code, fullCode, swetxt, reg);
                        pikavalinnat.Nodes.Add(newpika);
                        newpika.Parent.Tag = "Pikavalinnat";
                    }
                }
            }

            // After a search the tree is expanded, and the first child of the first top-level node
            // that has children is selected. If that child is a regulation, it is shown and the
            // loop stops; otherwise the next top-level node is tried. Setting SelectedNode also
            // raises tvRegulations_AfterSelect.
            if (haettu == true)
            {
                tvRegulations.ExpandAll();
                foreach (TreeNode node in tvRegulations.Nodes)
                {
                    if (node.FirstNode != null)
                    {
                        tvRegulations.SelectedNode = node.FirstNode;
                        tvRegulations.Select();
                        if (tvRegulations.SelectedNode != null && tvRegulations.SelectedNode.Tag.GetType() != typeof(string))
                        {
                            ShowSelected((Regulation)tvRegulations.SelectedNode.Tag, isClassified);
                            break;
                        }
                    }
                }
            }
            else
                tvRegulations.CollapseAll();
        }
        #endregion


        #region tvRegulations_AfterSelect ("AfterSelect" event)

        private void tvRegulations_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Set only while ShowSelected changes the selection itself, so that this handler does
            // not run again and loop.
            if (isSelecting)
            {
                return;
            }


            // Before each selection every combo is reset to its default list and the text fields
            // are emptied. ShowSelected then sets the type, and the type combo's handler switches
            // to the Viiva lists for line regulations.
            InitializeCmb();
            InitializeCmbMainAndSubClass();
            InitializeCmbPiirtoMuut();
            InitializeCmbLisakoodiMuut();
            txtEditMuoto.Text = "";
            txtEditKorkeus.Text = "";
            txtEditTaso.Text = "";

            // lisays is true while menuItemAddRegulation_Click sets up a new regulation, and the
            // whole body is skipped during that time.
            if (lisays == false)
            {
                if (tvRegulations.SelectedNode.Tag != null && tvRegulations.SelectedNode.Tag.GetType() != typeof(string))
                {
                    MakeEnabledReadOnly();
                }
                else
                {
                    MakeReadOnly();
                }

                toolBarButtonModifyToggle.Pushed = false;
                toolBarButtonNewRegToggle.Pushed = false;

                if (tvRegulations.SelectedNode.Parent != null)
                {
                    if (tvRegulations.SelectedNode.Tag != null && tvRegulations.SelectedNode.Tag.GetType() != typeof(string))
                    {
                        // A regulation node whose parent also has a parent sits under main class →
                        // sub class, which means the classified view. Nodes under a fixed group
                        // have no grandparent.
                        bool isClassified = tvRegulations.SelectedNode.Parent.Parent != null;
                        selreg = (Regulation)tvRegulations.SelectedNode.Tag;
                        saving = new SavingDatabase();

                        // Koodi is replaced with CommonTools.CleanCode's result on the shared
                        // Regulation object in regus, so later displays of this regulation see the
                        // replaced code.
                        if (selreg.Koodi.IndexOf('$') > -1)
                        {
                            selreg.Koodi = CommonTools.CleanCode(selreg.Koodi);
                        }

                        ShowSelected(selreg, isClassified);
                    }
                }
                else
                {
                    // A top-level node (group or main class) has no regulation to show, so the
                    // panel is cleared.
                    ClearSelection();
                }
            }
        }

        /// <summary>
        /// Finds this regulation's node in the current view, moves the selection to it and fills
        /// every detail control from the regulation. For a quick-pick regulation the current
        /// selection is kept and no parent is expanded, so a node chosen under Pikavalinnat stays
        /// selected.
        /// </summary>
        public void ShowSelected(Regulation selreg, bool isClassified)
        {
            bool isPika = selreg.Pika;
            TreeNode found = comtools.FindSelectedNode(selreg, tvRegulations, isClassified);
            if (found != null)
            {
                if (!isSelecting && !isPika) // Selecting the node here must not run the AfterSelect handler again (prevents endless loop)
                {
                    isSelecting = true;
                    tvRegulations.SelectedNode = found;
                    isSelecting = false;
                }

                if (!isPika)
                {
                    found.Parent.Expand();
                }
                tvRegulations.Select();
            }

            toolBarButtonModifyToggle.Enabled = true;
            toolBarButtonNewRegToggle.Enabled = true;
            toolBarButtonModifyToggle.Pushed = false;
            toolBarButtonNewRegToggle.Pushed = false;
            memoEditSelitysFin.EditValue = comtools.parsiSelite(selreg.finselite);
            memoEditSelitysSwe.EditValue = comtools.parsiSelite(selreg.sweselite);
            memoEditInfo.EditValue = selreg.Info;

            // Code shown in the box: with '$', the first two and last two characters are dropped
            // ("A_123$1" → "123"). Without '$', the first two are dropped ("A_123" → "123"). A
            // one-character code is shown unchanged.
            if (selreg.Koodi.IndexOf("$") >= 0)
                txtEditKoodi.Text = selreg.Koodi.Substring(2, selreg.Koodi.Length - 4);
            else
            {
                if (selreg.Koodi.Length > 1)
                    txtEditKoodi.Text = selreg.Koodi.Substring(2); // Otetaan pois A_ alut
                else
                    txtEditKoodi.Text = selreg.Koodi;
            }
            // Setting Checked raises chkEditPikavalinta_CheckedChanged, which brings the
            // Pikavalinnat node in line with the flag.
            chkEditPikavalinta.Checked = selreg.Pika;
            chkEditKatkaisu.Checked = selreg.Katkaisu;
            checkEditKaavakohtainen.Checked = selreg.Kaavakohtainen;
            checkEditPassiivinen.Checked = selreg.Passiivinen;
            // Selecting the type raises cmbEditMaaraystyypit_SelectedIndexChanged, which loads the
            // drawing lists for that type. This has to happen before lisakoodi and piirtokuvaus
            // are selected below.
            cmbEditMaaraystyypit.SelectedItem = selreg.Tyyppi;
            
            // Setting the main class raises its handler and refills the sub-class list. The
            // explicit call repeats the refill for the case where the main class is unchanged and
            // no event fires.
            comboBoxEditMainClass.SelectedItem = selreg.Paaluokka;
            this.InitializeCmbSubClass(selreg.Paaluokka);
            comboBoxEditSubClass.SelectedItem = selreg.Aliluokka;


            // Kuvaus must hold at least three space-separated parts, in the layout
            // parsiKuvausMaarays writes: taso, type code, height, lisakoodi.piirto and so on. For
            // example "12 3 2.5 4.5 99 2" gives taso "12", the type GetMaaraystyyppi returns for
            // "3", height "2.5", lisakoodi "4" and piirto "5".
            if (selreg.Kuvaus != "")
            { //Puretaan määräyskuvaus kenttiin
                var kuvarr = selreg.Kuvaus.Split(new Char[] { ' ' });
                var taso = kuvarr[0];
                txtEditTaso.Text = taso;

                var umaarno = selreg.GetMaaraystyyppi(kuvarr[1]);
                cmbEditMaaraystyypit.SelectedItem = umaarno;

                string alatyypinkorkeus = kuvarr[2];
                // A height of "0" means none, so the field stays empty.
                if (alatyypinkorkeus != "0")
                    txtEditKorkeus.Text = alatyypinkorkeus;

                if (kuvarr.Length > 3)
                {
                    // A bare "0" is widened to "0.0" so that it takes the dotted branch and
                    // becomes lisakoodi "0" and piirto "0".
                    if (kuvarr[3] == "0")
                        kuvarr[3] = "0.0";

                    if (kuvarr[3].IndexOf(".") > 0)
                    {
                        //Account lisakoodi & piirtokuvaus
                        string[] codearr = kuvarr[3].Split(new Char[] { '.' });
                        var lisakoodi = codearr[0];
                        var piirto = codearr[1];
                        // Trailing zeros are removed from piirto codes longer than one character,
                        // so "00" becomes "" and is then set back to "0".
                        if (piirto.Length > 1)
                            piirto = piirto.TrimEnd('0');
                        if (piirto == "")
                            piirto = "0";

                        if (cmbEditMaaraystyypit.SelectedItem.ToString() != Regulation.Maaraystyyppi.Symbolimääräys.ToString())
                        {
                            if (umaarno == Regulation.Maaraystyyppi.Viivamääräys.ToString())
                            {
                                cmbEditLisakoodi.Enabled = true;
                                cmbEditLisakoodi.SelectedItem = selreg.GetLisakoodiViiva(lisakoodi);
                            }
                            else
                            {
                                cmbEditLisakoodi.Enabled = true;
                                cmbEditLisakoodi.SelectedItem = selreg.GetLisakoodiMuut(lisakoodi);
                            }
                        }
                        else
                        {
                            lblLisakoodi.Enabled = false;
                            cmbEditLisakoodi.Enabled = false;
                        }

                        // For types other than line, the matching description, or "0" when none is
                        // found, is also stored in selreg.piirtoKuv.
                        if (umaarno == Regulation.Maaraystyyppi.Viivamääräys.ToString())
                            cmbEditPiirtokuvaus.SelectedItem = selreg.GetPiirtokuvausViiva(piirto);
                        else
                        {
                            cmbEditPiirtokuvaus.SelectedItem = selreg.GetPiirtokuvausMuut(piirto);
                            if (cmbEditPiirtokuvaus.SelectedIndex != -1)
                                selreg.piirtoKuv = cmbEditPiirtokuvaus.SelectedItem.ToString();
                            else
                                selreg.piirtoKuv = "0";
                        }
                    }
                    else
                    {
                        // Without a '.', the whole fourth part is taken as lisakoodi and no
                        // piirtokuvaus is selected.
                        if (cmbEditMaaraystyypit.SelectedItem.ToString() != Regulation.Maaraystyyppi.Symbolimääräys.ToString())
                        {
                            cmbEditLisakoodi.Enabled = true;
                            if (umaarno == Regulation.Maaraystyyppi.Viivamääräys.ToString())
                                cmbEditLisakoodi.SelectedItem = selreg.GetLisakoodiViiva(kuvarr[3].ToString());
                            else
                                cmbEditLisakoodi.SelectedItem = selreg.GetLisakoodiMuut(kuvarr[3].ToString());
                        }
                        else
                        {
                            lblLisakoodi.Enabled = false;
                            cmbEditLisakoodi.Enabled = false;
                        }
                    }
                }
            }
            // Area regulations keep their map text in Arvo and the other types keep it in Viite,
            // which is how CreateNewRegulation and UpdateSelectedRegulation write them.
            if (selreg.Arvo != "")
                txtEditMuoto.Text = selreg.Arvo;
            else
                txtEditMuoto.Text = selreg.Viite;

            // Runs last, so the read-only-but-visible state replaces the enabled settings made
            // above.
            MakeEnabledReadOnly();
        }
        #endregion


        #region ClearSelection()
        /// <summary>
        /// Returns the panel to the nothing-selected state: both toggles and every check box are
        /// disabled, the fields are emptied, the class combos go back to their defaults and the
        /// preview pictures go blank. selreg is not cleared and still points at the last
        /// regulation.
        /// </summary>
        public void ClearSelection()
        {
            MenuDesignmodeReadonly();
            toolBarButtonModifyToggle.Enabled = false;
            toolBarButtonNewRegToggle.Enabled = false;
            memoEditSelitysFin.EditValue = "";
            memoEditSelitysSwe.EditValue = "";
            memoEditInfo.EditValue = "";
            chkEditPikavalinta.Enabled = false;
            chkEditKatkaisu.Enabled = false;
            checkEditKaavakohtainen.Enabled = false;
            checkEditPassiivinen.Enabled = false;
            InitializeCmbMainAndSubClass();
            txtEditKoodi.Text = "";
            txtEditKorkeus.Text = "";
            txtEditMuoto.Text = "";
            txtEditTaso.Text = "";
            // SelectedNode is cleared before the type combo is emptied, so
            // cmbEditMaaraystyypit_SelectedIndexChanged does nothing when that change raises it.
            tvRegulations.SelectedNode = null;
            cmbEditMaaraystyypit.SelectedItem = "";
            cmbEditLisakoodi.SelectedItem = "";
            cmbEditPiirtokuvaus.SelectedItem = "";
            
            if (File.Exists(Path.Combine(Application.StartupPath, "images/blank.gif")))
                picBoxKartta.Image = Image.FromFile(Path.Combine(Application.StartupPath, "images/blank.gif"));
            if (File.Exists(Path.Combine(Application.StartupPath, "images/blank.gif")))
                picBoxSelitys.Image = Image.FromFile(Path.Combine(Application.StartupPath, "images/blank.gif"));
        }
        #endregion


        #region parsiKuvausMaarays()
        /// <summary>
        /// Builds the Kuvaus string for every type except Aluekäyttötarkoitus: "&lt;taso&gt;
        /// &lt;type code&gt; &lt;height&gt; &lt;lisakoodi&gt;.&lt;piirto&gt; 99 &lt;n&gt;", where n
        /// is the number of placeholders. It returns "yli20", "yli5" or "numeric" instead when a
        /// check fails, and both save paths turn those into messages. When selreg is set, it also
        /// writes piirtokuv, Kuvaus and Viite onto that object, including when the call is made for
        /// a new regulation.
        /// </summary>
        public String parsiKuvausMaarays()
        {
            // 1. Karttaan tuleva teksti: testi%s%s%s%s%s
            // 2. Kartan tasonimen alkuosa: 12
            // 3. Määräystyyppi: Viivamääräys
            // 4. Tekstikorkeus [mm]: 0.2  
            // 4.5 (Tekstikorkeus aina pakollinen jos päättelytekstissäsi on muuttujia) 
            // 5. Lisäkoodi: Tien keskiviiva
            // 5.5 (tämä on myös aina pakollinen jos päättelytekstissäsi on muuttujia) 
            // 6. Selitysosan piirtokuvaus: Maksupuisto

            string valiarr = "";
            string umaar = "99 0";
            int valiarrlen = 0;

            string muuttja = "";
            muuttja = this.txtEditMuoto.Text;
            string muuttujat = muuttja;
            // The 20-character limit is checked before the placeholders are counted.
            if (muuttja.Length > 20)
                return "yli20";

            // Counts every lowercase %s first and then every uppercase %S, removing each one as it
            // is counted. "%s%s%S" gives n = 3 and "99 3". Reaching a sixth placeholder returns
            // "yli5".
            if (muuttja.IndexOf("%s") >= 0 || muuttja.IndexOf("%S") >= 0)
            {
                while (muuttujat.IndexOf("%s") >= 0)
                {
                    if (valiarrlen < 5) // Saa olla korkeintaan viisi
                    {
                        int poistettava = muuttujat.IndexOf("%s");
                        muuttujat = muuttujat.Remove(poistettava, 2);
                        valiarrlen++;
                    }
                    else
                        return "yli5";
                }

                while (muuttujat.IndexOf("%S") >= 0)
                {
                    if (valiarrlen < 5)
                    {
                        int poistettava = muuttujat.IndexOf("%S");
                        muuttujat = muuttujat.Remove(poistettava, 2);
                        valiarrlen++;
                    }
                    else
                        return "yli5";
                }

                umaar = "99 " + valiarrlen;
            }

            string taso = "";
            taso = this.txtEditTaso.Text;

            try
            {
                // The parsed value is discarded; only validity matters. An empty or non-integer
                // taso returns "numeric", so taso is required.
                Int32.Parse(taso);
            }
            catch
            {
                return "numeric";
            }

            string maaraarvo = this.cmbEditMaaraystyypit.SelectedItem.ToString();
            string maarakoodi = "";
            // A temporary Regulation is built only to call GetMaaraystyyppiKoodi for the type
            // name.
            Regulation mt = new Regulation("mtyyppi", maaraarvo);
            maarakoodi = mt.GetMaaraystyyppiKoodi(maaraarvo);

            string korkeus = this.txtEditKorkeus.Text;
            if (korkeus == "")
                korkeus = "0";

            string lisako = "";
            if (lisako == "")
                lisako = "0";

            // The lisakoodi is the text before the first space of the selected item, so "12 some
            // text" gives "12". The items must contain a space for this Substring to work.
            if (this.cmbEditLisakoodi.Enabled == true && cmbEditLisakoodi.SelectedIndex != -1)
                lisako = this.cmbEditLisakoodi.SelectedItem.ToString().Substring(0, this.cmbEditLisakoodi.SelectedItem.ToString().IndexOf(" "));

            string piirtoarvo = "";
            string piirto = "";
            // The piirto code is looked up from the description in the Viiva or the Muut table,
            // depending on the type; with no selection it is "0".
            if (this.cmbEditPiirtokuvaus.SelectedIndex != -1)
            {
                piirtoarvo = this.cmbEditPiirtokuvaus.SelectedItem.ToString();
                if (maaraarvo == Regulation.Maaraystyyppi.Viivamääräys.ToString())
                {
                    Regulation pikaviiva = new Regulation("piirtoteksti", piirtoarvo);
                    piirto = pikaviiva.GetPiirtokuvausViivaKoodi(piirtoarvo);
                }
                else
                {
                    Regulation pikamuu = new Regulation("piirtoteksti", piirtoarvo);
                    piirto = pikamuu.GetPiirtokuvausMuutKoodi(piirtoarvo);
                }
            }
            if (piirto == "")
                piirto = "0";


            // For example taso "12", type code c, empty height, lisakoodi "4", no piirto and muoto
            // "Tie %s %s" give "12 c 0 4.0 99 2".
            valiarr = taso + " " + maarakoodi + " " + korkeus + " " + lisako + "." + piirto + " " + umaar;
            if (selreg != null)
            {
                selreg.piirtokuv = piirto;
                selreg.Kuvaus = valiarr;
                selreg.Viite = muuttja;
            }
            return valiarr;
        }
        #endregion


        #region parsiKuvausKayttotark()
        /// <summary>
        /// Builds the Kuvaus string for Aluekäyttötarkoitus: a fixed first field, type code "0",
        /// the height exactly as typed and "0.0". Height "5.0" gives "0214 0 5.0 0.0". Map text
        /// longer than 10 characters returns "yli10" instead. When selreg is set, Kuvaus and
        /// piirtokuv are written onto it.
        /// </summary>
        public String parsiKuvausKayttotark()
        {
            string valiarr = "";

            if (this.txtEditMuoto.Text.Length > 10)
                return "yli10";

            string maaraarvo = this.cmbEditMaaraystyypit.SelectedItem.ToString();
            string maarakoodi = "0";
            string korkeus = this.txtEditKorkeus.Text;
            string maaraumaaro = "0";
            string piirto = "0";

            if (piirto != "")
            {
                valiarr = "0214" + " " + maarakoodi + " " + korkeus + " " + maaraumaaro + "." + piirto;
                if (selreg != null)
                {
                    selreg.piirtokuv = piirto;
                    selreg.Kuvaus = valiarr;
                }
            }
            else
            {
                valiarr = "0214" + " " + maarakoodi + " " + korkeus;
            }

            return valiarr;
        }
        #endregion


        #region sBtHae_Click(object sender, System.EventArgs e)
        private void sBtHae_Click(object sender, System.EventArgs e)
        {
        }

        #endregion


        #region ClearSearchKey()
        /// <summary>
        /// Clears the selection and the search text, applies the locked state (no node is selected
        /// now) and redraws the full list, collapsed.
        /// </summary>
        private void ClearSearchKey()
        {
            ClearSelection();
            this.txtEditHae.Text = "";
            CheckSelected();
            DrawRegulationTree(false);
        }
        #endregion


        #region sBt_Clear
        private void sBtClear_Click(object sender, System.EventArgs e)
        {
            ClearSearchKey();
        }
        #endregion


        #region tyyppiChanged
        private void cmbTyyppi_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            this.groupBxTeksti.Text = this.cmbEditMaaraystyypit.SelectedItem.ToString();
        }
        #endregion


        #region cmbEditMaaraystyypit_SelectedIndexChanged
        /// <summary>
        /// Does nothing without a selected node. For Symbolimääräys the labels change to the symbol
        /// wording and lisakoodi is disabled; the other types restore the text labels. Only
        /// Symbolimääräys and Aluekäyttötarkoitus write the new type into selreg.Tyyppi, so selreg
        /// must be set. The last step loads the drawing lists: Viiva lists for line, the Muut
        /// selitysosa list only for symbol, and both Muut lists otherwise.
        /// </summary>
        private void cmbEditMaaraystyypit_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (tvRegulations.SelectedNode != null)
            {
                if (this.cmbEditMaaraystyypit.SelectedItem.ToString() == Regulation.Maaraystyyppi.Symbolimääräys.ToString())
                {
                    selreg.Tyyppi = Regulation.Maaraystyyppi.Symbolimääräys.ToString();
                    lblKorkeus.Text = "Symbolin insertiokerroin:";
                    lblTaso.Text = "Symbolin nimi:";
                    lblMuoto.Enabled = true;
                    txtEditMuoto.Properties.ReadOnly = false;
                    txtEditMuoto.Enabled = true;
                    lblLisakoodi.Enabled = false;
                    cmbEditLisakoodi.Enabled = false;
                }

                else
                {
                    lblKorkeus.Text = "Tekstikorkeus [mm]:";
                    lblTaso.Text = "Kartan tasonimen alkuosa:";
                    lblMuoto.Enabled = true;
                    txtEditMuoto.Enabled = true;
                    txtEditMuoto.Properties.ReadOnly = false;
                    lblLisakoodi.Enabled = true;
                    cmbEditLisakoodi.Enabled = true;
                    cmbEditLisakoodi.Properties.ReadOnly = false;
                    if (this.cmbEditMaaraystyypit.SelectedItem.ToString() == Regulation.Maaraystyyppi.Aluekäyttötarkoitus.ToString())
                    {
                        selreg.Tyyppi = Regulation.Maaraystyyppi.Aluekäyttötarkoitus.ToString();
                        lblMuoto.Enabled = true;
                        txtEditMuoto.Enabled = true;
                        lblLisakoodi.Enabled = false;
                        cmbEditLisakoodi.Enabled = false;
                    }
                }
                if (cmbEditMaaraystyypit.SelectedItem.ToString() == Regulation.Maaraystyyppi.Viivamääräys.ToString())
                {
                    cmbEditLisakoodi.Enabled = true;
                    InitializeCmbPiirtoViiva();
                    InitializeCmbLisakoodiViiva();
                }
                else
                    if (cmbEditMaaraystyypit.SelectedItem.ToString() == Regulation.Maaraystyyppi.Symbolimääräys.ToString())
                    {
                        cmbEditLisakoodi.Enabled = false;
                        InitializeCmbPiirtoMuut();
                    }
                    else
                    {
                        cmbEditLisakoodi.Enabled = true;
                        InitializeCmbPiirtoMuut();
                        InitializeCmbLisakoodiMuut();
                    }
            }
        }
        #endregion


        #region chkEditPikavalinta_CheckedChanged

        /// <summary>
        /// Runs on every change of Checked, including changes made in code by ShowSelected and
        /// PikaValintaTrue. A node must be selected, because its Parent is read. For a regulation
        /// node, the quick-pick node is added or removed and Pika is set on selreg, which is
        /// normally the same object as the node's Tag.
        /// </summary>
        private void chkEditPikavalinta_CheckedChanged(object sender, System.EventArgs e)
        {
            if (tvRegulations.SelectedNode.Parent != null && tvRegulations.SelectedNode.Tag != null && tvRegulations.SelectedNode.Tag.GetType() != typeof(string))
            {
                Regulation reg = (Regulation)tvRegulations.SelectedNode.Tag;
                if (chkEditPikavalinta.Checked)
                {
                    lisaaPikavalintaan(reg);
                    selreg.Pika = true;
                }
                else
                {
                    poistaPikavalinnasta(reg);
                    selreg.Pika = false;
                }
            }
        }
        /// <summary>
        /// Adds a Pikavalinnat node for the regulation, with its text built as in
        /// DrawRegulationTree (area regulations get "?" + Arvo appended). Returns false and adds
        /// nothing when a node with this same Regulation object as Tag already exists, and true
        /// after adding.
        /// </summary>
        public bool lisaaPikavalintaan(Regulation pikareg)
        {
            string fullCode = ""; string fintxt = ""; string code = ""; string swetxt = ""; string realValue = ""; string short_code = "";
            fullCode = pikareg.Koodi;
            if (fullCode.IndexOf("$") > 0) { fullCode.Substring(fullCode.IndexOf("$") + 1); }
            else { fullCode += "$1"; }
            fintxt = pikareg.finselite;
            if (fullCode.IndexOf("_") > 0) { code = fullCode.Replace("A_", ""); }
            else { code = fullCode; }
            short_code = CommonTools.CleanCode(fullCode);
            swetxt = pikareg.sweselite;
            realValue = pikareg.Arvo;
            foreach (TreeNode node in pikavalinnat.Nodes)
            {
                if (node.Tag == pikareg) return false; //Don't add double
            }
            TreeNode newsub = new TreeNode();
            if (pikareg.Tyyppi == "Aluekäyttötarkoitus") {
                newsub = comtools.CreateNode(fintxt, short_code + "?" + realValue, fullCode, swetxt, pikareg);
                pikavalinnat.Nodes.Add(newsub);
                newsub.Parent.Tag = "Pikavalinnat";
            }
            else {
                newsub = comtools.CreateNode(fintxt, short_code, fullCode, swetxt, pikareg);
                pikavalinnat.Nodes.Add(newsub);
                newsub.Parent.Tag = "Pikavalinnat";
            }
            return true;
        }
        /// <summary>
        /// Clears Pika first, even if no node is found. It then removes the first Pikavalinnat node
        /// tagged with this regulation and returns at once, so the collection is not changed while
        /// the loop goes on.
        /// </summary>
        public bool poistaPikavalinnasta(Regulation pikareg)
        {
            pikareg.Pika = false;
            foreach (TreeNode node in pikavalinnat.Nodes)
            {
                if (node.Tag == pikareg)
                {
                    pikavalinnat.Nodes.Remove(node);
                    return true;
                }
            }
            return false;
        }
        #endregion


        #region menuItemClose_Click
        /// <summary>
        /// Asks for confirmation only in edit mode, because that is the only time there can be
        /// unsaved changes.
        /// </summary>
        private void menuItemClose_Click(object sender, System.EventArgs e)
        {
            if (designMode == true)
            {
                if (MessageBox.Show("Haluatko varmasti hylätä tekemäsi muutokset?", "",
                    MessageBoxButtons.YesNo) == DialogResult.Yes)
                { Application.Exit(); }
            }
            else { Application.Exit(); }
        }
        #endregion


        #region toolBarButtonSaveToDataBase

        private void ToolBarButtonSaveToDataBase()
        {
            // Validate makes the memo editors' Validated handlers run first, so the selitys texts
            // are word-wrapped before they are read.
            Validate();
            if (MessageBox.Show("Haluatko varmasti tallentaa tekemäsi muutokset tietokantaan?", "",
                    MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                bool isClassified = false;
                // A node must still be selected; a grandparent means the classified view, and that
                // is passed on to ShowSelected after the reload.
                if (tvRegulations.SelectedNode.Parent != null && tvRegulations.SelectedNode.Parent.Parent != null)
                {
                    isClassified = true;
                }

                // The add menu item is disabled throughout an edit session. The pushed new-toggle
                // then decides whether a new regulation is created or the selected one is updated.
                if (menuItemAddAddRegulation.Enabled == false) //New regulation
                {
                    //code generated already in NewBtnClick
                    if (toolBarButtonNewRegToggle.Pushed == true)
                    {
                        Regulation newreg = CreateNewRegulation();
                        if (newreg != null)
                        {
                            SavingDatabase sd = new SavingDatabase();
                            if (sd.NewRegulation(newreg, oConnection) == true)
                            {
                                MessageBox.Show("Tallennettu.", "Muutosten talletus");
                                ClearSelection();
                                // After a successful save the list is reloaded from the database
                                // and redrawn, so the tree matches what was stored before the
                                // regulation is selected again.
                                if (comtools.WriteRegulationsTree(oConnection, ref regus, checkEditTreeClassified.Checked))
                                {
                                    DrawRegulationTree(false);
                                }
                                ShowSelected(newreg, isClassified);
                            }
                            else
                            {
                                MessageBox.Show("Tallennus ei onnistunut.", "Muutosten talletus");
                            }
                        }
                    }
                    else
                    {
                        // Update path: UpdateSelectedRegulation writes the fields into selreg, and
                        // SavingDatabase stores that same object.
                        if (this.UpdateSelectedRegulation() == true)
                        {
                            SavingDatabase sd = new SavingDatabase();
                            if (sd.UpdateRegulation(selreg, oConnection) == true)
                            {
                                MessageBox.Show("Tallennettu.", "Muutosten talletus");
                                ClearSelection();
                                if (comtools.WriteRegulationsTree(oConnection, ref regus, checkEditTreeClassified.Checked))
                                {
                                    DrawRegulationTree(false);
                                }
                                ShowSelected(selreg, isClassified);
                            }
                            else
                            {
                                MessageBox.Show("Tallennus ei onnistunut.", "Muutosten talletus");
                            }
                        }
                    }
                }
                else
                {
                    if (tvRegulations.SelectedNode.Tag != null && tvRegulations.SelectedNode.Tag.GetType() != typeof(string))
                    {
                        if (toolBarButtonModifyToggle.Pushed == true)
                        {
                            CreateNewRegulation();
                        }
                    }
                }
            }
        }
        #endregion toolBarButtonSaveToDataBase


        #region toolBarButtonDiscardChanges
        /// <summary>
        /// After confirmation it leaves edit mode and clears the panel. CheckSelected then finds no
        /// selected node and applies MakeReadOnly, which enables the tree again. Values already
        /// written onto selreg during the edit, such as Pika from the check box or Tyyppi from the
        /// type combo, remain on the object.
        /// </summary>
        private void ToolBarButtonDiscardChanges()
        {
            if (MessageBox.Show("Haluatko varmasti hylätä tekemäsi muutokset?", "",
                MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                designMode = false;
                if (tvRegulations.SelectedNode != null)
                {
                    if (tvRegulations.SelectedNode.Tag != null && tvRegulations.SelectedNode.Tag.GetType() != typeof(string))
                    {
                        ClearSelection();
                    }
                    else
                    {
                        ClearSelection();
                        MakeReadOnly();
                    }
                }
                else
                {
                    ClearSelection();
                    MakeReadOnly();
                }

                toolBarButtonModifyToggle.Pushed = false;
                toolBarButtonNewRegToggle.Pushed = false;

                CheckSelected();
            }
        }
        #endregion

        #region toolBarDatabase_ButtonClick
        private void toolBarDatabase_ButtonClick_1(object sender,
        System.Windows.Forms.ToolBarButtonClickEventArgs e)
        {

            // Buttons are told apart by the Tag strings set in InitializeComponent, which match
            // the button names.
            string tagkey = (string)e.Button.Tag;

            if (tagkey == "toolBarButtonNewRegToggle")
            {
                // The toolbar toggles Pushed itself before this handler runs. When the wizard is
                // cancelled, GenerateNewCode pushes it back out.
                if (toolBarButtonNewRegToggle.Pushed == true)
                {
                    // generate new code using wizard
                    if (this.GenerateNewCode() == true)
                    {
                        designMode = true;

                        toolBarButtonModifyToggle.Pushed = false;
                        toolBarButtonModifyToggle.Enabled = false;
                        CheckSelected();
                        MakeEditableNew();
                    }
                }
                else
                {
                    designMode = false;
                    toolBarButtonModifyToggle.Pushed = false;
                    toolBarButtonModifyToggle.Enabled = true;
                    CheckSelected();
                }
            }

            if (tagkey == "toolBarButtonModifyToggle")
            {
                // selreg must be set; the modify button is only enabled after ShowSelected. A
                // protected code is refused with the message that CheckIfEditAllowed prepared.
                if (CheckIfEditAllowed(selreg.koodi) == true)
                {
                    MessageBox.Show(vakiomaaraysmessage, "Määräyksen muutos");
                    return;
                }
                else
                {
                    if (toolBarButtonModifyToggle.Pushed == true)
                    {
                        designMode = true;

                        toolBarButtonNewRegToggle.Pushed = false;
                        toolBarButtonNewRegToggle.Enabled = false;
                    }
                    else
                    {
                        designMode = false;
                        toolBarButtonNewRegToggle.Pushed = false;
                        toolBarButtonNewRegToggle.Enabled = true;
                    }
                    // CheckSelected applies MakeEditable or MakeEnabledReadOnly to match the
                    // designMode just set.
                    CheckSelected();
                }
            }


            if (tagkey == "toolBarButtonDiscardChanges")
            {
                ToolBarButtonDiscardChanges();
            }

            if (tagkey == "toolBarButtonSaveToDataBase")
            {
                ToolBarButtonSaveToDataBase();
            }
        }
        #endregion


        #region menuItemAddRegulation_Click

        private void menuItemAddRegulation_Click(object sender, System.EventArgs e)
        {
            //Generate new code using wizard
            if (this.GenerateNewCode() == true)
            {
                // lisays stops tvRegulations_AfterSelect from overwriting the fields while the new
                // regulation is set up, and it is reset at the end.
                lisays = true;
                menuItemAddAddRegulation.Enabled = false;
                menuItemEditUpdateRegulation.Enabled = false;
                menuItemDeleteRemoveRegulation.Enabled = false;

                // The new-toggle is pushed in code so that the save handler takes the
                // new-regulation path for this edit.
                toolBarButtonNewRegToggle.Pushed = true;

                if (toolBarButtonNewRegToggle.Pushed == true)
                {
                    designMode = true;

                    toolBarButtonModifyToggle.Pushed = false;
                    toolBarButtonModifyToggle.Enabled = false;
                }
                else
                {
                    designMode = false;
                    toolBarButtonModifyToggle.Pushed = false;
                    toolBarButtonModifyToggle.Enabled = true;
                }
                // CheckDesignmode applies the general editable state, and MakeEditableNew then
                // adjusts it for a new record.
                CheckDesignmode();
                MakeEditableNew();
                lisays = false;
            }
        }
        #endregion


        #region CreateNewRegulation()
        /// <summary>
        /// Validates every field with comtools.CheckString; each failure shows a message and
        /// returns null. The code is "A_" + the text field, so "123-1" becomes "A_123-1". The
        /// regulation is built from the selitys texts, the description string from the parse
        /// methods, the four check boxes and the class selection, and it is not saved here.
        /// </summary>
        private Regulation CreateNewRegulation()
        {
            bool insertionStatus = false;
            string paaluokka = "";
            string aliluokka = "";
            string aliluokkaID = "0";
            string muuttujaId = "";
            string piirtokuvaus = "";
            string code = "A_" + this.txtEditKoodi.Text;
            insertionStatus = comtools.CheckString("newkoodi", code);
            if (insertionStatus == false)
            {
                comtools.ShowMessage("Määräyskoodi");
                return null;
            }

            string finTxt = this.memoEditSelitysFin.Text;
            if (!comtools.CheckString("newfinselite", finTxt))
            {
                comtools.ShowMessage("Liian pitkä");
                return null;
            }
            insertionStatus = comtools.CheckString("newfinselite", finTxt);
            if (insertionStatus == false)
            {
                comtools.ShowMessage("Suomenkielinen teksti");
                return null;
            }

            string sweTxt = this.memoEditSelitysSwe.Text;
            if (!comtools.CheckString("newsweselite", sweTxt))
            {
                comtools.ShowMessage("Liian pitkä");
                return null;
            }
            insertionStatus = comtools.CheckString("newsweselite", sweTxt);
            if (insertionStatus == false)
            {
                comtools.ShowMessage("Ruotsinkielinen teksti");
                return null;
            }

            string infoTxt = this.memoEditInfo.Text;

            insertionStatus = comtools.CheckString("newinfo", infoTxt);
            if (insertionStatus == false)
            {
                comtools.ShowMessage("Infoteksti");
                return null;
            }

            // With no sub-class chosen, the regulation is left unclassified, with empty class
            // texts and sub-class id "0". Otherwise the id is looked up by the sub-class
            // description, and "0" is kept if the lookup fails.
            if (comboBoxEditSubClass.SelectedItem != null)
            {
                paaluokka = comboBoxEditMainClass.SelectedItem.ToString();
                aliluokka = comboBoxEditSubClass.SelectedItem.ToString();
                string tempID = "";
                if (comtools.subclassIdsByDesc.TryGetValue(aliluokka, out tempID))
                    aliluokkaID = tempID;
            }

            if (cmbEditMaaraystyypit.SelectedItem != null)
            {
                muuttujaId = cmbEditMaaraystyypit.SelectedItem.ToString();
                insertionStatus = comtools.CheckString("newmtyyppi", muuttujaId);
                if (insertionStatus == false)
                {
                    comtools.ShowMessage("Määräystyyppi");
                    return null;
                }
                // Area regulations use parsiKuvausKayttotark and every other type uses
                // parsiKuvausMaarays. The error tokens they return become messages here.
                if (muuttujaId != Regulation.Maaraystyyppi.Aluekäyttötarkoitus.ToString())
                {
                    piirtokuvaus = this.parsiKuvausMaarays();
                    if (piirtokuvaus != "numeric")
                    {
                        if (piirtokuvaus != "yli5" && piirtokuvaus != "yli20")
                        {
                            insertionStatus = comtools.CheckString("newkuvaus", piirtokuvaus);
                            if (insertionStatus == false)
                            {
                                comtools.ShowMessage("Kuvaus");
                                return null;
                            }
                        }
                        else
                        {
                            if (piirtokuvaus == "yli5")
                            {
                                MessageBox.Show("\"%s\"-parametrejä on liikaa (max.5 kpl).", "Virhe määräyksen tiedoissa");
                                return null;
                            }
                            if (piirtokuvaus == "yli20")
                            {
                                MessageBox.Show("\"Karttaan tuleva teksti\" -kohdassa on liikaa merkkejä (max.20 kpl).", "Virhe määräyksen tiedoissa");
                                return null;
                            }
                        }
                    }
                    else
                    {
                        MessageBox.Show("\"Kartan tasonimen alkuosa\" -kohtaan voi kirjoittaa vain numeroita.", "Virhe määräyksen tiedoissa");
                        return null;
                    }
                }
                else
                {
                    piirtokuvaus = this.parsiKuvausKayttotark();
                    if (piirtokuvaus == "yli10")
                    {
                        MessageBox.Show("\"Karttaan tuleva teksti\" -kohdassa on liikaa merkkejä (max.10 kpl).", "Virhe määräyksen tiedoissa");
                        return null;
                    }

                    insertionStatus = comtools.CheckString("newkuvaus", piirtokuvaus);
                    if (insertionStatus == false)
                    {
                        comtools.ShowMessage("Kuvaus");
                        return null;
                    }
                }

            }
            else
            {
                MessageBox.Show("Valitse määräystyyppi.", "Virhe määräyksen tiedoissa");
                return null;
            }


            bool pikavalinta = chkEditPikavalinta.Checked;
            bool katkaisuEsto = chkEditKatkaisu.Checked;
            bool kaavakohtainen = checkEditKaavakohtainen.Checked;
            bool passiivinen = checkEditPassiivinen.Checked;

            // At least one of the two selitys texts must be non-empty; this is checked after the
            // other validations.
            if (finTxt == "" && sweTxt == "")
            {
                MessageBox.Show("Selitysteksti tarvitaan (joko suomen- tai ruotsinkielinen", "Virhe määräyksen tiedoissa");
                return null;
            }

            // At this point insertionStatus holds the result of the last CheckString call that ran
            // above.
            if (insertionStatus == true)
            {
                //Luodaan regulationolio keskeneräisilla tiedoilla (osa saadaan vasta regulationin sisältä).
                //  Regulation("Suomenkielinen selitysteksti" , "Arvo" , "Koodi" , "Ruotsinkielinen selitysteksti" , "muuttujat" , "piirtouumaar" , 
                // Pikavalintadata , Katkaisuestodata , Kaavakohtaisuus , Arvo2 , Passiivisuus ,  paaluokka , aliluokka , aliluokkaID , info )

                Regulation newreg = new Regulation(finTxt, "", code, sweTxt, piirtokuvaus, "", pikavalinta,
                    katkaisuEsto, kaavakohtainen, "", passiivinen, paaluokka, aliluokka, aliluokkaID, infoTxt);
                // An area regulation keeps its map text in Arvo with type code "0"; other types
                // keep it in Viite (empty when the field is disabled) and get their code from the
                // type name.
                if (newreg.Tyyppi == Regulation.Maaraystyyppi.Aluekäyttötarkoitus.ToString())
                {
                    //Voisi yhdistää viite ja arvo attribuutit, mutta toistaiseksi se on pidettävä erillään.
                    newreg.Arvo = this.txtEditMuoto.Text;
                    newreg.tyyppiKoodi = "0";
                }
                else
                {
                    if (this.txtEditMuoto.Enabled == true)
                        newreg.Viite = this.txtEditMuoto.Text;
                    else
                        newreg.Viite = "";
                    newreg.tyyppiKoodi = newreg.GetMaaraystyyppiKoodi(muuttujaId);
                    newreg.Tyyppi = muuttujaId;
                }

                return newreg;
            }
            else
            {
                return null;
            }

        }
        #endregion


        #region UpdateSelectedRegulation()
        /// <summary>
        /// Validates the fields and writes them straight into selreg as it goes, so when a later
        /// check fails, the earlier fields have already changed on the object. Pika is not written
        /// here; the check box handler keeps selreg.Pika up to date. Returns true only when the
        /// final check passed.
        /// </summary>
        private bool UpdateSelectedRegulation()
        {
            bool insertionStatus = false;

            string piirtokuvaus = "";

            string finTxt = this.memoEditSelitysFin.Text;
            if (!comtools.CheckString("newfinselite", finTxt))
            {
                comtools.ShowMessage("Liian pitkä");
                return false;
            }
            insertionStatus = comtools.CheckString("newfinselite", finTxt);
            if (insertionStatus == false)
            {
                comtools.ShowMessage("Suomenkielinen teksti");
                return false;
            }
            else
            {
                selreg.finselite = finTxt;
            }

            string sweTxt = this.memoEditSelitysSwe.Text;
            if (!comtools.CheckString("newsweselite", sweTxt))
            {
                comtools.ShowMessage("Liian pitkä");
                return false;
            }
            insertionStatus = comtools.CheckString("newsweselite", sweTxt);
            if (insertionStatus == false)
            {
                comtools.ShowMessage("Ruotsinkielinen teksti");
                return false;
            }
            else
            {
                selreg.sweselite = sweTxt;
            }

            string infoTxt = this.memoEditInfo.Text;
            insertionStatus = comtools.CheckString("newinfo", infoTxt);
            if (insertionStatus == false)
            {
                comtools.ShowMessage("Infoteksti");
                return false;
            }
            else
            {
                selreg.Info = infoTxt;
            }


            // With no type selected, the description is not rebuilt, and insertionStatus keeps the
            // result of the info check.
            if (cmbEditMaaraystyypit.SelectedItem != null)
            {
                if (cmbEditMaaraystyypit.SelectedItem.ToString() != Regulation.Maaraystyyppi.Aluekäyttötarkoitus.ToString())
                {
                    piirtokuvaus = this.parsiKuvausMaarays();
                    if (piirtokuvaus != "numeric")
                    {
                        if (piirtokuvaus != "yli5" && piirtokuvaus != "yli20")
                        {
                            insertionStatus = comtools.CheckString("newkuvaus", piirtokuvaus);
                            if (insertionStatus == false)
                            {
                                comtools.ShowMessage("Kuvaus");
                                return false;
                            }
                        }
                        else
                        {
                            if (piirtokuvaus == "yli5")
                            {
                                MessageBox.Show("\"%s\"-parametrejä on liikaa (max.5 kpl), poista niistä osa.", "Virhe määräyksen tiedoissa");
                                return false;
                            }
                            if (piirtokuvaus == "yli20")
                            {
                                MessageBox.Show("\"Karttaan tuleva teksti\" -kohdassa on liikaa merkkejä (max.20 kpl), poista niistä osa.", "Virhe määräyksen tiedoissa");
                                return false;
                            }
                        }
                    }
                    else
                    {
                        MessageBox.Show("\"Kartan tasonimen alkuosa\" -kohtaan voi kirjoittaa vain numeroita.", "Virhe määräyksen tiedoissa");
                        return false;
                    }
                }
                else
                {
                    piirtokuvaus = this.parsiKuvausKayttotark();
                    insertionStatus = comtools.CheckString("newkuvaus", piirtokuvaus);
                    if (insertionStatus == false)
                    {
                        comtools.ShowMessage("Kuvaus");
                        return false;
                    }
                }
            }

            bool pikavalinta = chkEditPikavalinta.Checked;
            bool katkaisuEsto = chkEditKatkaisu.Checked;
            bool kaavakohtainen = checkEditKaavakohtainen.Checked;


            selreg.Katkaisu = katkaisuEsto;
            selreg.Kaavakohtainen = checkEditKaavakohtainen.Checked;

            selreg.Passiivinen = checkEditPassiivinen.Checked;
            // The class fields are emptied first, so with no sub-class chosen the regulation is
            // saved unclassified.
            selreg.Paaluokka = "";
            selreg.Aliluokka = "";
            selreg.AliluokkaId = "";
            if (comboBoxEditSubClass.SelectedItem != null)
            {
                selreg.Paaluokka = comboBoxEditMainClass.SelectedItem.ToString();
                selreg.Aliluokka = comboBoxEditSubClass.SelectedItem.ToString();
                string tempID = "";
                if (comtools.subclassIdsByDesc.TryGetValue(selreg.Aliluokka, out tempID))
                    selreg.AliluokkaId = tempID;
            }

            if (insertionStatus == true)
            {
                // Asetetaan määräystyypit vielä regulation-olioon.  
                if (selreg.Tyyppi == Regulation.Maaraystyyppi.Aluekäyttötarkoitus.ToString())
                {
                    selreg.Arvo = this.txtEditMuoto.Text;
                    selreg.tyyppiKoodi = "0";
                }
                else
                {
                    selreg.Viite = this.txtEditMuoto.Text;
                    selreg.tyyppiKoodi = selreg.GetMaaraystyyppiKoodi(this.cmbEditMaaraystyypit.SelectedItem.ToString());
                }
                return true;
            }
            else
                return false;

        }
        #endregion


        #region ShowMessage()
        /// <summary>
        /// Builds the generic sentence for the field name and replaces it for "Liian pitkä". Three
        /// names get an extra hint line, and any other name gets only the generic sentence. The
        /// 90-character line length in the hint matches the width the memo Validated handlers wrap
        /// to.
        /// </summary>
        private void ShowMessage(string tallennettava)
        {
            string alku = tallennettava + " ei ole oikeanmuotoinen, eikä sitä voida tallentaa.";
            if (tallennettava == "Liian pitkä")
            {
                alku = "Selitysteksti ei ole oikeanmuotoinen, eikä sitä voida tallentaa.";
            }

            switch (tallennettava)
            {
                case "Määräyskoodi":
                    alku += "\nKoodin pitää alkaa perusmääräyksen numerolla ja jatkua yksilöivällä tunnisteella, esim. 001-1.";
                    break;
                case "Suomenkielinen teksti":
                    alku += "\nMääräyksellä on oltava suomenkielinen selitysteksti.";
                    break;
                case "Liian pitkä":
                    alku += "\nSelitystekstissä on liian pitkiä rivejä, yhden rivin pituus on korkeintaan 90 merkkiä.";
                    break;
            }
            MessageBox.Show(alku, "Virhe määräyksen tiedoissa");
        }
        #endregion


        #region GenerateCode()
        /// <summary>
        /// Opens the UusiMaarays dialog with the current code and the connection. A non-empty
        /// uusikoodi is put into the code box and true is returned. A cancelled or empty result
        /// unpushes the new-toggle and returns false.
        /// </summary>
        private bool GenerateNewCode()
        {
            UusiMaarays maaraysWizard = new UusiMaarays(this.txtEditKoodi.Text, oConnection, "A", -1);
            maaraysWizard.ShowDialog();
            if (maaraysWizard.uusikoodi != "" && maaraysWizard.uusikoodi != null)
            {
                txtEditKoodi.Text = maaraysWizard.uusikoodi;
                return true;
            }
            else
            {
                toolBarButtonNewRegToggle.Pushed = false;
                return false;
            }

        }
        #endregion



        #region MenuDeleteRemoveRegulation_Click
        private void menuItemDeleteRemoveRegulation_Click(object sender, System.EventArgs e)
        {
            if (tvRegulations.SelectedNode == null)
                return;
            // The "$n" suffix is removed from selreg.koodi on the object itself before the
            // protected-code check, because that check compares codes exactly.
            if (selreg.koodi.IndexOf('$') >= 0)
                selreg.koodi = selreg.koodi.Substring(0, selreg.koodi.IndexOf('$'));
            if (CheckIfEditAllowed(selreg.koodi) == true)
            {
                MessageBox.Show(vakiomaaraysmessage, "Määräyksen poisto");
                return;
            }
            else
            {
                if (MessageBox.Show("Haluatko varmasti poistaa määräyksen?", "",
                    MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    SavingDatabase deleting = new SavingDatabase();
                    if (deleting.DeleteFromDatabase(selreg, oConnection) == false)
                    {
                        MessageBox.Show("Poisto ei onnistunut.", "Määräyksen poisto");
                    }
                    else
                    {
                        // After the database delete succeeds, only the selected node and the list
                        // entry are removed; the tree is not reloaded.
                        tvRegulations.SelectedNode.Remove();
                        regus.Remove(selreg);
                        ClearSelection();
                    }
                }
            }
        }

        #endregion


        #region menuItemFileUpdateRegTree_Click
        /// <summary>
        /// Clears the selection and search and locks the panel, then reloads the list from the
        /// database and redraws it.
        /// </summary>
        private void menuItemFileUpdateRegTree_Click(object sender, System.EventArgs e)
        {
            ClearSelection();
            this.txtEditHae.Text = "";
            MakeReadOnly();
            if (comtools.WriteRegulationsTree(oConnection, ref regus, checkEditTreeClassified.Checked))
            {
                DrawRegulationTree(false);
            }
        }
        #endregion

        #region txtEditHae_LostFocus
        /// <summary>
        /// Find words from all regulation fields (can be overridden by clicking clear)
        /// </summary>
        private void txtEditHae_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The placeholder text never starts a search. Any other text, including an empty
            // string, filters the tree; an empty string shows the whole list expanded.
            if (txtEditHae.Text != "Haku...")
                SearchFromRegulationsTree(txtEditHae.Text);
        }
        #endregion

        #region menuItemFileCloseDb_Click
        /// <summary>
        /// Empties the shared list and every tree node, locks the panel and logs off through rdb.
        /// It then puts the menus back in the disconnected state, where only connect is enabled.
        /// </summary>
        private void menuItemFileCloseDb_Click(object sender, System.EventArgs e)
        {
            ClearSelection();
            this.txtEditHae.Text = "";
            arrmaar.Clear();
            arrkayt.Clear();
            if (Regus != null)
            {
                Regus.Clear();
            }
            tvRegulations.Nodes.Clear();
            tvRegulations.Controls.Clear();
            maaraykset.Nodes.Clear();
            tarkoitukset.Nodes.Clear();
            pikavalinnat.Nodes.Clear();
            this.cmbEditLisakoodi.SelectedIndex = -1;
            this.cmbEditLisakoodi.SelectedItem = "";
            MakeReadOnly();
            rdb.Logoff();


            menuItemFileCloseDb.Enabled = false;
            menuItemFileUpdateRegTree.Enabled = false;
            menuItemFileConnect.Enabled = true;
            menuItemShowClearSearch.Enabled = false;
            menuItemFileExport.Enabled = false;
            this.Text = "Beldalio kaavamääräystietokanta";
        }
        #endregion

        #region menuItemFileConnect_Click
        private void menuItemFileConnect_Click(object sender, System.EventArgs e)
        {
            // If logon fails, OpenDatabase closes the whole form. Otherwise the search box gets
            // its placeholder back.
            this.OpenDatabase();
            this.txtEditHae.Text = "Haku...";
        }
        #endregion


        #region menuItemHelpAbout_Click
        private void menuItemHelpAbout_Click(object sender, System.EventArgs e)
        {
            AboutForm ohelp = new AboutForm();
            ohelp.ShowDialog();
        }
        #endregion


        #region menuItemHelpHelp_Click
        private void menuItemHelpHelp_Click(object sender, System.EventArgs e)
        {
            // The help file is looked up in a Help folder one level above the executable's folder.
            string helpfile = System.IO.Path.Combine(Application.StartupPath, "../Help/NP_RegulationEditor.chm");
            Help.ShowHelp(this, helpfile);
        }
        #endregion


        #region menuItemEditDiscardChanges_Click

        private void menuItemEditDiscardChanges_Click(object sender, System.EventArgs e)
        {
            ToolBarButtonDiscardChanges();
        }
        #endregion


        #region menuItemEditSaveChanges_Click

        private void menuItemEditSaveChanges_Click(object sender, System.EventArgs e)
        {
            ToolBarButtonSaveToDataBase();
        }
        #endregion


        #region menuItemShowClearSearch_Click

        private void menuItemShowClearSearch_Click(object sender, System.EventArgs e)
        {
            ClearSearchKey();
        }
        #endregion


        #region menuItemEditUpdateRegulation_Click

        private void menuItemEditUpdateRegulation_Click(object sender, System.EventArgs e)
        {
            if (CheckIfEditAllowed(selreg.koodi) == true)
            {
                MessageBox.Show(vakiomaaraysmessage, "Määräyksen muutos");
            }
            else
            {

                // Enters edit mode for the selected regulation. Both toggles are left unpushed, so
                // the save handler takes the update path.
                designMode = true;

                StoppingEditToolBarButtonsTrue();
                toolBarButtonNewRegToggle.Pushed = false;
                toolBarButtonModifyToggle.Pushed = false;
                menuItemEditUpdateRegulation.Enabled = false;
                menuItemAddAddRegulation.Enabled = false;

                CheckSelected();
            }
        }
        #endregion


        #region cmbEditLisakoodi_SelectedIndexChanged

        /// <summary>
        /// Shows the map drawing preview for the chosen lisakoodi; nothing happens for area
        /// regulations. The row at the combo's SelectedIndex is read from the Muut or the Viiva
        /// dataset, depending on the type, and the image is loaded from images/ under the
        /// executable's folder. A missing file leaves the previous image; no selection shows the
        /// blank image. The type combo must have a selected item.
        /// </summary>
        private void cmbEditLisakoodi_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (cmbEditMaaraystyypit.SelectedItem.ToString() != Regulation.Maaraystyyppi.Aluekäyttötarkoitus.ToString())
            {
                if (cmbEditMaaraystyypit.SelectedItem.ToString() != Regulation.Maaraystyyppi.Viivamääräys.ToString())
                {
                    if (this.cmbEditLisakoodi.SelectedIndex != -1)
                    {
                        string tiedpol = ("images/" + kartanPiirtoKuvausMuutDs1.KartanPiirtoKuvausMuut[this.cmbEditLisakoodi.SelectedIndex].PiirtoKuva);
                        if (File.Exists(Path.Combine(Application.StartupPath, tiedpol)) == true)
                            picBoxKartta.Image = Image.FromFile(Path.Combine(Application.StartupPath, tiedpol));
                    }
                    else
                    {
                        if (File.Exists(Path.Combine(Application.StartupPath, "images/blank.gif")) == true)
                            picBoxKartta.Image = Image.FromFile(Path.Combine(Application.StartupPath, "images/blank.gif"));
                    }
                }
                else
                {
                    if (this.cmbEditLisakoodi.SelectedIndex != -1)
                    {
                        string tiedpol = ("images/" + kartanPiirtoKuvausViivaDs4.KartanPiirtoKuvausViiva[this.cmbEditLisakoodi.SelectedIndex].PiirtoKuva);
                        if (File.Exists(Path.Combine(Application.StartupPath, tiedpol)) == true)
                            picBoxKartta.Image = Image.FromFile(Path.Combine(Application.StartupPath, tiedpol));
                    }
                    else
                    {
                        if (File.Exists(Path.Combine(Application.StartupPath, "images/blank.gif")) == true)
                            picBoxKartta.Image = Image.FromFile(Path.Combine(Application.StartupPath, "images/blank.gif"));
                    }
                }

            }
        }

        #endregion


        #region cmbEditPiirtokuvaus_SelectedIndexChanged

        /// <summary>
        /// Same preview logic as the lisakoodi handler, for the selitysosa drawing in
        /// picBoxSelitys, using the two selitysosa datasets.
        /// </summary>
        private void cmbEditPiirtokuvaus_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (cmbEditMaaraystyypit.SelectedItem.ToString() != Regulation.Maaraystyyppi.Aluekäyttötarkoitus.ToString())
            {
                if (cmbEditMaaraystyypit.SelectedItem.ToString() != Regulation.Maaraystyyppi.Viivamääräys.ToString())
                {
                    if (this.cmbEditPiirtokuvaus.SelectedIndex != -1)
                    {
                        string tiedpol = ("images/" + selitysosanPiirtoKuvausMuutDs1.SelitysosanPiirtoKuvausMuut[this.cmbEditPiirtokuvaus.SelectedIndex].PiirtoKuva);
                        if (File.Exists(Path.Combine(Application.StartupPath, tiedpol)) == true)
                            picBoxSelitys.Image = Image.FromFile(Path.Combine(Application.StartupPath, tiedpol));
                    }
                    else
                    {
                        if (File.Exists(Path.Combine(Application.StartupPath, "images/blank.gif")) == true)
                            picBoxSelitys.Image = Image.FromFile(Path.Combine(Application.StartupPath, "images/blank.gif"));
                    }
                }
                else
                {
                    if (this.cmbEditPiirtokuvaus.SelectedIndex != -1)
                    {
                        string tiedpol = ("images/" + selitysosanPiirtoKuvausViivaDs2.SelitysosanPiirtoKuvausViiva[this.cmbEditPiirtokuvaus.SelectedIndex].PiirtoKuva.ToString());
                        if (File.Exists(Path.Combine(Application.StartupPath, tiedpol)) == true)
                            picBoxSelitys.Image = Image.FromFile(Path.Combine(Application.StartupPath, tiedpol));
                    }
                    else
                    {
                        if (File.Exists(Path.Combine(Application.StartupPath, "images/blank.gif")) == true)
                            picBoxSelitys.Image = Image.FromFile(Path.Combine(Application.StartupPath, "images/blank.gif"));
                    }
                }
            }
        }

        #endregion


        #region menuItemToolsStatus_Click

        private void menuItemToolsStatus_Click(object sender, System.EventArgs e)
        {
            StatusForm os = new StatusForm("");
            os.ShowDialog();
        }

        #endregion


        #region tvRegulations_MouseDown

        private void tvRegulations_MouseDown(object sender,
            System.Windows.Forms.MouseEventArgs e)
        {
            // Right-clicking first selects the node under the pointer, which raises AfterSelect
            // and so updates selreg and the panel. GetNodeAt returns null over an empty area.
            if (e.Button == MouseButtons.Right)
            {
                tvRegulations.SelectedNode = tvRegulations.GetNodeAt(e.X, e.Y);
                ShowContextMenuTvRegulations(e);
            }
        }

        #endregion


        #region ShowContextMenuTvRegulations()

        /// <summary>
        /// The tree's context menu is rebuilt on every right click from clones of the three
        /// main-menu items, so each clone carries that item's current Enabled state and its Click
        /// handler.
        /// </summary>
        private void ShowContextMenuTvRegulations(MouseEventArgs e)
        {
            contextMenuInTree.MenuItems.Clear();
            contextMenuInTree.MenuItems.Add(menuItemAddAddRegulation.CloneMenu());
            contextMenuInTree.MenuItems.Add(menuItemEditUpdateRegulation.CloneMenu());
            contextMenuInTree.MenuItems.Add(menuItemDeleteRemoveRegulation.CloneMenu());
        }

        #endregion


        #region menuItemToolsTransExport_Click_1

        /// <summary>
        /// Runs the three DatabaseFile export steps in order, each only if the one before it
        /// returned true; the success message appears only after all three succeed.
        /// </summary>
        private void menuItemToolsTransExport_Click_1(object sender, System.EventArgs e)
        {
            bool isok = false;
            bool iscompleted = false;

            DatabaseFile datfile = new DatabaseFile();
            if (datfile.GetDataVidkaSeli())
            {
                isok = datfile.GetDataVidkaType();
            }
            if (isok)
            {
                iscompleted = datfile.GetDataBaseName("");
            }
            if (iscompleted)
            {
                MessageBox.Show("Tiedonsiirto tiedostoon onnistui.", "Tiedonsirto");
            }
        }

        #endregion


        #region menuItemToolsTransImport_Click

        private void menuItemToolsTransImport_Click(object sender, System.EventArgs e)
        {
        }
        #endregion


        #region menuIteToolsTransImportAll_Click

        /// <summary>
        /// The status text is always shown. A status containing "Keskeytettiin" returns without
        /// reloading; any other status resets the panel and reloads the tree from the database.
        /// </summary>
        private void menuIteToolsTransImportAll_Click(object sender, System.EventArgs e)
        {
            DatabaseFile datfile = new DatabaseFile();
            string status = datfile.FindXmlFile("A", -1, "");

            MessageBox.Show(status, "Tiedonsirto");
            if (status.Contains("Keskeytettiin"))
            {
                return;
            }
            else
            {
                ClearSelection();
                this.txtEditHae.Text = "Haku...";
                MakeReadOnly();
                if (comtools.WriteRegulationsTree(oConnection, ref regus, checkEditTreeClassified.Checked))
                {
                    DrawRegulationTree(false);
                }
            }
        }
        #endregion


        #region menuIteToolsTransImportNew_Click

        /// <summary>
        /// Same flow as the import-all handler, with mode "uusi".
        /// </summary>
        private void menuIteToolsTransImportNew_Click(object sender, System.EventArgs e)
        {
            DatabaseFile datfile = new DatabaseFile();
            string status = datfile.FindXmlFile("A", -1, "uusi");
            MessageBox.Show(status, "Tiedonsirto");
            if (status.Contains("Keskeytettiin"))
            {
                return;
            }
            else
            {
                ClearSelection();
                this.txtEditHae.Text = "Haku...";
                MakeReadOnly();
                if (comtools.WriteRegulationsTree(oConnection, ref regus, checkEditTreeClassified.Checked))
                {
                    DrawRegulationTree(false);
                }
            }
        }

        #endregion


        #region menuIteToolsTransImportNewAndChanged_Click

        /// <summary>
        /// Same flow as the import-all handler, with mode "vanha".
        /// </summary>
        private void menuIteToolsTransImportNewAndChanged_Click(object sender, System.EventArgs e)
        {
            DatabaseFile datfile = new DatabaseFile();
            string status = datfile.FindXmlFile("A", -1, "vanha");
            MessageBox.Show(status, "Tiedonsirto");
            if (status.Contains("Keskeytettiin"))
            {
                return;
            }
            else
            {
                ClearSelection();
                this.txtEditHae.Text = "Haku...";
                MakeReadOnly();
                if (comtools.WriteRegulationsTree(oConnection, ref regus, checkEditTreeClassified.Checked))
                {
                    DrawRegulationTree(false);
                }
            }
        }

        #endregion


        #region memoEditSelitysFin_Validated, memoEditSelitysSwe_Validated, wordwrapping
        /// <summary>
        /// Definition wordwrapping is in CommonTools.cs
        /// </summary>
        private void memoEditSelitysFin_Validated(object sender, EventArgs e)
        {
            // Line ends are reduced to "\n", the text is wrapped at 90 characters and converted
            // back to "\r\n". The editor's text is replaced only when wrapping changed it.
            string teksti = this.memoEditSelitysFin.Text.Replace("\r", "");
            teksti = CommonTools.DoWordWrap(90, teksti);
            teksti = teksti.Replace("\n", "\r\n");
            if (teksti != this.memoEditSelitysFin.Text)
                this.memoEditSelitysFin.Text = teksti;
        }

        private void memoEditSelitysSwe_Validated(object sender, EventArgs e)
        {
            // Same wrapping as for the Finnish text, applied to the Swedish selitys.
            string teksti = this.memoEditSelitysSwe.Text.Replace("\r", "");
            teksti = CommonTools.DoWordWrap(90, teksti);
            teksti = teksti.Replace("\n", "\r\n");
            if (teksti != this.memoEditSelitysSwe.Text)
                this.memoEditSelitysSwe.Text = teksti;
        }
        #endregion


        #region menuItemFileExport_Click

        private void menuItemFileExport_Click(object sender, System.EventArgs e)
        {
            MessageBox.Show("Kirjoitetaan luettelo määräyksistä puolipisteillä eroteltuna CSV-muotoon." +
                            "\nVoidaan tarkastella esimerkiksi Excel-ohjelmalla.", "Tiedonsirto");

            System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            saveFileDialog.DefaultExt = "csv";
            saveFileDialog.FileName = "Määräysluettelo.csv";
            saveFileDialog.Filter = "CSV (*.csv)|*.csv";
            saveFileDialog.Title = "Valitse tiedosto, johon kirjoitetaan luettelo määräyksistä";
            if (saveFileDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                return;

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.AppendFormat("Määräysnumero;Karttaan tuleva teksti;Merkinnän selitys;Förklaring\n");
            int count = 0;

            // Only the first two top-level nodes are read, and only their direct children whose
            // Tag is a Regulation are written. In the unclassified view this leaves Pikavalinnat
            // out, since it is added third.
            for (int i = 0; i < tvRegulations.Nodes.Count; ++i)
            {
                // Ignore pikavalinnat
                if (i >= 2)
                    break;

                foreach (TreeNode node in tvRegulations.Nodes[i].Nodes)
                {
                    Regulation reg = node.Tag as Regulation;
                    if (reg != null)
                    {
                        // Only the code before the first '$' is written. The text column uses
                        // Viite, and falls back to Arvo when Viite is empty and Arvo has no '$'.
                        string[] koodit = reg.Koodi.Split(new char[] { '$' });
                        string teksti = reg.Viite;
                        if (teksti == "" && reg.Arvo.IndexOf('$') < 0)
                            teksti = reg.Arvo;

                        sb.AppendFormat("\"{0}\";\"{1}\";\"{2}\";\"{3}\"\n", koodit[0], teksti, reg.finSelite, reg.sweSelite);
                        ++count;
                    }
                }
            }

            try
            {
                // The file is written in Windows-1252. Any failure while opening or writing, such
                // as a file locked by another program, ends in the error message.
                using (StreamWriter write = new StreamWriter(saveFileDialog.FileName, false, System.Text.Encoding.GetEncoding("Windows-1252")))
                {
                    write.Write(sb.ToString());
                    MessageBox.Show(string.Format("Kirjoitettu tiedostoon luettelo {0} määräyksestä.", count), "Tiedonsirto");
                }
            }
            catch
            {
                MessageBox.Show("Virhe tiedoston kirjoituksessa.", "Tiedonsirto");
            }
        }
        #endregion

        /// <summary>
        /// A cleared combo gives null here, and InitializeCmbSubClass then leaves the sub-class
        /// list empty.
        /// </summary>
        private void comboBoxEditMainClass_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The selected item is used, not the highlighted part of the editor text.
            InitializeCmbSubClass(comboBoxEditMainClass.SelectedItem as string);
        }

        private void checkEditTreeClassified_CheckedChanged(object sender, EventArgs e)
        {
            // The classified flag is passed to WriteRegulationsTree, so the list is reloaded from
            // the database, not only redrawn. The tree is disabled while that runs.
            this.tvRegulations.Enabled = false;
            if (comtools.WriteRegulationsTree(oConnection, ref regus, checkEditTreeClassified.Checked))
            {
                DrawRegulationTree(false);
            }
            this.tvRegulations.Enabled = true;
        }

        #region Properties

        /// <summary>
        /// Static, and set to true by the constructor; the constructor checks it to decide whether
        /// the classification controls are hidden.
        /// </summary>
        public static bool torsaniaversio;
        private CommonTools comtools;
        private MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem menuItem29;
        private System.Windows.Forms.MenuItem menuItem32;
        public System.Windows.Forms.ToolBarButton toolBarButtonModifyToggle;
        public System.Windows.Forms.ToolBarButton toolBarButtonDiscardChanges;
        public System.Windows.Forms.ToolBarButton toolBarButtonSaveToDataBase;
        private ImageList imageListMain;

        private System.Windows.Forms.MenuItem menuIteToolsTransImportAll;

        private System.Windows.Forms.TreeView treeViewRegulations;

        public static string userName;
        public static string passWord;
        public static string databaseName;
        public static string textLanguage;
        /// <summary>
        /// Static connection set by OpenDatabase from rdb.Logon. Every load, save and delete in
        /// this form uses it.
        /// </summary>
        public static OracleConnection oConnection;
        public static string userLanguage;
        public static string dbVersion;
        public static string dbType;
        public static string dbLanguage;
        public static string dbInfo;
        public static string rootDirectory;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolBarButton toolBarButtonNewRegToggle;
        private System.Windows.Forms.Label lblHelper;
        private System.Windows.Forms.MenuItem menuItemFile;
        private System.Windows.Forms.MenuItem menuItemFileCloseDb;
        private System.Windows.Forms.MenuItem menuItemFileClose;
        private System.Windows.Forms.MenuItem menuItemEdit;
        private System.Windows.Forms.MenuItem menuItemEditUpdateRegulation;
        private System.Windows.Forms.MenuItem menuItemEditDiscardChanges;
        private System.Windows.Forms.MenuItem menuItemEditSaveChanges;
        private System.Windows.Forms.MenuItem menuItemShow;
        private System.Windows.Forms.MenuItem menuItemShowClearSearch;
        private System.Windows.Forms.MenuItem menuItemAdd;
        private System.Windows.Forms.MenuItem menuItemAddAddRegulation;
        private System.Windows.Forms.MenuItem menuItemDelete;
        private System.Windows.Forms.MenuItem menuItemDeleteRemoveRegulation;
        private System.Windows.Forms.MenuItem menuItemTools;
        private System.Windows.Forms.MenuItem menuItemHelp;
        private System.Windows.Forms.MenuItem menuItemHelpHelp;
        private System.Windows.Forms.MenuItem menuItemHelpAbout;

        private System.Windows.Forms.MenuItem menuItemFileConnect;
        private System.Windows.Forms.MenuItem menuItemFileUpdateRegTree;

        /// <summary>
        /// Static text holding the connection's display name, set together with the window title.
        /// </summary>
        public static string tietoKanta;	//Database name

        private System.Data.DataTable dataTableKartanPiirtoKuvaus;
        private System.Data.DataColumn dataColPiirtokoodi;
        private System.Data.DataColumn dataColPiirtokuvaus;

        private SelitysosanPiirtoKuvausViivaDs selitysosanPiirtoKuvausViivaDs2;
        private SelitysosanPiirtoKuvausMuutDs selitysosanPiirtoKuvausMuutDs1;

        private KartanPiirtoKuvausMuutDs kartanPiirtoKuvausMuutDs1;
        private KartanPiirtoKuvausViivaDs kartanPiirtoKuvausViivaDs2;
        private KartanPiirtoKuvausViivaDs kartanPiirtoKuvausViivaDs1;
        private KartanPiirtoKuvausViivaDs kartanPiirtoKuvausViivaDs4;
        private MenuItem menuItemFileViiva1;
        private MenuItem menuItemFileViiva2;
        private MenuItem menuItemToolsStatus;

        private DataSet dataSetRegulations;
        private DataTable dataTableRegulations;
        private MenuItem menuItemToolsViiva1;
        /// <summary>
        /// Flag from the last search; DrawRegulationTree receives its own argument and does not
        /// read this field.
        /// </summary>
        private bool haettu = false;
        /// <summary>
        /// Handles logon, logoff and the database version and user details that OpenDatabase reads.
        /// </summary>
        private RegulationEditorDatabase rdb = new RegulationEditorDatabase();
        private MenuItem menuItemToolsTrans;
        private MenuItem menuItemToolsTransExport;
        private MenuItem menuItemToolsTransImport;
        
        public ContextMenu contextMenuInTree;

        private MenuItem menuIteToolsTransImportNew;
        private MenuItem menuIteToolsTransImportNewAndChanged;

        /// <summary>
        /// True from the start of an edit until save or discard. CheckDesignmode, CheckSelected and
        /// the close handler read it to decide the panel state and whether to confirm.
        /// </summary>
        private static bool designMode = false;
        /// <summary>
        /// True only while menuItemAddRegulation_Click runs, so that tvRegulations_AfterSelect
        /// skips its work.
        /// </summary>
        private static bool lisays = false;

        /// <summary>
        /// The regulation currently shown. It is set in tvRegulations_AfterSelect and not cleared
        /// by ClearSelection, and the toolbar, delete, save and type-combo handlers use it
        /// directly.
        /// </summary>
        private Regulation selreg;
        /// <summary>
        /// Filled by CheckIfEditAllowed when a protected code is found, and shown by the handler
        /// that asked.
        /// </summary>
        private string vakiomaaraysmessage = "";
        private string kannannimi = "";
        private SavingDatabase saving;
        private MenuItem menuItemFileExport;
        private GroupBox groupBoxKartta;
        private PictureBox picBoxKartta;
        private DevExpress.XtraEditors.SimpleButton sBtHae;
        private System.Windows.Forms.Label lblMaaraysKoodi;
        private System.Windows.Forms.Label lblSelitysS;
        private System.Windows.Forms.Label lblSelitysR;
        private System.Windows.Forms.Label lblTyyppi;
        private System.Windows.Forms.GroupBox groupBxTeksti;
        private System.Windows.Forms.Label lblPiirto;
        private System.Windows.Forms.Label lblTaso;
        private System.Windows.Forms.Label lblKorkeus;
        private System.Windows.Forms.Label lblLisakoodi;
        private System.Windows.Forms.Label lblMuoto;

        private DevExpress.XtraEditors.ComboBoxEdit cmbEditPiirtokuvaus;
        private DevExpress.XtraEditors.TextEdit txtEditMuoto;
        private DevExpress.XtraEditors.TextEdit txtEditTaso;
        private DevExpress.XtraEditors.TextEdit txtEditKorkeus;
        private DevExpress.XtraEditors.ComboBoxEdit cmbEditMaaraystyypit;
        private DevExpress.XtraEditors.MemoEdit memoEditSelitysFin;
        private DevExpress.XtraEditors.MemoEdit memoEditSelitysSwe;
        private DevExpress.XtraEditors.CheckEdit chkEditPikavalinta;
        private DevExpress.XtraEditors.TextEdit txtEditKoodi;
        private DevExpress.XtraEditors.ComboBoxEdit cmbEditLisakoodi;
        private System.Windows.Forms.GroupBox groupBoxSelitys;
        private System.Windows.Forms.PictureBox picBoxSelitys;
        private DevExpress.XtraEditors.CheckEdit chkEditKatkaisu;
        private DevExpress.XtraEditors.CheckEdit checkEditPassiivinen;
        private DevExpress.XtraEditors.SplitContainerControl splitPysty;
        private DevExpress.XtraEditors.SplitContainerControl splitVaaka;
        private DevExpress.XtraEditors.SimpleButton sBtClear;
        private DevExpress.XtraEditors.TextEdit txtEditHae;

        private System.Windows.Forms.TreeView tvRegulations;
        private DevExpress.XtraEditors.ComboBoxEdit comboBoxEditSubClass;
        private DevExpress.XtraEditors.ComboBoxEdit comboBoxEditMainClass;
        private System.Windows.Forms.Label lblClassification;
        private DevExpress.XtraEditors.CheckEdit checkEditKaavakohtainen;
        private System.Windows.Forms.Label lblInfo;
        private DevExpress.XtraEditors.MemoEdit memoEditInfo;
        private DevExpress.XtraEditors.CheckEdit checkEditTreeClassified;
        private ToolBar toolBarDatabase;

        /// <summary>
        /// Static list of every loaded regulation, filled by reference from
        /// CommonTools.WriteRegulationsTree.
        /// </summary>
        public static List<Regulation> regus;
        /// <summary>
        /// Static list of the regulations matched by the last search, reused on each search.
        /// </summary>
        public static List<Regulation> haetutRegus;
        public static int regulationsCount;
        public static DateTime dataTime;
        private ArrayList arrmaar = new ArrayList();
        private ArrayList arrkayt = new ArrayList();
        private ArrayList tulokset = new ArrayList();
        /// <summary>
        /// The group nodes are kept for the form's lifetime. DrawRegulationTree empties them,
        /// resets their Text and Tag and adds them again on every redraw.
        /// </summary>
        private TreeNode tarkoitukset = new TreeNode();
        private TreeNode maaraykset = new TreeNode();
        private TreeNode classified = new TreeNode();
        private TreeNode pikavalinnat = new TreeNode();

        /// <summary>
        /// Guards tvRegulations_AfterSelect while ShowSelected changes the selection itself.
        /// </summary>
        private static bool isSelecting = false;

        //Database version
        public static string tietoKantaVersio;
        #endregion



    }
}
