using System.Data;

namespace Cyvovo.Beldalio.SolteVel.Common
{
	/// <summary>
	/// The rows of one sounding in InternalDatabase: its location, sounding row, common header
	/// values and the last measurement added.
	/// </summary>
	public class IdbLocationRowPacket
	{
		/// <summary>
		/// The sounding type in lower case, e.g. "pa".
		/// </summary>
		public string InspectionType;
		public InternalDatabase.SO_LOCATIONRow LocationRow;
		public DataRow SoundingRow;
		public InternalDatabase.SO_ALLCOMMONRow AllCommonRow;
		public DataRow LastMeasurementRow;
		public SoilTypeHandler.SoilTypeClass SoilTypeClass;

		/// <summary>
		/// The error text of the location.
		/// </summary>
		public string RowError
		{
			get { return LocationRow.RowError; }
			set { LocationRow.RowError = value; }
		}
	}
}
