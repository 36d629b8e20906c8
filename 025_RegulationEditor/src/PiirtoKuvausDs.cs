/*
 * Defines four data sets, each holding one table of drawing descriptions with the same three
 * columns. All four tables take their schema from PiirtoKuvausRow.Columns, and their row classes
 * derive from PiirtoKuvausRow, so a code, its description and its picture are read the same way
 * from every list. Each data set registers its table in the constructor and fetches it back by the
 * same name through a typed property. Rows are created with the table's New method and must then
 * be added with its Add method.
 */
using System.Data;

namespace RegulationEditor
{
  /// <summary>
  /// A row of a drawing-description list (the XML files beside the program): the drawing code,
  /// its description ("code text") and the picture under images/ that shows it.
  /// </summary>
  public class PiirtoKuvausRow : TypedDataRow
  {
    /// <summary>
    /// PiirtoKoodi is an int column, while PiirtoKuvaus and PiirtoKuva carry no type and are read
    /// through Text.
    /// </summary>
    internal static readonly object[] Columns = { "PiirtoKoodi", typeof(int), "PiirtoKuvaus", "PiirtoKuva" };

    /// <summary>
    /// The constructor is protected, so only the four derived row classes can create these rows.
    /// </summary>
    protected PiirtoKuvausRow(DataRowBuilder builder) : base(builder) { }

    /// <summary>
    /// The getter unboxes straight to int, so a DBNull value throws InvalidCastException.
    /// </summary>
    public int PiirtoKoodi { get => (int)this["PiirtoKoodi"]; set => this["PiirtoKoodi"] = value; }
    public string PiirtoKuvaus { get => Text("PiirtoKuvaus"); set => this["PiirtoKuvaus"] = value; }
    public string PiirtoKuva { get => Text("PiirtoKuva"); set => this["PiirtoKuva"] = value; }
  }

  /// <summary>The list of SelitysosanPiirtoKuvausMuut.xml.</summary>
  public class SelitysosanPiirtoKuvausMuutDs : DataSet
  {
    /// <summary>
    /// The data set name and the table name are what DataSet XML reading and writing use for the
    /// root element and for each row's element name.
    /// </summary>
    public SelitysosanPiirtoKuvausMuutDs() : base("SelitysosanPiirtoKuvausMuutDs") { Tables.Add(new SelitysosanPiirtoKuvausMuutDataTable()); }

    /// <summary>
    /// The lookup string must equal the name given to the table's base constructor; otherwise
    /// Tables returns null.
    /// </summary>
    public SelitysosanPiirtoKuvausMuutDataTable SelitysosanPiirtoKuvausMuut => (SelitysosanPiirtoKuvausMuutDataTable)Tables["SelitysosanPiirtoKuvausMuut"];

    public class SelitysosanPiirtoKuvausMuutDataTable : TypedDataTable<SelitysosanPiirtoKuvausMuutRow>
    {
      /// <summary>
      /// All four tables share this one column array, so a change to it alters every
      /// drawing-description list at once.
      /// </summary>
      public SelitysosanPiirtoKuvausMuutDataTable() : base("SelitysosanPiirtoKuvausMuut", PiirtoKuvausRow.Columns) { }

      /// <summary>
      /// The row exists only after AddSelitysosanPiirtoKuvausMuutRow puts it into Rows, so fill its
      /// columns in between the two calls.
      /// </summary>
      public SelitysosanPiirtoKuvausMuutRow NewSelitysosanPiirtoKuvausMuutRow() => NewTypedRow();
      public void AddSelitysosanPiirtoKuvausMuutRow(SelitysosanPiirtoKuvausMuutRow row) => Rows.Add(row);
    }

    public class SelitysosanPiirtoKuvausMuutRow : PiirtoKuvausRow
    {
      internal SelitysosanPiirtoKuvausMuutRow(DataRowBuilder builder) : base(builder) { }
    }
  }

  /// <summary>The list of SelitysosanPiirtoKuvausViiva.xml.</summary>
  public class SelitysosanPiirtoKuvausViivaDs : DataSet
  {
    public SelitysosanPiirtoKuvausViivaDs() : base("SelitysosanPiirtoKuvausViivaDs") { Tables.Add(new SelitysosanPiirtoKuvausViivaDataTable()); }

    public SelitysosanPiirtoKuvausViivaDataTable SelitysosanPiirtoKuvausViiva => (SelitysosanPiirtoKuvausViivaDataTable)Tables["SelitysosanPiirtoKuvausViiva"];

    public class SelitysosanPiirtoKuvausViivaDataTable : TypedDataTable<SelitysosanPiirtoKuvausViivaRow>
    {
      public SelitysosanPiirtoKuvausViivaDataTable() : base("SelitysosanPiirtoKuvausViiva", PiirtoKuvausRow.Columns) { }

      public SelitysosanPiirtoKuvausViivaRow NewSelitysosanPiirtoKuvausViivaRow() => NewTypedRow();
      public void AddSelitysosanPiirtoKuvausViivaRow(SelitysosanPiirtoKuvausViivaRow row) => Rows.Add(row);
    }

    public class SelitysosanPiirtoKuvausViivaRow : PiirtoKuvausRow
    {
      internal SelitysosanPiirtoKuvausViivaRow(DataRowBuilder builder) : base(builder) { }
    }
  }

  /// <summary>The list of KartanPiirtoKuvausMuut.xml.</summary>
  public class KartanPiirtoKuvausMuutDs : DataSet
  {
    public KartanPiirtoKuvausMuutDs() : base("KartanPiirtoKuvausMuutDs") { Tables.Add(new KartanPiirtoKuvausMuutDataTable()); }

    public KartanPiirtoKuvausMuutDataTable KartanPiirtoKuvausMuut => (KartanPiirtoKuvausMuutDataTable)Tables["KartanPiirtoKuvausMuut"];

    public class KartanPiirtoKuvausMuutDataTable : TypedDataTable<KartanPiirtoKuvausMuutRow>
    {
      public KartanPiirtoKuvausMuutDataTable() : base("KartanPiirtoKuvausMuut", PiirtoKuvausRow.Columns) { }

      public KartanPiirtoKuvausMuutRow NewKartanPiirtoKuvausMuutRow() => NewTypedRow();
      public void AddKartanPiirtoKuvausMuutRow(KartanPiirtoKuvausMuutRow row) => Rows.Add(row);
    }

    public class KartanPiirtoKuvausMuutRow : PiirtoKuvausRow
    {
      internal KartanPiirtoKuvausMuutRow(DataRowBuilder builder) : base(builder) { }
    }
  }

  /// <summary>The list of KartanPiirtoKuvausViiva.xml.</summary>
  public class KartanPiirtoKuvausViivaDs : DataSet
  {
    public KartanPiirtoKuvausViivaDs() : base("KartanPiirtoKuvausViivaDs") { Tables.Add(new KartanPiirtoKuvausViivaDataTable()); }

    public KartanPiirtoKuvausViivaDataTable KartanPiirtoKuvausViiva => (KartanPiirtoKuvausViivaDataTable)Tables["KartanPiirtoKuvausViiva"];

    public class KartanPiirtoKuvausViivaDataTable : TypedDataTable<KartanPiirtoKuvausViivaRow>
    {
      public KartanPiirtoKuvausViivaDataTable() : base("KartanPiirtoKuvausViiva", PiirtoKuvausRow.Columns) { }

      public KartanPiirtoKuvausViivaRow NewKartanPiirtoKuvausViivaRow() => NewTypedRow();
      public void AddKartanPiirtoKuvausViivaRow(KartanPiirtoKuvausViivaRow row) => Rows.Add(row);
    }

    public class KartanPiirtoKuvausViivaRow : PiirtoKuvausRow
    {
      internal KartanPiirtoKuvausViivaRow(DataRowBuilder builder) : base(builder) { }
    }
  }
}
