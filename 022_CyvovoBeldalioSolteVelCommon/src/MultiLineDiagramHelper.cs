using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;

namespace Cyvovo.Beldalio.SolteVel.Common
{
	/// <summary>
	/// A value at a date, and its comment.
	/// </summary>
	public class GraphPoint
	{
		public DateTime date;
		public double syvyys;
		public string comment;
	}

	/// <summary>
	/// One line of a time graph: its points in date order, its legend label and a tag for the
	/// drawing code (the linetype it gets).
	/// </summary>
	public class LineToDraw
	{
		public object tag;
		public string label = "";
		public List<GraphPoint> pointList = new List<GraphPoint>();
	}

	/// <summary>
	/// Time graphs of observations.
	/// </summary>
	public static class MultiLineDiagramHelper
	{
		/// <summary>
		/// A missing value: below the -9999 that the graphs treat as no data.
		/// </summary>
		public const double Missing = -99999.0;

		/// <summary>
		/// The lines of the rows (a value, the date PVM and KOMMENTTI; ordered by date). With a PAINE
		/// column the value column is the depth of the gauge, and each depth is a line of its
		/// pressures, labelled with the depth; otherwise the one line has the value column's
		/// values. The offset is added to each value; a missing value stays Missing.
		/// </summary>
		public static List<LineToDraw> GetOrderedGraph(DataTable dt, double offset)
		{
			var lines = new List<LineToDraw>();
			if (dt == null)
				return lines;
			bool byDepth = dt.Columns.Contains("PAINE");
			foreach (var group in dt.Rows.Cast<DataRow>().Where(r => !r.IsNull("PVM")).GroupBy(r => byDepth ? r[0].ToString() : ""))
			{
				var line = new LineToDraw();
				if (byDepth && double.TryParse(group.Key, NumberStyles.Float, CultureInfo.CurrentCulture, out double depth))
					line.label = depth.ToString("F2") + " m";
				foreach (DataRow row in group.OrderBy(r => Convert.ToDateTime(r["PVM"])))
				{
					object value = byDepth ? row["PAINE"] : row[0];
					line.pointList.Add(new GraphPoint
					{
						date = Convert.ToDateTime(row["PVM"]),
						syvyys = value is DBNull ? Missing : Convert.ToDouble(value) + offset,
						comment = row.Table.Columns.Contains("KOMMENTTI") ? row["KOMMENTTI"].ToString() : ""
					});
				}
				lines.Add(line);
			}
			return lines;
		}
	}
}
