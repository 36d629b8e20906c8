/*
 * Defines the tables that the regulation tree reads, all filled by the adapters in the second
 * namespace. No constructor adds tables to this data set; each adapter call creates and returns a
 * fresh typed table. DataTable1 joins each regulation's settings to its description lines and its
 * type description. The other tables give single description lines, the map and legend types of
 * one regulation type, and one regulation's settings. The description and settings tables reuse
 * the DataTransDs column lists.
 */
using System.Data;

namespace RegulationEditor
{
  /// <summary>
  /// The regulations of the libraries as read for the tree: settings with description rows and
  /// type name (DataTable1), description rows, map and legend drawing types, settings.
  /// </summary>
  public class RegulationDs : DataSet
  {
    public class DataTable1DataTable : TypedDataTable<DataTable1Row>
    {
      /// <summary>
      /// REGDESCROWNUM, REGSIZE, REGMAPTYPE, REGLEGENDTYPE, REGTEXTPARAMS, REGTYPE and REGLIBID are
      /// decimal, and the other columns are read through Text. REGTYPEDESC is filled from
      /// NPAPREGTYPES by the adapter's join.
      /// </summary>
      public DataTable1DataTable() : base("DataTable1", "REGCODE", "REGDESCROWNUM", typeof(decimal), "REGDESCROW", "REGDESCLANG", "REGTEXT", "REGSHORTCUT",
        "REGTRUNCATE", "REGLAYER", "REGSIZE", typeof(decimal), "REGMAPTYPE", typeof(decimal), "REGLEGENDTYPE", typeof(decimal), "REGTEXTPARAMS", typeof(decimal),
        "REGTYPE", typeof(decimal), "REGLIBID", typeof(decimal), "REGTYPEDESC") { }
    }

    /// <summary>A description row of a regulation with the regulation's settings.</summary>
    public class DataTable1Row : TypedDataRow
    {
      internal DataTable1Row(DataRowBuilder builder) : base(builder) { }

      public string REGCODE => Text("REGCODE");
      public decimal REGDESCROWNUM => (decimal)this["REGDESCROWNUM"];
      public string REGDESCROW => Text("REGDESCROW");
      public string REGDESCLANG => Text("REGDESCLANG");
      public string REGTEXT => Text("REGTEXT");
      public string REGSHORTCUT => Text("REGSHORTCUT");
      public string REGTRUNCATE => Text("REGTRUNCATE");
      public string REGLAYER => Text("REGLAYER");
      /// <summary>
      /// These decimal getters unbox directly, so check the matching IsREGSIZENull-style method
      /// first when the stored value can be DBNull.
      /// </summary>
      public decimal REGSIZE => (decimal)this["REGSIZE"];
      public decimal REGMAPTYPE => (decimal)this["REGMAPTYPE"];
      public decimal REGLEGENDTYPE => (decimal)this["REGLEGENDTYPE"];
      public decimal REGTEXTPARAMS => (decimal)this["REGTEXTPARAMS"];
      public decimal REGTYPE => (decimal)this["REGTYPE"];
      public decimal REGLIBID => (decimal)this["REGLIBID"];
      /// <summary>
      /// Because NPAPREGTYPES is joined with LEFT JOIN, this column is DBNull when a regulation's
      /// REGTYPE has no row in that table; IsREGTYPEDESCNull detects that case.
      /// </summary>
      public string REGTYPEDESC => Text("REGTYPEDESC");

      public bool IsREGDESCROWNull() => IsNull("REGDESCROW");
      public bool IsREGTEXTNull() => IsNull("REGTEXT");
      public bool IsREGSHORTCUTNull() => IsNull("REGSHORTCUT");
      public bool IsREGTRUNCATENull() => IsNull("REGTRUNCATE");
      public bool IsREGSIZENull() => IsNull("REGSIZE");
      public bool IsREGMAPTYPENull() => IsNull("REGMAPTYPE");
      public bool IsREGLEGENDTYPENull() => IsNull("REGLEGENDTYPE");
      public bool IsREGTEXTPARAMSNull() => IsNull("REGTEXTPARAMS");
      public bool IsREGTYPEDESCNull() => IsNull("REGTYPEDESC");
    }

    public class NPAPREGDESCDataTable : TypedDataTable<NPAPREGDESCRow>
    {
      /// <summary>
      /// Shares the transfer file's description column layout.
      /// </summary>
      public NPAPREGDESCDataTable() : base("NPAPREGDESC", DataTransDs.NPAPREGDESCRow.Columns) { }
    }

    public class NPAPREGDESCRow : DataTransDs.NPAPREGDESCRow
    {
      internal NPAPREGDESCRow(DataRowBuilder builder) : base(builder) { }

      /// <summary>
      /// This is the only null check in this row class; the other accessors are inherited
      /// unchanged.
      /// </summary>
      public bool IsREGDESCROWNull() => IsNull("REGDESCROW");
    }

    /// <summary>
    /// Rows of this table are plain DataRows, read by column name. REGMAPTYPE and REGTYPE are
    /// decimal.
    /// </summary>
    public class NPAPREGMAPTYPESDataTable : TypedDataTable<DataRow>
    {
      public NPAPREGMAPTYPESDataTable() : base("NPAPREGMAPTYPES", "REGMAPTYPE", typeof(decimal), "REGTYPE", typeof(decimal), "REGMAPDESC") { }
    }

    public class NPAPREGLEGENDTYPESDataTable : TypedDataTable<DataRow>
    {
      public NPAPREGLEGENDTYPESDataTable() : base("NPAPREGLEGENDTYPES", "REGLEGENDTYPE", typeof(decimal), "REGTYPE", typeof(decimal), "REGLEGENDDESC") { }
    }

    /// <summary>
    /// Rows here are the transfer file's settings rows, so they carry the same typed accessors.
    /// </summary>
    public class NPAPREGSETTINGSDataTable : TypedDataTable<DataTransDs.NPAPREGSETTINGSRow>
    {
      public NPAPREGSETTINGSDataTable() : base("NPAPREGSETTINGS", DataTransDs.NPAPREGSETTINGSRow.Columns) { }
    }
  }
}

namespace RegulationEditor.RegulationDsTableAdapters
{
  public class DataTable1TableAdapter : TableAdapter
  {
    /// <summary>
    /// The inner join with NPAPREGDESC yields one row per description line and drops any regulation
    /// that has no description line. For example, a code with three lines in one language gives
    /// three rows, each repeating the same settings. The trailing space lets a WHERE clause or the
    /// ORDER BY be appended directly.
    /// </summary>
    private const string Select = "SELECT s.REGCODE, d.REGDESCROWNUM, d.REGDESCROW, d.REGDESCLANG, s.REGTEXT, s.REGSHORTCUT, s.REGTRUNCATE, s.REGLAYER, s.REGSIZE, " +
      "s.REGMAPTYPE, s.REGLEGENDTYPE, s.REGTEXTPARAMS, s.REGTYPE, s.REGLIBID, t.REGTYPEDESC FROM NPAPREGSETTINGS s " +
      "JOIN NPAPREGDESC d ON d.REGLIBID = s.REGLIBID AND d.REGCODE = s.REGCODE LEFT JOIN NPAPREGTYPES t ON t.REGTYPE = s.REGTYPE ";
    /// <summary>
    /// Orders by code, then language, then line number, so each regulation's lines arrive together
    /// in reading order.
    /// </summary>
    private const string Order = " ORDER BY s.REGCODE, d.REGDESCLANG, d.REGDESCROWNUM";

    /// <summary>
    /// Reads every library and every language without a filter.
    /// </summary>
    public RegulationDs.DataTable1DataTable GetData() => Fill(new RegulationDs.DataTable1DataTable(), Select + Order);

    /// <summary>
    /// Restricts the result to one language and one library.
    /// </summary>
    public RegulationDs.DataTable1DataTable GetRegulations(string REGDESCLANG, decimal REGLIBID) =>
      Fill(new RegulationDs.DataTable1DataTable(), Select + "WHERE d.REGDESCLANG = :REGDESCLANG AND s.REGLIBID = :REGLIBID" + Order, REGDESCLANG, REGLIBID);

    public RegulationDs.DataTable1DataTable GetRegulationsByLangByLibByType(string REGDESCLANG, decimal REGLIBID, decimal REGTYPE) =>
      Fill(new RegulationDs.DataTable1DataTable(), Select + "WHERE d.REGDESCLANG = :REGDESCLANG AND s.REGLIBID = :REGLIBID AND s.REGTYPE = :REGTYPE" + Order,
        REGDESCLANG, REGLIBID, REGTYPE);

    /// <summary>
    /// With no language condition, each code yields one row per description line in every language.
    /// </summary>
    public RegulationDs.DataTable1DataTable GetRegulationsByLibByType(decimal REGLIBID, decimal REGTYPE) =>
      Fill(new RegulationDs.DataTable1DataTable(), Select + "WHERE s.REGLIBID = :REGLIBID AND s.REGTYPE = :REGTYPE" + Order, REGLIBID, REGTYPE);
  }

  public class NPAPREGDESCTableAdapter : TableAdapter
  {
    private const string Select = "SELECT REGLIBID, REGCODE, REGDESCLANG, REGDESCROWNUM, REGDESCROW FROM NPAPREGDESC ";

    /// <summary>
    /// Filters on the same four columns that NPAPREGDESC updates and deletes use, so the result
    /// holds the rows of that one line.
    /// </summary>
    public RegulationDs.NPAPREGDESCDataTable GetDescByCodeByLangByRow(string REGCODE, string REGDESCLANG, decimal REGDESCROWNUM, decimal REGLIBID) =>
      Fill(new RegulationDs.NPAPREGDESCDataTable(), Select + "WHERE REGCODE = :REGCODE AND REGDESCLANG = :REGDESCLANG AND REGDESCROWNUM = :REGDESCROWNUM AND REGLIBID = :REGLIBID",
        REGCODE, REGDESCLANG, REGDESCROWNUM, REGLIBID);

    public RegulationDs.NPAPREGDESCDataTable GetDescByCodeByLang(string REGCODE, string REGDESCLANG, decimal REGLIBID) =>
      Fill(new RegulationDs.NPAPREGDESCDataTable(), Select + "WHERE REGCODE = :REGCODE AND REGDESCLANG = :REGDESCLANG AND REGLIBID = :REGLIBID ORDER BY REGDESCROWNUM",
        REGCODE, REGDESCLANG, REGLIBID);

    /// <summary>
    /// Delegates with its arguments unchanged, so it returns the same result as
    /// GetDescByCodeByLangByRow.
    /// </summary>
    public RegulationDs.NPAPREGDESCDataTable GetDataByLangRowLib(string REGCODE, string REGDESCLANG, decimal REGDESCROWNUM, decimal REGLIBID) =>
      GetDescByCodeByLangByRow(REGCODE, REGDESCLANG, REGDESCROWNUM, REGLIBID);

    /// <summary>
    /// The result is returned as an object. When the code has no lines in that language, MAX yields
    /// SQL NULL, so the result is not a number and must be checked before converting it.
    /// </summary>
    public object GetMaxRow(string REGCODE, decimal REGLIBID, string REGDESCLANG) =>
      Scalar("SELECT MAX(REGDESCROWNUM) FROM NPAPREGDESC WHERE REGCODE = :REGCODE AND REGLIBID = :REGLIBID AND REGDESCLANG = :REGDESCLANG", REGCODE, REGLIBID, REGDESCLANG);
  }

  public class NPAPREGMAPTYPESTableAdapter : TableAdapter
  {
    public RegulationDs.NPAPREGMAPTYPESDataTable GetMapTypes(decimal REGTYPE) =>
      Fill(new RegulationDs.NPAPREGMAPTYPESDataTable(), "SELECT REGMAPTYPE, REGTYPE, REGMAPDESC FROM NPAPREGMAPTYPES WHERE REGTYPE = :REGTYPE ORDER BY REGMAPTYPE", REGTYPE);

    /// <summary>
    /// Returns the description of one map type within one regulation type, or no description when
    /// no row matches.
    /// </summary>
    public object GetMapDesc(decimal REGMAPTYPE, decimal REGTYPE) =>
      Scalar("SELECT REGMAPDESC FROM NPAPREGMAPTYPES WHERE REGMAPTYPE = :REGMAPTYPE AND REGTYPE = :REGTYPE", REGMAPTYPE, REGTYPE);
  }

  public class NPAPREGLEGENDTYPESTableAdapter : TableAdapter
  {
    public RegulationDs.NPAPREGLEGENDTYPESDataTable GetLegendTypes(decimal REGTYPE) =>
      Fill(new RegulationDs.NPAPREGLEGENDTYPESDataTable(), "SELECT REGLEGENDTYPE, REGTYPE, REGLEGENDDESC FROM NPAPREGLEGENDTYPES WHERE REGTYPE = :REGTYPE ORDER BY REGLEGENDTYPE", REGTYPE);

    /// <summary>
    /// Returns the description of one legend type within one regulation type, taken from
    /// NPAPREGLEGENDTYPES.
    /// </summary>
    public object GetLegendDesc(decimal REGLEGENDTYPE, decimal REGTYPE) =>
      Scalar("SELECT REGLEGENDDESC FROM NPAPREGLEGENDTYPES WHERE REGLEGENDTYPE = :REGLEGENDTYPE AND REGTYPE = :REGTYPE", REGLEGENDTYPE, REGTYPE);
  }

  public class NPAPREGSETTINGSTableAdapter : TableAdapter
  {
    /// <summary>
    /// Loads the settings rows stored under one code in one library.
    /// </summary>
    public RegulationDs.NPAPREGSETTINGSDataTable GetRegcode(string REGCODE, decimal REGLIBID) =>
      Fill(new RegulationDs.NPAPREGSETTINGSDataTable(), "SELECT REGLIBID, REGCODE, REGLAYER, REGTYPE, REGSIZE, REGMAPTYPE, REGLEGENDTYPE, REGTEXTPARAMS, REGTEXT, REGSHORTCUT, " +
        "REGTRUNCATE FROM NPAPREGSETTINGS WHERE REGCODE = :REGCODE AND REGLIBID = :REGLIBID", REGCODE, REGLIBID);
  }
}
