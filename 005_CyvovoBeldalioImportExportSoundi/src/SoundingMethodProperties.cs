using System;
using System.Collections.Generic;
using System.Linq;
using Cyvovo.Beldalio.SolteVel.Common;
using GARNOTRO.Soundings.InfraFileReader;

namespace Cyvovo.Beldalio.ImportExport.Soundings
{
    /// <summary>
    /// How the soundings of one Infra method go into the feature model: the investigation's feature
    /// type, where its data rows go, and which row columns (numbered as in the Infra data row, 0 the
    /// depth) fill which attributes. Methods without an entry are not imported.
    /// </summary>
    internal class SoundingMethodProperties
    {
        private static readonly SoundingTypeSelector SoundingTypes = new SoundingTypeSelector();

        /// <summary>
        /// The water tube's top structure codes (TP line) and their values in the catalog.
        /// </summary>
        private static readonly Dictionary<string, int> WaterTubeTopStructures = new Dictionary<string, int>
        {
            { "SU", 1 }, // suojaputki
            { "KA", 2 }, // kaivo
            { "MP", 3 }, // maanpinnan tasossa
        };

        private static readonly Dictionary<string, SoundingMethodProperties> Methods = new[]
        {
            new SoundingMethodProperties("PA", FeatureCatalog.WeightSoundingTypeID, FeatureCatalog.WeightSoundingDataList, 3)
            {
                DoubleListAttributeColumns = { { 1, FeatureCatalog.WeightSoundingLoad } },
                IntListAttributeColumns = { { 2, FeatureCatalog.WeightSoundingHalfTurns } },
            },
            ConePenetration("CPT", 4, new Dictionary<int, int> { { 3, FeatureCatalog.ConePenetrationInclination } }),
            ConePenetration("CPTU", 5, new Dictionary<int, int> { { 3, FeatureCatalog.ConePenetrationPorePressure }, { 4, FeatureCatalog.ConePenetrationInclination } }),
            new SoundingMethodProperties("HE", FeatureCatalog.RamSoundingTypeID, FeatureCatalog.RamSoundingDataList, 2)
            {
                IntListAttributeColumns = { { 1, FeatureCatalog.RamSoundingBlows } },
            },
            VaneTest("SI"),
            VaneTest("FVT"),
            new SoundingMethodProperties("PMT", FeatureCatalog.PressometerTestTypeID, FeatureCatalog.PressometerDataList, null)
            {
                DoubleListAttributeColumns = { { 1, FeatureCatalog.PressometerPressure }, { 2, FeatureCatalog.PressometerVolume } },
            },
            new SoundingMethodProperties("PO", FeatureCatalog.SoilRockDrillingTypeID, FeatureCatalog.SoilRockDrillingDataList, 2)
            {
                IntListAttributeColumns = { { 1, FeatureCatalog.SoilRockDrillingTime } },
            },
            GroundwaterMeasurement("VP"),
            GroundwaterMeasurement("VO"),
            SoilSampling("NO"),
            SoilSampling("NE"),
        }.ToDictionary(p => p.InfraFileCode);

        /// <summary>
        /// Unit factors of the columns whose unit in the file differs from the model's.
        /// </summary>
        private readonly Dictionary<int, double> unitFactors = new Dictionary<int, double>();

        private SoundingMethodProperties(string infraFileCode, int typeRegistryId, int dataListTypeRegistryId, int? soilCodeColumnNr)
        {
            InfraFileCode = infraFileCode;
            QuadriCode = infraFileCode;
            Name = SoundingTypes.Labels[infraFileCode.ToLower()];
            TypeRegistryId = typeRegistryId;
            DataListTypeRegistryId = dataListTypeRegistryId;
            NumDataListColumns = InfraConverter.TT_FORMATS[infraFileCode].Split(' ').Length;
            if (soilCodeColumnNr.HasValue)
            {
                SoilCodeColumnNr = soilCodeColumnNr.Value;
                SoilTypeAttributeId = FeatureCatalog.DataSoilType;
            }
        }

        private static SoundingMethodProperties ConePenetration(string code, int soilCodeColumnNr, Dictionary<int, int> otherColumns)
        {
            var properties = new SoundingMethodProperties(code, FeatureCatalog.ConePenetrationTestTypeID, FeatureCatalog.ConePenetrationDataList, soilCodeColumnNr)
            {
                DoubleListAttributeColumns = { { 1, FeatureCatalog.ConePenetrationConeResistance }, { 2, FeatureCatalog.ConePenetrationSleeveFriction } },
                BoolTypeAttributes = { { FeatureCatalog.ConePenetrationPorePressureMeasured, "CPTU" } },
            };
            foreach (var column in otherColumns)
            {
                properties.DoubleListAttributeColumns.Add(column.Key, column.Value);
            }
            // The cone resistance is in MPa in the file, in kPa in the model.
            properties.unitFactors[1] = 1000;
            return properties;
        }

        private static SoundingMethodProperties VaneTest(string code)
        {
            return new SoundingMethodProperties(code, FeatureCatalog.VaneTestTypeID, FeatureCatalog.VaneTestDataList, null)
            {
                DoubleListAttributeColumns =
                {
                    { 1, FeatureCatalog.VaneTestTorque }, { 2, FeatureCatalog.VaneTestTorqueRemoulded },
                    { 3, FeatureCatalog.VaneTestShearStrength }, { 4, FeatureCatalog.VaneTestShearStrengthRemoulded },
                },
            };
        }

        /// <summary>
        /// Groundwater tubes give water levels, not depths, with the observation date.
        /// </summary>
        private static SoundingMethodProperties GroundwaterMeasurement(string code)
        {
            return new SoundingMethodProperties(code, FeatureCatalog.GroundwaterMeasurementTypeID, FeatureCatalog.GroundwaterObservationList, null)
            {
                HasAbsoluteHeights = true,
                DepthAttributeId = FeatureCatalog.GroundwaterObservationWaterLevel,
                DateListAttributeColumns = { { 1, FeatureCatalog.GroundwaterObservationDate } },
                DoubleListAttributeColumns = { { 3, FeatureCatalog.GroundwaterObservationPressure }, { 4, FeatureCatalog.GroundwaterObservationTemperature } },
                TextListAttributeColumns = { { 5, FeatureCatalog.GroundwaterObservationInfo } },
            };
        }

        /// <summary>
        /// Each sample is a soil test part feature of its own, with its lab values and granularity.
        /// </summary>
        private static SoundingMethodProperties SoilSampling(string code)
        {
            return new SoundingMethodProperties(code, FeatureCatalog.SoilSamplingTypeID, 0, 3)
            {
                TypePartListRegistryId = FeatureCatalog.SoilSamplingPartList,
                TypePartListItemRegistryId = FeatureCatalog.SoilTestPartTypeID,
                LabRemarkTyperegistryId = FeatureCatalog.DataLabRemark,
                GranularityListRegistryId = FeatureCatalog.SoilTestPartGranularityDataList,
                TextListAttributeColumns = { { 1, FeatureCatalog.SoilTestPartSampleNumber } },
                DoubleListAttributeColumns = { { 2, FeatureCatalog.SoilTestPartBottomDepth } },
                LabValueAttributes = { { "W", FeatureCatalog.SoilTestPartWaterContent }, { "HU", FeatureCatalog.SoilTestPartHumusContent }, { "ROUT", FeatureCatalog.SoilTestPartDensity } },
            };
        }

        /// <summary>
        /// The properties of an Infra method code, null for a method that is not imported.
        /// </summary>
        public static SoundingMethodProperties Get(string infraFileCode)
        {
            return infraFileCode != null && Methods.TryGetValue(infraFileCode, out var properties) ? properties : null;
        }

        public static int? GetWaterTubeTopStructure(string code)
        {
            return code != null && WaterTubeTopStructures.TryGetValue(code, out int value) ? value : (int?)null;
        }

        public double? ConvertUnits(int column, double? value)
        {
            return unitFactors.TryGetValue(column, out double factor) ? value * factor : value;
        }

        public string Name { get; }
        public string InfraFileCode { get; }
        public string QuadriCode { get; }
        public int TypeRegistryId { get; }

        /// <summary>
        /// The data rows' first column is a level, not a depth.
        /// </summary>
        public bool HasAbsoluteHeights { get; private set; }

        /// <summary>
        /// Rows with fewer columns are not imported.
        /// </summary>
        public int NumDataListColumns { get; }

        public int DataListTypeRegistryId { get; }
        public int TypePartListRegistryId { get; private set; }
        public int TypePartListItemRegistryId { get; private set; }
        public int DataSubListTypeRegistryId { get; }
        public int GranularityListRegistryId { get; private set; }
        public int LabRemarkTyperegistryId { get; private set; }
        public int DepthAttributeId { get; private set; } = FeatureCatalog.DataDepth;
        public int ObservationRemarkAttributeId { get; private set; } = FeatureCatalog.DataObservationRemark;
        public int SoilTypeAttributeId { get; }
        public int SoilCodeColumnNr { get; }
        public int? StartDepthColumnNr { get; }

        // Row columns into the row's attributes.
        public Dictionary<int, int> IntListAttributeColumns { get; } = new Dictionary<int, int>();
        public Dictionary<int, int> DoubleListAttributeColumns { get; } = new Dictionary<int, int>();
        public Dictionary<int, int> TextListAttributeColumns { get; } = new Dictionary<int, int>();
        public Dictionary<int, int> DateListAttributeColumns { get; } = new Dictionary<int, int>();
        public Dictionary<int, Tuple<int, string>> BoolListAttributeColumns { get; } = new Dictionary<int, Tuple<int, string>>();

        // Row columns into the investigation's attributes.
        public Dictionary<int, int> DoubleAttributeColumns { get; } = new Dictionary<int, int>();
        public Dictionary<int, int> TextAttributeColumns { get; } = new Dictionary<int, int>();

        /// <summary>
        /// Investigation's bool attributes, true when the method is the one named.
        /// </summary>
        public Dictionary<int, string> BoolTypeAttributes { get; } = new Dictionary<int, string>();

        /// <summary>
        /// Lab value codes (LB lines) and their attributes.
        /// </summary>
        public Dictionary<string, int> LabValueAttributes { get; } = new Dictionary<string, int>();
    }
}
