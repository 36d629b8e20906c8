/*
 * Extends Polyline with the builders Generator uses: an empty list filled point by point with
 * AddPoint, a list wrapped with a line style, or a centred rectangle hanging down from y = 0. Trim
 * splits a finished polyline into pieces that stay on one side of a vertical x limit, inserting
 * crossing points computed by InterpolateY. Generator reads IsAtLeft to decide whether a series
 * starts from the negative start offset.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SolteVel.DiagramGenerator
{
    /// <summary>
    /// 図用のポリライン
    /// </summary>
    class DiagramPolyline : Polyline
    {
        /// <summary>
        /// 左側幅かどうか
        /// </summary>
        public bool IsAtLeft { get; set; }

        /// <summary>
        /// 空のポリラインを作成
        /// </summary>
        /// <param name="numPoints">点の数</param>
        internal DiagramPolyline(int numPoints)
        {
            // 点のリスト作成
            Points = new List<Point>(numPoints);
        }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="points">点のリスト</param>
        /// <param name="lineStyle">線種</param>
        /// <param name="isClosed">閉ループかどうか</param>
        internal DiagramPolyline(List<Point> points, System.Drawing.Drawing2D.DashStyle lineStyle = System.Drawing.Drawing2D.DashStyle.Solid, bool isClosed = false)
        {
            Points = points;
            LineStyle = lineStyle;
            IsClosed = isClosed;
        }
        /// <summary>
        /// コンストラクタ
        /// 長方形を作成する
        /// </summary>
        /// <param name="boxWidth">箱の幅</param>
        /// <param name="boxHeight">箱の高さ</param>
        internal DiagramPolyline(double boxWidth, double boxHeight)
        {
            // 幅が0でないかどうか
            bool hasWidth = Math.Abs(boxWidth) > 0.0001;
            // Y grows negative downward from 0, so the box spans depth 0 to -boxHeight. Example:
            // width 2 and height 3 give the closed loop (-1,0),(1,0),(1,-3),(-1,-3). A width with
            // magnitude at most 0.0001 instead gives the open two-point vertical line
            // (halfWidth,0),(halfWidth,-3).
            double halfWidth = boxWidth / 2.0;
            double height = boxHeight;

            // 点のリスト作成
            Points = new List<Point>(hasWidth ? 4 : 2);

            if (hasWidth)
            {
                // 左下
                Points.Add(new Point(-halfWidth, 0.0));
            }
            // 右下
            Points.Add(new Point(halfWidth, 0.0));
            // 右上
            Points.Add(new Point(halfWidth, -height));
            if (hasWidth)
            {
                // 左上
                Points.Add(new Point(-halfWidth, -height));
            }

            // 閉ループ
            IsClosed = hasWidth;
        }

        /// <summary>
        /// 座標値の追加
        /// </summary>
        /// <param name="x">X座標</param>
        /// <param name="y">Y座標</param>
        internal void AddPoint(double x, double y)
        {
            Points.Add(new Point(x, y));
        }

        /// <summary>
        /// xLimitでトリミング
        /// </summary>
        /// <param name="xLimit">トリミングする幅、0以上ならば正の範囲にトリミング、負ならば負の範囲にトリミング</param>
        /// <returns>トリミング後のDiagramPolyline</returns>
        internal IEnumerable<DiagramPolyline> Trim(double xLimit)
        {
            // For xLimit of 0 or more, points with X greater than xLimit are cut. For a negative
            // xLimit, points with X less than xLimit are cut.
            bool isNegativeSideLimit = xLimit < 0.0;

            List<DiagramPolyline> trimmedList = new List<DiagramPolyline>();

            if (Points.Count < 2)
            {
                return trimmedList;
            }

            var tempPointList = new List<Point>();
            bool prevWasSkiped = false;
            var prev = Points.First();
            tempPointList.Add(prev);
            foreach (var point in Points.Skip(1))
            {
                bool isSkip = isNegativeSideLimit ? (point.X < xLimit) : (point.X > xLimit);
                if (isSkip)
                {
                    // Crossing from kept to cut closes the current piece at the interpolated
                    // boundary point and starts a new empty list. Example with xLimit 10 and
                    // points (0,0),(20,-2),(0,-4): at (20,-2) the crossing is (10,-1), so the
                    // first piece is (0,0),(10,-1).
                    if (!prevWasSkiped)
                    {
                        if (tempPointList.Any())
                        {
                            double y = InterpolateY(xLimit, prev, point);
                            tempPointList.Add(new Point(xLimit, y));
                            trimmedList.Add(new DiagramPolyline(tempPointList, LineStyle));

                            tempPointList = new List<Point>();
                        }
                    }
                }
                else
                {
                    // Crossing back from cut to kept starts the new piece at the boundary before
                    // adding the point itself. In the example this is (10,-3), between (20,-2) and
                    // (0,-4).
                    if (prevWasSkiped)
                    {
                        double y = InterpolateY(xLimit, prev, point);
                        tempPointList.Add(new Point(xLimit, y));
                    }
                    tempPointList.Add(point);
                }
                prev = point;
                prevWasSkiped = isSkip;
            }
            // A trailing piece with one point or none is dropped. Each piece is open and keeps
            // LineStyle, but IsAtLeft is not copied to it.
            if (tempPointList.Count > 1)
            {
                trimmedList.Add(new DiagramPolyline(tempPointList, LineStyle));
            }
            return trimmedList;
        }

        /// <summary>
        /// X座標値からY座標値を返す
        /// </summary>
        /// <param name="x">指定X座標</param>
        /// <param name="pt1">pt1</param>
        /// <param name="pt2">pt2</param>
        /// <returns>補間Y座標値</returns>
        private double InterpolateY(double x, Point pt1, Point pt2)
        {
            // 指定X座標がpt1と同じ場合はpt1のY座標値
            if (Math.Abs(x - pt1.X) < 1.0e-6)
            {
                // Returning pt1.Y when x lies on pt1 avoids the division below in the case where
                // both points share that X.
                return pt1.Y;
            }
            
            // Straight-line interpolation: for x = 10 between (0,0) and (20,-2), this gives 0 +
            // (-2) × 10 / 20 = -1.
            return pt1.Y + (pt2.Y - pt1.Y) * (x - pt1.X) / (pt2.X - pt1.X);
        }
    }
}
