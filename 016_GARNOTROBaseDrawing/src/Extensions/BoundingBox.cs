/*
 * Represents an axis-aligned rectangle whose coordinate system is held as a bare EPSG code string,
 * defaulting to 4326. The four-value constructor sorts each coordinate pair so that x1/y1 hold the
 * minimum and x2/y2 the maximum. The getters, formatters, area and partition methods all read
 * through LowerLeft and UpperRight and depend on that ordering. Partitioning splits a box at its
 * midpoints into quarters, either once or recursively until each piece fits a given area, and each
 * child keeps the parent's Epsg.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using VidLibNet;

namespace Garnotro.Base.Drawing.Extensions
{
    
    public class BoundingBox
    {
        /// <summary>
        /// True only for boxes made by the parameterless constructor; their coordinates stay zero,
        /// so formatting an empty box yields zeros.
        /// </summary>
        bool isEmpty;
        double x1;
        double y1;
        double x2;
        double y2;

        string epsg = "4326";

        public string Epsg
        {
            get { return epsg; }
            set { 
                // Normalized on assignment, so "EPSG:4326" and "4326" are stored the same way.
                epsg = GetEpsgNumber(value);
            }
        }


        /// <summary>
        /// Builds a new instance on each access, so no caller shares it with another.
        /// </summary>
        public static BoundingBox Empty { get { return new BoundingBox(); } }

        public static string GetEpsgNumber(string epsg)
        {
            // Removes each of three known prefixes wherever it occurs and leaves any other text as
            // it is; e.g. "EPSG:4326" becomes "4326".
            return epsg.Replace("urn:EPSG:geographicCRC:", "").Replace("EPSG:", "").Replace("http://www.opengis.net/gml/srs/epsg.xml#", "");
        }

        public BoundingBox()
        {
            this.isEmpty = true;
            this.x1 = 0;
            this.y1 = 0;
            this.x2 = 0;
            this.y2 = 0;
        }

        public BoundingBox(double x1, double y1, double x2, double y2, string epsg="4326")
        {
            // Lets callers pass any two opposite corners; e.g. (5, 1, 2, 3) is stored as x1=2,
            // x2=5, y1=1, y2=3.
            if (x1 < x2)
            {
                this.x1 = x1;
                this.x2 = x2;
            }
            else
            {
                this.x2 = x1;
                this.x1 = x2;
            }
            if (y1 < y2)
            {
                this.y1 = y1;
                this.y2 = y2;
            }
            else
            {
                this.y2 = y1;
                this.y1 = y2;
            }

            this.isEmpty = false;
            this.Epsg = epsg;
        }

        /// <summary>
        /// Uses only X and Y of both points, and the box always gets the default EPSG 4326.
        /// </summary>
        public BoundingBox(Point3d p1, Point3d p2)
            : this(p1.X, p1.Y, p2.X, p2.Y){}

        public Point3d LowerLeft { get { return new Point3d(x1, y1, 0); } }

        public Point3d UpperRight { get { return new Point3d(x2, y2, 0); } }

        public bool IsEmpty { get { return isEmpty; } }

        public string LowerLeftAsString
        {
            get
            {
                // The invariant format keeps the decimal separator a period under any current
                // culture.
                NumberFormatInfo myNFI = NumberFormatInfo.InvariantInfo;
                return String.Format(myNFI, "{0} {1}", LowerLeft.X, LowerLeft.Y);
             }
        }

        public string UpperRightAsString
        {
            get
            {
                NumberFormatInfo myNFI = NumberFormatInfo.InvariantInfo;
                return String.Format(myNFI, "{0} {1}", UpperRight.X, UpperRight.Y);
            }
        }

        public override string ToString()
        {
            NumberFormatInfo myNFI = NumberFormatInfo.InvariantInfo;
            return String.Format(myNFI, "{0},{1},{2},{3}", LowerLeft.X, LowerLeft.Y, UpperRight.X, UpperRight.Y);
        }

        public string ToStringWithEpsg()
        {
            return this.ToString() + ",EPSG:" + this.Epsg;
        }

        public double GetArea()
        {
            double x1 = this.LowerLeft.X;
            double y1 = this.LowerLeft.Y;
            double x2 = this.UpperRight.X;
            double y2 = this.UpperRight.Y;
            // Width times height; e.g. corners (0,0) and (4,2) give 8, and an empty box gives 0.
            return (x2 - x1) * (y2 - y1);
        }

        /// <summary>
        /// Returns this box itself when its area is at most the limit; otherwise it quarters the
        /// box at the midpoints and recurses into each quarter, collecting results in lower-left,
        /// lower-right, upper-left, upper-right order. E.g. a 4 by 2 box with limit 3 has area 8,
        /// so it splits into four 2 by 1 boxes of area 2 and returns those four.
        /// </summary>
        public List<BoundingBox> Partition(double area)
        {
            List<BoundingBox> bboxList = new List<BoundingBox>();
            double x1 = this.LowerLeft.X;
            double y1 = this.LowerLeft.Y;
            double x2 = this.UpperRight.X;
            double y2 = this.UpperRight.Y;
            if ((x2 - x1) * (y2 - y1) > area)
            {
                double x = x1 + (x2 - x1) / 2;
                double y = y1 + (y2 - y1) / 2;
                BoundingBox bb1 = new BoundingBox(x1, y1, x, y, this.Epsg);
                BoundingBox bb2 = new BoundingBox(x, y1, x2, y, this.Epsg);
                BoundingBox bb3 = new BoundingBox(x1, y, x, y2, this.Epsg);
                BoundingBox bb4 = new BoundingBox(x, y, x2, y2, this.Epsg);
                bboxList.AddRange(bb1.Partition(area));
                bboxList.AddRange(bb2.Partition(area));
                bboxList.AddRange(bb3.Partition(area));
                bboxList.AddRange(bb4.Partition(area));
            }
            else
            {
                bboxList.Add(this);
            }
            return bboxList;
        }

        /// <summary>
        /// Cuts a boundingbox into four equal quarters
        /// </summary>
        public List<BoundingBox> Partition()
        {
            List<BoundingBox> bboxList = new List<BoundingBox>();
            double x1 = this.LowerLeft.X;
            double y1 = this.LowerLeft.Y;
            double x2 = this.UpperRight.X;
            double y2 = this.UpperRight.Y;
            double x = x1 + (x2 - x1) / 2;
            double y = y1 + (y2 - y1) / 2;
            
            BoundingBox bb1 = new BoundingBox(x1, y1, x, y, this.Epsg);
            BoundingBox bb2 = new BoundingBox(x, y1, x2, y, this.Epsg);
            BoundingBox bb3 = new BoundingBox(x1, y, x, y2, this.Epsg);
            BoundingBox bb4 = new BoundingBox(x, y, x2, y2, this.Epsg);
            bboxList.AddRange(new BoundingBox[]{bb1,bb2,bb3,bb4});
            
            return bboxList;
        }

        public PolyLine ToPolyline()
        {
            // Corners are appended as lower-left, lower-right, upper-right, upper-left, and the
            // line is then closed back toward the start.
            PolyLine pl = new PolyLine();
            Point3d p0 = new Point3d(this.LowerLeft.X, this.LowerLeft.Y, 0);
            Point3d p1 = new Point3d(this.UpperRight.X, this.LowerLeft.Y, 0);
            Point3d p2 = new Point3d(this.UpperRight.X, this.UpperRight.Y, 0);
            Point3d p3 = new Point3d(this.LowerLeft.X, this.UpperRight.Y, 0);
            pl.Append(new Point3d[] { p0, p1, p2, p3 });
            pl.MakeClosed();
            return pl;
        }

    }

}
