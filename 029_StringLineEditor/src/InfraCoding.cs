using System.Xml;

namespace StringLineEditor
{
    /// <summary>
    /// The coding of an InfraModel element: its IM_coding feature (a code under the label
    /// infraCoding, surfaceCoding or terrainCoding, with the description under the same label and
    /// "Desc") and its IM_proprietaryCoding feature.
    /// </summary>
    internal class InfraCoding : InfraModelXml
    {
        private static readonly string centerlineCode = "121";

        // The label the code was read under, null when it was not read from a file.
        private string codingLabel = null;

        internal string InfraCode { get; set; }
        internal string InfraDesc { get; set; }
        internal string ProprietaryCode { get; set; }
        internal string ProprietaryDesc { get; set; }

        internal bool IsCenterline
        {
            get { return InfraCode == centerlineCode; }
        }

        internal InfraCoding()
        {
        }

        internal InfraCoding(string infraCode, string infraDesc, string proprietaryCode, string proprietaryDesc)
        {
            InfraCode = infraCode;
            InfraDesc = infraDesc;
            ProprietaryCode = proprietaryCode;
            ProprietaryDesc = proprietaryDesc;
        }

        /// <summary>
        /// Reads the coding features that are children of node; false when it has neither.
        /// </summary>
        internal bool ReadFrom(XmlNode node, XmlNamespaceManager nsmgr)
        {
            var coding = FindInfraModelFeature(node, "IM_coding", nsmgr);
            var proprietary = FindInfraModelFeature(node, "IM_proprietaryCoding", nsmgr);
            if (coding == null && proprietary == null)
            {
                return false;
            }
            if (coding != null)
            {
                foreach (var label in new[] { Settings.SurfaceCodingSystemInfraCoding, Settings.SurfaceCodingSystemSurfaceCoding,
                    Settings.SurfaceCodingSystemTerrainCoding })
                {
                    var code = ReadIMPropertyValue(coding, label, nsmgr);
                    if (!string.IsNullOrWhiteSpace(code))
                    {
                        codingLabel = label;
                        InfraCode = code;
                        InfraDesc = ReadIMPropertyValue(coding, label + "Desc", nsmgr);
                        break;
                    }
                }
            }
            if (proprietary != null)
            {
                ProprietaryCode = ReadIMPropertyValue(proprietary, "proprietaryCoding", nsmgr);
                ProprietaryDesc = ReadIMPropertyValue(proprietary, "proprietaryCodingDesc", nsmgr);
            }
            return true;
        }

        /// <summary>
        /// Takes the description of the code from IMCodings.csv, else from the string line codings.
        /// </summary>
        internal void UpdateInfraDesc()
        {
            if (string.IsNullOrWhiteSpace(InfraCode))
            {
                return;
            }
            if (InfraModelFile.ImCodings.TryGetValue(InfraCode, out var desc) || Settings.InfraCodings.TryGetValue(InfraCode, out desc))
            {
                InfraDesc = desc;
            }
        }

        /// <summary>
        /// Adds the coding features to node. The code keeps the label it was read under (or
        /// infraCoding) when keepLabel is set; otherwise it goes under the surface coding system of
        /// the export options.
        /// </summary>
        internal void WriteTo(XmlNode node, bool keepLabel = true)
        {
            var label = keepLabel ? codingLabel ?? Settings.SurfaceCodingSystemInfraCoding : Settings.SurfaceCodingSystem;
            if (!string.IsNullOrWhiteSpace(InfraCode))
            {
                var coding = AddIMFeatureNode(node, "IM_coding");
                AddIMPropertyNode(coding, label, InfraCode);
                AddIMPropertyNode(coding, label + "Desc", InfraDesc);
            }
            if (!string.IsNullOrWhiteSpace(ProprietaryCode))
            {
                var proprietary = AddIMFeatureNode(node, "IM_proprietaryCoding");
                AddIMPropertyNode(proprietary, "proprietaryCoding", ProprietaryCode);
                AddIMPropertyNode(proprietary, "proprietaryCodingDesc", ProprietaryDesc);
            }
        }
    }
}
