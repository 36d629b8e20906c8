/*
 * Reads an infra file from disk, passes its text through TransferFileChecker configured from
 * MissingDataOptions, and parses the checked text line by line into an InfraFile. Blank lines and
 * lines starting with "!" are skipped. Each remaining line is split on whitespace and converted by
 * one shared InfraConverter, so the TT context carries across lines. FO and KJ rows go to the
 * headers, other rows go to blocks, and a -1 row closes the current block.
 */
using System.IO;
using System.Text.RegularExpressions;
using Cyvovo.Beldalio.SolteVel.Common;

namespace GARNOTRO.Soundings.InfraFileReader
{
    /// <summary>
    /// Reads an infra formatted file from a string.
    /// Uses the <see cref="TransferFileChecker"/> class to check the content.
    /// </summary>
    public class InfraReader
    {
        private TransferFileChecker tfc;
        private MissingDataOptions mdo;

        public InfraReader()
        {
            mdo = new MissingDataOptions();
        }

        public InfraReader(MissingDataOptions mdo)
            : this()
        {
            this.mdo = mdo;
        }

        public InfraFile Read(string filename)
        {
            // Encoding.Default decides how the file's bytes become text.
            var content = File.ReadAllText(filename, System.Text.Encoding.Default);
            // A new checker is built on every Read, using the current option values.
            tfc = new TransferFileChecker(new SoundingTypeSelector(), content, mdo.IdPrefix, mdo.IdCounterStart, mdo.Date, mdo.AutogenerateSecondaryPointId);
            var checkedContent = tfc.CheckEverything();

            return ReadChecked(checkedContent);
        }

        private InfraFile ReadChecked(string content)
        {
            using(var reader = new StringReader(content))
            {
                var infraFile = new InfraFile();
                var converter = new InfraConverter();
                while (true)
                {
                    string line = reader.ReadLine();
                    if (line == null)
                    {
                        break;
                    }
                    // Trimming first lets indented comment lines be skipped and keeps the split
                    // from producing empty edge fields.
                    line = line.Trim();
                    if (line.StartsWith("!") || string.IsNullOrEmpty(line))
                    {
                        continue;
                    }

                    var infraRow = ParseLine(line, converter);
                    InsertRow(infraRow, infraFile);
                }

                return infraFile;
            }
        }

        private void InsertRow(InfraFileRow row, InfraFile file)
        {
            // TryGetString gives null when field 0 is not a string, as happens for non-regular
            // rows converted with a numeric first type, so those rows fall to the blocks.
            if (row.TryGetString(0) == "FO" || row.TryGetString(0) == "KJ")
            {
                file.Headers.Add(row);
            }
            else
            {
                file.Add(row);
            }

            // The -1 row is added to the current block before EndBlock, so it closes that block
            // and the next row starts a new one.
            if (row.TryGetString(0) == "-1")
            {
                file.EndBlock();
            }
        }

        private InfraFileRow ParseLine(string line, InfraConverter converter)
        {
            var fields = Regex.Split(line, @"\s+");
            return new InfraFileRow(converter.ConvertRow(fields), fields);
        }
    }
}
