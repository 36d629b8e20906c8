// Stand-in for the CAD host's Autodesk.AutoCAD.Internal helpers.
namespace Autodesk.AutoCAD.Internal
{
    public static class Utils
    {
        /// <summary>Wildcard match as the host's wcmatch (# digit, @ letter, ? any, * any run, [..] a set, ~ not, ',' alternatives).</summary>
        public static bool WcMatchEx(string @string, string pattern, bool ignoreCase) =>
            EditorInput.SelectionFilter.WildcardMatch(@string, pattern, ignoreCase);
    }
}
