using System;
using System.Collections.Generic;
using System.Xml;

namespace Cyvovo.Beldalio.KuntaGml.LayerMappingEditor
{
	/// <summary>
	/// Reads a layer mapping file into the forward map (an element's own layer to its mapping)
	/// and the reverse map (each of its reverselayer values to its mapping). The mappings are the
	/// root's children and their children, as the editor's main tree shows them. A mapping's
	/// values come from its own attributes or, failing that, its direct parent's, the way the
	/// editor shows them.
	/// </summary>
	public class LayerReverseMapper
	{
		public delegate void AddTranslationSwitchDelegate(string kuntaGmlName, string beldalioName);

		public Dictionary<string, ReverseMappingObject> ForwardMap = new Dictionary<string, ReverseMappingObject>();
		public Dictionary<string, ReverseMappingObject> ReverseMap = new Dictionary<string, ReverseMappingObject>();
		private Dictionary<ReverseMappingObject, string> paths = new Dictionary<ReverseMappingObject, string>();
		private AddTranslationSwitchDelegate addTranslationSwitch;

		/// <summary>
		/// Each blocktranslation pair "kuntagml,beldalio" is handed to addTranslationSwitch. The
		/// editor, the only caller, passes "", "" and false for the last three arguments, and
		/// nothing tells what else they select, so they are not read.
		/// </summary>
		public LayerReverseMapper(string fileName, AddTranslationSwitchDelegate addTranslationSwitch, string option1, string option2, bool flag)
		{
			this.addTranslationSwitch = addTranslationSwitch;
			XmlDocument doc = new XmlDocument();
			doc.Load(fileName);
			XmlElement root = doc.DocumentElement;
			foreach (XmlElement mapping in GetMappingElements(root))
			{
				AddMapping(mapping, null, root.Name + "/" + mapping.Name);
				foreach (XmlElement individual in GetMappingElements(mapping))
				{
					AddMapping(individual, mapping, root.Name + "/" + mapping.Name + "/" + individual.Name);
				}
			}
		}

		private IEnumerable<XmlElement> GetMappingElements(XmlElement parent)
		{
			foreach (XmlNode xn in parent.ChildNodes)
			{
				if (xn is XmlElement && xn.Name != "mapping:AttributeSet") yield return (XmlElement)xn;
			}
		}

		private void AddMapping(XmlElement xe, XmlElement parent, string path)
		{
			ReverseMappingObject rmo = new ReverseMappingObject();
			rmo.Name = xe.Name;
			rmo.Layer = GetAttribute("layer", xe, parent);
			rmo.LabelLayer = GetAttribute("labellayer", xe, parent);
			rmo.BlockLayer = GetAttribute("blocklayer", xe, parent);
			rmo.BlockTranslations = GetAttribute("blocktranslation", xe, parent);
			rmo.LinePurpose = GetAttribute("linepurpose", xe, parent);
			rmo.Purpose = GetAttribute("purpose", xe, parent);
			rmo.FreeTextElement = GetAttribute("freetextelement", xe, parent);
			rmo.TextPrefix = GetAttribute("textprefix", xe, parent);
			rmo.TextSuffix = GetAttribute("textsuffix", xe, parent);
			foreach (string pair in xe.GetAttribute("blocktranslation").Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string[] names = pair.Split(',');
				addTranslationSwitch(names[0], names[1]);
			}
			foreach (XmlNode set in xe.ChildNodes)
			{
				if (set.Name != "mapping:AttributeSet") continue;
				foreach (XmlNode rule in set.ChildNodes)
				{
					if (rule is XmlElement) rmo.Attributes.Add(new MappingPropertyObject((XmlElement)rule));
				}
			}
			paths[rmo] = path;

			// Only a layer of the element's own goes into the maps, so an inherited layer leaves
			// the parent's entry in place.
			if (xe.GetAttribute("layer") != "") ForwardMap[xe.GetAttribute("layer")] = rmo;
			foreach (string reverseLayer in xe.GetAttribute("reverselayer").Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
			{
				rmo.ReverseLayers.Add(reverseLayer);
				ReverseMap[reverseLayer] = rmo;
			}
		}

		private string GetAttribute(string xmlTag, XmlElement xe, XmlElement parent)
		{
			string att = xe.GetAttribute(xmlTag);
			if (att == "" && parent != null) att = parent.GetAttribute(xmlTag);
			return att;
		}

		/// <summary>
		/// The reverse map is looked at first. Returns null for a layer neither map holds.
		/// </summary>
		public ReverseMappingObject GetReverseMapObject(string layer)
		{
			if (ReverseMap.ContainsKey(layer)) return ReverseMap[layer];
			if (ForwardMap.ContainsKey(layer)) return ForwardMap[layer];
			return null;
		}

		/// <summary>
		/// The element names from the root down to the layer's mapping, joined by '/'. Empty for
		/// a layer neither map holds.
		/// </summary>
		public string GetPath(string layer)
		{
			ReverseMappingObject rmo = GetReverseMapObject(layer);
			if (rmo == null) return "";
			return paths[rmo];
		}
	}
}
