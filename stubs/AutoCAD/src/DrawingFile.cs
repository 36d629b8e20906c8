// Part of the CAD host stand-in: its own plain text drawing format. One line per database object:
// handle, type and fields (name=value); object references are written as #handle. DUMP prints the
// entities of model space in the same form.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using Autodesk.AutoCAD.Runtime;
using Exception = Autodesk.AutoCAD.Runtime.Exception;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public static class DrawingFile
    {
        private const string Magic = "ACADSTUB-DRAWING 1";

        internal static void Save(Database db, string path)
        {
            var sb = new StringBuilder();
            sb.AppendLine(Magic);
            sb.AppendLine("HANDSEED " + db.handseed.ToString("X"));
            sb.AppendLine(string.Join(" ", "ROOTS", H(db.namedObjectsDictionaryId), H(db.blockTableId), H(db.layerTableId),
                H(db.textStyleTableId), H(db.linetypeTableId), H(db.regAppTableId), H(db.dimStyleTableId), H(db.Clayer)));
            foreach (var obj in db.AllObjects) sb.AppendLine(Line(obj));
            // Saved files are text in this stub's own form, which the host cannot open as
            // drawings, since it reads DWG and DXF.
            File.WriteAllText(path, sb.ToString(), Encoding.UTF8);
        }

        private static string H(ObjectId id) => id.Handle.Value.ToString("X");

        /// <summary>One object as a line: handle, type name and its fields.</summary>
        public static string Line(DBObject obj)
        {
            var sb = new StringBuilder();
            sb.Append(obj.Handle).Append(' ').Append(obj.GetType().FullName);
            foreach (var f in ObjectState.Fields(obj.GetType()))
            {
                sb.Append(' ').Append(ObjectState.Name(f)).Append('=');
                Encode(sb, f.GetValue(obj), f.FieldType);
            }
            return sb.ToString();
        }

        internal static void Load(Database db, string path)
        {
            var lines = File.ReadAllLines(path);
            // Only files that start with this stub's header line load, so a DWG file written by
            // the host is refused here with BadDwgFile.
            if (lines.Length < 3 || lines[0] != Magic) throw new Exception(ErrorStatus.BadDwgFile, path);
            db.objects.Clear();
            db.handseed = long.Parse(lines[1].Substring(9), NumberStyles.HexNumber);
            var parsed = new List<KeyValuePair<DBObject, string>>();
            foreach (var line in lines.Skip(3).Where(l => l.Length > 0))
            {
                var parts = line.Split(new[] { ' ' }, 3);
                var type = FindType(parts[1]);
                var obj = New(type);
                obj.database = db;
                obj.handle = long.Parse(parts[0], NumberStyles.HexNumber);
                db.objects[obj.handle] = obj;
                parsed.Add(new KeyValuePair<DBObject, string>(obj, parts.Length > 2 ? parts[2] : ""));
            }
            foreach (var p in parsed)
            {
                var fields = ObjectState.Fields(p.Key.GetType());
                var reader = new Reader(p.Value, db);
                while (!reader.End)
                {
                    var name = reader.Name();
                    // A field the stand-in no longer has is passed over; one the file lacks keeps its start value.
                    var f = fields.FirstOrDefault(x => ObjectState.Name(x) == name);
                    if (f == null) reader.SkipValue();
                    else f.SetValue(p.Key, reader.Value(f.FieldType));
                }
                p.Key.openMode = OpenMode.ForWrite;
            }
            var roots = lines[2].Split(' ').Skip(1).Select(h => Id(db, h)).ToArray();
            db.namedObjectsDictionaryId = roots[0];
            db.blockTableId = roots[1];
            db.layerTableId = roots[2];
            db.textStyleTableId = roots[3];
            db.linetypeTableId = roots[4];
            db.regAppTableId = roots[5];
            db.dimStyleTableId = roots[6];
            db.Clayer = roots[7];
        }

        /// <summary>A new object as its own constructor makes it, so that fields a file lacks have their start values.</summary>
        private static DBObject New(Type type)
        {
            try
            {
                if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                    return (DBObject)Activator.CreateInstance(type, true);
            }
            catch (TargetInvocationException)
            {
            }
            return (DBObject)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(type);
        }

        private static ObjectId Id(Database db, string hex)
        {
            var h = long.Parse(hex, NumberStyles.HexNumber);
            return db.objects.TryGetValue(h, out var o) ? new ObjectId(o) : ObjectId.Null;
        }

        private static Type FindType(string name) =>
            Type.GetType(name) ?? typeof(DBObject).Assembly.GetType(name) ??
            AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t != null) ??
            throw new Exception(ErrorStatus.BadDwgFile, "Unknown type " + name);

        private static void Encode(StringBuilder sb, object value, Type declared)
        {
            if (value == null) { sb.Append('~'); return; }
            var type = value.GetType();
            if (type != declared && !(declared.IsGenericType && declared.GetGenericTypeDefinition() == typeof(Nullable<>)))
                sb.Append('!').Append(type.FullName).Append('!');
            switch (value)
            {
                case string s:
                    sb.Append('"');
                    foreach (var c in s)
                    {
                        if (c == '"' || c == '\\') sb.Append('\\').Append(c);
                        else if (c == '\n') sb.Append("\\n");
                        else if (c == '\r') sb.Append("\\r");
                        else if (c == '\t') sb.Append("\\t");
                        else sb.Append(c);
                    }
                    sb.Append('"');
                    return;
                case ObjectId id:
                    sb.Append('#').Append(id.Handle);
                    return;
                case DBObject o:
                    sb.Append('#').Append(o.Handle);
                    return;
                case Enum e:
                    sb.Append(Convert.ToInt64(e, CultureInfo.InvariantCulture));
                    return;
                case IFormattable f when type.IsPrimitive || value is decimal || value is DateTime:
                    sb.Append(f.ToString(type == typeof(double) || type == typeof(float) ? "R" : value is DateTime ? "o" : null, CultureInfo.InvariantCulture));
                    return;
                case bool b:
                    sb.Append(b ? "true" : "false");
                    return;
                case char ch:
                    sb.Append((int)ch);
                    return;
                case IDictionary d:
                    sb.Append('{');
                    var args = type.IsGenericType ? type.GetGenericArguments() : new[] { typeof(object), typeof(object) };
                    bool firstEntry = true;
                    foreach (DictionaryEntry e in d)
                    {
                        if (!firstEntry) sb.Append(',');
                        firstEntry = false;
                        Encode(sb, e.Key, args[0]);
                        sb.Append(':');
                        Encode(sb, e.Value, args[1]);
                    }
                    sb.Append('}');
                    return;
                case IList list:
                    sb.Append('[');
                    var itemType = ItemType(type);
                    for (int i = 0; i < list.Count; i++)
                    {
                        if (i > 0) sb.Append(',');
                        Encode(sb, list[i], itemType);
                    }
                    sb.Append(']');
                    return;
            }
            sb.Append('(');
            bool first = true;
            foreach (var f in AllFields(type))
            {
                if (!first) sb.Append(',');
                first = false;
                Encode(sb, f.GetValue(value), f.FieldType);
            }
            sb.Append(')');
        }

        private static Type ItemType(Type listType) =>
            listType.IsArray ? listType.GetElementType() :
            listType.GetInterfaces().Concat(new[] { listType })
                .FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IList<>))?.GetGenericArguments()[0] ?? typeof(object);

        private static IEnumerable<FieldInfo> AllFields(Type type)
        {
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                list.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(f => !f.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(f.FieldType)));
            return list;
        }

        private sealed class Reader
        {
            private readonly string s;
            private readonly Database db;
            private int pos;

            public Reader(string s, Database db) { this.s = s; this.db = db; }

            public bool End { get { Skip(); return pos >= s.Length; } }

            private void Skip() { while (pos < s.Length && s[pos] == ' ') pos++; }

            public string Name()
            {
                Skip();
                int eq = s.IndexOf('=', pos);
                var name = s.Substring(pos, eq - pos);
                pos = eq + 1;
                return name;
            }

            /// <summary>Passes over one value, whatever its type.</summary>
            public void SkipValue()
            {
                int depth = 0;
                while (pos < s.Length)
                {
                    char c = s[pos];
                    if (c == '"')
                    {
                        for (pos++; s[pos] != '"'; pos++) if (s[pos] == '\\') pos++;
                    }
                    else if (c == '!') pos = s.IndexOf('!', pos + 1);
                    else if (c == '(' || c == '[' || c == '{') depth++;
                    else if (c == ')' || c == ']' || c == '}') depth--;
                    else if (c == ' ' && depth == 0) return;
                    pos++;
                }
            }

            private string Token()
            {
                int start = pos;
                while (pos < s.Length && " ,)]}:".IndexOf(s[pos]) < 0) pos++;
                return s.Substring(start, pos - start);
            }

            public object Value(Type type)
            {
                if (s[pos] == '~') { pos++; return null; }
                if (s[pos] == '!')
                {
                    int end = s.IndexOf('!', pos + 1);
                    type = FindType(s.Substring(pos + 1, end - pos - 1));
                    pos = end + 1;
                }
                var underlying = Nullable.GetUnderlyingType(type);
                if (underlying != null) type = underlying;
                if (type == typeof(string))
                {
                    var sb = new StringBuilder();
                    pos++;
                    while (s[pos] != '"')
                    {
                        if (s[pos] == '\\')
                        {
                            pos++;
                            sb.Append(s[pos] == 'n' ? '\n' : s[pos] == 'r' ? '\r' : s[pos] == 't' ? '\t' : s[pos]);
                        }
                        else sb.Append(s[pos]);
                        pos++;
                    }
                    pos++;
                    return sb.ToString();
                }
                if (type == typeof(ObjectId) || typeof(DBObject).IsAssignableFrom(type))
                {
                    pos++;
                    var id = Id(db, Token());
                    return type == typeof(ObjectId) ? (object)id : id.Target;
                }
                if (type == typeof(bool)) return Token() == "true";
                if (type == typeof(char)) return (char)int.Parse(Token(), CultureInfo.InvariantCulture);
                if (type.IsEnum) return Enum.ToObject(type, long.Parse(Token(), CultureInfo.InvariantCulture));
                if (type.IsPrimitive || type == typeof(decimal)) return Convert.ChangeType(Token(), type, CultureInfo.InvariantCulture);
                if (type == typeof(DateTime)) return DateTime.Parse(Token(), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                if (typeof(IDictionary).IsAssignableFrom(type))
                {
                    var d = (IDictionary)Activator.CreateInstance(type);
                    var args = type.IsGenericType ? type.GetGenericArguments() : new[] { typeof(object), typeof(object) };
                    pos++;
                    while (s[pos] != '}')
                    {
                        var k = Value(args[0]);
                        pos++;
                        d[k] = Value(args[1]);
                        if (s[pos] == ',') pos++;
                    }
                    pos++;
                    return d;
                }
                if (typeof(IList).IsAssignableFrom(type))
                {
                    var itemType = ItemType(type);
                    var items = new List<object>();
                    pos++;
                    while (s[pos] != ']')
                    {
                        items.Add(Value(itemType));
                        if (s[pos] == ',') pos++;
                    }
                    pos++;
                    if (type.IsArray)
                    {
                        var a = Array.CreateInstance(itemType, items.Count);
                        for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
                        return a;
                    }
                    var list = (IList)Activator.CreateInstance(type);
                    foreach (var item in items) list.Add(item);
                    return list;
                }
                var obj = System.Runtime.Serialization.FormatterServices.GetUninitializedObject(type);
                pos++;
                foreach (var f in AllFields(type))
                {
                    f.SetValue(obj, Value(f.FieldType));
                    if (s[pos] == ',') pos++;
                }
                pos++;
                return obj;
            }
        }
    }
}
