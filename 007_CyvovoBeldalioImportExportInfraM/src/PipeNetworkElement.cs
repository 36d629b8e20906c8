/*
 * Common base for pipes and structures. It reads name, description, object id, state, material and
 * wall thickness from a network element and its main child element, and keeps the element's
 * InfraModelInfo for later property lookups. Values on the element come first; the main element
 * can then replace the description and supply material and thickness. Subclass constructors run
 * after this one and extend GenericAttributes with their own entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Cyvovo.Beldalio.ImportExport.InfraModel
{
    internal class PipeNetworkElement
    {
        public enum ReferenceLocation
        {
            TopLeftOutside,
            TopCenter,
            TopRightOutSide,
            MiddleLeftOutside,
            Center,
            MiddleRightOutside,
            BottomLeftOutside,
            BottomCenterInside,
            BottomRightOutside,
            BottomCenterOutside,
            /// <summary>
            /// Unknown is fixed at 999, apart from the sequential values of the other members.
            /// </summary>
            Unknown = 999
        };

        internal string Name { get; private set; }
        internal string Desc { get; private set; }
        internal string PipeNetType { get; private set; }
        internal string NetworkName { get; private set; }
        internal string Material { get; private set; }
        /// <summary>
        /// Stays 0 when the thickness attribute is missing or not numeric.
        /// </summary>
        internal double Thickness { get; private set; }
        internal string OID { get; private set; }
        internal string State { get; private set; }
        internal string ConstructionDate { get; private set; }
        internal string RenewalDate { get; private set; }
        internal string RenewalDesc { get; private set; }
        public InfraModelInfo IMInfo { get; private set; } = new InfraModelInfo();

        public PipeNetworkElement(XElement elementNode, string pipeNetType, string networkName, string networkState)
        {
            this.Name = InfraModelXml.ReadAttribute(elementNode, "name");
            this.Desc = InfraModelXml.ReadAttribute(elementNode, "desc");
            this.OID = InfraModelXml.ReadAttribute(elementNode, "oID");
            this.State = InfraModelXml.ReadAttribute(elementNode, "state");
            this.PipeNetType = pipeNetType;
            this.NetworkName = networkName;
            // An element with no state of its own takes the state of its network.
            if (this.State == null)
            {
                this.State = networkState;
            }
            var ns = elementNode.GetDefaultNamespace();
            var mainElement = this.GetMainElement(elementNode);
            if (mainElement != null)
            {
                var desc = InfraModelXml.ReadAttribute(mainElement, "desc");
                // A desc on the main element replaces the one on the element itself.
                if (desc != null)
                {
                    this.Desc = desc;
                }
                this.Material = InfraModelXml.ReadAttribute(mainElement, "material");
                var thickness = InfraModelXml.ReadDoubleAttribute(mainElement, "thickness");
                if (thickness.HasValue)
                {
                    this.Thickness = thickness.Value;
                }
            }
            // Filled last, and subclass constructors read IMInfo after this point.
            this.IMInfo.SetFromElement(elementNode);
        }

        internal virtual List<Tuple<string, string>> GenericAttributes
        {
            get
            {
                var returnVal = new List<Tuple<string, string>>();
                returnVal.Add("Name", this.Name);
                returnVal.Add("Desc", this.Desc);
                // OID is only added when present. The entries that follow are added whatever their
                // value.
                if (this.OID != null)
                {
                    returnVal.Add("OID", this.OID);
                }
                returnVal.Add("State", this.State);
                returnVal.Add("PipeNetType", this.PipeNetType);
                returnVal.Add("NetworkName", this.NetworkName);
                returnVal.Add("Material", this.Material);
                returnVal.AddIfNotNull("ConstructionDate", this.ConstructionDate?.ToString());
                returnVal.AddIfNotNull("RenewalDate", this.RenewalDate?.ToString());
                returnVal.AddIfNotNull("RenewalDesc", this.RenewalDesc);
                returnVal.Add("Thickness", this.Thickness.ToString());
                return returnVal;
            }
        }

        /// <summary>
        /// Returns the first descendant, at any depth and in document order, that IsMainElement
        /// accepts, or null.
        /// </summary>
        internal XElement GetMainElement(XElement networkElementNode)
        {
            var children = networkElementNode.Descendants();
            return children.Where(node => IsMainElement(node)).FirstOrDefault();
        }

        /// <summary>
        /// Case-sensitive: any local name containing Struct or Pipe, such as CircPipe, matches,
        /// while Connection must match in full.
        /// </summary>
        private bool IsMainElement(XElement node)
        {
            return node.Name.LocalName.Contains("Struct") || node.Name.LocalName.Contains("Pipe") || node.Name.LocalName == "Connection";
        }

        /// <summary>
        /// PipeNetworks discards structures and pipes without a name attribute.
        /// </summary>
        public bool IsValid
        {
            get
            {
                return this.Name != null;
            }
        }
    }
}
