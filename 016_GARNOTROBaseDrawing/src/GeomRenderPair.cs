/*
 * Ties a geometry to the RenderSettings it is drawn with. The geometry can be swapped through its
 * setter, while the settings object stays the one passed in.
 */
namespace GARNOTRO.Base.Drawing
{
    /// <summary>
    /// A geometry and the settings it is drawn with.
    /// </summary>
    public class GeomRenderPair
    {
        private VidLibNet.Geometry geometry;
        private RenderSettings renderSettings;

        public GeomRenderPair(VidLibNet.Geometry geom, RenderSettings rs)
        {
            geometry = geom;
            renderSettings = rs;
        }

        public VidLibNet.Geometry Geometry
        {
            get { return geometry; }
            set { geometry = value; }
        }

        public RenderSettings RenderSettings
        {
            get { return renderSettings; }
        }
    }
}
