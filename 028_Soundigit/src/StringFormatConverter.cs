/*
 * Turns bound values into text, optionally through a composite format string passed as the
 * converter parameter. It also parses edited text back to an int, a double or a string, depending
 * on the binding's target type.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace Soundigit
{
    [System.Windows.Data.ValueConversion(typeof(object), typeof(string))]
    public class StringFormatConverter : BaseConverter, IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The parameter is used as a composite format with the value as {0}; for example
            // "{0:F2}" with 3.14159 gives 3.14, using the culture's decimal separator.
            if (parameter is string format && !string.IsNullOrEmpty(format))
            {
                return string.Format(culture, format, value);
            }

            return value.ToString();
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The switch keys on the target type's full name. An int that fails to parse breaks
            // out to the final return 0, while a double that fails returns 0d.
            switch (targetType.ToString())
            {
                case "System.Int32":
                    if (Int32.TryParse(value.ToString(), out int result))
                        return result;
                    break;
                case "System.Double":
                    // Commas are replaced with dots before parsing with DigitMain.NfiAcad, so
                    // "12,5" and "12.5" reach the parser as the same text.
                    if (double.TryParse(value.ToString().Replace(",", "."), 
                        NumberStyles.Any,
                        DigitMain.NfiAcad, out double fResult))
                        return fResult;
                    return 0d;
                default:
                    // For any other target type the text is returned unchanged.
                    return value.ToString();
            }
            return 0;
        }
    }
}
