/*
 * Builds one pipe of a network from its XML element, on top of the shared fields read by
 * PipeNetworkElement. The base constructor runs first and fills IMInfo, which this constructor
 * then queries for elevation type, label, pressure class and explicit end points. End structures
 * are matched by name against the structures already read for the same network. Each end point
 * falls back to that structure's connection point for this pipe when the pipe gives no explicit
 * point. The shape element decides which size attributes are read, and GenericAttributes,
 * ReferenceLine and RefLocation expose the results.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Cyvovo.Core.Math;

namespace Cyvovo.Beldalio.ImportExport.InfraModel
{
    internal class Pipe : PipeNetworkElement
    {
        public enum PipeElevationType
        {
            Crown,
            Center,
            Invert,
            Bottom
        };

        public enum PipeShape
        {
            Circular,
            Rectangular,
            EggShaped,
            Elliptical,
            Channel
        };

        /// <summary>
        /// Null when refStart matches the Name of no structure passed in; if several structures
        /// match, the first is used.
        /// </summary>
        public Structure StartStructure { get; private set; }
        public Structure EndStructure { get; private set; }
        public PipeShape? PipeShapeType { get; private set; }
        public string PipeShapeTypeName { get; private set; }
        public string JointType { get; private set; }
        /// <summary>
        /// Holds the diameter for circular pipes and the height for every other shape.
        /// </summary>
        public double? InnerDimension { get; private set; }
        public double? InnerWidth { get; private set; }
        public double? InnerTopWidth { get; private set; }
        public double? InnerBottomWidth { get; private set; }
        public PipeElevationType? ElevType { get; private set; }
        public double? Slope { get; private set; }
        public double? Length { get; private set; }
        public Point3D? StartPt { get; private set; }
        public Point3D? EndPt { get; private set; }
        public string PressureClass { get; private set; }
        public string PipeLabel { get; private set; }

        /// <summary>
        /// structures must be the already-built structures of the same network, because the end
        /// structures are looked up only in this list.
        /// </summary>
        public Pipe(XElement pipeNode, string networkType, string networkName, string networkState, List<Structure> structures): base(pipeNode, networkType, networkName, networkState)
        {
            var startStructName = InfraModelXml.ReadAttribute(pipeNode, "refStart");
            this.StartStructure = structures.FirstOrDefault(x => x.Name == startStructName);
            var endStructName = InfraModelXml.ReadAttribute(pipeNode, "refEnd");
            this.EndStructure = structures.FirstOrDefault(x => x.Name == endStructName);
            this.Length = InfraModelXml.ReadDoubleAttribute(pipeNode, "length");
            this.Slope = InfraModelXml.ReadDoubleAttribute(pipeNode, "slope");
            var mainElement = this.GetMainElement(pipeNode);
            if (mainElement != null)
            {
                this.PipeShapeTypeName = mainElement.Name.LocalName;
                this.PipeShapeType = GetPipeShape(this.PipeShapeTypeName);
                // Any shape other than Circular reads height, including an unknown shape where
                // PipeShapeType is null.
                this.InnerDimension = InfraModelXml.ReadDoubleAttribute(mainElement, this.PipeShapeType == PipeShape.Circular ? "diameter" : "height");
                // Rectangular reads width, egg-shaped and elliptical read span, and channels read
                // widthTop and widthBottom. Circular and unknown shapes read no width.
                if (this.PipeShapeType == PipeShape.Rectangular)
                {
                    this.InnerWidth = InfraModelXml.ReadDoubleAttribute(mainElement, "width");
                }
                else if (this.PipeShapeType == PipeShape.EggShaped || this.PipeShapeType == PipeShape.Elliptical)
                {
                    this.InnerWidth = InfraModelXml.ReadDoubleAttribute(mainElement, "span");
                }
                else if (this.PipeShapeType == PipeShape.Channel)
                {
                    this.InnerTopWidth = InfraModelXml.ReadDoubleAttribute(mainElement, "widthTop");
                    this.InnerBottomWidth = InfraModelXml.ReadDoubleAttribute(mainElement, "widthBottom");
                }
            }
            // Runs after the structures are resolved, because GetPipePt falls back to them.
            this.StartPt = this.GetPipePt("pipeStart", this.StartStructure);
            this.EndPt = this.GetPipePt("pipeEnd", this.EndStructure);
            this.ElevType = GetPipeElevationType(this.IMInfo.GetValue("elevType"));
            this.PipeLabel = this.IMInfo.GetValue("pipeLabel");
            this.PressureClass = this.IMInfo.GetValue("pressureClass");
        }

        /// <summary>
        /// Keys are local names of the shape element and must match exactly, including case.
        /// </summary>
        private static Dictionary<string, PipeShape> _PipeShapeXmlNames = new Dictionary<string, PipeShape>() { { "CircPipe", PipeShape.Circular }, { "RectPipe", PipeShape.Rectangular }, { "EggPipe", PipeShape.EggShaped }, { "ElliPipe", PipeShape.Elliptical }, { "Channel", PipeShape.Channel } };
        private static PipeShape? GetPipeShape(string pipeTypeName)
        {
            if (pipeTypeName == null)
            {
                return null;
            }
            else if (Pipe._PipeShapeXmlNames.TryGetValue(pipeTypeName, out PipeShape val))
            {
                return val;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Matching is exact and case-sensitive, and two further keys also map to Invert and Crown.
        /// Unlisted text yields null, which RefLocation turns into Unknown.
        /// </summary>
        private static Dictionary<string, PipeElevationType> _elevationTypeXmlNames = new Dictionary<string, PipeElevationType>() { { "crown level", PipeElevationType.Crown }, { "center level", PipeElevationType.Center }, { "invert level", PipeElevationType.Invert }, { "bottom level", PipeElevationType.Bottom }, { "vesijuoksu", PipeElevationType.Invert }, { "laki", PipeElevationType.Crown } };
        private static PipeElevationType? GetPipeElevationType(string imElevTypeName)
        {
            if (imElevTypeName == null)
            {
                return null;
            }
            else if (Pipe._elevationTypeXmlNames.TryGetValue(imElevTypeName, out PipeElevationType val))
            {
                return val;
            }
            else
            {
                return null;
            }
        }

        internal override List<System.Tuple<string, string>> GenericAttributes
        {
            get
            {
                var returnVal = base.GenericAttributes;
                returnVal.Add("PipeShapeTypeName", this.PipeShapeTypeName);
                returnVal.AddIfNotNull("PipeLabel", this.PipeLabel);
                // Null when InnerDimension is null. Thickness defaults to 0, so InnerDimension 300
                // with Thickness 25 gives 350, and with no thickness the outer size equals the
                // inner one.
                var outerDimension = this.InnerDimension + (2 * this.Thickness);
                // Rectangular, egg-shaped and elliptical pipes report height and width, and
                // channels report height with top and bottom widths. Circular and unknown shapes
                // report only the main dimension.
                if (this.PipeShapeType == PipeShape.Rectangular || this.PipeShapeType == PipeShape.EggShaped || this.PipeShapeType == PipeShape.Elliptical)
                {
                    returnVal.Add("InnerDimension", this.InnerDimension?.ToString());
                    returnVal.Add("InnerWidth", this.InnerWidth?.ToString());
                    returnVal.AddIfNotNull("OuterDimension", outerDimension?.ToString());
                    // Like outerDimension, this is null when InnerWidth is null.
                    var outerWidth = this.InnerWidth + (2 * this.Thickness);
                    returnVal.AddIfNotNull("OuterWidth", outerWidth?.ToString());
                }
                else if (this.PipeShapeType == PipeShape.Channel)
                {
                    returnVal.Add("InnerDimension", this.InnerDimension?.ToString());
                    returnVal.Add("InnerBottomWidth", this.InnerBottomWidth?.ToString());
                    returnVal.Add("InnerTopWidth", this.InnerTopWidth?.ToString());
                    returnVal.AddIfNotNull("OuterDimension", outerDimension?.ToString());
                    var outerBottom = this.InnerBottomWidth + (2 * this.Thickness);
                    returnVal.AddIfNotNull("OuterBottomWidth", outerBottom?.ToString());
                    var outerTop = this.InnerTopWidth + (2 * this.Thickness);
                    returnVal.AddIfNotNull("OuterTopWidth", outerTop?.ToString());
                }
                else
                {
                    returnVal.Add("InnerDimension", this.InnerDimension?.ToString());
                    returnVal.AddIfNotNull("OuterDimension", outerDimension?.ToString());
                }
                returnVal.AddIfNotNull("JointType", this.JointType);
                returnVal.AddIfNotNull("Slope", this.Slope?.ToString());
                returnVal.AddIfNotNull("Length", this.Length?.ToString());
                returnVal.AddIfNotNull("PressureClass", this.PressureClass);
                returnVal.AddIfNotNull("ElevType", this.ElevType?.ToString());
                return returnVal;
            }
        }

        /// <summary>
        /// True only when both end points are known and lie more than 0.001 apart, so a pipe whose
        /// ends coincide has no reference line.
        /// </summary>
        public bool HasValidReferenceLine
        {
            get
            {
                if (this.StartPt.HasValue && this.EndPt.HasValue)
                {
                    return this.StartPt.Value.Distance(this.EndPt.Value) > 0.001;
                }
                return false;
            }
        }

        /// <summary>
        /// An explicit point property takes precedence. If it exists but cannot be parsed, the
        /// result is null and the structure is not used.
        /// </summary>
        private Point3D? GetPipePt(string ptAttributeName, Structure attachedStructure)
        {
            var startPt = this.IMInfo.GetValue(ptAttributeName);
            if (startPt != null)
            {
                return InfraModelXml.Read3DPt(startPt);
            }
            else
            {
                // Null when no structure is attached.
                return attachedStructure?.GetPipeConnectionPt(this.Name);
            }
        }

        /// <summary>
        /// A two-point line from StartPt to EndPt, or null when HasValidReferenceLine is false.
        /// </summary>
        public LineString3D ReferenceLine
        {
            get
            {
                if (this.HasValidReferenceLine)
                {
                    var returnVal = new LineString3D();
                    returnVal.Add(this.StartPt.Value);
                    returnVal.Add(this.EndPt.Value);
                    return returnVal;
                }
                return null;
            }
        }

        /// <summary>
        /// Invert maps to the inside bottom and Bottom to the outside bottom. A null elevation type
        /// gives Unknown.
        /// </summary>
        public PipeNetworkElement.ReferenceLocation RefLocation
        {
            get
            {
                if (this.ElevType == PipeElevationType.Invert)
                {
                    return ReferenceLocation.BottomCenterInside;
                }
                else if (this.ElevType == PipeElevationType.Crown)
                {
                    return ReferenceLocation.TopCenter;
                }
                else if (this.ElevType == PipeElevationType.Center)
                {
                    return ReferenceLocation.Center;
                }
                else if (this.ElevType == PipeElevationType.Bottom)
                {
                    return ReferenceLocation.BottomCenterOutside;
                }
                return ReferenceLocation.Unknown;
            }
        }
    }
}
