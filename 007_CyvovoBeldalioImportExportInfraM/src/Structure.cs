/*
 * Reads one pipe-network structure element from InfraModel XML into nullable properties and
 * derives geometry and attribute lists from them. The constructor reads the centre point and rim
 * and sump elevations, and classifies the structure by the local name of the element from
 * GetMainElement. It then reads the size attributes that kind uses, stores each invert's elevation
 * and flow direction by referenced pipe name, and takes rim, deposit and equipment values from
 * IMInfo. Position, CenterLine and GetPipeConnectionPt build 3D points from these values and
 * return null when a needed value is missing. GenericAttributes extends the base attribute list
 * with the values relevant to the structure kind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using Cyvovo.Core.Model;
using Cyvovo.Core.Math;

namespace Cyvovo.Beldalio.ImportExport.InfraModel
{
    internal class Structure : PipeNetworkElement
    {
        /// <summary>
        /// Invert elevation and flow direction keyed by referenced pipe name. Only Invert elements
        /// that have an elevation are stored, and a later one for the same pipe replaces an earlier
        /// one.
        /// </summary>
        private readonly Dictionary<string, Tuple<double?, string>> _inverts = new Dictionary<string, Tuple<double?, string>>();

        enum StructureType { Circular, Rectangular, Inlet, Outlet, Connection };

        /// <summary>
        /// Stays Circular, the enum's default, when no main element is found or its name is not in
        /// _StructureTypeXmlNames.
        /// </summary>
        private StructureType _structType;

        public double? ElevRim { get; private set; } // absolute

        public double? ElevSump { get; private set; } // absolute

        public String StructureTypeName { get; private set; }

        public double? InnerDimension { get; private set; } // diameter for circular, length otherwise

        public double? LengthDir { get; private set; } // rectangular only

        public double? InnerWidth { get; private set; } // rectangular only

        public String StructureLabel { get; private set; }

        public Point2D? CenterPt { get; private set; }

        public String RimType { get; private set; }

        public String RimMaterial { get; private set; }

        public String RimLoad { get; private set; }

        public double? RimDiameter { get; private set; }

        public Point2D? RimCenterPt { get; private set; }

        public double? HeightDeposit { get; private set; }

        public double? VolumeDeposit { get; private set; }

        public String EquipmentType { get; private set; }

        public String EquipmentCode { get; private set; }

        public String EquipmentDesc { get; private set; }

        /// <summary>
        /// Bottom centre of the structure: the centre point at sump elevation, or null if either
        /// value is missing.
        /// </summary>
        public Point3D? Position
        {
            get
            {
                if (!CenterPt.HasValue || !ElevSump.HasValue)
                {
                    return null;
                }

                return new Point3D(CenterPt.Value.X, CenterPt.Value.Y, ElevSump.Value);
            }
        }

        public LineString3D CenterLine
        {
            get
            {
                // need at least two points (rim and sump) with different z-values for this to make sense
                if (!CenterPt.HasValue || !ElevSump.HasValue || !ElevRim.HasValue)
                {
                    return null;
                }

                // Rim and sump less than 0.0001 apart would give a degenerate line, so no line is
                // returned.
                if (Math.Abs(ElevRim.Value - ElevSump.Value) < 0.0001)
                {
                    return null;
                }

                LineString3D ls = new LineString3D();

                double xoff = 0, yoff = 0;

                // usually structs will be vertical and directional structures will have a direction
                if (LengthDir.HasValue)
                {
                    // When a direction is known, the rim point is shifted 0.01 along it and the
                    // deposit point 0.01 against it, so the line leans that way. Math.Cos and
                    // Math.Sin take radians. Example: LengthDir 0 gives xoff 0.01 and yoff 0,
                    // which puts the rim at X+0.01 and the deposit at X-0.01.
                    double offset = 0.01;
                    xoff = offset*Math.Cos(LengthDir.Value);
                    yoff = offset*Math.Sin(LengthDir.Value);
                }

                Point3D rimPt = new Point3D(CenterPt.Value.X + xoff, CenterPt.Value.Y + yoff, ElevRim.Value);
                ls.Add(rimPt);
                ls.Add(new Point3D(CenterPt.Value.X, CenterPt.Value.Y, ElevSump.Value));

                if (HeightDeposit.HasValue)
                {
                    // if there is a height of deposit, add it to the bottom of the linestring - in the same attitude as above
                    if (Math.Abs(HeightDeposit.Value) > 0.0001)
                    {
                        // The deposit point lies HeightDeposit below the sump; for example, sump
                        // 10.0 and deposit 0.3 give z 9.7.
                        Point3D depositPoint = new Point3D(CenterPt.Value.X - xoff, CenterPt.Value.Y - yoff, ElevSump.Value - HeightDeposit.Value);
                        ls.Add(depositPoint);
                    }
                }

                return ls;
            }
        }

        internal override List<Tuple<string, string>> GenericAttributes
        {
            get
            {
                List<Tuple<string, string>> attrs = base.GenericAttributes;

                // Null when InnerDimension is null; for example, InnerDimension 1.0 and Thickness
                // 0.1 give 1.2.
                double? outerDim = InnerDimension + 2 * Thickness;

                attrs.Add("StructureTypeName", StructureTypeName);
                attrs.AddIfNotNull("StructureLabel", StructureLabel);
                // Only Circular and Rectangular add dimension attributes, and only Connection adds
                // equipment ones; Inlet and Outlet add none of these.
                if (_structType == StructureType.Circular)
                {
                    // InnerDimension goes through Add even when it is null, unlike the optional
                    // values, which use AddIfNotNull.
                    attrs.Add("InnerDimension", InnerDimension?.ToString());
                    attrs.AddIfNotNull("OuterDimension", outerDim?.ToString());
                }
                else if (_structType == StructureType.Rectangular)
                {
                    attrs.Add("InnerDimension", InnerDimension?.ToString());
                    attrs.Add("LengthDir", LengthDir?.ToString());
                    attrs.Add("InnerWidth", InnerWidth?.ToString());
                    attrs.AddIfNotNull("OuterDimension", outerDim?.ToString());
                    attrs.AddIfNotNull("OuterWidth", (InnerWidth + 2 * Thickness)?.ToString());
                }
                else if (_structType == StructureType.Connection)
                {
                    attrs.AddIfNotNull("EquipmentType", EquipmentType);
                    attrs.AddIfNotNull("EquipmentCode", EquipmentCode);
                    attrs.AddIfNotNull("EquipmentDesc", EquipmentDesc);
                }

                attrs.AddIfNotNull("ElevRim", ElevRim?.ToString());
                attrs.AddIfNotNull("ElevSump", ElevSump?.ToString());

                attrs.AddIfNotNull("RimType", RimType);
                attrs.AddIfNotNull("RimMaterial", RimMaterial);
                attrs.AddIfNotNull("RimLoad", RimLoad);
                attrs.AddIfNotNull("RimDiameter", RimDiameter?.ToString());
                attrs.AddIfNotNull("RimCenterPt", RimCenterPt?.ToString());

                attrs.AddIfNotNull("HeightDeposit", HeightDeposit?.ToString());
                attrs.AddIfNotNull("VolumeDeposit", VolumeDeposit?.ToString());

                return attrs;
            }
        }

        public Structure(XElement structNode, string pipeNetType, string networkName, string networkState)
            : base(structNode, pipeNetType, networkName, networkState)
        {
            XNamespace ns = structNode.GetDefaultNamespace();

            // child is Center
            XElement centerNode = structNode.Descendants(ns + "Center").FirstOrDefault();
            // centerNode is the first Center among all descendants in the element's default
            // namespace, not only among direct children. When there is none, null is passed to
            // Read2DPt.
            CenterPt = InfraModelXml.Read2DPt(centerNode?.Value);
            ElevRim = InfraModelXml.ReadDoubleAttribute(structNode, "elevRim");
            ElevSump = InfraModelXml.ReadDoubleAttribute(structNode, "elevSump");

            XElement mainNode = GetMainElement(structNode);
            if (mainNode != null)
            {
                StructureTypeName = mainNode.Name.LocalName;
                if (_StructureTypeXmlNames.TryGetValue(StructureTypeName, out StructureType type))
                {
                    _structType = type;
                }

                // Circular, and any unmapped name, reads diameter; Rectangular, Inlet, Outlet and
                // Connection read length.
                InnerDimension = InfraModelXml.ReadDoubleAttribute(mainNode, _structType == StructureType.Circular ? "diameter" : "length");
                if (_structType == StructureType.Rectangular)
                {
                    LengthDir = InfraModelXml.ReadDoubleAttribute(mainNode, "lengthDir");
                    InnerWidth = InfraModelXml.ReadDoubleAttribute(mainNode, "width");
                }
            }

            IEnumerable<XElement> inverts = structNode.Descendants(ns + "Invert");
            foreach (XElement invert in inverts)
            {
                string pipename = InfraModelXml.ReadAttribute(invert, "refPipe");
                double? elev = InfraModelXml.ReadDoubleAttribute(invert, "elev");
                string flowdir = InfraModelXml.ReadAttribute(invert, "flowDir");
                // Inverts without an elev value are skipped.
                if (elev != null)
                {
                    _inverts[pipename] = new Tuple<double?, string>(elev, flowdir);
                }
            }

            // Rim and deposit values come from IMInfo as strings; numeric and point values are
            // parsed by the InfraModelXml helpers.
            RimType = IMInfo.GetValue("rimType");
            RimMaterial = IMInfo.GetValue("rimMaterial");
            RimLoad = IMInfo.GetValue("rimLoad");
            RimDiameter = InfraModelXml.ReadDouble(IMInfo.GetValue("rimDiameter"));
            RimCenterPt = InfraModelXml.Read2DPt(IMInfo.GetValue("rimCenter"));
            HeightDeposit = InfraModelXml.ReadDouble(IMInfo.GetValue("heightDeposit"));
            VolumeDeposit = InfraModelXml.ReadDouble(IMInfo.GetValue("volumeDeposit"));

            // These are read for every structure kind, though GenericAttributes lists them only
            // for Connection.
            EquipmentType = IMInfo.GetValue("equipmentType");
            EquipmentCode = IMInfo.GetValue("equipmentCode");
            EquipmentDesc = IMInfo.GetValue("equipmentDesc");
        }

        /// <summary>
        /// Point where the named pipe meets the structure: the centre point at that pipe's invert
        /// elevation. It is null if the centre is unknown or no invert with an elevation was stored
        /// for the pipe.
        /// </summary>
        public Point3D? GetPipeConnectionPt(string pipeName)
        {
            if (!CenterPt.HasValue)
            {
                return null;
            }

            if (!_inverts.TryGetValue(pipeName, out Tuple<double?, string> value))
            {
                return null;
            }

            double? elev = value.Item1;
            if (!elev.HasValue)
            {
                return null;
            }

            return new Point3D(CenterPt.Value.X, CenterPt.Value.Y, elev.Value);
        }

        /// <summary>
        /// Maps the main element's local name to a structure kind. The lookup is case-sensitive.
        /// </summary>
        private static Dictionary<string, StructureType> _StructureTypeXmlNames = new Dictionary<string, StructureType>
            {
                { "CircStruct", StructureType.Circular },
                { "RectStruct", StructureType.Rectangular },
                { "InletStruct", StructureType.Inlet },
                { "OutletStruct", StructureType.Outlet },
                { "Connection", StructureType.Connection },
            };
    }
}
