/*
 * Builds and reads municipal land-use plan documents as GML XML, with general plans rooted in the
 * ykaava namespace and detailed plans in the akaava namespace. Create must run first: it writes
 * the XML declaration and the root element with its namespace and schema attributes, then stores
 * the featureMembers container in Features. The AddFeatureMember overloads then append features to
 * it in a fixed order: the regulation overload builds an ordered attribute list, the middle one
 * targets Features, and the last writes the elements. The Get methods read an existing document
 * through XPath lookups that depend on the prefixes registered in the constructor.
 */
#pragma warning disable CA1060

using Autodesk.AutoCAD.DatabaseServices;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace AreaPlanningKuntaGml
{
    internal class KuntaGmlDocument : GmlDocument
    {
        internal static readonly string YleiskaavaAlueName = "YleiskaavaAlue";

        /// <summary>
        /// Namespace prefixes used both for element creation and for the xmlns declaration on the
        /// root, so general-plan and detailed-plan documents differ only through these two values.
        /// </summary>
        internal static readonly string NsYkaava = "ykaava";
        internal static readonly string NsAkaava = "akaava";

        internal XmlElement Root { get; set; }

        /// <summary>
        /// Set only by Create, so it is null until Create runs, and the two shorter
        /// AddFeatureMember overloads depend on it.
        /// </summary>
        internal XmlElement Features { get; private set; }

        internal KuntaGmlDocument() : base("sijainti")
        {
            // These prefixes let XPath queries such as "gml:featureMembers" resolve; a query whose
            // prefix is missing here throws instead of matching.
            NamespaceManager.AddNamespace("ows", "http://www.opengis.net/ows");
            NamespaceManager.AddNamespace("ogc", "http://www.opengis.net/ogc");
            NamespaceManager.AddNamespace("wfs", "http://www.opengis.net/wfs");
            NamespaceManager.AddNamespace("gml", "http://www.opengis.net/gml");
            NamespaceManager.AddNamespace("kanta", "http://www.kuntatietopalvelu.fi/gml/kantakartta");
            NamespaceManager.AddNamespace("akaava", "http://www.kuntatietopalvelu.fi/gml/asemakaava");
            NamespaceManager.AddNamespace("ykaava", "http://www.kuntatietopalvelu.fi/gml/yleiskaava");
            NamespaceManager.AddNamespace("yht", "http://www.kuntatietopalvelu.fi/gml/yhteiset");
            NamespaceManager.AddNamespace("ktjkiiwfs", "http://xml.nls.fi/ktjkiiwfs/2010/02");
        }

        public void Create(bool isGeneralPlan, string epsgCode)
        {
            this.epsgCode = epsgCode;

            // The declaration is appended before the root element so it stays the first node of
            // the document.
            Doc.AppendChild(Doc.CreateXmlDeclaration("1.0", "UTF-8", ""));

            Root = isGeneralPlan
                ? CreateElement(null, "Yleiskaava", NsYkaava)
                : CreateElement(null, "AsemakaavaAineisto", NsAkaava);

            Doc.AppendChild(Root);


            string _nsXmlns = "http://www.w3.org/2000/xmlns/";

            // Namespace declarations are attributes in the xmlns namespace URI, which makes them
            // serialize as xmlns:prefix="uri" on the root element.
            XmlAttribute attrXmlns_xsi = Doc.CreateAttribute("xmlns", "xsi", _nsXmlns);
            attrXmlns_xsi.Value = "http://www.w3.org/2001/XMLSchema-instance";
            Doc.DocumentElement.SetAttributeNode(attrXmlns_xsi);

            XmlAttribute attrXmlns_gml = Doc.CreateAttribute("xmlns", "gml", _nsXmlns);
            attrXmlns_gml.Value = "http://www.opengis.net/gml";
            Doc.DocumentElement.SetAttributeNode(attrXmlns_gml);


            string _nsXsi = "http://www.w3.org/2001/XMLSchema-instance";
            XmlAttribute attrXmlns_yht = Doc.CreateAttribute("xmlns", "yht", _nsXmlns);
            attrXmlns_yht.Value = "http://www.kuntatietopalvelu.fi/gml/yhteiset";
            Doc.DocumentElement.SetAttributeNode(attrXmlns_yht);

            // The plan's own prefix is declared with the prefix chosen for the root, for example
            // ykaava mapped to the yleiskaava URI when isGeneralPlan is true.
            XmlAttribute attrXmlns_own = Doc.CreateAttribute("xmlns", isGeneralPlan ? NsYkaava : NsAkaava, _nsXmlns);
            attrXmlns_own.Value = "http://www.kuntatietopalvelu.fi/gml/" + (isGeneralPlan ? "yleiskaava" : "asemakaava");
            Doc.DocumentElement.SetAttributeNode(attrXmlns_own);

            XmlAttribute attrXsi_schemaLocation = Doc.CreateAttribute("xsi", "schemaLocation", _nsXsi);
            // schemaLocation takes namespace and schema path as a space-separated pair, so this
            // reuses the namespace URI just declared.
            attrXsi_schemaLocation.Value = attrXmlns_own.Value + " " + (
                    isGeneralPlan
                ? "http://www.kuntatietopalvelu.fi/gml/yleiskaava/1.0.6/yleiskaava.xsd"
                : "http://www.kuntatietopalvelu.fi/gml/asemakaava/2.1.3/asemakaava.xsd"
            );
            Doc.DocumentElement.SetAttributeNode(attrXsi_schemaLocation);

            XmlAttribute attrXmlns_xlink = Doc.CreateAttribute("xmlns", "xlink", _nsXmlns);
            attrXmlns_xlink.Value = "http://www.w3.org/1999/xlink";
            Doc.DocumentElement.SetAttributeNode(attrXmlns_xlink);

            Features = CreateGmlElement(Root, "featureMembers");
        }

        internal XmlNode GetGeometryNode(XmlNode parentNode)
        {
            var node = GetNode(parentNode, GeometryAttributeName, NsYkaava);

            // Returns the first child of the geometry property, which is the geometry element
            // itself, or null when the property is absent.
            return node?.FirstChild;
        }

        internal XmlNode GetMetadataNode()
        {
            var node = GetNode(Doc.DocumentElement, "toimituksenTiedottieto", NsYkaava);

            return node;
        }

        internal XmlNodeList GetNodes(XmlNode parentNode, string name)
        {
            if (parentNode == null)
                return null;

            // The relative XPath matches only direct children of parentNode in the gml namespace,
            // not deeper descendants.
            return parentNode.SelectNodes(("gml:" + name), NamespaceManager);
        }

        internal XmlNodeList GetFeatures()
        {
            var nodes = GetNodes(Doc.DocumentElement, "featureMembers");

            // When no featureMembers container exists, the featureMember wrapper elements are
            // returned instead, so callers get wrappers in that case rather than the features
            // directly.
            if (nodes != null && nodes.Count == 0)
            {
                return GetNodes(Doc.DocumentElement, "featureMember");
            }
            else
            {
                return nodes.Item(0).ChildNodes;
            }
        }

        internal Dictionary<string, string> GetAttributes(XmlNode parentNode)
        {
            var attributes = new Dictionary<string, string>();

            if (parentNode == null)
                return attributes;

            foreach (XmlNode attr in parentNode.ChildNodes)
            {
                // LocalName drops the prefix, so keys come out as bare names such as
                // kaavamerkinta, and a repeated child name keeps its last value.
                var key = attr.LocalName;

                if (key == GeometryAttributeName)
                    continue;

                attributes[key] = attr.InnerText;
            }

            return attributes;
        }

        /// <summary>
        /// Adds the feature.
        /// </summary>
        /// <param name="featureName">Name of the geometry feature.</param>
        internal void AddFeatureMember(string featureName, GeometryType xmlGeometryType, Entity entity,
                string markingNodeName, string marking, string markingText, string regulation)
        {
            var elementAttributes = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("maaraysOhjeellinenKytkin", "false"),
                new KeyValuePair<string, string>("sijaintiOhjeellinenKytkin", "false"),
                new KeyValuePair<string, string>("merkintaaKoskevaMaarays", regulation?.Replace("\\n", "\n")),
                new KeyValuePair<string, string>("kaavamerkinta", markingText),
                new KeyValuePair<string, string>(GeometryAttributeName, string.Empty),
            };

            // Non-polygon features also get vaikutusalue set to NaN, placed after the geometry
            // marker.
            var attributes = xmlGeometryType == GeometryType.Polygon
                ? elementAttributes
                : elementAttributes.Concat(new[]
                {
                    new KeyValuePair<string, string>("vaikutusalue", "NaN")
                });

            // The marking node always comes last, so a line feature is written as the two switch
            // flags, the regulation, kaavamerkinta, the geometry, vaikutusalue, then the marking.
            attributes = attributes.Concat(new[]
            {
                new KeyValuePair<string, string>(markingNodeName, marking),
            });

            AddFeatureMember(
                featureName,
                xmlGeometryType,
                entity,
                attributes.ToList()
            );
        }

        internal void AddFeatureMember(string featureName, GeometryType xmlGeometryType, Entity entity,
                List<KeyValuePair<string, string>> attributes)
        {
            AddFeatureMember(
                Features,
                featureName,
                GeometryAttributeName,
                xmlGeometryType,
                entity,
                attributes,
                NsYkaava
            );
        }

        internal XmlElement AddFeatureMember(XmlElement parent, string featureName, string geometryAttributeName, GeometryType xmlGeometryType, Entity entity,
                List<KeyValuePair<string, string>> attributes, string nsPrefix)
        {
            var yleiskaavaAlue = CreateElement(parent, featureName, nsPrefix);

            // The id joins the feature name and the entity handle, so a YleiskaavaAlue whose
            // handle prints as 2A3 gets gml:id "YleiskaavaAlue-2A3".
            AddAttribute(yleiskaavaAlue, "id", "gml", featureName + "-" + entity.Handle.ToString());

            // Child elements follow the list order, and the geometry entry's value is ignored
            // because its element is built from the entity.
            foreach (var attr in attributes)
            {
                if (attr.Key == geometryAttributeName)
                {
                    // The geometry is built from the entity's shape, then coordinate system and
                    // dimension data are added to the returned geometry element.
                    var GeomElement = CreateGeometryElement(entity, xmlGeometryType, yleiskaavaAlue, geometryAttributeName, nsPrefix, false);
                    AddCoordsysAndDimensions(GeomElement);
                }
                else
                {
                    CreateElement(yleiskaavaAlue, attr.Key, nsPrefix).InnerText = attr.Value;
                }
            }

            return yleiskaavaAlue;
        }
    }
}
