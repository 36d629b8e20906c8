/*
 * Links a reference pipe entity to the entities of its drawn cross-sections by storing nested
 * handle lists in that pipe's extended data under RegAppCs. The first inner list holds the extents
 * handle followed by map pipe handles. Each later list starts with a cross-section's Nr, followed
 * by its reference line handle, outline handle and cross-section pipe handles. GetCsHandles parses
 * the nested lists. Read loads this object from any member entity, Attach rewrites the list for
 * this Nr, AttachExtents rewrites the first list, and DetachAll clears everything.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using System.Collections.Generic;
using System.Linq;

namespace NetworkMap
{
    internal class CrossSectionLink : LinkData
    {
        /// <summary>
        /// This registered application name tags every xdata buffer read or written here.
        /// </summary>
        internal static string RegAppCs { get { return "KR__APCS"; } }

        internal static void InitRegApp()
        {
            XData.InitRegApp(RegAppCs);            
        }

        internal string Nr { get; private set; }
        internal string RefLineHandle { get; private set; }
        internal string OutlineHandle { get; private set; }
        internal string ExtentsHandle { get; private set; }
        internal bool IsDeleted { get; set; }
        
        /// <summary>
        /// The getter turns the stored handle string back into an ObjectId. The setter ignores
        /// invalid ids, so the earlier handle stays in place. The two properties below work the
        /// same way.
        /// </summary>
        internal ObjectId RefLineObjectId
        {
            get
            {
                return XData.GetObjectId(RefLineHandle);
            }
            set
            {
                if (value.IsValid) RefLineHandle = value.Handle.ToString();
            }
        }
        internal ObjectId OutlineObjectId
        {
            get
            {
                return XData.GetObjectId(OutlineHandle);
            }
            set
            {
                if (value.IsValid) OutlineHandle = value.Handle.ToString();
            }
        }
        internal ObjectId ExtentsObjectId
        {
            get
            {
                return XData.GetObjectId(ExtentsHandle);
            }
            set
            {
                if (value.IsValid) ExtentsHandle = value.Handle.ToString();
            }
        }

        /// <summary>
        /// mapPipeHandles become the tail of the extents list, and csPipeHandles the tail of this
        /// Nr's list.
        /// </summary>
        List<string> mapPipeHandles = new List<string>();
        List<string> csPipeHandles = new List<string>();

        internal CrossSectionLink()
            : base()
        {
        }
        // map constructor:
        internal CrossSectionLink(ObjectId baseObjId)
            : base(baseObjId)
        {
        }
        // cs constructor
        internal CrossSectionLink(ObjectId baseObjId, string csNr)
            : base(baseObjId)
        {
            Nr = csNr;
        }
        // constructor for copies of map and cs base line entities
        internal CrossSectionLink(ObjectId baseObjId, string csNr, ObjectId outlineObjId, ObjectId refLineObjId, List<ObjectId> pipeObjIds)
            : base(baseObjId)
        {
            Nr = csNr;
            // A null or invalid id leaves the handle null.
            if (!outlineObjId.IsNull && outlineObjId.IsValid) OutlineHandle = outlineObjId.Handle.ToString(); 
            if (!refLineObjId.IsNull && refLineObjId.IsValid) RefLineHandle = refLineObjId.Handle.ToString();
            csPipeHandles = new List<string>();
            if (pipeObjIds != null)
            {
                foreach (ObjectId objId in pipeObjIds)
                {
                    csPipeHandles.Add(objId.Handle.ToString());
                }
            }
        }

        internal void AddCsPipe(ObjectId objId)
        {
            if (!objId.IsNull && objId.IsValid) csPipeHandles.Add(objId.Handle.ToString());
        }

        internal void AddMapPipe(Transaction tr, ObjectId objId, string pipeId)
        {
            // Null or invalid ids are ignored: nothing is recorded and no id is attached.
            if (objId.IsNull || !objId.IsValid) return;
            mapPipeHandles.Add(objId.Handle.ToString());
            AttachIdToCsPipe(tr, pipeId, objId); // Connect map pipe with cs pipe to allow ssget to select the map pipe when selecting the cs pipe
        }

        internal void AddChannelSurfaces(Transaction tr, List<ObjectId> objIds)
        {
            foreach (ObjectId objId in objIds)
            {
                // Every surface is tagged with this link's own DbId, the reference pipe's id,
                // rather than an id of its own.
                AddMapPipe(tr, objId, DbId);
            }
        }

        internal static string GetPipeDbId(Transaction tr, DBObject dbObj)
        {
            // Returns the first xdata value when it is an ASCII string, which is how
            // AttachIdToCsPipe writes it; otherwise it returns null.
            TypedValue[] tvs = XData.Get(dbObj, RegAppCs);
            if (tvs != null && tvs[0].TypeCode == (int)DxfCode.ExtendedDataAsciiString)
            {
                return tvs[0].Value.ToString();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Searches the lists after the extents list, skipping the Nr at position 0 of each. It
        /// returns the Nr of the first list that contains the entity's handle, or null.
        /// </summary>
        internal string GetCsNr(Transaction tr, ObjectId someCsObjId, ObjectId refPipeObjId)
        {
            List<List<string>> handleLists = GetCsHandles(tr, refPipeObjId);
            if (handleLists == null) return null;
            string csNr = null;
            string objHandle = someCsObjId.Handle.ToString();
            foreach (List<string> handleList in handleLists.Skip(1))
            {
                bool found = false;
                foreach (string handle in handleList.Skip(1))
                {
                    if (handle == objHandle)
                    {
                        found = true;
                        break;
                    }
                }
                if (found)
                {
                    csNr = handleList[0];
                    break;
                }
            }
            return csNr;
        }

        /// <summary>
        /// The reference pipe is found through LinkData.GetMainEntity and must have a DB id.
        /// ExtentsHandle and mapPipeHandles are set from the first list before the search, so they
        /// can change even when the method returns false. Handles missing from the end of a short
        /// list leave those properties unchanged. BaseObjId, DbId and Nr change only when a
        /// matching list is found.
        /// </summary>
        internal bool Read(Transaction tr, ObjectId someCsObjId)
        {
            ObjectId refPipeObjId = LinkData.GetMainEntity(tr, someCsObjId);
            string refPipeId = LinkData.GetDbId(refPipeObjId);
            if (refPipeId == null) return false;
            List<List<string>> handleLists = GetCsHandles(tr, refPipeObjId);
            if (handleLists == null || handleLists.Count == 0) return false;
            if (handleLists[0] != null && handleLists[0].Count > 0) 
            { 
                ExtentsHandle = handleLists[0][0];
                mapPipeHandles = handleLists[0].Skip(1).ToList();
            }
            string csNr = null;
            string objHandle = someCsObjId.Handle.ToString();
            foreach (List<string> handleList in handleLists.Skip(1))
            {
                bool found = false;
                if (handleList.Contains(objHandle))
                {
                    found = true;
                }
                if (found)
                {
                    csNr = handleList[0];
                    if (handleList.Count < 2) break;  // If no ref line, break
                    RefLineHandle = handleList[1];
                    if (handleList.Count < 3) break; // If no outline, break
                    OutlineHandle = handleList[2];
                    if (handleList.Count < 4) break; // If no pipes, break
                    csPipeHandles = handleList.Skip(3).ToList();
                    break;
                }
            }
            if (csNr == null) return false;
            BaseObjId = refPipeObjId;
            DbId = refPipeId;
            Nr = csNr;
            return true;
        }

        /// <summary>
        /// Walks the xdata with a depth counter. A "{" that reaches depth 2 opens a new inner list,
        /// a "}" that returns to depth 1 closes it, and every other value is added to the open
        /// list. For example, { { E M } { 3 R O P } } gives [[E,M],[3,R,O,P]]. Five or fewer values
        /// give an empty result. A value found outside an inner list throws, and the catch turns
        /// that into a null result.
        /// </summary>
        private List<List<string>> GetCsHandles(Transaction tr, ObjectId refPipeObjId)
        {
            if (refPipeObjId.IsNull)
            {
                return null;
            }
            DBObject dbObj = MapDrawing.GetDBObject(tr, refPipeObjId, OpenMode.ForRead);
            if (dbObj == null) return null;
            TypedValue[] tvs = XData.Get(dbObj, RegAppCs);
            List<List<string>> csArrayLists = new List<List<string>>();
            if (tvs != null && tvs.Length > 4)
            {
                List<string> csArrayList = null;
                try
                {
                    int level = 0;
                    for (int i = 0; i < tvs.Length; i++)
                    {
                        TypedValue tv = tvs[i];
                        bool isStart = false;
                        if (IsListStartOrEnd(tv, ref isStart))
                        {
                            if (isStart)
                            {
                                level++;
                                if (level == 2)
                                {
                                    csArrayList = new List<string>();
                                }
                            }
                            else
                            {
                                level--;
                                if (level == 1)
                                {
                                    csArrayLists.Add(csArrayList);
                                }
                            }
                        }
                        else
                        {
                            csArrayList.Add(tv.Value.ToString());
                        }
                    }
                }
                catch
                {
                    return null;
                }
            }
            return csArrayLists;
        }

        /// <summary>
        /// Every handle in the first list is passed to Erase, and so is every handle after the Nr
        /// in the later lists. The xdata is then replaced by an empty RegAppCs buffer. Returns
        /// false only when the existing xdata cannot be read.
        /// </summary>
        internal bool DetachAll(Transaction tr)
        {
            List<List<string>> handleLists = GetCsHandles(tr, BaseObjId);
            if (handleLists == null) return false;
            bool first = true;
            foreach (List<string> handles in handleLists)
            {
                if (first)
                {
                    if (handles.Count > 0)
                    {
                        foreach (string handle in handles)
                        {
                            Erase(tr, XData.GetObjectId(handle));
                        }
                    }
                    first = false;
                    continue;
                }
                foreach (string handle in handles.Skip(1))
                {
                    Erase(tr, XData.GetObjectId(handle));
                }
            }
            ResultBuffer rb = XData.Create(RegAppCs);
            Attach(tr, rb, BaseObjId);
            return true;
        }

        /// <summary>
        /// The first list and the lists of other Nrs are kept. For any list with this Nr, the
        /// handles after the Nr are passed to Erase and the list is dropped. Unless IsDeleted is
        /// set, a fresh list for this Nr is appended in the fixed order Nr, reference line,
        /// outline, pipes, and each entity is connected to BaseObjId. Setting IsDeleted before
        /// calling this removes the cross-section.
        /// </summary>
        internal bool Attach(Transaction tr)
        {
            List<List<string>> handleLists = GetCsHandles(tr, BaseObjId);
            if (handleLists == null) return false;
            List<List<string>> newHandleLists = new List<List<string>>();
            bool first = true;
            foreach (List<string> handles in handleLists)
            {
                if (first || handles.First().ToString() != Nr) // Never erase the first one, it can only have extents
                {
                    newHandleLists.Add(handles);
                    first = false;
                    continue;
                }
                foreach (string handle in handles.Skip(first ? 0 : 1)) // Skip Nr
                {
                    Erase(tr, XData.GetObjectId(handle));
                }
            }
            if (!IsDeleted)
            {
                List<string> newHandles = new List<string>();
                newHandles.Add(Nr);
                newHandles.Add(RefLineHandle);
                ConnectTo(tr, BaseObjId, RefLineHandle);
                newHandles.Add(OutlineHandle);
                ConnectTo(tr, BaseObjId, OutlineHandle);
                foreach (string handle in csPipeHandles)
                {
                    newHandles.Add(handle);
                    ConnectTo(tr, BaseObjId, handle);
                }
                newHandleLists.Add(newHandles);
            }
            ResultBuffer rb = XData.Create(RegAppCs);
            AddListOfLists(rb, newHandleLists);
            Attach(tr, rb, BaseObjId);
            return true;
        }

        /// <summary>
        /// Every handle in the old first list is passed to Erase. A new first list, made of
        /// ExtentsHandle followed by the map pipe handles, is inserted at the front, even when the
        /// xdata held no lists. The cross-section lists that follow are written back unchanged.
        /// </summary>
        internal bool AttachExtents(Transaction tr)
        {
            List<List<string>> handleLists = GetCsHandles(tr, BaseObjId);
            if (handleLists == null) return false;
            if (handleLists.Count > 0)
            {
                foreach (string handle in handleLists[0])
                {
                    Erase(tr, XData.GetObjectId(handle.ToString())); // Erase old extents list 
                }
                handleLists.RemoveAt(0);
            }
            List<string> extentsHandles = new List<string>(1) { ExtentsHandle };
            foreach (string pipeHandle in mapPipeHandles)
            {
                extentsHandles.Add(pipeHandle);
                ConnectTo(tr, BaseObjId, pipeHandle);
            }
            handleLists.Insert(0, extentsHandles);
            ResultBuffer rb = XData.Create(RegAppCs);
            AddListOfLists(rb, handleLists);
            Attach(tr, rb, BaseObjId);
            if (!ExtentsObjectId.IsNull)
            {
                ConnectTo(tr, BaseObjId, ExtentsObjectId);
            }
            return true;
        }

        private bool IsListStartOrEnd(TypedValue value, ref bool isStart)
        {
            // Only control strings count as list markers. "{" is a start, and any other control
            // string is treated as an end.
            if (value.TypeCode != (int)DxfCode.ExtendedDataControlString) return false;
            isStart = value.Value.ToString() == "{" ? true : false;
            return true;
        }

        /// <summary>
        /// Writes dbId as the single RegAppCs value on objId, which is the value GetPipeDbId reads
        /// back.
        /// </summary>
        internal void AttachIdToCsPipe(Transaction tr, string dbId, ObjectId objId)
        {
            ResultBuffer rb = XData.Create(RegAppCs);
            XData.AddValue(rb, dbId);
            Attach(tr, rb, objId);
        }

    }
}
