/*
 * Converts between the program's point, line, arc and polyline types and Oracle MDSYS.SDO_GEOMETRY
 * constructor text. It also packs property dictionaries into delimited strings and back, reads
 * points and interpretation codes from DataRows, and builds INSERT and UPDATE statements from
 * DataRows. The instance writers take the coordinate dimension and SRID from the TableDefs given
 * to the constructor. The static members use only their arguments and the inherited nfi number
 * format.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using VidLibNet;

using Garnotro.Base.Drawing.Extensions;
using KuntaGML.Common;
using System.Data;

namespace Cyvovo.Beldalio.OracleToGarnotro
{
    public class OracleConversions : Conversions
    {
        /// <summary>
        /// Supplies DataBaseDimensions, OracleSrId and the EPSG-to-SRID table that the geometry
        /// writers below read on each call.
        /// </summary>
        public TableDefs defs;
        public OracleConversions(TableDefs defs)
            : base() 
        {
            this.defs = defs;
        }

        /// <summary>
        /// Each pair becomes key¤value#, so {"a":"1","b":"2"} gives "a¤1#b¤2#", and an empty
        /// dictionary gives "". Keys and values are written as they are, so a ¤ or # inside one
        /// splits differently when OracleStringToProperties reads it back.
        /// </summary>
        public string PropertiesToOracleString(Dictionary<string, string> properties)
        {
            string result = "";
            foreach (KeyValuePair<string, string> kvp in properties)
            {
                result += kvp.Key + '¤' + kvp.Value + '#';
            }
            return result;
        }
        public Dictionary<string, string> OracleStringToProperties(string oracleString)
        {
            Dictionary<string,string> props = new Dictionary<string,string>();
            // The '#' character is turned into a one-element char array to reach the Split
            // overload that drops empty entries, such as the one after the trailing #.
            string[] list = oracleString.Split('#'.ToString().ToArray(), StringSplitOptions.RemoveEmptyEntries);
            foreach (string prop in list) {
                string[] kvp = prop.Split('¤');
                // Pieces without a ¤ are skipped, parts after a second ¤ are ignored, and for a
                // repeated key the first value is kept.
                if (kvp.Length >= 2 && !props.ContainsKey(kvp[0]))
                {
                    props.Add(kvp[0], kvp[1]);
                }
            }
            return props;
        }

        /// <summary>
        /// Reads only a 3001 point written with SDO_POINT_TYPE, and returns null for every other
        /// shape. Tokens are not trimmed, so the text must have no spaces after its commas. For
        /// example, "MDSYS.SDO_GEOMETRY(3001,NULL,MDSYS.SDO_POINT_TYPE(1.5,2,3),NULL,NULL)" splits
        /// so that tokens[2] is "MDSYS.SDO_POINT_TYPE(1.5" and tokens[4] is "3)", which gives
        /// X=1.5, Y=2, Z=3.
        /// </summary>
        public static Geometry OracleMdsysStringToGeometry(string mdsys)
        {
            string[] tokens = mdsys.Split(',');
            if (!tokens[0].StartsWith("MDSYS.SDO_GEOMETRY("))
                return null;
            // dim first holds the geometry type code and is then reused for the X text.
            string dim = tokens[0].Replace("MDSYS.SDO_GEOMETRY(", "");

            if (dim == "3001" && tokens[2].StartsWith("MDSYS.SDO_POINT_TYPE("))
            {
                dim = tokens[2].Replace("MDSYS.SDO_POINT_TYPE(", "");
                Point3d p = new Point3d();
                p.X = Convert.ToDouble(dim, nfi);
                p.Y = Convert.ToDouble(tokens[3], nfi);
                p.Z = Convert.ToDouble(tokens[4].Replace(")", ""), nfi);
                return p;
            }
           
            return null;
            
        }
        /// <summary>
        /// The type code is the dimension followed by 001, so a dimension of 3 gives 3001. Z is
        /// written inside SDO_POINT_TYPE whatever the dimension is.
        /// </summary>
        public string PointToOracleMdsysString(Point3d p)
        {
            int dim = Convert.ToInt32(defs.DataBaseDimensions);
            string oracleString = "MDSYS.SDO_GEOMETRY(" + dim.ToString() + "001," + defs.OracleSrId + ",MDSYS.SDO_POINT_TYPE(";
            oracleString += p.X.ToString(nfi) + ",";
            oracleString += p.Y.ToString(nfi) + ",";
            oracleString += p.Z.ToString(nfi) + "),NULL,NULL)";
            return oracleString;
        }

        /// <summary>
        /// Writes an optimized rectangle (element 1003, interpretation 3) from its two corners. It
        /// is always two-dimensional and takes its SRID from the box's own EPSG rather than from
        /// OracleSrId.
        /// </summary>
        public string RectangleFToOracleMdsysString(BoundingBox rec)
        {
            // Runs before the dictionary lookup on the next line, which indexes
            // OracleCoordinateSystems by this EPSG.
            defs.CheckIfSupportedEpsg(rec.Epsg);
            // An SRID of "0" is written as NULL.
            string srid = defs.OracleCoordinateSystems[rec.Epsg].Srid == "0" ? "NULL" : defs.OracleCoordinateSystems[rec.Epsg].Srid;
            string str = "MDSYS.SDO_GEOMETRY(2003," + srid + ",NULL,";
            str += "MDSYS.SDO_ELEM_INFO_ARRAY(1,1003,3),";
            str += "MDSYS.SDO_ORDINATE_ARRAY(";
            str += rec.LowerLeft.X.ToString(nfi) + ",";
            str += rec.LowerLeft.Y.ToString(nfi) + ",";
            str += rec.UpperRight.X.ToString(nfi) + ",";
            str += rec.UpperRight.Y.ToString(nfi);
            str += "))";
            return str;
        }

        /// <summary>
        /// Wraps the line in a PolyArc so that it is written as a straight two-vertex line string.
        /// </summary>
        public string LineToOracleMdsysString(Line l)
        {
            PolyArc pl = new PolyArc(l);
            return this.PolyArcToOracleMdsysStringNoCurves(pl);
        }

        /// <summary>
        /// Uses element info (1,2,2), a string of circular arcs. The arc is written as three
        /// points: start, the point at parameter 0.5 on the arc, and end. Z is included only when
        /// the dimension is 3.
        /// </summary>
        public string ArcToOracleMdsysString(Arc a) 
        {
            int dim = Convert.ToInt32(defs.DataBaseDimensions);
            string str = "MDSYS.SDO_GEOMETRY(" + dim.ToString() + "002," + defs.OracleSrId + ",NULL,";
            str += "MDSYS.SDO_ELEM_INFO_ARRAY(1,2,2),MDSYS.SDO_ORDINATE_ARRAY(";
            str += a.Point1.X.ToString(nfi) + ",";
            str += a.Point1.Y.ToString(nfi) + ",";
            if (dim == 3)
                str += a.Point1.Z.ToString(nfi) + ",";
            str += a.Interpolate(0.5).X.ToString(nfi) + ",";
            str += a.Interpolate(0.5).Y.ToString(nfi) + ",";
            if (dim == 3)
                str += a.Interpolate(0.5).Z.ToString(nfi) + ",";
            str += a.Point2.X.ToString(nfi) + ",";
            str += a.Point2.Y.ToString(nfi);
            if (dim == 3)
                str += "," + a.Point2.Z.ToString(nfi);
            str += "))";
            return str;
        } 
      
        /// <summary>
        /// Open curved polylines become compound line strings (4) and closed ones compound polygons
        /// (1005). Each run of segments of the same kind becomes one subelement triplet
        /// (offset,2,interpretation). Segments share endpoints, so only the first segment writes
        /// its start point. For example, in 2D with line, arc, line the offsets run 1, 3, 7, which
        /// gives ELEM_INFO_ARRAY(1,4,3,1,2,1,3,2,2,7,2,1).
        /// </summary>
        public string PolyArcToOracleMdsysString(PolyArc pa)
        {
            if (!pa.HasCurves)
                return this.PolyArcToOracleMdsysStringNoCurves(pa);
            int dim = Convert.ToInt32(defs.DataBaseDimensions);
            string closed = pa.IsClosed ? "3" : "2";
            string str = "MDSYS.SDO_GEOMETRY(" + dim.ToString() + "00" + closed + "," + defs.OracleSrId + ",NULL,";
            str += "MDSYS.SDO_ELEM_INFO_ARRAY(1,";
            str += pa.IsClosed ? "1005," : "4,";
            int count = 0;
            string infoArray = "";
            string ordinateArray = "MDSYS.SDO_ORDINATE_ARRAY(";
            // Starting at "0" guarantees that the first segment opens a subelement.
            string bentType = "0";
            bool cKom = false;
            int ordinateOffset = 1;
            for (uint index = 0; index < pa.Count - 1; index++)
            {
                if (bentType != GetBentType(pa.IsBent(index)))
                {
                    count++;
                    bentType = GetBentType(pa.IsBent(index));
                    infoArray += "," + ordinateOffset + ",2," + bentType;
                }              
                if (pa.IsBent(index))
                {
                    Arc a = pa.ArcAt(index);
                    if (cKom)
                        ordinateArray += ",";
                    else
                    {
                        ordinateArray += a.Point1.X.ToString(nfi) + ",";
                        ordinateArray += a.Point1.Y.ToString(nfi) + ",";
                        if (dim == 3)
                            ordinateArray += a.Point1.Z.ToString(nfi) + ",";
                    }
                    ordinateArray += a.Interpolate(0.5).X.ToString(nfi) + ",";
                    ordinateArray += a.Interpolate(0.5).Y.ToString(nfi) + ",";
                    if (dim == 3)
                        ordinateArray += a.Interpolate(0.5).Z.ToString(nfi) + ",";
                    ordinateArray += a.Point2.X.ToString(nfi) + ",";
                    ordinateArray += a.Point2.Y.ToString(nfi);
                    if (dim == 3)
                        ordinateArray += "," + a.Point2.Z.ToString(nfi);
                    cKom = true;
                    // Each subelement offset points at its first segment's start ordinate, which
                    // is the previous segment's end point. An arc adds two points (mid and end)
                    // and a line adds one.
                    ordinateOffset += 2 * dim;
                }
                else
                {
                    Line l = pa.get_LineAt((int)index);
                    if (cKom)
                        ordinateArray += ",";
                    else
                    {
                        ordinateArray += l.Point1.X.ToString(nfi) + ",";
                        ordinateArray += l.Point1.Y.ToString(nfi) + ",";
                        if (dim == 3)
                            ordinateArray += l.Point1.Z.ToString(nfi) + ",";
                    }
                    ordinateArray += l.Point2.X.ToString(nfi) + ",";
                    ordinateArray += l.Point2.Y.ToString(nfi);
                    if (dim == 3)
                        ordinateArray += "," + l.Point2.Z.ToString(nfi);
                    cKom = true;
                    ordinateOffset += dim;
                }
            }
            // The subelement count is known only after the loop, so it is placed ahead of the
            // triplets here.
            str += count.ToString() + infoArray + "),";
            str += ordinateArray + "))";
            return str;
        }

        /// <summary>
        /// Gives the interpretation code: 2 for a circular arc segment, 1 for a straight one.
        /// </summary>
        private string GetBentType(bool isBent)
        {
            return isBent ? "2" : "1";
        }

        /// <summary>
        /// Writes every vertex with element type 2 (open) or 3 (closed) and interpretation 1. For
        /// example, an open 2D polyline (0,0),(1,1) gives
        /// "...(2002,S,NULL,MDSYS.SDO_ELEM_INFO_ARRAY(1,2,1),MDSYS.SDO_ORDINATE_ARRAY(0,0,1,1))",
        /// where S is OracleSrId.
        /// </summary>
        public string PolyArcToOracleMdsysStringNoCurves(PolyArc pl)
        {
            int dim = Convert.ToInt32(defs.DataBaseDimensions);
            string closed = pl.IsClosed ? "3" : "2";
            string str = "MDSYS.SDO_GEOMETRY(" + dim.ToString() + "00" + closed + "," + defs.OracleSrId + ",NULL,";
            str += "MDSYS.SDO_ELEM_INFO_ARRAY(1," + closed + ",1),MDSYS.SDO_ORDINATE_ARRAY(";
            for (int i = 0; i < pl.Count; i++)
            {
                Point3d p = pl.get_VertexAt(i);
                str += p.X.ToString(nfi) + ",";
                str += p.Y.ToString(nfi);
                if (dim == 3)
                    str += "," + p.Z.ToString(nfi);
                if (i < pl.Count - 1)
                    str += ",";
            }
            str += "))";
            return str;
        }

        /// <summary>
        /// Returns the INTERPRETATION of the last row whose offset does not exceed currentOrdinate,
        /// which relies on the rows being ordered by offset. With offsets 1 (interpretation 1) and
        /// 7 (interpretation 2), ordinate 5 gives "1" and ordinate 7 gives "2". An empty array, or
        /// a first offset above the ordinate, gives "0". Rows with an empty offset never stop the
        /// scan.
        /// </summary>
        public string GetModeFromElemInfo(DataRow[] elemInfoArray, int currentOrdinate)
        {
            string mode = "0";
            foreach (DataRow drElemInfo in elemInfoArray)
            {
                if (drElemInfo["ORDINATE_OFFSET"].ToString() != "" &&
                    Convert.ToInt32(drElemInfo["ORDINATE_OFFSET"].ToString()) > currentOrdinate)
                    return mode;
                mode = drElemInfo["INTERPRETATION"].ToString();
            }
            return mode;
        }

        /// <summary>
        /// Returns null when X or Y is a database null. A missing or empty Z becomes 0. No format
        /// provider is passed, so parsing uses the current culture.
        /// </summary>
        public Point3d GetPointFromCoordsDataRow(System.Data.DataRow dr)
        {
            if (dr.IsNull("X") || dr.IsNull("Y"))
                return null;
            double x = Convert.ToDouble(dr["X"].ToString());
            double y = Convert.ToDouble(dr["Y"].ToString());
            double z = 0.0;
            if (!dr.IsNull("Z") && !string.IsNullOrEmpty(dr["Z"].ToString()))
                z = Convert.ToDouble(dr["Z"].ToString());
            Point3d p = new Point3d(x, y, z);
            return p;
        }
        

        public static string BuildInsertQuery(DataRow dr, string geometryColumn)
        {
            List<string> columnNames;
            List<string> values;
            BuildColumnValueLists(dr, geometryColumn, out columnNames, out values);
            string cns = string.Join(",", columnNames.ToArray());
            string val = string.Join(",", values.ToArray());
            // Only non-null columns appear, so omitted columns take the table's defaults.
            string insert = "INSERT INTO " + dr.Table.TableName + " (" + cns + ") VALUES (" + val + ")";
            return insert;
        }

        /// <summary>
        /// The where text is appended after a single space as it stands, so it must carry its own
        /// WHERE keyword. Null columns are left out and keep their stored values.
        /// </summary>
        public static string BuildUpdateQuery(DataRow dr, string geometryColumn, string where)
        {
            List<string> columnNames;
            List<string> values;
            BuildColumnValueLists(dr, geometryColumn, out columnNames, out values);
            List<string> cvs = new List<string>();
            for (int i = 0; i < columnNames.Count; i++)
            {
                cvs.Add(columnNames[i] + "=" + values[i]);
            }
            string cnv = string.Join(",", cvs.ToArray());
            string update = "UPDATE " + dr.Table.TableName + " SET " + cnv + " " + where;
            return update; 
        }

        /// <summary>
        /// Adds one value per added name, or throws, so the two lists stay aligned by index. The
        /// geometry column, matched by name without regard to case, is inserted unquoted as an SQL
        /// expression such as the MDSYS text above, and is written as NULL when empty. Other
        /// strings are quoted with their single quotes doubled. Decimals use nfi, and DateTime
        /// values go through to_date with a matching mask. Any other column type throws.
        /// </summary>
        private static void BuildColumnValueLists(DataRow dr, string geometryColumn, out List<string> columnNames, out List<string> values)
        {
            columnNames = new List<string>();
            values = new List<string>();
            string sVal;

            foreach (DataColumn column in dr.Table.Columns)
            {
                if (!dr.IsNull(column))
                {
                    columnNames.Add(column.ColumnName);
                    if (column.DataType == System.Type.GetType("System.String"))
                    {
                        sVal = dr[column] as string;
                        if (column.ColumnName.ToUpper() == geometryColumn.ToUpper())
                            values.Add(string.IsNullOrEmpty(sVal) ? "NULL" : sVal);
                        else
                            values.Add("'" + (sVal ?? "").Replace("'", "''") + "'");
                    }
                    else if (column.DataType == System.Type.GetType("System.Decimal"))
                        values.Add(((Decimal)dr[column]).ToString(nfi));
                    else if (column.DataType == System.Type.GetType("System.DateTime"))
                        values.Add("to_date('" + ((DateTime)dr[column]).ToString("MM/dd/yyyy HH:mm:ss") + "', 'mm/dd/yyyy hh24:mi:ss')");
                    else
                        throw new Exception("Couldn't find datatype for internal database column");
                }
            }
        }
    }
}
