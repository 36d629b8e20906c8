// Stand-in for Oracle's provider-specific value types (Oracle.ManagedDataAccess.Types): the values a
// data adapter fills with ReturnProviderSpecificTypes, each able to be null.
using System;
using System.Globalization;

#if DATAACCESS
namespace Oracle.DataAccess.Types
#else
namespace Oracle.ManagedDataAccess.Types
#endif
{
    public struct OracleString
    {
        public static readonly OracleString Null = new OracleString();
        private readonly string value;

        public OracleString(string value) { this.value = value; }

        public bool IsNull => value == null;
        public override string ToString() => value ?? "null";
    }

    /// <summary>An Oracle NUMBER: any number the server returns.</summary>
    public struct OracleDecimal
    {
        public static readonly OracleDecimal Null = new OracleDecimal();
        private readonly decimal? value;

        public OracleDecimal(decimal value) { this.value = value; }

        public bool IsNull => value == null;
        /// <summary>As Oracle prints a NUMBER: no trailing zeros, no trailing point.</summary>
        public override string ToString() => value?.ToString("0." + new string('#', 28), CultureInfo.InvariantCulture) ?? "null";
    }

    /// <summary>An Oracle DATE: a date with its time of day.</summary>
    public struct OracleDate
    {
        public static readonly OracleDate Null = new OracleDate();
        private readonly DateTime? value;

        public OracleDate(DateTime value) { this.value = value; }

        public bool IsNull => value == null;
        public int Year => value.Value.Year;
        public int Month => value.Value.Month;
        public int Day => value.Value.Day;
        public override string ToString() => value?.ToString(CultureInfo.CurrentCulture) ?? "null";
    }
}
