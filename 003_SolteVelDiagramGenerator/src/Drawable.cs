using System.Collections.Generic;
using System.Drawing.Drawing2D;

namespace SolteVel.DiagramGenerator
{
    /// <summary>
    /// 図: the polylines of one diagram, x = scaled value, y = -depth.
    /// </summary>
    public class Drawable
    {
        public List<Polyline> Polylines { get; } = new List<Polyline>();
    }

    /// <summary>
    /// ポリライン
    /// </summary>
    public class Polyline
    {
        public List<Point> Points { get; protected set; }

        public DashStyle LineStyle { get; set; }

        public bool IsClosed { get; set; }
    }

    /// <summary>
    /// 点
    /// </summary>
    public class Point
    {
        public double X { get; }

        public double Y { get; }

        public Point(double x, double y)
        {
            X = x;
            Y = y;
        }
    }
}
