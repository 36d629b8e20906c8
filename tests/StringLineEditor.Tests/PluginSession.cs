// Test helpers for 029: a host session with StringLineEditor.dll loaded and the plug-in's registry
// settings at their defaults, a sample InfraModel file, entities put into the drawing, and answers to
// the dialogs the commands open.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Microsoft.Win32;
using TestSupport;
using CoreApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

public abstract class PluginSession : IDisposable
{
    /// <summary>
    /// The plug-in's settings key under HKEY_CURRENT_USER.
    /// </summary>
    private const string RegistryPath = @"Software\Cyvovo\Beldalio\FinnishValuePack\RoadStrings";
    protected readonly HostSession session = new HostSession();

    protected PluginSession()
    {
        // Passing false makes the delete quiet when the key is missing, so the first run on a
        // clean machine does not fail.
        Registry.CurrentUser.DeleteSubKeyTree(RegistryPath, false);
        // Loading the assembly registers the MILEREX commands that the tests run.
        session.Run("NETLOAD StringLineEditor.dll");
    }

    public void Dispose()
    {
        // The settings written during a test are removed, so the next test's constructor and other
        // runs see defaults.
        Registry.CurrentUser.DeleteSubKeyTree(RegistryPath, false);
        session.Dispose();
    }

    /// <summary>Coordinates are "N E Z": the first is the drawing's Y, the second its X.</summary>
    protected const string SampleFile = @"<?xml version=""1.0"" encoding=""UTF-8""?>
<LandXML xmlns=""http://www.inframodel.fi/inframodel"" version=""1.2"">
 <Units><Metric linearUnit=""meter""/></Units>
 <Surfaces name=""S""><Surface name=""Pinta"">
  <Definition surfType=""TIN""><Pnts><P id=""1"">100 200 10</P><P id=""2"">110 200 11</P><P id=""3"">100 210 12</P><P id=""4"">110 210 13</P></Pnts>
   <Faces><F>1 2 3</F><F>2 4 3</F></Faces></Definition>
  <SourceData><Breaklines>
   <Breakline name=""L1""><PntList3D>100 200 10 110 200 11 120 200 12</PntList3D><Feature code=""IM_coding""><Property label=""infraCoding"" value=""122""/></Feature></Breakline>
   <Breakline name=""CL""><PntList3D>100 205 10 110 205 11</PntList3D><Feature code=""IM_coding""><Property label=""infraCoding"" value=""121""/></Feature></Breakline>
  </Breaklines></SourceData>
  <Feature code=""IM_coding""><Property label=""surfaceCoding"" value=""201100""/></Feature></Surface></Surfaces>
 <Alignments name=""A""><Alignment name=""CL""><CoordGeom>
  <Line name=""e1""><Start>0 0</Start><End>0 100</End></Line>
  <Curve name=""e2"" rot=""cw"" radius=""100""><Start>0 100</Start><Center>-100 100</Center><End>-100 200</End></Curve>
  <Spiral name=""e3"" spiType=""clothoid""><Start>-100 200</Start><PI>-100 250</PI><End>-150 300</End></Spiral></CoordGeom>
  <Feature code=""IM_coding""><Property label=""infraCoding"" value=""121""/></Feature></Alignment></Alignments>
 <PlanFeatures name=""PF"">
  <PlanFeature name=""f1""><CoordGeom><IrregularLine><PntList3D>0 0 0 5 5 0</PntList3D></IrregularLine></CoordGeom>
   <Feature code=""IM_coding""><Property label=""infraCoding"" value=""311100""/></Feature>
   <Feature code=""IM_fence""><Property label=""fenceType"" value=""verkko""/></Feature></PlanFeature>
  <PlanFeature name=""f2""><Location>20 10 1.5</Location><Feature code=""IM_coding""><Property label=""infraCoding"" value=""326110""/></Feature></PlanFeature>
  <PlanFeature name=""f3""><Location>30 10 2.5</Location><Feature code=""IM_coding""><Property label=""infraCoding"" value=""999999""/></Feature></PlanFeature>
 </PlanFeatures>
</LandXML>";

    /// <summary>Writes a file into the session's folder and returns its path.</summary>
    protected string Write(string name, string text)
    {
        // Files go in the host session's home folder, so a test can pass a plain path to a
        // command.
        var path = Path.Combine(session.Home, name);
        File.WriteAllText(path, text);
        return path;
    }

    /// <summary>
    /// Read on each use, so it always names the document that is active at that moment.
    /// </summary>
    protected static Database Db => CoreApp.DocumentManager.MdiActiveDocument.Database;

    /// <summary>Puts entities into model space; returns their handles.</summary>
    protected static string Add(params Entity[] entities)
    {
        var handles = new List<string>();
        using (var tr = Db.TransactionManager.StartTransaction())
        {
            var ms = (BlockTableRecord)tr.GetObject(Db.CurrentSpaceId, OpenMode.ForWrite);
            foreach (var e in entities)
            {
                // The handle is read as a hexadecimal string, the form a command prompt accepts
                // for picking an entity by handle.
                handles.Add(ms.AppendEntity(e).Handle.ToString());
                // Without this call the new entity is not owned by the transaction, so committing
                // would not finish adding it.
                tr.AddNewlyCreatedDBObject(e, true);
            }
            tr.Commit();
        }
        // Several handles come back as one string separated by spaces, for example "2A 2B".
        return string.Join(" ", handles);
    }

    /// <summary>The entities of model space of one type, in drawing order.</summary>
    protected static List<T> All<T>() where T : Entity
    {
        using (var tr = Db.TransactionManager.StartTransaction())
        {
            var ms = (BlockTableRecord)tr.GetObject(Db.CurrentSpaceId, OpenMode.ForRead);
            // ToList runs the lazy query while the transaction is still open; enumerating after
            // disposal would read through a closed transaction.
            return ms.Cast<ObjectId>().Select(id => tr.GetObject(id, OpenMode.ForRead)).OfType<T>().ToList();
        }
    }

    protected static List<Point3d> Vertices(Polyline3d pline)
    {
        using (var tr = Db.TransactionManager.StartTransaction())
            return pline.Cast<ObjectId>().Select(id => ((PolylineVertex3d)tr.GetObject(id, OpenMode.ForRead)).Position).ToList();
    }

    /// <summary>
    /// A simple, open 3D polyline through the given points.
    /// </summary>
    protected static Polyline3d Polyline3d(params Point3d[] points) =>
        new Polyline3d(Poly3dType.SimplePoly, new Point3dCollection(points), false);

    protected static Polyline Polyline(params Point2d[] points)
    {
        var pline = new Polyline();
        // Zero bulge and zero widths give straight segments of no width.
        for (int i = 0; i < points.Length; i++) pline.AddVertexAt(i, points[i], 0, 0, 0);
        return pline;
    }

    /// <summary>Registers an application name for xdata and makes a layer, as other programs would have.</summary>
    protected static void Prepare(string regApp, params string[] layers)
    {
        using (var tr = Db.TransactionManager.StartTransaction())
        {
            var apps = (RegAppTable)tr.GetObject(Db.RegAppTableId, OpenMode.ForWrite);
            var app = new RegAppTableRecord { Name = regApp };
            apps.Add(app);
            tr.AddNewlyCreatedDBObject(app, true);
            var table = (LayerTable)tr.GetObject(Db.LayerTableId, OpenMode.ForWrite);
            foreach (var name in layers)
            {
                var layer = new LayerTableRecord { Name = name };
                table.Add(layer);
                tr.AddNewlyCreatedDBObject(layer, true);
            }
            tr.Commit();
        }
    }

    /// <summary>
    /// Group code 1001 names the application. Doubles become 1040 reals, and everything else
    /// becomes 1000 strings. For example, XData("A", "x", 2.0) gives (1001 A)(1000 x)(1040 2.0).
    /// </summary>
    protected static ResultBuffer XData(string app, params object[] values) =>
        new ResultBuffer(new[] { new TypedValue(1001, app) }.Concat(values.Select(v => new TypedValue(v is double ? 1040 : 1000, v))).ToArray());

    /// <summary>The InfraModel data of an entity: type, code, "name", name, then keys and values.</summary>
    protected static string[] Info(Entity e) =>
        e.GetXDataForApplication("MILEREXInfraModelInfo")?.AsArray().Skip(1).Select(v => (string)v.Value).ToArray() ?? new string[0];

    /// <summary>Answers the next dialog, of type T, when it shows: the action sets it and presses a button.</summary>
    protected static void OnDialog<T>(Action<T> answer) where T : Form => HostSession.Answer(form => answer((T)form));

    /// <summary>
    /// First throws if the form has no button with that DialogResult, so a missing button fails the
    /// test.
    /// </summary>
    protected static void Press(Form form, DialogResult button) =>
        AllControls(form).OfType<Button>().First(b => b.DialogResult == button).PerformClick();

    /// <summary>
    /// Depth-first: each control comes before its own children, so buttons nested in panels are
    /// found too.
    /// </summary>
    protected static IEnumerable<Control> AllControls(Control parent) =>
        parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(AllControls(c)));
}
