namespace GARNOTRO.Base.Drawing
{
    /// <summary>
    /// A drawing program as the drawing code sees it: Utility asks and changes, Renderer draws.
    /// </summary>
    public class DrawingInterface
    {
        public Utility Utility { get; protected set; }

        public Renderer Renderer { get; protected set; }
    }

    /// <summary>
    /// The CAD host's active drawing.
    /// </summary>
    public class AutocadInterface : DrawingInterface
    {
        public AutocadInterface()
        {
            Utility = new Utility();
            Renderer = new Renderer();
        }
    }

    /// <summary>
    /// What a drawn polyline is read back as.
    /// </summary>
    public enum PolyLineConvPreference
    {
        PolyArc
    }
}
