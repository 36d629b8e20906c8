// Stand-in for the CAD host program: `mono AcadHost.exe [script]` opens an empty drawing and runs the
// command lines of the script, or of standard input, as they would be typed at the host's command line.
using System;
using System.IO;

namespace AcadHost
{
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            TextReader script = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
            return new ScriptRunner(Console.Out).Run(script);
        }
    }
}
