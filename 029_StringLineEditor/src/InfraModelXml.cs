/*
 * Gives derived classes helpers to read and write InfraModel XML: get-or-create child elements,
 * import nodes, set attributes, and build "Feature" nodes with code, name and source and
 * "Property" nodes with label and value. New elements use the root element's namespace and lookups
 * use the "lx" prefix through nsmgr. Coordinates are written and parsed as Y X Z strings, so the
 * parse methods undo the swap made when writing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using System.Xml;
using System.Linq;

namespace StringLineEditor
{
    internal class InfraModelXml
    {
        /// <summary>
        /// Must map the "lx" prefix to the document namespace before GetNode, which passes it to
        /// SelectSingleNode.
        /// </summary>
        protected XmlNamespaceManager nsmgr;

        protected XmlNode GetNode(XmlNode parentNode, string name, bool asFirst = false)
        {
            if (parentNode == null)
            {
                return null;
            }
            // Returns the existing child of that name if there is one; otherwise a new one is
            // appended at the end.
            return parentNode.SelectSingleNode("lx:" + name, nsmgr) ?? AddNode(parentNode, name, false);
        }

        protected XmlNode AddNode(XmlNode parentNode, string name, bool asFirst = false)
        {
            if (parentNode == null)
            {
                return null;
            }
            XmlDocument ownerDocument = parentNode.OwnerDocument;
            // The element takes the root's namespace URI so that nodes created here are found
            // again by the "lx:" lookups when that prefix maps to the root namespace.
            XmlNode node = ownerDocument.CreateElement(name, ownerDocument.DocumentElement.NamespaceURI);
            if (asFirst)
            {
                parentNode.PrependChild(node);
            }
            else
            {
                parentNode.AppendChild(node);
            }
            return node;
        }

        protected void AddNode(XmlNode parentNode, string name, string innerText)
        {
            XmlNode node = AddNode(parentNode, name);
            // The parent must not be null, because AddNode then returns null and setting InnerText
            // throws.
            node.InnerText = innerText;
        }

        protected bool ImportNode(XmlNode parentNode, XmlNode nodeToImport)
        {
            if (parentNode == null)
            {
                return false;
            }
            XmlDocument ownerDocument = parentNode.OwnerDocument;
            try
            {
                // A deep import copies the whole subtree into this document, which is required
                // because a node owned by another XmlDocument cannot be appended directly.
                XmlNode node = ownerDocument.ImportNode(nodeToImport, true);
                parentNode.AppendChild(node);
            }
            catch (Exception exception)
            {
                // Failures are reported on the active drawing's command line when one exists, and
                // the caller gets false.
                Editor editor = Application.DocumentManager.MdiActiveDocument?.Editor;
                if (editor != null)
                {
                    editor.WriteMessage("InfraModelXml::ImportNode error : " + exception.Message);
                }
                return false;
            }
            return true;
        }

        protected void AddAttribute(XmlNode node, string name, string value, bool setValueEvenIfExists = false)
        {
            // A blank or null value adds nothing; an existing attribute keeps its value unless
            // setValueEvenIfExists is true.
            if (node?.Attributes == null || string.IsNullOrWhiteSpace(value))
            {
                return;
            }
            XmlAttribute xmlAttribute = node.Attributes[name];
            if (xmlAttribute == null)
            {
                xmlAttribute = node.OwnerDocument.CreateAttribute(name);
                node.Attributes.Append(xmlAttribute);
                xmlAttribute.Value = value;
            }
            else if (setValueEvenIfExists)
            {
                xmlAttribute.Value = value;
            }
        }

        protected XmlNode AddIMFeatureNode(XmlNode parentNode, string code = null, string name = null)
        {
            XmlNode node = AddNode(parentNode, "Feature");
            // The Feature element is appended before this check, so with a blank code it stays
            // under the parent without attributes while null is returned.
            if (string.IsNullOrWhiteSpace(code))
            {
                return null;
            }
            AddIMFeatureAttributes(node, code, name);
            return node;
        }

        protected void AddIMFeatureAttributes(XmlNode featureNode, string code, string name = null)
        {
            if (name != null)
            {
                AddAttribute(featureNode, "name", name);
            }
            AddAttribute(featureNode, "code", code);
            // The source is always "inframodel"; like code and name, it is only set when the
            // attribute does not exist yet.
            AddAttribute(featureNode, "source", "inframodel");
        }

        protected void AddIMPropertyNode(XmlNode parentNode, string label, string value)
        {
            // Properties with a blank label or value are not written at all.
            if (string.IsNullOrWhiteSpace(label) || string.IsNullOrWhiteSpace(value))
            {
                return;
            }
            XmlNode node = AddNode(parentNode, "Property");
            AddAttribute(node, "label", label);
            AddAttribute(node, "value", value);
        }

        internal static string ReadAttribute(XmlNode parentNode, string attributeName)
        {
            // Unprefixed attributes have no namespace, so the relative "@" path needs no namespace
            // manager.
            XmlNode xmlNode = parentNode.SelectSingleNode("@" + attributeName);
            if (xmlNode == null || !(xmlNode is XmlAttribute xmlAttribute))
            {
                return null;
            }
            return xmlAttribute.Value;
        }

        protected string ReadIMPropertyValue(XmlNode parentNode, string propertyName, XmlNamespaceManager nsmgr)
        {
            // The label is placed inside single quotes in the XPath, so the lookup is an exact
            // match on the label attribute.
            string xpath = $"lx:Property[@label='{propertyName}']";
            XmlNode xmlNode = parentNode.SelectSingleNode(xpath, nsmgr);
            if (xmlNode == null)
            {
                return null;
            }
            // The label is compared again after the match, and its value attribute is returned
            // only when the two are equal.
            if (ReadAttribute(xmlNode, "label") == propertyName)
            {
                return ReadAttribute(xmlNode, "value");
            }
            return null;
        }

        protected XmlNode FindInfraModelFeature(XmlNode prentNode, string featureCode, XmlNamespaceManager nsmgr)
        {
            // Only the first Feature child with that code is returned, or null when none matches.
            string xpath = $"lx:Feature[@code=\"{featureCode}\"]";
            return prentNode.SelectSingleNode(xpath, nsmgr);
        }

        protected static string WritePt(Point3d pt)
        {
            // The order is Y X Z, three decimals, which puts northing before easting as the file
            // expects. For example, Point3d(100, 200, 5) is written as "200.000 100.000 5.000".
            // The string uses the invariant culture, so the decimal separator is always a dot.
            return string.Format(CultureInfo.InvariantCulture, "{0:F3} {1:F3} {2:F3}", pt.Y, pt.X, pt.Z);
        }

        protected static Point3d? ReadPt(string value)
        {
            if (value == null)
            {
                return null;
            }
            string[] array = value.Split(" ".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            // At least three tokens are needed; tokens beyond the third are ignored.
            if (array.Length < 3)
            {
                return null;
            }
            double? num = ReadDouble(array[0]);
            double? num2 = ReadDouble(array[1]);
            double? num3 = ReadDouble(array[2]);
            if (!num2.HasValue || !num.HasValue || !num3.HasValue)
            {
                return null;
            }
            // The first number is read as Y and the second as X, so "200.000 100.000 5.000" gives
            // Point3d(100, 200, 5).
            return new Point3d(num2.Value, num.Value, num3.Value);
        }

        internal static Point2d? ReadPt2d(string value)
        {
            if (value == null)
            {
                return null;
            }
            string[] array = value.Split(" ".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            if (array.Length < 2)
            {
                return null;
            }
            double? num = ReadDouble(array[0]);
            double? num2 = ReadDouble(array[1]);
            if (!num2.HasValue || !num.HasValue)
            {
                return null;
            }
            // The same swap applies in 2D: "200 100" gives Point2d(100, 200).
            return new Point2d(num2.Value, num.Value);
        }

        internal static double? ReadDouble(string str)
        {
            // "INF" and "-INF" are matched without regard to case and map to the infinities.
            if (str?.ToUpperInvariant() == "INF")
            {
                return double.PositiveInfinity;
            }
            if (str?.ToUpperInvariant() == "-INF")
            {
                return double.NegativeInfinity;
            }
            // NumberStyles.Any with invariant info accepts signs, exponents and group separators
            // with a dot as the decimal point; anything unparsable gives null.
            if (!double.TryParse(str, NumberStyles.Any, NumberFormatInfo.InvariantInfo, out var result))
            {
                return null;
            }
            return result;
        }

        protected static List<Point3d> ReadPts(string value)
        {
            if (value == null)
            {
                return null;
            }
            string[] array = value.Split(" ".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            // Fewer than six tokens, i.e. fewer than two points, gives null.
            if (array.Length < 6)
            {
                return null;
            }
            List<Point3d> list = new List<Point3d>();
            List<double> list2 = new List<double>();
            string[] array2 = array;
            foreach (string str in array2)
            {
                double? num = ReadDouble(str);
                if (!num.HasValue)
                {
                    // One unparsable token makes the whole list null, not a partial list.
                    return null;
                }
                list2.Add(num.Value);
                if (list2.Count == 3)
                {
                    // Every three numbers form one point in Y X Z order; a leftover one or two
                    // numbers at the end are dropped, so seven numbers give two points.
                    list.Add(new Point3d(list2[1], list2[0], list2[2]));
                    list2.Clear();
                }
            }
            return list;
        }
    }
}
