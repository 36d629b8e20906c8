// Stand-in for the CAD host's Autodesk.AutoCAD.Windows: the host's file dialogs ask for the path on
// the command line (as the host does with FILEDIA 0); host windows are plain objects that keep their
// state and show nothing; a palette set shows its palettes in a real window while it is visible.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Autodesk.AutoCAD.Windows
{
    /// <summary>A host window: it has no screen window here, so its handle is zero.</summary>
    public class Window
    {
        public enum State { Normal = 0, Minimized = 1, Maximized = 2, Hidden = 3 }

        public IntPtr Handle => IntPtr.Zero;
        public State WindowState { get; set; } = State.Maximized;
        public string Text { get; set; } = "";
        public virtual bool Visible { get; set; } = true;
    }

    /// <summary>What the file dialogs share: the prompt, the default name and the extensions offered.</summary>
    public abstract class FileDialogBase
    {
        private readonly string title, defaultName, extensions;
        private readonly bool multiple;
        private string[] names = new string[0];

        protected FileDialogBase(string title, string defaultName, string extension, bool multiple)
        {
            this.title = title;
            this.defaultName = defaultName ?? "";
            extensions = extension ?? "";
            this.multiple = multiple;
        }

        public string Filename => names.FirstOrDefault() ?? "";
        public string[] GetFilenames() => names.ToArray();

        internal abstract bool Accept(string path);

        /// <summary>Asks for the path (paths separated by ';' where several are allowed); Enter takes the default, end of input cancels.</summary>
        public bool? ShowModal()
        {
            var first = extensions.Split(';', ',', ' ').Select(e => e.Trim().TrimStart('*', '.')).FirstOrDefault(e => e.Length > 0);
            while (true)
            {
                var line = AcadStub.Host.ReadInput("\n" + title + " <" + defaultName + ">: ");
                if (line == null) return false;
                line = line.Trim().Trim('"');
                if (line.Length == 0) line = defaultName;
                if (line.Length == 0) return false;
                var chosen = (multiple ? line.Split(';') : new[] { line }).Select(p => p.Trim().Trim('"')).Where(p => p.Length > 0)
                    .Select(p => Path.HasExtension(p) || first == null ? p : p + "." + first).ToArray();
                if (chosen.All(Accept))
                {
                    names = chosen;
                    return true;
                }
            }
        }
    }

    public class OpenFileDialog : FileDialogBase
    {
        [Flags]
        public enum OpenFileDialogFlags
        {
            DefaultIsFolder = 1, ForceDefaultFolder = 2, AllowAnyExtension = 4, SearchPath = 8, AllowMultiple = 32,
            NoUrls = 64, NoFtpSites = 128, DoNotTransferRemoteFiles = 256, AllowFoldersOnly = 512
        }

        public OpenFileDialog(string title, string defaultName, string extension, string dialogName, OpenFileDialogFlags flags)
            : base(title, defaultName, extension, (flags & OpenFileDialogFlags.AllowMultiple) != 0) { }

        internal override bool Accept(string path)
        {
            if (File.Exists(path)) return true;
            AcadStub.Host.Output.Write("\nCannot find " + path + ".");
            return false;
        }
    }

    public class SaveFileDialog : FileDialogBase
    {
        [Flags]
        public enum SaveFileDialogFlags
        {
            DefaultIsFolder = 1, ForceDefaultFolder = 2, AllowAnyExtension = 4, NoUrls = 64, NoFtpSites = 128, DoNotWarnIfFileExist = 512
        }

        public SaveFileDialog(string title, string defaultName, string extension, string dialogName, SaveFileDialogFlags flags)
            : base(title, defaultName, extension, false) { }

        internal override bool Accept(string path) => true;
    }

    [Flags]
    public enum DockSides { None = 0, Left = 4096, Right = 8192, Top = 16384, Bottom = 32768 }

    public enum StateEventIndex { Show = 0, Hide = 1, ThemeChange = 2 }

    public class PaletteSetStateEventArgs : EventArgs
    {
        public PaletteSetStateEventArgs(StateEventIndex newState) { NewState = newState; }
        public StateEventIndex NewState { get; }
    }

    public delegate void PaletteSetStateEventHandler(object sender, PaletteSetStateEventArgs e);

    /// <summary>
    /// A dockable set of palettes: it keeps its palettes (WinForms controls), where it docks and whether it is shown. Shown, it
    /// is a real window at the side of the screen it docks to, a tab per palette; closing the window hides the set.
    /// </summary>
    public class PaletteSet : Window
    {
        private readonly List<KeyValuePair<string, System.Windows.Forms.Control>> palettes = new List<KeyValuePair<string, System.Windows.Forms.Control>>();
        private bool visible;
        private System.Windows.Forms.Form window;
        private System.Windows.Forms.TabControl tabs;

        public PaletteSet(string name) { Text = name; }

        public DockSides DockEnabled { get; set; } = DockSides.Left | DockSides.Right | DockSides.Top | DockSides.Bottom;
        public DockSides Dock { get; set; } = DockSides.None;
        public bool KeepFocus { get; set; }

        public event PaletteSetStateEventHandler StateChanged;

        /// <summary>Showing or hiding the set tells StateChanged.</summary>
        public override bool Visible
        {
            get => visible;
            set
            {
                if (visible == value) return;
                visible = value;
                if (value) ShowWindow();
                else window?.Hide();
                StateChanged?.Invoke(this, new PaletteSetStateEventArgs(value ? StateEventIndex.Show : StateEventIndex.Hide));
            }
        }

        public void Add(string name, System.Windows.Forms.Control control)
        {
            palettes.Add(new KeyValuePair<string, System.Windows.Forms.Control>(name, control));
            if (tabs != null) AddTab(name, control);
        }

        private void AddTab(string name, System.Windows.Forms.Control control)
        {
            var page = new System.Windows.Forms.TabPage(name);
            control.Dock = System.Windows.Forms.DockStyle.Fill;
            page.Controls.Add(control);
            tabs.TabPages.Add(page);
        }

        private void ShowWindow()
        {
            if (window == null)
            {
                window = new System.Windows.Forms.Form { FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow, ShowInTaskbar = false };
                tabs = new System.Windows.Forms.TabControl { Dock = System.Windows.Forms.DockStyle.Fill };
                window.Controls.Add(tabs);
                foreach (var p in palettes) AddTab(p.Key, p.Value);
                window.FormClosing += (s, e) =>
                {
                    if (e.CloseReason != System.Windows.Forms.CloseReason.UserClosing) return;
                    e.Cancel = true;
                    Visible = false;
                };
            }
            var screen = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea;
            window.Text = Text;
            window.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            window.Bounds = new System.Drawing.Rectangle(Dock == DockSides.Right ? screen.Right - 420 : screen.Left, screen.Top, 420, screen.Height);
            window.Show();
        }

        public void RecalculateDockSiteLayout() { }
    }
}
