/*
 * A modal dialog asks for a new regulation code, starting from the selected code vanhakoodi, and
 * checks it before closing. The OK button stays disabled until the text differs from vanhakoodi.
 * On OK, maarays picks the check: "A" runs CheckCode against VIDKASELI with an "A_" prefix, and
 * "Y" runs CheckCodeLibrary through CommonTools.GetRegcode with a "Y_" prefix and libraryId. Both
 * checks write the candidate to uusikoodi and any failure text to virhe. On a failure, the click
 * handler nulls uusikoodi, shows virhe and keeps the dialog open.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Oracle.ManagedDataAccess.Client;
using DevExpress.XtraEditors;
using System.Data;

namespace RegulationEditor
{
    public class UusiMaarays : System.Windows.Forms.Form
    {
        private Label lblLisaaUusi;
        private TextEdit txtEditUusiNro;
        private Label lblUusiNro;
        private SimpleButton sbUusiNroCancel;
        private SimpleButton sbUusiNroOK;
        private System.ComponentModel.Container components;
        private CommonTools comtools;
        /// <summary>
        /// Result read by the caller after the dialog, both through this public field and through
        /// the uusiKoodi property. It is null after a rejected attempt until a later attempt
        /// passes.
        /// </summary>
        public string uusikoodi;
        /// <summary>
        /// Fills the text box on load and is the baseline that decides when OK becomes enabled.
        /// </summary>
        public string vanhakoodi;
        OracleConnection oConnection;
        private RegulationEditorDatabase rdb = new RegulationEditorDatabase();
        /// <summary>
        /// Message from the last failed check, shown by sbUusiNroOK_Click.
        /// </summary>
        private string virhe = "";
        /// <summary>
        /// "A" or "Y" selects the check in sbUusiNroOK_Click. Any other value makes the OK click do
        /// nothing, so the dialog stays open.
        /// </summary>
        private string maarays = "";
        /// <summary>
        /// A value of -1 makes CheckCodeLibrary accept any input without checking it.
        /// </summary>
        private int libraryId = -1;
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="vanhakoodi"></param>
        /// <param name="oConnection"></param>
        /// <param name="maarays"></param>
        /// <param name="libraryId"></param>
        
        public UusiMaarays(string vanhakoodi, OracleConnection oConnection, string maarays, int libraryId)
        {
            InitializeComponent();
            this.vanhakoodi = vanhakoodi;
            this.oConnection = oConnection;
            this.maarays = maarays;
            this.libraryId = libraryId;

            // Used only by CheckCodeLibrary, for the lookup of an existing code.
            comtools = new CommonTools();
        }

        #region Properties
        public string uusiKoodi
        {
            get { return uusikoodi; }
            set { uusikoodi = value; }
        }
        #endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UusiMaarays));
            this.lblLisaaUusi = new System.Windows.Forms.Label();
            this.txtEditUusiNro = new DevExpress.XtraEditors.TextEdit();
            this.lblUusiNro = new System.Windows.Forms.Label();
            this.sbUusiNroCancel = new DevExpress.XtraEditors.SimpleButton();
            this.sbUusiNroOK = new DevExpress.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.txtEditUusiNro.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // lblLisaaUusi
            // 
            this.lblLisaaUusi.Location = new System.Drawing.Point(16, 16);
            this.lblLisaaUusi.Name = "lblLisaaUusi";
            this.lblLisaaUusi.Size = new System.Drawing.Size(320, 20);
            this.lblLisaaUusi.TabIndex = 0;
            this.lblLisaaUusi.Text = "Olet tekemässä uutta määräystä valitun määräyksen pohjalta.";
            this.lblLisaaUusi.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // txtEditUusiNro
            // 
            this.txtEditUusiNro.EditValue = "";
            this.txtEditUusiNro.Location = new System.Drawing.Point(208, 48);
            this.txtEditUusiNro.Name = "txtEditUusiNro";
            this.txtEditUusiNro.Properties.MaxLength = 12;
            this.txtEditUusiNro.Size = new System.Drawing.Size(128, 22);
            this.txtEditUusiNro.TabIndex = 1;
            this.txtEditUusiNro.EditValueChanged += new System.EventHandler(this.txtEditUusiNro_EditValueChanged);
            // 
            // lblUusiNro
            // 
            this.lblUusiNro.Location = new System.Drawing.Point(16, 48);
            this.lblUusiNro.Name = "lblUusiNro";
            this.lblUusiNro.Size = new System.Drawing.Size(192, 20);
            this.lblUusiNro.TabIndex = 2;
            this.lblUusiNro.Text = "Anna uudelle määräykselle numero:";
            this.lblUusiNro.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // sbUusiNroCancel
            // 
            this.sbUusiNroCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.sbUusiNroCancel.Location = new System.Drawing.Point(200, 88);
            this.sbUusiNroCancel.Name = "sbUusiNroCancel";
            this.sbUusiNroCancel.Size = new System.Drawing.Size(70, 24);
            this.sbUusiNroCancel.TabIndex = 3;
            this.sbUusiNroCancel.Text = "Peruuta";
            this.sbUusiNroCancel.Click += new System.EventHandler(this.sbUusiNroCancel_Click);
            // 
            // sbUusiNroOK
            // 
            this.sbUusiNroOK.Location = new System.Drawing.Point(96, 88);
            this.sbUusiNroOK.Name = "sbUusiNroOK";
            this.sbUusiNroOK.Size = new System.Drawing.Size(70, 24);
            this.sbUusiNroOK.TabIndex = 4;
            this.sbUusiNroOK.Text = "OK";
            this.sbUusiNroOK.Click += new System.EventHandler(this.sbUusiNroOK_Click);
            // 
            // UusiMaarays
            // 
            this.AcceptButton = this.sbUusiNroOK;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(364, 128);
            this.Controls.Add(this.sbUusiNroOK);
            this.Controls.Add(this.sbUusiNroCancel);
            this.Controls.Add(this.lblUusiNro);
            this.Controls.Add(this.txtEditUusiNro);
            this.Controls.Add(this.lblLisaaUusi);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UusiMaarays";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Uuden määräyksen lisäys";
            this.Load += new System.EventHandler(this.UusiMaarays_Load);
            ((System.ComponentModel.ISupportInitialize)(this.txtEditUusiNro.Properties)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Returns false for empty text or for text containing any of / " | ' \ ¤ $, and true
        /// otherwise. The nested IndexOf tests each reject on their own, so their order does not
        /// change the result. For example, "12/3" fails at the slash and "12-3" passes.
        /// </summary>
        private bool CheckString(string tarkista)
        {
            if (tarkista == "")
            {
                return false;
            }
            else
            {
                if (tarkista.IndexOf("/") >= 0)
                {
                    return false;
                }
                else
                {
                    if (tarkista.IndexOf("\"") >= 0)
                    {
                        return false;
                    }
                    else
                    {
                        if (tarkista.IndexOf("|") >= 0)
                        {
                            return false;
                        }
                        else
                        {
                            if (tarkista.IndexOf("'") >= 0)
                            {
                                return false;
                            }
                            else
                            {
                                if (tarkista.IndexOf("\\") >= 0)
                                {
                                    return false;
                                }
                                else
                                {
                                    if (tarkista.IndexOf("¤") >= 0)
                                    {
                                        return false;
                                    }
                                    else
                                    {
                                        if (tarkista.IndexOf("$") >= 0)
                                        {
                                            return false;
                                        }
                                        else
                                        {
                                            return true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        public bool CheckCodeLibrary()
        {
            if (libraryId != -1)
            {
                // The prefix is added before the length test, so the limit of 14 means 12 typed
                // characters plus the 2-character prefix. Twelve typed characters give 14 and
                // pass. The editor's MaxLength of 12 normally keeps the length from reaching 15.
                uusikoodi = "Y_" + txtEditUusiNro.Text;

                if (uusikoodi.Length > 14)
                {
                    virhe = "Antamasi määräysnumero on liian pitkä. Numero voi olla korkeintaan 12 merkkiä pitkä.";
                    return false;
                }
                else
                {
                    // The check runs on the typed part, since the prefix contains none of the
                    // rejected characters and would make the code never empty.
                    if (!CheckString(txtEditUusiNro.Text))
                    {
                        virhe = "Antamasi määräysnumero sisältää erikoismerkkejä, jotka eivät ole sallittuja.";
                        return false;
                    }
                    else
                    {
                        // Any row returned for the prefixed code in this library counts as the
                        // code being taken.
                        if (comtools.GetRegcode(oConnection, uusikoodi, (decimal)libraryId).Rows.Count > 0)
                        {
                            virhe = "Antamasi määräysnumero on jo käytössä.";
                            return false;
                        }
                    }
                }
            }
            // Also reached when libraryId is -1, which accepts the input without checks and leaves
            // uusikoodi unchanged.
            return true;
        }
        public bool CheckCode()
        {
            // Unlike the library path, the code is kept without a prefix here. The prefix is added
            // only for the lookup, so the 12-character limit applies to the typed text.
            uusikoodi = txtEditUusiNro.Text;

            if (uusikoodi.Length > 12)
            {
                virhe = "Antamasi määräysnumero on liian pitkä. Numero voi olla korkeintaan 12 merkkiä pitkä.";
                return false;
            }
            else
            {
                // On bad characters only virhe is set, and control falls through to the final
                // return false.
                if (!CheckString(uusikoodi))
                {
                    virhe= "Antamasi määräysnumero sisältää erikoismerkkejä, jotka eivät ole sallittuja.";
                }
                else
                {
                    OracleCommand cmd = new OracleCommand("SELECT DISTINCT KOODI FROM VIDKASELI WHERE KOODI = :koodi ORDER BY KOODI", oConnection);
                    // The code is bound as a parameter, and the lookup uses "A_" plus the typed
                    // code.
                    cmd.Parameters.Add(new OracleParameter("koodi", "A_" + uusikoodi));
                    OracleDataReader dr;
                    string kasittelymaa = "";
                    try 
                    {
                        // The loop keeps the last KOODI read. The query matches a single value, so
                        // any row means the code exists, and no row leaves kasittelymaa empty,
                        // which accepts the code.
                        for (dr = cmd.ExecuteReader(); dr.Read(); ) 
                        {
                            kasittelymaa = dr.GetString(0);
                        }
                        dr.Dispose();
                        cmd.Dispose();
                        if (kasittelymaa == "")
                        {
                            return true;
                        }
                        else
                        {
                            virhe = "Antamasi määräysnumero on jo käytössä.";
                        }
                    }
                    catch (OracleException ex) 
                    {
                        // Database errors are shown here under their own title and reject the
                        // code.
                        MessageBox.Show(ex.Message,"Tietokannan hakuvirhe");
                        return false;
                    }
                    catch (Exception sqlExc) 
                    {
                        MessageBox.Show(sqlExc.ToString(), "Tietokannan hakuvirhe");
                        return false;
                    }
                }
                
            }
            // Reached when the characters are invalid or the code is already in use.
            return false;
        }
        private void sbUusiNroOK_Click(object sender, System.EventArgs e)
        {
            switch (maarays)
            {
                case "A":
                    if (CheckCode())
                    {
                        this.Close();
                    }
                    else
                    {
                        // A rejected code is not left in uusikoodi for the caller. The return
                        // keeps the dialog open for another try.
                        uusikoodi = null;
                        MessageBox.Show(virhe, "Virhe määräyksen tiedoissa");
                        return;
                    }
                    break;
                case "Y":
                    if (CheckCodeLibrary())
                    {
                        this.Close();
                    }
                    else
                    {
                        uusikoodi = null;
                        MessageBox.Show(virhe, "Virhe määräyksen tiedoissa");
                        return;
                    }
                    break;
            }
            
        }

        /// <summary>
        /// Closing comes from the button's DialogResult, set to Cancel in InitializeComponent, so
        /// this handler does nothing.
        /// </summary>
        private void sbUusiNroCancel_Click(object sender, System.EventArgs e)
        {
            
        }

        private void UusiMaarays_Load(object sender, EventArgs e)
        {
            XPThemeHelper.FormLoad(this);
            txtEditUusiNro.Text = vanhakoodi;
            // The button is disabled after the text is assigned, so an enable raised by the change
            // event during that assignment is undone.
            sbUusiNroOK.Enabled = false;
        }

        private void txtEditUusiNro_EditValueChanged(object sender, EventArgs e)
        {
            // Enabling is one-way: typing the text back to vanhakoodi does not disable OK again.
            if (txtEditUusiNro.Text != vanhakoodi)
            {
                sbUusiNroOK.Enabled = true;
            }
        }
    }
}
