/*
 * Lazily creates and caches shared formatting settings: a number format with a period decimal
 * separator, fi-FI date-time formats and a date format string. Each getter builds its value on
 * first read and returns the cached one afterwards.
 */
using System.Globalization;

namespace GARNOTRO.Base
{
    public class Common
    {
        private static NumberFormatInfo nfi;

        public static NumberFormatInfo Nfi
        {
            get
            {
                if (nfi == null)
                {
                    // Passing false ignores user overrides, so machine settings cannot change
                    // these defaults.
                    nfi = new CultureInfo("en-US", false).NumberFormat;
                    nfi.NumberDecimalSeparator = ".";
                }
                return nfi;
            }
        }

        private static DateTimeFormatInfo dti;

        public static DateTimeFormatInfo Dti
        {
            get
            {
                if (dti == null)
                {
                    dti = new CultureInfo("fi-FI", false).DateTimeFormat;
                }
                return dti;
            }
        }

        private static string dtfs;

        public static string Dtfs
        {
            get
            {
                // Null or empty falls back to "d", the standard short-date pattern.
                if (dtfs == null || dtfs == string.Empty)
                {
                    dtfs = "d";
                }
                return dtfs;
            }
        }
    }
}
