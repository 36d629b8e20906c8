/*
 * Reads a JSON format description and turns it into row categories that classify the lines of a
 * text file. The constructor deserializes the file into a FormatStructure, takes the format name,
 * then builds one category per "other" entry followed by one catch-all data category. CategoryOf
 * picks the first category whose identifier prefixes a line and swaps in an error category for
 * empty lines or fixed-width lines of the wrong length. RowReader calls CategoryOf for every line
 * and then splits each line according to the category's Type, Widths and Separator.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace GARNOTRO.Base
{
    public class RowFormat
    {
        /// <summary>
        /// These three structure values are the same literals RowReader.ExtractValues switches on,
        /// so a change here must be made there as well.
        /// </summary>
        public const string FixedType = "fixed";
        public const string DelimitedType = "delimited";
        public const string SingleType = "single";
        public const string DataCategory = "data";
        public const string NoteCategory = "note";

        private string _name;
        private FormatStructure _structure;
        private List<RowCategory> _rowCategories = new List<RowCategory>();
        /// <summary>
        /// The two error categories have no identifier, fields or widths, and their Type "error"
        /// matches no structure case, so the reader keeps such a line whole as a single value.
        /// </summary>
        private RowCategory _errorRowFixedCharCount = new RowCategory() { Type = "error", Name = "rivin pituus tai rivin tunniste ei vastaa formaatin määrittelyä" };
        private RowCategory _errorRowEmpty = new RowCategory() { Type = "error", Name = "tyhjä" };

        public RowFormat()
        {
        }

        public RowFormat(string structurePath)
        {
            string json = File.ReadAllText(structurePath);
            // A missing file or JSON that cannot bind to FormatStructure throws here, before any
            // category exists.
            _structure = JsonConvert.DeserializeObject<FormatStructure>(json);
            SetUpStructure();
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public FormatStructure Structure
        {
            get { return _structure; }
        }

        private void SetUpStructure()
        {
            _name = _structure.name;
            SetUpCategories();
        }

        private void SetUpCategories()
        {
            // Any exception while building the other categories is swallowed. Categories added
            // before the failure stay in the list, and the data category is still appended after
            // them.
            try
            {
                SetUpOtherCategories();
            }
            catch (Exception)
            {
            }
            SetUpDataCategory();
        }

        private void SetUpDataCategory()
        {
            FormatStructure.Data data = _structure.category.data;
            // The empty identifier makes this the catch-all, because every string starts with "".
            // Since it is added after the other categories, Find reaches it only when no other
            // identifier matches.
            RowCategory category = new RowCategory() { Name = DataCategory, Identifier = "", Type = data.structure, Fields = data.field.label };
            try
            {
                category.Optional = data.field.optional;
            }
            catch (NullReferenceException)
            {
            }
            // A structure outside the three known values leaves both Widths and Separator null.
            switch (data.structure)
            {
                case FixedType:
                    category.Widths = data.field.width;
                    break;
                case DelimitedType:
                    category.Separator = data.separator;
                    break;
                case SingleType:
                    break;
            }
            _rowCategories.Add(category);
        }

        private void SetUpOtherCategories()
        {
            // Categories are added in file order, and that order decides matching when one
            // identifier is a prefix of another.
            foreach (FormatStructure.Other other in _structure.category.other)
            {
                // Fields and Target are set in separate try blocks so that a missing one does not
                // stop the other from being read.
                RowCategory category = new RowCategory() { Name = other.name, Identifier = other.match, Type = other.structure };
                try
                {
                    category.Fields = other.field.label;
                }
                catch (NullReferenceException)
                {
                }
                try
                {
                    category.Target = other.target;
                }
                catch (NullReferenceException)
                {
                }
                switch (other.structure)
                {
                    case FixedType:
                        category.Widths = other.field.width;
                        break;
                    case DelimitedType:
                        category.Separator = other.separator;
                        break;
                    case SingleType:
                        break;
                }
                _rowCategories.Add(category);
            }
        }

        public RowCategory GetDataCategory()
        {
            return _rowCategories.FirstOrDefault(c => c.Name == DataCategory);
        }

        public RowCategory CategoryOf(string row)
        {
            // The first matching category is taken, then the length checks may override it.
            // Example: with a note identifier "!" and a fixed data category of widths [3,5], "!x"
            // is a note, a 7-character line is the length error, and "" is the empty error even
            // though the data category matched it.
            RowCategory category = _rowCategories.Find(o => row.StartsWith(o.Identifier));
            if (row.Length == 0)
            {
                category = _errorRowEmpty;
            }
            else if (category.Type.Equals(FixedType) && row.Length != category.Widths.Sum())
            {
                category = _errorRowFixedCharCount;
            }
            return category;
        }

        /// <summary>
        /// Plain mutable holder. For fixed rows, Fields and Widths are parallel by position.
        /// </summary>
        public class RowCategory
        {
            protected string name;
            protected string identifier;
            protected string type;
            protected string separator;
            protected string[] fields;
            protected int[] widths;
            protected System.Type[] dataTypes;
            protected FormatStructure.Target target;
            protected bool isError;
            protected bool[] optional;

            public string Name
            {
                get { return name; }
                set { name = value; }
            }

            public string Identifier
            {
                get { return identifier; }
                set { identifier = value; }
            }

            public string Type
            {
                get { return type; }
                set { type = value; }
            }

            public string Separator
            {
                get { return separator; }
                set { separator = value; }
            }

            public string[] Fields
            {
                get { return fields; }
                set { fields = value; }
            }

            public int[] Widths
            {
                get { return widths; }
                set { widths = value; }
            }

            public System.Type[] DataTypes
            {
                get { return dataTypes; }
                set { dataTypes = value; }
            }

            public FormatStructure.Target Target
            {
                get { return target; }
                set { target = value; }
            }

            public bool IsError
            {
                get { return isError; }
                set { isError = value; }
            }

            public bool[] Optional
            {
                get { return optional; }
                set { optional = value; }
            }

            public RowCategory()
            {
            }
        }
    }
}
