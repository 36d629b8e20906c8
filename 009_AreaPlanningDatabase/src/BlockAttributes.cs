/*
 * Keeps the attribute values and extended-data identifiers of one info block reference in the
 * active AutoCAD drawing, and moves them between an in-memory dictionary and the drawing. A caller
 * first gets a block, either by inserting a new one or by selecting or reading an existing one,
 * and that sets BlockId. Inserting prompts for a point, creates the layer and loads the block
 * definition from a .dwg file when the drawing lacks them. Update later writes the dictionary back
 * to the attribute references and xdata, and EraseBlock removes the reference. Keys in
 * AttributeList are lower-cased by SetValue, and several tags hold an index into a value table
 * instead of text, which AttributeValues and GetIndexedValue resolve.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using System.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace AreaPlanningDatabase
{
    public class BlockAttributes
    {
        public Dictionary<string, string> AttributeValues
        {
            get
            {
                // Builds a copy in which each indexed tag is replaced by the table entry at its
                // stored index, e.g. "kaavanvaihe" = "2" becomes PlanDatabase.planPhases[2]; a
                // value of "-1" (nothing chosen) and every non-indexed tag pass through unchanged.
                var result = AttributeList.ToDictionary(x => x.Key, x =>
                {
                    if (indexedAttributes.TryGetValue(x.Key, out var values) && x.Value != "-1")
                    {
                        return values[int.Parse(x.Value)];
                    }

                    return x.Value;
                });
                return result;
            }
        }
        /// <summary>
        /// Keys are lower-cased attribute tags when written through SetValue, and values are the
        /// raw attribute texts; for indexed tags the text is a zero-based index, with "-1" meaning
        /// unset.
        /// </summary>
        public Dictionary<string, string> AttributeList { get; set; } = new Dictionary<string, string>();
        /// <summary>
        /// Stays null until InsertBlock, Read or SelectBlock succeeds, and EraseBlock resets it;
        /// Update and BlockPosition return early while it is null.
        /// </summary>
        public ObjectId BlockId { get; private set; } = ObjectId.Null;
        public string ObjectIdentifier { get; private set; } 
        public string GmlId { get; set; }
        public string PlannerObjectIdentifier { get; private set; }
        public string PlannerGmlId { get; set; }
        /// <summary>
        /// Opens the reference in a short read transaction on every access, so it reflects moves
        /// made in the drawing; gives (0,0) when no block is held or the id does not open as a
        /// BlockReference.
        /// </summary>
        public Point2d BlockPosition
        {
            get
            {
                Point2d result = new Point2d(0, 0);
                if (BlockId == ObjectId.Null)
                    return result;
                using (Transaction tr = Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
                {
                    // Opened even when it lies on a locked layer; the Z coordinate is dropped.
                    if (tr.GetObject(BlockId, OpenMode.ForRead, false, true) is BlockReference bRef)
                        result = new Point2d(bRef.Position.X, bRef.Position.Y);
                    tr.Commit();
                }

                return result;
            }
        }

        private string InfoBlockTooltipText { get; set; } = "Kaavan infosymboli";

        public static string InfoBlockLayer { get; set; } = "K00211TGL";
        public static string UndergroundStatusTag { get; set; } = "undergroundStatus";
        public static string LegalityStatusTag { get; set; } = "legalityStatus";

        /// <summary>
        /// Maps each tag whose stored value is an index to the array that index points into; lookup
        /// ignores case, so the mixed-case status tags still match the lower-cased keys that
        /// SetValue stores.
        /// </summary>
        private Dictionary<string, string[]> indexedAttributes = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase)
        {
            { "kaavatyyppi", PlanDatabase.planTypes },
            { "kieli1", PlanDatabase.languageValues },
            { "kieli2", PlanDatabase.languageValues },
            { "kaavanvaihe", PlanDatabase.planPhases },
            { "kaavamaarayskirjasto", PlanDatabase.regulationCollections },
            { UndergroundStatusTag, PlanDatabase.undergroundStatuses },
            { LegalityStatusTag, PlanDatabase.legalityStatuses },
            };

        /// <summary>
        /// Returns false without touching the drawing when no valid id is held; otherwise erases
        /// the reference if it is still live. BlockId is cleared in both cases.
        /// </summary>
        public bool EraseBlock()
        {
            if (BlockId.IsNull || !BlockId.IsValid)
            {
                BlockId = ObjectId.Null;
                return false;
            }
            using (Transaction tr = Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
            {
                // Opened with erased objects allowed, so an already erased reference comes back
                // and is skipped instead of failing to open.
                DBObject dBObject = tr.GetObject(BlockId, OpenMode.ForWrite, true, true);
                if (dBObject != null && dBObject.IsErased == false)
                {
                    dBObject.Erase();
                }
                tr.Commit();
            }
            BlockId = ObjectId.Null;
            return true;
        }

        /// <summary>
        /// Asks the user for a point, then runs the transactional overload in its own transaction
        /// and commits only when that overload reports success, so a failed block load leaves the
        /// drawing unchanged.
        /// </summary>
        public bool InsertBlock(string positionPrompt)
        {
            Editor acDocEditor = Application.DocumentManager.MdiActiveDocument.Editor;
            PromptPointResult point = null;
            try
            {
                point = acDocEditor.GetPoint(positionPrompt);
            }
            catch
            {
                // Any exception from the point prompt is reported and treated as no point given.
                acDocEditor.WriteMessage("Ei osoitettu pistettä.");
                return false;
            }

            // A cancelled or otherwise unfinished prompt returns false before any transaction
            // starts.
            if (point.Status != PromptStatus.OK)
            {
                return false;
            }
            Point3d insPt = point.Value;

            // Start a transaction
            using (Transaction tr = Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
            {
                if (InsertBlock(tr, new Point2d(insPt.X, insPt.Y)))
                {
                    tr.Commit();
                    return true;
                }
                tr.Abort();
                return false;
            }
        }

        /// <summary>
        /// Works inside the caller's transaction, which the caller must commit. It ensures the info
        /// layer exists, takes the block definition by name or imports it from apinfo.dwg under
        /// GARNOTRODatabase.RootDirectory, then appends a reference scaled uniformly by scale to
        /// model space with its attribute references and a tooltip hyperlink. The result reports
        /// only whether loading the definition failed.
        /// </summary>
        public bool InsertBlock(Transaction tr, Point2d insPt, double scale = 1)
        {
            Editor acDocEditor = Application.DocumentManager.MdiActiveDocument.Editor;
            Database acCurDb = Application.DocumentManager.MdiActiveDocument.Database;
            bool blockLoadingSucceeded = true;

            // Open the Layer table for read
            LayerTable acLyrTbl;
            acLyrTbl = tr.GetObject(acCurDb.LayerTableId, OpenMode.ForRead) as LayerTable;

            // The layer is created on first use, with the tooltip text as its description.
            if (!acLyrTbl.Has(InfoBlockLayer))
            {
                LayerTableRecord acLyrTblRec = new LayerTableRecord();
                acLyrTblRec.Name = InfoBlockLayer;
                acLyrTblRec.Description = InfoBlockTooltipText;

                // Open the Layer table for write
                acLyrTbl.UpgradeOpen();
                acLyrTbl.Add(acLyrTblRec);
                tr.AddNewlyCreatedDBObject(acLyrTblRec, true);
            }

            #region Insert block
            string bName = System.IO.Path.Combine(GARNOTRODatabase.RootDirectory, "base", "kaava", "sym", "apinfo.dwg");
            // The block name comes from the file part of the path, e.g. "apinfo" for apinfo.dwg.
            string name = SymbolUtilityServices.GetBlockNameFromInsertPathName(bName);

            // Open the Block table record for read
            BlockTable acBlkTbl;
            acBlkTbl = tr.GetObject(acCurDb.BlockTableId, OpenMode.ForRead) as BlockTable;
            ObjectId blockId = ObjectId.Null;
            try
            {
                // The block table indexer throws when the name is absent; the catch branch takes
                // that as the signal to import the definition from the file.
                blockId = acBlkTbl[name];
            }
            catch
            {
                // A side database without default objects receives the file, read with read
                // sharing; it is disposed once Insert has copied the definition into the current
                // drawing.
                Database blockDb = new Database(false, true);
                try
                {
                    blockDb.ReadDwgFile((string)bName, System.IO.FileShare.Read, true, "");
                    blockId = acCurDb.Insert(name, blockDb, false);
                }
                catch
                {
                    acDocEditor.WriteMessage("Failed inserting block " + bName + " to dwg.");
                    blockLoadingSucceeded = false;
                }
                blockDb.Dispose();
            }
            // The reference is built only when a definition id was obtained, either from the table
            // or from the import.
            if (!blockId.IsNull && blockId.IsValid)
            {
                BlockReference acBlkRef = new BlockReference(new Point3d(insPt.X, insPt.Y, 0), blockId);
                acBlkRef.SetDatabaseDefaults();
                acBlkRef.Layer = InfoBlockLayer;
                acBlkRef.ScaleFactors = new Scale3d(scale, scale, scale);

                // Open the Block table record Model space for write
                BlockTableRecord acBlkTblRec;
                acBlkTblRec = tr.GetObject(acBlkTbl[BlockTableRecord.ModelSpace],
                                                OpenMode.ForWrite) as BlockTableRecord;

                // Add the new object to the block table record and the transaction
                acBlkTblRec.AppendEntity(acBlkRef);
                tr.AddNewlyCreatedDBObject(acBlkRef, true);
                // BlockId is set here, before the caller decides whether to commit.
                BlockId = acBlkRef.Id;

                // Enhance block attributes
                BlockTableRecord br = tr.GetObject(acBlkRef.BlockTableRecord, OpenMode.ForRead) as BlockTableRecord;
                // A new BlockReference gets no attribute references by itself; each attribute
                // definition is copied with the block transform so its position and scale follow
                // the reference.
                if (br.HasAttributeDefinitions)
                {
                    BlockTableRecordEnumerator blockTableRecordEnumerator = br.GetEnumerator();
                    while (blockTableRecordEnumerator.MoveNext())
                    {
                        DBObject dBObject = tr.GetObject(blockTableRecordEnumerator.Current, OpenMode.ForRead);
                        if (dBObject is AttributeDefinition attDef)
                        {
                            AttributeReference attRef = new AttributeReference();
                            attRef.SetAttributeFromBlock(attDef, acBlkRef.BlockTransform);
                            acBlkRef.AttributeCollection.AppendAttribute(attRef);
                            tr.AddNewlyCreatedDBObject(attRef, true);
                        }
                    }
                }

                // Add hyperlink to hover the tooltip in Autocad
                HyperLink hyperLink = new HyperLink();
                // The hyperlink carries only a description, which AutoCAD shows as a tooltip when
                // the cursor hovers over the block.
                hyperLink.Description = InfoBlockTooltipText;

                acBlkRef.Hyperlinks.Add(hyperLink);
            }
            
            if (blockLoadingSucceeded)
                return true;
            else 
                return false;

            #endregion
        }

        /// <summary>
        /// Lets the user pick a single BlockReference through DwgSelection; a null id, meaning
        /// nothing was picked, returns false, otherwise the block is loaded through Read.
        /// </summary>
        public bool SelectBlock(string prompt)
        {
            DwgSelection dwgSelection = new DwgSelection();
            ObjectId blockId = dwgSelection.Select(prompt, RXObject.GetClass(typeof(BlockReference)));
            if (blockId.IsNull)
            {
                return false;
            }
            return Read(blockId);
        }

        /// <summary>
        /// Fills AttributeList from the block's attribute references and takes identifiers from the
        /// xdata pairs that DwgSelection.GetXData returns, then stores the id. Tags present on the
        /// block overwrite existing entries, while keys not on this block stay in the dictionary.
        /// </summary>
        public bool Read(ObjectId blockId)
        {
            if (blockId.IsNull)
                return false;
            if (!blockId.IsValid)
                return false;
            using (Transaction tr = Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
            {
                BlockReference br = tr.GetObject(blockId, OpenMode.ForRead, false, true) as BlockReference;
                foreach (ObjectId attId in br.AttributeCollection)
                {
                    if (tr.GetObject(attId, OpenMode.ForRead, false, true) is AttributeReference att)
                    {
                        SetValue(att.Tag, att.TextString);
                    }
                }
                // The status values from xdata go into AttributeList through SetValue, so they
                // overwrite any attribute of the same tag read in the loop above.
                foreach (var record in DwgSelection.GetXData(br))
                {
                    if (record.Key == "objectIdentifier")
                    {
                        ObjectIdentifier = record.Value;
                    }
                    if (record.Key == "gmlId")
                    {
                        GmlId = record.Value;
                    }
                    if (record.Key == "plannerObjectIdentifier")
                    {
                        PlannerObjectIdentifier = record.Value;
                    }
                    if (record.Key == "plannerGmlId")
                    {
                        PlannerGmlId = record.Value;
                    }
                    if (record.Key == UndergroundStatusTag)
                    {
                        SetValue(UndergroundStatusTag, record.Value);
                    }
                    if (record.Key == LegalityStatusTag)
                    {
                        SetValue(LegalityStatusTag, record.Value);
                    }
                }
                tr.Commit();
            }
            // BlockId is assigned only after reading has finished.
            this.BlockId = blockId;
            return true;
        }

        /// <summary>
        /// Looks up the lower-cased tag and returns "" when it is missing; reading "kaavanlaatija"
        /// also refreshes PlannerGmlId from the stored planner value.
        /// </summary>
        public string GetValue(string tag)
        {
            if (AttributeList.TryGetValue(tag.ToLower(), out var val))
            {
                if (tag == "kaavanlaatija")
                {
                    PlannerGmlId = GetPlannerGmlId(val);
                }
                return val;
            }
            return "";
        }

        public string GetPlannerGmlId(string planner)
        {
            // Spaces become underscores after the prefix, e.g. "A B" gives "planner-A_B".
            return "planner-" + planner.Replace(' ', '_');
        }

        /// <summary>
        /// Returns the list entry at the stored index, or null when the value is not an integer or
        /// lies outside the list, which includes "-1"; e.g. "1" with a three-item list returns item
        /// 1.
        /// </summary>
        public string GetIndexedValue(string tag, string[]valueList)
        {
            if (int.TryParse(GetValue(tag), out int index) && index >= 0&& index < valueList.Length)
            {
                return valueList[index];
            }
            return null;
        }

        public string GetIndexedValue(string tag)
        {
            // Only tags registered in indexedAttributes resolve; any other tag gives null.
            if (indexedAttributes.TryGetValue(tag, out var values))
            {
                return GetIndexedValue(tag, values);
            }
            return null;
        }

        /// <summary>
        /// Parses the stored text with the current culture and writes it as an invariant yyyy-MM-dd
        /// date; an empty string comes back when it does not parse.
        /// </summary>
        public string GetKuntaGmlDate(string tag)
        {
            if (DateTime.TryParse(GetValue(tag), out var date))
            {
                return date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            }
            return string.Empty;
        }

        public void SetValue(string tag, string value)
        {
            // Lower-casing here keeps keys consistent with the lookups in GetValue, Update and
            // AttributeValues, so tags differing only in case share one entry.
            AttributeList[tag.ToLower()] = value;
        }

        /// <summary>
        /// Writes values back to each attribute reference whose lower-cased tag has an entry,
        /// upgrading only those to write, then stores identifiers and statuses as xdata. Returns
        /// false when no block is held or the dictionary is empty.
        /// </summary>
        public bool Update()
        {
            if (BlockId == ObjectId.Null)
                return false;
            if (AttributeList.Keys.Count == 0)
                return false;

            using (Transaction tr = Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
            {
                BlockReference br = tr.GetObject(BlockId, OpenMode.ForWrite, false, true) as BlockReference;
                foreach (ObjectId attId in br.AttributeCollection)
                {
                    AttributeReference att = tr.GetObject(attId, OpenMode.ForRead, false, true) as AttributeReference;
                    string value = "";
                    if (AttributeList.TryGetValue(att.Tag.ToLower(), out value))
                    {
                        att.UpgradeOpen();
                        att.TextString = value;
                    }
                }
                // The four identifiers are always passed, even when null, while the two statuses
                // are added only when the dictionary holds them.
                var xData = new Dictionary<string, string> { { "objectIdentifier", ObjectIdentifier },
                                                            { "gmlId", GmlId },
                                                            { "plannerObjectIdentifier", PlannerObjectIdentifier },
                                                            { "plannerGmlId", PlannerGmlId } };

                if (AttributeList.TryGetValue(UndergroundStatusTag.ToLower(), out var undergroundStatus))
                    xData.Add(UndergroundStatusTag, undergroundStatus);
                if (AttributeList.TryGetValue(LegalityStatusTag.ToLower(), out var legalityStatus))
                    xData.Add(LegalityStatusTag, legalityStatus);

                DwgSelection.SetXData(tr, xData, br);
                tr.Commit();
            }
            return true;
        }
        /// <summary>
        /// Checks the mandatory entries in a fixed order, printing only the first failure and
        /// returning false. Text fields must be non-empty, indexed choices must not be "-1", and
        /// kuntakoodi must parse as an integer no greater than 999. Every key is read with the
        /// indexer, so each must already exist in AttributeList.
        /// </summary>
        public bool CheckValidityForDB()
        {
            // Tarkistetaan pakolliset
            Editor acDocEditor = Application.DocumentManager.MdiActiveDocument.Editor;
            // kaavatunnus
            if (AttributeList["kaavatunnus"] == "")
            {
                acDocEditor.WriteMessage("\nKaavatunnus pakollinen.");
                return false;
            }
            // versio
            if (AttributeList["versio"] == "")
            {
                acDocEditor.WriteMessage("\nVersio pakollinen.");
                return false;
            }
            // kaavanimi
            if (AttributeList["kaavanimi1"] == "")
            {
                acDocEditor.WriteMessage("\nKaavan nimi pakollinen.");
                return false;
            }
            // kaavanlaatija
            if (AttributeList["kaavanlaatija"] == "")
            {
                acDocEditor.WriteMessage("\nKaavan laatija pakollinen.");
                return false;
            }
            // kaavatyyppi
            if (AttributeList["kaavatyyppi"] == "-1")
            {
                acDocEditor.WriteMessage("\nKaavatyyppi pakollinen.");
                return false;
            }
            // kaavanvaihe
            if (AttributeList["kaavanvaihe"] == "-1")
            {
                acDocEditor.WriteMessage("\nKaavan vaihe pakollinen.");
                return false;
            }
            // kaavamaarayskirjasto
            if (AttributeList["kaavamaarayskirjasto"] == "-1")
            {
                acDocEditor.WriteMessage("\nKaavamääräyskirjasto pakollinen.");
                return false;
            }
            // kuntakoodi
            int i = 0;
            // E.g. "091" parses to 91 and passes, while "1000" or "abc" is rejected.
            if (!int.TryParse(AttributeList["kuntakoodi"], out i) || i > 999)
            {
                acDocEditor.WriteMessage("\nKuntanumero ei kelpaa.");
                return false;
            }
            // kieli1
            if (AttributeList["kieli1"] == "-1")
            {
                acDocEditor.WriteMessage("\nEnsisijainen kieli pakollinen.");
                return false;
            }
            return true;
        }
    }
}
