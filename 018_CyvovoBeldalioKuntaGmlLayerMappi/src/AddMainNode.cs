using System;
using System.Windows.Forms;

namespace Cyvovo.Beldalio.KuntaGml.LayerMappingEditor
{
	/// <summary>
	/// Asks the name of a new child element for the main tree node it is given. OK closes it with
	/// DialogResult.OK; the caller reads the name from textBoxNodeName.
	/// </summary>
	public partial class AddMainNode : Form
	{
		public AddMainNode(TreeNode parentNode)
		{
			InitializeComponent();
			Text = "Add node to " + parentNode.Text;
		}
	}
}
