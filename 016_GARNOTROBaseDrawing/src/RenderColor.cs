namespace GARNOTRO.Base.Drawing
{
    /// <summary>
    /// A colour of its own for a geometry, as red, green and blue.
    /// </summary>
    public class RenderColor
    {
        // 0xRRGGBB
        private int rgb;

        private RenderColor(int rgb)
        {
            this.rgb = rgb;
        }

        /// <summary>
        /// The colour of the number 0xRRGGBB: 20000 is red 0, green 78, blue 32.
        /// </summary>
        public static RenderColor FromRGB(int rgb)
        {
            return new RenderColor(rgb);
        }
    }
}
