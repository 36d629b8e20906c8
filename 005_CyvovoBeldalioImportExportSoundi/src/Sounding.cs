using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Cyvovo.Beldalio.SolteVel.Common;
using Cyvovo.Core.Math;
using GARNOTRO.Soundings.InfraFileReader;

namespace Cyvovo.Beldalio.ImportExport.Soundings
{
    /// <summary>
    /// One sounding of an Infra transfer file, read from its block (TT to -1). The project number
    /// (TY) and the method line (TT) that a block lacks are those of the sounding before it.
    /// </summary>
    internal class Sounding
    {
        private static readonly SoundingTypeSelector SoundingTypes = new SoundingTypeSelector();

        /// <summary>
        /// Soil types (GEO) by soil group.
        /// </summary>
        private static readonly Dictionary<string, string[]> SoilGroups = new Dictionary<string, string[]>
        {
            { "Karkearakeinen", new[] { "Lo", "Ki", "Sr", "Hk" } },
            { "Hienorakeinen", new[] { "Ht", "Hs", "Si", "Sa" } },
            { "Moreeni", new[] { "Mr" } },
            { "Eloperäinen", new[] { "Tv", "Li", "Mu", "Hu" } },
            { "Kallio", new[] { "Ka" } },
            { "Täyttö", new[] { "Ta" } },
        };

        public Sounding(InfraFileBlock block, Sounding previous)
        {
            ProjectNumber = previous?.ProjectNumber;
            Method = previous?.Method;
            Class = previous?.Class;
            Id = previous?.Id;
            Standard = previous?.Standard;
            Sampler = previous?.Sampler;
            foreach (InfraFileRow row in block)
            {
                switch (row.Strings[0])
                {
                    case "OM": projectName = Text(row, 1); break;
                    case "OR": Organization = Text(row, 1); break;
                    case "TY": ProjectNumber = Text(row, 1); Owner = Text(row, 2); break;
                    case "TT": Method = Text(row, 1); Class = Text(row, 2); Id = Text(row, 3); Standard = Text(row, 4); Sampler = Text(row, 5); break;
                    // The file gives the northing first.
                    case "XY": Position = new Point3D(Number(row, 2) ?? 0, Number(row, 1) ?? 0, Number(row, 3) ?? 0); Date = Field(row, 4) as DateTime?; CoordsId = Text(row, 5); break;
                    case "AL": StartDepth = Number(row, 1); StartMethod = Text(row, 2); break;
                    case "KK": Azimuth = Number(row, 1) ?? 0; Inclination = Number(row, 2) ?? 90; break;
                    // The groundwater was met at the depth of the row before.
                    case "VH": GroundWaterDepth = DataRows.LastOrDefault()?[0].TryDouble(0); break;
                    case "ZP": WaterTubeLevels = Enumerable.Range(1, 5).Select(i => Number(row, i)).ToArray(); break;
                    case "TP": WaterTubeStructure = new[] { Text(row, 1), Text(row, 3), Text(row, 4), Text(row, 5) }; WaterTubeFilterLength = Number(row, 2); break;
                    case "LP": WaterTubeInfo = new[] { Text(row, 1), Text(row, 2), Text(row, 4), Text(row, 5) }; WaterTubeIsLocked = Text(row, 3) == "K"; break;
                    case "-1": Termination = Text(row, 1); TerminationCode = Termination == null ? null : SoundingTypes.GetEndTypeInt(Termination); break;
                    case "LB":
                    case "RK":
                    case "HM": DataRows.LastOrDefault()?.Add(row); break;
                    default:
                        if (!InfraConverter.FORMATS.ContainsKey(row.Strings[0]))
                        {
                            DataRows.Add(new List<InfraFileRow> { row });
                        }
                        break;
                }
            }
            MethodProperties = SoundingMethodProperties.Get(Method);
            // Depths below the ground; values of 9900 or more are no depths.
            var depths = DataRows.Select(rows => rows[0].TryDouble(0)).Where(d => d.HasValue && Math.Abs(d.Value) < 9900.0)
                .Select(d => MethodProperties?.HasAbsoluteHeights == true ? Position.Z - d.Value : d.Value).ToList();
            LastDepth = depths.Count > 0 ? depths.Last() : (double?)null;
            MaxDepth = depths.Count > 0 ? Math.Max(depths.Max(), 0) : 0;
            Points = new List<Point3D> { Position };
            if (MaxDepth > 0)
            {
                Points.Add(GetPoint(MaxDepth));
            }
        }

        /// <summary>
        /// The project the sounding belongs to: its TY number, else its OM name.
        /// </summary>
        public string ProjectKey => ProjectNumber ?? projectName ?? "";

        public string ProjectNumber { get; }
        public string projectName { get; }
        public string Organization { get; }
        public string Owner { get; }
        public string Method { get; }
        public string Class { get; }
        public string Id { get; }
        public string Standard { get; }
        public string Sampler { get; }
        public string CoordsId { get; }
        public Point3D Position { get; }
        public DateTime? Date { get; }
        public double? StartDepth { get; }
        public string StartMethod { get; }

        /// <summary>
        /// Degrees clockwise from the north.
        /// </summary>
        public double Azimuth { get; }

        /// <summary>
        /// Degrees down from the horizontal.
        /// </summary>
        public double Inclination { get; } = 90;

        public double? GroundWaterDepth { get; }
        public string Termination { get; }
        public string TerminationCode { get; }

        /// <summary>
        /// The ZP levels: top of tube, ground, top of shield tube, manhole cover, bottom of filter.
        /// </summary>
        public double?[] WaterTubeLevels { get; }

        /// <summary>
        /// The TP line: top structure, filter type, tube size, tube material.
        /// </summary>
        public string[] WaterTubeStructure { get; }

        public double? WaterTubeFilterLength { get; }

        /// <summary>
        /// The LP line: measuring point, further info, lock owner, installer.
        /// </summary>
        public string[] WaterTubeInfo { get; }

        public bool WaterTubeIsLocked { get; }

        /// <summary>
        /// Each data row, followed by its LB, RK and HM lines.
        /// </summary>
        public List<List<InfraFileRow>> DataRows { get; } = new List<List<InfraFileRow>>();

        public SoundingMethodProperties MethodProperties { get; }

        public double? LastDepth { get; }
        public double MaxDepth { get; }

        /// <summary>
        /// The drilled curve, from the position to the deepest point.
        /// </summary>
        public List<Point3D> Points { get; }

        /// <summary>
        /// The point at this depth along the hole.
        /// </summary>
        public Point3D GetPoint(double depth)
        {
            double azimuth = Azimuth * Math.PI / 180;
            double inclination = Inclination * Math.PI / 180;
            double horizontal = depth * Math.Cos(inclination);
            return new Point3D(Position.X + horizontal * Math.Sin(azimuth), Position.Y + horizontal * Math.Cos(azimuth), Position.Z - depth * Math.Sin(inclination));
        }

        /// <summary>
        /// The main soil type of a soil code, its last capitalised part: "siSa" gives "Sa".
        /// </summary>
        public static string GetSoilTypeCode(string soilCode)
        {
            if (string.IsNullOrEmpty(soilCode))
            {
                return soilCode;
            }
            int i = soilCode.Length - 1;
            while (i > 0 && !char.IsUpper(soilCode[i]))
            {
                i--;
            }
            return soilCode.Substring(i);
        }

        /// <summary>
        /// The soil group of a soil type, null for a type of no group.
        /// </summary>
        public static string GetSoilGroupCode(string soilTypeCode)
        {
            return SoilGroups.FirstOrDefault(g => g.Value.Contains(soilTypeCode)).Key;
        }

        private static object Field(InfraFileRow row, int i)
        {
            return i < row.Count ? row[i] : null;
        }

        private static double? Number(InfraFileRow row, int i)
        {
            return Field(row, i) as double?;
        }

        private static string Text(InfraFileRow row, int i)
        {
            object value = Field(row, i);
            return value is IFormattable formattable ? formattable.ToString(null, CultureInfo.InvariantCulture) : value as string;
        }
    }
}
