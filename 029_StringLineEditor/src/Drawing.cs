/*
 * Static helpers for an AutoCAD command set that work on the active drawing. They import a block
 * definition from a .dwg file, build block references and fill in their attributes, create layers,
 * and append new entities to model space. They also prompt the user for strings, numbers, yes/no
 * answers, selections, points and picked entities, and edit geometry: splitting a polyline at a
 * picked segment, moving unpaired elevation texts and lines to a side layer, and drawing
 * polylines, lines, arcs and arrows. Most methods work inside a Transaction passed in by the
 * caller and leave committing to it; only EraseObjects starts and commits its own. Block placement
 * runs CreateSymbol, then InsertBlock, then AddToModelSpace, and every drawing routine ends in
 * AddToModelSpace.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Geometry;
using System.Collections.Generic;
using System;
using System.IO;

namespace StringLineEditor
{
    /// <summary>
    /// Holds only static methods and no fields, so each call looks up the active document again
    /// instead of keeping it between calls.
    /// </summary>
    class Drawing
    {
        #region Blokin lisääminen piirustukseen ja attribuutin lisäys/muutokset

        /// <summary>
        /// Kopioi ja siirtää blokin määritellystä polusta piirustukseen tarvittaessa
        /// </summary>
        internal static bool CreateSymbol(Transaction tr, string symbolName, string symbolPath)
        {
            // Returns true when a usable block record named symbolName is already in the drawing
            // or has just been imported. It returns false when there is no active document, when
            // the .dwg file is missing, or when reading or inserting the file throws.
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (doc == null)
                return false;

            BlockTable bt = tr.GetObject(doc.Database.BlockTableId, OpenMode.ForRead) as BlockTable;

            // The lookup can hand back an erased record id when every record with this name is
            // erased, so the IsErased test below is needed as well as the IsNull test.
            ObjectId existingId = GetNonErasedTableRecordId(tr, bt.Id, symbolName);
            if (existingId.IsNull || existingId.IsErased)
            {
                // For example, symbolName "krli01" and symbolPath "sym" give "sym\krli01.dwg" on
                // Windows; the block is named after its file.
                string path = Path.Combine(symbolPath, symbolName + ".dwg");

                if (!System.IO.File.Exists(path))
                {
                    return false;
                }

                // Tuodaan blokki tiedostosta ensin
                bt.UpgradeOpen();
                // A side database with no default content and no document receives the file.
                // Database.Insert then copies the whole of it into the active drawing as one block
                // definition named symbolName. The using block disposes the side database
                // afterwards, on success or on failure.
                using (Database bdb = new Database(false, true))
                {
                    try
                    {
                        bdb.ReadDwgFile(path, FileOpenMode.OpenForReadAndReadShare, true, null);
                        doc.Database.Insert(symbolName, bdb, false);
                    }
                    catch (System.Exception e)
                    {
                        // On failure the error is only written to the command line. The block
                        // table stays open for write inside the caller's transaction.
                        Drawing.WriteLine("Blokin " + path + " tuonti kuvaan ei onnistunut : " + e.Message);
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Lisää pisteeseen rivikiven, joka on esitelty merkitsinattribuutin omaavalla blockilla.
        /// </summary>
        public static BlockReference InsertBlock(Transaction tr, string blkName, Point3d insertPt)
        {
            // Builds a BlockReference in memory at insertPt that points to the block definition
            // blkName. It is not appended to any space, so the caller must pass it on to
            // AddToModelSpace, which also creates its attributes. It returns null when there is no
            // document, when the block is not defined, or when no layout named "Model" is found.
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (doc == null)
                return null;

            BlockReference acBlkRef = null;
            string layoutName = "Model";

            // Get the layout dictionary of the current database
            DBDictionary acLyDict = tr.GetObject(doc.Database.LayoutDictionaryId,
                                               OpenMode.ForRead) as DBDictionary;

            // The layout key is compared with "Model" ignoring case; the block is looked up only
            // once that layout is found.
            foreach (DBDictionaryEntry item in acLyDict)
            {
                if (String.Compare(item.Key, layoutName, true) == 0)
                {
                    BlockTable bt = tr.GetObject(doc.Database.BlockTableId, OpenMode.ForRead) as BlockTable;

                    // This call can return an erased id when only erased records carry the name;
                    // only IsNull is tested here.
                    var blockTableRecordId = GetNonErasedTableRecordId(tr, bt.Id, blkName);
                    if (blockTableRecordId.IsNull)
                    {
                        Drawing.WriteLine("Block " + blkName + " not in drawing.");
                        return null;
                    }

                    Layout lay = tr.GetObject(item.Value, OpenMode.ForWrite)
                              as Layout;

                    // The model space record is opened only to check that it exists; the new
                    // reference is not appended to it here.
                    BlockTableRecord btr = tr.GetObject(lay.BlockTableRecordId, OpenMode.ForWrite)
                                              as BlockTableRecord;

                    if (btr == null)
                        return null;

                    acBlkRef = new BlockReference(insertPt, blockTableRecordId);
                }
            }
            return acBlkRef;
        }

        /// <summary>
        /// Works on any symbol table given by its id, not only the block table. If the name's
        /// record is live, it is returned at once. If that record is erased, every live record is
        /// scanned for a name equal to Name ignoring case. When the scan finds nothing, the erased
        /// id is returned, and when the name is absent entirely, ObjectId.Null is returned, so
        /// callers must test both IsNull and IsErased.
        /// </summary>
        private static ObjectId GetNonErasedTableRecordId(Transaction tr, ObjectId TableId, string Name)
        {
            ObjectId tblRecId = ObjectId.Null;
            SymbolTable blkTbl = (SymbolTable)tr.GetObject(TableId, OpenMode.ForRead);

            if (blkTbl.Has(Name))
            {
                tblRecId = blkTbl[Name];
                if (!tblRecId.IsErased)
                    return tblRecId;

                foreach (ObjectId recId in blkTbl)
                {
                    if (recId.IsErased)
                        continue;
                    if (String.Compare(((SymbolTableRecord)tr.GetObject(recId, OpenMode.ForRead)).Name, Name, true) == 0)
                        return recId;
                }
            }
            return tblRecId;
        }

        /// <summary>
        /// If the block contains attributes, create attributes for the reference and return true, 
        /// else return false.
        /// </summary>
        private static bool CreateAttributesFromBlockDefinition(Transaction tr, ObjectId blkTblRecId, ObjectId blkRefId)
        {
            //Find if the block has attributes
            BlockReference acBlkRef = tr.GetObject(blkRefId, OpenMode.ForWrite)
                                      as BlockReference;

            // Overload for a reference known only by id; it opens the reference for write and
            // returns false if the id is not a BlockReference.
            if (acBlkRef == null)
                return false;

            return CreateAttributesFromBlockDefinition(tr, blkTblRecId, acBlkRef);
        }


        /// <summary>
        /// Returns false only when blkTblRecId does not open as a BlockTableRecord; it returns true
        /// even when the definition has no attribute definitions.
        /// </summary>
        private static bool CreateAttributesFromBlockDefinition(Transaction tr, ObjectId blkTblRecId, BlockReference blkRef)
        {
            //Find if the block has attributes
            BlockTableRecord blkTblRec = tr.GetObject(blkTblRecId, OpenMode.ForRead) as BlockTableRecord;

            if (blkTblRec == null)
                return false;

            // Tags already on the reference are collected first, so running this again on the same
            // reference adds no duplicates. Only definitions whose tag is missing get a new
            // AttributeReference. List.Contains compares the tags exactly, including case.
            if (blkTblRec.HasAttributeDefinitions)
            {
                // Get a list of already present attributes in the reference
                List<string> Tags = new List<string>();
                foreach (ObjectId oId in blkRef.AttributeCollection)
                {
                    AttributeReference aRef = tr.GetObject(oId, OpenMode.ForRead) as AttributeReference;
                    if (aRef != null)
                        Tags.Add(aRef.Tag);
                }

                // Append new attributes if they aren't already present
                foreach (ObjectId attId in blkTblRec)
                {
                    AttributeDefinition attDef = (tr.GetObject(attId, OpenMode.ForRead))
                                                  as AttributeDefinition;
                    if (attDef != null && !Tags.Contains(attDef.Tag))
                    {
                        AttributeReference attRef = new AttributeReference();
                        // BlockTransform places the new attribute according to the reference's own
                        // position, rotation and scale. This is why the reference is expected to
                        // be in the database already, as AddToModelSpace arranges.
                        attRef.SetAttributeFromBlock(attDef, blkRef.BlockTransform);
                        blkRef.AttributeCollection.AppendAttribute(attRef);

                        // The appended attribute is handed to the transaction so it is committed
                        // or rolled back together with its reference.
                        tr.AddNewlyCreatedDBObject(attRef, true);
                    }
                }
            }
            return true;
        }

        public static bool UpdateBlockAttributes(Transaction tr, ObjectId blockRefId, Dictionary<string, string> attributes)
        {
            // Sets the text of every attribute whose tag matches a dictionary key, comparing
            // ignoring case. Tags with no key and keys with no tag are left alone. It returns
            // false only for a missing document, an invalid or null id, an id that is not a
            // BlockReference, or a null dictionary. It returns true even when nothing matched.
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (doc == null)
                return false;

            if (blockRefId.IsNull || !blockRefId.IsValid)
                return false;

            BlockReference blkRef = tr.GetObject(blockRefId, OpenMode.ForWrite) as BlockReference;
            if (blkRef == null)
                return false;

            if (attributes == null)
                return false;

            foreach (ObjectId attId in blkRef.AttributeCollection)
            {
                AttributeReference attRef = tr.GetObject(attId, OpenMode.ForRead) as AttributeReference;
                // Every key is tested against every tag. If two keys differ only in case, both
                // match the same attribute and the value applied last is the one kept.
                foreach (var att in attributes)
                {
                    if (String.Equals(att.Key, attRef.Tag, StringComparison.OrdinalIgnoreCase))
                    {
                        // Attributes are opened for read first and upgraded to write only when a
                        // key matches, so unmatched attributes are never opened for write.
                        attRef.UpgradeOpen();
                        attRef.TextString = att.Value;

                        // AdjustAlignment recomputes the text position from its justification
                        // after the change. Blank values skip it, so an emptied attribute keeps
                        // its old position data.
                        if (!string.IsNullOrWhiteSpace(att.Value))
                            ((DBText)attRef).AdjustAlignment(doc.Database);
                    }
                }
            }

            return true;
        }


        #endregion

        #region Layerin ja kohteiden lisääminen mallipiirustukseen
        /// <summary>
        /// Luo, jos tarpeen layerin mallipiirustukseen 
        /// </summary>
        internal static ObjectId CreateLayer(string layerName, Transaction tr, int color)
        {
            // Returns the id of the layer named layerName, creating it when absent. An existing
            // layer is returned unchanged, so its colour is not reset to color. A new layer gets
            // ACI colour index color; for example, 7 as used by MoveToExtensionLayer. A null name,
            // or any exception during the lookup or creation, gives ObjectId.Null.
            if (layerName == null)
                return ObjectId.Null;

            Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;

            try
            {
                LayerTable layerTbl = tr.GetObject(db.LayerTableId, OpenMode.ForRead) as LayerTable;

                if (layerTbl.Has(layerName))
                    return layerTbl[layerName]; // it already exist

                LayerTableRecord layerRecord = new LayerTableRecord();

                layerRecord.Name = layerName;
                layerRecord.Color = Autodesk.AutoCAD.Colors.Color.FromColorIndex(ColorMethod.ByAci, (short)color);
                layerTbl.UpgradeOpen();
                ObjectId layerId = layerTbl.Add(layerRecord);

                // The new record is registered with the transaction after Add, so the layer exists
                // only if the caller commits.
                tr.AddNewlyCreatedDBObject(layerRecord, true);
                return layerId;
            }
            catch
            {
                Drawing.WriteLine("Failed creating layer '{0}'", layerName);
                return ObjectId.Null;
            }
        }

        /// <summary>
        /// Opens the object with openErased set to true, so an erased entity still reports its
        /// layer. It returns null when the id is not an Entity.
        /// </summary>
        internal static string GetLayerName(Transaction tr, ObjectId objId)
        {
            Entity ent = tr.GetObject(objId, OpenMode.ForRead, false, true) as Entity;

            if (ent == null)
            {
                return null;
            }

            return ent.Layer;
        }

        /// <summary>
        /// Appends ent to the model space of the active drawing, whichever space is current, and
        /// returns its new id; a null entity gives ObjectId.Null.
        /// </summary>
        internal static ObjectId AddToModelSpace(Transaction tr, ObjectId layerId, Entity ent)
        {
            if (ent == null)
                return ObjectId.Null;

            var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

            ObjectId blkId = SymbolUtilityServices.GetBlockModelSpaceId(doc.Database);
            BlockTableRecord block = tr.GetObject(blkId, OpenMode.ForWrite) as BlockTableRecord;
            // The layer is set only for a non-null, valid layerId. Otherwise the entity keeps
            // whatever layer it already has.
            if (!layerId.IsNull && layerId.IsValid)
                ent.SetLayerId(layerId, true);

            ObjectId id = block.AppendEntity(ent);
            // After this the transaction owns the entity, so it is disposed with the transaction
            // and vanishes if the transaction is not committed.
            tr.AddNewlyCreatedDBObject(ent, true);
            // A block reference gets its attributes once it is in the database.
            if (ent is BlockReference blkRef)
                CreateAttributesFromBlockDefinition(tr, blkRef.BlockTableRecord, blkRef);

            return id;
        }

        #endregion

        #region Kyselymetodeja käyttäjältä tarpeen mukaan

        /// <summary>
        /// Prefixes a newline so each message starts on its own command line; the values fill the
        /// placeholders in format.
        /// </summary>
        internal static void WriteLine(string format, params object[] values)
        {
            string s = "\n" + format;
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager
                .MdiActiveDocument.Editor.WriteMessage(s, values);
        }

        /// <summary>
        /// Same newline prefix for a ready-made message, passed to the editor without extra values.
        /// </summary>
        internal static void WriteLine(string text)
        {
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager
                .MdiActiveDocument.Editor.WriteMessage("\n" + text);
        }

        /// <summary>
        /// Kysyy käyttäjältä arvon.
        /// </summary>
        /// <param name="prompt">Kysymystä kuvaava teksti</param>
        /// <param name="defaultValue">Oletusarvo</param>
        internal static double? PromptForValue(string prompt, double defaultValue)
        {
            // The default is shown in the current culture. The answer goes through double.TryParse
            // with the current culture, and null is returned on cancel or unparseable text.
            string defValStr = defaultValue.ToString(System.Globalization.CultureInfo.CurrentCulture);

            // Returns null when there is no document, when the prompt is cancelled, or when the
            // answer does not parse as a number.
            double value;
            if (!double.TryParse(PromptForValue(prompt, defValStr), out value))
                return null;

            return value;
        }

        /// <summary>
        /// Returns null when there is no active document or the prompt ends with any status other
        /// than OK. AllowSpaces lets a space become part of the answer instead of ending the input.
        /// </summary>
        internal static string PromptForValue(string prompt, string defaultValue)
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (doc == null)
                return null;

            Editor ed = doc.Editor;
            PromptStringOptions opts = new PromptStringOptions(prompt);
            opts.AllowSpaces = true;
            opts.DefaultValue = defaultValue;
            opts.Message = prompt; // pyydetään normaali selite ja valinnat käyttäjältä
            PromptResult result = ed.GetString(opts);

            if (result.Status != PromptStatus.OK)
                return null;

            return result.StringResult;
        }

        /// <summary>
        /// Cancel covers both a missing document and a prompt that did not end with OK.
        /// </summary>
        internal enum ConfirmationStatus { Yes, No, Cancel };
        /// <summary>
        /// The prompt is shown with " K/E" appended, and the default answer is "K" or "E" depending
        /// on noIsDefault.
        /// </summary>
        internal static ConfirmationStatus AskForConfirmation(string prompt, bool noIsDefault = false)
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (doc == null)
                return ConfirmationStatus.Cancel;

            Editor ed = doc.Editor;
            PromptStringOptions opts = new PromptStringOptions(prompt + " K/E");
            opts.AllowSpaces = false;
            opts.DefaultValue = noIsDefault ? "E" : "K";
            PromptResult result = ed.GetString(opts);

            if (result.Status != PromptStatus.OK)
                return ConfirmationStatus.Cancel;

            // Only the first letter of the upper-cased answer against the default decides.
            // Anything that does not start with the default counts as the other answer. With
            // noIsDefault false (default "K"), "k" or "kyllä" gives Yes, while "e" or "x" gives
            // No. With noIsDefault true, answers starting with "E" give No and all others give
            // Yes.
            if (result.StringResult.ToUpper().StartsWith(opts.DefaultValue))
                return noIsDefault ? ConfirmationStatus.No : ConfirmationStatus.Yes;
            else
                return noIsDefault ? ConfirmationStatus.Yes : ConfirmationStatus.No;
        }

        /// <summary>
        /// Kysyy käyttäjältä objektien valintaa. Jos prompt on null, valitaan kaikki ObjectIDFilteriä vastaavat 
        /// ilman kysymistä.
        /// </summary>
        /// <param name="prompt">Kysymystä kuvaava teksti</param>
        internal static ObjectId[] SelectObjects(string prompt, string objectTypeFilter, string layerFilter = null)
        {
            // Builds a DXF selection filter: group code 0 matches the entity type, such as "LINE"
            // or "TEXT", and group code 8 matches the layer name; when both are given, both must
            // match. With a null prompt, SelectAll takes every matching entity in the drawing
            // without asking. Otherwise the prompt is written and the user selects interactively.
            // Exceptions and any status other than OK give null.
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (doc == null)
                return null;

            Editor ed = doc.Editor;

            // Create what we want to filter on the entities
            int cnt = layerFilter == null ? 1 : 2;
            TypedValue[] tv = new TypedValue[cnt];
            tv[0] = new TypedValue(0, objectTypeFilter);

            if (cnt > 1)
            {
                tv[1] = new TypedValue(8, layerFilter);
            }

            SelectionFilter filter = new SelectionFilter(tv);
            PromptSelectionResult psr = null;

            if (prompt != null)
                WriteLine(prompt);

            try
            {
                psr = prompt == null ? ed.SelectAll(filter) : ed.GetSelection(filter);
            }
            catch
            {
                return null;
            }

            if (psr == null || psr.Status != PromptStatus.OK)
                return null;
            else
                return psr.Value.GetObjectIds();
        }
        #endregion

        #region Mallipiirustuksen muokkausmetodeja

        /// <summary>
        /// Erottelee tekstit kannenkorkeuksista ynnä niitä edustavat linjat viivoista. 
        /// Poikkileikkaustekstit 'c 4,141' jäävät paikoilleen. Kannenkorkeustekstin ja -viivan muodostamaan ryhmään 
        /// kuulumattomat kohteet siirretään layeriin, jonka nimen perässä on '_c'.
        /// </summary>
        internal static int ChangeConnectionElevationsLayer(ObjectId[] markingObjIds, string layerName, Transaction tr)
        {
            // Works only on the given objects that lie on exactly layerName. Texts containing a
            // space are treated as cross-section texts and never moved; texts without one are
            // candidate elevation texts. Lines without an extension dictionary are candidate
            // branch lines, while lines that have one are ignored. Each candidate line is paired
            // with a text at its end point: cross-section texts are tried first, then elevation
            // texts. Unpaired lines and unpaired elevation texts move to layerName plus "_c", for
            // example "K" to "K_c", and the number moved is returned.
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (doc == null)
                return 0;

            HashSet<DBText> lonelyELevs = new HashSet<DBText>{ };
            HashSet<DBText> lonelyCrossesOrOther = new HashSet<DBText>{ };
            HashSet<Line> miscLines = new HashSet<Line>{ };

            // Arvoitujen (jos löytyy) kannenkorkeuksien teksti joukkoon mutta aluksi ilman omistajaa viivaa 
            HashSet<DBText> properCoverElevText = new HashSet<DBText>{ };

            foreach (var objId in markingObjIds)
            {
                Entity ent = tr.GetObject(objId, OpenMode.ForRead) as Entity;
                if (ent.Layer != layerName)
                    continue;

                if (ent is DBText)
                {
                    DBText text = ent as DBText;

                    // Putting cross-section texts in properCoverElevText as well means they are
                    // never picked up by the moving loops below.
                    if (text.TextString.Contains(" ")) // Tiettävästi vain Poikkileikkaustekstit_x sisältävät Space merkin
                    {
                        lonelyCrossesOrOther.Add(text);
                        properCoverElevText.Add(text);
                    }
                    else
                        lonelyELevs.Add(text);
                }

                else if (ent is Line)
                {
                    Line line = ent as Line;
                    var extDict = line.ExtensionDictionary;

                    if (extDict.IsNull)
                        miscLines.Add(line);
                }
            }


            var branchLinesWPairs = new HashSet<Line>{ };

            foreach (var line in miscLines)
            {
                var endPoint = line.EndPoint;

                bool foundPair = false;
                foreach (var text in lonelyCrossesOrOther)
                {
                    if (IsCoverElevBranch(line, text))
                    {
                        branchLinesWPairs.Add(line);
                        foundPair = true;
                        break;
                    }
                }

                // An elevation text is tried only when no cross-section text claimed the line.
                // Several lines can pair with the same elevation text, because a paired text is
                // not removed from the candidates.
                if (!foundPair)
                {
                    foreach (var text in lonelyELevs)
                    {
                        if (IsCoverElevBranch(line, text))
                        {
                            properCoverElevText.Add(text);
                            branchLinesWPairs.Add(line);
                            break;
                        }
                    }
                }
            }

            int retVal = 0;
            string extStr = "_c";

            foreach (var orphan in miscLines)
            {
                if (branchLinesWPairs.Contains(orphan))
                    continue;

                // Entities were opened for read while being sorted, so each one is upgraded before
                // its layer changes.
                orphan.UpgradeOpen();
                if (MoveToExtensionLayer(tr, orphan, extStr))
                    ++retVal;
            }

            foreach (var text in lonelyELevs)
            {
                if (properCoverElevText.Contains(text))
                    continue;

                text.UpgradeOpen();
                if (MoveToExtensionLayer(tr, text, extStr))
                    ++retVal;
            }

            return retVal;
        }

        /// <summary>
        /// Moves ent to the layer named by its current layer plus the extension, creating that
        /// layer with ACI colour 7 when absent. It returns true in every case, so the caller's
        /// count includes every entity passed in.
        /// </summary>
        internal static bool MoveToExtensionLayer(Transaction tr, Entity ent, string layerNameExtension)
        {
            ObjectId layerId = CreateLayer(ent.Layer + layerNameExtension, tr, 7);
            ent.LayerId = layerId;
            return true;
        }

        /// <summary>
        /// A text belongs to a line when its alignment point is within 0.0001 of the line's end
        /// point in 3D. Its rotation must also run along the line, within 0.1 rad either way, or
        /// exactly against it within the same tolerance. For example, take a line from (0,0) to
        /// (10,0) and a text at (10,0). Rotation 0 or π passes, but π/2 fails. Only the XY
        /// direction of the line counts; its Z change is ignored.
        /// </summary>
        internal static bool IsCoverElevBranch(Line line, DBText text)
        {
            double eps2d = 0.0001; // Toleranssi kirjaimissa

            // Alkuehdot linjan ja tekstin suhteellisesta paikasta:
            if (text.AlignmentPoint.DistanceTo(line.EndPoint) > eps2d) 
                return false; // Teksti ei ole linjan päässä

            var eps2dAngle = 0.1; // radiaaneja



            var entTxtUV = new Vector2d(1, 0).RotateBy(text.Rotation);
            var rot = (line.EndPoint.AsPoint2d() - line.StartPoint.AsPoint2d());

            // Teksti suunnassa (1) tai (2)
            // 1)
            bool theDrillWay = (Math.Abs(rot.GetAngleTo(entTxtUV)) < eps2dAngle);
            // 2)
            bool theReallyGeologyDrillway = (Math.Abs((rot.RotateBy(Math.PI)).GetAngleTo(entTxtUV)) < eps2dAngle);

            return theDrillWay || theReallyGeologyDrillway;
        }

        /// <summary>
        /// Kysyy käyttäjältä pisteen.
        /// </summary>
        /// <param name="prompt">Kysymystä kuvaava teksti</param>
        internal static Point2d? PickPoint(string prompt, Point2d basePt)
        {
            // AllowNone lets the user press Enter; that status, like a cancel, prints a message
            // and gives null. The dashed rubber band starts from basePt with Z set to 0. The point
            // from GetPoint is returned without the UCS transform that PickEntity applies, and its
            // Z is dropped.
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application
                .DocumentManager.MdiActiveDocument.Editor;

            PromptPointOptions ppo = new PromptPointOptions(prompt);
            ppo.AllowNone = true;
            ppo.UseBasePoint = true;
            ppo.BasePoint = basePt.AsPoint3d();
            ppo.UseDashedLine = true;
            ppo.Message = prompt; // pyydetään normaali selite ja valinnat käyttäjältä
            PromptPointResult pr = ed.GetPoint(ppo);

            if (pr.Status != PromptStatus.OK)
            {
                Drawing.WriteLine("Ei osoitettu pistettä.");
                return null;
            }
            else
                return pr.Value.AsPoint2d();
        }

        /// <summary>
        /// Kysyy käyttäjältä objektin ja palauttaa sen. 
        /// </summary>
        /// <param name="prompt">Kysymystä kuvaava teksti</param>
        internal static ObjectId PickEntity(string prompt)
        {
            // Convenience overload for callers that need only the entity.
            Point3d pickedPoint;

            return PickEntity(prompt, out pickedPoint);
        }

        internal static ObjectId PickEntity(string prompt, out Point3d pickedPoint)
        {
            // The out point is set to the origin first, so it has a value on every early return.
            // Those returns give ObjectId.Null for a missing document, an exception, or a
            // cancelled pick.
            pickedPoint = new Point3d();
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (doc == null)
                return ObjectId.Null;

            Editor ed = doc.Editor;

            PromptEntityResult ber = null;

            try
            {
                ber = ed.GetEntity(prompt);
            }
            catch
            {
                return ObjectId.Null;
            }

            if (ber == null || ber.Status != PromptStatus.OK)
                return ObjectId.Null;

            // The picked point arrives in UCS coordinates, so it is transformed by the current UCS
            // matrix into world coordinates to match the curve geometry.
            pickedPoint = ber.PickedPoint.TransformBy(ed.CurrentUserCoordinateSystem);
            return ber.ObjectId;
        }

        internal static PointOnCurve GetPointOnCurve(Curve curve, Point3d pickedPoint)
        {

            // Projects the picked point onto the curve along the current view direction. In a
            // rotated 3D view this finds the spot on the curve that lay under the cursor, not the
            // nearest point in plan. With extend set to false, the result stays on the curve
            // itself.
            Vector3d viewVector;
            using (var view = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.GetCurrentView())
            {
                viewVector = view.ViewDirection;
            }

            Point3d pointOnCurve = curve.GetClosestPointTo(pickedPoint, viewVector, false);
            return new PointOnCurve(curve, pointOnCurve);
        }

        /// <summary>
        /// Returns null, with a message, when nothing was picked or the picked entity is not a
        /// Curve.
        /// </summary>
        internal static PointOnCurve PickPointOnCurve(Transaction tr, string pickCurvePrompt)
        {
            Point3d pickedPoint;
            ObjectId entId = PickEntity(pickCurvePrompt, out pickedPoint);

            if (entId.IsNull)
            {
                Drawing.WriteLine("Ei osoitettu kohdetta.");
                return null;
            }

            Curve curve = tr.GetObject(entId, OpenMode.ForRead) as Curve;

            if (curve == null)
            {
                Drawing.WriteLine("Osoitettu kohde ei ollut viivakohde.");
                return null;
            }

            return GetPointOnCurve(curve, pickedPoint);
        }

        /// <summary>
        /// Removes the segment nearest the picked point. A line or polyline with exactly two
        /// vertices is erased whole. For more vertices, the parts before and after the segment are
        /// redrawn as new polylines and the original is erased. Returns false when there are fewer
        /// than two vertices, which includes unsupported entity types, or when neither part could
        /// be drawn.
        /// </summary>
        internal static bool RemoveSegmentAtPoint(Entity ent, Transaction tr, Point3d pickedPoint)
        {
            bool isClosed;
            Point3dCollection vertices = GetVertices(ent, tr, out isClosed);

            if (vertices.Count < 2)
            {
                Drawing.WriteLine("Less than 2 points in polyline.");
                return false;
            }

            if (vertices.Count > 2)
            {
                PointOnCurve poc = GetPointOnCurve(ent as Curve, pickedPoint);
                // 9e99 serves as "no segment measured yet"; the strict comparison below keeps the
                // earlier segment on a tie.
                double minDist = 9e99;
                int i = 0;
                int segStartNo = 0;
                Point3d? lastPt = null;
                foreach (Point3d v in vertices)
                {

                    if (lastPt != null)
                    {
                        double dist = new LineSegment3d(lastPt.Value, v).GetDistanceTo(poc.Pt3d);
                        if (dist < minDist)
                        {
                            minDist = dist;
                            // segStartNo is the index of the far vertex of the nearest segment.
                            // For example, with vertices v0..v4 and nearest segment v1–v2,
                            // segStartNo is 2.
                            segStartNo = i;
                        }
                    }
                    i++;
                    lastPt = v;
                }

                bool isClosedPolyline = ent.IsClosedPolyline();

                // When the closing segment from the last vertex back to v0 is nearest, the
                // polyline is only opened. It is kept and not erased, and the method returns true.
                if (isClosedPolyline && new LineSegment3d(vertices[0], lastPt.Value).GetDistanceTo(poc.Pt3d) < minDist)
                {
                    ent.UpgradeOpen();
                    ent.SetClosed(false);
                    return true;
                }

                Point3dCollection cluster2 = new Point3dCollection();

                // Continuing the example, cluster2 takes v0,v1 and cluster1 takes v2,v3,v4, so the
                // gap falls exactly at the removed segment.
                for (int k = 0; k < segStartNo; k++)
                    cluster2.Add(vertices[k]);

                Point3dCollection cluster1 = new Point3dCollection();

                for (int k = segStartNo; k < vertices.Count; k++)
                    cluster1.Add(vertices[k]);

                // For a closed polyline, v0 is appended to cluster1 so the closing segment
                // survives in the second piece. For example, closed v0..v3 with v1–v2 removed
                // gives v0,v1 and v2,v3,v0. When the removed segment is the last regular one,
                // cluster1 holds a single vertex. For closed v0..v3 with v2–v3 removed, v3 is put
                // in front of cluster2 instead, giving one piece v3,v0,v1,v2.
                if (isClosedPolyline)
                {
                    if (cluster1.Count == 1)// vältetään kahden pisteen viivaketjut, jotka jo alunperin olivat suljettu, tarvittaessa
                        cluster2.Insert(0, vertices[vertices.Count - 1]);
                    else
                        cluster1.Add(vertices[0]);
                }

                ObjectId id1 = ObjectId.Null;
                ObjectId id2 = ObjectId.Null;

                // Each piece takes its layer and colour index from ent. Pieces cut from a
                // Polyline3d stay 3D polylines, while all others become lightweight polylines at
                // elevation 0.
                if (cluster2.Count > 1)
                    id1 = DrawPolyline(tr, ent, cluster2);

                if (cluster1.Count > 1)
                    id2 = DrawPolyline(tr, ent, cluster1);

                if (id1.IsNull && id2.IsNull)
                {
                    Drawing.WriteLine("Error in splitting polyline.");
                    return false;
                }
            }

            ent.UpgradeOpen();
            ent.Erase();
            return true;
        }

        /// <summary>
        /// Palauttaa tunnetun viivakohteen verteksit
        /// </summary>
        internal static Point3dCollection GetVertices(Entity ent, Transaction tr, out bool isClosed)
        {
            // Line gives its two end points. A lightweight Polyline gives each vertex with its
            // elevation. Polyline2d gives only simple and spline control vertices, so curve-fit
            // and spline-fit vertices are skipped. Polyline3d gives only simple vertices. Any
            // other entity gives an empty collection with isClosed false.
            Point3dCollection coll = new Point3dCollection();
            isClosed = false;

            if (ent is Line)
            {
                var p = ent as Line;
                coll.Add(p.StartPoint);
                coll.Add(p.EndPoint);
            }
            else if (ent is Polyline)
            {
                var polyline3d = ent as Polyline;
                isClosed = polyline3d.Closed;

                for (int i = 0; i < polyline3d.NumberOfVertices; i++)
                {
                    coll.Add(polyline3d.GetPoint3dAt(i));
                }
            }
            else if (ent is Polyline2d)
            {
                Polyline2d polyline2d = (ent as Polyline2d);
                isClosed = polyline2d.Closed;
                foreach (ObjectId id in polyline2d)
                {
                    Vertex2d v = tr.GetObject(id, OpenMode.ForRead) as Vertex2d;
                    if (v.VertexType == Vertex2dType.SimpleVertex || v.VertexType == Vertex2dType.SplineControlVertex)
                    {
                        // A vertex Z whose absolute value is at most 0.001 is treated as unset and
                        // replaced by the polyline's elevation. For example, Z 0.0005 becomes the
                        // elevation, while Z 2.0 is kept.
                        double elevatio = Math.Abs(v.Position.Z) > 0.001 ? v.Position.Z : polyline2d.Elevation;

                        coll.Add(new Point3d(v.Position.X, v.Position.Y, elevatio));
                    }
                }
            }
            else if (ent is Polyline3d)
            {
                var polyline3d = ent as Polyline3d;
                isClosed = polyline3d.Closed;

                foreach (ObjectId id in polyline3d)
                {
                    PolylineVertex3d vertex = tr.GetObject(id, OpenMode.ForRead) as PolylineVertex3d;
                    if (vertex.VertexType == Vertex3dType.SimpleVertex)
                    {
                        coll.Add(vertex.Position);
                    }
                }
            }

            return coll;
        }



        internal static ObjectId Draw3DPolyline(Transaction tr, Entity sourceEntity, Point3dCollection vertices, bool isClosed)
        {
            // Creates a simple 3D polyline through the vertices and copies colour, linetype and
            // its scale, xdata and lineweight from the source. The layer comes from the source
            // through AddToModelSpace. A null source gives ObjectId.Null.
            if (sourceEntity == null)
                return ObjectId.Null;

            Polyline3d poly = new Polyline3d(Poly3dType.SimplePoly, vertices, false);
            poly.Color = sourceEntity.Color;
            poly.ColorIndex = sourceEntity.ColorIndex;
            poly.LinetypeId = sourceEntity.LinetypeId;
            poly.LinetypeScale = sourceEntity.LinetypeScale;
            poly.XData = sourceEntity.XData;
            poly.LineWeight = sourceEntity.LineWeight;

            poly.Closed = isClosed;

            return AddToModelSpace(tr, sourceEntity.LayerId, poly);
        }

        /// <summary>
        /// Piirtää annetuista pisteistä polylinen. Kopioi värin ja layerin annetusta entiteetistä
        /// </summary>
        internal static ObjectId DrawPolyline(Transaction tr, Entity sourceEntity, Point3dCollection vertices, bool isClosed = false, bool force2d = false)
        {
            // A Polyline3d source keeps its 3D vertices unless force2d is set. Every other source
            // is flattened to XY, and only its layer and colour index are carried over.
            if (!force2d && sourceEntity is Polyline3d)
                return Draw3DPolyline(tr, sourceEntity, vertices, isClosed);

            List<Point2d> vecsConv = new List<Point2d>(vertices.Count);

            foreach (Point3d v in vertices)
            {
                vecsConv.Add(v.AsPoint2d());
            }

            ObjectId layerId = sourceEntity.LayerId;
            int colorIndex = sourceEntity.ColorIndex;

            return DrawPolyline(tr, layerId, vecsConv, colorIndex, isClosed: isClosed);
        }

        internal static ObjectId DrawPolyline(Transaction tr, ObjectId layerId, List<Point2d> vertices, int colorIndex = 256, double elevation = 0, bool isClosed = false)
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            // Vertices are added in list order with zero bulge and width, so every segment is
            // straight. The default colour index 256 means ByLayer, and elevation lifts the whole
            // polyline.
            Polyline polyline = new Polyline(vertices.Count);

            int n = 0;
            foreach (var v in vertices)
            {
                polyline.AddVertexAt(n++, new Point2d(v.X, v.Y), 0, 0, 0);
            }

            polyline.ColorIndex = colorIndex;
            polyline.Elevation = elevation;
            polyline.Closed = isClosed;

            return AddToModelSpace(tr, layerId, polyline);
        }

        /// <summary>
        /// Lisää suuntanuolen annettujen pisteiden väliin annettuun Layeriin.
        /// </summary>
        internal static ObjectId InsertArrow(Transaction tr, ObjectId layerId, Point3d pt1, Point3d pt2)
        {
            // The arrow is the block "krli01", imported from the installation's sym folder on
            // first use.
            string symbolName = "krli01";
            string symbolPath = Path.Combine(Settings.GARNOTROInstallDir, "base", "gardavia", "sym");

            if (!CreateSymbol(tr, symbolName, symbolPath))
                return ObjectId.Null;

            Vector3d figcrdRltv = pt2 - pt1;
            // The block sits at the midpoint of pt1–pt2.
            Point3d symPt = pt1 + (figcrdRltv / 2.0);

            BlockReference blkRef = InsertBlock(tr, symbolName, symPt);

            if (blkRef == null)
                return ObjectId.Null;

            // Rotation is the plan angle from pt1 to pt2, turned by π when pt2 is more than 1e-5
            // higher. Either way the block faces the lower end. For example, pt1 (0,0,5) and pt2
            // (10,0,3) give 0, and pt1 (0,0,3) and pt2 (10,0,5) give π. Equal heights face pt2.
            double dwgangle = (pt2.AsPoint2d() - pt1.AsPoint2d()).Angle;

            if (pt2.Z > pt1.Z + 1e-5)
                dwgangle += Math.PI;

            blkRef.Rotation = dwgangle;
            // Adding the reference through AddToModelSpace is what gives it its attribute
            // references.
            return AddToModelSpace(tr, layerId, blkRef);
        }

        internal static ObjectId DrawArrow(Transaction tr, ObjectId layerId, Point3d pt1, Point3d pt2)
        {
            // Draws a three-point chevron with 2-unit arms at the midpoint of pt1–pt2, at the
            // midpoint's Z and ByLayer colour. As in InsertArrow, its tip points toward the lower
            // end.
            Vector3d figcrdRltv = pt2 - pt1;
            Point3d figcrd = pt1 + (figcrdRltv / 2.0);

            Point2d punkki = figcrd.AsPoint2d();
            double dwgangle = (pt2.AsPoint2d() - pt1.AsPoint2d()).Angle;
            double arwang = System.Math.PI / 6.0;

            // Tasasuuntaiselle nuolen kulma = pi - 30 deg
            if (figcrdRltv.Z < 0.0001)
                arwang = System.Math.PI - arwang;

            double arwLen = 2; // pituus viivasegmenttien alkupisteistä nuolen kuvastoviivojen päätepisteisiin
            Vector2d figcrdRLen = new Vector2d(arwLen, 0.0);

            var arwPts = new List<Point2d> { };
            arwPts.Add(punkki + figcrdRLen.RotateBy(dwgangle - arwang));
            arwPts.Add(punkki); // nuolen keskipiste
            arwPts.Add(punkki + figcrdRLen.RotateBy(dwgangle + arwang));

            return DrawPolyline(tr, layerId, arwPts, elevation: figcrd.Z);
        }

        /// <summary>
        /// Lisää ympyränkaaren mallipiirustukseen annetulla keskipisteellä, säteellä ja kulmilla annettuun Layeriin.
        /// </summary>
        internal static ObjectId DrawArc(Transaction tr, ObjectId layerId, Point2d centerPt, double radius, double startAngle, double endAngle)
        {
            // The arc lies at Z 0, and its angles are in radians, running counterclockwise from
            // startAngle to endAngle. Its colour is fixed to ACI 2 rather than ByLayer.
            var arc = new Arc(new Point3d(centerPt.X, centerPt.Y, 0.0), radius, startAngle, endAngle);
            arc.ColorIndex = 2;

            return AddToModelSpace(tr, layerId, arc);
        }

        internal static ObjectId DrawLine(Transaction tr, ObjectId layerId, Point2d pt1, Point2d pt2, int colorIndex = 256)
        {
            // The 2D points become 3D points with Z 0.
            return DrawLine(tr, layerId, pt1.AsPoint3d(), pt2.AsPoint3d(), colorIndex);
        }

        internal static ObjectId DrawLine(Transaction tr, ObjectId layerId, Point3d pt1, Point3d pt2, int colorIndex = 256)
        {
            // The default colour index 256 keeps the line ByLayer.
            Line line = new Line(pt1, pt2);
            line.ColorIndex = colorIndex;
            return AddToModelSpace(tr, layerId, line);
        }
        #endregion

        #region Erottelu


        internal static void EraseObjects(string markingTypePromptText, string objectTypeFilter, string layerFilter)
        {
            // Always prompts, since a non-null prompt is passed, for entities matching the type
            // and layer filters, then erases them all in its own transaction. If the selection
            // yields nothing, a message is printed and nothing changes.
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (doc == null)
                return;

            ObjectId[] ids = SelectObjects("Valitse poistettavat " + markingTypePromptText + " : ", objectTypeFilter, layerFilter);

            if (ids == null)
            {
                Drawing.WriteLine("Ei valittu poistettavia kohteita.");
                return;
            }

            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                int n = 0;
                foreach (var id in ids)
                {
                    Entity ent = tr.GetObject(id, OpenMode.ForWrite) as Entity;
                    ent.Erase();
                    ++n;
                }

                // The count is reported only after the commit, so the message reflects erasures
                // that were actually saved to the drawing.
                tr.Commit();
                WriteLine("Poistettiin " + n.ToString() + " kohdetta.");
            }

        }
    }
    #endregion
}
