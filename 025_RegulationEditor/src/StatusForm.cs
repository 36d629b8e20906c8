using System.Drawing;
using System.Windows.Forms;

namespace RegulationEditor
{
  /// <summary>Shows the database in use: its name and version, when the regulations were read, how many, and the library.</summary>
  public class StatusForm : Form
  {
    public StatusForm(string kirjasto)
    {
      // VersionInfo keeps the library for its status text.
      new VersionInfo(kirjasto);
      TextBox status = new TextBox { Text = VersionInfo.StatusDBText, Multiline = true, ReadOnly = true, Location = new Point(12, 12), Size = new Size(400, 110) };
      Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(337, 130) };
      Controls.AddRange(new Control[] { status, ok });
      AcceptButton = ok;
      ClientSize = new Size(424, 165);
      FormBorderStyle = FormBorderStyle.FixedDialog;
      MaximizeBox = MinimizeBox = false;
      StartPosition = FormStartPosition.CenterParent;
      Text = "Tietokannan tila";
    }
  }
}
