/*
 * Selects entities of an area plan drawing through the AutoCAD editor and sorts them into public
 * ObjectId collections by entity type, by layer name and by where they lie relative to a plan-area
 * boundary. It also reads and writes key/value XData on entities. A typical run selects through
 * one of the Select overloads, then breaks symbols, hatches and multiline texts into simple
 * model-space entities with the Explode methods. Their pieces land in further collections and in
 * temporaryObjects, and DeleteTemporaryObjects erases them again. The legend path first sets
 * legendBounds from its selection so the Explode methods can widen it with each new piece. The
 * flags isVidPlan and isBaseMap must be set before the boundary Select because they change which
 * layers are skipped and where polylines are filed; most methods open their own transaction on the
 * active document's database, while SplitLine, ExplodeMText and SetXData work inside the caller's.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using System;
using System.Collections.Generic;
using System.Linq;
using MPOLYGON = Autodesk.AutoCAD.DatabaseServices.MPolygon;

namespace AreaPlanningDatabase
{
    /// <summary>
    /// Holds selection state between calls: the collections keep their contents until a later
    /// selection clears them, so the explode and highlight methods work on whatever the last
    /// selection left behind.
    /// </summary>
    public class DwgSelection
    {
        /// <summary>
        /// Registered application name under which SetXData writes and GetXData reads key/value
        /// pairs; SelectAttachedPlanObjects filters on the same name, written there as a literal.
        /// </summary>
        private static readonly string XDataAppNameLinks = "VNNPAPREGAC";

        /// <summary>
        /// Filled by the boundary Select with split polylines on info-block layers (plan and
        /// base-map modes) or with "BL" at layer positions 9-10 (other mode), and with lines and
        /// arcs on info-block layers, which are only detected when isVidPlan is set.
        /// </summary>
        public ObjectIdCollection SelectedBorders { get; } = new ObjectIdCollection();
        /// <summary>
        /// Receives split polylines that match no more specific layer rule, arcs not on info-block
        /// layers and 3D faces; in the plan and base-map modes polylines on layers starting
        /// "K00267" are left out.
        /// </summary>
        public ObjectIdCollection SelectedLines { get; } = new ObjectIdCollection();
        /// <summary>
        /// Receives single-line texts outside "K00214" layers, DBText pieces of exploded MTexts
        /// (non-legend) and the attribute references of exploded symbols.
        /// </summary>
        public ObjectIdCollection SelectedTexts { get; } = new ObjectIdCollection();
        /// <summary>
        /// Single-line texts whose upper-cased layer name starts with "K00214".
        /// </summary>
        public ObjectIdCollection SelectedUsageTexts { get; } = new ObjectIdCollection();
        /// <summary>
        /// Block references whose insertion point is inside the area; ExplodeSymbols removes every
        /// symbol that gave at least one accepted piece, so afterwards only symbols it could not
        /// break up remain.
        /// </summary>
        public ObjectIdCollection SelectedSymbols { get; } = new ObjectIdCollection();
        /// <summary>
        /// Exploded symbol pieces that are not filed as polygons: lines, lightweight polylines,
        /// circles, arcs and 2D polylines without vertex widths.
        /// </summary>
        public ObjectIdCollection SelectedSymbolLines { get; } = new ObjectIdCollection();
        /// <summary>
        /// Exploded symbol pieces treated as filled areas: 2D polylines with vertex widths, solids
        /// and hatches.
        /// </summary>
        public ObjectIdCollection SelectedSymbolPolygons { get; } = new ObjectIdCollection();

        /// <summary>
        /// Hatches inside the area; ExplodeHatches removes those it turned into lines, leaving
        /// solid hatches and hatches it could not explode.
        /// </summary>
        public ObjectIdCollection SelectedHatches { get; } = new ObjectIdCollection();
        /// <summary>
        /// New Line entities that ExplodeHatches rebuilt from the pattern lines of exploded
        /// hatches.
        /// </summary>
        public ObjectIdCollection SelectedHatchLines { get; } = new ObjectIdCollection();
        /// <summary>
        /// Split polylines with "BPR" at layer positions 9-11 or "BD" at positions 9-10, plus
        /// circles whose centre is inside the area.
        /// </summary>
        public ObjectIdCollection SelectedDecoLines { get; } = new ObjectIdCollection();
        /// <summary>
        /// Solid (2D filled) entities whose second corner point is inside the area.
        /// </summary>
        public ObjectIdCollection SelectedDecoPolygons { get; } = new ObjectIdCollection();
        /// <summary>
        /// Lines whose midpoint is inside the area and that are not on an info-block layer.
        /// </summary>
        public ObjectIdCollection SelectedCrossLines { get; } = new ObjectIdCollection();
        /// <summary>
        /// Filled by SelectLegend; the boundary Select neither clears nor fills it, and MText
        /// entities match none of its type branches.
        /// </summary>
        public ObjectIdCollection SelectedMTexts { get; } = new ObjectIdCollection();

        /// <summary>
        /// Split polylines with "GL" at layer positions 7-8, reached only when the earlier "BPR",
        /// "BP" and "BL" checks fail.
        /// </summary>
        public ObjectIdCollection SelectedGuideLines { get; } = new ObjectIdCollection();

        /// <summary>
        /// Split polylines with "BP" at positions 9-10 (other mode) or "TPL_" at positions 6-9 on
        /// info-block layers, plus MPolygons whose exterior loops are inside the area.
        /// </summary>
        public ObjectIdCollection SelectedBoundaries { get; } = new ObjectIdCollection();

        /// <summary>
        /// 3D solids whose centre of the XY extents lies inside the area.
        /// </summary>
        public ObjectIdCollection Selected3DBoundaries { get; } = new ObjectIdCollection();

        /// <summary>
        /// Legend entities that are not symbols, hatches or MTexts, plus every piece the Explode
        /// methods produce when called with isLegend true.
        /// </summary>
        public ObjectIdCollection SelectedLegendObjects { get; } = new ObjectIdCollection();

        /// <summary>
        /// Ids of every entity this class appended to model space (split polyline parts, exploded
        /// pieces, lines rebuilt from hatches). DeleteTemporaryObjects erases them; the boundary
        /// Select clears the list without erasing anything, so erase first if earlier pieces must
        /// not stay in the drawing.
        /// </summary>
        ObjectIdCollection temporaryObjects = new ObjectIdCollection();

        /// <summary>
        /// Union of the geometric extents of the legend selection; SelectLegend resets it from the
        /// first selected entity and later calls only widen it with AddExtents.
        /// </summary>
        public Extents3d legendBounds = new Extents3d();
        /// <summary>
        /// When set, the boundary Select marks entities on a fixed set of layer prefixes as
        /// info-block layers and files their polylines as borders or boundaries.
        /// </summary>
        public bool isVidPlan;
        /// <summary>
        /// When set (and isVidPlan is not), the boundary Select skips only layers shorter than six
        /// characters instead of ten, and files polylines as in the isVidPlan mode.
        /// </summary>
        public bool isBaseMap;

        /// <summary>
        /// Splits a closed polyline to smaller polylines to ease processing.
        /// </summary>
        /// <param name="lineId">Object id of the polyline to be splitted</param>
        /// <param name="tr">Current transaction</param>
        /// <returns>Collection of object ids of the new polylines</returns>
        private ObjectIdCollection SplitLine(ObjectId lineId, Transaction tr)
        {
            //the maximum number of vertices in a polyline
            var maxVertexCount = 250;

            // When the polyline is split, the returned collection holds only the new parts; the
            // source polyline stays in the drawing.
            var result = new ObjectIdCollection();

            // Opened with openErased true, so an erased polyline is still read; a non-Polyline id
            // makes pLine null.
            var pLine = tr.GetObject(lineId, OpenMode.ForRead, false, true) as Polyline;
            // Up to 249 vertices the polyline's own id is returned unchanged and nothing is
            // created.
            if (pLine.NumberOfVertices < maxVertexCount)
            {
                result.Add(lineId);
                return result;
            }

            var ed = Application.DocumentManager.MdiActiveDocument.Editor;
            var db = Application.DocumentManager.MdiActiveDocument.Database;

            var bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
            var btr = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

            // Each part takes over the layer and XData of the source so later layer-based filing
            // and XData reads treat parts like the original.
            var layer = pLine.Layer;
            var xData = pLine.XData;

            var polys = new ObjectIdCollection();
            var numOfVertices = pLine.NumberOfVertices;

            // j is the index of the next vertex in the part being built; it restarts at 0 for
            // every new part.
            var j = 0;
            var newLine = new Polyline(maxVertexCount);
            // Worked example for 600 vertices: part one gets vertices 0-249, part two 249-498, and
            // part three 498-599 (102 vertices, limit shrunk at i = 498), plus a closing vertex
            // back to vertex 0 when the source is closed.
            for (var i = 0; i < numOfVertices; i++)
            {
                // The part is full when it already holds maxVertexCount - 1 vertices; vertex i is
                // then added as its end point.
                if (j >= maxVertexCount - 1)
                {
                    // The end vertex gets bulge 0 because the segment leaving vertex i belongs to
                    // the next part, which starts with the same vertex and its bulge.
                    newLine.AddVertexAt(j, pLine.GetPoint2dAt(i), 0, 0, 0);
                    // For a closed polyline the last part also carries the closing segment back to
                    // the first vertex.
                    if (i == numOfVertices - 1 && pLine.Closed)
                    {
                        // The bulge of the last source vertex describes the closing segment, so it
                        // is copied to the part before the closing vertex is appended.
                        newLine.SetBulgeAt(j, pLine.GetBulgeAt(i));
                        newLine.AddVertexAt(j + 1, pLine.GetPoint2dAt(0), 0, 0, 0);
                    }

                    newLine.SetDatabaseDefaults();
                    newLine.Layer = layer;
                    // A failing XData assignment is only reported; the part is still added without
                    // XData.
                    try
                    {
                        newLine.XData = xData;
                    }
                    catch
                    {
                        ed.WriteMessage("\nSplitLine: XData creation failed.");
                    }
                    // Parts are appended to model space regardless of which block held the source
                    // polyline.
                    btr.AppendEntity(newLine);
                    tr.AddNewlyCreatedDBObject(newLine, true);
                    result.Add(newLine.Id);
                    // Recorded so DeleteTemporaryObjects can erase the part later.
                    temporaryObjects.Add(newLine.Id);

                    //special case, stop before moving beyond the closing point
                    if (i == numOfVertices - 1)
                    {
                        break;
                    }

                    // Vertex i is added again after this block as the first vertex of the next
                    // part, so consecutive parts share one point and leave no gap.
                    j = 0;

                    //last part may contain fewer vertices
                    if (i > numOfVertices - maxVertexCount)
                    {
                        maxVertexCount = numOfVertices - i;
                    }
                    newLine = new Polyline(maxVertexCount);
                }
                // Normal case: copies vertex i with its own bulge; widths are set to 0.
                newLine.AddVertexAt(j, pLine.GetPoint2dAt(i), pLine.GetBulgeAt(i), 0, 0);
                j++;
            }

            return result;
        }

        /// <summary>
        /// Explodes a text (MText) entity and returns references to the resulting text entities.
        /// </summary>
        /// <param name="MTextId">text entity id</param>
        /// <param name="tr">current transaction</param>
        /// <returns>Collection of object ids of the exploded MText</returns>
        private ObjectIdCollection ExplodeMText(ObjectId mTextId, Transaction tr)
        {
            // Works inside the caller's transaction; pieces are appended to model space and listed
            // in temporaryObjects but not added to any selection collection.
            var result = new ObjectIdCollection();
            var db = Application.DocumentManager.MdiActiveDocument.Database;
            var bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
            var btr = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

            var mText = tr.GetObject(mTextId, OpenMode.ForRead, false, true) as MText;
            var layer = mText.Layer;

            var explodedEntities = new DBObjectCollection();

            try
            {
                // A failing explode is treated as producing no pieces, so the result is then
                // empty.
                mText.Explode(explodedEntities);
            }
            catch
            {
                explodedEntities.Clear();
            }

            // Only DBText pieces are kept; other pieces were never added to the database and are
            // disposed.
            foreach (DBObject explodedObj in explodedEntities)
            {
                var entity = explodedObj as Entity;
                if (entity != null && entity is DBText)
                {
                    entity.SetDatabaseDefaults();
                    // Pieces take the layer of the source MText so layer-based filing still
                    // applies to them.
                    entity.Layer = layer;
                    btr.AppendEntity(entity);
                    tr.AddNewlyCreatedDBObject(entity, true);
                    result.Add(entity.Id);
                    temporaryObjects.Add(entity.Id);
                    continue;
                }
                explodedObj.Dispose();
            }

            return result;
        }

        /// <summary>
        /// Splits a polyline that may contain blanks to smaller polylines.
        /// </summary>
        /// <param name="lineId">Object id of the polyline to be splitted</param>
        /// <param name="tr">Current transaction</param>
        /// <returns>Collection of object ids of the new polylines</returns>
        private ObjectIdCollection ExplodeSymbolLine(ObjectId lineId, Transaction tr)
        {
            var result = new ObjectIdCollection();

            var symbolLine = tr.GetObject(lineId, OpenMode.ForRead, false, true) as Polyline;

            var lineTypeId = symbolLine.LinetypeId;
            var lineType = tr.GetObject(lineTypeId, OpenMode.ForRead) as LinetypeTableRecord;

            //no need to split the line if linetype has no blanks
            if (lineType.NumDashes < 1 || lineType.ShapeNumberAt(0) == 0)
            {
                result.Add(lineId);
                return result;
            }

            var db = Application.DocumentManager.MdiActiveDocument.Database;

            var bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
            var btr = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

            var layer = symbolLine.Layer;

            var polys = new ObjectIdCollection();
            int totalVertexCount = symbolLine.NumberOfVertices;

            //full stroke & blank
            for (var i = 0; i < totalVertexCount; i++)
            {

            }

            return result;
        }

        /// <summary>
        /// Explodes a symbol (BlockReference) entity and returns references to the resulting sinbol entities.
        /// </summary>
        /// <param name="isLegend">true if exploding symbols of the legend plan</param>
        /// <returns>true, if explode was succesful</returns>
        public bool ExplodeSymbols(bool isLegend)
        {
            // Nothing selected counts as success and no transaction is opened.
            if (SelectedSymbols.Count == 0)
            {
                return true;
            }

            var db = Application.DocumentManager.MdiActiveDocument.Database;
            TransactionManager tm = db.TransactionManager;

            var removeFromSelection = new ObjectIdCollection();
            // All pieces of all symbols are created in one transaction and committed together at
            // the end.
            using (Transaction tr = tm.StartTransaction())
            {
                var bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                var btr = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

                foreach (ObjectId symbolId in SelectedSymbols)
                {
                    // Opened with openErased true; an id that is not a BlockReference makes symbol
                    // null.
                    var symbol = tr.GetObject(symbolId, OpenMode.ForRead, false, true) as BlockReference;
                    var layer = symbol.Layer;

                    var explodedEntities = new DBObjectCollection();

                    try
                    {
                        // A symbol that fails to explode yields no pieces and therefore stays in
                        // SelectedSymbols.
                        symbol.Explode(explodedEntities);
                    }
                    catch
                    {
                        explodedEntities.Clear();
                    }

                    var explodeSucceeded = false;
                    foreach (DBObject explodedObj in explodedEntities)
                    {
                        var entity = explodedObj as Entity;
                        // Only these curve and fill types are kept; text, nested block references
                        // and other piece types are disposed below.
                        if (entity != null &&
                            (entity is Line || entity is Polyline ||
                            entity is Polyline2d || entity is Circle ||
                            entity is Solid || entity is Arc || entity is Hatch))
                        {
                            // Pieces take the layer of the exploded symbol, not the layer stored
                            // in the block definition.
                            entity.SetDatabaseDefaults();
                            entity.Layer = layer;
                            if (isLegend)
                            {
                                // Extents are added before the piece enters the database; this
                                // extends legendBounds, so SelectLegend must have set it first.
                                UpdateLegendBounds(entity);
                            }
                            btr.AppendEntity(entity);
                            tr.AddNewlyCreatedDBObject(entity, true);
                            if (isLegend)
                            {
                                // In legend mode every accepted piece goes to the legend list,
                                // with no line or polygon split.
                                SelectedLegendObjects.Add(entity.Id);
                            }
                            else if (entity is Polyline2d && HasWidths(entity as Polyline2d, tr)
                                || entity is Solid || entity is Hatch)
                            {
                                SelectedSymbolPolygons.Add(entity.Id);
                            }
                            else
                            {
                                SelectedSymbolLines.Add(entity.Id);
                            }
                            temporaryObjects.Add(entity.Id);
                            explodeSucceeded = true;
                            continue;
                        }
                        // Rejected pieces were never added to the database, so they are disposed
                        // here.
                        explodedObj.Dispose();
                    }

                    // Attribute texts are taken over only when the symbol gave at least one
                    // accepted piece; otherwise the symbol stays selected with its attributes
                    // untouched.
                    if (explodeSucceeded)
                    {
                        foreach (ObjectId attrId in symbol.AttributeCollection)
                        {
                            // The attribute references themselves are added, not copies, and they
                            // are not listed in temporaryObjects, so DeleteTemporaryObjects leaves
                            // them alone.
                            SelectedTexts.Add(attrId);
                            // Opened for write to move the attribute to the symbol's layer; that
                            // change is committed with the transaction and stays in the drawing.
                            var attrRef = tr.GetObject(attrId, OpenMode.ForWrite) as AttributeReference;
                            if (attrRef != null)
                            {
                                attrRef.Layer = layer;
                            }
                        }
                        // Removal is deferred because SelectedSymbols is being enumerated by the
                        // enclosing loop.
                        removeFromSelection.Add(symbolId);
                    }
                }

                //remove already processed from selection list
                foreach (ObjectId objId in removeFromSelection)
                {
                    SelectedSymbols.Remove(objId);
                }

                tr.Commit();
            }

            // Always returns true; symbols that could not be exploded remain in SelectedSymbols.
            return true;
        }

        /// <summary>
        /// Explodes a text (MText) entity and returns references to the resulting text entities.
        /// </summary>
        /// <param name="isLegend">true if exploding legend plan text</param>
        /// <returns>true, if explode was succesful</returns>
        public bool ExplodeMTexts(bool isLegend)
        {
            // Nothing selected counts as success and no transaction is opened.
            if (SelectedMTexts.Count == 0)
            {
                return true;
            }

            var db = Application.DocumentManager.MdiActiveDocument.Database;
            TransactionManager tm = db.TransactionManager;

            var removeFromSelection = new ObjectIdCollection();
            using (Transaction tr = tm.StartTransaction())
            {
                var bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                var btr = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

                foreach (ObjectId mTextId in SelectedMTexts)
                {
                    var mText = tr.GetObject(mTextId, OpenMode.ForRead, false, true) as MText;
                    var layer = mText.Layer;

                    var explodedEntities = new DBObjectCollection();

                    try
                    {
                        // A failing explode is treated as producing no pieces, so the MText stays
                        // in SelectedMTexts.
                        mText.Explode(explodedEntities);
                    }
                    catch
                    {
                        explodedEntities.Clear();
                    }

                    var explodeSucceeded = false;
                    foreach (DBObject explodedObj in explodedEntities)
                    {
                        var entity = explodedObj as Entity;
                        // Only single-line text pieces are kept; every other piece is disposed.
                        if (entity != null && entity is DBText)
                        {
                            entity.SetDatabaseDefaults();
                            entity.Layer = layer;
                            if (isLegend)
                            {
                                // Extends legendBounds, which SelectLegend must have initialised.
                                UpdateLegendBounds(entity);
                            }
                            btr.AppendEntity(entity);
                            tr.AddNewlyCreatedDBObject(entity, true);
                            if (isLegend)
                            {
                                SelectedLegendObjects.Add(entity.Id);
                            }
                            else
                            {
                                SelectedTexts.Add(entity.Id);
                            }
                            temporaryObjects.Add(entity.Id);
                            explodeSucceeded = true;
                            continue;
                        }
                        explodedObj.Dispose();
                    }

                    if (explodeSucceeded)
                    {
                        // Removal is deferred because SelectedMTexts is being enumerated by the
                        // enclosing loop.
                        removeFromSelection.Add(mTextId);
                    }
                }

                //remove already processed from selection list
                foreach (ObjectId objId in removeFromSelection)
                {
                    SelectedMTexts.Remove(objId);
                }

                tr.Commit();
            }

            // Always returns true; MTexts that gave no DBText piece remain in SelectedMTexts.
            return true;
        }

        /// <summary>
        /// Checks, if polyline has need for poly solid filling. Widths defined normally makes false solid.
        /// </summary>
        /// <param name="pline">Polyline to check</param>
        /// <param name="tr">Transaction</param>
        /// <returns>true, if polyline has width</returns>
        bool HasWidths(Polyline2d pline, Transaction tr)
        {
            var hasWidth = false;
            // Enumerating a Polyline2d yields the ids of its vertex objects, each opened here
            // through the transaction.
            foreach (ObjectId vId in pline)
            {
                var vertex = (Vertex2d)tr.GetObject(vId, OpenMode.ForRead);
                pline.VertexPosition(vertex);
                // A start or end width above 0.0001 at any single vertex makes the polyline count
                // as filled; the loop stops at the first such vertex.
                if (vertex.StartWidth > 0.0001 || vertex.EndWidth > 0.0001)
                {
                    hasWidth = true;
                    break;
                }
            }
            return hasWidth;
        }

        /// <summary>
        /// Explodes a hatch entity and returns references to the resulting line entities.
        /// </summary>
        /// <param name="isLegend">true if exploding hatches of the legend plan</param>
        /// <returns>true, if explode was succesful</returns>
        public bool ExplodeHatches(bool isLegend)
        {
            if (SelectedHatches.Count == 0)
            {
                return true;
            }

            // pt1Collection, pt2Collection and layers are parallel lists: index i in all three
            // describes one line to be created.
            var pt1Collection = new Point3dCollection();
            var pt2Collection = new Point3dCollection();
            var scaleCollection = new Point2dCollection();
            var angleCollection = new DoubleCollection();
            var layers = new List<string>();
            var angles = new List<string>();
            var removeFromSelection = new ObjectIdCollection();

            var db = Application.DocumentManager.MdiActiveDocument.Database;
            TransactionManager tm = db.TransactionManager;
            // First pass only reads and explodes in memory; it is aborted, so nothing in the
            // database changes here.
            using (Transaction tr = tm.StartTransaction())
            {
                foreach (ObjectId hatchId in SelectedHatches)
                {
                    var hatch = tr.GetObject(hatchId, OpenMode.ForRead, false, true) as Hatch;
                    string layer = hatch.Layer;

                    //normal hatching, not solid
                    if (hatch.HatchObjectType == HatchObjectType.HatchObject && hatch.NumberOfHatchLines > 0)
                    {
                        var explodedEntities = new DBObjectCollection();

                        try
                        {
                            // A failing explode is treated as producing no pieces, so the hatch
                            // stays selected.
                            hatch.Explode(explodedEntities);
                        }
                        catch
                        {
                            explodedEntities.Clear();
                        }

                        var explodeSucceeded = false;
                        foreach (DBObject explodedObj in explodedEntities)
                        {
                            // Only the end points of Line pieces are kept, with the layer of the
                            // source hatch; other piece types are ignored.
                            if (explodedObj is Line)
                            {
                                var line = explodedObj as Line;

                                layers.Add(layer);
                                pt1Collection.Add(line.StartPoint);
                                pt2Collection.Add(line.EndPoint);
                                explodeSucceeded = true;
                            }
                            // Every piece, Line or not, is disposed: only its coordinates are
                            // carried to the second pass.
                            explodedObj.Dispose();
                        }
                        if (explodeSucceeded)
                        {
                            removeFromSelection.Add(hatchId);
                        }
                    }
                }
                tr.Abort();
            }
            // Second pass writes: it turns each collected point pair into a new Line in model
            // space and commits.
            using (Transaction tr = tm.StartTransaction())
            {
                var bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                var btr = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

                for (var i = 0; i < pt1Collection.Count; i++)
                {
                    var pt1 = pt1Collection[i];
                    var pt2 = pt2Collection[i];

                    //special case: few hatches are stored as lines with no length
                    if (pt1.DistanceTo(pt2) < 0.0001)
                    {
                        pt2 = pt2.Add(new Vector3d(0.0001, 0, 0));
                    }

                    var line = new Line(pt1, pt2);

                    line.SetDatabaseDefaults();
                    line.Layer = layers[i];

                    if (isLegend)
                    {
                        // Extends legendBounds, which SelectLegend must have initialised.
                        UpdateLegendBounds(line);
                    }

                    btr.AppendEntity(line);
                    tr.AddNewlyCreatedDBObject(line, true);

                    if (isLegend)
                    {
                        SelectedLegendObjects.Add(line.Id);
                    }
                    else
                    {
                        SelectedHatchLines.Add(line.Id);
                    }
                    temporaryObjects.Add(line.Id);
                }

                //remove already processed from selection list
                foreach (ObjectId objId in removeFromSelection)
                {
                    SelectedHatches.Remove(objId);
                }

                tr.Commit();
            }

            // Always returns true, even when no hatch could be exploded.
            return true;
        }

        public bool DeleteTemporaryObjects()
        {
            var doc = Application.DocumentManager.MdiActiveDocument;
            var db = doc.Database;
            TransactionManager tm = db.TransactionManager;
            // Erases every entity recorded in temporaryObjects in a single transaction.
            using (var tr = (Transaction)tm.StartTransaction())
            {
                foreach (ObjectId objId in temporaryObjects)
                {
                    // Invalid ids are skipped instead of being opened.
                    if (objId.IsValid)
                    {
                        // openErased true lets ids that were erased elsewhere be opened without
                        // failing; IsErased then skips them.
                        var ent = tr.GetObject(objId, OpenMode.ForWrite, true, true) as Entity;
                        if (ent != null && !ent.IsErased)
                        {
                            ent.Erase();
                        }
                    }
                }
                tr.Commit();
            }
            // The list is emptied after the commit, so a second call does nothing.
            temporaryObjects.Clear();
            return true;
        }

        ///<summary>
        /// Calculates bonding box of entity and adds entity to legend selection bounding box.
        /// </summary>
        /// <param name="ent">Entity</param>
        private void UpdateLegendBounds(Entity ent)
        {
            // Non-first call: the entity only widens the current legendBounds.
            UpdateLegendBounds(ent, false);
        }

        /// <summary>
        ///  Calculates bonding box of entity and updates legend selection bounding box.
        /// </summary>
        /// <param name="ent">Entity</param>
        /// <param name="isFirst">true, if first entity added to legend selection bounding box</param>
        private void UpdateLegendBounds(Entity ent, bool isFirst)
        {
            // GeometricExtents gives the entity's bounding box in world coordinates.
            var entBounds = ent.GeometricExtents;
            if (isFirst)
            {
                // The first entity replaces whatever legendBounds held, so an earlier legend does
                // not leak into the new one.
                legendBounds = entBounds;
            }
            else
            {
                legendBounds.AddExtents(entBounds);
            }
        }

        /// <summary>
        /// Select boundary and text (symbol block) pairs that define a plan area.
        /// </summary>
        /// <param name="planAreas">Dictionary of boundary id, text id pairs</param>
        /// <returns>true, if selection was successful</returns>
        public bool SelectPlanAreas(ref Dictionary<ObjectId, ObjectId> planAreas)
        {
            // Cleared first so the caller's dictionary holds only pairs found in this run, also
            // when false is returned.
            planAreas.Clear();

            // Removes highlighting left from the previous selection before the user picks again.
            Highlight(false);

            // The user picks boundaries first and info symbols second; each prompt only accepts
            // entities on layers matching its wildcard filter.
            ObjectId[] boundaryLines = SelectObjects("\nValitse julkaistavien kaava-alueiden rajat : ", "K0026[07]*");

            ObjectId[] infoBlocks = SelectObjects("\nValitse julkaistavien kaava-alueiden infosymbolit : ", "K00211TGL");

            // Both picks must return something, otherwise false is returned without opening a
            // transaction.
            if (infoBlocks.Any() == false || boundaryLines.Any() == false)
            {
                return false;
            }

            var ed = Application.DocumentManager.MdiActiveDocument.Editor;
            var db = Application.DocumentManager.MdiActiveDocument.Database;
            var tm = db.TransactionManager;
            using (var tr = (Transaction)tm.StartTransaction())
            {
                //get all info example block points
                var infoBlockPoints = new Dictionary<ObjectId, Point2d>();
                foreach (var infoBlockId in infoBlocks)
                {
                    var ent = tr.GetObject(infoBlockId, OpenMode.ForRead) as Entity;
                    if (ent is BlockReference)
                    {
                        var infoBlock = ent as BlockReference;
                        infoBlockPoints[infoBlockId] = new Point2d(infoBlock.Position.X, infoBlock.Position.Y);
                    }
                }

                //associate with boundary...
                var contentOfBoundary = new ObjectIdCollection();
                // One AreaBoundary object is reused; setting BoundaryId switches it to the next
                // boundary.
                var infoBlocksWithinBoundary = new AreaBoundary();
                foreach (var boundaryId in boundaryLines)
                {
                    infoBlocksWithinBoundary.BoundaryId = boundaryId;
                    // Boundaries for which IsClosed is false are skipped without a message.
                    if (infoBlocksWithinBoundary.IsClosed == false)
                    {
                        continue;
                    }

                    // Reused per boundary, so it is emptied before the point tests.
                    contentOfBoundary.Clear();
                    foreach (var infoBlockPoint in infoBlockPoints)
                    {
                        // Every info block is tested against every closed boundary, so the cost
                        // grows with boundaries times blocks.
                        if (infoBlocksWithinBoundary.IsInside(infoBlockPoint.Value))
                        {
                            contentOfBoundary.Add(infoBlockPoint.Key);
                        }
                    }

                    //one info block should exist for boundary...
                    if (contentOfBoundary.Count == 1)
                    {
                        planAreas[boundaryId] = contentOfBoundary[0];
                    }
                    else if (contentOfBoundary.Count == 0)
                    {
                        // Reports the boundary by its start point so the user can find it in the
                        // drawing.
                        ed.WriteMessage("\nKaava-alueen sisältä ei löytynyt infoblokkia, ei talleteta : ");
                        ed.WriteMessage(infoBlocksWithinBoundary.StartPoint.ToString());
                    }
                    else //too many info blocks found within boundary...
                    {
                        // Several blocks inside: the boundary is skipped and reported by its start
                        // point, followed by the identifying attribute values below.
                        ed.WriteMessage("\nKaava-alueen sisältä löytyi useita infoblokkeja, ei talleteta : ");
                        ed.WriteMessage(infoBlocksWithinBoundary.StartPoint.ToString());

                        foreach (ObjectId infoBlockId in contentOfBoundary)
                        {
                            var entity = tr.GetObject(infoBlockId, OpenMode.ForRead) as BlockReference;

                            //when multiple infoblocks inside boundary output file name to find problems
                            ed.WriteMessage(" ");
                            foreach (ObjectId objectId in entity.AttributeCollection)
                            {
                                var ar = tr.GetObject(objectId, OpenMode.ForRead) as AttributeReference;
                                // The tag is upper-cased before comparing, so the match ignores
                                // the case of the tag.
                                if (ar.Tag.ToUpper() == "KAAVATUNNUS")
                                {
                                    ed.WriteMessage("'" + ar.TextString + "'");
                                }
                            }
                        }
                    }
                }
                tr.Commit();
            }

            // Returns false when no boundary got exactly one info block.
            if (planAreas.Count == 0)
            {
                return false;
            }

            return true;
        }

        public bool SelectLegend(string prompt, string includeLayerFilter)
        {
            // Uses the unhighlighting Select with no XData filter; cancel or empty selection
            // returns false and leaves the collections as they were.
            var objIds = Select(prompt, includeLayerFilter, null);
            if (objIds.Any() == false)
            {
                return false;
            }

            var db = Application.DocumentManager.MdiActiveDocument.Database;
            var tm = db.TransactionManager;
            using (var tr = (Transaction)tm.StartTransaction())
            {
                // Only the four collections the legend path uses are cleared; the plan-area
                // collections keep their contents.
                SelectedLegendObjects.Clear();
                SelectedSymbols.Clear();
                SelectedHatches.Clear();
                SelectedMTexts.Clear();

                // The first entity resets legendBounds, every later one widens it.
                var isFirst = true;
                foreach (var objId in objIds)
                {
                    var ent = tr.GetObject(objId, OpenMode.ForRead, false, true) as Entity;
                    // Symbols, hatches and MTexts are parked for the Explode methods, called with
                    // isLegend true; everything else counts as a finished legend object.
                    if (ent is BlockReference)
                    {
                        SelectedSymbols.Add(objId);
                    }
                    else if (ent is Hatch)
                    {
                        SelectedHatches.Add(objId);
                    }
                    else if (ent is MText)
                    {
                        SelectedMTexts.Add(objId);
                    }
                    else
                    {
                        SelectedLegendObjects.Add(objId);
                    }
                    // Extents are taken from the original entities too, before any explode, so
                    // legendBounds covers the whole selection.
                    UpdateLegendBounds(ent, isFirst);
                    isFirst = false;
                }

                tr.Commit();
            }

            return true;
        }

        public static ObjectId FindInfoBlock()
        {
            // Searches the whole drawing, without prompting, for exactly one entity on layers
            // matching the filter.
            return FindPlanObject("K00211TGL*", "kaavan yleistietosymboli");
        }

        public static ObjectId FindPlanBorder()
        {
            // Accepts several layer patterns, comma separated, and requires a boundary-shaped
            // entity.
            return FindPlanObject("K01505*,K00260*", "kaava-alueen raja", true);
        }

        public static ObjectId FindPlanObject(string layerName, string objectDescription, bool mustBeBoundary = false)
        {
            var ed = Application.DocumentManager.MdiActiveDocument.Editor;

            // A null prompt makes SelectObjects select the whole drawing without asking the user.
            ObjectId[] objIds = SelectObjects(null, layerName);
            var foundObject = new List<ObjectId>();

            var db = Application.DocumentManager.MdiActiveDocument.Database;
            var tm = db.TransactionManager;
            using (var tr = (Transaction)tm.StartTransaction())
            {
                foreach (var objId in objIds)
                {
                    if (objId.IsValid)
                    {
                            //check that entity type is suitable for a boundary line
                            if (mustBeBoundary)
                        {
                            var ent = tr.GetObject(objId, OpenMode.ForRead, false, true) as Entity;
                            if (ent is MPolygon == false &&
                                (ent is Polyline == false || ((ent as Polyline).NumberOfVertices < 3)))
                            {
                                continue;
                            }
                        }
                        foundObject.Add(objId);
                    }
                }
                tr.Commit();
            }

            // Zero matches and several matches both return ObjectId.Null, each with its own
            // message naming objectDescription.
            if (foundObject.Any() == false)
            {
                ed.WriteMessage("\nKuvasta ei löytynyt {0}a.", objectDescription);
                return ObjectId.Null;
            }
            if (foundObject.Count > 1)
            {
                ed.WriteMessage("\nKuvassa useampi kuin yksi {0}.", objectDescription);
                return ObjectId.Null;
            }

            // Exactly one match: its id is returned.
            return foundObject[0];
        }

        public static ObjectId[] SelectAttachedPlanObjects()
        {
            // Same name as XDataAppNameLinks, so this finds entities on layers matching "K0*" that
            // carry the key/value XData written by SetXData.
            var xDataAppName = "VNNPAPREGAC";

            return SelectObjects(null, "K0*", xDataAppName);
        }

        public ObjectId[] Select(string prompt, string includeLayerFilter, string xDataAppName = null)
        {
            // Unhighlights the previous selection before the new pick.
            Highlight(false);
            return SelectObjects(prompt, includeLayerFilter, xDataAppName);
        }

        public static ObjectId[] SelectObjects(string prompt, string includeLayerFilter, string xDataAppName = null)
        {
            var ed = Application.DocumentManager.MdiActiveDocument.Editor;

            PromptSelectionResult psr;

            try
            {
                // Both filter items are combined as AND: an entity must be on a matching layer and
                // carry XData for the application.
                var filterList = new List<TypedValue>();
                if (includeLayerFilter != null)
                {
                    filterList.Add(new TypedValue((int)DxfCode.LayerName, includeLayerFilter));
                }
                if (xDataAppName != null)
                {
                    filterList.Add(new TypedValue((int)DxfCode.ExtendedDataRegAppName, xDataAppName));
                }
                // A null prompt selects all matching entities in the drawing without user
                // interaction; otherwise the prompt is printed and the user picks.
                if (prompt == null)
                {
                    psr = filterList.Any() ?
                        ed.SelectAll(new SelectionFilter(filterList.ToArray())) : ed.SelectAll();
                }
                else
                {
                    ed.WriteMessage(prompt);
                    psr = filterList.Any() ?
                        ed.GetSelection(new SelectionFilter(filterList.ToArray())) : ed.GetSelection();
                }
            }
            catch
            {
                ed.WriteMessage("\nEi valintaa.");
                return new ObjectId[0];
            }

            // Cancel or any non-OK status gives an empty array, so callers only need to test for
            // an empty result, never for null.
            if (psr.Status != PromptStatus.OK)
            {
                return new ObjectId[0];
            }
            if (psr.Value.Count == 0)
            {
                return new ObjectId[0];
            }

            return psr.Value.GetObjectIds();
        }

        public void Highlight(bool isHighlight)
        {
            // Only these six collections are affected; the symbol parts, hatches, deco and
            // boundary collections are never highlighted or unhighlighted here.
            HighlightObjects(SelectedBorders, isHighlight);
            HighlightObjects(SelectedGuideLines, isHighlight);
            HighlightObjects(SelectedLines, isHighlight);
            HighlightObjects(SelectedSymbols, isHighlight);
            HighlightObjects(SelectedTexts, isHighlight);
            HighlightObjects(SelectedUsageTexts, isHighlight);
        }

        private static void HighlightObjects(ObjectIdCollection objIds, bool isHighlight)
        {
            var db = Application.DocumentManager.MdiActiveDocument.Database;
            var tm = db.TransactionManager;
            // Each collection gets its own short transaction; highlighting is a display change and
            // needs no write access.
            using (var tr = (Transaction)tm.StartTransaction())
            {
                foreach (ObjectId objId in objIds)
                {
                    // Invalid ids are skipped; erased entities are still opened because openErased
                    // is true.
                    if (objId.IsValid)
                    {
                        var ent = tr.GetObject(objId, OpenMode.ForRead, false, true) as Entity;
                        if (ent != null)
                        {
                            if (isHighlight)
                            {
                                ent.Highlight();
                            }
                            else
                            {
                                ent.Unhighlight();
                            }
                        }
                    }
                }
                tr.Commit();
            }
        }

        public bool Select(string prompt, ObjectId boundaryId, string includeLayerFilter, List<string> excludedLayers)
        {
            // The unhighlighting Select is used; a null prompt selects the whole drawing matching
            // the layer filter.
            var objIds = Select(prompt, includeLayerFilter, null);
            if (objIds.Any() == false)
            {
                return false;
            }

            var db = Application.DocumentManager.MdiActiveDocument.Database;
            var tm = db.TransactionManager;
            using (var tr = (Transaction)tm.StartTransaction())
            {
                // The area test object for this selection; what it treats as inside is decided by
                // AreaBoundary.
                var planAreaArea = new AreaBoundary(boundaryId);

                //use infinite search if no selection window given as arguments
                if (prompt == null)
                {
                    // Without a user pick the whole drawing is being read, so the area test is
                    // switched to accept everything.
                    planAreaArea.IsInfinite = true;
                }
                if (boundaryId.IsNull)
                {
                    // Without a boundary there is nothing to test against, so the area test
                    // accepts everything.
                    planAreaArea.IsInfinite = true;
                }

                // All collections this method fills are emptied first, so results never mix with a
                // previous selection; SelectedMTexts and SelectedLegendObjects are left as they
                // were.
                SelectedBorders.Clear();
                SelectedLines.Clear();
                SelectedTexts.Clear();
                SelectedUsageTexts.Clear();
                SelectedSymbols.Clear();
                SelectedSymbolLines.Clear();
                SelectedSymbolPolygons.Clear();
                SelectedHatches.Clear();
                SelectedHatchLines.Clear();
                SelectedDecoLines.Clear();
                SelectedDecoPolygons.Clear();
                SelectedCrossLines.Clear();
                SelectedGuideLines.Clear();
                SelectedBoundaries.Clear();
                Selected3DBoundaries.Clear();
                temporaryObjects.Clear();

                foreach (var objId in objIds)
                {
                    // A fresh collection per entity holding the point or points used for its
                    // inside test.
                    var pLine = new Point2dCollection();

                    var ent = tr.GetObject(objId, OpenMode.ForRead, false, true) as Entity;

                    var doProcess = true;
                    // Layer names are compared upper-cased, so excluded layers match regardless of
                    // case; excludedLayers must not be null.
                    foreach (var excludedLayer in excludedLayers)
                    {
                        if (ent.Layer.ToUpper() == excludedLayer.ToUpper())
                        {
                            doProcess = false;
                            break;
                        }
                    }
                    if (doProcess == false)
                    {
                        continue;
                    }

                    var isInfoBlockLayer = false;

                    // Only in this mode can isInfoBlockLayer become true; in the other two modes
                    // it stays false for every entity.
                    if (isVidPlan)
                    {
                        // Layer names shorter than six characters are compared whole.
                        var testLayer = ent.Layer.Length < 6 ? ent.Layer : ent.Layer.Substring(0, 6);
                        if ((testLayer == "K00162" && ent.Layer != "K00162TPUI" && ent.Layer != "K00167TPUI" &&
                            ent.Layer != "K00162TLUONNOSTPUI")
                            || testLayer == "K00163" || testLayer == "K00166" || testLayer == "K00167"
                            || testLayer == "K00168" || testLayer == "K00169" || testLayer == "K00170"
                            || testLayer == "K00176" || testLayer == "K00265" || testLayer == "K00266")
                        {
                            isInfoBlockLayer = true;
                        }
                    }
                    else if (isBaseMap == false)
                    {
                        if (ent.Layer.Length < 10)
                        {
                            continue;  //skip open data layers (K00121,, K0014160TAU...)
                        }
                    }
                    else
                    {
                        if (ent.Layer.Length < 6)
                        {
                            continue;  //skip open data layers (K00121,, K0014160TAU...)
                        }
                    }

                    // The polyline is tested by all its vertices, then split so no stored part has
                    // more than 250 vertices.
                    if (ent is Polyline)
                    {
                        var pline = ent as Polyline;
                        for (var i = 0; i < pline.NumberOfVertices; i++)
                        {
                            pLine.Add(pline.GetPoint2dAt(i));
                        }
                        if (planAreaArea.IsInside(pLine))
                        {
                            // Splitting happens only for polylines inside the area, so only those
                            // create temporary parts.
                            var splitLines = SplitLine(objId, tr);
                            foreach (ObjectId splitLineId in splitLines)
                            {
                                // Plan and base-map modes file by info-block layer; the other mode
                                // files by fixed character positions in the layer name.
                                if (isVidPlan || isBaseMap)
                                {
                                    if (isInfoBlockLayer)
                                    {
                                        // Example: a 14-character layer with "TPL_" at index 6 is
                                        // filed as a boundary; shorter names or other text at that
                                        // position go to borders.
                                        if (pline.Layer.Length > 10 && pline.Layer.Substring(6, 4) == "TPL_")
                                        {
                                            SelectedBoundaries.Add(splitLineId);
                                        }
                                        else
                                        {
                                            SelectedBorders.Add(splitLineId);
                                        }
                                    }
                                    else if (!pline.Layer.StartsWith("K00267", StringComparison.Ordinal)) //disposal lines
                                    {
                                        SelectedLines.Add(splitLineId);
                                    }
                                }
                                else if (pline.Layer.Length > 11 && pline.Layer.Substring(9, 3) == "BPR")
                                {
                                    SelectedDecoLines.Add(splitLineId);
                                }
                                else if (pline.Layer.Length > 10 && pline.Layer.Substring(9, 2) == "BP")
                                {
                                    SelectedBoundaries.Add(splitLineId);
                                }
                                else if (pline.Layer.Length > 10 && pline.Layer.Substring(9, 2) == "BL")
                                {
                                    SelectedBorders.Add(splitLineId);
                                }
                                else if (pline.Layer.Substring(7, 2) == "GL")
                                {
                                    SelectedGuideLines.Add(splitLineId);
                                }
                                else if (pline.Layer.Length > 10 && pline.Layer.Substring(9, 2) == "BD")
                                {
                                    SelectedDecoLines.Add(splitLineId);
                                }
                                else
                                {
                                    SelectedLines.Add(splitLineId);
                                }
                            }
                        }
                    }
                    else if (ent is Solid3d)
                    {
                        // The 3D solid is tested by the centre of its bounding box projected to
                        // XY; no split and no layer rule apply.
                        var extent = (ent as Solid3d).GeometricExtents;
                        var midX = (extent.MinPoint.X + extent.MaxPoint.X) / 2;
                        var midY = (extent.MinPoint.Y + extent.MaxPoint.Y) / 2;

                        if (planAreaArea.IsInside(new Point2d(midX, midY)))
                        {
                            Selected3DBoundaries.Add(objId);
                        }
                    }
                    else if (ent is Line)
                    {
                        var line = ent as Line;
                        var startPt = line.StartPoint;
                        var endPt = line.EndPoint;
                        // A line is tested by its midpoint; example: from (0, 0) to (10, 4) the
                        // test point is (5, 2).
                        pLine.Add(new Point2d((startPt.X + endPt.X) / 2, (startPt.Y + endPt.Y) / 2));
                        if (planAreaArea.IsInside(pLine))
                        {
                            if (isInfoBlockLayer)
                            {
                                SelectedBorders.Add(objId);
                            }
                            else
                            {
                                SelectedCrossLines.Add(objId);
                            }
                        }
                    }
                    else if (ent is Arc)
                    {
                        var arc = ent as Arc;
                        // The arc's length is the distance at its end parameter minus that at its
                        // start parameter; the point at half that distance is the arc's midpoint.
                        var length = arc.GetDistanceAtParameter(arc.EndParam) - arc.GetDistanceAtParameter(arc.StartParam);
                        var midPt = arc.GetPointAtDist(length / 2);
                        pLine.Add(new Point2d(midPt.X, midPt.Y));
                        if (planAreaArea.IsInside(pLine))
                        {
                            if (isInfoBlockLayer)
                            {
                                SelectedBorders.Add(objId);
                            }
                            else
                            {
                                SelectedLines.Add(objId);
                            }
                        }
                    }
                    else if (ent is Circle)
                    {
                        var circle = ent as Circle;
                        // A circle is tested by its centre only and is always filed as a deco
                        // line.
                        pLine.Add(new Point2d(circle.Center.X, circle.Center.Y));
                        if (planAreaArea.IsInside(pLine))
                        {
                            SelectedDecoLines.Add(objId);
                        }
                    }
                    else if (ent is DBText)
                    {
                        var text = ent as DBText;
                        // Left-justified base texts are tested by their insertion point, other texts
                        // by their alignment point.
                        var testPt = text.HorizontalMode == TextHorizontalMode.TextLeft &&
                            text.VerticalMode == TextVerticalMode.TextBase
                            ? text.Position : text.AlignmentPoint;
                        pLine.Add(new Point2d(testPt.X, testPt.Y));
                        if (planAreaArea.IsInside(pLine))
                        {
                            // Layer compared upper-cased, so "k00214..." also counts as a usage
                            // text.
                            if (ent.Layer.ToUpper().StartsWith("K00214", StringComparison.Ordinal))
                            {
                                SelectedUsageTexts.Add(objId);
                            }
                            else
                            {
                                SelectedTexts.Add(objId);
                            }
                        }
                    }
                    else if (ent is BlockReference)
                    {
                        var symbol = ent as BlockReference;
                        // A symbol is tested by its insertion point only, not by its extents.
                        pLine.Add(new Point2d(symbol.Position.X, symbol.Position.Y));
                        if (planAreaArea.IsInside(pLine))
                        {
                            SelectedSymbols.Add(objId);
                        }
                    }
                    else if (ent is Hatch)
                    {
                        var hatch = ent as Hatch;
                        // Solid fills are tested by points on their boundary loops; pattern
                        // hatches by the midpoint of their first hatch line.
                        if (hatch.PatternName == "SOLID")
                        {
                            for (var i = 0; i < hatch.NumberOfLoops; i++)
                            {
                                var hOut = hatch.GetLoopAt(i);

                                if (hOut.LoopType == HatchLoopTypes.Polyline)
                                {
                                    // Only the first vertex of each polyline loop is used; the
                                    // break leaves the loop after one vertex.
                                    foreach (BulgeVertex pv in hOut.Polyline)
                                    {
                                        pLine.Add(pv.Vertex);
                                        break;
                                    }
                                }
                                else if (hOut.LoopType == HatchLoopTypes.Default)
                                {
                                    foreach (Curve2d curve in hOut.Curves)
                                    {
                                        // Three sample points run from start to end of the curve,
                                        // so index 1 is a point in its middle, added for each edge
                                        // curve.
                                        var pts = curve.GetSamplePoints(3);
                                        if (pts.Length > 1)
                                        {
                                            pLine.Add(pts[1]);
                                        }
                                    }
                                }
                            }
                        }
                        else if (hatch.NumberOfHatchLines > 0)
                        {
                            // Only the first hatch line is used, and only when it has both end
                            // points; otherwise no test point is added.
                            var l2d = hatch.GetHatchLineDataAt(0);
                            if (l2d.HasStartPoint && l2d.HasEndPoint)
                            {
                                var startPt = l2d.StartPoint;
                                var endPt = l2d.EndPoint;
                                pLine.Add(new Point2d((startPt.X + endPt.X) / 2, (startPt.Y + endPt.Y) / 2));
                            }
                        }
                        // Reached also when no point was collected; the outcome then rests on how
                        // AreaBoundary handles an empty collection.
                        if (planAreaArea.IsInside(pLine))
                        {
                            SelectedHatches.Add(objId);
                        }
                    }
                    else if (ent is Solid)
                    {
                        var tri = ent as Solid;
                        // A solid is tested by its second corner (index 1) only.
                        pLine.Add(new Point2d(tri.GetPointAt((short)1).X, tri.GetPointAt((short)1).Y));
                        if (planAreaArea.IsInside(pLine))
                        {
                            SelectedDecoPolygons.Add(objId);
                        }
                    }
                    else if (ent is Face)
                    {
                        var face = ent as Face;
                        // A 3D face is tested by its first vertex only and is filed with ordinary
                        // lines.
                        var firstPt = face.GetVertexAt((short)0);
                        pLine.Add(new Point2d(firstPt.X, firstPt.Y));
                        if (planAreaArea.IsInside(pLine))
                        {
                            SelectedLines.Add(objId);
                        }
                    }
                    else if (ent is MPOLYGON)
                    {
                        var mpoly = ent as MPOLYGON;
                        var loopCount = mpoly.NumMPolygonLoops;
                        // Vertices of every exterior loop are collected; interior (hole) loops are
                        // skipped.
                        for (var i = 0; i < mpoly.NumMPolygonLoops; i++)
                        {
                            if (mpoly.GetLoopDirection(i) == LoopDirection.Exterior)
                            {
                                var outerMpolyLoop = mpoly.GetMPolygonLoopAt(i);
                                foreach (BulgeVertex pv in outerMpolyLoop)
                                {
                                    pLine.Add(pv.Vertex);
                                }
                            }
                        }
                        // An MPolygon without any exterior vertex is never selected.
                        if (pLine.Count > 0 && planAreaArea.IsInside(pLine))
                        {
                            SelectedBoundaries.Add(objId);
                        }
                    }
                }
                tr.Commit();
            }

            // Returns true once something was picked, even when no entity ended up in any
            // collection.
            return true;
        }

        public ObjectId Select(string prompt, RXClass allowedEntityType)
        {
            // A null type means any entity type is accepted.
            List<RXClass> entityTypes = null;
            if (allowedEntityType != null)
            {
                entityTypes = new List<RXClass>();
                entityTypes.Add(allowedEntityType);
            }
            // Unhighlights the previous selection before the single pick.
            Highlight(false);
            return Select(prompt, entityTypes);
        }

        public ObjectId Select(string prompt, List<RXClass> allowedEntityTypes)
        {
            var ed = Application.DocumentManager.MdiActiveDocument.Editor;
            var db = Application.DocumentManager.MdiActiveDocument.Database;

            PromptEntityResult per = null;

            try
            {
                // Asks the user to pick one entity; exceptions are reported and give
                // ObjectId.Null.
                per = ed.GetEntity(prompt);
            }
            catch
            {
                ed.WriteMessage("\nEi valintaa.");
                return ObjectId.Null;
            }

            // Cancel or any non-OK status gives ObjectId.Null without a message.
            if (per.Status != PromptStatus.OK)
            {
                return ObjectId.Null;
            }

            TransactionManager tm = db.TransactionManager;
            ObjectId entId = per.ObjectId;
            using (var tr = (Transaction)tm.StartTransaction())
            {
                var ent = tr.GetObject(entId, OpenMode.ForRead, false, true) as Entity;
                // The entity's own runtime class must be in the list; a non-matching pick is
                // reported and ObjectId.Null is returned.
                if (allowedEntityTypes != null && !allowedEntityTypes.Contains(ent.GetRXClass()))
                {
                    entId = ObjectId.Null;
                    ed.WriteMessage("\nValittu kohde ei ollut oikean tyyppinen.");
                }
                tr.Commit();
            }

            return entId;
        }

        public static Dictionary<string, string> GetXData(Entity ent)
        {
            // Reads the key/value pairs written by SetXData under XDataAppNameLinks.
            return GetXDataForApp(ent, XDataAppNameLinks);
        }

        public static string GetSecondLanguageText(Entity ent)
        {
            // Reads a separate XData application and returns the value stored under the key
            // "text", or null when that key is absent.
            var attributes = GetXDataForApp(ent, "VNNPAPLANG");
            string text = null;
            if (!attributes.TryGetValue("text", out text))
            {
                return null;
            }
            return text;
        }

        public static Dictionary<string, string> GetXDataForApp(Entity ent, string xdAppName)
        {
            // Always returns a dictionary: empty when the entity is null or has no XData for the
            // application.
            var result = new Dictionary<string, string>();

            var xData = ent?.GetXDataForApplication(xdAppName);
            if (xData != null)
            {
                // The first value of the returned buffer is the application name entry, so it is
                // skipped before reading pairs.
                var rbi = xData.GetEnumerator();
                rbi.MoveNext();
                // Values are read in pairs as key, then value; example: [app, "a", "1", "b", "2"]
                // gives {a: "1", b: "2"}. A trailing key without a value is dropped and a repeated
                // key keeps its last value.
                while (rbi.MoveNext())
                {
                    var key = rbi.Current.Value.ToString();
                    if (!rbi.MoveNext())
                    {
                        break;
                    }
                    result[key] = rbi.Current.Value.ToString();
                }
            }

            return result;
        }

        public static bool SetXData(Transaction tr,
            Dictionary<string, string> attributes, ObjectId objId)
        {
            // Opened for write with openErased true; an id that is not an entity is reported and
            // false is returned.
            var ent = tr.GetObject(objId, OpenMode.ForWrite, false, true) as Entity;
            if (ent == null)
            {
                Application.DocumentManager.MdiActiveDocument.Editor
                    .WriteMessage("\nSetXData: failed opening entity for write.");
                return false;
            }

            SetXData(tr, attributes, ent);
            return true;
        }

        public static void SetXData(Transaction tr,
            Dictionary<string, string> attributes, Entity ent)
        {
            // The application name must exist in the RegApp table before XData with that name can
            // be assigned.
            AddRegAppTableRecord(tr, XDataAppNameLinks);

            var xdBuf = new List<TypedValue>();
            // The buffer starts with the application name, followed by each key and its value as
            // two strings.
            xdBuf.Add(new TypedValue((int)DxfCode.ExtendedDataRegAppName, XDataAppNameLinks));

            // A null dictionary writes only the application name, with no pairs.
            if (attributes != null)
            {
                foreach (var attribute in attributes)
                {
                    xdBuf.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, attribute.Key));
                    xdBuf.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, attribute.Value));
                }
            }

            var rb = new ResultBuffer(xdBuf.ToArray());
            // Assigning the buffer replaces the entity's existing XData for this application; the
            // entity must be open for write.
            ent.XData = rb;
        }

        private static void AddRegAppTableRecord(Transaction tr, string regAppName)
        {
            var db = Application.DocumentManager.MdiActiveDocument.Database;
            // The table is opened for read first and upgraded only when the name is missing, so
            // repeated calls change nothing.
            var rat = (RegAppTable)tr.GetObject(db.RegAppTableId, OpenMode.ForRead, false);
            if (!rat.Has(regAppName))
            {
                rat.UpgradeOpen();
                var ratr = new RegAppTableRecord();
                ratr.Name = regAppName;
                rat.Add(ratr);
                // The new record belongs to the caller's transaction and is kept only if that
                // transaction commits.
                tr.AddNewlyCreatedDBObject(ratr, true);
            }
        }
    }
}
