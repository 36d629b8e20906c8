// Stand-in for the CAD host's drawing database: objects by handle, the named object dictionary, the
// symbol tables, and transactions that commit or abort. Drawings on disk use the stand-in's own
// text format (DrawingFile).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.Runtime;
using Exception = Autodesk.AutoCAD.Runtime.Exception;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum DwgVersion { Current = 0, Newest = 0, AC1015 = 23, AC1018 = 25, AC1021 = 27, AC1024 = 29, AC1027 = 31, AC1032 = 33 }

    public enum FileOpenMode { OpenForReadAndReadShare = 1, OpenForReadAndWriteNoShare = 2, OpenForReadAndAllShare = 3, OpenTryForReadShare = 4 }

    public sealed partial class Database : DisposableWrapper
    {
        internal long handseed = 1;
        internal readonly Dictionary<long, DBObject> objects = new Dictionary<long, DBObject>();
        internal ObjectId namedObjectsDictionaryId, blockTableId, layerTableId, regAppTableId, textStyleTableId, linetypeTableId, dimStyleTableId;


        /// <summary>
        /// This stub ignores noDocument. Without buildDefaultDrawing it also leaves every table id
        /// null until a drawing is read in.
        /// </summary>
        public Database(bool buildDefaultDrawing, bool noDocument)
        {
            TransactionManager = new ApplicationServices.TransactionManager();
            if (buildDefaultDrawing) BuildDefaultDrawing();
        }

        private void BuildDefaultDrawing()
        {
            namedObjectsDictionaryId = AddObject(new DBDictionary(), ObjectId.Null);
            blockTableId = AddObject(new BlockTable(), ObjectId.Null);
            layerTableId = AddObject(new LayerTable(), ObjectId.Null);
            textStyleTableId = AddObject(new TextStyleTable(), ObjectId.Null);
            linetypeTableId = AddObject(new LinetypeTable(), ObjectId.Null);
            regAppTableId = AddObject(new RegAppTable(), ObjectId.Null);
            dimStyleTableId = AddObject(new DimStyleTable(), ObjectId.Null);
            var bt = (BlockTable)blockTableId.Target;
            bt.AddRecord(new BlockTableRecord { Name = BlockTableRecord.ModelSpace });
            bt.AddRecord(new BlockTableRecord { Name = BlockTableRecord.PaperSpace });
            ((LayerTable)layerTableId.Target).AddRecord(new LayerTableRecord { Name = "0" });
            ((TextStyleTable)textStyleTableId.Target).AddRecord(new TextStyleTableRecord { Name = "Standard" });
            foreach (var lt in new[] { "ByBlock", "ByLayer", "Continuous" })
                ((LinetypeTable)linetypeTableId.Target).AddRecord(new LinetypeTableRecord { Name = lt });
            ((RegAppTable)regAppTableId.Target).AddRecord(new RegAppTableRecord { Name = "ACAD" });
            ((DimStyleTable)dimStyleTableId.Target).AddRecord(new DimStyleTableRecord { Name = "Standard" });
            Clayer = ((LayerTable)layerTableId.Target)["0"];
            Layout.AddDefaults(this);
        }

        public TransactionManager TransactionManager { get; }
        public string Filename { get; internal set; } = "";
        public ObjectId NamedObjectsDictionaryId => namedObjectsDictionaryId;

        /// <summary>The groups of the drawing: the named objects dictionary's ACAD_GROUP, made on first use.</summary>
        public ObjectId GroupDictionaryId
        {
            get
            {
                var named = (DBDictionary)namedObjectsDictionaryId.Target;
                return named.Contains("ACAD_GROUP") ? named.GetAt("ACAD_GROUP") : named.SetAt("ACAD_GROUP", new DBDictionary());
            }
        }
        public ObjectId BlockTableId => blockTableId;
        public ObjectId LayerTableId => layerTableId;
        public ObjectId RegAppTableId => regAppTableId;
        public ObjectId TextStyleTableId => textStyleTableId;
        public ObjectId LinetypeTableId => linetypeTableId;
        /// <summary>
        /// This stub always gives model space, unlike AutoCAD, which gives the paper space block
        /// when a layout is the current space.
        /// </summary>
        public ObjectId CurrentSpaceId => ((BlockTable)blockTableId.Target)[BlockTableRecord.ModelSpace];
        public ObjectId Clayer { get; set; }

        /// <summary>Puts a new object into the database under the given owner and gives it a handle.</summary>
        internal ObjectId AddObject(DBObject obj, ObjectId owner)
        {
            if (obj.database != null) throw new Exception(ErrorStatus.AlreadyInDb);
            obj.database = this;
            obj.handle = handseed++;
            obj.ownerId = owner;
            objects[obj.handle] = obj;
            (TransactionManager.TopTransaction)?.Created(obj);
            obj.AddedToDatabase();
            return obj.ObjectId;
        }

        /// <summary>Takes an object out again, as when the transaction that made it aborts.</summary>
        internal void RemoveObject(DBObject obj)
        {
            objects.Remove(obj.handle);
            obj.database = null;
        }

        internal bool HasRegApp(string name) => ((RegAppTable)regAppTableId.Target).Has(name);

        /// <summary>
        /// This stub ignores createIfNotFound and identifier, so an unknown handle always throws.
        /// AutoCAD can instead make a new id for the handle when createIfNotFound is true.
        /// </summary>
        public ObjectId GetObjectId(bool createIfNotFound, Handle objHandle, int identifier)
        {
            if (objects.TryGetValue(objHandle.Value, out var obj)) return obj.ObjectId;
            throw new Exception(ErrorStatus.UnknownHandle, "Unknown handle " + objHandle);
        }

        public bool TryGetObjectId(Handle objHandle, out ObjectId id)
        {
            id = objects.TryGetValue(objHandle.Value, out var obj) ? obj.ObjectId : ObjectId.Null;
            return !id.IsNull;
        }

        /// <summary>
        /// This stub reads its own text format through DrawingFile instead of DWG, and it ignores
        /// the sharing mode, code page conversion and password.
        /// </summary>
        public void ReadDwgFile(string fileName, FileShare fileSharing, bool allowCPConversion, string password)
        {
            if (!File.Exists(fileName)) throw new Exception(ErrorStatus.FileNotFound, fileName);
            DrawingFile.Load(this, fileName);
            Filename = Path.GetFullPath(fileName);
        }

        public void ReadDwgFile(string fileName, FileOpenMode mode, bool allowCPConversion, string password) =>
            ReadDwgFile(fileName, FileShare.Read, allowCPConversion, password);


        /// <summary>
        /// This stub writes its own text format through DrawingFile and ignores the DWG version it
        /// is given.
        /// </summary>
        public void SaveAs(string fileName, DwgVersion version)
        {
            DrawingFile.Save(this, fileName);
            Filename = Path.GetFullPath(fileName);
        }

        /// <summary>
        /// This stub ignores bBakAndRename and security, so no backup file is made.
        /// </summary>
        public void SaveAs(string fileName, bool bBakAndRename, DwgVersion version, object security) => SaveAs(fileName, version);

        /// <summary>Every object of the database, in handle order.</summary>
        internal IEnumerable<DBObject> AllObjects => objects.Values.OrderBy(o => o.handle).ToList();
    }

    public class TransactionManager : RXObject
    {
        internal readonly List<Transaction> active = new List<Transaction>();

        internal TransactionManager() { }

        public Transaction TopTransaction => active.LastOrDefault();
        public int NumberOfActiveTransactions => active.Count;

        public virtual Transaction StartTransaction()
        {
            var tr = new Transaction(this);
            active.Add(tr);
            return tr;
        }

        public virtual OpenCloseTransaction StartOpenCloseTransaction()
        {
            var tr = new OpenCloseTransaction(this);
            active.Add(tr);
            return tr;
        }


        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased)
        {
            var tr = TopTransaction ?? throw new Exception(ErrorStatus.NotApplicable, "No transaction is active");
            return tr.GetObject(id, mode, openErased);
        }

        public void AddNewlyCreatedDBObject(DBObject obj, bool add) => TopTransaction?.AddNewlyCreatedDBObject(obj, add);
        /// <summary>
        /// These have empty bodies in this stub, unlike AutoCAD, where they queue and redraw
        /// changed graphics.
        /// </summary>
        public void QueueForGraphicsFlush() { }
        public void FlushGraphics() { }
    }

    public class Transaction : RXObject
    {
        private readonly TransactionManager manager;
        private readonly List<KeyValuePair<DBObject, object[]>> opened = new List<KeyValuePair<DBObject, object[]>>();
        private readonly HashSet<DBObject> openedSet = new HashSet<DBObject>();
        private readonly List<DBObject> created = new List<DBObject>();
        private bool ended;

        internal Transaction(TransactionManager manager) { this.manager = manager; }

        public TransactionManager TransactionManager => manager;

        public virtual DBObject GetObject(ObjectId id, OpenMode mode) => GetObject(id, mode, false, false);
        public virtual DBObject GetObject(ObjectId id, OpenMode mode, bool openErased) => GetObject(id, mode, openErased, false);

        /// <summary>
        /// This stub ignores forceOpenOnLockedLayer and has no locked-layer check, unlike AutoCAD,
        /// which refuses to open for write an entity on a locked layer unless that flag is set.
        /// </summary>
        public virtual DBObject GetObject(ObjectId id, OpenMode mode, bool openErased, bool forceOpenOnLockedLayer)
        {
            if (ended) throw new Exception(ErrorStatus.NotApplicable, "The transaction has ended");
            var obj = id.Target;
            if (obj == null) throw new Exception(ErrorStatus.NullObjectId);
            if (obj.database == null) throw new Exception(ErrorStatus.NotInDatabase);
            if (obj.erased && !openErased) throw new Exception(ErrorStatus.WasErased);
            Remember(obj);
            obj.openMode = mode;
            return obj;
        }

        /// <summary>Keeps the state an object had when this transaction first saw it.</summary>
        private void Remember(DBObject obj)
        {
            if (created.Contains(obj) || !openedSet.Add(obj)) return;
            opened.Add(new KeyValuePair<DBObject, object[]>(obj, ObjectState.Snapshot(obj)));
            if (obj.database.WatchesModifications) before[obj] = DrawingFile.Line(obj);
        }

        /// <summary>The saved form of objects when first opened, kept while someone watches for modifications.</summary>
        private readonly Dictionary<DBObject, string> before = new Dictionary<DBObject, string>();

        internal void Created(DBObject obj)
        {
            if (!created.Contains(obj)) created.Add(obj);
        }

        public virtual void AddNewlyCreatedDBObject(DBObject obj, bool add)
        {
            if (add && obj.database == null && !(obj is AttributeReference a && a.pending)) throw new Exception(ErrorStatus.NotInDatabase);
            if (add) Created(obj);
        }

        public virtual void Commit()
        {
            if (ended) throw new Exception(ErrorStatus.NotApplicable, "The transaction has ended");
            End();
            // What a nested transaction opened or made becomes part of the one around it.
            var outer = manager.TopTransaction;
            if (outer == null)
            {
                foreach (var b in before)
                    if (b.Key.database != null && DrawingFile.Line(b.Key) != b.Value) b.Key.database.RaiseModified(b.Key);
                return;
            }
            foreach (var b in before) if (!outer.created.Contains(b.Key) && !outer.before.ContainsKey(b.Key)) outer.before[b.Key] = b.Value;
            foreach (var o in opened) if (!outer.created.Contains(o.Key) && outer.openedSet.Add(o.Key)) outer.opened.Add(o);
            foreach (var c in created) outer.Created(c);
        }

        public virtual void Abort()
        {
            if (ended) return;
            End();
            for (int i = opened.Count - 1; i >= 0; i--) ObjectState.Restore(opened[i].Key, opened[i].Value);
            foreach (var c in created) c.database?.RemoveObject(c);
        }

        private void End()
        {
            ended = true;
            manager.active.Remove(this);
        }

        public override void Dispose()
        {
            if (!ended) Abort();
            base.Dispose();
        }
    }

    /// <summary>
    /// In this stub it behaves exactly as a Transaction and joins the manager's active stack, so it
    /// can become TopTransaction. In AutoCAD, this kind of transaction stands apart from the
    /// transaction manager's stack.
    /// </summary>
    public class OpenCloseTransaction : Transaction
    {
        internal OpenCloseTransaction(TransactionManager manager) : base(manager) { }
    }
}

namespace Autodesk.AutoCAD.ApplicationServices
{
    public class TransactionManager : DatabaseServices.TransactionManager
    {
        internal TransactionManager() { }
    }
}
