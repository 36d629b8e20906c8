/*
 * Holds one dropped transfer-file line with its reason and type, stamping the current shared
 * checker line number when constructed.
 */
namespace Cyvovo.Beldalio.SolteVel.Common
{
    public class TransferFileDroppedLine
    {
        public string Line;
        public string Reason;
        public string Type;
        public int? Number;

        public TransferFileDroppedLine(string Line,string Reason,string Type)
        {
            this.Line = Line;
            this.Reason = Reason;
            this.Type = Type;
            // Captured now, so create this while lineN still refers to the dropped line.
            this.Number = TransferFileChecker.lineN;


        }
    }
}
