using System.Collections.Generic;
using System.Linq;

namespace GARNOTRO.Soundings.InfraFileReader
{
    /// <summary>
    /// Infra-file structure. <see cref="InfraFile.Headers"/> contains the file/kj definitions at the
    /// start of the file and <see cref="InfraFile.Blocks"/> contains the actual infra blocks.
    /// Multiple blocks with the same INFBB%-id are kept separate.
    /// </summary>
    public class InfraFile
        : IEnumerable<InfraFileBlock>
    {
        public InfraFileBlock Headers { get; set; }

        public List<InfraFileBlock> Blocks { get; set; }

        /// <summary>
        /// Set by EndBlock and cleared by the next added row, so the block after a -1 row is only
        /// opened once a row actually arrives.
        /// </summary>
        private bool newBlock;

        public InfraFile()
        {
            Headers = new InfraFileBlock();
            Blocks = new List<InfraFileBlock>();
        }

        public void Add(InfraFileBlock group)
        {
            Blocks.Add(group);
        }

        public void Add(InfraFileRow row)
        {
            // A row arriving before any block exists opens the first block, so rows are never
            // dropped even without a leading INFBB% row.
            if (!Blocks.Any() || newBlock)
            {
                CreateBlock();
            }
            // Cleared before adding so every following row joins the same block until the next
            // EndBlock.
            newBlock = false;
            Blocks.Last().Add(row);
        }

        /// <summary>
        /// Creates a new block. <see cref="Add(InfraFileRow)"/> creates one when there are
        /// no blocks yet or after <see cref="EndBlock"/>, so a -1 row doesn't leave an empty block behind.
        /// </summary>
        public void CreateBlock()
        {
            Blocks.Add(new InfraFileBlock());
        }
        
        public void EndBlock()
        {
            newBlock = true;
        }

        public IEnumerator<InfraFileBlock> GetEnumerator()
        {
            return Blocks.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return Blocks.GetEnumerator();
        }

        /// <summary>
        /// Indexes only Blocks; header rows are reached through Headers.
        /// </summary>
        public InfraFileBlock this[int i] => Blocks[i];

        public int Count => Blocks.Count;
    }

    /// <summary>
    /// Single file row parsed from an infra-file.
    /// </summary>
    public class InfraFileRow : IEnumerable<object>
    {
        #region Properties
        /// <summary>
        /// Typed values in file order; an entry is null where the text was "-" or did not convert
        /// to the expected type.
        /// </summary>
        public object[] Fields { get; set; }

        /// <summary>
        /// Raw split text kept beside Fields, so the original value is still readable when
        /// conversion gave null.
        /// </summary>
        public string[] Strings { get; set; }

        #endregion

        public InfraFileRow(object[] fields, string[] strings)
        {
            Fields = fields;
            Strings = strings;
        }

        #region Getters

        public IEnumerator<object> GetEnumerator()
        {
            return ((IEnumerable<object>)Fields).GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return Fields.GetEnumerator();
        }

        public object this[int i] => Fields[i];

        public int Count => Fields.Length;

        public bool IsNull(int i) => Fields[i] == null;

        public System.Type GetType(int i) => Fields[i]?.GetType();

        /// <summary>
        /// Casts throw when the field is null or of another type; the Try variants return null
        /// instead.
        /// </summary>
        public string GetString(int i) => (string)Fields[i];

        public long GetLong(int i) => (long)Fields[i];

        public double GetDouble(int i) => (double)Fields[i];

        public System.DateTime GetDate(int i) => (System.DateTime)Fields[i];

        public string TryGetString(int i) => Fields[i] as string;

        /// <summary>
        /// Integer fields are stored as long, so this returns null for a field that converted to
        /// double.
        /// </summary>
        public long? TryLong(int i) => Fields[i] as long?;

        public double? TryDouble(int i) => Fields[i] as double?;

        public System.DateTime? TryDate(int i) => Fields[i] as System.DateTime?;

        #endregion

        public override string ToString() => string.Join("; ", Fields);

    }

    /// <summary>
    /// A block of <see cref="InfraFileRow"/>s. Starting from infra code INFBB%, ending with infra code -1
    /// </summary>
    public class InfraFileBlock : IEnumerable<InfraFileRow>
    {
        public List<InfraFileRow> Lines { get; set; }

        public InfraFileBlock()
        {
            Lines = new List<InfraFileRow>();
        }

        public void Add(InfraFileRow line)
        {
            Lines.Add(line);
        }

        public IEnumerator<InfraFileRow> GetEnumerator()
        {
            return Lines.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return Lines.GetEnumerator();
        }

        public InfraFileRow this[int i] => Lines[i];

        public int Count => Lines.Count;
    }
}
