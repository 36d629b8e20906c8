/*
 * Reads and writes element text and attributes through namespace-aware XPath lookups, and turns
 * filter XML into two kinds of query text: an XPath predicate and a LIKE-based WHERE fragment.
 * Every XPath selection here goes through the one static namespace manager, so prefixes such as
 * "ogc", "gml" or "kanta" resolve only if they are registered there. The path-string helpers split
 * a trailing "@name" off the path and then call the node-plus-attribute overloads. Both filter
 * builders walk the tree recursively: they join the results of logical elements and turn each
 * comparison element into one parenthesized term.
 */
using System;
using System.Xml;
using System.Globalization;

namespace Cyvovo.Beldalio.KuntaGml.Common
{
    public class XmlHelper
    {
        /// <summary>
        /// Invariant number format, so decimal text is parsed with '.' as the decimal separator
        /// whatever the thread culture is.
        /// </summary>
        private static NumberFormatInfo nfi = NumberFormatInfo.InvariantInfo;

        #region NamespaceManager
        /// <summary>
        /// Shared by all static methods; it is built on the first read of NamespaceManager and
        /// reused afterwards.
        /// </summary>
        private static XmlNamespaceManager namespaceManager = null;
        public static XmlNamespaceManager NamespaceManager
        {
            get
            {
                // Setting the property to null makes the next read rebuild the default prefix
                // table. Any other assigned manager replaces that table entirely, so XPath in this
                // class then resolves only the prefixes that manager knows.
                if (namespaceManager == null)
                {
                    XmlDocument doc = new XmlDocument();
                    namespaceManager = new XmlNamespaceManager(doc.NameTable);
                    namespaceManager.AddNamespace("ows", "http://www.opengis.net/ows");
                    namespaceManager.AddNamespace("ogc", "http://www.opengis.net/ogc");
                    namespaceManager.AddNamespace("wfs", "http://www.opengis.net/wfs");
                    namespaceManager.AddNamespace("gml", "http://www.opengis.net/gml");
                    namespaceManager.AddNamespace("kanta", "http://www.paikkatietopalvelu.fi/gml/kantakartta");
                    namespaceManager.AddNamespace("akaava", "http://www.paikkatietopalvelu.fi/gml/asemakaava");
                    namespaceManager.AddNamespace("mkpa", "http://www.paikkatietopalvelu.fi/gml/opastavattiedot/palvelut");
                    namespaceManager.AddNamespace("mkvt", "http://www.paikkatietopalvelu.fi/gml/opastavattiedot/verkkotopologia");
                    namespaceManager.AddNamespace("mkos", "http://www.paikkatietopalvelu.fi/gml/opastavattiedot/osoitteet");
                    namespaceManager.AddNamespace("yht", "http://www.paikkatietopalvelu.fi/gml/yhteiset");
                    namespaceManager.AddNamespace("ap", "http://download.cyvovo.fi/schemas/areaplanning");
                    namespaceManager.AddNamespace("ktjkiiwfs", "http://xml.nls.fi/ktjkiiwfs/2010/02");
                    namespaceManager.AddNamespace("yak", "http://www.paikkatietopalvelu.fi/gml/yleisenalueenkaytonlupahakemus");
                }
                return namespaceManager;
            }
            set
            {
                namespaceManager = value;
            }
        }
        #endregion

        /// <summary>
        /// Acts on the first node that nodeName selects relative to parent; when nothing matches,
        /// the call does nothing and reports nothing. A missing attribute is created on the
        /// selected node's own document so that it can be appended to that node.
        /// </summary>
        public static void SetAttributeText(XmlNode parent, string nodeName, string attrName, string attrText)
        {
            XmlNode node = parent.SelectSingleNode(nodeName, NamespaceManager);

            if (node != null)
            {
                if (node.Attributes[attrName] != null)//Modify existing
                {
                    node.Attributes[attrName].Value = attrText;
                }
                else//Add new
                {
                    XmlAttribute attr = node.OwnerDocument.CreateAttribute(attrName);

                    attr.Value = attrText;

                    node.Attributes.Append(attr);
                }
            }
        }
        /// <summary>
        /// Set the value of multiple attributes.
        /// </summary>
        /// <param name="parent">Owner node.</param>
        /// <param name="xpath">Xpath to look for nodes.</param>
        /// <param name="attrName">Name of the attribute to be changed.</param>
        /// <param name="attrText">Value of the attribute</param>
        public static void SetMultipleAttributeText(XmlNode parent, string xpath, string attrName, string attrText)
        {
            // Unlike SetAttributeText, every node the XPath selects is updated; an empty match
            // list leaves the document unchanged.
            XmlNodeList nodes = parent.SelectNodes(xpath, NamespaceManager);
            foreach (XmlNode node in nodes)
            {
                if (node.Attributes[attrName] != null)//Modify existing
                {
                    node.Attributes[attrName].Value = attrText;
                }
                else//Add new
                {
                    // An XmlDocument has no OwnerDocument, so when parent is the document itself
                    // it must be used directly to create the attribute.
                    XmlDocument doc = parent is XmlDocument ? (XmlDocument)parent : parent.OwnerDocument;
                    XmlAttribute attr = doc.CreateAttribute(attrName);

                    attr.Value = attrText;

                    node.Attributes.Append(attr);
                }
            }
        }

        public static void SetNodeText(XmlNode parent, string xPath, string text)
        {
            xPath = xPath.TrimEnd("\\/".ToCharArray());

            if (xPath.Contains("@"))//attribute
            {
                string[] attpath = xPath.Split('@');
                if (attpath.Length == 2)
                {
                    SetAttributeText(parent,
                        attpath[0].TrimEnd("\\/".ToCharArray()),
                        attpath[1].TrimEnd("\\/".ToCharArray()), text);
                    return;
                }
            }
            else
            {
                XmlNode node = parent.SelectSingleNode(xPath, NamespaceManager);
                if (null != node)
                {
                    // InnerXml parses text as markup, so "<x/>" becomes a child element, and text
                    // with a bare '&' or '<' is rejected by the parser instead of being escaped.
                    node.InnerXml = text;
                }
            }
        }

        /// <summary>
        /// Append a sub node to an existing node.
        /// </summary>
        /// <param name="node">Owner node</param>
        /// <param name="childName">Name of the new sub node</param>
        /// <param name="childText">Text of the new sub node</param>
        public static XmlNode AppendNode(XmlNode node, string childName, string childText)
        {
            // node must sit inside a document, because its OwnerDocument creates the child. The
            // element gets an empty namespace URI, and InnerText escapes childText rather than
            // parsing it.
            XmlNode newNode = node.OwnerDocument.CreateNode(XmlNodeType.Element, childName, string.Empty);

            newNode.InnerText = childText;

            node.AppendChild(newNode);

            return newNode;
        }

        public static string GetAttributeText(XmlNode parent, string nodeName, string attrName)
        {
            XmlNode node = parent.SelectSingleNode(nodeName, NamespaceManager);

            // A missing node and a missing attribute both yield an empty string, so callers cannot
            // tell either apart from an attribute whose value is empty.
            if (node != null && node.Attributes[attrName] != null)
                return Convert.ToString(node.Attributes[attrName].Value);

            return string.Empty;
        }

        /// <summary>
        /// Mirrors SetNodeText: the same trimming and '@' split pick the attribute overload, and a
        /// path with more than one '@' returns an empty string.
        /// </summary>
        public static string GetAttributeText(XmlNode parent, string xPath)
        {
            xPath = xPath.TrimEnd("\\/".ToCharArray());

            if (xPath.Contains("@"))//attribute
            {
                string[] attpath = xPath.Split('@');
                if (attpath.Length == 2)
                {
                    return GetAttributeText(parent,
                        attpath[0].TrimEnd("\\/".ToCharArray()),
                        attpath[1].TrimEnd("\\/".ToCharArray()));
                }
            }
            else
            {
                XmlNode node = parent.SelectSingleNode(xPath, NamespaceManager);
                if (null != node)
                {
                    // InnerXml returns the content as markup, so child elements and escaped
                    // characters such as "&amp;" come back as written, not as plain text.
                    return node.InnerXml;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Turns each double quote into the text "&amp;quot;" so that a literal placed inside the
        /// double-quoted string of the built expression does not end it early.
        /// </summary>
        private static string Quote(string text)
        {
            return text.Replace("\"", "&quot;");
        }

        #region FilterExpressionBuilder

        /// <summary>
        /// Builds an XPath boolean expression from a filter element. Element names are compared as
        /// written, so filters must use the "ogc:" prefix literally. Any unrecognized node,
        /// including whitespace or comment nodes, yields an empty string.
        /// </summary>
        public static string GetExp(XmlNode node, string defaultPrefix)
        {
            string expStr = string.Empty;
            if (node.Name == "ogc:Filter")
            {
                // Only the first child of the Filter element is translated; any further siblings
                // are ignored.
                XmlNode firstNode = node.FirstChild;
                if (firstNode == null)
                {
                    return string.Empty;
                }
                return GetExp(firstNode, defaultPrefix);
            }
            else if (node.Name == "ogc:And" || node.Name == "ogc:Or")
            {
                // Children that translate to empty are skipped, so the connective goes only
                // between non-empty terms. For example, And over A and B gives "(A) and (B)", and
                // And over just A gives "(A)".
                foreach (XmlNode nextNode in node.ChildNodes)
                {
                    string str2 = GetExp(nextNode, defaultPrefix);
                    if (str2 != string.Empty)
                    {
                        if (expStr != string.Empty)
                        {
                            expStr = expStr + ((node.Name == "ogc:And") ? " and " : " or ");
                        }
                        expStr = expStr + string.Format("({0})", str2);
                    }
                }
            }
            else if (node.Name == "ogc:Not")
            {
                if (node.FirstChild != null)
                {
                    // The child expression is wrapped in "not (...)" whatever it translates to.
                    expStr = expStr + string.Format("not ({0})", GetExp(node.FirstChild, defaultPrefix));
                }
            }
            else if (node.Name == "ogc:PropertyIsEqualTo" || node.Name == "ogc:PropertyIsNotEqualTo"
                 || node.Name == "ogc:PropertyIsLessThan" || node.Name == "ogc:PropertyIsGreaterThan"
                 || node.Name == "ogc:PropertyIsLessThanOrEqualTo" || node.Name == "ogc:PropertyIsGreaterThanOrEqualTo")
            {
                // Every PropertyName descendant is collected, but only the first Literal is used,
                // so all properties are compared against that same value.
                XmlNodeList propertyNameNodes = node.SelectNodes(".//ogc:PropertyName", NamespaceManager);
                XmlNode literalNode = node.SelectSingleNode(".//ogc:Literal", NamespaceManager);
                string inExp = string.Empty;
                string opStr = string.Empty;

                if (node.Name == "ogc:PropertyIsEqualTo")
                {
                    opStr = "=";
                }
                else if (node.Name == "ogc:PropertyIsNotEqualTo")
                {
                    opStr = "!=";
                }
                else if (node.Name == "ogc:PropertyIsLessThan")
                {
                    opStr = "<";
                }
                else if (node.Name == "ogc:PropertyIsGreaterThan")
                {
                    opStr = ">";
                }
                else if (node.Name == "ogc:PropertyIsLessThanOrEqualTo")
                {
                    opStr = "<=";
                }
                else if (node.Name == "ogc:PropertyIsGreaterThanOrEqualTo")
                {
                    opStr = ">=";
                }

                // Without a Literal or a PropertyName the comparison yields nothing, and an
                // enclosing And or Or drops it.
                if (literalNode != null && propertyNameNodes.Count >= 1)
                {
                    foreach (XmlNode propNode in propertyNameNodes)
                    {
                        string propName = propNode.InnerText;
                        // Unprefixed names get defaultPrefix. For example, "nimi" with prefix
                        // "kanta" and literal A gives (descendant-or-self::node()/kanta:nimi="A").
                        if (!propName.Contains(":"))
                        {
                            propName = defaultPrefix + ":" + propName;
                        }

                        if (node.Name != "ogc:PropertyIsNotEqualTo")
                        {
                            inExp += string.Format("(descendant-or-self::node()/{0}{1}\"{2}\")",
                                propName, opStr,
                                Quote(literalNode.InnerText));
                        }
                        else
                        {
                            // Not-equal also matches when the property is absent everywhere under
                            // the node, so it becomes "absent or different" rather than a plain
                            // "!=".
                            string ret = string.Format("(not (descendant-or-self::node()/{0}) )",
                             propName);
                            string ret2 = string.Format("(descendant-or-self::node()/{0}!=\"{1}\")",
                             propName, Quote(literalNode.InnerText));

                            inExp += string.Format("({0}) or ({1})", ret, ret2);
                        }
                        inExp += "|";
                    }

                    // Terms for several property names are joined with '|'; trimming removes the
                    // extra separator after the last term.
                    inExp = inExp.TrimEnd("|".ToCharArray());
                }
                if (inExp != string.Empty)
                {
                    expStr = expStr + string.Format("({0})", inExp);
                }
            }

            return expStr;
        }
        #endregion

        #region FilterExpressionBuilder2

        /// <summary>
        /// Builds a SQL WHERE fragment that matches filter values as substrings of a "properties"
        /// column using LIKE. Only And, Or, Not, equal and not-equal are translated; other
        /// comparison elements give an empty string.
        /// </summary>
        public static string XpathToWhereQueryPart(XmlNode node)
        {
            string expStr = string.Empty;
            // A null node, such as a missing Filter, gives an empty fragment instead of throwing.
            if (node == null)
            {
                return expStr;
            }

            if (node.Name == "ogc:Filter")
            {
                XmlNode firstNode = node.FirstChild;

                if (firstNode == null)
                {
                    return string.Empty;
                }
                return XpathToWhereQueryPart(firstNode);
            }
            else if (node.Name == "ogc:And" || node.Name == "ogc:Or")
            {
                foreach (XmlNode nextNode in node.ChildNodes)
                {
                    string str2 = XpathToWhereQueryPart(nextNode);
                    if (str2 != string.Empty)
                    {
                        if (expStr != string.Empty)
                        {
                            expStr = expStr + ((node.Name == "ogc:And") ? " and " : " or ");
                        }
                        expStr = expStr + string.Format("({0})", str2);
                    }
                }
            }
            else if (node.Name == "ogc:Not")
            {
                if (node.FirstChild != null)
                {
                    expStr = expStr + string.Format("not ({0})", XpathToWhereQueryPart(node.FirstChild));
                }
            }
            else if (node.Name == "ogc:PropertyIsEqualTo" || node.Name == "ogc:PropertyIsNotEqualTo")
            {
                XmlNodeList propertyNameNodes = node.SelectNodes(".//ogc:PropertyName", NamespaceManager);
                XmlNode literalNode = node.SelectSingleNode(".//ogc:Literal", NamespaceManager);
                string inExp = string.Empty;
                string opStr = string.Empty;

                if (node.Name == "ogc:PropertyIsEqualTo")
                {
                    opStr = "like";
                }
                else if (node.Name == "ogc:PropertyIsNotEqualTo")
                {
                    opStr = "not like";
                }

                if (literalNode != null && propertyNameNodes.Count >= 1)
                {
                    foreach (XmlNode propNode in propertyNameNodes)
                    {
                        string propName = propNode.InnerText;

                        // Each term matches the text name¤value# anywhere in the column, using the
                        // same '¤' and '#' separators that Conversions uses for names and entries.
                        // Single quotes are doubled for the SQL literal: name "nimi" and literal
                        // "O'K" give (properties like '%nimi¤O''K#%').
                        inExp += string.Format("(properties {0} '%{1}¤{2}#%')", opStr, propName.Replace("'", "''"),
                                literalNode.InnerText.Replace("'", "''"));
                        inExp += " or ";
                    }

                    // Each term is followed by " or ". Trimming the spaces and then the two
                    // letters "or" leaves the terms joined, with no connective after the last one.
                    inExp = inExp.TrimEnd(' ');
                    if (inExp.EndsWith("or"))
                    {
                        inExp = inExp.Substring(0, inExp.Length - 2);
                    }
                }
                if (inExp != string.Empty)
                {
                    expStr = expStr + string.Format("({0})", inExp);
                }
            }

            // Every '?' becomes the LIKE single-character wildcard '_'. This runs at each level of
            // the recursion, and repeating it changes nothing further.
            expStr = expStr.Replace('?', '_');
            return expStr;
        }


        #endregion

        #region Parse values
        /// <summary>
        /// Returns null when nothing matches and the node's InnerText otherwise, which may be an
        /// empty string.
        /// </summary>
        public static string GetSingleNodeIfNotNull(XmlNode xmlNode, string xPathQuery)
        {
            XmlNode node = xmlNode.SelectSingleNode(xPathQuery, NamespaceManager);
            if (node != null)
            {
                return node.InnerText;
            }

            return null;
        }

        /// <summary>
        /// Absent, empty and unparseable text all give null. For example, "12.5" gives 12.5, while
        /// "abc" gives null instead of an exception.
        /// </summary>
        public static decimal? GetSingleNodeAsDecimalIfNotNull(XmlNode xmlNode, string xPathQuery)
        {
            string value = GetSingleNodeIfNotNull(xmlNode, xPathQuery);

            if (string.IsNullOrEmpty(value))
                return null;

            try
            {
                return Convert.ToDecimal(value, nfi);
            }
            catch
            {
                return null;
            }
        }
        #endregion
    }
}
