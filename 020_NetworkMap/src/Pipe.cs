using Autodesk.AutoCAD.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NetworkMap
{
    /// <summary>
    /// Leidinginformatie behorende bij 1 leiding. Leidingnodes worden apart gelezen.
    /// </summary>
    class Pipe
    {
        internal string Id { get; set; }
        internal string Network { get; set; }
        internal string Type { get; set; }
        internal string Specification { get; set; }
        internal string Diameter { get; set; }
        internal string Precision { get; set; }
        internal string Material { get; set; }
        internal string Jointing { get; set; }
        internal string Rating { get; set; }
        internal string InstallationYear { get; set; }
        internal string Length { get; set; }
        internal string ExternalClass { get; set; }
        internal string Status { get; set; }
        internal string CI { get; set; }
        internal string Addnum { get; set; }
        internal string AcLink { get; set; }
        internal string Marking { get; set; }
        internal string MarkingX { get; set; }
        internal string MarkingY { get; set; }
        internal string MarkingAngle { get; set; }
        /// <summary>
        /// Only the type code "K" counts as a canal; the comparison is exact and case-sensitive.
        /// </summary>
        internal bool IsCanal { get => Type == "K"; }
        /// <summary>
        /// De knooppunten of punten in de leiding.
        /// </summary>
        internal List<PipeNode> Nodes { get; set; }

        /// <summary>
        /// Default initializer, waarvan de bedoeling was om de default constructor te gebruiken en vervolgens de properties te initializen.
        /// </summary>
        internal Pipe() { }

        /// <summary>
        /// Leidingsegment zonder nodes, met netwerknr, leidingsoort en diameter. Wordt bij de leidingknopen gebruikt, welke een apart segment zijn.
        /// </summary>
        /// <param name="network">Netwerknummer.</param>
        /// <param name="type">Soort leiding, vb "W".</param>
        /// <param name="radius">Straal welke in meters wordt opgegeven. De straal wordt omgerekend naar de standaard diameter in mm.</param>
        internal Pipe(string id, string network, string type, double radius)
        {
            Id = id;
            Network = network;
            Type = type;
            // The radius is in meters, so times 2000 gives the diameter in mm, rounded to whole
            // mm: radius 0.0625 gives "125".
            Diameter = $"{radius * 2000:0}";
        }

        /// <summary>
        /// Leidingsegment uit de manhole_drawing_pipe tabel, zonder nodes.
        /// </summary>
        /// <param name="network">Netwerknummer.</param>
        /// <param name="type">Soort leiding, vb "W".</param>
        /// <param name="diameter">De diameter in mm.</param>
        internal Pipe(string id, string network, string type, string diameter, string specification)
        {
            Id = id;
            Network = network;
            Type = type;
            Diameter = diameter;
            Specification = specification;
        }

        /// <summary>
        /// De diameter ombgerekend naar meters.
        /// </summary>
        internal double Radius
        {
            // Inverse of the radius constructor: "125" gives 0.0625 m. An unparsable or null
            // diameter gives 0. This parse uses the current culture, unlike the invariant parsing
            // in PipeNode.
            get => double.TryParse(Diameter, out double d) ? d / 2000 : 0;
        }

        /// <summary>
        /// Leiding vanuit een database tabelrij. Regel wordt verondersteld te matchen met de query in PipeReader.GetPipeRow().
        /// </summary>
        /// <param name="pipeTableRow">De data, waarvan in de query de velden zijn gekozen.</param>
        internal Pipe(List<string> pipeTableRow)
        {
            // Column order must match the select list of the pipe query exactly; Precision and
            // Specification come after Addnum, not in property order, and fewer than 19 columns
            // throws.
            Id = pipeTableRow[0];
            Network = pipeTableRow[1];
            Type = pipeTableRow[2];
            Diameter = pipeTableRow[3];
            Material = pipeTableRow[4];
            Jointing = pipeTableRow[5];
            Rating = pipeTableRow[6];
            InstallationYear = pipeTableRow[7];
            Length = pipeTableRow[8];
            ExternalClass = pipeTableRow[9];
            Status = pipeTableRow[10];
            CI = pipeTableRow[11];
            Addnum = pipeTableRow[12];
            Precision = pipeTableRow[13];
            Specification = pipeTableRow[14];
            Marking = pipeTableRow[15];
            MarkingX = pipeTableRow[16];
            MarkingY = pipeTableRow[17];
            MarkingAngle = pipeTableRow[18];
        }

        /// <summary>
        /// De lengte van de leidingpunten, rekening houdend met een eventuele knik in de leiding.
        /// </summary>
        internal double GeometricLength
        {
            get
            {
                // Fewer than two nodes has no length, so 0 is returned instead of throwing.
                if (Nodes == null || Nodes.Count < 2 ) return 0;

                if (!Nodes[0].GetPt(out Point2d pt)) return 0;

                double length = 0;
                foreach (var node in Nodes.Skip(1))
                {
                    if (node.GetPt(out Point2d p))
                    {
                        // Distance is only added when this node has a point, so a node without
                        // coordinates adds nothing.
                        length += p.GetDistanceTo(pt);
                        // The previous point is only replaced when parsing succeeded, so after a node
                        // without coordinates the next segment is measured from the last valid point.
                        pt = p;
                    }
                }
                return length;
            }
        }

        /// <summary>
        /// Punten op een relatieve afstand langs de leiding, alsof de leiding kaarsrecht is, ongeacht hoe de leidingnodes zijn gelegen.
        /// </summary>
        /// <param name="offsetAtStart">De verschuiving loodrecht ten opzichte van de leidingnode bij het begin van de leiding. Relatieve afstand 0.</param>
        /// <param name="offsetAtEnd">De verschuiving loodrecht ten opzichte van de leidingnode bij het einde van de leiding. Relatieve afstand 1.</param>
        internal List<Point2d> GetOffsetPts(double offsetAtStart, double offsetAtEnd)
            => GetOffsetPts(new Vector2d(offsetAtStart, 0.0), new Vector2d(offsetAtEnd, 0.0), false)?.Select(p => new Point2d(p.X, p.Y)).ToList();

        /// <summary>
        /// Ga één geometrische meter langs het pad en meet het gedeelte ERVOOR. Deze lengte dan ook als relatieve afstand nemen. Op die afstand het interpoleerde punt bepalen. Dan de offset van pad tot leidingpunt. Het is een loodrechte afstand en een hoogteverschil.
        /// </summary>
        /// <param name="offsetAtStart">De verschuiving loodrecht ten opzichte van de leidingnode bij het begin van de leiding. Relatieve afstand 0.</param>
        /// <param name="offsetAtEnd">De verschuiving loodrecht ten opzichte van de leidingnode bij het einde van de leiding. Relatieve afstand 1.</param>
        /// <param name="allowNodeStep">True als bij de node met een hoogteverschil dubbel gezet moet worden. Bij XML PAS leidingsegmenten wel, bij XML Kleinschalig niet.</param>
        internal List<Point3d> GetOffsetPts(Vector2d offsetAtStart, Vector2d offsetAtEnd, bool allowNodeStep)
        {
            // Nodes must be non-null and non-empty here; unlike GeometricLength this method
            // indexes Nodes[0] directly. A length of 0 makes every relative distance NaN or
            // infinite.
            var geometricLength = GeometricLength; // geometrische lengte langs aansluitpunten, maakt niet uit of het nu haaks op elkaar staat, of niet.
            var pipePts = new List<Point3d>(Nodes.Count);
            if (!Nodes[0].GetPt(out Point2d ptStart)) return null;

            double distSoFar = 0;
            // The loop starts again at the first node, so its distance to itself is 0 and it gets
            // the start offset exactly.
            foreach (var node in Nodes)
            {
                if (node.GetPt(out Point2d ptEnd))
                {
                    distSoFar += ptEnd.GetDistanceTo(ptStart); // deze afstand gaat nog over de leidingnodes, met eventuele nauwkeurigheidsverschillen van de som der delen t.o.v. de som van het geheel.
                    // Example: a length of 10 and 4 so far give 0.4, so with offsets 1 and 3 the
                    // lateral offset dX becomes 1.8.
                    var relativeDistance = distSoFar / geometricLength; // voor 0 <= distSoFar <= geometricLength geldt 0 <= relativeDistance <= 1
                    var dX = (offsetAtEnd.X - offsetAtStart.X) * relativeDistance + offsetAtStart.X;
                    var dY = (offsetAtEnd.Y - offsetAtStart.Y) * relativeDistance + offsetAtStart.Y;
                    // Nodes whose offset point can't be formed are skipped and ptStart stays put,
                    // so the next node's distance spans the gap.
                    if (node.GetOffsetPt(dX, out Point2d pt))
                    {
                        if (allowNodeStep && node.HasZStep)
                        {
                            // With a height step the in-height is added first, so the node yields
                            // two points at the same XY: the in-height and then the out-height.
                            pipePts.Add(new Point3d(pt.X, pt.Y, node.InZ + dY));
                        }
                        // Height preference is out-height, then in-height, then base height; the
                        // out-height is what continues into the next segment.
                        var baseZ = node.HasOutZ ? node.OutZ : node.HasInZ ? node.InZ : node.BaseZ;
                        pipePts.Add(new Point3d(pt.X, pt.Y, baseZ + dY));
                        ptStart = ptEnd;
                    }
                }
            }

            return pipePts;
        }
    }
}
