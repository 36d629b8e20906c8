/*
 * Holds one rejected input line with its reason and type, plus the value TransferFileChecker.lineN
 * had when the record was created.
 */
using System;

namespace Cyvovo.Beldalio.SolteVel.Common
{
    public class TransferFileDroppedLine
    {
        public string Line;
        public string Reason;
        public string Type;
        public int? Number;

        public TransferFileDroppedLine(string Line, string Reason, string Type)
        {
            this.Line = Line;
            this.Reason = Reason;
            this.Type = Type;
            this.Number = TransferFileChecker.lineN;
        }
    }
}
