namespace GARNOTRO.Base.Drawing
{
    /// <summary>
    /// The linetypes known by name; the numbers 2 to 6 name the five line styles that graphs hand
    /// out in turn.
    /// </summary>
    public enum LineTypeName
    {
        CONTINUOUS = 0,
        DASHED = 1,
        DASHED2 = 2,
        HIDDEN = 3,
        CENTER = 4,
        DASHDOT = 5,
        PHANTOM = 6,
        HSCNVERY1 = 7
    }

    /// <summary>
    /// A linetype of the drawing, by name.
    /// </summary>
    public class LineType
    {
        public LineType(LineTypeName name)
            : this(name.ToString())
        {
        }

        public LineType(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
