using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Reflection;
using Oracle.ManagedDataAccess.Client;

namespace RegulationEditor
{
  /// <summary>
  /// What the typed DataSets' tables share: their columns by name (a Type after a name gives that
  /// column's type, text otherwise) and rows of the table's row class, so that Select(...) gives
  /// TRow[], the rows read by index and enumerate as TRow, as the designer's typed tables do.
  /// </summary>
  public class TypedDataTable<TRow> : DataTable where TRow : DataRow
  {
    protected TypedDataTable(string name, params object[] columns) : base(name)
    {
      for (int i = 0; i < columns.Length; i++)
      {
        string column = (string)columns[i];
        Type type = typeof(string);
        if (i + 1 < columns.Length && columns[i + 1] is Type) type = (Type)columns[++i];
        Columns.Add(column, type);
      }
    }

    public TRow this[int index] => (TRow)Rows[index];

    public IEnumerator<TRow> GetEnumerator()
    {
      foreach (TRow row in Rows) yield return row;
    }

    protected override Type GetRowType() => typeof(TRow);

    protected override DataRow NewRowFromBuilder(DataRowBuilder builder) =>
      (TRow)Activator.CreateInstance(typeof(TRow), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { builder }, null);

    protected TRow NewTypedRow() => (TRow)NewRow();

    /// <summary>Adds a row of the values given, in column order.</summary>
    protected TRow AddTypedRow(params object[] values)
    {
      TRow row = NewTypedRow();
      row.ItemArray = values;
      Rows.Add(row);
      return row;
    }
  }

  /// <summary>A row of a typed table; a null text column reads as "".</summary>
  public class TypedDataRow : DataRow
  {
    protected TypedDataRow(DataRowBuilder builder) : base(builder) { }

    protected string Text(string column) => this[column] as string ?? "";
  }

  /// <summary>
  /// What the typed DataSets' table adapters share: their connection (set by the caller, or its
  /// connect string), and their statements, each value bound by position to the statement's
  /// :names. The connection is opened for a statement when it is closed, and closed again after.
  /// </summary>
  public class TableAdapter : Component
  {
    public OracleConnection Connection { get; set; } = new OracleConnection();

    protected TTable Fill<TTable>(TTable table, string sql, params object[] values) where TTable : DataTable
    {
      using (OracleDataAdapter adapter = new OracleDataAdapter(Command(sql, values)))
      {
        adapter.Fill(table);
      }
      return table;
    }

    protected int Execute(string sql, params object[] values) => Run(command => command.ExecuteNonQuery(), sql, values);

    protected object Scalar(string sql, params object[] values) => Run(command => command.ExecuteScalar(), sql, values);

    private T Run<T>(Func<OracleCommand, T> run, string sql, object[] values)
    {
      bool closed = Connection.State == ConnectionState.Closed;
      if (closed) Connection.Open();
      try
      {
        using (OracleCommand command = Command(sql, values))
        {
          return run(command);
        }
      }
      finally
      {
        if (closed) Connection.Close();
      }
    }

    private OracleCommand Command(string sql, object[] values)
    {
      OracleCommand command = new OracleCommand(sql, Connection);
      for (int i = 0; i < values.Length; i++)
      {
        command.Parameters.Add("p" + i, values[i] ?? DBNull.Value);
      }
      return command;
    }
  }
}
