using System.Collections.Generic;
using System.Data;
using System.IO;

namespace Cyvovo.Beldalio.SolteVel.Common
{
	/// <summary>
	/// Sounding types, their labels, code lists and Infra transfer formats: from the data file
	/// SoundingTypes.xml beside this assembly, or from the soundings database (the tables
	/// SO_TABLE_DEF and SO_COLS_DATA), which also names each type's tables and symbol.
	/// </summary>
	public class SoundingTypeSelector
	{
		/// <summary>
		/// Infra transfer formats of this database version.
		/// </summary>
		private const string DbVersion = "18.00.16";

		public DataSet DataSet { get; private set; }

		/// <summary>
		/// Lower-case sounding type → label.
		/// </summary>
		public Dictionary<string, string> Labels { get; private set; } = new Dictionary<string, string>();

		/// <summary>
		/// Lower-case sounding type → its table of soundings, its table of measurements, its symbol
		/// number ("1701"); SymbolsReverse: symbol number → type.
		/// </summary>
		public Dictionary<string, string> Soundings { get; private set; } = new Dictionary<string, string>();
		public Dictionary<string, string> Measurements { get; private set; } = new Dictionary<string, string>();
		public Dictionary<string, string> Symbols { get; private set; } = new Dictionary<string, string>();
		public Dictionary<string, string> SymbolsReverse { get; private set; } = new Dictionary<string, string>();

		public InfraTransferMap InfraTransferMap { get; private set; }

		/// <summary>
		/// The database the types were read from; null when they come from the data file.
		/// </summary>
		public OracleLink Link { get; private set; }

		/// <summary>
		/// The types whose table of soundings the database has.
		/// </summary>
		public List<string> SupportedTypes { get; private set; } = new List<string>();

		public SoundingTypeSelector()
		{
			DataSet = new DataSet();
			DataSet.ReadXml(Path.Combine(Path.GetDirectoryName(typeof(SoundingTypeSelector).Assembly.Location), "SoundingTypes.xml"));
			foreach (DataRow row in DataSet.Tables["SO_TABLE_DEF"].Rows)
				Labels[row["ID"].ToString().ToLower()] = row["LABEL"].ToString();
			InfraTransferMap = new InfraTransferMap(DataSet.Tables["SO_INFRA_TRANSFER"], DataSet.Tables["SO_INFRA_TRANSFER_LB"], DbVersion);
		}

		/// <summary>
		/// The types of the database: SO_TABLE_DEF gives each type (ID) its LABEL, SOUNDINGS and
		/// MEASUREMENTS tables and SYMBOL; SO_COLS_DATA the code lists.
		/// </summary>
		public SoundingTypeSelector(OracleLink link)
		{
			Link = link;
			DataSet = new DataSet();
			foreach (string table in new[] { "SO_TABLE_DEF", "SO_COLS_DATA" })
			{
				DataSet ds = link.Select("select * from " + table, table);
				if (ds != null)
				{
					DataTable t = ds.Tables[table];
					ds.Tables.Remove(t);
					DataSet.Tables.Add(t);
				}
			}
			List<string> tables = link.GetSupportedTableNames("SOUNDING");
			foreach (DataRow row in DataSet.Tables["SO_TABLE_DEF"].Rows)
			{
				string type = row["ID"].ToString().ToLower();
				Labels[type] = row["LABEL"].ToString();
				Soundings[type] = row["SOUNDINGS"].ToString();
				Measurements[type] = row["MEASUREMENTS"].ToString();
				Symbols[type] = row["SYMBOL"].ToString();
				SymbolsReverse[row["SYMBOL"].ToString()] = type;
				if (tables.Contains(Soundings[type].ToUpperInvariant()))
					SupportedTypes.Add(type);
			}
		}

		/// <summary>
		/// The VALUE of the end type (PAATTYMISTAPA) with this code, "0" for an unknown code.
		/// </summary>
		public string GetEndTypeInt(string key)
		{
			foreach (DataRow row in DataSet.Tables["SO_COLS_DATA"].Select("SO_COLUMN = 'PAATTYMISTAPA'"))
			{
				if (row["CODE"].ToString() == key)
					return row["VALUE"].ToString();
			}
			return "0";
		}

		/// <summary>
		/// The condition of the interval on its date column (the column after tableAlias + ".",
		/// when given), as "COLUMN >= to_date('dd.mm.yyyy','DD.MM.YYYY')", "COLUMN <= ..." or
		/// "COLUMN between ... and ..."; "" when neither end is set. dateFormat is the format of the
		/// dates, DD.MM.YYYY when null.
		/// </summary>
		public string DateSubQuery(DateInterval interval, string tableAlias, string dateFormat)
		{
			string column = (tableAlias == null ? "" : tableAlias + ".") + interval.searchField;
			string format = dateFormat ?? "DD.MM.YYYY";
			string netFormat = format.Replace("DD", "dd").Replace("YYYY", "yyyy");
			string from = "to_date('" + interval.dt1.ToString(netFormat, System.Globalization.CultureInfo.InvariantCulture) + "','" + format + "')";
			string until = "to_date('" + interval.dt2.ToString(netFormat, System.Globalization.CultureInfo.InvariantCulture) + "','" + format + "')";
			if (!interval.dt1Null && !interval.dt2Null)
				return column + " between " + from + " and " + until;
			if (!interval.dt1Null)
				return column + " >= " + from;
			if (!interval.dt2Null)
				return column + " <= " + until;
			return "";
		}

		/// <summary>
		/// The condition of the map options' date limits (see DateSubQuery).
		/// </summary>
		public string DateSubQuery(NpSOptionsDs options)
		{
			NpSOptionsDs.MapRow map = options.Map[0];
			var interval = new DateInterval();
			interval.searchField = map.SearchLimitBy == 0 ? "TUTKPVM" : "LDATE";
			interval.dt1Null = !map.SearchLimitByStartDate || map.IsNull("SearchLimitStartDate");
			interval.dt2Null = !map.SearchLimitByEndDate || map.IsNull("SearchLimitEndDate");
			if (!interval.dt1Null)
				interval.dt1 = map.SearchLimitStartDate;
			if (!interval.dt2Null)
				interval.dt2 = map.SearchLimitEndDate;
			return DateSubQuery(interval, null, null);
		}
	}
}
