/*
 * Provides an Oracle access layer for a geometry export. TableDefs holds table names, column names
 * and SELECT column lists, which its Set*Defaults presets overwrite. It also builds the SQL
 * expression that returns geometry in the requested coordinate system, chosen from a map of
 * CoordinateSystem entries. OracleLink wraps one OracleConnection with connect, select and
 * transactional update helpers. OracleLinkSingleTransactionObject runs many statements on a shared
 * connection inside one transaction, so Start must come before its queries and Commit or Rollback
 * after them. Most failures are not thrown: they are appended to ErrorHandler.Errors, and the
 * methods return an empty DataSet, an empty string or false.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Collections;
using System.Threading;

using Oracle.DataAccess.Client;



namespace Cyvovo.Beldalio.OracleToGarnotro
{
    /// <summary>
    /// Pairs an EPSG code with an Oracle SRID and two precision strings. The default precisions are
    /// .NET fixed-point format specifiers: "F4" means four decimals and "F3" means three.
    /// </summary>
    public class CoordinateSystem
    {
        private string srid;

        /// <summary>
        /// Srid defaults to an empty string, which the Srid getter reports as "NULL".
        /// </summary>
        public CoordinateSystem(string Epsg, string Srid = "", string CoordinatePrecision = "F4", string HeightPrecision = "F3")
        {
            this.Epsg = Epsg;
            this.Srid = Srid;
            this.CoordinatePrecision = CoordinatePrecision;
            this.HeightPrecision = HeightPrecision;
        }

        public string Epsg { get; set; }
        public string Srid {
            // Returns the literal text "NULL" for an empty or null SRID, so the value can be
            // placed straight into SQL. It also equals the default TableDefs.oracleSrId, so a
            // coordinate system without an SRID matches an unset database SRID, and
            // GetOracleColumnGeometry then emits the bare column.
            get { if (string.IsNullOrEmpty(srid)) return "NULL"; else return srid; }  
            set { srid = value; }
        }
        public string CoordinatePrecision { get; set; }
        public string HeightPrecision { get; set; }
    }

    /// <summary>
    /// Mutable query configuration whose field initializers describe the default location tables.
    /// Each Set*Defaults preset overwrites only the fields it names, so calling two presets in a
    /// row leaves a mix of both. OracleCoordinateSystems is never created here and must be assigned
    /// before RequestedCoordinateSystem, OracleColumnGeometry or CheckIfSupportedEpsg is used.
    /// </summary>
    public class TableDefs
    {
        public string AppName = "KuntaGml";
        public string User = "npmap";
        public string Password = "PASSWORD_PLACEHOLDER";
        public string DataSource = "defaultDataBase";
        public string DataBaseDimensions = "3";
        public string OracleTableLocation = "MAP_LOCATION";
        public string OracleTableLocationGtype = "GTYPE";
        public string OracleTableLocationCoords = "V_LOCATION_COORDS";
        public string OracleTableLocationElemInfos = "V_LOCATION_ELEMINFOS";
        public string OracleTableBounds = "BOUNDS";
        public string OracleColumnId = "ID";
        public string OracleHelperViewId = "ID";                    // ID - column in helper materialized views (mview)
        /// <summary>
        /// Raw geometry column name. GetOracleColumnGeometry wraps it, the address preset changes
        /// it to MAP_OBJECT, and among the other presets only SetToLupapisteDefaults sets it back
        /// to GEOM.
        /// </summary>
        internal string OracleColumnGeometryActual = "GEOM";
        /// <summary>
        /// Same expression as GetOracleColumnGeometry with no table prefix.
        /// </summary>
        public string OracleColumnGeometry { get { return GetOracleColumnGeometry(""); } }
        /// <summary>
        /// Builds the geometry select expression, with the prefix placed before the column name,
        /// such as a table alias. For example, with prefix "L.", database SRID "NULL" and requested
        /// SRID "2000", the result is SDO_CS.TRANSFORM(SDO_GEOM.SDO_ARC_DENSIFY(L.GEOM, 0.001,
        /// 'arc_tolerance=5 unit=cm'), 2000).
        /// </summary>
        public string GetOracleColumnGeometry(string prefix)
        {
            // No transformation is needed when the requested SRID string equals the database SRID
            // string, including the case where both are the "NULL" sentinel.
            if (RequestedCoordinateSystem.Srid == oracleSrId)
                return prefix + OracleColumnGeometryActual;
            // Path for the AppName set by SetToLupapisteDefaults. The geometry first passes
            // through the database functions GET_GEOM_IN_OFFICIAL_CS and GET_TRANSFORM_GEOM, which
            // are called by name, instead of SDO_CS.TRANSFORM.
            if (AppName == "LUPAPISTE")
                return "GET_TRANSFORM_GEOM(SDO_GEOM.SDO_ARC_DENSIFY(GET_GEOM_IN_OFFICIAL_CS(" + prefix + OracleColumnGeometryActual + "), 0.001, 'arc_tolerance=5 unit=cm'), " + RequestedCoordinateSystem.Srid + ")";

            // SDO_ARC_DENSIFY replaces arcs with straight segments within a 5 cm arc tolerance, so
            // the transformation that follows receives only line geometry.
            return "SDO_CS.TRANSFORM(SDO_GEOM.SDO_ARC_DENSIFY(" + prefix + OracleColumnGeometryActual + ", 0.001, 'arc_tolerance=5 unit=cm'), " + RequestedCoordinateSystem.Srid + ")";
        }
        public string OracleColumnLayer = "LAYER";
        public string OracleColumnXdata = "XDATA";
        public string OracleColumnBlockData = "BLOCKDATA";
        public string OracleColumnTextData = "TEXTDATA";
        public string OracleColumnBatchName = "BATCHNAME";
        /// <summary>
        /// Maps an EPSG code string to its CoordinateSystem. RequestedCoordinateSystem falls back
        /// to the first entry this dictionary enumerates.
        /// </summary>
        public Dictionary<string, CoordinateSystem> OracleCoordinateSystems;
        public string OracleColumnMapping = "MAPPING";
        public string OracleColumnProperties = "PROPERTIES";
        public string OracleColumnGtype = "GTYPE";
        public string OracleColumnIdAp = "AP_ID";
        public string OracleColumnIsRealTimeAp = "ISREALTIME_AP";
        public string OracleColumnBoundsId = "ID";
        public string OracleColumnBoundsMapping = "MAPPING";
        public string OracleColumnBoundsBox = "BOX";
        /// <summary>
        /// Defaults to the same "NULL" text that CoordinateSystem.Srid reports for a missing SRID.
        /// SetOracleSrId changes it.
        /// </summary>
        public string oracleSrId = "NULL";
        /// <summary>
        /// An empty value means the first configured coordinate system is used.
        /// </summary>
        public string RequestedEpsg = "";
        /// <summary>
        /// With no requested EPSG and a non-empty map, returns the first enumerated entry.
        /// Otherwise it validates the code and looks it up. An empty code with an empty map
        /// therefore throws the "doesn't support" exception with an empty EPSG value.
        /// </summary>
        public CoordinateSystem RequestedCoordinateSystem
        {
            get
            {
                if (string.IsNullOrEmpty(RequestedEpsg) && OracleCoordinateSystems.Count > 0)
                {
                    // The loop returns on its first pass; it is used only to fetch the first
                    // entry.
                    foreach (var kpv in OracleCoordinateSystems)
                        return kpv.Value;
                }

                CheckIfSupportedEpsg(RequestedEpsg);
                return OracleCoordinateSystems[RequestedEpsg];
            }
        }
        public int MaxElementsToFetch;

        /// <summary>
        /// Comma-separated column lists that are placed verbatim after SELECT, so they may contain
        /// SQL expressions such as TRUNC.
        /// </summary>
        public string QueryMainTablesToSelect = "ID,LAYER,XDATA,BLOCKDATA,TEXTDATA,BATCHNAME";
        public string QueryCoordinatesTablesToSelect = "ID,NUM,X,Y,Z";
        public string QueryElemInfoTablesToSelect = "ID,NUM,ORDINATE_OFFSET,ELEMENT_TYPE,INTERPRETATION";

        /// <summary>
        /// Each ORDER BY clause starts with a space so it can be appended directly to a query. The
        /// main query is unordered by default.
        /// </summary>
        public string QueryMainOrderBy = "";
        public string QueryCoordinatesOrderBy = " ORDER BY ID,NUM";
        public string QueryElemInfoOrderBy = " ORDER BY ID,NUM";

        /// <summary>
        /// Empty by default. The area-plan preset sets it to two extra zero values preceded by a
        /// comma.
        /// </summary>
        public string QueryInsertApAdditionalFields = "";

        public TableDefs()
        {

        }

        /// <summary>
        /// Switches credentials and the location table to the area-plan layout. Its main select
        /// list adds AP_ID and ISREALTIME_AP and drops BATCHNAME. AppName, DataBaseDimensions and
        /// the geometry column are not reset here.
        /// </summary>
        public void SetToAreaPlanDefaults()
        {
            User = "npap";
            Password = "PASSWORD_PLACEHOLDER";
            DataSource = "defaultDataBase";
            OracleTableLocation = "AP_LOCATION";
            OracleTableLocationGtype = "GTYPE";
            OracleTableLocationCoords = "V_LOCATION_COORDS";
            OracleTableLocationElemInfos = "V_LOCATION_ELEMINFOS";
            OracleColumnId = "ID";
            OracleColumnLayer = "LAYER";
            OracleColumnXdata = "XDATA";
            OracleColumnBlockData = "BLOCKDATA";
            OracleColumnTextData = "TEXTDATA";
            OracleColumnBatchName = "BATCHNAME";
            OracleColumnGtype = "GTYPE";
            OracleColumnIdAp = "AP_ID";
            OracleColumnIsRealTimeAp = "ISREALTIME_AP";

            QueryMainTablesToSelect = "ID,AP_ID,ISREALTIME_AP,LAYER,XDATA,BLOCKDATA,TEXTDATA";
            QueryCoordinatesTablesToSelect = "ID,NUM,X,Y,Z";
            QueryElemInfoTablesToSelect = "ID,NUM,ORDINATE_OFFSET,ELEMENT_TYPE,INTERPRETATION";

            QueryMainOrderBy = "";
            QueryCoordinatesOrderBy = " ORDER BY ID,NUM";
            QueryElemInfoOrderBy = " ORDER BY ID,NUM";

            QueryInsertApAdditionalFields = ",0,0";
        }

        /// <summary>
        /// Two-dimensional views where every descriptive column points at NAME, so layer, xdata,
        /// text and mapping lookups all read that one column. Coordinates are truncated to 8
        /// decimals, and Z is selected as 0 to keep the five-column coordinate layout. Credentials
        /// and the element-info column list are left unchanged.
        /// </summary>
        public void SetToKryspServicesDefaults()
        {
            AppName = "KRYSP";
            DataBaseDimensions = "2";
            OracleTableLocation = "V_KRYSP_MKPA";
            OracleTableLocationGtype = "GTYPE";
            OracleTableLocationCoords = "V_LOCATION_COORDS_KRYSPMKPA";
            OracleTableLocationElemInfos = "V_LOCATION_ELEMINFOS_KRYSPMKPA";
            OracleTableBounds = "BOUNDS";
            OracleColumnId = "ID";
            OracleColumnLayer = "NAME";
            OracleColumnXdata = "NAME";
            OracleColumnBlockData = "NAME";
            OracleColumnTextData = "NAME";
            OracleColumnBatchName = "NAME";
            OracleColumnMapping = "NAME";
            OracleColumnProperties = "NAME";
            OracleColumnGtype = "GTYPE";

            QueryCoordinatesTablesToSelect = "ID,NUM,TRUNC(X,8) as X,TRUNC(Y,8) as Y, 0 as Z";
            QueryMainTablesToSelect = "ID,START_DATE,NAME,ADDRESS,CLASS_CODE,SOURCE_TABLE";
            QueryCoordinatesOrderBy = "";
            QueryElemInfoOrderBy = "";
        }

        /// <summary>
        /// Same pattern as the services preset, but every descriptive column points at NAME1 and
        /// the main select list is much longer.
        /// </summary>
        public void SetToKryspNetTopologyDefaults()
        {
            AppName = "KRYSP";
            DataBaseDimensions = "2";
            OracleTableLocation = "V_KRYSP_MKVT";
            OracleTableLocationGtype = "GTYPE";
            OracleTableLocationCoords = "V_LOCATION_COORDS_KRYSPMKVT";
            OracleTableLocationElemInfos = "V_LOCATION_ELEMINFOS_KRYSPMKVT";
            OracleTableBounds = "BOUNDS";
            OracleColumnId = "ID";
            OracleColumnLayer = "NAME1";
            OracleColumnXdata = "NAME1";
            OracleColumnBlockData = "NAME1";
            OracleColumnTextData = "NAME1";
            OracleColumnBatchName = "NAME1";
            OracleColumnMapping = "NAME1";
            OracleColumnProperties = "NAME1";
            OracleColumnGtype = "GTYPE";

            QueryCoordinatesTablesToSelect = "ID,NUM,TRUNC(X,8) as X,TRUNC(Y,8) as Y, 0 as Z";
            QueryMainTablesToSelect = "RID,RSECT_ID,ID,NAME1,NAME2,URBAN_AREA,NUM_LANES,MT_ALLOWED,MT_FORBIDDEN,OPEN_GATE,SPEED_LIMIT,BRIDGE,CLOSED_CONNECTION,TRAFFIC_LIGHT,INFO,LEVEL_CROSSING,UNDER_CROSSING,PAVEMENT,TUNNEL,BUS_STOP,MT_MAX_WIDTH,MT_MAX_HEIGHT,MT_MAX_LENGTH,MT_MAX_WEIGHT,CMT_MAX_WEIGHT,MT_AXLE_MAX_WEIGHT,MT_BOGIE_MAX_WEIGHT,WIDTH,START_STATION,END_STATION,TURN_REGULATION_ELEM_TYPE,TURN_REGULATION_TYPE,TYPE,FUNC_CLASS,LINK_TYPE,WINTER_MAINTAINER,PAVEMENT_MAINTAINER,STRUCTURAL_MAINTAINER,MAINTENANCE_CLASS";
            QueryCoordinatesOrderBy = "";
            QueryElemInfoOrderBy = "";
        }

        /// <summary>
        /// Uses ADDRESS_ID as the key and MAP_OBJECT as the geometry column, so
        /// GetOracleColumnGeometry wraps MAP_OBJECT until another preset resets
        /// OracleColumnGeometryActual.
        /// </summary>
        public void SetToKryspAddressesDefaults()
        {
            AppName = "KRYSP";
            DataBaseDimensions = "2";
            OracleTableLocation = "RR_ADDRESS";
            OracleTableLocationGtype = "GTYPE";
            OracleTableLocationCoords = "V_LOCATION_COORDS_KRYSPMKOS";
            OracleTableLocationElemInfos = "V_LOCATION_ELEMINFOS_KRYSPMKOS";
            OracleTableBounds = "BOUNDS";
            OracleColumnId = "ADDRESS_ID";
            OracleColumnGeometryActual = "MAP_OBJECT";
            OracleColumnLayer = "ADDRESS";
            OracleColumnXdata = "ADDRESS";
            OracleColumnBlockData = "ADDRESS";
            OracleColumnTextData = "ADDRESS";
            OracleColumnBatchName = "ADDRESS";
            OracleColumnMapping = "ADDRESS";
            OracleColumnProperties = "ADDRESS";
            OracleColumnGtype = "GTYPE";

            QueryMainTablesToSelect = "ADDRESS_ID,START_DATE,MUNICIPALITY,ADDRESS,NBR,NBR_2,LETTER,DOORWAY,APARTMENT,ZIPCODE,POST_OFFICE";
            QueryCoordinatesTablesToSelect = "ID,NUM,TRUNC(X,8) as X,TRUNC(Y,8) as Y, 0 as Z";
            QueryElemInfoTablesToSelect = "ID,NUM,ORDINATE_OFFSET,ELEMENT_TYPE,INTERPRETATION";
            QueryCoordinatesOrderBy = "";
            QueryElemInfoOrderBy = "";
        }

        /// <summary>
        /// Setting AppName here switches GetOracleColumnGeometry to its GET_TRANSFORM_GEOM branch.
        /// The main select list is built from pieces that each end in a comma except the last.
        /// </summary>
        public void SetToLupapisteDefaults()
        {
            AppName = "LUPAPISTE";
            DataBaseDimensions = "2";
            OracleTableLocation = "PMV_PROJECT_YAK";
            OracleTableLocationGtype = "GTYPE";
            OracleTableLocationCoords = "V_LOCATION_COORDS_KRYSPYAK";
            OracleTableLocationElemInfos = "V_LOCATION_ELEMINFOS_KRYSPYAK";
            OracleTableBounds = "BOUNDS";
            OracleColumnId = "ID";
            OracleColumnGeometryActual = "GEOM";
            OracleColumnLayer = "PROJECT_NBR";
            OracleColumnXdata = "PROJECT_NBR";
            OracleColumnBlockData = "PROJECT_NBR";
            OracleColumnTextData = "PROJECT_NBR";
            OracleColumnBatchName = "PROJECT_NBR";
            OracleColumnMapping = "PROJECT_NBR";
            OracleColumnProperties = "PROJECT_NBR";
            OracleColumnGtype = "GTYPE";
            QueryMainTablesToSelect = "ID,PROJECT_ID,PROJECT_NBR,LUPAPISTE_ID,TYPE,PERMIT_TYPE,START_DATE,END_DATE,AUTHORITY_NAME,APPROVED_DATE,";
            QueryMainTablesToSelect += "PAYER_ID,PAYER_NAME,PAYER_CODE,PAYER_STREET,PAYER_ZIP_CODE,PAYER_CITY,";
            QueryMainTablesToSelect += "PAYER_RESP,PAYER_RESP_STREET,PAYER_RESP_ZIP_CODE,PAYER_RESP_CITY,PAYER_RESP_EMAIL,PAYER_RESP_PHONE,";
            QueryMainTablesToSelect += "CUSTOMER_ID,CUSTOMER_RESP,CUSTOMER_RESP_EMAIL,CUSTOMER_RESP_PHONE,CUSTOMER_NAME,";
            QueryMainTablesToSelect += "CUSTOMER_CODE,CUSTOMER_STREET,CUSTOMER_ZIP_CODE,CUSTOMER_CITY,CONTRACTOR_ID,";
            QueryMainTablesToSelect += "CONTRACTOR_RESP,CONTRACTOR_RESP_STREET,CONTRACTOR_RESP_ZIP_CODE,CONTRACTOR_RESP_CITY,CONTRACTOR_RESP_EMAIL,CONTRACTOR_RESP_PHONE,";
            QueryMainTablesToSelect += "CONTRACTOR_NAME,CONTRACTOR_CODE,CONTRACTOR_STREET,CONTRACTOR_ZIP_CODE,CONTRACTOR_CITY,STATUS,";
            QueryMainTablesToSelect += "STREET,ADDITIONAL_INFO,PAVING_DEMANDED,PLANT_GREEN_AREAS_DEMANDED,LOPER,LDATE";
            QueryCoordinatesTablesToSelect = "ID,NUM,TRUNC(X,8) as X,TRUNC(Y,8) as Y, 0 as Z";
            QueryElemInfoTablesToSelect = "ID,NUM,ORDINATE_OFFSET,ELEMENT_TYPE,INTERPRETATION";
            QueryCoordinatesOrderBy = "";
            QueryElemInfoOrderBy = "";

            // A fixed requested EPSG disables the first-entry fallback in
            // RequestedCoordinateSystem. Any later access then throws unless
            // OracleCoordinateSystems contains the key "3047".
            RequestedEpsg = "3047";
        }

        public string OracleSrId { get { return oracleSrId; } }

        /// <summary>
        /// Throws a plain Exception whose message names the unsupported code. Returns normally when
        /// the key exists.
        /// </summary>
        public void CheckIfSupportedEpsg(string epsg)
        {
            if (OracleCoordinateSystems.ContainsKey(epsg) == false)
                throw new Exception("The server doesn't support the requested coordinate system: EPSG:" + epsg);
        }

        internal void SetOracleSrId(string srid) { oracleSrId = srid; }
    }


    /// <summary>
    /// Wraps a single OracleConnection. It keeps the last user, password and data source so the
    /// parameterless Connect can rebuild the connection, and logs errors to ErrorHandler instead of
    /// throwing most of them.
    /// </summary>
    public class OracleLink
    {
        /// <summary>
        /// Receives the number of items done and the total. ExecuteNonQuery in the transaction
        /// class ignores the returned bool.
        /// </summary>
        public delegate bool ProgressCallBackDelegate(int currentItem, int TotalItemCount);

        private OracleConnection oc;

        private string user;
        private string password;
        private string datasource;

        public OracleLink()
        {
        }

        /// <summary>
        /// Builds an ODP.NET connect string with connection pooling on, concatenating the values as
        /// given.
        /// </summary>
        public static string GetConnectString(string user, string password, string datasource)
        {
            return "pooling = true;User Id=" + user + ";Password=" + password + ";Data Source=" + datasource;
        }

        /// <summary>
        /// Stores the credentials first so that the parameterless Connect can reconnect with them
        /// later.
        /// </summary>
        public bool Connect(string user, string password, string datasource)
        {
            this.user = user;
            this.password = password;
            this.datasource = datasource;

            return Connect(GetConnectString(user, password, datasource));
        }

        /// <summary>
        /// Uses the values stored by Connect(user, password, datasource) or by the Set* methods.
        /// Values never set are concatenated as empty.
        /// </summary>
        public bool Connect()
        {
            string connectString = GetConnectString(user, password, datasource);
            return Connect(connectString);
        }

        /// <summary>
        /// Replaces any existing connection object after disconnecting it. The result is Open's
        /// result: false means the failure was logged to ErrorHandler.
        /// </summary>
        public bool Connect(string connectString)
        {
            if (oc == null)
                oc = new OracleConnection(connectString);
            else
            {
                Disconnect();
                oc = new OracleConnection(connectString);
            }

            return Open();
        }

        /// <summary>
        /// Returns true without doing anything when there is no open connection. Returns false only
        /// when disposing or closing throws.
        /// </summary>
        public bool Disconnect()
        {
            if (Connected == false)
                return true;

            try
            {
                oc.Dispose();
                oc.Close();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// If called before any Connect, oc is null; the resulting exception is caught, logged and
        /// reported as false like any other open failure.
        /// </summary>
        public bool Open()
        {
            try
            {
                oc.Open();
            }
            catch (Exception ex)
            {
                ErrorHandler.ShowError("Error: " + ex.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns false on any exception, including one caused by having no connection object.
        /// </summary>
        public bool Close()
        {
            try
            {
                oc.Close();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Fills one named DataTable from a query. After a logged failure the returned DataSet may
        /// lack that table, which is why callers check Tables.Contains.
        /// </summary>
        public DataSet Select(string query, string srcTable)
        {
            DataSet ds = new DataSet();

            if (Connected == false)
            {
                ErrorHandler.ShowError("Error: Database connection is " + oc.State.ToString());
                return ds;
            }

            OracleCommand oda = new OracleCommand(query);
            oda.Connection = oc;
            oda.CommandType = CommandType.Text;

            OracleDataAdapter odatmp1 = new OracleDataAdapter(oda);

            try
            {
                // FillSchema runs first so the table takes its column types and key information
                // from the source before rows are added.
                odatmp1.FillSchema(ds, SchemaType.Source, srcTable);
                odatmp1.Fill(ds, srcTable);
            }
            catch (System.Threading.ThreadAbortException abort)
            {
                // Rethrows so a thread abort is not recorded as a query error.
                throw abort;
            }
            catch (Exception ex)
            {
                ErrorHandler.ShowError("Error : " + ex.Message + "\nIn Query: " + query);
            }


            // Reached after both success and a logged failure, because the general catch does not
            // return.
            oda.Dispose();
            odatmp1.Dispose();

            return ds;
        }

        /// <summary>
        /// Fills one DataSet, pairing each query with the table name at the same index. A failing
        /// query is logged and the loop continues. A missing table name raises an index exception
        /// inside the try and is logged like a query error. Reusing a name adds rows to the
        /// existing table.
        /// </summary>
        public DataSet SelectMany(List<string> queries, List<string> tables)
        {
            DataSet ds = new DataSet();

            if (Connected == false)
            {
                ErrorHandler.ShowError("Error: Database connection is " + oc.State.ToString());
                return ds;
            }

            // Increments even after a failure, so later queries stay paired with their own table
            // names.
            int tableCounter = 0;
            foreach (string query in queries)
            {
                OracleCommand comm = new OracleCommand(query);
                comm.Connection = oc;
                comm.CommandType = CommandType.Text;

                OracleDataAdapter da = new OracleDataAdapter(comm);

                try
                {
                    string srcTable = tables[tableCounter].ToString();
                    da.FillSchema(ds, SchemaType.Source, srcTable);
                    da.Fill(ds, srcTable);
                }
                catch (System.Threading.ThreadAbortException abort)
                {
                    throw abort;
                }
                catch (Exception ex)
                {
                    ErrorHandler.ShowError("Error : " + ex.Message + "\nIn Query: " + query);
                }


                comm.Dispose();
                da.Dispose();

                tableCounter++;
            }

            return ds;
        }

        /// <summary>
        /// Runs every update, then every delete, then every insert in one transaction. The first
        /// failure rolls back all of them, logs the failing statement and returns false. Empty
        /// lists commit an empty transaction and return true.
        /// </summary>
        public bool UpdateDataSet(ArrayList updateQueries, ArrayList deleteQueries, ArrayList insertQueries)
        {
            if (Connected == false)
            {
                ErrorHandler.ShowError("Error: Database connection is " + oc.State.ToString());
                return false;
            }

            OracleCommand comm = new OracleCommand();
            OracleTransaction tran = oc.BeginTransaction();

            comm.Connection = oc;
            comm.Transaction = tran;

            // Tracks the statement being executed so the error message names the one that failed.
            string currentQuery = "";

            try
            {
                foreach (string query in updateQueries)
                {
                    currentQuery = query;
                    comm.CommandText = query;
                    comm.ExecuteNonQuery();
                }
                foreach (string query in deleteQueries)
                {
                    currentQuery = query;
                    comm.CommandText = query;
                    comm.ExecuteNonQuery();
                }
                foreach (string query in insertQueries)
                {
                    currentQuery = query;
                    comm.CommandText = query;
                    comm.ExecuteNonQuery();
                }

                tran.Commit();

                return true;
            }
            catch (System.Threading.ThreadAbortException abort)
            {
                throw abort;
            }
            catch (Exception ex)
            {
                tran.Rollback();
                ErrorHandler.ShowError("Error : " + ex.Message + "\nIn Query: " + currentQuery);

                return false;
            }
        }


        /// <summary>
        /// Returns the first column of the first row as text. The result is an empty string when
        /// there are no rows, when the query fails, or when the value is DBNull, because
        /// DBNull.ToString returns an empty string.
        /// </summary>
        public string SelectSingleValue(string query)
        {
            string srcTable = "single";
            string value = "";

            DataSet ds = Select(query, srcTable);

            if (ds != null && ds.Tables.Contains(srcTable) && ds.Tables[srcTable].Rows.Count > 0)
                value = ds.Tables[srcTable].Rows[0].ItemArray[0].ToString();

            return value;
        }

        /// <summary>
        /// Unlike the other helpers, this method neither checks Connected nor catches anything, so
        /// connection and SQL errors reach the caller. A NULL first value gives an empty string.
        /// </summary>
        public string SelectSingleValueWithReader(string query)
        {
            string value = "";

            using (OracleCommand comm = new OracleCommand())
            {
                comm.Connection = oc;
                comm.CommandType = CommandType.Text;
                comm.CommandText = query;
                comm.Parameters.Clear();

                using (OracleDataReader reader = comm.ExecuteReader())
                {
                    if (reader.Read() && !reader.IsDBNull(0))
                        value = reader.GetValue(0).ToString();
                }
            }

            return value;
        }


        /// <summary>
        /// Calls the checkdepth procedure with three quoted string arguments outside any
        /// transaction object. Each argument is escaped first, so a'b becomes 'a''b'.
        /// </summary>
        public void UpdateDepth(string project, string snr, string shortTable)
        {
            string ins_q = "call checkdepth('" + EscapeLiteral(shortTable) + "','" + EscapeLiteral(project) + "','" + EscapeLiteral(snr) + "')";
            ExecuteNonQueryWithoutTransaction(ins_q);
        }

        /// <summary>
        /// Doubles single quotes for use inside a SQL string literal; null becomes an empty
        /// literal.
        /// </summary>
        private static string EscapeLiteral(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }

        /// <summary>
        /// Executes one statement directly on the connection with no transaction object. The
        /// adapter's SelectCommand is comm itself, so it runs the given query. Returns false after
        /// logging when the statement fails.
        /// </summary>
        public bool ExecuteNonQueryWithoutTransaction(string query)
        {
            if (Connected == false)
            {
                ErrorHandler.ShowError("Error: Database connection is " + oc.State.ToString());
                return false;
            }

            OracleCommand comm = new OracleCommand(query, oc);
            comm.CommandType = CommandType.Text;
            OracleDataAdapter da = new OracleDataAdapter(comm);

            try
            {
                da.SelectCommand.ExecuteNonQuery();
            }
            catch (System.Threading.ThreadAbortException abort)
            {
                throw abort;
            }
            catch (Exception ex)
            {
                ErrorHandler.ShowError("Error : " + ex.Message + "\nIn Query: " + query);
                return false;
            }


            comm.Dispose();
            da.Dispose();

            return true;
        }

        /// <summary>
        /// Runs a call and then reads a value from DUAL. For example, insQuery "p(1)" and getQuery
        /// "f" produce "call p(1)" and then "select f from DUAL". Returns an empty string when not
        /// connected, when the call fails, or when no row comes back.
        /// </summary>
        public string ExecuteFunction(string insQuery, string getQuery)
        {
            string value = "";
            string srcTable = "DUAL";
            string ins_q = "call " + insQuery;
            string get_q = "select " + getQuery + " from " + srcTable;

            if (Connected == false)
            {
                ErrorHandler.ShowError("Error: Database connection is " + oc.State.ToString());
                return "";
            }

            if (ExecuteNonQueryWithoutTransaction(ins_q))
            {
                DataSet ds = Select(get_q, srcTable);

                if (ds != null && ds.Tables.Contains(srcTable) && ds.Tables[srcTable].Rows.Count > 0)
                    value = ds.Tables[srcTable].Rows[0].ItemArray[0].ToString();
            }

            return value;
        }

        /// <summary>
        /// Runs all queries in one transaction and commits only if each succeeds. A null list
        /// returns false without logging. Any failure rolls back, logs the failing query and falls
        /// through to false.
        /// </summary>
        public bool ExecuteUpdateQuery(List<string> queries)
        {
            if (queries == null)
                return false;

            if (Connected == false)
            {
                ErrorHandler.ShowError("Error: Database connection is " + oc.State.ToString());
                return false;
            }

            OracleCommand comm = new OracleCommand();
            OracleTransaction tran = oc.BeginTransaction();

            comm.Connection = oc;
            comm.Transaction = tran;

            string currentQuery = "";

            try
            {
                foreach (string query in queries)
                {
                    currentQuery = query;
                    comm.CommandText = query;
                    comm.ExecuteNonQuery();
                }

                tran.Commit();
                tran.Dispose();
                comm.Dispose();

                return true;
            }
            catch (System.Threading.ThreadAbortException abort)
            {
                throw abort;
            }
            catch (Exception ex)
            {
                tran.Rollback();
                ErrorHandler.ShowError("Error : " + ex.Message + "\nIn Query: " + currentQuery);
            }

            return false;
        }

        /// <summary>
        /// Wraps a single statement in a one-item list, so it also runs inside a transaction.
        /// </summary>
        public bool ExecuteUpdateQuery(string query)
        {
            List<string> queries = new List<string>();
            queries.Add(query);
            return ExecuteUpdateQuery(queries);
        }


        /// <summary>
        /// These setters only affect the next parameterless Connect; the open connection keeps its
        /// original settings.
        /// </summary>
        public void SetUser(string user)
        {
            this.user = user;
        }

        public void SetPassword(string password)
        {
            this.password = password;
        }

        public void SetDatasource(string datasource)
        {
            this.datasource = datasource;
        }

        /// <summary>
        /// True only when a connection object exists and its state is exactly Open; a closed or
        /// broken connection reads as false.
        /// </summary>
        public bool Connected
        {
            get
            {
                if (oc == null)
                    return false;

                if (oc.State == ConnectionState.Open)
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// Exposes the current connection object, which OracleLinkSingleTransactionObject uses to
        /// share it. A later Connect creates a new object, which holders of the old one do not see.
        /// </summary>
        public OracleConnection GetConnectionObject() { return oc; }
    }


    /// <summary>
    /// Runs many statements in one transaction on a connection it does not own. Start creates the
    /// command, transaction, adapter and DataSet. Every Select and ExecuteNonQuery then reuses that
    /// one command, so all of them join the transaction. Commit or Rollback ends the transaction
    /// and disposes those objects, and Start must be called again before the next batch.
    /// </summary>
    public class OracleLinkSingleTransactionObject
    {
        private OracleConnection oc;
        private OracleCommand cmd;
        private OracleTransaction tr;
        private OracleDataAdapter da;
        private DataSet ds;

        /// <summary>
        /// The ref parameter is only read; the object keeps the connection it refers to at
        /// construction time.
        /// </summary>
        public OracleLinkSingleTransactionObject(ref OracleConnection oc)
        {
            this.oc = oc;
        }

        /// <summary>
        /// Takes the link's current connection object. If the link reconnects later, this object
        /// still holds the old connection.
        /// </summary>
        public OracleLinkSingleTransactionObject(ref OracleLink ol)
        {
            this.oc = ol.GetConnectionObject();
        }

        /// <summary>
        /// BeginTransaction needs an open connection; any exception it raises reaches the caller.
        /// The adapter is built on cmd, so changing cmd.CommandText later also changes what the
        /// adapter selects.
        /// </summary>
        public void Start()
        {
            cmd = new OracleCommand();
            tr = oc.BeginTransaction();
            cmd.Connection = oc;
            cmd.Transaction = tr;
            da = new OracleDataAdapter(cmd);
            ds = new DataSet();
        }

        /// <summary>
        /// Pairs queries with table names by index and stops at the shorter list. Empty lists
        /// return the current DataSet unchanged.
        /// </summary>
        public DataSet Select(ArrayList queries, ArrayList tables)
        {
            for (int i = 0; i < queries.Count && i < tables.Count; i++)
            {
                Select(queries[i].ToString(), tables[i].ToString());
            }

            return ds;
        }

        /// <summary>
        /// Returns the current DataSet without logging when not connected. Failures are logged and
        /// leave the returned set possibly without the table.
        /// </summary>
        public DataSet Select(string query, string sourceTable)
        {
            if (Connected == false)
                return ds;


            // Each call starts a new DataSet, so a set returned by an earlier call is not refilled
            // by this one.
            ClearDataSet();

            try
            {
                cmd.CommandText = query;
                da.FillSchema(ds, SchemaType.Source, sourceTable);
                da.Fill(ds, sourceTable);
            }
            catch (Exception ex)
            {
                ErrorHandler.ShowError("Error : " + ex.Message + "\nIn Query: " + query);
            }

            return ds;
        }

        /// <summary>
        /// Same first-value rule as OracleLink.SelectSingleValue, but the query runs inside the
        /// open transaction.
        /// </summary>
        public string SelectSingleValue(string query)
        {
            string srcTable = "single";
            string value = "";

            DataSet ds = Select(query, srcTable);

            if (ds != null && ds.Tables.Contains(srcTable) && ds.Tables[srcTable].Rows.Count > 0)
                value = ds.Tables[srcTable].Rows[0].ItemArray[0].ToString();

            return value;
        }

        /// <summary>
        /// Executes given queries and calls back with progress status
        /// Returns the number of errors
        /// </summary>
        public int ExecuteNonQuery(List<string> queries, OracleLink.ProgressCallBackDelegate callBack)
        {
            // A failing query is counted and the loop goes on without rolling back, so the caller
            // decides from this count whether to Commit or Rollback.
            int numOfErrors = 0;

            int total = queries.Count;
            int current = 0;

            // The callback is called once before any work and once after each query. For three
            // queries it receives (0,3), (1,3), (2,3) and (3,3).
            if (callBack != null)
                callBack(current, total);

            foreach (string query in queries)
            {
                if (ExecuteNonQuery(query) == false)
                    numOfErrors++;

                current++;

                if (callBack != null)
                    callBack(current, total);
            }

            return numOfErrors;
        }

        /// <summary>
        /// Executes given queries
        /// Returns the number of errors
        /// </summary>
        public int ExecuteNonQuery(List<string> queries)
        {
            // Passes no callback, so no progress is reported.
            return ExecuteNonQuery(queries, null);
        }

        /// <summary>
        /// Returns false after logging when the connection is not open or the statement fails. The
        /// transaction stays open either way.
        /// </summary>
        public bool ExecuteNonQuery(string query)
        {
            if (Connected == false)
            {
                ErrorHandler.ShowError("Error: Database connection is " + oc.State.ToString());
                return false;
            }

            try
            {
                cmd.CommandText = query;
                // The adapter's SelectCommand is cmd, so this executes the new text inside the
                // transaction.
                da.SelectCommand.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                ErrorHandler.ShowError("Error : " + e.Message + "\nIn Query: " + query);
                return false;
            }

            return true;
        }

        /// <summary>
        /// After committing, the command and adapter are disposed, so Start must run again before
        /// further queries.
        /// </summary>
        public void Commit()
        {
            tr.Commit();
            DisposeTransaction();
        }

        /// <summary>
        /// Disposes the transaction, command and adapter but not the connection, which belongs to
        /// the caller, and not the DataSet.
        /// </summary>
        public void DisposeTransaction()
        {
            tr.Dispose();
            cmd.Dispose();
            da.Dispose();
        }

        public void Rollback()
        {
            tr.Rollback();
            DisposeTransaction();
        }

        /// <summary>
        /// Also discards the DataSet, so results from the rolled-back work are no longer held here.
        /// </summary>
        public void ClearWithRollback()
        {
            Rollback();

            ds = new DataSet();
        }

        public void ClearDataSet()
        {
            ds = new DataSet();
        }

        /// <summary>
        /// Same rule as OracleLink.Connected: true only for an existing connection in the Open
        /// state.
        /// </summary>
        public bool Connected
        {
            get
            {
                if (oc == null)
                    return false;

                if (oc.State == ConnectionState.Open)
                    return true;
                else
                    return false;
            }
        }
    }

    /// <summary>
    /// Shared, process-wide error list that all the classes above append to instead of throwing.
    /// Nothing in these classes removes entries.
    /// </summary>
    public static class ErrorHandler
    {
        public static List<string> Errors = new List<string>();

        /// <summary>
        /// Only records the message; it does not display it or throw.
        /// </summary>
        public static void ShowError(string error) { Errors.Add(error); }
    }
}
