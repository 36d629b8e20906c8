using System.Data;

namespace Cyvovo.Beldalio.SolteVel.Common
{
	/// <summary>
	/// Where the library's messages go.
	/// </summary>
	public interface IErrorHandler
	{
		void ShowMessage(string error);
	}

	/// <summary>
	/// Keeps the windows that stay on top from covering a message.
	/// </summary>
	public class TopMostDisabler
	{
	}

	/// <summary>
	/// The queries the library asks of the caller's database connection.
	/// </summary>
	public interface IDataBaseLink
	{
		/// <summary>
		/// The rows of the query; null when it fails.
		/// </summary>
		DataTable SelectDataTable(string query);

		/// <summary>
		/// The rows of the query as the table destTable of a new DataSet; null when it fails.
		/// </summary>
		DataSet Select(string query, string destTable);
	}
}
