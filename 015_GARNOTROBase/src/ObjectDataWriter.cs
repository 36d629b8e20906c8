/*
 * Attaches string key/value data to drawing objects as Map object-data records. It reuses a table
 * whose field names match the keys in the same order, or creates a new table of string fields
 * otherwise. The constructor reads the active project's tables and caches each table's field
 * names. Write, ChooseTableFor and CreateNewTableWith all rely on that cache to map a table name
 * to its field order. New tables go into both the project and the cache, so later writes with the
 * same keys find them.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Gis.Map;
using Autodesk.Gis.Map.ObjectData;
using Autodesk.Gis.Map.Project;
using System.Collections.Generic;
using System.Linq;
using Table = Autodesk.Gis.Map.ObjectData.Table;

namespace GARNOTRO.Base
{
    internal class ObjectDataWriter
    {
        private readonly string EMPTYSTRINGFIELD = "";
        private readonly string STRINGTYPE = "String Type";
        private readonly string TABLENAMEBASE = "ObjectDataTable";

        /// <summary>
        /// Maps each table name to its field names in definition order; Write uses a key's position
        /// in this array as the record column index.
        /// </summary>
        private Dictionary<string, string[]> _tables;
        private ProjectModel _project;
        private Tables _objectDataTables;

        public ObjectDataWriter() 
        {
            _tables = new Dictionary<string, string[]>();
            _project = Autodesk.Gis.Map.HostMapApplicationServices.Application.ActiveProject;
            _objectDataTables = _project.ODTables;
            LoadPreviousTables();
        }

        /// <summary>
        /// Runs once from the constructor, so tables added to the project by other code afterwards
        /// are not in the cache.
        /// </summary>
        private void LoadPreviousTables() 
        {
            var tableNames = _objectDataTables.GetTableNames();
            foreach (string name in tableNames) 
            {
                using(var local = _objectDataTables[name].FieldDefinitions) 
                {
                    int length = local.Count;
                    string[] fieldNames = new string[length];
                    for (int i = 0; i < length; i++) 
                    {
                        fieldNames[i] = local[i].Name;
                    }
                    _tables.Add(name, fieldNames);
                }
            }
        }

        public void Write(ObjectId id, Dictionary<string, string> data) {
            using(var table = ChooseTableFor(data)) {
                using(var record = Autodesk.Gis.Map.ObjectData.Record.Create()) {
                    table.InitRecord(record);
                    foreach (var entry in data) {
                        // The table was chosen or created with exactly these keys in this order,
                        // so IndexOf finds each key; e.g. keys A,B map to columns 0 and 1.
                        string[] knownFieldNames = _tables[table.Name];
                        int index = System.Array.IndexOf(knownFieldNames, entry.Key);
                        using(var value = record[index]) {
                            value.Assign(entry.Value);
                        }
                    }
                    // The record is attached to the object only after every field has been
                    // assigned.
                    table.AddRecord(record, id);
                }
            }
        }

        private Table ChooseTableFor(Dictionary<string, string> data)
        {
            // A table matches only with the same count and the same names in the same order; keys
            // A,B do not match a table with fields B,A, so a new table is made.
            foreach(var other in _tables) {
                if (other.Value.Length == data.Count
                    && other.Value.SequenceEqual(data.Keys)) {
                    return _objectDataTables[other.Key];
                }
            }
            return CreateNewTableWith(data.Keys.ToList());
        }

        private Table CreateNewTableWith(List<string> fieldNames) {
            // The name is the base plus the current table count, e.g. with three tables the new
            // one is "ObjectDataTable3"; the number is raised until the name is not in use.
            int suffix = _objectDataTables.TablesCount;
            string tableName = TABLENAMEBASE + suffix.ToString();
            while (_tables.ContainsKey(tableName)) {
                suffix++;
                tableName = TABLENAMEBASE + suffix.ToString();
            }
            string tableDescription = tableName;
            var names = new string[fieldNames.Count];
            using(var fieldDefinitions = _project.MapUtility.NewODFieldDefinitions()) {
                foreach(string name in fieldNames) {
                    // Each column is appended at the current count, so index runs 0,1,2 and names
                    // keeps the same order as the definitions.
                    int index = fieldDefinitions.Count;
                    fieldDefinitions.AddColumn(StringField(name), index);
                    names[index] = name;
                }
                // The cache entry added next is what lets ChooseTableFor reuse this table on later
                // calls.
                _objectDataTables.Add(tableName, fieldDefinitions, tableDescription, true);
                _tables.Add(tableName, names);
            }
            return _objectDataTables[tableName];
        }

        /// <summary>
        /// Every new field is a string field with an empty default value.
        /// </summary>
        private FieldDefinition StringField(string name) 
        {
            return FieldDefinition.Create(name, STRINGTYPE, EMPTYSTRINGFIELD);
        }
    }
}
