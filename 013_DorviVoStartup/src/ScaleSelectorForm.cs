using System.Windows.Forms;

namespace DorviVoStartup
{
    /// <summary>
    /// Asks for the drawing's horizontal scale 1:N.
    /// </summary>
    public partial class ScaleSelectorForm : Form
    {
        public ScaleSelectorForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The N of the scale 1:N as typed.
        /// </summary>
        public string ScaleText
        {
            get { return textBoxScale.Text; }
            set { textBoxScale.Text = value; }
        }
    }
}
