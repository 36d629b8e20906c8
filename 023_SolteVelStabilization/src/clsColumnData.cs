namespace SolteVel.Stabilization
{
    /// <summary>
    /// One column of an area as read from its circle: the column height (top Z minus bottom Z) and
    /// the area of the circle.
    /// </summary>
    public class clsColumnData
    {
        public double Height { get; set; }
        public double CircleArea { get; set; }

        public clsColumnData(double height, double circleArea)
        {
            Height = height;
            CircleArea = circleArea;
        }
    }
}
