/*
 * Lets the user choose between two credential sets, labeled database version 18 and version 17,
 * and edit the user, password and datasource of each. The constructor copies the given values into
 * the public fields and text boxes. `radioButtonV2_CheckedChanged` enables only the chosen set's
 * boxes. `checkOK` enables the OK button only while all three boxes of that set are non-empty, and
 * every text change and radio change runs it again. On OK, the choice and that set's texts are
 * written back into the public fields, which can still be read after the form closes.
 */
using System;
using System.Windows.Forms;

namespace Cyvovo.Beldalio.SolteVel
{
    public partial class FormatAndDb : Form
    {
        /// <summary>
        /// True selects the version 18 set and false the version 17 set. `checkOK` and
        /// `FormatAndDb_Load` read it to decide which boxes count.
        /// </summary>
        public bool version2 = true;
        public string user17 = String.Empty;
        public string passwd17 = String.Empty;
        public string datasource17 = string.Empty;
        public string user18 = String.Empty;
        public string passwd18 = String.Empty;
        public string datasource18 = string.Empty;

        public FormatAndDb(bool version2, string user18, string passwd18, string datasource18,
            string user17, string passwd17, string datasource17)
        {
            InitializeComponent();
            // If `radioButtonV2`'s Checked state changes here, its handler runs at once.
            // `fillTextBoxes` calls the handler directly later, so the boxes are enabled correctly
            // either way.
            if (version2) this.radioButtonV2.Checked = true;
            else this.radioButtonV1.Checked = true;
            this.version2 = version2;
            this.user18 = user18;
            this.passwd18 = passwd18;
            this.datasource18 = datasource18;
            this.user17 = user17;
            this.passwd17 = passwd17;
            this.datasource17 = datasource17;
            // Must come before `checkOK`, because `checkOK` reads the boxes' Text rather than the
            // fields. Each Text assignment also raises TextChanged, which runs `checkOK` again.
            fillTextBoxes();
            checkOK();
        }

        private void fillTextBoxes()
        {
            this.textBoxUser17.Text = this.user17;
            this.textBoxPasswd17.Text = this.passwd17;
            this.textBoxDatasource17.Text = this.datasource17;
            this.textBoxUser18.Text = this.user18;
            this.textBoxPasswd18.Text = this.passwd18;
            this.textBoxDatasource18.Text = this.datasource18;
            // The handler ignores its arguments, so null is accepted. It syncs `version2` with the
            // radio button and enables one set of boxes.
            radioButtonV2_CheckedChanged(null, null);
            // This handler has an empty body.
            radioButtonV1_CheckedChanged(null, null);
        }

        private void checkOK()
        {
            // For example, with `version2` true, user "a", password "" and datasource "x", OK
            // stays disabled until a password is typed.
            if (this.version2)
            {
                if (this.textBoxDatasource18.Text == string.Empty ||
                    this.textBoxPasswd18.Text == string.Empty ||
                    this.textBoxUser18.Text == string.Empty)
                {
                    this.button1.Enabled = false;
                }
                else this.button1.Enabled = true;
            }
            else
            {
                if (this.textBoxDatasource17.Text == string.Empty ||
                    this.textBoxPasswd17.Text == string.Empty ||
                    this.textBoxUser17.Text == string.Empty)
                {
                    this.button1.Enabled = false;
                }
                else this.button1.Enabled = true;
            }
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // The radio button is read again here so the stored flag matches what the user last
            // saw. Only the chosen set is copied back, and the other set's fields keep their
            // constructor values.
            this.version2 = this.radioButtonV2.Checked;
            if (this.version2 == true)
            {
                this.user18 = this.textBoxUser18.Text;
                this.passwd18 = this.textBoxPasswd18.Text;
                this.datasource18 = this.textBoxDatasource18.Text;
            }
            else
            {
                this.user17 = this.textBoxUser17.Text;
                this.passwd17 = this.textBoxPasswd17.Text;
                this.datasource17 = this.textBoxDatasource17.Text;
            }
        }

        private void radioButtonV2_CheckedChanged(object sender, EventArgs e)
        {
            this.version2 = this.radioButtonV2.Checked;
            if (this.radioButtonV2.Checked == true)
            {
                this.textBoxUser18.Enabled = true;
                this.textBoxPasswd18.Enabled = true;
                this.textBoxDatasource18.Enabled = true;
                this.textBoxUser17.Enabled = false;
                this.textBoxPasswd17.Enabled = false;
                this.textBoxDatasource17.Enabled = false;
            }
            else
            {
                this.textBoxUser18.Enabled = false;
                this.textBoxPasswd18.Enabled = false;
                this.textBoxDatasource18.Enabled = false;
                this.textBoxUser17.Enabled = true;
                this.textBoxPasswd17.Enabled = true;
                this.textBoxDatasource17.Enabled = true;
            }
            checkOK();
        }

        private void radioButtonV1_CheckedChanged(object sender, EventArgs e)
        {

        }

        private void textBoxUser18_TextChanged(object sender, EventArgs e)
        {
            checkOK();
        }

        private void textBoxPasswd18_TextChanged(object sender, EventArgs e)
        {
            checkOK();
        }

        private void textBoxDatasource18_TextChanged(object sender, EventArgs e)
        {
            checkOK();
        }

        private void textBoxUser17_TextChanged(object sender, EventArgs e)
        {
            checkOK();
        }

        private void textBoxPasswd17_TextChanged(object sender, EventArgs e)
        {
            checkOK();
        }

        private void textBoxDatasource17_TextChanged(object sender, EventArgs e)
        {
            checkOK();
        }

        private void FormatAndDb_Load(object sender, EventArgs e)
        {
            if (this.version2)
            {
                // When the user name is already filled in, focus starts on the password box.
                // Otherwise the default focus stays.
                if (this.textBoxUser18.Text != "") this.ActiveControl = textBoxPasswd18;
                else return;
            }
            else
            {
                if (this.textBoxUser17.Text != "") this.ActiveControl = textBoxPasswd17;
                else return;
            }
        }
    }
}
