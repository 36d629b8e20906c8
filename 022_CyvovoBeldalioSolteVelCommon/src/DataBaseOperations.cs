using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using GARNOTRO.Base.Drawing;
using Oracle.ManagedDataAccess.Client;
using VidLibNet;

namespace Cyvovo.Beldalio.SolteVel.Common
{
	/// <summary>
	/// The soundings database as the drawing commands need it: which soundings lie at the points a
	/// search found and where they lie on a section, a sounding's rows for drawing, the area
	/// conditions of the searches, the version and the soil tables. Point coordinates are stored
	/// with XKOORD northing and YKOORD easting, the drawing's Y and X.
	/// </summary>
	public class DataBaseOperations
	{
		private readonly IDataBaseLink link;
		private readonly AutocadInterface aci;
		private readonly NpSOptionsDs options;
		private readonly Globals globals;

		public DataBaseOperations(IDataBaseLink link, AutocadInterface aci, NpSOptionsDs options, Globals globals)
		{
			this.link = link;
			this.aci = aci;
			this.options = options;
			this.globals = globals;
		}

		/// <summary>
		/// The most ordinates an area condition may have (the database's limit of arguments).
		/// </summary>
		public int SdoRelateArguments { get; set; } = 999;

		public Globals Globals { get { return globals; } }

		/// <summary>
		/// The condition that a point (YKOORD, XKOORD) lies inside the area, counted as the
		/// database's area search counts its ordinates: two a vertex, and with interpretation 2
		/// (spans may be arcs) two more an arc; with interpretation 1 every span is straight. ""
		/// when the ordinates exceed SdoRelateArguments or the area has fewer than 3 vertices.
		/// </summary>
		public string ToSdoRelateString(PolyArc area, int interpretation)
		{
			int arcs = 0;
			for (uint i = 0; i + 1 < area.Count; i++)
				arcs += area.IsBent(i) ? 1 : 0;
			int ordinates = 2 * area.Count + (interpretation == 2 ? 2 * arcs : 0);
			if (ordinates > SdoRelateArguments)
			{
				aci.Utility.Write("\nHakualueessa on " + ordinates + " koordinaattia, enintään " + SdoRelateArguments + ".");
				return "";
			}
			PolyLine ring = interpretation == 2 && arcs > 0 ? area.Split(area.GeomLength / 360.0, true) : area.Split(double.MaxValue, true);
			ring.MakeClosed();
			if (ring.Count < 4)
				return "";
			var nfi = NumberFormatInfo.InvariantInfo;
			double minX = double.MaxValue, minY = double.MaxValue, maxX = double.MinValue, maxY = double.MinValue;
			var crossings = new List<string>();
			for (int i = 0; i + 1 < ring.Count; i++)
			{
				Point3d a = ring.get_VertexAt(i), b = ring.get_VertexAt(i + 1);
				minX = Math.Min(minX, a.X); maxX = Math.Max(maxX, a.X);
				minY = Math.Min(minY, a.Y); maxY = Math.Max(maxY, a.Y);
				if (a.Y == b.Y)
					continue;
				// The edge counts when a ray from the point east crosses it.
				crossings.Add(string.Format(nfi, "case when xkoord > {0:R} and xkoord <= {1:R} and ykoord < {2:R} + (xkoord - {3:R}) * {4:R} then 1 else 0 end",
					Math.Min(a.Y, b.Y), Math.Max(a.Y, b.Y), a.X, a.Y, (b.X - a.X) / (b.Y - a.Y)));
			}
			return string.Format(nfi, "(ykoord between {0:R} and {1:R} and xkoord between {2:R} and {3:R} and mod({4}, 2) = 1)",
				minX, maxX, minY, maxY, string.Join(" + ", crossings));
		}

		/// <summary>
		/// The version of the component in the table SO_VERSION (of the schema, when given). error
		/// is set, and the reason written, when it is missing or of another major version than
		/// version.
		/// </summary>
		public string CheckDataBaseVersion(string component, string version, string schema, bool useOSAuthentication, ref bool error)
		{
			DataTable versions = link.SelectDataTable("select * from " + (schema == "" ? "" : schema + ".") + "SO_VERSION");
			DataRow row = versions == null ? null : versions.Rows.Cast<DataRow>().FirstOrDefault(r => r["COMPONENT"].ToString() == component);
			string found = row == null ? "" : row["VERSION"].ToString();
			error = found.Split('.')[0] != version.Split('.')[0];
			if (error)
				aci.Utility.Write("\nTietokannasta ei löytynyt " + component + "-versiota " + version + (useOSAuthentication ? " (Windows-kirjautuminen)" : "") + ".\n");
			return found;
		}

		/// <summary>
		/// The soil types (MAALAJI code, NIMI name).
		/// </summary>
		public DataTable GetSoilTypeTable()
		{
			return link.SelectDataTable("select * from SO_SOILTYPE order by MAALAJI");
		}

		/// <summary>
		/// How each soil type is marked on a diagram (MAALAJI code, SYMBOLI the text drawn).
		/// </summary>
		public DataTable GetSoilTypeSymbolDefinitions()
		{
			return link.SelectDataTable("select * from SO_SOILSYMBOL order by MAALAJI");
		}

		/// <summary>
		/// The soundings of the types chosen in the options at the points (PROJEKTI, SNR, XKOORD,
		/// YKOORD, ZKOORD), of the work when given; extent gets their drawing extent (min X, min Y,
		/// max X, max Y). project is the search pattern, quotes doubled.
		/// </summary>
		public List<SoundingsRow> SoundingsListMap(DataTable locations, SoundingTypeSelector st, bool zoom, double[] extent, string work, string project)
		{
			List<SoundingsRow> rows = SoundingsAt(locations, st, work);
			if (rows.Count > 0)
			{
				extent[0] = rows.Min(r => r.Y);
				extent[1] = rows.Min(r => r.X);
				extent[2] = rows.Max(r => r.Y);
				extent[3] = rows.Max(r => r.X);
			}
			return rows;
		}

		/// <summary>
		/// The soundings at the points, with their distance along the line p1-p2 (drawing
		/// coordinates) and from it, in order along it.
		/// </summary>
		public List<SoundingsRow> SoundingsListCS(DataTable locations, Point3d p1, Point3d p2, SoundingTypeSelector st)
		{
			List<SoundingsRow> rows = SoundingsAt(locations, st, "");
			foreach (SoundingsRow r in rows)
			{
				double a = 0, b = 0;
				Geodetic.AbLength(p1.X, p1.Y, p2.X, p2.Y, r.Y, r.X, ref a, ref b);
				r.Alength = a;
				r.Blength = b;
			}
			return rows.OrderBy(r => r.Alength).ToList();
		}

		/// <summary>
		/// The soundings at the points, placed on the polyline section's line.
		/// </summary>
		public List<SoundingsRow> SoundingsListPline(DataTable locations, SoundingTypeSelector st)
		{
			return SoundingsListProfile(locations, globals.PlineDiagramsParc, st);
		}

		/// <summary>
		/// The soundings at the points, with their distance along the alignment and from it (left
		/// positive), in order along it.
		/// </summary>
		public List<SoundingsRow> SoundingsListProfile(DataTable locations, PolyArc alignment, SoundingTypeSelector st)
		{
			List<SoundingsRow> rows = SoundingsAt(locations, st, "");
			foreach (SoundingsRow r in rows)
			{
				var p = new Point3d(r.Y, r.X, 0);
				double along = alignment.NearestArc(p).DistanceOnPolyArc;
				uint seg = 0;
				double ratio = 0;
				Point3d q = alignment.Interpolate(along, ref seg, ref ratio);
				Point3d t = alignment.GetTangentVectorAtDist(along);
				r.Alength = along;
				r.Blength = t.X * (p.Y - q.Y) - t.Y * (p.X - q.X);
			}
			return rows.OrderBy(r => r.Alength).ToList();
		}

		/// <summary>
		/// The soundings at the points, nearest to the point picked first.
		/// </summary>
		public List<SoundingsRow> SoundingsListPoint(DataTable locations, SoundingTypeSelector st)
		{
			List<SoundingsRow> rows = SoundingsAt(locations, st, "");
			var picked = new Point3d(globals.PointLocationX, globals.PointLocationY, 0);
			foreach (SoundingsRow r in rows)
				r.Alength = picked.DistanceToXY(new Point3d(r.Y, r.X, 0));
			return rows.OrderBy(r => r.Alength).ToList();
		}

		/// <summary>
		/// A row a sounding of each type chosen in the options (that the database has) at each of
		/// the points; of the work (LAHDETYO), when given.
		/// </summary>
		private List<SoundingsRow> SoundingsAt(DataTable locations, SoundingTypeSelector st, string work)
		{
			var rows = new List<SoundingsRow>();
			List<string> projects = locations.Rows.Cast<DataRow>().Select(r => r["PROJEKTI"].ToString()).Distinct().ToList();
			if (projects.Count == 0)
				return rows;
			DataTable chosen = options.SoundingsType;
			foreach (string type in st.SupportedTypes)
			{
				if (!chosen.Columns.Contains(type) || !(bool)chosen.Rows[0][type])
					continue;
				var parameters = projects.Select((p, i) => new OracleParameter("p" + i, p)).ToList();
				string sql = "select PROJEKTI, SNR from " + st.Soundings[type] + " where PROJEKTI in (" + string.Join(", ", parameters.Select(p => ":" + p.ParameterName)) + ")";
				if (!string.IsNullOrEmpty(work))
				{
					sql += " and LAHDETYO = :work";
					parameters.Add(new OracleParameter("work", work));
				}
				DataSet ds = st.Link.Select(sql, type, parameters.ToArray());
				if (ds == null)
					continue;
				var found = new HashSet<string>(ds.Tables[0].Rows.Cast<DataRow>().Select(r => r["PROJEKTI"] + "|" + Convert.ToInt64(r["SNR"])));
				foreach (DataRow loc in locations.Rows)
				{
					if (!found.Contains(loc["PROJEKTI"] + "|" + Convert.ToInt64(loc["SNR"])))
						continue;
					var r = new SoundingsRow(type);
					r.Project = loc["PROJEKTI"].ToString();
					r.Snr = Convert.ToInt64(loc["SNR"]);
					r.X = CheckDoubleAndConvert(loc["XKOORD"], 0);
					r.Y = CheckDoubleAndConvert(loc["YKOORD"], 0);
					r.Z = CheckDoubleAndConvert(loc["ZKOORD"], 0);
					r.SymId = int.Parse(st.Symbols[type]);
					r.SoundingsTable = st.Soundings[type];
					r.MeteringsTable = st.Measurements[type];
					rows.Add(r);
				}
			}
			return rows;
		}

		/// <summary>
		/// The condition " and the point (PROJEKTI, SNR) belongs to the metadata" for a query of a
		/// table with those columns (their names after prefix); "" without metadata.
		/// </summary>
		public static string AddMetadataFilter(string metadata, string prefix)
		{
			if (string.IsNullOrEmpty(metadata))
				return "";
			return " and (" + prefix + "projekti, " + prefix + "snr) in (select projtunnus, snr from so_metadata2location where metatunnus = '" + metadata.Replace("'", "''") + "')";
		}

		/// <summary>
		/// The sounding of the type at the point, for drawing (see the other overload).
		/// </summary>
		public static DataSet GetSoundingDataSetForDraw(string project, string snr, string type, SoundingTypeSelector st, string metadata)
		{
			return GetSoundingDataSetForDraw(" where projekti = :projekti and snr = :snr" + AddMetadataFilter(metadata, ""), type, st,
				new OracleParameter("projekti", project), new OracleParameter("snr", long.Parse(snr, CultureInfo.InvariantCulture)));
		}

		/// <summary>
		/// The soundings of the type at the points of the list ('project','snr'),...: the table of
		/// soundings and that of measurements (by depth) under their own names, coded columns as
		/// codes, and SO_GRANULARITY for the samples of a measurement table with a LABOR column.
		/// </summary>
		public static DataSet GetSoundingDataSetForDraw(string inListQuery, string type, SoundingTypeSelector st, string metadata)
		{
			return GetSoundingDataSetForDraw(" where (projekti, snr) in (" + inListQuery + ")" + AddMetadataFilter(metadata, ""), type, st);
		}

		private static DataSet GetSoundingDataSetForDraw(string where, string type, SoundingTypeSelector st, params OracleParameter[] values)
		{
			var ds = new DataSet();
			string measurements = st.Measurements[type];
			ds.Tables.Add(GetDataTableUsingSoColsDef(st.Soundings[type], where + " order by projekti, snr", st, values));
			DataTable measure = GetDataTableUsingSoColsDef(measurements, where + " order by projekti, snr, syvyys", st, Copies(values));
			ds.Tables.Add(measure);
			if (measure.Columns.Contains("LABOR"))
				ds.Tables.Add(GetDataTableUsingSoColsDef("SO_GRANULARITY", " where (projekti, labor) in (select projekti, labor from " + measurements + where + ") order by labor, seulakoko", st, Copies(values)));
			return ds;
		}

		private static OracleParameter[] Copies(OracleParameter[] values)
		{
			return values.Select(v => new OracleParameter(v.ParameterName, v.Value)).ToArray();
		}

		/// <summary>
		/// The rows of the table (select * from table + where); a column that SO_COLS_DATA gives
		/// a code list (SO_COLUMN) holds the CODE of each stored VALUE.
		/// </summary>
		public static DataTable GetDataTableUsingSoColsDef(string table, string where, SoundingTypeSelector st)
		{
			return GetDataTableUsingSoColsDef(table, where, st, new OracleParameter[0]);
		}

		private static DataTable GetDataTableUsingSoColsDef(string table, string where, SoundingTypeSelector st, OracleParameter[] values)
		{
			DataSet ds = st.Link.Select("select * from " + table + where, table, values);
			if (ds == null)
				throw new DataException("Taulua " + table + " ei voitu lukea.");
			DataTable result = ds.Tables[table];
			ds.Tables.Remove(result);
			DataTable codes = st.DataSet.Tables["SO_COLS_DATA"];
			List<DataColumn> coded = result.Columns.Cast<DataColumn>()
				.Where(c => codes.Rows.Cast<DataRow>().Any(r => string.Equals(r["SO_COLUMN"].ToString(), c.ColumnName, StringComparison.OrdinalIgnoreCase))).ToList();
			if (coded.Count == 0)
				return result;
			DataTable decoded = result.Clone();
			foreach (DataColumn c in coded)
				decoded.Columns[c.ColumnName].DataType = typeof(string);
			foreach (DataRow row in result.Rows)
			{
				DataRow copy = decoded.NewRow();
				foreach (DataColumn c in result.Columns)
				{
					DataRow code = coded.Contains(c) && !row.IsNull(c)
						? codes.Rows.Cast<DataRow>().FirstOrDefault(r => string.Equals(r["SO_COLUMN"].ToString(), c.ColumnName, StringComparison.OrdinalIgnoreCase) && r["VALUE"].ToString() == row[c].ToString())
						: null;
					copy[c.ColumnName] = code != null ? code["CODE"] : row[c];
				}
				decoded.Rows.Add(copy);
			}
			return decoded;
		}

		/// <summary>
		/// The value as text; def when the table lacks the column or row, or the value is empty.
		/// </summary>
		public static string CheckStringColumn(DataTable dt, string column, int row, string def)
		{
			if (dt == null || !dt.Columns.Contains(column) || row >= dt.Rows.Count)
				return def;
			return CheckStringAndConvert(dt.Rows[row][column], def);
		}

		public static int CheckIntColumn(DataTable dt, int row, string column, int def)
		{
			return (int)CheckDoubleColumn(dt, column, row, def);
		}

		public static double CheckDoubleColumn(DataTable dt, string column, int row, double def)
		{
			if (dt == null || !dt.Columns.Contains(column) || row >= dt.Rows.Count)
				return def;
			return CheckDoubleAndConvert(dt.Rows[row][column], def);
		}

		public static string CheckStringAndConvert(object value, string def)
		{
			return value == null || value is DBNull ? def : value.ToString();
		}

		/// <summary>
		/// The value as a number; def when it is empty or not a number.
		/// </summary>
		public static double CheckDoubleAndConvert(object value, double def)
		{
			if (value == null || value is DBNull)
				return def;
			try
			{
				return Convert.ToDouble(value);
			}
			catch (FormatException)
			{
				return def;
			}
		}
	}
}
