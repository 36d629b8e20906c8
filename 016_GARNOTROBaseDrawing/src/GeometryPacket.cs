/*
 * Pairs a geometry with render settings and a list of extended data entries, and can replace the
 * geometry with a version whose X and Y roles are exchanged. SwitchXy dispatches on the runtime
 * type. Points, and the insertion or alignment points of blocks and text, get their X and Y
 * swapped directly. Polylines and polyarcs are copied and transformed by two rotations, and any
 * other type yields null.
 */
using System;
using System.Collections.Generic;

namespace GARNOTRO.Base.Drawing
{
    [Serializable]
    public class GeometryPacket : GeomRenderPair
    {
        /// <summary>
        /// Starts empty for the first two constructors; the third stores the given list reference
        /// itself, so later changes to that list show here.
        /// </summary>
        private List<Xdata> xDataList = new List<Xdata>();

        /// <summary>
        /// Uses fresh default RenderSettings.
        /// </summary>
        public GeometryPacket(VidLibNet.Geometry geom) : base(geom, new RenderSettings())
        {
        }

        public GeometryPacket(VidLibNet.Geometry geom, RenderSettings rs) : base(geom, rs)
        {
        }

        public GeometryPacket(VidLibNet.Geometry geom, RenderSettings rs, List<Xdata> xDataList) : base(geom, rs)
        {
            this.xDataList = xDataList;
        }

        public List<Xdata> Xdata
        {
            get { return xDataList; }
            set { xDataList = value; }
        }

        public void SwitchXy()
        {
            // Replaces the held geometry instead of changing it in place; an unhandled geometry
            // type leaves Geometry null.
            Geometry = Switch(Geometry);
        }

        private static VidLibNet.Geometry Switch(VidLibNet.Geometry g)
        {
            // The type tests run in order and the first match wins, so a subclass of a listed type
            // is handled by the first check it passes.
            if (g is VidLibNet.Point3d)
            {
                return SwitchPoint(g as VidLibNet.Point3d);
            }
            if (g is VidLibNet.Line)
            {
                return SwitchLine(g as VidLibNet.Line);
            }
            if (g is VidLibNet.PolyLine)
            {
                return SwitchPolyLine(g as VidLibNet.PolyLine);
            }
            if (g is VidLibNet.PolyArc)
            {
                return SwitchPolyArc(g as VidLibNet.PolyArc);
            }
            if (g is GARNOTRO.Base.Drawing.Entity.Block)
            {
                return SwitchBlock(g as GARNOTRO.Base.Drawing.Entity.Block);
            }
            if (g is GARNOTRO.Base.Drawing.Entity.Text)
            {
                return SwitchText(g as GARNOTRO.Base.Drawing.Entity.Text);
            }
            return null;
        }

        private static VidLibNet.Point3d SwitchPoint(VidLibNet.Point3d p)
        {
            // Z is kept; e.g. (1, 2, 3) becomes (2, 1, 3).
            return new VidLibNet.Point3d(p.Y, p.X, p.Z);
        }

        private static VidLibNet.Geometry SwitchLine(VidLibNet.Line line)
        {
            VidLibNet.Line l = new VidLibNet.Line(SwitchPoint(line.Point1), SwitchPoint(line.Point2));
            return l;
        }

        private static VidLibNet.Geometry SwitchPolyLine(VidLibNet.PolyLine polyLine)
        {
            VidLibNet.PolyLine pLine = new VidLibNet.PolyLine(polyLine);
            // Works on a copy built from the input: it rotates by minus a quarter turn about the
            // origin first, then by a half turn about the axis given by (1,0,0).
            pLine.Rotate(new VidLibNet.Point3d(0, 0, 0), -(Math.PI / 2), 0);
            pLine.RotateAboutAxis(new VidLibNet.Point3d(1, 0, 0), Math.PI);
            return pLine;
        }

        private static VidLibNet.Geometry SwitchPolyArc(VidLibNet.PolyArc polyArc)
        {
            VidLibNet.PolyArc pArc = new VidLibNet.PolyArc(polyArc);
            pArc.Rotate(new VidLibNet.Point3d(0, 0, 0), -(Math.PI / 2), 0);
            pArc.RotateAboutAxis(new VidLibNet.Point3d(1, 0, 0), Math.PI);
            return pArc;
        }

        private static VidLibNet.Geometry SwitchBlock(GARNOTRO.Base.Drawing.Entity.Block block)
        {
            // Only the insertion point is swapped; name, scales, rotation and attributes carry
            // over unchanged, so the rotation is not adjusted for the swap.
            GARNOTRO.Base.Drawing.Entity.Block b = new GARNOTRO.Base.Drawing.Entity.Block(SwitchPoint(block.InsertPt), block.Name, block.XScale, block.YScale, block.RotRad);
            b.ZScale = block.ZScale;
            b.Attributes = block.Attributes;
            return b;
        }

        private static VidLibNet.Geometry SwitchText(GARNOTRO.Base.Drawing.Entity.Text text)
        {
            GARNOTRO.Base.Drawing.Entity.Text t = new Entity.Text(text.TextString, SwitchPoint(text.InsertionPoint), text.Height);
            // The alignment point is optional and is swapped only when present.
            if (text.AlignmentPoint != null)
            {
                t.AlignmentPoint = SwitchPoint(text.AlignmentPoint);
            }
            t.Justify = text.Justify;
            t.Rotation = text.Rotation;
            t.WidthFactor = text.WidthFactor;
            return t;
        }
    }
}
