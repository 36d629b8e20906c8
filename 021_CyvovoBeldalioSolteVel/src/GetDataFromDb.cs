using System.Collections.Generic;
using Cyvovo.Beldalio.SolteVel.Common;
using System.Data;
using System.Windows.Forms;

namespace Cyvovo.Beldalio.SolteVel
{
    /// <summary>
    /// Default implementation of IDataBaseLink
    /// </summary>
    class GetDataFromDb : IDataBaseLink
    {
        /// <summary>
        /// Select method 
        /// </summary>
        /// <param name="query">query to execute to oracle</param>
        /// <returns>result table</returns>
        public DataTable SelectDataTable(string query)
        {
            // This wraps the single query under one table name. Null is returned both when the
            // query fails and when it yields no table.
            DataSet ds = Select(query, "table");
            if (ds == null)
                return null;
            if (ds.Tables.Count > 0)
            {
                return ds.Tables[0];
            }            
            return null;
        }
        public DataSet Select(string query, string destTable)
        {
            var queries = new List<string>();
            queries.Add(query);

            var tables = new List<string>();
            tables.Add(destTable);

            return Select(queries, tables);                                                                            
        }
        /// <summary>
        /// Select method 
        /// </summary>
        /// <param name="queries">queries to execute to oracle</param>
        /// <param name="tables">names of the result tables</param>
        /// <returns>result data set</returns>
        public static DataSet Select(List<string> queries, List<string> tables)
        {
            // Reset first so that the text shown below only describes failures from this run.
            Soundings.db.errorText = string.Empty;
            DataSet ds;
            ds = Soundings.db.ExecuteManyQueries(Soundings.connectString, new System.Collections.ArrayList(queries.ToArray()));
            // Fewer result tables than requested names means at least one query returned nothing.
            // The collected error text is shown and no partial data set is returned.
            if (ds.Tables.Count < tables.Count)
            {
                //One or more request total failed (wrong connection?) Show error
                System.Windows.Forms.MessageBox.Show(Soundings.db.errorText);
                return null;
            }
            if (ds == null)
            {
                return null;
            }

            // Names are assigned by position, so the first name goes to the result of the first
            // query.
            for (int i = 0; i < ds.Tables.Count; i++)
            {
                ds.Tables[i].TableName = tables[i].ToString();
            }            

            return ds;            
        }
    }
}
