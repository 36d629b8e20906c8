/*
 * Pairs a StringLine with a vertex index and caches that vertex's point; when the index is past
 * the end of the line's points, Point keeps its default value.
 */
namespace StringLineEditor
{
    /// <summary>
    /// Point projected to object path string line.
    /// </summary>
    internal class ProjectionOnLine
    {
        internal StringLine Line { get; private set; }
        internal int PtIndex { get; private set; }
        internal Autodesk.AutoCAD.Geometry.Point3d Point { get; private set; }

        internal ProjectionOnLine(StringLine line, int ptIndex)
        {
            Line = line;
            PtIndex = ptIndex;

            if (line.Points.Count > ptIndex)
            {
                this.Point = Line.Points[ptIndex];
            }
        }
    }
}
