/*
 * Moves map features between Oracle spatial tables and drawing geometry packets in both
 * directions. On the read side, a ReadObjects overload replaces lastWhereLimits with fresh filter
 * parts. ReadObjectsMainDataSet then sends four queries in one SelectMany: main rows, gtypes,
 * coords and eleminfos. GetRowsWithGeometries joins those tables by id to rebuild a point or
 * PolyArc for each main row, and GetGeometriesFromDataSet turns each pair into a packet. On the
 * write side, rows tagged with the current BatchName are deleted and one INSERT is added per
 * convertible packet, all in a single transaction; defs and conv are shared by every step, and
 * conv is rebuilt whenever Defs is replaced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

using Garnotro.Base.Drawing.Extensions;

using VidLibNet;
using KuntaGML.Common;

namespace Cyvovo.Beldalio.OracleToGarnotro
{
    public partial class OracleToGarnotroLink
    {
        /// <summary>
        /// Called with (rows done, total) while geometries are rebuilt, and handed to the
        /// transaction object on every write.
        /// </summary>
        private OracleLink.ProgressCallBackDelegate progressCallBackDelegate;

        private TableDefs defs;
        private OracleLink ol;
        private OracleConversions conv;
        /// <summary>
        /// Where-clause parts from the latest read; empty strings are allowed here and dropped by
        /// BuildWhere.
        /// </summary>
        List<string> lastWhereLimits;

        public List<string> LastWhereParts
        {
            get
            {
                return lastWhereLimits;
            }
        }

        public string LastWhere
        {
            get
            {
                // Rebuilt on each get, so it includes the rownum part if ReadObjectsMainDataSet
                // appended one, but never the LUPAPISTE condition.
                return BuildWhere( lastWhereLimits );
            }
        }

        /// <summary>
        /// conv is bound to this defs instance; later replacements go through the Defs setter.
        /// </summary>
        public OracleToGarnotroLink()
        {
            ol = new OracleLink();
            defs = new TableDefs();
            conv = new OracleConversions( defs );
            lastWhereLimits = new List<string>();
        }

        public OracleLink.ProgressCallBackDelegate ProgressCallBack
        {
            get
            {
                return progressCallBackDelegate;
            }
            set
            {
                progressCallBackDelegate = value;
            }

        }

        public TableDefs Defs
        {
            get
            {
                return defs;
            }
            set
            {
                // conv holds the defs it was built with, so it must be recreated here or
                // conversions would keep using the old definitions.
                defs = value;
                conv = new OracleConversions( defs );
            }
        }

        public bool Connected
        {
            get
            {
                return ol.Connected;
            }
        }

        public bool Connect()
        {
            // An open connection is kept as is, so credentials in defs are only used when not yet
            // connected.
            if ( Connected )
                return true;
            return Connect( defs.User, defs.Password, defs.DataSource );
        }

        public bool Connect( string user, string pass, string dataSource )
        {
            bool ret = ol.Connect( user, pass, dataSource );
            if ( ret ) {
                // After a successful connect, the coordinate systems are loaded and the SRID is
                // set from the first entry the dictionary enumerates; an empty dictionary leaves
                // the SRID unchanged.
                defs.OracleCoordinateSystems = GetCoordinateSystemsFromOracle( ol );
                foreach ( KeyValuePair<string, CoordinateSystem> kvp in defs.OracleCoordinateSystems ) {
                    defs.SetOracleSrId( kvp.Value.Srid );
                    break;
                }
            }
            return ret;
        }

        public bool Disconnect()
        {
            return ol.Disconnect();
        }
        
        public OracleLink OracleLink
        {
            get
            {
                return ol;
            }
        }

        public List<GARNOTRO.Base.Drawing.GeometryPacket> ReadObjects()
        {
            // A new list is made so filters from an earlier read do not carry over.
            lastWhereLimits = new List<string>();
            return ReadObjectsMain();
        }

        public List<GARNOTRO.Base.Drawing.GeometryPacket> ReadObjects(BoundingBox rec, List<string> layers)
        {
            lastWhereLimits = new List<string>();
            // An empty box or a layer list starting with "*" yields "", which BuildWhere skips, so
            // either filter may drop out.
            lastWhereLimits.Add( RectangleToQuery( rec ) );
            lastWhereLimits.Add( LayersToQuery( layers ) );
            return ReadObjectsMain();
        }

        public List<GARNOTRO.Base.Drawing.GeometryPacket> ReadObjects(List<string> layers)
        {
            lastWhereLimits = new List<string>();
            lastWhereLimits.Add( LayersToQuery( layers ) );
            return ReadObjectsMain();
        }

        public List<GARNOTRO.Base.Drawing.GeometryPacket> ReadObjects(string batchName)
        {
            lastWhereLimits = new List<string>();
            // An empty batch name yields "" and therefore no batch filter.
            lastWhereLimits.Add( BatchNameToQuery( batchName ) );
            return ReadObjectsMain();
        }

        public List<GARNOTRO.Base.Drawing.GeometryPacket> ReadObjects( BoundingBox rec )
        {
            lastWhereLimits = new List<string>();
            lastWhereLimits.Add( RectangleToQuery( rec ) );
            return ReadObjectsMain();
        }

        public DataSet ReadObjectsDataSet(BoundingBox rec)
        {
            lastWhereLimits = new List<string>();
            string rectangleQuery = RectangleToQuery(rec);
            // Only a real rectangle condition is kept; an empty box means no spatial limit.
            if (!string.IsNullOrEmpty(rectangleQuery))
                lastWhereLimits.Add(rectangleQuery);
            return ReadObjectsMainDataSet();
        }

        public List<GARNOTRO.Base.Drawing.GeometryPacket> ReadObjectsLike(
            BoundingBox rec, List<string> featureTypes, string propertyWhereQueryPart)
        {
            lastWhereLimits = new List<string>();
            // A null or empty box is skipped, the property part is added as given, and the
            // feature-type part is "" for an empty list or "*".
            if ( rec != null && !rec.IsEmpty )
                lastWhereLimits.Add( RectangleToQuery( rec ) );
            if ( propertyWhereQueryPart != null && propertyWhereQueryPart != "" )
                lastWhereLimits.Add(propertyWhereQueryPart);
            lastWhereLimits.Add( FeatureTypesToLikeQuery( featureTypes ) );
            
            return ReadObjectsMain();
        }

        public List<GARNOTRO.Base.Drawing.GeometryPacket> ReadObjectsLike(BoundingBox rec, List<string> featureTypes)
        {
            // The empty property part is skipped by the check in the main overload.
            return ReadObjectsLike( rec, featureTypes, "" );
        }

        private List<GARNOTRO.Base.Drawing.GeometryPacket> ReadObjectsMain()
        {
            DataSet ds = ReadObjectsMainDataSet();
            
            return GetGeometriesFromDataSet( ds );
        }

        public System.Data.DataSet ReadConditionObjectsMainDataSet()
        {
            List<string> queries = new List<string>();
            List<string> tableNames = new List<string>();
            // Fixed query that ignores lastWhereLimits and reads the whole table.
            queries.Add("select PROJECT_CONDITION_ID,PROJECT_ID,LOPER,LDATE,CONDITION,CODE_DESCR(414,1,TYPE) AS TYPE from PM_PROJECT_CONDITION");
            tableNames.Add("PM_PROJECT_CONDITION");
            DataSet ds = ol.SelectMany(queries, tableNames);
            return ds;
        }

        public System.Data.DataSet ReadAttachmentObjectsMainDataSet()
        {
            List<string> queries = new List<string>();
            List<string> tableNames = new List<string>();
            // Fixed query with its own filter; lastWhereLimits is not used.
            queries.Add("select ATTACHMENT_ID,OBJECT_ID,TYPE,PHACE,DESCRIPTION,TYPE_OF_STORE,LOCATION,PUBLISH,LDATE from PM_ATTACHMENT WHERE TABLE_ID=501");
            tableNames.Add("PM_ATTACHMENT");
            DataSet ds = ol.SelectMany(queries, tableNames);
            return ds;
        }
        public System.Data.DataSet ReadLinkedPermitsObjectsMainDataSet()
        {
            List<string> queries = new List<string>();
            List<string> tableNames = new List<string>();
            queries.Add("select LINK1,LINK2 from PM_PERMIT_LINK");
            tableNames.Add("PM_PERMIT_LINK");
            DataSet ds = ol.SelectMany(queries, tableNames);
            return ds;
        }

        /// <summary>
        /// The table names added here ("gtypes", "coords", "eleminfos" and the location table) are
        /// the names GetRowsWithGeometries looks up, so they must stay in step.
        /// </summary>
        public DataSet ReadObjectsMainDataSet()
        {
            List<string> queries = new List<string>();
            List<string> tableNames = new List<string>();

            // Appends to the shared list, so calling this twice without a ReadObjects reset adds
            // the limit twice; a limit of 100 adds "rownum < 101".
            if ( Defs.MaxElementsToFetch > 0 )
                lastWhereLimits.Add( MaxCountToQuery( Defs.MaxElementsToFetch ) ); 
            string where = BuildWhere(lastWhereLimits);
            // For this app the extra condition goes only into the main and gtypes queries; its
            // coords and eleminfos queries below filter by SRID alone.
            if (Defs.AppName == "LUPAPISTE") {
                where = BuildWhere(lastWhereLimits, "LUPAPISTE_ID IS NOT NULL");
            }
                
            queries.Add( 
                "select " + defs.QueryMainTablesToSelect + 
                " from " + defs.OracleTableLocation +
                where + 
                defs.QueryMainOrderBy );
            tableNames.Add(defs.OracleTableLocation);

            // The id is aliased to the helper view id so the same Select filter string works on
            // gtypes, coords and eleminfos alike.
            queries.Add( 
                "select a." + defs.OracleColumnId + " as " + Defs.OracleHelperViewId + ", " + 
                    defs.GetOracleColumnGeometry("a.") + ".get_gtype() as " + defs.OracleColumnGtype +
                " from " + defs.OracleTableLocation + " a" + 
                where );
            tableNames.Add("gtypes");

            // The text "NULL" becomes "SRID  is NULL"; any other Srid is pasted unquoted after "=
            // ".
            string WhereSRid = "SRID ";
            if ( Defs.RequestedCoordinateSystem.Srid == "NULL" )
                WhereSRid += " is NULL";
            else
                WhereSRid += " = " + Defs.RequestedCoordinateSystem.Srid;
            if (Defs.AppName == "LUPAPISTE") {
                queries.Add(
                    "select " + defs.QueryCoordinatesTablesToSelect +
                    " from " + defs.OracleTableLocationCoords +
                    " WHERE " +
                    WhereSRid 
                    );
                tableNames.Add("coords");

                queries.Add(
                    "select " + defs.QueryElemInfoTablesToSelect +
                    " from " + defs.OracleTableLocationElemInfos +
                    " WHERE " +
                    WhereSRid 
                    );
                tableNames.Add("eleminfos");
            } else {
                // The subquery reuses the main where, so only coordinates of rows that pass the
                // read filters are fetched.
                queries.Add(
                    "select " + defs.QueryCoordinatesTablesToSelect +
                    " from " + defs.OracleTableLocationCoords +
                    " WHERE " +
                    WhereSRid                        
                    + " and " + 
                    defs.OracleHelperViewId + " in (select " + defs.OracleColumnId + " from " + defs.OracleTableLocation + where + ")" +
                    defs.QueryCoordinatesOrderBy );
                tableNames.Add("coords");

                queries.Add(
                    "select " + defs.QueryElemInfoTablesToSelect +
                    " from " + defs.OracleTableLocationElemInfos +
                    " WHERE " +
                    WhereSRid                        
                    + " and " + 
                    defs.OracleHelperViewId + " in (select " + defs.OracleColumnId + " from " + defs.OracleTableLocation + where + ")" +
                    defs.QueryElemInfoOrderBy );
                tableNames.Add("eleminfos");
            }
            

            // Queries and table names are parallel lists; the nth name labels the result of the
            // nth query.
            DataSet ds = ol.SelectMany(queries, tableNames);
            return ds;
        }

        private string BuildWhere(List<string> limitations)
        {
            return BuildWhere(limitations, "");
        }

        /// <summary>
        /// andAlso is joined last; for ["", "LAYER in ('a')"] and "X IS NOT NULL" the result is "
        /// where LAYER in ('a') and X IS NOT NULL".
        /// </summary>
        private string BuildWhere(List<string> limitations, string andAlso)
        {
            // Parts with no limit ("*" layers, an empty box or batch name) are left out.
            List<string> limitationsCopy = limitations.FindAll(l => !string.IsNullOrEmpty(l));
            if (!string.IsNullOrEmpty(andAlso))
            {
                limitationsCopy.Add(andAlso);
            }
            if ( limitationsCopy.Count == 0 )
                return "";
            // The leading space matters because callers paste the result straight after a table
            // name.
            string where = " where " + string.Join(" and ", limitationsCopy.ToArray());
            return where;
        }


        /// <summary>
        /// One RenderSettings instance is passed to every ConvertDataRow call.
        /// </summary>
        public List<GARNOTRO.Base.Drawing.GeometryPacket> GetGeometriesFromDataSet(DataSet ds)
        {
            GARNOTRO.Base.Drawing.RenderSettings rs = new GARNOTRO.Base.Drawing.RenderSettings();
            List<GARNOTRO.Base.Drawing.GeometryPacket> ret = new List<GARNOTRO.Base.Drawing.GeometryPacket>();
            Dictionary<DataRow, Geometry> dataRowsWithGeometries = GetRowsWithGeometries( ds );
            foreach ( KeyValuePair<DataRow, Geometry> kvp in dataRowsWithGeometries ) {
                ret.Add( KuntaGML.Common.Conversions.ConvertDataRow( kvp.Key, kvp.Value, rs, defs.AppName ) );
            }
            return ret;
        }

        /// <summary>
        /// Keys are the main-table rows; a row without a gtype row gets a null geometry.
        /// </summary>
        public Dictionary<DataRow, Geometry> GetRowsWithGeometries( DataSet ds )
        {
            Dictionary<DataRow, Geometry> dataRowsWithGeometries = new Dictionary<DataRow, Geometry>();

            int numberOfDataRows = ds.Tables[defs.OracleTableLocation].Rows.Count;
            int currentAmountRead = 0;

            // Progress is reported once with 0 before the loop and once after each row, so n rows
            // give n+1 calls with values 0 to n.
            if ( progressCallBackDelegate != null )
                progressCallBackDelegate( currentAmountRead++, numberOfDataRows );

            foreach ( DataRow dr in ds.Tables[defs.OracleTableLocation].Rows ) {
                string id = dr[defs.OracleColumnId].ToString();
                // The id is quoted inside a DataTable.Select expression and compared as text
                // against the helper id column.
                DataRow[] gtypeRows = ds.Tables["gtypes"].Select( defs.OracleHelperViewId + "='" + id + "'" );
                string gtype = null;
                if ( gtypeRows.Length > 0 ) {
                    gtype = ds.Tables["gtypes"].Select(defs.OracleHelperViewId + "='" + id + "'")[0][defs.OracleColumnGtype].ToString();
                }

                Geometry geom = null;

                // A point takes only the first coords row for its id.
                if ( gtype == "1" ) { // Point
                    DataRow coordsRow = ds.Tables["coords"].Select( defs.OracleHelperViewId + "='" + id + "'" )[0];
                    Point3d point = conv.GetPointFromCoordsDataRow( coordsRow );
                    geom = point;

                }
                else if ( !string.IsNullOrEmpty(gtype) ) {// multipoint, linestring, polygons
                    PolyArc poly = new PolyArc();
                    string mode = "0";
                    DataRow[] coordsRows = ds.Tables[ "coords" ].Select( defs.OracleHelperViewId + "='" + id + "'" );
                    DataRow[] elemInfoRows = ds.Tables["eleminfos"].Select( defs.OracleHelperViewId + "='" + id + "'" );
                    Point3d lastPoint = conv.GetPointFromCoordsDataRow( coordsRows[0] );
                    poly.Append( lastPoint );
                    // The elem-info index moves 3 after a straight vertex and 6 after an arc; the
                    // mode is read at the current index.
                    int elemInfoIndex = 1;
                    for ( int i = 1; i < coordsRows.Length; i++ ) {
                        mode = conv.GetModeFromElemInfo(elemInfoRows, elemInfoIndex);
                        // Mode "1" adds the row as a straight vertex.
                        if ( mode == "1" ) {
                            Point3d point = conv.GetPointFromCoordsDataRow( coordsRows[i] );
                            poly.Append( point, 0, false );
                            elemInfoIndex += 3;
                            lastPoint = point;
                        }
                        else if ( mode == "2" ) {
                            // Mode "2" takes two rows, a via point and an end point; with P0 then
                            // P1, P2 the arc runs from P0 to P2 through P1 and i ends on P2.
                            if ( i >= coordsRows.Length )
                                break;
                            Point3d viaPoint = conv.GetPointFromCoordsDataRow( coordsRows[i] );
                            i++;
                            // A via point with no following row ends the shape without adding an
                            // arc.
                            if ( i >= coordsRows.Length )
                                break;
                            Point3d endPoint = conv.GetPointFromCoordsDataRow( coordsRows[ i ] );

                            Arc arc = new Arc( new Line( lastPoint, endPoint ), viaPoint );
                            poly.Merge( arc, true );
                            
                            lastPoint = endPoint;
                            elemInfoIndex += 6;
                        }
                    }

                    // For any other mode nothing is added and the index does not move, so the
                    // remaining coordinate rows are skipped.
                    geom = poly;
                }

                // Each DataRow is a distinct key, so Add sees one entry per main row.
                dataRowsWithGeometries.Add( dr, geom );

                if ( progressCallBackDelegate != null )
                    progressCallBackDelegate( currentAmountRead++, numberOfDataRows );
            }

            return dataRowsWithGeometries;
        }

        /// <summary>
        /// The delete and the inserts run in one transaction; true is returned whenever no
        /// exception escapes.
        /// </summary>
        public bool WriteObjects(List<GARNOTRO.Base.Drawing.GeometryPacket> geometries)
        {
            string removePrevious =
                "delete from " + defs.OracleTableLocation +
                " where " + defs.OracleColumnBatchName + " = '" + EscapeLiteral(BatchName) + "'";
            List<string> insertions = BuildInsertQueries(geometries);
            // The delete comes first so this batch's earlier rows are removed before the new ones
            // are inserted.
            insertions.Insert( 0, removePrevious );
            OracleLinkSingleTransactionObject trans = new OracleLinkSingleTransactionObject( ref ol );
            trans.Start();
            trans.ExecuteNonQuery( insertions, progressCallBackDelegate );
            trans.Commit();
            
            return true;
        }
        
        /// <summary>
        /// Same flow as the overload above, but each insert also carries the mapping and
        /// properties.
        /// </summary>
        public bool WriteObjects(List<GARNOTRO.Base.Drawing.MappedGeometryPacket> geometries)
        {
            string removePrevious =
                "delete from " + defs.OracleTableLocation +
                " where " + defs.OracleColumnBatchName + " = '" + EscapeLiteral(BatchName) + "'";
            List<string> insertions = BuildInsertQueries(geometries);
            insertions.Insert( 0, removePrevious );
            var trans = new OracleLinkSingleTransactionObject( ref ol );
            trans.Start();
            trans.ExecuteNonQuery( insertions, progressCallBackDelegate );
            trans.Commit();
            
            return true;
        }

        /// <summary>
        /// Every row of the bounds table is removed, then the caller's statements run verbatim; the
        /// list is copied so the caller's list is not changed.
        /// </summary>
        public bool UpdateBoundingBoxes(List<string> insertStrings)
        {
            string removePrevious = "delete from " + defs.OracleTableBounds;
            List<string> allInserts = new List<string>(insertStrings);
            allInserts.Insert( 0, removePrevious );
            OracleLinkSingleTransactionObject trans = new OracleLinkSingleTransactionObject( ref ol );
            trans.Start();
            trans.ExecuteNonQuery( allInserts, progressCallBackDelegate );
            trans.Commit();
            return true;
        }

        /// <summary>
        /// Packets whose geometry could not be converted are left out, and no INSERT is added for
        /// them.
        /// </summary>
        private List<string> BuildInsertQueries(List<GARNOTRO.Base.Drawing.GeometryPacket> geometries)
        {
            List<string> insertions = new List<string>();
            foreach (GARNOTRO.Base.Drawing.GeometryPacket gp in geometries)
            {
                bool convert = true;
                string query = BuildQuery( gp, out convert );
                if (convert)
                    insertions.Add( query );
            }
            return insertions;
        }

        private List<string> BuildInsertQueries(List<GARNOTRO.Base.Drawing.MappedGeometryPacket> geometries)
        {
            List<string> insertions = new List<string>();
            foreach ( GARNOTRO.Base.Drawing.MappedGeometryPacket gp in geometries ) {
                bool convert = true;
                string query = BuildQuery( gp, out convert);
                if ( convert )
                    insertions.Add( query );
            }
            return insertions;
        }

        /// <summary>
        /// Used in the WHERE of the delete and as a column value in every INSERT on write.
        /// </summary>
        public string BatchName = "";

        /// <summary>
        /// Doubles single quotes so a value stays inside its SQL literal, e.g. it's becomes it''s;
        /// null becomes "".
        /// </summary>
        private static string EscapeLiteral(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }

        /// <summary>
        /// Values are positional: 0, extra fields, layer, xdata, block, text, two empty strings,
        /// geometry, batch name, mapping, properties; this order must match the table's columns.
        /// </summary>
        private string BuildQuery(GARNOTRO.Base.Drawing.MappedGeometryPacket mgp, out bool geometryConverted)
        {
            geometryConverted = true;
            string ret = "INSERT INTO " + defs.OracleTableLocation + " VALUES (0" + defs.QueryInsertApAdditionalFields + ",'" +
                EscapeLiteral(mgp.RenderSettings.Layer) + "','" ;
            ret += KuntaGML.Common.Conversions.SerializeXdataList( mgp.Xdata );
            ret += "','";
            if (mgp.Geometry is GARNOTRO.Base.Drawing.Entity.Block)
                ret += KuntaGML.Common.Conversions.SerializeBlock( (GARNOTRO.Base.Drawing.Entity.Block) mgp.Geometry );
            ret += "','";
            if (mgp.Geometry is GARNOTRO.Base.Drawing.Entity.Text)
                ret += KuntaGML.Common.Conversions.SerializeText( (GARNOTRO.Base.Drawing.Entity.Text) mgp.Geometry );

            ret += "','','',";
            ret += BuildQueryGeometryPart(mgp.Geometry, out geometryConverted);

            ret += ",'" + EscapeLiteral(BatchName) + "','" + EscapeLiteral(mgp.Mapping) + "','" + conv.PropertiesToOracleString(mgp.Properties) + "')";
            return ret;
        }

        // Write one to database
        private string BuildQuery(GARNOTRO.Base.Drawing.GeometryPacket gp, out bool geometryConverted)
        {
            // Same column layout as the mapped overload, but it ends after the batch name with no
            // mapping or properties.
            geometryConverted = true;
            string ret = "INSERT INTO " + defs.OracleTableLocation + " VALUES (0" + defs.QueryInsertApAdditionalFields + ",'" +
                EscapeLiteral(gp.RenderSettings.Layer) + "','" + 
                KuntaGML.Common.Conversions.SerializeXdataList(gp.Xdata);
            ret += "','";
            if ( gp.Geometry is GARNOTRO.Base.Drawing.Entity.Block)
                ret += KuntaGML.Common.Conversions.SerializeBlock( (GARNOTRO.Base.Drawing.Entity.Block) gp.Geometry );
            ret += "','";
            if ( gp.Geometry is GARNOTRO.Base.Drawing.Entity.Text )
                ret += KuntaGML.Common.Conversions.SerializeText( (GARNOTRO.Base.Drawing.Entity.Text) gp.Geometry );
            ret += "','','',";
            ret += BuildQueryGeometryPart(gp.Geometry, out geometryConverted);
            ret = ret + ",'" + EscapeLiteral(BatchName) + "')";
            return ret;
        }

        /// <summary>
        /// An empty box gives "", which BuildWhere skips; otherwise a WINDOW filter on the geometry
        /// column is built.
        /// </summary>
        public string RectangleToQuery( BoundingBox rec )
        {
            if (rec.IsEmpty)
                return "";

            string where = "SDO_FILTER(" + defs.OracleColumnGeometryActual + ", ";
            where += conv.RectangleFToOracleMdsysString(rec);
            where += ",'querytype=WINDOW') = 'TRUE'";
            return where;
        }

        public string BatchNameToQuery(string batchName)
        {
            // Only "" means no filter; the name is used as a LIKE pattern, so % and _ in it act as
            // wildcards.
            if (batchName == "")
                return "";

            string where = 
                defs.OracleColumnBatchName + " like '" + EscapeLiteral(batchName) + "'";
            return where;
        }

        /// <summary>
        /// Only the first entry is checked for "*"; ["a","b"] gives "&lt;layer column&gt; in
        /// ('a','b')" and an empty list gives "".
        /// </summary>
        public string LayersToQuery(List<string> layers)
        {
            string where = "";
            
            if (layers.Count > 0 && layers[0] != "*")
            {
                where = where + defs.OracleColumnLayer + " in (";
                bool first = true;
                foreach (string l in layers)
                {
                    if (!first)
                        where = where + ",";
                    where = where + "'" + EscapeLiteral(l) + "'";
                    first = false;
                }
                where = where + ")";
            }
            
            return where;
        }

        /// <summary>
        /// Each type matches mappings that end in it or contain it followed by "/"; ["road"] gives
        /// "(M like '%road' or M like '%road/%')".
        /// </summary>
        public string FeatureTypesToLikeQuery(List<string> featureTypes)
        {
            string where = "(";

            if (featureTypes.Count > 0 && featureTypes[0] != "*")
            {
                bool first = true;
                foreach (string ft in featureTypes)
                {
                    if ( !first )
                        where = where + " or ";
                    where = where + defs.OracleColumnMapping + " like '%" + EscapeLiteral(ft) + "' or " +
                        defs.OracleColumnMapping + " like '%" + EscapeLiteral(ft) + "/%'";

                    first = false;
                }
            }
            where += ")";
            // An empty list or a leading "*" leaves just "()", which is turned into "" so
            // BuildWhere drops it.
            if ( where == "()" )
                return "";
            return where;
        }

        public string FeatureTypesToLikeQuery(string featureType)
        {
            List<string> lst = new List<string>( 1 );
            lst.Add( featureType );
            return FeatureTypesToLikeQuery( lst );
        }

        /// <summary>
        /// rownum starts at 1, so "&lt; n+1" keeps at most n rows; zero or a negative value gives
        /// "".
        /// </summary>
        public string MaxCountToQuery(int MaxElements)
        {
            string where = "";
            if (MaxElements > 0)
                where = where + "rownum < " + (MaxElements+1).ToString();
            return where;
        }

        /// <summary>
        /// Returns the mapping and box columns of every row in the bounds table.
        /// </summary>
        public DataSet GetCapabilityDataSet()
        {
            string query =
                "select " + defs.OracleColumnBoundsMapping +
                "," + defs.OracleColumnBoundsBox +
                " from " + defs.OracleTableBounds;
            DataSet ds = ol.Select(query, defs.OracleTableBounds);
            return ds;
        }

        /// <summary>
        /// When the geometry column is the actual one, the aggregate MBR is used as is; otherwise
        /// it is first transformed to the requested SRID, then formatted with the database
        /// dimension count.
        /// </summary>
        public string BuildSimpleBoundingBoxQuery()
        {
            string query = "select get_2dcharmbr(";
            if (defs.OracleColumnGeometry == defs.OracleColumnGeometryActual)
                query = query + "mdsys.sdo_aggr_mbr(" + defs.OracleColumnGeometryActual;
            else
                query = query +
                "SDO_CS.TRANSFORM(mdsys.sdo_aggr_mbr(" + defs.OracleColumnGeometryActual + "), " + defs.RequestedCoordinateSystem.Srid;
            query = query + "),"+defs.DataBaseDimensions+") from " + defs.OracleTableLocation;
            return query;
        }

        /// <summary>
        /// The box is queried once, and the same box string is inserted for every feature type.
        /// </summary>
        public List<string> BuildSimpleBoundingBoxInsertQueries(List<string> featureTypesToInsert)
        {
            List<string> insertQueries = new List<string>();
            string capabilityBox = BuildSimpleBoundingBoxQuery();
            string boundingBoxStr = ol.SelectSingleValue(capabilityBox);
            foreach (string ftype in featureTypesToInsert)
            {
                insertQueries.Add(
                    "insert into " + defs.OracleTableBounds + " values (0,'" + 
                    EscapeLiteral(ftype) + "','" + boundingBoxStr + "')");
            }
            return insertQueries;
        }

        /// <summary>
        /// The box is computed before the delete; the statements then run one by one outside any
        /// transaction.
        /// </summary>
        public void UpdateSimpleBounds(List<string> featureTypes)
        {
            string removePrevious = "DELETE FROM " + defs.OracleTableBounds + 
                " where mapping in ('" + string.Join("','", featureTypes.Select(f => EscapeLiteral(f)).ToArray()) + "')";
            List<string> insertions = BuildSimpleBoundingBoxInsertQueries(featureTypes);
            ol.ExecuteNonQueryWithoutTransaction(removePrevious);
            foreach ( string s in insertions )
                ol.ExecuteNonQueryWithoutTransaction( s );
        }

        /// <summary>
        /// Keys come from column 0 (epsg); if the result has no "coordinatesystems" table the
        /// dictionary is empty, and a repeated epsg makes Add throw.
        /// </summary>
        public static Dictionary<string, CoordinateSystem> GetCoordinateSystemsFromOracle(OracleLink ol)
        {
            Dictionary<string, CoordinateSystem> ret = new Dictionary<string, CoordinateSystem>();
            DataSet ret2 = ol.Select("select epsg, srid, coordinateprecision, heightprecision from coordinatesystems order by isdefault desc", "coordinatesystems");
            if ( !ret2.Tables.Contains( "coordinatesystems" ) )
                return ret;
            DataTable dt = ret2.Tables[0];
            foreach ( DataRow dr in dt.Rows ) {
                ret.Add( dr[0].ToString(), new CoordinateSystem( dr[0].ToString(), dr[1].ToString(), dr[2].ToString(), dr[3].ToString() ) );
            }
            return ret;
        }
    }
}
