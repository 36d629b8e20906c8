// Stand-in for the licence library (LicenseLib.dll, namespace VidLibNet). The licence server it asks
// cannot be had here, so every check is refused and no licence details are known.
namespace VidLibNet
{
    public static class LicenseLib
    {
        /// <summary>0: not licensed, whatever is asked.</summary>
        public static int CheckLicense(string company, string application, string version, bool arg4, bool arg5, object arg6, string arg7, string arg8, int arg9) => 0;

        public static LicenseInfo GetLicenseInfo() => new LicenseInfo();
    }

    /// <summary>The details of a granted licence; there are none.</summary>
    public class LicenseInfo
    {
    }
}
