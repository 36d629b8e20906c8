using VidLibNet;

namespace GARNOTRO.Base.Drawing.Entity
{
    /// <summary>
    /// A single-line text. It sits at InsertionPoint; a justified text sits at AlignmentPoint,
    /// which stays null until set.
    /// </summary>
    public class Text : Geometry
    {
        /// <summary>
        /// A justification is a vertical and a horizontal half: its number is 3 * VerJustify +
        /// HorJustify.
        /// </summary>
        public enum JustifyType
        {
            BottomLeft = 0,
            Middle = 4,
            TopLeft = 6,
            TopRight = 8
        }

        public enum VerJustifyType
        {
            Bottom,
            Middle,
            Top
        }

        public enum HorJustifyType
        {
            Left,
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
        /// The vertical half of Justify.
        /// </summary>
        public VerJustifyType VerJustify
        {
            get { return (VerJustifyType)((int)justify / 3); }
            set { justify = (JustifyType)(3 * (int)value + (int)HorJustify); }
        }

        /// <summary>
        /// The horizontal half of Justify.
        /// </summary>
        public HorJustifyType HorJustify
        {
            get { return (HorJustifyType)((int)justify % 3); }
            set { justify = (JustifyType)(3 * (int)VerJustify + (int)value); }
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
