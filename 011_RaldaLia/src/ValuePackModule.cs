/*
 * Holds one module entry read from the module XML; IsLoaded records whether the user chose to load
 * it.
 */
namespace RaldaLia
{
    public class ValuePackModule
    {
        public string LicenseName { get; set; }
        public string MenuName { get; set; }
        public int AppId { get; set; }
        public bool IsLoaded { get; set; }

        public ValuePackModule(string licenseName, string menuName, string appId)
        {
            LicenseName = licenseName;
            MenuName = menuName;
            // The text is parsed strictly, so a non-numeric or empty AppId throws and the module
            // is not created.
            AppId = int.Parse(appId);
        }

        public override string ToString()
        {
            return LicenseName;
        }
    }
}
