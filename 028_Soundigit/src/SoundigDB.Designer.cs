using System;
using System.Data;

namespace Soundigit
{
    /// <summary>
    /// Typed data set of the digitising wizard: the single Common, SCALES and Location rows of
    /// steps 1-3, one header row per sounding type and its measured rows. Columns that the wizard
    /// reads before anything sets them default to "" or 0; measured values may be null.
    /// </summary>
    public partial class SoundigDB : DataSet
    {
        public CommonDataTable Common { get; } = new CommonDataTable();
        public SCALESDataTable SCALES { get; } = new SCALESDataTable();
        public LocationDataTable Location { get; } = new LocationDataTable();
        public PAsoundingDataTable PAsounding { get; } = new PAsoundingDataTable();
        public HEsoundingDataTable HEsounding { get; } = new HEsoundingDataTable();
        public POsoundingDataTable POsounding { get; } = new POsoundingDataTable();
        public VRsoundingDataTable VRsounding { get; } = new VRsoundingDataTable();
        public TRsoundingDataTable TRsounding { get; } = new TRsoundingDataTable();
        public SIsoundingDataTable SIsounding { get; } = new SIsoundingDataTable();
        public PAmeasureDataTable PAmeasure { get; } = new PAmeasureDataTable();
        public HEmeasureDataTable HEmeasure { get; } = new HEmeasureDataTable();
        public POmeasureDataTable POmeasure { get; } = new POmeasureDataTable();
        public VRmeasureDataTable VRmeasure { get; } = new VRmeasureDataTable();
        public TRmeasureDataTable TRmeasure { get; } = new TRmeasureDataTable();
        public SImeasureDataTable SImeasure { get; } = new SImeasureDataTable();

        public SoundigDB()
        {
            DataSetName = "SoundigDB";
            Tables.AddRange(new DataTable[] { Common, SCALES, Location,
                PAsounding, HEsounding, POsounding, VRsounding, TRsounding, SIsounding,
                PAmeasure, HEmeasure, POmeasure, VRmeasure, TRmeasure, SImeasure });
            Relate(PAsounding, PAmeasure);
            Relate(HEsounding, HEmeasure);
            Relate(POsounding, POmeasure);
            Relate(VRsounding, VRmeasure);
            Relate(TRsounding, TRmeasure);
            Relate(SIsounding, SImeasure);
        }

        /// <summary>
        /// Each measured row belongs to the header row of its type through the header's id.
        /// </summary>
        private void Relate(DataTable sounding, DataTable measure)
        {
            string key = sounding.TableName + "_Id";
            Relations.Add(sounding.TableName + "_" + measure.TableName, sounding.Columns[key], measure.Columns[key]);
        }

        /// <summary>
        /// Base of the typed tables: rows come out as TRow, also from Select.
        /// </summary>
        public abstract class SoundigTable<TRow> : DataTable where TRow : DataRow
        {
            protected SoundigTable(string name) : base(name) { }

            public TRow this[int index] => (TRow)Rows[index];

            protected override Type GetRowType() => typeof(TRow);

            protected DataColumn Column(string name, Type type, object defaultValue = null)
            {
                DataColumn column = Columns.Add(name, type);
                if (defaultValue != null) column.DefaultValue = defaultValue;
                return column;
            }

            protected TRow Add(TRow row, DataRow parent = null)
            {
                if (parent != null) row.SetParentRow(parent);
                Rows.Add(row);
                return row;
            }
        }

        public abstract class SoundigRow : DataRow
        {
            protected SoundigRow(DataRowBuilder builder) : base(builder) { }

            protected T Get<T>(string column)
            {
                if (IsNull(column)) throw new StrongTypingException("The value for column '" + column + "' in table '" + Table.TableName + "' is DBNull.");
                return (T)this[column];
            }
        }

        public class CommonDataTable : SoundigTable<CommonRow>
        {
            public CommonDataTable() : base("Common")
            {
                foreach (string name in new[] { "FileName", "KJelevsys", "KJcoordsys", "FOverno", "FOapplication", "FOappno" })
                    Column(name, typeof(string), "");
            }
            public CommonRow NewCommonRow() => (CommonRow)NewRow();
            public void AddCommonRow(CommonRow row) => Add(row);
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) => new CommonRow(builder);
        }

        public class CommonRow : SoundigRow
        {
            internal CommonRow(DataRowBuilder builder) : base(builder) { }
            public string FileName { get => Get<string>("FileName"); set => this["FileName"] = value; }
            public string KJelevsys { get => Get<string>("KJelevsys"); set => this["KJelevsys"] = value; }
            public string KJcoordsys { get => Get<string>("KJcoordsys"); set => this["KJcoordsys"] = value; }
            public string FOverno { get => Get<string>("FOverno"); set => this["FOverno"] = value; }
            public string FOapplication { get => Get<string>("FOapplication"); set => this["FOapplication"] = value; }
            public string FOappno { get => Get<string>("FOappno"); set => this["FOappno"] = value; }
        }

        public class SCALESDataTable : SoundigTable<SCALESRow>
        {
            public SCALESDataTable() : base("SCALES")
            {
                Column("RefPaaluKm", typeof(string), "");
                foreach (string name in new[] { "ScaleStart", "ScaleEnd", "RefKorkeus", "RefYPointX", "RefYPointY", "RefZPointX", "RefZPointY" })
                    Column(name, typeof(double), 0.0);
                foreach (string name in new[] { "Yscale", "Zscale", "WeightScale" })
                    Column(name, typeof(int), 0);
            }
            public SCALESRow NewSCALESRow() => (SCALESRow)NewRow();
            public void AddSCALESRow(SCALESRow row) => Add(row);
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) => new SCALESRow(builder);
        }

        public class SCALESRow : SoundigRow
        {
            internal SCALESRow(DataRowBuilder builder) : base(builder) { }
            public string RefPaaluKm { get => Get<string>("RefPaaluKm"); set => this["RefPaaluKm"] = value; }
            public double ScaleStart { get => Get<double>("ScaleStart"); set => this["ScaleStart"] = value; }
            public double ScaleEnd { get => Get<double>("ScaleEnd"); set => this["ScaleEnd"] = value; }
            public double RefKorkeus { get => Get<double>("RefKorkeus"); set => this["RefKorkeus"] = value; }
            public double RefYPointX { get => Get<double>("RefYPointX"); set => this["RefYPointX"] = value; }
            public double RefYPointY { get => Get<double>("RefYPointY"); set => this["RefYPointY"] = value; }
            public double RefZPointX { get => Get<double>("RefZPointX"); set => this["RefZPointX"] = value; }
            public double RefZPointY { get => Get<double>("RefZPointY"); set => this["RefZPointY"] = value; }
            public int Yscale { get => Get<int>("Yscale"); set => this["Yscale"] = value; }
            public int Zscale { get => Get<int>("Zscale"); set => this["Zscale"] = value; }
            public int WeightScale { get => Get<int>("WeightScale"); set => this["WeightScale"] = value; }
        }

        public class LocationDataTable : SoundigTable<LocationRow>
        {
            public LocationDataTable() : base("Location")
            {
                foreach (string name in new[] { "LnLine", "TYnimi", "TYnumero", "PTunnus", "Tutkpvm" })
                    Column(name, typeof(string), "");
                foreach (string name in new[] { "X", "Y", "Z" })
                    Column(name, typeof(double), 0.0);
                Column("TTidx", typeof(int), 0);
                Column("PTidx", typeof(int), 0);
            }
            public LocationRow NewLocationRow() => (LocationRow)NewRow();
            public void AddLocationRow(LocationRow row) => Add(row);
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) => new LocationRow(builder);
        }

        public class LocationRow : SoundigRow
        {
            internal LocationRow(DataRowBuilder builder) : base(builder) { }
            public string LnLine { get => Get<string>("LnLine"); set => this["LnLine"] = value; }
            public string TYnimi { get => Get<string>("TYnimi"); set => this["TYnimi"] = value; }
            public string TYnumero { get => Get<string>("TYnumero"); set => this["TYnumero"] = value; }
            public string PTunnus { get => Get<string>("PTunnus"); set => this["PTunnus"] = value; }
            public string Tutkpvm { get => Get<string>("Tutkpvm"); set => this["Tutkpvm"] = value; }
            public double X { get => Get<double>("X"); set => this["X"] = value; }
            public double Y { get => Get<double>("Y"); set => this["Y"] = value; }
            public double Z { get => Get<double>("Z"); set => this["Z"] = value; }
            public int TTidx { get => Get<int>("TTidx"); set => this["TTidx"] = value; }
            public int PTidx { get => Get<int>("PTidx"); set => this["PTidx"] = value; }
        }

        /// <summary>
        /// The header of one sounding; every type has the same columns.
        /// </summary>
        public abstract class SoundingDataTable<TRow> : SoundigTable<TRow> where TRow : SoundingRow
        {
            protected SoundingDataTable(string name) : base(name)
            {
                DataColumn id = Column(name + "_Id", typeof(int));
                id.AutoIncrement = true;
                id.Unique = true;
                Column("AL_SYVYYS", typeof(double), 0.0);
                foreach (string column in new[] { "AL_MAALAJI", "AL_TAPA", "PTunnus", "TYnumero", "TYnimi", "Tutkpvm", "PAATTYMISTAPA" })
                    Column(column, typeof(string), "");
            }
        }

        public abstract class SoundingRow : SoundigRow
        {
            protected SoundingRow(DataRowBuilder builder) : base(builder) { }
            public double AL_SYVYYS { get => Get<double>("AL_SYVYYS"); set => this["AL_SYVYYS"] = value; }
            public string AL_MAALAJI { get => Get<string>("AL_MAALAJI"); set => this["AL_MAALAJI"] = value; }
            public string AL_TAPA { get => Get<string>("AL_TAPA"); set => this["AL_TAPA"] = value; }
            public string PTunnus { get => Get<string>("PTunnus"); set => this["PTunnus"] = value; }
            public string TYnumero { get => Get<string>("TYnumero"); set => this["TYnumero"] = value; }
            public string TYnimi { get => Get<string>("TYnimi"); set => this["TYnimi"] = value; }
            public string Tutkpvm { get => Get<string>("Tutkpvm"); set => this["Tutkpvm"] = value; }
            public string PAATTYMISTAPA { get => Get<string>("PAATTYMISTAPA"); set => this["PAATTYMISTAPA"] = value; }
        }

        public class PAsoundingDataTable : SoundingDataTable<PAsoundingRow>
        {
            public PAsoundingDataTable() : base("PAsounding") { }
            public PAsoundingRow NewPAsoundingRow() => (PAsoundingRow)NewRow();
            public void AddPAsoundingRow(PAsoundingRow row) => Add(row);
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) => new PAsoundingRow(builder);
        }

        public class PAsoundingRow : SoundingRow { internal PAsoundingRow(DataRowBuilder builder) : base(builder) { } }

        public class HEsoundingDataTable : SoundingDataTable<HEsoundingRow>
        {
            public HEsoundingDataTable() : base("HEsounding") { }
            public HEsoundingRow NewHEsoundingRow() => (HEsoundingRow)NewRow();
            public void AddHEsoundingRow(HEsoundingRow row) => Add(row);
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) => new HEsoundingRow(builder);
        }

        public class HEsoundingRow : SoundingRow { internal HEsoundingRow(DataRowBuilder builder) : base(builder) { } }

        public class POsoundingDataTable : SoundingDataTable<POsoundingRow>
        {
            public POsoundingDataTable() : base("POsounding") { }
            public POsoundingRow NewPOsoundingRow() => (POsoundingRow)NewRow();
            public void AddPOsoundingRow(POsoundingRow row) => Add(row);
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) => new POsoundingRow(builder);
        }

        public class POsoundingRow : SoundingRow { internal POsoundingRow(DataRowBuilder builder) : base(builder) { } }

        public class VRsoundingDataTable : SoundingDataTable<VRsoundingRow>
        {
            public VRsoundingDataTable() : base("VRsounding") { }
            public VRsoundingRow NewVRsoundingRow() => (VRsoundingRow)NewRow();
            public void AddVRsoundingRow(VRsoundingRow row) => Add(row);
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) => new VRsoundingRow(builder);
        }

        public class VRsoundingRow : SoundingRow { internal VRsoundingRow(DataRowBuilder builder) : base(builder) { } }

        public class TRsoundingDataTable : SoundingDataTable<TRsoundingRow>
        {
            public TRsoundingDataTable() : base("TRsounding") { }
            public TRsoundingRow NewTRsoundingRow() => (TRsoundingRow)NewRow();
            public void AddTRsoundingRow(TRsoundingRow row) => Add(row);
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) => new TRsoundingRow(builder);
        }

        public class TRsoundingRow : SoundingRow { internal TRsoundingRow(DataRowBuilder builder) : base(builder) { } }

        public class SIsoundingDataTable : SoundingDataTable<SIsoundingRow>
        {
            public SIsoundingDataTable() : base("SIsounding") { }
            public SIsoundingRow NewSIsoundingRow() => (SIsoundingRow)NewRow();
            public void AddSIsoundingRow(SIsoundingRow row) => Add(row);
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) => new SIsoundingRow(builder);
        }

        public class SIsoundingRow : SoundingRow { internal SIsoundingRow(DataRowBuilder builder) : base(builder) { } }

        /// <summary>
        /// Measured rows: every value may be null until the user or the digitising fills it. The
        /// header's id comes last.
        /// </summary>
        public abstract class MeasureDataTable<TRow> : SoundigTable<TRow> where TRow : DataRow
        {
            protected MeasureDataTable(string name, string sounding, params (string, Type)[] columns) : base(name)
            {
                foreach (var (column, type) in columns)
                    Column(column, type);
                Column(sounding + "_Id", typeof(int));
            }

            protected TRow AddValues(DataRow parent, params object[] values)
            {
                var row = (TRow)NewRow();
                for (int i = 0; i < values.Length; i++)
                    row[i] = values[i];
                return Add(row, parent);
            }
        }

        public abstract class MeasureRow : SoundigRow
        {
            protected MeasureRow(DataRowBuilder builder) : base(builder) { }
            public double SYVYYS { get => Get<double>("SYVYYS"); set => this["SYVYYS"] = value; }
            public string KOMMENTTI { get => Get<string>("KOMMENTTI"); set => this["KOMMENTTI"] = value; }
            public bool IsKOMMENTTINull() => IsNull("KOMMENTTI");
        }

        public abstract class SoilMeasureRow : MeasureRow
        {
            protected SoilMeasureRow(DataRowBuilder builder) : base(builder) { }
            public string MAALAJI { get => Get<string>("MAALAJI"); set => this["MAALAJI"] = value; }
            public bool IsMAALAJINull() => IsNull("MAALAJI");
        }

        public class PAmeasureDataTable : MeasureDataTable<PAmeasureRow>
        {
            public PAmeasureDataTable() : base("PAmeasure", "PAsounding", ("SYVYYS", typeof(double)), ("KUORMA", typeof(double)),
                ("PUOLIK", typeof(int)), ("MAALAJI", typeof(string)), ("KOMMENTTI", typeof(string))) { }
            public PAmeasureRow NewPAmeasureRow() => (PAmeasureRow)NewRow();
            public void AddPAmeasureRow(PAmeasureRow row) => Add(row);
            public PAmeasureRow AddPAmeasureRow(double SYVYYS, double KUORMA, int PUOLIK, string MAALAJI, string KOMMENTTI, PAsoundingRow parentPAsoundingRow)
                => AddValues(parentPAsoundingRow, SYVYYS, KUORMA, PUOLIK, MAALAJI, KOMMENTTI);
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) => new PAmeasureRow(builder);
        }

        public class PAmeasureRow : SoilMeasureRow
        {
            internal PAmeasureRow(DataRowBuilder builder) : base(builder) { }
            public double KUORMA { get => Get<double>("KUORMA"); set => this["KUORMA"] = value; }
            public int PUOLIK { get => Get<int>("PUOLIK"); set => this["PUOLIK"] = value; }
            public bool IsKUORMANull() => IsNull("KUORMA");
            public bool IsPUOLIKNull() => IsNull("PUOLIK");
        }

        public class HEmeasureDataTable : MeasureDataTable<HEmeasureRow>
        {
            public HEmeasureDataTable() : base("HEmeasure", "HEsounding", ("SYVYYS", typeof(double)), ("LYONTI", typeof(int)),
                ("MAALAJI", typeof(string)), ("KOMMENTTI", typeof(string))) { }
            public HEmeasureRow NewHEmeasureRow() => (HEmeasureRow)NewRow();
            public void AddHEmeasureRow(HEmeasureRow row) => Add(row);
            public HEmeasureRow AddHEmeasureRow(double SYVYYS, int LYONTI, string MAALAJI, string KOMMENTTI, HEsoundingRow parentHEsoundingRow)
                => AddValues(parentHEsoundingRow, SYVYYS, LYONTI, MAALAJI, KOMMENTTI);
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) => new HEmeasureRow(builder);
        }

        public class HEmeasureRow : SoilMeasureRow
        {
            internal HEmeasureRow(DataRowBuilder builder) : base(builder) { }
            public int LYONTI { get => Get<int>("LYONTI"); set => this["LYONTI"] = value; }
            public bool IsLYONTINull() => IsNull("LYONTI");
        }

        public class POmeasureDataTable : MeasureDataTable<POmeasureRow>
        {
            public POmeasureDataTable() : base("POmeasure", "POsounding", ("SYVYYS", typeof(double)), ("AIKA", typeof(int)),
                ("MAALAJI", typeof(string)), ("KOMMENTTI", typeof(string))) { }
            public POmeasureRow NewPOmeasureRow() => (POmeasureRow)NewRow();
            public void AddPOmeasureRow(POmeasureRow row) => Add(row);
            public POmeasureRow AddPOmeasureRow(double SYVYYS, int AIKA, string MAALAJI, string KOMMENTTI, POsoundingRow parentPOsoundingRow)
                => AddValues(parentPOsoundingRow, SYVYYS, AIKA, MAALAJI, KOMMENTTI);
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) => new POmeasureRow(builder);
        }

        public class POmeasureRow : SoilMeasureRow
        {
            internal POmeasureRow(DataRowBuilder builder) : base(builder) { }
            public int AIKA { get => Get<int>("AIKA"); set => this["AIKA"] = value; }
            public bool IsAIKANull() => IsNull("AIKA");
        }

        public class VRmeasureDataTable : MeasureDataTable<VRmeasureRow>
        {
            public VRmeasureDataTable() : base("VRmeasure", "VRsounding", ("SYVYYS", typeof(double)), ("AIKA", typeof(int)),
                ("MAALAJI", typeof(string)), ("KOMMENTTI", typeof(string))) { }
            public VRmeasureRow NewVRmeasureRow() => (VRmeasureRow)NewRow();
            public void AddVRmeasureRow(VRmeasureRow row) => Add(row);
            public VRmeasureRow AddVRmeasureRow(double SYVYYS, int AIKA, string MAALAJI, string KOMMENTTI, VRsoundingRow parentVRsoundingRow)
                => AddValues(parentVRsoundingRow, SYVYYS, AIKA, MAALAJI, KOMMENTTI);
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) => new VRmeasureRow(builder);
        }

        public class VRmeasureRow : SoilMeasureRow
        {
            internal VRmeasureRow(DataRowBuilder builder) : base(builder) { }
            public int AIKA { get => Get<int>("AIKA"); set => this["AIKA"] = value; }
            public bool IsAIKANull() => IsNull("AIKA");
        }

        public class TRmeasureDataTable : MeasureDataTable<TRmeasureRow>
        {
            public TRmeasureDataTable() : base("TRmeasure", "TRsounding", ("SYVYYS", typeof(double)),
                ("MAALAJI", typeof(string)), ("KOMMENTTI", typeof(string))) { }
            public TRmeasureRow NewTRmeasureRow() => (TRmeasureRow)NewRow();
            public void AddTRmeasureRow(TRmeasureRow row) => Add(row);
            public TRmeasureRow AddTRmeasureRow(double SYVYYS, string MAALAJI, string KOMMENTTI, TRsoundingRow parentTRsoundingRow)
                => AddValues(parentTRsoundingRow, SYVYYS, MAALAJI, KOMMENTTI);
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) => new TRmeasureRow(builder);
        }

        public class TRmeasureRow : SoilMeasureRow { internal TRmeasureRow(DataRowBuilder builder) : base(builder) { } }

        public class SImeasureDataTable : MeasureDataTable<SImeasureRow>
        {
            public SImeasureDataTable() : base("SImeasure", "SIsounding", ("SYVYYS", typeof(double)), ("LEIKKLUJ", typeof(double)),
                ("LEIKKLUJH", typeof(double)), ("SENSIT", typeof(double)), ("JAANNOSLUJ", typeof(double)), ("KOMMENTTI", typeof(string))) { }
            public SImeasureRow NewSImeasureRow() => (SImeasureRow)NewRow();
            public void AddSImeasureRow(SImeasureRow row) => Add(row);
            public SImeasureRow AddSImeasureRow(double SYVYYS, double LEIKKLUJ, double LEIKKLUJH, double SENSIT, double JAANNOSLUJ, string KOMMENTTI,
                SIsoundingRow parentSIsoundingRow) => AddValues(parentSIsoundingRow, SYVYYS, LEIKKLUJ, LEIKKLUJH, SENSIT, JAANNOSLUJ, KOMMENTTI);
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) => new SImeasureRow(builder);
        }

        public class SImeasureRow : MeasureRow
        {
            internal SImeasureRow(DataRowBuilder builder) : base(builder) { }
            public double LEIKKLUJ { get => Get<double>("LEIKKLUJ"); set => this["LEIKKLUJ"] = value; }
            public double LEIKKLUJH { get => Get<double>("LEIKKLUJH"); set => this["LEIKKLUJH"] = value; }
            public double SENSIT { get => Get<double>("SENSIT"); set => this["SENSIT"] = value; }
            public double JAANNOSLUJ { get => Get<double>("JAANNOSLUJ"); set => this["JAANNOSLUJ"] = value; }
        }
    }
}
