/*
 * Holds one cross-section laid out against a reference pipe: a point on that pipe, an offset to a
 * reference point, and an outline and pipe positions stored as vectors relative to the reference
 * point, plus the pipes shown in it. One constructor takes absolute drawing points and turns them
 * into relative vectors. The other path starts from a query row with the base values and then
 * fills the collections one row at a time through AddOutlinePt, AddPipePosition and AddPipe.
 * GetExtents then reads the horizontal span, using the outline if there is one and otherwise the
 * positioned pipes.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace NetworkMap
{
    internal class CrossSection
    {
        internal string RefPipeId { get; private set; }
        internal string Nr { get; private set; }
        internal Point2d PipePt { get; private set; }

        internal Vector2d RefOffset { get; private set; }

        internal List<Vector2d> Outline { get; private set; }
        internal Dictionary<string, Vector2d> PipePositions { get; private set; }
        internal List<Pipe> Pipes { get; private set; }

        /// <summary>
        /// Every constructor calls this first, so the Add methods and GetExtents always find lists
        /// and a dictionary, never null.
        /// </summary>
        private void Init()
        {
            Outline = new List<Vector2d>();
            Pipes = new List<Pipe>();
            PipePositions = new Dictionary<string, Vector2d>();
        }

        internal CrossSection(string refPipeId, string nr)
        {
            Init();
            RefPipeId = refPipeId;
            Nr = nr;
        }

        internal CrossSection(
            string refPipeId, string nr, 
            Point2d pipePt, Point2d refPt, 
            List<Point2d> outline,
            Dictionary<string, Point2d> pipePositions,
            List<Pipe> pipes)
        {
            Init();
            RefPipeId = refPipeId;
            Nr = nr;
            PipePt = pipePt;
            // RefOffset points from the pipe point to the reference point; for example, pipePt
            // (10,5) and refPt (12,8) give (2,3).
            RefOffset = refPt - pipePt;
            if (outline != null)
            {
                foreach (Point2d pt in outline)
                {
                    // Outline points are stored relative to refPt, so a point at (15,8) with refPt
                    // (12,8) becomes (3,0).
                    Outline.Add(pt - refPt);
                }
            }
            if (pipePositions != null)
            {
                foreach (KeyValuePair<string, Point2d> kvp in pipePositions)
                {
                    // Positions are stored relative to refPt in the same way.
                    PipePositions[kvp.Key] = kvp.Value - refPt;
                }
            }
            if (pipes != null)
            {
                // The list passed in is kept as the same object, so later changes the caller makes
                // to it show up here.
                Pipes = pipes;
            }
        }

        /// <summary>
        /// Columns 0 to 5 hold the reference pipe id, Nr, pipe X and Y, and offset X and Y.
        /// ParseDouble throws when a numeric column does not parse.
        /// </summary>
        internal CrossSection(List<string> csQueryRow) // From map db
        {
            Init();
            RefPipeId = csQueryRow[0];
            Nr = csQueryRow[1];
            double pipeX = ParseDouble(csQueryRow[2]);
            double pipeY = ParseDouble(csQueryRow[3]);
            PipePt = new Point2d(pipeX, pipeY);
            double refOffsetX = ParseDouble(csQueryRow[4]);
            double refOffsetY = ParseDouble(csQueryRow[5]);
            RefOffset = new Vector2d(refOffsetX, refOffsetY);
        }

        internal void AddOutlinePt(List<string> csQueryRow)
        {
            double vx, vy;
            // A row whose column 6 or 7 is not a number is skipped without error, unlike the
            // constructor, which throws.
            if (!TryParseDouble(csQueryRow[6], out vx)) return;
            if (!TryParseDouble(csQueryRow[7], out vy)) return;
            Vector2d v = new Vector2d(vx, vy);
            Outline.Add(v);
        }

        internal void AddPipePosition(List<string> csQueryRow)
        {
            // A later row for the same pipe id overwrites the earlier position.
            string pipeId = csQueryRow[2];
            double dx = ParseDouble(csQueryRow[3]);
            double dy = ParseDouble(csQueryRow[4]);
            Vector2d disp = new Vector2d(dx, dy);
            PipePositions[pipeId] = disp;
        }

        internal void AddPipe(List<string> csQueryRow)
        {
            // Columns 2 and 5 to 8 are passed to Pipe as raw strings.
            string pipeId = csQueryRow[2];
            string colour = csQueryRow[5];
            string radius = csQueryRow[6];
            string lineType = csQueryRow[7];
            string extra = csQueryRow[8];
            Pipes.Add(new Pipe(pipeId, colour, radius, lineType, extra));
        }

        /// <summary>
        /// With an outline, the span runs from its smallest to its largest X. Otherwise each pipe
        /// with a stored position adds its X plus and minus its radius; for example, X 2 and radius
        /// 0.5 give 1.5 and 2.5. A radius below 0.0001 is replaced by 0.001 so the pipe still has
        /// width. Pipes without a position are ignored. If nothing gives a span, the method returns
        /// false with left and right left at 0.
        /// </summary>
        internal bool GetExtents(out double left, out double right)
        {
            left = 0;
            right = 0;
            List<double> xCoordinates = null;
            if (Outline.Count > 0)
            {
                xCoordinates = Outline.Select(v => v.X).ToList();
            }
            else if (Pipes.Count > 0)
            {
                xCoordinates = new List<double>();
                foreach (Pipe pipe in Pipes)
                {
                    if (PipePositions.TryGetValue(pipe.Id, out Vector2d pos))
                    {
                        double radius = pipe.Radius;
                        if (radius < 0.0001) radius = 0.001;
                        xCoordinates.Add(pos.X - radius);
                        xCoordinates.Add(pos.X + radius);
                    }
                }
            }
            else return false;
            // If no pipe has a position, the list is empty and there is no span.
            if (xCoordinates.Count == 0) return false;
            left = xCoordinates.Min();
            right = xCoordinates.Max();
            return true;
        }

        internal bool HasOutline
        { get { return Outline.Count > 0; } }

        internal bool HasPipes
        { get { return Pipes.Count > 0; } }

        private double ParseDouble(string ds)
        {
            // Invariant culture means '.' is the decimal separator whatever the machine's settings
            // are.
            return double.Parse(ds, NumberStyles.Any, CultureInfo.InvariantCulture);
        }

        private bool TryParseDouble(string ds, out double dd)
        {
            return double.TryParse(ds, NumberStyles.Any, CultureInfo.InvariantCulture, out dd);
        }
    }
}
