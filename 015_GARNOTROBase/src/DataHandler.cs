/*
 * Parses a text file into a list of ExpandoObject rows, one per line, and serializes them back
 * either as text or as filtered field sets. The constructor records metadata and then runs Import,
 * which numbers the lines, asks the RowFormat for each line's category, and then extracts fields
 * by slicing fixed widths, splitting on a separator or keeping the whole line. Rows whose category
 * is not "data" may then be merged into a neighbouring row. Error messages and error row numbers
 * pile up in two lists as extraction runs. Export(string) first applies the format's field
 * operations to the shared rows in place and then copies out the requested fields.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Linq;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using acad = Autodesk.AutoCAD.ApplicationServices.Application;

namespace GARNOTRO.Base
{
    /// <summary>
    /// Every row is an ExpandoObject with at least raw (the line text) and rawId (its 1-based line
    /// number); category and the extracted fields are added by later steps.
    /// </summary>
    class DataHandler
    {
        private RowFormat _format;
        private string _path;
        private List<ExpandoObject> _data;
        /// <summary>
        /// Holds "creation" and "source"; error messages and the "metadata" field operation read
        /// from it, so it must be filled before Import runs.
        /// </summary>
        private Dictionary<string, string> _metadata = new Dictionary<string, string>();
        /// <summary>
        /// Keys skipped when a row is merged into another, so the target keeps its own identity and
        /// category.
        /// </summary>
        private List<string> _mergeFieldsToIgnore = new List<string>() { "rawId", "category" };
        private string lang = "fi";
        private List<string> _errors = new List<string>();
        private List<int> _errorRows = new List<int>();
        /// <summary>
        /// Message table keyed first by language and then by message id; the error text in
        /// ExtractValues is built from ids "1" and "2" of the current lang.
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> _text = new Dictionary<string, Dictionary<string, string>>()
        {
            { "fi", new Dictionary<string, string>() { { "1", "Virhe rivillä" }, { "2", "tiedostossa" } } }
        };

        /// <summary>
        /// Read given path's file into this._data as application specific set of data.
        /// </summary>
        public DataHandler(RowFormat format, string path)
        {
            // The whole file is read before any field is set, so a missing or unreadable path
            // throws before the object exists.
            var data = File.ReadAllLines(path);
            _path = path;
            _format = format;
            // Must run before Import, because the error messages built during extraction read
            // _metadata["source"].
            SaveMetadata();
            Import(data);
        }

        public List<string> GetErrors()
        {
            return _errors;
        }

        public List<int> GetErrorRows()
        {
            return _errorRows;
        }

        /// <summary>
        /// Replaces the row list but does not clear _errors or _errorRows, so calling it again adds
        /// the new errors to the old ones.
        /// </summary>
        public void Import(string[] data)
        {
            _data = new List<ExpandoObject>();
            InitDataFrom(data);
            // Only the "row" type leads to categorizing, extraction and merging; for other types
            // the rows keep just raw and rawId.
            ProcessAs(_format.Structure.type);
        }

        /// <summary>
        /// Change a value in rawId-identified row's field to something else.
        /// This change affects data container and is used when exporting.
        /// </summary>
        public void ChangeValue(int rawId, string field, object newValue)
        {
            // An empty string leaves the row unchanged; any other value is stored as is, and a
            // field name the row lacks is added.
            if (newValue.ToString().Length == 0) return;
            for (int i = 0; i < _data.Count; i++)
            {
                try
                {
                    // Rows are matched by their line number, not their list position; the empty
                    // catch skips any row whose rawId cannot be read, and the first match ends the
                    // search.
                    if ((int)((IDictionary<string, object>)_data[i])["rawId"] == rawId)
                    {
                        ((IDictionary<string, object>)_data[i])[field] = newValue;
                        break;
                    }
                } catch { }
                
            }
        }

        /// <summary>
        /// Produce only data and ignore any metadata like creation date.
        /// </summary>
        public string Export()
        {
            string data = "";

            // Only rows whose category name is "data" and whose type is "fixed" or "delimited"
            // produce a line; each line ends with "\n", including the last.
            foreach (dynamic point in _data)
            {
                if (point.category.Name == "data")
                {
                    string type = point.category.Type as string;

                    if (type == "fixed")
                    {
                        data += JoinFixed(point) + "\n";
                    }
                    else if (type == "delimited")
                    {
                        data += JoinDelimited(point) + "\n";
                    }
                }
            }

            return data;
        }

        public List<ExpandoObject> Export(string type)
        {
            var export = GetExport(type);
            // Field operations change _data itself, so their results stay on the rows after this
            // call and a second export applies them again.
            DoFieldOperations(export);
            var output_data = new List<ExpandoObject>();

            if (export.content != null) // output the data array specified in export.
            {
                // Only "array" is handled; any other content value returns the empty list.
                switch (export.content)
                {
                    case "array":
                        dynamic dataArray = new ExpandoObject();
                        dataArray.output = export.dataArray;
                        output_data.Add(dataArray);
                        return output_data;
                }
            }
            else // output only fields specified in export.
            {
                // With no content set, each data row is copied with just the listed fields; a
                // listed field the row lacks is left out of the copy, not set to null.
                List<string> fields = export.fields.ToList();

                foreach (dynamic point in _data)
                {
                    if (point.category.Name == "data")
                    {
                        dynamic newPoint = new ExpandoObject();

                        foreach (KeyValuePair<string, object> pair in point)
                        {
                            if (fields.IndexOf(pair.Key) > -1)
                            {
                                ((IDictionary<string, object>)newPoint)[pair.Key] = pair.Value;
                            }
                        }

                        output_data.Add(newPoint);
                    }
                }
            }

            return output_data;
        }

        public void AddDataPoint(string data)
        {
            dynamic point = new ExpandoObject();
            point.raw = data;
            // For example with rows 1 to 5 loaded the new row gets rawId 6; with no rows MaxRawId
            // returns -1, so the first added row gets 0.
            point.rawId = MaxRawId() + 1;
            _data.Add(point);
            // The row is categorized and extracted at once, but no merge step runs for it, unlike
            // rows loaded through Import.
            Categorize(point);
            ExtractValues(point);
        }

        private void InitDataFrom(string[] data)
        {
            for (int i = 0; i < data.Length; i++)
            {
                dynamic point = new ExpandoObject();
                point.raw = data[i];
                // rawId is 1-based so it matches the line number shown in error messages.
                point.rawId = i + 1;
                _data.Add(point);
            }
        }

        private void SaveMetadata()
        {
            // Stored as a string in the current culture's format, and that string is what the
            // "metadata" field operation copies into rows.
            _metadata.Add("creation", DateTime.Now.ToString());
            _metadata.Add("source", _path);

            try
            {
                foreach (string metadata in _format.Structure.metadata)
                {
                    if (metadata == "custom metadata")
                    {
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Process _data points according to the given type.
        /// </summary>
        private void ProcessAs(string type)
        {
            switch (type)
            {
                case "row":
                    ProcessAsRowFormat();
                    break;
                case "xml":
                    break;
                case "json":
                    break;
            }
        }

        private void ProcessAsRowFormat()
        {
            // The order is required: extraction reads each row's category, and merging copies
            // fields that extraction has already created.
            Categorize();
            ExtractValues();
            HandleNonDataCategories();
        }

        private void Categorize()
        {
            foreach (dynamic point in _data)
            {
                // The RowFormat chooses the category from the raw line alone; the rows around it
                // have no effect.
                point.category = _format.CategoryOf(point.raw);
            }
        }

        private void Categorize(dynamic datapoint)
        {
            datapoint.category = _format.CategoryOf(datapoint.raw);
        }

        /// <summary>
        /// Same dispatch as the loop version below, for a single row added through AddDataPoint.
        /// </summary>
        private void ExtractValues(dynamic datapoint)
        {
            RowFormat.RowCategory category = datapoint.category;
            string errMsg;

            switch (category.Type)
            {
                case "fixed":
                    Slice(datapoint);
                    break;
                case "delimited":
                    Split(datapoint);
                    break;
                case "single":
                    Keep(datapoint);
                    break;
                case "error":
                    Keep(datapoint);
                    // The message holds the line number, the source path and the category name, in
                    // the table's language.
                    errMsg = _text[lang]["1"] + " " + (int)datapoint.rawId + " " + _text[lang]["2"] + " " + _metadata["source"] + " (" + category.Name + ")";
                    // Rows in the category named "tyhjä" are still listed in _errorRows but add no
                    // message to _errors.
                    if (!category.Name.Equals("tyhjä")) _errors.Add(errMsg);
                    _errorRows.Add((int)datapoint.rawId);
                    break;
                default:
                    Keep(datapoint);
                    break;
            }
        }

        /// <summary>
        /// Any type not listed, like "single", stores the whole line under the category's first
        /// field name.
        /// </summary>
        private void ExtractValues()
        {
            foreach (dynamic point in _data)
            {
                RowFormat.RowCategory category = point.category;

                switch (category.Type)
                {
                    case "fixed":
                        Slice(point);
                        break;
                    case "delimited":
                        Split(point);
                        break;
                    case "single":
                        Keep(point);
                        break;
                    case "error":
                        Keep(point);
                        string errMsg = _text[lang]["1"] + " " + (int)point.rawId + " " + _text[lang]["2"] + " " + _metadata["source"] + " (" + category.Name + ")";
                        if (!category.Name.Equals("tyhjä")) _errors.Add(errMsg);
                        _errorRows.Add((int)point.rawId);
                        break;
                    default:
                        Keep(point);
                        break;
                }
            }
        }

        /// <summary>
        /// For example widths [3, 5] and raw "ABC  hello" give the first field "ABC" and the second
        /// "hello" after trimming.
        /// </summary>
        private void Slice(dynamic datapoint)
        {
            int[] widths = datapoint.category.Widths;
            int offset = 0;

            for (int i = 0; i < widths.Length; i++)
            {
                int width = widths[i];
                string name = datapoint.category.Fields[i];
                // If the line is shorter than the summed widths, Substring throws and the
                // exception leaves this method, and the constructor when called from it.
                string chunk = datapoint.raw.Substring(offset, width);
                chunk = chunk.Trim();
                ((IDictionary<string, object>)datapoint)[name] = chunk;
                offset += width;
            }
        }

        /// <summary>
        /// Fields are matched to split pieces by position; extra pieces past the field count are
        /// dropped.
        /// </summary>
        private void Split(dynamic datapoint)
        {
            string separator = datapoint.category.Separator;
            string[] names = datapoint.category.Fields;
            bool[] optional = datapoint.category.Optional;
            // The whole separator string splits the line. For ", " a line splits only where a
            // comma is followed by a space.
            string[] data = datapoint.raw.Split(new string[] { separator }, StringSplitOptions.None);

            for (int i = 0; i < names.Length; i++)
            {
                string name = names[i];
                bool override_optional = false;
                string content = "";

                if (i < data.Length)
                {
                    override_optional = true;
                    content = data[i].Trim();
                    
                    // An optional field that is present but empty gets no key at all, so later
                    // lookups by that name find nothing.
                    if (content.Length == 0 && i < optional.Length && optional[i])
                    {
                        override_optional = false;
                    }
                }
                else
                {
                    // A missing field is an error only if Optional has an entry for it that is
                    // false; for example fields [a, b, c], Optional [false, false, true] and raw
                    // "x;y" give a and b with no error, but raw "x" adds an error for b.
                    if (i < optional.Length && !optional[i])
                    {
                        _errors.Add("rivi " + datapoint.rawId + " puutteelliset tiedot");
                    }
                }

                if (override_optional)
                {
                    ((IDictionary<string, object>)datapoint)[name] = content;
                }
            }
        }

        private void Keep(dynamic datapoint)
        {
            string label;

            try
            {
                // Falls back to the label "nofieldname" when the category has no usable first
                // field name, so the line is still kept.
                label = datapoint.category.Fields[0];
            }
            catch (Exception)
            {
                label = "nofieldname";
            }

            string content = datapoint.raw;
            ((IDictionary<string, object>)datapoint)[label] = content;
        }

        private void HandleNonDataCategories()
        {
            foreach (dynamic point in _data)
            {
                // Only non-data rows with a Target are merged; any exception while merging a row
                // is caught, so the remaining rows are still processed.
                if (point.category.Name != "data")
                {
                    try
                    {
                        if (point.category.Target != null)
                        {
                            Merge(point);
                        }
                    } catch (Exception)
                    {

                    }
                    
                }
            }
        }

        private void Merge(dynamic datapointToMerge)
        {
            FormatStructure.Target target = datapointToMerge.category.Target;
            string select = target.select;

            if (select == "first")
            {
                // The target row is the one whose rawId equals the offset added to this row's
                // rawId; for example a direction of 1 on row 4 merges into row 5. Select values
                // other than "first" merge nothing.
                MergeByRawId(datapointToMerge, target.direction + datapointToMerge.rawId);
            }
        }

        private void MergeByRawId(dynamic datapointToMerge, int rawId)
        {
            foreach (dynamic point in _data)
            {
                if (point.rawId == rawId)
                {
                    // Every key except rawId and category is copied, so the target's raw text and
                    // any fields with the same name are replaced by the merged row's values.
                    foreach (KeyValuePair<string, object> pair in datapointToMerge)
                    {
                        if (_mergeFieldsToIgnore.IndexOf(pair.Key) == -1)
                        {
                            ((IDictionary<string, object>)point)[pair.Key] = pair.Value;
                        }
                    }
                    // Stops at the first row with that id; if none matches, nothing is merged.
                    return;
                }
            }
        }

        private int MaxRawId()
        {
            // Starts at -1 so that an empty list gives 0 as the next id in AddDataPoint.
            int currentMax = -1;

            foreach (dynamic point in _data)
            {
                int rawId = (int)point.rawId;
                if (rawId > currentMax) currentMax = rawId;
            }

            return currentMax;
        }

        /// <summary>
        /// Operations to be applied to fields before export.
        /// </summary>
        private void DoFieldOperations(FormatStructure.Export export)
        {
            var fieldOperations = export.fieldOperation;
            if (fieldOperations == null) return;

            // Operations run in the order listed, so one can use a field that an earlier one
            // created, such as a copy followed by a filter on the copy.
            foreach (var op in fieldOperations)
            {
                switch (op.operation)
                {
                    case "join":
                        JoinFields(op.fields, op.newName);
                        break;
                    case "filter":
                        FilterField(op);
                        break;
                    case "copy":
                        CopyField(op.oldName, op.newName);
                        break;
                    case "metadata":
                        AddMetadataField(op.metadata, op.newName);
                        break;
                    case "replaceSubstring":
                        ReplaceSubstringInFields(op.fields, op.replace, op.with);
                        break;
                }
            }
        }

        private void ReplaceSubstringInFields(string[] fields, string[] replace, string with)
        {
            foreach (dynamic point in _data)
            {
                if (point.category.Name == "data")
                {
                    // A listed field that a data row lacks throws KeyNotFoundException.
                    foreach (string name in fields)
                    {
                        string val = ((IDictionary<string, object>)point)[name].ToString();
                        // Replacements apply in order to the running result; for example replace
                        // ["a", "ab"] with "x" on "ab" gives "xb", as "ab" no longer appears when
                        // its turn comes.
                        foreach (string str in replace)
                        {
                            val = val.Replace(str, with);
                        }

                        ((IDictionary<string, object>)point)[name] = val;
                    }
                }
            }
        }

        private FormatStructure.Export GetExport(string type)
        {
            foreach (var exp in _format.Structure.export)
            {
                if (exp.type.Equals(type))
                {
                    return exp;
                }
            }

            // When no export has the requested type, a new default Export is used instead of
            // failing here.
            return new FormatStructure.Export();
        }

        private void CopyField(string oldName, string newName)
        {
            foreach (dynamic point in _data)
            {
                if (point.category.Name == "data")
                {
                    // Throws KeyNotFoundException when a data row lacks oldName; the value is
                    // assigned, not cloned, so both names refer to the same object.
                    object content = ((IDictionary<string, object>)point)[oldName];
                    ((IDictionary<string, object>)point)[newName] = content;
                }
            }
        }

        private void FilterField(FormatStructure.FieldOperation operation)
        {
            string value = "";
            bool valueFrmField = true;
            FormatStructure.Filter filter = operation.filter;
            string target = operation.target;

            // A fixed value in the operation takes precedence; without one, each matching row
            // supplies its own value from valueFromField.
            if (operation.value != null)
            {
                value = operation.value;
                valueFrmField = false;
            }

            foreach (dynamic point in _data)
            {
                if (point.category.Name == "data")
                {
                    bool success = false;
                    string currentValue = "";

                    try
                    {
                        // If the label is missing, the current value stays "", so "=" then matches
                        // only an empty filter value and "!=" matches any other.
                        currentValue = ((IDictionary<string, object>)point)[filter.label].ToString();
                    }
                    catch { }

                    switch (filter.operation)
                    {
                        case "=":
                            success = currentValue.Equals(filter.value);
                            break;
                        case "!=":
                            success = !currentValue.Equals(filter.value);
                            break;
                        case "beginsWith":
                            success = currentValue.StartsWith(filter.value);
                            break;
                        // An unknown filter operation matches no row, so the target field is left
                        // untouched.
                        default:
                            break;
                    }

                    if (success)
                    {
                        if (valueFrmField)
                        {
                            // The value read from a matched row stays in value, but it is read
                            // again for every later matched row.
                            value = ((IDictionary<string, object>)point)[operation.valueFromField].ToString();
                        }
                        ((IDictionary<string, object>)point)[target] = value;
                    }
                }
            }
        }

        private void JoinFields(string[] fields, string newName)
        {
            // Unlike the other operations, this one runs over every row, not only data rows.
            foreach (dynamic point in _data)
            {
                Dictionary<string, string> newField = new Dictionary<string, string>();

                foreach (string oldName in fields)
                {
                    try
                    {
                        // The new field holds a name-to-value dictionary, not one string; names
                        // missing from a row are skipped, so the dictionary can be partial or
                        // empty.
                        newField.Add(oldName, ((IDictionary<string, object>)point)[oldName].ToString());
                    }
                    catch (Exception) { }
                }

                ((IDictionary<string, object>)point)[newName] = newField;
            }
        }

        private void AddMetadataField(string label, string newName)
        {
            foreach (dynamic point in _data)
            {
                if (point.category.Name == "data")
                {
                    ((IDictionary<string, object>)point)[newName] = _metadata[label];
                }
            }
        }

        /// <summary>
        /// Return joined string from all fields of the item's category.
        /// Uses the separator given in the item's category.
        /// </summary>
        private string JoinDelimited(dynamic item)
        {
            string str = "";
            string separator = item.category.Separator;
            string[] fields = item.category.Fields;

            foreach (string field in fields)
            {
                // A missing field still adds its separator, so its empty place keeps the following
                // fields in position.
                if (((IDictionary<string, object>)item).ContainsKey(field)) str += ((IDictionary<string, object>)item)[field]?.ToString();
                str += separator;
            }

            // All trailing separators are removed, not just one; for example fields a, b, c with c
            // missing and separator ";" build "x;y;" and return "x;y".
            while (str.EndsWith(separator))
            {
                str = str.Substring(0, str.Length - separator.Length);
            }

            return str;
        }

        private string JoinFixed(dynamic item)
        {
            string str = "";
            string[] fields = item.category.Fields;
            int[] widths = item.category.Widths;

            for (int i = 0; i < fields.Length; i++)
            {
                // Each field fills exactly its width, so the line slices back into the same fields.
                string value = "";
                if (((IDictionary<string, object>)item).ContainsKey(fields[i])) value = ((IDictionary<string, object>)item)[fields[i]]?.ToString() ?? "";
                // For example width 3 turns "ABCD" into "ABC" and "hi" into "hi " (with one space
                // of padding); a missing or null field becomes all spaces.
                str += value.PadRight(widths[i]).Substring(0, widths[i]);
            }

            return str;
        }

        /// <summary>
        /// Returns the live list, so changes made by callers affect later exports and ChangeValue.
        /// </summary>
        public List<ExpandoObject> Data()
        {
            return _data;
        }

        public RowFormat Format()
        {
            return _format;
        }
    }
}
