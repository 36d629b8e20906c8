/*
 * Keeps a horizontal drawing scale in the active document's database, as an Xrecord under a nested
 * dictionary path: named objects dictionary, then "Beldalio", then "MILEREX_SCALE". GetHorScale
 * walks that path read-only, and SetHorScale creates it on demand, writes the new value and copies
 * it into several scale system variables. Each public method opens one transaction and passes it
 * down to the private helpers, so every object they open or create belongs to that transaction.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Autodesk.AutoCAD.DatabaseServices;

namespace DorviVoStartup
{
    public static class ScaleManager
    {
        private static readonly string dictNameNP = "Beldalio";
        private static readonly string dictNameScale = "MILEREX_SCALE";
        private static readonly string horScaleName = "NpHorScale";

        public static double GetHorScale()
        {
            // Stays 0.0 when there is no document, no dictionary or no matching single-value
            // record, so callers can treat values below 1 as unset.
            double retval = 0.0;

            var doc = Application.DocumentManager.MdiActiveDocument;
            if (doc == null) return retval;

            using (var t = doc.Database.TransactionManager.StartTransaction())
            {
                try
                {
                    var dict = GetScaleDictionary(t, doc, false);
                    if (dict != null)
                    {
                        foreach (var entry in dict)
                        {
                            if (entry.Key == horScaleName)
                            {
                                var rec = t.GetObject(entry.Value, OpenMode.ForRead) as Xrecord;
                                var data = rec?.Data.AsArray();
                                // Only a record holding exactly one value is read, and the cast
                                // expects that value to be a Real, as SetToDBDictionary stores
                                // numbers.
                                if (data.Length == 1)
                                {
                                    retval = (double)data[0].Value;
                                }
                            }
                        }
                    }
                }
                catch (System.Exception e)
                {
                    WriteMessage("GetHorScale : " + e.Message);
                }
                // Committed even after an error; this path writes nothing, so committing only ends
                // the transaction.
                t.Commit();
            }

            return retval;
        }

        public static bool SetHorScale(string scaleText)
        {
            var doc = Application.DocumentManager.MdiActiveDocument;
            if (doc == null) return false;

            // Rejects non-integer text, zero and negatives, so "1:500" or "0" return false while
            // "500" is accepted.
            if (!int.TryParse(scaleText, out var scale) || scale <= 0) return false;

            var id = ObjectId.Null;
            using (var t = doc.Database.TransactionManager.StartTransaction())
            {
                try
                {
                    var dict = GetScaleDictionary(t, doc, true);
                    if (dict != null)
                    {
                        id = SetToDBDictionary(t, dict, horScaleName, scale);
                    }
                    Application.SetSystemVariable("USERR1", (double)scale);
                    // The divisor is 1000.0 so the division is done in floating point: a scale of
                    // 500 gives 0.5 for each of the four variables below.
                    double ltsc = scale / 1000.0;
                    Application.SetSystemVariable("LTSCALE", ltsc);
                    Application.SetSystemVariable("DIMSCALE", ltsc);
                    Application.SetSystemVariable("HPSCALE", ltsc);
                    Application.SetSystemVariable("HPSPACE", ltsc);
                }
                catch (System.Exception e)
                {
                    WriteMessage("SetHorScale error : " + e.Message);
                }
                // id is non-null only if the record was stored; otherwise the transaction is
                // disposed without a commit, and the dictionary changes are discarded.
                if (!id.IsNull) t.Commit();
            }
            return !id.IsNull;
        }

        private static DBDictionary GetScaleDictionary(Transaction tr, Document doc, bool createIfNotExists)
        {
            var db = doc.Database;
            DBDictionary retval = null;

            // Opened for read; GetDBDictionary upgrades it to write only when it has to add a
            // child.
            var namedObjects = tr.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead) as DBDictionary;

            try
            {
                var npDict = GetDBDictionary(dictNameNP, namedObjects, tr, createIfNotExists);
                if (npDict == null) return null;

                retval = GetDBDictionary(dictNameScale, npDict, tr, false);

                // A newly created scale dictionary is seeded with four default entries, including
                // NpHorScale = 1000, which SetHorScale then overwrites.
                if (retval == null && createIfNotExists)
                {
                    retval = GetDBDictionary(dictNameScale, npDict, tr, true);
                    SetToDBDictionary(tr, retval, "NpExaggeration", 10);
                    SetToDBDictionary(tr, retval, "NpHorScale", 1000);
                    SetToDBDictionary(tr, retval, "NpUnit", null, "m");
                    SetToDBDictionary(tr, retval, "NpUnitFactor", 1000);
                }
            }
            catch { }

            // Any exception is swallowed, so the result may be null or a dictionary that was only
            // partly seeded.
            return retval;
        }

        private static DBDictionary GetDBDictionary(string dictName, DBDictionary parent, Transaction tr, 
            bool createIfNotExists = true)
        {
            DBDictionary retval = null;

            try
            {
                // GetAt throws when the key is missing, and that exception is what leads to the
                // create branch.
                retval = tr.GetObject(parent.GetAt(dictName), OpenMode.ForRead) as DBDictionary;
            }
            catch 
            {
                if (createIfNotExists)
                {
                    // Writing to the parent needs write access, because it may have been opened
                    // read-only.
                    parent.UpgradeOpen();
                    retval = new DBDictionary();
                    parent.SetAt(dictName, retval);
                    tr.AddNewlyCreatedDBObject(retval, true);
                }
            }
            return retval;
        }

        /// <summary>
        /// Set a number or text value to the given DBDictionary.
        /// </summary>
        /// <returns>ObjectId of the new record.</returns>
        private static ObjectId SetToDBDictionary(Transaction tr, DBDictionary dbDict, 
            string valueName, double? numValue, string textValue = null)
        {
            // SetAt replaces any existing entry with the same key. The number and the text are
            // each added only when non-null, so a call such as the NpUnit one stores text alone.
            dbDict.UpgradeOpen();
            var rb = new ResultBuffer();
            if (numValue != null)
            {
                rb.Add(new TypedValue((int)DxfCode.Real, numValue));
            }
            if (textValue != null)
            {
                rb.Add(new TypedValue((int)DxfCode.Text, textValue));
            }

            var rec = new Xrecord();
            rec.Data = rb;
            
            var newDbId = dbDict.SetAt(valueName, rec);
            if (!newDbId.IsNull)
            {
                // Registers the new record with the transaction so that it is saved on commit.
                tr.AddNewlyCreatedDBObject(rec, true);
            }
            
            return newDbId;
        }

        private static void WriteMessage(string msg)
        {
            Application.DocumentManager.MdiActiveDocument?.Editor.WriteMessage("\n" + msg);
        }
    }
}
