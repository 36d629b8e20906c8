using System;
using System.Collections.Generic;

namespace Cyvovo.Beldalio.KuntaGml.LayerMappingEditor
{
	public static class GeneralMainInterpreter
	{
		/// <summary>
		/// Block name switches read from the mapping's blocktranslation attributes, KuntaGML block
		/// name to Beldalio block name.
		/// </summary>
		public static Dictionary<string, string> TranslationSwitches = new Dictionary<string, string>();

		/// <summary>
		/// The standard hook for LayerReverseMapper: each blocktranslation pair goes into
		/// TranslationSwitches, a later pair for the same KuntaGML name replacing the earlier one.
		/// </summary>
		public static void AddTranslationSwitchDelegate(string kuntaGmlName, string beldalioName)
		{
			TranslationSwitches[kuntaGmlName] = beldalioName;
		}
	}
}
