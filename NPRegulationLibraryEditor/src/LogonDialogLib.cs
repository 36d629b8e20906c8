/*
 * Collects logon settings and, when libraries are given, the choice of a regulation library.
 * Callers fill the public fields, may call FillKirjastot with an open connection to load
 * libraries, and show the dialog. OnDialogLoad copies the fields into the controls and picks the
 * mode from whether libraries holds any entries. OK copies the controls back into the fields,
 * while Cancel closes through its DialogResult without touching them. GetLibrary and GetLibraryId
 * read the chosen library after the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Oracle.ManagedDataAccess.Client;

namespace NPRegulationLibraryEditor
{
    /// <summary>
    /// Asks for the user name, password, database (an Oracle data source or the https:// address of
    /// the regulation service) and text language; given libraries, it also asks for the regulation
    /// library, and then the logon fields are only shown. Callers set the public fields before
    /// ShowDialog and read them after OK.
    /// </summary>
    public class LogonDialogLib : Form
    {
        public string userName = "";
        public string passWord = "";
        public string databaseName = "";
        /// <summary>"FIN" or "SWE".</summary>
        public string textLanguage = "FIN";
        /// <summary>Library name "Name (Owner)" or description → library id; null when no library is asked for.</summary>
        public SortedList<string, int> libraries;

        private Label labelUser;
        private TextBox textBoxUser;
        private Label labelPassword;
        private TextBox textBoxPassword;
        private Label labelDatabase;
        private TextBox textBoxDatabase;
        private Label labelLanguage;
        private ComboBox comboBoxLanguage;
        private Label labelLibrary;
        private ComboBox comboBoxLibrary;
        private Button buttonOk;
        private Button buttonCancel;

        public LogonDialogLib()
        {
            InitializeComponent();
            this.Load += this.OnDialogLoad;
        }

        /// <summary>
        /// Reads the libraries of the database (NPAPREGLIB) into libraries; without a connection the
        /// libraries given stay. False, with a message, when there is no library to choose.
        /// </summary>
        public bool FillKirjastot(OracleConnection connection)
        {
            if (connection != null)
            {
                libraries = new SortedList<string, int>();
                try
                {
                    using (OracleCommand cmd = new OracleCommand("SELECT REGLIBID, REGLIBDESC FROM NPAPREGLIB", connection))
                    using (OracleDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                            libraries[reader.GetString(1)] = Convert.ToInt32(reader.GetValue(0));
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "Määräyskirjastojen haku epäonnistui");
                    return false;
                }
            }
            // Also reached with a null connection when the caller gave no libraries.
            if (libraries == null || libraries.Count == 0)
            {
                MessageBox.Show("Tietokannasta ei löytynyt määräyskirjastoja.", "Määräyskirjastot");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Looks up the id of the chosen description, so it needs libraries and a selection, which
        /// OnDialogLoad gives by selecting the first entry.
        /// </summary>
        public int GetLibraryId()
        {
            return libraries[GetLibrary()];
        }

        public string GetLibrary()
        {
            return (string)comboBoxLibrary.SelectedItem;
        }

        private void OnDialogLoad(object sender, EventArgs e)
        {
            textBoxUser.Text = userName;
            textBoxPassword.Text = passWord;
            textBoxDatabase.Text = databaseName;
            // Any value other than "SWE" shows as "FIN", so the language box always has a
            // selection and OK reads one of its two items.
            comboBoxLanguage.SelectedItem = textLanguage == "SWE" ? "SWE" : "FIN";

            // With libraries present the dialog becomes a library chooser: the logon fields stay
            // visible but disabled, and only the library box can change.
            bool askLibrary = libraries != null && libraries.Count > 0;
            labelLibrary.Visible = comboBoxLibrary.Visible = askLibrary;
            if (askLibrary)
            {
                Text = "Määräyskirjaston valinta";
                textBoxUser.Enabled = textBoxPassword.Enabled = textBoxDatabase.Enabled = comboBoxLanguage.Enabled = false;
                comboBoxLibrary.Items.AddRange(new List<string>(libraries.Keys).ToArray());
                comboBoxLibrary.SelectedIndex = 0;
                ActiveControl = comboBoxLibrary;
            }
            else if (userName != "")
            {
                // A known user name moves focus straight to the password.
                ActiveControl = textBoxPassword;
            }
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            // User name and database are trimmed; the password is kept exactly as typed.
            userName = textBoxUser.Text.Trim();
            passWord = textBoxPassword.Text;
            databaseName = textBoxDatabase.Text.Trim();
            textLanguage = (string)comboBoxLanguage.SelectedItem;
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Each label and field pair sits on a row 28 pixels below the previous one, in array
        /// order, and the tab order follows the same index.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelUser = new Label();
            this.textBoxUser = new TextBox();
            this.labelPassword = new Label();
            this.textBoxPassword = new TextBox();
            this.labelDatabase = new Label();
            this.textBoxDatabase = new TextBox();
            this.labelLanguage = new Label();
            this.comboBoxLanguage = new ComboBox();
            this.labelLibrary = new Label();
            this.comboBoxLibrary = new ComboBox();
            this.buttonOk = new Button();
            this.buttonCancel = new Button();
            this.SuspendLayout();

            Label[] labels = { labelUser, labelPassword, labelDatabase, labelLanguage, labelLibrary };
            string[] texts = { "Käyttäjätunnus", "Salasana", "Tietokanta", "Kieli", "Määräyskirjasto" };
            Control[] fields = { textBoxUser, textBoxPassword, textBoxDatabase, comboBoxLanguage, comboBoxLibrary };
            string[] names = { "textBoxUser", "textBoxPassword", "textBoxDatabase", "comboBoxLanguage", "comboBoxLibrary" };
            for (int i = 0; i < labels.Length; i++)
            {
                labels[i].AutoSize = true;
                labels[i].Location = new Point(12, 15 + i * 28);
                labels[i].Text = texts[i];
                fields[i].Location = new Point(120, 12 + i * 28);
                fields[i].Size = new Size(260, 20);
                fields[i].Name = names[i];
                fields[i].TabIndex = i;
                this.Controls.Add(labels[i]);
                this.Controls.Add(fields[i]);
            }
            this.textBoxPassword.PasswordChar = '*';
            this.comboBoxLanguage.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxLanguage.Items.AddRange(new object[] { "FIN", "SWE" });
            this.comboBoxLibrary.DropDownStyle = ComboBoxStyle.DropDownList;

            this.buttonOk.Location = new Point(224, 156);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new Size(75, 23);
            this.buttonOk.TabIndex = 5;
            this.buttonOk.Text = "OK";
            this.buttonOk.Click += new EventHandler(this.buttonOk_Click);
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(305, 156);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(75, 23);
            this.buttonCancel.TabIndex = 6;
            this.buttonCancel.Text = "Peruuta";

            this.AcceptButton = this.buttonOk;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(392, 191);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LogonDialogLib";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Kirjautuminen";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
