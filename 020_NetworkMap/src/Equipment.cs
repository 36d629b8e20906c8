/*
 * Holds one equipment row from a query, mostly as raw strings, with the position built by Position
 * from the same row. Cover and bottom elevations are parsed only when they are read.
 */
using Autodesk.AutoCAD.Geometry;
using System.Collections.Generic;
using System.Globalization;

namespace NetworkMap
{
    internal class Equipment
    {
        internal string Id { get; private set; }
        internal string Network { get; private set; }
        internal string Type { get; private set; }
        internal string Size { get; private set; }
        internal string Size2 { get; private set; }
        internal string Material { get; private set; }
        internal string CoverMaterial { get; private set; }
        internal bool HasScreenCover { get; private set; }
        internal string InstallationYear { get; private set; }
        internal string CoverZStr { get; private set; }
        internal string BottomZStr { get; private set; }
        internal string CS { get; private set; }
        internal string Note1 { get; private set; }
        internal string AcLink { get; private set; }
        internal string VacLink { get; private set; }
        internal string JacLink { get; private set; }
        internal string X { get; private set; }
        internal string Y { get; private set; }
        internal string Angle { get; private set; }
        internal Position Pt { get; private set; } 
        internal string Marking { get; private set; }
        internal List<Point2d> vertices { get; private set; }
        internal Equipment()
        {
        }
        internal bool HasCoverZ { get { return CoverZStr != null; } }

        internal bool HasBottomZ { get { return BottomZStr != null; } }

        /// <summary>
        /// Parsing uses invariant culture, so "12.5" gives 12.5, while null or non-numeric text
        /// gives 0. HasCoverZ only checks for null, so text that is not a number gives HasCoverZ
        /// true with CoverZ 0.
        /// </summary>
        internal double CoverZ { get { return GetDouble(CoverZStr); } }

        internal double BottomZ { get { return GetDouble(BottomZStr); } }


        internal Equipment(List<string> queryResultRow)
        {
            Id = queryResultRow[0];
            Pt = new Position(queryResultRow);
            // Any row longer than four columns must have at least 19, because columns 4 to 18 are
            // read without further checks.
            if (queryResultRow.Count > 4)
            {
                Network = queryResultRow[4];
                Type = queryResultRow[5];
                Size = queryResultRow[6];
                Material = queryResultRow[7];
                InstallationYear = queryResultRow[8];
                CoverZStr = queryResultRow[9];
                BottomZStr = queryResultRow[10];
                CS = queryResultRow[11];
                // HasScreenCover is true only when column 12 is exactly "SCRE".
                HasScreenCover = queryResultRow[12] == "SCRE";
                CoverMaterial = queryResultRow[13];
                Note1 = queryResultRow[14];
                VacLink = queryResultRow[15];
                JacLink = queryResultRow[16];
                Size2 = queryResultRow[17];
                Marking = queryResultRow[18];
            }
        }

        private bool TryGetDouble(string str, out double dd)
        {
            if (double.TryParse(str, NumberStyles.Any, CultureInfo.InvariantCulture, out dd))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        private double GetDouble(string str)
        {
            // TryParse sets dd to 0 on failure, and that 0 is returned.
            double.TryParse(str, NumberStyles.Any, CultureInfo.InvariantCulture, out double dd);
            return dd;
        }

    }
}
