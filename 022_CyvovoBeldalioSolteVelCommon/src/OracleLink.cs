using System;
using System.Collections.Generic;
using System.Data;
using Oracle.ManagedDataAccess.Client;

namespace Cyvovo.Beldalio.SolteVel.Common
{
	/// <summary>
	/// One connection to the soundings database. Failures go to the error handler, not thrown:
	/// callers check the return values.
	/// </summary>
	public class OracleLink
	{
		private readonly IErrorHandler errorHandler;
		private OracleConnection oc;
		private string user = "";
		private string password = "";
		private string datasource = "";

		public OracleLink(IErrorHandler errorHandler)
		{
			this.errorHandler = errorHandler;
		}

		/// <summary>
		/// True: Connect() logs in as the user of this process, without user and password.
		/// </summary>
		public bool UseOSAuthentication { get; set; }

		public void SetUser(string user) { this.user = user; }
		public void SetPassword(string password) { this.password = password; }
		public void SetDatasource(string datasource) { this.datasource = datasource; }

		public bool Connected { get { return oc != null && oc.State == ConnectionState.Open; } }

		/// <summary>
		/// Connects with the user, password and data source set (or as the user of this process).
		/// </summary>
		public bool Connect()
		{
			string login = UseOSAuthentication ? "Integrated Security=SSPI" : "User Id=" + user + ";Password=" + password;
			return Connect("pooling = true;" + login + ";Data Source=" + datasource);
		}

		/// <summary>
		/// Drops the connection held and opens one with the connect string; false, and the reason
		/// to the error handler, when it cannot.
		/// </summary>
		public bool Connect(string connectString)
		{
			Disconnect();
			try
			{
				oc = new OracleConnection(connectString);
				oc.Open();
				return true;
			}
			catch (Exception ex)
			{
				oc = null;
				errorHandler.ShowMessage("Tietokantayhteys epäonnistui: " + ex.Message);
				return false;
			}
		}

		public void Disconnect()
		{
			if (oc != null)
				oc.Dispose();
			oc = null;
		}

		/// <summary>
		/// The rows of the query, with the values of its :name parameters, as the table srcTable of
		/// a new DataSet; null, and the reason to the error handler, when it fails.
		/// </summary>
		public DataSet Select(string query, string srcTable, params OracleParameter[] parameters)
		{
			if (!Connected)
			{
				errorHandler.ShowMessage("Ei tietokantayhteyttä.");
				return null;
			}
			var ds = new DataSet();
			try
			{
				using (var command = new OracleCommand(query, oc))
				{
					foreach (OracleParameter parameter in parameters)
						command.Parameters.Add(parameter);
					using (var adapter = new OracleDataAdapter(command))
						adapter.Fill(ds, srcTable);
				}
				return ds;
			}
			catch (Exception ex)
			{
				errorHandler.ShowMessage(ex.Message + "\n" + query);
				return null;
			}
		}

		/// <summary>
		/// The tables of the user whose names end in "_" + kind (as "PA_SOUNDING" for "SOUNDING").
		/// </summary>
		public List<string> GetSupportedTableNames(string kind)
		{
			var names = new List<string>();
			DataSet ds = Select("select table_name from user_tables order by table_name", "USER_TABLES");
			if (ds != null)
				foreach (DataRow row in ds.Tables[0].Rows)
					if (row[0].ToString().EndsWith("_" + kind, StringComparison.OrdinalIgnoreCase))
						names.Add(row[0].ToString().ToUpperInvariant());
			return names;
		}
	}
}
