using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace StringLineEditor
{
    /// <summary>
    /// A set of string lines: read from a file or selected as 3D polylines, drawn, cleaned up and
    /// ordered for writing. In the drawing a line's name and infra code are kept in its InfraModel
    /// data (XData).
    /// </summary>
    internal class StringLines
    {
        internal enum SortOrder
        {
            FromLeftToRight
        }

        internal List<StringLine> Lines { get; } = new List<StringLine>();

        /// <summary>
        /// Asks for 3D polylines and reads them as string lines; false when none was selected.
        /// </summary>
        internal bool Select(string prompt)
        {
            Lines.Clear();
            var objIds = Drawing.SelectObjects(prompt, "POLYLINE", null);
            if (objIds == null)
            {
                return false;
            }
            var doc = Application.DocumentManager.MdiActiveDocument;
            using (var tr = doc.Database.TransactionManager.StartTransaction())
            {
                foreach (var objId in objIds)
                {
                    // The POLYLINE filter also admits 2D polylines.
                    var pline = tr.GetObject(objId, OpenMode.ForRead) as Polyline3d;
                    if (pline == null)
                    {
                        continue;
                    }
                    Point3dCollection vertices = Drawing.GetVertices(pline, tr, out _);
                    if (vertices.Count < 2)
                    {
                        continue;
                    }
                    var info = new InfraModelInfo();
                    info.SetFromEntity(pline);
                    var line = new StringLine();
                    line.AlignmentName = info.Name;
                    line.InfraCode = info.InfraCode;
                    line.IsCenterline = new InfraCoding(info.InfraCode, null, null, null).IsCenterline;
                    line.EntityId = objId;
                    foreach (Point3d pt in vertices)
                    {
                        line.Points.Add(pt);
                    }
                    Lines.Add(line);
                }
                tr.Commit();
            }
            return Lines.Count > 0;
        }

        /// <summary>
        /// Draws each line as a 3D polyline on the current layer, its name and code as its
        /// InfraModel data.
        /// </summary>
        internal void Draw()
        {
            var doc = Application.DocumentManager.MdiActiveDocument;
            using (var tr = doc.Database.TransactionManager.StartTransaction())
            {
                foreach (var line in Lines)
                {
                    var pline = new Polyline3d(Poly3dType.SimplePoly, new Point3dCollection(line.Points.ToArray()), false);
                    pline.SetDatabaseDefaults();
                    line.EntityId = Drawing.AddToModelSpace(tr, ObjectId.Null, pline);
                    var info = new InfraModelInfo(InfraModelInfo.InfraModelType.None, line.AlignmentName ?? string.Empty);
                    info.InfraCode = line.InfraCode ?? string.Empty;
                    info.AttachTo(pline);
                }
                tr.Commit();
            }
        }

        /// <summary>
        /// Asks for the cleanup options, then removes duplicate and needless points from the
        /// lines and erases lines that repeat or lie on another line, as the options say. Changed
        /// lines are redrawn in place of the old ones.
        /// </summary>
        internal void Cleanup()
        {
            if (!Settings.EditCleanupOptions())
            {
                return;
            }
            var tol = Settings.CleanupTolerance;
            int removedPoints = 0;
            int removedLines = 0;
            var doc = Application.DocumentManager.MdiActiveDocument;
            using (var tr = doc.Database.TransactionManager.StartTransaction())
            {
                var changed = new Dictionary<StringLine, int>();
                foreach (var line in Lines)
                {
                    int n = 0;
                    if (Settings.RemoveDuplicatePointsFromLines)
                    {
                        n += line.RemoveDuplicatePoints(tol);
                    }
                    if (Settings.RemoveCoPlanarPointsFromLines)
                    {
                        n += line.RemoveCoPlanarPoints(tol);
                    }
                    if (n != 0)
                    {
                        changed[line] = n;
                    }
                }
                var erased = new HashSet<StringLine>();
                foreach (var line in Lines)
                {
                    var others = Lines.Where(other => other != line && !erased.Contains(other));
                    if ((Settings.RemoveDuplicateLines && others.Any(other => line.IsDuplicateOf(other, tol))) ||
                        (Settings.RemoveCoPlanarLines && others.Any(other => line.LiesOn(other, tol))))
                    {
                        erased.Add(line);
                        tr.GetObject(line.EntityId, OpenMode.ForWrite).Erase();
                        removedLines++;
                    }
                    else if (changed.ContainsKey(line))
                    {
                        removedPoints += changed[line];
                        var ent = (Entity)tr.GetObject(line.EntityId, OpenMode.ForWrite);
                        line.EntityId = Drawing.Draw3DPolyline(tr, ent, new Point3dCollection(line.Points.ToArray()), ent.IsClosedPolyline());
                        ent.Erase();
                    }
                }
                Lines.RemoveAll(erased.Contains);
                tr.Commit();
            }
            Drawing.WriteLine("Poistettiin {0} taiteviivaa ja {1} taitepistettä.", removedLines, removedPoints);
        }

        /// <summary>
        /// Gives every line a name of its own: a line without a name is called "Taiteviiva", and a
        /// repeated name gets "_2", "_3"… after it.
        /// </summary>
        internal void FixDuplicateAlignmentNames()
        {
            var names = new HashSet<string>();
            foreach (var line in Lines)
            {
                var name = string.IsNullOrWhiteSpace(line.AlignmentName) ? "Taiteviiva" : line.AlignmentName;
                var unique = name;
                for (int i = 2; !names.Add(unique); i++)
                {
                    unique = name + "_" + i.ToString();
                }
                line.AlignmentName = unique;
            }
        }

        /// <summary>
        /// The lines ordered by their offset from the centre line (the first line when none is
        /// coded as one), measured at each line's middle point.
        /// </summary>
        internal IEnumerable<StringLine> GetLinesSorted(SortOrder sortOrder)
        {
            var reference = Lines.FirstOrDefault(l => l.IsCenterline) ?? Lines.FirstOrDefault();
            if (reference == null)
            {
                return Lines;
            }
            return Lines.OrderByDescending(l => l == reference || l.Points.Count == 0 ? 0.0 : reference.OffsetOf(l.Points[l.Points.Count / 2]));
        }
    }
}
