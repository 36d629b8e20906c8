/*
 * Holds a coordinate system's EPSG code, an optional SRID and two precision strings for
 * coordinates and heights; the SRID reads as the text "NULL" whenever no value is set.
 */
namespace Cyvovo.Beldalio.KuntaGml
{
    public class CoordinateSystem
    {

        /// <summary>
        /// Backing value for Srid, which may be null or empty.
        /// </summary>
        private string srid;
        public CoordinateSystem(string Epsg, string Srid = "", string CoordinatePrecision = "F4", string HeightPrecision = "F3")
        {
            this.Epsg = Epsg;
            this.Srid = Srid;
            this.CoordinatePrecision = CoordinatePrecision;
            this.HeightPrecision = HeightPrecision;
        }

        public string Epsg
        {
            get;
            set;
        }
        public string Srid
        {
            get
            {
                // Null and empty both count as unset, so the constructor's default "" reads back
                // as "NULL".
                if (string.IsNullOrEmpty(srid))
                    return "NULL";
                else
                    return srid;
            }
            set
            {
                srid = value;
            }
        }

        public string CoordinatePrecision
        {
            get;
            set;
        }
        public string HeightPrecision
        {
            get;
            set;
        }
    }
}
