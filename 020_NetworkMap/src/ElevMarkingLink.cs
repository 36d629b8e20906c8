/*
 * Gathers a reference line and, for each pipe id, its marking objects, then writes them as nested
 * xdata lists under RegAppExt on the base entity.
 */
using Autodesk.AutoCAD.DatabaseServices;
using System.Collections.Generic;

namespace NetworkMap
{
    internal class ElevMarkingLink : LinkData
    {
        internal ObjectId RefLineObjectId { get; set; }
        Dictionary<string, List<ObjectId>> pipeMarkingObjIds = new Dictionary<string, List<ObjectId>>();

        internal ElevMarkingLink(ObjectId baseObjId)
            : base(baseObjId)
        {
        }

        internal void AddPipeMarking(string pipeId, List<ObjectId> objIds)
        {
            // A second call with the same pipe id replaces the earlier list.
            pipeMarkingObjIds[pipeId] = objIds;
        }

        internal void Attach(Transaction tr)
        {
            // Nothing is written when the base entity fails XData.IsValid.
            if (!XData.IsValid(BaseObjId)) return;
            ResultBuffer rb = XData.Create(RegAppExt);
            // The layout is { { reference line } { one entry per pipe } }.
            XData.AddListStart(rb);
            XData.AddListStart(rb);
            AddAndConnect(tr, rb, RefLineObjectId);
            XData.AddListEnd(rb);
            XData.AddListStart(rb);
            foreach (KeyValuePair<string, List<ObjectId>> kvp in pipeMarkingObjIds)
            {
                AddConnectList(tr, rb, BaseObjId, kvp.Key, kvp.Value);
            }
            XData.AddListEnd(rb);
            XData.AddListEnd(rb);
            Attach(tr, rb, BaseObjId);
        }

    }
}
