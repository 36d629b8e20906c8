// Test helper: a fresh session of the CAD host stand-in in this process, with the user's application
// data folder (XDG_CONFIG_HOME, which Mono reads on each call) pointed at a new temporary folder.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using AcadHost;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TestSupport
{
    public sealed class HostSession : IDisposable
    {
        private readonly string oldConfig = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
        private readonly string oldDir = Directory.GetCurrentDirectory();

        public HostSession()
        {
            Home = Path.Combine(Path.GetTempPath(), "acadtest-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Home);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Home);
            // Mono's file dialogs open in the last folder any test used, which may be gone: start them here.
            typeof(System.Windows.Forms.Form).Assembly.GetType("System.Windows.Forms.MWFConfig")
                .GetMethod("SetValue", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
                .Invoke(null, new object[] { "FileDialog", "LastFolder", Home });
            Output = new StringWriter();
            Runner = new ScriptRunner(Output);
        }

        public string Home { get; }
        public StringWriter Output { get; }
        public ScriptRunner Runner { get; }

        /// <summary>The folder the plug-ins and AcadHost.exe were built into.</summary>
        public static string BinDirectory => Path.GetDirectoryName(typeof(ScriptRunner).Assembly.Location);

        /// <summary>Answers the next window the code opens (a dialog or a message box).</summary>
        public static void Answer(Action<System.Windows.Forms.Form> answer)
        {
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (sender, e) =>
            {
                var form = System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().LastOrDefault();
                if (form == null || !form.Visible) return;
                timer.Stop();
                answer(form);
            };
            timer.Start();
        }

        /// <summary>Runs script lines and returns what the command line printed for them.</summary>
        public string Run(params string[] lines)
        {
            int start = Output.GetStringBuilder().Length;
            Runner.Run(new StringReader(string.Join("\n", lines) + "\n"));
            return Output.ToString().Substring(start);
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(oldDir);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", oldConfig);
            try { Directory.Delete(Home, true); } catch (IOException) { }
        }
    }
}
