namespace VidLibNet
{
    /// <summary>
    /// Base of every drawable geometry: points, lines, arcs, polylines, and the blocks, texts and
    /// polygons built on them.
    /// </summary>
    public class Geometry
    {
        /// <summary>
        /// Moves the geometry to the height z. The base has no vertices of its own, so it has
        /// nothing to move; geometries with vertices override it.
        /// </summary>
        public virtual void SetZ(double z)
        {
        }
    }
}
