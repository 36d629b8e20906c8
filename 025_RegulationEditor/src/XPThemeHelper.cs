/*
 * Switches buttons, ComboBox subclasses and group boxes on a form to FlatStyle.System so that they
 * are drawn by the operating system, on Windows 5.1 and later. FormLoad walks the form's controls
 * with DlgControlRecurser, and the static handler changes each control that matches.
 */
using System;
using System.Windows.Forms;

namespace RegulationEditor
{
    public class XPThemeHelper
    {
        public static void FormLoad(Form form)
        {
            // 5.1 passes the first clause and 5.0 fails. 6.0 fails the first clause because its
            // minor version is 0, but passes the second.
            if (
                (Environment.OSVersion.Version.Major >= 5 && Environment.OSVersion.Version.Minor >= 1)
                ||
                Environment.OSVersion.Version.Major >= 6)
            {
                DlgControlRecurser dcr = new DlgControlRecurser(form);
                dcr.RecursedControlEvent += new DlgControlRecurser.RecursedControlHandler(recurser_RecursedControlEvent);
                dcr.Recurse();
            }
        }

        static void recurser_RecursedControlEvent(System.Windows.Forms.Control control, object payload)
        {
            string tag = control.Tag as string;
            // A Tag of "NoXpTheme" opts a control out.
            if (tag != null && tag == "NoXpTheme")
                return;
            // The BaseType comparison matches only types deriving directly from ButtonBase, such
            // as Button or CheckBox.
            if (control.GetType().BaseType == typeof(System.Windows.Forms.ButtonBase))
            {
                ((ButtonBase)control).FlatStyle = FlatStyle.System;
            }
            // This matches only types whose direct base is ComboBox, not a plain ComboBox.
            if (control.GetType().BaseType == typeof(System.Windows.Forms.ComboBox))
            {
                ((ComboBox)control).FlatStyle = FlatStyle.System;
            }
            // This is an exact type match, so subclasses of GroupBox are left unchanged.
            if (control.GetType() == typeof(System.Windows.Forms.GroupBox))
            {
                ((GroupBox)control).FlatStyle = FlatStyle.System;
            }
        }
    }
}
