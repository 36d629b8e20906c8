using System.Collections.Generic;
using System.Data;
using System.IO;

namespace Cyvovo.Beldalio.SolteVel.Common
{
	/// <summary>
	/// Sounding types, their labels, code lists and Infra transfer formats, from the data file
	/// SoundingTypes.xml beside this assembly.
	/// </summary>
	public class SoundingTypeSelector
	{
		/// <summary>
		/// Infra transfer formats of this database version.
		/// </summary>
		private const string DbVersion = "18.00.16";

		public DataSet DataSet { get; private set; }

		/// <summary>
		/// Lower-case sounding type → label.
		/// </summary>
		public Dictionary<string, string> Labels { get; private set; } = new Dictionary<string, string>();

		public InfraTransferMap InfraTransferMap { get; private set; }

		public SoundingTypeSelector()
		{
			DataSet = new DataSet();
			DataSet.ReadXml(Path.Combine(Path.GetDirectoryName(typeof(SoundingTypeSelector).Assembly.Location), "SoundingTypes.xml"));
			foreach (DataRow row in DataSet.Tables["SO_TABLE_DEF"].Rows)
				Labels[row["ID"].ToString().ToLower()] = row["LABEL"].ToString();
			InfraTransferMap = new InfraTransferMap(DataSet.Tables["SO_INFRA_TRANSFER"], DataSet.Tables["SO_INFRA_TRANSFER_LB"], DbVersion);
		}

		/// <summary>
		/// The VALUE of the end type (PAATTYMISTAPA) with this code, "0" for an unknown code.
		/// </summary>
		public string GetEndTypeInt(string key)
		{
			foreach (DataRow row in DataSet.Tables["SO_COLS_DATA"].Select("SO_COLUMN = 'PAATTYMISTAPA'"))
			{
				if (row["CODE"].ToString() == key)
					return row["VALUE"].ToString();
			}
			return "0";
		}
	}
}
