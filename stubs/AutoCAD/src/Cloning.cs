// Part of the CAD host stand-in: the drawing database's Insert (a drawing's model space copied in
// as a block definition), its header variables, linetype files and object events.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.Runtime;
using Exception = Autodesk.AutoCAD.Runtime.Exception;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class ObjectEventArgs : EventArgs
    {
        public ObjectEventArgs(DBObject dbObject) { DBObject = dbObject; }
        public DBObject DBObject { get; }
    }

    public delegate void ObjectEventHandler(object sender, ObjectEventArgs e);

    public class ObjectErasedEventArgs : EventArgs
    {
        public ObjectErasedEventArgs(DBObject dbObject) { DBObject = dbObject; }
        public DBObject DBObject { get; }
    }

    public delegate void ObjectErasedEventHandler(object sender, ObjectErasedEventArgs e);

    /// <summary>Password and signature settings a drawing is saved with; the stand-in's drawings have none.</summary>
    public sealed class SecurityParameters { }

    public sealed partial class Database
    {
        private short pdmode;
        private double pdsize;
        private bool orthomode, plinegen;
        private ObjectId textstyle;

        public event ObjectEventHandler ObjectModified;
        public event ObjectErasedEventHandler ObjectErased;

        internal bool WatchesModifications => ObjectModified != null;
        internal void RaiseModified(DBObject obj) => ObjectModified?.Invoke(this, new ObjectEventArgs(obj));
        /// <summary>
        /// The erased flag is dropped: this stub's event args carry only the object, while
        /// AutoCAD's ObjectErasedEventArgs also has an Erased property that tells an erase from an
        /// unerase.
        /// </summary>
        internal void RaiseErased(DBObject obj, bool erased) => ObjectErased?.Invoke(this, new ObjectErasedEventArgs(obj));

        /// <summary>How the drawing is protected when saved: not at all here.</summary>
        public SecurityParameters SecurityParameters => new SecurityParameters();

        public int Pdmode { get => pdmode; set => pdmode = (short)value; }
        public double Pdsize { get => pdsize; set => pdsize = value; }
        public bool Orthomode { get => orthomode; set => orthomode = value; }
        public bool Plinegen { get => plinegen; set => plinegen = value; }

        /// <summary>The current text style; Standard unless set.</summary>
        public ObjectId Textstyle
        {
            get => textstyle.IsNull ? ((TextStyleTable)textStyleTableId.Target)["Standard"] : textstyle;
            set => textstyle = value;
        }

        public ObjectId LayoutDictionaryId
        {
            get
            {
                var nod = (DBDictionary)namedObjectsDictionaryId.Target;
                return nod.Contains("ACAD_LAYOUT") ? nod.GetAt("ACAD_LAYOUT") : ObjectId.Null;
            }
        }

        /// <summary>
        /// Copies the model space of another drawing into this one as the block definition of the given
        /// name (an existing definition of that name is redefined). Layers, styles, linetypes, registered
        /// applications and blocks that this drawing lacks come along; those it has are kept.
        /// </summary>
        public ObjectId Insert(string blockName, Database dataBase, bool preserveSourceDatabase)
        {
            // preserveSourceDatabase is never read, so the source's objects are always copied and
            // the source drawing is left as it was; AutoCAD may take objects out of a source that
            // is not preserved.
            if (dataBase == null || dataBase == this) throw new Exception(ErrorStatus.InvalidInput);
            var bt = (BlockTable)blockTableId.Target;
            BlockTableRecord target;
            if (bt.Has(blockName))
            {
                target = (BlockTableRecord)bt[blockName].Target;
                foreach (ObjectId id in target.Cast<ObjectId>().ToList())
                {
                    id.Target.erased = true;
                    target.RemoveEntity(id);
                }
            }
            else
            {
                target = new BlockTableRecord { Name = blockName };
                bt.Add(target);
            }
            var map = new Dictionary<DBObject, ObjectId>();
            var pairs = new[]
            {
                new[] { dataBase.blockTableId, blockTableId }, new[] { dataBase.layerTableId, layerTableId },
                new[] { dataBase.textStyleTableId, textStyleTableId }, new[] { dataBase.linetypeTableId, linetypeTableId },
                new[] { dataBase.regAppTableId, regAppTableId }, new[] { dataBase.dimStyleTableId, dimStyleTableId },
                new[] { dataBase.namedObjectsDictionaryId, namedObjectsDictionaryId }
            };
            foreach (var p in pairs) if (!p[0].IsNull) map[p[0].Target] = p[1];
            var sourceModel = BlockTableRecord.GetBlockModelSpaceId(dataBase);
            map[sourceModel.Target] = target.ObjectId;
            map[BlockTableRecord.GetBlockPaperSpaceId(dataBase).Target] = BlockTableRecord.GetBlockPaperSpaceId(this);
            foreach (var p in pairs.Take(6))
            {
                var table = (SymbolTable)p[1].Target;
                foreach (ObjectId rec in (SymbolTable)p[0].Target)
                {
                    if (map.ContainsKey(rec.Target)) continue;
                    var name = ((SymbolTableRecord)rec.Target).Name;
                    if (table.Has(name)) map[rec.Target] = table[name];
                    else table.Adopt(CloneFrom(rec, dataBase, map));
                }
            }
            foreach (ObjectId id in (BlockTableRecord)sourceModel.Target) target.Adopt(CloneFrom(id, dataBase, map));
            return target.ObjectId;
        }

        /// <summary>A copy in this database of an object of another, with its references followed: what it refers to in the source is copied too, once.</summary>
        private ObjectId CloneFrom(ObjectId id, Database source, Dictionary<DBObject, ObjectId> map)
        {
            if (id.IsNull || id.Target.database != source) return id;
            if (map.TryGetValue(id.Target, out var done)) return done;
            var copy = (DBObject)ObjectState.DeepCopy(id.Target, cloneRoot: true);
            copy.database = null;
            var newId = AddObject(copy, ObjectId.Null);
            map[id.Target] = newId;
            foreach (var f in ObjectState.Fields(copy.GetType())) f.SetValue(copy, Remap(f.GetValue(copy), i => CloneFrom(i, source, map)));
            return newId;
        }

        private static object Remap(object value, Func<ObjectId, ObjectId> map)
        {
            if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum || value is DBObject || value is Type) return value;
            if (value is ObjectId id) return map(id);
            if (value is IList list)
            {
                for (int i = 0; i < list.Count; i++) list[i] = Remap(list[i], map);
                return value;
            }
            if (value is IDictionary dict)
            {
                foreach (var k in dict.Keys.Cast<object>().ToList()) dict[k] = Remap(dict[k], map);
                return value;
            }
            var type = value.GetType();
            if (type.Assembly == typeof(object).Assembly) return value;
            for (var t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(f.FieldType)) f.SetValue(value, Remap(f.GetValue(value), map));
            return value;
        }

        /// <summary>
        /// Loads linetypes from a linetype file found on the support path ("*" for all of them):
        /// lines "*NAME,description" followed by "A,dash,dash,...", where a dash may be a shape or
        /// text in brackets. A name already in the drawing is left as it is.
        /// </summary>
        public void LoadLineTypeFile(string ltName, string filename)
        {
            var path = HostApplicationServices.Current.FindFile(filename, this, FindFileHint.Default);
            var table = (LinetypeTable)linetypeTableId.Target;
            var lines = File.ReadAllLines(path);
            bool any = false;
            for (int i = 0; i < lines.Length; i++)
            {
                var line = lines[i].Trim();
                if (!line.StartsWith("*")) continue;
                int comma = line.IndexOf(',');
                var name = (comma < 0 ? line.Substring(1) : line.Substring(1, comma - 1)).Trim();
                if (ltName != "*" && !EditorInput.SelectionFilter.WildcardMatch(name, ltName)) continue;
                any = true;
                if (table.Has(name)) continue;
                var rec = new LinetypeTableRecord { Name = name };
                var pattern = i + 1 < lines.Length ? lines[i + 1].Trim() : "";
                foreach (var part in SplitPattern(pattern).Skip(1))
                {
                    var p = part.Trim();
                    if (p.StartsWith("["))
                    {
                        var inner = p.Trim('[', ']').Split(',');
                        bool text = inner[0].Trim().StartsWith("\"");
                        rec.AddDash(0, text ? null : (inner.Length > 1 ? inner[1].Trim() : "") + "|" + inner[0].Trim(), text ? inner[0].Trim().Trim('"') : null);
                    }
                    else if (double.TryParse(p, NumberStyles.Float, CultureInfo.InvariantCulture, out var dash)) rec.AddDash(dash, null, null);
                }
                table.Add(rec);
            }
            if (!any) throw new Exception(ErrorStatus.UndefinedLineType, ltName);
        }

        private static IEnumerable<string> SplitPattern(string pattern)
        {
            int depth = 0, start = 0;
            for (int i = 0; i <= pattern.Length; i++)
            {
                if (i == pattern.Length || pattern[i] == ',' && depth == 0)
                {
                    yield return pattern.Substring(start, i - start);
                    start = i + 1;
                }
                else if (pattern[i] == '[') depth++;
                else if (pattern[i] == ']') depth--;
            }
        }
    }
}
