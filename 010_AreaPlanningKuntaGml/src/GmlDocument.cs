using System;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Autodesk.AutoCAD.DatabaseServices;

namespace AreaPlanningKuntaGml
{
    /// <summary>
    /// A GML 3.1 document (http://www.opengis.net/gml) with its namespace prefixes, its coordinate
    /// system and the name of its features' geometry element. Geometries are written by
    /// GmlGeometry and moved into this document's GML namespace.
    /// </summary>
    internal class GmlDocument
    {
        internal enum GeometryType { Point, Line, Polygon }

        internal const string NsGml31 = "http://www.opengis.net/gml";

        internal XmlDocument Doc { get; } = new XmlDocument();

        internal XmlNamespaceManager NamespaceManager { get; }

        /// <summary>The EPSG code of the coordinates, as in srsName "EPSG:3067".</summary>
        internal string epsgCode;

        internal string GeometryAttributeName { get; }

        internal GmlDocument(string geometryAttributeName)
        {
            GeometryAttributeName = geometryAttributeName;
            NamespaceManager = new XmlNamespaceManager(Doc.NameTable);
        }

        /// <summary>An element in the namespace of the prefix, appended to parent when there is one.</summary>
        internal XmlElement CreateElement(XmlElement parent, string name, string nsPrefix)
        {
            var element = Doc.CreateElement(nsPrefix, name, NamespaceManager.LookupNamespace(nsPrefix));
            parent?.AppendChild(element);
            return element;
        }

        internal XmlElement CreateGmlElement(XmlElement parent, string name) => CreateElement(parent, name, "gml");

        /// <summary>The first child of parent with the name in the namespace of the prefix, or null.</summary>
        internal XmlNode GetNode(XmlNode parentNode, string name, string nsPrefix) =>
            parentNode?.SelectSingleNode(nsPrefix + ":" + name, NamespaceManager);

        internal void AddAttribute(XmlElement element, string name, string nsPrefix, string value)
        {
            var attribute = Doc.CreateAttribute(nsPrefix, name, NamespaceManager.LookupNamespace(nsPrefix));
            attribute.Value = value;
            element.SetAttributeNode(attribute);
        }

        /// <summary>
        /// Writes the entity's geometry in an element geometryAttributeName under parent and returns
        /// the geometry element itself (null when the entity has none of that type).
        /// </summary>
        internal XmlElement CreateGeometryElement(Entity entity, GeometryType geometryType, XmlElement parent,
            string geometryAttributeName, string nsPrefix, bool isMultiGeometry)
        {
            var wrapper = GmlGeometry.CreateGeometryElement(entity, geometryType, geometryAttributeName, isMultiGeometry, NamespaceManager.LookupNamespace(nsPrefix));
            foreach (var element in wrapper.DescendantsAndSelf().Where(e => e.Name.Namespace == GmlGeometry.NsGml))
                element.Name = XNamespace.Get(NsGml31) + element.Name.LocalName;
            // The prefixes are declared for the reader and dropped again: the document's root declares them.
            wrapper.Add(new XAttribute(XNamespace.Xmlns + "gml", NsGml31), new XAttribute(XNamespace.Xmlns + nsPrefix, wrapper.Name.NamespaceName));
            var imported = (XmlElement)Doc.ReadNode(wrapper.CreateReader());
            imported.RemoveAttribute("xmlns:gml");
            imported.RemoveAttribute("xmlns:" + nsPrefix);
            parent.AppendChild(imported);
            return imported.FirstChild as XmlElement;
        }

        /// <summary>Sets the coordinate system and the dimension on a geometry element.</summary>
        internal void AddCoordsysAndDimensions(XmlElement geometryElement)
        {
            if (geometryElement == null)
                return;
            geometryElement.SetAttribute("srsName", "EPSG:" + epsgCode);
            geometryElement.SetAttribute("srsDimension", "2");
        }

        /// <summary>A bulge this small is a straight segment.</summary>
        internal static bool IsArc(double bulge) => Math.Abs(bulge) > 1e-9;

        internal static bool HasArcs(Entity entity)
        {
            if (entity is Polyline pline)
                return Enumerable.Range(0, pline.NumberOfVertices).Any(i => IsArc(pline.GetBulgeAt(i)));
            if (entity is MPolygon mPolygon)
                return Enumerable.Range(0, mPolygon.NumMPolygonLoops).Any(i => mPolygon.GetMPolygonLoopAt(i).Cast<BulgeVertex>().Any(v => IsArc(v.Bulge)));
            return false;
        }

        /// <summary>A GML 3.1 geometry node as a GmlGeometry reads it: an element in GML 3.2.</summary>
        internal static XElement ToGml32(XmlNode node)
        {
            if (node == null)
                return null;
            var element = XElement.Parse(node.OuterXml);
            foreach (var e in element.DescendantsAndSelf().Where(e => e.Name.NamespaceName == NsGml31))
                e.Name = GmlGeometry.NsGml + e.Name.LocalName;
            return element;
        }
    }
}
