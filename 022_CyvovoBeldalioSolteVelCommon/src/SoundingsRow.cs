namespace Cyvovo.Beldalio.SolteVel.Common
{
	/// <summary>
	/// One sounding of a type at a point: the type code (ID), its symbol number, the point (X
	/// northing, Y easting, Z ground level, as stored), its tables, and where it lies on the line
	/// of a section: Alength along it, Blength beside it (left positive).
	/// </summary>
	public class SoundingsRow
	{
		public SoundingsRow(string type)
		{
			ID = type;
		}

		public string ID { get; set; }
		public int SymId { get; set; }
		public long Snr { get; set; }
		public double X { get; set; }
		public double Y { get; set; }
		public double Z { get; set; }
		public double Alength { get; set; }
		public double Blength { get; set; }
		public string Project { get; set; }
		public string SoundingsTable { get; set; }
		public string MeteringsTable { get; set; }
	}
}
