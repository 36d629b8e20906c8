// Stand-in for the CAD host's application and documents: the document collection, Lisp symbols,
// system variables, the Idle event, preferences and dialogs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Exception = Autodesk.AutoCAD.Runtime.Exception;

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public static class Application
    {
        private static DocumentCollection documents = new DocumentCollection();
        private static Dictionary<string, object> systemVariables = DefaultSystemVariables();

        public static DocumentCollection DocumentManager => documents;

        private static Windows.Window mainWindow = new Windows.Window();

        /// <summary>The host's main window: a plain stand-in that keeps its state.</summary>
        public static Windows.Window MainWindow => mainWindow;

        /// <summary>Shows a WPF window without waiting (WPF does not run under Mono).</summary>
        public static void ShowModelessWindow(System.Windows.Window window) => window.Show();

        public static event EventHandler Idle;

        internal static void RaiseIdle() => Idle?.Invoke(null, EventArgs.Empty);

        private static Dictionary<string, object> DefaultSystemVariables()
        {
            var vars = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
            {
                ["MENUNAME"] = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Autodesk", "acad"),
                ["LTSCALE"] = 1.0, ["DIMSCALE"] = 1.0, ["HPSCALE"] = 1.0, ["HPSPACE"] = 1.0, ["TEXTSIZE"] = 2.5,
                ["CMDECHO"] = (short)1, ["FILEDIA"] = (short)1, ["OSMODE"] = (short)0, ["PDMODE"] = (short)0, ["PDSIZE"] = 0.0,
                ["CTAB"] = "Model", ["ACADVER"] = "24.0s (stand-in)", ["LOCALE"] = "FIN",
                ["SHOWLAYERUSAGE"] = (short)0,
            };
            for (int i = 1; i <= 5; i++)
            {
                vars["USERR" + i] = 0.0;
                vars["USERI" + i] = (short)0;
                vars["USERS" + i] = "";
            }
            return vars;
        }

        public static object GetSystemVariable(string name)
        {
            var doc = documents.MdiActiveDocument;
            switch (name.ToUpperInvariant())
            {
                case "CLAYER":
                    return doc == null ? "0" : ((SymbolTableRecord)doc.Database.Clayer.Target)?.Name;
                case "DWGNAME":
                    return doc == null ? "" : Path.GetFileName(doc.Name);
                case "DWGPREFIX":
                    return doc == null ? "" : Path.GetDirectoryName(Path.GetFullPath(doc.Name)) + Path.DirectorySeparatorChar;
                case "DWGTITLED":
                    return (short)(doc == null || string.IsNullOrEmpty(doc.Database.Filename) ? 0 : 1);
            }
            if (!systemVariables.TryGetValue(name, out var value)) throw new Exception(ErrorStatus.InvalidInput);
            return value;
        }

        public static void SetSystemVariable(string name, object value)
        {
            if (string.Equals(name, "CLAYER", StringComparison.OrdinalIgnoreCase))
            {
                var db = documents.MdiActiveDocument?.Database ?? throw new Exception(ErrorStatus.NoDocument);
                db.Clayer = ((LayerTable)db.LayerTableId.Target)[(string)value];
                return;
            }
            if (!systemVariables.TryGetValue(name, out var old)) throw new Exception(ErrorStatus.InvalidInput);
            systemVariables[name] = Convert.ChangeType(value, old.GetType(), System.Globalization.CultureInfo.InvariantCulture);
        }

        public static void ShowAlertDialog(string message) => AcadStub.Host.Output.WriteLine("\n** " + message + " **");

        public static ResultBuffer Invoke(ResultBuffer args) =>
            (AcadStub.Host.InvokeLisp ?? throw new Exception(ErrorStatus.NotApplicable))(args);

        internal static void Reset()
        {
            documents = new DocumentCollection();
            systemVariables = DefaultSystemVariables();
            Idle = null;
            mainWindow = new Windows.Window();
            ApplicationServices.Application.Reset();
        }
    }
}

namespace Autodesk.AutoCAD.ApplicationServices
{
    using CoreApp = Core.Application;

    public static class Application
    {
        private static AcadPreferences preferences = new AcadPreferences();
        private static readonly List<string> loadedPartialMenus = new List<string>();

        public static DocumentCollection DocumentManager => CoreApp.DocumentManager;

        public static event EventHandler Idle
        {
            add => CoreApp.Idle += value;
            remove => CoreApp.Idle -= value;
        }

        public static void ShowAlertDialog(string message) => CoreApp.ShowAlertDialog(message);

        /// <summary>The host's options; read and written through dynamic, as the COM object would be.</summary>
        public static object Preferences => preferences;

        /// <summary>Unloads a partial menu from the session and takes it off the main menu.</summary>
        public static void UnloadPartialMenu(string partialMenuFile)
        {
            var main = new Customization.CustomizationSection(CoreApp.GetSystemVariable("MENUNAME") + ".cuix");
            if (main.PartialCuiFiles.Contains(partialMenuFile))
            {
                main.RemovePartialMenu(partialMenuFile, Path.GetFileNameWithoutExtension(partialMenuFile));
                main.Save();
            }
        }

        public static Windows.Window MainWindow => CoreApp.MainWindow;

        /// <summary>The host's automation object, read through dynamic: its Path is the folder of the host program.</summary>
        public static object AcadApplication => new AcadApplicationObject();

        /// <summary>Shows a WPF window and waits for it (WPF does not run under Mono).</summary>
        public static bool? ShowModalWindow(IntPtr owner, System.Windows.Window formToShow, bool persistSizeAndPosition) => formToShow.ShowDialog();

        public static DialogResult ShowModalDialog(Form formToShow) => formToShow.ShowDialog();
        public static void ShowModelessDialog(Form formToShow) => formToShow.Show();

        internal static void Reset() => preferences = new AcadPreferences();
    }

    public class AcadApplicationObject
    {
        public string Path => AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\');
    }

    public class CommandEventArgs : EventArgs
    {
        public CommandEventArgs(string globalCommandName) { GlobalCommandName = globalCommandName; }
        public string GlobalCommandName { get; }
    }

    public delegate void CommandEventHandler(object sender, CommandEventArgs e);

    public class AcadPreferences
    {
        public AcadPreferencesFiles Files { get; } = new AcadPreferencesFiles();
    }

    public class AcadPreferencesFiles
    {
        /// <summary>The support file search path, entries separated by ';'.</summary>
        public string SupportPath { get; set; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Autodesk", "Support");
    }


    public sealed class DocumentLock : IDisposable
    {
        public void Dispose() { }
    }

    public class DocumentCollectionEventArgs : EventArgs
    {
        public DocumentCollectionEventArgs(Document document) { Document = document; }
        public Document Document { get; }
    }

    public delegate void DocumentCollectionEventHandler(object sender, DocumentCollectionEventArgs e);

    public sealed class DocumentCollection : IEnumerable
    {
        private readonly List<Document> documents = new List<Document>();

        public Document MdiActiveDocument { get; set; }
        public Document CurrentDocument => MdiActiveDocument;

        public event DocumentCollectionEventHandler DocumentCreated;
        public event DocumentCollectionEventHandler DocumentActivated;
        public event DocumentCollectionEventHandler DocumentToBeDestroyed;
        public event DocumentCollectionEventHandler DocumentToBeDeactivated;

        internal Document AddDocument(Database db, string name)
        {
            var doc = new Document(db, name);
            documents.Add(doc);
            if (MdiActiveDocument != null) DocumentToBeDeactivated?.Invoke(this, new DocumentCollectionEventArgs(MdiActiveDocument));
            MdiActiveDocument = doc;
            DocumentCreated?.Invoke(this, new DocumentCollectionEventArgs(doc));
            DocumentActivated?.Invoke(this, new DocumentCollectionEventArgs(doc));
            return doc;
        }

        /// <summary>Opens a drawing in the stand-in's text format as the active document.</summary>
        public Document Open(string fileName) => Open(fileName, false);

        public Document Open(string fileName, bool forReadOnly)
        {
            var db = new Database(false, false);
            db.ReadDwgFile(fileName, FileShare.Read, true, null);
            return AddDocument(db, Path.GetFullPath(fileName));
        }

        public Document Add(string templateFileName) =>
            AddDocument(new Database(true, false), "Drawing" + (documents.Count + 1) + ".dwg");


        internal void Close(Document doc)
        {
            DocumentToBeDestroyed?.Invoke(this, new DocumentCollectionEventArgs(doc));
            documents.Remove(doc);
            if (MdiActiveDocument == doc) MdiActiveDocument = documents.LastOrDefault();
        }

        public IEnumerator GetEnumerator() => documents.ToList().GetEnumerator();
    }

    public sealed class Document
    {
        private readonly Dictionary<string, object> lispSymbols = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        internal Document(Database database, string name)
        {
            Database = database;
            Name = name;
            Editor = new Editor(this);
        }

        public Database Database { get; }
        public Editor Editor { get; }
        public Windows.Window Window { get; } = new Windows.Window();

        public event EventHandler ImpliedSelectionChanged;
        public event CommandEventHandler CommandWillStart;
        public event CommandEventHandler CommandEnded;

        internal void RaiseImpliedSelectionChanged() => ImpliedSelectionChanged?.Invoke(this, EventArgs.Empty);
        internal void RaiseCommandWillStart(string name) => CommandWillStart?.Invoke(this, new CommandEventArgs(name));
        internal void RaiseCommandEnded(string name) => CommandEnded?.Invoke(this, new CommandEventArgs(name));
        public string Name { get; internal set; }
        public TransactionManager TransactionManager => (TransactionManager)Database.TransactionManager;

        /// <summary>The value of a Lisp symbol: a string, a number, true for T, or null when it is nil or unset.</summary>
        public object GetLispSymbol(string name) => lispSymbols.TryGetValue(name, out var v) ? v : null;

        public void SetLispSymbol(string name, object value)
        {
            if (value is TypedValue tv)
            {
                switch ((LispDataType)tv.TypeCode)
                {
                    case LispDataType.Nil: value = null; break;
                    case LispDataType.T_atom: value = true; break;
                    default: value = tv.Value; break;
                }
            }
            if (value == null) lispSymbols.Remove(name);
            else lispSymbols[name] = value;
        }

        /// <summary>Queues text for the command line; it runs when the current command has ended.</summary>
        public void SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand) =>
            AcadStub.Host.Queue(command);

        public DocumentLock LockDocument() => new DocumentLock();

        public void CloseAndDiscard() => Application.DocumentManager.Close(this);
    }
}
