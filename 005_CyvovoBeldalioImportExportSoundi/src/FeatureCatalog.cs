/*
 * Integer ids that the sounding import uses for feature types, attributes and data lists, grouped
 * by the feature type they belong to. Feature types are in the 1500000 range and attributes in the
 * 1600000 range. Each attribute group after the first starts on a multiple of ten. The value
 * attributes of a data list follow the list's own id. SoundingMethodProperties uses these ids for
 * each Infra method: the investigation type, its data list, and the attribute that each row column
 * fills.
 */
namespace Cyvovo.Beldalio.ImportExport.Soundings
{
    /// <summary>
    /// Type ids of the feature catalog that soundings are imported into: feature types (…TypeID and
    /// the method types), attribute types and spatial attribute types. They must match the ids the
    /// model's catalog holds.
    /// </summary>
    internal static class FeatureCatalog
    {
        // Feature types; the method types are those of the diagram generator's methods.
        public const int GroundInvestigationTypeID = 1500001;
        public const int BoreHoleTypeID = 1500002;
        /// <summary>
        /// A feature type id, like the …TypeID ones; its attributes are the SketchGeometry… group
        /// below.
        /// </summary>
        public const int SketchGeometry = 1500003;
        /// <summary>
        /// Shared by the CPT and CPTU methods; ConePenetrationPorePressureMeasured is the attribute
        /// that tells them apart.
        /// </summary>
        public const int ConePenetrationTestTypeID = 1500012;
        public const int WeightSoundingTypeID = 1500016;
        /// <summary>
        /// Shared by the SI and FVT methods, which map their four row columns the same way.
        /// </summary>
        public const int VaneTestTypeID = 1500017;
        /// <summary>
        /// Used by the NO and NE methods. The sampling gets no data list of its own (list id 0).
        /// Each sample becomes a SoilTestPartTypeID feature in SoilSamplingPartList.
        /// </summary>
        public const int SoilSamplingTypeID = 1500018;
        public const int SoilTestPartTypeID = 1500019;
        public const int SoilRockDrillingTypeID = 1500020;
        public const int RamSoundingTypeID = 1500021;
        /// <summary>
        /// Used by the VP and VO tube methods, whose rows hold water levels rather than depths.
        /// </summary>
        public const int GroundwaterMeasurementTypeID = 1500030;
        public const int PressometerTestTypeID = 1500062;

        // Attributes of several feature types.
        public const int Name = 1600001;
        public const int Description = 1600002;
        public const int CultureCode = 1600003;
        public const int Point = 1600004;

        public const int GroundInvestigationPeriodTo = 1600010;
        public const int GroundInvestigationProjectNumber = 1600011;
        public const int GroundInvestigationBoundary = 1600012;
        public const int GroundInvestigationBoreHoleList = 1600013;

        public const int BoreHoleInitialGroundInvestigationName = 1600020;
        public const int BoreHolePlannedPosition = 1600021;
        public const int BoreHoleBoreHoleInvestigationList = 1600022;

        // Attributes of every investigation (method) type.
        public const int BoringLength = 1600030;
        public const int _BoreHoleInvestigationAzimuth = 1600031;
        public const int _BoreHoleInvestigationInclination = 1600032;
        public const int _BoreHoleInvestigationDepthFromPosition = 1600033;
        public const int _BoreHoleInvestigationGroundWaterDepth = 1600034;
        public const int _BoreHoleInvestigationInvestigationDate = 1600035;
        public const int _BoreHoleInvestigationMethodCode = 1600036;
        public const int _BoreHoleInvestigationTerminationCode = 1600037;
        public const int _BoreHoleInvestigationRawDataInfoTypeID = 1600038;
        public const int _BoreHoleInvestigationRawDataInfoFilename = 1600039;
        public const int _BoreHoleInvestigationAdministrativeMattersList = 1600040;
        public const int _BoreHoleInvestigationAdministrativeMattersOrganisationName = 1600042;
        public const int _BoreHoleInvestigationPreBoringTypeID = 1600043;
        public const int _BoreHoleInvestigationPreBoringStartDepth = 1600044;
        public const int _BoreHoleInvestigationPreBoringPreboringMethod = 1600045;
        public const int _BoreHoleInvestigationDrilledCurve = 1600046;

        public const int GroundwaterMeasurementTopOfTube = 1600050;
        public const int GroundwaterMeasurementTopOfShieldTube = 1600051;
        public const int GroundwaterMeasurementManholeCoverLevel = 1600052;
        /// <summary>
        /// SoundingMethodProperties maps the TP line's top structure codes SU, KA and MP to the
        /// values 1, 2 and 3.
        /// </summary>
        public const int GroundwaterMeasurementTubeTopStructure = 1600053;
        public const int GroundwaterMeasurementFilterLength = 1600054;
        public const int GroundwaterMeasurementFilterType = 1600055;
        public const int GroundwaterMeasurementTubeSize = 1600056;
        public const int GroundwaterMeasurementTubeMaterial = 1600057;
        public const int GroundwaterMeasurementIsLocked = 1600058;
        public const int GroundwaterMeasurementLockOwner = 1600059;
        public const int GroundwaterMeasurementInstaller = 1600060;

        public const int SketchGeometrySketch3DPoint = 1600070;
        public const int SketchGeometrySketch3DCurve = 1600071;
        public const int SketchGeometrySketchAttributeList = 1600072;
        public const int SketchGeometrySketchAttributeName = 1600074;
        public const int SketchGeometrySketchAttributeValue = 1600075;

        /// <summary>
        /// Granularity list of a soil test part, used as the soil sampling's
        /// GranularityListRegistryId.
        /// </summary>
        public const int SoilTestPartGranularityDataList = 1600080;
        public const int SoilTestPartGranularityDataScreenSize = 1600082;
        public const int SoilTestPartGranularityDataPenetration = 1600083;

        // Attributes of the data rows of every method.
        public const int DataDepth = 1600090;
        /// <summary>
        /// Used only by methods that have a soil code column: PA, CPT, CPTU, HE, PO, NO and NE.
        /// </summary>
        public const int DataSoilType = 1600091;
        public const int DataObservationRemark = 1600092;
        /// <summary>
        /// Set as the lab remark attribute only for the soil samplings.
        /// </summary>
        public const int DataLabRemark = 1600093;

        // The data lists of the methods and their values.
        public const int WeightSoundingDataList = 1600100;
        public const int WeightSoundingLoad = 1600102;
        public const int WeightSoundingHalfTurns = 1600103;

        public const int ConePenetrationDataList = 1600110;
        /// <summary>
        /// Multiplied by 1000 on import, turning the file's MPa into kPa.
        /// </summary>
        public const int ConePenetrationConeResistance = 1600112;
        public const int ConePenetrationSleeveFriction = 1600113;
        /// <summary>
        /// Filled from row column 3 for CPTU only; CPT puts the inclination in that column.
        /// </summary>
        public const int ConePenetrationPorePressure = 1600114;
        public const int ConePenetrationInclination = 1600115;
        public const int ConePenetrationPorePressureMeasured = 1600116;

        public const int RamSoundingDataList = 1600120;
        public const int RamSoundingBlows = 1600122;

        public const int VaneTestDataList = 1600130;
        public const int VaneTestTorque = 1600132;
        public const int VaneTestTorqueRemoulded = 1600133;
        public const int VaneTestShearStrength = 1600134;
        public const int VaneTestShearStrengthRemoulded = 1600135;

        public const int PressometerDataList = 1600140;
        public const int PressometerPressure = 1600142;
        public const int PressometerVolume = 1600143;

        public const int SoilRockDrillingDataList = 1600150;
        public const int SoilRockDrillingTime = 1600152;

        public const int GroundwaterObservationList = 1600160;
        /// <summary>
        /// Takes column 0 of a groundwater row, which is a level; the depth computation turns it
        /// into Position.Z minus the level.
        /// </summary>
        public const int GroundwaterObservationWaterLevel = 1600162;
        public const int GroundwaterObservationDate = 1600163;
        public const int GroundwaterObservationPressure = 1600164;
        public const int GroundwaterObservationTemperature = 1600165;
        public const int GroundwaterObservationInfo = 1600166;

        /// <summary>
        /// The soil sampling's list of soil test part features.
        /// </summary>
        public const int SoilSamplingPartList = 1600170;
        public const int SoilTestPartSampleNumber = 1600171;
        public const int SoilTestPartBottomDepth = 1600172;
        /// <summary>
        /// Filled, together with the next two attributes, from the LB lab value codes W, HU and
        /// ROUT.
        /// </summary>
        public const int SoilTestPartWaterContent = 1600173;
        public const int SoilTestPartHumusContent = 1600174;
        public const int SoilTestPartDensity = 1600175;
    }
}
