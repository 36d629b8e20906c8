namespace Cyvovo.Beldalio.SolteVel.Common
{
	public class SoilTypeHandler
	{
		/// <summary>
		/// Local (Finnish) soil type codes, or ISO 14688 codes when the sounding's standard names ISO.
		/// </summary>
		public enum SoilTypeClass
		{
			LocalSoilType,
			Iso
		}
	}
}
