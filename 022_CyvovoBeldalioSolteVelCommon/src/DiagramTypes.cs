using System;

namespace Cyvovo.Beldalio.SolteVel.Common
{
	/// <summary>
	/// The language of the sheets.
	/// </summary>
	public enum Language
	{
		Finnish = 0,
		Swedish = 1,
		English = 2
	}

	/// <summary>
	/// The kinds of drawing a sounding's diagram goes into.
	/// </summary>
	public enum SoundingsDiagramType
	{
		polyline,
		section,
		crosssection,
		profile,
		line,
		point,
		sheet
	}

	/// <summary>
	/// Text justifications, numbered as GARNOTRO.Base.Drawing.Entity.Text.JustifyType.
	/// </summary>
	public enum JustifyTypes
	{
		BottomLeft = 0
	}

	/// <summary>
	/// A limit on a date column (searchField): from dt1 and until dt2, each unless its Null flag
	/// is set.
	/// </summary>
	public class DateInterval
	{
		public string searchField = "TUTKPVM";
		public DateTime dt1;
		public DateTime dt2;
		public bool dt1Null = true;
		public bool dt2Null = true;
	}

	/// <summary>
	/// A cross section of a road drawing: its line on the map (MapPt1 to MapPt2), the corner of its
	/// grid, the elevation at that corner and the scales (denominators).
	/// </summary>
	public class CrossSectionProperties
	{
		public VidLibNet.Point3d MapPt1 { get; set; }
		public VidLibNet.Point3d MapPt2 { get; set; }
		public VidLibNet.Point3d CrossSectionGridOrigin { get; set; }
		public double ScaleX { get; set; }
		public double ScaleY { get; set; }
		public double HeightAtOrigin { get; set; }
		public int ScaleMarkings { get; set; }
	}

	/// <summary>
	/// Measures on a line.
	/// </summary>
	public static class Geodetic
	{
		/// <summary>
		/// The point (px, py) seen from the line (x1, y1)-(x2, y2): a is the distance along the line
		/// from (x1, y1) to the foot of the perpendicular, b the distance from the line, positive on
		/// the left.
		/// </summary>
		public static void AbLength(double x1, double y1, double x2, double y2, double px, double py, ref double a, ref double b)
		{
			double len = Math.Sqrt((x2 - x1) * (x2 - x1) + (y2 - y1) * (y2 - y1));
			double ux = (x2 - x1) / len, uy = (y2 - y1) / len;
			a = (px - x1) * ux + (py - y1) * uy;
			b = (py - y1) * ux - (px - x1) * uy;
		}
	}

	/// <summary>
	/// Reading a row by a column name that the table may not have.
	/// </summary>
	public static class DataTableUtilities
	{
		/// <summary>
		/// The row's value of the column; "" when the table has no such column.
		/// </summary>
		public static object GetValue(System.Data.DataRow row, string column)
		{
			return row.Table.Columns.Contains(column) ? row[column] : "";
		}
	}
}
