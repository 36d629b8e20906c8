using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace StringLineEditor
{
    /// <summary>
    /// The InfraModel properties of an object: its infra code and a text box for each property.
    /// </summary>
    public partial class PropertiesForm : Form
    {
        private readonly List<TextBox> valueBoxes = new List<TextBox>();

        public PropertiesForm()
        {
            InitializeComponent();
        }

        public string InfraCode { get { return this.textBoxInfraCode.Text; } set { this.textBoxInfraCode.Text = value; } }

        /// <summary>
        /// One row for each label, with a text box for its value.
        /// </summary>
        public List<string> Labels
        {
            set
            {
                this.tableLayoutPanelValues.Controls.Clear();
                this.valueBoxes.Clear();
                this.tableLayoutPanelValues.RowCount = value.Count;
                for (int i = 0; i < value.Count; i++)
                {
                    var label = new Label { Text = value[i], AutoSize = true, Anchor = AnchorStyles.Left };
                    var box = new TextBox { Dock = DockStyle.Fill };
                    this.tableLayoutPanelValues.Controls.Add(label, 0, i);
                    this.tableLayoutPanelValues.Controls.Add(box, 1, i);
                    this.valueBoxes.Add(box);
                }
            }
        }

        /// <summary>
        /// The values in row order; a missing value shows as an empty box.
        /// </summary>
        public List<string> Values
        {
            get { return this.valueBoxes.Select(b => b.Text).ToList(); }
            set
            {
                for (int i = 0; i < this.valueBoxes.Count; i++)
                    this.valueBoxes[i].Text = value != null && i < value.Count ? value[i] : null;
            }
        }
    }
}
