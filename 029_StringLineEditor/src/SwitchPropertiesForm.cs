/*
 * Dialog for editing a switch's name, type, hand and joint. The caller sets the properties,
 * including the three label texts, before showing it. Load copies them into the controls, and the
 * OK click writes type and hand back, while name and joint read the text boxes directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace StringLineEditor
{
    public partial class SwitchPropertiesForm : Form
    {
        public SwitchPropertiesForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Wraps the text box, which exists from the constructor on, so a value set before showing
        /// is kept.
        /// </summary>
        public string SwitchName { get { return this.textBoxName.Text; } set { this.textBoxName.Text = value; } }
        public string SwitchType { get; set; }
        public string SwitchHand { get; set; }
        public string SwitchJoint { get { return this.textBoxJoint.Text; } set { this.textBoxJoint.Text = value; } }
        public string SwitchTypeLabel { get; set; }
        public string SwitchHandLabel { get; set; }
        public string SwitchJointLabel { get; set; }
        public bool EnableJointEdit { get; set; } = true;

        private void SwitchPropertiesForm_Load(object sender, EventArgs e)
        {
            this.textBoxName.Text = this.SwitchName;

            this.comboBoxHand.Items.Add("left");
            this.comboBoxHand.Items.Add("right");
            // FindStringExact returns -1 for a hand not in the list, which leaves nothing
            // selected.
            this.comboBoxHand.SelectedIndex = this.comboBoxHand.FindStringExact(this.SwitchHand);

            this.comboBoxType.DataSource = new BindingSource(InfraModelFile.ImSwitchTypes, null);
            this.comboBoxType.DisplayMember = "Value";
            this.comboBoxType.ValueMember = "Key";

            // Looks up the key from the display value. KeyValuePair is a struct compared by value,
            // so the new pair matches the bound item. An unknown type is shown as plain text
            // instead.
            string key = InfraModelFile.ImSwitchTypes.FirstOrDefault(x => x.Value == this.SwitchType).Key;
            if (key != null)
                this.comboBoxType.SelectedItem = new KeyValuePair<string, string>(key, this.SwitchType);
            else
                this.comboBoxType.Text = this.SwitchType;

            this.labelType.Text = this.SwitchTypeLabel;
            this.labelHand.Text = this.SwitchHandLabel;
            this.labelJoint.Text = this.SwitchJointLabel;
            this.textBoxJoint.Text = this.SwitchJoint;

            this.labelJoint.Visible = this.EnableJointEdit;
            this.textBoxJoint.Visible = this.EnableJointEdit;
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            // Reads the display text, so a typed type that is not in the list is returned as well.
            // SwitchHand becomes null when nothing is selected. The OK button's DialogResult then
            // closes the form.
            this.SwitchType = this.comboBoxType.Text;
            this.SwitchHand = this.comboBoxHand.SelectedItem?.ToString();
        }
    }
}
