using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;

namespace GARNOTRO.Base.Drawing.UI
{
    /// <summary>
    /// Checks the text boxes of a form as the user leaves them: a text that is not a number of the
    /// box's kind keeps the focus in the box and shows the box's message beside it.
    /// </summary>
    public class InputValidator
    {
        /// <summary>
        /// Integer, iNumeric and Int take whole numbers, Double any number (in the user's or the
        /// invariant format).
        /// </summary>
        public enum ValidationType
        {
            Integer,
            iNumeric,
            Int,
            Double
        }

        private readonly ErrorProvider errors;

        public InputValidator(Form form)
        {
            errors = new ErrorProvider(form);
        }

        public void AddTextBox(TextBox box, ValidationType type, string message)
        {
            box.Validating += delegate (object sender, CancelEventArgs e)
            {
                bool valid = IsValid(box.Text, type);
                e.Cancel = !valid;
                errors.SetError(box, valid ? "" : message);
            };
        }

        public static bool IsValid(string text, ValidationType type)
        {
            if (type == ValidationType.Double)
                return double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out _) ||
                    double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out _);
            return int.TryParse(text, NumberStyles.Integer, CultureInfo.CurrentCulture, out _);
        }
    }
}
