/*
 * Builds an in-memory DataSet from the Infra transfer map of the given SoundingTypeSelector and
 * fills it as a reader passes in the fields of split lines. The constructor creates the fixed
 * tables, plus one _SOUNDING and one _MEASURE table for each format key of the map. GetLocationRow
 * finds or adds a point. AddLocationRowPacket then adds a sounding under a new SNR and returns a
 * packet. ParseMeasurementRow, AddMeasurementRow, AddLbRowToLastMeasurementRow, AddRkRow and
 * AddSoAllCommon2Row take that packet and write rows under its SNR. Only AddMeasurementRow sets
 * the packet's LastMeasurementRow, so lab and sieve values must come after the measurement they
 * belong to.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Cyvovo.Beldalio.SolteVel.Common
{
	/// <summary>
	/// The soundings of one transfer file in memory: SO_LOCATION (one row a point), per sounding
	/// type T of the Infra transfer map the tables T_SOUNDING (one row a sounding) and T_MEASURE
	/// (its measurements), SO_ALLCOMMON (the header values of a sounding), SO_ALLCOMMON2 (its
	/// GL/AT/TX texts) and SO_GRANULARITY (RK sieve results). Rows of a sounding share its SNR.
	/// </summary>
	public class InternalDatabase : DataSet
	{
		/// <summary>
		/// The constructor reads this selector's map to lay out the tables, and ParseMeasurementRow
		/// and AddLbRowToLastMeasurementRow read it again to find columns, so both rely on the same
		/// keys.
		/// </summary>
		private SoundingTypeSelector sts;
		/// <summary>
		/// Numbers soundings within this instance: 1 for the first, then 2, and so on. Continuing
		/// OpenCombiPreviousRow does not use up a number.
		/// </summary>
		private int nextSnr = 1;

		/// <summary>
		/// A sounding that ended with "JA": the next sounding of the same type continues it.
		/// </summary>
		public IdbLocationRowPacket OpenCombiPreviousRow { get; set; }

		public InternalDatabase(SoundingTypeSelector sts)
		{
			this.sts = sts;
			DataSetName = "InternalDatabase";

			// The factory makes NewRow return an SO_LOCATIONRow, which the cast in GetLocationRow
			// relies on.
			DataTable location = new TypedTable<SO_LOCATIONRow>("SO_LOCATION", b => new SO_LOCATIONRow(b));
			AddColumns(location, "ID", typeof(int), "XKOORD", typeof(decimal), "YKOORD", typeof(decimal), "ZKOORD", typeof(decimal));
			Tables.Add(location);

			DataTable allCommon = new TypedTable<SO_ALLCOMMONRow>("SO_ALLCOMMON", b => new SO_ALLCOMMONRow(b));
			allCommon.Columns.Add("SNR", typeof(int));
			// Each public instance property declared on SO_ALLCOMMONRow becomes a column of the
			// same name and type. DeclaredOnly leaves out DataRow's own properties, and adding a
			// property adds a column.
			foreach (PropertyInfo p in typeof(SO_ALLCOMMONRow).GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
				allCommon.Columns.Add(p.Name, p.PropertyType);
			Tables.Add(allCommon);

			// These two tables are untyped, and AddSoAllCommon2Row fills SO_ALLCOMMON2 by
			// position, so its column order SNR, TUNNUS, TEKSTI, JARJESTYS must stay as it is.
			AddColumns(Tables.Add("SO_ALLCOMMON2"), "SNR", typeof(int), "TUNNUS", typeof(string), "TEKSTI", typeof(string), "JARJESTYS", typeof(int));
			AddColumns(Tables.Add("SO_GRANULARITY"), "SNR", typeof(int), "SYVYYS", typeof(double), "SEULAKOKO", typeof(double), "LAPAISY", typeof(double));

			InfraTransferMap map = sts.InfraTransferMap;
			// Table names are the key in upper case, and the other methods look them up with
			// InspectionType.ToUpper(), so the key "pa" gives PA_SOUNDING and PA_MEASURE.
			foreach (string type in map.Formats.Keys)
			{
				AddColumns(Tables.Add(type.ToUpper() + "_SOUNDING"), "SNR", typeof(int), "LOCATION_ID", typeof(int), "PTUNNUS", typeof(string),
					"XY_PTUNNUS2", typeof(string), "TUTKPVM", typeof(DateTime), "LAHDETYO", typeof(string), "TT_LUOKKA", typeof(string),
					"TT_STANDARDI", typeof(string), "TT_NAYTTOTIN", typeof(string), "PAATTYMISTAPA", typeof(string), "POHJAVPINTA", typeof(decimal),
					"PYSTYKULMA", typeof(double), "SUUNTAKULMA", typeof(double), "HALKAISIJA", typeof(decimal));

				DataTable measure = Tables.Add(type.ToUpper() + "_MEASURE");
				measure.Columns.Add("SNR", typeof(int));
				// Format letters and column names are paired by position: formats "f f t" with
				// three names give columns of types double, double and string.
				string[] formats = map.Formats[type].Split(' ');
				for (int i = 0; i < formats.Length; i++)
					measure.Columns.Add(map.Columns[type][i], ColumnType(formats[i]));
				// Each LB key of the map becomes a text column in every measurement table, and
				// AddLbRowToLastMeasurementRow writes into these columns.
				foreach (string lbColumn in map.Lbs.Keys)
					measure.Columns.Add(lbColumn, typeof(string));
				// Comment lines (HM, HT) go to every measurement table.
				foreach (string column in new[] { "KOMMENTTI", "HT" })
					if (!measure.Columns.Contains(column))
						measure.Columns.Add(column, typeof(string));
			}
		}

		/// <summary>
		/// The arguments come in pairs of a column name followed by its Type.
		/// </summary>
		private static void AddColumns(DataTable table, params object[] namesAndTypes)
		{
			for (int i = 0; i < namesAndTypes.Length; i += 2)
				table.Columns.Add((string)namesAndTypes[i], (Type)namesAndTypes[i + 1]);
		}

		/// <summary>
		/// Column type of an Infra format letter: f number, i integer, d date, t text.
		/// </summary>
		private static Type ColumnType(string format)
		{
			// Any other letter, including an unknown one, gives a string column, matching
			// ParseValue's default, so a parsed value always fits its column.
			switch (format)
			{
				case "f": return typeof(double);
				case "i": return typeof(int);
				case "d": return typeof(DateTime);
				default: return typeof(string);
			}
		}

		private static object ParseValue(string format, string s)
		{
			switch (format)
			{
				// Each letter gives a value of the same type ColumnType chose. For "i" the text
				// goes through a double, and Convert.ToInt32 rounds half to even: "2.5" gives 2
				// and "3.5" gives 4.
				case "f": return NpConverter.StringToDouble(s, true);
				case "i": return Convert.ToInt32(NpConverter.StringToDouble(s, true));
				case "d": return ParseDate(s);
				default: return s;
			}
		}

		/// <summary>
		/// Infra dates: ddMMyyyy or dd.MM.yyyy.
		/// </summary>
		private static DateTime ParseDate(string s)
		{
			// Only these two exact forms parse, with the invariant culture; any other text, such
			// as one with a two-digit year, throws FormatException.
			return DateTime.ParseExact(s, new[] { "ddMMyyyy", "dd.MM.yyyy" }, CultureInfo.InvariantCulture, DateTimeStyles.None);
		}

		private static bool HasValue(int i, string[] arr)
		{
			// A field counts as given when it lies inside the array and is not "-". An empty
			// string counts as given here, unlike in ParseMeasurementRow.
			return i < arr.Length && arr[i] != "-";
		}

		private static object Text(string s)
		{
			// A null text is stored as DBNull.Value, so the column reads as empty.
			return (object)s ?? DBNull.Value;
		}

		private static object Number(string s)
		{
			// A null text gives an empty column; any other text is parsed as a decimal.
			return s == null ? DBNull.Value : (object)NpConverter.StringToDecimal(s);
		}

		private static object Number(double d)
		{
			// NaN stands for a missing double and gives an empty column. Convert.ToDecimal throws
			// OverflowException for infinities and values outside the decimal range.
			return double.IsNaN(d) ? DBNull.Value : (object)Convert.ToDecimal(d);
		}

		#region Field values of a split line ("-" or a missing field leaves the value as it is)

		/// <summary>
		/// With arr ["PA","-"], both i = 1 and i = 2 leave value as it was, so the caller's earlier
		/// value or default survives.
		/// </summary>
		public void SetTabValue(int i, ref string[] arr, ref string value)
		{
			if (HasValue(i, arr))
				value = arr[i];
		}

		public void SetTabValue(int i, ref string[] arr, ref double value)
		{
			if (HasValue(i, arr))
				value = NpConverter.StringToDouble(arr[i], true);
		}

		public void SetTabValue(int i, ref string[] arr, ref DateTime value)
		{
			if (HasValue(i, arr))
				value = ParseDate(arr[i]);
		}

		/// <summary>
		/// The fields from i on, joined with spaces, are added to the list.
		/// </summary>
		public void SetTabValueBeginningFrom(int i, ref string[] arr, ref List<string> values)
		{
			// With arr ["TX","soft","clay"] and i = 1, "soft clay" is added. When i is past the
			// end, nothing is added. Each join uses single spaces, whatever separators the line
			// had.
			if (i < arr.Length)
				values.Add(string.Join(" ", arr, i, arr.Length - i));
		}

		public void SetTabValueBeginningFrom(int i, ref string[] arr, ref string value)
		{
			if (i < arr.Length)
				value = string.Join(" ", arr, i, arr.Length - i);
		}

		/// <summary>
		/// A missing field gives null, which Text and Number later store as DBNull.
		/// </summary>
		public string SetTabValueForField(int i, ref string[] arr)
		{
			return HasValue(i, arr) ? arr[i] : null;
		}

		public decimal SetTabValueForFieldDecimal(int i, ref string[] arr)
		{
			// A missing field gives zero, the same as a field that holds 0.
			return HasValue(i, arr) ? NpConverter.StringToDecimal(arr[i]) : decimal.Zero;
		}

		#endregion

		/// <summary>
		/// The location at these coordinates, added if there is none yet.
		/// </summary>
		public SO_LOCATIONRow GetLocationRow(decimal x, decimal y, decimal z)
		{
			// The search is linear and compares all three coordinates exactly as decimals (1.0
			// equals 1.00), so a point differing in any coordinate gets its own row.
			DataTable locations = Tables["SO_LOCATION"];
			foreach (SO_LOCATIONRow row in locations.Rows)
			{
				if (row.XKOORD == x && row.YKOORD == y && row.ZKOORD == z)
					return row;
			}
			SO_LOCATIONRow newRow = (SO_LOCATIONRow)locations.NewRow();
			// IDs run 1, 2, 3 in the order rows are added, as long as no row is removed.
			newRow["ID"] = locations.Rows.Count + 1;
			newRow["XKOORD"] = x;
			newRow["YKOORD"] = y;
			newRow["ZKOORD"] = z;
			locations.Rows.Add(newRow);
			return newRow;
		}

		/// <summary>
		/// Adds a sounding of type ttType at the location with its header values, or continues
		/// OpenCombiPreviousRow when that is a sounding of the same type.
		/// </summary>
		public IdbLocationRowPacket AddLocationRowPacket(SO_LOCATIONRow lrow, string om, string ml, string or, string ty_nro, string ty_nimi, string pk_nro, string pk_kairaaja, string pk_tarkastaja, string pk_kasittelija, string pk_digitoitu, string pk_olosuhde, string ttType, string tt_luokka, string ptunnus, string tt_standardi, string tt_nayttotin, string la_nro, string la_selitys, string la_karjen_koko, string ln_linja, double ln_paalu, double ln_etaisyys, string gr_nimi, string gr_paivays, string gr_ohjelmoija, string ptunnus2, DateTime date, List<string> gl, List<string> at, List<string> tx, double zp_kaikantaso, double zp_mptaso, double zp_spylataso, double zp_suodalataso, double zp_ylataso, string tp_paines, string tp_phalk, string tp_suodmalli, double tp_suodpit, string tp_ylarakenne, string lp_asemtaka, string lp_lisatieto, string lp_lukittu, string lp_lukomist, string lp_mkohta)
		{
			// When the open sounding has the same type, that packet is returned and nothing is
			// stored from this call: none of its header values and none of the gl, at or tx texts.
			string type = ttType.ToLower();
			if (OpenCombiPreviousRow != null && OpenCombiPreviousRow.InspectionType == type)
				return OpenCombiPreviousRow;

			DataTable soundings = Tables[type.ToUpper() + "_SOUNDING"];
			// A type without a _SOUNDING table, that is one not among the map's keys, throws
			// before any SNR is used.
			if (soundings == null)
				throw new ArgumentException("Tuntematon tutkimuslaji " + ttType);

			// This SNR links the sounding, header, text, measurement and granularity rows of one
			// sounding.
			int snr = nextSnr++;
			DataRow s = soundings.NewRow();
			s["SNR"] = snr;
			// LOCATION_ID ties the sounding to its point. Columns not set here, such as
			// PAATTYMISTAPA or HALKAISIJA, stay empty.
			s["LOCATION_ID"] = lrow["ID"];
			s["PTUNNUS"] = Text(ptunnus);
			s["XY_PTUNNUS2"] = Text(ptunnus2);
			s["TUTKPVM"] = date;
			s["LAHDETYO"] = Text(ty_nro);
			s["TT_LUOKKA"] = Text(tt_luokka);
			s["TT_STANDARDI"] = Text(tt_standardi);
			s["TT_NAYTTOTIN"] = Text(tt_nayttotin);
			soundings.Rows.Add(s);

			SO_ALLCOMMONRow c = (SO_ALLCOMMONRow)Tables["SO_ALLCOMMON"].NewRow();
			c["SNR"] = snr;
			c["OM_NIMI"] = Text(om);
			c["ML_NIMI"] = Text(ml);
			c["OR_NIMI"] = Text(or);
			c["TY_NIMI"] = Text(ty_nimi);
			c["PK_NRO"] = Number(pk_nro);
			c["PK_KAIRAAJA"] = Text(pk_kairaaja);
			c["PK_TARKASTAJA"] = Text(pk_tarkastaja);
			c["PK_KASITTELIJA"] = Text(pk_kasittelija);
			c["PK_DIGITOITU"] = Text(pk_digitoitu);
			c["PK_OLOSUHDE"] = Text(pk_olosuhde);
			c["LA_NRO"] = Number(la_nro);
			c["LA_SELITYS"] = Text(la_selitys);
			c["LA_KARJEN_KOKO"] = Text(la_karjen_koko);
			c["LN_LINJA"] = Text(ln_linja);
			c["LN_PAALU"] = Number(ln_paalu);
			c["LN_ETAISYYS"] = Number(ln_etaisyys);
			c["GR_NIMI"] = Text(gr_nimi);
			// A null date stays empty; any other date must be in one of the two Infra forms, or
			// ParseDate throws.
			c["GR_PAIVAYS"] = gr_paivays == null ? DBNull.Value : (object)ParseDate(gr_paivays);
			c["GR_OHJELMOIJA"] = Text(gr_ohjelmoija);
			c["ZP_YLATASO"] = Number(zp_ylataso);
			c["ZP_MPTASO"] = Number(zp_mptaso);
			c["ZP_SPYLATASO"] = Number(zp_spylataso);
			c["ZP_KAIKANTASO"] = Number(zp_kaikantaso);
			c["ZP_SUODALATASO"] = Number(zp_suodalataso);
			c["TP_YLARAKENNE"] = Text(tp_ylarakenne);
			c["TP_SUODPIT"] = Number(tp_suodpit);
			c["TP_SUODMALLI"] = Text(tp_suodmalli);
			c["TP_PHALK"] = Text(tp_phalk);
			c["TP_PAINES"] = Text(tp_paines);
			c["LP_MKOHTA"] = Text(lp_mkohta);
			c["LP_LISATIETO"] = Text(lp_lisatieto);
			c["LP_LUKITTU"] = Text(lp_lukittu);
			c["LP_LUKOMIST"] = Text(lp_lukomist);
			c["LP_ASEMTAKA"] = Text(lp_asemtaka);
			Tables["SO_ALLCOMMON"].Rows.Add(c);

			IdbLocationRowPacket packet = new IdbLocationRowPacket();
			packet.InspectionType = type;
			packet.LocationRow = lrow;
			packet.SoundingRow = s;
			packet.AllCommonRow = c;
			// The class is Iso when the standard text contains "ISO" in any letter case, so "en
			// iso 14688" gives Iso. A null or other standard gives LocalSoilType.
			packet.SoilTypeClass = tt_standardi != null && tt_standardi.ToUpper().Contains("ISO") ? SoilTypeHandler.SoilTypeClass.Iso : SoilTypeHandler.SoilTypeClass.LocalSoilType;

			// The reader empties its lists after this call, so their texts are stored now.
			foreach (KeyValuePair<string, List<string>> texts in new Dictionary<string, List<string>> { { "GL", gl }, { "AT", at }, { "TX", tx } })
				for (int i = 0; i < texts.Value.Count; i++)
					AddSoAllCommon2Row(packet, texts.Key, texts.Value[i], i);
			// LastMeasurementRow of the new packet is still null until AddMeasurementRow runs.
			return packet;
		}

		/// <summary>
		/// A new, not yet added row of the sounding's measurement table, its fields typed by the
		/// Infra transfer map ("-" leaves a field empty).
		/// </summary>
		public DataRow ParseMeasurementRow(IdbLocationRowPacket packet, string[] arr)
		{
			// Fields are paired with columns and format letters by position. Fields beyond the
			// last column are ignored, and columns without a field stay empty.
			InfraTransferMap map = sts.InfraTransferMap;
			List<string> columns = map.Columns[packet.InspectionType];
			string[] formats = map.Formats[packet.InspectionType].Split(' ');
			DataRow row = Tables[packet.InspectionType.ToUpper() + "_MEASURE"].NewRow();
			// The row is only created here, not added; the caller adds it with AddMeasurementRow.
			row["SNR"] = packet.SoundingRow["SNR"];
			for (int i = 0; i < columns.Count && i < arr.Length; i++)
			{
				// With formats "f f t", arr ["1.5","-","Sa"] fills the first column with 1.5,
				// leaves the second empty and puts "Sa" in the third.
				if (arr[i] != "-" && arr[i] != "")
					row[columns[i]] = ParseValue(formats[i], arr[i]);
			}
			return row;
		}

		public void AddMeasurementRow(IdbLocationRowPacket packet, DataRow row)
		{
			// The row goes into the table it was created for and becomes the target of later LB
			// and RK calls for this packet.
			row.Table.Rows.Add(row);
			packet.LastMeasurementRow = row;
		}

		/// <summary>
		/// Puts a lab value (LB code, e.g. W) into its column (W_LB) of the last measurement.
		/// </summary>
		public void AddLbRowToLastMeasurementRow(IdbLocationRowPacket packet, string lbType, string value)
		{
			// AddMeasurementRow must have run for this packet first. Every LB column whose code
			// equals lbType receives the value; if no code matches, nothing is written.
			foreach (KeyValuePair<string, string> lb in sts.InfraTransferMap.Lbs)
			{
				if (lb.Value == lbType)
					packet.LastMeasurementRow[lb.Key] = value;
			}
		}

		/// <summary>
		/// Adds a sieve result (RK) at the depth of the last measurement.
		/// </summary>
		public void AddRkRow(IdbLocationRowPacket packet, string meshSize, string passage)
		{
			DataRow row = Tables["SO_GRANULARITY"].NewRow();
			row["SNR"] = packet.SoundingRow["SNR"];
			// The depth is copied only when there is a last measurement and its table has SYVYYS;
			// otherwise SYVYYS stays empty.
			if (packet.LastMeasurementRow != null && packet.LastMeasurementRow.Table.Columns.Contains("SYVYYS"))
				row["SYVYYS"] = packet.LastMeasurementRow["SYVYYS"];
			row["SEULAKOKO"] = NpConverter.StringToDouble(meshSize, true);
			row["LAPAISY"] = NpConverter.StringToDouble(passage, true);
			Tables["SO_GRANULARITY"].Rows.Add(row);
		}

		public void AddSoAllCommon2Row(IdbLocationRowPacket packet, string key, string text, int order)
		{
			// The values are added in column order, and order counts from 0 within each key, as in
			// AddLocationRowPacket.
			Tables["SO_ALLCOMMON2"].Rows.Add(packet.SoundingRow["SNR"], key, text, order);
		}

		/// <summary>
		/// A table whose rows are of the typed row class T.
		/// </summary>
		private class TypedTable<T> : DataTable where T : DataRow
		{
			/// <summary>
			/// NewRowFromBuilder uses this factory, so NewRow on the table yields a T.
			/// </summary>
			private Func<DataRowBuilder, T> newRow;

			public TypedTable(string name, Func<DataRowBuilder, T> newRow)
				: base(name)
			{
				this.newRow = newRow;
			}

			protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
			{
				return newRow(builder);
			}

			/// <summary>
			/// Reports T as the row type, matching what the factory creates.
			/// </summary>
			protected override Type GetRowType()
			{
				return typeof(T);
			}
		}

		public class SO_LOCATIONRow : DataRow
		{
			internal SO_LOCATIONRow(DataRowBuilder builder)
				: base(builder)
			{
			}

			/// <summary>
			/// These casts work because GetLocationRow sets all three coordinates on every row it
			/// adds.
			/// </summary>
			public decimal XKOORD { get { return (decimal)this["XKOORD"]; } }
			public decimal YKOORD { get { return (decimal)this["YKOORD"]; } }
			public decimal ZKOORD { get { return (decimal)this["ZKOORD"]; } }
		}

		/// <summary>
		/// The header values of a sounding; each property is a column of SO_ALLCOMMON.
		/// </summary>
		public class SO_ALLCOMMONRow : DataRow
		{
			internal SO_ALLCOMMONRow(DataRowBuilder builder)
				: base(builder)
			{
			}

			/// <summary>
			/// CallerMemberName passes the property's name as the column name, which always matches
			/// because the constructor built the columns from these same property names. Reading an
			/// empty column throws InvalidCastException, so test with IsNull (or IsAL_SYVYYSNull)
			/// first.
			/// </summary>
			private T Get<T>([CallerMemberName] string column = null)
			{
				return (T)this[column];
			}

			private void Set(object value, [CallerMemberName] string column = null)
			{
				// Null is stored as DBNull.Value. Value types arrive boxed, so they are never
				// null.
				this[column] = value ?? DBNull.Value;
			}

			public bool IsAL_SYVYYSNull()
			{
				return IsNull("AL_SYVYYS");
			}

			public string OM_NIMI { get { return Get<string>(); } set { Set(value); } }
			public string ML_NIMI { get { return Get<string>(); } set { Set(value); } }
			public string OR_NIMI { get { return Get<string>(); } set { Set(value); } }
			public string TY_NIMI { get { return Get<string>(); } set { Set(value); } }
			public decimal PK_NRO { get { return Get<decimal>(); } set { Set(value); } }
			public string PK_KAIRAAJA { get { return Get<string>(); } set { Set(value); } }
			public string PK_TARKASTAJA { get { return Get<string>(); } set { Set(value); } }
			public string PK_KASITTELIJA { get { return Get<string>(); } set { Set(value); } }
			public string PK_DIGITOITU { get { return Get<string>(); } set { Set(value); } }
			public string PK_OLOSUHDE { get { return Get<string>(); } set { Set(value); } }
			public decimal LA_NRO { get { return Get<decimal>(); } set { Set(value); } }
			public string LA_SELITYS { get { return Get<string>(); } set { Set(value); } }
			public string LA_KARJEN_KOKO { get { return Get<string>(); } set { Set(value); } }
			public string LN_LINJA { get { return Get<string>(); } set { Set(value); } }
			public decimal LN_PAALU { get { return Get<decimal>(); } set { Set(value); } }
			public decimal LN_ETAISYYS { get { return Get<decimal>(); } set { Set(value); } }
			public string GR_NIMI { get { return Get<string>(); } set { Set(value); } }
			public DateTime GR_PAIVAYS { get { return Get<DateTime>(); } set { Set(value); } }
			public string GR_OHJELMOIJA { get { return Get<string>(); } set { Set(value); } }
			/// <summary>
			/// AddLocationRowPacket never fills the AL_ columns, so they stay empty until set
			/// through these properties.
			/// </summary>
			public decimal AL_SYVYYS { get { return Get<decimal>(); } set { Set(value); } }
			public string AL_TAPA { get { return Get<string>(); } set { Set(value); } }
			public string AL_MAALAJI { get { return Get<string>(); } set { Set(value); } }
			public string AL_ISOML { get { return Get<string>(); } set { Set(value); } }
			public decimal ZP_YLATASO { get { return Get<decimal>(); } set { Set(value); } }
			public decimal ZP_MPTASO { get { return Get<decimal>(); } set { Set(value); } }
			public decimal ZP_SPYLATASO { get { return Get<decimal>(); } set { Set(value); } }
			public decimal ZP_KAIKANTASO { get { return Get<decimal>(); } set { Set(value); } }
			public decimal ZP_SUODALATASO { get { return Get<decimal>(); } set { Set(value); } }
			public string TP_YLARAKENNE { get { return Get<string>(); } set { Set(value); } }
			public decimal TP_SUODPIT { get { return Get<decimal>(); } set { Set(value); } }
			public string TP_SUODMALLI { get { return Get<string>(); } set { Set(value); } }
			public string TP_PHALK { get { return Get<string>(); } set { Set(value); } }
			public string TP_PAINES { get { return Get<string>(); } set { Set(value); } }
			public string LP_MKOHTA { get { return Get<string>(); } set { Set(value); } }
			public string LP_LISATIETO { get { return Get<string>(); } set { Set(value); } }
			public string LP_LUKITTU { get { return Get<string>(); } set { Set(value); } }
			public string LP_LUKOMIST { get { return Get<string>(); } set { Set(value); } }
			public string LP_ASEMTAKA { get { return Get<string>(); } set { Set(value); } }
		}
	}
}
