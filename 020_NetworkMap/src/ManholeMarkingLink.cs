/*
 * Collects marking and number object ids for an entity and stores them under the manhole-marking
 * application name as two nested lists, markings first. Each id is connected back to the base
 * entity under the base application name.
 */
using Autodesk.AutoCAD.DatabaseServices;
using System.Collections.Generic;

namespace NetworkMap
{
    internal class ManholeMarkingLink : LinkData
    {
        private List<ObjectId> markingObjIds = new List<ObjectId>();
        private List<ObjectId> nrObjIds = new List<ObjectId>();

        internal ManholeMarkingLink(ObjectId baseObjId) : base(baseObjId) { }

        /// <summary>
        /// Null or invalid ids are ignored, here and in AddNr.
        /// </summary>
        internal void AddMarking(ObjectId objId)
        {
            if (objId.IsNull || !objId.IsValid) return;
            markingObjIds.Add(objId);
        }
        internal void AddNr(ObjectId objId)
        {
            if (objId.IsNull || !objId.IsValid) return;
            nrObjIds.Add(objId);
        }

        internal void Attach(Transaction tr)
        {
            // Nothing is written without a valid base entity and at least one marking. An empty
            // number list still writes an empty nested list, which keeps the two-list layout.
            if (!IsValid(BaseObjId) || markingObjIds.Count == 0) return;
            ResultBuffer rb = XData.Create(RegAppMhM);
            XData.AddListStart(rb);
            XData.AddListStart(rb);
            AddAndConnect(tr, rb, markingObjIds);
            XData.AddListEnd(rb);
            XData.AddListStart(rb);
            AddAndConnect(tr, rb, nrObjIds);
            XData.AddListEnd(rb);
            XData.AddListEnd(rb);
            Attach(tr, rb, BaseObjId);
        }
    }
}
