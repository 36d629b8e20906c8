/*
 * Defines a typed data set for a regulation library: its settings and description lines, the
 * regulation, legend and map drawing-type lookups, the list of libraries, and the version rows.
 * The settings and description tables reuse DataTransDs column lists and row classes, so rows here
 * have the same layout and accessors as those in a transfer file. The four lookup tables are plain
 * DataTables built by the Table helper from a naming rule. The adapters load one library's rows by
 * REGLIBID and write single rows back with statements keyed on the same columns the transfer
 * tables use.
 */
using System.Data;

namespace RegulationEditor
{
  /// <summary>
  /// The regulation-library tables of the database: settings and description rows of the
  /// libraries' regulations, the regulation, legend and map drawing types, the libraries, version.
  /// </summary>
  public class DatabaseDsYleiskaava : DataSet
  {
    public DatabaseDsYleiskaava() : base("DatabaseDsYleiskaava")
    {
      Tables.Add(new NPAPREGDESCDataTable());
      Tables.Add(new NPAPREGSETTINGSDataTable());
      Tables.Add(Table("NPAPREGTYPES", "REGTYPE", "REGTYPEDESC"));
      Tables.Add(Table("NPAPREGLEGENDTYPES", "REGLEGENDTYPE", "REGTYPE", "REGLEGENDDESC"));
      Tables.Add(Table("NPAPREGMAPTYPES", "REGMAPTYPE", "REGTYPE", "REGMAPDESC"));
      Tables.Add(Table("NPAPREGLIB", "REGLIBID", "REGLIBDESC", "PLANTYPE"));
      // The version table is registered, but no typed property returns it, so callers reach it
      // through Tables["VIDKADBVER"].
      Tables.Add(new VIDKADBVERDataTable());
    }

    /// <summary>
    /// Builds a lookup table whose first column is a decimal key. For example, Table("NPAPREGLIB",
    /// "REGLIBID", "REGLIBDESC", "PLANTYPE") gives REGLIBID decimal, REGLIBDESC string and PLANTYPE
    /// decimal.
    /// </summary>
    private static DataTable Table(string name, string key, params string[] columns)
    {
      DataTable table = new DataTable(name);
      table.Columns.Add(key, typeof(decimal));
      // Each extra column is typed only by its name: a name ending in "DESC" becomes a string, and
      // every other name becomes a decimal. A new text column whose name lacks that ending would
      // therefore be created as decimal.
      foreach (string column in columns) table.Columns.Add(column, column.EndsWith("DESC") ? typeof(string) : typeof(decimal));
      return table;
    }

    public NPAPREGDESCDataTable NPAPREGDESC => (NPAPREGDESCDataTable)Tables["NPAPREGDESC"];
    public NPAPREGSETTINGSDataTable NPAPREGSETTINGS => (NPAPREGSETTINGSDataTable)Tables["NPAPREGSETTINGS"];
    /// <summary>
    /// These lookup tables are untyped, so their values are read by column name and cast to the
    /// types chosen by Table.
    /// </summary>
    public DataTable NPAPREGTYPES => Tables["NPAPREGTYPES"];
    public DataTable NPAPREGLEGENDTYPES => Tables["NPAPREGLEGENDTYPES"];
    public DataTable NPAPREGMAPTYPES => Tables["NPAPREGMAPTYPES"];
    public DataTable NPAPREGLIB => Tables["NPAPREGLIB"];

    public class NPAPREGDESCDataTable : TypedDataTable<NPAPREGDESCRow>
    {
      /// <summary>
      /// Using the DataTransDs column list keeps this table's layout identical to the transfer
      /// file's description table.
      /// </summary>
      public NPAPREGDESCDataTable() : base("NPAPREGDESC", DataTransDs.NPAPREGDESCRow.Columns) { }

      /// <summary>
      /// The arguments reach AddTypedRow in the order of DataTransDs.NPAPREGDESCRow.Columns.
      /// </summary>
      public NPAPREGDESCRow AddNPAPREGDESCRow(decimal REGLIBID, string REGCODE, string REGDESCLANG, decimal REGDESCROWNUM, string REGDESCROW) =>
        AddTypedRow(REGLIBID, REGCODE, REGDESCLANG, REGDESCROWNUM, REGDESCROW);
    }

    /// <summary>
    /// This row class adds no members; all of its accessors come from DataTransDs.NPAPREGDESCRow.
    /// </summary>
    public class NPAPREGDESCRow : DataTransDs.NPAPREGDESCRow
    {
      internal NPAPREGDESCRow(DataRowBuilder builder) : base(builder) { }
    }

    public class NPAPREGSETTINGSDataTable : TypedDataTable<NPAPREGSETTINGSRow>
    {
      public NPAPREGSETTINGSDataTable() : base("NPAPREGSETTINGS", DataTransDs.NPAPREGSETTINGSRow.Columns) { }

      public NPAPREGSETTINGSRow AddNPAPREGSETTINGSRow(decimal REGLIBID, string REGCODE, string REGLAYER, decimal REGTYPE, decimal REGSIZE, decimal REGMAPTYPE,
        decimal REGLEGENDTYPE, decimal REGTEXTPARAMS, string REGTEXT, string REGSHORTCUT, string REGTRUNCATE) =>
        AddTypedRow(REGLIBID, REGCODE, REGLAYER, REGTYPE, REGSIZE, REGMAPTYPE, REGLEGENDTYPE, REGTEXTPARAMS, REGTEXT, REGSHORTCUT, REGTRUNCATE);
    }

    public class NPAPREGSETTINGSRow : DataTransDs.NPAPREGSETTINGSRow
    {
      internal NPAPREGSETTINGSRow(DataRowBuilder builder) : base(builder) { }
    }

    /// <summary>
    /// This table adds no members and keeps the VIDKADBVER name and columns of the base class.
    /// </summary>
    public class VIDKADBVERDataTable : DatabaseDsAsemakaava.VIDKADBVERDataTable
    {
    }
  }
}

namespace RegulationEditor.DatabaseDsYleiskaavaTableAdapters
{
  public class NPAPREGDESCTableAdapter : TableAdapter
  {
    /// <summary>
    /// Loads the description lines of one library, ordered by code, language and line number.
    /// REGLIBID is taken as int here, while the columns and the write methods use decimal.
    /// </summary>
    public int FillByReglibid(DatabaseDsYleiskaava.NPAPREGDESCDataTable table, int REGLIBID) =>
      Fill(table, "SELECT REGLIBID, REGCODE, REGDESCLANG, REGDESCROWNUM, REGDESCROW FROM NPAPREGDESC WHERE REGLIBID = :REGLIBID ORDER BY REGCODE, REGDESCLANG, REGDESCROWNUM", REGLIBID).Rows.Count;

    public int Insert(decimal REGLIBID, string REGCODE, string REGDESCLANG, decimal REGDESCROWNUM, string REGDESCROW) =>
      Execute("INSERT INTO NPAPREGDESC (REGLIBID, REGCODE, REGDESCLANG, REGDESCROWNUM, REGDESCROW) VALUES (:REGLIBID, :REGCODE, :REGDESCLANG, :REGDESCROWNUM, :REGDESCROW)",
        REGLIBID, REGCODE, REGDESCLANG, REGDESCROWNUM, REGDESCROW);

    /// <summary>
    /// The four columns in the WHERE clause identify one description line.
    /// </summary>
    public int DeleteNpapregdesc(decimal REGLIBID, string REGCODE, string REGDESCLANG, decimal REGDESCROWNUM) =>
      Execute("DELETE FROM NPAPREGDESC WHERE REGLIBID = :REGLIBID AND REGCODE = :REGCODE AND REGDESCLANG = :REGDESCLANG AND REGDESCROWNUM = :REGDESCROWNUM",
        REGLIBID, REGCODE, REGDESCLANG, REGDESCROWNUM);

    /// <summary>
    /// Only the line's text is changed. The key values come after it in the argument list, matching
    /// the placeholder order.
    /// </summary>
    public int UpdateNpapregdesc(string REGDESCROW, decimal REGLIBID, string REGCODE, string REGDESCLANG, decimal REGDESCROWNUM) =>
      Execute("UPDATE NPAPREGDESC SET REGDESCROW = :REGDESCROW WHERE REGLIBID = :REGLIBID AND REGCODE = :REGCODE AND REGDESCLANG = :REGDESCLANG AND REGDESCROWNUM = :REGDESCROWNUM",
        REGDESCROW, REGLIBID, REGCODE, REGDESCLANG, REGDESCROWNUM);
  }

  public class NPAPREGSETTINGSTableAdapter : TableAdapter
  {
    /// <summary>
    /// Loads the settings of one library, one row per REGCODE order position. The returned value is
    /// the table's row count.
    /// </summary>
    public int FillByReglibid(DatabaseDsYleiskaava.NPAPREGSETTINGSDataTable table, int REGLIBID) =>
      Fill(table, "SELECT REGLIBID, REGCODE, REGLAYER, REGTYPE, REGSIZE, REGMAPTYPE, REGLEGENDTYPE, REGTEXTPARAMS, REGTEXT, REGSHORTCUT, REGTRUNCATE FROM NPAPREGSETTINGS WHERE REGLIBID = :REGLIBID ORDER BY REGCODE",
        REGLIBID).Rows.Count;

    public int Insert(decimal REGLIBID, string REGCODE, string REGLAYER, decimal REGTYPE, decimal REGSIZE, decimal REGMAPTYPE, decimal REGLEGENDTYPE,
      decimal REGTEXTPARAMS, string REGTEXT, string REGSHORTCUT, string REGTRUNCATE) =>
      Execute("INSERT INTO NPAPREGSETTINGS (REGLIBID, REGCODE, REGLAYER, REGTYPE, REGSIZE, REGMAPTYPE, REGLEGENDTYPE, REGTEXTPARAMS, REGTEXT, REGSHORTCUT, REGTRUNCATE) " +
        "VALUES (:REGLIBID, :REGCODE, :REGLAYER, :REGTYPE, :REGSIZE, :REGMAPTYPE, :REGLEGENDTYPE, :REGTEXTPARAMS, :REGTEXT, :REGSHORTCUT, :REGTRUNCATE)",
        REGLIBID, REGCODE, REGLAYER, REGTYPE, REGSIZE, REGMAPTYPE, REGLEGENDTYPE, REGTEXTPARAMS, REGTEXT, REGSHORTCUT, REGTRUNCATE);

    /// <summary>
    /// Every setting column is overwritten. Rows are matched only on REGLIBID and REGCODE, so the
    /// code of a regulation cannot be changed through this statement.
    /// </summary>
    public int UpdateNpapregsettings(string REGLAYER, decimal REGTYPE, decimal REGSIZE, decimal REGMAPTYPE, decimal REGLEGENDTYPE, decimal REGTEXTPARAMS,
      string REGTEXT, string REGSHORTCUT, string REGTRUNCATE, decimal REGLIBID, string REGCODE) =>
      Execute("UPDATE NPAPREGSETTINGS SET REGLAYER = :REGLAYER, REGTYPE = :REGTYPE, REGSIZE = :REGSIZE, REGMAPTYPE = :REGMAPTYPE, REGLEGENDTYPE = :REGLEGENDTYPE, " +
        "REGTEXTPARAMS = :REGTEXTPARAMS, REGTEXT = :REGTEXT, REGSHORTCUT = :REGSHORTCUT, REGTRUNCATE = :REGTRUNCATE WHERE REGLIBID = :REGLIBID AND REGCODE = :REGCODE",
        REGLAYER, REGTYPE, REGSIZE, REGMAPTYPE, REGLEGENDTYPE, REGTEXTPARAMS, REGTEXT, REGSHORTCUT, REGTRUNCATE, REGLIBID, REGCODE);
  }

  public class NPAPREGTYPESTableAdapter : TableAdapter
  {
    /// <summary>
    /// Each lookup Fill reads its entire table, with no library filter, and returns the table's row
    /// count.
    /// </summary>
    public int Fill(DataTable table) => Fill(table, "SELECT REGTYPE, REGTYPEDESC FROM NPAPREGTYPES ORDER BY REGTYPE").Rows.Count;
  }

  public class NPAPREGLEGENDTYPESTableAdapter : TableAdapter
  {
    public int Fill(DataTable table) => Fill(table, "SELECT REGLEGENDTYPE, REGTYPE, REGLEGENDDESC FROM NPAPREGLEGENDTYPES ORDER BY REGTYPE, REGLEGENDTYPE").Rows.Count;
  }

  public class NPAPREGMAPTYPESTableAdapter : TableAdapter
  {
    public int Fill(DataTable table) => Fill(table, "SELECT REGMAPTYPE, REGTYPE, REGMAPDESC FROM NPAPREGMAPTYPES ORDER BY REGTYPE, REGMAPTYPE").Rows.Count;
  }

  public class NPAPREGLIBTableAdapter : TableAdapter
  {
    public int Fill(DataTable table) => Fill(table, "SELECT REGLIBID, REGLIBDESC, PLANTYPE FROM NPAPREGLIB ORDER BY REGLIBID").Rows.Count;
  }

  public class VIDKADBVERTableAdapter : TableAdapter
  {
    /// <summary>
    /// Runs the same query as the DatabaseDsAsemakaava version adapter, but returns this data set's
    /// derived table type.
    /// </summary>
    public DatabaseDsYleiskaava.VIDKADBVERDataTable GetData() =>
      Fill(new DatabaseDsYleiskaava.VIDKADBVERDataTable(), "SELECT KATYPE, VER, VERINFO FROM VIDKADBVER");
  }
}
