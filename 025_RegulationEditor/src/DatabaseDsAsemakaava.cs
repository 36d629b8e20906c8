/*
 * Defines a typed data set for the VIDKASELI text lines and the VIDKATYPE rows, plus a VIDKADBVER
 * version table that is kept outside the data set. The adapters in the second namespace load whole
 * tables with ordered SELECT statements. They write single rows back with INSERT, UPDATE and
 * DELETE statements whose WHERE clauses name each row's identifying columns. Callers choose which
 * of these statements to run for each row.
 */
using System.Data;

namespace RegulationEditor
{
  /// <summary>The area-plan regulation tables of the database: text lines, drawing descriptions, version.</summary>
  public class DatabaseDsAsemakaava : DataSet
  {
    public DatabaseDsAsemakaava() : base("DatabaseDsAsemakaava")
    {
      // Only two tables are registered. VIDKADBVERDataTable is not added here, and its adapter's
      // GetData returns a separate table instead.
      Tables.Add(new VIDKASELIDataTable());
      Tables.Add(new VIDKATYPEDataTable());
    }

    public VIDKASELIDataTable VIDKASELI => (VIDKASELIDataTable)Tables["VIDKASELI"];
    public VIDKATYPEDataTable VIDKATYPE => (VIDKATYPEDataTable)Tables["VIDKATYPE"];

    public class VIDKASELIDataTable : TypedDataTable<VIDKASELIRow>
    {
      /// <summary>
      /// RIVINO is the only decimal column, and the other five are read through Text.
      /// </summary>
      public VIDKASELIDataTable() : base("VIDKASELI", "KOODI", "RIVINO", typeof(decimal), "ARVO", "RIVI", "KATYPE", "LANG") { }

      /// <summary>
      /// The arguments are passed to AddTypedRow in the same order as the column list in the
      /// constructor above.
      /// </summary>
      public VIDKASELIRow AddVIDKASELIRow(string KOODI, decimal RIVINO, string ARVO, string RIVI, string KATYPE, string LANG) =>
        AddTypedRow(KOODI, RIVINO, ARVO, RIVI, KATYPE, LANG);
    }

    public class VIDKASELIRow : TypedDataRow
    {
      internal VIDKASELIRow(DataRowBuilder builder) : base(builder) { }

      public string KOODI { get => Text("KOODI"); set => this["KOODI"] = value; }
      public decimal RIVINO { get => (decimal)this["RIVINO"]; set => this["RIVINO"] = value; }
      public string ARVO { get => Text("ARVO"); set => this["ARVO"] = value; }
      public string RIVI { get => Text("RIVI"); set => this["RIVI"] = value; }
      public string KATYPE { get => Text("KATYPE"); set => this["KATYPE"] = value; }
      public string LANG { get => Text("LANG"); set => this["LANG"] = value; }
    }

    public class VIDKATYPEDataTable : TypedDataTable<VIDKATYPERow>
    {
      /// <summary>
      /// All seven VIDKATYPE columns are given without a type, and each is read through Text.
      /// </summary>
      public VIDKATYPEDataTable() : base("VIDKATYPE", "KENTTA", "KOODI", "KUVAUS", "VIITE", "TASO", "PIKAVALINTA", "KATKAISUESTO") { }

      public VIDKATYPERow AddVIDKATYPERow(string KENTTA, string KOODI, string KUVAUS, string VIITE, string TASO, string PIKAVALINTA, string KATKAISUESTO) =>
        AddTypedRow(KENTTA, KOODI, KUVAUS, VIITE, TASO, PIKAVALINTA, KATKAISUESTO);
    }

    public class VIDKATYPERow : TypedDataRow
    {
      internal VIDKATYPERow(DataRowBuilder builder) : base(builder) { }

      public string KENTTA { get => Text("KENTTA"); set => this["KENTTA"] = value; }
      public string KOODI { get => Text("KOODI"); set => this["KOODI"] = value; }
      public string KUVAUS { get => Text("KUVAUS"); set => this["KUVAUS"] = value; }
      public string VIITE { get => Text("VIITE"); set => this["VIITE"] = value; }
      public string TASO { get => Text("TASO"); set => this["TASO"] = value; }
      public string PIKAVALINTA { get => Text("PIKAVALINTA"); set => this["PIKAVALINTA"] = value; }
      public string KATKAISUESTO { get => Text("KATKAISUESTO"); set => this["KATKAISUESTO"] = value; }
    }

    /// <summary>
    /// This table is filled only by VIDKADBVERTableAdapter.GetData.
    /// DatabaseDsYleiskaava.VIDKADBVERDataTable derives from it, so both data sets read version
    /// rows with the same three columns.
    /// </summary>
    public class VIDKADBVERDataTable : TypedDataTable<VIDKADBVERRow>
    {
      public VIDKADBVERDataTable() : base("VIDKADBVER", "KATYPE", "VER", "VERINFO") { }
    }

    public class VIDKADBVERRow : TypedDataRow
    {
      internal VIDKADBVERRow(DataRowBuilder builder) : base(builder) { }

      public string KATYPE => Text("KATYPE");
      public string VER => Text("VER");
      public string VERINFO => Text("VERINFO");
    }
  }
}

namespace RegulationEditor.DatabaseDsAsemakaavaTableAdapters
{
  public class VIDKASELITableAdapter : TableAdapter
  {
    /// <summary>
    /// Ordering by KOODI, LANG, RIVINO groups each code's lines by language and then by line
    /// number. The returned value is the table's row count after the fill.
    /// </summary>
    public int Fill(DatabaseDsAsemakaava.VIDKASELIDataTable table) =>
      Fill(table, "SELECT KOODI, RIVINO, ARVO, RIVI, KATYPE, LANG FROM VIDKASELI ORDER BY KOODI, LANG, RIVINO").Rows.Count;

    /// <summary>
    /// The arguments follow the order of the placeholders in the VALUES list.
    /// </summary>
    public int Insert(string KOODI, decimal RIVINO, string ARVO, string RIVI, string KATYPE, string LANG) =>
      Execute("INSERT INTO VIDKASELI (KOODI, RIVINO, ARVO, RIVI, KATYPE, LANG) VALUES (:KOODI, :RIVINO, :ARVO, :RIVI, :KATYPE, :LANG)", KOODI, RIVINO, ARVO, RIVI, KATYPE, LANG);

    /// <summary>
    /// KOODI, RIVINO and LANG identify one text line, and UpdateVidkaseli uses the same three
    /// columns in its WHERE clause.
    /// </summary>
    public int DeleteVidkaseli(string KOODI, decimal RIVINO, string LANG) =>
      Execute("DELETE FROM VIDKASELI WHERE KOODI = :KOODI AND RIVINO = :RIVINO AND LANG = :LANG", KOODI, RIVINO, LANG);

    /// <summary>
    /// The SET values come first and the key values last, matching the placeholder order. Because
    /// KOODI, RIVINO and LANG appear only in the WHERE clause, this method cannot move a line to
    /// another code, number or language; that takes DeleteVidkaseli followed by Insert.
    /// </summary>
    public int UpdateVidkaseli(string ARVO, string RIVI, string KATYPE, string KOODI, decimal RIVINO, string LANG) =>
      Execute("UPDATE VIDKASELI SET ARVO = :ARVO, RIVI = :RIVI, KATYPE = :KATYPE WHERE KOODI = :KOODI AND RIVINO = :RIVINO AND LANG = :LANG", ARVO, RIVI, KATYPE, KOODI, RIVINO, LANG);
  }

  public class VIDKATYPETableAdapter : TableAdapter
  {
    public int Fill(DatabaseDsAsemakaava.VIDKATYPEDataTable table) =>
      Fill(table, "SELECT KENTTA, KOODI, KUVAUS, VIITE, TASO, PIKAVALINTA, KATKAISUESTO FROM VIDKATYPE ORDER BY KOODI").Rows.Count;

    public int Insert(string KENTTA, string KOODI, string KUVAUS, string VIITE, string TASO, string PIKAVALINTA, string KATKAISUESTO) =>
      Execute("INSERT INTO VIDKATYPE (KENTTA, KOODI, KUVAUS, VIITE, TASO, PIKAVALINTA, KATKAISUESTO) VALUES (:KENTTA, :KOODI, :KUVAUS, :VIITE, :TASO, :PIKAVALINTA, :KATKAISUESTO)",
        KENTTA, KOODI, KUVAUS, VIITE, TASO, PIKAVALINTA, KATKAISUESTO);

    /// <summary>
    /// Rows are matched on KENTTA and KOODI together, even though Fill orders by KOODI alone.
    /// KENTTA and KOODI themselves cannot be changed through this statement.
    /// </summary>
    public int UpdateVidkatype(string KUVAUS, string VIITE, string TASO, string PIKAVALINTA, string KATKAISUESTO, string KENTTA, string KOODI) =>
      Execute("UPDATE VIDKATYPE SET KUVAUS = :KUVAUS, VIITE = :VIITE, TASO = :TASO, PIKAVALINTA = :PIKAVALINTA, KATKAISUESTO = :KATKAISUESTO WHERE KENTTA = :KENTTA AND KOODI = :KOODI",
        KUVAUS, VIITE, TASO, PIKAVALINTA, KATKAISUESTO, KENTTA, KOODI);
  }

  public class VIDKADBVERTableAdapter : TableAdapter
  {
    /// <summary>
    /// Each call builds and returns a new table, so repeated calls never add to an earlier result.
    /// </summary>
    public DatabaseDsAsemakaava.VIDKADBVERDataTable GetData() =>
      Fill(new DatabaseDsAsemakaava.VIDKADBVERDataTable(), "SELECT KATYPE, VER, VERINFO FROM VIDKADBVER");
  }
}
