/*
 * Provides parsing and formatting helpers for numbers held as text. The extension methods use the
 * invariant culture and return null on failure, while clsHelpers parses with the current culture
 * and builds zero-padded or left-padded strings.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

using acadApp = Autodesk.AutoCAD.ApplicationServices.Application;
using Autodesk.AutoCAD.DatabaseServices;

namespace SolteVel.Stabilization
{
    static class clsExtensions
    {
        /// <summary>
        /// "R" round-trip format with the invariant culture always uses '.' as the decimal
        /// separator.
        /// </summary>
        public static string ToRString(this double d)
        {
            return d.ToString("R", CultureInfo.InvariantCulture);
        }

        public static double? TryToDouble(this string s)
        {
            try
            {
                // Commas become dots, so "1,5" gives 1.5, but "1,234.5" becomes "1.234.5" and
                // yields null. Null input throws inside the try and also yields null.
                return double.Parse(s.Replace(',', '.'), CultureInfo.InvariantCulture);
            }
            catch
            {
                return null;
            }
        }

        public static int? TryToInt(this string s)
        {
            try
            {
                return int.Parse(s, CultureInfo.InvariantCulture);
            }
            catch
            {
                return null;
            }
        }


        public static string[] SplitAtWhitespace(this string s)
        {
            // Trimming first prevents an empty leading or trailing element, so " a  b " gives
            // ["a", "b"].
            return Regex.Split(s.Trim(), @"\s+");
        }
    }


    class clsHelpers
    {
        /// <summary>
        /// Unlike TryToDouble, this parses with the current culture and returns 0.0 for empty or
        /// unparsable input, so such input cannot be told apart from "0".
        /// </summary>
        public static double getDoubleFromString(string sValue)
        {
            if (string.IsNullOrEmpty(sValue))
            {
                return 0.0;
            }
            double value = 0;
            if (double.TryParse(sValue, out value))
            {
                return value;
            }
            else
            {
                return 0.0;
            }
        }

        /// <summary>
        /// Prefixes nCount zeros and keeps the last nCount characters. For example, n = 7 and
        /// nCount = 3 give "0007" and then "007", while 12345 gives "345". A null n gives "?".
        /// </summary>
        public static string zeroPreFixedIndex(int? n, int nCount)
        {
            if (n.HasValue)
            {
                string s = (new string('0', nCount) + n.Value.ToString("0"));
                return s.Substring(s.Length-nCount,nCount);

            }
            return "?";
        }

        public static string PadLeft(string s, int nCount)
        {
            return s.PadLeft(nCount);
        }

        public static string PadLeft(int s, int nCount)
        {
            return s.ToString().PadLeft(nCount);
        }
    }
}
