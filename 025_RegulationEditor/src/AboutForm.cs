/*
 * Shows the version text in bold above the about text, both taken from VersionInfo, with an OK
 * button that closes the dialog.
 */
using System.Drawing;
using System.Windows.Forms;

namespace RegulationEditor
{
  /// <summary>Tells the program's name, version and purpose.</summary>
  public class AboutForm : Form
  {
    public AboutForm()
    {
      Label version = new Label { Text = VersionInfo.AppVersion, Font = new Font(Font, FontStyle.Bold), Location = new Point(12, 12), Size = new Size(400, 20) };
      Label about = new Label { Text = VersionInfo.AboutVersionText, Location = new Point(12, 36), Size = new Size(400, 130) };
      // DialogResult OK ends the modal dialog on a click, and AcceptButton below does the same on
      // Enter.
      Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(337, 172) };
      Controls.AddRange(new Control[] { version, about, ok });
      AcceptButton = ok;
      ClientSize = new Size(424, 207);
      FormBorderStyle = FormBorderStyle.FixedDialog;
      // The fixed border and missing boxes keep the 424 by 207 client area the absolutely placed
      // controls were laid out for.
      MaximizeBox = MinimizeBox = false;
      StartPosition = FormStartPosition.CenterParent;
      Text = "Tietoa ohjelmasta";
    }
  }
}
