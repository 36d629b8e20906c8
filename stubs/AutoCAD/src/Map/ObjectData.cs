// Stand-in for Map 3D's object data (Autodesk.Gis.Map.ObjectData): tables of named fields kept in the
// drawing (entries of the named object dictionary's ACMAP_OD_TABLES dictionary) and records attached
// to entities (entries of the entity's extension dictionary). Both are database objects, so they
// are saved with the drawing, undone with an aborted transaction, and DUMP shows the records.
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Exception = Autodesk.AutoCAD.Runtime.Exception;

namespace Autodesk.Gis.Map.ObjectData
{
    /// <summary>The object data tables of one drawing.</summary>
    public sealed class Tables
    {
        private const string DictionaryKey = "ACMAP_OD_TABLES";
        private readonly Database database;

        internal Tables(Database database) { this.database = database; }

        private DBDictionary Dictionary()
        {
            var nod = (DBDictionary)database.NamedObjectsDictionaryId.Target;
            if (nod.Contains(DictionaryKey)) return (DBDictionary)nod.GetAt(DictionaryKey).Target;
            OpenForWrite(nod);
            var dictionary = new DBDictionary();
            nod.SetAt(DictionaryKey, dictionary);
            return dictionary;
        }

        public List<string> GetTableNames() => Dictionary().Select(e => e.Key).ToList();
        public int TablesCount => Dictionary().Count;
        public Table this[string name] => (Table)Dictionary().GetAt(name).Target;

        public void Add(string name, FieldDefinitions fieldDefinitions, string description, bool xData)
        {
            var dictionary = Dictionary();
            if (dictionary.Contains(name)) throw new Exception(ErrorStatus.DuplicateKey, name);
            OpenForWrite(dictionary);
            dictionary.SetAt(name, new Table { name = name, description = description, fields = fieldDefinitions.fields.ToList() });
        }

        /// <summary>Opens a changed object through the running transaction, so that an abort puts it back.</summary>
        internal static void OpenForWrite(DBObject obj) =>
            obj.Database.TransactionManager.TopTransaction?.GetObject(obj.ObjectId, OpenMode.ForWrite);
    }

    public sealed class Table : DBObject
    {
        internal string name;
        internal string description;
        internal List<FieldDefinition> fields;

        public string Name => name;
        public FieldDefinitions FieldDefinitions => new FieldDefinitions { fields = fields.ToList() };

        /// <summary>Makes the record one of this table: a value per field, each at its default.</summary>
        public void InitRecord(Record record)
        {
            record.tableName = name;
            record.values = fields.Select(f => f.defaultValue).ToList();
        }

        /// <summary>Attaches a copy of the record to the entity.</summary>
        public void AddRecord(Record record, ObjectId id)
        {
            var entity = id.Target;
            Tables.OpenForWrite(entity);
            if (entity.ExtensionDictionary.IsNull) entity.CreateExtensionDictionary();
            var dictionary = (DBDictionary)entity.ExtensionDictionary.Target;
            Tables.OpenForWrite(dictionary);
            var copy = (Record)record.Clone();
            copy.tableName = name;
            dictionary.SetAt("ACMAP_OD_" + name + "_" + dictionary.Count, copy);
        }
    }

    public sealed class FieldDefinitions : DisposableWrapper
    {
        internal List<FieldDefinition> fields = new List<FieldDefinition>();

        public int Count => fields.Count;
        public FieldDefinition this[int index] => fields[index];
        public void AddColumn(FieldDefinition fieldDefinition, int index) => fields.Insert(index, fieldDefinition);
    }

    public sealed class FieldDefinition
    {
        internal string name;
        internal string type;
        internal string defaultValue;

        public string Name => name;

        public static FieldDefinition Create(string name, string type, string defaultValue) =>
            new FieldDefinition { name = name, type = type, defaultValue = defaultValue };
    }

    /// <summary>One row of a table: its values in the order of the table's fields.</summary>
    public sealed class Record : DBObject
    {
        internal string tableName;
        internal List<string> values = new List<string>();

        public static Record Create() => new Record();
        public MapValue this[int index] => new MapValue(this, index);
    }

    public sealed class MapValue : DisposableWrapper
    {
        private readonly Record record;
        private readonly int index;

        internal MapValue(Record record, int index)
        {
            this.record = record;
            this.index = index;
        }

        public void Assign(string value) => record.values[index] = value;
    }
}
