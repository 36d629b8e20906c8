using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Xml.Linq;
using AreaPlanningDatabase;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Microsoft.Win32;
using TestSupport;
using CoreApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

/// <summary>
/// A planning session with 010's example loaded as well, the plan data store (the stand-in, in
/// this process) set in HKLM, the regulation menu file of the area-plan library written and the
/// exports' folder emptied.
/// </summary>
public abstract class KuntaGmlSession : PlanningSession
{
    protected static readonly XNamespace Plan = "http://tietomallit.ymparisto.fi/kaavatiedot/xml/1.0";
    protected static readonly XNamespace Gml = "http://www.opengis.net/gml/3.2";
    protected static readonly XNamespace Xlink = "http://www.w3.org/1999/xlink";
    private static string storeAddress;
    protected static readonly StringWriter storeLog = new StringWriter();

    protected KuntaGmlSession()
    {
        using (var key = Registry.LocalMachine.CreateSubKey(KeyPath))
            key.SetValue("KaatioStoreAddress", StoreAddress);
        if (Directory.Exists(ExportDirectory))
            Directory.Delete(ExportDirectory, true);
        Run("NETLOAD " + Path.Combine(HostSession.BinDirectory, "AreaPlanningKuntaGmlExample.dll"));
        WriteRegulations();
    }

    protected static string ExportDirectory => Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "AS Value Pack for Infra");
    protected static string ExportFile => Path.Combine(ExportDirectory, "KaavatietomalliExport.xml");

    private static string StoreAddress
    {
        get
        {
            if (storeAddress == null)
            {
                var free = new TcpListener(IPAddress.Loopback, 0);
                free.Start();
                int port = ((IPEndPoint)free.LocalEndpoint).Port;
                free.Stop();
                var data = Path.Combine(Path.GetTempPath(), "kaatiostore-" + port);
                new KaatioStore.Server(port, data, TextWriter.Synchronized(storeLog)).Start();
                storeAddress = "http://127.0.0.1:" + port + "/v1/store";
            }
            return storeAddress;
        }
    }

    protected static void SetXData(ObjectId id, params string[] keysAndValues)
    {
        var values = new Dictionary<string, string>();
        for (int i = 0; i < keysAndValues.Length; i += 2)
            values[keysAndValues[i]] = keysAndValues[i + 1];
        using (var tr = id.Database.TransactionManager.StartTransaction())
        {
            DwgSelection.SetXData(tr, values, id);
            tr.Commit();
        }
    }

    protected static Dictionary<string, string> XData(ObjectId id) => DwgSelection.GetXData(Open<Entity>(id));

    /// <summary>Ties the object to an area's centroid, or to the info block, as the attaching commands do.</summary>
    protected static void Attach(ObjectId id, ObjectId target, PlanDatabase.AreaType areaType) =>
        SetXData(id, "centroidHandle", Handle(target), "areaType", ((int)areaType).ToString());

    protected class Drawn
    {
        public ObjectId Info, Border, Centroid, Area, Usage, Line, Tree, Street;
    }

    /// <summary>
    /// A plan: its info block and border; a block (an area polygon on K00298T__BP_3, the XData
    /// number of a block, with its centroid point) with its usage AK, a building line "4 m" and a
    /// tree symbol attached; a street name attached to the info block (a regulation of the whole plan).
    /// </summary>
    protected Drawn DrawPlan()
    {
        var d = new Drawn { Info = InfoBlock("91-123", 150, 100) };
        d.Border = Pline("K00260T__BL820", true, 0, 0, 200, 0, 200, 150, 0, 150);
        d.Centroid = Add(new DBPoint(new Point3d(50, 40, 0)) { Layer = "K00298T__BP_3" });
        var polygon = new MPolygon { Layer = "K00298T__BP_3" };
        var ring = new Polyline(4) { Closed = true };
        foreach (var p in new[] { new Point2d(10, 10), new Point2d(90, 10), new Point2d(90, 70), new Point2d(10, 70) })
            ring.AddVertexAt(ring.NumberOfVertices, p, 0, 0, 0);
        polygon.AppendLoopFromBoundary(ring, false, 0.0001);
        d.Area = Add(polygon);
        SetXData(d.Area, "centroidHandle", Handle(d.Centroid));
        d.Usage = Text("K00214T__A_001", "AK", 50, 50);
        d.Line = Pline("K01201T__A_0101", false, 20, 20, 80, 20);
        Text("K01201T__A_0101", "4 m", 50, 22);
        d.Tree = Symbol("K01301T__A_0301", "puu", 60, 40);
        foreach (var id in new[] { d.Usage, d.Line, d.Tree })
            Attach(id, d.Centroid, PlanDatabase.AreaType.Block);
        d.Street = Text("K01401T__A_0401", "Keskuskatu", 100, 100);
        Attach(d.Street, d.Info, PlanDatabase.AreaType.PlanArea);
        return d;
    }

    protected static XElement Feature(XDocument doc, string producerSpecificId) =>
        doc.Root.Elements(Plan + "featureMember").Elements().Single(f => (string)f.Element(Plan + "producerSpecificIdentifier") == producerSpecificId);

    protected static void EraseAll(IEnumerable<ObjectId> ids)
    {
        var db = CoreApp.DocumentManager.MdiActiveDocument.Database;
        using (var tr = db.TransactionManager.StartTransaction())
        {
            foreach (var id in ids)
                tr.GetObject(id, OpenMode.ForWrite).Erase();
            tr.Commit();
        }
    }
}
