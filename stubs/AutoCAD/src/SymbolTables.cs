// Stand-in for the CAD host's symbol tables: blocks (model space holds the drawing's entities),
// layers, text styles, linetypes, registered applications and dimension styles.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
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

        /// <summary>Takes a record into the table that is in the database already.</summary>
        internal void Adopt(ObjectId id) => records.Add(id);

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
        public bool HasAttributeDefinitions => this.Cast<ObjectId>().Any(id => id.Target is AttributeDefinition);

        public ObjectId AppendEntity(Entity entity)
        {
            if (database == null) throw new Exception(ErrorStatus.NotInDatabase);
            var id = database.AddObject(entity, ObjectId);
            entities.Add(id);
            return id;
        }

        public BlockTableRecordEnumerator GetEnumerator() => new BlockTableRecordEnumerator(entities.Where(e => !e.IsErased && e.IsValid).ToList());
        IEnumerator<ObjectId> IEnumerable<ObjectId>.GetEnumerator() => GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>Takes an entity out of this block, as when a block is redefined.</summary>
        internal void RemoveEntity(ObjectId id) => entities.Remove(id);

        internal void Adopt(ObjectId id) => entities.Add(id);

        public static ObjectId GetBlockModelSpaceId(Database db) => ((BlockTable)db.BlockTableId.Target)[ModelSpace];
        public static ObjectId GetBlockPaperSpaceId(Database db) => ((BlockTable)db.BlockTableId.Target)[PaperSpace];
    }

    public sealed class BlockTableRecordEnumerator : IEnumerator<ObjectId>
    {
        private readonly List<ObjectId> ids;
        private int index = -1;

        internal BlockTableRecordEnumerator(List<ObjectId> ids) { this.ids = ids; }

        public ObjectId Current => ids[index];
        object IEnumerator.Current => Current;
        public bool MoveNext() => ++index < ids.Count;
        public void Reset() => index = -1;
        public void Dispose() { }
    }

    [DxfName("LAYER")]
    public class LayerTable : SymbolTable { }

    [DxfName("LAYER")]
    public class LayerTableRecord : SymbolTableRecord
    {
        public string Description { get; set; } = "";
        public Colors.Color Color { get; set; } = Colors.Color.FromColorIndex(Colors.ColorMethod.ByAci, 7);
        public LineWeight LineWeight { get; set; } = LineWeight.ByLineWeightDefault;

        /// <summary>The layer's linetype; Continuous unless set.</summary>
        public ObjectId LinetypeObjectId
        {
            get => linetype.IsNull && database != null ? ((LinetypeTable)database.LinetypeTableId.Target)["Continuous"] : linetype;
            set => linetype = value;
        }

        private ObjectId linetype;
    }

    [DxfName("STYLE")]
    public class TextStyleTable : SymbolTable { }

    [DxfName("STYLE")]
    public class TextStyleTableRecord : SymbolTableRecord
    {
        public string FileName { get; set; } = "txt";
    }

    [DxfName("LTYPE")]
    public class LinetypeTable : SymbolTable { }

    [DxfName("LTYPE")]
    public class LinetypeTableRecord : SymbolTableRecord
    {
        private List<double> dashes = new List<double>();
        private List<string> shapes = new List<string>();
        private List<string> texts = new List<string>();

        public int NumDashes => dashes.Count;

        /// <summary>The number of the shape a dash draws, read from the shape file in its source (.shp) form; 0 for none or for text.</summary>
        public int ShapeNumberAt(int index)
        {
            if (index < 0 || index >= dashes.Count) throw new Exception(ErrorStatus.InvalidIndex);
            if (shapes[index] == null) return 0;
            var parts = shapes[index].Split('|');
            var file = HostApplicationServices.Current.FindFile(System.IO.Path.ChangeExtension(parts[0], ".shp"), database, FindFileHint.CompiledShapeFile);
            foreach (var line in System.IO.File.ReadAllLines(file))
            {
                var f = line.Split(',');
                if (line.StartsWith("*") && f.Length > 2 && string.Equals(f[2].Trim(), parts[1], StringComparison.OrdinalIgnoreCase))
                    return int.Parse(f[0].Substring(1).Trim(), System.Globalization.CultureInfo.InvariantCulture);
            }
            throw new Exception(ErrorStatus.InvalidInput, "Shape " + parts[1] + " not in " + file);
        }

        /// <summary>Adds a dash; a shape is given as "shapefile|shapename".</summary>
        internal void AddDash(double length, string shape, string text)
        {
            dashes.Add(length);
            shapes.Add(shape);
            texts.Add(text);
        }
    }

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


        /// <summary>A new entity lies on the current layer of the working drawing, as in the host.</summary>
        protected Entity() => SetDatabaseDefaults(HostApplicationServices.WorkingDatabase);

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

        /// <summary>Points whose bounding box is this entity's extents; none when it has no extents.</summary>
        internal virtual IEnumerable<Geometry.Point3d> ExtentPoints() => Enumerable.Empty<Geometry.Point3d>();

        /// <summary>The straight and circular pieces that IntersectWith works on.</summary>
        internal virtual IEnumerable<Segment> IntersectionSegments() => Enumerable.Empty<Segment>();

        private Colors.Color trueColor;
        private List<HyperLink> hyperlinks = new List<HyperLink>();

        /// <summary>The colour: by layer, by block, an index or a true colour (kept beside its nearest index).</summary>
        public Colors.Color Color
        {
            get => trueColor != null && trueColor.ColorIndex == ColorIndex ? trueColor : Colors.Color.FromColorIndex(Colors.ColorMethod.ByAci, (short)ColorIndex);
            set
            {
                ColorIndex = value.ColorIndex;
                trueColor = value.IsByColor ? value : null;
            }
        }

        public ObjectId LinetypeId
        {
            get => database == null ? ObjectId.Null : ((LinetypeTable)database.LinetypeTableId.Target)[Linetype];
            set => Linetype = ((SymbolTableRecord)value.Target).Name;
        }

        public double LinetypeScale { get; set; } = 1.0;
        public LineWeight LineWeight { get; set; } = LineWeight.ByLayer;
        public HyperLinkCollection Hyperlinks => new HyperLinkCollection(hyperlinks = hyperlinks ?? new List<HyperLink>());

        public void SetLayerId(ObjectId newValue, bool doSubents) => LayerId = newValue;
        public void Highlight() { }
        public void Unhighlight() { }
        public void RecordGraphicsModified(bool setModified) { }

        public Extents3d GeometricExtents => CurveGeometry.Extents(ExtentPoints());

        public Extents3d? Bounds => ExtentPoints().Any() ? GeometricExtents : (Extents3d?)null;

        /// <summary>Moves, turns or scales the entity in place.</summary>
        public virtual void TransformBy(Geometry.Matrix3d transform) => throw new Exception(ErrorStatus.NotApplicable);

        /// <summary>Breaks the entity into simpler ones, not in any database.</summary>
        public virtual void Explode(DBObjectCollection entitySet) => throw new Exception(ErrorStatus.NotApplicable);

        public void IntersectWith(Entity entityPointer, Intersect intersectType, Geometry.Plane projectionPlane, Geometry.Point3dCollection points, IntPtr thisGraphicSystemMarker, IntPtr otherGraphicSystemMarker) =>
            Intersections(entityPointer, intersectType, points, true);

        public void IntersectWith(Entity entityPointer, Intersect intersectType, Geometry.Point3dCollection points, long thisGraphicSystemMarker, long otherGraphicSystemMarker) =>
            Intersections(entityPointer, intersectType, points, false);

        public void IntersectWith(Entity entityPointer, Intersect intersectType, Geometry.Plane projectionPlane, Geometry.Point3dCollection points, long thisGraphicSystemMarker, long otherGraphicSystemMarker) =>
            Intersections(entityPointer, intersectType, points, true);

        /// <summary>
        /// Adds where the two entities cross in the XY projection, in order along this one; not
        /// projected, only where they also meet in height.
        /// </summary>
        private void Intersections(Entity other, Intersect type, Geometry.Point3dCollection points, bool projected)
        {
            bool extendThis = type == Intersect.ExtendThis || type == Intersect.ExtendBoth;
            bool extendOther = type == Intersect.ExtendArgument || type == Intersect.ExtendBoth;
            var found = new List<KeyValuePair<double, Geometry.Point3d>>();
            foreach (var a in IntersectionSegments())
                foreach (var b in other.IntersectionSegments())
                    foreach (var hit in a.Crossings(b, extendThis, extendOther))
                        if (projected || Math.Abs(b.PointAt(b.Closest(hit.Value, true)).Z - hit.Value.Z) < 1e-9)
                            found.Add(new KeyValuePair<double, Geometry.Point3d>(a.ParamAt(hit.Key), hit.Value));
            foreach (var hit in found.OrderBy(h => h.Key))
                if (!points.Cast<Geometry.Point3d>().Any(p => p.DistanceTo(hit.Value) < 1e-9)) points.Add(hit.Value);
        }

        /// <summary>This entity's value for a DXF group code that selection filters test (0, 8, 62 and 1001 are handled by the filter).</summary>
        internal virtual object FilterValue(int code) => null;
    }
}
