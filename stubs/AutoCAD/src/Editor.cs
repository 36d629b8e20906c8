// Stand-in for the CAD host's command line prompts (Autodesk.AutoCAD.EditorInput). Answers come from
// the host's input lines: text as typed, points as x,y[,z], an entity as a point on it (the nearest
// entity of model space is picked) or as its handle, selections as handles or ALL, and an empty line
// for Enter. When input runs out a prompt is cancelled.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.EditorInput
{
    public enum PromptStatus { None = 5000, Modeless = 5027, Other = 5028, OK = 5100, Keyword = -5005, Cancel = -5002, Error = -5001 }

    public class Keyword
    {
        internal Keyword(string globalName, string localName, string displayName)
        {
            GlobalName = globalName;
            LocalName = localName;
            DisplayName = displayName;
        }

        public string GlobalName { get; }
        public string LocalName { get; }
        public string DisplayName { get; }
    }

    public class KeywordCollection : IEnumerable<Keyword>
    {
        private readonly List<Keyword> keywords = new List<Keyword>();

        public void Add(string globalName) => Add(globalName, globalName, globalName);
        public void Add(string globalName, string localName, string displayName) => keywords.Add(new Keyword(globalName, localName, displayName));
        public string GetDisplayString(bool showNoDefault) => keywords.Count == 0 ? "" : " [" + string.Join("/", keywords.Select(k => k.DisplayName)) + "]";

        /// <summary>The keyword a typed answer names: its local or global name, or the capital letters it starts with.</summary>
        internal Keyword Match(string input)
        {
            if (string.IsNullOrEmpty(input)) return null;
            input = input.TrimStart('_');
            return keywords.FirstOrDefault(k => (string.Equals(k.LocalName, input, StringComparison.OrdinalIgnoreCase) ||
                                                              string.Equals(k.GlobalName, input, StringComparison.OrdinalIgnoreCase)))
                ?? keywords.FirstOrDefault(k => Abbreviation(k.LocalName).Length > 0 &&
                                                string.Equals(Abbreviation(k.LocalName), input, StringComparison.OrdinalIgnoreCase))
                ?? (keywords.Count(k => k.LocalName.StartsWith(input, StringComparison.OrdinalIgnoreCase)) == 1
                    ? keywords.First(k => k.LocalName.StartsWith(input, StringComparison.OrdinalIgnoreCase)) : null);
        }

        private static string Abbreviation(string name) => new string(name.TakeWhile(char.IsUpper).ToArray());

        public IEnumerator<Keyword> GetEnumerator() => keywords.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public abstract class PromptOptions
    {
        protected PromptOptions(string message) { Message = message; }
        public string Message { get; set; }
        public KeywordCollection Keywords { get; } = new KeywordCollection();
        public bool AppendKeywordsToMessage { get; set; } = true;
        internal string Prompt => (Message ?? "") + (AppendKeywordsToMessage ? Keywords.GetDisplayString(false) : "") +
                                  (ShownDefault != null ? " <" + ShownDefault + ">" : "");

        /// <summary>The default an empty answer takes, as the prompt shows it; null where none was set.</summary>
        internal virtual string ShownDefault => null;
    }

    public abstract class PromptEditorOptions : PromptOptions
    {
        protected PromptEditorOptions(string message) : base(message) { }
    }

    public abstract class PromptCornerOptionsBase : PromptEditorOptions
    {
        protected PromptCornerOptionsBase(string message) : base(message) { }
        public bool AllowNone { get; set; }
        public Point3d BasePoint { get; set; }
        public bool UseBasePoint { get; set; }
        public bool UseDashedLine { get; set; }
    }

    public class PromptPointOptions : PromptCornerOptionsBase
    {
        public PromptPointOptions(string message) : base(message) { }
    }

    public class PromptCornerOptions : PromptCornerOptionsBase
    {
        public PromptCornerOptions(string message, Point3d basePoint) : base(message) { BasePoint = basePoint; UseBasePoint = true; }
    }

    public class PromptStringOptions : PromptEditorOptions
    {
        private string defaultValue;

        public PromptStringOptions(string message) : base(message) { }
        public bool AllowSpaces { get; set; }
        /// <summary>
        /// Any DefaultValue that is set is taken on Enter here, whereas the host's string options
        /// also need UseDefaultValue to be true, a property this stub lacks.
        /// </summary>
        public string DefaultValue { get => defaultValue ?? ""; set => defaultValue = value; }
        internal override string ShownDefault => defaultValue;
    }

    public abstract class PromptNumericalOptions : PromptEditorOptions
    {
        protected PromptNumericalOptions(string message) : base(message) { }
        public bool AllowNone { get; set; }
    }

    public class PromptDoubleOptions : PromptNumericalOptions
    {
        private double? defaultValue;

        public PromptDoubleOptions(string message) : base(message) { }
        /// <summary>
        /// Setting DefaultValue is enough here for an empty answer to take it, whereas the host
        /// applies it only where UseDefaultValue is also true.
        /// </summary>
        public double DefaultValue { get => defaultValue ?? 0; set => defaultValue = value; }
        internal override string ShownDefault => defaultValue?.ToString(CultureInfo.InvariantCulture);
    }

    public class PromptEntityOptions : PromptEditorOptions
    {
        private readonly List<KeyValuePair<Type, bool>> allowed = new List<KeyValuePair<Type, bool>>();
        private string rejectMessage = "\nInvalid selection.";

        public PromptEntityOptions(string message) : base(message) { }
        public bool AllowNone { get; set; }
        public void SetRejectMessage(string message) => rejectMessage = message;
        /// <summary>
        /// No reject message is needed first here, whereas the host throws when AddAllowedClass is
        /// called before SetRejectMessage.
        /// </summary>
        public void AddAllowedClass(Type type, bool exactMatch) => allowed.Add(new KeyValuePair<Type, bool>(type, exactMatch));

        internal string RejectMessage => rejectMessage;

        internal bool Allows(DBObject obj) =>
            allowed.Count == 0 || allowed.Any(a => a.Value ? obj.GetType() == a.Key : a.Key.IsInstanceOfType(obj));
    }

    public class PromptSelectionOptions : PromptOptions
    {
        public PromptSelectionOptions() : base("") { }
        public string MessageForAdding { get; set; }
    }

    public class PromptResult
    {
        internal PromptResult(PromptStatus status, string stringResult) { Status = status; StringResult = stringResult; }
        public PromptStatus Status { get; }
        public string StringResult { get; }
        public override string ToString() => "(" + Status + "," + StringResult + ")";
    }

    public class PromptPointResult : PromptResult
    {
        internal PromptPointResult(PromptStatus status, string keyword, Point3d value) : base(status, keyword) { Value = value; }
        public Point3d Value { get; }
    }

    public class PromptEntityResult : PromptResult
    {
        internal PromptEntityResult(PromptStatus status, string keyword, ObjectId id, Point3d picked) : base(status, keyword) { ObjectId = id; PickedPoint = picked; }
        public ObjectId ObjectId { get; }
        public Point3d PickedPoint { get; }
    }

    public class PromptDoubleResult : PromptResult
    {
        internal PromptDoubleResult(PromptStatus status, string keyword, double value) : base(status, keyword) { Value = value; }
        public double Value { get; }
    }

    public class PromptSelectionResult
    {
        internal PromptSelectionResult(PromptStatus status, SelectionSet value) { Status = status; Value = value; }
        public PromptStatus Status { get; }
        public SelectionSet Value { get; }
    }

    public class SelectionSet
    {
        private readonly List<ObjectId> ids;

        internal SelectionSet(IEnumerable<ObjectId> ids) { this.ids = ids.ToList(); }

        public int Count => ids.Count;
        public ObjectId[] GetObjectIds() => ids.ToArray();
    }

    /// <summary>A selection filter as DXF group codes: 0 type, 8 layer, 62 colour, 1001 xdata application, -4 operators.</summary>
    public class SelectionFilter
    {
        private readonly TypedValue[] values;

        public SelectionFilter(TypedValue[] value) { values = value ?? new TypedValue[0]; }

        internal bool Matches(Entity e)
        {
            int pos = 0;
            return MatchGroup(e, ref pos, "AND");
        }

        private bool MatchGroup(Entity e, ref int pos, string op)
        {
            var results = new List<bool>();
            while (pos < values.Length)
            {
                var v = values[pos];
                if (v.TypeCode == (short)DxfCode.Operator && ((string)v.Value).Trim().EndsWith(">")) { pos++; break; }
                if (v.TypeCode == (short)DxfCode.Operator) { pos++; results.Add(MatchGroup(e, ref pos, ((string)v.Value).Trim().TrimStart('<').ToUpperInvariant())); }
                else { pos++; results.Add(MatchValue(e, v)); }
            }
            switch (op)
            {
                case "OR": return results.Any(r => r);
                case "NOT": return !results.All(r => r);
                case "XOR": return results.Count(r => r) == 1;
                default: return results.All(r => r);
            }
        }

        private static bool MatchValue(Entity e, TypedValue v)
        {
            switch (v.TypeCode)
            {
                case (short)DxfCode.Start: return WildcardMatch(e.GetRXClass().DxfName, v.Value as string);
                case (short)DxfCode.LayerName: return WildcardMatch(e.Layer, v.Value as string);
                case (short)DxfCode.Color: return Convert.ToInt32(v.Value, CultureInfo.InvariantCulture) == e.ColorIndex;
                case (short)DxfCode.ExtendedDataRegAppName:
                    var apps = (e.XData?.AsArray() ?? new TypedValue[0]).Where(x => x.TypeCode == 1001).Select(x => (string)x.Value);
                    return apps.Any(a => WildcardMatch(a, v.Value as string));
                default:
                    var own = e.FilterValue(v.TypeCode);
                    return own is string s ? WildcardMatch(s, v.Value as string) : Equals(own, v.Value);
            }
        }

        /// <summary>Wildcard match as the host's wcmatch: * ? # @ ~ [..] and comma-separated alternatives, case ignored.</summary>
        public static bool WildcardMatch(string text, string pattern) => WildcardMatch(text, pattern, true);

        internal static bool WildcardMatch(string text, string pattern, bool ignoreCase)
        {
            if (text == null || pattern == null) return false;
            foreach (var alt in pattern.Split(','))
            {
                bool negate = alt.StartsWith("~");
                var p = negate ? alt.Substring(1) : alt;
                // Regex.Escape makes '.' a literal dot and leaves the backquote as it is, whereas
                // the host's wcmatch reads '.' as any one non-alphanumeric character and '`' as an
                // escape.
                var rx = "^" + Regex.Escape(p).Replace(@"\*", ".*").Replace(@"\?", ".").Replace("#", "[0-9]").Replace("@", "[A-Za-z]")
                    .Replace(@"\[", "[").Replace(@"\]", "]").Replace("[~", "[^") + "$";
                if (Regex.IsMatch(text, rx, ignoreCase ? RegexOptions.IgnoreCase : RegexOptions.None) != negate) return true;
            }
            return false;
        }
    }

    public sealed class Editor
    {
        private readonly Document document;
        private ObjectId[] implied = new ObjectId[0];

        internal Editor(Document document) { this.document = document; }

        public void WriteMessage(string message) => AcadStub.Host.Output.Write(message);

        public void WriteMessage(string message, params object[] parameter) =>
            AcadStub.Host.Output.Write(parameter == null || parameter.Length == 0 ? message : string.Format(message, parameter));

        /// <summary>
        /// Both do nothing in this stub, whereas the host regenerates the drawing and refreshes the
        /// screen.
        /// </summary>
        public void Regen() { }
        public void UpdateScreen() { }
        public Matrix3d CurrentUserCoordinateSystem { get; set; } = Matrix3d.Identity;

        private ViewTableRecord currentView = new ViewTableRecord();

        /// <summary>What the drawing window shows; a copy is handed out.</summary>
        public ViewTableRecord GetCurrentView() => (ViewTableRecord)currentView.Clone();

        public void SetCurrentView(ViewTableRecord value) => currentView = (ViewTableRecord)value.Clone();

        /// <summary>Told of each point typed at a point or entity prompt, with the entity that point picks.</summary>
        public event PointMonitorEventHandler PointMonitor;

        /// <summary>Tells the point monitors where the cursor rests and what lies under it (the host's HOVER).</summary>
        internal void Monitor(PointMonitorEventArgs args) => PointMonitor?.Invoke(this, args);

        private void Monitor(Point3d point)
        {
            if (PointMonitor == null) return;
            var p = point;
            var picked = ModelSpaceEntities().Select(e => new { e, n = e.NearestPoint(p) }).Where(x => x.n.HasValue)
                .OrderBy(x => x.n.Value.DistanceTo(p)).Select(x => x.e.ObjectId).FirstOrDefault();
            var args = new PointMonitorEventArgs(new InputPointContext(picked));
            PointMonitor(this, args);
            // Tooltips are written to the command line here, whereas the host shows them beside
            // the cursor.
            foreach (var tip in args.ToolTips) WriteMessage("\n" + tip);
        }

        /// <summary>Runs a jig: its sampler takes one point from the command line and the entity is updated with it.</summary>
        public PromptResult Drag(Jig jig)
        {
            var prompts = new JigPrompts(this);
            var status = jig.Sampler(prompts);
            var last = prompts.Last;
            if (last == null) return new PromptResult(status == SamplerStatus.Cancel ? PromptStatus.Cancel : PromptStatus.OK, null);
            if (last.Status == PromptStatus.OK && status == SamplerStatus.OK) jig.Update();
            return new PromptResult(last.Status, last.StringResult);
        }

        /// <summary>Runs a command as (command ...) does; it has ended when the result is handed out.</summary>
        public CommandResult CommandAsync(params object[] parameter)
        {
            RunCommand(parameter);
            return new CommandResult();
        }

        /// <summary>Hands the input back to the command line while a modeless dialog is open.</summary>
        public IDisposable StartUserInteraction(IntPtr hwnd) => new DocumentLock();

        private static string Read(string prompt) => AcadStub.Host.ReadInput(prompt);

        public PromptResult GetString(string message) => GetString(new PromptStringOptions(message));

        public PromptResult GetString(PromptStringOptions options)
        {
            // AllowSpaces is not read, so the whole typed line comes back with its spaces, whereas
            // the host ends the answer at the first space unless AllowSpaces is true.
            var line = Read(options.Prompt);
            if (line == null) return new PromptResult(PromptStatus.Cancel, null);
            if (line.Length == 0 && options.ShownDefault != null) return new PromptResult(PromptStatus.OK, options.DefaultValue);
            var k = options.Keywords.Match(line);
            if (k != null) return new PromptResult(PromptStatus.Keyword, k.GlobalName);
            return new PromptResult(PromptStatus.OK, line);
        }

        public PromptPointResult GetPoint(string message) => GetPoint(new PromptPointOptions(message));

        public PromptPointResult GetPoint(PromptPointOptions options) => GetPointLike(options);

        public PromptPointResult GetCorner(PromptCornerOptions options) => GetPointLike(options);

        private PromptPointResult GetPointLike(PromptCornerOptionsBase options)
        {
            while (true)
            {
                var line = Read(options.Prompt);
                if (line == null) return new PromptPointResult(PromptStatus.Cancel, null, Point3d.Origin);
                if (line.Length == 0)
                {
                    if (options.AllowNone) return new PromptPointResult(PromptStatus.None, "", Point3d.Origin);
                    continue;
                }
                if (TryParsePoint(line, out var p))
                {
                    Monitor(p);
                    return new PromptPointResult(PromptStatus.OK, null, p);
                }
                var k = options.Keywords.Match(line);
                if (k != null) return new PromptPointResult(PromptStatus.Keyword, k.GlobalName, Point3d.Origin);
                WriteMessage("\nPoint or option keyword required.");
            }
        }

        /// <summary>A point typed as x,y or x,y,z with a decimal point.</summary>
        public static bool TryParsePoint(string text, out Point3d point)
        {
            point = Point3d.Origin;
            // Only absolute comma-separated coordinates are read, so the host's relative @ and
            // polar < forms fail to parse here.
            var parts = text.Split(',');
            if (parts.Length < 2 || parts.Length > 3) return false;
            var c = new double[3];
            for (int i = 0; i < parts.Length; i++)
                if (!double.TryParse(parts[i].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out c[i])) return false;
            point = new Point3d(c);
            return true;
        }

        public PromptDoubleResult GetDouble(PromptDoubleOptions options)
        {
            while (true)
            {
                var line = Read(options.Prompt);
                if (line == null) return new PromptDoubleResult(PromptStatus.Cancel, null, 0);
                if (line.Length == 0)
                {
                    if (options.ShownDefault != null) return new PromptDoubleResult(PromptStatus.OK, null, options.DefaultValue);
                    if (options.AllowNone) return new PromptDoubleResult(PromptStatus.None, "", 0);
                    continue;
                }
                var k = options.Keywords.Match(line);
                if (k != null) return new PromptDoubleResult(PromptStatus.Keyword, k.GlobalName, 0);
                if (double.TryParse(line.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var v))
                    return new PromptDoubleResult(PromptStatus.OK, null, v);
                WriteMessage("\nRequires numeric value.");
            }
        }

        public PromptEntityResult GetEntity(string message) => GetEntity(new PromptEntityOptions(message));

        public PromptEntityResult GetEntity(PromptEntityOptions options)
        {
            while (true)
            {
                var line = Read(options.Prompt);
                if (line == null) return new PromptEntityResult(PromptStatus.Cancel, null, ObjectId.Null, Point3d.Origin);
                // Enter ends the prompt: None where it is allowed, else Error.
                if (line.Length == 0)
                    return new PromptEntityResult(options.AllowNone ? PromptStatus.None : PromptStatus.Error, "", ObjectId.Null, Point3d.Origin);
                var k = options.Keywords.Match(line);
                if (k != null) return new PromptEntityResult(PromptStatus.Keyword, k.GlobalName, ObjectId.Null, Point3d.Origin);
                var picked = Pick(line.Trim(), out var point);
                if (TryParsePoint(line.Trim(), out var typed)) Monitor(typed);
                if (picked == null)
                {
                    WriteMessage("\nNothing selected.");
                    continue;
                }
                if (!options.Allows(picked))
                {
                    WriteMessage(options.RejectMessage);
                    continue;
                }
                return new PromptEntityResult(PromptStatus.OK, null, picked.ObjectId, point);
            }
        }

        /// <summary>The entity a typed answer names: by handle (and the point picked on it: "handle x,y"), or the one of model space nearest to a point.</summary>
        private Entity Pick(string text, out Point3d point)
        {
            var space = ModelSpaceEntities().ToList();
            if (TryParsePoint(text, out point))
            {
                var p = point;
                return space.Select(e => new { e, n = e.NearestPoint(p) }).Where(x => x.n.HasValue)
                    .OrderBy(x => x.n.Value.DistanceTo(p)).Select(x => x.e).FirstOrDefault();
            }
            int blank = text.IndexOf(' ');
            if (blank > 0 && TryParsePoint(text.Substring(blank + 1), out point)) return ByHandle(text.Substring(0, blank));
            var byHandle = ByHandle(text);
            point = byHandle?.NearestPoint(Point3d.Origin) ?? Point3d.Origin;
            return byHandle;
        }

        private Entity ByHandle(string text)
        {
            if (!long.TryParse(text, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var h)) return null;
            return document.Database.objects.TryGetValue(h, out var o) && !o.erased ? o as Entity : null;
        }

        private IEnumerable<Entity> ModelSpaceEntities()
        {
            var ms = (BlockTableRecord)document.Database.CurrentSpaceId.Target;
            return ms.Cast<ObjectId>().Select(id => id.Target as Entity).Where(e => e != null && !e.erased);
        }

        public PromptSelectionResult GetSelection() => GetSelection(new PromptSelectionOptions(), null);
        public PromptSelectionResult GetSelection(SelectionFilter filter) => GetSelection(new PromptSelectionOptions(), filter);

        /// <summary>Reads lines of handles, points or ALL until an empty line ; the filter drops what it does not match.</summary>
        public PromptSelectionResult GetSelection(PromptSelectionOptions options, SelectionFilter filter)
        {
            var chosen = new List<Entity>();
            while (true)
            {
                var line = Read(string.IsNullOrEmpty(options.MessageForAdding) ? "\nSelect objects:" : options.MessageForAdding);
                if (line == null) return new PromptSelectionResult(PromptStatus.Cancel, null);
                if (line.Trim().Length == 0) break;
                foreach (var word in line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    if (string.Equals(word, "ALL", StringComparison.OrdinalIgnoreCase)) chosen.AddRange(ModelSpaceEntities());
                    else
                    {
                        var e = Pick(word, out _);
                        if (e != null) chosen.Add(e);
                        else WriteMessage("\n0 found");
                    }
                }
            }
            var result = chosen.Distinct().Where(e => filter == null || filter.Matches(e)).Select(e => e.ObjectId).ToList();
            return new PromptSelectionResult(result.Count == 0 ? PromptStatus.Error : PromptStatus.OK, new SelectionSet(result));
        }

        public PromptSelectionResult SelectAll() => SelectAll(null);

        public PromptSelectionResult SelectAll(SelectionFilter filter)
        {
            var ids = ModelSpaceEntities().Where(e => filter == null || filter.Matches(e)).Select(e => e.ObjectId).ToList();
            return new PromptSelectionResult(ids.Count == 0 ? PromptStatus.Error : PromptStatus.OK, new SelectionSet(ids));
        }

        public PromptSelectionResult SelectImplied() =>
            new PromptSelectionResult(implied.Length == 0 ? PromptStatus.Error : PromptStatus.OK, new SelectionSet(implied));

        public void SetImpliedSelection(ObjectId[] selectedObjects)
        {
            implied = selectedObjects ?? new ObjectId[0];
            document.RaiseImpliedSelectionChanged();
        }

        private static void RunCommand(object[] parameter)
        {
            if (parameter == null || parameter.Length == 0) return;
            var words = parameter.Select(p => p is Point3d pt ? pt.X.ToString(CultureInfo.InvariantCulture) + "," + pt.Y.ToString(CultureInfo.InvariantCulture) + "," + pt.Z.ToString(CultureInfo.InvariantCulture)
                                              : Convert.ToString(p, CultureInfo.InvariantCulture)).ToList();
            AcadStub.Host.RunCommand?.Invoke(words[0], words.Skip(1).ToList());
        }
    }
}
