using System.Windows.Forms;

namespace Cyvovo.Beldalio.SolteVel
{
  partial class SoundingsSection
  {
    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;
  }
}
