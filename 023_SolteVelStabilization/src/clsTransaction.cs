/*
 * Wraps one AutoCAD database transaction, plus a document lock when a document is given, and
 * routes everything through it: opening objects by id or hex handle, walking model space and the
 * layer table, creating layers, and storing small settings as Xrecords in nested dictionaries. The
 * constructor picks the document or database, and assigning the document takes the lock as a side
 * effect, so the lock lives as long as the wrapper. Lookups catch exceptions and return null or
 * ObjectId.Null instead. The expected order is construct, read and write through the wrapper, call
 * Commit once, then Dispose; disposing without Commit lets the transaction roll back.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Colors;
using System.Collections.Generic;
using App = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace SolteVel.Stabilization
{
    /// <summary>
    /// Meant for a using block: Dispose ends the transaction before releasing the document lock,
    /// and the finalizer is a fallback for instances never disposed.
    /// </summary>
    public class clsTransaction : System.IDisposable
    {
        private DocumentLock _doclock;
        private Transaction _tra;
        /// <summary>
        /// Goes from 0 to 1 at most once, so the transaction is committed or aborted only once
        /// between Commit and the finalizer; later Commit calls do nothing.
        /// </summary>
        private int nCommitCount;
        private Document _doc;
        private Database _db;

        public Transaction Transaction
        {
            get
            {
                return _tra;
            }
        }

        public Document Document
        {
            get
            {
                return _document;
            }
        }

        /// <summary>
        /// Private setter used by the constructors; assigning a document also captures its database
        /// and locks it.
        /// </summary>
        private Document _document
        {
            get
            {
                return _doc;
            }
            set
            {
                _doc = value;
                // A null document, such as no active drawing, leaves _db and _doclock unset.
                if (value != null)
                {
                    _db = value.Database;
                    _doclock = _doc.LockDocument();
                }
            }
        }

        public Database Database
        {
            get
            {
                return _db;
            }
        }

        /// <summary>
        /// Uses the active document; with no document open the transaction stays null, Commit does
        /// nothing and object lookups fall into their catch blocks and return null.
        /// </summary>
        public clsTransaction()
        {
            _document = App.DocumentManager.MdiActiveDocument;
            if (_document == null)
            {
                _tra = null;
            }
            else
            {
                _tra = _document.TransactionManager.StartTransaction();
            }
        }

        /// <summary>
        /// Unlike the parameterless constructor this does not guard against null, because
        /// StartTransaction is called on oDoc directly.
        /// </summary>
        public clsTransaction(Document oDoc)
        {
            _document = oDoc;
            _tra = oDoc.TransactionManager.StartTransaction();
        }

        /// <summary>
        /// With only a database there is no document and no lock, so WriteMessage and FlushGraphics
        /// silently do nothing.
        /// </summary>
        public clsTransaction(Database oDb)
        {
            _db = oDb;
            _tra = oDb.TransactionManager.StartTransaction();
        }

        /// <summary>
        /// Queueing before flushing makes changes made so far in the open transaction show on
        /// screen without committing.
        /// </summary>
        public void FlushGraphics()
        {
            if (_doc != null)
            {
                _doc.TransactionManager.QueueForGraphicsFlush();
                _doc.TransactionManager.FlushGraphics();
            }
        }

        public void WriteMessageLine(string sMessage)
        {
            // The leading carriage return and line feed start the message on a new command-line
            // line.
            WriteMessage("\r\n" + sMessage);
        }

        /// <summary>
        /// Returns quietly when there is no document or editor, as for the database-only
        /// constructor.
        /// </summary>
        public void WriteMessage(string sMessage)
        {
            if (Document == null)
                return;
            if (Document.Editor == null)
                return;
            Document.Editor.WriteMessage(sMessage);
        }

        /// <summary>
        /// Parses the handle as hexadecimal, so "1A3" becomes 419 and is looked up in the database;
        /// "0", empty, non-hex or unknown handles all give ObjectId.Null.
        /// </summary>
        public ObjectId GetObjectId(string handle)
        {
            if (string.IsNullOrEmpty(handle))
                return ObjectId.Null;
            if (handle == "0")
                return ObjectId.Null;
            if (handle is null)
                return ObjectId.Null;

            Handle h = default;

            try
            {
                long lHandle = System.Convert.ToInt64(handle, 16);
                h = new Handle(lHandle);
            }
            catch (System.Exception)
            {
                return ObjectId.Null;
            }

            try
            {
                // The false argument asks the database not to create an id for a handle it does
                // not know; a failure or an invalid id both map to ObjectId.Null.
                ObjectId id = _db.GetObjectId(false, h, 0);
                if (!id.IsValid)
                    return ObjectId.Null;
                else
                    return id;
            }
            catch (System.Exception)
            {
                return ObjectId.Null;
            }
        }

        /// <summary>
        /// Opens for read, skips erased objects and opens on locked layers.
        /// </summary>
        public DBObject GetObject(System.Type wantedType, ObjectId id)
        {
            return GetObject(wantedType, id, OpenMode.ForRead, false, true);
        }

        /// <summary>
        /// The type test is exact, not an inheritance check: asking for typeof(Curve) with a Line
        /// id returns null even though Line derives from Curve.
        /// </summary>
        public DBObject GetObject(System.Type wantedType, ObjectId id, OpenMode openmode, bool openErased, bool forceOpenOnLockedLayer)
        {
            if (!id.IsValid)
                return null;
            try
            {
                DBObject obj = _tra.GetObject(id, openmode, openErased, forceOpenOnLockedLayer);

                if (obj.GetType() == wantedType)
                {
                    return obj;
                }
                return null;
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        public DBObject GetObject(string handle)
        {
            return GetObject(handle, OpenMode.ForRead, false, true);
        }

        public DBObject GetObject(string handle, OpenMode openMode)
        {
            return GetObject(handle, openMode, false, true);
        }

        /// <summary>
        /// Converts the hex handle through GetObjectId, so any handle that does not resolve yields
        /// null instead of an exception.
        /// </summary>
        public DBObject GetObject(string handle, OpenMode openmode, bool openErased, bool forceOpenOnLockedLayer)
        {
            if (string.IsNullOrEmpty(handle))
                return null;
            ObjectId id = GetObjectId(handle);
            if (!id.IsValid)
                return null;
            return GetObject(id, openmode, openErased, forceOpenOnLockedLayer);
        }

        public DBObject GetObject(ObjectId id)
        {
            return GetObject(id, OpenMode.ForRead, false, true);
        }

        public DBObject GetObject(ObjectId id, OpenMode openmode)
        {
            return GetObject(id, openmode, false, true);
        }

        public DBObject GetObject(ObjectId id, OpenMode openmode, bool openErased)
        {
            return GetObject(id, openmode, openErased, true);
        }

        /// <summary>
        /// Core overload the other id-based GetObject calls end in; an invalid id or any exception
        /// from the transaction returns null.
        /// </summary>
        public DBObject GetObject(ObjectId id, OpenMode openmode, bool openErased, bool forceOpenOnLockedLayer)
        {
            if (!id.IsValid)
                return null;
            try
            {
                return _tra.GetObject(id, openmode, openErased, forceOpenOnLockedLayer);
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Only the first call commits; later calls are ignored, so callers may call it
        /// defensively.
        /// </summary>
        public void Commit()
        {
            if (_tra != null)
                if (nCommitCount == 0)
                {
                    nCommitCount += 1;
                    _tra.Commit();
                }
        }

        /// <summary>
        /// Runs only if Dispose was skipped: an uncommitted, undisposed transaction is aborted,
        /// then the transaction and the document lock are released.
        /// </summary>
        ~clsTransaction()
        {
            if (_tra != null)
            {
                if (!_tra.IsDisposed)
                    if (nCommitCount == 0)
                    {
                        nCommitCount += 1;
                        _tra.Abort();
                    }
                _tra.Dispose();
            }

            if (_doclock != null)
            {
                _doclock.Dispose();
                _doclock = null;
            }
        }

        /// <summary>
        /// Disposing an uncommitted transaction rolls its changes back; the lock is released after
        /// the transaction has ended.
        /// </summary>
        public void Dispose()
        {
            if (!(_tra == null))
            {
                if (!_tra.IsDisposed)
                {
                    _tra.Dispose();
                }
            }

            if (_doclock != null)
            {
                _doclock.Dispose();
                _doclock = null;
            }
        }

        /// <summary>
        /// This is a lazy iterator: model space is opened at the first MoveNext, so it must be
        /// enumerated while the transaction is still open.
        /// </summary>
        public IEnumerable<ObjectId> ModelSpaceIds()
        {
            BlockTableRecord ms = (BlockTableRecord)_tra.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(_db), OpenMode.ForRead, true);
            if (ms != null)
            {
                foreach (ObjectId currentId in ms)
                    yield return currentId;
            }
        }

        public IEnumerable<ObjectId> ModelSpaceIds(OpenMode openMode, bool openErased)
        {
            BlockTableRecord ms = (BlockTableRecord)_tra.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(_db), openMode, openErased);
            if (ms != null)
            {
                foreach (ObjectId currentId in ms)
                    yield return currentId;
            }
        }

        /// <summary>
        /// list objects of the model space with a filter list of wanted types.
        /// </summary>
        public IEnumerable<DBObject> modelSpaceObjects(List<System.Type> lstObjectTypes, OpenMode openMode, bool openErased)
        {
            // Each member is opened with the same mode and erased flag as model space, and kept
            // only if its exact runtime type is in the list.
            BlockTableRecord ms = (BlockTableRecord)_tra.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(_db), openMode, openErased);
            if (ms != null)
            {
                foreach (ObjectId id in ms)
                {
                    DBObject obj = GetObject(id, openMode, openErased);
                    if (lstObjectTypes.Contains(obj.GetType()))
                    {
                        yield return obj;
                    }
                }
            }
        }

        /// <summary>
        /// returns only objects of a specific type (use typeof(...) to capture type values)
        /// </summary>
        public IEnumerable<DBObject> modelSpaceObjects(System.Type objectType, OpenMode openMode, bool openErased)
        {
            BlockTableRecord ms = (BlockTableRecord)_tra.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(_db), openMode, openErased);
            if (ms != null)
            {
                foreach (ObjectId id in ms)
                {
                    DBObject obj = GetObject(id, openMode, openErased);
                    // Exact type comparison, so a base type such as Curve matches nothing here.
                    if (obj.GetType() == objectType)
                    {
                        yield return obj;
                    }
                }
            }
        }

        /// <summary>
        /// The default includes erased objects, unlike getModelSpace(openMode), which excludes
        /// them.
        /// </summary>
        public IEnumerable<DBObject> modelSpaceObjects(System.Type objectType)
        {
            return modelSpaceObjects(objectType, OpenMode.ForRead, true);
        }

        public IEnumerable<Entity> modelSpaceEntities(System.Type objectType)
        {
            return modelSpaceEntities(objectType, OpenMode.ForRead, true);
        }

        public IEnumerable<Entity> modelSpaceEntities(System.Type objectType, OpenMode openMode, bool openErased)
        {
            BlockTableRecord ms = (BlockTableRecord)_tra.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(_db), openMode, openErased);
            if (ms != null)
            {
                foreach (ObjectId id in ms)
                {
                    // The as cast drops non-entities and lookups that came back null before the
                    // exact type test.
                    Entity ent = GetObject(id, openMode, openErased) as Entity;
                    if (ent==null)
                    {
                        continue;
                    }
                    if (ent.GetType() == objectType)
                    {
                        yield return ent;
                    }
                }
            }
        }

        public void AddNewlyCreatedDBObject(DBObject obj, bool add)
        {
            _tra.AddNewlyCreatedDBObject(obj, add);
        }

        public void AddToModelSpace(Entity entity)
        {
            AddToModelSpace(entity, true);
        }

        public void AddToModelSpace(Entity entity, bool add)
        {
            // Appending to model space has to come before AddNewlyCreatedDBObject, which registers
            // the now database-resident entity with the transaction.
            getModelSpace(OpenMode.ForWrite, false).AppendEntity(entity);
            _tra.AddNewlyCreatedDBObject(entity, add);
        }

        /// <summary>
        /// Tries the table's own lookup first and falls back to a lowercase comparison of every
        /// record name, so "standard" can still find "Standard"; no match gives ObjectId.Null.
        /// </summary>
        public ObjectId getTextStyleIdByName(string name)
        {
            TextStyleTable sTable = GetObject(_db.TextStyleTableId) as TextStyleTable;
            if (sTable == null)
            {
                return ObjectId.Null;
            }
            string sMatch = name.ToLower();
            if (sTable.Has(name))
            {
                return sTable[name];
            }
            else
            {
                foreach (ObjectId id in sTable)
                {
                    TextStyleTableRecord record = GetObject(id) as TextStyleTableRecord;
                    if (record != null)
                    {
                        if (record.Name.ToLower() == sMatch)
                        {
                            DBObject obj = GetObject(id);
                            return id;
                        }
                    }
                }
                return ObjectId.Null;
            }
        }

        /// <summary>
        /// This overload includes erased model space, while the single-argument overload passes
        /// false.
        /// </summary>
        public BlockTableRecord getModelSpace()
        {
            return getModelSpace(OpenMode.ForRead, true);
        }

        public BlockTableRecord getModelSpace(OpenMode openMode)
        {
            return getModelSpace(openMode, false);
        }

        public BlockTableRecord getModelSpace(OpenMode openMode, bool openErased)
        {
            ObjectId msId = SymbolUtilityServices.GetBlockModelSpaceId(_db);
            return (BlockTableRecord)_tra.GetObject(msId, openMode, openErased);
        }

        public IEnumerable<LayerTableRecord> layerTableRecords()
        {
            return layerTableRecords(OpenMode.ForRead);
        }

        public IEnumerable<LayerTableRecord> layerTableRecords(OpenMode openMode)
        {
            // Reads the layer table through _document, so these layer methods need a
            // document-based instance.
            LayerTable lt = (LayerTable)_tra.GetObject(_document.Database.LayerTableId, openMode);
            if (lt != null)
            {
                foreach (ObjectId id in lt)
                {
                    LayerTableRecord rec = (LayerTableRecord)_tra.GetObject(id, openMode);
                    if (rec != null)
                    {
                        yield return rec;
                    }
                }
            }
        }

        /// <summary>
        /// return an iterator of all layer names
        /// </summary>

        public IEnumerable<string> layerNames()
        {
            return layerNames(OpenMode.ForRead);
        }

        public IEnumerable<string> layerNames(OpenMode openMode)
        {
            LayerTable lt = (LayerTable)_tra.GetObject(_document.Database.LayerTableId, openMode);
            if (lt != null)
            {
                foreach (ObjectId id in lt)
                {
                    LayerTableRecord rec = (LayerTableRecord)_tra.GetObject(id, openMode);
                    if (rec != null)
                    {
                        yield return rec.Name;
                    }
                }
            }
        }
        public List<string> layerNamesSorted()
        {
            return layerNamesSorted(OpenMode.ForRead);
        }
        /// <summary>
        /// Collects every layer name into a list and sorts it with the default string comparer,
        /// which follows the current culture.
        /// </summary>
        public List<string> layerNamesSorted(OpenMode openMode)
        {
            LayerTable lt = (LayerTable)_tra.GetObject(_document.Database.LayerTableId, openMode);
            System.Collections.Generic.List<string> rec = new List<string>();
            if (lt != null)
            {
                foreach (ObjectId id in lt)
                {
                    LayerTableRecord recId = (LayerTableRecord)_tra.GetObject(id, openMode);
                    if (recId != null)
                    {
                        rec.Add(recId.Name);
                    }
                }
            }
            rec.Sort();
            return rec;
        }
        /// <summary>
        /// Passes no colour and false, so it only finds layers and never creates one.
        /// </summary>
        public LayerTableRecord getLayerByName(string sLayerName)
        {
            return getLayerByName(sLayerName, null, false);
        }

        /// <summary>
        /// Always creates the layer with the given colour when no name matches.
        /// </summary>
        public LayerTableRecord getLayerByName(string sLayerName, Color color)
        {
            return getLayerByName(sLayerName, color, true);
        }

        /// <summary>
        /// return a layer by its name - creating it if requested.
        /// </summary>
        public LayerTableRecord getLayerByName(string sLayerName, Color color, bool bCreatIfDoesNotExits)
        {
            // Name comparison ignores case, as the layer table does, so "layer1" finds "Layer1".
            foreach (LayerTableRecord layer in layerTableRecords())
            {
                if (string.Equals(layer.Name, sLayerName, System.StringComparison.OrdinalIgnoreCase))
                {
                    return layer;
                }
            }

            // not found create if requested.
            if (bCreatIfDoesNotExits)
            {
                // The table is opened for write only on this path; the new record is added to the
                // table before the transaction is told about it, and its id is valid on return.
                LayerTable lt = (LayerTable)_tra.GetObject(_document.Database.LayerTableId, OpenMode.ForWrite);
                LayerTableRecord ltr = new LayerTableRecord();
                ltr.Name = sLayerName;
                ltr.Color = color;
                lt.Add(ltr);
                _tra.AddNewlyCreatedDBObject(ltr, true);
                return ltr;
            }
            return null;
        }

        /// <summary>
        /// return the name of a layer by its Id.
        /// </summary>
        public string getLayerNameById(ObjectId id)
        {
            if (!id.IsValid)
                return null;
            LayerTableRecord rec = this.GetObject(id) as LayerTableRecord;
            if (rec == null)
            {
                return null;
            }
            return rec.Name;
        }

        /// <summary>
        /// delete a layer by its name; returns false if it cannot be erased.
        /// </summary>
        public bool deleteLayerByName(string sLayerName)
        {
            // The comparison here is exact and case-sensitive, unlike getLayerByName, so "layer1"
            // does not match "Layer1"; only the first match is tried.
            foreach (LayerTableRecord layer in layerTableRecords())
            {
                if (layer.Name == sLayerName)
                {
                    try
                    {
                        // The record is enumerated for read, so it must be upgraded before Erase;
                        // any exception from either step returns false with the layer left as it
                        // was.
                        layer.UpgradeOpen();
                        layer.Erase();
                        return true;
                    }
                    catch (System.Exception)
                    {
                        return false;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Adds a new record without looking for an existing one first; getLayerByName with a
        /// colour is the lookup-or-create path.
        /// </summary>
        public ObjectId AddLayer(string layerName)
        {
            LayerTable LayTbl = (LayerTable)_tra.GetObject(_document.Database.LayerTableId, OpenMode.ForWrite);
            LayerTableRecord LayTblRcd = new LayerTableRecord();
            LayTblRcd.Name = layerName;
            ObjectId layerId = LayTbl.Add(LayTblRcd);
            AddNewlyCreatedDBObject(LayTblRcd, true);
            return layerId;
        }

        /// <summary>
        /// Finds or creates the dictionary path, stores value in a new Xrecord under skey and
        /// returns false only if the path cannot be reached.
        /// </summary>
        public bool writeSettingToDictionary(string path, string skey, object value)
        {
            DBDictionary dbDict = clsDictionary.getOrAddDictionaryPath(this, path, true);

            if (dbDict == null)
            {
                return false;
            }

            Xrecord xr = new Xrecord();
            if (value is string)
            {
                // The DXF group codes pick the stored type: 1 for text, 90 for a 32-bit integer
                // and 160 for a 64-bit integer; any other value type leaves the Xrecord without
                // data, which the readers return as null.
                xr.Data = new ResultBuffer(new TypedValue(1, value));
            }
            else if (value is int)
            {
                xr.Data = new ResultBuffer(new TypedValue(90, value));
            }
            else if (value is long)
            {
                xr.Data = new ResultBuffer(new TypedValue(160, value));
            }

            // The dictionary may come back open for read, and SetAt needs write access.
            if (!dbDict.IsWriteEnabled)
            {
                dbDict.UpgradeOpen();
            }
            // An existing entry under the same key is replaced by the new Xrecord.
            dbDict.SetAt(skey, xr);

            // Registered after SetAt, once the Xrecord belongs to the dictionary and thus the
            // database.
            _tra.AddNewlyCreatedDBObject(xr, true);

            return true;
        }

        public string readSettingFromDictionaryString(string path, string skey)
        {
            object val = readSettingFromDictionary(path, skey);
            if (val is string)
                return val as string;
            else
                return null;
        }

        /// <summary>
        /// Pairs with writing a long, stored under group code 160, and wraps the number as a
        /// Handle; a missing key or any other stored type gives null.
        /// </summary>
        public Handle? readSettingFromDictionaryHandle(string path, string skey)
        {
            object val = readSettingFromDictionary(path, skey);

            if (val is long lHandle)
            {
                return new Handle(lHandle);
            }
            else
                return null;
        }

        /// <summary>
        /// Returns the value only when the first stored value is a double; any other type or a
        /// missing key gives null.
        /// </summary>
        public double? readSettingFromDictionaryDouble(string path, string skey)
        {
            object val = readSettingFromDictionary(path, skey);
            if (val is double)
                return val as double?;
            else
                return null;
        }
        /// <summary>
        /// Matches values written as int, stored under group code 90.
        /// </summary>
        public int? readSettingFromDictionaryInt32(string path, string skey)
        {
            object val = readSettingFromDictionary(path, skey);
            if (val is int)
                return val as int?;
            else
                return null;
        }
        /// <summary>
        /// Shared reader: resolves the dictionary path with the final argument false, where the
        /// writer passes true, then returns the first typed value of the Xrecord under skey, or
        /// null at any missing step.
        /// </summary>
        private object readSettingFromDictionary(string path, string skey)
        {
            DBDictionary dbDict = clsDictionary.getOrAddDictionaryPath(this, path, false);

            if (dbDict == null)
            {
                return null;
            }

            // key not found
            if (!dbDict.Contains(skey))
            {
                return null;
            }

            // get the id of x-record object.
            ObjectId id = dbDict.GetAt(skey);
            if (!id.IsValid)
                return null;

            // The direct cast throws if the key holds something other than an Xrecord.
            Xrecord xr = (Xrecord)_tra.GetObject(id, OpenMode.ForRead);

            if (xr == null)
            {
                return null;
            }

            if (xr.Data != null)
            {
                ResultBufferEnumerator rbe = xr.Data.GetEnumerator();
                // Returns inside the loop, so only the first value of the result buffer is ever
                // read.
                while (rbe.MoveNext())
                {
                    return rbe.Current.Value;
                }
            }
            return null;
        }
    }
}
