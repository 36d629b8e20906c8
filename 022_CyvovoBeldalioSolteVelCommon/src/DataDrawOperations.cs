using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using GARNOTRO.Base.Drawing;
using VidLibNet;
using Text = GARNOTRO.Base.Drawing.Entity.Text;

namespace Cyvovo.Beldalio.SolteVel.Common
{
	/// <summary>
	/// Draws the map symbols of soundings.
	/// </summary>
	public class DataDrawOperations
	{
		private readonly DataBaseOperations dbOps;
		private readonly AutocadInterface aci = new AutocadInterface();

		public DataDrawOperations(DataBaseOperations dbOps)
		{
			this.dbOps = dbOps;
		}

		/// <summary>
		/// The extended data that ties a drawn object to its sounding: application SolteVel,
		/// PROJEKTI, SNR, LAJI (the symbol number) and ID (the type).
		/// </summary>
		public static List<Xdata> SoundingXdata(SoundingsRow row)
		{
			return new List<Xdata>
			{
				new Xdata("SolteVel", "PROJEKTI", Xdata.Types.VALUE_STRING, row.Project),
				new Xdata("SolteVel", "SNR", Xdata.Types.VALUE_STRING, row.Snr.ToString()),
				new Xdata("SolteVel", "LAJI", Xdata.Types.VALUE_STRING, row.SymId.ToString()),
				new Xdata("SolteVel", "ID", Xdata.Types.VALUE_STRING, row.ID)
			};
		}

		/// <summary>
		/// Each sounding's symbol (the block of its symbol number from the symbol folder, scaled to
		/// the map scale) at its point on layer G0{symbol}T, and the texts the map options ask for
		/// beside it on layer G0{symbol}X: point id, ground level, termination and its level, year,
		/// coordinates, and the project or work number above. All carry the sounding's extended
		/// data.
		/// </summary>
		public void DrawSoundingsMapSymbols(List<SoundingsRow> rows, NpSOptionsDs options, SoundingTypeSelector st)
		{
			Globals g = dbOps.Globals;
			NpSOptionsDs.MapRow map = options.Map[0];
			double scale = g.MapScale / 1000.0, height = 2.0 * scale;
			var pairs = new List<GeomRenderPair>();
			foreach (var type in rows.GroupBy(r => r.ID))
			{
				string list = string.Join(",", type.Select(r => "('" + r.Project.Replace("'", "''") + "'," + r.Snr + ")"));
				DataTable headers = DataBaseOperations.GetSoundingDataSetForDraw(list, type.Key, st, g.MapMetadata).Tables[st.Soundings[type.Key]];
				foreach (SoundingsRow row in type)
				{
					DataRow header = headers.Rows.Cast<DataRow>().FirstOrDefault(h => h["PROJEKTI"].ToString() == row.Project && Convert.ToInt64(h["SNR"]) == row.Snr);
					List<Xdata> xdata = SoundingXdata(row);
					var at = new Point3d(row.Y, row.X, row.Z);
					var block = new GARNOTRO.Base.Drawing.Entity.Block(at, Path.Combine(Globals.SymbolPath, row.SymId + "." + g.SymbolExtension), scale, scale, 0.0);
					pairs.Add(new GeometryPacket(block, new RenderSettings("G0" + row.SymId + "T"), xdata));

					var texts = new List<string>();
					string Column(string name) => header == null ? "" : DataBaseOperations.CheckStringColumn(headers, name, headers.Rows.IndexOf(header), "");
					if (map.PointId) texts.Add(Column("PTUNNUS"));
					if (map.GroundLevel) texts.Add(row.Z.ToString("F2"));
					double depth = DataBaseOperations.CheckDoubleAndConvert(header == null ? null : header["PAATTYMISSYV"], double.NaN);
					if (map.Termination) texts.Add(Column("PAATTYMISTAPA") + (map.TerminationLevel && !double.IsNaN(depth) ? " " + (row.Z - depth).ToString("F2") : ""));
					else if (map.TerminationLevel && !double.IsNaN(depth)) texts.Add((row.Z - depth).ToString("F2"));
					if (map.YearText && header != null && header["TUTKPVM"] is DateTime date) texts.Add(date.Year.ToString());
					if (map.Coordinates) texts.Add(row.X.ToString("F2") + " " + row.Y.ToString("F2"));
					var rs = new RenderSettings("G0" + row.SymId + "X");
					double y = at.Y + height * 0.5;
					foreach (string text in texts.Where(t => t.Trim() != ""))
					{
						pairs.Add(new GeometryPacket(new Text(text, new Point3d(at.X + 2.0 * scale, y, at.Z), height), rs, xdata));
						y -= 1.5 * height;
					}
					string above = map.ProjOrWork == 1 ? row.Project : map.ProjOrWork == 2 || map.WorkAbove ? Column("LAHDETYO") : "";
					if (above != "")
					{
						var t = new Text(above, new Point3d(at.X, at.Y + 2.0 * scale, at.Z), height);
						t.Justify = Text.JustifyType.Middle;
						pairs.Add(new GeometryPacket(t, rs, xdata));
					}
				}
			}
			aci.Renderer.Draw(pairs);
		}
	}
}
