/*
 * Wraps an Oracle connection for the network map. It connects with stored or configured
 * credentials and builds INSERT, DELETE, SELECT and join statements from dictionaries of column
 * values. Writes run as one transaction, and every query result is read back as rows of strings.
 * Most table and column names come from numbered lookups that Init reads from the configuration,
 * so Init must succeed before ConnectToDb and before any query. Readers split long id lists into
 * chunks, run one query per chunk and merge the rows into pipes, equipment, positions,
 * connections, events, structures and cross sections. Database Y is paired with drawing X and
 * database X with drawing Y throughout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Windows.Forms;
using System.Globalization;

using GARNOTRO.Base;
using Oracle.ManagedDataAccess.Client;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Geometry;
using Path = System.IO.Path;

namespace NetworkMap
{
    /// <summary>
    /// Holds one open connection plus lookup tables; every query helper returns an empty or null
    /// result instead of throwing, and messages go to the active AutoCAD editor.
    /// </summary>
    internal class MapDatabase
    {
        /// <summary>
        /// Set only by a successful Init; ConnectToDb refuses to run while it is null.
        /// </summary>
        internal Configuration m_cfg;
        DB m_db = new DB();
        OracleConnection m_connection;
        /// <summary>
        /// Static, so the connection string last opened successfully is shared by every instance of
        /// the class.
        /// </summary>
        static string m_connectionString;
        /// <summary>
        /// Equipment type code to description, loaded once by ReadCodeTables before the first
        /// equipment read; stays null if the code table returned no rows.
        /// </summary>
        Dictionary<string, string> m_equipmentTypes;
        Dictionary<string, string> m_materials;
        /// <summary>
        /// Table number to physical table name; GetTable returns null for numbers missing here.
        /// </summary>
        Dictionary<int, string> m_tableNames;
        /// <summary>
        /// Table number to its column names; GetColumn treats the list as 1-based, so column 1 is
        /// element 0.
        /// </summary>
        Dictionary<int, List<string>> m_columnNames;

        /// <summary>
        /// When true, each SQL statement is echoed to the editor before it runs, in both DoSelect
        /// and DoDbTransaction.
        /// </summary>
        internal bool IsDebug { get; set; }
        internal string User { get; set; }
        internal string Pass { get; set; }

        /// <summary>
        /// Returns false and leaves m_cfg unset when cfg is null or its object names cannot be
        /// read, which keeps later calls to ConnectToDb failing early.
        /// </summary>
        internal bool Init( Configuration cfg )
        {
            if ( null == cfg )
                return false;
            if ( !cfg.ReadDbObjectNames( out m_tableNames, out m_columnNames ) )
                return false;
            m_cfg = cfg;
            return true;
        }

        /// <summary>
        /// Only stores the credentials; nothing is checked until ConnectToDb runs.
        /// </summary>
        internal bool SetDatabaseLogin( string user, string pass )
        {
            User = user;
            Pass = pass;
            return true;
        }
        /// <summary>
        /// Connection order is Init, optional SetDatabaseLogin, then ConnectToDb; any failure
        /// returns false with m_connectionString left unchanged.
        /// </summary>
        internal bool ConnectToDb()
        {
            if ( m_cfg == null )
            {
                WriteLine( "Database not initialized." );
                return false;
            }

            // Config values are used only when either credential is still null: the first "user"
            // value becomes the user and an optional second value the password, so an explicit
            // login always takes precedence.
            if ( User == null || Pass == null )
            {
                string[] udStr = m_cfg.GetCfgValues( "user" );
                if ( udStr != null )
                {
                    User = udStr[0];
                    if ( udStr.Length > 1 )
                        Pass = udStr[1];
                }
            }

            // Do not use OLEDB provider for oracle because it has bug with float numbers
            int dbConnectionId = m_db.getDbConnectionId( 1, User, m_cfg.DatabaseName, Pass, false );
            // A zero id from m_db is treated as a failed lookup and stops the connect before any
            // Oracle connection is created.
            if ( dbConnectionId == 0 )
                return false;
            string connectionString = m_db.getDbConnInfo( dbConnectionId ).connectString;
            m_connection = new OracleConnection( connectionString );
            try
            {
                m_connection.Open();
            }
            catch ( Exception ex )
            {
                WriteLine( ex.Message );
                return false;
            }
            // Open can return without throwing yet leave the state not Open, so the state is
            // checked separately before reporting success.
            if ( m_connection.State != ConnectionState.Open )
            {
                WriteLine( "Connect to Oracle failed." );
                return false;
            }
            // Recorded only after the connection is confirmed open, so a failed attempt never
            // overwrites the previous string.
            m_connectionString = connectionString;
            return true;
        }
        /// <summary>
        /// Closes but keeps the object, so m_connection is not null afterwards and query methods
        /// still try to use it.
        /// </summary>
        internal void DisconnectFromDb()
        {
            if ( null == m_connection )
                return;
            if ( m_connection.State == ConnectionState.Open )
                m_connection.Close();
        }

        internal string GetNewSequenceId( int tableNr )
        {
            return GetNewSequenceId( GetTable( tableNr ) );
        }
        /// <summary>
        /// Relies on a sequence named after the table with the suffix _ID_SEQ; for table CANALCS
        /// the statement reads CANALCS_ID_SEQ.NEXTVAL, converted to text. Zero rows or an error
        /// yields null.
        /// </summary>
        internal string GetNewSequenceId( string tableName )
        {
            string sql = "SELECT TO_CHAR(" + tableName + "_ID_SEQ.NEXTVAL) FROM DUAL";
            List<List<string>> values = DoSelect( sql );
            if ( values.Count != 1 )
                return null;
            return values[ 0 ][ 0 ];
        }
        /// <summary>
        /// Translates column numbers to names for the given table number, then delegates; two
        /// numbers that map to the same name keep only the value enumerated last.
        /// </summary>
        internal string CreateSqlInsert( int tableIndex, Dictionary<int, DbValue> columnValues )
        {
            var columnVals = new Dictionary<string, DbValue>( columnValues.Count );
            foreach ( var pair in columnValues )
                columnVals[ GetColumn( tableIndex, pair.Key ) ] = pair.Value;
            return CreateSqlInsert( GetTable( tableIndex ), columnVals );
        }
        /// <summary>
        /// Column names come from Keys and values from Values of the same dictionary, which
        /// enumerate in matching order, so each value lines up with its column. The dictionary must
        /// not be empty.
        /// </summary>
        internal string CreateSqlInsert( string tableName, Dictionary<string, DbValue> columnValues )
        {
            StringBuilder sql = new StringBuilder( 100 );
            sql.AppendFormat( "INSERT INTO {0} (", tableName );
            foreach ( string columnName in columnValues.Keys )
                sql.AppendFormat( "{0},", columnName );
            // Drops the trailing comma after the last column name; with {CODE:v1, TYPE:v2} the
            // text becomes INSERT INTO T (CODE,TYPE) VALUES (v1,v2).
            sql.Remove( sql.Length - 1, 1 );
            sql.Append( ") VALUES (" );
            foreach ( var columnVal in columnValues.Values )
                sql.AppendFormat( "{0},", columnVal );
            sql.Remove( sql.Length - 1, 1 );
            sql.Append( ")" );
            return sql.ToString();
        }
        /// <summary>
        /// Uses Oracle's DELETE table WHERE form without FROM; every key becomes an equality ANDed
        /// with the others.
        /// </summary>
        internal string CreateSqlDelete( string tableName, Dictionary<string, DbValue> keyValues )
        {
            StringBuilder sql = new StringBuilder( 100 );
            sql.AppendFormat( "DELETE {0} WHERE ", tableName );
            sql.Append( CreateCondition( keyValues ) );
            return sql.ToString();
        }
        string CreateSqlSelect( string tableName, string selectColumns, Dictionary<string, DbValue> keyValues )
        {
            StringBuilder sql = new StringBuilder( 100 );
            sql.AppendFormat( "SELECT {0} FROM {1} WHERE ", selectColumns, tableName );
            sql.Append( CreateCondition( keyValues ) );
            return sql.ToString();
        }
        /// <summary>
        /// For {CCODE:a, CSNR:b} the text is CCODE=a AND CSNR=b; the final five characters, " AND
        /// ", are removed. An empty dictionary leaves fewer than five characters, so Remove throws.
        /// </summary>
        StringBuilder CreateCondition( Dictionary<string, DbValue> keyValues )
        {
            StringBuilder sb = new StringBuilder( 100 );
            foreach ( var keyValue in keyValues )
                sb.AppendFormat( "{0}={1} AND ", keyValue.Key, keyValue.Value );
            return sb.Remove( sb.Length - 5, 5 );
        }
        /// <summary>
        /// Builds an implicit inner join: each joinColumns pair yields alias1.key=alias2.value, and
        /// keyValues add extra unprefixed conditions.
        /// </summary>
        string CreateSqlJoin( string table1, string alias1, List<string> selectColumns1,
            string table2, string alias2, List<string> selectColumns2,
            Dictionary<string, string> joinColumns, Dictionary<string, DbValue> keyValues )
        {
            StringBuilder sql = new StringBuilder( 200 );
            // SELECT a.X,a.Y,a.A,b.TYPE,b.NR,b.NAME,b.DX,b.DY FROM EQUIPMENTPT b,CANALCS a 
            // WHERE b.CODE = a.ID AND a.CCODE = 'P1009992'
            sql.AppendFormat( "SELECT {0},{1} FROM {2} {3}, {4} {5} WHERE ",
                CreateColumnList( selectColumns1, alias1 ), CreateColumnList( selectColumns2, alias2 ),
                table1, alias1, table2, alias2 );
            foreach ( var pair in joinColumns )
                sql.AppendFormat( "{0}.{1}={2}.{3} AND ", alias1, pair.Key, alias2, pair.Value );

            // Without extra conditions the dangling " AND " from the last join pair is trimmed
            // here, leaving SQL that callers may extend with their own " AND ..." clauses.
            if ( keyValues == null || keyValues.Count == 0 )
                return sql.Remove( sql.Length - 5, 5 ).ToString();

            sql.Append( CreateCondition( keyValues ) );
            return sql.ToString();
        }
        /// <summary>
        /// For columns [X,Y] and prefix "a" the result is a.X,a.Y; a null or empty prefix leaves
        /// names bare. The list must not be empty or the final Remove throws.
        /// </summary>
        StringBuilder CreateColumnList( List<string> columns, string tablePrefix )
        {
            StringBuilder sql = new StringBuilder();
            foreach ( var column in columns )
            {
                if ( null != tablePrefix && "" != tablePrefix )
                    sql.AppendFormat( "{0}.", tablePrefix );
                sql.AppendFormat( "{0},", column );
            }
            return sql.Remove( sql.Length - 1, 1 );
        }
        internal bool DoDbTransaction( string sql )
        {
            return DoDbTransaction( new List<string> { sql } );
        }
        /// <summary>
        /// All statements share one command and one transaction: either every statement commits or,
        /// on the first exception, all are rolled back and false is returned.
        /// </summary>
        internal bool DoDbTransaction( List<string> sqls )
        {
            if ( null == m_connection ) // Close() has been called.
                return false;
            OracleCommand objCmd = m_connection.CreateCommand();
            OracleTransaction trans = null;
            bool success = true;
            try
            {
                // A failure here leaves trans null, so the catch blocks report it without
                // attempting a rollback.
                trans = m_connection.BeginTransaction();
                foreach ( string sql in sqls )
                {
                    if ( IsDebug )
                        WriteLine( sql );
                    objCmd.CommandText = sql;
                    objCmd.Transaction = trans;
                    objCmd.ExecuteNonQuery();
                }
                trans.Commit();
            }
            catch ( OracleException ex )
            {
                // Both catch blocks do the same work; statements that ran before the failure are
                // undone by the rollback.
                WriteLine( ex.Message );
                if ( trans != null )
                    trans.Rollback();
                success = false;
            }
            catch ( Exception ex )
            {
                WriteLine( ex.Message );
                if ( trans != null )
                    trans.Rollback();
                success = false;
            }
            return success;
        }
        /// <summary>
        /// Returns a list of rows, each a list of column strings in SELECT order; null marks a
        /// database NULL. Any error yields an empty list rather than an exception.
        /// </summary>
        internal List<List<string>> DoSelect( string sql )
        {
            List<List<string>> rows = new List<List<string>>();
            // No connection has been opened, so an empty result is returned without running the
            // query.
            if ( null == m_connection )
                return rows;
            if ( IsDebug )
                WriteLine( sql );
            OracleCommand cmd = new OracleCommand( sql, m_connection );
            OracleDataReader reader = null;
            try
            {
                // The command is disposed in finally right after the reader is obtained, and a
                // failure to execute returns the empty list immediately.
                reader = cmd.ExecuteReader();
            }
            catch ( Exception ex )
            {
                WriteLine( "Error in DoSelect :\n" + ex.ToString() + "\n" + sql );
                return rows;
            }
            finally
            {
                cmd.Dispose();
            }
            // Rows read before an error are discarded by the catch blocks, so callers get either a
            // full result or nothing.
            try
            {
                while ( reader.Read() )
                {
                    int colCount = reader.FieldCount;
                    List<string> rowValues = new List<string>( colCount );
                    for ( int i = 0; i < colCount; i++ )
                    {
                        // float comes from oracle managed driver 
                        // as OracleDecimal of OracleDataReader
                        string colVal = null;
                        // The provider-specific value is used rather than GetValue so that NUMBER
                        // columns arrive as OracleDecimal and can be formatted below.
                        object ora = reader.GetProviderSpecificValue( i );
                        string oraType = ora.GetType().ToString();

                        // Note that TYPE column may be null with nmcfg setting
                        if ( ( oraType.EndsWith( "OracleString" ) && ((Oracle.ManagedDataAccess.Types.OracleString) ora).IsNull ) ||
                           ora.ToString() == "Null" ) // Strange: OCI returns Null object instead of null.
                            colVal = null;
                        else if ( oraType.EndsWith( "OracleDecimal" ) )
                        {
                            // Numeric values are formatted as text with a decimal point so callers
                            // can parse them with the invariant culture.
                            Oracle.ManagedDataAccess.Types.OracleDecimal nbrAsInObj =
                                (Oracle.ManagedDataAccess.Types.OracleDecimal) ora;
                            if ( ! nbrAsInObj.IsNull )
                            {
                                // Fix decimal numbers to be valid for double.Parse() with InvariantCulture
                                colVal = nbrAsInObj.ToString().Replace( ",", "." );
                                // Strange: OracleDecimal floats may have a lot of decimals while others are ok
                                int len = colVal.Length;
                                // Long fractions are cut to six decimals: "12.123456789012" has
                                // the point at index 2 and 13 characters from it, so it becomes
                                // "12.123456"; "12.12345" is left as it is.
                                if ( colVal.Length > 11 && colVal.Contains( "." ) )
                                {
                                    int decPos = colVal.IndexOf( "." );
                                    if ( len - decPos > 11 )
                                        colVal = colVal.Substring( 0, decPos + 7 );
                                }
                            }
                        }
                        else if ( oraType.EndsWith( "OracleDate" ) )
                        {
                            Oracle.ManagedDataAccess.Types.OracleDate oDate =
                                (Oracle.ManagedDataAccess.Types.OracleDate) ora;
                            if ( ! oDate.IsNull )
                            {
                                // Dates keep only year, month and day; the time part is dropped
                                // before formatting with Common.Dtfs.
                                DateTime date = new DateTime( oDate.Year, oDate.Month, oDate.Day );
                                colVal = date.ToString( Common.Dtfs );
                            }
                        }
                        else
                            colVal = ora.ToString();
                        // Every column is added, including nulls, so each row has exactly
                        // FieldCount entries and positional indexing by callers stays valid.
                        rowValues.Add( colVal );
                    }
                    rows.Add( rowValues );
                }
            }
            catch ( OracleException ex )
            {
                WriteLine( ex.ToString() );
                rows.Clear();
            }
            catch ( Exception ex )
            {
                WriteLine( ex.ToString() );
                rows.Clear();
            }
            finally
            {
                if ( null != reader )
                    reader.Dispose();
            }
            return rows;
        }
        /// <summary>
        /// The out values are preset to a wide default area and keep it when the query yields
        /// nothing, so callers may use them even after a false return.
        /// </summary>
        internal bool GetExtents( out double x1, out double y1, out double x2, out double y2 )
        {
            x1 = 0.0;
            y1 = 0.0;
            x2 = 30000000.0;
            y2 =  8000000.0;

            // Only positions of type 'VP' in table 5 are considered; MIN(Y) and MAX(Y) become the
            // drawing x bounds and the X values the y bounds.
            string sql = "SELECT MIN(Y), MIN(X), MAX(Y), MAX(X) FROM " +
                GetTable( 5 ) + " WHERE " + GetColumn( 5, 1 ) + "='VP'";
            List<List<string>> values = DoSelect( sql );
            // An aggregate over no rows still returns one row of nulls, so the first column being
            // null is what signals an empty table.
            if ( values == null || values.Count == 0 || values[ 0 ][ 0 ] == null )
                return false;
            // Parsed with the invariant culture, matching DoSelect, which replaces decimal commas
            // with points.
            x1 = Double.Parse( values[ 0 ][ 0 ], CultureInfo.InvariantCulture );
            y1 = Double.Parse( values[ 0 ][ 1 ], CultureInfo.InvariantCulture );
            x2 = Double.Parse( values[ 0 ][ 2 ], CultureInfo.InvariantCulture );
            y2 = Double.Parse( values[ 0 ][ 3 ], CultureInfo.InvariantCulture );
            return true;
        }
        /// <summary>
        /// Removes both the point rows of the structure and its 'SL' links to other equipment in
        /// one transaction.
        /// </summary>
        internal bool DeleteStructure( string eqId )
        {
            var sqls = new List<string>( 2 );
            var objKeys = new Dictionary<string, DbValue>();
            objKeys[ "CODE" ] = new DbValue( eqId );
            sqls.Add( CreateSqlDelete( "EQUIPMENTPT", objKeys ) );
            var linkKeys = new Dictionary<string, DbValue>();
            linkKeys[ "ECODE" ] = new DbValue( eqId );
            linkKeys[ "TYPE" ] = new DbValue( "SL" );
            sqls.Add( CreateSqlDelete( "EQUIPMENTECON", linkKeys ) );
            return DoDbTransaction( sqls );
        }
        /// <summary>
        /// Replaces the stored structure: the old link and point rows are deleted first, then every
        /// part is inserted again, all in one transaction so a failure keeps the old data.
        /// </summary>
        internal bool SaveStructure( string eqId, List<StructurePart> extensions )
        {
            var sqls = new List<string>();
            var linkKeys = new Dictionary<string, DbValue>();
            var partKeys = new Dictionary<string, DbValue>();
            linkKeys[ "ECODE" ] = new DbValue( eqId );
            linkKeys[ "TYPE" ] = new DbValue( "SL" );
            partKeys[ "CODE" ] = new DbValue( eqId );
            sqls.Add( CreateSqlDelete( "EQUIPMENTECON", linkKeys ) );
            sqls.Add( CreateSqlDelete( "EQUIPMENTPT", partKeys ) );
            // The two key dictionaries are reused for every insert; each assignment overwrites the
            // previous value, so each row carries only the current part's data plus the fixed
            // keys.
            foreach ( StructurePart extension in extensions )
            {
                // A link part becomes one EQUIPMENTECON row (ECODE, TYPE 'SL', CECODE); it has no
                // points.
                if ( extension.IsEquipmentLink )
                {
                    linkKeys[ "CECODE" ] = new DbValue( extension.LinkedEquipmentId );
                    sqls.Add( CreateSqlInsert( "EQUIPMENTECON", linkKeys ) );
                }
                else
                {
                    partKeys[ "TYPE" ] = new DbValue( extension.PartTypeCode );
                    // NAME is written only for symbol parts; other parts store a null name.
                    string partName = extension.IsSymbol ? extension.SymbolName : null;
                    partKeys[ "NAME" ] = new DbValue( partName );
                    // Point numbering restarts at 1 for each part, so NR orders points within one
                    // part TYPE; a part with no points adds no rows.
                    int nr = 0;
                    if ( extension.Points != null )
                    {
                        foreach ( Vector2d point in extension.Points )
                        {
                            partKeys[ "NR" ] = new DbValue( ++nr );
                            // The vector is stored swapped: point (x=10, y=20) is saved as DX=20,
                            // DY=10, which ReadStructure reverses by passing DY then DX to
                            // AddPoint.
                            partKeys[ "DX" ] = new DbValue( point.Y );
                            partKeys[ "DY" ] = new DbValue( point.X );
                            sqls.Add( CreateSqlInsert( "EQUIPMENTPT", partKeys ) );
                        }
                    }
                }
            }
            return DoDbTransaction( sqls );
        }

        /// <summary>
        /// Removes every cross section of the reference pipe together with the cable and material
        /// rows of every pipe linked to any of them.
        /// </summary>
        internal bool DeleteCrossSections( string refPipeId )
        {
            List<string> sqls = new List<string>();
            Dictionary<string, DbValue> csKeys = new Dictionary<string, DbValue>();
            csKeys[ "CCODE" ] = new DbValue( refPipeId );
            // This subquery lists the pipes linked to the reference pipe's cross sections; it is
            // embedded in the first two deletes.
            string sql = CreateSqlSelect( "CANALCSPCON", "PCODE", csKeys );
            // Delete PIPECABLE L1 rows of ref pipe and connected ones
            string pipeCablesQuery = "DELETE PIPECABLE WHERE CODE IN (" + sql + ")";
            // The two deletes that rely on the CANALCSPCON subquery come before CANALCSPCON itself
            // is deleted, otherwise they would find no pipes.
            sqls.Add( pipeCablesQuery );
            // Delete L2 rows of ref pipe and connected ones
            pipeCablesQuery = "DELETE " + GetTable( 2 ) + " WHERE " + GetColumn( 2, 1 ) + " IN (" + sql + ")";
            sqls.Add( pipeCablesQuery );

            sqls.Add( CreateSqlDelete( "CANALCSPT", csKeys ) );     // All cross sections, all pipes
            sqls.Add( CreateSqlDelete( "CANALCSPCON", csKeys ) );   // All pipes for all cross sections
            sqls.Add( CreateSqlDelete( "CANALCS", csKeys ) );       // All cross sections
            return DoDbTransaction( sqls );
        }
        /// <summary>
        /// Builds a condition selecting pipes that are linked to this cross section, are not linked
        /// to another cross section of the same reference pipe, and are not in cs.Pipes any more.
        /// </summary>
        private string GetPipesToRemoveQuery( CrossSection cs, string keyColumnName )
        {
            Dictionary<string, DbValue> csKeys = new Dictionary<string, DbValue>();
            csKeys[ "CCODE" ] = new DbValue( cs.RefPipeId );
            csKeys[ "CSNR" ] = new DbValue( cs.Nr );
            // First part: keyColumnName IN (pipes of this CCODE and CSNR).
            string pipesToRemoveQuery = keyColumnName + " IN (" +
                CreateSqlSelect( "CANALCSPCON", "PCODE", csKeys ) + ")";
            csKeys.Remove( "CSNR" );
            // With CSNR removed, the subquery covers all cross sections of the reference pipe, and
            // the appended CSNR != 'n' limits it to the other ones. Example: a pipe in sections 1
            // and 2 that leaves section 1 is kept because it is still in section 2.
            pipesToRemoveQuery += " AND " + keyColumnName + " NOT IN (" +
                CreateSqlSelect( "CANALCSPCON", "PCODE", csKeys ) + " AND CSNR != '" +
                EscapeSql( Convert.ToString( cs.Nr, CultureInfo.InvariantCulture ) ) + "')";
            // With an empty pipe list this clause is skipped, since ListToSql would otherwise
            // produce an empty IN list.
            if ( cs.Pipes.Count != 0 )
            {
                pipesToRemoveQuery += " AND " + keyColumnName + " NOT IN " + 
                    ListToSql( ( from x in cs.Pipes select x.Id ).ToList() );
            }
            return pipesToRemoveQuery;
        }
        // Updates cross section and its pipe positions, adding material rows for new pipes.
        internal bool UpdateCrossSection( CrossSection cs, List<string> newPipes )
        {
            // Both identifiers are needed because every delete and insert below is keyed on CCODE
            // and CSNR.
            if ( cs.RefPipeId == null || cs.Nr == null )
                return false;
            DbValue refPipeId = new DbValue( cs.RefPipeId );
            DbValue csNr = new DbValue( cs.Nr );
            List<string> sqls = new List<string>();
            Dictionary<string, DbValue> csKeys = new Dictionary<string, DbValue>();
            csKeys[ "CCODE" ] = refPipeId;
            csKeys[ "CSNR" ] = csNr;
            // TYPE 'OL' restricts the delete to outline points; other point types of the same
            // cross section are kept.
            csKeys[ "TYPE" ] = new DbValue( "OL" );
            sqls.Add( CreateSqlDelete( "CANALCSPT", csKeys ) ); // Outline pts of cross section
            Dictionary<string, DbValue> csKeys2 = new Dictionary<string, DbValue>();
            csKeys2[ "CCODE" ] = refPipeId;
            csKeys2[ "CSNR" ] = csNr;
            // Delete PIPECABLE L1 rows of cable pts of cross section
            string pipesToRemoveQuery = "DELETE PIPECABLE WHERE " + GetPipesToRemoveQuery( cs, "CODE" );
            // The removal subqueries read CANALCSPCON, so these two deletes must precede the
            // CANALCSPCON delete added next.
            sqls.Add( pipesToRemoveQuery );
            // Delete L2 rows of cable pts of cross section
            pipesToRemoveQuery = "DELETE " + GetTable( 2 ) + " WHERE " + GetPipesToRemoveQuery( cs, GetColumn( 2, 1 ) );
            sqls.Add( pipesToRemoveQuery );
            // All pipe links of this cross section are dropped and then reinserted below from
            // cs.Pipes and cs.PipePositions.
            sqls.Add( CreateSqlDelete( "CANALCSPCON", csKeys2 ) ); // Cable pts of cross section
            Dictionary<string, DbValue> csKeys3 = new Dictionary<string, DbValue>();
            csKeys3[ "CCODE" ] = refPipeId;
            csKeys3[ "CSNR" ] = csNr;
            // The cross-section row is deleted and reinserted instead of updated; csKeys3 is then
            // extended with the coordinates for the insert.
            sqls.Add( CreateSqlDelete( "CANALCS", csKeys3 ) ); // Cross section
            // Swapped like the other coordinates: the drawing Y goes into column X and the drawing
            // X into column Y.
            csKeys3[ "X" ] = new DbValue( cs.PipePt.Y );
            csKeys3[ "Y" ] = new DbValue( cs.PipePt.X );
            csKeys3[ "DX" ] = new DbValue( cs.RefOffset.Y );
            csKeys3[ "DY" ] = new DbValue( cs.RefOffset.X );
            sqls.Add( CreateSqlInsert( "CANALCS", csKeys3 ) );
            // Outline points are renumbered from 1, and the inserts reuse csKeys, so each row
            // carries CCODE, CSNR, TYPE 'OL', NR, DX and DY.
            int nr = 0;
            foreach ( Vector2d ofs in cs.Outline )
            {
                csKeys[ "NR" ] = new DbValue( ++nr );
                csKeys[ "DX" ] = new DbValue( ofs.Y );
                csKeys[ "DY" ] = new DbValue( ofs.X );
                sqls.Add( CreateSqlInsert( "CANALCSPT", csKeys ) );
            }
            if ( cs.Pipes != null )
            {
                // Material rows for table 2 are keyed by column number: 3 holds "I", 39 to 41
                // today's year, month and day, and 42 the active drawing name. Per-pipe values
                // fill columns 1, 2 and 5 below.
                Dictionary<int, DbValue> mvalues = new Dictionary<int, DbValue>();
                mvalues[ 3 ] = new DbValue( "I" );
                mvalues[ 39 ] = new DbValue( DateTime.Today.Year );
                mvalues[ 40 ] = new DbValue( DateTime.Today.Month );
                mvalues[ 41 ] = new DbValue( DateTime.Today.Day );
                mvalues[ 42 ] = new DbValue( GetDwgName() );
                foreach ( Pipe pipe in cs.Pipes )
                {
                    Vector2d pos;
                    // Pipes without a stored position get neither a link row nor a material row.
                    if ( cs.PipePositions.TryGetValue( pipe.Id, out pos ) )
                    {
                        DbValue dbPipeId = new DbValue( pipe.Id );
                        csKeys2[ "PCODE" ] = dbPipeId;
                        csKeys2[ "DX" ] = new DbValue( pos.Y );
                        csKeys2[ "DY" ] = new DbValue( pos.X );
                        sqls.Add( CreateSqlInsert( "CANALCSPCON", csKeys2 ) );
                        // Add also the material row for new pipes
                        if ( newPipes.Contains( pipe.Id ) )
                        {
                            // Only pipes listed in newPipes get a table 2 row, so newPipes must
                            // not be null when the section has positioned pipes.
                            mvalues[ 1 ] = dbPipeId;
                            mvalues[ 2 ] = new DbValue( pipe.Network );
                            mvalues[ 5 ] = new DbValue( pipe.Diameter );
                            sqls.Add( CreateSqlInsert( 2, mvalues ) );
                        }
                    }
                }
            }
            return DoDbTransaction( sqls );
        }
        /// <summary>
        /// Returns the active drawing's file name without folder or extension, or null when no
        /// document is active.
        /// </summary>
        string GetDwgName()
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if ( null == doc )
                return null;
            return Path.GetFileNameWithoutExtension( doc.Name );
        }
        /// <summary>
        /// Returns the 'SL' links first, as one part each, followed by point parts grouped by TYPE.
        /// </summary>
        internal List<StructurePart> ReadStructure( string eqId )
        {
            List<StructurePart> parts = new List<StructurePart>();
            // Apostrophes in the id are doubled by EscapeSql so the literal stays intact.
            string sql = "SELECT CECODE FROM EQUIPMENTECON WHERE TYPE = 'SL' AND ECODE = '" + EscapeSql( eqId ) + "'";
            var values = DoSelect( sql );
            foreach ( var row in values )
                parts.Add( new StructurePart( row[ 0 ] ) );
            // ORDER BY TYPE,NR makes rows of one part adjacent and in point order, which the
            // grouping loop below depends on.
            sql = "SELECT TYPE,NR,DY,DX,NAME FROM EQUIPMENTPT WHERE CODE = '" + EscapeSql( eqId ) + "' ORDER BY TYPE,NR";
            values = DoSelect( sql );
            StructurePart part = null;
            string prevPartType = null;
            foreach ( var row in values )
            {
                string partType = row[ 0 ];
                // A change of TYPE starts a new part; NAME is taken from the first row of that
                // part.
                if ( partType != prevPartType )
                {
                    part = new StructurePart( partType, row[ 4 ] );
                    parts.Add( part );
                }
                // Arguments are passed as DY then DX, undoing the swap made when the points were
                // saved.
                part.AddPoint( row[ 2 ], row[ 3 ] ); // DY,DX
                prevPartType = partType;
            }
            return parts;
        }
        /// <summary>
        /// Builds the same structure lists as ReadStructure, but for every equipment at once, keyed
        /// by equipment code; point parts come before link parts here.
        /// </summary>
        internal Dictionary<string, List<StructurePart>> ReadStructures()
        {
            Dictionary<string, List<StructurePart>> structures = new Dictionary<string, List<StructurePart>>();
            string sql = "SELECT CODE,TYPE,NR,DY,DX,NAME FROM EQUIPMENTPT ORDER BY CODE,TYPE,NR";
            var values = DoSelect( sql );
            string prevCode = null;
            string prevPartType = null;
            StructurePart part = null;
            foreach ( var row in values )
            {
                string code = row[ 0 ];
                string partType = row[ 1 ];
                // A new code starts a new list and resets the previous type, so a part TYPE
                // repeated under another code still opens a new part.
                if ( code != prevCode )
                {
                    structures[ code ] = new List<StructurePart>();
                    prevPartType = null;
                }
                // Grouping depends on ORDER BY CODE,TYPE,NR keeping all rows of a part together.
                if ( partType != prevPartType )
                {
                    part = new StructurePart( partType, row[ 5 ] );
                    structures[ code ].Add( part );
                }
                part.AddPoint( row[ 3 ], row[ 4 ] ); // DY,DX
                prevCode = code;
                prevPartType = partType;
            }

            List<StructurePart> parents;
            // Links are appended to the lists already built from EQUIPMENTPT, or to a new list
            // when the equipment has no points.
            sql = "SELECT ECODE,CECODE FROM EQUIPMENTECON WHERE TYPE = 'SL' ORDER BY ECODE,CECODE";
            values = DoSelect( sql );
            prevCode = null;
            parents = new List<StructurePart>();
            foreach ( var row in values ) // EQUIPMENTECON
            {
                string eqId = row[ 0 ];
                string structureEqIds = row[ 1 ];
                // prevCode stays null in this loop, so each row with a non-null ECODE goes through
                // the lookup, and a fresh list is created only for codes not seen yet.
                if ( eqId != prevCode && ! structures.TryGetValue( eqId, out parents ) )
                {
                    parents = new List<StructurePart>();
                    structures[ eqId ] = parents;
                }
                parents.Add( new StructurePart( structureEqIds ) );
            }
            return structures;
        }

        /// <summary>
        /// Returns the lower-cased description, or null when the table is not loaded, the code is
        /// null or it is unknown.
        /// </summary>
        internal string GetEquipmentTypeName( string equipmentTypeCode )
        {
            if ( null == m_equipmentTypes || null == equipmentTypeCode )
                return null;
            string name;
            if ( ! m_equipmentTypes.TryGetValue( equipmentTypeCode, out name ) )
                return null;
            return name.ToLower();
        }
        /// <summary>
        /// Unlike GetEquipmentTypeName, misses return an empty string, so callers can use the
        /// result directly as text.
        /// </summary>
        internal string GetMaterialName( string materialCode )
        {
            if ( null == m_materials || null == materialCode )
                return "";
            string name;
            if ( !m_materials.TryGetValue( materialCode, out name ) )
                return "";
            return name.ToLower();
        }
        /// <summary>
        /// Read from table 25 on every call, mapping the value in column 2 to the value in column
        /// 4, and never cached.
        /// </summary>
        internal Dictionary<string, string> GetDocTypeUrlFormats()
        {
            return ReadDictionary( 25, 2, 4 );
        }
        /// <summary>
        /// Each table is fetched only while its field is null, so a table that returned no rows is
        /// queried again on the next call.
        /// </summary>
        void ReadCodeTables()
        {
            if ( null == m_equipmentTypes ) // Read these only once
                m_equipmentTypes = ReadDictionary( 9, 2, 3 );

            if ( null == m_materials )
                m_materials = ReadDictionary( 8, 2, 3 );
        }
        /// <summary>
        /// Maps the code column to the description column; a duplicate code keeps its last row, and
        /// an empty result or failed query gives null instead of an empty dictionary.
        /// </summary>
        Dictionary<string, string> ReadDictionary( int tableNr, int codeColumnNr, int descrColumnNr )
        {
            string sql = "SELECT " + GetColumn( tableNr, codeColumnNr ) + "," +
                GetColumn( tableNr, descrColumnNr ) + " FROM " + GetTable( tableNr );
            List<List<string>> columnVals = DoSelect( sql ); // List<RowValues>
            if ( null == columnVals || columnVals.Count == 0 )
                return null;
            Dictionary<string, string> values = new Dictionary<string, string>( columnVals.Count );
            foreach ( List<string> column in columnVals )
                values[ column[ 0 ] ] = column[ 1 ];
            return values;
        }
        /// <summary>
        /// Reads one equipment through the id-list path (not via pipes) with no pipe type filter;
        /// null when the id is null or no matching row exists.
        /// </summary>
        internal Equipment ReadEquipment( string eqId )
        {
            if ( null == eqId )
                return null;
            Dictionary<string, Equipment> equipments = new Dictionary<string, Equipment>( 1 );
            ReadEquipments( new List<string>( 1 ) { eqId }, false, null, ref equipments );
            Equipment equipment;
            if ( equipments == null || ! equipments.TryGetValue( eqId, out equipment ) )
                return null;
            return equipment;
        }
        /// <summary>
        /// The ref dictionary is always replaced: equipment on the given pipes is read first unless
        /// options.OnlyEquipments, then individually listed ids are merged in, later rows
        /// overwriting earlier ones. It stays null when neither read runs.
        /// </summary>
        internal void ReadEquipments( List<string> pipeIds, List<string> individualEqIds,
            ref Dictionary<string, Equipment> equipments, DrawOptions options )
        {
            equipments = null;
            if ( ! options.OnlyEquipments )
                ReadEquipments( pipeIds, true, options.PipeTypesToDraw, ref equipments );
            if ( individualEqIds != null && individualEqIds.Count > 0 )
                ReadEquipments( individualEqIds, false, options.PipeTypesToDraw, ref equipments );
        }
        /// <summary>
        /// Joins 'VP' positions in table 5 (A) with equipment table 11 (B). Each row starts with
        /// id, Y, X and angle (0 when null), followed by the 14 ecols columns and the mark column,
        /// which is the layout passed to the Equipment constructor.
        /// </summary>
        private void ReadEquipments( List<string> ids, bool isPipeIds, List<string> pipeTypesToDraw,
            ref Dictionary<string, Equipment> equipments )
        {
            int[] ecols = new int[] { 2, 3, 5, 6, 10, 14, 15, 26, 7, 8, 17, 34, 35, 44 };
            string nmarkCol = null;
            // A configured "nmarkfld" expression replaces column 1 of table 11 as the last
            // selected column.
            string nmarkconf = m_cfg.GetCfgValue( "nmarkfld", null );
            if ( nmarkconf == null )
                nmarkCol = "B." + GetColumn( 11, 1 );
            else
                nmarkCol = nmarkconf;
            // Loads the code tables once before the first equipment query.
            ReadCodeTables();
            
            List<List<string>> idParts = null;
            int nbrIdParts = 1;
            if ( ids != null && ids.Count > 0 )
            {
                // Chunking keeps each IN list to about 1800 characters; see SplitList.
                idParts = SplitList( ids, 1800 );
                nbrIdParts = idParts.Count;
            }

            string sqlStart = "SELECT ";
            sqlStart += "A." + GetColumn( 5, 2 ) + ",A.Y,A.X,NVL(A.A,0)"; // A.ID,A.Y,A.X,A.A
            if ( ecols != null )
                sqlStart += "," + GetColumnsString( 11, ecols, "B." );
            if ( nmarkCol != null ) // No parts like ("||' - '||") allowed.
                sqlStart += "," + nmarkCol;
            
            sqlStart += " FROM " + GetTable( 5 ) + " A";
            if ( ecols != null )
                sqlStart += ", " + GetTable( 11 ) + " B";
            // Only positions of type 'VP' are treated as equipment locations.
            sqlStart += " WHERE A." + GetColumn( 5, 1 ) + " = 'VP'";
            string sql2 = null;
            // The pipe type filter is a subquery on table 2, selecting the column 1 values of
            // pipes with an accepted type.
            if ( pipeTypesToDraw != null && pipeTypesToDraw.Count != 0 )
            {
                sql2 = "(SELECT " + GetColumn( 2, 1 ) + " FROM " + GetTable( 2 ) +
                    " WHERE " + GetPipeTypeCondition( pipeTypesToDraw, "" ) + ")";
            }

            for ( int idPartIdx = 0; idPartIdx < nbrIdParts; idPartIdx++ )
            {
                string sql = sqlStart;
                // With neither ids nor a type filter, one unfiltered query returns every equipment
                // with a 'VP' position.
                if ( idParts != null || sql2 != null )
                {
                    sql += " AND A." + GetColumn( 5, 2 ) + " IN ";
                    // For pipe ids the equipment ids come indirectly from table 6: its column 3
                    // for rows whose column 1 is one of the pipes, further limited to pipes of the
                    // allowed types.
                    if ( isPipeIds )
                    {
                        sql += "(SELECT " + GetColumn( 6, 3 ) + " FROM " + GetTable( 6 ) +
                            " WHERE " + GetColumn( 6, 1 ) + " IN ";
                        if ( idParts != null )
                            sql += ListToSql( idParts[ idPartIdx ] );
                        if ( sql2 != null )
                        {
                            if ( idParts != null )
                                sql += " AND " + GetColumn( 6, 1 ) + " IN ";
                            sql += sql2;
                        }
                        sql += ")";
                    }
                    else if ( idParts != null )
                        sql += ListToSql( idParts[ idPartIdx ] );
                }
                // NOTE: We could instead restrict network using the values of the PIPE table.
                // However the user could have used the PIPECABLE directly.
                // This would rule out these equipments.
                if ( ecols != null )
                    sql += " AND A." + GetColumn( 5, 2 ) + " = B." + GetColumn( 11, 1 );
                List<List<string>> eqValues = DoSelect( sql ); // List<List<string>>
                // Created lazily on the first chunk so that results from later chunks and later
                // calls are merged into the same dictionary.
                if ( equipments == null )
                    equipments = new Dictionary<string, Equipment>( eqValues.Count );
                // The first column is the equipment id; a duplicate id keeps the last row read.
                foreach ( var eqVal in eqValues )
                    equipments[ eqVal[ 0 ] ] = new Equipment( eqVal );
            }
        }
        /// <summary>
        /// An empty string in the list stands for pipes with no type. [""] gives " T IS NULL ";
        /// ["","K"] gives " (T IN ('K') OR T IS NULL) ", since ListToSql skips empty values.
        /// </summary>
        string GetPipeTypeCondition( List<string> pipeTypesToDraw, string tablePrefix )
        {
            bool haveNoType = pipeTypesToDraw.Contains( "" );
            bool onlyNoType = haveNoType && pipeTypesToDraw.Count == 1;
            string typeColumn = tablePrefix + GetColumn( 2, 3 );
            if ( onlyNoType )
                return " " + typeColumn + " IS NULL ";
            string pipeTypeCondition = " (" + typeColumn + " IN " + ListToSql( pipeTypesToDraw );
            if ( haveNoType )
                pipeTypeCondition += " OR " + typeColumn + " IS NULL";
            return pipeTypeCondition + ") ";
        }
        /// <summary>
        /// Returns the distinct CODE values of PIPECABLE, or an empty list when there are none or
        /// the query fails.
        /// </summary>
        internal List<string> GetPipesHavingCables()
        {
            // Only PIPECABLE is needed for determining the
            // existence of underwater crossings.
            string sql = "SELECT DISTINCT CODE FROM PIPECABLE";
            List<List<string>> values = DoSelect( sql );
            if ( values.Count == 0 )
                return new List<string>();
            return new List<string>( from x in values select x.First() );
        }

        /// <summary>
        /// Reads MKMPOSITION points grouped per CODE into a dictionary of NR to Position; chunks
        /// are processed like the other readers and merged into one result.
        /// </summary>
        internal void ReadMKMPositions( List<string> ids, string positionType,
            out Dictionary<string, Dictionary<int, Position>> positions )
        {
            positions = null;
            List<List<string>> idParts = null;
            int nbrIdParts = 1;
            if ( ids != null && ids.Count > 0 )
            {
                idParts = SplitList( ids, 1800 );
                nbrIdParts = idParts.Count;
            }
            //                               0       1      2   3   4
            string sqlStart = "SELECT CODE,NR,Y,X,0 FROM MKMPOSITION";
            for ( int idPartIdx = 0; idPartIdx < nbrIdParts; idPartIdx++ )
            {
                string sql = sqlStart;
                // Without ids no WHERE or ORDER BY is added, so every row is read in the order the
                // database returns it.
                if ( idParts != null )
                    sql += " WHERE CODE IN " + ListToSql( idParts[ idPartIdx ] ) + " ORDER BY CODE,NR";
                List<List<string>> posValues = DoSelect( sql ); // List<List<string>>
                if ( positions == null )
                    positions = new Dictionary<string, Dictionary<int, Position>>( posValues.Count / 2 );

                // Here we reorganize the list into a dictionary of values.
                string prevId = null;
                Dictionary<int, Position> posDictionary = null;
                foreach ( var posValue in posValues )
                {
                    // Grouping assumes rows of one CODE are consecutive; each completed group is
                    // stored when the CODE changes.
                    if ( posValue[ 0 ] != prevId )
                    {
                        if ( posDictionary != null )
                            positions[ prevId ] = posDictionary;
                        prevId = posValue[ 0 ];
                        posDictionary = new Dictionary<int, Position>();
                    }
                    // NR must parse as an integer; a repeated NR within one CODE keeps the last
                    // position.
                    posDictionary[ Int32.Parse( posValue[ 1 ] ) ] = new Position( posValue[ 2 ], posValue[ 3 ] );
                }
                // The final group is never followed by a change of CODE, so it is stored after the
                // loop.
                if ( posDictionary != null )
                    positions[ prevId ] = posDictionary;
            }
        }
        /// <summary>
        /// Reads one Position per id from table 5 for the given position type, with a null angle
        /// read as 0.
        /// </summary>
        internal void ReadPositions( List<string> ids, string positionType,
            out Dictionary<string, Position> positions )
        {
            positions = null;
            List<List<string>> idParts = null;
            int nbrIdParts = 1;
            if ( ids != null && ids.Count > 0 )
            {
                idParts = SplitList( ids, 1800 );
                nbrIdParts = idParts.Count;
            }
            //                                           0        1   2   3
            string sqlStart = "SELECT " + GetColumn( 5, 2 ) + ",Y,X,NVL(A,0)" +
                " FROM " + GetTable( 5 ) + " WHERE " + GetColumn( 5, 1 ) + " = '" + EscapeSql( positionType ) + "'";
            // One query per chunk; later rows for the same id overwrite earlier ones in the shared
            // result.
            for ( int idPartIdx = 0; idPartIdx < nbrIdParts; idPartIdx++ )
            {
                string sql = sqlStart;
                if ( idParts != null )
                    sql += " AND " + GetColumn( 5, 2 ) + " IN " + ListToSql( idParts[ idPartIdx ] );
                List<List<string>> posValues = DoSelect( sql ); // List<List<string>>
                if ( positions == null )
                    positions = new Dictionary<string, Position>( posValues.Count );
                foreach ( var posValue in posValues )
                    positions[ posValue[ 0 ] ] = new Position( posValue );
            }
        }
        /// <summary>
        /// Fills two sorted maps from the same rows: pipeConnections keyed by pipe id and node
        /// number, eqConnections keyed by column 3 of table 6 and pipe id. Both hold the same
        /// PipeNode objects.
        /// </summary>
        internal void ReadConnections( List<string> pipeIds,
            SortedDictionary<string, PipeNode> pipeConnections,
            SortedDictionary<string, PipeNode> eqConnections )
        {
            List<List<string>> idParts = null;
            int nbrIdParts = 1;
            if ( pipeIds != null && pipeIds.Count > 0 )
            {
                idParts = SplitList( pipeIds, 1800 );
                nbrIdParts = idParts.Count;
            }

            // With "vstat" on, column 12 (the removal status) replaces column 10 in the ninth
            // slot, so the row layout seen by PipeNode stays the same length.
            int[] cols6 = { 1, 2, 3, 5, 6, 7, 8, 9, 10 };
            if ( m_cfg.IsOnInCfg( "vstat" ) )
                cols6.SetValue( 12, 8 ); // STATUS (if pipe was other than 'V' = removed)
            // Query is not allowed to return null values by parts.
            // Left joins L5 (EX_50_MKM_POSITION) and L3 (MM_13_EQUIPMENT),
            // Non-null L5 Y value also tells that pipe is not removed
            // (that will also be tested in the dialog code).
            string sqlStart = "SELECT " + GetColumnsString( 6, cols6, "A." ) +
                ",B.Y,B.X,C." + GetColumn( 3, 15 ) + // B.Y,B.X,('JNNIMI (C03)')
                " FROM " + GetTable( 6 ) + // EX_06_PIPECABLE
                " A LEFT OUTER JOIN " + GetTable( 5 ) + // EX_50_MKM_POSITION
                " B ON A." + GetColumn( 6, 3 ) + "=B." + GetColumn( 5, 2 ) + // CCODE=ID
                " RIGHT OUTER JOIN " + GetTable( 3 ) + // EX_03_EQUIPMENT
                " C ON A." + GetColumn( 6, 3 ) + "=C." + GetColumn( 3, 1 ) +
                " AND B." + GetColumn( 5, 1 ) + "='VP' WHERE A." + GetColumn( 6, 1 ) + " IS NOT NULL";

            // Each chunk adds the pipe id filter to the fixed join and sorts by pipe id and node
            // number.
            for ( int idPartIdx = 0; idPartIdx < nbrIdParts; idPartIdx++ )
            {
                string sql0 = sqlStart;
                if ( idParts != null )
                    sql0 += " AND A." + GetColumn( 6, 1 ) + " IN " + ListToSql( idParts[ idPartIdx ] );
                sql0 += " ORDER BY A." + GetColumn( 6, 1 ) + ",A." + GetColumn( 6, 5 ) + "";
                List<List<string>> values = DoSelect( sql0 ); // List<List<string>>
                foreach ( var valueRow in values )
                {
                    // Rows lacking a pipe id or a node number are skipped, since both are needed
                    // for the keys.
                    if ( valueRow[ 0 ] == null || valueRow[ 3 ] == null ) // No meter chamber
                        continue;
                    // Padding makes string order match numeric order up to four digits: node 2 of
                    // pipe P7 becomes "P7_0002", sorting before "P7_0010".
                    string peKey = valueRow[ 0 ] + "_" + valueRow[ 3 ].PadLeft( 4, '0' ); // INSTCODE_NR
                    PipeNode pnode = new PipeNode( valueRow );
                    pipeConnections[ peKey ] = pnode;
                    // Collect also pipe ids that are connected to each equipment.
                    // Later these can be ignored if the user prefers only meter chambers.
                    peKey = valueRow[ 2 ] + "_" + valueRow[ 0 ]; // I_INSTCODE / E_INSTCODE
                    // A repeated key overwrites, so each equipment and pipe pair keeps the last
                    // node read.
                    eqConnections[ peKey ] = pnode;
                }
            }
        }
        /// <summary>
        /// Fills pipes by id from table 10 joined with 'JM' positions in table 5. pipeTypesToDraw
        /// must not be null, and an empty list means no type filter.
        /// </summary>
        internal void ReadPipes( List<string> pipeIds, Dictionary<string, Pipe> pipes,
            List<string> pipeTypesToDraw )
        {
            List<List<string>> idParts = null;
            int nbrIdParts = 1;
            if ( pipeIds != null )
            {
                idParts = SplitList( pipeIds, 1800 );
                nbrIdParts = idParts.Count;
            }

            // The language decides which optional name column is filled; the others become NULL,
            // so the Pipe constructor always sees the same column positions.
            string lang = m_cfg.Language;
            int[] cols10 = { 1, 2, 3, 5, 6, 7, 10, 11, 14, 37, 38, 39, 41 };
            string sqlStart = "SELECT " + GetColumnsString( 10, cols10, "A." );
            string pnameCol = GetColumn( 10, 48 );
            // Column 48 is read only for "lat" or "rus", and column 49 below only for "fin" or
            // "est"; a column missing from the configuration becomes NULL.
            if ( lang == "lat" || lang == "rus" )
            {
                if ( pnameCol != null )
                    sqlStart += ",A." + pnameCol;
                else
                    sqlStart += ",NULL";
            }
            else
                sqlStart += ",NULL";
            string nnameCol = GetColumn( 10, 49 );
            if ( lang == "fin" || lang == "est" )
            {
                if ( nnameCol != null )
                    sqlStart += ",A." + nnameCol;
                else
                    sqlStart += ",NULL";
            }
            else
                sqlStart += ",NULL";
            // The optional "dbpmcol" configuration value is inserted as raw SQL, or NULL when it
            // is absent.
            string postCol = m_cfg.GetCfgValue( "dbpmcol", null );
            sqlStart +=
                "," + ( postCol == null ? "NULL" : postCol ) +
                ",B.Y,B.X,B.A" +
                " FROM " + GetTable( 10 ) + " A LEFT OUTER JOIN " + GetTable( 5 ) +
                " B ON A." + GetColumn( 10, 1 ) + "=B." + GetColumn( 5, 2 ) + " AND B." + GetColumn( 5, 1 ) + "='JM'";

            for ( int idPartIdx = 0; idPartIdx < nbrIdParts; idPartIdx++ )
            {
                string sql = sqlStart;
                if ( idParts != null )
                    sql += " WHERE A." + GetColumn( 10, 1 ) + " IN " + ListToSql( idParts[ idPartIdx ] );
                // The type condition starts the WHERE clause when there is no id filter, otherwise
                // it is joined with AND.
                if ( pipeTypesToDraw.Count > 0 )
                {
                    sql += ( idParts == null ? " WHERE" : " AND" ) +
                        GetPipeTypeCondition( pipeTypesToDraw, "A." );
                }

                List<List<string>> values = DoSelect( sql ); // List<List<string>>
                // Keyed by the first column, the pipe id; existing entries with the same id are
                // replaced.
                foreach ( var valueRow in values )
                    pipes[ valueRow[ 0 ] ] = new Pipe( valueRow );
            }
        }
        /// <summary>
        /// Succeeds only when the pipe exists and has at least two connection nodes. Nodes are
        /// listed in the sorted key order, so they follow node number.
        /// </summary>
        internal bool ReadPipe( string pipeId, out Pipe pipe )
        {
            pipe = null;
            Dictionary<string, Pipe> pipes = new Dictionary<string, Pipe>( 1 ) { };
            List<string> pipeIds = new List<string>( 1 ) { pipeId };
            List<string> pipeTypesToDraw = new List<string>() { };
            ReadPipes( pipeIds, pipes, pipeTypesToDraw );
            if ( pipes.Count == 0 )
            {
                WriteLine( "Pipe " + pipeId + " not found in database." );
                return false;
            }

            SortedDictionary<string, PipeNode> standAloneConnections = new SortedDictionary<string, PipeNode>();
            SortedDictionary<string, PipeNode> directEqConnections = new SortedDictionary<string, PipeNode>();
            // The equipment map is filled as well but only the pipe node map is used here.
            ReadConnections( pipeIds, standAloneConnections, directEqConnections );
            if ( standAloneConnections.Count < 2 )
            {
                WriteLine( "Pipe " + pipeId + " connection data not ok in database." );
                return false;
            }

            pipe = pipes.Values.First();
            pipe.Nodes = standAloneConnections.Values.ToList();
            return true;
        }
        /// <summary>
        /// Reads one reference pipe's cross sections keyed by section number; the result is empty,
        /// not null, when none exist.
        /// </summary>
        internal void ReadCrossSections( string refPipeId,
            out Dictionary<int, CrossSection> pipeCrossSections )
        {
            pipeCrossSections = new Dictionary<int, CrossSection>();
            var refPipeCrossSections = new Dictionary<string, Dictionary<int, CrossSection>>();
            ReadCrossSections( refPipeId, refPipeCrossSections );
            if ( refPipeCrossSections != null && refPipeCrossSections.Count > 0 )
                pipeCrossSections = refPipeCrossSections.Values.First();
        }
        /// <summary>
        /// Fills allCrossSections for every reference pipe by passing null as the pipe id.
        /// </summary>
        internal void ReadCrossSections( Dictionary<string, Dictionary<int, CrossSection>> allCrossSections )
        {
            ReadCrossSections( null, allCrossSections );
        }
        // crossSections :      Dictionary of <refPipeKey, Dictionary<csNr, CrossSection>>.
        void ReadCrossSections( string refPipeId,
            Dictionary<string, Dictionary<int, CrossSection>> crossSections )
        {
            // Works in two passes: the first creates cross sections and their outline points, the
            // second attaches pipes and pipe positions to sections already created.
            bool readAll = refPipeId == null; // null means reading all ref pipes.
            // WARNING: Change LEFT JOIN CANALCSPT with CROSS JOIN + WHERE or changes pipe cross section to star shape!
            // TYPE OL filter DOES NOT FORCE LEFT JOIN IMPLICIT JOIN OR NEED FOR VISUAL VIEW!
            //              0          1    2  3    4    5    6 7
            string sql1 = "SELECT A.CCODE,A.CSNR,A.Y,A.X,A.DY,A.DX,B.DY,B.DX" +
                " FROM CANALCS A, CANALCSPT B WHERE A.CCODE = B.CCODE(+) AND A.CSNR = B.CSNR(+)" +
                " AND (B.TYPE = 'OL' OR B.TYPE IS NULL)";
            // The reference pipe id is escaped and embedded as a literal, restricting both queries
            // to one pipe.
            if ( !readAll )
                sql1 += " AND A.CCODE = '" + EscapeSql( refPipeId ) + "'";
            sql1 += " ORDER BY A.CCODE,A.CSNR,B.NR";
            List<List<string>> outlinePts = DoSelect( sql1 ); // List<List<string>>

            string prevRefPipeKey = null;
            // A sentinel lower than any expected section number, so the first row always starts a
            // new cross section.
            int prevCsNr = -99999;
            foreach ( var pt in outlinePts ) // Read all outline points for each cross section
            {
                string refPipeKey = pt[ 0 ];
                int csNr = Int32.Parse( pt[ 1 ] );
                bool newRefPipe = refPipeKey != prevRefPipeKey;
                // A new reference pipe always starts a new section, even when its first number
                // equals the previous pipe's last number.
                bool newCSection = newRefPipe || ( csNr != prevCsNr );

                if ( newRefPipe )
                    crossSections[ refPipeKey ] = new Dictionary<int, CrossSection>();

                if ( newCSection ) // Also reset out point container before reading it
                {
                    // The section is built from the first row, which carries its coordinates and
                    // offset; later rows of the same section only add points.
                    crossSections[ refPipeKey ][ csNr ] = new CrossSection( pt );
                }
                // Every row, including the first, adds an outline point; for a section with no
                // points the B columns are null.
                crossSections[ refPipeKey ][ csNr ].AddOutlinePt( pt );

                prevRefPipeKey = refPipeKey;
                prevCsNr = csNr;
            }

            // The row layout is the five CANALCSPCON columns followed by four table 2 columns,
            // which is the order AddPipePosition and AddPipe receive.
            List<string> cableCols = new List<string> { "CCODE", "CSNR", "PCODE", "DY", "DX" };
            var inCols = GetColumns( 2, new int[] { 2, 3, 5, 45 } );
            Dictionary<string, string> joinColumns = new Dictionary<string, string>() { { "PCODE", GetColumn( 2, 1 ) } };
            // Joins CANALCSPCON.PCODE to table 2 column 1, so only pipes registered in table 2 are
            // returned.
            string sql2 = CreateSqlJoin( "CANALCSPCON", "A", cableCols, GetTable( 2 ), "B", inCols, joinColumns, null );
            // CreateSqlJoin already removed its trailing AND, so this condition can be appended
            // with its own AND.
            if ( !readAll )
                sql2 += " AND A.CCODE = '" + EscapeSql( refPipeId ) + "'";
            sql2 += " ORDER BY A.CCODE,A.CSNR";
            List<List<string>> pipes = DoSelect( sql2 ); // List<List<string>>
            foreach ( var pipe in pipes )
            {
                string refPipeKey = pipe[ 0 ];
                int csNr = Int32.Parse( pipe[ 1 ] );
                string pipeId = pipe[ 2 ];
                // With these queries only registered cable pipes will be found.
                // Cross section conditions should not cause missing pipes.
                Dictionary<int, CrossSection> pipeCrossSections;
                // A pipe is reported and skipped when its reference pipe or section number was not
                // created by the first pass.
                if ( ! crossSections.TryGetValue( refPipeKey, out pipeCrossSections ) )
                    WriteLine( "Pipe '" + pipeId + "' all cross section data missing." );
                else
                {
                    CrossSection crossSection;
                    if ( ! pipeCrossSections.TryGetValue( csNr, out crossSection ) )
                        WriteLine( "Pipe '" + pipeId + "' cross section nr " + csNr + " data missing." );
                    else
                    {
                        crossSection.AddPipePosition( pipe );
                        crossSection.AddPipe( pipe );
                    }
                }
            }
        }
        /// <summary>
        /// Reads rows of table 12 for every document (column 1) linked to any of the ids through
        /// keyCol, one Event per document value; a null id list reads the whole table.
        /// </summary>
        internal void ReadEvents( List<string> ids, string keyCol,
            Dictionary<string, Event> events )
        {
            List<List<string>> idParts = null;
            int nbrIdParts = 1;
            if ( ids != null )
            {
                idParts = SplitList( ids, 1800 );
                nbrIdParts = idParts.Count;
            }
            int[] cols12 = { 1, 2, 3, 5, 6, 27, 28, 29 };
            string sqlStart = "SELECT " + GetColumnsString( 12, cols12, "" ) +
                " FROM " + GetTable( 12 );
            for ( int idPartIdx = 0; idPartIdx < nbrIdParts; idPartIdx++ )
            {
                string sql = sqlStart;
                // The subquery finds document codes matching the ids, and the outer query returns
                // all rows of those documents, including rows whose keyCol holds other ids.
                if ( idParts != null )
                {
                    sql += " WHERE " + GetColumn( 12, 1 ) + // DOCUMENTCODE
                        " IN (SELECT " + GetColumn( 12, 1 ) + " FROM " + GetTable( 12 ) +
                        " WHERE " + keyCol + " IN " + ListToSql( idParts[ idPartIdx ] ) + ")";
                }
                List<List<string>> values = DoSelect( sql ); // List<List<string>>
                // Several rows of one document collapse to the last one read.
                foreach ( var valueRow in values )
                    events[ valueRow[ 0 ] ] = new Event( valueRow );
            }
        }

        /// <summary>
        /// Maps column numbers of one table to names in the given order; unknown numbers give null
        /// entries.
        /// </summary>
        List<string> GetColumns( int tblIndex, int[] columnIndexes )
        {
            List<string> columns = new List<string>();
            foreach ( int index in columnIndexes )
                columns.Add( GetColumn( tblIndex, index ) );
            return columns;
        }
        /// <summary>
        /// Example: table 6, numbers {1,3} and prefix "A." give "A.&lt;col1&gt;,A.&lt;col3&gt;".
        /// </summary>
        string GetColumnsString( int tblIndex, int[] columnIndexes, string columnPrefix )
        {
            string columns = "";
            foreach ( int index in columnIndexes )
            {
                if ( columns.Length != 0 )
                    columns += ",";
                columns += columnPrefix + GetColumn( tblIndex, index );
            }
            return columns;
        }
        /// <summary>
        /// Builds a quoted, parenthesised IN list, doubling apostrophes: ["A1","","O'K"] gives
        /// ('A1','O''K'). Empty strings are skipped, while null entries fail on Length.
        /// </summary>
        string ListToSql( List<string> list )
        {
            StringBuilder sql = new StringBuilder( "(" );
            foreach ( string value in list )
            {
                if ( value.Length != 0 )
                {
                    // A length of 1 means only "(" has been written, so no comma is placed before
                    // the first value.
                    if ( sql.Length != 1 )
                        sql.Append( "," );
                    sql.AppendFormat( "'{0}'", EscapeSql( value ) );
                }
            }
            sql.Append( ")" );
            return sql.ToString();
        }
        static string EscapeSql( string value )
        {
            // Doubling apostrophes keeps an embedded quote inside a single-quoted SQL literal.
            return value == null ? null : value.Replace( "'", "''" );
        }

        // Used also from outside
        internal string GetColumn( int tblIndex, int columnIndex )
        {
            // Column numbers are 1-based; a number beyond the configured list gives null, while a
            // table number missing from m_columnNames throws.
            if ( m_columnNames[ tblIndex ].Count < columnIndex )
                return null;
            return m_columnNames[ tblIndex ][ columnIndex - 1 ];
        }
        /// <summary>
        /// Unknown table numbers give null instead of throwing.
        /// </summary>
        string GetTable( int tblIndex )
        {
            string tableName;
            m_tableNames.TryGetValue( tblIndex, out tableName );
            return tableName;
        }

        /// <summary>
        /// Splits ids into chunks whose quoted IN lists stay near maxPartSize characters, using the
        /// longest id to size every chunk.
        /// </summary>
        private List<List<string>> SplitList( List<string> list, int maxPartSize )
        {
            // A rather dummy algoritm but sufficient for the purpose.
            int maxValueLen = 2;
            foreach ( var val in list )
            {
                if ( val.Length > maxValueLen )
                    maxValueLen = val.Length;
            }
            // Element + , + quotes
            int nbrOfValuesInPart = maxPartSize / ( maxValueLen + 3 );
            // Each value costs its length plus two quotes and a comma. With 8-character ids,
            // 1800/11 = 163 per chunk, so 400 ids give chunks of 163, 163 and 74; ids of two
            // characters or fewer allow 360.
            List<List<string>> parts = new List<List<string>>( ( list.Count / nbrOfValuesInPart ) + 1 );
            int idIdx = 0;
            int idCount = list.Count;
            // An empty input list returns no chunks, yet callers still loop nbrIdParts, taken from
            // this count, which is then 0, so no query runs.
            while ( idIdx < idCount )
            {
                int idCount2 = 0;
                List<string> part = new List<string>( maxPartSize );
                while ( idCount2 < nbrOfValuesInPart && idIdx < idCount )
                {
                    part.Add( list[ idIdx ] );
                    idIdx++;
                    idCount2++;
                }
                parts.Add( part );
            }
            return parts;
        }
        /// <summary>
        /// Requires an active document; messages go to its command line with a leading space.
        /// </summary>
        void WriteLine( string msg )
        {
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.
                WriteMessage( " " + msg + "\n" );
        }
    }
}
