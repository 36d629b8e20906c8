using System.Data;

namespace Cyvovo.Beldalio.SolteVel.Common
{
	/// <summary>
	/// The dropped lines of a transfer file as a table: k, Line, Reason, Type.
	/// </summary>
	public class TransferFileDataSet : DataSet
	{
		public DroppedDataTable Dropped { get; } = new DroppedDataTable();

		public TransferFileDataSet()
		{
			Tables.Add(Dropped);
		}

		public class DroppedDataTable : DataTable
		{
			public DroppedDataTable()
				: base("Dropped")
			{
				Columns.Add("k", typeof(int));
				Columns.Add("Line", typeof(string));
				Columns.Add("Reason", typeof(string));
				Columns.Add("Type", typeof(string));
			}
		}
	}
}
