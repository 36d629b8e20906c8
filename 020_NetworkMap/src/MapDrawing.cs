/*
 * Draws a utility network from the map database into the active AutoCAD drawing and keeps link
 * data that ties drawn entities to database rows. DrawFromDatabase is the main path: it reads
 * equipments, connections, marking positions, structures, pipes and cross-sections through m_db.
 * DrawEquipments then inserts symbols and returns an id map that DrawPipes uses to link each pipe
 * line to its end symbols, and DrawEvents uses the resulting pipe map to place investigation
 * lines. Interactive commands pick entities, write the change to the database first and redraw
 * only on success; UpdateStructure and UpdateCrossSections only redraw. The static m_db and m_cfg,
 * the draw scale and the draw flags are state shared by every call, and Init fills the
 * configuration and database settings the rest depends on.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

using GARNOTRO.Base;

using Caup   = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace NetworkMap
{
  partial class MapDrawing
  {
    /// <summary>
    /// Which point of a pipe's cross-section the drawn pipe line stands for: the centre, the outer
    /// top or the inner bottom. DrawTubularSurface turns it into a vertical shift of one radius,
    /// and GetRefPointMKMString turns it into the level code written in soil markings.
    /// </summary>
    internal enum RefPoint : int
    {
      Middle = 0,
      OutsideTop = 1,
      /// <summary>
      /// Chosen for networks in the configured gravity list; DrawTubularSurface then lifts the
      /// sweep path by one radius, so the tube's bottom lies on the drawn line.
      /// </summary>
      InsideBottom = 2,
    }

    /// <summary>
    /// Set by Init whenever the LISP symbol kr_dbg is found, overwritten by DrawFromDatabase, and
    /// handed to the database wrapper.
    /// </summary>
    private bool m_isDebug;
    /// <summary>
    /// Guards many of the link Attach calls, so when set, entities are drawn but most of them get
    /// no link data.
    /// </summary>
    private bool m_isReadOnly;
    /// <summary>
    /// Set by both Init and DrawFromDatabase; DrawPipeMarking uses it to double marking text and
    /// multiply it by the configuration scale.
    /// </summary>
    private bool m_isGARNOTRODraw;
    /// <summary>
    /// Copied from DrawOptions by DrawFromDatabase and kept afterwards, so later structure and
    /// cross-section commands reuse the mode of the last draw. When true, pipes become 3D polylines
    /// at node levels, symbols sit at cover level, and shafts and channel surfaces are added.
    /// </summary>
    private bool m_isDraw3D;
    /// <summary>
    /// Adds swept tubular surfaces to pipes, canal pipes and manholes; it is read only inside code
    /// that already runs in 3D mode.
    /// </summary>
    private bool m_isDrawSolids;
    /// <summary>
    /// True when pipe type "I" is among the requested types; DrawChannelExtents then also draws the
    /// pipes of a canal's cross-section along the canal in the map.
    /// </summary>
    private bool m_drawCsPipesToMap;

    private Dictionary<string, ObjectId> m_layerIds = new Dictionary<string, ObjectId>();
    /// <summary>
    /// Ratio of the requested scale to the configured Scale, used to size symbols, texts, arrows
    /// and markings. Example: drawScale 1000 with Scale 500 gives 2.0. It stays at its previous
    /// value when a scale of 0.0001 or less is passed.
    /// </summary>
    private double m_drawScale = 1.0;
    /// <summary>
    /// Text style for elevation level texts. ObjectId.Null makes DrawText fall back to the
    /// drawing's current text style.
    /// </summary>
    private ObjectId m_markingStyleId = ObjectId.Null;
    /// <summary>
    /// Set by Init to the ROMANS text style when the language is "est" and used for all MKM soil
    /// marking texts. Otherwise it stays Null and the current text style is used.
    /// </summary>
    private ObjectId m_mkmStyleId = ObjectId.Null;

    /// <summary>
    /// Static, so every MapDrawing instance shares one database wrapper; Init replaces it with the
    /// instance the caller passes.
    /// </summary>
    private static MapDatabase m_db = new MapDatabase();
    /// <summary>
    /// Shared configuration filled by ReadCfg and ReadInstallationSettings in Init. The drawing
    /// methods read it for scales, layer names, symbol names, cfg switches and message texts.
    /// </summary>
    private static Configuration m_cfg = new Configuration();

    public MapDrawing()
    {
    }

    /// <summary>
    /// Prepares the shared state and returns false at the first failure: no active document, no cfg
    /// file, no installation settings, or failed database init. The configuration is read before
    /// m_db.Init receives it. With the language "est" it also makes sure a ROMANS text style
    /// exists; errors there are swallowed and do not fail Init.
    /// </summary>
    internal bool Init(bool isGARNOTRODraw, MapDatabase db)
    {
      // The caller's database replaces the static instance before any check can fail, so it is
      // kept even when Init returns false.
      m_db = db;

      // Get the current document and database
      Document doc = Caup.DocumentManager.MdiActiveDocument;
      if (doc == null)
        return false;

      if (!m_cfg.ReadCfg())
      {
        WriteLine("\nUtility Network cfg-file not found.");
        return false;
      }

      if (!m_cfg.ReadInstallationSettings(isGARNOTRODraw))
      {
        WriteLine("\nValue pack settings not found.");
        return false;
      }

      m_isGARNOTRODraw = isGARNOTRODraw;

      // Debug is on whenever GetLispSymbol returns anything other than null for kr_dbg in this
      // document.
      m_isDebug = false;
      if (doc.GetLispSymbol("kr_dbg") != null)
        m_isDebug = true;

      // Init the map database paramters
      if (!m_db.Init(m_cfg))
      {
        WriteLine("\nDatabase initialization failed.");
        return false;
      }

      m_db.IsDebug = m_isDebug;

      // Called only after the database init succeeded, and before any drawing that attaches link
      // or cross-section data.
      LinkData.InitBaseRegApps();
      CrossSectionLink.InitRegApp();

      m_layerIds.Clear();

      // The ROMANS style is prepared only for the "est" language; in other languages m_mkmStyleId
      // keeps whatever value it had.
      if ("est" == m_cfg.Language)
      {
        try
        {
          Database acCurDb = doc.Database;
          using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
          {
            TextStyleTable textStyleTable = acTrans.GetObject(acCurDb.TextStyleTableId, OpenMode.ForRead) as TextStyleTable;
            // An existing ROMANS style is reused; otherwise a new record loading romans.shx is
            // added. The table is upgraded to write only in that case.
            if (!textStyleTable.Has("ROMANS"))
            {
              TextStyleTableRecord newTextStyle = new TextStyleTableRecord();
              newTextStyle.FileName = "romans.shx";
              newTextStyle.Name     = "ROMANS";
              textStyleTable.UpgradeOpen();
              m_mkmStyleId = textStyleTable.Add(newTextStyle);
              acTrans.AddNewlyCreatedDBObject(newTextStyle, true);
            }
            else
              m_mkmStyleId = textStyleTable["ROMANS"];
            
            acTrans.Commit();
          }
        }
        catch
        {
        }
      }

      return true;
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="pipeIds">If this list is not empty then only equipments connected to these pipes and the
    /// pipe lines themselfves are drawn.</param>
    /// <param name="individualEqOrEventIds">If this list is not empty then only these equipments and/or
    /// events are drawn. If both pipeIds and this list are not empty, then the equipments for these pipes
    /// plus these equipments (or events) and the pipe lines themselves are drawn.</param>
    /// <param name="drawModes"></param>
    /// <returns></returns>
    internal bool DrawFromDatabase(List<string> pipeIds, List<string> individualEqOrEventIds,
      List<string> drawModes, List<string> pipeTypesToDraw, bool isGARNOTRODraw, double drawScale,
      bool isDebug)
    {
      // Runs the stages in a fixed order: read equipments and marking positions, read pipes and
      // cross-sections, draw equipments, draw pipes, then events. Equipments go first because
      // DrawPipes looks up end-symbol ids in drawnEquipments, and events need drawnPipes for
      // investigation lines. Once isUserBreak is set, the stages after it are skipped, and the
      // method returns false.
      m_isGARNOTRODraw = isGARNOTRODraw;
      m_isDebug = isDebug;
      DrawOptions drawOptions = new DrawOptions(drawModes, pipeTypesToDraw);
      m_isDraw3D = drawOptions.Draw3D;
      m_isDrawSolids = drawOptions.DrawSolids;
      // Cross-section pipes are projected onto the map only when type "I" is among the requested
      // pipe types.
      m_drawCsPipesToMap = pipeTypesToDraw.Contains("I");

      // Get the current document and database
      Document doc = Caup.DocumentManager.MdiActiveDocument;
      if (doc == null)
        return false;

      // Disconnects even after a failed connect and gives up. Every later exit also disconnects,
      // either directly or through IsUserBreak.
      if (!m_db.ConnectToDb())
      {
        m_db.DisconnectFromDb();
        return false;
      }

      Database dwgDb = doc.Database;
      Editor ed = doc.Editor;

      // Example: drawScale 500 with a configured Scale of 1000 gives m_drawScale 0.5. A zero or
      // tiny drawScale keeps the value from the previous call.
      if (drawScale > 0.0001)
        m_drawScale = drawScale / m_cfg.Scale;

      // Set empty list to null
      if (pipeIds != null && pipeIds.Count == 0)
        pipeIds = null;
      // From here on, null is the only form of "no filter". A null pipe list with individual ids
      // switches to equipment-only drawing, and only a full draw with neither only-mode zooms to
      // the database extents.
      if (individualEqOrEventIds != null && individualEqOrEventIds.Count == 0)
        individualEqOrEventIds = null;

      // If only individual equipments are to be drawn
      if (pipeIds == null && individualEqOrEventIds != null)
        drawOptions.OnlyEquipments = true;

      // Zoom to extents unless only equipments read
      if (pipeIds == null && !drawOptions.OnlyEquipments && !drawOptions.OnlyEvents)
        ZoomToExtents();

      // Stays null until ReadEquipments fills it; a null result stops the whole draw with message
      // 417.
      Dictionary<string, Equipment> equipments        = null;
      // Connection nodes keyed by strings whose part before the first underscore is the owning id.
      // pipeConnections is grouped per pipe in DrawPipes, and equipmentConnections is grouped per
      // equipment in DrawEquipments.
      SortedDictionary<string, PipeNode> pipeConnections = new SortedDictionary<string, PipeNode>();
      SortedDictionary<string, PipeNode> equipmentConnections = new SortedDictionary<string, PipeNode>();
      Dictionary<string, Position> elevMarkings       = null;
      Dictionary<string, Position> eqIdBoxes          = null;
      Dictionary<string, Position> eqMarkings         = null;
      Dictionary<string, Dictionary<int, Position>> mkmPositions = null;
      Dictionary<string, List<StructurePart>> eqExtensions = null;

      WriteLine(583);

      // Disable entity usage indicator show in menu. Causes slowness in AC2017
      int entityUsageIndicatorValue = int.Parse(Caup.GetSystemVariable("SHOWLAYERUSAGE").ToString());
      if (entityUsageIndicatorValue != 0)
        Caup.SetSystemVariable("SHOWLAYERUSAGE", 0);

      // Set by a failed read, a cancelled progress tick or a null result from a drawing stage.
      // Each later stage tests it, and its negation is the return value.
      bool isUserBreak = false;
      // Both stay null in only-event mode, and drawnPipes also stays null in equipment-only mode.
      // DrawEvents checks drawnPipes for null before using it.
      Dictionary<string, ObjectId> drawnEquipments = null;
      Dictionary<string, ObjectId> drawnPipes = null;

      if (!drawOptions.OnlyEvents)
      { 
        // Four progress steps cover the reads. A false Tick marks a break, and the later reads in
        // this block test it, except ReadStructures, which runs regardless.
        LongOperationManager lom = new LongOperationManager(m_cfg.GetMsg(8));
        using (lom)
        {
          lom.SetTotalOperations(4);

          // Reads equipments for the pipe filter, the individual ids, or both, as described in the
          // summary above.
          m_db.ReadEquipments(pipeIds, individualEqOrEventIds, ref equipments, drawOptions);
          if (equipments == null)
          {
            WriteLine(417); // At least one equipment must be specified.
            isUserBreak = true;
          }
          else
          {
            if (!lom.Tick())
              isUserBreak = true;

            WriteLine(582);
            if (!drawOptions.OnlyEquipments && !isUserBreak)
            { // read connections between pipes and structures 
              m_db.ReadConnections(pipeIds, pipeConnections,
                equipmentConnections);
            }

            if (!lom.Tick())
              isUserBreak = true;

            WriteLine(584);
            // With a pipe filter, positions are read only for the equipments just found. Otherwise
            // null is passed on, as for the other unfiltered reads.
            List<string> eqIds = null;
            if (pipeIds != null)
              eqIds = equipments.Keys.ToList();
            // Each marking position set is read only when its draw option is on. Unread sets stay
            // null, and DrawEquipments reads each one only under the same option or through
            // ReadPt, which accepts null.
            if (drawOptions.EqIdBoxes && !isUserBreak)
              m_db.ReadPositions(eqIds, "VT", out eqIdBoxes);

            if (!lom.Tick())
              isUserBreak = true;

            if (drawOptions.ElevMarkings && !isUserBreak)
              m_db.ReadPositions(eqIds, "VL", out elevMarkings);

            if (!lom.Tick())
              isUserBreak = true;

            if (drawOptions.EqMarkings && !isUserBreak)
              m_db.ReadPositions(eqIds, "VM", out eqMarkings);

            if (drawOptions.MKMMarkings && !isUserBreak)
              m_db.ReadMKMPositions(eqIds, "VK", out mkmPositions);

            WriteLine(662);
            // ReadStructures takes no filter and runs even after a cancelled tick. Its result
            // holds structure parts keyed by equipment id.
            eqExtensions = m_db.ReadStructures();
          }
        }

        // Created empty, not null, so DrawEquipments and DrawPipes can do lookups even in
        // equipment-only mode. crossSections is keyed by reference pipe id and then by section
        // number, where 0 and 1000 are the ends.
        Dictionary<string, Pipe> pipes = new Dictionary<string, Pipe>();
        Dictionary<string, Dictionary<int, CrossSection>> crossSections = new Dictionary<string, Dictionary<int, CrossSection>>();
        if (!drawOptions.OnlyEquipments && !isUserBreak)
        { // Read pipes
          WriteLine(586);
          m_db.ReadPipes(pipeIds, pipes, pipeTypesToDraw);
          // Cross-sections are needed only for canal pipes, so they are read only when type "K" is
          // requested.
          if (!isUserBreak && pipeTypesToDraw.Contains("K"))
          {
            WriteLine(654);  
            m_db.ReadCrossSections(crossSections);
          }
        }

        if (!isUserBreak)
        { // Draw equipments read from DB
          WriteLine(110);
          // The returned map of equipment id to block id feeds DrawPipes; a null return counts as
          // a user break.
          drawnEquipments = DrawEquipments(equipments, equipmentConnections, elevMarkings, eqIdBoxes,
            eqMarkings, eqExtensions, mkmPositions, pipes, crossSections, drawOptions);
          if (drawnEquipments == null)
            isUserBreak = true;
        }

        if (!drawOptions.OnlyEquipments && !isUserBreak)
        { // Draw pipes read from DB
          WriteLine(109);
          drawnPipes = DrawPipes(pipes, pipeConnections, crossSections, drawnEquipments, drawOptions);
          if (drawnPipes == null)
            isUserBreak = true;
        }
      }

      bool isDrawEvents = drawOptions.Events;

      if (isDrawEvents && !isUserBreak)
      {
        WriteLine(402);
        Dictionary<string, Event> events = new Dictionary<string, Event>();
        List<string> eventIds = new List<string>();

        // In only-event mode the individual ids are matched against the column given by
        // GetColumn(12, 1). Otherwise events are collected in three passes: through JACLINK with
        // the pipe filter, through VACLINK with the drawn equipments, and through TACLINK with the
        // events found so far, so events linked to those events are added too.
        if (drawOptions.OnlyEvents)
        {
          string keyCol = m_db.GetColumn(12, 1);
          m_db.ReadEvents(individualEqOrEventIds, keyCol, events);
        }
        else
        {
          m_db.ReadEvents(pipeIds, "JACLINK", events);

          // A cancel here returns at once; IsUserBreak has already disconnected from the database.
          if (IsUserBreak())
            return false;

          List<string> eqIds = new List<string>(drawnEquipments.Count);
          eqIds.AddRange(drawnEquipments.Keys);
          m_db.ReadEvents(eqIds, "VACLINK", events);

          // Capacity is set to the event count before the keys are copied in.
          eventIds.Capacity = events.Count;
          eventIds.AddRange(events.Keys);
          m_db.ReadEvents(eventIds, "TACLINK", events);
        }

        // Rebuilt from every collected event, so positions are read for all of them, including
        // those added by the TACLINK pass.
        eventIds.Clear();
        eventIds.AddRange(events.Keys);

        Dictionary<string, Position> eventPts;
        Dictionary<string, Position> eventRefPts;
        Dictionary<string, Position> investigationStartPts;
        Dictionary<string, Position> investigationEndPts;
        Dictionary<string, Position> investigationRefPts;

        // Five position sets per event, in the roles DrawEvents gives them: TP is the event point,
        // TT the symbol point, and T1, T2 and T3 the investigation start, end and offset
        // reference.
        m_db.ReadPositions(eventIds, "TP", out eventPts);
        m_db.ReadPositions(eventIds, "TT", out eventRefPts);
        m_db.ReadPositions(eventIds, "T1", out investigationStartPts);
        m_db.ReadPositions(eventIds, "T2", out investigationEndPts);
        m_db.ReadPositions(eventIds, "T3", out investigationRefPts);

        // DrawEvents returns false only when the user cancels, and that becomes a break.
        isUserBreak = !DrawEvents(events, eventPts, eventRefPts, drawnPipes,
          investigationStartPts, investigationEndPts, investigationRefPts);
      }

      // Restore entity usage indicator setting
      Caup.SetSystemVariable("SHOWLAYERUSAGE", entityUsageIndicatorValue);

      m_db.DisconnectFromDb();

      return !isUserBreak;
    }

    /// <summary>
    /// Draws one canal cross-section beside an end of its reference pipe: a reference line from the
    /// pipe end to the section's placement point, the outline if present, and a circle for each
    /// section pipe, with a cross inside pipes that carry cables. Section "0" attaches at the first
    /// vertex and any other number at the last. The drawn ids are gathered in a CrossSectionLink
    /// built on the reference pipe's id. Returns null when the pipe has fewer than two usable
    /// vertices.
    /// </summary>
    private List<ObjectId> DrawCrossSection(
      Transaction tr,
      CrossSection crossSection,
      Pipe refPipe,
      ObjectId refPipeObjId,
      List<Point2d> refPipeVertices,
      List<string> pipesHavingCables)
    {
      List<ObjectId> drawnEntities = new List<ObjectId>();

      // Callers without a vertex list pass null, and the vertices are then read from the drawn
      // pipe polyline.
      if (refPipeVertices == null)
        refPipeVertices = GetVertices(tr, refPipeObjId);

      if (refPipeVertices == null)
      {
        WriteLine("\nDrawCrossSection : invalid ref pipe polyline, cs not drawn.");
        return null;
      }

      Point2d refPipePt = refPipeVertices.First();
      if (crossSection.Nr != "0")
        refPipePt = refPipeVertices.Last();

      // Draw reference line
      Point2d refPoint = refPipePt;
      // A section with no stored offset (length 0.0001 or less) is placed at a fixed (1.0, 0.3)
      // from the pipe end.
      if (crossSection.RefOffset.Length > 0.0001)
        refPoint = refPoint + crossSection.RefOffset;
      else // This is not a canal cross-section file
        refPoint = refPoint + new Vector2d(1.0, 0.3);
      
      // Layer type "25" on the canal's network holds the reference line and the outline.
      ObjectId layerId = CreateLayer(tr, refPipe.Network, "25", null);
      CrossSectionLink link = new CrossSectionLink(refPipeObjId, crossSection.Nr);

      // The reference line runs from the placement point back to the pipe end, which ties the
      // section visually to the canal.
      link.RefLineObjectId = DrawPolyline(tr, layerId, new List<Point2d>() { refPoint, refPipePt }, false);

      // Draw extents polylines
      if (crossSection.HasOutline)
        link.OutlineObjectId = DrawPolyline(tr, layerId, refPoint, crossSection.Outline, true);

      // Draw pipes in the cross section
      foreach (Pipe pipe in crossSection.Pipes)
      {
        string pipeId = pipe.Id;
        Vector2d pipePos;
        if (!crossSection.PipePositions.TryGetValue(pipeId, out pipePos))
        {
          WriteLine("Pipe " + pipeId + " position in cross section missing.");
          continue;
        }

        ObjectId drawLayerId = CreateLayer(tr, pipe.Network, "24", pipe.Specification);

        // The diameter string is divided by 2000 to get the radius. Example: "200" gives 0.1, and
        // an unreadable diameter falls back to 10, giving 0.005.
        double radius = ReadDbl(pipe.Diameter, 10.0) / 2000.0;
        Point2d currentPt = refPoint + pipePos;

        ObjectId circleObjId = DrawCircle(tr, drawLayerId, currentPt, radius);
        if (!circleObjId.IsNull)
        {
          link.AddCsPipe(circleObjId);
          link.AttachIdToCsPipe(tr, pipeId, circleObjId);

          // Pipes listed by GetPipesHavingCables get an extra cross, which is added to the link
          // under the same pipe id as the circle.
          if (pipesHavingCables.Contains(pipeId))
          {
            // The size is radius × 1.414, so each arm reaches about 0.707 × radius along both
            // axes, and its tip lands roughly one radius from the centre, on the circle.
            ObjectId crossObjId = DrawCross(tr, drawLayerId, currentPt, radius * 1.414);
            link.AddCsPipe(crossObjId);
            link.AttachIdToCsPipe(tr, pipeId, crossObjId);
          }
        }
      }

      // Link data is written once, after all circles and crosses are added.
      link.Attach(tr);

      return drawnEntities;
    }

    /// <summary>
    /// Returns the start and end of any curve as XY points, dropping Z. Returns null for a null,
    /// invalid, erased or non-curve object.
    /// </summary>
    private List<Point2d> GetStartAndEndPoint(Transaction tr, ObjectId objId)
    {
      Point3d startPoint = new Point3d();
      Point3d endPoint = new Point3d();
      bool isOk = false;

      DBObject dbEnt = GetDBObject(tr, objId, OpenMode.ForRead);
      if (dbEnt == null)
        return null;

      if (dbEnt is Curve)
      {
        Curve curve = dbEnt as Curve;
        isOk = true;
        startPoint = curve.StartPoint;
        endPoint = curve.EndPoint;
      }

      if (!isOk)
        return null;

      List<Point2d> points = new List<Point2d>()
      { new Point2d(startPoint.X, startPoint.Y), new Point2d(endPoint.X, endPoint.Y) };

      return points;
    }

    /// <summary>
    /// Collects the XY of every vertex of a lightweight, 2D or 3D polyline, dropping Z. Any other
    /// entity type, or a result with fewer than two points, gives null.
    /// </summary>
    private List<Point2d> GetVertices(Transaction tr, ObjectId objId)
    {
      List<Point2d> pts = new List<Point2d>();

      DBObject dbEnt = GetDBObject(tr, objId, OpenMode.ForRead);
      if (dbEnt == null)
        return null;

      if (dbEnt is Polyline)
      {
        Polyline pl = dbEnt as Polyline;
        for (int i = 0; i < pl.NumberOfVertices; i++)
        {
          pts.Add(pl.GetPoint2dAt(i));
        }
      }
      else if (dbEnt is Polyline2d)
      {
        Polyline2d pl = dbEnt as Polyline2d;
        foreach (ObjectId vertexId in pl)
        {
          Vertex2d v = tr.GetObject(vertexId, OpenMode.ForRead) as Vertex2d;
          // VertexPosition gives the vertex in world coordinates, which matters for 2D polylines
          // with a non-default elevation or normal.
          Point3d pt3d = pl.VertexPosition(v);
          pts.Add(new Point2d(pt3d.X, pt3d.Y));
        }
      }
      else if (dbEnt is Polyline3d)
      {
        Polyline3d pl = dbEnt as Polyline3d;
        foreach (ObjectId vertexId in pl)
        {
          PolylineVertex3d v = tr.GetObject(vertexId, OpenMode.ForRead) as PolylineVertex3d;
          Point3d pt = v.Position;
          pts.Add(new Point2d(pt.X, pt.Y));
        }
      }

      if (pts.Count < 2)
        return null;

      return pts;
    }

    /// <summary>
    /// Opens an object in the given mode, or returns null for a null, invalid or erased id. The two
    /// true arguments allow opening erased objects and force-open on locked layers, so the IsErased
    /// test is what filters out erased ones.
    /// </summary>
    internal static DBObject GetDBObject(Transaction tr, ObjectId objId, OpenMode openMode)
    {
      if (objId.IsNull || !objId.IsValid)
        return null;

      // Opening with forceOpenOnLockedLayer lets ForWrite callers change entities even on locked
      // layers.
      DBObject obj = tr.GetObject(objId, openMode, true, true);
      if (obj == null || obj.IsErased)
        return null;

      return obj;
    }

    /// <summary>
    /// Pads the message with a leading space and ends it with a newline on the active document's
    /// command line.
    /// </summary>
    internal void WriteLine(string msg)
    {
      WriteText(" " + msg + "\n");
    }

    /// <summary>
    /// Assumes an active document; every message from this class goes through here.
    /// </summary>
    private void WriteText(string msg)
    {
      Caup.DocumentManager.MdiActiveDocument.Editor.WriteMessage(msg);
    }

    /// <summary>
    /// Looks up the message text by number in the configuration before writing it.
    /// </summary>
    private void WriteLine(int msgNum)
    {
      WriteLine(m_cfg.GetMsg(msgNum));
    }

    /// <summary>
    /// Starts on a new line but adds no newline, so the user's input follows the prompt text.
    /// </summary>
    private void WritePromptLine(int msgNum)
    {
      WriteText("\n" + m_cfg.GetMsg(msgNum));
    }

    /// <summary>
    /// Inserts a symbol for each event, a reference line from the event point to the symbol, and,
    /// for investigations along a drawn pipe, a polyline parallel to the pipe. Events with no
    /// network, no position or no known symbol are skipped, most with a message. Returns false only
    /// when the user cancels. Because the return happens inside the using block, the transaction is
    /// then disposed without commit, and no entity from this stage remains.
    /// </summary>
    private bool DrawEvents(
      Dictionary<string, Event> events,
      Dictionary<string, Position> eventPts,
      Dictionary<string, Position> eventRefPts,
      Dictionary<string, ObjectId> drawnPipes,
      Dictionary<string, Position> investigationStartPts,
      Dictionary<string, Position> investigationEndPts,
      Dictionary<string, Position> investigationRefPts)
    {
      // Missing events or symbol positions mean there is nothing to draw, and this counts as
      // success.
      if (events == null)
        return true;

      if (eventRefPts == null)
        return true;

      Database dwgDb = Caup.DocumentManager.MdiActiveDocument.Database;

      using (Transaction tr = dwgDb.TransactionManager.StartTransaction())
      {
        LongOperationManager lom = new LongOperationManager(m_cfg.GetMsg(587));
        lom.SetTotalOperations(events.Count);
        foreach (var pair in events)
        {
          if (!lom.Tick())
            return false;

          string eventId = pair.Key;
          Event ev = pair.Value;
          string type = ev.Type;
          // Events whose type equals message 176 are skipped without a message.
          if (m_cfg.GetMsg(176) == type)
            continue;

          string network = ev.Network;
          if (network == "")
          {
            WriteLine("No network for event " + eventId);
            continue;
          }

          // The first character of the type picks the symbol family. If the rest is not an
          // integer, the family becomes "J". Example: "T12" keeps "T", while "TX" becomes "J" but
          // the type string stays "TX".
          string symbolPrefix = type.Substring(0, 1);
          int typeNr;
          if (!int.TryParse(type.Substring(1), out typeNr))
            symbolPrefix = "J";

          Point2d eventPt = new Point2d();
          bool isPosSet = false;
          List<Point2d> investigationPts = null;
          string specification = ev.Spesification;
          // Layer type "10" by default, "4" for J events and "3" for investigations.
          string layerType = "10";
          if ("J" == symbolPrefix)
            layerType = "4";
          else if ("T" == symbolPrefix)
          {
            // A T event without a specification is an investigation. One with a specification uses
            // its start point, and if that is missing, it is drawn as a J event whose type is the
            // specification.
            if (string.IsNullOrEmpty(specification))
            { // Investigation
              layerType = "3";
              Point2d startPt = new Point2d();
              Point2d endPt = new Point2d();
              Point2d refPt = new Point2d();
              bool hasStartPt = ReadPt(eventId, investigationStartPts, ref startPt);
              bool hasEndPt = ReadPt(eventId, investigationEndPts, ref endPt);
              bool hasRefPt = ReadPt(eventId, investigationRefPts, ref refPt);
              string connPipeId = ev.ConnPipeId;
              ObjectId pipeObjId;
              // The parallel line needs all three investigation points and a connecting pipe drawn
              // in this run. Otherwise the start point alone becomes the event point.
              if (hasStartPt && hasEndPt && hasRefPt && !string.IsNullOrEmpty(connPipeId) &&
                drawnPipes != null && drawnPipes.TryGetValue(connPipeId, out pipeObjId))
              {
                // The first point of the investigation line becomes the event point, so the
                // reference line starts at the line's start.
                investigationPts = GetInvestigationLinePts(tr, pipeObjId, startPt, endPt, refPt);
                if (investigationPts != null && investigationPts.Count > 1)
                {
                  eventPt = investigationPts[0];
                  isPosSet = true;
                }
              }
              else if (hasStartPt)
              {
                eventPt = startPt;
                isPosSet = true;
              }
              else
                WriteLine("Unrecognized investigation " + eventId + ", type=" + type + ", spec=" + specification);
            }
            else if (ReadPt(eventId, investigationStartPts, ref eventPt))
              isPosSet = true;
            else
            {
              symbolPrefix = "J";
              type = specification;
            }
          }

          // Investigations and T events with a start point may already have a point; all other
          // events take it from TP.
          if (!isPosSet && !ReadPt(eventId, eventPts, ref eventPt))
          {
            WriteLine("No position for event " + eventId);
            continue;
          }

          // Symbol keys are the prefix, an underscore and the type, e.g. "T_T12"; an unknown key
          // skips the event without a message.
          string blockName = m_cfg.FindSymbol(symbolPrefix + "_" + type);
          if (blockName == null)
            continue;

          // Without a TT position, the symbol goes 10 × Scale × m_drawScale up and right of the
          // event point. Example: Scale 1 and m_drawScale 2 put it 20 units away on each axis.
          double scale = m_cfg.Scale * m_drawScale;
          Point2d symbolPt = new Point2d();
          if (!ReadPt(eventId, eventRefPts, ref symbolPt))
          {
            symbolPt = eventPt + new Vector2d(10.0 * scale, 10.0 * scale);
            WriteLine("Event " + eventId + " symbol position not found, using default position.");
          }

          string completion = ev.Completion;
          // 256 is ByLayer colour. Completions equal to message 217 or 218 switch both symbol and
          // reference line to colour index 2 or 3.
          int colorIndex = 256;
          if (m_cfg.GetMsg(217) == completion)
            colorIndex = 2;
          else if (m_cfg.GetMsg(218) == completion)
            colorIndex = 3;

          ObjectId layerId = CreateLayer(tr, network, layerType, null);
          // InsertSymbol resolves the same layer again from network and layer type, and scales the
          // block by Symscale × Scale × m_drawScale.
          ObjectId symbolId = InsertSymbol(tr, blockName, new Point3d(symbolPt.X, symbolPt.Y, 0.0),
            network, layerType, 0.0, colorIndex);
          if (symbolId.IsNull)
          {
            WriteLine("Failed inserting event symbol " + blockName + " for event " + eventId);
            continue;
          }

          // DrawPolyline returns Null for a null list, so events without investigation points get
          // no investigation line.
          ObjectId investigationLineId = DrawPolyline(tr, layerId, investigationPts, false);

          List<Point2d> refLinePts = new List<Point2d>(2);
          refLinePts.Add(eventPt);
          refLinePts.Add(symbolPt);
          // The reference line uses the same colour as the symbol.
          ObjectId refLineId = DrawPolyline(tr, layerId, refLinePts, colorIndex, false);

          if (!m_isReadOnly)
          {
            // EventLink ties the symbol to the event id, the reference line and the investigation
            // line. The last id may be Null.
            EventLink link = new EventLink(symbolId, eventId, refLineId, investigationLineId);
            link.Attach(tr);
          }
        }

        lom.Dispose();
        tr.Commit();
      }

      return true;
    }

    /// <summary>
    /// Builds an investigation line as a stretch of a parallel to the pipe. pt1 and pt2 are
    /// projected onto the pipe, pt3 sets how far from the pipe and on which side the parallel lies,
    /// and the result runs from pt1's projection to pt2's projection along the parallel, with the
    /// parallel's inner vertices in between. Returns null if the pipe is not a lightweight polyline
    /// or no parallel can be built.
    /// </summary>
    private List<Point2d> GetInvestigationLinePts(Transaction tr, ObjectId pipeObjId,
      Point2d pt1, Point2d pt2, Point2d pt3)
    {
      List<Point2d> pts = new List<Point2d>();

      Polyline pipeLine = GetDBObject(tr, pipeObjId, OpenMode.ForRead) as Polyline;
      if (pipeLine == null)
      {
        WriteLine("Pipe line not found for investigation.");
        return null;
      }

      Point3d refPt = new Point3d(pt3.X, pt3.Y, 0.0);
      Point3d startPt = pipeLine.GetClosestPointTo(new Point3d(pt1.X, pt1.Y, 0.0), true);
      Point3d endPt = pipeLine.GetClosestPointTo(new Point3d(pt2.X, pt2.Y, 0.0), true);
      Point3d refPtOnPipe = pipeLine.GetClosestPointTo(refPt, true);
      // The offset distance is pt3's distance from the pipe, measured with the pipe extended.
      // Example: pt3 2.0 units beside a straight pipe gives 2.0.
      double offsetDist = pt3.GetDistanceTo(new Point2d(refPtOnPipe.X, refPtOnPipe.Y));

      // FindOffset builds parallels on both sides and keeps the one nearest pt3, so the sign does
      // not choose the side. The retry with the negated distance runs only when nothing came back.
      Polyline offsetLine = FindOffset(pipeLine, offsetDist, refPt);
      if (offsetLine == null)
        offsetLine = FindOffset(pipeLine, -offsetDist, refPt);

      if (offsetLine == null)
      {
        WriteLine("Failed offsetting pipe to create investigation line.");
        return null;
      }

      Point3d lineStart = offsetLine.GetClosestPointTo(startPt, true);
      Point3d lineEnd = offsetLine.GetClosestPointTo(endPt, true);
      double startParam = offsetLine.GetParameterAtPoint(lineStart);
      double endParam = offsetLine.GetParameterAtPoint(lineEnd);
      bool isReversed = false;
      // Parameters grow along the parallel, so the ends are swapped when pt1 lies further along it
      // than pt2. The final list is reversed to restore pt1-to-pt2 order.
      if (startParam > endParam)
      {
        isReversed = true;
        Point3d tmpPt = lineStart;
        lineStart = lineEnd;
        lineEnd = tmpPt;
        double tmpParam = startParam;
        startParam = endParam;
        endParam = tmpParam;
      }

      pts.Add(new Point2d(lineStart.X, lineStart.Y));
      int vertexCount = offsetLine.NumberOfVertices;
      // Only inner vertices are candidates, since the ends come from the projections. Vertices
      // before startParam are skipped, and the loop stops at the first one past endParam.
      for (int i = 1; i < vertexCount - 1; i++)
      {
        Point3d vertex = offsetLine.GetPoint3dAt(i);
        double param = offsetLine.GetParameterAtPoint(vertex);
        if (param < startParam)
          continue;

        if (param > endParam)
          break;

        pts.Add(new Point2d(vertex.X, vertex.Y));
      }

      // The parallel is a temporary, non-database object, so it is disposed once its points are
      // copied.
      offsetLine.Dispose();
      pts.Add(new Point2d(lineEnd.X, lineEnd.Y));
      if (isReversed)
        pts.Reverse();

      return pts;
    }

    /// <summary>
    /// Offsets the polyline by the distance on both sides and returns the lightweight polyline
    /// nearest pt, or null when none results. Candidates are keyed by distance in a SortedList, so
    /// the first value is the nearest.
    /// </summary>
    private Polyline FindOffset(Polyline pline, double offsetDist, Point3d pt)
    {
      SortedList<double, Polyline> offsetLines = new SortedList<double, Polyline>();
      DBObjectCollection offsetCurves = pline.GetOffsetCurves(offsetDist);
      foreach (DBObject obj in pline.GetOffsetCurves(-offsetDist))
        offsetCurves.Add(obj);

      foreach (DBObject obj in offsetCurves)
      {
        Polyline offsetLine = obj as Polyline;
        if (offsetLine != null)
        {
          Point3d closestPt = offsetLine.GetClosestPointTo(pt, true);
          // Non-polyline results are disposed at once, since they are not added to any database.
          offsetLines[closestPt.DistanceTo(pt)] = offsetLine;
        }
        else
          obj.Dispose();
      }

      // Keep the nearest offset line
      Polyline nearestLine = null;
      bool isFirst = true;
      // Only the first, nearest candidate is kept; the others are disposed.
      foreach (Polyline offsetLine in offsetLines.Values)
      {
        if (isFirst)
          nearestLine = offsetLine;
        else
          offsetLine.Dispose();

        isFirst = false;
      }

      return nearestLine;
    }

    /// <summary>
    /// Asks the host whether the user cancelled. On a cancel it also disconnects from the database,
    /// so callers can simply return.
    /// </summary>
    private bool IsUserBreak()
    {
      // Join with a zero timeout returns immediately and does not block the thread.
      Thread.CurrentThread.Join(0);
      if (!HostApplicationServices.Current.UserBreak())
        return false;

      m_db.DisconnectFromDb();
      return true;
    }

    /// <summary>
    /// Sets the view to the database extents, centred on their midpoint. Does nothing when there is
    /// no document or GetExtents fails.
    /// </summary>
    private void ZoomToExtents()
    {
      Document doc = Caup.DocumentManager.MdiActiveDocument;
      if (doc == null)
        return;

      double minX, minY, maxX, maxY;
      if (!m_db.GetExtents(out minX, out minY, out maxX, out maxY))
        return;

      Editor ed = doc.Editor;
      using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
      {
        using (ViewTableRecord view = new ViewTableRecord())
        {
          // Example: X from 100 to 300 and Y from 50 to 150 give centre (200, 100), width 200 and
          // height 100.
          view.CenterPoint = new Point2d(minX + (maxX - minX) / 2.0, minY + (maxY - minY) / 2.0);
          view.Height = maxY - minY;
          view.Width = maxX - minX;
          ed.SetCurrentView(view);
        }

        tr.Commit();
      }
    }

    /// <summary>
    /// Returns null if any step fails or the user breaks the operation.
    /// </summary>
    /// <param name="drawnEquipments"></param>
    /// <param name="pipeConnections"></param>
    /// <param name="crossSections"></param>
    /// <param name="drawnEquipments"></param>
    /// <returns></returns>
    private Dictionary<string, ObjectId> DrawPipes(
      Dictionary<string, Pipe> pipes,
      SortedDictionary<string, PipeNode> eqConnections,
      Dictionary<string, Dictionary<int, CrossSection>> crossSections,
      Dictionary<string, ObjectId> drawnEquipments,
      DrawOptions drawOptions)
    {
      // Draws one polyline per pipe through its connection nodes, then its arrow, marking, canal
      // extents and cross-sections, and links the pipe to its equipment symbols. Pipes without
      // nodes, positions or a drawable line are skipped with a message. Returns the drawn line ids
      // keyed by pipe id. Returns null on a cancel, which also discards this transaction.
      Dictionary<string, ObjectId> drawnPipes = new Dictionary<string, ObjectId>(pipes.Count);

      if (pipes == null)
        return drawnPipes;

      if (eqConnections == null)
        return drawnPipes;

      List<string> pipesHavingCables = m_db.GetPipesHavingCables();

      // Nodes are grouped by the key part before the first underscore. Within a pipe they keep the
      // sorted key order, which becomes the vertex order. Example: "P1_1" and "P1_2" both go to
      // P1, in that order.
      Dictionary<string, List<PipeNode>> pipeConnections = new Dictionary<string, List<PipeNode>>(pipes.Count);
      List<PipeNode> pipeNodes = new List<PipeNode>();
      foreach (KeyValuePair<string, PipeNode> pair in eqConnections)
      {
        string pipeId = pair.Key.Split('_')[0];
        if (!pipeConnections.TryGetValue(pipeId, out pipeNodes))
          pipeNodes = new List<PipeNode>();

        pipeNodes.Add(pair.Value);
        pipeConnections[pipeId] = pipeNodes;
      }

      Document doc = Caup.DocumentManager.MdiActiveDocument;
      Database dwgDb = doc.Database;
      Editor ed = doc.Editor;
      RefPoint refPoint; // Pipeline drawing reference point
      List<Point2d> pipeNodePts = new List<Point2d>();
      List<Point3d> pipeNodePts3d = new List<Point3d>();
      List<ObjectId> equipmentSymbolIds = new List<ObjectId>();
      // Arrow blocks use cfg value vscale, default 1.0, times m_drawScale.
      double arrowScale = m_cfg.GetCfgValue("vscale", 1.0) * m_drawScale;

      using (Transaction tr = dwgDb.TransactionManager.StartTransaction())
      {
        LongOperationManager lom = new LongOperationManager(m_cfg.GetMsg(109));
        lom.SetTotalOperations(pipes.Count);
        int count = 0;
        foreach (var pair in pipes) // In key order
        {
          count++;
          if (!lom.Tick())
            return null;

          string pipeId = pair.Key;
          Pipe pipe     = pair.Value;
          string network    = pipe.Network;
          string diameter   = pipe.Diameter;

          // Pipes of type "I" are not required to have connection nodes. For them, a missing
          // entry gives an empty node list.
          if (pipe.Type != "I")
          {
            if (!pipeConnections.TryGetValue(pipeId, out pipeNodes))
            {
              WriteLine("No connections in pipe " + pipeId);
              continue; // No nodes in the pipe  
            }
          }
          else if (!pipeConnections.TryGetValue(pipeId, out pipeNodes))
            pipeNodes = new List<PipeNode>();

          // These lists are reused for every pipe, so they are cleared first.
          pipeNodePts.Clear();
          pipeNodePts3d.Clear();
          equipmentSymbolIds.Clear();
          // 3D mode is decided per pipe: one node without any level switches only this pipe to 2D
          // and drops its collected 3D points.
          bool is3dDraw = m_isDraw3D;
          // pipe.Nodes is rebuilt from the nodes that have a position; DrawChannelExtents reads it
          // afterwards.
          pipe.Nodes = new List<PipeNode>(pipeNodes.Count);

          // Read pipe node coordinates from equipments for drawing
          foreach (PipeNode pipeNode in pipeNodes)
          {
            string eqId = pipeNode.EqId;
            Point2d pt;

            if (!pipeNode.GetPt(out pt))
            {
              WriteLine("Pipe " + pipeId + " equipment " + eqId + " position missing.");
              continue;
            }

            // Get elevation
            if (is3dDraw)
            {
              if (!pipeNode.HasInZ && !pipeNode.HasOutZ && !pipeNode.HasBaseZ)
              {
                WriteLine(m_cfg.GetMsg(588) + " " + pipeId + " " + m_cfg.GetMsg(589) + " " + eqId + " " + m_cfg.GetMsg(591));
                pipeNodePts3d.Clear();
                is3dDraw = false;
              }
              else
              {
                // Level preference is in, then out, then base. A node with a level step adds a
                // second vertex at its out level at the same XY, which gives a vertical step in
                // the 3D line.
                if (pipeNode.HasInZ)
                  pipeNodePts3d.Add(new Point3d(pt.X, pt.Y, pipeNode.InZ));
                else if (pipeNode.HasOutZ)
                  pipeNodePts3d.Add(new Point3d(pt.X, pt.Y, pipeNode.OutZ));
                else if (pipeNode.HasBaseZ)
                  pipeNodePts3d.Add(new Point3d(pt.X, pt.Y, pipeNode.BaseZ));

                if (pipeNode.HasZStep)
                  pipeNodePts3d.Add(new Point3d(pt.X, pt.Y, pipeNode.OutZ));
              }
            }

            pipeNodePts.Add(pt); // AutoCAD WCS position
            pipe.Nodes.Add(pipeNode);

            // Read equipment symbol id in AutoCAD 
            ObjectId symbolId;
            // A missing symbol adds a Null placeholder, so equipmentSymbolIds stays in step with
            // pipe.Nodes.
            if (drawnEquipments.TryGetValue(eqId, out symbolId))
              equipmentSymbolIds.Add(symbolId);
            else
            { // This can happen, for instance, in canal pipes having raised
              // protection cover or extra area
              equipmentSymbolIds.Add(ObjectId.Null);
              WriteLine("Symbol for equipment " + eqId + " not found.");
            }
          } // end reading pipe node coordinations for drawing

          if (pipeNodePts.Count < 2)
          {
            WriteLine("Pipe has less than 2 points, not drawn.");
            continue; // We don't know where to draw this pipe
          }

          // For gravity pipes, the pipeline is drawn by offsetting the
          // start and end point by half of the diameter to the bottom of the pipe
          // so that the rainwaterole opening aligns with the pipe.
          refPoint = RefPoint.OutsideTop;
          // The over-ground check comes last, so a network in both lists gets Middle.
          if (m_cfg.GravityNetworks.Contains(network))
            refPoint = RefPoint.InsideBottom;
          if (m_cfg.OverGroundNetworks.Contains(network))
            refPoint = RefPoint.Middle; // Pipe symbols are drawn in the middle of the vertex point

          double plineWidth = 0.0;
          // Layer type comes from GetPipeLayerType, and specification is part of the layer lookup.
          ObjectId pipeLayerId = GetPipeLayer(tr, pipe, out plineWidth);
          ObjectId pipePlineId = ObjectId.Null;
          ObjectId dtmPlineId = ObjectId.Null;

          // Draw pipe polyline
          if (is3dDraw)
          {
            // In 3D the line runs through the level points. Canal pipes of type "K" get no tubular
            // surface.
            pipePlineId = DrawPipeLine(tr, pipeLayerId, pipeNodePts3d);
            if (m_isDrawSolids)
            {
              ObjectId dtmLid = CreateLayer(tr, network, "70", null);
              if (pipe.Type != "K")
                dtmPlineId = DrawTubularSurface(tr, dtmLid, pipePlineId, diameter, refPoint);
            }
          }
          else // 2D DRAW
            pipePlineId = DrawPipeLine(tr, pipeLayerId, pipeNodePts, plineWidth);

          if (pipePlineId.IsNull)
          {
            WriteLine("Failed drawing pipe line for pipe " + pipe.Id);
            continue;
          }

          // Draw arrow symbol to the center of pipe
          ObjectId arrowObjId = DrawArrowSymbol(tr, pipeLayerId, pipe, pipePlineId, pipeNodePts, arrowScale);

          // Draw pipe marking
          List<ObjectId> markingObjIds = null;
          if (drawOptions.PipeMarkings)
            markingObjIds = DrawPipeMarking(tr, pipe, pipeNodePts);

          // Draw channel extents
          if (crossSections.TryGetValue(pipeId, out Dictionary<int, CrossSection> refPipeCrossSections))
          {
            // Canal extents are drawn before each cross-section. Both use pipe.Nodes and the 2D
            // vertices gathered above.
            DrawChannelExtents(tr, pipe, pipePlineId, refPipeCrossSections);
            foreach (CrossSection crossSection in refPipeCrossSections.Values)
              DrawCrossSection(tr, crossSection, pipe, pipePlineId, pipeNodePts, pipesHavingCables);
          }

          // Create links between equipments and pipe
          List<ObjectId> pipeSymbolIds = null;
          PipeLink pipeLink = new PipeLink(pipePlineId, pipeId, arrowObjId,
            pipeSymbolIds, markingObjIds);
          if (!m_isReadOnly)
          {
            pipeLink.Attach(tr);
            // dtmPlineId is Null unless a tubular surface was drawn for this pipe.
            pipeLink.ConnectTo(tr, pipePlineId, dtmPlineId);
            pipeLink.AttachEquipmentSymbols(tr, equipmentSymbolIds);
          }

          // Elevation link data is attached in 3D whether or not read-only is set. The flag tells
          // whether the line marks the pipe bottom.
          if (is3dDraw)
            pipeLink.AttachDTMXdata(tr, diameter, refPoint == RefPoint.InsideBottom);

          // Recorded only for pipes whose line was drawn; DrawEvents looks up investigation pipes
          // here.
          drawnPipes[pipeId] = pipePlineId;
        }

        lom.Dispose();
        tr.Commit();
      }

      return drawnPipes;
    }

    /// <summary>
    /// Sweeps a circle along a 3D polyline to make a pipe or shaft surface and adds it to model
    /// space. For InsideBottom the path is displaced up by one radius, and for OutsideTop down by
    /// one, so the drawn line ends up on the tube's bottom or top. The displacement is undone after
    /// the sweep attempt. Returns Null for a missing or near-zero-length path or a failed sweep.
    /// </summary>
    private ObjectId DrawTubularSurface(Transaction tr, ObjectId layerId, ObjectId pathPlineObjId, string diameter, RefPoint refPt)
    {
      if (pathPlineObjId.IsNull || !pathPlineObjId.IsValid)
        return ObjectId.Null;

      // Example: diameter "400" gives radius 0.2, and an unreadable value gives 0.01 / 2000.
      double radius = ReadDbl(diameter, 0.01) / 2000.0;

      Polyline3d path = GetDBObject(tr, pathPlineObjId, OpenMode.ForRead) as Polyline3d;
      if (path == null || path.Length < 0.001)
        return ObjectId.Null;

      SweptSurface tubularSurface = new SweptSurface();
      SweepOptionsBuilder socsb = new SweepOptionsBuilder();
      Circle profileCircle = null;
      // The profile starts at the path start with a Z normal; AlignSweepEntityToPath turns it to
      // face along the path.
      profileCircle = new Circle(path.StartPoint, new Vector3d(0, 0, 1), radius);

      // The tubualar surface is created by offsetting the profile circle and
      // path polyline in z-direction. Make a offset to pipe refpoints.
      double dz = 0.0;
      if (refPt != RefPoint.Middle)
      {
        if (refPt == RefPoint.InsideBottom)
          dz = radius;
        else if (refPt == RefPoint.OutsideTop)
          dz = -radius;

        path.TransformBy(Matrix3d.Displacement(new Vector3d(0, 0, dz)));
      }

      // With this alignment the profile follows the path direction, so the cross-section stays
      // round on sloped segments.
      socsb.Align = SweepOptionsAlignOption.AlignSweepEntityToPath;

      bool tubFailed = false;
      try
      {
        tubularSurface.CreateSweptSurface(profileCircle, path, socsb.ToSweepOptions());
      }
      catch (System.Exception e)
      {
        WriteLine("\nFailed creating tubular surface : " + e.Message);
        WriteLine("\nAt pt : " + profileCircle.Center.X.ToString() + "," +
          profileCircle.Center.Y.ToString() + "," + profileCircle.Center.Z.ToString());

        tubFailed = true;
      }

      // Undo the offset to original position if tubular surface is not created
      if (refPt != RefPoint.Middle)
        path.TransformBy(Matrix3d.Displacement(new Vector3d(0, 0, -dz)));

      if (tubFailed)
        return ObjectId.Null;

      return AddToModelSpace(tr, layerId, tubularSurface);
    }

    /// <summary>
    /// Draws a canal's outline along its reference pipe as one closed polyline: the first node, the
    /// line offset by the sections' minimum extents, the last node, then the line offset by the
    /// maximum extents, reversed. Section 0 gives the start extents and 1000 the end extents, and
    /// if only one exists it serves both ends. It can also draw the section's pipes along the canal
    /// and, in 3D, the channel walls. Everything is stored in a CrossSectionLink on the reference
    /// pipe. Returns the outline id or Null.
    /// </summary>
    private ObjectId DrawChannelExtents(
      Transaction tr,
      Pipe refPipe,
      ObjectId refPipeObjId,
      Dictionary<int, CrossSection> pipeCrossSections)
    {
      if (pipeCrossSections == null)
        return ObjectId.Null;

      CrossSectionLink extentsLink = new CrossSectionLink(refPipeObjId);
      extentsLink.DbId = refPipe.Id;

      if (pipeCrossSections.Count == 0)
      {
        extentsLink.AttachExtents(tr);
        return ObjectId.Null; // Remove extents if other cross-sections are not read
      }

      List<PipeNode> nodes = refPipe.Nodes;
      if (nodes == null || nodes.Count < 2)
        return ObjectId.Null;

      CrossSection startCsection;
      // Only sections numbered 0 and 1000 count as the canal's ends; any other numbers are ignored
      // here.
      bool hasStartCS = pipeCrossSections.TryGetValue(0, out startCsection);
      CrossSection endCsection;
      bool hasEndCS = pipeCrossSections.TryGetValue(1000, out endCsection);

      if (hasStartCS)
      {
        if (!hasEndCS)
          endCsection = startCsection;
      }
      else if (hasEndCS)
        startCsection = endCsection;
      else
        return ObjectId.Null;

      if (refPipe.GeometricLength < 0.0001)
        return ObjectId.Null;

      double minStart;
      double maxStart;
      // GetExtents yields the smallest and largest lateral offsets of each end section, and each
      // pair is passed to GetOffsetPts as start and end offsets.
      startCsection.GetExtents(out minStart, out maxStart);
      double minEnd;
      double maxEnd;
      endCsection.GetExtents(out minEnd, out maxEnd);
      List<Point2d> extentsPoints
        = new List<Point2d>(2 * nodes.Count + 3);

      Point2d firstPt;
      if (!nodes.First().GetPt(out firstPt))
        return ObjectId.Null;

      extentsPoints.Add(firstPt);

      List<Point2d> topLinePoints = refPipe.GetOffsetPts(minStart, minEnd);
      if (topLinePoints == null)
        return ObjectId.Null;
      extentsPoints.AddRange(topLinePoints);

      Point2d lastPt;
      if (!nodes.Last().GetPt(out lastPt))
        return ObjectId.Null;

      extentsPoints.Add(lastPt);

      List<Point2d> bottomLinePoints = refPipe.GetOffsetPts(maxStart, maxEnd);
      if (bottomLinePoints == null)
        return ObjectId.Null;

      // The second extent line has to be in the opposite direction
      List<Point2d> revPts = bottomLinePoints;
      // revPts is the same list object, so Reverse also reverses bottomLinePoints. The outline
      // then goes back along the far side to close.
      revPts.Reverse();
      extentsPoints.AddRange(revPts);

      // Draw pipes in canal
      bool drawCsPipes = m_drawCsPipesToMap;

      // A pipe is drawn only if it has a position in both end sections. 3D uses the full offset
      // vector, while 2D passes only its X as a lateral offset.
      if (drawCsPipes)
      {
        foreach (Pipe pipe in startCsection.Pipes)
        {
          string pipeId = pipe.Id;
          if (startCsection.PipePositions.TryGetValue(pipeId, out Vector2d pipePosStart) &&
            endCsection.PipePositions.TryGetValue(pipeId, out Vector2d pipePosEnd))
          {
            double plineWidth;
            ObjectId layerId = GetPipeLayer(tr, pipe, out plineWidth);
            if (m_isDraw3D)
            {
              List<Point3d> offsetPipePts = refPipe.GetOffsetPts(pipePosStart, pipePosEnd, true);
              ObjectId pipePlineId = DrawPipeLine(tr, layerId, offsetPipePts);
              extentsLink.AddMapPipe(tr, pipePlineId, pipeId);
              if (m_isDrawSolids)
              {
                ObjectId dtmLayerId = CreateLayer(tr, pipe.Network, "70", null);
                ObjectId dtmPlineId = DrawTubularSurface(tr, dtmLayerId, pipePlineId, pipe.Diameter,
                  RefPoint.Middle);
                extentsLink.AddMapPipe(tr, dtmPlineId, pipeId);
              }
            }
            else
            {
              List<Point2d> offsetPipePts = refPipe.GetOffsetPts(pipePosStart.X, pipePosEnd.X);
              extentsLink.AddMapPipe(tr, DrawPipeLine(tr, layerId, offsetPipePts, plineWidth), pipeId);
            }
          }
        }
      }

      ObjectId extLayerId = CreateLayer(tr, refPipe.Network, "26", refPipe.Specification);
      extentsLink.ExtentsObjectId = DrawPolyline(tr, extLayerId, extentsPoints, true);

      // Draw channel surface
      if (m_isDraw3D)
        extentsLink.AddChannelSurfaces(tr, DrawChannel(tr, refPipe, startCsection, endCsection));

      // Attach link data to reference pipe
      extentsLink.AttachExtents(tr);

      return extentsLink.ExtentsObjectId;
    }

    /// <summary>
    /// Builds 3D channel walls as faces between consecutive outline points of the start and end
    /// sections, each carried along the reference pipe by GetOffsetPts. Outline point i of the
    /// start pairs with point i of the end, and extra points in the longer outline are ignored.
    /// Starting from the last outline point closes the walls around the outline.
    /// </summary>
    private List<ObjectId> DrawChannel(
      Transaction tr,
      Pipe refPipe,
      CrossSection startCs,
      CrossSection endCs)
    {
      List<ObjectId> objIds = new List<ObjectId>();

      if (!startCs.HasOutline || !endCs.HasOutline)
        return objIds;

      ObjectId layerId = CreateLayer(tr, refPipe.Network, "70", refPipe.Specification);

      // Example: outlines of 5 and 4 points use only the first 4 pairs.
      int outlineCount = Math.Min(startCs.Outline.Count, endCs.Outline.Count);

      // Starting with the last outline point as the previous one makes the first wall join the
      // last point to the first.
      Vector2d prevOffset1 = startCs.Outline.Last();
      Vector2d prevOffset2 = endCs.Outline.Last();
      for (int i = 0; i < outlineCount; i++)
      {
        Vector2d vector1 = startCs.Outline[i];
        Vector2d vector2 = endCs.Outline[i];

        List<Point3d> line1pts = refPipe.GetOffsetPts(prevOffset1, prevOffset2, true);
        List<Point3d> line2pts = refPipe.GetOffsetPts(vector1, vector2, true);
        // A missing or too short offset line stops the walls and returns the faces made so far.
        if (line1pts == null || line2pts == null || line1pts.Count < 2 || line2pts.Count < 2)
          return objIds;

        Point3d prevPt1 = line1pts[0];
        Point3d prevPt2 = line2pts[0];
        // One face per pipe segment between the previous and current outline lines. Example: 3
        // pipe vertices and 4 outline points give up to 4 × 2 = 8 faces.
        for (int i1 = 1; i1 < line1pts.Count && i1 < line2pts.Count; i1++)
        {
          Point3d pt1X = line1pts[i1];
          Point3d pt1Y = line2pts[i1];

          // Do not draw sections of channel extents with same point as sides.
          // This will cause drawing error on crossing lines.

          Point2d pipe2pt2d1 = new Point2d(prevPt1.X, prevPt1.Y);
          Point2d pipe2pt2d2 = new Point2d(pt1X.X, pt1X.Y);
          // Only the previous outline line is checked: the face is skipped when its two points on
          // that line coincide in plan within 0.001.
          if (pipe2pt2d1.GetDistanceTo(pipe2pt2d2) > 0.001)
            objIds.Add(DrawSurface(tr, layerId, prevPt1, prevPt2, pt1Y, pt1X));

          prevPt1 = pt1X;
          prevPt2 = pt1Y;
        }

        prevOffset1 = vector1;
        prevOffset2 = vector2;
      }

      return objIds;
    }

    /// <summary>
    /// Maps a pipe type code to a layer type number; null or any code not in the table gives "1".
    /// Example: "K" gives "23".
    /// </summary>
    private string GetPipeLayerType(string pipeType)
    {
      Dictionary<string, string> typeTable = new Dictionary<string, string>(10)
        { { "T", "8" }, { "X", "21" }, { "U", "20" }, { "V", "22" }, { "K", "23" }, { "I", "24" } };
      if (pipeType == null || !typeTable.TryGetValue(pipeType, out string layerNrStr))
        return "1"; // "Others";

      return layerNrStr;
    }

    /// <summary>
    /// Finds or creates the layer for a pipe from its network, its type's layer number and its
    /// specification.
    /// </summary>
    private ObjectId GetPipeLayer(Transaction tr, Pipe pipe, out double plineWidth)
    {
      plineWidth = 0.0;

      string typeStr = GetPipeLayerType(pipe.Type);
      string layerNameBase = m_cfg.GetLayerNameBase(pipe.Network, typeStr, pipe.Specification);
      m_cfg.GetLayerPlineWidth(pipe.Network, layerNameBase, typeStr);

      return CreateLayer(tr, pipe.Network, typeStr, pipe.Specification);
    }

    /// <summary>
    /// Null or an empty list gives Null. A single point reaches DrawPolyline, which refuses it with
    /// a message.
    /// </summary>
    private ObjectId DrawPipeLine(Transaction tr, ObjectId layerId,
      List<Point3d> vertices3d)
    {
      ObjectId pipePline = ObjectId.Null;

      if (vertices3d != null && vertices3d.Count != 0)
        pipePline = DrawPolyline(tr, layerId, vertices3d, false);

      return pipePline;
    }

    /// <summary>
    /// ByLayer colour, the given constant width, never closed.
    /// </summary>
    private ObjectId DrawPipeLine(Transaction tr, ObjectId layerId,
      List<Point2d> vertices, double plineWidth)
    {
      ObjectId pipePline = DrawPolyline(tr, layerId, vertices, 256, plineWidth, false);

      return pipePline;
    }

    /// <summary>
    /// Returns a list of five Null ids and draws nothing.
    /// </summary>
    private List<ObjectId> DrawIdBox()
    {
      return new List<ObjectId>(5) { ObjectId.Null, ObjectId.Null, ObjectId.Null, ObjectId.Null, ObjectId.Null };
    }

    /// <summary>
    /// Places a direction arrow at the midpoint of the middle segment, rotated along that segment.
    /// Only the four networks equal to messages 166 to 169 get a block, and none when the language
    /// is "est".
    /// </summary>
    private ObjectId DrawArrowSymbol(Transaction tr, ObjectId layerId, Pipe pipe,
      ObjectId pipeLineId, List<Point2d> vertices, double arrowScale)
    {
      if (vertices.Count < 2)
        return ObjectId.Null;

      // Example: five vertices give 5 / 2 - 1 = 1, so the arrow sits halfway between vertices 1
      // and 2; two vertices give index 0.
      int centerPairIndex = vertices.Count / 2 - 1;
      Vector2d v = vertices[centerPairIndex + 1] - vertices[centerPairIndex];

      // Compute center between vertices
      Point2d centerPt = vertices[centerPairIndex] + v / 2.0;
      string network = pipe.Network;
      string blkName = null;

      if ("est" == m_cfg.Language)
        blkName = null;
      else if (network == m_cfg.GetMsg(166)) // viemari
        blkName = "krli01";
      else if (network == m_cfg.GetMsg(167)) // sadevesi
        blkName = "krli02";
      else if (network == m_cfg.GetMsg(168)) // kaukojätevesi
        blkName = "krli03";
      else if (network == m_cfg.GetMsg(169)) // kaukokylmä
        blkName = "krli04";

      ObjectId symbolId = ObjectId.Null;

      if (blkName != null)
        symbolId = InsertSymbol(tr, blkName, centerPt, layerId, arrowScale, v.Angle);

      return symbolId;
    }

    /// <summary>
    /// Writes up to two text lines at a pipe: a dimension line and, for some marking types, a
    /// second line with network and id or length. Returns null and draws nothing when the length is
    /// under jmminlen, the required fields are missing, a stored position is required but absent,
    /// or the first text cannot be drawn.
    /// </summary>
    private List<ObjectId> DrawPipeMarking(Transaction tr, Pipe pipe,
      List<Point2d> pipeVertices)
    {
      // Pipe length
      string sLength = null;
      double plineLen = 0;
      int markingLengthPrec = m_cfg.GetCfgValue("pmlprec", 1);
      // Length comes from Addnum when cfg numlen is on, else from Length, and is reformatted with
      // pmlprec decimals. Example: "12.36" with precision 1 becomes "12.4".
      if (ReadDbl(m_cfg.GetCfgValue("numlen", false) ? pipe.Addnum : pipe.Length, ref plineLen))
        sLength = plineLen.ToString("F" + markingLengthPrec.ToString(), System.Globalization.CultureInfo.InvariantCulture);

      double minLengthForMarking = m_cfg.GetCfgValue("jmminlen", 1.0);

      // An unreadable length counts as 0.0, so with the default jmminlen of 1.0 such pipes get no
      // marking.
      if (ReadDbl(sLength, 0.0) < minLengthForMarking)
        return null;

      string diam = pipe.Diameter;
      bool isMarkingDwithOut = m_cfg.GetCfgValue("jmdmode", false); // Is dimension marking with out
      if (string.IsNullOrEmpty(diam) && isMarkingDwithOut)
        return null;

      string jtype    = pipe.Jointing;
      string material = pipe.Material;
      string rating   = pipe.Rating;
      string year     = pipe.InstallationYear;
      if (string.IsNullOrEmpty(diam) && string.IsNullOrEmpty(material) && string.IsNullOrEmpty(year))
        return null;

      Point2d markingPt = new Point2d();
      bool isPosSet = ReadPt(pipe.MarkingX, pipe.MarkingY, ref markingPt);

      if (m_cfg.GetCfgValue("jmposo", false) && !isPosSet)
        return null;

      // Example: jmscale 1.0 and m_drawScale 2.0 give scale 2.0 and text height 5.0. In GARNOTRO
      // draw with Scale 0.5 the scale becomes 2.0 × 2 × 0.5 = 2.0.
      double scale = m_cfg.GetCfgValue("jmscale", 1.0) * m_drawScale;
      // GARNOTRO drawing doubles the text and multiplies it by the configuration scale.
      if (m_isGARNOTRODraw)
        scale *= 2.0 * m_cfg.Scale;

      double textHeight = 2.5 * scale;

      // Dimension symbols depends on language. Use symbols instead of texts because
      // AutoCAD cannot handle all character properly.
      // d is handled by mtext codes.
      Dictionary<string, string> netwTypeTable = new Dictionary<string, string>();
      // The network code table is filled only for "fin"; other languages leave it empty, so the
      // network is written as it stands.
      if (m_cfg.Language == "fin")
      {
        netwTypeTable.Add("J", "JV"); // jätevesi
        netwTypeTable.Add("S", "SV"); // sadevesi
        netwTypeTable.Add("V", "VJ"); // vesijohto
        netwTypeTable.Add("P", "PV"); // paineviemäri
        netwTypeTable.Add("Y", "YV"); // yhdistetty
      }

      string eqId    = pipe.Id;
      string network = pipe.Network;
      string network2 = "";
      string networkSymbol = network;

      string markingType = m_cfg.GetCfgValue("jmark", "dmy"); // dimension, rating, material, year
      // For marking types starting with "ndm", a network found in the table (compared in upper
      // case) is replaced by its two-letter form.
      if (markingType.StartsWith("ndm") && netwTypeTable.TryGetValue(network.ToUpper(), out network2))
        networkSymbol = network2;

      string strDim = diam;
      if (string.IsNullOrEmpty(diam))
        strDim = "-";
      string installationYear = year;
      if (year == null)
        installationYear = "";
      string materialMarking = m_cfg.GetMaterialMarking(material);
      string jointingMarking = jtype;
      string ratingMarking   = rating;
      string dimensionPrefix = m_cfg.GetCfgValue("dmprefix", "%%c");

      string text1 = null;
      string text2 = null;
      string markingOverride = pipe.Marking; // Override marking for individual pipe
      // A per-pipe marking overrides every marking type. Otherwise cfg jmark, default "dmy", picks
      // the layout. Example: "dmy" with diameter "110", material marking "PE" and year "1998"
      // gives "110PE/1998".
      if (!string.IsNullOrEmpty(markingOverride))
        text1 = markingOverride;
      else if (markingType == "ndmy")
        text1 = networkSymbol + " " + strDim + " " + materialMarking + " " + installationYear;
      else if (markingType == "ndm")
        text1 = networkSymbol + strDim + materialMarking;
      else if (markingType == "dm" && strDim != "-" && materialMarking != "")
        text1 = strDim + materialMarking;
      else if (markingType == "dmy")
        text1 =  strDim + materialMarking +
          (installationYear == "" ? "" : "/" + installationYear);
      else if (markingType.StartsWith("dm-"))
      {
        text1 = strDim + (materialMarking == "" ? "-" : materialMarking);
        // Build dimension line 2
        text2 = "";
        if (markingType.StartsWith("dm-nc"))
          text2 = text2 + (string.IsNullOrEmpty(network) ? "?" : network) + eqId;
        if (markingType.EndsWith("l"))
          text2 = text2 + "L=" + (sLength == null ? "?" : sLength);
      }
      else if (markingType == "d-l" && m_cfg.Language == "rus")
      {
        text1 = dimensionPrefix + strDim;
        if (pipe.Precision != null)
          text1 = pipe.Precision;
        text2 = "L=" + sLength;
        if (pipe.Addnum != null)
          text2 = "L=" + pipe.Addnum;
      }

      // Get rotation
      int centerPairIndex = pipeVertices.Count / 2 - 1;
      // A stored MarkingAngle wins; otherwise the middle segment's direction is used.
      Vector2d v = pipeVertices[centerPairIndex + 1] - pipeVertices[centerPairIndex];
      double angle = ReadDbl(pipe.MarkingAngle, v.Angle);
      // Angles strictly between 90° and 270° are turned by 180°, so the text does not read upside
      // down.
      if ((angle > Math.PI * 0.5) && (angle < Math.PI * 1.5))
        angle -= Math.PI;

      TextHorizontalMode horizontalMode = TextHorizontalMode.TextLeft;
      TextVerticalMode   verticalMode = TextVerticalMode.TextBase;
      double lineScale = 1.6;

      // If position is not entered
      if (!isPosSet)
      {
        // Without a stored position the text goes one third along the middle segment, centred on
        // its bottom, and the second line comes closer: 0.8 instead of 1.6 times scale.
        markingPt = pipeVertices[centerPairIndex] + v / 3.0;
        horizontalMode = TextHorizontalMode.TextCenter;
        verticalMode = TextVerticalMode.TextBottom;
        lineScale = 0.8;
      }

      // Create pipe marking layer
      string specification = pipe.Specification;
      ObjectId layerId = CreateLayer(tr, network, "14", specification);
      ObjectId dimId = DrawText(tr, layerId, markingPt, text1, textHeight,
        angle, horizontalMode, verticalMode, ObjectId.Null);
      if (dimId.IsNull)
        return null;

      // Pipe marking objects
      List<ObjectId> ids = new List<ObjectId>();
      ids.Add(dimId);

      // Draw second marking line
      Vector2d yOffset = new Vector2d(1.0, 0.0);
      // The second line moves perpendicular to the segment, 90° clockwise from its direction.
      // Example: a segment along +X with lineScale 1.6 and scale 1 moves it 1.6 units toward -Y.
      yOffset = yOffset.RotateBy(v.Angle);
      yOffset = yOffset.RotateBy(-Math.PI * 0.5);
      yOffset *= lineScale * scale;
      markingPt += yOffset;

      // DrawText returns Null for a null text2, so pipes with one-line markings return a single
      // id.
      ObjectId lenId = DrawText(tr, layerId, markingPt, text2, textHeight,
        angle, horizontalMode, verticalMode, ObjectId.Null);
      if (!(lenId.IsNull))
        ids.Add(lenId);

      return ids;
    }

    /// <summary>
    /// Offsets relative to refPt become absolute vertices; used for cross-section outlines and 2D
    /// structure polylines.
    /// </summary>
    private ObjectId DrawPolyline(Transaction tr, ObjectId layerId,
      Point2d refPt, List<Vector2d> offsets, bool isClosed)
    {
      if (offsets == null)
        return ObjectId.Null;

      List<Point2d> points = new List<Point2d>(offsets.Count);
      foreach (Vector2d offset in offsets)
        points.Add(refPt + offset);

      return DrawPolyline(tr, layerId, points, isClosed);
    }

    private ObjectId DrawPolyline(Transaction tr, ObjectId layerId,
      List<Point2d> vertices, bool isClosed)
    {
      return DrawPolyline(tr, layerId, vertices, 256, 0.0, isClosed);
    }

    private ObjectId DrawPolyline(Transaction tr, ObjectId layerId,
      List<Point2d> vertices, int colorIndex, bool isClosed)
    {
      return DrawPolyline(tr, layerId, vertices, colorIndex, 0.0, isClosed);
    }

    /// <summary>
    /// Builds a lightweight polyline at elevation 0 with straight segments, takes defaults from the
    /// active drawing, then sets width, colour and the drawing's PLINEGEN setting. A null list
    /// gives Null, and fewer than two vertices also gives Null with a message.
    /// </summary>
    private ObjectId DrawPolyline(Transaction tr, ObjectId layerId,
      List<Point2d> vertices, int colorIndex, double width, bool isClosed)
    {
      if (vertices == null)
        return ObjectId.Null;

      if (vertices.Count < 2)
      {
        WriteLine("Polyline must have at least 2 vertices.");
        return ObjectId.Null;
      }

      ObjectId polyline = ObjectId.Null;

      // Each vertex is added at the next index with zero bulge and zero widths, so the constant
      // width set afterwards applies.
      Polyline pl = new Polyline(vertices.Count);
      int index = 0;
      foreach (Point2d pt in vertices)
      {
        pl.AddVertexAt(index, pt, 0, 0, 0);
        index++;
      }

      Database dwgDb = Caup.DocumentManager.MdiActiveDocument.Database;
      pl.SetDatabaseDefaults(dwgDb);
      pl.ConstantWidth = width;
      pl.ColorIndex    = colorIndex;
      // Takes the linetype generation mode from the drawing, so patterns run on as in other
      // polylines of that drawing.
      pl.Plinegen      = dwgDb.Plinegen;

      if (isClosed)
        pl.Closed = true;

      return AddToModelSpace(tr, layerId, pl);
    }

    private ObjectId DrawPolyline(Transaction tr, ObjectId layerId,
      List<Point3d> vertices, bool isClosed)
    {
      return DrawPolyline(tr, layerId, vertices, 256, isClosed);
    }

    /// <summary>
    /// 3D polyline of straight segments through the points; null and count rules are the same as
    /// for the 2D version.
    /// </summary>
    private ObjectId DrawPolyline(Transaction tr, ObjectId layerId,
      List<Point3d> vertices, int colorIndex, bool isClosed)
    {
      if (vertices == null)
        return ObjectId.Null;

      if (vertices.Count < 2)
      {
        WriteLine("Polyline must have at least 2 vertices.");
        return ObjectId.Null;
      }

      ObjectId polyline = ObjectId.Null;
      Point3dCollection pCol = new Point3dCollection();

      foreach (Point3d pt in vertices)
        pCol.Add(pt);

      // SimplePoly means straight segments through the given points, with no spline fitting.
      Polyline3d pl = new Polyline3d(Poly3dType.SimplePoly, pCol, false);
      pl.ColorIndex = colorIndex;
      pl.Closed = isClosed;

      return AddToModelSpace(tr, layerId, pl);
    }

    private ObjectId DrawCircle(Transaction tr, ObjectId layerId,
      Point2d centerPt, double radius)
    {
      return DrawCircle(tr, layerId, new Point3d(centerPt.X, centerPt.Y, 0.0), radius);
    }

    /// <summary>
    /// Circle with ByLayer colour and an explicit Continuous linetype, whatever the layer's
    /// linetype.
    /// </summary>
    private ObjectId DrawCircle(Transaction tr, ObjectId layerId, Point3d centerPt, double radius)
    {
      ObjectId circle = ObjectId.Null;

      Circle c = new Circle();
      c.Center = centerPt;
      c.Radius = radius;
      Database dwgdb = Caup.DocumentManager.MdiActiveDocument.Database;
      c.SetDatabaseDefaults(dwgdb);
      c.ColorIndex = 256;
      c.Linetype = "Continuous";

      return AddToModelSpace(tr, layerId, c);
    }

    /// <summary>
    /// Draws an X as one open five-vertex polyline: a corner, its opposite, the centre, the other
    /// corner, and its opposite. Passing through the centre lets one polyline carry both diagonals.
    /// Example: size 2 at (0,0) visits (1,1), (-1,-1), (0,0), (-1,1), (1,-1).
    /// </summary>
    private ObjectId DrawCross(Transaction tr, ObjectId layerId, Point2d pt, double size)
    {
      ObjectId line1 = ObjectId.Null;

      // Draw lines
      double hs = size / 2.0;
      Point2d start;
      Vector2d v = new Vector2d(hs, hs);
      Polyline pline = new Polyline(5);

      start = pt + v;
      pline.AddVertexAt(0, start, 0, 0, 0);
      start = pt - v;
      pline.AddVertexAt(1, start, 0, 0, 0);
      start = pt;
      pline.AddVertexAt(2, start, 0, 0, 0);

      v = new Vector2d(-hs, hs);
      start = pt + v;
      pline.AddVertexAt(3, start, 0, 0, 0);
      start = pt - v;
      pline.AddVertexAt(4, start, 0, 0, 0);

      Database dwgdb = Caup.DocumentManager.MdiActiveDocument.Database;
      pline.SetDatabaseDefaults(dwgdb);
      pline.ColorIndex = 256;
      pline.Linetype   = "Continuous";

      return AddToModelSpace(tr, layerId, pline);
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="drawModes"></param>
    /// <returns></returns>
    private Dictionary<string, ObjectId> DrawEquipments(
      Dictionary<string, Equipment> equipments,
      SortedDictionary<string, PipeNode> pipeConnections,
      Dictionary<string, Position> elevMarkings,
      Dictionary<string, Position> eqIdBoxes,
      Dictionary<string, Position> eqMarkings,
      Dictionary<string, List<StructurePart>> eqExtensions,
      Dictionary<string, Dictionary<int, Position>> mkmPositions,
      Dictionary<string, Pipe> pipes,
      Dictionary<string, Dictionary<int, CrossSection>> crossSections,
      DrawOptions drawOptions)
    {
      // Inserts a block for each equipment with a position, a network and a known symbol, then its
      // structure parts, link data, elevation marking, soil marking, text and, in 3D, manhole
      // shaft. Returns the block ids keyed by equipment id, or null when the document is missing
      // or the user cancels; DrawFromDatabase treats null as a break.
      if (equipments == null)
        return null; // null indicates user break

      if (pipeConnections == null)
        return null; // null indicates user break

      Document doc = Caup.DocumentManager.MdiActiveDocument;// Using this because 'Database dwgDb = HostApplicationServices.WorkingDatabase;' will not work properly.
      if (doc == null)
        return null;

      Database dwgDb = doc.Database;
      Editor ed = doc.Editor;

      Dictionary<string, List<PipeNode>> eqConnections
        = new Dictionary<string, List<PipeNode>>(equipments.Count);
      // Connections are grouped by the key part before the first underscore, which is the
      // equipment id.
      foreach (KeyValuePair<string, PipeNode> pair in pipeConnections)
      {
        string eqId = pair.Key.Split('_')[0];
        List<PipeNode> pipeNodes;
        if (!eqConnections.TryGetValue(eqId, out pipeNodes))
          pipeNodes = new List<PipeNode>();

        pipeNodes.Add(pair.Value);
        eqConnections[eqId] = pipeNodes;
      }

      // Filled only for soil markings, with every equipment whose position can be read;
      // FindNearbyEquipment searches it.
      Dictionary<Equipment, Point2d> eqPoints
        = new Dictionary<Equipment, Point2d>(equipments.Count);

      // Equipments that some structure part links to. Their own soil marking is skipped below, so
      // a valve inside a manhole is not marked twice.
      HashSet<string> mkmEqIdsHavingExtensions = new HashSet<string>();

      if (drawOptions.MKMMarkings)
      {
        foreach (KeyValuePair<string, Equipment> pair in equipments)
        {
          Point2d pt = new Point2d();
          if (ReadPt(pair.Value.Pt, ref pt))
            eqPoints[pair.Value] = pt;
        }

        // Find manholes that have link in extension to a valve, a valve
        // extension cannot link to another valve. This way double soil
        // marking markings can be prevented for valves.
        foreach (var ext in eqExtensions)
        {
          foreach (StructurePart part in ext.Value)
          {
            if (part.IsEquipmentLink)
              mkmEqIdsHavingExtensions.Add(part.LinkedEquipmentId);
          }
        }
      }

      // cfg nmark must give at least three values for the default text placement; otherwise
      // built-in defaults are used.
      string[] markingSettings = m_cfg.GetCfgValues("nmark");
      if (markingSettings == null || markingSettings.Length < 3)
        markingSettings = null;

      bool noZShow = m_cfg.GetCfgValue("nozshow", false);
      Dictionary<string, ObjectId> drawnEquipments = new Dictionary<string, ObjectId>(equipments.Count);
      using (Transaction tr = dwgDb.TransactionManager.StartTransaction())
      {
        LongOperationManager lom = new LongOperationManager(m_cfg.GetMsg(110));
        // Progress ticks once per 300 equipments. Example: 1000 equipments give 3 operations,
        // ticked at 300, 600 and 900.
        lom.SetTotalOperations(equipments.Count / 300);
        int count = 0;
        foreach (var pair in equipments) // In key order
        {
          count++;
          if (count % 300 == 0) // Tick once per 300 equipments
          {
            if (!lom.Tick())
              return null;
          }

          string eqId      = pair.Key;
          Equipment eq     = pair.Value;

          Point2d pt = new Point2d();
          double angle = 0;
          // Position and rotation come from the equipment's point record; the angle is 0 when
          // unreadable.
          if (!ReadPt(eq.Pt, ref pt, ref angle))
          {
            WriteLine("No position for equipment " + eqId);
            continue; // No location for this equipment so it cannot be drawn
          }

          string network = eq.Network;
          if (network == null)
          {
            WriteLine("No network for equipment " + eqId);
            continue; // No network so it cannot be drawn
          }

          string type = eq.Type;
          // Symbols are looked up as "V_" plus type; an unknown type skips the equipment without a
          // message.
          string blockName = m_cfg.FindSymbol("V_" + type);
          if (blockName == null)
            continue;

          // Draw symbol
          double coverZ = 0.0;
          double bottomZ = 0.0;
          // A missing cover level leaves coverZ at 0 and is reported when nozshow is on or the
          // type is not "XY".
          if (m_isDraw3D)
          { // Elevations can be set NULL! 3D draw equipment is needed also if elevation is NULL
            // so that pipes ends in correct position
            if (eq.HasCoverZ)
              coverZ = eq.CoverZ;
            else if (noZShow || type != "XY")
              WriteLine(m_cfg.GetMsg(589) + " " + eqId + " " + m_cfg.GetMsg(590));

            bottomZ = eq.BottomZ;
          }

          // In 3D the block sits at the cover level, in 2D at Z 0, on layer type "2" of its
          // network.
          ObjectId symbolId = InsertSymbol(
            tr, blockName, new Point3d(pt.X, pt.Y, coverZ), network, "2", angle);

          if (symbolId.IsNull)
          {
            WriteLine("Failed inserting symbol " + blockName);
            continue;
          }

          // Recorded as soon as the block exists, so pipes can link to it even if later markings
          // fail.
          drawnEquipments[eqId] = symbolId;

          // Draw extensions
          List<StructurePart> extensions = new List<StructurePart>();
          List<ObjectId> extensionIds = null;
          if (eqExtensions != null)
          {
            // TryGetValue sets extensions to null when the equipment has no structure, and
            // DrawMKMMarking then uses the equipment's own pipe nodes. When eqExtensions itself is
            // null, extensions stays an empty list instead.
            if (eqExtensions.TryGetValue(eqId, out extensions))
              extensionIds = DrawStructure(tr, network, extensions, pt, coverZ, bottomZ, symbolId);
          }

          // Create equipment link
          List<ObjectId> idBoxIds = null;
          EquipmentLink link = new EquipmentLink(symbolId, eqId, idBoxIds, extensionIds);
          if (!m_isReadOnly)
            link.Attach(tr);

          // Draw elevation marking
          Point2d markingPt = new Point2d();
          // pipeNodes stays null for an equipment without connections, and the elevation marking
          // is then skipped.
          eqConnections.TryGetValue(eqId, out List<PipeNode> pipeNodes);

          if (pipeNodes != null && ReadPt(eqId, elevMarkings, ref markingPt))
            DrawElevMarking(tr, eqId, symbolId, network, markingPt, pt, eq.CoverZStr, pipeNodes);

          // Draw soil marking
          // MKM cannot that valve are manholes. If manhole has a link to valve
          // then do not make soil marking to the valve.
          if (drawOptions.MKMMarkings && m_cfg.MKMManholes.Contains(eq.Type) && !mkmEqIdsHavingExtensions.Contains(eqId))
          {
            // A missing entry leaves markingPositions null, and DrawMKMMarking then uses its
            // default offsets.
            mkmPositions.TryGetValue(eqId, out Dictionary<int, Position> markingPositions);
            DrawMKMMarking(tr, symbolId, network, pt, eq, markingPositions, pipeNodes, pipes, eqPoints, crossSections, extensions, eqConnections);
          }
          
          // Draw equipment marking
          if (drawOptions.EqMarkings)
          {
            Position markingPos;
            double markingAngle = 0.0;
            // A stored position with readable coordinates supplies the point and angle; otherwise
            // the text is placed by a polar offset from the symbol.
            if (eqMarkings.TryGetValue(eqId, out markingPos) && ReadPt(markingPos, ref markingPt))
            {
              markingAngle = ReadDbl(markingPos.Angle, 0.0);
            }
            else // Position is not set, use default position
            {
              double angle2 = 3.0;
              double markingDistMag = 0.8;
              if (markingSettings != null)
              {
                angle2 = ReadDbl(markingSettings[0], angle2);
                markingDistMag = ReadDbl(markingSettings[1], markingDistMag);
              }

              // PolarPt takes the angle second and the distance third, so the first nmark value
              // times the scales is the distance and the second is the angle in radians. Example:
              // defaults with Scale 1 and m_drawScale 1 put the text 3.0 units away at 0.8 rad.
              markingPt = PolarPt(pt, markingDistMag, angle2 * m_cfg.Scale * m_drawScale);
            }

            // The third nmark value replaces the height 2.5, and DrawEqMarking then multiplies it
            // by the scales.
            double markingTextHeight = 2.5;
            if (markingSettings != null && markingSettings.Length > 2)
              markingTextHeight = ReadDbl(markingSettings[2], markingTextHeight);

            ObjectId eqMarkingId = DrawEqMarking(tr, network, symbolId, markingPt,
              markingAngle, eq.Marking, markingTextHeight);
            if (!m_isReadOnly)
              link.AttachMarking(tr, eqMarkingId);
          }

          // Draw manhole
          if (m_isDraw3D)
            link.AttachMarkings(tr, DrawManhole(tr, pt, eq));
        }

        lom.Dispose();
        tr.Commit();
      }

      return drawnEquipments;
    }

    /// <summary>
    /// Lists equipments of MKM valve types, other than eqId itself, that lie strictly closer than
    /// searchRadius to ptIns. Only equipments present in eqPoints are considered.
    /// </summary>
    private List<Equipment> FindNearbyEquipment(string eqId, Point2d ptIns,
      Dictionary<Equipment, Point2d> eqPoints, double searchRadius)
    {
      List<Equipment> res = new List<Equipment>();

      foreach (var equipmentAndPoint in eqPoints)
      {
        Equipment eq = equipmentAndPoint.Key;
        Point2d equipmentPt = equipmentAndPoint.Value; 
        // The distance test is strict: an equipment exactly at searchRadius is excluded.
        if (eq.Id == eqId || !m_cfg.MKMValves.Contains(eq.Type) || ptIns.GetDistanceTo(equipmentPt) >= searchRadius)
          continue;

        res.Add(eq);
      }

      return res;
    }

    /// <summary>
    /// Draws a vertical 3D line from bottom to cover level at the insertion point and, with solids
    /// on, a tubular surface sized by the equipment's size. Nothing is drawn when cover, bottom or
    /// size is missing, or when the two levels differ by less than 0.001.
    /// </summary>
    private List<ObjectId> DrawManhole(Transaction tr, Point2d ptIns, Equipment eq)
    {
      List<ObjectId> objIds = new List<ObjectId>();

      if (eq.CoverZStr == null || eq.BottomZStr == null || eq.Size == null)
        return objIds;

      double collarZ = ReadDbl(eq.CoverZStr, 0.0);
      double bottomZ = ReadDbl(eq.BottomZStr, 0.0);
      if (Math.Abs(collarZ - bottomZ) < 0.001)
        return objIds;

      ObjectId layerId = CreateLayer(tr, eq.Network, "73", null);

      List<Point3d> pts = new List<Point3d>(2);
      pts.Add(new Point3d(ptIns.X, ptIns.Y, bottomZ));
      pts.Add(new Point3d(ptIns.X, ptIns.Y, collarZ));
      ObjectId plineId = DrawPolyline(tr, layerId, pts, false);
      objIds.Add(plineId);

      // Attach so that it can be deleted with the equipment
      EquipmentLink elink = new EquipmentLink(plineId, eq.Id, null, null);
      // The size string is stored as link data on the shaft line.
      elink.AttachDTMXdata(tr, eq.Size);

      ObjectId dtmLayerId = CreateLayer(tr, eq.Network, "71", null);
      // The shaft surface is centred on the line, because RefPoint.Middle means no vertical shift.
      if (m_isDrawSolids) // B2012 cannot handle 3D surfaces
        objIds.Add(DrawTubularSurface(tr, dtmLayerId, plineId, eq.Size, RefPoint.Middle));

      return objIds;
    }

    /// <summary>
    /// Text height is multiplied by Scale and m_drawScale; e.g. 2.5 with Scale 1 and m_drawScale 2
    /// gives 5.0. A null or empty text draws nothing and returns Null.
    /// </summary>
    private ObjectId DrawEqMarking(Transaction tr, string network, ObjectId eqObjId, Point2d ptm, double angle,
      string text, double textHeight)
    {
      if (text == null || text.Length == 0)
        return ObjectId.Null;

      ObjectId layerId = CreateLayer(tr, network, "19", null);

      return DrawText(tr, layerId, ptm, text, textHeight * m_cfg.Scale * m_drawScale, angle, TextHorizontalMode.TextLeft,
        TextVerticalMode.TextBottom, ObjectId.Null);
    }

    /// <summary>
    /// Writes a manhole's soil marking as rows: optional type name, cover material and level, size
    /// and material, bottom level, one row per connected pipe, then a note. Each text call moves
    /// ptm down one row, so the call order is the row order. Pipe numbers are also drawn beside the
    /// pipes, and all ids go into a ManholeMarkingLink on the symbol.
    /// </summary>
    private void DrawMKMMarking(Transaction tr, ObjectId eqObjId, string network, Point2d eqInsPt, Equipment equipment,
      Dictionary<int, Position> positions, List<PipeNode> pipeNodes, Dictionary<string, Pipe> pipes,
      Dictionary<Equipment, Point2d> eqInsPoints, Dictionary<string, Dictionary<int, CrossSection>> crossSections,
      List<StructurePart> extensions, Dictionary<string, List<PipeNode>> connections
    )
    {
      ObjectId layerId = CreateLayer(tr, network, "28", null);
      Point2d ptm;
      // Position 0 holds the text start relative to the symbol; without it the first row starts at
      // (0.6, 1.0) from the insertion point.
      if (!ReadPt(eqInsPt, 0, positions, out ptm))
      {
        Vector2d v = new Vector2d(0.6, 1.0);
        ptm = eqInsPt + v;
      }

      ManholeMarkingLink link = new ManholeMarkingLink(eqObjId);
      // Only equipment types listed in MKMManholesWithName get their type name, with a capital
      // first letter, as the first row.
      if (m_cfg.MKMManholesWithName.Contains(equipment.Type))
      {
        string markingText = MakeStartWithCapital(m_db.GetEquipmentTypeName(equipment.Type)); // Use equipment type text as marking ("KK1" --> "Kaivo")
        link.AddMarking(DrawMKMMarkingText(tr, layerId, ref ptm, markingText));
      }
      string coverMaterialString  = MakeStartWithCapital(m_db.GetMaterialName(equipment.CoverMaterial));
      // Levels get two decimals in the current culture, or "?" when missing. Example: 12.3456
      // becomes 12.35.
      string coverZString = equipment.HasCoverZ ? string.Format("{0:0.00}", equipment.CoverZ) : "?";
      string s2 = string.Format("{0}{1} {2}{3}", coverMaterialString, equipment.HasScreenCover ? m_cfg.GetMsg(691) : "", m_cfg.GetMsg(692), coverZString);
      link.AddMarking(DrawMKMMarkingText(tr, layerId, ref ptm, s2));
   
      // %%c is AutoCAD's diameter sign code. A missing size shows as "?", Size2 adds "/" and its
      // value, and texts are lower-cased.
      string s3 = string.Format("%%c{0}{1}{2}",
        GetMKMPropertyText(equipment.Size, "?"),
        (equipment.Size2 == null ? "" : "/" + equipment.Size2),
        GetMKMPropertyText(equipment.Material));
      link.AddMarking(DrawMKMMarkingText(tr, layerId, ref ptm, s3));

      string bottomZStr = equipment.HasBottomZ ? string.Format("{0:0.00}", equipment.BottomZ) : "?";
      string s4 = string.Format("{0}{1}{2}", m_cfg.GetMsg(690), m_cfg.GetMsg(692), bottomZStr);
      link.AddMarking(DrawMKMMarkingText(tr, layerId, ref ptm, s4));

      List<PipeConnection> pipes2 = null;
      // Without a structure, the equipment's own connection nodes give the pipes; with one, the
      // equipments its parts link to give them.
      if (extensions == null)
        pipes2 = GetPipesSortedByAngle(pipeNodes, equipment.JacLink);
      else
        pipes2 = GetPipesSortedByAngle(extensions, connections, eqInsPt, equipment.VacLink);

      // Valves near the manhole are named in the rows of pipes that point toward them.
      List<Equipment> nearbyEquipments = FindNearbyEquipment(equipment.Id, eqInsPt, eqInsPoints, m_cfg.InManholeSearchRadius);

      // Numbers count only rows actually drawn, so they stay consecutive; the same number is drawn
      // beside the pipe.
      int count = 1;
      foreach (PipeConnection connection in pipes2)
      {
        ObjectId id1 = DrawMKMPipeText(tr, layerId, count, eqInsPt, ref ptm, connection, pipes, crossSections,
            nearbyEquipments);
        if (!id1.IsNull)
        {
          link.AddMarking(id1);
          link.AddNr(DrawMKMPipeNr(tr, layerId, count, eqInsPt, connection, positions));
          count++;
        }
      }

      if (equipment.Note1 != null)
        link.AddMarking(DrawMKMMarkingText(tr, layerId, ref ptm, equipment.Note1));

      link.Attach(tr);
    }

    /// <summary>
    /// For each structure part linked to another equipment, takes that equipment's first connection
    /// node and makes an edge connection at the node's position, with its angle measured from the
    /// manhole insertion point. Parts without connections or without a node position are skipped.
    /// </summary>
    private List<PipeConnection> GetPipesSortedByAngle(List<StructurePart> extensions,
      Dictionary<string, List<PipeNode>> connections, Point2d eqInsPt, string connEqId)
    {
      List<PipeConnection> pipeConnections = new List<PipeConnection>();

      List<Point2d> points = new List<Point2d>();
      foreach (StructurePart extPart in extensions)
      {
        if (!extPart.IsEquipmentLink)
          continue;

        string extEqId = extPart.LinkedEquipmentId;
        if (!connections.TryGetValue(extEqId, out List<PipeNode> connectedPipeNodes))
          continue;

        PipeNode firstPipeNode = connectedPipeNodes[0]; // Position must be read from equipment link symbol
        bool isPipeOut = firstPipeNode.HasOutPipe;
        // Direction comes from whether the first node has an outgoing pipe, and each connection is
        // flagged as an edge connection, which DrawMKMPipeNr places differently.
        PipeConnection pConn = new PipeConnection(firstPipeNode, isPipeOut, connEqId, true);
        if (!firstPipeNode.GetPt(out Point2d linkPt))
          continue;

        pConn.EdgePt = linkPt;
        pConn.Angle = (linkPt - eqInsPt).Angle;
        pipeConnections.Add(pConn);
      }

      return GetPipesSortedByAngle(pipeConnections);
    }

    /// <summary>
    /// Upper-cases only the first character, e.g. "manhole" becomes "Manhole"; null or empty is
    /// returned unchanged.
    /// </summary>
    private string MakeStartWithCapital(string text)
    {
      if (string.IsNullOrEmpty(text))
        return text;

      return text.Substring(0, 1).ToUpper() + text.Substring(1); // First character to upper case
    }

    /// <summary>
    /// Lower-cases a property, e.g. "PE" becomes "pe"; null or empty gives the default.
    /// </summary>
    private string GetMKMPropertyText(string text, string defaultIfEmpty = "")
    {
      if (!string.IsNullOrEmpty(text))
        return text.ToLower();

      return defaultIfEmpty;
    }

    /// <summary>
    /// Each node can give two connections, one for its outgoing and one for its incoming pipe; a
    /// null list gives an empty result.
    /// </summary>
    private List<PipeConnection> GetPipesSortedByAngle(List<PipeNode> pipeNodes, string basePipeId)
    {
      List<PipeConnection> connections = new List<PipeConnection>();

      if (pipeNodes == null)
        return connections;

      foreach (PipeNode pipeNode in pipeNodes)
      {
        if (pipeNode.HasOutPipe)
          connections.Add(new PipeConnection(pipeNode, true, basePipeId, false));

        if (pipeNode.HasInPipe)
          connections.Add(new PipeConnection(pipeNode, false, basePipeId, false));
      }

      return GetPipesSortedByAngle(connections);
    }

    /// <summary>
    /// Orders connections by angle difference from a reference: the base connection if there is
    /// one, else the first outgoing, else the first. The reference itself sorts first at difference
    /// 0.
    /// </summary>
    private List<PipeConnection> GetPipesSortedByAngle(List<PipeConnection> pipeConnections)
    {
      if (pipeConnections.Count == 0)
        return pipeConnections;

      PipeConnection c1 = pipeConnections.FirstOrDefault(x => x.IsBase);
      if (c1 == null)
        c1 = pipeConnections.FirstOrDefault(x => x.IsOut);
      if (c1 == null)
        c1 = pipeConnections.First();

      // Keys are the differences, so two connections with exactly the same difference keep only
      // the later one.
      SortedDictionary<double, PipeConnection> sorted = new SortedDictionary<double, PipeConnection>();

      foreach (PipeConnection current in pipeConnections)
      {
        double absDif = c1.GetAngleDifferenceTo(current);
        sorted[absDif] = current;
      }

      return sorted.Values.ToList();
    }

    /// <summary>
    /// Draws one left-aligned row hanging from textPt and moves textPt down by MKMRowSpacing. A
    /// blank text neither draws nor moves the point. Example: spacing 0.5 from Y 10 places three
    /// rows at 10, 9.5 and 9.
    /// </summary>
    private ObjectId DrawMKMMarkingText(Transaction tr, ObjectId layerId, ref Point2d textPt, string text)
    {
      if (string.IsNullOrWhiteSpace(text))
        return ObjectId.Null;
      
      // Calculate rotation
      double symbolAngle = 0.0;

      // Draw marking text
      ObjectId markingId = DrawText(tr, layerId, textPt, text,
        m_cfg.MKMTextHeight, symbolAngle, TextHorizontalMode.TextLeft,
        TextVerticalMode.TextTop, m_mkmStyleId);

      // Change position for next text
      Vector2d offset = new Vector2d(0.0, -m_cfg.MKMRowSpacing);
      // textPt is passed by reference, so every row drawn moves the caller's point down for the
      // next row.
      textPt = textPt + offset;

      return markingId;
    }

    /// <summary>
    /// Builds the row for one pipe as number, level code, H= level and dimension text, e.g. "1 TP
    /// H=12.35 %%c200pe". A pipe id not found in pipes gives Null, so the caller neither numbers
    /// nor links it.
    /// </summary>
    private ObjectId DrawMKMPipeText(Transaction tr, ObjectId layerId, int pipeNr, Point2d eqInsPt, ref Point2d textPt,
      PipeConnection connection, Dictionary<string, Pipe> pipes, Dictionary<string, Dictionary<int, CrossSection>> crossSections, List<Equipment> nearbyEquipments)
    {
      if (!pipes.TryGetValue(connection.PipeId, out Pipe pipe))
        return ObjectId.Null;

      // The connection level uses two decimals in the current culture, or "?" when it has none.
      string zText = connection.HasZ ? string.Format("{0:0.00}", connection.Z) : "?";
      string text = string.Format("%%c{0}{1}", GetMKMPropertyText(pipe.Diameter, "?"), GetMKMPropertyText(pipe.Material));

      string kind = "TL";
      // For canals the section at the end the connection faces is preferred: 0 for an outgoing
      // pipe, otherwise 1000, falling back to the other.
      if (pipe.IsCanal)
      {
        if (crossSections.TryGetValue(pipe.Id, out Dictionary<int, CrossSection> cSs))
        {
          int indexInward = connection.IsOut ? 0 : 1000;
          int indexOutward = connection.IsOut ? 1000 : 0;
          if (cSs.TryGetValue(indexInward, out CrossSection cS) || cSs.TryGetValue(indexOutward, out cS))
          {
            GetPipesTopAndBottomOffset(cS, out double min, out double max);
            // Shows top and bottom of the section's pipes as connection Z plus the largest and
            // smallest offsets. Example: Z 10.00 with offsets -0.3 and 0.5 gives "10.50/9.70".
            zText = string.Format("{0:0.00}/{1:0.00}", connection.Z + max, connection.Z + min);
            kind = "TL/TP";
            text = GetCanalPipesDimText(cS, pipes);
          }
        }
      }
      else
      {
        kind = GetRefPointMKMString(GetPipeRefPoint(pipe));

        // Check if nearby equipment
        foreach (Equipment nearbyEquipment in nearbyEquipments)
        {
          Point2d nearbyPt = new Point2d();
          if (!ReadPt(nearbyEquipment.Pt, ref nearbyPt))
            continue;

          // A nearby valve is added in parentheses when its direction from the manhole equals the
          // connection angle within 0.01 rad.
          if (Math.Abs((nearbyPt - eqInsPt).Angle - connection.Angle) > 0.01)
            continue;

          text = text + " (" + m_db.GetEquipmentTypeName(nearbyEquipment.Type) + ")";
        }
      }

      // Example: number 2, code "TL", level "8.40" and text "%%c110pe" give "2 TL H=8.40
      // %%c110pe".
      string text2 = string.Format("{0} {1} H={2} {3}", pipeNr, kind, zText, text);
      List<ObjectId> ids = new List<ObjectId>(2);

      return DrawMKMMarkingText(tr, layerId, ref textPt, text2);
    }

    /// <summary>
    /// Middle gives "TT", InsideBottom "TP", and anything else "TL".
    /// </summary>
    private string GetRefPointMKMString(RefPoint refPoint)
    {
      if (refPoint == RefPoint.Middle)
        return "TT";

      if (refPoint == RefPoint.InsideBottom)
        return "TP";
      
      return "TL";
    }

    /// <summary>
    /// Order matters: specification "SU" wins, then "MP" or an over-ground network, then a gravity
    /// network; everything else is OutsideTop.
    /// </summary>
    private RefPoint GetPipeRefPoint(Pipe pipe)
    {
      if (pipe.Specification == "SU") // jos suojaputki
        return RefPoint.OutsideTop;

      if (pipe.Specification == "MP" || m_cfg.OverGroundNetworks.Contains(pipe.Network))
        return RefPoint.Middle;
      
      if (m_cfg.GravityNetworks.Contains(pipe.Network))
        return RefPoint.InsideBottom;
      
      return RefPoint.OutsideTop;
    }

    /// <summary>
    /// Places the pipe number at stored position pipeNr relative to the symbol when available.
    /// Otherwise edge connections put it 0.25 outward and 0.25 to the left of the edge point, and
    /// other connections 0.9 along the pipe angle and 0.25 to its left from the insertion point.
    /// </summary>
    private ObjectId DrawMKMPipeNr(Transaction tr, ObjectId layerId, int pipeNr, Point2d eqInsPt,
      PipeConnection connection, Dictionary<int, Position> markingPositions)
    {
      if (!ReadPt(eqInsPt, pipeNr, markingPositions, out Point2d markingNrPt))
      {
        // Edge points come from linked equipments, so the number sits just beyond that point
        // rather than at a fixed distance.
        if (connection.IsEdgeNode)
        {
          Point2d edgePt = connection.EdgePt;
          Vector2d v = edgePt - eqInsPt;
          Vector2d vv = v.RotateBy(Math.PI * 0.5);
          markingNrPt = edgePt + v.GetNormal() * 0.25 + vv.GetNormal() * 0.25;
        }
        else
        {
          // Example: angle 0 puts the number at insertion point plus (0.9, 0.25).
          Vector2d offsetXDir = new Vector2d(1.0, 0.0);
          offsetXDir = offsetXDir.RotateBy(connection.Angle);
          Vector2d offsetYDir = offsetXDir.RotateBy(Math.PI * 0.5);
          offsetXDir *= 0.9; // Dist to nr
          offsetYDir *= 0.25; // Dist to side           
          markingNrPt = eqInsPt + offsetXDir + offsetYDir;
        }
      }

      return DrawText(tr, layerId, markingNrPt, pipeNr.ToString(), m_cfg.MKMTextHeight,
        0, TextHorizontalMode.TextMid, TextVerticalMode.TextVerticalMid, m_mkmStyleId);
    }

    /// <summary>
    /// Counts pipes per diameter-plus-material and joins the groups with "+". Example: two 110pe
    /// and one 50pe give "2%%c110pe+1%%c50pe". An empty section gives "".
    /// </summary>
    private string GetCanalPipesDimText(CrossSection crossSection, Dictionary<string, Pipe> pipes)
    {
      Dictionary<string, int> dims = new Dictionary<string, int>();
      foreach (Pipe pipe in crossSection.Pipes)
      {
        string diam = pipe.Diameter + GetMKMPropertyText(pipe.Material);
        if (dims.ContainsKey(diam))
          dims[diam]++;
        else
          dims[diam] = 1;
      }

      if (dims.Count == 0)
        return "";

      // Each group is written as count, diameter sign and key.
      return string.Join("+", dims.Select(x => x.Value.ToString() + "%%c" + x.Key));
    }

    /// <summary>
    /// Finds the lowest pipe bottom and highest pipe top in a section as Y position minus or plus
    /// radius. Pipes without a position are reported and skipped; if none remain, both values are
    /// 0. Example: pipes at Y -0.2 and 0.3 with radius 0.1 give bottom -0.3 and top 0.4.
    /// </summary>
    private void GetPipesTopAndBottomOffset(CrossSection crossSection, out double bottomZ, out double topZ)
    {
      topZ = -999999;
      bottomZ = 999999;
      Dictionary<string, Vector2d> pipePositions = crossSection.PipePositions;
      bool hasValidPipe = false;
      foreach (Pipe pipe in crossSection.Pipes)
      {
        string pipeId = pipe.Id;
        if (!pipePositions.TryGetValue(pipeId, out Vector2d position))
        {
          WriteLine(string.Format("Orphan pipe {0} in canal {1} cross section.", pipeId, crossSection.RefPipeId));
          continue;
        }

        // The section's Y axis is the vertical offset from the reference point, which is why
        // callers add these values to a level.
        double z = position.Y;
        double t = z + pipe.Radius;
        double b = z - pipe.Radius;
        if (t > topZ)
          topZ = t;
        if (b < bottomZ)
          bottomZ = b;

        hasValidPipe = true;
      }

      if (!hasValidPipe)
      {
        WriteLine(string.Format("No valid pipes in canal {0} cross section.", crossSection.RefPipeId));
        topZ = 0;
        bottomZ = 0;
      }
    }

    /// <summary>
    /// Draws the levels of all pipe connections at an equipment, grouped per pipe in an
    /// ElevMarkingLink on the symbol. In line mode (cfg llmode off) a leader runs from the symbol
    /// to the marking point and the cover level is written once. With llmode on, the texts start at
    /// the symbol itself and no cover level is written.
    /// </summary>
    private void DrawElevMarking(Transaction tr, string eqId, ObjectId eqObjId,
      string network, Point2d markingPt, Point2d eqInsPt,
      string coverZ, List<PipeNode> pipes)
    {
      List<ObjectId> objIds = new List<ObjectId>();
      List<ObjectId> ids = new List<ObjectId>();

      ObjectId layerId = CreateLayer(tr, network, "13", null);
      ObjectId symbolId = ObjectId.Null; // Single elevation symbol id

      bool doLineDraw = !m_cfg.IsOnInCfg("llmode");
      // A marking point on the insertion point is nudged 0.001 in X, so the leader line has
      // length.
      if (eqInsPt.GetDistanceTo(markingPt) < 0.001)
        markingPt = new Point2d(markingPt.X + 0.001, markingPt.Y);

      ElevMarkingLink link = new ElevMarkingLink(eqObjId);
      // Without a leader, the marking point falls back to the insertion point.
      if (doLineDraw)
        link.RefLineObjectId = DrawLine(tr, layerId, eqInsPt, markingPt);
      else
        markingPt = eqInsPt;

      // Check out pipe existence
      bool hasOutPipes = false;
      // Any outgoing level moves the cover text to an out pipe in DrawElevation.
      foreach (PipeNode pipe in pipes)
      {
        if (pipe.HasOutZ)
          hasOutPipes = true;
      }

      bool doCoverTextOnce = false;
      double z = 0.0;
      // True here means the cover text counts as already written, so none is drawn: always with
      // llmode, and in line mode when the cover level is unreadable.
      if (!doLineDraw)
        doCoverTextOnce = true; // Otherwise line is not visible.
      else
      {
        if (!ReadDbl(coverZ, ref z))
          doCoverTextOnce = true;
      }

      foreach (PipeNode pipe in pipes)
      {
        // The flag is shared by reference across all pipes, so the cover level appears at most
        // once per equipment.
        ids = DrawElevationsForPipe(tr, layerId, pipe, markingPt,
          hasOutPipes, doLineDraw, ReadDbl(coverZ, 0.0), ref doCoverTextOnce);
        link.AddPipeMarking(pipe.PipeId, ids);
      }

      if (!m_isReadOnly)
        link.Attach(tr);
    }

    /// <summary>
    /// Returns nothing for a pipe with no level. Without a leader line, pipes with only an in level
    /// are skipped too. Otherwise in and out levels are drawn in that order.
    /// </summary>
    private List<ObjectId> DrawElevationsForPipe(Transaction tr,
      ObjectId layerId, PipeNode pipe, Point2d markingPt, bool hasOutPipe, bool hasExtensionLine,
      double zCover,
      ref bool isCoverTextDone)
    {
      List<ObjectId> objIds = new List<ObjectId>();

      if (!pipe.HasInZ && !pipe.HasOutZ)
        return objIds;

      // Without a leader, only pipes with an out level get texts.
      if (!pipe.HasOutZ && !hasExtensionLine)
        return objIds;

      if (pipe.HasInZ)
        DrawElevation(tr, layerId, true, pipe.InZ,
          pipe.InAngle, markingPt, hasOutPipe, hasExtensionLine,
          zCover, ref isCoverTextDone, objIds);

      if (pipe.HasOutZ)
        DrawElevation(tr, layerId, false, pipe.OutZ, pipe.OutAngle,
          markingPt, hasOutPipe, hasExtensionLine, zCover, ref isCoverTextDone, objIds);

      return objIds;
    }

    /// <summary>
    /// Writes one level text at the end of a short marking line in the pipe's direction: out levels
    /// along ac, in levels opposite to it. The cover level goes on the first qualifying text, which
    /// is an out pipe, or an in pipe when the equipment has no out pipes. Angles strictly between
    /// 90° and 270° are turned by 180° and their alignment flipped, so texts read upright.
    /// </summary>
    private void DrawElevation(Transaction tr, ObjectId layerId, bool isIn, double zConn, double ac,
      Point2d markingPt, bool hasOutPipe, bool hasExtensionLine, double zCover, ref bool isCoverTextDone,
      List<ObjectId> objIds)
    {
      // Lengths from ConnElevSettings scale with m_drawScale; e.g. a line length 2.0 at 0.5 gives
      // 1.0.
      double markingLen = m_cfg.ConnElevSettings.MarkingLineLength * m_drawScale;
      double textH = m_cfg.ConnElevSettings.TextHeight * m_drawScale;
      double elevTextOffset = m_cfg.ConnElevSettings.ElevTextOffset * m_drawScale;
      double collarTextOffset = m_cfg.ConnElevSettings.CoverZTextOffset * m_drawScale;

      Vector2d v1 = new Vector2d(1.0, 0.0);
      Vector2d v2 = v1.RotateBy(ac);

      // In levels point back along the incoming pipe, so both ends of a pass-through read away
      // from the marking point.
      if (isIn)
        v2 = v1.RotateBy(ac - Math.PI);

      v2 = v2 * markingLen;
      double ac2 = ac;
      TextHorizontalMode hAlign = TextHorizontalMode.TextRight;
      if (isIn)
        hAlign = TextHorizontalMode.TextLeft;

      Vector2d v3 = v1.RotateBy(ac - Math.PI * 0.5);
      // v3 is perpendicular to the text direction in both branches, so the level text always goes
      // below the text baseline.
      if ((ac > Math.PI * 0.5) && (ac < Math.PI * 1.5))
      {
        ac2 -= Math.PI;
        hAlign = TextHorizontalMode.TextLeft;
        if (isIn)
          hAlign = TextHorizontalMode.TextRight;

        v3 = v1.RotateBy(ac + Math.PI * 0.5);
      }

      // Example: elevTextOffset 0.3 with ac 0 puts the level text 0.3 below the marking line end.
      Vector2d v4 = v3 * elevTextOffset;
      Point2d markingPt2 = markingPt + v2;

      if (!isCoverTextDone)
      {
        // The cover text is written bottom-aligned at the line end, above the top-aligned level
        // text.
        if (!isIn || !hasOutPipe)
        {
          Vector2d v5 = -v3 * collarTextOffset;
          string zStr = zCover.ToString(m_cfg.ZFormat, GARNOTRO.Base.Common.Nfi);
          objIds.Add(DrawText(tr, layerId, markingPt2, zStr, textH, ac2, hAlign,
            TextVerticalMode.TextBottom, m_markingStyleId));
          isCoverTextDone = true;
        }
      }

      string connElevStr = zConn.ToString(m_cfg.ZFormat, GARNOTRO.Base.Common.Nfi);
      objIds.Add(DrawText(tr, layerId, markingPt2 + v4, connElevStr, textH, ac2, hAlign,
        TextVerticalMode.TextTop, m_markingStyleId));

      if (hasExtensionLine)
        objIds.Add(DrawLine(tr, layerId, markingPt, markingPt2));
    }

    /// <summary>
    /// Creates single-line text in model space. Left/base alignment uses Position, and any other
    /// alignment uses AlignmentPoint, which AutoCAD uses for aligned text. An empty text gives
    /// Null, and a Null style takes the drawing's current text style.
    /// </summary>
    private ObjectId DrawText(Transaction tr, ObjectId layerId, Point2d pt,
      string textString, double textHeight, double rotation, TextHorizontalMode horMode,
      TextVerticalMode verMode, ObjectId styleId)
    {
      Database dwgDb = Caup.DocumentManager.MdiActiveDocument.Database;
      if (dwgDb == null)
        return ObjectId.Null;

      if (string.IsNullOrEmpty(textString))
        return ObjectId.Null;

      if (styleId == ObjectId.Null)
        styleId = dwgDb.Textstyle;

      ObjectId textId = ObjectId.Null;
      DBText MyTxt = new DBText();
      MyTxt.TextStyleId = styleId;
      MyTxt.HorizontalMode = horMode;
      MyTxt.VerticalMode = verMode;
      MyTxt.Height = textHeight;
      MyTxt.Rotation = rotation;
      MyTxt.TextString = textString;

      // TextLeft with TextBase is the default alignment, the only case where Position places the
      // text.
      if (horMode == TextHorizontalMode.TextLeft && verMode == TextVerticalMode.TextBase)
        MyTxt.Position = new Point3d(pt.X, pt.Y, 0.0);
      else
        MyTxt.AlignmentPoint = new Point3d(pt.X, pt.Y, 0.0);

      return AddToModelSpace(tr, layerId, (Entity)MyTxt);
    }

    /// <summary>
    /// Flat line at Z 0 between the two points.
    /// </summary>
    private ObjectId DrawLine(Transaction tr, ObjectId layerId, Point2d pt1, Point2d pt2)
    {
      ObjectId line = ObjectId.Null;

      Line lineEnt = new Line(new Point3d(pt1.X, pt1.Y, 0.0), new Point3d(pt2.X, pt2.Y, 0.0));

      return AddToModelSpace(tr, layerId, lineEnt);
    }

    /// <summary>
    /// Prompts for one entity with configured prompt text. Returns null on an exception, a cancel
    /// or no pick, and writes message 644 only when isErrorIfNoPick is set.
    /// </summary>
    private PromptEntityResult PickEntity(int promptMsgNum, bool isErrorIfNoPick)
    {
      Document doc = Caup.DocumentManager.MdiActiveDocument;
      Editor ed    = doc.Editor;
      PromptEntityResult res = null;
      try
      {
        res = ed.GetEntity(m_cfg.GetPromptMsg(promptMsgNum));
      }
      catch
      {
        WriteLine(643); // Error in getting user selection.
        return null;
      }

      // Any status but OK, including a cancel or an empty pick, returns null.
      if (res.Status != PromptStatus.OK)
      {
        if (isErrorIfNoPick)
          WriteLine(644);

        return null;
      }

      return res; // Found valid object id from client
    }

    /// <summary>
    /// Writes the prompt first, then runs a general selection. Returns null for no document, an
    /// error, a cancel or an empty set.
    /// </summary>
    private SelectionSet SelectEntities(int promptMsgNum, bool isErrorIfEmptySet)
    {
      Document doc = Caup.DocumentManager.MdiActiveDocument;
      if (doc == null)
        return null;

      Editor ed = doc.Editor;
      PromptSelectionResult psr = null;
      WritePromptLine(promptMsgNum);
      try
      {
        psr = ed.GetSelection();
      }
      catch
      {
        WriteLine(643); // Error in getting user selection.
        return null;
      }

      // Only a successful, non-empty selection is returned.
      if (psr != null && psr.Status == PromptStatus.OK && psr.Value.Count > 0)
        return psr.Value;
      
      if (isErrorIfEmptySet)
        WriteLine(644);

      return null;
    }

    /// <summary>
    /// Keeps X and Y of the picked point; false when there is no document or the prompt did not
    /// return OK.
    /// </summary>
    private bool PickPoint(int promptMsgNum, out Point2d pt)
    {
      pt = new Point2d();

      Document doc = Caup.DocumentManager.MdiActiveDocument;
      if (doc == null)
        return false;

      PromptPointResult ppr;
      Editor ed = doc.Editor;
      PromptPointOptions pPtOpts = new PromptPointOptions(
        m_cfg.GetPromptMsg(promptMsgNum));
      ppr = ed.GetPoint(pPtOpts);
      if (ppr.Status != PromptStatus.OK)
        return false; // nothing picked

      pt = new Point2d(ppr.Value.X, ppr.Value.Y);
      return true;
    }

    /// <summary>
    /// Discards the network and the pick parameter.
    /// </summary>
    internal ObjectId PickNetworkEntity(int promptMsgNum)
    {
      return PickNetworkEntity(promptMsgNum, out string network, out double d);
    }

    internal ObjectId PickNetworkEntity(int promptMsgNum, out string network)
    {
      return PickNetworkEntity(promptMsgNum, out network, out double d);
    }

    /// <summary>
    /// Maps the picked entity to its main linked entity and network through LinkData. For curves it
    /// also returns where the pick fell, as a fraction of the parameter range. Errors while opening
    /// or measuring return Null.
    /// </summary>
    private ObjectId PickNetworkEntity(int promptMsgNum, out string network, 
      out double pickParamAtPipe)
    { // Pick main network entity (pat_id __has__ any attached LinkData)
      network = null;
      pickParamAtPipe = 0.0;

      PromptEntityResult per = PickEntity(promptMsgNum, true);
      if (per == null)
        return ObjectId.Null;

      ObjectId mainObjId = ObjectId.Null;
      Database db = Caup.DocumentManager.MdiActiveDocument.Database;
      using (Transaction tr = db.TransactionManager.StartTransaction())
      {
        // The picked entity may be a marking or symbol linked to a pipe or equipment; the main
        // entity is what callers edit.
        mainObjId = LinkData.GetMainEntity(tr, per.ObjectId, out network);

        if (mainObjId.IsNull)
        {
          WriteLine(644); // No valid object selécted
          return ObjectId.Null;
        }

        DBObject ent = GetDBObject(tr, mainObjId, OpenMode.ForRead);
        if (ent == null)
        {
          WriteLine(" Error : Failed opening entity for read.");
          return ObjectId.Null;
        }

        try
        {
          if (ent is Curve)
          {
            Curve curve = ent as Curve;
            Point3d pt1 = curve.GetClosestPointTo(per.PickedPoint, false);
            double param = curve.GetParameterAtPoint(pt1);
            // Example: parameters from 0 to 4 with the pick at parameter 3 give 0.75.
            pickParamAtPipe = (param - curve.StartParam) /
              (curve.EndParam - curve.StartParam);
          }
        }
        catch
        {
          return ObjectId.Null;
        }

        tr.Commit();
      }

      return mainObjId;
    }

    /// <summary>
    /// Deletes a structure's database record and then removes its drawn parts from the selected
    /// symbol. The drawing changes only after the database delete succeeded, and the link data is
    /// rewritten without extensions.
    /// </summary>
    internal void DetachStructure()
    { // No picking performed. Must pick before starting transaction
      // (Utility Network stops responding to user input.)
      Document doc = Caup.DocumentManager.MdiActiveDocument;
      if (doc == null)
        return;

      PromptEntityResult per = PickEntity(660, true);
      if (per == null)
        return;

      // Picking a structure part or marking still resolves to the equipment symbol that owns it.
      ObjectId eqObjId = LinkData.GetMainEntity(per.ObjectId); // Main entity of structure sel
      if (eqObjId.IsNull)
      {
        WriteLine(663); // Not a structure symbol selected.
        return;
      }

      string dbId = LinkData.GetDbId(eqObjId);
      if (dbId == null)
      {
        WriteLine(" Failed reading equipment id.");
        return;
      }

      if (!m_db.ConnectToDb())
        return;

      // The connection is closed before the drawing is touched, whatever the delete returned.
      bool ret = m_db.DeleteStructure(dbId);

      m_db.DisconnectFromDb();

      if (!ret)
      {
        WriteLine(104);
        return; // Do not erase objects
      }

      using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
      {
        // Reading the current link first lets EraseExtensions find the drawn parts before the link
        // is written back.
        EquipmentLink link = new EquipmentLink(eqObjId);
        link.Read(tr);
        link.EraseExtensions(tr);
        link.Attach(tr); // Set to empty
        tr.Commit();
      }
    }

    /// <summary>
    /// Turns picked entities into structure parts of a selected equipment. The optional outline
    /// must be a closed lightweight polyline, and the other parts come from a free selection. The
    /// parts are saved in the database, and only on success are the source entities erased and the
    /// structure redrawn from the saved parts.
    /// </summary>
    internal void AttachStructure()
    {
      // No picking performed. Must pick before starting transaction
      // (Utility Network stops responding to user input.)
      Document doc = Caup.DocumentManager.MdiActiveDocument;
      if (doc == null)
        return;
      Database db = doc.Database;

      ObjectId outlineObjId = ObjectId.Null;
      // The outline pick is optional, so no error message is shown when nothing is picked.
      PromptEntityResult outlinePer = PickEntity(650, false);
      if (outlinePer != null)
      {
        if (outlinePer.ObjectId != ObjectId.Null && IsPolylineClosed(db, outlinePer.ObjectId))
          outlineObjId = outlinePer.ObjectId;
      }

      // An empty selection is allowed; the structure can then consist of the outline alone.
      SelectionSet ss = SelectEntities(664, false);

      string network;
      ObjectId eqObjId = PickNetworkEntity(657, out network);
      if (eqObjId.IsNull || network == null)
        return;

      string dbId = LinkData.GetDbId(eqObjId); 
      if (dbId == null)
      {
        WriteLine(" Failed reading equipment id.");
        return;
      }

      if (!m_db.ConnectToDb())
        return;

      List<StructurePart> structure = new List<StructurePart>();
      List<Entity> entsToDelete = new List<Entity>();
      List<string> eqIdsToRedraw = new List<string>();
      using (Transaction tr = db.TransactionManager.StartTransaction())
      {
        BlockReference eqBr = GetDBObject(tr, eqObjId, OpenMode.ForRead) as BlockReference;
        if (eqBr == null)
        {
          WriteLine(658);
          m_db.DisconnectFromDb();
          return;
        }

        Point3d p = eqBr.Position;
        Point2d eqInsPt = new Point2d(p.X, p.Y);

        if (ss != null)
        {
          // Parts are numbered in selection order from 1; the outline uses 0.
          int order = 0;
          foreach (ObjectId id in ss.GetObjectIds())
          {
            Entity ent = GetDBObject(tr, id, OpenMode.ForRead) as Entity;
            if (ent == null)
              continue;

            StructurePart part = new StructurePart(eqInsPt, ++order);
            // An entity with link data is taken as a link to another equipment when it is not the
            // target itself and lies on an equipment symbol layer. Such entities stay in the
            // drawing.
            string linkedEqId = LinkData.GetDbId(ent);
            if (linkedEqId != null)
            {
              if (linkedEqId==dbId || !m_cfg.IsEquipmentSymbol(ent.Layer))
              { // This is not an equipment symbol, id link data was found
                WriteLine(679);
                continue;
              }

              structure.Add(new StructurePart(linkedEqId));
            }
            else
            {
              // Polylines rejected by Set are skipped. Circles and blocks are accepted, and any
              // other entity type is ignored.
              if (ent is Polyline)
              {
                if (!part.Set(ent as Polyline, false))
                  continue;
              }
              else if (ent is Circle)
                part.Set(ent as Circle);
              else if (ent is BlockReference)
                part.Set(ent as BlockReference);
              else
                continue;

              structure.Add(part);
              entsToDelete.Add(ent);
            }
          }
        }
        
        if (outlineObjId != ObjectId.Null)
        {
          Polyline pl = GetDBObject(tr, outlineObjId, OpenMode.ForRead) as Polyline;
          StructurePart part = new StructurePart(eqInsPt, 0);
          part.Set(pl, true);
          structure.Add(part);
          entsToDelete.Add(pl);
        }

        // The whole structure is saved in one call, and nothing is erased unless it succeeds.
        bool isStructureSaved = m_db.SaveStructure(dbId, structure);

        if (!isStructureSaved)
          WriteLine(104);

        m_db.DisconnectFromDb();

        if (isStructureSaved)
        {
          foreach (Entity ent in entsToDelete)
          { // Upgrade open to allow erase
            ent.UpgradeOpen();
            ent.Erase();
          }

          // The redraw uses Z 0 for both cover and bottom levels.
          DrawStructure(tr, network, structure, eqInsPt, 0, 0, eqObjId);
        }
        
        tr.Commit();
      }
    }

    /// <summary>
    /// Uses its own short transaction, which is disposed without commit since it only reads.
    /// </summary>
    private bool IsPolylineClosed(Database db, ObjectId objId)
    {
      using (Transaction tr = db.TransactionManager.StartTransaction())
      {
        Entity ent = GetDBObject(tr, objId, OpenMode.ForRead) as Entity;
        return IsPolylineClosed(ent);
      }
    }

    /// <summary>
    /// Only a closed lightweight polyline passes; anything else, including null, writes message
    /// 665.
    /// </summary>
    private bool IsPolylineClosed(Entity ent)
    {
      bool isClosed = false;

      if (ent != null)
      {
        Polyline pl = ent as Polyline;
        if (pl != null)
          isClosed = pl.Closed;
      }

      if (!isClosed)
      {
        WriteLine(665); // 'The selected outline is not a closed polyline.'
        return false;
      }

      return true;
    }
    
    /// <summary>
    /// Redraws a structure at the equipment's block position, with the equipment's cover and bottom
    /// levels; null when the block is gone.
    /// </summary>
    private List<ObjectId> DrawStructure(Transaction tr, Equipment eq,
      List<StructurePart> structure, ObjectId eqObjId)
    {
      BlockReference br = GetDBObject(tr, eqObjId, OpenMode.ForRead) as BlockReference;
      if (br == null)
        return null;

      Point3d p = br.Position;

      return DrawStructure(tr, eq.Network, structure, new Point2d(p.X, p.Y),
        eq.CoverZ, eq.BottomZ, eqObjId);
    }

    /// <summary>
    /// Draws each structure part relative to the equipment insertion point as a circle, a symbol or
    /// a polyline. Outlines go on layer type "27" and other parts on "2". In 3D, circles, symbols
    /// and plain polylines sit at cover level, while an outline is drawn at bottom level with shaft
    /// faces up to the cover. The result starts with the outline id, Null if none, followed by all
    /// other ids.
    /// </summary>
    private List<ObjectId> DrawStructure(Transaction tr, string network,
      List<StructurePart> extensions, Point2d eqInsPt, double coverZ,
      double bottomZ, ObjectId eqObjId)
    {
      List<ObjectId> extensionIds = new List<ObjectId>();
      ObjectId outlineObjId = ObjectId.Null;
      foreach (StructurePart extPart in extensions)
      {
        List<Vector2d> offsets = extPart.Points;
        // Each part gets its layer separately, so outlines and other parts can be on different
        // layers of the same network.
        string layerType = extPart.IsOutline ? "27" : "2";
        ObjectId layerId = CreateLayer(tr, network, layerType, null);
        ObjectId linkObjId = ObjectId.Null;

        // Circles and symbols use the first offset as their position and Size as radius or block
        // scale.
        if (extPart.IsCircle)
        {
          Point2d circlePt = eqInsPt + offsets[0];
          double circleRadius = extPart.Size;
          if (m_isDraw3D)
            linkObjId = DrawCircle(tr, layerId, new Point3d(
              circlePt.X, circlePt.Y, coverZ), circleRadius);
          else
            linkObjId = DrawCircle(tr, layerId, circlePt, circleRadius);
        }
        else if (extPart.IsSymbol)
        {
          Point2d symbolPt = eqInsPt + offsets[0];
          string symbolName = extPart.SymbolName;
          double symbolRot = extPart.Rotation;
          double symbolScale = extPart.Size;
          if (m_isDraw3D)
            linkObjId = InsertSymbol(tr, symbolName, new Point3d(
              symbolPt.X, symbolPt.Y, coverZ), layerId, symbolScale, symbolRot);
          else
            linkObjId = InsertSymbol(tr, symbolName, symbolPt, layerId, symbolScale, symbolRot);
        }
        else // is Polyline
        {
          if (offsets.Count > 1)
          {
            if (m_isDraw3D)
            {
              // pts is a deferred query over the offsets; it is materialized where a list is
              // needed.
              IEnumerable<Point2d> pts = offsets.Select(p => eqInsPt + p);
              double z = coverZ;
              // The outline becomes the shaft: its ring is drawn at the bottom and its sides are
              // faces up to the cover.
              if (extPart.IsOutline)
              { // Draw all shaft rings that are not part of the immediate cover
                ObjectId layerId2 = CreateLayer(tr, network, "71", null);
                extensionIds.AddRange(
                  DrawShaft(tr, layerId2, pts.ToList(), bottomZ, coverZ));
                z = bottomZ;
              }

              List<Point3d> pts3d = pts.Select(p => new Point3d(p.X, p.Y, z)).ToList();
              linkObjId = DrawPolyline(tr, layerId, pts3d, true); // Cover
            }
            else // 2D draw
              linkObjId = DrawPolyline(tr, layerId, eqInsPt, offsets, true);
          }
        }

        // A later outline part replaces an earlier one's id.
        if (extPart.IsOutline)
          outlineObjId = linkObjId;
        else
          extensionIds.Add(linkObjId);
      }

      // The stored link is read first, so its other data survives; only the outline and cover ids
      // are replaced.
      EquipmentLink link = new EquipmentLink(eqObjId);
      link.Read(tr);
      link.OutlineObjectId = outlineObjId;
      link.CoverObjectIds = extensionIds;
      link.Attach(tr);
      // Shaft faces added in 3D are also among the cover ids written to the link.
      extensionIds.Insert(0, outlineObjId);

      return extensionIds;
    }

    /// <summary>
    /// Builds one vertical face per edge of the closed outline, starting with the edge from the
    /// last point back to the first. Example: four corners give four faces. Nothing is drawn for
    /// fewer than two points or for levels within 0.001 of each other.
    /// </summary>
    private List<ObjectId> DrawShaft(Transaction tr, ObjectId layerId, List<Point2d> pts, double z1, double z2)
    {
      List<ObjectId> ids = new List<ObjectId>();

      if (pts.Count < 2 || Math.Abs(z1 - z2) < 0.001)
        return ids;

      // Starting from the last point closes the shaft without needing a repeated first point.
      Point2d prevPt = pts.Last();
      foreach (Point2d pt in pts)
      {
        ids.Add(DrawSurface(tr, layerId, prevPt, pt, z1, z2));
        prevPt = pt;
      }

      return ids;
    }

    /// <summary>
    /// The corners run up at pt1 and down at pt2, so the four points go around the face in order.
    /// </summary>
    private ObjectId DrawSurface(Transaction tr, ObjectId layerId, Point2d pt1, Point2d pt2, double z1, double z2)
    {
      return DrawSurface(tr, layerId,
        new Point3d(pt1.X, pt1.Y, z1), new Point3d(pt1.X, pt1.Y, z2),
        new Point3d(pt2.X, pt2.Y, z2), new Point3d(pt2.X, pt2.Y, z1));
    }

    /// <summary>
    /// Four-corner 3D face with all four edges visible.
    /// </summary>
    private ObjectId DrawSurface(Transaction tr, ObjectId layerId, Point3d p11, Point3d p12, Point3d p21, Point3d p22)
    {
      Face f = new Face(p11, p12, p21, p22, true, true, true, true);

      return AddToModelSpace(tr, layerId, f);
    }

    /// <summary>
    /// After confirmation, deletes all cross-sections of the picked pipe in the database, removes
    /// their drawn entities, then redraws the canal extents from what the database still returns.
    /// The drawing is left unchanged when the delete fails.
    /// </summary>
    internal void DetachCrossSections()
    {
      Document doc = Caup.DocumentManager.MdiActiveDocument;
      if (doc == null)
        return;
      Database db = doc.Database;

      ObjectId pipeObjId = PickNetworkEntity(656);
      if (pipeObjId.IsNull)
        return;

      string pipeId = LinkData.GetDbId(pipeObjId);
      if (pipeId == null)
      {
        WriteLine(" Failed reading pipe id from selected entity.");
        return;
      }

      // Nothing is deleted unless the answer begins with the expected reply.
      if (!AskForConfirmation(678))
        return;

      if (!m_db.ConnectToDb())
        return;

      if (!m_db.DeleteCrossSections(pipeId))
      {
        WriteLine(673);
        m_db.DisconnectFromDb();
        return;
      }

      using (Transaction tr = db.TransactionManager.StartTransaction())
      {
        // DetachAll removes the drawn section entities linked to the pipe before the extents are
        // redrawn.
        CrossSectionLink link = new CrossSectionLink(pipeObjId);
        link.DetachAll(tr);

        Pipe refPipe = new Pipe();
        // An empty section set makes DrawChannelExtents attach an empty extents link.
        if (m_db.ReadPipe(pipeId, out refPipe))
        {
          m_db.ReadCrossSections(pipeId, out Dictionary<int, CrossSection> crossSections);
          DrawChannelExtents(tr, refPipe, pipeObjId, crossSections);
        }

        tr.Commit();
      }

      m_db.DisconnectFromDb();
    }

    /// <summary>
    /// Ask for a confirmation from user. 
    /// </summary>
    /// <param name="msgNum">First string of questionText in csv must be the required
    /// answer.</param>
    /// <returns></returns>
    internal bool AskForConfirmation(int msgNum)
    {
      string questionText = "\n" + m_cfg.GetMsg(msgNum);
      Document doc = Caup.DocumentManager.MdiActiveDocument;
      if (doc == null) return false;
      Editor ed = doc.Editor;
      PromptStringOptions opts = new PromptStringOptions(questionText);
      // Disallowing spaces means the space key ends input, as with a one-word answer.
      opts.AllowSpaces = false; // Yes or no question
      PromptResult res = ed.GetString(opts);

      if (res.Status != PromptStatus.OK)
        return false; // User break

      // The answer is upper-cased and must start with message 677; e.g. if that message were "Y",
      // both "y" and "yes" would confirm.
      if (res.StringResult.ToUpper().StartsWith(m_cfg.GetMsg(677)))
        return true; // Yes

      return false; // No as an answer
    }

    /// <summary>
    /// Creates or replaces one cross-section of a canal from the user's picks: the canal, a
    /// placement point, then a selection with one outline polyline and circles for the section's
    /// pipes. Which half of the canal is picked chooses the start section "0" or the end section
    /// "1000". The section is saved first, and only on success are the picked entities erased and
    /// the extents and section redrawn.
    /// </summary>
    internal void AttachCrossSection()
    {
      Document doc = Caup.DocumentManager.MdiActiveDocument;
      if (doc == null)
        return;
      Database db = doc.Database;

      string network;
      double pickParamAtPipe;
      ObjectId refPipeObjId = PickNetworkEntity(647, out network, out pickParamAtPipe);
      if (refPipeObjId.IsNull)
      {
        WriteLine(644); // No valid object selected.
        return;
      }

      string refPipeId = LinkData.GetDbId(refPipeObjId);
      if (refPipeId == null)
      {
        WriteLine(" Failed reading canal pipe id.");
        return;
      }

      string nr = "0";
      // Picks past the middle of the parameter range choose the end section; e.g. 0.6 gives
      // "1000", and exactly 0.5 gives "0".
      if (pickParamAtPipe > 0.5)
        nr = "1000";

      Point2d refOffset;
      if (!PickPoint(648, out refOffset))
      {
        WriteLine(649);
        return;
      }

      SelectionSet ss = SelectEntities(642, true);
      if (ss == null)
        return;

      if (!m_db.ConnectToDb())
        return;

      Pipe refPipe = new Pipe();
      // Only pipes of type "K" accept cross-sections.
      if (!m_db.ReadPipe(refPipeId, out refPipe) || refPipe.Type != "K")
      {
        WriteLine(676); // 'Cross-section can be attached only to canal.'
        m_db.DisconnectFromDb();
        return;
      }

      bool isCsDrawn = false;
      Point2d refPt = new Point2d();
      bool outLineFound = false;
      List<Point2d> outLine = new List<Point2d>();
      Dictionary<string, Point2d> pipePositions = new Dictionary<string, Point2d>();
      List<Pipe> pipes = new List<Pipe>();

      using (Transaction tr = db.TransactionManager.StartTransaction())
      {
        Curve refCurve = GetDBObject(tr, refPipeObjId, OpenMode.ForRead) as Curve;
        if (refCurve == null)
        {
          WriteLine(645);
          m_db.DisconnectFromDb();
          return;
        }

        // The section's reference point is the canal end that matches the section number.
        Point3d refPt3D = refCurve.StartPoint;
        if (nr != "0")
          refPt3D = refCurve.EndPoint;
        refPt = new Point2d(refPt3D.X, refPt3D.Y);

        List<Entity> idEntsToDelete = new List<Entity>();
        List<string> newDbIds = new List<string>();

        foreach (ObjectId id in ss.GetObjectIds())
        {
          Entity ent = GetDBObject(tr, id, OpenMode.ForRead) as Entity;
          if (ent == null)
            continue;

          if (ent is Polyline)
          {
            // Only the first polyline with at least two vertices becomes the outline.
            if (outLineFound)
            {
              WriteLine(646); // 'Two or more outlined entities selected, only one used.'
              continue;
            }

            Polyline polyline = ent as Polyline;
            if (polyline.NumberOfVertices < 2)
              continue;

            for (int i = 0; i < polyline.NumberOfVertices; i++)
              outLine.Add(polyline.GetPoint2dAt(i));

            outLineFound = true;
            idEntsToDelete.Add(ent);
          }
          else if (ent is Circle)
          {
            // A circle already drawn for a section pipe reuses its database id. A new circle gets
            // an id from sequence 2, which is recorded so the update can insert it.
            string dbId = CrossSectionLink.GetPipeDbId(tr, ent);
            if (dbId == null)
            {
              dbId = m_db.GetNewSequenceId(2);
              newDbIds.Add(dbId);
            }

            if (dbId == null)
              continue;

            Circle circle = ent as Circle;
            List<string> circleIds = new List<string>();
            // A circle on a layer ending in "_KR" takes the first character of its layer name as
            // network. Otherwise it gets the canal's network, or the network set by an earlier
            // such circle.
            if (ent.Layer.ToUpper().EndsWith("_KR"))
              network = ent.Layer.Substring(0, 1);

            pipePositions[dbId] = new Point2d(circle.Center.X, circle.Center.Y);
            // Each circle becomes a type "I" pipe with the circle's radius.
            pipes.Add(new Pipe(dbId, network, "I", circle.Radius));
            idEntsToDelete.Add(ent); // Erase only if data update is succcessful
          }
        }

        CrossSection cs = new CrossSection(
          refPipeId, nr, refPt, refOffset, outLine, pipePositions, pipes);

        // A failed update keeps the picked entities and skips the redraw.
        isCsDrawn = m_db.UpdateCrossSection(cs, newDbIds);
        if (isCsDrawn)
        {
          foreach (Entity ent in idEntsToDelete)
          { // Upgrade open to allow erase
            ent.UpgradeOpen();
            ent.Erase();
          }
        }
        else
          WriteLine(104);

        // Sections are read again after the update, so the extents use both ends as now stored.
        m_db.ReadCrossSections(refPipeId, out Dictionary<int, CrossSection> crossSections);
        List<string> pipesHavingCables = m_db.GetPipesHavingCables();
        m_db.DisconnectFromDb();

        if (isCsDrawn)
        {
          DrawChannelExtents(tr, refPipe, refPipeObjId, crossSections);
          DrawCrossSection(tr, cs, refPipe, refPipeObjId, null, pipesHavingCables);
        }

        tr.Commit();
      }
    }

    /// <summary>
    /// Redraws a structure from the database for an equipment symbol. Returns true when there is no
    /// document or the stored structure is empty, and false on a failed connect or id read.
    /// </summary>
    internal bool UpdateStructure(ObjectId eqObjId)
    {
      Document doc = Caup.DocumentManager.MdiActiveDocument;
      if (doc == null)
        return true;

      if (!m_db.ConnectToDb())
        return false;

      string eqDbId = LinkData.GetDbId(eqObjId);
      if (eqDbId == null)
      {
        WriteLine(" Failed reading structure equipment id.");
        return false;
      }

      Equipment eq = m_db.ReadEquipment(eqDbId);
      List<StructurePart> structure = m_db.ReadStructure(eqDbId);

      m_db.DisconnectFromDb();

      // An empty structure is a normal state and needs no drawing.
      if (structure.Count == 0)
        return true; // Old structure already erased and the new one is empty, that's ok

      using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
      {
        DrawStructure(tr, eq, structure, eqObjId);
        tr.Commit();
      }

      return true;
    }

    /// <summary>
    /// Redraws a canal's extents and all its cross-sections from the database. Returns false on a
    /// failed connect, id read or pipe read, and true otherwise.
    /// </summary>
    internal bool UpdateCrossSections(ObjectId refPipeObjId)
    {
      Document doc = Caup.DocumentManager.MdiActiveDocument;
      if (doc == null)
        return true;

      if (!m_db.ConnectToDb())
        return false;

      string pipeId = LinkData.GetDbId(refPipeObjId);
      if (pipeId == null)
      {
        WriteLine(" Failed reading reference pipe id.");
        return false;
      }

      Dictionary<int, CrossSection> crossSections;
      m_db.ReadCrossSections(pipeId, out crossSections);
      Pipe refPipe;
      bool isReadOk = m_db.ReadPipe(pipeId, out refPipe);
      List<string> pipesHavingCables = m_db.GetPipesHavingCables();
      m_db.DisconnectFromDb();

      if (!isReadOk)
        return false;

      // No stored sections means nothing to draw, which counts as success.
      if (crossSections == null || crossSections.Count == 0)
        return true; // Extents already erased if user deleted trough context menu

      using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
      {
        DrawChannelExtents(tr, refPipe, refPipeObjId, crossSections);
        foreach (CrossSection cs in crossSections.Values)
          DrawCrossSection(tr, cs, refPipe, refPipeObjId, null, pipesHavingCables);

        tr.Commit();
      }

      return true;
    }

    /// <summary>
    /// Appends two SQL inserts to sqls for a new point equipment of type "XY". The first, into
    /// table 3, holds id, network, optional cover level, drawing name and pipe id. The second, into
    /// table 5, holds its VP position with zero rotation. Returns the new id from sequence 3;
    /// nothing is executed here.
    /// </summary>
    private string AddPtEquipment(List<string> sqls, Point2d pt, string network,
      bool hasZ, double z, string pipeId, string dwgName)
    {
      string id = m_db.GetNewSequenceId(3);
      Dictionary<int, DbValue> cols = new Dictionary<int, DbValue>();
      cols[1] = new DbValue(id); // eq id
      cols[2] = new DbValue(network); // network
      cols[3] = new DbValue("XY"); // eq_type
      if (hasZ)
        cols[15] = new DbValue(z); // cover_z
      cols[32] = new DbValue(dwgName); // dwg_name
      cols[34] = new DbValue(pipeId); // pipe_id
      // Column numbers are positions in the table layout used by CreateSqlInsert, as labelled
      // beside each value.
      string sql = m_db.CreateSqlInsert(3, cols);
      sqls.Add(sql);

      cols.Clear();
      cols[1] = new DbValue("VP"); // property_set
      cols[2] = new DbValue(id); // id
      // Y goes into column 3 and X into column 4 of the position row.
      cols[3] = new DbValue(pt.Y); // pos_y
      cols[4] = new DbValue(pt.X); // pos_x
      cols[5] = new DbValue(0.0, 0); // pos_rot
      sql = m_db.CreateSqlInsert(5, cols);
      sqls.Add(sql);

      return id;
    }

    /// <summary>
    /// Adds an entity to model space and layer.
    /// </summary>
    /// <param name="tr"></param>
    /// <param name="layerId">Id of the layer to add the entity to. If this is empty, 
    /// the default layer will be used.</param>
    /// <param name="ent">Entity to add.</param>
    /// <returns>Id of the added entity.</returns>
    private ObjectId AddToModelSpace(Transaction tr, ObjectId layerId, Entity ent)
    { // AutoCAD prints an error message while debug command 'MEMORYLEAK' is active
      // Appends to the active document's model space, opened for write in the caller's
      // transaction. The entity is kept only if that transaction commits.
      ObjectId modelSpaceId = SymbolUtilityServices.GetBlockModelSpaceId(
        Caup.DocumentManager.MdiActiveDocument.Database);
      BlockTableRecord model = tr.GetObject(
        modelSpaceId,
        OpenMode.ForWrite) as BlockTableRecord;

      // A Null or invalid layer id leaves the entity on the layer set by defaults, usually the
      // current one.
      if (!layerId.IsNull && layerId.IsValid)
        ent.SetLayerId(layerId, true);

      ObjectId id = model.AppendEntity(ent);
      tr.AddNewlyCreatedDBObject(ent, true);

      return id;
    }

    
    /// <summary>
    /// Network symbols default to ByLayer colour.
    /// </summary>
    private ObjectId InsertSymbol(Transaction tr, string blkName, Point3d insPt,
      string network, string layerType, double rotation)
    {
      return InsertSymbol(tr, blkName, insPt, network, layerType, rotation, 256);
    }

    /// <summary>
    /// Inserts with an explicit scale into the "Model" layout, in ByLayer colour.
    /// </summary>
    private ObjectId InsertSymbol(Transaction tr, string blkName, Point3d insPt,
      ObjectId layerId, double scale, double rotation)
    {
      return InsertBlock(tr, "Model", blkName, insPt, layerId, scale, rotation, 256);
    }

    /// <summary>
    /// Scale is Symscale × Scale × m_drawScale; e.g. 1.5 × 1 × 2 gives 3.
    /// </summary>
    private ObjectId InsertSymbol(Transaction tr, string blkName, Point3d insPt,
      string network, string layerType, double rotation, int colorIndex)
    {
      ObjectId layerId = CreateLayer(tr, network, layerType, null);
      // The same product is used by the 2D overload that takes no scale.
      double scale = m_cfg.Symscale * m_cfg.Scale * m_drawScale;
      return InsertBlock(tr, "Model", blkName, insPt, layerId, scale, rotation, colorIndex);
    }

    /// <summary>
    /// 2D point at Z 0, scaled by Symscale × Scale × m_drawScale.
    /// </summary>
    private ObjectId InsertSymbol(Transaction tr, string blkName, Point2d insPt,
      ObjectId layerId, double rotation)
    {
      return InsertBlock(tr, "Model", blkName, new Point3d(insPt.X, insPt.Y, 0),
        layerId, m_cfg.Symscale * m_cfg.Scale * m_drawScale, rotation, 256);
    }

    /// <summary>
    /// 2D point at Z 0 with the caller's own scale, used for structure symbols.
    /// </summary>
    private ObjectId InsertSymbol(Transaction tr, string blkName, Point2d insPt,
      ObjectId layerId, double scale, double rotation)
    {
      return InsertBlock(tr, "Model", blkName, new Point3d(insPt.X, insPt.Y, 0),
        layerId, scale, rotation, 256);
    }

    /// <summary>
    /// Converts the point to 3D at Z 0 and resolves the layer from network and layer type.
    /// </summary>
    private ObjectId InsertSymbol(Transaction tr, string blkName, Point2d insPt,
      string network, string layerType, double rotation, int colorIndex)
    {
      return InsertSymbol(tr, blkName, new Point3d(insPt.X, insPt.Y, 0),
        network, layerType, rotation, colorIndex);
    }

    /// <summary>
    /// Inserts the block named by blkPath into the named layout, copying the definition from a
    /// drawing file when the current drawing lacks it. A path without a directory is resolved by
    /// name through FindBlock. The new reference gets an attribute reference for every attribute
    /// definition. Returns Null when the name is empty, the file is not found, loading fails or no
    /// layout matches.
    /// </summary>
    private ObjectId InsertBlock(Transaction tr, string layoutName, string blkPath,
      Point3d insPt, ObjectId layerId, double scale, double rotation, int colorIndex)
    {
      // blkPath is pooled block dwg and
      // blkName is the block name within the pooled dwg.

      if (string.IsNullOrEmpty(blkPath))
        return ObjectId.Null;

      Database destdb = Caup.DocumentManager.MdiActiveDocument.Database;
      if (destdb == null)
        return ObjectId.Null;

      // Example: "dir/abc.dwg" gives directory "dir" and block name "abc", while "abc" gives an
      // empty directory.
      string blkDir  = Path.GetDirectoryName(blkPath); // Returns empty string if dir name not found
      string blkName = Path.GetFileNameWithoutExtension(blkPath);
      if (blkName.Length == 0)
        return ObjectId.Null;

      ObjectId id = ObjectId.Null;
      ObjectId btrId = ObjectId.Null;
      DBDictionary layoutDict = tr.GetObject(destdb.LayoutDictionaryId, OpenMode.ForRead)
        as DBDictionary;
      foreach (DBDictionaryEntry dictEntry in layoutDict)
      {
        // Found the correct layout
        if (string.Compare(dictEntry.Key, layoutName, true).Equals(0))
        {
          Layout lo = tr.GetObject(dictEntry.Value, OpenMode.ForWrite) as Layout;
          BlockTable bTable = (BlockTable)tr.GetObject(destdb.BlockTableId, OpenMode.ForRead);
          BlockTableRecord bTableRec = tr.GetObject(lo.BlockTableRecordId, OpenMode.ForRead)
            as BlockTableRecord;

          // An erased definition with the same name does not count, so the block is copied in
          // again.
          btrId = GetNonErasedTableRecordId(tr, bTable.Id, blkName);
          if (btrId.IsNull || btrId.IsErased)
          { // The block is not in the current dwg, so copy it from the block dwg.
            string path = blkPath;
            // With a bare name, the block file must be found through the configuration.
            if (string.IsNullOrEmpty(blkDir))
            { // Activate when block references correspond only to the block name,
              path = m_cfg.FindBlock(blkName);
            }

            if (string.IsNullOrEmpty(path))
            {
              WriteLine("Block file '" + blkPath + "' not found.");
              return ObjectId.Null;
            }

            // Open the database of source drawing containing the block definition
            bTable.UpgradeOpen();
            // The side database is opened read-only for sharing and disposed after use. Insert
            // with a block name copies the whole source drawing in as a block definition of that
            // name.
            using (Database srcdb = new Database(false, true))
            {
              try
              {
                // Load the source DWG file
                srcdb.ReadDwgFile(path,
                                  System.IO.FileShare.Read,
                                  true,
                                  null);

                // Using the Insert method to copy the block from the block dwg file to the destination dwg file
                destdb.Insert(blkName,            //block name
                              srcdb,        // source db
                              false);           // do not preserve source db
              }
              catch (System.Exception ex)
              {
                WriteLine("Failed inserting block '" + path + "' to dwg : " + ex.Message);
                return ObjectId.Null;
              }
            }

            // Redo the search for block existence
            btrId = GetNonErasedTableRecordId(tr, bTable.Id, blkName);
          }

          bTableRec.UpgradeOpen();
          BlockReference br = new BlockReference(insPt, btrId);
          if (!layerId.IsNull && layerId.IsValid)
            br.SetLayerId(layerId, true);
          // Uniform scale on all three axes.
          br.ScaleFactors = new Scale3d(scale);
          br.Rotation = rotation;
          br.ColorIndex = colorIndex;

          // Add block to the drawing view
          id = bTableRec.AppendEntity(br);
          tr.AddNewlyCreatedDBObject(br, true);

          // Add attribute references for the attribute definitions of the block
          BlockTableRecord btrTemp = tr.GetObject(btrId, OpenMode.ForRead) as BlockTableRecord;
          // Only blocks with attribute definitions need attribute references for their values to
          // show.
          if (btrTemp.HasAttributeDefinitions)
          {
            foreach (ObjectId attDefId in btrTemp)
            {
              AttributeDefinition attDef = tr.GetObject(attDefId, OpenMode.ForRead)
                as AttributeDefinition;

              if (attDef != null)
              {
                // Create new attribute and adjust its properties to appear like 
                // those in the definition.
                AttributeReference attRef = new AttributeReference();
                // Passing the block transform places each attribute relative to the reference's
                // position, scale and rotation.
                attRef.SetAttributeFromBlock(attDef, br.BlockTransform);

                // Add new reference to attribute collection.
                br.AttributeCollection.AppendAttribute(attRef);

                // Tell transaction about added AttributeRef object.
                tr.AddNewlyCreatedDBObject(attRef, true);
              }
            }
          }
        }
      }

      return id;
    }

    /// <summary>
    /// Resolves a layer from network, layer type and specification, and creates it if needed.
    /// </summary>
    private ObjectId CreateLayer(Transaction tr, string network, string layerType, string specification)
    { // Creates one layer if it does not exist in the database.
      // Layer name is first read from cfg-file settings by layerType and network.
      string baseLayerName = m_cfg.GetLayerNameBase(network, layerType, specification);
      // A null base name means no layer; AddToModelSpace then skips SetLayerId for the Null id.
      if (baseLayerName == null)
        return ObjectId.Null; // Not create layer for null network

      m_cfg.GetLayerDefaults(network, baseLayerName, layerType, out int colorIndex,
        out string linetypeName, out double plineWidth);

      // The final name is the base name plus "_KR"; e.g. base "SV_PIPE" gives "SV_PIPE_KR".
      return CreateLayer(tr, baseLayerName + "_KR", colorIndex, linetypeName, specification);
    }

    /// <summary>
    /// Finds a linetype by name, case-insensitively, loading it from acadiso.lin when missing; with
    /// language "est" it also tries mkm.lin on every call. Load errors are swallowed, and Null is
    /// returned when the linetype is still absent. A null or empty name means Continuous.
    /// </summary>
    private ObjectId LoadLinetype(Transaction tr, string linetypeName)
    {
      Database dwgDb  = Caup.DocumentManager.MdiActiveDocument.Database;
      ObjectId resId = ObjectId.Null;

      if (linetypeName == null || linetypeName == "")
        linetypeName = "Continuous";

      LinetypeTable lineTTbl = (LinetypeTable)tr.GetObject(dwgDb.LinetypeTableId, OpenMode.ForRead);
      // acadiso.lin is tried only when the table lacks the name.
      if (!lineTTbl.Has(linetypeName))
      {
        try
        {
          dwgDb.LoadLineTypeFile(linetypeName, "acadiso.lin");
        }
        catch
        {
        }
      }

      // Load errors from mkm.lin are ignored, including the one raised when the linetype is
      // already loaded.
      if ("est" == m_cfg.Language)
      {
        try
        {
          dwgDb.LoadLineTypeFile(linetypeName, "mkm.lin");
        }
        catch
        {
        }
      }

      // The table is scanned instead of indexed, so the name matches regardless of case.
      if (lineTTbl.Has(linetypeName))
      {
        foreach (ObjectId id in lineTTbl)
        {
          LinetypeTableRecord ltt = tr.GetObject(id, OpenMode.ForRead) as LinetypeTableRecord;
          if (ltt.Name.ToUpper() == linetypeName.ToUpper())
          {
            resId = ltt.ObjectId;
            break;
          }
        }
      }

      return resId;
    }

    /// <summary>
    /// Looks up a symbol table record by name. When the indexed record is erased, scans for a live
    /// record of the same name, case-insensitively. Returns Null when the name is absent, and the
    /// erased id when no live one exists.
    /// </summary>
    private static ObjectId GetNonErasedTableRecordId(Transaction tr, ObjectId TableId, string Name)
    {
      ObjectId resId = ObjectId.Null;
      SymbolTable table = (SymbolTable)tr.GetObject(TableId, OpenMode.ForRead);

      if (table.Has(Name))
      {
        resId = table[Name];

        // Erased records can still be found by name, so a live record is searched for separately.
        if (resId.IsErased)  //find the non-erased block in the symbol table
        {
          foreach (ObjectId id in table)
          {
            if (!id.IsErased && string.Compare(((SymbolTableRecord)tr.GetObject(id,
              OpenMode.ForRead)).Name, Name, true) == 0)
            {
              return id;
            }
          }
        }
      }

      return resId;
    }
    /// <summary>
    /// Rotates pt around (distance, angle) and returm the 
    /// new (absolute) point.
    /// </summary>
    private Point2d PolarPt(Point2d pt, double angle, double distance)
    {
      // Example: angle π/2 and distance 3 from (1,1) give (1,4).
      Vector2d v = new Vector2d(1.0, 0.0);
      v = v.RotateBy(angle);
      v = v * distance;

      return pt + v;
    }

    /// <summary>
    /// Parses with invariant culture and any number style, so "1.5" reads as 1.5, while "1,5" reads
    /// as 15 because thousands separators are allowed. Null or unreadable input gives defValue.
    /// </summary>
    private double ReadDbl(string ds, double defValue)
    {
      double dbl;

      if (double.TryParse(ds, System.Globalization.NumberStyles.Any, 
        System.Globalization.CultureInfo.InvariantCulture, out dbl))
        return dbl;
      
      return defValue;
    }

    /// <summary>
    /// Same parsing rules; on failure val is set to 0 and false is returned.
    /// </summary>
    private bool ReadDbl(string ds, ref double val)
    {
      return double.TryParse(ds, System.Globalization.NumberStyles.Any,
        System.Globalization.CultureInfo.InvariantCulture, out val);
    } 

    /// <summary>
    /// The stored position is an offset added to basePt; e.g. basePt (10,20) with stored (1,-2)
    /// gives (11,18). False when the dictionary, the entry or its coordinates are missing.
    /// </summary>
    private bool ReadPt(Point2d basePt, int id, Dictionary<int, Position> positions, out Point2d pt)
    {
      pt = new Point2d();

      if (positions == null)
        return false;

      Position pos;
      if (!positions.TryGetValue(id, out pos))
        return false;

      Point2d basePt2 = new Point2d();
      if (!ReadPt(pos.X, pos.Y, ref basePt2))
        return false;

      pt = basePt + basePt2.GetAsVector();

      return true;
    }

    /// <summary>
    /// False for a null dictionary or a missing id; the stored coordinates are absolute.
    /// </summary>
    private bool ReadPt(string id, Dictionary<string, Position> positions, ref Point2d pt)
    {
      if (positions == null)
        return false;

      Position pos;
      if (!positions.TryGetValue(id, out pos))
        return false;

      return ReadPt(pos.X, pos.Y, ref pt);
    }

    /// <summary>
    /// Reads the position's coordinates only; pt is unchanged on false.
    /// </summary>
    private bool ReadPt(Position pos, ref Point2d pt)
    {
      if (!ReadPt(pos.X, pos.Y, ref pt))
        return false;
      
      return true;
    }

    /// <summary>
    /// The angle defaults to 0 when unreadable, but a missing coordinate fails the whole read.
    /// </summary>
    private bool ReadPt(Position pos, ref Point2d pt, ref double angle)
    {
      if (!ReadPt(pos.X, pos.Y, ref pt))
        return false;

      angle = ReadDbl(pos.Angle, 0.0);
      return true;
    }

    /// <summary>
    /// Null or empty strings give false and leave pt unchanged. Any other text is parsed with
    /// invariant culture and throws if it is not a number.
    /// </summary>
    private bool ReadPt(string xs, string ys, ref Point2d pt)
    {
      if (xs == null || xs == "")
        return false;
      if (ys == null || ys == "")
        return false;

      double x = double.Parse(xs, System.Globalization.CultureInfo.InvariantCulture);
      double y = double.Parse(ys, System.Globalization.CultureInfo.InvariantCulture);
      pt = new Point2d(x, y);

      return true;
    }
  }
}
