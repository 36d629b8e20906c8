using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace AreaPlanningKuntaGml
{
    /// <summary>
    /// One mappingSection of a mapping file: its name and its rows
    /// &lt;mapping code="regulation code" value="value in the file"/&gt;. For export a code gives
    /// its value, for import a value gives its code.
    /// </summary>
    internal class MappingSection
    {
        private readonly Dictionary<string, string> values = new Dictionary<string, string>();

        internal MappingSection(XElement element, bool isImport)
        {
            Name = (string)element.Attribute("name");
            foreach (var row in element.Elements("mapping"))
            {
                string code = (string)row.Attribute("code"), value = (string)row.Attribute("value");
                if (code == null || value == null)
                    continue;
                // The first row of a key wins, so a value shared by several codes imports as the first one.
                var key = isImport ? value : code;
                if (!values.ContainsKey(key))
                    values[key] = isImport ? code : value;
            }
        }

        internal string Name { get; }

        /// <summary>The mapped value of a key, or null; ignoreCase compares keys without regard to case.</summary>
        internal string GetValue(string key, bool ignoreCase)
        {
            if (key == null)
                return null;
            if (values.TryGetValue(key, out var value))
                return value;
            if (ignoreCase)
                foreach (var pair in values)
                    if (string.Equals(pair.Key, key, StringComparison.OrdinalIgnoreCase))
                        return pair.Value;
            return null;
        }
    }
}
