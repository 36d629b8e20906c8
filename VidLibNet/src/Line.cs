namespace VidLibNet
{
    /// <summary>
    /// A straight segment from Point1 to Point2.
    /// </summary>
    public class Line : Geometry
    {
        private Point3d point1;
        private Point3d point2;

        public Line(Point3d p1, Point3d p2)
        {
            point1 = p1;
            point2 = p2;
        }

        public Point3d Point1 { get { return point1; } }

        public Point3d Point2 { get { return point2; } }
    }
}
