using System.Linq;
using System.Threading.Tasks;
using RegulationEditor.Models;
using RegulationEditor.Models.Api;

namespace RegulationEditor.Client
{
    /// <summary>
    /// Libraries the signed-in user may read, all of them or those of the given library types.
    /// </summary>
    public static class LibraryApi
    {
        public static Task<Library[]> ListLibraries(ApiClient client, int[] libraryTypeIds = null)
        {
            return client.Get<Library[]>("libraries" + Query("libraryTypeId", libraryTypeIds));
        }

        /// <summary>
        /// "?name=1&amp;name=2" for the ids given, "" for none.
        /// </summary>
        internal static string Query(string name, int[] ids)
        {
            if (ids == null || ids.Length == 0)
                return "";
            return "?" + string.Join("&", ids.Select(id => name + "=" + id));
        }
    }

    /// <summary>
    /// Regulations of the given libraries.
    /// </summary>
    public static class RegulationApi
    {
        public static Task<ApiRegulation[]> ListRegulations(ApiClient client, int[] libraryIds)
        {
            return client.Get<ApiRegulation[]>("regulations" + LibraryApi.Query("libraryId", libraryIds));
        }
    }

    public static class RegulationTypeApi
    {
        public static Task<RegulationType[]> ListRegulationTypes(ApiClient client)
        {
            return client.Get<RegulationType[]>("regulationtypes");
        }
    }

    public static class MapTypeApi
    {
        public static Task<MapType[]> ListMapTypes(ApiClient client)
        {
            return client.Get<MapType[]>("maptypes");
        }
    }

    public static class LegendTypeApi
    {
        public static Task<LegendType[]> ListLegendTypes(ApiClient client)
        {
            return client.Get<LegendType[]>("legendtypes");
        }
    }
}
