/*
 * Reads a text file line by line and turns each line into a Row that holds its values, using a
 * RowFormat to decide how each line is split. SetFormat and SetFile must both be called before
 * Read. Read then runs the steps in a fixed order: categorize each row, extract its values, merge
 * note rows into earlier rows for one named format, and print every row to the active AutoCAD
 * editor. Rows are kept in a dictionary keyed by their line position, and merged rows are removed
 * from it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace GARNOTRO.Base
{
    public class RowReader
    {
        private RowFormat _format;
        /// <summary>
        /// Keys start at 0 in file order. After note rows are merged away, the remaining keys keep
        /// their original numbers, so gaps can appear.
        /// </summary>
        private Dictionary<int, Row> _rows = new Dictionary<int, Row>();
        private Dictionary<string, Dictionary<int, Row>> _grouped = new Dictionary<string, Dictionary<int, Row>>();

        public RowReader()
        {
        }

        /// <summary>
        /// Only rows whose category is named "data" are included. Values at positions 4, 5 and 6
        /// are parsed as x, y and z with the current culture's number format, so a row with fewer
        /// than seven values or a non-numeric field throws.
        /// </summary>
        public Dictionary<int, List<double>> Temp_GetCoordinatesManual()
        {
            Dictionary<int, List<double>> coordinates = new Dictionary<int, List<double>>();
            foreach (KeyValuePair<int, Row> entry in _rows)
            {
                if (entry.Value.Category.Name.Equals("data"))
                {
                    double x = double.Parse(entry.Value.Values[4]);
                    double y = double.Parse(entry.Value.Values[5]);
                    double z = double.Parse(entry.Value.Values[6]);
                    coordinates.Add(entry.Key, new List<double>() { x, y, z });
                }
            }
            return coordinates;
        }

        public void Temp_PrintValuesSomewhere()
        {
            PrintRows();
        }

        public void SetFormat(RowFormat format)
        {
            _format = format;
        }

        public void SetFile(string path)
        {
            // Each call appends to the existing rows and continues numbering from the current
            // count, so two files read in a row share one index sequence.
            string[] lines = File.ReadAllLines(path);
            foreach (string line in lines)
            {
                _rows.Add(_rows.Count, new Row(line));
            }
        }

        /// <summary>
        /// The order matters: ExtractValues needs each row's Category from Categorize, and the
        /// merge step needs both Category and Values[0]. Printing comes last so that it shows the
        /// merged fields.
        /// </summary>
        public void Read()
        {
            Categorize();
            ExtractValues();
            Temp_MergeNotesManually();
            Temp_DetectGeometry();
            PrintRows();
        }

        private void Temp_DetectGeometry()
        {
            foreach (Row row in _rows.Values)
            {
            }
        }

        private void Categorize()
        {
            foreach (Row row in _rows.Values)
            {
                // _format must already be set, otherwise this dereferences null.
                row.Category = _format.CategoryOf(row.Original);
            }
        }

        private void ExtractValues()
        {
            foreach (Row row in _rows.Values)
            {
                RowFormat.RowCategory category = row.Category;
                // Error categories and any unknown type fall to the default case, so such a row
                // keeps the whole line as one value.
                switch (category.Type)
                {
                    case "fixed":
                        row.Slice();
                        break;
                    case "delimited":
                        row.Split();
                        break;
                    case "single":
                        row.Keep();
                        break;
                    default:
                        row.Keep();
                        break;
                }
            }
        }

        private void PrintRows()
        {
            foreach (KeyValuePair<int, Row> entry in _rows)
            {
                int index = entry.Key;
                Row row = entry.Value;
                string line = index.ToString() + " :: ";
                // Fields and values are paired by position; a row with fewer values than field
                // names prints an empty value for each missing one.
                List<string> fields = (row.Category.Fields ?? new string[0]).ToList();
                // Merged note names are listed after the category's own fields, matching the
                // positions AddField gives their values.
                fields.AddRange(row.AdditionalFields);
                for (int i = 0; i < fields.Count; i++)
                {
                    line = line + fields[i] + ":" + (i < row.Values.Count ? row.Values[i] : "");
                    if (i + 1 < fields.Count)
                    {
                        line += ", ";
                    }
                }
                AcadApp.DocumentManager.MdiActiveDocument?.Editor.WriteMessage("\n");
                AcadApp.DocumentManager.MdiActiveDocument?.Editor.WriteMessage(line);
            }
        }

        private void Temp_MergeNotesManually()
        {
            // Merging only runs for a format whose name is exactly "GT".
            if (_format.Name.Equals("GT"))
            {
                List<int> merged = new List<int>();
                foreach (KeyValuePair<int, Row> entry in _rows)
                {
                    int index = entry.Key;
                    Row row = entry.Value;
                    // The target is the nearest earlier row that has not itself been merged.
                    // Example: rows 0 data, 1 note, 2 note. Row 1 merges into 0, and for row 2 the
                    // target 1 is already merged, so it steps back to 0 and both notes end up on
                    // row 0.
                    int target = index - 1;
                    while (merged.Contains(target))
                    {
                        target--;
                    }
                    if (row.Category.Name == "note" && target >= 0)
                    {
                        // The first two characters of the note's first value are dropped before it
                        // is attached. A note shorter than two characters throws here.
                        string note = row.Values[0].Substring(2);
                        _rows[target].AddField(row.Category.Fields[0], note);
                        merged.Add(index);
                    }
                }
                // Removal waits until enumeration has finished, because a dictionary cannot be
                // changed while it is being enumerated.
                foreach (int index in merged)
                {
                    _rows.Remove(index);
                }
            }
        }

        public class Row
        {
            /// <summary>
            /// Static, so this one list is shared by every Row instance.
            /// </summary>
            private static List<string> _geometryGroups = new List<string>();

            private string _original;
            private RowFormat.RowCategory _category;
            private List<string> _values = new List<string>();
            private List<string> _additionalFields = new List<string>();

            public Row(string row)
            {
                _original = row;
            }

            public List<string> GeometryGroups
            {
                get { return _geometryGroups; }
            }

            public string Original
            {
                get { return _original; }
            }

            public RowFormat.RowCategory Category
            {
                get { return _category; }
                set { _category = value; }
            }

            public List<string> Values
            {
                get { return _values; }
                set { _values = value; }
            }

            public List<string> AdditionalFields
            {
                get { return _additionalFields; }
            }

            public void Slice()
            {
                // CategoryOf only lets a fixed row through when its length equals the sum of the
                // widths, so each Substring stays in range. Example: widths [3,5] on "ABC   12 "
                // give "ABC" and "12".
                int[] widths = _category.Widths;
                int width;
                int start = 0;
                for (int i = 0; i < widths.Length; i++)
                {
                    width = widths[i];
                    _values.Add(_original.Substring(start, width).Trim());
                    start += width;
                }
            }

            public void Split()
            {
                string separator = _category.Separator;
                // The whole separator string splits the row, and empty entries are kept, so ";;"
                // gives an empty field.
                _values = _original.Split(new string[] { separator }, StringSplitOptions.None).ToList();
            }

            public void Keep()
            {
                // Replaces any earlier values with the whole original line as a single value.
                _values = new List<string>() { _original };
            }

            public void AddField(string fieldName, string value)
            {
                // A row short of its category's fields is padded, so the added field keeps its own name.
                while (_values.Count < (_category.Fields?.Length ?? 0)) _values.Add("");
                _additionalFields.Add(fieldName);
                _values.Add(value);
            }
        }
    }
}
