/*
 * Options that InfraReader passes to TransferFileChecker; the id prefix defaults to "A", and the
 * other values default to zero, MinValue or false.
 */
using System;

namespace GARNOTRO.Soundings.InfraFileReader
{
    public class MissingDataOptions
    {
        #region Properties 

        public string IdPrefix { get; set; } = "A";

        public int IdCounterStart { get; set; }

        public DateTime Date { get; set; }

        public bool AutogenerateSecondaryPointId { get; set; }
        #endregion
    }
}
