// Test helpers for the stabilization plug-in: one thread for all windows, answers to the dialogs
// the plug-in opens, the palette's controls, and drawings made for the tests.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using SolteVel.Stabilization;
using CoreApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

static class Palette
{
    private static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();

    static Palette()
    {
        var thread = new Thread(() => { foreach (var a in work.GetConsumingEnumerable()) a(); }) { IsBackground = true };
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
    }

    /// <summary>Runs a test's body on the one thread that owns every window of the plug-in.</summary>
    public static void Run(Action body)
    {
        Exception failure = null;
        using (var done = new ManualResetEventSlim())
        {
            work.Add(() =>
            {
                try { body(); }
                catch (Exception e) { failure = e; }
                finally { done.Set(); }
            });
            done.Wait();
        }
        if (failure != null) throw new TargetInvocationException(failure);
    }

    /// <summary>The lines the command line reads next, as a user types them at the prompts.</summary>
    public static void Type(params string[] lines) => AcadStub.Host.Script = new StringReader(string.Join("\n", lines) + "\n");

    /// <summary>Once a window that the test picks out is shown (a modal dialog runs its own loop), acts on it.</summary>
    public static void WhenShown(Func<Form, bool> pick, Action<Form> act)
    {
        EventHandler idle = null;
        idle = (s, e) =>
        {
            var form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && pick(f));
            if (form == null) return;
            Application.Idle -= idle;
            act(form);
        };
        Application.Idle += idle;
    }

    public static void WhenShown<T>(Action<T> act) where T : Form => WhenShown(f => f is T, f => act((T)f));

    /// <summary>Answers the next file dialog with a path, as typed into its file name box and confirmed.</summary>
    public static void AnswerFileDialog(string path) => WhenShown(f => f.GetType().Name == "DialogForm", form =>
    {
        var dialog = form.GetType().GetField("owner", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog)).Text = path;
        typeof(FileDialog).GetMethod("OnClickOpenSaveButton", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(dialog, new object[] { null, EventArgs.Empty });
    });

    /// <summary>Answers the next message box with a button; its text goes to the given slot.</summary>
    public static void AnswerMessageBox(DialogResult answer, Action<string> text = null) => WhenShown(f => f.GetType().Name == "MessageBoxForm", form =>
    {
        text?.Invoke((string)form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form));
        form.DialogResult = answer;
    });

    public static T Field<T>(object owner, string name) =>
        (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);

    public static UserControl Control => (UserControl)typeof(clsCommands).GetField("_uc", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
    public static Autodesk.AutoCAD.Windows.PaletteSet Set => (Autodesk.AutoCAD.Windows.PaletteSet)typeof(clsCommands).GetField("_ps", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
    public static DataGridView Grid => Field<DataGridView>(Control, "dgAreas");
    public static void Click(string button) => Field<Button>(Control, button).PerformClick();

    /// <summary>The area codes of the palette's rows, in order.</summary>
    public static string[] Codes => Grid.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[0].Value).ToArray();

    public static DataGridViewRow Row(string code) => Grid.Rows.Cast<DataGridViewRow>().First(r => (string)r.Cells[0].Value == code);

    /// <summary>Adds entities to model space of the active drawing and gives their handles.</summary>
    public static string[] Draw(params Entity[] entities)
    {
        var db = CoreApp.DocumentManager.MdiActiveDocument.Database;
        using (var tr = db.TransactionManager.StartTransaction())
        {
            var ms = (BlockTableRecord)tr.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(db), OpenMode.ForWrite);
            var handles = entities.Select(e =>
            {
                var id = ms.AppendEntity(e);
                tr.AddNewlyCreatedDBObject(e, true);
                return id.Handle.ToString();
            }).ToArray();
            tr.Commit();
            return handles;
        }
    }

    public static Polyline Square(double x, double y, double size)
    {
        var p = new Polyline();
        p.AddVertexAt(0, new Point2d(x, y), 0, 0, 0);
        p.AddVertexAt(1, new Point2d(x + size, y), 0, 0, 0);
        p.AddVertexAt(2, new Point2d(x + size, y + size), 0, 0, 0);
        p.AddVertexAt(3, new Point2d(x, y + size), 0, 0, 0);
        p.Closed = true;
        return p;
    }

    /// <summary>Adds a stabilization area through the palette: its outline, direction line and code text; gives the outline's handle.</summary>
    public static string AddArea(double x, double y, double size)
    {
        var handles = Draw(Square(x, y, size), new Line(new Point3d(x, y, 0), new Point3d(x + size, y, 0)));
        Type(handles[0], handles[1], (x + size / 2).ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + (y + size / 2).ToString(System.Globalization.CultureInfo.InvariantCulture));
        Click("btnAddArea");
        return handles[0];
    }

    /// <summary>The xdata of an entity as key=value pairs, as the plug-in writes them.</summary>
    public static string XData(string handle)
    {
        var db = CoreApp.DocumentManager.MdiActiveDocument.Database;
        using (var tr = db.TransactionManager.StartTransaction())
        {
            var obj = tr.GetObject(db.GetObjectId(false, new Handle(Convert.ToInt64(handle, 16)), 0), OpenMode.ForRead);
            var values = obj.XData?.AsArray().Where(v => v.TypeCode != 1001 && v.TypeCode != 1002).Select(v => v.Value).ToList() ?? new System.Collections.Generic.List<object>();
            return string.Join(";", Enumerable.Range(0, values.Count / 2).Select(i => values[2 * i] + "=" + Convert.ToString(values[2 * i + 1], System.Globalization.CultureInfo.InvariantCulture)));
        }
    }
}
