/*
 * Extends the WinForms date picker so it can show an empty value. Setting Text to "" or null saves
 * the current format and switches to a blank custom format; a non-empty Text, or closing the
 * dropdown, restores the saved format. Text reads back "" while empty, otherwise the date in the
 * Finnish short date pattern, and input is parsed as Finnish first, then US. Delete or Backspace
 * blanks the control.
 */
using System;
using System.Globalization;
using System.Windows.Forms;

namespace AreaPlanningDatabase
{
    public class DateTimePicker : System.Windows.Forms.DateTimePicker
    {
        private DateTimePickerFormat oldFormat = DateTimePickerFormat.Long;
        private string oldCustomFormat;
        private bool bIsNull;

        private CultureInfo fiFI = CultureInfo.CreateSpecificCulture("fi-FI");
        private CultureInfo enUS = CultureInfo.CreateSpecificCulture("en-US");

        public DateTimePicker() : base()
        {
        }
        /// <summary>
        /// Declared with new, so only references typed as this class use this property instead of
        /// the base Text.
        /// </summary>
        public new string Text
        {
            get
            {
                if (bIsNull)
                {
                    return "";
                }
                return Value.ToString(fiFI.DateTimeFormat.ShortDatePattern);
            }

            set
            {
                if (value == "" || value == null)
                {
                    // The format is saved only on the first change to empty, so blanking twice
                    // never stores the blank format itself.
                    if (!bIsNull) 
                    {
                        oldFormat = Format;
                        oldCustomFormat = CustomFormat;
                        bIsNull = true; 
                    }
                    Format = DateTimePickerFormat.Custom;
                    CustomFormat = " ";
                }
                else
                {
                    if (bIsNull)
                    {
                        Format = oldFormat;
                        CustomFormat = oldCustomFormat;
                        bIsNull = false;
                    }
                    // Text that parses in neither culture leaves Value unchanged, though the empty
                    // state has already been cleared.
                    if (DateTime.TryParse(value, fiFI.DateTimeFormat, DateTimeStyles.None, out var d1) || DateTime.TryParse(value, enUS.DateTimeFormat, DateTimeStyles.None, out d1))
                    {
                        Value = d1;
                    }
                }
            }
        }

        protected override void OnCloseUp(EventArgs eventargs)
        {
            // The format is restored only when the dropdown closes with no mouse button held.
            if (Control.MouseButtons == MouseButtons.None)
                if (bIsNull)
                {
                    Format = oldFormat;
                    CustomFormat = oldCustomFormat;
                    bIsNull = false;
                }
            base.OnCloseUp(eventargs);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode == Keys.Delete || e.KeyCode == Keys.Back)
            {
                Text = "";
            }
        }
    }
}
