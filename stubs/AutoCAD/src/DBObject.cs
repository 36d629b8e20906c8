// Stand-in for the CAD host's object model roots: RXObject/RXClass, ObjectId, Handle and DBObject with
// xdata and extension dictionaries. Objects live in memory in their Database.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Runtime;
using Exception = Autodesk.AutoCAD.Runtime.Exception;

namespace Autodesk.AutoCAD.Runtime
{
    public class DisposableWrapper : IDisposable
    {
        [NonSerialized] private bool isDisposed;
        public bool IsDisposed => isDisposed;
        public virtual void Dispose() { isDisposed = true; }

        /// <summary>A managed wrapper for a native object: there are no native objects here (the native modules are absent).</summary>
        public static DisposableWrapper Create(Type type, IntPtr unmanagedPointer, bool autoDelete) =>
            throw new Exception(ErrorStatus.NotApplicable, "No native object at " + unmanagedPointer);
    }

    public class RXObject : DisposableWrapper
    {
        public static RXClass GetClass(Type type) => RXClass.GetClass(type);
        public RXClass GetRXClass() => RXClass.GetClass(GetType());
    }

    /// <summary>Runtime class of an object: its C++-style name and DXF name.</summary>
    public sealed class RXClass
    {
        private static readonly Dictionary<Type, RXClass> classes = new Dictionary<Type, RXClass>();
        private readonly Type type;

        private RXClass(Type type) { this.type = type; }

        public static RXClass GetClass(Type type)
        {
            lock (classes)
            {
                if (!classes.TryGetValue(type, out var c)) classes[type] = c = new RXClass(type);
                return c;
            }
        }

        public string Name => "AcDb" + type.Name;
        public string DxfName =>
            (type.GetCustomAttributes(typeof(DxfNameAttribute), false).FirstOrDefault() as DxfNameAttribute)?.Name ?? type.Name.ToUpperInvariant();
        public override string ToString() => Name;
    }

    /// <summary>The DXF name of a stand-in class, as selection filters and ObjectClass.DxfName see it.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    internal sealed class DxfNameAttribute : Attribute
    {
        public DxfNameAttribute(string name) { Name = name; }
        public string Name { get; }
    }
}

namespace Autodesk.AutoCAD.GraphicsInterface
{
    public abstract class Drawable : RXObject
    {
    }
}

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum OpenMode { ForRead = 0, ForWrite = 1, ForNotify = 2 }

    public struct Handle : IEquatable<Handle>
    {
        public Handle(long value) { Value = value; }
        public long Value { get; }
        public bool Equals(Handle other) => Value == other.Value;
        public override bool Equals(object obj) => obj is Handle h && Equals(h);
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value.ToString("X");
    }

    public struct ObjectId : IEquatable<ObjectId>, IComparable<ObjectId>
    {
        internal readonly DBObject Target;

        internal ObjectId(DBObject target) { Target = target; }

        public static ObjectId Null => default(ObjectId);
        public bool IsNull => Target == null;
        public bool IsValid => Target?.database != null;
        public bool IsErased => Target != null && Target.erased;
        /// <summary>
        /// This stub looks only at the object's own erased flag, unlike AutoCAD, where an object
        /// also counts as effectively erased when an owner up its chain is erased.
        /// </summary>
        public bool IsEffectivelyErased => IsErased;
        public Handle Handle => new Handle(Target?.handle ?? 0);
        public Database Database => Target?.database;
        public RXClass ObjectClass => Target == null ? null : RXClass.GetClass(Target.GetType());

        public bool Equals(ObjectId other) => ReferenceEquals(Target, other.Target);
        public override bool Equals(object obj) => obj is ObjectId o && Equals(o);
        public override int GetHashCode() => Target == null ? 0 : System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(Target);
        public int CompareTo(ObjectId other) => (Target?.handle ?? 0).CompareTo(other.Target?.handle ?? 0);
        public static bool operator ==(ObjectId a, ObjectId b) => a.Equals(b);
        public static bool operator !=(ObjectId a, ObjectId b) => !a.Equals(b);
        public override string ToString() => "(" + (Target?.handle ?? 0) + ")";
    }

    public class ObjectIdCollection : List<ObjectId>
    {
        public ObjectIdCollection() { }
    }

    public abstract class DBObject : GraphicsInterface.Drawable
    {
        [NonSerialized] internal Database database;
        [NonSerialized] internal long handle;
        [NonSerialized] internal OpenMode openMode = OpenMode.ForWrite;
        internal ObjectId ownerId;
        internal bool erased;
        internal List<TypedValue> xdata = new List<TypedValue>();
        internal ObjectId extensionDictionary;

        public ObjectId ObjectId => database == null ? ObjectId.Null : new ObjectId(this);
        public ObjectId Id => ObjectId;
        public Handle Handle => new Handle(handle);
        public Database Database => database;
        public ObjectId OwnerId => ownerId;
        public bool IsErased => erased;
        /// <summary>
        /// This stub always gives false, unlike AutoCAD, where the flag is true while an undo is
        /// restoring the object.
        /// </summary>
        public bool IsUndoing => false;
        public bool IsWriteEnabled => openMode == OpenMode.ForWrite;
        public ObjectId ExtensionDictionary => extensionDictionary;

        public void UpgradeOpen() { openMode = OpenMode.ForWrite; }

        public void Erase() => Erase(true);

        public virtual void Erase(bool erasing)
        {
            if (database == null) throw new Exception(ErrorStatus.NotInDatabase);
            erased = erasing;
            database.RaiseErased(this, erasing);
        }

        public void CreateExtensionDictionary()
        {
            if (database == null) throw new Exception(ErrorStatus.NotInDatabase);
            if (!extensionDictionary.IsNull) return;
            var dict = new DBDictionary();
            extensionDictionary = database.AddObject(dict, ObjectId);
        }

        /// <summary>All xdata, each application's group starting with its 1001 name; null when there is none.</summary>
        public ResultBuffer XData
        {
            get => xdata.Count == 0 ? null : new ResultBuffer(xdata.ToArray());
            set
            {
                if (value == null) return;
                foreach (var group in SplitByApplication(value.AsArray().Select(v => v.Stored()).ToArray()))
                {
                    var app = (string)group[0].Value;
                    if (database != null && !database.HasRegApp(app)) throw new Exception(ErrorStatus.RegappIdNotFound);
                    var existing = SplitByApplication(xdata.ToArray()).Where(g => !SameApp(g, app)).ToList();
                    // A text value given as null is kept as an empty text, as the host stores it.
                    if (group.Count > 1) existing.Add(group.Select(v => v.Value == null && v.TypeCode >= 1000 && v.TypeCode <= 1003 ? new TypedValue(v.TypeCode, "") : v).ToList());
                    xdata = existing.SelectMany(g => g).ToList();
                }
            }
        }

        public ResultBuffer GetXDataForApplication(string applicationName)
        {
            var group = SplitByApplication(xdata.ToArray()).FirstOrDefault(g => SameApp(g, applicationName));
            return group == null ? null : new ResultBuffer(group.ToArray());
        }

        private static bool SameApp(List<TypedValue> group, string app) =>
            string.Equals((string)group[0].Value, app, StringComparison.OrdinalIgnoreCase);

        private static List<List<TypedValue>> SplitByApplication(TypedValue[] values)
        {
            var groups = new List<List<TypedValue>>();
            foreach (var v in values)
            {
                if (v.TypeCode == (short)DxfCode.ExtendedDataRegAppName) groups.Add(new List<TypedValue>());
                else if (groups.Count == 0) throw new Exception(ErrorStatus.InvalidXDataInput);
                groups[groups.Count - 1].Add(v);
            }
            return groups;
        }

        /// <summary>Called when the object has joined a database, to bring in what it owns.</summary>
        internal virtual void AddedToDatabase() { }

        /// <summary>A copy of this object that is not in any database.</summary>
        public virtual object Clone()
        {
            var copy = (DBObject)ObjectState.DeepCopy(this, cloneRoot: true);
            copy.database = null;
            copy.handle = 0;
            copy.ownerId = ObjectId.Null;
            copy.extensionDictionary = ObjectId.Null;
            return copy;
        }
    }
}
