/*
 * Collects selected drawing entities (points, block inserts, polylines and road sign objects) into
 * PlanFeature objects, and draws such features back into model space as polylines or symbol
 * blocks. Select opens one transaction and calls Read for each selected object. Read takes
 * vertices or a position from the entity, or hands road sign objects to GetRoadSignData and
 * ReadFromRoadSign. DrawFeatures picks a symbol block per feature and calls Draw, which chooses
 * DrawAsPolyline when vertices exist and DrawAsSymbol when only a position exists. EditAttributes
 * edits the InfraModel data attached to one picked entity.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.Runtime;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace StringLineEditor
{
    internal class PlanFeature
    {
        internal string Name { get; private set; }
        internal string Id { get; private set; }
        /// <summary>
        /// Filled from the entity before the geometry is read, so ReadFromRoadSign only supplies a
        /// default InfraCode when the entity gave none.
        /// </summary>
        internal InfraModelInfo IMInfo { get; set; } = new InfraModelInfo();

        internal string Desc { get; private set; }
        
        // Point feature data
        internal Point3d? Position { get; set; } = null;
        
        // Line feature data
        internal List<Point3d> Points { get; set; } = new List<Point3d>();
        /// <summary>
        /// Also chooses the symbol in DrawFeatures: codes longer than five characters lose their
        /// first two characters to form SymbolName.
        /// </summary>
        internal string ProprietaryCode { get; set; }         // Layer name in drawing.
        internal string ProprietaryCodeDesc { get; set; } = null; // Always null.
        internal string SymbolName { get; set; } = null;           // Name of the custom symbol DWG or null.

        /// <summary>
        /// Load feature data from AutoCAD selection.
        /// </summary>
        private bool Read(Transaction tr, ObjectId objId)
        {
            if(Application.DocumentManager.MdiActiveDocument == null)
                return false;

            // The trailing true opens erased objects too; a failed open is reported and skipped by
            // Select.
            var ent = tr.GetObject(objId, OpenMode.ForRead, false, true);
            if(ent == null)
            {
                Drawing.WriteLine("Failed opening entity for read.");
                return false;
            }

            IMInfo.SetFromEntity(ent as Entity);

            // Only point-like entities set Position and only polylines fill Points; Draw later
            // uses this to choose between a symbol and a polyline.
            if (null != ent as BlockReference)
            {
                Position = ((BlockReference)ent).Position;
            }
            else if(null != ent as DBPoint)
            {
                Position = ((DBPoint)ent).Position;
            }
            else if (null != ent as Polyline)
            {
                var pline = ent as Polyline;
                // A lightweight polyline's GetPoint3dAt returns each vertex with the polyline's
                // elevation as Z.
                for (int i = 0; i < pline.NumberOfVertices; i++)
                {
                    Points.Add(pline.GetPoint3dAt(i));
                }
            }
            else if (null != ent as Polyline2d)
            {
                var pline = ent as Polyline2d;
                foreach (ObjectId vertexObjId in pline)
                {
                    var vertex2d = tr.GetObject(vertexObjId, OpenMode.ForRead) as Vertex2d;
                    if (vertex2d != null)
                    {
                        Points.Add(vertex2d.Position);
                    }
                }
            }
            else if (null != ent as Polyline3d)
            {
                var pline = ent as Polyline3d;
                foreach (ObjectId vertexObjId in pline)
                {
                    var vertex3d = tr.GetObject(vertexObjId, OpenMode.ForRead) as PolylineVertex3d;
                    if (vertex3d != null)
                    {
                        Points.Add(vertex3d.Position);
                    }
                }
            }
            else // Road sign or traffic sign
            {
                // Any entity that is not a point, insert or polyline is treated as a road sign
                // object. This branch returns at once, so Name, Desc and ProprietaryCode come from
                // ReadFromRoadSign and not from the lines below.
                var roadSignData = GetRoadSignData(ent.ObjectId);
                return ReadFromRoadSign(roadSignData);
            }
            // The hex handle keeps names distinct per entity, e.g. handle 0x2A3 gives "mf-2A3".
            Name = "mf-" + ent.Handle.Value.ToString("X");
            Desc = "Map feature";
            ProprietaryCode = (ent as Entity).Layer; // here we are using data from drawing to map from plan feature layer name to code.
            // Other fields are not needed.

            return true;
        }

        /// <summary>
        /// Expects at least nine fields: index 6 is the layer code, index 7 the sign code and index
        /// 8 the coordinate text. The text is split on the characters X, Y, comma, equals and
        /// space, so "X=100.5, Y=200.25" gives ["100.5", "200.25"] and Id "200.25_100.5". Returns
        /// false on missing fields or unparsable numbers.
        /// </summary>
        internal bool ReadFromRoadSign(string[] infor)
        {
            if (infor == null || infor.Length < 9)
                return false;

            string code = infor[7];
            if (string.IsNullOrEmpty(code))
                return false;
            if (string.IsNullOrWhiteSpace(infor[8]))
                return false;
            string[] xy = infor[8].Split("XY,= ".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            if (xy.Length < 2)
                return false;
            Id = xy[1] + "_" + xy[0];
            double x, y;
            if (!double.TryParse(xy[0], NumberStyles.Any, CultureInfo.InvariantCulture, out x) || !double.TryParse(xy[1], NumberStyles.Any, CultureInfo.InvariantCulture, out y))
                return false;
            // Road sign positions are always flat, with Z = 0.
            Position = new Point3d(x, y, 0);

            Name = "rsp-" + code;
            Desc = "Road sign pole";
            if (string.IsNullOrWhiteSpace(IMInfo.InfraCode))
                IMInfo.InfraCode = "326100";
            ProprietaryCode = infor[6];

            return true;
        }
        /// <summary>
        /// Draw feature to AutoCAD model space
        /// </summary>
        internal bool Draw(Transaction tr)
        {
            var layerId = Drawing.CreateLayer(ProprietaryCode, tr, 7);
            ObjectId entId = ObjectId.Null;
            if (Points.Count != 0)
            {
                entId = DrawAsPolyline(tr, layerId);
            }
            else if (Position != null)
            {
                entId = DrawAsSymbol(tr, layerId);
            }
            else
            {
                Drawing.WriteLine("Väylävarusteen sijainti puuttuu.");
                return false;
            }
            IMInfo.AttachTo(tr, entId);

            if (entId.IsNull)
                return false;
            return true;
        }

        /// <summary>
        /// Draw feature as polyline to AutoCAD model space
        /// </summary>
        internal ObjectId DrawAsPolyline(Transaction tr, ObjectId layerId)
        {
            // A line needs two vertices; shorter lists are reported and yield ObjectId.Null.
            if(Points.Count < 2)
            {
                Drawing.WriteLine("Viivassa alle 2 pistettä.");
                return ObjectId.Null;
            }
            bool zValueFound = false;
            Entity pLine = null;
            // Any vertex with |Z| above 0.0001 makes the line a 3D polyline; otherwise a
            // lightweight 2D polyline with zero bulge and width is used, which drops the near-zero
            // Z values.
            foreach(Point3d p in Points)
            {
                if(Math.Abs(p.Z) > 0.0001) {
                  zValueFound = true;
                  break;
                }
            }
            try
            {
                if(zValueFound)
                {
                   Point3dCollection points = new Point3dCollection(Points.ToArray());
                   pLine = new Polyline3d(Poly3dType.SimplePoly, points, false);
                }
                else
                {
                    Polyline poly = new Polyline(Points.Count);
                    int i = 0;
                    foreach(Point3d p in Points)
                    {
                        poly.AddVertexAt(i++, new Point2d(p.X, p.Y), 0.0, 0.0, 0.0);
                    }
                    pLine = poly;
                }
            }
            catch (System.Exception ex)
            {
                Drawing.WriteLine("Viivan piirto epäonnistui : " + ex.Message);
                return ObjectId.Null;
            }
            pLine.SetDatabaseDefaults();
            return Drawing.AddToModelSpace(tr, layerId, pLine);
        }

        /// <summary>
        /// Draw feature as a symbol block
        /// </summary>
        internal ObjectId DrawAsSymbol(Transaction tr, ObjectId layerId)
        {
            if (Position == null)
                return ObjectId.Null;
            
            var br = Drawing.InsertBlock(tr, SymbolName, Position.Value);
            if(br == null)
            {
                Drawing.WriteLine("Blokin " + SymbolName + " insertin luonti ei onnistunut.");
                return ObjectId.Null;
            }
            br.SetDatabaseDefaults();

            var entId = Drawing.AddToModelSpace(tr, layerId, br);
            if(entId.IsNull)
            {
                Drawing.WriteLine("Blokin " + SymbolName + " insertin talletus kuvaan ei onnistunut.");
                return ObjectId.Null;
            }

            // Set the height attribute (KORKO) for roadside structures
            if (Utils.WcMatchEx(SymbolName, "110[1236]", true))
            {
                var attValue = new Dictionary<string, string>();
                attValue["KORKO"] = string.Format("{0:F2}", Position.Value.Z);
                if (!Drawing.UpdateBlockAttributes(tr, entId, attValue))
                    Drawing.WriteLine("Blokin " + SymbolName + " korko-attribuutin päivitys ei onnistunut.");
            }
           
            return entId;
        }

        /// <summary>
        /// Returns false only when the install directory is not configured. Features that fail to
        /// draw are reported and left out of numFeaturesDrawn, but the call still returns true.
        /// </summary>
        internal static bool DrawFeatures(Transaction tr, List<PlanFeature> planFeatures, out int numFeaturesDrawn)
        {
            numFeaturesDrawn = 0;
            if (Settings.GARNOTROInstallDir == null)
                return false;

            var symbolDir = Path.Combine(Settings.GARNOTROInstallDir, "base", "geo", "sym");

            foreach (var row in planFeatures)
            {
                var code = row.ProprietaryCode;
                // E.g. code "111101" gives symbol "1101". If base/geo/sym holds no "1101.dwg", the
                // symbol "0000" is used instead.
                if (code.Length > 5)
                {
                    // For the new > 110000 codes the new prefix has to be removed
                    row.SymbolName = code.Substring(2);
                    if (!File.Exists(Path.Combine(symbolDir, row.SymbolName + ".dwg")))
                        row.SymbolName = "0000";
                }

                // Symbol blocks are only needed for point features; polyline features skip this
                // step.
                if (row.Position != null)
                {
                    Drawing.CreateSymbol(tr, row.SymbolName, symbolDir);
                }

                if (row.Draw(tr))
                    numFeaturesDrawn++;
                else
                {
                    Drawing.WriteLine("Väylävarusteen " + row.Name + "piirto ei onnistunut.");
                }
            }
            return true;
        }

        /// <summary>
        /// Retrieve user-selected entities (generic CAD entities)
        /// </summary>
        internal static List<PlanFeature> Select(string prompt)
        { 
            // The filter string restricts selection to points, inserts, all polyline kinds and the
            // two road sign plate entity name patterns.
            var objIds = Drawing.SelectObjects(prompt, "POINT,INSERT,*POLYLINE,TRAFFIC SIGN PLATE*,NOVA?PLATE*");
            // A cancelled or empty selection gives an empty list, while a missing active document
            // gives null; callers must handle both.
            if (objIds == null)
                return new List <PlanFeature>();

            var doc = Application.DocumentManager.MdiActiveDocument;
            if (doc == null)
                return null;

            var planFeatures = new Dictionary<string, PlanFeature>();
            var mfNames = new Dictionary<string, PlanFeature>();

            using (var tr = doc.Database.TransactionManager.StartTransaction())
            {
                planFeatures.Clear();
                foreach(var objId in objIds)
                {
                    var feature = new PlanFeature();
                    if (!feature.Read(tr, objId))
                        continue;

                    if(feature.Id != null)
                    {
                        PlanFeature existingFeature;
                        // Plates of one pole share its Id (the pole's position); only the first is kept.
                        if (mfNames.TryGetValue(feature.Id, out existingFeature))
                            continue;
                    }

                    // Appends "x" until the name is free, e.g. two "rsp-A1" features become
                    // "rsp-A1" and "rsp-A1x".
                    while (planFeatures.TryGetValue(feature.Name, out PlanFeature existingFeature))
                        feature.Name += "x"; // must be unique

                    planFeatures[feature.Name] = feature;
                    if (feature.Id != null)
                        mfNames[feature.Id] = feature;
                }
                // The transaction is only used for reading here.
                tr.Commit();
            }
            return planFeatures.Values.ToList();
        }

        /// <summary>
        /// Calls a LISP function through Application.Invoke, passing the function name and the
        /// object id. Any result with fewer than nine items gives null. Otherwise every item's
        /// Value is turned into a string, in the index order ReadFromRoadSign expects.
        /// </summary>
        internal static string[] GetRoadSignData(ObjectId objId)
        {
            string funcName = "milerex_garnotro_get_rs_data";
            var result = Application.Invoke(new ResultBuffer(
                new TypedValue((int)LispDataType.Text, funcName),
                new TypedValue((int)LispDataType.ObjectId, objId)));
            if (result == null)
                return null;
            var values = result.AsArray();
            if(values.Length < 9)
                return null;
            return values.Select(i => i.Value.ToString()).ToArray();
        }

        /// <summary>
        /// Edit InfraModel attributes of a picked entity.
        /// </summary>
        internal static bool EditAttributes(InfraModelInfo.InfraModelType featureType)
        {
            var objId = Drawing.PickEntity("Valitse muutettava " + InfraModelInfo.GetTypeDescription(featureType).ToLower());
            if (objId.IsNull)
                return false;

            return EditAttributes(objId, featureType);
        }

        /// <summary>
        /// If the entity has no InfraModel data or already has this type, its current values are
        /// loaded into the editor. If it has a different type, the user must confirm the change,
        /// and editing then starts from a fresh InfraModelInfo of the new type. The entity is
        /// opened for write only after the edit dialog succeeds, and the transaction is committed
        /// either way.
        /// </summary>
        internal static bool EditAttributes(ObjectId objId, InfraModelInfo.InfraModelType featureType, bool isSwitchPartEdit = false)
        {
            var doc = Application.DocumentManager.MdiActiveDocument;
            if (doc == null)
                return false;

            bool didEdit = false;

            using (var tr = doc.Database.TransactionManager.StartTransaction())
            {
                var ent = tr.GetObject(objId, OpenMode.ForRead) as Entity;

                bool hadType = InfraModelInfo.HasInfo(ent, featureType);
                var hadTypeDesc = InfraModelInfo.GetTypeDescription(ent)?.ToLower();
                
                var imInfo = new InfraModelInfo(featureType);
                if (hadType || hadTypeDesc == null)
                    imInfo.SetFromEntity(ent);
                
                var newTypeDesc = imInfo.TypeDescription?.ToLower();
                var doEdit = true;
                if (!hadType && hadTypeDesc != null)
                {
                    doEdit = Drawing.AskForConfirmation("Kohde on " + hadTypeDesc + "-tyyppinen. Muutetaanko " + newTypeDesc + "-tyyppiseksi", true) == Drawing.ConfirmationStatus.Yes;
                }
                if (doEdit)
                {
                    // Switch data has its own editor, and isSwitchPartEdit is passed only to that
                    // one.
                    if ((imInfo.Type == InfraModelInfo.InfraModelType.Switch) 
                      ? imInfo.EditSwitch(isSwitchPartEdit) : imInfo.Edit())
                    {
                        ent.UpgradeOpen();
                        if (imInfo.AttachTo(ent))
                        {
                            Drawing.WriteLine((hadType ? "Muutettiin" : "Kohteesta tehtiin") + " InfraModel-" + newTypeDesc);
                            didEdit = true;
                        }
                        else
                            Drawing.WriteLine("Kohteen päivitys ei onnistunut.");
                    }
                }
                tr.Commit();
            }
            if (!didEdit)
                Drawing.WriteLine("Kohdetta ei muutettu.");
            return didEdit;
        }
    }
}
