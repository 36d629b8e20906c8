// Stand-in for the CAD host's dictionaries and Xrecords: named entries kept in key order, keys
// without regard to case.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Runtime;
using Exception = Autodesk.AutoCAD.Runtime.Exception;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public struct DBDictionaryEntry
    {
        public DBDictionaryEntry(string key, ObjectId value) { Key = key; Value = value; }
        public string Key { get; }
        public ObjectId Value { get; }
    }

    [DxfName("DICTIONARY")]
    public class DBDictionary : DBObject, IEnumerable<DBDictionaryEntry>
    {
        private List<string> keys = new List<string>();
        private List<ObjectId> values = new List<ObjectId>();

        public int Count => Live().Count();

        private IEnumerable<int> Live() => Enumerable.Range(0, keys.Count).Where(i => !values[i].IsErased);

        private int IndexOf(string key) =>
            Live().Where(i => string.Equals(keys[i], key, StringComparison.OrdinalIgnoreCase)).DefaultIfEmpty(-1).First();

        public bool Contains(string key) => IndexOf(key) >= 0;

        public ObjectId GetAt(string key)
        {
            int i = IndexOf(key);
            if (i < 0) throw new Exception(ErrorStatus.KeyNotFound);
            return values[i];
        }

        /// <summary>Adds or replaces an entry; a replaced object is erased. The object joins this dictionary's database.</summary>
        public ObjectId SetAt(string searchKey, DBObject newValue)
        {
            // Only a dictionary outside a database is refused here; no check is made that it was
            // opened for write, whereas the host throws eNotOpenForWrite for that.
            if (database == null) throw new Exception(ErrorStatus.NotInDatabase);
            int i = IndexOf(searchKey);
            if (i >= 0 && values[i].Target == newValue) return newValue.ObjectId;
            var id = newValue.database == null ? database.AddObject(newValue, ObjectId) : newValue.ObjectId;
            newValue.ownerId = ObjectId;
            if (i >= 0)
            {
                values[i].Target.erased = true;
                keys.RemoveAt(i);
                values.RemoveAt(i);
            }
            int at = 0;
            while (at < keys.Count && string.Compare(keys[at], searchKey, StringComparison.OrdinalIgnoreCase) < 0) at++;
            keys.Insert(at, searchKey);
            values.Insert(at, id);
            return id;
        }

        public IEnumerator<DBDictionaryEntry> GetEnumerator() =>
            Live().Select(i => new DBDictionaryEntry(keys[i], values[i])).ToList().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    [DxfName("XRECORD")]
    public class Xrecord : DBObject
    {
        private List<TypedValue> data = new List<TypedValue>();

        public ResultBuffer Data
        {
            get => data.Count == 0 ? null : new ResultBuffer(data.ToArray());
            set => data = value == null ? new List<TypedValue>() : value.AsArray().Select(v => v.Stored()).ToList();
        }

    }

    /// <summary>A named set of entities, kept in the drawing's group dictionary.</summary>
    [DxfName("GROUP")]
    public class Group : DBObject
    {
        private List<ObjectId> entityIds = new List<ObjectId>();

        /// <summary>
        /// This stub's Group has no Append or InsertAt, unlike the host's Group, which offers both
        /// for filling it.
        /// </summary>
        public ObjectId[] GetAllEntityIds() => entityIds.Where(id => !id.IsErased).ToArray();
    }
}
