using System;
using System.Collections.Generic;

namespace Cyvovo.Beldalio.KuntaGml.LayerMappingEditor
{
	/// <summary>
	/// What one mapping element of the layer mapping file says: its layers, purposes, text
	/// settings and attribute rules.
	/// </summary>
	public class ReverseMappingObject
	{
		public string Name = "";
		public string Layer = "";
		public string LabelLayer = "";
		public string BlockLayer = "";
		public string BlockTranslations = "";
		public string LinePurpose = "";
		public string Purpose = "";
		public string FreeTextElement = "";
		public string TextPrefix = "";
		public string TextSuffix = "";
		public List<string> ReverseLayers = new List<string>();
		public List<MappingPropertyObject> Attributes = new List<MappingPropertyObject>();
	}
}
