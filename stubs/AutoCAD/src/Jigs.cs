// Stand-in for the CAD host's interactive input beyond prompts: jigs (a dragged entity that takes
// its points from the command line), the point monitor (told of each point typed at a prompt,
// with the entity it picks), awaitable commands and user interaction scopes.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>The path to a picked entity: its containers first, the entity last.</summary>
    public struct FullSubentityPath
    {
        private readonly ObjectId[] ids;

        internal FullSubentityPath(ObjectId[] objectIds) { ids = objectIds; }

        public ObjectId[] GetObjectIds() => (ids ?? new ObjectId[0]).ToArray();
    }
}

namespace Autodesk.AutoCAD.EditorInput
{
    public enum SamplerStatus { OK = 0, NoChange = 1, Cancel = 2 }

    [Flags]
    public enum UserInputControls
    {
        GovernedByOrthoMode = 0, NullResponseAccepted = 1, DoNotEchoCancelForCtrlC = 2, DoNotUpdateLastPoint = 4,
        NoDwgLimitsChecking = 8, NoZeroResponseAccepted = 16, NoNegativeResponseAccepted = 32, Accept3dCoordinates = 64,
        AcceptMouseUpAsPoint = 128, AnyBlankTerminatesInput = 256, InitialBlankTerminatesInput = 512, AcceptOtherInputString = 1024,
        GovernedByUCSDetect = 2048, NoZDirectionOrtho = 4096, UseBasePointElevation = 8192
    }

    public class JigPromptPointOptions : PromptOptions
    {
        public JigPromptPointOptions() : base("") { }
        public UserInputControls UserInputControls { get; set; }
        public Point3d BasePoint { get; set; }
        public bool UseBasePoint { get; set; }
    }

    /// <summary>Where a jig's sampler gets its input: the point typed at the command line.</summary>
    public class JigPrompts
    {
        private readonly Editor editor;

        internal JigPrompts(Editor editor) { this.editor = editor; }

        internal PromptPointResult Last { get; private set; }

        public PromptPointResult AcquirePoint(JigPromptPointOptions options)
        {
            var o = new PromptPointOptions(options.Message)
            {
                AllowNone = (options.UserInputControls & UserInputControls.NullResponseAccepted) != 0,
                BasePoint = options.BasePoint,
                UseBasePoint = options.UseBasePoint
            };
            foreach (var k in options.Keywords) o.Keywords.Add(k.GlobalName, k.LocalName, k.DisplayName);
            return Last = editor.GetPoint(o);
        }
    }

    public abstract class Jig
    {
        protected internal abstract SamplerStatus Sampler(JigPrompts prompts);
        protected internal abstract bool Update();
    }

    public abstract class EntityJig : Jig
    {
        protected EntityJig(Entity entity) { Entity = entity; }
        protected Entity Entity { get; }
    }

    public class PointMonitorEventArgs : EventArgs
    {
        private readonly List<string> tips = new List<string>();

        internal PointMonitorEventArgs(InputPointContext context) { Context = context; }

        public InputPointContext Context { get; }
        public void AppendToolTipText(string value) => tips.Add(value);
        internal IEnumerable<string> ToolTips => tips;
    }

    public delegate void PointMonitorEventHandler(object sender, PointMonitorEventArgs e);

    /// <summary>The point under the "cursor" (the point typed) and the entity it picks.</summary>
    public class InputPointContext
    {
        private readonly ObjectId picked;

        internal InputPointContext(ObjectId picked) { this.picked = picked; }

        public FullSubentityPath[] GetPickedEntities() =>
            picked.IsNull ? new FullSubentityPath[0] : new[] { new FullSubentityPath(new[] { picked }) };
    }

    /// <summary>The awaitable result of Editor.CommandAsync; the command has run when it is handed out.</summary>
    public sealed class CommandResult : System.Runtime.CompilerServices.INotifyCompletion
    {
        public CommandResult GetAwaiter() => this;
        public bool IsCompleted => true;
        public void GetResult() { }
        public void OnCompleted(Action continuation) => continuation();
    }
}
