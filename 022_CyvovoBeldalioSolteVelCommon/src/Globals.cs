using System.Collections.Generic;
using System.IO;
using VidLibNet;

namespace Cyvovo.Beldalio.SolteVel.Common
{
	/// <summary>
	/// What the dialogs of a session remember between commands: the last project, area, scales,
	/// corners and lines of each kind of drawing. Coordinates are the drawing's (X east, Y north);
	/// scales are the denominators (1000 is 1:1000).
	/// </summary>
	public class Globals
	{
		/// <summary>
		/// The folder of the symbol drawings.
		/// </summary>
		public static string SymbolPath { get; set; } = "";

		public static Language SheetLanguage { get; set; } = Language.Finnish;

		/// <summary>
		/// The folder of the sheet drawings in the sheet language: SymbolPath\Finnish, \Swedish or
		/// \English.
		/// </summary>
		public static string LocalizedSheetSymbolPath { get { return Path.Combine(SymbolPath, SheetLanguage.ToString()); } }

		/// <summary>
		/// The extension of the symbol drawing files.
		/// </summary>
		public string SymbolExtension { get; set; } = "dwg";

		public string DefaultProject { get; set; } = "";
		public string CrossSectionProject { get; set; } = "";

		public string MapProject { get; set; } = "";
		public string MapWorkNumber { get; set; } = "";
		public string MapMetadata { get; set; } = "";
		public int MapScale { get; set; } = 1000;
		public bool MapZoom { get; set; } = true;
		/// <summary>1 no area, 2 the rectangle MapPointLL-MapPointRU, 3 the polygon MapAreaPolyArc.</summary>
		public int MapAreaBordering { get; set; } = 1;
		public PolyArc MapAreaPolyArc { get; set; } = new PolyArc();
		public Point3d MapPointLL { get; set; } = new Point3d();
		public Point3d MapPointRU { get; set; } = new Point3d();
		public bool MapPointsGiven { get; set; }

		public string Dia2MapProject { get; set; } = "";
		public int Dia2MapMarkingScale { get; set; } = 1000;
		public int Dia2MapScaleX { get; set; } = 100;
		public int Dia2MapScaleY { get; set; } = 100;
		public List<SoundingsRow> Dia2MapSoundingsRows { get; set; } = new List<SoundingsRow>();

		public string LineDiagramsProject { get; set; } = "";
		public string LineDiagramsID { get; set; } = "";
		public double LineDiagramsCornerX { get; set; }
		public double LineDiagramsCornerY { get; set; }
		public double LineDiagramsLeft { get; set; } = 10.0;
		public double LineDiagramsRight { get; set; } = 10.0;
		public double LineDiagramsLowerElevation { get; set; }
		public double LineDiagramsUpperElevation { get; set; } = 20.0;
		public int LineDiagramsScaleX { get; set; } = 1000;
		public int LineDiagramsScaleY { get; set; } = 100;
		/// <summary>True: the grid's elevations follow the soundings found.</summary>
		public bool LineDiagramsDefaultElevations { get; set; } = true;
		public Line LineDiagramsSectionLine { get; set; } = new Line(new Point3d(), new Point3d());

		public string PlineDiagramsProject { get; set; } = "";
		public string PlineDiagramsID { get; set; } = "";
		public double PlineDiagramsCornerX { get; set; }
		public double PlineDiagramsCornerY { get; set; }
		public double PlineDiagramsLeft { get; set; } = 10.0;
		public double PlineDiagramsRight { get; set; } = 10.0;
		public double PlineDiagramsLowerElevation { get; set; }
		public double PlineDiagramsUpperElevation { get; set; } = 20.0;
		public int PlineDiagramsScaleX { get; set; } = 1000;
		public int PlineDiagramsScaleY { get; set; } = 100;
		public bool PlineDiagramsDefaultElevations { get; set; } = true;
		public PolyArc PlineDiagramsParc { get; set; } = new PolyArc();

		public string PointDiagramsProject { get; set; } = "";
		public double PointDiagramsCornerX { get; set; }
		public double PointDiagramsCornerY { get; set; }
		public int PointDiagramsScaleX { get; set; } = 100;
		public int PointDiagramsScaleY { get; set; } = 100;
		public double PointDiagramsSelectRadius { get; set; } = 10.0;
		public double PointLocationX { get; set; }
		public double PointLocationY { get; set; }

		public string ProfileDiagramsProject { get; set; } = "";
		public double ProfileDiagramsCornerX { get; set; }
		public double ProfileDiagramsCornerY { get; set; }
		/// <summary>The elevation at the profile grid's corner.</summary>
		public double ProfileDiagramsHeightAtOrigin { get; set; }
		public int ProfileDiagramsScaleX { get; set; } = 1000;
		public int ProfileDiagramsScaleY { get; set; } = 100;
		public int ProfileDiagramsScaleMarkings { get; set; } = 1000;
		public PolyArc ProfileDiagramsPolyArc { get; set; } = new PolyArc();

		public string SheetProject { get; set; } = "";
		/// <summary>1 the soundings in SheetPolyArc, 2 the soundings of SheetSoundingsRows.</summary>
		public int SheetMethod { get; set; } = 2;
		public PolyArc SheetPolyArc { get; set; } = new PolyArc();
		public List<SoundingsRow> SheetSoundingsRows { get; set; } = new List<SoundingsRow>();
		public double SheetCornerX { get; set; }
		public double SheetCornerY { get; set; }
		public int SheetScaleY { get; set; } = 100;
		public bool SheetAutomaticScaleY { get; set; } = true;
		/// <summary>True: the soundings of one point share a sheet.</summary>
		public bool SheetSamePointToOne { get; set; }
	}
}
