/*
 * Links an event entity to a reference line and an inverse line through xdata under the base
 * application name. Attach writes the database id and then either a nested list of both line ids
 * or a single null when neither is valid, and it connects each line back to the base entity. Read
 * recovers the id and both lines from that record.
 */
using Autodesk.AutoCAD.DatabaseServices;

namespace NetworkMap
{
    internal class EventLink : LinkData
    {
        private ObjectId invLineObjectId;
        private ObjectId refLineObjectId;
        
        internal EventLink(ObjectId baseObjId) : base(baseObjId) { }

        internal EventLink(ObjectId baseObjId, string dbId, ObjectId refLineObjId,
                                                             ObjectId invLineObjId) : base(baseObjId, dbId)
        {
            this.refLineObjectId = refLineObjId;
            this.invLineObjectId = invLineObjId;
        }

        internal bool Read(Transaction tr)
        {
            TypedValue[] data = Get(tr, RegAppBase);
            if (data == null) return false;
            DbId = data[1].Value.ToString();
            refLineObjectId = ObjectId.Null;
            // A record shorter than five values holds no nested line list, so both lines stay
            // null.
            if (data.Length < 5)
            {
                invLineObjectId = ObjectId.Null;
                return true;
            }
            // Index 2 holds the nested list start, so the reference line is at index 3 and the
            // inverse line at index 4. A value that is not an ascii string leaves its line null.
            TypedValue tv = data[3];
            if (tv.TypeCode == (int)DxfCode.ExtendedDataAsciiString)
            {
                refLineObjectId = XData.GetObjectId(tv.Value.ToString());
            }
            invLineObjectId = ObjectId.Null;
            tv = data[4];
            if (tv.TypeCode == (int)DxfCode.ExtendedDataAsciiString)
            {
                invLineObjectId = XData.GetObjectId(tv.Value.ToString());
            }

            return true;
        }

        internal bool Attach(Transaction tr)
        {
            if (!IsValid(BaseObjId) || DbId == null) return false;
            ResultBuffer rb = XData.Create(RegAppBase);
            XData.AddListStart(rb);
            XData.AddString(rb, DbId);
            if (!IsValid(refLineObjectId) && !IsValid(invLineObjectId))
            {
                XData.AddValue(rb, null);
            }
            else
            {
                XData.AddListStart(rb);
                AddAndConnect(tr, rb, refLineObjectId);
                AddAndConnect(tr, rb, invLineObjectId);
                XData.AddListEnd(rb);
            }
            XData.AddListEnd(rb);
            return Attach(tr, rb);
        }
    }
}
