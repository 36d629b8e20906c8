// Stand-in for the CAD host program: `mono AcadHost.exe [script]` opens an empty drawing and runs the
// command lines of the script, or of standard input, as they would be typed at the host's command line.
// While it waits for the next line, the windows that plug-ins left open (modeless dialogs, palettes)
// go on answering, and what they queue runs at once.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;

namespace AcadHost
{
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            TextReader script = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
            return new ScriptRunner(Console.Out).Run(new LiveInput(script));
        }
    }

    /// <summary>Reads the lines on a thread of its own; while none has come, the open windows' messages are handled.</summary>
    internal sealed class LiveInput : TextReader
    {
        private readonly BlockingCollection<string> lines = new BlockingCollection<string>();

        public LiveInput(TextReader inner)
        {
            new Thread(() =>
            {
                string line;
                while ((line = inner.ReadLine()) != null) lines.Add(line);
                lines.CompleteAdding();
            }) { IsBackground = true }.Start();
        }

        public override string ReadLine() => ReadLine(() => false);

        /// <summary>The next line, or null as soon as <paramref name="interrupted"/> (a window queued a command).</summary>
        public string ReadLine(Func<bool> interrupted)
        {
            while (true)
            {
                if (lines.TryTake(out var line, 20)) return line;
                if (lines.IsCompleted || interrupted()) return null;
                if (System.Windows.Forms.Application.OpenForms.Count > 0) System.Windows.Forms.Application.DoEvents();
            }
        }
    }
}
