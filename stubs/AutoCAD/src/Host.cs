// Part of the CAD host stand-in: what the host program (stubs/AcadHost) and the API share: the
// command line's input and output, the strings queued by SendStringToExecute, and the hooks through
// which the API runs commands and Lisp functions in the host.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("AcadHost")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("GarnotroRoadSigns")]

namespace AcadStub
{
    public static class Host
    {
        private static readonly StringBuilder queued = new StringBuilder();
        private static readonly LinkedList<string> arguments = new LinkedList<string>();

        /// <summary>Where the command line's text goes.</summary>
        public static TextWriter Output { get; set; } = Console.Out;

        /// <summary>The lines typed at the command line: a script or standard input.</summary>
        public static TextReader Script { get; set; } = Console.In;

        /// <summary>Runs a command by name with the given inputs for its prompts (set by the host program).</summary>
        public static Action<string, IList<string>> RunCommand { get; set; }

        /// <summary>Calls a Lisp function: the first value names it, the rest are its arguments (set by the host program).</summary>
        public static Func<ResultBuffer, ResultBuffer> InvokeLisp { get; set; }

        /// <summary>Text queued by SendStringToExecute, run by the host when the current command ends.</summary>
        public static void Queue(string text) => queued.Append(text);

        public static bool HasQueued
        {
            get
            {
                while (queued.Length > 0 && char.IsWhiteSpace(queued[0])) queued.Remove(0, 1);
                return queued.Length > 0;
            }
        }

        /// <summary>The next item of queued text: a Lisp form, or a word ended by a space or a new line.</summary>
        public static string NextQueued()
        {
            if (!HasQueued) return null;
            int i = 0, depth = 0;
            bool inString = false;
            if (queued[0] == '(')
            {
                // Forms that follow each other without a space are one input, as typed on one line.
                for (; i < queued.Length; i++)
                {
                    char c = queued[i];
                    if (inString)
                    {
                        if (c == '\\') i++;
                        else if (c == '"') inString = false;
                    }
                    else if (c == '"') inString = true;
                    else if (c == '(') depth++;
                    else if (c == ')' && --depth == 0 && (i + 1 >= queued.Length || queued[i + 1] != '(')) { i++; break; }
                }
            }
            else
            {
                while (i < queued.Length && queued[i] != ' ' && queued[i] != '\n' && queued[i] != '\r') i++;
            }
            var item = queued.ToString(0, i);
            queued.Remove(0, i);
            return item;
        }

        /// <summary>Puts inputs in front of the script for the prompts of the command about to run.</summary>
        public static void PushArguments(IEnumerable<string> inputs)
        {
            var node = arguments.First;
            foreach (var input in inputs)
            {
                if (node == null) arguments.AddLast(input);
                else arguments.AddBefore(node, input);
            }
        }

        public static void ClearArguments() => arguments.Clear();

        /// <summary>The answer to a prompt: a pushed input, else the next script line; null when input has run out.</summary>
        public static string ReadInput(string prompt)
        {
            Output.Write(prompt);
            string line;
            if (arguments.Count > 0)
            {
                line = arguments.First.Value;
                arguments.RemoveFirst();
            }
            else
            {
                line = Script.ReadLine();
            }
            Output.WriteLine(line == null ? " *Cancel*" : line.Length == 0 ? "" : " " + line);
            return line;
        }

        /// <summary>Fires the application's Idle event, as the host does when nothing is queued.</summary>
        public static void RaiseIdle() => Autodesk.AutoCAD.ApplicationServices.Core.Application.RaiseIdle();

        /// <summary>Opens a new empty drawing and makes it the active document.</summary>
        public static Document NewDocument(string name) => Application.DocumentManager.AddDocument(new Database(true, false), name);

        /// <summary>Closes every document, clears queued text and puts the host's settings back to their start values.</summary>
        public static void Reset()
        {
            queued.Clear();
            arguments.Clear();
            Autodesk.AutoCAD.ApplicationServices.Core.Application.Reset();
        }
    }
}
