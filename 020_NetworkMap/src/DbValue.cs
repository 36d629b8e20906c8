/*
 * Formats values as SQL literal text. A null string becomes NULL, and other strings are quoted
 * with embedded quotes doubled, so it's becomes 'it''s'. Numbers are written in invariant culture;
 * doubles default to three decimals, so 2.5 becomes 2.500.
 */
using System;
using System.Globalization;

namespace NetworkMap
{
    internal class DbValue // ODBC
    {
        internal string Value { get; private set; }

        internal DbValue(string value)
        {
            if (value == null)
            {
                Value = "NULL";
                return;
            }
            Value = "'" + value.Replace("'", "''") + "'";
        }

        internal DbValue(int value)
        {
            Value = value.ToString();
        }

        internal DbValue(double value)
        {
            Value = value.ToString("F3", CultureInfo.InvariantCulture);
        }

        internal DbValue(double value, int precision)
        {
            Value = value.ToString("F" + precision.ToString(), CultureInfo.InvariantCulture);
        }

        public override string ToString()
        {
            return Value;
        }

    }
}
