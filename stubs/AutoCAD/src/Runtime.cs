// Stand-in for the CAD host's Autodesk.AutoCAD.Runtime namespace: plug-in entry points, command and
// Lisp function attributes, and the host's exception type.
using System;

namespace Autodesk.AutoCAD.Runtime
{
    public interface IExtensionApplication
    {
        void Initialize();
        void Terminate();
    }

    [Flags]
    public enum CommandFlags
    {
        Modal = 0, Transparent = 1, UsePickSet = 2, Redraw = 4, NoPerspective = 8, NoMultiple = 16,
        NoTileMode = 32, NoPaperSpace = 64, NoOem = 256, Undefined = 512, InProgress = 1024, Defun = 2048,
        NoNewStack = 65536, NoInternalLock = 131072, DocReadLock = 524288, DocExclusiveLock = 1048576,
        Session = 2097152, Interruptible = 4194304, NoHistory = 8388608, NoUndoMarker = 16777216,
        NoBlockEditor = 33554432, NoActionRecording = 67108864, ActionMacro = 134217728, NoInferConstraint = 1073741824
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string globalName) : this(null, globalName, null, CommandFlags.Modal) { }
        public CommandMethodAttribute(string globalName, CommandFlags flags) : this(null, globalName, null, flags) { }
        public CommandMethodAttribute(string groupName, string globalName, CommandFlags flags) : this(groupName, globalName, null, flags) { }
        /// <summary>
        /// Only the global name is kept: the group name, localized name id and flags are ignored
        /// and not exposed. The host's attribute keeps them as GroupName, LocalizedNameId and
        /// Flags.
        /// </summary>
        public CommandMethodAttribute(string groupName, string globalName, string localizedNameId, CommandFlags flags)
        {
            GlobalName = globalName;
        }

        public string GlobalName { get; }
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class LispFunctionAttribute : Attribute
    {
        public LispFunctionAttribute(string globalName) { GlobalName = globalName; }
        public string GlobalName { get; }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class CommandClassAttribute : Attribute
    {
        public CommandClassAttribute(Type type) { Type = type; }
        public Type Type { get; }
    }

    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ExtensionApplicationAttribute : Attribute
    {
        public ExtensionApplicationAttribute(Type type) { Type = type; }
        public Type Type { get; }
    }

    /// <summary>Type codes of values passed between Lisp and .NET.</summary>
    public enum LispDataType
    {
        None = 5000, Double = 5001, Point2d = 5002, Int16 = 5003, Angle = 5004, Text = 5005, ObjectId = 5006,
        SelectionSet = 5007, Orientation = 5008, Point3d = 5009, Int32 = 5010, Void = 5014, ListBegin = 5016,
        ListEnd = 5017, DottedPair = 5018, Nil = 5019, DxfCode0 = 5020, T_atom = 5021, Real = Double
    }

    /// <summary>The host's progress meter on the status bar: here it writes how far it has come to the command line.</summary>
    public class ProgressMeter : DisposableWrapper
    {
        private int limit = 100, done, shownPercent;

        public void SetLimit(int max) => limit = Math.Max(1, max);

        public void Start(string displayString)
        {
            done = 0;
            shownPercent = 0;
            AcadStub.Host.Output.Write("\n" + displayString);
        }

        /// <summary>One more step; every tenth of the way is shown.</summary>
        public void MeterProgress()
        {
            done++;
            // Rounds down to a whole tenth and caps at 100. With a limit of 30, the fourth step
            // gives 400 / 30 = 13, which becomes 10, so " 10%" is shown once.
            int percent = (int)(100L * Math.Min(done, limit) / limit) / 10 * 10;
            if (percent <= shownPercent) return;
            shownPercent = percent;
            AcadStub.Host.Output.Write(" " + percent + "%");
        }

        public void Stop() => AcadStub.Host.Output.WriteLine();
    }

    public static class SystemObjects
    {
        public static DynamicLinker DynamicLinker { get; } = new DynamicLinker();
    }

    /// <summary>Loads native modules (ObjectARX): there are none here, so loading one fails as for a missing file.</summary>
    public class DynamicLinker
    {
        public bool LoadModule(string fileName, bool printit, bool asCmd) => throw new Exception(ErrorStatus.FileNotFound, fileName);
    }

    public enum ErrorStatus
    {
        /// <summary>
        /// This stub has far fewer members than the host's ErrorStatus, numbered in order from 0,
        /// so compare them by name.
        /// </summary>
        OK = 0, NotImplementedYet, InvalidInput, InvalidIndex, KeyNotFound, DuplicateKey, NullObjectId,
        NotOpenForWrite, WasErased, InvalidKey, DuplicateRecordName, NotInDatabase, AlreadyInDb, RegappIdNotFound,
        InvalidXDataInput, FileNotFound, NoDocument, NotApplicable, UserBreak, BadDwgFile, InvalidDxfCode,
        InvalidExtents, UnknownHandle, UndefinedLineType
    }

    public class Exception : System.Exception
    {
        public Exception(ErrorStatus errorStatus) : base(errorStatus.ToString()) { ErrorStatus = errorStatus; }
        public Exception(ErrorStatus errorStatus, string message) : base(message) { ErrorStatus = errorStatus; }
        public ErrorStatus ErrorStatus { get; }
        public override string Message => "e" + ErrorStatus;
    }
}
