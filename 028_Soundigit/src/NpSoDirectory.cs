using System;
using System.IO;
using System.Reflection;

namespace Soundigit
{
    public static class NpSoDirectory
    {
        static string AppInstallDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        static string appFolderName = "Soundigit";
        static string soilsFileName = "DigitSoils.xml";

        public static string UserProfileDir => Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        static string UserAppDir => Path.Combine(UserProfileDir, appFolderName);
        static string UserDigitSoilsFile => Path.Combine(UserProfileDir, appFolderName, soilsFileName);
        /// <summary>
        /// The installed file sits in a Schemas folder beside the assembly's parent directory.
        /// </summary>
        static string DigitSoilsFileInInstall => Path.Combine(AppInstallDir, "..", "Schemas", soilsFileName);
        public static string DigitSoilsFile
        {
            get
            {
                // Creating the folder first lets File.Copy write the per-user copy on first use.
                if (!Directory.Exists(UserAppDir))
                {
                    Directory.CreateDirectory(UserAppDir);
                }

                if (!File.Exists(UserDigitSoilsFile) && File.Exists(DigitSoilsFileInInstall))
                {
                    // Runs only when no per-user copy exists, so edits the user made to the copy
                    // are never overwritten by the installed file. Without an installed file the
                    // missing per-user path is returned and the caller reports it.
                    File.Copy(DigitSoilsFileInInstall, UserDigitSoilsFile);
                }

                return UserDigitSoilsFile;
            }
        }
    }
}
