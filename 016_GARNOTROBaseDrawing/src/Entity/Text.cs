using VidLibNet;

namespace GARNOTRO.Base.Drawing.Entity
{
    /// <summary>
    /// A single-line text. It sits at InsertionPoint; a justified text sits at AlignmentPoint,
    /// which stays null until set.
    /// </summary>
    public class Text : Geometry
    {
        public enum JustifyType
        {
            BottomLeft,
            Middle
        }

        private string textString;
        private Point3d insertionPoint;
        private double height;
        private Point3d alignmentPoint = null;
        private JustifyType justify = JustifyType.BottomLeft;
        private double rotation = 0.0;
        private double widthFactor = 1.0;

        public Text(string text, Point3d point, double height)
        {
            textString = text;
            insertionPoint = point;
            this.height = height;
        }

        public string TextString { get { return textString; } }

        public Point3d InsertionPoint { get { return insertionPoint; } }

        public double Height { get { return height; } }

        public Point3d AlignmentPoint
        {
            get { return alignmentPoint; }
            set { alignmentPoint = value; }
        }

        public JustifyType Justify
        {
            get { return justify; }
            set { justify = value; }
        }

        /// <summary>
        /// Radians.
        /// </summary>
        public double Rotation
        {
            get { return rotation; }
            set { rotation = value; }
        }

        public double WidthFactor
        {
            get { return widthFactor; }
            set { widthFactor = value; }
        }
    }
}
