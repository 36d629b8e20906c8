/*
 * Holds one block insert as plain data: position, block name, x/y/z scale, rotation in radians and
 * attribute values by tag. The constructor fixes everything except ZScale and Attributes.
 * Utility.InsertBlock builds one with the drawing file's path as the name and hands it to the
 * Renderer.
 */
using VidLibNet;

namespace GARNOTRO.Base.Drawing.Entity
{
    /// <summary>
    /// An insert of the named block at a point, scaled and turned (radians), with attribute values.
    /// </summary>
    public class Block : Geometry
    {
        private Point3d insertPt;
        private string name;
        private double xScale;
        private double yScale;
        /// <summary>
        /// No constructor argument sets it, so a block is unscaled in z unless ZScale is set.
        /// </summary>
        private double zScale = 1.0;
        private double rotRad;
        private Attributes attributes = new Attributes();

        public Block(Point3d insertPt, string name, double xScale, double yScale, double rotRad)
        {
            this.insertPt = insertPt;
            this.name = name;
            this.xScale = xScale;
            this.yScale = yScale;
            this.rotRad = rotRad;
        }

        public Point3d InsertPt { get { return insertPt; } }

        public string Name { get { return name; } }

        public double XScale { get { return xScale; } }

        public double YScale { get { return yScale; } }

        public double RotRad { get { return rotRad; } }

        public double ZScale
        {
            get { return zScale; }
            set { zScale = value; }
        }

        public Attributes Attributes
        {
            get { return attributes; }
            set { attributes = value; }
        }
    }
}
