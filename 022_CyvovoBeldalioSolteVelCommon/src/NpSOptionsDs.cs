using System;
using System.ComponentModel;
using System.Data;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Cyvovo.Beldalio.SolteVel.Common
{
	/// <summary>
	/// The options of SolteVel, one row a table: the database login, the map symbols, the diagrams,
	/// the sections and sheets, the sounding types drawn (one Boolean column a type code), the
	/// cross sections, the profiles and the terrain model. Every column has a default, so a new row
	/// holds the default options; it is written to and read from the options file as XML.
	/// </summary>
	public class NpSOptionsDs : DataSet
	{
		/// <summary>
		/// The sounding type codes, the columns of SoundingsType.
		/// </summary>
		private static readonly string[] TypeCodes = { "cp", "cu", "he", "hk", "hp", "hu", "hv", "ke", "ko", "kr", "ly", "mw", "ne", "no", "pa", "pi", "pm", "po", "pr", "ps", "pt", "si", "tr", "tu", "vk", "vo", "vp", "vpk" };

		public NpSOptionsDs()
		{
			DataSetName = "NpSOptionsDs";
			Add("Database", b => new DatabaseRow(b));
			Add("Map", b => new MapRow(b));
			Add("Diagram", b => new DiagramRow(b));
			Add("Section", b => new SectionRow(b));
			var types = Add("SoundingsType", b => new SoundingsTypeRow(b));
			foreach (string code in TypeCodes)
				types.Columns.Add(code, typeof(bool)).DefaultValue = true;
			Add("CrossSection", b => new CrossSectionRow(b));
			Add("Profile", b => new ProfileRow(b));
			Add("AddedCommon", b => new AddedCommonRow(b));
		}

		public OptionsTable<DatabaseRow> Database { get { return (OptionsTable<DatabaseRow>)Tables["Database"]; } }
		public OptionsTable<MapRow> Map { get { return (OptionsTable<MapRow>)Tables["Map"]; } }
		public OptionsTable<DiagramRow> Diagram { get { return (OptionsTable<DiagramRow>)Tables["Diagram"]; } }
		public OptionsTable<SectionRow> Section { get { return (OptionsTable<SectionRow>)Tables["Section"]; } }
		public OptionsTable<SoundingsTypeRow> SoundingsType { get { return (OptionsTable<SoundingsTypeRow>)Tables["SoundingsType"]; } }
		public OptionsTable<CrossSectionRow> CrossSection { get { return (OptionsTable<CrossSectionRow>)Tables["CrossSection"]; } }
		public OptionsTable<ProfileRow> Profile { get { return (OptionsTable<ProfileRow>)Tables["Profile"]; } }
		public OptionsTable<AddedCommonRow> AddedCommon { get { return (OptionsTable<AddedCommonRow>)Tables["AddedCommon"]; } }

		/// <summary>
		/// A table whose columns are the properties of its row type, each with the default of its
		/// DefaultValue attribute (a date's default is the day the table is made).
		/// </summary>
		private OptionsTable<T> Add<T>(string name, Func<DataRowBuilder, T> newRow) where T : DataRow
		{
			var table = new OptionsTable<T>(name, newRow);
			foreach (PropertyInfo p in typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
			{
				var def = p.GetCustomAttribute<DefaultValueAttribute>();
				table.Columns.Add(p.Name, p.PropertyType).DefaultValue = def != null ? def.Value : DateTime.Today;
			}
			Tables.Add(table);
			return table;
		}

		public class OptionsTable<T> : DataTable where T : DataRow
		{
			private Func<DataRowBuilder, T> newRow;

			internal OptionsTable(string name, Func<DataRowBuilder, T> newRow)
				: base(name)
			{
				this.newRow = newRow;
			}

			public T this[int index] { get { return (T)Rows[index]; } }

			protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
			{
				return newRow(builder);
			}

			protected override Type GetRowType()
			{
				return typeof(T);
			}

			protected override DataTable CreateInstance()
			{
				return new OptionsTable<T>(TableName, newRow);
			}
		}

		/// <summary>
		/// A row whose properties read and write the columns of their names; reading an empty
		/// value throws StrongTypingException.
		/// </summary>
		public abstract class OptionsRow : DataRow
		{
			protected OptionsRow(DataRowBuilder builder)
				: base(builder)
			{
			}

			protected T Get<T>([CallerMemberName] string column = null)
			{
				if (IsNull(column))
					throw new StrongTypingException("The value for column '" + column + "' in table '" + Table.TableName + "' is DBNull.", null);
				return (T)this[column];
			}

			protected void Set(object value, [CallerMemberName] string column = null)
			{
				this[column] = value;
			}
		}

		public class DatabaseRow : OptionsRow
		{
			internal DatabaseRow(DataRowBuilder b) : base(b) { }
			[DefaultValue("")] public string User { get { return Get<string>(); } set { Set(value); } }
			[DefaultValue("")] public string Datasource { get { return Get<string>(); } set { Set(value); } }
			[DefaultValue(false)] public bool UseOSAuthentication { get { return Get<bool>(); } set { Set(value); } }
		}

		public class MapRow : OptionsRow
		{
			internal MapRow(DataRowBuilder b) : base(b) { }
			/// <summary>0 neither, 1 the project, 2 the work number above the symbol.</summary>
			[DefaultValue(1)] public int ProjOrWork { get { return Get<int>(); } set { Set(value); } }
			/// <summary>0 the sounding date (TUTKPVM), 1 the date the data was updated (LDATE).</summary>
			[DefaultValue(0)] public int SearchLimitBy { get { return Get<int>(); } set { Set(value); } }
			[DefaultValue(false)] public bool SearchLimitByStartDate { get { return Get<bool>(); } set { Set(value); } }
			[DefaultValue(false)] public bool SearchLimitByEndDate { get { return Get<bool>(); } set { Set(value); } }
			public DateTime SearchLimitStartDate { get { return Get<DateTime>(); } set { Set(value); } }
			public DateTime SearchLimitEndDate { get { return Get<DateTime>(); } set { Set(value); } }
			[DefaultValue(true)] public bool PointId { get { return Get<bool>(); } set { Set(value); } }
			[DefaultValue(false)] public bool PointIdXY { get { return Get<bool>(); } set { Set(value); } }
			[DefaultValue(false)] public bool Coordinates { get { return Get<bool>(); } set { Set(value); } }
			[DefaultValue(false)] public bool EstimatedSoilType { get { return Get<bool>(); } set { Set(value); } }
			[DefaultValue(true)] public bool GroundLevel { get { return Get<bool>(); } set { Set(value); } }
			[DefaultValue(false)] public bool Samples { get { return Get<bool>(); } set { Set(value); } }
			[DefaultValue(true)] public bool Termination { get { return Get<bool>(); } set { Set(value); } }
			[DefaultValue(false)] public bool TerminationLevel { get { return Get<bool>(); } set { Set(value); } }
			[DefaultValue(false)] public bool WorkAbove { get { return Get<bool>(); } set { Set(value); } }
			[DefaultValue(false)] public bool YearText { get { return Get<bool>(); } set { Set(value); } }
		}

		public class DiagramRow : OptionsRow
		{
			internal DiagramRow(DataRowBuilder b) : base(b) { }
			[DefaultValue(1)] public int ProjOrWork { get { return Get<int>(); } set { Set(value); } }
			/// <summary>0 a pipe as its measurements show, 1 as a pipe, 2 as a line.</summary>
			[DefaultValue(0)] public int DrawPipe { get { return Get<int>(); } set { Set(value); } }
			[DefaultValue(false)] public bool InterpretatedSoilTypes { get { return Get<bool>(); } set { Set(value); } }
			[DefaultValue(false)] public bool Coordinates { get { return Get<bool>(); } set { Set(value); } }
			[DefaultValue(true)] public bool DistanceText { get { return Get<bool>(); } set { Set(value); } }
			[DefaultValue(false)] public bool DrawAs3D { get { return Get<bool>(); } set { Set(value); } }
			[DefaultValue(false)] public bool DrawDepthDeltaAsTriangle { get { return Get<bool>(); } set { Set(value); } }
			[DefaultValue(true)] public bool EstimatedSoilTypes { get { return Get<bool>(); } set { Set(value); } }
			[DefaultValue(false)] public bool ExploratoryText { get { return Get<bool>(); } set { Set(value); } }
			[DefaultValue(true)] public bool GWDate { get { return Get<bool>(); } set { Set(value); } }
			[DefaultValue(true)] public bool GWLine { get { return Get<bool>(); } set { Set(value); } }
			[DefaultValue(true)] public bool GWValue { get { return Get<bool>(); } set { Set(value); } }
			[DefaultValue(false)] public bool GeneralDataInSamples { get { return Get<bool>(); } set { Set(value); } }
			[DefaultValue(true)] public bool GroudLevel { get { return Get<bool>(); } set { Set(value); } }
			[DefaultValue(true)] public bool Identifications { get { return Get<bool>(); } set { Set(value); } }
			[DefaultValue(false)] public bool LaboratoryScales { get { return Get<bool>(); } set { Set(value); } }
			[DefaultValue(false)] public bool LeftRightText { get { return Get<bool>(); } set { Set(value); } }
			[DefaultValue(false)] public bool RemarkText { get { return Get<bool>(); } set { Set(value); } }
			[DefaultValue(false)] public bool ScaleOverNotation { get { return Get<bool>(); } set { Set(value); } }
			[DefaultValue(true)] public bool SoilTypeBorder { get { return Get<bool>(); } set { Set(value); } }
			[DefaultValue(true)] public bool SoundingsScales { get { return Get<bool>(); } set { Set(value); } }
			[DefaultValue(true)] public bool TerminationLevel { get { return Get<bool>(); } set { Set(value); } }
			[DefaultValue(false)] public bool YearText { get { return Get<bool>(); } set { Set(value); } }
		}

		public class SectionRow : OptionsRow
		{
			internal SectionRow(DataRowBuilder b) : base(b) { }
			/// <summary>1 left/right, soundings under; 2 left/right, crossing under; 3 front/back, soundings under; 4 front/back, crossing under.</summary>
			[DefaultValue(4)] public int DistanceTextType { get { return Get<int>(); } set { Set(value); } }
			/// <summary>A Language.</summary>
			[DefaultValue(0)] public int SheetLanguage { get { return Get<int>(); } set { Set(value); } }
			[DefaultValue(false)] public bool AnalysisReport { get { return Get<bool>(); } set { Set(value); } }
			[DefaultValue(false)] public bool CompactGrainCurves { get { return Get<bool>(); } set { Set(value); } }
			[DefaultValue(false)] public bool DrawGrainCurves { get { return Get<bool>(); } set { Set(value); } }
			[DefaultValue(false)] public bool DrawOnlyOneScalePerSampleType { get { return Get<bool>(); } set { Set(value); } }
			[DefaultValue(false)] public bool GWGraphTimeLimit { get { return Get<bool>(); } set { Set(value); } }
			[DefaultValue(true)] public bool GroundWaterGraph { get { return Get<bool>(); } set { Set(value); } }
			[DefaultValue(true)] public bool HorizontalLines { get { return Get<bool>(); } set { Set(value); } }
			[DefaultValue(false)] public bool VerticalLines { get { return Get<bool>(); } set { Set(value); } }
			/// <summary>Metres of height between horizontal grid lines.</summary>
			[DefaultValue(1.0)] public double HorLinesDistance { get { return Get<double>(); } set { Set(value); } }
			/// <summary>Metres of length between vertical grid lines.</summary>
			[DefaultValue(10.0)] public double VertLinesDistance { get { return Get<double>(); } set { Set(value); } }
			public DateTime BeginDate { get { return Get<DateTime>(); } set { Set(value); } }
			public DateTime EndDate { get { return Get<DateTime>(); } set { Set(value); } }
		}

		/// <summary>
		/// One Boolean column a sounding type code: true when soundings of the type are drawn.
		/// </summary>
		public class SoundingsTypeRow : OptionsRow
		{
			internal SoundingsTypeRow(DataRowBuilder b) : base(b) { }
		}

		public class CrossSectionRow : OptionsRow
		{
			internal CrossSectionRow(DataRowBuilder b) : base(b) { }
			/// <summary>Metres searched behind the section line.</summary>
			[DefaultValue(10.0)] public double Backward { get { return Get<double>(); } set { Set(value); } }
			/// <summary>Metres searched in front of it.</summary>
			[DefaultValue(10.0)] public double Forward { get { return Get<double>(); } set { Set(value); } }
			[DefaultValue(1000)] public int MarkingScale { get { return Get<int>(); } set { Set(value); } }
		}

		public class ProfileRow : OptionsRow
		{
			internal ProfileRow(DataRowBuilder b) : base(b) { }
			/// <summary>Metres searched left of the alignment.</summary>
			[DefaultValue(10.0)] public double Left { get { return Get<double>(); } set { Set(value); } }
			/// <summary>Metres searched right of it.</summary>
			[DefaultValue(10.0)] public double Right { get { return Get<double>(); } set { Set(value); } }
			[DefaultValue(0.0)] public double ElevationValue { get { return Get<double>(); } set { Set(value); } }
		}

		public class AddedCommonRow : OptionsRow
		{
			internal AddedCommonRow(DataRowBuilder b) : base(b) { }
			[DefaultValue(false)] public bool TerrainModelInterpolation { get { return Get<bool>(); } set { Set(value); } }
		}
	}
}
