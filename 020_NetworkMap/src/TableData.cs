using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using System.Collections.Generic;
using System.Data;

namespace NetworkMap
{
    /// <summary>
    /// Data voor y tabelvelden, waarbij de combobox-itemlist als multiline wordt afgebeeld door middel van XData
    /// </summary>
    class TableData
    {
        internal DataTable Table { get; private set; }
        internal List<List<string>> ComboBoxColumnData { get; private set; }
        internal TableData()
        {
            ComboBoxColumnData = new List<List<string>>();
        }

        /// <summary>
        /// Lees de tabel en de combobox-itemlists uit de lijstbuffer.
        /// </summary>
        /// <param name="list">De lijstbuffer met kolomnamen plus een eventuele combobox-itemlist voor die ene column en dan een waarderij voor de voorgaande kolomnamen met waarden per rij.</param>
        /// <param name="tableName">De naam in het Table object.</param>
        /// <param name="columnNames">De namen van te verwerken columns.</param>
        internal bool ReadFromList(IEnumerable<TypedValue> list, string tableName, List<string> columnNames)
        {
            if (tableName == null)
                tableName = "List";
            Table = new DataTable(tableName);
            // Unknown column names or a null name list leave an empty table and return false.
            Table.Columns.Clear();
            if (columnNames == null)
                return false;

            foreach (var name in columnNames)
            {
                Table.Columns.Add(name, typeof(string));
            }

            if (Table.Columns.Count == 0)
                return false;

            DataRow nextRow = Table.NewRow();
            var colNameIndex = 0;
            var noOfColumns = Table.Columns.Count;
            int currentLvl = 0;
            // Text before the first level 3 list holds column names and combobox items; once a row
            // starts, no more item lists are read.
            bool isReadingColumnName = true;
            var listData = new List<string>();

            foreach (var resBufItem in list)
            {
                if (resBufItem.TypeCode == (int)LispDataType.Text)
                {
                    if (isReadingColumnName)
                    {
                        listData.Add(resBufItem.Value.ToString()); // dit is in het lvl 3 het eerste item in lvl 4 die kolomnaam wordt genoemd; comboboxitem de andere, hierboven beschreven
                    }
                    else if (currentLvl == 3 && colNameIndex < noOfColumns)
                    {
                        // Values beyond the number of columns are dropped; missing values stay
                        // DBNull.
                        nextRow[colNameIndex++] = resBufItem.Value.ToString();
                    }
                }
                else if (resBufItem.TypeCode == (int)LispDataType.ListEnd)
                {
                    if (currentLvl == 3)
                    {
                        Table.Rows.Add(nextRow);
                    }
                    else if (currentLvl == 2 && isReadingColumnName && listData != null && listData.Count > 0)
                    {
                        ComboBoxColumnData.Add(listData);
                    }
                    currentLvl--; // vanaf 1 eindigt de lijst, richting 0
                }
                else if (resBufItem.TypeCode == (int)LispDataType.ListBegin)
                {
                    currentLvl++;
                    
                    if (currentLvl == 3)
                    {
                        isReadingColumnName = false;
                        nextRow = Table.NewRow();
                        colNameIndex = 0;
                    }
                    else if (currentLvl == 2 && isReadingColumnName)
                    {
                        listData = new List<string>();
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Symmetrische methode om van een .net tabel weer terug te gaan naar een AutoCAD bestendige lijst met XData.
        /// </summary>
        internal ResultBuffer AsList()
        {
            var resBuf = new ResultBuffer();
            // An empty table becomes a single nil rather than an empty list.
            if (Table.Rows.Count == 0)
            {
                resBuf.Add(new TypedValue((int)LispDataType.Nil));
            }
            else
            {
                resBuf.Add(new TypedValue((int)LispDataType.ListBegin));
                foreach (DataRow row in Table.Rows)
                {
                    resBuf.Add(new TypedValue((int)LispDataType.ListBegin));
                    for (int i = 0; i < Table.Columns.Count; i++)
                    {
                        // Every cell becomes one value per row, in column order, the way
                        // ReadFromList reads rows at level 3.
                        resBuf.Add(new TypedValue(5005, row[i])); // om niet de code te gebruiken van ListBegin of ListEnd
                    }
                    resBuf.Add(new TypedValue((int)LispDataType.ListEnd));
                }
                resBuf.Add(new TypedValue((int)LispDataType.ListEnd));
            }
            return resBuf;
        }
    }
}
