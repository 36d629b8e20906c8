// Stand-in for the CAD host's symbol tables: blocks (model space holds the drawing's entities),
// layers, text styles, linetypes, registered applications and dimension styles.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Runtime;
using Exception = Autodesk.AutoCAD.Runtime.Exception;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public abstract class SymbolTable : DBObject, IEnumerable<ObjectId>
    {
        private List<ObjectId> records = new List<ObjectId>();

        private IEnumerable<ObjectId> Live => records.Where(r => !r.IsErased);

        private ObjectId Find(string name) =>
            Live.FirstOrDefault(r => string.Equals(((SymbolTableRecord)r.Target).Name, name, StringComparison.OrdinalIgnoreCase));

        public bool Has(string key) => !Find(key).IsNull;
        public bool Has(ObjectId id) => Live.Contains(id);

        public ObjectId this[string key]
        {
            get
            {
                var id = Find(key);
                if (id.IsNull) throw new Exception(ErrorStatus.KeyNotFound);
                return id;
            }
        }

        public ObjectId Add(SymbolTableRecord value)
        {
            if (database == null) throw new Exception(ErrorStatus.NotInDatabase);
            if (string.IsNullOrEmpty(value.Name) || Has(value.Name)) throw new Exception(ErrorStatus.DuplicateRecordName);
            return AddRecord(value);
        }

        internal ObjectId AddRecord(SymbolTableRecord value)
        {
            var id = database.AddObject(value, ObjectId);
            records.Add(id);
            return id;
        }

        public IEnumerator<ObjectId> GetEnumerator() => Live.ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public abstract class SymbolTableRecord : DBObject
    {
        public string Name { get; set; }
    }

    [DxfName("BLOCK_RECORD")]
    public class BlockTable : SymbolTable { }

    /// <summary>A block definition; model space and paper space are blocks too. It owns its entities.</summary>
    [DxfName("BLOCK_RECORD")]
    public class BlockTableRecord : SymbolTableRecord, IEnumerable<ObjectId>
    {
        public const string ModelSpace = "*Model_Space";
        public const string PaperSpace = "*Paper_Space";

        private List<ObjectId> entities = new List<ObjectId>();

        public bool IsLayout => Name != null && Name.StartsWith("*", StringComparison.Ordinal) &&
            (Name.StartsWith(ModelSpace, StringComparison.OrdinalIgnoreCase) || Name.StartsWith(PaperSpace, StringComparison.OrdinalIgnoreCase));

        public ObjectId AppendEntity(Entity entity)
        {
            if (database == null) throw new Exception(ErrorStatus.NotInDatabase);
            var id = database.AddObject(entity, ObjectId);
            entities.Add(id);
            return id;
        }

        public IEnumerator<ObjectId> GetEnumerator() => entities.Where(e => !e.IsErased && e.IsValid).ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public static ObjectId GetBlockModelSpaceId(Database db) => ((BlockTable)db.BlockTableId.Target)[ModelSpace];
        public static ObjectId GetBlockPaperSpaceId(Database db) => ((BlockTable)db.BlockTableId.Target)[PaperSpace];
    }

    [DxfName("LAYER")]
    public class LayerTable : SymbolTable { }

    [DxfName("LAYER")]
    public class LayerTableRecord : SymbolTableRecord
    {
        public bool IsOff { get; set; }
        public bool IsFrozen { get; set; }
        public bool IsLocked { get; set; }
    }

    [DxfName("STYLE")]
    public class TextStyleTable : SymbolTable { }

    [DxfName("STYLE")]
    public class TextStyleTableRecord : SymbolTableRecord { }

    [DxfName("LTYPE")]
    public class LinetypeTable : SymbolTable { }

    [DxfName("LTYPE")]
    public class LinetypeTableRecord : SymbolTableRecord { }

    [DxfName("APPID")]
    public class RegAppTable : SymbolTable { }

    [DxfName("APPID")]
    public class RegAppTableRecord : SymbolTableRecord { }

    [DxfName("DIMSTYLE")]
    public class DimStyleTable : SymbolTable { }

    [DxfName("DIMSTYLE")]
    public class DimStyleTableRecord : SymbolTableRecord { }

    /// <summary>Something drawn: it lies in a block (model space for the drawing) on a layer.</summary>
    public abstract class Entity : DBObject
    {
        public string Layer { get; set; } = "0";
        public int ColorIndex { get; set; } = 256;
        public string Linetype { get; set; } = "ByLayer";
        public bool Visible { get; set; } = true;

        public ObjectId BlockId => ownerId;

        public ObjectId LayerId
        {
            get => database == null ? ObjectId.Null : ((LayerTable)database.LayerTableId.Target)[Layer];
            set => Layer = ((SymbolTableRecord)value.Target).Name;
        }

        public void SetDatabaseDefaults() => SetDatabaseDefaults(Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument?.Database);

        public void SetDatabaseDefaults(Database db)
        {
            if (db != null && !db.Clayer.IsNull) Layer = ((SymbolTableRecord)db.Clayer.Target).Name;
        }

        /// <summary>The point of this entity nearest to p, for picking by point; null if it has no geometry to pick.</summary>
        internal virtual Geometry.Point3d? NearestPoint(Geometry.Point3d p) => null;

        /// <summary>This entity's value for a DXF group code that selection filters test (0, 8, 62 and 1001 are handled by the filter).</summary>
        internal virtual object FilterValue(int code) => null;
    }
}
