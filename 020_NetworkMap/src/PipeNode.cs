/*
 * Holds one pipe-node row as raw strings: the position, the in- and out-heights, the in- and
 * out-angles, the base height and a begin/end marker. Presence flags come only from null checks.
 * Numbers are parsed on demand with the invariant culture, and they fall back to 0 when parsing
 * fails. GetPt gives the node position. GetOffsetPt shifts that position sideways by crossing the
 * offset lines of the incoming and outgoing directions, so a bend gets a mitred corner. Pipe uses
 * both to measure its length and to build offset paths.
 */
using Autodesk.AutoCAD.Geometry;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace NetworkMap
{
    class PipeNode
    {
        internal string PipeId { get; private set; }
        internal string PipeNetwork { get; private set; }
        internal string EqId { get; private set; }
        internal string X { get; private set; }
        internal string Y { get; private set; }
        internal bool HasInPipe { get; private set; }
        internal bool HasOutPipe { get; private set; }
        internal bool HasInZ { get; private set; }
        internal string InZStr { get; private set; }
        internal bool HasOutZ { get; private set; }
        internal string OutZStr { get; private set; }
        internal bool HasBaseZ { get; private set; }
        internal string BaseZStr { get; private set; }
        internal string InAngleStr { get; private set; }
        internal string OutAngleStr { get; private set; }
        internal string BeginEnd { get; private set; }

        /// <summary>
        /// Column 3 of the row is not read. Columns 4 to 11 map in order to inZ, outZ, inAngle,
        /// outAngle, beginEnd, x, y and zb.
        /// </summary>
        internal PipeNode(List<string> connectionRow) :
            this(connectionRow[0], connectionRow[1], connectionRow[2], connectionRow[4], connectionRow[5], connectionRow[6], connectionRow[7], connectionRow[8], connectionRow[9], connectionRow[10], connectionRow[11])
        {
        }

        internal PipeNode(string pipeId, string pipeNetwork, string eqId, string inZ, string outZ, string inAngle, string outAngle, string beginEnd, string x, string y, string zb)
        {
            this.PipeId = pipeId;
            this.PipeNetwork = pipeNetwork;
            this.EqId = eqId;
            this.X = x;
            this.Y = y;
            // Only null counts as absent. An empty or unparseable string sets the flag to true but
            // later parses to 0.
            this.HasInPipe = inAngle != null;
            this.HasOutPipe = outAngle != null;
            this.InAngleStr = inAngle;
            this.OutAngleStr = outAngle;
            this.HasInZ = inZ != null;
            this.InZStr = inZ;
            this.HasOutZ = outZ != null;
            this.OutZStr = outZ;
            this.HasBaseZ = zb != null;
            this.BaseZStr = zb;
            this.BeginEnd = beginEnd;
        }

        /// <summary>
        /// Begin van de leidingsegment ofwel de leiding zelf. De B is niet alfabetisch de eerste!
        /// </summary>
        internal bool IsFirst
        {
            get => BeginEnd == "B";
        }
        
        internal bool IsLast
        {
            get => BeginEnd == "E";
        }

        internal bool HasZStep
        {
            // The strings are compared, not the numbers, so "1.0" and "1.00" count as a step.
            get => HasInZ && HasOutZ && (InZStr != OutZStr);
        }
        
        internal double InZ
        {
            get => ParseDouble(InZStr);
        }

        internal double OutZ
        {
            get => ParseDouble(OutZStr);
        }

        internal double BaseZ
        {
            get => ParseDouble(BaseZStr);
        }

        internal double InAngle
        {
            get => ParseDouble(InAngleStr);
        }
        
        internal double OutAngle
        {
            get => ParseDouble(OutAngleStr);
        }

        internal bool GetPt(out Point2d pt)
        {
            if (TryParseDouble(X, out double x) && TryParseDouble(Y, out double y))
            {
                pt = new Point2d(x, y);
                return true;
            }
            pt = Point2d.Origin;
            return false;
        }

        /// <summary>
        /// 12345.001953125 of 62442.002005995
        /// </summary>
        private double ParseDouble(string ds)
        {
            // TryParse leaves d at 0 on failure, so a missing or invalid value reads as 0. The
            // Has… flags are the only way to tell these cases apart.
            _ = double.TryParse(ds, NumberStyles.Any, CultureInfo.InvariantCulture, out double d);
            return d;
        }

        private bool TryParseDouble(string ds, out double val)
        {
            val = 0.0;
            return double.TryParse(ds, NumberStyles.Any, CultureInfo.InvariantCulture, out val);
        }

        internal bool GetOffsetPt(double offset, out Point2d pt)
        {
            if (!GetPt(out pt)) return false;

            // When only one angle is present, both lines share that direction, which gives a plain
            // perpendicular shift.
            var baseAngle = InAngle;
            if (InAngleStr == null)
                baseAngle = OutAngle;
            var offsetAngle = OutAngle;
            if (OutAngleStr == null)
                offsetAngle = InAngle;

            var refVector = new Vector2d(1, 0);
            var lookBackVector = refVector.RotateBy(baseAngle);
            var lookForwardVector = refVector.RotateBy(offsetAngle);
            // Rotating by −π/2 puts a positive offset to the right of the direction of travel; for
            // example, angle 0 with offset 2 gives the vector (0, −2).
            var clockwise90 = -Math.PI/2;
            var offsetVectorIn = new Vector2d(offset, 0).RotateBy(baseAngle + clockwise90);
            var offsetVectorOut = new Vector2d(offset, 0).RotateBy(offsetAngle + clockwise90);
            if (!GetIntersection(pt - lookBackVector + offsetVectorIn, pt + offsetVectorIn, pt + offsetVectorOut, pt + lookForwardVector + offsetVectorOut, out Point2d ptIns)) return false;

            pt = ptIns;
            return true;
        }

        private bool GetIntersection(Point2d pt11, Point2d pt12, Point2d pt21, Point2d pt22, out Point2d ptIns)
        {
            ptIns = default(Point2d);
            // d and d2 are the Y and X deltas of the first line; d3 and d4 are those of the
            // second.
            double d = pt12.Y - pt11.Y;
            double d2 = pt12.X - pt11.X;
            double d3 = pt22.Y - pt21.Y;
            double d4 = pt22.X - pt21.X;
            // Equal cross-products mean the lines are parallel, as on a straight run. The shifted
            // end of the first line is used only when its X matches the start of the second within
            // 0.0001.
            if (d * d4 == d3 * d2)
            {
                if (IsEqual(pt12.X, pt21.X))
                {
                    ptIns = pt12;
                    return true;
                }
                return false;
            }
            // This form of X avoids dividing by either line's X delta, so vertical lines still
            // give a result.
            double d5 = ((pt21.Y - pt11.Y) * d2 * d4 + d * d4 * pt11.X - d3 * d2 * pt21.X) / (d * d4 - d3 * d2);
            // Y is taken from the line with the larger X delta, which avoids dividing by zero or
            // by a tiny number.
            double y = Math.Abs(d2) >= Math.Abs(d4)
                ? pt11.Y + d / d2 * (d5 - pt11.X)
                : pt21.Y + d3 / d4 * (d5 - pt21.X);
            ptIns = new Point2d(d5, y);
            return true;
        }

        private bool IsEqual(double d1, double d2)
        {
            return Math.Abs(d1 - d2) < 0.0001;
        }
    }
}
