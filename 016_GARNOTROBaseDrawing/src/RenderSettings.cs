namespace GARNOTRO.Base.Drawing
{
    /// <summary>
    /// How a geometry is drawn: the layer it goes on.
    /// </summary>
    public class RenderSettings
    {
        // A drawing's own default layer.
        private string layer = "0";

        public RenderSettings()
        {
        }

        public string Layer
        {
            get { return layer; }
            set { layer = value; }
        }

        /// <summary>
        /// A copy that can be changed without changing this one.
        /// </summary>
        public RenderSettings GetCopy()
        {
            return (RenderSettings)MemberwiseClone();
        }
    }
}
