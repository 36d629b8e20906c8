using System.Windows.Forms;

namespace RegulationEditor
{
  /// <summary>Walks every control of a form, its nested controls included, and raises an event for each.</summary>
  public class DlgControlRecurser
  {
    public delegate void RecursedControlHandler(Control control, object payload);

    public event RecursedControlHandler RecursedControlEvent;

    private readonly Form form;

    public DlgControlRecurser(Form form)
    {
      this.form = form;
    }

    public void Recurse()
    {
      Recurse(form.Controls);
    }

    private void Recurse(Control.ControlCollection controls)
    {
      foreach (Control control in controls)
      {
        RecursedControlEvent?.Invoke(control, null);
        Recurse(control.Controls);
      }
    }
  }
}
