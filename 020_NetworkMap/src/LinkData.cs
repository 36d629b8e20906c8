/*
 * Base for the link classes, which read and write xdata records that tie a main entity to its
 * related drawing objects. A main entity carries a base-application record whose first value is a
 * list start and whose second is its database id. ConnectTo gives each related object a record
 * under the same name that holds only the main entity's id. GetMainEntity and GetDbId tell the two
 * kinds apart by the first value's type code, so any linked object can be traced back to its main
 * entity.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Document = Autodesk.AutoCAD.ApplicationServices.Document;
using System.Collections.Generic;
using System.Linq;

namespace NetworkMap
{
    internal class LinkData : XData
    {
        internal static string RegAppBase { get { return "KR__APHA"; } }
        internal static string RegAppExt { get { return "KR__APLI"; } }
        internal static string RegAppDTM { get { return "KR__APDTM"; } }
        internal static string RegAppd { get { return "KR__APDE"; } }
        internal static string RegAppsd { get { return "KR__APSD"; } }
        internal static string RegAppMhM { get { return "KR__APMM"; } }

        /// <summary>
        /// AutoCAD needs an application name registered in the drawing before xdata can be stored
        /// under it, so this passes all six names used by the link classes to the registration
        /// helper.
        /// </summary>
        internal static void InitBaseRegApps()
        {
            InitRegApps(new List<string>() { RegAppBase, RegAppExt, RegAppDTM, RegAppd, RegAppsd, RegAppMhM });
        }

        internal ObjectId BaseObjId { get; set; }
        internal string DbId { get; set; }

        internal LinkData() { }

        internal LinkData(ObjectId baseObjId)
        {
            BaseObjId = baseObjId;
        }

        internal LinkData(ObjectId baseObjId, string dbId)
        {
            BaseObjId = baseObjId;
            DbId = dbId;
        }

        /// <summary>
        /// Handles that do not yield a valid id are dropped, so the result can be shorter than the
        /// input. Null input returns null, not an empty list.
        /// </summary>
        internal List<ObjectId> GetObjectIds(List<string> handles)
        {
            if (handles == null) return null;
            List<ObjectId> handleIds = new List<ObjectId>();
            foreach (string h in handles)
            {
                ObjectId hObjId = XData.GetObjectId(h);
                if (IsValid(hObjId)) handleIds.Add(hObjId);
            }
            return handleIds;
        }

        /// <summary>
        /// Add related entity reference to extended data and related entity in Autocad
        /// </summary>
        /// <param name="tr">transaction to attach xdata</param>
        /// <param name="sourceId">source entity id</param>
        /// <param name="targetHandle">target entity handle</param>
        /// <returns>boolean</returns>
        internal bool ConnectTo(Transaction tr, ObjectId sourceId, string targetHandle)
        {
            return ConnectTo(tr, sourceId, XData.GetObjectId(targetHandle));
        }

        /// <summary>
        /// Add related entity reference to extended data and related entity in Autocad
        /// </summary>
        /// <param name="tr">transaction to attach xdata</param>
        /// <param name="sourceId">source entity id</param>
        /// <param name="targetId">target entity id</param>
        /// <returns>boolean</returns>
        internal bool ConnectTo(Transaction tr, ObjectId sourceId, ObjectId targetId)
        {
            // Writes the back-reference: the target receives a base-application record holding
            // only the source id. Returns true once both ids are non-null and valid, whatever the
            // attach call does.
            if (sourceId.IsNull || targetId.IsNull || !sourceId.IsValid || !targetId.IsValid) return false;
            ResultBuffer rb = XData.Create(RegAppBase);
            XData.AddValue(rb, sourceId);
            Attach(tr, rb, targetId);

            return true;
        }

        /// <summary>
        /// Get extended data object result buffer
        /// </summary>
        /// <param name="appName">registered application name</param>
        /// <returns>TypedValue[]</returns>
        internal TypedValue[] Get(Transaction tr, string appName)
        {
            // Returns only records whose second value is an ascii string, as the link Attach
            // methods write them. Back-reference records have a single value and give null.
            TypedValue[] data = XData.Get(tr, BaseObjId, appName);
            if (data != null && data.Length > 1
                && data[1].TypeCode == (int)DxfCode.ExtendedDataAsciiString)
            {
                return data;
            }

            return null;
        }

        /// <summary>
        /// Opens and commits its own transaction on the active document and returns a null id when
        /// no document is open.
        /// </summary>
        internal static ObjectId GetMainEntity(ObjectId objId)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            if (doc == null) return ObjectId.Null;
            Database db = doc.Database;
            ObjectId mainObjId = ObjectId.Null;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                mainObjId = GetMainEntity(tr, objId, out string network);
                tr.Commit();
            }
            return mainObjId;
        }

        internal static ObjectId GetMainEntity(Transaction tr, ObjectId objId)
        {
            return GetMainEntity(tr, objId, out string network);
        }

        /// <summary>
        /// If the first value is a control string and more values follow, the object carries a main
        /// record and is its own main entity. If the first value is an ascii string, it is a
        /// back-reference and is parsed to the main entity's id. Anything else gives a null id. The
        /// network is the first character of the inspected entity's layer name.
        /// </summary>
        internal static ObjectId GetMainEntity(Transaction tr, ObjectId objId, out string network)
        {
            network = null;
            DBObject dbObj = MapDrawing.GetDBObject(tr, objId);
            if (dbObj == null) return ObjectId.Null;
            TypedValue[] data = XData.Get(dbObj, RegAppBase);
            if (data == null || data.Length == 0) return ObjectId.Null;
            ObjectId mainObjId = ObjectId.Null;
            TypedValue tv = data[0];
            if (data.Length > 1 && tv.TypeCode == (int)DxfCode.ExtendedDataControlString)
            {
                mainObjId = dbObj.ObjectId;
            }
            else if (tv.TypeCode == (int)DxfCode.ExtendedDataAsciiString)
            {
                mainObjId = XData.GetObjectId(tv.Value.ToString());
            }
            else
            {
                return ObjectId.Null;
            }

            if (dbObj is Entity) network = (dbObj as Entity).Layer.Substring(0, 1);

            return mainObjId;
        }
        
        internal static string GetDbId(ObjectId objId)
        {
            if (objId.IsNull || !objId.IsValid) return null;
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            string dbId = null;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                dbId = GetDbId(tr, objId);
                tr.Commit();
            }
            return dbId;
        }

        internal static string GetDbId(Transaction tr, ObjectId objId)
        {
            return GetDbId(MapDrawing.GetDBObject(tr, objId));
        }

        /// <summary>
        /// Returns an id only for a main record, where the first value is a control string and the
        /// second an ascii string. Back-references and absent data give null.
        /// </summary>
        internal static string GetDbId(DBObject dbObj)
        {
            if (dbObj == null) return null;
            TypedValue[] data = XData.Get(dbObj, RegAppBase);
            if (data == null || data.Length < 2) return null;
            TypedValue tv = data[0];
            if (tv.TypeCode != (int)DxfCode.ExtendedDataControlString) return null;
            tv = data[1];
            if (tv.TypeCode != (int)DxfCode.ExtendedDataAsciiString) return null;
            return tv.Value.ToString();
        }

        /// <summary>
        /// Fixes the list to objIdListLength entries. Shorter input is padded with null ids, and
        /// the passed list itself grows. Longer input is cut to its first entries. With a length of
        /// 4, two ids give two ids and two nulls, and six ids give the first four. Null input gives
        /// four nulls.
        /// </summary>
        internal void AddConnectList(Transaction tr, ResultBuffer rb, ObjectId baseObjId, 
            string listKey, List<ObjectId> objIds, int objIdListLength)
        {
            List<ObjectId> ids = objIds != null ? objIds : new List<ObjectId>(objIdListLength);
            int count = objIds != null ? objIds.Count : 0;
            while (ids.Count < objIdListLength) ids.Add(ObjectId.Null);
            if (count > objIdListLength)
            {
                ids = objIds.Take(objIdListLength).ToList();
            }
            AddConnectList(tr, rb, baseObjId, listKey, ids);
        }

        /// <summary>
        /// Writes a nested list, headed by listKey when it is given. Each valid id is written and
        /// connected to baseObjId, and each invalid id becomes a null that keeps its position. Null
        /// or empty input writes one null instead of a list.
        /// </summary>
        internal void AddConnectList(Transaction tr, ResultBuffer rb, ObjectId baseObjId, 
            string listKey, List<ObjectId> objIds)
        {
            if (objIds == null || objIds.Count == 0)
            {
                XData.AddValue(rb, null);
                return;
            }
            XData.AddListStart(rb);
            if (listKey != null)
            {
                XData.AddValue(rb, listKey);
            }
            foreach (var o in objIds)
            {
                if (IsValid(o))
                {
                    XData.AddValue(rb, o);
                }
                else
                {
                    XData.AddValue(rb, null);
                    continue;
                }
                ConnectTo(tr, baseObjId, o);
            }
            XData.AddListEnd(rb);
        }

        internal void AddAndConnect(Transaction tr, ResultBuffer rb, List<ObjectId> objIds)
        {
            if (objIds == null) return;
            foreach (var o in objIds)
            {
                AddAndConnect(tr, rb, o);
            }
        }

        /// <summary>
        /// The id is written unchecked, and ConnectTo then skips a null or invalid id, so such an
        /// id is stored but not connected.
        /// </summary>
        internal void AddAndConnect(Transaction tr, ResultBuffer rb, ObjectId objId)
        {
            XData.AddValue(rb, objId);
            ConnectTo(tr, BaseObjId, objId);
        }

        internal bool Attach(Transaction tr, ResultBuffer rb)
        {
            return Attach(tr, rb, BaseObjId);
        }

        /// <summary>
        /// Writes a DTM-application record holding the database id, diameter and reference point
        /// mode as strings onto the base entity. The attach result is discarded.
        /// </summary>
        internal void AttachDTMXdata(Transaction tr, string diameter, int refPtMode)
        {
            ResultBuffer rb = XData.Create(RegAppDTM);
            XData.AddListStart(rb);
            XData.AddString(rb, DbId);
            XData.AddString(rb, diameter);
            XData.AddString(rb, refPtMode.ToString());
            XData.AddListEnd(rb);
            Attach(tr, rb);
        }
    }
}
