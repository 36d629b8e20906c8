using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using GARNOTRO.Base.Drawing;
using VidLibNet;
using Text = GARNOTRO.Base.Drawing.Entity.Text;

namespace Cyvovo.Beldalio.SolteVel.Common
{
	/// <summary>
	/// One sounding's diagram: its rows and how its values are scaled.
	/// </summary>
	public class GeoImage
	{
		/// <summary>
		/// The depth axis: gaINZ, down the drawing's Y axis (up the Z axis in 3D).
		/// </summary>
		public enum Axis
		{
			gaINZ
		}

		internal SoundingsRow Row;
		internal DataRow Header;
		internal DataTable Measures, Interpretation, Granularity, Project, TableDefinitions, Metadata;
		internal RenderSettings Settings;
		internal string Label;
		internal bool Show = true;
		internal string ValueColumn;
		internal double ValueMax = 1.0;

		/// <summary>
		/// The deepest depth of its measurements or of its end.
		/// </summary>
		internal double Depth
		{
			get
			{
				double depth = DataBaseOperations.CheckDoubleAndConvert(Header.Table.Columns.Contains("PAATTYMISSYV") ? Header["PAATTYMISSYV"] : null, 0);
				foreach (DataRow r in Measures.Rows)
					foreach (string c in new[] { "SYVYYS", "SYVYYS2" })
						if (Measures.Columns.Contains(c))
							depth = Math.Max(depth, DataBaseOperations.CheckDoubleAndConvert(r[c], 0));
				return depth;
			}
		}
	}

	/// <summary>
	/// Draws sounding diagrams: on the map at the soundings (flat, or upright in 3D), side by side
	/// at a point, along a section's line or a profile, in a cross section and on sheets. A diagram
	/// is the sounding's depth axis from its ground level, the curve of its values (the first of
	/// ValueColumns its measurements have, as a share of the value range), its soil types and
	/// their borders, the interpreted soil types, samples, the groundwater level, the end and the
	/// texts the diagram options ask for. Drawing units: a paper millimetre is horizontal scale /
	/// 1000 units, a metre of height horizontal scale / vertical scale units (the drawing's length
	/// unit being a metre); sheets are in paper millimetres.
	/// </summary>
	public class GeoImageHandler
	{
		public delegate bool ErrorEncounteredEvent(string message, Exception e);

		/// <summary>
		/// A diagram that could not be drawn; the others are drawn.
		/// </summary>
		public event ErrorEncounteredEvent ErrorEncountered;

		/// <summary>
		/// What has been written at each sounding number in this drawing: texts, point ids, side
		/// distances and years, so that a point's several soundings write them once.
		/// </summary>
		public Dictionary<string, List<string>> snrTextMarkings = new Dictionary<string, List<string>>();
		public Dictionary<string, string> snrPointIds = new Dictionary<string, string>();
		public Dictionary<string, List<double>> bLenghtsMarkings = new Dictionary<string, List<double>>();
		public Dictionary<string, List<double>> yearTextMarkings = new Dictionary<string, List<double>>();

		/// <summary>
		/// The value columns a diagram draws, the first its measurements have.
		/// </summary>
		private static readonly string[] ValueColumns = { "PUOLIKIERROKSET", "LYONNIT", "KARKIVASTUS", "KOKONAISVASTUS", "LEIKKAUSLUJUUS", "AIKA", "NOPEUS", "PAINE" };

		private readonly AutocadInterface aci;
		private readonly RenderSettings rs;
		private readonly DataTable soilTypes, soilSymbols;
		private readonly List<GeoImage> images = new List<GeoImage>();
		private readonly Dictionary<string, double> ranges = new Dictionary<string, double>();
		private Globals g = new Globals();
		private double mm = 1.0, yPerMetre = 10.0;
		private double lower, upper, length;

		public GeoImageHandler(AutocadInterface aci, RenderSettings rs, DataTable soilTypes, DataTable soilSymbols)
		{
			this.aci = aci;
			this.rs = rs;
			this.soilTypes = soilTypes;
			this.soilSymbols = soilSymbols;
		}

		/// <summary>
		/// True: map diagrams are drawn upright at the soundings' true elevations.
		/// </summary>
		public bool Dia2Map3D { get; set; }
		public NpSOptionsDs DrawOptions { get; set; } = new NpSOptionsDs();
		public GeoImage.Axis DepthAxisMode { get; set; }
		public SoundingsDiagramType DiagramType { get; set; }

		/// <summary>
		/// X: the width of a diagram's value range in paper centimetres; Y: a tenth of the height of
		/// a metre (1 for the scale's own); Z: twice the height of a metre upright in 3D.
		/// </summary>
		public Point3d ScaleVector { get; set; } = new Point3d(2.0, 0.1, 2.0);

		/// <summary>
		/// Where elevation 0 of the diagrams drawn next lies (their first one's axis in X).
		/// </summary>
		public Point3d DrawPoint { get; set; } = new Point3d();

		/// <summary>
		/// The station of a cross section, written under its diagrams when known.
		/// </summary>
		public double? StationNumber { get; set; }

		public void SetGlobals(ref Globals g)
		{
			this.g = g;
		}

		/// <summary>
		/// Takes the scales of the kind of drawing from the session's settings.
		/// </summary>
		public void SetScales(ref Globals g, SoundingsDiagramType type)
		{
			this.g = g;
			switch (type)
			{
				case SoundingsDiagramType.section: Scales(g.Dia2MapMarkingScale, g.Dia2MapScaleY); break;
				case SoundingsDiagramType.line: Scales(g.LineDiagramsScaleX, g.LineDiagramsScaleY); break;
				case SoundingsDiagramType.polyline: Scales(g.PlineDiagramsScaleX, g.PlineDiagramsScaleY); break;
				case SoundingsDiagramType.profile: Scales(g.ProfileDiagramsScaleX, g.ProfileDiagramsScaleY); break;
				case SoundingsDiagramType.point: Scales(g.PointDiagramsScaleX, g.PointDiagramsScaleY); break;
				case SoundingsDiagramType.sheet: Scales(1000, g.SheetScaleY); break;
			}
		}

		private void Scales(double horizontal, double vertical)
		{
			mm = horizontal / 1000.0;
			yPerMetre = horizontal / vertical;
		}

		/// <summary>
		/// Forgets the diagrams added.
		/// </summary>
		public void Clear()
		{
			images.Clear();
		}

		/// <summary>
		/// X: the width of the value range, Y: the height of a metre, Z: the height of a metre
		/// upright in 3D; drawing units.
		/// </summary>
		public Point3d GetTotalScaleVector()
		{
			return new Point3d(ScaleVector.X * 10.0 * mm, ScaleVector.Y * 10.0 * yPerMetre, ScaleVector.Z * 0.5);
		}

		/// <summary>
		/// Adds the sounding's diagram: its header row, its tables (measurements, interpreted soil
		/// types, granularity, project, table definitions, metadata; any may be missing or null),
		/// drawn with settings (or on layer G0{symbol}D when null). determineRanges sets its type's
		/// value range from it; otherwise the range of the type's last diagram that set one is
		/// kept. show false draws a 3D diagram as its axis only.
		/// </summary>
		public void AddGeoImage(DataRow header, RenderSettings settings, DataTable[] tables, SoundingsRow row, bool determineRanges, string label, bool is3d = false, bool show = true)
		{
			DataTable Table(int i) => tables.Length > i ? tables[i] : null;
			var image = new GeoImage { Row = row, Header = header, Settings = settings, Label = label, Show = show || !is3d };
			image.Measures = Table(0) ?? header.Table.Clone();
			image.Interpretation = Table(1);
			image.Granularity = Table(2);
			image.Project = Table(3);
			image.TableDefinitions = Table(4);
			image.Metadata = Table(5);
			image.ValueColumn = ValueColumns.FirstOrDefault(c => image.Measures.Columns.Contains(c));
			if (image.ValueColumn != null)
			{
				if (determineRanges || !ranges.ContainsKey(row.ID))
				{
					double max = image.Measures.Rows.Cast<DataRow>().Select(r => DataBaseOperations.CheckDoubleAndConvert(r[image.ValueColumn], 0)).DefaultIfEmpty(0).Max();
					ranges[row.ID] = Nice(max);
				}
				image.ValueMax = ranges[row.ID];
			}
			images.Add(image);
		}

		/// <summary>
		/// The value rounded up to 1, 2 or 5 times a power of ten.
		/// </summary>
		private static double Nice(double value)
		{
			if (value <= 0)
				return 1.0;
			double power = Math.Pow(10, Math.Floor(Math.Log10(value)));
			foreach (double step in new[] { 1.0, 2.0, 5.0, 10.0 })
				if (step * power >= value)
					return step * power;
			return 10 * power;
		}

		public void DrawGeoImages(bool is3d)
		{
			DrawGeoImages(null, is3d, null);
		}

		/// <summary>
		/// Draws the diagrams added (with settings when given): on the map at DrawPoint, at a point
		/// or on a sheet side by side from it, on a section or profile at their distance along it.
		/// </summary>
		public void DrawGeoImages(RenderSettings settings, bool is3d, CrossSectionProperties csp)
		{
			Point3d total = GetTotalScaleVector();
			for (int i = 0; i < images.Count; i++)
			{
				GeoImage image = images[i];
				double x0 = DrawPoint.X;
				if (DiagramType == SoundingsDiagramType.point || DiagramType == SoundingsDiagramType.sheet)
					x0 += i * (total.X + 15.0 * mm);
				else if (DiagramType != SoundingsDiagramType.section)
					x0 += image.Row.Alength;
				try
				{
					aci.Renderer.Draw(is3d ? Draw3d(image, total) : Draw(image, x0, total.X, settings ?? image.Settings));
				}
				catch (Exception e)
				{
					if (ErrorEncountered == null || !ErrorEncountered("\n" + image.Row.ID + " " + image.Row.Project + "/" + image.Row.Snr, e))
						throw;
				}
			}
		}

		private double Y(double elevation)
		{
			return DrawPoint.Y + elevation * yPerMetre;
		}

		private static List<Xdata> SoundingXdata(GeoImage image)
		{
			return DataDrawOperations.SoundingXdata(image.Row);
		}

		/// <summary>
		/// The flat diagram with its axis at x0.
		/// </summary>
		private List<GeomRenderPair> Draw(GeoImage image, double x0, double width, RenderSettings settings)
		{
			NpSOptionsDs.DiagramRow o = DrawOptions.Diagram[0];
			var pairs = new List<GeomRenderPair>();
			var layer = settings ?? new RenderSettings("G0" + image.Row.SymId + "D");
			List<Xdata> xdata = SoundingXdata(image);
			double z = image.Row.Z, depth = image.Depth, h = 2.0 * mm, bottom = Y(z - depth);
			string snr = image.Row.Snr.ToString();
			void Add(VidLibNet.Geometry geometry, RenderSettings with = null) => pairs.Add(new GeometryPacket(geometry, with ?? layer, xdata));
			void Write(string text, double x, double y, Text.JustifyType justify, double height = 0)
			{
				var t = new Text(text, new Point3d(x, y, 0), height > 0 ? height : h);
				t.Justify = justify;
				Add(t);
			}
			bool Once(Dictionary<string, List<string>> marks, string text)
			{
				if (!marks.ContainsKey(snr)) marks[snr] = new List<string>();
				if (marks[snr].Contains(text)) return false;
				marks[snr].Add(text);
				return true;
			}

			Add(new Line(new Point3d(x0, Y(z), 0), new Point3d(x0, bottom, 0)));
			Add(new Line(new Point3d(x0 - 2 * mm, Y(z), 0), new Point3d(x0 + 2 * mm, Y(z), 0)));
			var above = new List<string>();
			if (o.GroudLevel) above.Add(z.ToString("F2"));
			if (o.Identifications)
			{
				string id = image.Header.Table.Columns.Contains("PTUNNUS") && !image.Header.IsNull("PTUNNUS") ? image.Header["PTUNNUS"].ToString() : image.Label;
				snrPointIds[snr] = id;
				if (Once(snrTextMarkings, id)) above.Add(id);
			}
			if (o.YearText && image.Header.Table.Columns.Contains("TUTKPVM") && image.Header["TUTKPVM"] is DateTime date)
			{
				if (!yearTextMarkings.ContainsKey(snr)) yearTextMarkings[snr] = new List<double>();
				if (!yearTextMarkings[snr].Contains(date.Year)) { yearTextMarkings[snr].Add(date.Year); above.Add(date.Year.ToString()); }
			}
			if (StationNumber.HasValue) above.Add("PL " + StationNumber.Value.ToString("F2"));
			for (int i = 0; i < above.Count; i++)
				Write(above[i], x0, Y(z) + (1.0 + 1.5 * i) * h, Text.JustifyType.Middle);

			if (image.ValueColumn != null)
			{
				// Each value holds from the depth before it down to its own.
				var curve = new PolyLine();
				double previous = 0;
				foreach (DataRow r in image.Measures.Rows)
				{
					double d = DataBaseOperations.CheckDoubleAndConvert(r["SYVYYS"], previous);
					double x = x0 + Math.Min(1.0, DataBaseOperations.CheckDoubleAndConvert(r[image.ValueColumn], 0) / image.ValueMax) * width;
					curve.Append(new Point3d(x, Y(z - previous), 0));
					curve.Append(new Point3d(x, Y(z - d), 0));
					previous = d;
				}
				if (curve.Count > 1) Add(curve);
				if (o.SoundingsScales) Write(image.ValueMax.ToString(CultureInfo.CurrentCulture), x0 + width, Y(z) + 0.5 * h, Text.JustifyType.BottomLeft, 0.75 * h);
			}

			if (o.EstimatedSoilTypes) SoilTexts(image.Measures, x0 - mm, z, Text.JustifyType.TopRight, o.SoilTypeBorder ? x0 - 3 * mm : double.NaN, Add, Write);
			if (o.InterpretatedSoilTypes && image.Interpretation != null) SoilTexts(image.Interpretation, x0 + width + mm, z, Text.JustifyType.TopLeft, double.NaN, Add, Write);

			if (image.Measures.Columns.Contains("SYVYYS2"))
				foreach (DataRow r in image.Measures.Rows)
				{
					double d1 = DataBaseOperations.CheckDoubleAndConvert(r["SYVYYS"], 0), d2 = DataBaseOperations.CheckDoubleAndConvert(r["SYVYYS2"], d1);
					var box = new PolyLine();
					foreach (var p in new[] { new[] { 0.0, d1 }, new[] { 2.0, d1 }, new[] { 2.0, d2 }, new[] { 0.0, d2 } })
						box.Append(new Point3d(x0 + p[0] * mm, Y(z - p[1]), 0));
					box.MakeClosed();
					Add(box);
					if (r.Table.Columns.Contains("NAYTENR")) Write(DataBaseOperations.CheckStringAndConvert(r["NAYTENR"], ""), x0 + 3 * mm, Y(z - d1), Text.JustifyType.TopLeft);
				}

			double level = WaterLevel(image);
			if (!double.IsNaN(level))
			{
				if (o.GWLine)
				{
					var mark = new PolyLine();
					mark.Append(new Point3d(x0 - 1.5 * mm, Y(level) + 2 * mm, 0));
					mark.Append(new Point3d(x0 + 1.5 * mm, Y(level) + 2 * mm, 0));
					mark.Append(new Point3d(x0, Y(level), 0));
					mark.MakeClosed();
					Add(mark);
				}
				string water = (o.GWValue ? level.ToString("F2") : "") + (o.GWDate && image.Header.Table.Columns.Contains("TUTKPVM") && image.Header["TUTKPVM"] is DateTime day ? " " + day.ToString("d.M.yyyy") : "");
				if (water.Trim() != "") Write(water.Trim(), x0 + 2 * mm, Y(level) + 0.5 * mm, Text.JustifyType.BottomLeft);
			}

			var below = new List<string>();
			if (o.TerminationLevel)
			{
				string end = image.Header.Table.Columns.Contains("PAATTYMISTAPA") ? DataBaseOperations.CheckStringAndConvert(image.Header["PAATTYMISTAPA"], "") : "";
				Add(new Line(new Point3d(x0 - 2 * mm, bottom, 0), new Point3d(x0 + 2 * mm, bottom, 0)));
				below.Add((end + " " + (z - depth).ToString("F2")).Trim());
			}
			if (o.DistanceText && DiagramType != SoundingsDiagramType.section && DiagramType != SoundingsDiagramType.point && DiagramType != SoundingsDiagramType.sheet)
			{
				double b = Math.Round(image.Row.Blength, 1);
				if (!bLenghtsMarkings.ContainsKey(snr)) bLenghtsMarkings[snr] = new List<double>();
				if (!bLenghtsMarkings[snr].Contains(b))
				{
					bLenghtsMarkings[snr].Add(b);
					below.Add((o.LeftRightText ? (b >= 0 ? "V " : "O ") : "") + Math.Abs(b).ToString("F1") + " m");
				}
			}
			for (int i = 0; i < below.Count; i++)
				Write(below[i], x0, bottom - (1.0 + 1.5 * i) * h, Text.JustifyType.Middle);
			return pairs;
		}

		/// <summary>
		/// A text a layer of soil (rows of MAALAJI by SYVYYS, the depth where each ends) at its
		/// middle; a border line to the axis at each change when border is a number.
		/// </summary>
		private void SoilTexts(DataTable rows, double x, double z, Text.JustifyType justify, double border, Action<VidLibNet.Geometry, RenderSettings> add, Action<string, double, double, Text.JustifyType, double> write)
		{
			if (!rows.Columns.Contains("MAALAJI") || !rows.Columns.Contains("SYVYYS"))
				return;
			double top = 0, end = 0;
			string soil = null;
			foreach (DataRow r in rows.Rows.Cast<DataRow>().Concat(new DataRow[] { null }))
			{
				string next = r == null ? null : DataBaseOperations.CheckStringAndConvert(r["MAALAJI"], "");
				if (next != soil || r == null)
				{
					if (!string.IsNullOrEmpty(soil))
					{
						write(SoilText(soil), x, Y(z - (top + end) / 2) + mm, justify, 0);
						if (!double.IsNaN(border) && r != null)
							add(new Line(new Point3d(border, Y(z - end), 0), new Point3d(border + 3 * mm, Y(z - end), 0)), null);
					}
					top = end;
					soil = next;
				}
				if (r != null)
					end = DataBaseOperations.CheckDoubleAndConvert(r["SYVYYS"], end);
			}
		}

		/// <summary>
		/// The text a soil type is marked with: its symbol's SYMBOLI, or the code itself.
		/// </summary>
		private string SoilText(string code)
		{
			DataRow symbol = soilSymbols == null ? null : soilSymbols.Rows.Cast<DataRow>().FirstOrDefault(r => r["MAALAJI"].ToString() == code);
			return symbol == null ? code : symbol["SYMBOLI"].ToString();
		}

		/// <summary>
		/// The groundwater level: the last observed TASO of an observation table (rows with PVM), or
		/// the ground level less the header's POHJAVPINTA depth; NaN when neither is known.
		/// </summary>
		private static double WaterLevel(GeoImage image)
		{
			if (image.Measures.Columns.Contains("TASO") && image.Measures.Columns.Contains("PVM"))
			{
				DataRow last = image.Measures.Rows.Cast<DataRow>().Where(r => !r.IsNull("TASO") && !r.IsNull("PVM")).OrderBy(r => Convert.ToDateTime(r["PVM"])).LastOrDefault();
				if (last != null)
					return Convert.ToDouble(last["TASO"]);
			}
			if (image.Header.Table.Columns.Contains("POHJAVPINTA") && !image.Header.IsNull("POHJAVPINTA"))
				return image.Row.Z - Convert.ToDouble(image.Header["POHJAVPINTA"]);
			return double.NaN;
		}

		/// <summary>
		/// The diagram upright at the sounding's point: its axis at true elevations, the values
		/// across in X. Without show, its axis only, carrying the project's coordinate and height
		/// systems, the type's label and the point's metadata.
		/// </summary>
		private List<GeomRenderPair> Draw3d(GeoImage image, Point3d total)
		{
			var pairs = new List<GeomRenderPair>();
			var layer = image.Settings ?? new RenderSettings("G0" + image.Row.SymId + "D");
			List<Xdata> xdata = SoundingXdata(image);
			double x = image.Row.Y, y = image.Row.X, z = image.Row.Z, depth = image.Depth, up = total.Z;
			if (!image.Show)
			{
				void Tag(DataTable t, string column, string name)
				{
					if (t != null && t.Rows.Count > 0 && t.Columns.Contains(column))
						xdata.Add(new Xdata("SolteVel", name, Xdata.Types.VALUE_STRING, t.Rows[0][column].ToString()));
				}
				Tag(image.Project, "KOORDJARJ", "KOORDJARJ");
				Tag(image.Project, "KORKEUSJARJ", "KORKEUSJARJ");
				Tag(image.Metadata, "METATUNNUS", "METATUNNUS");
				if (image.TableDefinitions != null)
					Tag(RowsOfType(image.TableDefinitions, image.Row.ID), "LABEL", "TYYPPI");
			}
			var axis = new PolyLine();
			axis.Append(new Point3d(x, y, z));
			axis.Append(new Point3d(x, y, z - depth * up));
			pairs.Add(new GeometryPacket(axis, layer, xdata));
			if (image.Show && image.ValueColumn != null)
			{
				var curve = new PolyLine();
				double previous = 0;
				foreach (DataRow r in image.Measures.Rows)
				{
					double d = DataBaseOperations.CheckDoubleAndConvert(r["SYVYYS"], previous);
					double v = x + Math.Min(1.0, DataBaseOperations.CheckDoubleAndConvert(r[image.ValueColumn], 0) / image.ValueMax) * total.X;
					curve.Append(new Point3d(v, y, z - previous * up));
					curve.Append(new Point3d(v, y, z - d * up));
					previous = d;
				}
				if (curve.Count > 1) pairs.Add(new GeometryPacket(curve, layer, xdata));
			}
			return pairs;
		}

		/// <summary>
		/// The table definition rows of the type.
		/// </summary>
		private static DataTable RowsOfType(DataTable definitions, string type)
		{
			DataTable rows = definitions.Clone();
			foreach (DataRow r in definitions.Rows)
				if (string.Equals(r["ID"].ToString(), type, StringComparison.OrdinalIgnoreCase))
					rows.ImportRow(r);
			return rows;
		}

		/// <summary>
		/// A cross section's grid: the section line's start at the grid's origin and the elevation
		/// HeightAtOrigin; markings at its marking scale.
		/// </summary>
		public void SetDrawPointAndScalesForCrossSectionDiagram(ref CrossSectionProperties csp, SoundingsRow row)
		{
			Scales(csp.ScaleX, csp.ScaleY);
			mm = csp.ScaleMarkings / 1000.0;
			DiagramType = SoundingsDiagramType.crosssection;
			DrawPoint = new Point3d(csp.CrossSectionGridOrigin.X, csp.CrossSectionGridOrigin.Y - csp.HeightAtOrigin * yPerMetre, 0);
		}

		/// <summary>
		/// The profile's grid: the alignment's start at its corner and the elevation
		/// HeightAtOrigin; markings at its marking scale.
		/// </summary>
		public void SetDrawPointAndScalesForProfileDiagram(ref Globals g)
		{
			Scales(g.ProfileDiagramsScaleX, g.ProfileDiagramsScaleY);
			mm = g.ProfileDiagramsScaleMarkings / 1000.0;
			DrawPoint = new Point3d(g.ProfileDiagramsCornerX, g.ProfileDiagramsCornerY - g.ProfileDiagramsHeightAtOrigin * yPerMetre, 0);
		}

		public void DrawGridAndSetDrawPointAndScalesForPolyLineDiagram(ref Globals g)
		{
			DrawGrid(g.PlineDiagramsCornerX, g.PlineDiagramsCornerY, g.PlineDiagramsParc.GeomLength, g.PlineDiagramsScaleX, g.PlineDiagramsScaleY,
				g.PlineDiagramsDefaultElevations, g.PlineDiagramsLowerElevation, g.PlineDiagramsUpperElevation);
		}

		public void DrawGridAndSetDrawPointAndScalesForLineDiagram(ref Globals g)
		{
			DrawGrid(g.LineDiagramsCornerX, g.LineDiagramsCornerY, g.LineDiagramsSectionLine.Point1.DistanceToXY(g.LineDiagramsSectionLine.Point2), g.LineDiagramsScaleX, g.LineDiagramsScaleY,
				g.LineDiagramsDefaultElevations, g.LineDiagramsLowerElevation, g.LineDiagramsUpperElevation);
		}

		/// <summary>
		/// A section's grid on layer G01790, its lower left corner at the corner and the lower
		/// elevation, as long as the section: its frame (carrying the scales, see DiagramScales),
		/// the elevation lines and the distance lines the section options ask for, labelled.
		/// Automatic elevations run a metre past the diagrams' highest and lowest points.
		/// </summary>
		private void DrawGrid(double cornerX, double cornerY, double sectionLength, int scaleX, int scaleY, bool automatic, double lowerElevation, double upperElevation)
		{
			Scales(scaleX, scaleY);
			NpSOptionsDs.SectionRow o = DrawOptions.Section[0];
			lower = lowerElevation;
			upper = upperElevation;
			if (automatic && images.Count > 0)
			{
				lower = Math.Floor(images.Min(i => i.Row.Z - i.Depth)) - 1;
				upper = Math.Ceiling(images.Max(i => i.Row.Z)) + 1;
			}
			length = sectionLength;
			DrawPoint = new Point3d(cornerX, cornerY - lower * yPerMetre, 0);
			var grid = new RenderSettings("G01790");
			double top = Y(upper), h = 2.5 * mm;
			var frame = new PolyLine();
			frame.Append(new Point3d(cornerX, cornerY, 0));
			frame.Append(new Point3d(cornerX + length, cornerY, 0));
			frame.Append(new Point3d(cornerX + length, top, 0));
			frame.Append(new Point3d(cornerX, top, 0));
			frame.MakeClosed();
			DiagramScales scales = DiagramScales.Instance;
			var xdata = new List<Xdata>
			{
				new Xdata(scales.XDataApplicationName, scales.All.First().Title, Xdata.Types.VALUE_STRING, scaleX.ToString()),
				new Xdata(scales.XDataApplicationName, scales.All.Last().Title, Xdata.Types.VALUE_STRING, scaleY.ToString())
			};
			var pairs = new List<GeomRenderPair> { new GeometryPacket(frame, grid, xdata) };
			void Label(string text, double x, double y, Text.JustifyType justify)
			{
				var t = new Text(text, new Point3d(x, y, 0), h);
				t.Justify = justify;
				pairs.Add(new GeomRenderPair(t, grid));
			}
			double step = o.HorLinesDistance > 0 ? o.HorLinesDistance : 1.0;
			for (double e = Math.Ceiling(lower / step) * step; e <= upper + 1e-9; e += step)
			{
				if (o.HorizontalLines && e > lower && e < upper)
					pairs.Add(new GeomRenderPair(new Line(new Point3d(cornerX, Y(e), 0), new Point3d(cornerX + length, Y(e), 0)), grid));
				Label(e.ToString("F1"), cornerX - mm, Y(e) + 0.5 * h, Text.JustifyType.TopRight);
			}
			step = o.VertLinesDistance > 0 ? o.VertLinesDistance : 10.0;
			for (double a = 0; a <= length + 1e-9; a += step)
			{
				if (o.VerticalLines && a > 0 && a < length)
					pairs.Add(new GeomRenderPair(new Line(new Point3d(cornerX + a, cornerY, 0), new Point3d(cornerX + a, top, 0)), grid));
				Label(a.ToString("F0"), cornerX + a, cornerY - mm, Text.JustifyType.TopLeft);
			}
			aci.Renderer.Draw(pairs);
		}

		/// <summary>
		/// The title of a section's or points' drawing above it, with its scales, and below it the
		/// names of the soil types its diagrams show (from the soil type table).
		/// </summary>
		public void DrawHeaders(RenderSettings rs, ref Globals g)
		{
			if (images.Count == 0)
				return;
			var layer = new RenderSettings("G01790");
			double h = 3.0 * mm, x = DrawPoint.X, top, bottom;
			string title;
			switch (DiagramType)
			{
				case SoundingsDiagramType.line:
					title = "LEIKKAUS " + g.LineDiagramsID + "  1:" + g.LineDiagramsScaleX + " / 1:" + g.LineDiagramsScaleY;
					top = Y(upper); bottom = Y(lower);
					break;
				case SoundingsDiagramType.polyline:
					title = "MURTOVIIVALEIKKAUS " + g.PlineDiagramsID + "  1:" + g.PlineDiagramsScaleX + " / 1:" + g.PlineDiagramsScaleY;
					top = Y(upper); bottom = Y(lower);
					break;
				default:
					title = DiagramType == SoundingsDiagramType.point ? "PISTEDIAGRAMMIT 1:" + g.PointDiagramsScaleY : "PITUUSLEIKKAUS 1:" + g.ProfileDiagramsScaleX + " / 1:" + g.ProfileDiagramsScaleY;
					top = images.Max(i => Y(i.Row.Z)) + 8 * h;
					bottom = images.Min(i => Y(i.Row.Z - i.Depth)) - 4 * h;
					break;
			}
			var pairs = new List<GeomRenderPair> { new GeomRenderPair(new Text(title, new Point3d(x, top + h, 0), h), layer) };
			var soils = images.SelectMany(i => i.Measures.Columns.Contains("MAALAJI") ? i.Measures.Rows.Cast<DataRow>().Select(r => r["MAALAJI"].ToString()) : new string[0])
				.Where(s => s != "").Distinct().OrderBy(s => s).ToList();
			foreach (string soil in soils)
			{
				DataRow type = soilTypes == null ? null : soilTypes.Rows.Cast<DataRow>().FirstOrDefault(r => r["MAALAJI"].ToString() == soil);
				bottom -= 1.5 * h;
				pairs.Add(new GeomRenderPair(new Text(SoilText(soil) + " = " + (type == null ? soil : type["NIMI"].ToString()), new Point3d(x, bottom, 0), 0.8 * h), layer));
			}
			aci.Renderer.Draw(pairs);
		}

		/// <summary>
		/// With the section option, the grain size curves of the diagrams' samples in a box right of
		/// the drawing: sieve size (mm, logarithmic, 0.001 to 100) across, passing percentage up,
		/// a curve a sample (LABOR) labelled with its number.
		/// </summary>
		public void DrawGrainity(RenderSettings rs, ref Globals g)
		{
			var samples = images.Where(i => i.Granularity != null && i.Granularity.Rows.Count > 0).ToList();
			if (!DrawOptions.Section[0].DrawGrainCurves || samples.Count == 0)
				return;
			var layer = new RenderSettings("G01790");
			double w = 100 * mm, hgt = 60 * mm, h = 2.0 * mm;
			double x0 = DiagramType == SoundingsDiagramType.line || DiagramType == SoundingsDiagramType.polyline
				? DrawPoint.X + length + 20 * mm
				: images.Max(i => DrawPoint.X + i.Row.Alength) + GetTotalScaleVector().X * images.Count + 20 * mm;
			double y0 = DiagramType == SoundingsDiagramType.line || DiagramType == SoundingsDiagramType.polyline ? Y(lower) : images.Min(i => Y(i.Row.Z - i.Depth));
			var box = new PolyLine();
			box.Append(new Point3d(x0, y0, 0));
			box.Append(new Point3d(x0 + w, y0, 0));
			box.Append(new Point3d(x0 + w, y0 + hgt, 0));
			box.Append(new Point3d(x0, y0 + hgt, 0));
			box.MakeClosed();
			var pairs = new List<GeomRenderPair> { new GeomRenderPair(box, layer) };
			for (int decade = -3; decade <= 2; decade++)
				pairs.Add(new GeomRenderPair(new Text(Math.Pow(10, decade).ToString(CultureInfo.CurrentCulture), new Point3d(x0 + (decade + 3) * w / 5, y0 - mm, 0), h) { Justify = Text.JustifyType.TopLeft }, layer));
			foreach (GeoImage image in samples)
				foreach (var sample in image.Granularity.Rows.Cast<DataRow>().GroupBy(r => r["LABOR"].ToString()))
				{
					var curve = new PolyLine();
					foreach (DataRow r in sample)
					{
						double size = DataBaseOperations.CheckDoubleAndConvert(r["SEULAKOKO"], 0), passing = DataBaseOperations.CheckDoubleAndConvert(r["LAPAISY"], -1);
						if (size > 0 && passing >= 0)
							curve.Append(new Point3d(x0 + (Math.Log10(size) + 3) * w / 5, y0 + passing / 100 * hgt, 0));
					}
					if (curve.Count < 2)
						continue;
					pairs.Add(new GeometryPacket(curve, layer, SoundingXdata(image)));
					Point3d end = curve.get_VertexAt(curve.Count - 1);
					pairs.Add(new GeometryPacket(new Text(sample.Key, new Point3d(end.X + mm, end.Y, 0), h), layer, SoundingXdata(image)));
				}
			aci.Renderer.Draw(pairs);
		}

		/// <summary>
		/// False when the map options limit the sounding date (TUTKPVM) or update date (LDATE) and the
		/// sounding's header row has that date outside the limits.
		/// </summary>
		public static bool CheckSoundingTutkDate(NpSOptionsDs options, DataRow header)
		{
			NpSOptionsDs.MapRow map = options.Map[0];
			string column = map.SearchLimitBy == 0 ? "TUTKPVM" : "LDATE";
			if (!header.Table.Columns.Contains(column) || header.IsNull(column))
				return true;
			DateTime date = Convert.ToDateTime(header[column]);
			if (map.SearchLimitByStartDate && !map.IsNull("SearchLimitStartDate") && date < map.SearchLimitStartDate.Date)
				return false;
			return !(map.SearchLimitByEndDate && !map.IsNull("SearchLimitEndDate") && date > map.SearchLimitEndDate.Date);
		}

		/// <summary>
		/// The start hole of a sounding (SO_ALLCOMMON's AL_TAPA and AL_SYVYYS) as "Ap 0.50 m";
		/// "" when it has none.
		/// </summary>
		public static string GetStartHoleDepthInfo(DataRow allCommon)
		{
			DataTable t = allCommon.Table;
			if (!t.Columns.Contains("AL_SYVYYS") || allCommon.IsNull("AL_SYVYYS"))
				return "";
			string way = t.Columns.Contains("AL_TAPA") ? DataBaseOperations.CheckStringAndConvert(allCommon["AL_TAPA"], "") : "";
			return (way + " " + Convert.ToDouble(allCommon["AL_SYVYYS"]).ToString("F2") + " m").Trim();
		}
	}
}
