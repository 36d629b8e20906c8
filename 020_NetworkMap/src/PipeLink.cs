using GARNOTRO.Base;
using System.Collections.Generic;
using ACDB = Autodesk.AutoCAD.DatabaseServices;

namespace NetworkMap
{
    /// <summary>
    /// De verbinding tussen pijlspits en database-id, plus de GUID's van de onderdelen van de pijl.
    /// </summary>
    class PipeLink : LinkData
    {
        internal ACDB.ObjectId ArrowObjectId { get; private set; }
        /// <summary>
        /// De bovenkant, zijkant en bodem. De bodem heeft 3 delen, dus dit zijn er 5.
        /// </summary>
        List<ACDB.ObjectId> boxObjectIds = new List<ACDB.ObjectId>(5);
        /// <summary>
        /// Vanaf 6 en 7 de markeringen
        /// </summary>
        List<ACDB.ObjectId> markingObjectIds = new List<ACDB.ObjectId>(2);

        /// <summary>
        /// Een lege pijl met uitsluitend het database-id opgegeven
        /// </summary>
        /// <param name="baseObjId">De object-id van de basis polyline, zijnde de pijl in de hogere laag</param>
        internal PipeLink(ACDB.ObjectId baseObjId)
            : base(baseObjId)
        {
        }

        internal PipeLink(ACDB.ObjectId baseObjId, string dbId, ACDB.ObjectId arrowObjId, List<ACDB.ObjectId> boxObjIds, List<ACDB.ObjectId> markingObjIds)
            : base(baseObjId, dbId)
        {
            this.ArrowObjectId = arrowObjId;
            if (boxObjIds != null)
                this.boxObjectIds = boxObjIds;
            if (markingObjIds != null)
                this.markingObjectIds = markingObjIds;
        }

        /// <summary>
        /// Hang de symbolen en verbindingen voor apparatuur aan de volledige pijl.
        /// </summary>
        /// <param name="tr">Transactie van het objekt waar de XData aan gehangen gaat worden.</param>
        internal void AttachEquipmentSymbols(ACDB.Transaction tr, List<ACDB.ObjectId> eqObjIds)
        {
            var entData = XData.Create(RegAppExt);
            XData.AddListStart(entData);
            foreach (var id in eqObjIds)
            {
                XData.AddValue(entData, id);
            }
            XData.AddListEnd(entData);
            Attach(tr, entData);
        }

        /// <summary>
        /// bij standard diameters in mm met verschillende overvulling bij rioleringsstelsel, i.e. off-ID, en met het hart naar binnen
        /// </summary>
        internal void AttachDTMXdata(ACDB.Transaction tr, string diameter, bool isRefPtInsideBottom)
        {
            // The value passed to the base is 7 when the reference point is the inside bottom,
            // otherwise 1.
            base.AttachDTMXdata(tr, diameter, isRefPtInsideBottom ? 7 : 1);
        }

        /// <summary>
        /// Lees de hele pijl in inclusief de koppeling met het equipment.
        /// </summary>
        /// <param name="tr">De lopende transactie.</param>
        internal bool Read(ACDB.Transaction tr)
        {
            var tv = Get(tr, RegAppBase);
            if (tv == null) return false;

            // Item 0 is the application name and item 1 the database id; object ids follow from
            // item 2 on.
            DbId = tv[1].Value.ToString();
            // Only text items count as slots, so list markers and nulls don't move the position.
            int n = 0; // 0 pijl, 1-5 blok, vanaf 6 marking
            for (int i = 2; i < tv.Length; i++)
            {
                if (tv[i].TypeCode == 1000)
                {
                    var id = XData.GetObjectId(tv[i].Value.ToString());
                    if (n == 0)
                        this.ArrowObjectId = id;
                    else if (n < 6)
                        this.boxObjectIds.Add(id);
                    else
                        this.markingObjectIds.Add(id);
                    n++;
                }
            }

            return true;
        }

        internal bool Attach(ACDB.Transaction tr)
        {
            // Nothing is written without a valid base object and a database id.
            if (!XData.IsValid(BaseObjId) || DbId == null) return false;

            var entData = XData.Create(RegAppBase);
            XData.AddListStart(entData);
            XData.AddString(entData, DbId);
            // With no parts at all a single null takes the place of the whole id list.
            if (boxObjectIds.Count == 0 && markingObjectIds.Count == 0 && !XData.IsValid(ArrowObjectId))
            {
                XData.AddValue(entData, null);
            }
            else
            { 
                XData.AddListStart(entData);
                this.AddAndConnect(tr, entData, ArrowObjectId);
                this.AddAndConnect(tr, entData, boxObjectIds);
                // Pads up to a fixed index so Read, counting slots, finds the markings at position
                // 6 onwards.
                for (int i = boxObjectIds.Count; i < 6; i++)
                    XData.AddValue(entData, null);
                this.AddAndConnect(tr, entData, markingObjectIds);
                XData.AddListEnd(entData);
            }
            XData.AddListEnd(entData);
            return Attach(tr, entData);
        }
    }
}
