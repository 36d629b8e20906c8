/*
 * Builds Epsg entries from a CRS name by looking the name up in two fixed tables: one gives the
 * display description and one says whether X and Y must be swapped. Names are matched exactly and
 * case-sensitively, and anything not listed, including null, falls to the defaults.
 */
namespace Cyvovo.Beldalio.KuntaGml.MmlWfs
{
    public static class EpsgFactory
    {
        public static Epsg Create(string name)
        {
            // Both lookups use the same name, so "EPSG:3047" becomes an entry with description
            // "ETRS89 / ETRS-TM35(N,E)" and SwitchXy true.
            return new Epsg() { Name = name, Description = GetDescription(name), SwitchXy = GetSwitchXy(name) };
        }

        public static string GetDescription(string name)
        {
            switch (name)
            {
                case "EPSG:3067": return "ETRS89 / ETRS-TM35(E,N)";
                case "EPSG:3046": return "ETRS89 / ETRS-TM34(N,E)";
                case "EPSG:3047": return "ETRS89 / ETRS-TM35(N,E)";
                case "EPSG:3048": return "ETRS89 / ETRS-TM36(N,E)";
                case "EPSG:3873": return "ETRS89 / ETRS-GK19";
                case "EPSG:3874": return "ETRS89 / ETRS-GK20";
                case "EPSG:3875": return "ETRS89 / ETRS-GK21";
                case "EPSG:3876": return "ETRS89 / ETRS-GK22";
                case "EPSG:3877": return "ETRS89 / ETRS-GK23";
                case "EPSG:3878": return "ETRS89 / ETRS-GK24";
                case "EPSG:3879": return "ETRS89 / ETRS-GK25";
                case "EPSG:3880": return "ETRS89 / ETRS-GK26";
                case "EPSG:3881": return "ETRS89 / ETRS-GK27";
                case "EPSG:3882": return "ETRS89 / ETRS-GK28";
                case "EPSG:3883": return "ETRS89 / ETRS-GK29";
                case "EPSG:3884": return "ETRS89 / ETRS-GK30";
                case "EPSG:3885": return "ETRS89 / ETRS-GK31";
                case "EPSG:4258": return "ETRS89 Lat-Long";
                // Unlisted names, such as a lower-case "epsg:3067" or a URN form, get an empty
                // description.
                default: return "";
            }
        }

        public static bool GetSwitchXy(string name)
        {
            // Only EPSG:3067, whose description lists (E,N), returns false. Every other listed
            // name returns true, and so does every unlisted name.
            switch (name)
            {
                case "EPSG:3067": return false;
                case "EPSG:3046": return true;
                case "EPSG:3047": return true;
                case "EPSG:3048": return true;
                case "EPSG:3873": return true;
                case "EPSG:3874": return true;
                case "EPSG:3875": return true;
                case "EPSG:3876": return true;
                case "EPSG:3877": return true;
                case "EPSG:3878": return true;
                case "EPSG:3879": return true;
                case "EPSG:3880": return true;
                case "EPSG:3881": return true;
                case "EPSG:3882": return true;
                case "EPSG:3883": return true;
                case "EPSG:3884": return true;
                case "EPSG:3885": return true;
                case "EPSG:4258": return true;
                // Unknown names are treated as needing the swap, the same as the (N,E) entries.
                default: return true;
            }
        }
    }
}
