/*
 * Holds the data read from InfraModel XML for one element: its infra code and the label/value
 * pairs of its IM_ feature properties. A two-argument Add extension lets lists of tuples be filled
 * with collection-initializer syntax.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Cyvovo.Beldalio.ImportExport.InfraModel
{
    public static class TupleListExtensions
    {
        public static void Add<T1, T2>(this IList<Tuple<T1, T2>> list, T1 item1, T2 item2)
        {
            list.Add(new Tuple<T1, T2>(item1, item2));
        }
    }

    /// <summary>
    /// Structure used to hold info read from and InfraModel files
    /// </summary>
    public class InfraModelInfo
    {
        private Dictionary<string, string> Attributes { get; set; } = new Dictionary<string, string>();
        public string InfraCode { get; set; } = string.Empty;
        /// <summary>
        /// Builds a new list on every call, so changes to the returned list do not reach the stored
        /// attributes.
        /// </summary>
        public List<Tuple<string, string>> AttributeList => Attributes.Select(x => Tuple.Create(x.Key, x.Value)).ToList();

        public InfraModelInfo()
        {
        }

        /// <summary>
        /// Reads only direct Feature children in the parent's default namespace. Returns false for
        /// a null or childless parent, and true otherwise, even when no IM_ feature is found.
        /// </summary>
        public bool SetFromElement(XElement parentNode)
        {
            if(parentNode == null || !parentNode.HasElements)
            {
                return false;
            }

            var ns = parentNode.GetDefaultNamespace();

            var nodeEnumerable = parentNode.Elements(ns + "Feature");
            foreach (var node in nodeEnumerable)
            {
                var nodeCode = InfraModelXml.ReadAttribute(node, "code");
                if (nodeCode != null)
                {
                    // IM_coding supplies the infra code. Every other IM_-prefixed feature
                    // contributes its properties.
                    if (nodeCode == "IM_coding")
                    {
                        InfraCode = InfraModelXml.ReadIMPropertyValue(node, "infraCoding", ns);
                    }
                    else if (nodeCode.StartsWith("IM_"))
                    {
                        SetFromIMFeatureNode(node, ns);
                    }
                }
            }
            return true;
        }

        public void SetFromIMFeatureNode(XElement node, XNamespace ns)
        {
            if (node == null)
            {
                return;
            }
            var code = InfraModelXml.ReadAttribute(node, "code");
            if (!code.StartsWith("IM_"))
            {
                return;
            }

            // Descendants collects Property elements at any depth below the feature, not only its
            // direct children.
            var propertyNodes = node.Descendants(ns + "Property");
            
            foreach (var propertyNode in propertyNodes)
            {
                var label = InfraModelXml.ReadAttribute(propertyNode, "label");
                var value = InfraModelXml.ReadAttribute(propertyNode, "value");
                // A label repeated within one feature or across several features keeps the last
                // value read.
                Attributes[label] = value;
            }
        }

        public string GetValue(string key)
        {
            // A missing key yields null.
            Attributes.TryGetValue(key, out var value);
            return value;
        }
    }
}
