/*
 * Static helpers that convert between user-entered strings, numbers, booleans and text for SQL
 * statements. Some parsing follows the current culture (DoubleInStringToDouble,
 * CheckDoubleAndConvert). Other parsing first rewrites commas as periods and then uses the
 * invariant culture through FmtInfo (StringToDouble and the methods built on it). The
 * Oracle-string methods render values as literals: dates through to_date, numbers with a period as
 * the decimal point, and, in ObjectToOracleString2, other values quoted with doubled single quotes
 * and blanks as NULL.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Globalization;

namespace Cyvovo.Beldalio.SolteVel.Common
{
    public class NpConverter
    {
        public NpConverter()
        {
        }

        public static double DoubleInStringToDouble(string n)
        {
            // An empty string reads as 0; anything else is parsed with the current culture and
            // throws on bad text.
            if (n.Length == 0) n = "0";
            double res = Double.Parse(n);
            return res;
        }

        public static double StringToDouble(string n)
        {
            return StringToDouble(n, false);
        }

        // always use a period as the decimal point separator //
        public static NumberFormatInfo FmtInfo
        {
            get
            {
                return NumberFormatInfo.InvariantInfo;
            }
        }

        public static bool IsInteger(string nstr)
        {
            try
            {
                // Accepts whatever Convert.ToInt32 accepts in the current culture, and a null
                // string counts as an integer because Convert.ToInt32 returns 0 for it.
                Convert.ToInt32(nstr);
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
            catch (OverflowException)
            {
                return false;
            }
        }

        public static double StringToDouble(string n, bool quiet)
        {
            // Commas become periods, so "1,5" parses as 1.5, but a grouped "1,000.5" becomes
            // "1.000.5" and fails.
            n = n.Replace(",", ".");

            try
            {
                double res = Double.Parse(n, FmtInfo);
                return res;
            }
            catch (FormatException)
            {
                // The message box appears only when quiet is false; the FormatException is thrown
                // in both cases.
                if (!quiet) MessageBox.Show("Virhe: merkkijonoa ei voitu muuttaa numeroksi.");
                throw new FormatException("Virhe: merkkijonoa ei voitu muuttaa numeroksi.");
            }
        }

        public static bool StringToDouble2(string n, ref double res)
        {
            n = n.Replace(",", ".");
            // NumberStyles.Any also accepts currency symbols, group separators and parentheses,
            // and a failed parse returns false with res set to 0.
            return Double.TryParse(n, NumberStyles.Any, FmtInfo, out res);
        }

        public static int StringToInt(string n)
        {
            // This parse is not quiet, so bad text shows a message box and the exception escapes
            // this method.
            double temp = StringToDouble(n);
            try
            {
                // Convert.ToInt32 rounds half to even, so "2.5" gives 2 and "3.5" gives 4; the
                // truncating cast runs only when Convert throws, for example on NaN.
                int res = Convert.ToInt32(temp);
                return res;
            }
            catch
            {
                return (int)temp;
            }
        }

        public static decimal StringToDecimal(string n)
        {
            try
            {
                // Parsing is quiet, and any failure, including a double outside decimal's range,
                // yields zero.
                decimal res = Convert.ToDecimal(StringToDouble(n, true));
                return res;
            }
            catch
            {
                return decimal.Zero;
            }
        }

        public static bool StringToBool(string n)
        {
            // "0" and "0.4" round to 0 and give false; "1" or "-2" give true.
            return IntToBool(StringToInt(n));
        }

        public static bool IntToBool(int n)
        {
            if (n == 0) return false;
            return true;
        }

        public static string DoubleToOracleString(double n)
        {
            // ToString follows the current culture, and replacing the comma keeps a period as the
            // decimal point.
            return n.ToString().Replace(",", ".");
        }

        public static double CheckDoubleAndConvert(object o, double defdouble)
        {
            // Null, DBNull and empty text all give defdouble; other text is parsed with the
            // current culture.
            if (o == null || o.GetType() == typeof(System.DBNull))
                return defdouble;
            string str = o.ToString();
            if (str.Length > 0)
                return Double.Parse(str);
            return defdouble;
        }

        public static string DoubleToUserString(double n)
        {
            return DoubleToUserString(n, -1);
        }

        public static string DoubleToUserString(double n, int digits)
        {
            // A negative digits value skips rounding, Math.Round rounds half to even, and
            // Convert.ToString follows the current culture.
            return Convert.ToString(digits < 0 ? n : Math.Round(n, digits));
        }

        public static bool Eq(double val1, double val2, double tolerance = 1e-7)
        {
            // Values count as equal only when the difference is strictly below tolerance, so 0.1 +
            // 0.2 equals 0.3 under the default.
            return Math.Abs(val1 - val2) < tolerance;
        }

        public static bool Eq(decimal val1, decimal val2)
        {
            return decimal.Compare(val1, val2) == 0;
        }

        public static string NumberStringToUserString(string n)
        {
            return DoubleToUserString(StringToDouble(n));
        }

        public static string BoolToString(bool n)
        {
            if (n == true) return "1";
            return "0";
        }

        public static string UserStringToOracleString(string n)
        {
            return DoubleToOracleString(StringToDouble(n, true));
        }

        public static string ObjectToOracleString(object o)
        {
            if (o is DateTime)
            {
                DateTime d = (DateTime)o;
                // Because d.Date is formatted, the time part of the literal is always 00.00.00.
                string r = @"to_date('" + d.Date.ToString("dd.MM.yyyy HH.mm.ss", NpConverter.FmtInfo) + @"','dd.mm.YYYY hh24.MI.SS')";
                return r;
            }
            if (o is double || o is Decimal)
            {
                // Only double and decimal get the comma replaced; other numeric types such as
                // float pass through ToString unchanged.
                return o.ToString().Replace(',', '.');
            }
            else
            {
                return o.ToString();
            }
        }
        public static string ObjectToOracleString2(object o)
        {
            if (o is DateTime)
            {
                DateTime d = (DateTime)o;
                string r = @"to_date('" + d.Date.ToString("dd.MM.yyyy HH.mm.ss", NpConverter.FmtInfo) + @"','dd.mm.YYYY hh24.MI.SS')";
                return r;
            }
            // A value whose text is blank or only whitespace becomes an unquoted NULL, checked
            // before the numeric test.
            if (o.ToString().Trim() == "")
            {
                return "NULL";
            }
            if (o is double || o is Decimal)
            {
                return o.ToString().Replace(',', '.');
            }
            else
            {
                // Embedded single quotes are doubled, so it's becomes 'it''s'.
                return '\'' + o.ToString().Replace("'", "''") + '\'';
            }
        }

        public static string GetLocationIdFromCoordinates(double x, double y)
        {
            double divx = x / 100.0;
            double divy = y / 100.0;
            // The casts truncate toward zero, so (250.9, 1234) gives "2,12" and -50 gives 0.
            int ix = (int)divx;
            int iy = (int)divy;
            return ix.ToString() + "," + iy.ToString();
        }
    } //class
} //namespace
