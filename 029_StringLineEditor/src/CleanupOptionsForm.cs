using System.Globalization;
using System.Windows.Forms;

namespace StringLineEditor
{
    /// <summary>
    /// The options of the string line cleanup.
    /// </summary>
    public partial class CleanupOptionsForm : Form
    {
        private double tolerance;

        public CleanupOptionsForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The tolerance as typed, with a decimal point or comma; text that is no number keeps the
        /// value given before.
        /// </summary>
        public double Tolerance
        {
            get
            {
                double value;
                if (double.TryParse(this.textBoxTolerance.Text.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                    this.tolerance = value;
                return this.tolerance;
            }
            set
            {
                this.tolerance = value;
                this.textBoxTolerance.Text = value.ToString("0.###", CultureInfo.InvariantCulture);
            }
        }

        public bool DuplicateLines { get { return this.checkBoxDuplicateLines.Checked; } set { this.checkBoxDuplicateLines.Checked = value; } }
        public bool DuplicatePoints { get { return this.checkBoxDuplicatePoints.Checked; } set { this.checkBoxDuplicatePoints.Checked = value; } }
        public bool CoPlanarLines { get { return this.checkBoxCoPlanarLines.Checked; } set { this.checkBoxCoPlanarLines.Checked = value; } }
        public bool CoPlanarPoints { get { return this.checkBoxCoPlanarPoints.Checked; } set { this.checkBoxCoPlanarPoints.Checked = value; } }
    }
}
