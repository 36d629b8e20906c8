// Part of the CAD host stand-in: the little Lisp of its command line. It reads forms, evaluates
// quote, setq, load, command, princ, list, setenv, getenv and handent, and calls the Lisp functions that
// plug-ins register, passing values as the host does (ResultBuffer of TypedValue).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using AcadStub;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using CoreApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace AcadHost
{
    public sealed class Symbol
    {
        public static readonly Symbol T = new Symbol("T");
        public Symbol(string name) { Name = name; }
        public string Name { get; }
        public override string ToString() => Name;
    }

    public class LispException : System.Exception
    {
        public LispException(string message) : base(message) { }
    }

    public sealed class Lisp
    {
        /// <summary>What (princ) returns: prints nothing.</summary>
        public static readonly object Quiet = new object();

        private readonly Func<string, Func<ResultBuffer, object>> findFunction;
        private readonly Action<string, IList<string>> runCommand;
        private readonly Dictionary<string, string> environment = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public Lisp(Func<string, Func<ResultBuffer, object>> findFunction, Action<string, IList<string>> runCommand)
        {
            this.findFunction = findFunction;
            this.runCommand = runCommand;
        }

        // ---- reading ----

        public static List<object> Read(string text)
        {
            int pos = 0;
            var forms = new List<object>();
            while (true)
            {
                SkipBlank(text, ref pos);
                if (pos >= text.Length) return forms;
                forms.Add(ReadForm(text, ref pos));
            }
        }

        private static void SkipBlank(string s, ref int pos)
        {
            while (pos < s.Length)
            {
                // A semicolon always ends the line as a comment here, so an inline AutoLISP
                // comment ;| ... |; drops any code after it on the same line, and leaves its later
                // lines to be read as code when it spans several lines. AutoLISP skips only up to
                // the closing |;.
                if (char.IsWhiteSpace(s[pos])) pos++;
                else if (s[pos] == ';') while (pos < s.Length && s[pos] != '\n') pos++;
                else break;
            }
        }

        private static object ReadForm(string s, ref int pos)
        {
            SkipBlank(s, ref pos);
            if (pos >= s.Length) throw new LispException("malformed list on input");
            char c = s[pos];
            if (c == '\'')
            {
                pos++;
                return new List<object> { new Symbol("quote"), ReadForm(s, ref pos) };
            }
            if (c == '(')
            {
                pos++;
                var list = new List<object>();
                while (true)
                {
                    SkipBlank(s, ref pos);
                    if (pos >= s.Length) throw new LispException("malformed list on input");
                    if (s[pos] == ')') { pos++; return list.Count == 0 ? null : list; }
                    list.Add(ReadForm(s, ref pos));
                }
            }
            if (c == ')') throw new LispException("extra right paren on input");
            if (c == '"')
            {
                var sb = new StringBuilder();
                pos++;
                while (pos < s.Length && s[pos] != '"')
                {
                    if (s[pos] == '\\' && pos + 1 < s.Length)
                    {
                        pos++;
                        // Only n, t, r and e are translated here. Any other escaped character,
                        // including the digits of an AutoLISP \nnn octal code, is kept as itself.
                        // AutoLISP reads \nnn as the character with that octal code.
                        char e = s[pos];
                        sb.Append(e == 'n' ? '\n' : e == 't' ? '\t' : e == 'r' ? '\r' : e == 'e' ? '\x1b' : e);
                    }
                    else sb.Append(s[pos]);
                    pos++;
                }
                pos++;
                return sb.ToString();
            }
            int start = pos;
            while (pos < s.Length && !char.IsWhiteSpace(s[pos]) && s[pos] != '(' && s[pos] != ')' && s[pos] != '\'' && s[pos] != '"') pos++;
            var atom = s.Substring(start, pos - start);
            if (int.TryParse(atom, NumberStyles.Integer, CultureInfo.InvariantCulture, out var i)) return i;
            if (double.TryParse(atom, NumberStyles.Float, CultureInfo.InvariantCulture, out var d)) return d;
            if (atom.Equals("nil", StringComparison.OrdinalIgnoreCase)) return null;
            if (atom.Equals("T", StringComparison.OrdinalIgnoreCase)) return Symbol.T;
            // A lone dot becomes a symbol here, so '(1 . 2) reads as a list of three items, 1, the
            // symbol . and 2. AutoLISP reads it as a dotted pair.
            return new Symbol(atom);
        }

        // ---- evaluating ----

        public object Eval(object form)
        {
            switch (form)
            {
                case null: return null;
                case Symbol sym:
                    if (sym == Symbol.T) return Symbol.T;
                    return FromDotNet(CoreApp.DocumentManager.MdiActiveDocument?.GetLispSymbol(sym.Name));
                case List<object> list:
                    return Apply(list);
                default:
                    return form;
            }
        }

        private object Apply(List<object> list)
        {
            var head = list[0] as Symbol ?? throw new LispException("bad function: " + Print(list[0]));
            var name = head.Name.ToLowerInvariant();
            switch (name)
            {
                case "quote":
                    return list.Count > 1 ? list[1] : null;
                case "setq":
                {
                    object value = null;
                    for (int i = 1; i + 1 < list.Count; i += 2)
                    {
                        value = Eval(list[i + 1]);
                        var doc = CoreApp.DocumentManager.MdiActiveDocument ?? throw new LispException("no document");
                        doc.SetLispSymbol(((Symbol)list[i]).Name, ToDotNet(value));
                    }
                    return value;
                }
            }
            var args = list.Skip(1).Select(Eval).ToList();
            switch (name)
            {
                case "list":
                    return args.Count == 0 ? null : args;
                case "princ":
                    if (args.Count == 0) return Quiet;
                    Host.Output.Write(args[0] is string s ? s : Print(args[0]));
                    return args[0];
                case "load":
                    return Load(Text(args, 0));
                case "command":
                    if (args.Count == 0) return null;
                    runCommand(Text(args, 0), args.Skip(1).Select(CommandInput).ToList());
                    return null;
                case "setenv":
                    SetEnv(Text(args, 0), Text(args, 1));
                    return args[1];
                case "getenv":
                    return GetEnv(Text(args, 0));
                // As in the host, an entity erased in this session still has its name.
                case "handent":
                    return long.TryParse(Text(args, 0), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var handle) &&
                        CoreApp.DocumentManager.MdiActiveDocument.Database.TryGetObjectId(new Handle(handle), out var id) ? (object)id : null;
            }
            var function = findFunction(head.Name) ?? throw new LispException("no function definition: " + head.Name.ToUpperInvariant());
            // The function gets its arguments without its name, and null when there are none.
            var rb = new ResultBuffer();
            foreach (var a in args) AddTypedValues(rb, a);
            return FromDotNet(function(args.Count == 0 ? null : rb));
        }

        private static string Text(List<object> args, int i) =>
            i < args.Count && args[i] is string s ? s : throw new LispException("bad argument type: stringp " + (i < args.Count ? Print(args[i]) : "nil"));

        private static string CommandInput(object value)
        {
            switch (value)
            {
                case null: return "";
                case string s: return s;
                case double d: return d.ToString("R", CultureInfo.InvariantCulture);
                case List<object> l when l.All(x => x is double || x is int):
                    return string.Join(",", l.Select(x => Convert.ToDouble(x).ToString("R", CultureInfo.InvariantCulture)));
                default: return Print(value);
            }
        }

        /// <summary>Evaluates every form of a .lsp file, found as given, with .lsp added, or on the support path.</summary>
        public object Load(string fileName)
        {
            var path = FindFile(fileName) ?? FindFile(fileName + ".lsp") ?? throw new LispException("LOAD failed: \"" + fileName + "\"");
            object result = null;
            foreach (var form in Read(File.ReadAllText(path))) result = Eval(form);
            return result;
        }

        private static string FindFile(string fileName)
        {
            if (File.Exists(fileName)) return fileName;
            if (Path.IsPathRooted(fileName)) return null;
            var support = SupportPath.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            return support.Select(d => Path.Combine(d, fileName)).FirstOrDefault(File.Exists);
        }

        private static string SupportPath
        {
            get => ((AcadPreferences)Autodesk.AutoCAD.ApplicationServices.Application.Preferences).Files.SupportPath;
            set => ((AcadPreferences)Autodesk.AutoCAD.ApplicationServices.Application.Preferences).Files.SupportPath = value;
        }

        private void SetEnv(string name, string value)
        {
            if (string.Equals(name, "ACAD", StringComparison.OrdinalIgnoreCase)) SupportPath = value;
            else environment[name] = value;
        }

        private string GetEnv(string name) =>
            string.Equals(name, "ACAD", StringComparison.OrdinalIgnoreCase) ? SupportPath : environment.TryGetValue(name, out var v) ? v : null;

        // ---- values between Lisp and .NET ----

        public static void AddTypedValues(ResultBuffer rb, object value)
        {
            switch (value)
            {
                case null: rb.Add(new TypedValue((int)LispDataType.Nil)); break;
                case Symbol s when s == Symbol.T: rb.Add(new TypedValue((int)LispDataType.T_atom)); break;
                case string s: rb.Add(new TypedValue((int)LispDataType.Text, s)); break;
                case int i:
                    rb.Add(i >= short.MinValue && i <= short.MaxValue ? new TypedValue((int)LispDataType.Int16, (short)i) : new TypedValue((int)LispDataType.Int32, i));
                    break;
                case double d: rb.Add(new TypedValue((int)LispDataType.Double, d)); break;
                case ObjectId id: rb.Add(new TypedValue((int)LispDataType.ObjectId, id)); break;
                case List<object> l when l.Count == 3 && l.All(x => x is double):
                    rb.Add(new TypedValue((int)LispDataType.Point3d, new Point3d((double)l[0], (double)l[1], (double)l[2])));
                    break;
                case List<object> l when l.Count == 2 && l.All(x => x is double):
                    rb.Add(new TypedValue((int)LispDataType.Point2d, new Point2d((double)l[0], (double)l[1])));
                    break;
                case List<object> l:
                    // The host gives the list's markers the value -1.
                    rb.Add(new TypedValue((int)LispDataType.ListBegin, (short)-1));
                    foreach (var x in l) AddTypedValues(rb, x);
                    rb.Add(new TypedValue((int)LispDataType.ListEnd, (short)-1));
                    break;
                default: rb.Add(new TypedValue((int)LispDataType.Text, Print(value))); break;
            }
        }

        /// <summary>A value a plug-in returned, as Lisp sees it.</summary>
        public static object FromDotNet(object value)
        {
            switch (value)
            {
                case null: return null;
                case TypedValue tv: return FromTypedValues(new[] { tv });
                case ResultBuffer rb: return FromTypedValues(rb.AsArray());
                case bool b: return b ? Symbol.T : null;
                case short s: return (int)s;
                case long l: return (int)l;
                case float f: return (double)f;
                case Point3d p: return new List<object> { p.X, p.Y, p.Z };
                case Point2d p: return new List<object> { p.X, p.Y };
                default: return value;
            }
        }

        private static object FromTypedValues(TypedValue[] values)
        {
            int pos = 0;
            var items = new List<object>();
            while (pos < values.Length) items.Add(ReadTyped(values, ref pos));
            return items.Count == 1 ? items[0] : items.Count == 0 ? null : items;
        }

        private static object ReadTyped(TypedValue[] values, ref int pos)
        {
            var tv = values[pos++];
            switch ((LispDataType)tv.TypeCode)
            {
                case LispDataType.ListBegin:
                    var list = new List<object>();
                    while (pos < values.Length && values[pos].TypeCode != (short)LispDataType.ListEnd && values[pos].TypeCode != (short)LispDataType.DottedPair)
                        list.Add(ReadTyped(values, ref pos));
                    pos++;
                    return list.Count == 0 ? null : list;
                case LispDataType.Nil: return null;
                case LispDataType.T_atom: return Symbol.T;
                case LispDataType.None:
                case LispDataType.Void: return Quiet;
                default: return FromDotNet(tv.Value);
            }
        }

        /// <summary>A Lisp value as the host would store it in a Lisp symbol.</summary>
        private static object ToDotNet(object value)
        {
            if (value is Symbol s && s == Symbol.T) return true;
            if (value is List<object>)
            {
                var rb = new ResultBuffer();
                AddTypedValues(rb, value);
                return rb;
            }
            return value == Quiet ? null : value;
        }

        // ---- printing ----

        public static string Print(object value)
        {
            switch (value)
            {
                case null: return "nil";
                case string s: return "\"" + s.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n") + "\"";
                case int i: return i.ToString(CultureInfo.InvariantCulture);
                case double d:
                    var text = d.ToString("G6", CultureInfo.InvariantCulture);
                    return text.Contains(".") || text.Contains("E") ? text : text + ".0";
                case List<object> l: return "(" + string.Join(" ", l.Select(Print)) + ")";
                case ObjectId id: return "<Entity name: " + id.Handle + ">";
                case ResultBuffer rb: return Print(FromDotNet(rb));
                default: return value == Quiet ? "" : Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }
    }
}
