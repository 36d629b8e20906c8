/*
 * Defines the typed data set for a regulation-library transfer file, with three tables: regulation
 * settings, regulation description lines, and one table of export details. The constructor
 * registers the three tables, and each typed property fetches its table back by name. Row classes
 * read text columns through Text and cast numeric and date columns directly. The settings and
 * description column lists declared here are reused by DatabaseDsYleiskaava and RegulationDs, so
 * all of those tables share one column layout.
 */
using System;
using System.Data;

namespace RegulationEditor
{
  /// <summary>
  /// A regulation library as written to and read from a transfer file: each regulation's drawing
  /// settings (NPAPREGSETTINGS), its description rows (NPAPREGDESC) and the export details.
  /// </summary>
  public class DataTransDs : DataSet
  {
    /// <summary>
    /// The name given to the base constructor becomes the DataSetName, which DataSet.WriteXml
    /// writes as the root element of the transfer file.
    /// </summary>
    public DataTransDs() : base("DataTransDs")
    {
      Tables.Add(new NPAPREGSETTINGSDataTable());
      Tables.Add(new NPAPREGDESCDataTable());
      Tables.Add(new EXPORTINFODataTable());
    }

    /// <summary>
    /// Each property looks its table up by the name passed to that table's base constructor.
    /// DataTableCollection returns null for an unknown name, so renaming a table in only one place
    /// makes these properties return null.
    /// </summary>
    public NPAPREGSETTINGSDataTable NPAPREGSETTINGS => (NPAPREGSETTINGSDataTable)Tables["NPAPREGSETTINGS"];
    public NPAPREGDESCDataTable NPAPREGDESC => (NPAPREGDESCDataTable)Tables["NPAPREGDESC"];
    public EXPORTINFODataTable EXPORTINFO => (EXPORTINFODataTable)Tables["EXPORTINFO"];

    public class NPAPREGSETTINGSDataTable : TypedDataTable<NPAPREGSETTINGSRow>
    {
      public NPAPREGSETTINGSDataTable() : base("NPAPREGSETTINGS", NPAPREGSETTINGSRow.Columns) { }

      /// <summary>
      /// The new row is only created here and is added separately through AddNPAPREGSETTINGSRow, so
      /// set its columns between the two calls.
      /// </summary>
      public NPAPREGSETTINGSRow NewNPAPREGSETTINGSRow() => NewTypedRow();
      public void AddNPAPREGSETTINGSRow(NPAPREGSETTINGSRow row) => Rows.Add(row);
    }

    /// <summary>The drawing settings of a regulation of a library.</summary>
    public class NPAPREGSETTINGSRow : TypedDataRow
    {
      /// <summary>
      /// Each name followed by typeof(decimal) is a column that the accessors below cast to
      /// decimal, and each name standing alone is read through Text. DatabaseDsYleiskaava and
      /// RegulationDs build their settings tables from this same array, so adding or retyping a
      /// column here changes those tables too.
      /// </summary>
      internal static readonly object[] Columns = { "REGLIBID", typeof(decimal), "REGCODE", "REGLAYER", "REGTYPE", typeof(decimal),
        "REGSIZE", typeof(decimal), "REGMAPTYPE", typeof(decimal), "REGLEGENDTYPE", typeof(decimal), "REGTEXTPARAMS", typeof(decimal),
        "REGTEXT", "REGSHORTCUT", "REGTRUNCATE" };

      /// <summary>
      /// The constructor is protected internal so that the row classes of DatabaseDsYleiskaava can
      /// chain to it and inherit these accessors.
      /// </summary>
      protected internal NPAPREGSETTINGSRow(DataRowBuilder builder) : base(builder) { }

      /// <summary>
      /// Decimal getters unbox the stored value directly, so reading a column that holds DBNull
      /// throws InvalidCastException.
      /// </summary>
      public decimal REGLIBID { get => (decimal)this["REGLIBID"]; set => this["REGLIBID"] = value; }
      public string REGCODE { get => Text("REGCODE"); set => this["REGCODE"] = value; }
      public string REGLAYER { get => Text("REGLAYER"); set => this["REGLAYER"] = value; }
      public decimal REGTYPE { get => (decimal)this["REGTYPE"]; set => this["REGTYPE"] = value; }
      public decimal REGSIZE { get => (decimal)this["REGSIZE"]; set => this["REGSIZE"] = value; }
      public decimal REGMAPTYPE { get => (decimal)this["REGMAPTYPE"]; set => this["REGMAPTYPE"] = value; }
      public decimal REGLEGENDTYPE { get => (decimal)this["REGLEGENDTYPE"]; set => this["REGLEGENDTYPE"] = value; }
      public decimal REGTEXTPARAMS { get => (decimal)this["REGTEXTPARAMS"]; set => this["REGTEXTPARAMS"] = value; }
      public string REGTEXT { get => Text("REGTEXT"); set => this["REGTEXT"] = value; }
      public string REGSHORTCUT { get => Text("REGSHORTCUT"); set => this["REGSHORTCUT"] = value; }
      public string REGTRUNCATE { get => Text("REGTRUNCATE"); set => this["REGTRUNCATE"] = value; }
    }

    public class NPAPREGDESCDataTable : TypedDataTable<NPAPREGDESCRow>
    {
      public NPAPREGDESCDataTable() : base("NPAPREGDESC", NPAPREGDESCRow.Columns) { }

      public NPAPREGDESCRow NewNPAPREGDESCRow() => NewTypedRow();
      public void AddNPAPREGDESCRow(NPAPREGDESCRow row) => Rows.Add(row);
    }

    /// <summary>A description row of a regulation of a library in one language.</summary>
    public class NPAPREGDESCRow : TypedDataRow
    {
      /// <summary>
      /// REGLIBID, REGCODE, REGDESCLANG and REGDESCROWNUM together pick one description line. The
      /// database adapters delete and update description lines on exactly these four columns.
      /// </summary>
      internal static readonly object[] Columns = { "REGLIBID", typeof(decimal), "REGCODE", "REGDESCLANG", "REGDESCROWNUM", typeof(decimal), "REGDESCROW" };

      protected internal NPAPREGDESCRow(DataRowBuilder builder) : base(builder) { }

      public decimal REGLIBID { get => (decimal)this["REGLIBID"]; set => this["REGLIBID"] = value; }
      public string REGCODE { get => Text("REGCODE"); set => this["REGCODE"] = value; }
      public string REGDESCLANG { get => Text("REGDESCLANG"); set => this["REGDESCLANG"] = value; }
      public decimal REGDESCROWNUM { get => (decimal)this["REGDESCROWNUM"]; set => this["REGDESCROWNUM"] = value; }
      public string REGDESCROW { get => Text("REGDESCROW"); set => this["REGDESCROW"] = value; }
    }

    public class EXPORTINFODataTable : TypedDataTable<EXPORTINFORow>
    {
      /// <summary>
      /// This column list is written inline rather than shared. Only EXPORTDATE (DateTime) and
      /// REBLIBID (decimal) are typed, and the other five columns are read through Text.
      /// </summary>
      public EXPORTINFODataTable() : base("EXPORTINFO", "KATYPE", "VER", "VERINFO", "EXPORTDATE", typeof(DateTime), "REBLIBID", typeof(decimal), "REGLIBDESC", "APPVER") { }

      public EXPORTINFORow NewEXPORTINFORow() => NewTypedRow();
      public void AddEXPORTINFORow(EXPORTINFORow row) => Rows.Add(row);
    }

    public class EXPORTINFORow : TypedDataRow
    {
      internal EXPORTINFORow(DataRowBuilder builder) : base(builder) { }

      public string KATYPE { get => Text("KATYPE"); set => this["KATYPE"] = value; }
      public string VER { get => Text("VER"); set => this["VER"] = value; }
      public string VERINFO { get => Text("VERINFO"); set => this["VERINFO"] = value; }
      public DateTime EXPORTDATE { get => (DateTime)this["EXPORTDATE"]; set => this["EXPORTDATE"] = value; }
      public decimal REBLIBID { get => (decimal)this["REBLIBID"]; set => this["REBLIBID"] = value; }
      public string REGLIBDESC { get => Text("REGLIBDESC"); set => this["REGLIBDESC"] = value; }
      public string APPVER { get => Text("APPVER"); set => this["APPVER"] = value; }
    }
  }
}
