/*
 * Defines a typed DataSet of five tables, each built on TypedDataTable from its name and column
 * names, with a row class that maps each property to the column of the same name. A caller gets a
 * detached row from a table's New…Row method, sets its properties, then appends it with the
 * matching Add…Row. String columns are read through Text, while rivino and EXPORTDATE are cast to
 * int and DateTime. The dataset's own properties find each table again by name.
 */
using System;
using System.Data;

namespace RegulationEditor
{
  /// <summary>
  /// The regulation tables as written to and read from a transfer file: the text lines
  /// (VidkaSeli), the drawing descriptions (VidkaType), the database's version and name, and the
  /// export details.
  /// </summary>
  public class DataBaseDs : DataSet
  {
    public DataBaseDs() : base("DataBaseDs")
    {
      // The tables are added here under the names that the properties below look up.
      Tables.Add(new VidkaSeliDataTable());
      Tables.Add(new VidkaTypeDataTable());
      Tables.Add(new DbVersionDataTable());
      Tables.Add(new DbNameDataTable());
      Tables.Add(new EXPORTINFODataTable());
    }

    /// <summary>
    /// Each property indexes Tables by name and casts the result, so a name that differs from the
    /// one given to the table constructor yields null rather than a table.
    /// </summary>
    public VidkaSeliDataTable VidkaSeli => (VidkaSeliDataTable)Tables["VidkaSeli"];
    public VidkaTypeDataTable VidkaType => (VidkaTypeDataTable)Tables["VidkaType"];
    public DbVersionDataTable DbVersion => (DbVersionDataTable)Tables["DbVersion"];
    public DbNameDataTable DbName => (DbNameDataTable)Tables["DbName"];
    public EXPORTINFODataTable EXPORTINFO => (EXPORTINFODataTable)Tables["EXPORTINFO"];

    public class VidkaSeliDataTable : TypedDataTable<VidkaSeliRow>
    {
      /// <summary>
      /// Column names follow the table name; typeof(int) comes after rivino, the one column whose
      /// property casts it to int.
      /// </summary>
      public VidkaSeliDataTable() : base("VidkaSeli", "lang", "koodi", "rivino", typeof(int), "arvo", "rivi", "katype") { }

      /// <summary>
      /// Rows are made only through the table, since the row constructor is internal; the new row
      /// stays detached until it is added, and Rows.Add throws if the row already belongs to a
      /// table.
      /// </summary>
      public VidkaSeliRow NewVidkaSeliRow() => NewTypedRow();
      public void AddVidkaSeliRow(VidkaSeliRow row) => Rows.Add(row);
    }

    public class VidkaSeliRow : TypedDataRow
    {
      internal VidkaSeliRow(DataRowBuilder builder) : base(builder) { }

      public string lang { get => Text("lang"); set => this["lang"] = value; }
      public string koodi { get => Text("koodi"); set => this["koodi"] = value; }
      /// <summary>
      /// The cell is unboxed directly, so reading a DBNull rivino throws InvalidCastException.
      /// </summary>
      public int rivino { get => (int)this["rivino"]; set => this["rivino"] = value; }
      public string arvo { get => Text("arvo"); set => this["arvo"] = value; }
      public string rivi { get => Text("rivi"); set => this["rivi"] = value; }
      public string katype { get => Text("katype"); set => this["katype"] = value; }
    }

    public class VidkaTypeDataTable : TypedDataTable<VidkaTypeRow>
    {
      /// <summary>
      /// All seven columns are text and are read back through Text.
      /// </summary>
      public VidkaTypeDataTable() : base("VidkaType", "kentta", "koodi", "kuvaus", "viite", "taso", "pikavalinta", "katkaisuesto") { }

      public VidkaTypeRow NewVidkaTypeRow() => NewTypedRow();
      public void AddVidkaTypeRow(VidkaTypeRow row) => Rows.Add(row);
    }

    public class VidkaTypeRow : TypedDataRow
    {
      internal VidkaTypeRow(DataRowBuilder builder) : base(builder) { }

      public string kentta { get => Text("kentta"); set => this["kentta"] = value; }
      public string koodi { get => Text("koodi"); set => this["koodi"] = value; }
      public string kuvaus { get => Text("kuvaus"); set => this["kuvaus"] = value; }
      public string viite { get => Text("viite"); set => this["viite"] = value; }
      public string taso { get => Text("taso"); set => this["taso"] = value; }
      public string pikavalinta { get => Text("pikavalinta"); set => this["pikavalinta"] = value; }
      public string katkaisuesto { get => Text("katkaisuesto"); set => this["katkaisuesto"] = value; }
    }

    public class DbVersionDataTable : TypedDataTable<DbVersionRow>
    {
      public DbVersionDataTable() : base("DbVersion", "version") { }

      public DbVersionRow NewDbVersionRow() => NewTypedRow();
      public void AddDbVersionRow(DbVersionRow row) => Rows.Add(row);
    }

    public class DbVersionRow : TypedDataRow
    {
      internal DbVersionRow(DataRowBuilder builder) : base(builder) { }

      public string version { get => Text("version"); set => this["version"] = value; }
    }

    public class DbNameDataTable : TypedDataTable<DbNameRow>
    {
      public DbNameDataTable() : base("DbName", "name") { }

      public DbNameRow NewDbNameRow() => NewTypedRow();
      public void AddDbNameRow(DbNameRow row) => Rows.Add(row);
    }

    public class DbNameRow : TypedDataRow
    {
      internal DbNameRow(DataRowBuilder builder) : base(builder) { }

      public string name { get => Text("name"); set => this["name"] = value; }
    }

    public class EXPORTINFODataTable : TypedDataTable<EXPORTINFORow>
    {
      /// <summary>
      /// EXPORTDATE is the only typed column here, matching the EXPORTDATE property's DateTime
      /// cast.
      /// </summary>
      public EXPORTINFODataTable() : base("EXPORTINFO", "KATYPE", "VER", "VERINFO", "EXPORTDATE", typeof(DateTime), "APPVER") { }

      public EXPORTINFORow NewEXPORTINFORow() => NewTypedRow();
      public void AddEXPORTINFORow(EXPORTINFORow row) => Rows.Add(row);
    }

    public class EXPORTINFORow : TypedDataRow
    {
      internal EXPORTINFORow(DataRowBuilder builder) : base(builder) { }

      public string KATYPE { get => Text("KATYPE"); set => this["KATYPE"] = value; }
      public string VER { get => Text("VER"); set => this["VER"] = value; }
      public string VERINFO { get => Text("VERINFO"); set => this["VERINFO"] = value; }
      /// <summary>
      /// As with rivino, the value is unboxed directly and a DBNull cell throws, so it must be set
      /// before it is read.
      /// </summary>
      public DateTime EXPORTDATE { get => (DateTime)this["EXPORTDATE"]; set => this["EXPORTDATE"] = value; }
      public string APPVER { get => Text("APPVER"); set => this["APPVER"] = value; }
    }
  }
}
