using System;
using System.Xml;

namespace Cyvovo.Beldalio.KuntaGml.LayerMappingEditor
{
	public static class GeneralXmlExporter
	{
		/// <summary>
		/// The namespace comes from the name's prefix as the document declares it, so
		/// "mapping:AttributeSet" lands in the root's mapping namespace. A prefix the document does
		/// not declare is itself used as the namespace URI, and an unprefixed name gets the default
		/// namespace.
		/// </summary>
		public static XmlElement CreateElement(XmlDocument doc, string name)
		{
			string pref = "";
			if (name.Contains(":"))
			{
				pref = name.Split(':')[0];
			}
			string ns = doc.DocumentElement.GetNamespaceOfPrefix(pref);
			if (ns == "")
			{
				ns = pref;
			}
			return doc.CreateElement(name, ns);
		}
	}
}
