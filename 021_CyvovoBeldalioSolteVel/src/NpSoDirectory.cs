/*
 * Builds per-user paths under the roaming application data folder: a fixed subfolder for the
 * program and the options XML file inside it, recomputed on each access.
 */
using System;

namespace Cyvovo.Beldalio.SolteVel
{
    public static class NpSoDirectory
    {

        public static string UserProfileDir
        {
            get { return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData); }
        }

        public static string UserNpSoDir
        {
            get { return System.IO.Path.Combine(UserProfileDir, mileRexSo); }
        }

        public static string NpSOptionsFile
        {
            get { return System.IO.Path.Combine(UserNpSoDir, "SoundingsOptions18.xml"); }
        }
        static string mileRexSo = @"Brimeto\Beldalio\SolteVel";
    }
}
