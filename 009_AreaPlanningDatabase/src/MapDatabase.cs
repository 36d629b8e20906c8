/*
 * Publishes AutoCAD drawing objects into Oracle tables whose names start with NPMJ, tagging every
 * row with the drawing file name as BATCHID. It can also list or delete published batches, and it
 * can write one picked object's geometry into a chosen table column. PublishMap first reads a
 * layer-to-table mapping file, selects and explodes the objects, counts the expected rows per
 * table, and empties tables that will get none. It then writes each object category through
 * UpdateMapTables, deletes rows left over from a larger earlier publish and stamps NPMJMAPS. All
 * steps share the command object cmd and the per-table counters, which must be filled in exactly
 * that order inside one Oracle transaction.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Collections.Generic;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Oracle.ManagedDataAccess.Client;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace AreaPlanningDatabase
{
    public class MapDatabase : GARNOTRODatabase
    {
        /// <summary>
        /// Empty until PublishMap sets it to the drawing's file name; GetNumObjects returns -1
        /// while it is still empty.
        /// </summary>
        private string batchId = "";
        /// <summary>
        /// Holds the selected object ids grouped by category, for example lines, symbols and texts,
        /// together with any temporary objects that DeleteTemporaryObjects later removes.
        /// </summary>
        private DwgSelection mapObjects = new DwgSelection();
        /// <summary>
        /// Builds the SQL text for PublishMap; its SrId is set from the NPMJMAPS coordinate system
        /// before any geometry value is built.
        /// </summary>
        private SqlBuilder sql = new SqlBuilder();
        /// <summary>
        /// Replaced with a fresh command at the start of each public database operation and then
        /// shared by every helper, which clears Parameters before and after binding its own.
        /// </summary>
        private OracleCommand cmd = new OracleCommand();
        private static Dictionary<string, SqlBuilder.ColumnType> columnTypes = new Dictionary<string, SqlBuilder.ColumnType>();
        /// <summary>
        /// Static map from AutoCAD layer name to the key/value pairs read from the mapping file;
        /// the TABLE key names the target table and the other keys become column values.
        /// </summary>
        private static Dictionary<string, Dictionary<string, string> > mapLayerData = 
            new Dictionary<string, Dictionary<string, string> >();
        /// <summary>
        /// Number of rows each data table already held for this BATCHID when the publish started,
        /// or -1 when counting failed; it decides whether a row is updated or inserted.
        /// </summary>
        private Dictionary<string, int> existingRowCounts = new Dictionary<string, int>();
        /// <summary>
        /// Rows written so far to each table during this publish; the value is also the index used
        /// in the next MAPID for that table.
        /// </summary>
        private Dictionary<string, int> insertedRowCounts = new Dictionary<string, int>();
        /// <summary>
        /// Rows the current selection is expected to produce per table; PublishMap only uses it to
        /// decide which tables are emptied up front.
        /// </summary>
        private Dictionary<string, int> newRowCounts = new Dictionary<string, int>();
        private static List<string>  publishMapTables = new List<string>();   // NPMJ-alkuiset taulut
        private static List<string>  publishMapDataTables = new List<string>();   // NPMJ-alkuiset taulut ilman NPMJMAPS
        private Dictionary<string, string> mapLayerDescriptions = new Dictionary<string, string>(); //tasojenkuvaukset teksti-muodossa

        /// <summary>
        /// Karttojen talletus valituilta tasoilta tietokantaan (AutoCad).
        /// </summary>
        public bool PublishMap(string selectionPrompt)
        {
            // These group patterns and descriptions are handed to Select as the ones to leave out
            // of the selection.
            String ignoreGroups = "M0####*,LUISKA_VIIVAT";
            List<string> ignoreDescriptions = new List<string>() { "K00211TGL", "K00260T__BL820"};
            mapObjects.isBaseMap = true;
            Editor edit = Application.DocumentManager.MdiActiveDocument.Editor;

            // When Select finds nothing the method stops here, before it reads any file or touches
            // the database.
            if (!mapObjects.Select(selectionPrompt,ObjectId.Null,ignoreGroups,ignoreDescriptions))
            {
                edit.WriteMessage("\nTalletettavia karttakohteita ei löytynyt.");
                return false;  // Objects not found
            }

            // batchId on piirustustiedoston nimi.
            FileInfo fi = new FileInfo(Application.DocumentManager.MdiActiveDocument.Name);
           // The name keeps its extension, so a drawing Plan.dwg gives BATCHID "Plan.dwg" and
           // MAPIDs such as "Plan.dwg_0".
           batchId = fi.Name;
            // Luetaan tasokuvausohjaustiedosto 'MapPublishLayerMappings.swp'
            if (!ReadLayerMappings())
            {
                // Without a mapping no object can be routed to a table, so the temporary objects
                // are removed and the publish ends.
                mapObjects.DeleteTemporaryObjects();
                return false;
            }
            // Luetaan tietokantataulujen nimet
            GetMapTableNames();
            // A new command is bound to one Oracle transaction, so every delete, update and insert
            // of this publish is committed or rolled back together.
            cmd = oConnection.CreateCommand();
            OracleTransaction tr = oConnection.BeginTransaction();
            cmd.Transaction = tr;
            bool ok = true;

            // Talletetaan oma koordinaatisto
            String dbSrid = GetDatabaseSrid("NPMJMAPS", cmd);
            // An empty SRID stops the publish before any row is written.
            if (dbSrid == "")
            {
                MessageBox.Show("Tietokannan koordinaatistoa ei saatu selville", "Karttojen talletus");
                return false;
            }
            sql.SrId = dbSrid;

            // Purkaminen on myös tarpeen jotta aiemmin purettujen jälkeen lisätyt kohteet saadaan talletettua,
            // eivätkä tietokannan rekisteritaulut ole muuttuneet.
            mapObjects.ExplodeSymbols(false);
            mapObjects.ExplodeHatches(false);

            // Lasketaan tauluittain talletettavien rivien määrät.
            CalculateNewRowCounts();

            // BATCHID-avaimen arvo
            Dictionary<string, string> batchIdKey = new Dictionary<string, string>();
            // Key used to delete every row of this batch from one table in a single statement.
            batchIdKey["BATCHID"] = batchId;

            // Pyyhitään taulut joihin ei ole tulossa mitään. Talletetaan pyyhittyjen taulujen nimet.
            List<string> handleTables = new List<string>();
            // Reset so that a repeated publish on the same instance starts counting from zero.
            existingRowCounts.Clear();
            insertedRowCounts.Clear();
            foreach (string tableName in publishMapDataTables)
            {
                int existing = GetNumObjects(tableName);
                existingRowCounts[tableName] = existing;  // dictionary is indexed by table name
                int inserted;
                if (!newRowCounts.TryGetValue(tableName,out inserted))
                {
                    inserted = 0;
                }
                // Examples: a table with 5 existing rows and no new ones is emptied here; a table
                // whose count failed (-1) is emptied as well and keeps -1, so every later row goes
                // there as an insert; a table with 5 existing rows and 3 new ones is left alone
                // for row reuse.
                if (existing < 0 || (inserted == 0 && existing > 0))
                {   // Pitää pyyhkiä koko taulu talteen tulleen määrän takia tai koska virhe määrän
                    // luvussa tietokantataulusta.
                    cmd.CommandText = sql.BuildDelete(tableName, batchIdKey);
                    try
                    {
                        cmd.ExecuteNonQuery();
                        handleTables.Add(tableName);
                    }
                    catch
                    {
                        // A failed delete stops the loop, and every later write step is skipped
                        // because ok is false.
                        ok = false;
                        break;
                    }
                }
            }
            // Luetaan tasojen kuvaukset
            ReadLayerDescriptions();

            // Talletetaan murtoviivat
            if (ok)
            {
                // Each category is written only if all earlier ones succeeded; because
                // insertedRowCounts keeps growing across calls, this order also sets which MAPID
                // each object gets within a table.
                ok = UpdateMapTables(mapObjects.SelectedLines, "murtoviivoja");
            }
            // Talletetaan symbolit
            if (ok)
            {
                ok = UpdateMapTables(mapObjects.SelectedSymbols, "symboleja");
            }
            // Talletetaan symbolien viivat
            if (ok)
            {
                ok = UpdateMapTables(mapObjects.SelectedSymbolLines, "symbolien viivoja");
            }
            // Talletetaan symbolien täytöt
            if (ok)
            {
                ok = UpdateMapTables(mapObjects.SelectedSymbolPolygons, "symbolien täyttöjä");
            }
            // Talletetaan tekstit
            if (ok)
            {
                ok = UpdateMapTables(mapObjects.SelectedTexts, "tekstejä");
            }

            // Talletetaan rasteriviivoitus
            if (ok)
            {
                ok = UpdateMapTables(mapObjects.SelectedHatchLines, "rasteriviivoituksia");
            }
            // Talletetaan rasterit
            if (ok)
            {
                ok = UpdateMapTables(mapObjects.SelectedHatches, "rasterien täyttöalueita");
            }
            // Talletetaan ympyrät
            if (ok)
            {
                ok = UpdateMapTables(mapObjects.SelectedDecoLines, "ympyröitä");
            }
            // Talletetaan täytöt
            if (ok)
            {
                ok = UpdateMapTables(mapObjects.SelectedDecoPolygons, "täyttöjä");
            }
            // Talletetaan viivat
            if (ok)
            {
                ok = UpdateMapTables(mapObjects.SelectedCrossLines, "viivoja");
            }

            // Väliaikaiset objektit puretaan aina.
            mapObjects.DeleteTemporaryObjects();

            // Viimeisten mohikaanien pyyhkiminen
            foreach (string tableName in publishMapDataTables)
            {
                // Deletes rows whose MAPID index lies between the rows written now and the rows
                // that existed before; for example, with 5 existing rows and 3 written, the MAPIDs
                // ending in _3 and _4 are removed.
                if (ok && !handleTables.Contains(tableName))
                {
                    // The first loop stored a count for every table unless it broke early, and in
                    // that case ok is false and this branch is never entered.
                    int existing = existingRowCounts[tableName];
                    int inserted;
                    if (!insertedRowCounts.TryGetValue(tableName, out inserted))
                    {
                        inserted = 0;
                    }
                    // With an existing count of -1 the loop does not run, because that table was
                    // already emptied.
                    while (inserted < existing)
                    {
                        cmd.CommandText = sql.BuildDelete(tableName, MapObjectKey(inserted));
                        // Each delete must remove exactly one row; any other count marks the whole
                        // publish as failed.
                        if (cmd.ExecuteNonQuery() != 1)
                        {
                            ok = false;
                            break;
                        }
                        else
                        {
                            ++inserted;
                        }
                    }
                }
            }

            // Viimeisenä päivitetään NPMJMAPS
            cmd.Parameters.Clear();
            cmd.CommandText = "SELECT COUNT(*) FROM NPMJMAPS WHERE BATCHID = :batchId";
            cmd.Parameters.Add(new OracleParameter("batchId", batchId));
            int mapCount = int.Parse(cmd.ExecuteScalar().ToString());
            cmd.Parameters.Clear();
            // No row for this batch means an insert, otherwise the UPDATED time is refreshed;
            // either statement counts as success only when exactly one row is affected.
            if (mapCount == 0)
            {   // Ei ole taulussa NPMJMAPS BATCHID arvolle riviä -> insert
                cmd.CommandText = "INSERT INTO NPMJMAPS(BATCHID,UPDATED) VALUES (:batchId,SYSDATE)";
            }
            else
            {   // Muutoin update
                cmd.CommandText = "UPDATE NPMJMAPS SET UPDATED = SYSDATE WHERE BATCHID = :batchId";
            }
            cmd.Parameters.Add(new OracleParameter("batchId", batchId));
            if (cmd.ExecuteNonQuery() != 1)
            {
                ok = false;
            }
            cmd.Parameters.Clear();
            // Okei niin
            if (ok)
            {
                // Commit or roll back the single Oracle transaction that holds all the statements
                // of this publish.
                tr.Commit();
            }
            else
            {   // Sitten ei
                tr.Rollback();
            }
            tr.Dispose();

            return ok;

        } //PublishMap(

        // Lasketaan taululle talletettavien rivien lukumäärät.
        private void CalculateNewRowCounts()
        {
            // Counts one row for each selected, non-erased object whose layer appears in
            // mapLayerData, grouped by the mapping's TABLE value and pooled over all categories;
            // for example, 3 lines and 2 texts on layers mapped to the same table give 5.
            newRowCounts.Clear();

            // The transaction only reads entities; opening with erased objects allowed returns
            // them, so the IsErased check can skip them.
            using (Transaction trans = Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
            {

                Dictionary<string, string> genericLayerValues = new Dictionary<string, string>();
                ObjectIdCollection allObjIds = new ObjectIdCollection();

                foreach(ObjectId objId in mapObjects.SelectedCrossLines)
                {
                    allObjIds.Add(objId);
                }
                foreach (ObjectId objId in mapObjects.SelectedDecoLines)
                {
                    allObjIds.Add(objId);
                }
                foreach (ObjectId objId in mapObjects.SelectedDecoPolygons)
                {
                    allObjIds.Add(objId);
                }
                foreach (ObjectId objId in mapObjects.SelectedHatches)
                {
                    allObjIds.Add(objId);
                }
                foreach (ObjectId objId in mapObjects.SelectedHatchLines)
                {
                    allObjIds.Add(objId);
                }
                foreach (ObjectId objId in mapObjects.SelectedLines)
                {
                    allObjIds.Add(objId);
                }
                foreach (ObjectId objId in mapObjects.SelectedSymbols)
                {
                    allObjIds.Add(objId);
                }
                foreach (ObjectId objId in mapObjects.SelectedSymbolLines)
                {
                    allObjIds.Add(objId);
                }
                foreach (ObjectId objId in mapObjects.SelectedSymbolPolygons)
                {
                    allObjIds.Add(objId);
                }
                foreach (ObjectId objId in mapObjects.SelectedTexts)
                {
                    allObjIds.Add(objId);
                }


                foreach (ObjectId obj in allObjIds)
                {
                    Entity objEntity = trans.GetObject(obj, OpenMode.ForRead, true, true) as Entity;
                    if (!objEntity.IsErased)
                    {
                        String layerName = objEntity.Layer;

                        // Objects on layers missing from the mapping are not counted, and
                        // UpdateMapTables skips them too. A non-text object whose geometry later
                        // builds as empty is still counted here.
                        if (mapLayerData.TryGetValue(layerName, out genericLayerValues))
                        {
                            // Every mapped layer entry needs a TABLE key, or this indexer throws.
                            string tableName = genericLayerValues["TABLE"];
                            int count;
                            if (!newRowCounts.TryGetValue(tableName, out count))
                            {
                                count = 0;
                            }
                            newRowCounts[tableName] = count + 1; // aina yksi insert per objekti.
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Palauttaa rivien määrän taulussa, joilla on annettu BATCHID.
        /// </summary>
        /// <param name="tableName">Tietokantataulun nimi.</param>
        /// <returns>
        /// >0 : rivien määrä
        ///  0 : rivejä ei ole
        /// -1 : virhe määrän luvussa
        /// </returns>
        public int GetNumObjects(string tableName)
        {
            int numObjects = 0;
            // Without a batch there is nothing to count, so the error value -1 is returned.
            if(batchId == "")
            {
                return -1;
            }
            // Rekisteröity julkaisu-BatchIdn mukaisten rivien määrä
            String sql = "SELECT COUNT(*) FROM " + tableName + " WHERE BATCHID = :batchId";
            cmd.Parameters.Clear();
            cmd.CommandText = sql;
            cmd.Parameters.Add(new OracleParameter("batchId", batchId));
            try
            {
                // An unparsable result leaves 0, while a failed query is reported and turned into
                // -1 below.
                int.TryParse(cmd.ExecuteScalar().ToString(), out numObjects);
            }
            catch(System.Exception ex)
            {
                MessageBox.Show(ex.ToString(), "Virhe tietokantahaussa.");
                numObjects = -1;
            }
            cmd.Parameters.Clear();
            return numObjects;
        }//GetNumObjects(
        
        /// <summary>
        /// Talletetaan valitut dwg-objektit oikeisiin tietokantatauluihin, jotka on
        /// ohjattu layerin perusteella tiedostossa MapPublishLayerMappings.swp.
        /// </summary>
        /// <param name="objIds">Valitut dwg-objektit ObjectIdCollection-tyyppinä.</param>
        /// <param name="prompt">Kertoo mitä objekteille halutaan tehdä.</param>
        public bool UpdateMapTables(ObjectIdCollection objIds, string prompt)
        {
            // An empty category needs no transaction and counts as success.
            int numObjects = objIds.Count;
            if(numObjects == 0)
            {
                return true;
            }
            bool ok = true;
            Editor edit = Application.DocumentManager.MdiActiveDocument.Editor;

            // The AutoCAD transaction only reads entities and is committed at the end even after
            // an error.
            using (Transaction trans = Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
            {
                ProgressMeter pm = new ProgressMeter();
                pm.SetLimit(numObjects);
                pm.Start("Talletetaan " + prompt);

                try
                {
                    foreach (ObjectId obj in objIds)
                    {
                        Entity objEntity = trans.GetObject(obj, OpenMode.ForRead, true, true) as Entity;
                        if (!objEntity.IsErased)
                        {
                            String layerName = objEntity.Layer;
                            Dictionary<string, string> opts;
                            // Talletetaan vain jos taso löytyy ohjaustiedostosta
                            if (mapLayerData.TryGetValue(layerName, out opts))
                            {
                                // The shared mapping entry is copied, because removing TABLE and
                                // adding columns would otherwise change the values for every later
                                // object on the same layer.
                                opts = new Dictionary<string, string>(opts);  // copy on modify everything ...
                                string tableName = opts["TABLE"];
                                // After TABLE is removed, the remaining keys are used directly as
                                // column names with their values.
                                opts.Remove("TABLE"); // Piti irroittaa table-arvon perusteella dictionaryltä.
                                // An empty result skips a non-text object without moving the
                                // progress meter; texts go on because their geometry is built from
                                // a point below.
                                String sqlValue = sql.BuildValue(objEntity, false, trans);
                                if (sqlValue != "" || objEntity is DBText)
                                {

                                    if (objEntity is DBText)
                                    {
                                        DBText text = objEntity as DBText;
                                        if (text == null)
                                        {
                                            continue;
                                        }
                                        opts["TEKSTI"] = text.TextString;
                                        // Rotation is converted from radians to degrees, so π/2
                                        // becomes about 90.
                                        opts["TEXTANGLE"] = sql.DoubleToString(text.Rotation * 57.29578);
                                        // The stored size is 1.4 times the drawing height, so a
                                        // height of 2.5 gives 3.5.
                                        opts["TEXTSIZE"] = sql.DoubleToString(text.Height * 1.4);
                                        Point3d pos = text.AlignmentPoint;
                                        // When the alignment point is the origin, as for default
                                        // left-aligned text, the insertion Position is used
                                        // instead.
                                        if (pos.IsEqualTo(new Point3d(0, 0, 0)))
                                        {
                                            pos = text.Position;
                                        }
                                        opts["GEOMETRY"] = sql.BuildValue(pos); // Geometria pisteenä
                                        opts["TEXTHORJUST"] = sql.JustificationToString(text.HorizontalMode);
                                        opts["TEXTVERJUST"] = sql.JustificationToString(text.VerticalMode);
                                    }
                                    else
                                    {
                                        opts["GEOMETRY"] = sqlValue;
                                    }

                                    // ACADLAYER keeps the full layer name, while the description
                                    // lookup below drops one leading M or m and upper-cases the
                                    // rest, so "mK12" looks up "K12".
                                    opts["ACADLAYER"] = layerName;
                                    string info = "";
                                    string inLayer = layerName;
                                    // Poistetaan m-kirjain edestä
                                    if (layerName.StartsWith("M") || layerName.StartsWith("m"))
                                    {
                                        inLayer = layerName.Substring(1);
                                    }

                                    if (mapLayerDescriptions.TryGetValue(inLayer.ToUpper(),out info))
                                    {
                                        opts["ACADINFO"] = info;
                                    }
                                    // Prepared: have to check number of rows in table - rows in this 'session' for this batchId and tablename
                                    int existing = existingRowCounts[tableName];
                                    int inserted;
                                    if (!insertedRowCounts.TryGetValue(tableName,out inserted))
                                    {
                                        inserted = 0;
                                    }

                                    // KEY taulun sarakkeille: BATCHID ja MAPID
                                    Dictionary<string, string> mapIdKey = MapObjectKey(inserted);
                                    // Rows 0 to existing-1 are reused by updating them in place
                                    // and later rows are inserted; with 2 existing rows, the first
                                    // two objects update and the third inserts. Both statements
                                    // must affect exactly one row.
                                    if (inserted < existing)
                                    {
                                        cmd.CommandText = sql.BuildUpdate(tableName, opts, mapIdKey );
                                        if (cmd.ExecuteNonQuery() != 1)
                                        {
                                            ok = false;
                                            break;
                                        }
                                        insertedRowCounts[tableName] = inserted + 1;
                                    }
                                    else
                                    {
                                        // An insert needs the key columns among its values, while
                                        // an update uses them only in its WHERE clause.
                                        foreach (KeyValuePair<string,string> pair in mapIdKey)
                                        {
                                            opts[pair.Key] = pair.Value;
                                        }
                                        cmd.CommandText = sql.BuildInsert(tableName, opts);
                                        if (cmd.ExecuteNonQuery() != 1)
                                        {
                                            ok = false;
                                            break;
                                        }
                                        insertedRowCounts[tableName] = inserted + 1;
                                    }
                                    // Only written objects advance the meter.
                                    pm.MeterProgress();
                                }
                            }
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    // The statement that failed is echoed to the command line before the exception
                    // dialog appears.
                    edit.WriteMessage("\nError sql : " + cmd.CommandText);
                    MessageBox.Show(ex.ToString(), "Tietokantatalletus epäonnistui.");
                    ok = false;
                }

                trans.Commit();

                pm.Stop();
                pm.Dispose();
            }
            return ok;
        } //UpdateMapTables(

        ///<summary>
        /// Luetaan tasojen ohjaustiedosto MapPublishLayerMappings.swp.
        /// </summary>
        public bool ReadLayerMappings()
        {
            // Looks first in the user's Personal folder and then in the Kartta folder under
            // RootDirectory.
            String fileName = "MapPublishLayerMappings.swp";
            string path = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            if (!new FileInfo(Path.Combine(path, fileName)).Exists)
                path = Path.Combine(GARNOTRODatabase.RootDirectory, "Kartta");
            fileName = Path.Combine(path, fileName);
            bool ok = true;
            // The static map is cleared, so each read replaces the mapping for every instance.
            mapLayerData.Clear();
            StreamReader read = null;
            try
            {
                // The file is read with the system default encoding.
                read = new StreamReader(fileName, System.Text.Encoding.Default);
                string line = read.ReadLine();
                // Holds the key/value pairs collected since the last TABLE= line, and each layer=
                // line takes a copy of them.
                Dictionary<string,string> subtableDictionaries = new Dictionary<string,string>();
                while(line != null)
                {
                    // A TABLE= line clears the pairs and then falls through to the key/value
                    // branch below, so TABLE itself is stored as the first new pair.
                    if(line.StartsWith("TABLE="))
                    {
                        subtableDictionaries.Clear();  // uusi taulu aloittaa uudet arvot
                    }
                    // "layer=Merkki"
                    if(line.StartsWith("layer="))
                    {
                        // Example: the lines "TABLE=T1", "COLOR=1", "layer=A,B" give layers A and
                        // B each the pairs {TABLE=T1, COLOR=1}; pairs after a layer line only
                        // reach later layer lines.
                        String[] layers = line.Substring(6).Split(',');
                        foreach (String layer in layers)
                        {
                            // Copy so that nothing gets changed for listed layers
                            mapLayerData[layer] = new Dictionary<string, string>(subtableDictionaries);
                        }

                    }
                    // Suorat avainarvoparit
                    else if(line != "" && !line.StartsWith(";"))
                    {
                        // A line without '=' gives -1 here, which makes Substring throw and fail
                        // the whole read; lines starting with ';' never get here.
                        int equals = line.IndexOf('=');
                        subtableDictionaries[line.Substring(0, equals)] = line.Substring(equals+1);
                    }
                    line = read.ReadLine();
                }
            }
            catch(System.Exception ex)
            {
                MessageBox.Show(ex.Message, "Ohjaustiedoston luku ei onnistunut.");
                ok = false;
            }
            finally
            {
                // The reader is closed whether or not the read failed.
                if (read != null)
                    read.Close();
            }

            return ok;
        } // ReadLayerMappings(

        /// <summary>
        /// Luetaan tasojen kuvaukset
        /// </summary>
        public bool ReadLayerDescriptions()
        {
            // Looks first in the user's Personal folder and then in Base\lib under RootDirectory.
            String fileName = "vidtasot.txt";
            string path = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            if (!new FileInfo(Path.Combine(path, fileName)).Exists)
                path = Path.Combine(GARNOTRODatabase.RootDirectory, "Base","lib");
            fileName = Path.Combine(path, fileName);
            bool ok = true;
            mapLayerDescriptions.Clear();
            StreamReader read = null;
            try
            {
                read = new StreamReader(fileName, System.Text.Encoding.Default);
                string line = read.ReadLine();
                while (line != null)
                {
                    // Lines that start with a space are skipped; otherwise the first space splits
                    // key from text, so "K12   Road edge" stores "Road edge" under "K12". Keys are
                    // kept as written and looked up upper-cased.
                    if (line != "" && !line.StartsWith(" "))
                    {
                        int blank = line.IndexOf(' ');
                        // A line without any space gives -1 and is ignored.
                        if (blank > 0)
                        {
                            mapLayerDescriptions[line.Substring(0, blank)] = line.Substring(blank + 1).TrimStart(' ');
                        }
                    }
                    line = read.ReadLine();
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, fileName + " -tiedoston luku ei onnistunut.");
                ok = false;
            }
            finally
            {
                if (read != null)
                    read.Close();
            }

            return ok;
        } // ReadLayerDescriptions(

        /// <summary>
        /// Pyyhkii valitun BatchIdn julkaisujoukon kartta(t).
        /// </summary>
        /// <param name="batchId">Julkaisun tunniste.</param>
        public bool DeletePublishedMap(String batchId)
        {
            // The table list must exist before any deletes run.
            GetMapTableNames();
            cmd = oConnection.CreateCommand();
            OracleTransaction tr = oConnection.BeginTransaction();
            cmd.Transaction = tr;
            // The parameter is bound once and reused for every DELETE, because only the
            // CommandText changes between tables.
            cmd.Parameters.Add(new OracleParameter("batchId", batchId));

            bool ok = true;
            // Käydään läpi kaikki NPMJ-alkuiset taulut, ja poistetaan niistä kaikki rivit
            // jotka viittaavat valittuun BatchIdiin
            foreach (string tableName in publishMapTables)
            {
                cmd.CommandText = "DELETE FROM " + tableName + " WHERE BATCHID = :batchId";
                try
                {
                    cmd.ExecuteNonQuery();
                }
                catch (System.Exception ex)
                {
                    MessageBox.Show(ex.ToString(), "Virhe julkaistujen karttojen poistossa.");
                    // The first failure stops the loop, and everything deleted so far is rolled
                    // back below.
                    ok = false;
                    break;
                }
            }
            cmd.Parameters.Clear();

            if (ok)
            {
                tr.Commit();
            }
            else
            {
                tr.Rollback();
            }
            tr.Dispose();
            return ok;
        }

        /// <summary>
        /// Haetaan julkaistujen karttojen joukko käyttäjälle valittavaksi.
        /// </summary>
        public Dictionary<string,string> GetPublishedMaps()
        {
            // Maps the display text, the batch id plus its UPDATED value as text, back to the
            // batch id.
            Dictionary<string,string> menu = new Dictionary<string,string>();
            cmd = oConnection.CreateCommand();
            cmd.CommandText = "SELECT BATCHID,UPDATED FROM NPMJMAPS";
            try
            {
                OracleDataReader reader = cmd.ExecuteReader();
                while(reader.Read())
                {
                    string batchId = reader.GetValue(0).ToString();
                    String displayName = batchId +", päivitetty " + reader.GetValue(1).ToString();
                    menu[displayName] = batchId;
                }
            }
            catch(System.Exception ex)
            {
                MessageBox.Show(ex.ToString(), "Julkaistujen karttojen haku ei onnistunut.");
                // On error the caller gets an empty menu.
                menu.Clear();
            }

            return menu;
        } // GetPublishedMaps(

        /// <summary>
        /// Haetaan tietokannan NPMJ-alkuiset taulut, joihin liittyy talletus.
        /// Kun taulut on haettu, niin toiston sattuessa, tätä ei enää tehdä.
        /// </summary>
        public void GetMapTableNames()
        {
            // The static list is fetched once per process; it is fetched again only while it is
            // still empty, for example after a failed query.
            if(publishMapTables.Count > 0)
            {
                return; // Taulut on jo haettu
            }

            cmd = oConnection.CreateCommand();
            // USER_TABLES lists only the tables owned by the connected user.
            cmd.CommandText = "SELECT TABLE_NAME FROM USER_TABLES WHERE TABLE_NAME LIKE 'NPMJ%'";
            try
            {
                OracleDataReader reader = cmd.ExecuteReader();
                while(reader.Read())
                {
                    publishMapTables.Add(reader.GetValue(0).ToString());
                }
            }
            catch(System.Exception ex)
            {
                MessageBox.Show(ex.ToString(), "Virhe julkaisukannan taulujen nimien haussa.");
            }
            // The data table list is every NPMJ table except the NPMJMAPS registry, and it is
            // rebuilt only when a fetch runs.
            publishMapDataTables = new List<string>(publishMapTables); // Copy it
            publishMapDataTables.Remove("NPMJMAPS"); // Not a real map data
        }// GetMapTableNames(

        /// <summary>
        /// Builds the two-column key for a map row; index 4 in batch "Plan.dwg" gives BATCHID
        /// "Plan.dwg" and MAPID "Plan.dwg_4".
        /// </summary>
        private Dictionary<string, string> MapObjectKey(int index)
        {
            return new Dictionary<string, string>(2){["BATCHID"] = batchId, ["MAPID"] = batchId + "_" + index.ToString()};
        }

        /// <summary>
        /// Asks for a table, a geometry column, a key column and a key value, and then for an
        /// entity to pick. An empty answer or no pick returns false before the database is touched;
        /// otherwise the overload runs with isPolygon true.
        /// </summary>
        public bool UpdateGeometryColumn()
        {
            Editor edit = Application.DocumentManager.MdiActiveDocument.Editor;
            String tableName = edit.GetString("\nTaulun nimi : ").StringResult.ToString();
            if (tableName == "")
                return false;
            String geomName = edit.GetString("\nGeometriakentän nimi : ").StringResult.ToString();
            if (geomName == "")
                return false;
            String keyName = edit.GetString("\nAvainkentän nimi : ").StringResult.ToString();
            if (keyName == "")
                return false;
            String keyValue = edit.GetString("\nAvainkentän arvo : ").StringResult.ToString();
            if (keyValue == "")
                return false;
            ObjectId obj = edit.GetEntity("\nValitse objekti josta geometria otetaan : ").ObjectId;
            if (obj == ObjectId.Null)
                return false;
            return UpdateGeometryColumn(tableName, geomName, keyName, keyValue, obj, true);
        }

        /// <summary>
        /// Päivitetään tietokannan taulujen geometriakenttiä ilman symbolisaatiota.
        /// </summary>
        /// <param name="tableName">Sen taulun nimi, jonka geometria halutaan tallettaa.</param>
        /// <param name="columnName">Geometriakentän nimi.</param>
        /// <param name="keyColumnName">Avainsarakkeen nimi.</param>
        /// <param name="keyValue">Avainsarakkeen arvo.</param>
        /// <param name="objId">ObjectId:n AutoCAD-polyline.</param>
        /// <param name="isPolygon">Geometriakenttä on AnyGeometry-tyyppinen.</param>
        public bool UpdateGeometryColumn(String tableName, string columnName, String keyColumnName, String keyValue, ObjectId objId, bool isPolygon)
        {
            // A separate builder keeps the shared sql's SrId untouched and marks the target column
            // as AnyGeometry.
            SqlBuilder updateSql = new SqlBuilder();
            updateSql.ColumnTypes[columnName] = SqlBuilder.ColumnType.AnyGeometry;
            Editor edit = Application.DocumentManager.MdiActiveDocument.Editor;
            Autodesk.AutoCAD.DatabaseServices.TransactionManager tm = Application.DocumentManager.MdiActiveDocument.Database.TransactionManager;
            cmd = oConnection.CreateCommand();
            OracleTransaction tr = oConnection.BeginTransaction();
            cmd.Transaction = tr;
            bool ok = true;
            using (Transaction trans = tm.StartTransaction())
            {
                try
                {
                    Entity objEntity = trans.GetObject(objId, OpenMode.ForRead, true, true) as Entity;

                    // Haetaan geometriakentän koordinaatisto USER_SDO_GEOM_METADATAsta
                    cmd.Parameters.Clear();
                    // The SRID comes from the Oracle Spatial metadata for this table and column;
                    // when no metadata row exists, ExecuteScalar returns null and the else branch
                    // below fails the call.
                    cmd.CommandText = "SELECT SRID FROM USER_SDO_GEOM_METADATA WHERE TABLE_NAME=:tableName AND COLUMN_NAME=:columnName";
                    cmd.Parameters.Add(new OracleParameter("tableName", tableName));
                    cmd.Parameters.Add(new OracleParameter("columnName", columnName));
                    object  obj = cmd.ExecuteScalar();
                    cmd.Parameters.Clear();
                    if (obj != null)
                    {           
                        updateSql.SrId = obj.ToString();

                        string anyGeometry = updateSql.BuildValue(objEntity, isPolygon, trans);
                        // An empty geometry marks the call as failed, so the transaction is rolled
                        // back whatever the user chooses in the dialog.
                        if (anyGeometry == "")
                        {
                            ok = false;
                        }

                        Dictionary<string, string> values = new Dictionary<string, string>(1);
                        values[columnName] = anyGeometry;
                        Dictionary<string, string> keyValues = new Dictionary<string, string>(1);
                        keyValues[keyColumnName] = keyValue;

                        // Existence of a row with this key decides between an update and an insert
                        // that also sets the key column.
                        cmd.CommandText = "SELECT 1 FROM " + tableName + " WHERE " + keyColumnName + "=:keyValue";
                        cmd.Parameters.Add(new OracleParameter("keyValue", keyValue));
                        obj = cmd.ExecuteScalar();
                        cmd.Parameters.Clear();
                        if (obj != null)
                        {
                            // Update                
                            cmd.CommandText = updateSql.BuildUpdate(tableName, values, keyValues);

                        }
                        else
                        {   // Insert
                            values[keyColumnName] = keyValue;
                            cmd.CommandText = updateSql.BuildInsert(tableName, values);
                        }
                        edit.WriteMessage("\n" + cmd.CommandText);
                        // The user sees the statement text and must press OK to run it.
                        DialogResult dr = MessageBox.Show(cmd.CommandText, "Tallennuksen vahvistus" , MessageBoxButtons.OKCancel);

                        // Execute query
                        if ( DialogResult.OK == dr && cmd.ExecuteNonQuery() != 1)
                        {
                            ok = false;
                        }
                    }
                    else
                    {
                        MessageBox.Show("\nGeometriakenttää ei löydy USER_SDO_GEOM_METADATAsta.", "Tietokantatalletus epäonnistui.");
                        ok = false;
                    }
                }
                catch (System.Exception ex)
                {
                    edit.WriteMessage("\nError sql : " + cmd.CommandText);
                    MessageBox.Show(ex.ToString(), "Tietokantatalletus epäonnistui.");
                    ok = false;
                }
                // The AutoCAD transaction only read the entity and is committed in every case.
                trans.Commit();
            }
            if (ok)
            {
                tr.Commit();
            }
            else
            {
                tr.Rollback();
            }
            tr.Dispose();
            return ok;
        } // UpdateGeometryColumn(
    } // class MapDatabase(
} // namespace AreaPlanningDatabase
