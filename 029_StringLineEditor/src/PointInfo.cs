/*
 * Holds one point of a string line: line id, station in metres, surface height and layer code,
 * plus a section edge flag and an IsOk flag. Values come either from a '|'-separated text row or
 * from an entity's XData. ToString writes the same row format the text constructor reads.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System;
using System.Globalization;

namespace StringLineEditor
{
    internal class PointInfo
    {
        #region Private data

        string lineId    = null;
        /// <summary>
        /// Physical station of the point in meters. Limited to .001m
        /// </summary>
        double station   = 0;

        /// <summary>
        /// Terrain height at the point
        /// </summary>
        double surface   = 0;

        /// <summary>
        /// 0 -> surface (pinta), 9 -> bedrock (pohja)
        /// </summary>
        int layerId = 9;

        bool isSectionEdge = false;
        bool isOk = false;
        #endregion

        #region Construction

        /// <summary>
        /// Must have a separator char
        /// </summary>
        /// <param name="fileRow"></param>
        internal PointInfo(string fileRow)
        {
            var sArray = fileRow.Split('|');
            if(sArray.Length < 3)
                return;
            
            lineId = sArray[0];

            // E.g. "L1|12.345|101.20|0" gives station 12.345, surface 101.20 and layerId 0. IsOk
            // becomes true once the first three fields parse; a missing or unparsable fourth field
            // leaves layerId at 9.
            if (!double.TryParse(sArray[1], NumberStyles.Any, CultureInfo.InvariantCulture, out station))
                return;

            if (!double.TryParse(sArray[2], NumberStyles.Any, CultureInfo.InvariantCulture, out surface))
                return;

            isOk = true;
            if(sArray.Length < 4)
                return;

            int id;
            if (int.TryParse(sArray[3], out id))
                layerId = id;
        }

        internal PointInfo(string activeLineId, Entity ent)
        {
            if (ent == null)
                return;

            var xData = ent.XData;
            if(xData == null)
                return;

            var items = xData.AsArray();
            if (items.Length < 4)
                return;

            try
            {
                // code, surface height, station, section edge flag
                double code = (double)items[1].Value;
                // The small offset keeps codes stored as e.g. 0.9999 from truncating to 0.
                layerId = (int)(code + .001);
                surface = (double)items[2].Value;
                station = (double)items[3].Value;
                if(items.Length > 4)
                    isSectionEdge = Math.Abs((double)items[4].Value - 1.0) < 0.001;
            }
            catch
            {
                return;
            }
            
            if(activeLineId != null)
                lineId = activeLineId;
            else
                lineId = string.Format("{0:0.00}", surface);
            isOk = true;
        }
        #endregion

        #region Internal data access

        internal int LayerId
        {
            get { return layerId; }
        }

        internal int StationId
        {
            // The 0.01 offset stops float error from truncating one millimetre away, e.g. 12.345 m
            // gives 12345.
            get { return (int)(station * 1000.0 + 0.01); } // meters to mm
        }

        internal string LineId
        {
            get { return lineId; }
        }

        internal double Surface
        {
            get { return surface; }
        }

        internal bool IsOk
        {
            get { return isOk; }
        }

        internal bool IsSectionEdge
        {
            get { return isSectionEdge; }
        }
        #endregion

        #region Public methods

        override public string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}|{1:0.000}|{2:0.00}|{3:0}", lineId, station, surface, layerId);
        }

        public void Dump()
        {
            // Any layer code other than 0 is labelled as bedrock.
            var sLayer = layerId == 0 ? "pinta" : "pohja";
            Drawing.WriteLine(string.Format("Paalu = {0:0.000},  pinta = {1:0.00}, kerros = {2}", station, surface, sLayer));
        }

        #endregion

    }
}
