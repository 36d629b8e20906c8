/*
 * Adds a name/value pair to an attribute list, skipping only null values so that empty strings are
 * still kept.
 */
using System;
using System.Collections.Generic;

namespace Cyvovo.Beldalio.ImportExport.InfraModel
{
    public static class Extensions
    {
        public static void AddIfNotNull(this List<Tuple<string, string>> attributes, string name, string value)
        {
            if (value != null) // Allow empty strings
            {
                attributes.Add(Tuple.Create(name, value));
            }
        }
    }
}
