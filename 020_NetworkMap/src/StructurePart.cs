using System.Collections.Generic;
using System.Globalization;
using Geo = Autodesk.AutoCAD.Geometry;
using ACDB = Autodesk.AutoCAD.DatabaseServices;

namespace NetworkMap
{
    class StructurePart
    {
        enum Type
        {
            Outline, Polyline, Circle, Symbol, EquipmentLink
        }

        Type partType;

        /// <summary>
        /// Het referentiepunt in hetzelfde coördinatenstelsel als het symbool of de structuur met de structuurdelen.
        /// </summary>
        internal Geo.Point2d RefPt { get; private set; }
        /// <summary>
        /// Meerdere punten in hetzelfde coördinatenstelsel als het symbool of de structuur met de structuurdelen.
        /// </summary>
        internal List<Geo.Vector2d> Points { get; private set; }
        /// <summary>
        /// De naam van het symbool.
        /// </summary>
        internal string SymbolName { get; private set; }
        /// <summary>
        /// Het database-id van de planvoorstel-leiding.
        /// </summary>
        internal string LinkedEquipmentId { get; private set; }
        /// <summary>
        /// Het volgnummer van dit tekendeel in de structuur.
        /// </summary>
        internal int Nr { get; private set; }

        internal StructurePart(string linkedEquipmentId)
        {
            Points = new List<Geo.Vector2d>();
            partType = Type.EquipmentLink;
            LinkedEquipmentId = linkedEquipmentId;
        }

        /// <summary>
        /// Structuurdeel met het type erin gecodeerd, alsmede de nadere symboolnaam.
        /// </summary>
        /// <param name="typeCode">De eerste letter "P", "C" of "O" geeft aan of het een polyline, circle of outline is; het tweede getal het volgnummer van het tekendeel binnen het symbool of de structuur, vb "P1", "C3" of "O1.</param>
        /// <param name="symbolName">De naam van het symbool in de grijze lijst.</param>
        internal StructurePart(string typeCode, string symbolName)
        {
            Points = new List<Geo.Vector2d>();
            RefPt = new Geo.Point2d(0, 0);
            SymbolName = symbolName;
            // Outline returns early, so its number is never parsed and PartTypeCode always gives
            // "OL" for it.
            if (typeCode.StartsWith("O")) 
            {
                partType = Type.Outline;
                return;
            }

            if (typeCode.StartsWith("S"))
            {
                partType = Type.Symbol;
            }
            else if (typeCode.StartsWith("C"))
            {
                partType = Type.Circle;
            }
            else if (typeCode.StartsWith("P"))
            {
                partType = Type.Polyline;
            }

            // Unknown letters stay at the enum default, Outline, yet still parse a number. An
            // empty type code throws here.
            if (typeCode.Length < 2) return;

            if (int.TryParse(typeCode.Substring(1), out int val))
            {
                Nr = val;
            }
        }

        internal StructurePart(Geo.Point2d refPt, int nr)
        {
            Points = new List<Geo.Vector2d>();
            RefPt = refPt;
            Nr = nr;
        }

        /// <summary>
        /// Het structuurdeel met erin de polyline zoals die in de structuur staat.
        /// </summary>
        /// <param name="pline">De polyline.</param>
        /// <param name="isOutline">True als de polyline buitenbegrens moet opleveren, i.e. werkstrook.</param>
        internal bool Set(ACDB.Polyline pline, bool isOutline)
        {
            if (pline.NumberOfVertices < 2) return false;

            partType = isOutline ? Type.Outline : Type.Polyline;
            for (int i = 0; i < pline.NumberOfVertices; i++)
            {
                // Vertices are stored relative to RefPt, so RefPt must be set before this; Set
                // adds to any points already present.
                Points.Add(pline.GetPoint2dAt(i) - RefPt);
            }
            return true;
        }

        /// <summary>
        /// Het structuurdeel met de referentiepositie erin met erin het symbool zoals dat in de structuur staat.
        /// </summary>
        /// <param name="blockRef">Het geplaatste symbool.</param>
        internal bool Set(ACDB.BlockReference blockRef)
        {
            partType = Type.Symbol;
            var pt = new Geo.Point2d(blockRef.Position.X, blockRef.Position.Y);
            Points = new List<Geo.Vector2d>(1) { pt - RefPt };
            SymbolName = blockRef.Name;
            // The second entry is no point: X holds the scale and Y the rotation, read back by
            // Size and Rotation.
            Points.Add(new Geo.Vector2d(blockRef.ScaleFactors.X, blockRef.Rotation));

            return true;
        }

        internal bool Set(ACDB.Circle circle)
        {
            partType = Type.Circle;
            var pt = new Geo.Point2d(circle.Center.X, circle.Center.Y);
            Points = new List<Geo.Vector2d>() { pt - RefPt };
            // For a circle, the second entry holds the radius in X, which Size returns.
            Points.Add(new Geo.Vector2d(circle.Radius, 0));

            return true;
        }

        /// <summary>
        /// De schaalfactor in het geval van een symbool.
        /// </summary>
        internal double Size
        {
            get
            {
                // Size reads Points[1].X, the scale for symbols and the radius for circles;
                // outlines go through as well.
                if (partType == Type.Polyline || partType == Type.EquipmentLink || Points.Count < 2)
                    return 0.0;
                return Points[1].X;
            }
        }

        /// <summary>
        /// De hoek in het geval van een symbool, waarvan de schaal discreet kan zijn.
        /// </summary>
        internal double Rotation
        {
            get
            {
                if (partType != Type.Symbol || Points.Count < 2)
                    return 0.0;
                return Points[1].Y;
            }
        }

        internal string PartTypeCode
        {
            get
            {
                if (partType == Type.Outline)
                    return "OL";
                else if (partType == Type.Polyline)
                    return $"P{Nr}";
                else if (partType == Type.Circle)
                    return $"C{Nr}";
                else if (partType == Type.Symbol)
                    return $"S{Nr}";

                return null;
            }
        }

        internal bool IsOutline
        {
            get => partType == Type.Outline;
        }

        internal bool IsCircle
        {
            get => partType == Type.Circle;
        }

        internal bool IsSymbol
        {
            get => partType == Type.Symbol;
        }

        internal bool IsPolyline
        {
            get => partType == Type.Polyline;
        }
        public bool IsEquipmentLink
        {
            get => partType == Type.EquipmentLink;
        }

        /// <summary>
        /// Coordinates are invariant culture; unparsable text adds nothing and returns false.
        /// </summary>
        internal bool AddPoint(string x, string y)
        {
            if (!double.TryParse(x, NumberStyles.Any, CultureInfo.InvariantCulture, out double x2) ||
                !double.TryParse(y, NumberStyles.Any, CultureInfo.InvariantCulture, out double y2))
                return false;
            Points.Add(new Geo.Vector2d(x2, y2));
            return true;
        }
    }
}
