/*
 * Shows a Windows Forms dialog for viewing and editing the general details of an area plan. Each
 * public string property reads or writes one control directly: text boxes and date pickers through
 * their Text, combo boxes through their selected index written as a decimal string. Callers should
 * run FillComboLists before the index setters, because a combo box rejects an index past its item
 * count. IsNew and IsGeneralPlan should also be set before showing the dialog, since the Load
 * handler reads them once. The window position is restored from the current user's registry on
 * load and saved there on closing.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;

using Autodesk.AutoCAD.ApplicationServices;
using Data = Autodesk.AutoCAD.DatabaseServices;
using Geometry = Autodesk.AutoCAD.Geometry;
using Runtime = Autodesk.AutoCAD.Runtime;
using Microsoft.Win32;



namespace AreaPlanningDatabase
{
	public class AreaPlanInfoDialog : System.Windows.Forms.Form
	{
		/// <summary>
		/// Registry subkey under the current user's hive that holds the X and Y values written by
		/// SavePosition and read by RestorePosition.
		/// </summary>
		public static string keyName = @"Software\CyvoVo\Beldalio\FinnishValuePack\AreaPlanInfoDialog";
		/// <summary>
		/// Read only in OnDialogLoad; with the default false the plan identifier box is locked on
		/// load.
		/// </summary>
		private bool isNew;

		System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Label labelKieli2;
		private System.Windows.Forms.Label labelKieli1;
		private System.Windows.Forms.Label labelKaavatunnus;
		private System.Windows.Forms.TextBox textBoxKaavatunnus;
		private System.Windows.Forms.TextBox textBoxArkistotunnus;
		private System.Windows.Forms.Label labelArkistotunnus;
		private System.Windows.Forms.TextBox textBoxKaavanimi1;
		private System.Windows.Forms.Label labelKaavannimi1;
		private System.Windows.Forms.TextBox textBoxKaavanimi2;
		private System.Windows.Forms.Label labelKaavanimi2;
		private System.Windows.Forms.TextBox textBoxLaatija;
		private System.Windows.Forms.Label labelLaatija;
		private System.Windows.Forms.TextBox textBoxHyvaksyja;
		private System.Windows.Forms.Label labelHyvaksyja;
		private System.Windows.Forms.Label labelVoimaantulo;
		private DateTimePicker dateTimePickerVoimaantulo;
		private System.Windows.Forms.Label labelHyvaksyminen;
		private DateTimePicker dateTimePickerHyvaksyminen;
		private System.Windows.Forms.Label labelVireilletulo;
		private DateTimePicker dateTimePickerVireilletulo;
		private System.Windows.Forms.TextBox textBoxKuntakoodi;
		private System.Windows.Forms.Label labelKuntakoodi;
		private System.Windows.Forms.Label labelNahtavillealku;
		private System.Windows.Forms.Label labelNahtavilleloppu;
		private DateTimePicker dateTimePickerNahtavillealku;
		private DateTimePicker dateTimePickerNahtavilleloppu;
		private System.Windows.Forms.Label labelMaarayskirjasto;
		private System.Windows.Forms.TextBox textBoxMerkkikokoelma;
		private System.Windows.Forms.Label labelMerkkikokoelma;
		private System.Windows.Forms.Label labelKaavanTyyppi;
		private System.Windows.Forms.Label labelKaavanVaihe;
		private System.Windows.Forms.Button buttonOk;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Label labelVersio;
		private System.Windows.Forms.TextBox textBoxVersio;
		private System.Windows.Forms.ComboBox comboBoxMaarayskirjasto;
		private System.Windows.Forms.ComboBox comboBoxKaavanTyyppi;
		private System.Windows.Forms.ComboBox comboBoxKaavanVaihe;
		private System.Windows.Forms.ComboBox comboBoxKieli1;
		private System.Windows.Forms.ComboBox comboBoxKieli2;
		private System.Windows.Forms.Label labelObligatoryInfo;
		private System.Windows.Forms.ComboBox comboBoxMaanalaisuus;
		private System.Windows.Forms.Label labelMaanalaisuus;
		private System.Windows.Forms.ComboBox comboBoxOikeusvaikutteisuus;
		private System.Windows.Forms.Label labelOikeusvaikutteisuus;

		/// <summary>
		/// The handlers are attached after InitializeComponent, so the controls they touch already
		/// exist when Load or FormClosing fires.
		/// </summary>
		public AreaPlanInfoDialog()
		{
			InitializeComponent();

			this.Load += this.OnDialogLoad;
			this.FormClosing += this.OnDialogClosing;
		}

		/// <summary>
		/// Read once on load to switch the dialog to general plan wording and to hide the
		/// regulation library choice; changing it after the dialog is shown has no effect.
		/// </summary>
		public bool IsGeneralPlan { get; set; } = false;

		/// <summary>
		/// The getter yields "-1" when nothing is selected. The setter ignores text that does not
		/// parse and any negative index, so "-1" keeps the current selection, while "2" selects the
		/// third item and needs at least three items loaded.
		/// </summary>
		public String Kieli1 {
			get { return comboBoxKieli1.SelectedIndex.ToString(); }
			set { 
				int index = 0;
				if (int.TryParse(value, out index))
					if (index >= 0)
						comboBoxKieli1.SelectedIndex = index; 
			}
		}

		public String Kieli2 {
			get { return comboBoxKieli2.SelectedIndex.ToString(); }
			set { 
				int index = 0;
				if (int.TryParse(value, out index))
					if (index >= 0)
						comboBoxKieli2.SelectedIndex = index; 
			}
		}

		public String Kaavatunnus {
			get { return this.textBoxKaavatunnus.Text; }
			set { this.textBoxKaavatunnus.Text = value; }
		}
		
		public String Versio {
			get { return this.textBoxVersio.Text; }
			set { this.textBoxVersio.Text = value; }
		}

		public String Arkistotunnus {
			get { return this.textBoxArkistotunnus.Text; }
			set { this.textBoxArkistotunnus.Text = value; }
		}

		public String Kaavanimi1 {
			get { return this.textBoxKaavanimi1.Text; }
			set { this.textBoxKaavanimi1.Text = value; }
		}

		public String Kaavanimi2 {
			get { return this.textBoxKaavanimi2.Text; }
			set { this.textBoxKaavanimi2.Text = value; }
		}

		public String Kaavanlaatija {
			get { return this.textBoxLaatija.Text; }
			set { this.textBoxLaatija.Text = value; }
		}

		public String Hyvaksyja {
			get { return this.textBoxHyvaksyja.Text; }
			set { this.textBoxHyvaksyja.Text = value; }
		}

		/// <summary>
		/// The date getters return the picker's text in Short format, which follows the current
		/// culture, so the same date can give different strings on different machines.
		/// </summary>
		public string Vireilletulopvm {
			get { return dateTimePickerVireilletulo.Text; }
			set { this.dateTimePickerVireilletulo.Text = value; }
		}

		public string Hyvaksymispvm {
			get { return dateTimePickerHyvaksyminen.Text; }
			set { this.dateTimePickerHyvaksyminen.Text = value; }
		}
			
		public string Voimaantulopvm {
			get { return dateTimePickerVoimaantulo.Text; }
			set { this.dateTimePickerVoimaantulo.Text = value; }
		}

		public string Kuntakoodi {
			get { return this.textBoxKuntakoodi.Text; }
			set { this.textBoxKuntakoodi.Text = value; }
		}

		public string Kaavanvaihe {
			get { return comboBoxKaavanVaihe.SelectedIndex.ToString(); }
			set {
				int index = 0;
				if (int.TryParse (value, out index))
					if (index >= 0)
						comboBoxKaavanVaihe.SelectedIndex = index;
			}
		}

		public string Kaavatyyppi {
			get { return comboBoxKaavanTyyppi.SelectedIndex.ToString(); }
			set {
				int index = 0;
				if (int.TryParse (value, out index))
					if (index >= 0)
						comboBoxKaavanTyyppi.SelectedIndex = index;
			}
		}

		/// <summary>
		/// Unlike the other index setters there is no negative check here, so "-1" clears the
		/// selection instead of being ignored.
		/// </summary>
		public string Maanalaisuus {
			get { return comboBoxMaanalaisuus.SelectedIndex.ToString (); }
			set {
				int index = 0;
				if (int.TryParse (value, out index)) {
					comboBoxMaanalaisuus.SelectedIndex = index;
				}
			}
		}

		/// <summary>
		/// Same rule as Maanalaisuus: any parsed value, including -1, goes straight to
		/// SelectedIndex.
		/// </summary>
		public string Oikeusvaikutteisuus {
			get { return comboBoxOikeusvaikutteisuus.SelectedIndex.ToString (); }
			set {
				int index = 0;
				if (int.TryParse (value, out index)) {
					comboBoxOikeusvaikutteisuus.SelectedIndex = index;
				}
			}
		}

		public string Nahtavillealkupvm {
			get { return dateTimePickerNahtavillealku.Text; }
			set { this.dateTimePickerNahtavillealku.Text = value; }
		}
			
		public string Nahtavillaviimpvm {
			get { return dateTimePickerNahtavilleloppu.Text; }
			set { this.dateTimePickerNahtavilleloppu.Text = value; }
		}

		public string Kaavamerkkikokoelma {
			get { return textBoxMerkkikokoelma.Text;  }
			set { textBoxMerkkikokoelma.Text = value; }
		}

		public string Kaavamaarayskirjasto {
			get { return comboBoxMaarayskirjasto.SelectedIndex.ToString();  }
			set { 
				int index = 0;
				if (int.TryParse (value, out index))
					if (index >= 0)
						comboBoxMaarayskirjasto.SelectedIndex = index; 
			}
		}

		public bool IsNew {
			get { return isNew;  }
			set { isNew = value; }
		}

		/// <summary>
		/// RestorePosition runs first so the saved location applies before the form is first drawn.
		/// The general plan branch drops the asterisk from the type label, which by the
		/// obligatory-info note marks that field as no longer required.
		/// </summary>
		private void OnDialogLoad (object sender, System.EventArgs e)
		{
			RestorePosition ();
			if (!isNew) {
				// muutos tunnuksiin vain jos uusi kaava
				textBoxKaavatunnus.Enabled = false;
				textBoxVersio.Enabled = true;
			}
			if (IsGeneralPlan) {
				Text = "Yleiskaavan yleistiedot";
				labelLaatija.Text = "Laatija";

				this.labelMaarayskirjasto.Visible = false;
				this.comboBoxMaarayskirjasto.Visible = false;
				this.labelKaavanTyyppi.Text = "Kaavan tyyppi";
			}
		}

		private void OnDialogClosing(object sender, System.EventArgs e)
		{
			// Only a normal window's position is stored, so coordinates of a minimized or
			// maximized window are never saved.
			if (WindowState == FormWindowState.Normal)
				SavePosition();
		}
		
		/// <summary>
		/// Every failure is swallowed: a missing key makes regKey null and the access throws, and a
		/// value that is not an int fails the cast. Either way the default location stays.
		/// </summary>
		public void RestorePosition()
		{
			try {
				RegistryKey regKey = Registry.CurrentUser.OpenSubKey(keyName);
				DesktopLocation = new Point ((int)regKey.GetValue ("X"), (int)regKey.GetValue ("Y"));
			} catch {
				// no problem
			}
		}

		public void SavePosition()
		{
			// CreateSubKey opens the key if it exists or creates it otherwise, so the first save
			// also creates the path RestorePosition reads.
			RegistryKey regKey = Registry.CurrentUser.CreateSubKey(keyName);
			regKey.SetValue("X", DesktopLocation.X);
			regKey.SetValue("Y", DesktopLocation.Y);
		}

		/// <summary>
		/// Clearing the items also clears each selection, so any index set through the properties
		/// before this call is lost. Both language boxes get the same list, so an index means the
		/// same language in either. Only the underground box is preselected at 0, which throws if
		/// its array is empty; the others stay at -1 until a setter runs.
		/// </summary>
		public void FillComboLists (string[] kieliValues, string[] kaavanTyyppiValues, string[] kaavanVaiheValues, string[] maarayskirjastoValues, string[] undergroundStatuses, string[] legalityStatuses)
		{
			this.comboBoxKieli1.Items.Clear ();
			this.comboBoxKieli1.Items.AddRange (kieliValues);
			this.comboBoxKieli2.Items.Clear ();
			this.comboBoxKieli2.Items.AddRange (kieliValues);

			this.comboBoxKaavanTyyppi.Items.Clear ();
			this.comboBoxKaavanTyyppi.Items.AddRange (kaavanTyyppiValues);

			this.comboBoxKaavanVaihe.Items.Clear ();
			this.comboBoxKaavanVaihe.Items.AddRange (kaavanVaiheValues);

			this.comboBoxMaarayskirjasto.Items.Clear ();
			this.comboBoxMaarayskirjasto.Items.AddRange (maarayskirjastoValues);

			this.comboBoxMaanalaisuus.Items.Clear ();
			this.comboBoxMaanalaisuus.Items.AddRange (undergroundStatuses);
			this.comboBoxMaanalaisuus.SelectedIndex = 0;

			this.comboBoxOikeusvaikutteisuus.Items.Clear ();
			this.comboBoxOikeusvaikutteisuus.Items.AddRange (legalityStatuses);
		}

  		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The components container is disposed only on an explicit Dispose call, not from the
			// finalizer path.
			if( disposing )
			{
				if(components != null) components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Designer layout. The MaxLength values cap the typed input, for example 3 characters for
		/// the municipality code and 20 for the plan identifier. OK and Cancel return their
		/// DialogResult without any field check.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AreaPlanInfoDialog));
			this.labelKieli1 = new System.Windows.Forms.Label();
			this.labelKieli2 = new System.Windows.Forms.Label();
			this.labelKaavatunnus = new System.Windows.Forms.Label();
			this.textBoxKaavatunnus = new System.Windows.Forms.TextBox();
			this.textBoxArkistotunnus = new System.Windows.Forms.TextBox();
			this.labelArkistotunnus = new System.Windows.Forms.Label();
			this.textBoxKaavanimi1 = new System.Windows.Forms.TextBox();
			this.labelKaavannimi1 = new System.Windows.Forms.Label();
			this.textBoxKaavanimi2 = new System.Windows.Forms.TextBox();
			this.labelKaavanimi2 = new System.Windows.Forms.Label();
			this.textBoxLaatija = new System.Windows.Forms.TextBox();
			this.labelLaatija = new System.Windows.Forms.Label();
			this.textBoxHyvaksyja = new System.Windows.Forms.TextBox();
			this.labelHyvaksyja = new System.Windows.Forms.Label();
			this.labelVoimaantulo = new System.Windows.Forms.Label();
			this.labelHyvaksyminen = new System.Windows.Forms.Label();
			this.labelVireilletulo = new System.Windows.Forms.Label();
			this.textBoxKuntakoodi = new System.Windows.Forms.TextBox();
			this.labelKuntakoodi = new System.Windows.Forms.Label();
			this.labelNahtavillealku = new System.Windows.Forms.Label();
			this.labelNahtavilleloppu = new System.Windows.Forms.Label();
			this.labelMaarayskirjasto = new System.Windows.Forms.Label();
			this.textBoxMerkkikokoelma = new System.Windows.Forms.TextBox();
			this.labelMerkkikokoelma = new System.Windows.Forms.Label();
			this.labelKaavanTyyppi = new System.Windows.Forms.Label();
			this.labelKaavanVaihe = new System.Windows.Forms.Label();
			this.buttonOk = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.labelVersio = new System.Windows.Forms.Label();
			this.textBoxVersio = new System.Windows.Forms.TextBox();
			this.comboBoxMaarayskirjasto = new System.Windows.Forms.ComboBox();
			this.comboBoxKaavanTyyppi = new System.Windows.Forms.ComboBox();
			this.comboBoxKaavanVaihe = new System.Windows.Forms.ComboBox();
			this.comboBoxKieli1 = new System.Windows.Forms.ComboBox();
			this.comboBoxKieli2 = new System.Windows.Forms.ComboBox();
			this.labelObligatoryInfo = new System.Windows.Forms.Label();
			this.dateTimePickerNahtavilleloppu = new DateTimePicker();
			this.dateTimePickerNahtavillealku = new DateTimePicker();
			this.dateTimePickerVoimaantulo = new DateTimePicker();
			this.dateTimePickerHyvaksyminen = new DateTimePicker();
			this.dateTimePickerVireilletulo = new DateTimePicker();
			this.comboBoxMaanalaisuus = new System.Windows.Forms.ComboBox();
			this.labelMaanalaisuus = new System.Windows.Forms.Label();
			this.comboBoxOikeusvaikutteisuus = new System.Windows.Forms.ComboBox();
			this.labelOikeusvaikutteisuus = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// labelKieli1
			// 
			this.labelKieli1.AutoSize = true;
			this.labelKieli1.Location = new System.Drawing.Point(420, 234);
			this.labelKieli1.Name = "labelKieli1";
			this.labelKieli1.Size = new System.Drawing.Size(83, 13);
			this.labelKieli1.TabIndex = 2;
			this.labelKieli1.Text = "Ensisijainen kieli";
			// 
			// labelKieli2
			// 
			this.labelKieli2.AutoSize = true;
			this.labelKieli2.Location = new System.Drawing.Point(420, 260);
			this.labelKieli2.Name = "labelKieli2";
			this.labelKieli2.Size = new System.Drawing.Size(99, 13);
			this.labelKieli2.TabIndex = 3;
			this.labelKieli2.Text = "Vaihtoehtoinen kieli";
			// 
			// labelKaavatunnus
			// 
			this.labelKaavatunnus.AutoSize = true;
			this.labelKaavatunnus.Location = new System.Drawing.Point(3, 9);
			this.labelKaavatunnus.Name = "labelKaavatunnus";
			this.labelKaavatunnus.Size = new System.Drawing.Size(74, 13);
			this.labelKaavatunnus.TabIndex = 2;
			this.labelKaavatunnus.Text = "Kaavatunnus*";
			// 
			// textBoxKaavatunnus
			// 
			this.textBoxKaavatunnus.Location = new System.Drawing.Point(91, 6);
			this.textBoxKaavatunnus.MaxLength = 20;
			this.textBoxKaavatunnus.Name = "textBoxKaavatunnus";
			this.textBoxKaavatunnus.Size = new System.Drawing.Size(96, 20);
			this.textBoxKaavatunnus.TabIndex = 3;
			// 
			// textBoxArkistotunnus
			// 
			this.textBoxArkistotunnus.Location = new System.Drawing.Point(91, 59);
			this.textBoxArkistotunnus.MaxLength = 20;
			this.textBoxArkistotunnus.Name = "textBoxArkistotunnus";
			this.textBoxArkistotunnus.Size = new System.Drawing.Size(97, 20);
			this.textBoxArkistotunnus.TabIndex = 10;
			// 
			// labelArkistotunnus
			// 
			this.labelArkistotunnus.AutoSize = true;
			this.labelArkistotunnus.Location = new System.Drawing.Point(2, 62);
			this.labelArkistotunnus.Name = "labelArkistotunnus";
			this.labelArkistotunnus.Size = new System.Drawing.Size(71, 13);
			this.labelArkistotunnus.TabIndex = 4;
			this.labelArkistotunnus.Text = "Arkistotunnus";
			// 
			// textBoxKaavanimi1
			// 
			this.textBoxKaavanimi1.Location = new System.Drawing.Point(311, 6);
			this.textBoxKaavanimi1.MaxLength = 20;
			this.textBoxKaavanimi1.Name = "textBoxKaavanimi1";
			this.textBoxKaavanimi1.Size = new System.Drawing.Size(306, 20);
			this.textBoxKaavanimi1.TabIndex = 7;
			// 
			// labelKaavannimi1
			// 
			this.labelKaavannimi1.AutoSize = true;
			this.labelKaavannimi1.Location = new System.Drawing.Point(202, 9);
			this.labelKaavannimi1.Name = "labelKaavannimi1";
			this.labelKaavannimi1.Size = new System.Drawing.Size(65, 13);
			this.labelKaavannimi1.TabIndex = 6;
			this.labelKaavannimi1.Text = "Kaavan nimi";
			// 
			// textBoxKaavanimi2
			// 
			this.textBoxKaavanimi2.Location = new System.Drawing.Point(311, 32);
			this.textBoxKaavanimi2.MaxLength = 120;
			this.textBoxKaavanimi2.Name = "textBoxKaavanimi2";
			this.textBoxKaavanimi2.Size = new System.Drawing.Size(305, 20);
			this.textBoxKaavanimi2.TabIndex = 9;
			// 
			// labelKaavanimi2
			// 
			this.labelKaavanimi2.AutoSize = true;
			this.labelKaavanimi2.Location = new System.Drawing.Point(202, 35);
			this.labelKaavanimi2.Name = "labelKaavanimi2";
			this.labelKaavanimi2.Size = new System.Drawing.Size(85, 13);
			this.labelKaavanimi2.TabIndex = 8;
			this.labelKaavanimi2.Text = "Täydentävä nimi";
			// 
			// textBoxLaatija
			// 
			this.textBoxLaatija.Location = new System.Drawing.Point(91, 114);
			this.textBoxLaatija.MaxLength = 80;
			this.textBoxLaatija.Name = "textBoxLaatija";
			this.textBoxLaatija.Size = new System.Drawing.Size(96, 20);
			this.textBoxLaatija.TabIndex = 39;
			// 
			// labelLaatija
			// 
			this.labelLaatija.AutoSize = true;
			this.labelLaatija.Location = new System.Drawing.Point(3, 117);
			this.labelLaatija.Name = "labelLaatija";
			this.labelLaatija.Size = new System.Drawing.Size(38, 13);
			this.labelLaatija.TabIndex = 10;
			this.labelLaatija.Text = "Laatija";
			// 
			// textBoxHyvaksyja
			// 
			this.textBoxHyvaksyja.Location = new System.Drawing.Point(91, 140);
			this.textBoxHyvaksyja.MaxLength = 40;
			this.textBoxHyvaksyja.Name = "textBoxHyvaksyja";
			this.textBoxHyvaksyja.Size = new System.Drawing.Size(96, 20);
			this.textBoxHyvaksyja.TabIndex = 41;
			// 
			// labelHyvaksyja
			// 
			this.labelHyvaksyja.AutoSize = true;
			this.labelHyvaksyja.Location = new System.Drawing.Point(3, 143);
			this.labelHyvaksyja.Name = "labelHyvaksyja";
			this.labelHyvaksyja.Size = new System.Drawing.Size(56, 13);
			this.labelHyvaksyja.TabIndex = 12;
			this.labelHyvaksyja.Text = "Hyväksyjä";
			// 
			// labelVoimaantulo
			// 
			this.labelVoimaantulo.AutoSize = true;
			this.labelVoimaantulo.Location = new System.Drawing.Point(3, 285);
			this.labelVoimaantulo.Name = "labelVoimaantulo";
			this.labelVoimaantulo.Size = new System.Drawing.Size(65, 13);
			this.labelVoimaantulo.TabIndex = 20;
			this.labelVoimaantulo.Text = "Voimaantulo";
			// 
			// labelHyvaksyminen
			// 
			this.labelHyvaksyminen.AutoSize = true;
			this.labelHyvaksyminen.Location = new System.Drawing.Point(3, 259);
			this.labelHyvaksyminen.Name = "labelHyvaksyminen";
			this.labelHyvaksyminen.Size = new System.Drawing.Size(76, 13);
			this.labelHyvaksyminen.TabIndex = 18;
			this.labelHyvaksyminen.Text = "Hyväksyminen";
			// 
			// labelVireilletulo
			// 
			this.labelVireilletulo.AutoSize = true;
			this.labelVireilletulo.Location = new System.Drawing.Point(3, 233);
			this.labelVireilletulo.Name = "labelVireilletulo";
			this.labelVireilletulo.Size = new System.Drawing.Size(54, 13);
			this.labelVireilletulo.TabIndex = 16;
			this.labelVireilletulo.Text = "Vireilletulo";
			// 
			// textBoxKuntakoodi
			// 
			this.textBoxKuntakoodi.Location = new System.Drawing.Point(91, 86);
			this.textBoxKuntakoodi.MaxLength = 3;
			this.textBoxKuntakoodi.Name = "textBoxKuntakoodi";
			this.textBoxKuntakoodi.Size = new System.Drawing.Size(96, 20);
			this.textBoxKuntakoodi.TabIndex = 30;
			// 
			// labelKuntakoodi
			// 
			this.labelKuntakoodi.AutoSize = true;
			this.labelKuntakoodi.Location = new System.Drawing.Point(3, 91);
			this.labelKuntakoodi.Name = "labelKuntakoodi";
			this.labelKuntakoodi.Size = new System.Drawing.Size(61, 13);
			this.labelKuntakoodi.TabIndex = 29;
			this.labelKuntakoodi.Text = "Kuntakoodi";
			// 
			// labelNahtavillealku
			// 
			this.labelNahtavillealku.AutoSize = true;
			this.labelNahtavillealku.Location = new System.Drawing.Point(202, 233);
			this.labelNahtavillealku.Name = "labelNahtavillealku";
			this.labelNahtavillealku.Size = new System.Drawing.Size(97, 13);
			this.labelNahtavillealku.TabIndex = 31;
			this.labelNahtavillealku.Text = "Nähtävilläolon alku";
			// 
			// labelNahtavilleloppu
			// 
			this.labelNahtavilleloppu.AutoSize = true;
			this.labelNahtavilleloppu.Location = new System.Drawing.Point(202, 259);
			this.labelNahtavilleloppu.Name = "labelNahtavilleloppu";
			this.labelNahtavilleloppu.Size = new System.Drawing.Size(103, 13);
			this.labelNahtavilleloppu.TabIndex = 33;
			this.labelNahtavilleloppu.Text = "Nähtävilläolon loppu";
			// 
			// labelMaarayskirjasto
			// 
			this.labelMaarayskirjasto.AutoSize = true;
			this.labelMaarayskirjasto.Location = new System.Drawing.Point(202, 62);
			this.labelMaarayskirjasto.Name = "labelMaarayskirjasto";
			this.labelMaarayskirjasto.Size = new System.Drawing.Size(80, 13);
			this.labelMaarayskirjasto.TabIndex = 38;
			this.labelMaarayskirjasto.Text = "Määräyskirjasto";
			// 
			// textBoxMerkkikokoelma
			// 
			this.textBoxMerkkikokoelma.Location = new System.Drawing.Point(310, 88);
			this.textBoxMerkkikokoelma.MaxLength = 40;
			this.textBoxMerkkikokoelma.Name = "textBoxMerkkikokoelma";
			this.textBoxMerkkikokoelma.Size = new System.Drawing.Size(305, 20);
			this.textBoxMerkkikokoelma.TabIndex = 37;
			// 
			// labelMerkkikokoelma
			// 
			this.labelMerkkikokoelma.AutoSize = true;
			this.labelMerkkikokoelma.Location = new System.Drawing.Point(202, 91);
			this.labelMerkkikokoelma.Name = "labelMerkkikokoelma";
			this.labelMerkkikokoelma.Size = new System.Drawing.Size(85, 13);
			this.labelMerkkikokoelma.TabIndex = 36;
			this.labelMerkkikokoelma.Text = "Merkkikokoelma";
			// 
			// labelKaavanTyyppi
			// 
			this.labelKaavanTyyppi.AutoSize = true;
			this.labelKaavanTyyppi.Location = new System.Drawing.Point(202, 117);
			this.labelKaavanTyyppi.Name = "labelKaavanTyyppi";
			this.labelKaavanTyyppi.Size = new System.Drawing.Size(78, 13);
			this.labelKaavanTyyppi.TabIndex = 42;
			this.labelKaavanTyyppi.Text = "Kaavan tyyppi*";
			// 
			// labelKaavanVaihe
			// 
			this.labelKaavanVaihe.AutoSize = true;
			this.labelKaavanVaihe.Location = new System.Drawing.Point(202, 146);
			this.labelKaavanVaihe.Name = "labelKaavanVaihe";
			this.labelKaavanVaihe.Size = new System.Drawing.Size(76, 13);
			this.labelKaavanVaihe.TabIndex = 40;
			this.labelKaavanVaihe.Text = "Käsittelyvaihe*";
			// 
			// buttonOk
			// 
			this.buttonOk.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOk.Location = new System.Drawing.Point(224, 348);
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.Size = new System.Drawing.Size(75, 23);
			this.buttonOk.TabIndex = 94;
			this.buttonOk.Text = "OK";
			this.buttonOk.UseVisualStyleBackColor = true;
			// 
			// buttonCancel
			// 
			this.buttonCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(317, 348);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 95;
			this.buttonCancel.Text = "Peruuta";
			this.buttonCancel.UseVisualStyleBackColor = true;
			// 
			// labelVersio
			// 
			this.labelVersio.AutoSize = true;
			this.labelVersio.Location = new System.Drawing.Point(3, 35);
			this.labelVersio.Name = "labelVersio";
			this.labelVersio.Size = new System.Drawing.Size(36, 13);
			this.labelVersio.TabIndex = 47;
			this.labelVersio.Text = "Versio";
			// 
			// textBoxVersio
			// 
			this.textBoxVersio.Location = new System.Drawing.Point(91, 32);
			this.textBoxVersio.MaxLength = 10;
			this.textBoxVersio.Name = "textBoxVersio";
			this.textBoxVersio.Size = new System.Drawing.Size(96, 20);
			this.textBoxVersio.TabIndex = 8;
			// 
			// comboBoxMaarayskirjasto
			// 
			this.comboBoxMaarayskirjasto.FormattingEnabled = true;
			this.comboBoxMaarayskirjasto.Location = new System.Drawing.Point(311, 58);
			this.comboBoxMaarayskirjasto.Name = "comboBoxMaarayskirjasto";
			this.comboBoxMaarayskirjasto.Size = new System.Drawing.Size(305, 21);
			this.comboBoxMaarayskirjasto.TabIndex = 11;
			// 
			// comboBoxKaavanTyyppi
			// 
			this.comboBoxKaavanTyyppi.FormattingEnabled = true;
			this.comboBoxKaavanTyyppi.Location = new System.Drawing.Point(310, 114);
			this.comboBoxKaavanTyyppi.Name = "comboBoxKaavanTyyppi";
			this.comboBoxKaavanTyyppi.Size = new System.Drawing.Size(306, 21);
			this.comboBoxKaavanTyyppi.TabIndex = 40;
			// 
			// comboBoxKaavanVaihe
			// 
			this.comboBoxKaavanVaihe.FormattingEnabled = true;
			this.comboBoxKaavanVaihe.Location = new System.Drawing.Point(310, 143);
			this.comboBoxKaavanVaihe.Name = "comboBoxKaavanVaihe";
			this.comboBoxKaavanVaihe.Size = new System.Drawing.Size(305, 21);
			this.comboBoxKaavanVaihe.TabIndex = 42;
			// 
			// comboBoxKieli1
			// 
			this.comboBoxKieli1.FormattingEnabled = true;
			this.comboBoxKieli1.Location = new System.Drawing.Point(523, 230);
			this.comboBoxKieli1.Name = "comboBoxKieli1";
			this.comboBoxKieli1.Size = new System.Drawing.Size(94, 21);
			this.comboBoxKieli1.TabIndex = 81;
			// 
			// comboBoxKieli2
			// 
			this.comboBoxKieli2.FormattingEnabled = true;
			this.comboBoxKieli2.Location = new System.Drawing.Point(523, 256);
			this.comboBoxKieli2.Name = "comboBoxKieli2";
			this.comboBoxKieli2.Size = new System.Drawing.Size(94, 21);
			this.comboBoxKieli2.TabIndex = 82;
			// 
			// labelObligatoryInfo
			// 
			this.labelObligatoryInfo.AutoSize = true;
			this.labelObligatoryInfo.Location = new System.Drawing.Point(3, 318);
			this.labelObligatoryInfo.Name = "labelObligatoryInfo";
			this.labelObligatoryInfo.Size = new System.Drawing.Size(217, 13);
			this.labelObligatoryInfo.TabIndex = 53;
			this.labelObligatoryInfo.Text = "* -merkityt tiedot pakollisia kaavatietomallissa";
			// 
			// dateTimePickerNahtavilleloppu
			// 
			this.dateTimePickerNahtavilleloppu.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			this.dateTimePickerNahtavilleloppu.Location = new System.Drawing.Point(311, 256);
			this.dateTimePickerNahtavilleloppu.Name = "dateTimePickerNahtavilleloppu";
			this.dateTimePickerNahtavilleloppu.Size = new System.Drawing.Size(103, 20);
			this.dateTimePickerNahtavilleloppu.TabIndex = 75;
			// 
			// dateTimePickerNahtavillealku
			// 
			this.dateTimePickerNahtavillealku.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			this.dateTimePickerNahtavillealku.Location = new System.Drawing.Point(311, 230);
			this.dateTimePickerNahtavillealku.Name = "dateTimePickerNahtavillealku";
			this.dateTimePickerNahtavillealku.Size = new System.Drawing.Size(103, 20);
			this.dateTimePickerNahtavillealku.TabIndex = 74;
			// 
			// dateTimePickerVoimaantulo
			// 
			this.dateTimePickerVoimaantulo.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			this.dateTimePickerVoimaantulo.Location = new System.Drawing.Point(91, 281);
			this.dateTimePickerVoimaantulo.Name = "dateTimePickerVoimaantulo";
			this.dateTimePickerVoimaantulo.Size = new System.Drawing.Size(96, 20);
			this.dateTimePickerVoimaantulo.TabIndex = 69;
			// 
			// dateTimePickerHyvaksyminen
			// 
			this.dateTimePickerHyvaksyminen.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			this.dateTimePickerHyvaksyminen.Location = new System.Drawing.Point(91, 255);
			this.dateTimePickerHyvaksyminen.Name = "dateTimePickerHyvaksyminen";
			this.dateTimePickerHyvaksyminen.Size = new System.Drawing.Size(96, 20);
			this.dateTimePickerHyvaksyminen.TabIndex = 67;
			// 
			// dateTimePickerVireilletulo
			// 
			this.dateTimePickerVireilletulo.CustomFormat = " ";
			this.dateTimePickerVireilletulo.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			this.dateTimePickerVireilletulo.Location = new System.Drawing.Point(91, 229);
			this.dateTimePickerVireilletulo.Name = "dateTimePickerVireilletulo";
			this.dateTimePickerVireilletulo.Size = new System.Drawing.Size(96, 20);
			this.dateTimePickerVireilletulo.TabIndex = 65;
			// 
			// comboBoxMaanalaisuus
			// 
			this.comboBoxMaanalaisuus.FormattingEnabled = true;
			this.comboBoxMaanalaisuus.Location = new System.Drawing.Point(92, 166);
			this.comboBoxMaanalaisuus.Name = "comboBoxMaanalaisuus";
			this.comboBoxMaanalaisuus.Size = new System.Drawing.Size(96, 21);
			this.comboBoxMaanalaisuus.TabIndex = 55;
			// 
			// labelMaanalaisuus
			// 
			this.labelMaanalaisuus.AutoSize = true;
			this.labelMaanalaisuus.Location = new System.Drawing.Point(2, 169);
			this.labelMaanalaisuus.Name = "labelMaanalaisuus";
			this.labelMaanalaisuus.Size = new System.Drawing.Size(72, 13);
			this.labelMaanalaisuus.TabIndex = 54;
			this.labelMaanalaisuus.Text = "Maanalaisuus";
			// 
			// comboBoxOikeusvaikutteisuus
			// 
			this.comboBoxOikeusvaikutteisuus.FormattingEnabled = true;
			this.comboBoxOikeusvaikutteisuus.Location = new System.Drawing.Point(310, 170);
			this.comboBoxOikeusvaikutteisuus.Name = "comboBoxOikeusvaikutteisuus";
			this.comboBoxOikeusvaikutteisuus.Size = new System.Drawing.Size(305, 21);
			this.comboBoxOikeusvaikutteisuus.TabIndex = 57;
			// 
			// labelOikeusvaikutteisuus
			// 
			this.labelOikeusvaikutteisuus.AutoSize = true;
			this.labelOikeusvaikutteisuus.Location = new System.Drawing.Point(202, 173);
			this.labelOikeusvaikutteisuus.Name = "labelOikeusvaikutteisuus";
			this.labelOikeusvaikutteisuus.Size = new System.Drawing.Size(102, 13);
			this.labelOikeusvaikutteisuus.TabIndex = 56;
			this.labelOikeusvaikutteisuus.Text = "Oikeusvaikutteisuus";
			// 
			// AreaPlanInfoDialog
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(629, 383);
			this.Controls.Add(this.comboBoxOikeusvaikutteisuus);
			this.Controls.Add(this.labelOikeusvaikutteisuus);
			this.Controls.Add(this.comboBoxMaanalaisuus);
			this.Controls.Add(this.labelMaanalaisuus);
			this.Controls.Add(this.labelObligatoryInfo);
			this.Controls.Add(this.comboBoxKieli2);
			this.Controls.Add(this.comboBoxKieli1);
			this.Controls.Add(this.comboBoxKaavanVaihe);
			this.Controls.Add(this.comboBoxKaavanTyyppi);
			this.Controls.Add(this.comboBoxMaarayskirjasto);
			this.Controls.Add(this.labelVersio);
			this.Controls.Add(this.textBoxVersio);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOk);
			this.Controls.Add(this.dateTimePickerNahtavilleloppu);
			this.Controls.Add(this.labelKieli2);
			this.Controls.Add(this.dateTimePickerNahtavillealku);
			this.Controls.Add(this.labelNahtavilleloppu);
			this.Controls.Add(this.labelKieli1);
			this.Controls.Add(this.labelNahtavillealku);
			this.Controls.Add(this.labelKaavanTyyppi);
			this.Controls.Add(this.labelKaavanVaihe);
			this.Controls.Add(this.labelMaarayskirjasto);
			this.Controls.Add(this.textBoxMerkkikokoelma);
			this.Controls.Add(this.labelMerkkikokoelma);
			this.Controls.Add(this.textBoxKuntakoodi);
			this.Controls.Add(this.labelKuntakoodi);
			this.Controls.Add(this.labelVoimaantulo);
			this.Controls.Add(this.dateTimePickerVoimaantulo);
			this.Controls.Add(this.labelHyvaksyminen);
			this.Controls.Add(this.dateTimePickerHyvaksyminen);
			this.Controls.Add(this.textBoxHyvaksyja);
			this.Controls.Add(this.labelVireilletulo);
			this.Controls.Add(this.labelHyvaksyja);
			this.Controls.Add(this.dateTimePickerVireilletulo);
			this.Controls.Add(this.textBoxLaatija);
			this.Controls.Add(this.labelLaatija);
			this.Controls.Add(this.textBoxKaavanimi2);
			this.Controls.Add(this.labelKaavanimi2);
			this.Controls.Add(this.textBoxKaavanimi1);
			this.Controls.Add(this.labelKaavannimi1);
			this.Controls.Add(this.textBoxArkistotunnus);
			this.Controls.Add(this.labelArkistotunnus);
			this.Controls.Add(this.textBoxKaavatunnus);
			this.Controls.Add(this.labelKaavatunnus);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "AreaPlanInfoDialog";
			this.Text = "Asemakaavan yleistiedot";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
	}
}
