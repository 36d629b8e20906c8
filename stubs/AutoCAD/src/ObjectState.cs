// Part of the CAD host stand-in: copies the state of database objects field by field, so that a
// transaction can put back what it opened when it aborts, and Clone can copy an object.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Autodesk.AutoCAD.DatabaseServices
{
    internal static class ObjectState
    {
        private static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        /// <summary>The instance fields of a type and its bases that make up its state ([NonSerialized] ones left out).</summary>
        public static FieldInfo[] Fields(Type type)
        {
            lock (fieldCache)
            {
                if (fieldCache.TryGetValue(type, out var fields)) return fields;
                var list = new List<FieldInfo>();
                for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    list.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(f => !f.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(f.FieldType)));
                }
                return fieldCache[type] = list.ToArray();
            }
        }

        /// <summary>Clean field name: an auto-property's backing field goes by its property's name.</summary>
        public static string Name(FieldInfo f) =>
            f.Name.StartsWith("<") ? f.Name.Substring(1, f.Name.IndexOf('>') - 1) : f.Name;

        public static object[] Snapshot(DBObject obj) =>
            Fields(obj.GetType()).Select(f => DeepCopy(f.GetValue(obj), false)).ToArray();

        public static void Restore(DBObject obj, object[] state)
        {
            var fields = Fields(obj.GetType());
            for (int i = 0; i < fields.Length; i++) fields[i].SetValue(obj, state[i]);
        }

        /// <summary>
        /// Copies a value: collections and plain objects are copied deeply; other database objects
        /// referred to are kept as they are, unless the value is the object being cloned.
        /// </summary>
        public static object DeepCopy(object value, bool cloneRoot = false) =>
            Copy(value, cloneRoot, new Dictionary<object, object>(new ReferenceComparer()));

        private static object Copy(object value, bool cloneDbObject, Dictionary<object, object> seen)
        {
            if (value == null || value is string || value is Type || value.GetType().IsPrimitive || value.GetType().IsEnum) return value;
            if (value is DBObject && !cloneDbObject) return value;
            if (seen.TryGetValue(value, out var done)) return done;
            var type = value.GetType();
            if (value is Array array)
            {
                var copy = (Array)array.Clone();
                seen[value] = copy;
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Copy(array.GetValue(i), false, seen), i);
                return copy;
            }
            if (value is IList list && type.GetConstructor(Type.EmptyTypes) != null)
            {
                var copy = (IList)Activator.CreateInstance(type);
                seen[value] = copy;
                foreach (var item in list) copy.Add(Copy(item, false, seen));
                CopyFields(value, copy, seen, type.Assembly == typeof(object).Assembly);
                return copy;
            }
            if (value is IDictionary dict && type.GetConstructor(Type.EmptyTypes) != null)
            {
                var copy = (IDictionary)Activator.CreateInstance(type);
                seen[value] = copy;
                foreach (DictionaryEntry e in dict) copy[e.Key] = Copy(e.Value, false, seen);
                return copy;
            }
            if (type.Assembly == typeof(object).Assembly) return value;
            var clone = type.IsValueType ? value : System.Runtime.Serialization.FormatterServices.GetUninitializedObject(type);
            if (!type.IsValueType) seen[value] = clone;
            CopyFields(value, clone, seen, false);
            return clone;
        }

        private static void CopyFields(object from, object to, Dictionary<object, object> seen, bool skip)
        {
            if (skip) return;
            for (var t = from.GetType(); t != null && t != typeof(object) && t.Assembly != typeof(object).Assembly; t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var v = f.GetValue(from);
                    f.SetValue(to, f.IsNotSerialized ? v : Copy(v, false, seen));
                }
            }
        }

        private sealed class ReferenceComparer : IEqualityComparer<object>
        {
            public new bool Equals(object a, object b) => ReferenceEquals(a, b);
            public int GetHashCode(object o) => RuntimeHelpers.GetHashCode(o);
        }
    }
}
