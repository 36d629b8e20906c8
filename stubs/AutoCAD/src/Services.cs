// Stand-in for the CAD host's database services: line weights, layouts, views, finding support
// files, symbol name rules, and the working database.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Exception = Autodesk.AutoCAD.Runtime.Exception;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>Line weights in hundredths of a millimetre.</summary>
    public enum LineWeight
    {
        ByLineWeightDefault = -3, ByBlock = -2, ByLayer = -1, LineWeight000 = 0, LineWeight005 = 5, LineWeight009 = 9,
        LineWeight013 = 13, LineWeight015 = 15, LineWeight018 = 18, LineWeight020 = 20, LineWeight025 = 25, LineWeight030 = 30,
        LineWeight035 = 35, LineWeight040 = 40, LineWeight050 = 50, LineWeight053 = 53, LineWeight060 = 60, LineWeight070 = 70,
        LineWeight080 = 80, LineWeight090 = 90, LineWeight100 = 100, LineWeight106 = 106, LineWeight120 = 120, LineWeight140 = 140,
        LineWeight158 = 158, LineWeight200 = 200, LineWeight211 = 211
    }

    /// <summary>A layout (a tab): the block that holds its entities. The drawing's layouts are in the ACAD_LAYOUT dictionary.</summary>
    [DxfName("LAYOUT")]
    public class Layout : DBObject
    {
        private string layoutName = "";
        private ObjectId blockTableRecordId;
        private int tabOrder;

        public ObjectId BlockTableRecordId => blockTableRecordId;

        internal static void AddDefaults(Database db)
        {
            var nod = (DBDictionary)db.NamedObjectsDictionaryId.Target;
            var layouts = new DBDictionary();
            nod.SetAt("ACAD_LAYOUT", layouts);
            var bt = (BlockTable)db.BlockTableId.Target;
            layouts.SetAt("Model", new Layout { layoutName = "Model", blockTableRecordId = bt[BlockTableRecord.ModelSpace] });
            layouts.SetAt("Layout1", new Layout { layoutName = "Layout1", blockTableRecordId = bt[BlockTableRecord.PaperSpace], tabOrder = 1 });
        }
    }

    /// <summary>A named view: what part of the drawing a window shows.</summary>
    [DxfName("VIEW")]
    public class ViewTableRecord : SymbolTableRecord
    {
        private Point2d centerPoint;
        private double height = 1, width = 1;
        private Vector3d viewDirection = Vector3d.ZAxis;

        public Point2d CenterPoint { get => centerPoint; set => centerPoint = value; }
        public double Height { get => height; set => height = value; }
        public double Width { get => width; set => width = value; }
        public Vector3d ViewDirection { get => viewDirection; set => viewDirection = value; }
    }

    public enum FindFileHint { Default = 0, FontFile = 1, CompiledShapeFile = 2, TrueTypeFontFile = 3, EmbeddedImageFile = 4, XRefDrawing = 5, PatternFile = 6, ArxApplication = 7, FontMapFile = 8, UnderlayFile = 9 }

    /// <summary>What the host program does for the database: finding support files, the working database, user breaks.</summary>
    public class HostApplicationServices
    {
        private static Database workingDatabase;

        public static HostApplicationServices Current { get; } = new HostApplicationServices();

        /// <summary>The database commands work on: the active document's, unless one was set.</summary>
        public static Database WorkingDatabase
        {
            get => workingDatabase != null && !workingDatabase.IsDisposed ? workingDatabase
                : ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument?.Database;
            set => workingDatabase = value;
        }

        /// <summary>
        /// A file found as the host finds it: as given (absolute, or relative to the current folder),
        /// then in the drawing's folder, then in each folder of the support path and in the host's Support folder. Not found: eFileNotFound.
        /// </summary>
        public string FindFile(string fileName, Database database, FindFileHint hint)
        {
            if (string.IsNullOrEmpty(fileName)) throw new Exception(ErrorStatus.FileNotFound);
            var name = fileName.Replace('\\', Path.DirectorySeparatorChar);
            if (File.Exists(name)) return Path.GetFullPath(name);
            var folders = new List<string>();
            var drawing = database?.Filename;
            if (!string.IsNullOrEmpty(drawing)) folders.Add(Path.GetDirectoryName(drawing));
            var support = ((ApplicationServices.AcadPreferences)ApplicationServices.Application.Preferences).Files.SupportPath;
            folders.AddRange(support.Split(';').Where(f => f.Trim().Length > 0));
            // Last the host's own support files (acadiso.lin), installed beside it.
            folders.Add(Path.Combine(Path.GetDirectoryName(typeof(HostApplicationServices).Assembly.Location), "Support"));
            foreach (var folder in folders)
            {
                var path = Path.Combine(folder.Replace('\\', Path.DirectorySeparatorChar), Path.IsPathRooted(name) ? Path.GetFileName(name) : name);
                if (File.Exists(path)) return Path.GetFullPath(path);
            }
            throw new Exception(ErrorStatus.FileNotFound, fileName);
        }

        /// <summary>Whether the user pressed Esc; the command line has no such key.</summary>
        public bool UserBreak() => false;
    }

    public static class SymbolUtilityServices
    {
        public static ObjectId GetBlockModelSpaceId(Database db) => BlockTableRecord.GetBlockModelSpaceId(db);

        /// <summary>The block name an insert of a drawing file gets: the file name without folder and extension.</summary>
        public static string GetBlockNameFromInsertPathName(string pathName) =>
            Path.GetFileNameWithoutExtension((pathName ?? "").Replace('\\', '/').Split('/').Last());

        /// <summary>Throws eInvalidInput when the name is no valid symbol name (empty, too long or with a forbidden character).</summary>
        public static void ValidateSymbolName(string name, bool allowVerticalBar)
        {
            if (!IsValidSymbolName(name, allowVerticalBar)) throw new Exception(ErrorStatus.InvalidInput, "Invalid symbol name: " + name);
        }

        private static bool IsValidSymbolName(string name, bool allowVerticalBar) =>
            !string.IsNullOrEmpty(name) && name.Length <= 255 && name.Trim() == name &&
            name.IndexOfAny("<>/\\\":;?*=`,".ToCharArray()) < 0 && (allowVerticalBar || name.IndexOf('|') < 0) && name.All(c => c >= ' ');
    }
}
