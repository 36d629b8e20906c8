/*
 * Declares a tree of plain property classes that describe a file format. The top level holds
 * version, name and type, a Category with one main Data section and an array of Other sections,
 * and an array of Export settings. There is no behavior here: every member is an auto-property
 * that stays null, zero or false until something fills it. Data and Other each carry a Field, and
 * Other also carries a Target. Each Export lists FieldOperation entries, and each of those may
 * carry a Filter.
 */
using System;

namespace GARNOTRO.Base
{
    public class FormatStructure
    {
        public float version { get; set; }
        public string name { get; set; }
        public string type { get; set; }
        public string[] metadata { get; set; }
        public Category category { get; set; }
        public Export[] export { get; set; }

        /// <summary>
        /// Category keeps the single main Data section apart from the array of Other sections.
        /// </summary>
        public class Category
        {
            public Data data { get; set; }
            public Other[] other { get; set; }
        }

        public class Data
        {
            public string structure { get; set; }
            public string separator { get; set; }
            public Field field { get; set; }
        }

        /// <summary>
        /// Per-field settings are stored as separate parallel arrays rather than as one object per
        /// field, and nothing here checks that their lengths agree.
        /// </summary>
        public class Field
        {
            public string[] label { get; set; }
            public int[] width { get; set; }
            public string[] type { get; set; }
            public bool[] trim { get; set; }
            public bool[] optional { get; set; }
        }

        public class Other
        {
            public string separator { get; set; }
            public string name { get; set; }
            public string match { get; set; }
            public bool trim { get; set; }
            public string structure { get; set; }
            public Field field { get; set; }
            public Target target { get; set; }
        }

        /// <summary>
        /// Filter is reached only through FieldOperation.filter, not through Category.
        /// </summary>
        public class Filter
        {
            public string label { get; set; }
            public string operation { get; set; }
            public string value { get; set; }
        }

        /// <summary>
        /// Target is reached only through Other.target.
        /// </summary>
        public class Target
        {
            public int direction { get; set; }
            public string category { get; set; }
            public string match { get; set; }
            public string select { get; set; }
        }

        public class Export
        {
            public string type { get; set; }
            public string[] fields { get; set; }
            /// <summary>
            /// customSettings is a jagged array, so each inner array may have its own length.
            /// </summary>
            public string[][] customSettings { get; set; }
            public FieldOperation[] fieldOperation { get; set; }
            public string content { get; set; }
            public string[] dataArray { get; set; }
        }

        /// <summary>
        /// FieldOperation holds the inputs for many kinds of operation in one class; which
        /// properties matter depends on the operation string, and nothing here interprets that
        /// string.
        /// </summary>
        public class FieldOperation
        {
            public string operation { get; set; }
            public string[] fields { get; set; }
            public string field { get; set; }
            public string newName { get; set; }
            public string oldName { get; set; }
            public string target { get; set; }
            public string value { get; set; }
            public string valueFromField { get; set; }
            public Filter filter { get; set; }
            public string metadata { get; set; }
            public String[] replace { get; set; }
            public string with { get; set; }
        }
    }
}
