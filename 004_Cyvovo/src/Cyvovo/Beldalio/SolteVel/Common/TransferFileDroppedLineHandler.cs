using System;
using System.Collections.Generic;

namespace Cyvovo.Beldalio.SolteVel.Common
{
    public class TransferFileDroppedLineHandler
    {
        /// <summary>
        /// Clear replaces the list instead of emptying it, so references taken earlier keep the old
        /// entries.
        /// </summary>
        public List<TransferFileDroppedLine> droppedLines = new List<TransferFileDroppedLine>();

        public void AddLine(string Line, string Reason, string Type)
        {
            var debugEnabled = TransferFileChecker.EnableDebug;

            droppedLines.Add(new TransferFileDroppedLine(Line, Reason, Type));
        }

        public void Clear()
        {
            droppedLines = new List<TransferFileDroppedLine>();
        }

        public int Count
        {
            get { return droppedLines.Count; }
        }

        /// <summary>
        /// Records the line when nothing has been dropped yet. The last dropped line is compared
        /// after whitespace collapsing, so this input is normalized the same way before comparison;
        /// any mismatch records the line again with a generic error.
        /// </summary>
        public void CheckLastErrorLine(string line)
        {
            if (droppedLines.Count == 0 || droppedLines[droppedLines.Count - 1].Line != TransferFileChecker.RemoveMultipleWhitespaces(line))
            {
                AddLine(line, "Virheellinen rivi poistettiin tuntemattomasta syystä", "Virhe");
            }
        }
    }
}
