/*
 * Cleans up text the user typed: it parses a nullable double or filters a string down to a fixed
 * set of allowed characters. Errors are shown in a message box and never thrown, so each method
 * still returns null or a partial or empty string.
 */
using System;
using System.Windows.Forms;

namespace SolteVel.Stabilization
{
    class clsValidateInput
    {
        public static double? getDoubleFromString(string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return null;
            }
            try
            {
                double d = 0;

                // TryParse uses the current culture's number format, so whether "1,5" or "1.5"
                // parses depends on regional settings; text that fails to parse returns null.
                if (double.TryParse(s, out d))
                {
                    return d;
                }
            }
            catch (Exception err)
            {
                MessageBox.Show(err.Message);
            }
            return null;
        }

        /// <summary>
        /// Layer names and general strings use the same allowed set: ASCII letters, digits,
        /// underscore, hyphen and åäöÅÄÖ.
        /// </summary>
        public static string getLayerNameFromString(string s)
        {
            return getString_AZ09_FromString(s, @"_-åäöÅÄÖ");
        }

        public static string getString_AZ09_FromString(string s)
        {
            return getString_AZ09_FromString(s, @"_-åäöÅÄÖ");
        }

        /// <summary>
        /// Keeps digits and minus signs, turns each comma or dot into a dot and drops everything
        /// else; "-1 234,5 m" becomes "-1234.5", but "1.2,3" becomes "1.2.3", which will not parse.
        /// </summary>
        public static string getString_09CommaAsDot_FromString(string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return "";
            }
            string sResult = "";
            try
            {
                for (int i = 0; i < s.Length; i++)
                {
                    if ((s[i] >= '0' && s[i] <= '9') || s[i] == '-')
                    {
                        sResult = sResult + s[i].ToString();
                    }
                    else if (s[i] == ',' || s[i] == '.')
                    {
                        sResult = sResult + ".";
                    }
                }
            }
            catch (Exception err)
            {
                MessageBox.Show(err.Message);
            }
            return sResult;
        }

        /// <summary>
        /// Filters character by character, so "Väg 12/A" becomes "Väg12A"; a null s throws inside
        /// the try, shows the message and returns an empty string.
        /// </summary>
        private static string getString_AZ09_FromString(string s, string sSpecialsCharsAllowed)
        {
            string sResult = "";
            try
            {
                for (int i = 0; i < s.Length; i++)
                {
                    if ((s[i] >= 'a' && s[i] <= 'z') || (s[i] >= 'A' && s[i] <= 'Z')
                       || (s[i] >= '0' && s[i] <= '9'))
                    {
                        sResult = sResult + s[i].ToString();
                    }
                    else if (sSpecialsCharsAllowed.IndexOf(s[i]) >= 0)
                    {
                        sResult = sResult + s[i].ToString();
                    }
                }
            }
            catch (Exception err)
            {
                MessageBox.Show(err.Message);
            }
            return sResult;
        }
    }
}
