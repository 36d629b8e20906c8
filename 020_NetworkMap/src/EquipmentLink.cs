/*
 * Stores and restores an equipment entity's links to its drawn parts as xdata under the base
 * application name. The record holds the database id, five box slots, one outline id and any
 * number of cover ids. Read parses it into the fields, Attach rewrites it and connects each listed
 * object back to the base entity, and EraseExtensions erases the outline and covers and clears
 * their fields.
 */
using Autodesk.AutoCAD.DatabaseServices;
using System.Collections.Generic;
using System.Linq;

namespace NetworkMap
{
    internal class EquipmentLink : LinkData
    {
        internal ObjectId OutlineObjectId { get; set; }
        internal List<ObjectId> CoverObjectIds { get; set; }
        /// <summary>
        /// Box slots: Read fills this list from the first five stored ids, and Attach pads it to
        /// five entries.
        /// </summary>
        private List<ObjectId> boxObjectIds = new List<ObjectId>(5);

        internal EquipmentLink(ObjectId baseObjId) : base(baseObjId)
        {
            CoverObjectIds = new List<ObjectId>();
        }

        /// <summary>
        /// The first outline id becomes the outline and the rest become covers, so three outline
        /// ids give one outline and two covers. A null box list keeps the empty default.
        /// </summary>
        internal EquipmentLink(ObjectId baseObjId, string dbId, 
            List<ObjectId> boxObjIds, List<ObjectId> outlineObjIds) : base(baseObjId, dbId)
        {
            CoverObjectIds = new List<ObjectId>();
            if (boxObjIds != null) boxObjectIds = boxObjIds;
            if (outlineObjIds != null && outlineObjIds.Count > 0)
            {
                OutlineObjectId = outlineObjIds[0];
                if (outlineObjIds.Count > 1)
                {
                    CoverObjectIds.AddRange(outlineObjIds.Skip(1));
                }
            }
        }

        internal void AttachMarkings(Transaction tr, List<ObjectId> markingObjIds)
        {
            foreach (ObjectId mObjId in markingObjIds)
            {
                AttachMarking(tr, mObjId);
            }
        }

        internal void AttachMarking(Transaction tr, ObjectId markingObjId)
        {
            ConnectTo(tr, BaseObjId, markingObjId);
        }

        internal void AttachDTMXdata(Transaction tr, string diameter)
        {
            AttachDTMXdata(tr, diameter, 4);
        }

        internal void EraseExtensions(Transaction tr)
        {
            Erase(tr, OutlineObjectId);
            OutlineObjectId = ObjectId.Null;
            Erase(tr, CoverObjectIds);
            CoverObjectIds.Clear();
        }

        /// <summary>
        /// Index 1 holds the database id. From index 2 on, each ascii string value becomes an
        /// object id and is routed by the counter j: the first five go to the boxes, the sixth to
        /// the outline and the rest to the covers. Returns false when the base object has no record
        /// with a string id.
        /// </summary>
        internal bool Read(Transaction tr)
        {
            TypedValue[] data = Get(tr, RegAppBase);
            if (data == null) return false;
            DbId = data[1].Value.ToString();
            int j = 0;
            for (int i = 2; i < data.Length; i++)
            {
                if (data[i].TypeCode == (int)DxfCode.ExtendedDataAsciiString)
                {
                    ObjectId ObjectId = XData.GetObjectId(data[i].Value.ToString());
                    if (j < 5) boxObjectIds.Add(ObjectId);
                    else if (j == 5) OutlineObjectId = ObjectId;
                    else CoverObjectIds.Add(ObjectId);
                    j++;
                }
            }
            return true;
        }

        internal bool Attach(Transaction tr)
        {
            if (!IsValid(BaseObjId) || DbId == null) return false;
            // The first collected value is the stored database id, so skipping it leaves the
            // previously linked objects, which are erased before the new record is written.
            List<string> handles = GetHandles(tr);
            if (handles.Count > 1)
            {
                foreach (string handle in handles.Skip(1))
                {
                    Erase(tr, XData.GetObjectId(handle));
                }
            }
            ResultBuffer rb = XData.Create(RegAppBase);
            XData.AddListStart(rb);
            XData.AddString(rb, DbId);
            if (boxObjectIds != null && boxObjectIds.Count > 0 || IsValid(OutlineObjectId))
            {
                XData.AddListStart(rb);
                AddAndConnect(tr, rb, boxObjectIds);
                // Padding to five slots keeps the outline in sixth place, where Read expects it.
                // Two boxes, for example, get three nulls.
                for (var i = boxObjectIds.Count; i < 5; i++)
                {
                    XData.AddValue(rb, null);
                }
                AddAndConnect(tr, rb, OutlineObjectId);   // id of object outline polyline / circle
                AddAndConnect(tr, rb, CoverObjectIds);
                XData.AddListEnd(rb);
            }
            else
            {
                // With no boxes and no valid outline, a single null takes the place of the nested
                // list.
                XData.AddValue(rb, null);
            }
            XData.AddListEnd(rb);

            return Attach(tr, rb);
        }

        /// <summary>
        /// Gathers every value of the base record that is not a list start or end, in stored order.
        /// An exception ends the loop but keeps the values already gathered.
        /// </summary>
        private List<string> GetHandles(Transaction tr)
        {
            List<string> handles = new List<string>();
            if (BaseObjId.IsNull) return handles;
            DBObject dbObj = MapDrawing.GetDBObject(tr, BaseObjId);
            if (dbObj == null) return handles;
            TypedValue[] data = XData.Get(dbObj, RegAppBase);
            if (data != null && data.Length > 1)
            {
                try
                {
                    for (int i = 0; i < data.Length; i++)
                    {
                        var tv = data[i];
                        if (!IsListStartOrEnd(tv))
                        {
                            handles.Add(tv.Value.ToString());
                        }
                    }
                }
                catch { }
            }
            return handles;
        }
        private bool IsListStartOrEnd(TypedValue value)
        {
            return value.TypeCode == (int)DxfCode.ExtendedDataControlString;
        }
    }
}
