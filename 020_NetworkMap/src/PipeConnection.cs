/*
 * Builds a direction-aware view of one side of a pipe node. It copies the in- or out-height, its
 * raw string and its angle from a PipeNode, and it marks the connection as base when it matches an
 * id that may carry a sign prefix. Angles are kept between 0 and 2π. The in-angle is turned by π,
 * so both sides point away from the node. GetAngleDifferenceTo then compares two connections by
 * their angles.
 */
using System;

namespace NetworkMap
{
    class PipeConnection
    {
        internal string PipeId { get; private set; }
        internal bool IsOut { get; private set; }
        /// <summary>
        /// De ie het opgegeven nr heeft is base
        /// </summary>
        internal bool IsBase { get; private set; }
        internal bool HasZ { get; private set; }
        internal double Z { get; private set; }
        internal string ZStr { get; private set; }
        internal double Angle { get; set; }
        internal bool IsEdgeNode { get; private set; }
        internal Autodesk.AutoCAD.Geometry.Point2d EdgePt { get; set; }
        internal int Nr { get; set; }

        internal PipeConnection(PipeNode pipeNode, bool isOut, string basePipeOrEqId, bool isEdgeNode = false)
        {
            this.PipeId = pipeNode.PipeId;
            this.IsEdgeNode = isEdgeNode;
            this.IsOut = isOut;
            this.HasZ = isOut ? pipeNode.HasOutZ : pipeNode.HasInZ;
            this.ZStr = isOut ? pipeNode.OutZStr : pipeNode.InZStr;
            this.Z = isOut ? pipeNode.OutZ : pipeNode.InZ;
            // Reversing the in-angle makes it point away from the node, like the out-angle; for
            // example, an InAngle of 0 becomes π.
            this.Angle = isOut ? pipeNode.OutAngle : NormalizeAngle(pipeNode.InAngle - Math.PI);
            if (basePipeOrEqId == null)
            {
                return; // IsBase blijft false
            }
            // A "-" prefix makes the out-side of the named pipe the base; a "+" prefix or no
            // prefix makes its in-side the base. For example, "-P1" on pipe "P1" with isOut true
            // gives IsBase.
            bool minInBaseId = false; // de - of + teken bepaalt dat het base punt dit segment is. Dit wordt voornamelijk gebruikt voor heromrissen, maar hadden we eerder ook al voor pijlen.
            if (basePipeOrEqId.StartsWith("-"))
            {
                basePipeOrEqId = basePipeOrEqId.Substring(1);
                minInBaseId = true;
            }
            else if (basePipeOrEqId.StartsWith("+"))
            {
                basePipeOrEqId = basePipeOrEqId.Substring(1);
            }
            // Edge nodes are matched on the equipment id instead of the pipe id, and the sign
            // plays no part here.
            if (isEdgeNode)
            {
                if (basePipeOrEqId == pipeNode.EqId)
                {
                    IsBase = true;
                }
            }
            else if (basePipeOrEqId == this.PipeId)
            {
                if ((minInBaseId && isOut) || (!minInBaseId && !isOut))
                {
                    IsBase = true;
                }
            }
        }
        internal double GetAngleDifferenceTo(PipeConnection pipe)
        {
            return GetAngleDifference(this.Angle, pipe.Angle);
        }
        private double GetAngleDifference(double baseAngle, double angle)
        {
            baseAngle = NormalizeAngle(baseAngle);
            angle = NormalizeAngle(angle);
            // The tolerance check returns 0 for nearly equal angles, including 0 against 2π,
            // instead of a value close to 2π.
            if (AreAnglesEqual(baseAngle, angle))
                return 0;
            // The result is baseAngle minus angle, brought into 0..2π. For example, 0.1 − 6.2 =
            // −6.1, which normalizes to about 0.183.
            double difference = baseAngle - angle;
            return NormalizeAngle(difference);
        }
        private double NormalizeAngle(double angle)
        {
            var pi2 = 2 * Math.PI;
            // The upper check is strict, so exactly 2π stays 2π. That is why AreAnglesEqual treats
            // 0 and 2π as the same.
            while (angle < 0)
            {
                angle += pi2;
            }
            while (angle > pi2)
            {
                angle -= pi2;
            }
            return angle;
        }
        private bool AreAnglesEqual(double angle1, double angle2)
        {
            var pi2 = 2 * Math.PI;
            var range = 0.000001;
            if (Math.Abs(angle1 - angle2) < range)
                return true;
            if (Math.Abs(angle1) < range && Math.Abs(angle2 - pi2) < range)
                return true;
            if (Math.Abs(angle2) < range && Math.Abs(angle1 - pi2) < range)
                return true;
            return false;
        }
    }
}
