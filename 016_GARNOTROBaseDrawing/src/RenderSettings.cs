namespace GARNOTRO.Base.Drawing
{
    /// <summary>
    /// How a geometry is drawn: the layer it goes on, and its colour when it has its own.
    /// </summary>
    public class RenderSettings
    {
        // A drawing's own default layer.
        private string layer = "0";
        // Null: the layer's colour.
        private RenderColor color = null;

        public RenderSettings()
        {
        }

        public RenderSettings(string layer)
        {
            this.layer = layer;
        }

        public RenderSettings(string layer, RenderColor color)
        {
            this.layer = layer;
            this.color = color;
        }

        public string Layer
        {
            get { return layer; }
            set { layer = value; }
        }

        /// <summary>
        /// Null: the layer's linetype.
        /// </summary>
        public LineType LineType { get; set; }

        public double LineTypeScale { get; set; } = 1.0;

        public double HatchScale { get; set; } = 1.0;

        /// <summary>
        /// True: a polyline's linetype pattern runs on over its vertices.
        /// </summary>
        public bool AcadLinetypeGeneration { get; set; }

        /// <summary>
        /// A copy that can be changed without changing this one.
        /// </summary>
        public RenderSettings GetCopy()
        {
            return (RenderSettings)MemberwiseClone();
        }
    }
}
