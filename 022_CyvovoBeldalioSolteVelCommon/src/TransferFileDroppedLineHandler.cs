using System;
using System.Collections.Generic;

namespace Cyvovo.Beldalio.SolteVel.Common
{
    public class TransferFileDroppedLineHandler
    {
        public List<TransferFileDroppedLine> droppedLines = new List<TransferFileDroppedLine>();


        public void AddLine(string Line, string Reason, string Type)
        {
            var i = TransferFileChecker.EnableDebug;
            droppedLines.Add(new TransferFileDroppedLine (Line, Reason, Type) );
        }

        public void Clear()
        {
            // Replaces the list rather than emptying it, so any list reference taken earlier keeps
            // the old entries.
            droppedLines = new List<TransferFileDroppedLine>();
        }

        public Int32 Count
        {
            get
            {
                return droppedLines.Count;
            }
        }


        public TransferFileDataSet.DroppedDataTable GetLinesInDataTable()
        {
            TransferFileDataSet ds = new TransferFileDataSet();
            int k = 0;
            foreach(TransferFileDroppedLine dLine in droppedLines)
            {
                
                // Row numbers start at zero and follow insertion order; columns are line, reason,
                // type.
                ds.Dropped.Rows.Add(new object[] { k++,dLine.Line, dLine.Reason,dLine.Type  } );
            }

            return ds.Dropped;

        }


        /// <summary>
        /// Records the line when nothing was dropped yet or the last entry differs. The line is
        /// whitespace-collapsed before comparing, so a stored raw line may fail to match and be
        /// added again.
        /// </summary>
        public void CheckLastErrorLine(string line)
        {
            if (droppedLines.Count == 0 || droppedLines[droppedLines.Count - 1].Line != TransferFileChecker.RemoveMultipleWhitespaces(line))
            {
                this.AddLine(line, "Virheellinen rivi poistettiin tuntemattomasta syystä" ,"Virhe");
               
            }
        }
    }
}
