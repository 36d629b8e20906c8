/*
 * Holds one event table row, taking each property from the row position that DataColumn gives it.
 */
using System.Collections.Generic;

namespace NetworkMap
{
    internal class Event
    {
        /// <summary>
        /// Positions of the values in an event row, in the order the event columns are selected.
        /// </summary>
        internal enum DataColumn
        {
            Id, VERKKO, TYYPPI, TOTEUMA, SPESIFIKAATIO, ConnPipeId, ConnEqId, ConnEventId
        }

        internal string Id { get; set; }
        internal string Network { get; set; }
        internal string Type { get; set; }
        internal string Completion { get; set; }
        internal string Spesification { get; set; }
        internal string ConnPipeId { get; set; }
        internal string ConnEqId { get; set; }
        internal string ConnEventId { get; set; }
        internal string AcLink { get; set; }

        /// <summary>
        /// The row needs at least eight values, one per DataColumn entry, or indexing throws.
        /// AcLink is not set here and stays null until it is assigned.
        /// </summary>
        internal Event(List<string> tableRow)
        {
            Id = tableRow[(int)DataColumn.Id];
            Network = tableRow[(int)DataColumn.VERKKO];
            Type = tableRow[(int)DataColumn.TYYPPI];
            Completion = tableRow[(int)DataColumn.TOTEUMA];
            Spesification = tableRow[(int)DataColumn.SPESIFIKAATIO];
            ConnPipeId = tableRow[(int)DataColumn.ConnPipeId];
            ConnEqId = tableRow[(int)DataColumn.ConnEqId];
            ConnEventId = tableRow[(int)DataColumn.ConnEventId];
        }
    }
}
