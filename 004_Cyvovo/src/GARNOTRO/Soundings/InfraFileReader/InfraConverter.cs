/*
 * Turns whitespace-split rows of an infra file into typed values, one object per field. A row
 * whose first field is a key of FORMATS is converted with that key's type string. Any other row is
 * converted with the TT_FORMATS entry for the code saved from the latest TT row, so one instance
 * must see the rows in file order. A field whose type can't be found or whose text can't be parsed
 * becomes null instead of failing the row.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Globalization;
using GARNOTRO.Soundings.InfraFileReader;

namespace GARNOTRO.Soundings.InfraFileReader
{
    /// <summary>
    /// Converts infra-code fields into native data:
    ///  ** available data types are string, long (=int), double, DateTime
    /// Uses <see cref="FORMATS"/> to read the correct type of data in the correct order.
    /// If the row identifier is missing from it, <see cref="lastTT"/> is used with
    /// <see cref="TT_FORMATS"/> to read post-TT infracodes (non-standard rows).
    /// </summary>
    public class InfraConverter
    {
        public static readonly Dictionary<string, Type> TYPES = new Dictionary<string, Type>
        {
            { "i", typeof(long) },
            { "t", typeof(string) },
            { "f", typeof(double) },
            { "d", typeof(DateTime) },
        };

        /// <summary>
        /// Each value lists the type codes of the fields after the identifier; "f f f d t" for XY
        /// means three doubles, a date and a text.
        /// </summary>
        public static readonly Dictionary<string, string> FORMATS = new Dictionary<string, string>
        {
            {"FO", "t t t"},
            {"KJ", "t t"},
            {"OM", "t"},
            {"ML", "t"},
            {"OR", "t"},
            {"TY", "t t"},
            {"PK", "i t t t"},
            {"TT", "t i t t t"},
            {"LA", "i t"},
            {"XY", "f f f d t"},
            {"LN", "t f f"},
            {"-1", "t"},
            {"GR", "t d t"},
            {"GL", "t"},
            {"AT", "t t"},
            {"AL", "f t t"},
            {"ZP", "f f f f f"},
            {"TP", "t f t t t"},
            {"LP", "t t t t t"},
            {"HM", "t"},
            {"TX", "t"},
            {"HT", "t"},
            {"EM", "t"},
            {"VH", ""},
            {"KK", "f f i"},
            {"LB", "t t"},
            {"RK", "f f"},
        };

        /// <summary>
        /// These codes cover every field of a non-regular row, field 0 included, so under PA a row
        /// "1.5 2 3 x" becomes 1.5, 2.0, 3L and "x".
        /// </summary>
        public static readonly Dictionary<string, string> TT_FORMATS = new Dictionary<string, string>
        {
            { "PA", "f f i t" },
            { "WST", "f f i t" },
            { "PI", "f t" },
            { "LY", "f f i t" },
            { "SI", "f f f f f" },
            { "FVT", "f f f f f" },
            { "HE", "f i t" },
            { "HK", "f i f t" },
            { "DP", "f i f t" },
            { "PT", "f t" },
            { "TR", "f t" },
            { "PR", "f f f t" },
            { "CP", "f f f f t" },
            { "CPT", "f f f f t" },
            { "CU", "f f f f f t" },
            { "CPTU", "f f f f f t" },
            { "HP", "f f f t t" },
            { "PO", "f i t" },
            { "MW", "f f f f f f f i t" },
            { "VP", "f d f f f t" },
            { "VO", "f d f f f t" },
            { "VK", "f d t" },
            { "VPK", "f d" },
            { "HV", "f f d t" },
            { "HU", "f d f f f t" },
            { "PS", "f f f" },
            { "PMT", "f f f" },
            { "PM", "f d t" },
            { "KO", "f t f i f f" },
            { "KE", "f f" },
            { "KR", "f f" },
            { "NO", "f t f t" },
            { "NE", "f t f t" },
        };

        /// <summary>
        /// This stays null until a TT row is seen; before that, the lookup fails inside
        /// ConvertField and every field of a non-regular row becomes null.
        /// </summary>
        private string lastTT;

        public object[] ConvertRow(string[] fields)
        {
            var vals = new object[fields.Length];
            if (IsRegularRow(fields))
            {
                var identifier = fields[0]; // TT, FO, ML, XY, 100, etc.
                vals[0] = identifier;
                for (var i = 1; i < fields.Length; i++)
                {
                    // The identifier is not part of the format string, so field i uses format
                    // position i-1.
                    vals[i] = ConvertField(identifier, fields[i], i-1, FORMATS);
                }

                if (identifier == "TT")
                {
                    // This is set after the TT row's own fields are converted; a code missing from
                    // TT_FORMATS makes the following non-regular rows all null.
                    lastTT = fields[1]; // TT field 1 contains the alkututkimusmenetelmä code
                }
            }
            else // Use lastTT as the identifier, if the row is not a "regular row"
            {
                for (var i = 0; i < fields.Length; i++)
                {
                    vals[i] = ConvertField(lastTT, fields[i], i, TT_FORMATS);
                }
            }
            
            return vals;
        }

        /// <summary>
        /// Only the first field decides, and the lookup is case-sensitive.
        /// </summary>
        public bool IsRegularRow(string[] fields)
            => fields.Length > 0 && FORMATS.ContainsKey(fields[0]);

        public object ConvertField(string identifier, string field, int fieldIndex, Dictionary<string, string> formatDict)
        {
            try
            {
                // Fields beyond the format string's length throw an index error, and the bare
                // catch turns that and any parse error into null.
                var type = GetFieldType(identifier, fieldIndex, formatDict);
                return Convert(field, type);
            }
            catch
            {
                return null;
            }
        }

        public Type GetFieldType(string identifier, int fieldIndex, Dictionary<string, string> formatDict)
        {

            var typeCode = formatDict[identifier].Split(' ')[fieldIndex];
            return TYPES[typeCode];
        }

        public object Convert(string field, Type type)
        {
            // A lone "-" gives null whatever the type.
            if (field == "-")
            {
                return null; // Not applyable or missing value
            }

            if (type == typeof(DateTime))
            {
                // Dates must match ddMMyyyy exactly, with eight digits and no separators.
                return DateTime.ParseExact(field, "ddMMyyyy", CultureInfo.InvariantCulture);
            }
            else
            {
                // ChangeType uses the invariant culture, so "1.5" becomes a double, while "1.5"
                // for a long field throws and ends up null.
                return System.Convert.ChangeType(field, type, CultureInfo.InvariantCulture);
            }
        }
    }
}
