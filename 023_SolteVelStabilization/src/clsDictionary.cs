/*
 * Walks and builds nested dictionaries under the drawing's named objects dictionary, writes
 * single-text Xrecords into them, and dumps the whole tree as indented text.
 * getOrAddDictionaryPath splits a backslash path and passes each segment to getOrAddSubDictionary,
 * which opens the next level for read or, when allowed, creates it after upgrading its owner to
 * write. All work goes through the caller's clsTransaction, so new objects are registered with it
 * and that transaction must still be open when these methods run.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;

namespace SolteVel.Stabilization
{
    class clsDictionary
    {
        public static DBDictionary getOrAddDictionaryPath(clsTransaction tr, string sDictionaryPath, bool createIfNotFound)
        {
            try
            {
                DBDictionary oDbDictionary = tr.GetObject(tr.Database.NamedObjectsDictionaryId, OpenMode.ForRead) as DBDictionary;
                // A path such as "A\B\C" gives three segments, and each one is looked up or
                // created inside the dictionary reached by the one before it.
                string[] layers = sDictionaryPath.Split('\\');
                // GetUpperBound(0) + 1 is the segment count, so every segment is visited once, in
                // order.
                for (int i = 0; i < layers.GetUpperBound(0) + 1; i++)
                {
                    oDbDictionary = getOrAddSubDictionary(tr, oDbDictionary, layers[i], createIfNotFound);
                    // A missing level with createIfNotFound false, or an entry that is not a
                    // dictionary, stops the walk here, so no deeper level is opened or created.
                    if (oDbDictionary == null)
                    {
                        return null;
                    }
                }
                return oDbDictionary;
            }
            catch (System.Exception)
            {
                // Any exception, including one rethrown from getOrAddSubDictionary, also ends as
                // null, so a caller cannot tell a failure from a missing path.
                return null;
            }
        }

        private static DBDictionary getOrAddSubDictionary(clsTransaction tr, DBDictionary oDbOwnerDict, string sDictionaryName, bool createIfNotFound)
        {
            try
            {
                if (oDbOwnerDict.Contains(sDictionaryName))
                {
                    ObjectId objSubDict = oDbOwnerDict.GetAt(sDictionaryName);
                    // The cast gives null when the entry exists but is not a DBDictionary, which
                    // the path walk treats as not found.
                    return tr.GetObject(objSubDict, OpenMode.ForRead, false) as DBDictionary;
                }
                else if (!createIfNotFound)
                {
                    return null;
                }
                // The owner was opened ForRead by the walk, so it must be upgraded before SetAt
                // can add an entry to it.
                if (!oDbOwnerDict.IsWriteEnabled)
                {
                    oDbOwnerDict.UpgradeOpen();
                }
                DBDictionary oDbDictionary = new DBDictionary();
                oDbOwnerDict.SetAt(sDictionaryName, oDbDictionary);
                // Registering the new dictionary with the transaction makes it commit or roll back
                // together with the owner's change.
                tr.AddNewlyCreatedDBObject(oDbDictionary, true);
                return oDbDictionary;
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Stores one DxfCode.Text value in a new Xrecord under sKey; SetAt replaces an entry
        /// already using that key, and errors are written as a message instead of being thrown.
        /// </summary>
        private static void setDictionaryStringByKey(clsTransaction tr, DBDictionary odDbDict, string sKey, string sValue)
        {
            try
            {
                Xrecord oXr = new Xrecord();
                ResultBuffer resBuf = new ResultBuffer(new TypedValue((int)DxfCode.Text, sValue));
                if (!oXr.IsWriteEnabled)
                {
                    oXr.UpgradeOpen();
                }
                oXr.Data = resBuf;
                if (!odDbDict.IsWriteEnabled)
                {
                    odDbDict.UpgradeOpen();
                }
                odDbDict.SetAt(sKey, oXr);
                tr.AddNewlyCreatedDBObject(oXr, true);
            }
            catch (System.Exception err)
            {
                tr.WriteMessage(err.Message);
            }
        }

        /// <summary>
        /// Starts the recursive dump at the root with no indent; the text is appended to whatever
        /// sOutput already holds.
        /// </summary>
        public static void listDictionary(clsTransaction tr, ref string sOutput)
        {
            DBDictionary oDbDictionary = tr.GetObject(tr.Database.NamedObjectsDictionaryId, OpenMode.ForRead) as DBDictionary;
            if (oDbDictionary == null)
            {
                return;
            }
            listDictionary(tr, oDbDictionary, "", ref sOutput);
        }

        private static void listDictionary(clsTransaction tr, DBDictionary oDbOwnerDict, string sDictionaryPath, ref string sOutput)
        {
            try
            {
                foreach (DBDictionaryEntry oDbDictEntry in oDbOwnerDict)
                {
                    DBObject oDbOj = tr.GetObject(oDbDictEntry.Value, OpenMode.ForRead);
                    if (oDbOj is DBDictionary)
                    {
                        // A subdictionary prints as [key], and its children get two more leading
                        // spaces; for example, root entry A holding Xrecord k with text v gives
                        // "[A]" and then "  k=v".
                        sOutput = sOutput + "\r\n" + sDictionaryPath + "[" + oDbDictEntry.Key + "]";
                        listDictionary(tr, oDbOj as DBDictionary, "  " + sDictionaryPath, ref sOutput);
                    }
                    if (oDbOj is Xrecord)
                    {
                        Xrecord oXrecord = oDbOj as Xrecord;
                        if (oXrecord != null)
                        {
                            // Each value in the Xrecord's buffer becomes its own line, every one
                            // repeating the same key.
                            ResultBufferEnumerator enumer = oXrecord.Data.GetEnumerator();
                            while (enumer.MoveNext())
                            {
                                TypedValue value = enumer.Current;
                                sOutput = sOutput + "\r\n" + sDictionaryPath + oDbDictEntry.Key + "=" + value.Value.ToString();
                            }
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                // An exception ends only the level being listed; text already appended stays, and
                // the calling level goes on with its next entry.
                tr.WriteMessageLine(e.Message);
            }
        }
    }
}
