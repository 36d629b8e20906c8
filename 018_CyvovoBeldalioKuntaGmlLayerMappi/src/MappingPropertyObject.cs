using System;
using System.Globalization;
using System.Xml;

namespace Cyvovo.Beldalio.KuntaGml.LayerMappingEditor
{
	/// <summary>
	/// One attribute rule of a mapping: an element inside a mapping:AttributeSet, with its
	/// value, valuetype, uom, minvalue and maxvalue attributes.
	/// </summary>
	public class MappingPropertyObject
	{
		public string Type;
		private XmlElement rule;

		public MappingPropertyObject(XmlElement rule)
		{
			this.rule = rule;
			Type = rule.Name;
		}

		public void GetDefaultValue(out string defaultValue)
		{
			defaultValue = rule.GetAttribute("value");
		}

		/// <summary>
		/// Read with the invariant culture, as the file stores them. An absent limit gives 0.
		/// </summary>
		public void GetMinMaxValues(out double min, out double max)
		{
			min = GetDouble("minvalue");
			max = GetDouble("maxvalue");
		}

		private double GetDouble(string xmlTag)
		{
			string s = rule.GetAttribute(xmlTag);
			if (s == "") return 0;
			return double.Parse(s, CultureInfo.InvariantCulture);
		}
	}
}
