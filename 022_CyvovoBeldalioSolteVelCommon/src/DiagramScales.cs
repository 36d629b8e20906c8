using System.Collections.Generic;

namespace Cyvovo.Beldalio.SolteVel.Common
{
	/// <summary>
	/// The horizontal and vertical scale of the diagrams. A drawn diagram grid carries them as
	/// extended data of XDataApplicationName, one value a scale title, so that they can be picked
	/// up again from the drawing; a scale of 0 is not set.
	/// </summary>
	public class DiagramScales
	{
		public class Scale
		{
			public Scale(string title)
			{
				Title = title;
			}

			public string Title { get; private set; }
			public int Value { get; set; }
		}

		private readonly Scale horizontal = new Scale("VAAKAMITTAKAAVA");
		private readonly Scale vertical = new Scale("PYSTYMITTAKAAVA");

		public static DiagramScales Instance { get; } = new DiagramScales();

		public string XDataApplicationName { get { return "SolteVelMittakaavat"; } }

		public IEnumerable<Scale> All { get { return new[] { horizontal, vertical }; } }

		public int X { get { return horizontal.Value; } }

		public int Y { get { return vertical.Value; } }
	}
}
