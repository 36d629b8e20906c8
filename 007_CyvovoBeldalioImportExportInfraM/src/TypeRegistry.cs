/*
 * Exposes fixed integer identifiers for LandXml feature concepts as static read-only properties,
 * one per concept. Each getter returns the same literal on every call and holds no state, so the
 * class needs no instance.
 */
using log4net;

namespace Cyvovo.Beldalio.ImportExport.InfraModel
{
    internal class TypeRegistry
    {
        /// <summary>
        /// Callers should read these properties rather than copy the numbers, so that every use of
        /// an identifier stays in step.
        /// </summary>
        public static int LandXmlFeature
        {
            get
            {
                return 1001619;
            }
        }
        public static int LandXmlFeatureAttributeList
        {
            get
            {
                return 1002286;
            }
        }
        public static int LandXmlFeatureAttribute
        {
            get
            {
                return 1002287;
            }
        }
        public static int LandXmlFeatureAttributeLandXmlValue
        {
            get
            {
                return 1002285;
            }
        }
        public static int LandXmlFeatureAttributeName
        {
            get
            {
                return 1001790;
            }
        }
        public static int LandXmlFeatureDescription
        {
            get
            {
                return 1001789;
            }
        }
        public static int LandXmlFeatureFieldCode
        {
            get
            {
                return 1002288;
            }
        }
        public static int LandXmlFeatureIdentifier
        {
            get
            {
                return 1001779;
            }
        }
        /// <summary>
        /// Curve, point and solid each have their own identifier, one per kind of feature geometry.
        /// </summary>
        public static int LandXmlFeatureCurve
        {
            get
            {
                return 1002283;
            }
        }
        public static int LandXmlFeaturePoint
        {
            get
            {
                return 1002284;
            }
        }
        public static int LandXmlFeatureSolid
        {
            get
            {
                return 1002281;
            }
        }
        public static int LandXmlFeatureObjectName
        {
            get
            {
                return 1000897;
            }
        }
    }
}
