using System.Collections.Generic;

namespace SolteVel.Stabilization
{
    internal partial class EPSGCodes
    {
        /// <summary>
        /// The coordinate systems used for Finnish infra models, by EPSG code.
        /// </summary>
        private static readonly Dictionary<string, string> _names = createNames();

        private static Dictionary<string, string> createNames()
        {
            Dictionary<string, string> names = new Dictionary<string, string>
            {
                { "3067", "ETRS89 / TM35FIN(E,N)" },
                { "3386", "KKJ / Finland zone 0" },
                { "2391", "KKJ / Finland zone 1" },
                { "2392", "KKJ / Finland zone 2" },
                { "2393", "KKJ / Finland Uniform Coordinate System" },
                { "2394", "KKJ / Finland zone 4" },
                { "3387", "KKJ / Finland zone 5" },
                { "4258", "ETRS89" },
                { "4326", "WGS 84" },
            };
            // ETRS-GK19 ... ETRS-GK31 are 3873 ... 3885.
            for (int zone = 19; zone <= 31; zone++)
            {
                names.Add((3873 + zone - 19).ToString(), "ETRS89 / GK" + zone + "FIN");
            }
            return names;
        }

        /// <summary>
        /// The name of the coordinate system with the given EPSG code; null for an unknown code.
        /// </summary>
        public string GetName(string code)
        {
            string name;
            if (code != null && _names.TryGetValue(code.Trim(), out name))
            {
                return name;
            }
            return null;
        }
    }
}
