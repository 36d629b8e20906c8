// Part of the CAD host stand-in: what the host itself does to a drawing between and around
// commands: the undo history (U, UNDO), ERASE, and the pick-first selection
// (what clicking objects at the Command prompt does; PICKFIRST handles...).
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using AcadStub;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;

namespace AcadHost
{
    internal sealed class Editing
    {
        /// <summary>The host's own commands, kept in the undo history as plug-in commands are.</summary>
        public static readonly HashSet<string> HostCommands = new HashSet<string>
        {
            "NETLOAD", "OPEN", "SAVEAS", "DUMP", "CUILOAD", "ERASE", "U", "UNDO"
        };

        private readonly LineWriter output;
        private readonly Dictionary<Database, Stack<UndoStep>> history = new Dictionary<Database, Stack<UndoStep>>();
        private int depth;

        public Editing(LineWriter output) { this.output = output; }

        /// <summary>A command starts: the drawing's state is kept for undo (not for U and UNDO themselves).</summary>
        public void Started(Document doc, string globalName)
        {
            if (doc == null) return;
            if (depth++ == 0 && globalName != "U" && globalName != "UNDO")
            {
                if (!history.TryGetValue(doc.Database, out var steps)) history[doc.Database] = steps = new Stack<UndoStep>();
                steps.Push(new UndoStep(globalName, doc.Database));
            }
        }

        public void Ended(Document doc, string globalName)
        {
            if (doc != null) depth--;
        }

        /// <summary>UNDO: the number of commands to undo, 1 on Enter.</summary>
        public void UndoCommand(Document doc)
        {
            var answer = Host.ReadInput("\nEnter the number of operations to undo or [Auto/Control/BEgin/End/Mark/Back] <1>: ");
            if (answer == null) return;
            int count = 1;
            if (answer.Trim().Length > 0 && !int.TryParse(answer.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out count))
            {
                output.WriteLine("\nRequires an integer value.");
                return;
            }
            Undo(doc, count);
        }

        /// <summary>Puts the drawing back as it was before its last commands, naming each command undone.</summary>
        public void Undo(Document doc, int count)
        {
            if (doc == null) return;
            history.TryGetValue(doc.Database, out var steps);
            for (int i = 0; i < count; i++)
            {
                if (steps == null || steps.Count == 0)
                {
                    output.WriteLine("\nEverything has been undone");
                    return;
                }
                var step = steps.Pop();
                step.Restore(doc.Database);
                output.WriteLine("\n" + step.Name);
            }
        }

        /// <summary>ERASE: the pick-first selection if there is one, else the objects selected now.</summary>
        public void Erase(Document doc)
        {
            if (doc == null) return;
            var ed = doc.Editor;
            var selection = ed.SelectImplied();
            if (selection.Status == PromptStatus.OK) ed.SetImpliedSelection(new ObjectId[0]);
            else selection = ed.GetSelection();
            if (selection.Status != PromptStatus.OK) return;
            using (var tr = doc.Database.TransactionManager.StartTransaction())
            {
                foreach (var id in selection.Value.GetObjectIds()) tr.GetObject(id, OpenMode.ForWrite).Erase();
                tr.Commit();
            }
        }

        /// <summary>Objects named by handles or points on the rest of the line become the pick-first selection; nothing named clears it.</summary>
        public void PickFirst(Document doc, IList<string> inputs)
        {
            if (doc == null) return;
            var ids = new ObjectId[0];
            if (inputs.Count > 0)
            {
                // The objects are read as a selection that the end of the line closes.
                Host.ClearArguments();
                Host.PushArguments(inputs.Concat(new[] { "" }));
                var selection = doc.Editor.GetSelection();
                if (selection.Status == PromptStatus.OK) ids = selection.Value.GetObjectIds();
            }
            doc.Editor.SetImpliedSelection(ids);
        }

        /// <summary>The state of every object of a drawing before one command.</summary>
        private sealed class UndoStep
        {
            private readonly Dictionary<DBObject, object[]> states;

            public UndoStep(string name, Database db)
            {
                Name = name;
                states = db.AllObjects.ToDictionary(o => o, ObjectState.Snapshot);
            }

            public string Name { get; }

            public void Restore(Database db)
            {
                foreach (var obj in db.AllObjects.Where(o => !states.ContainsKey(o))) db.RemoveObject(obj);
                foreach (var s in states) ObjectState.Restore(s.Key, s.Value);
            }
        }
    }
}
