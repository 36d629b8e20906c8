/*
 * Keeps the list of value pack modules read from an XML file under the install root, and stores
 * which of them the user has chosen to load in a per-user registry value. ReadModuleStatus fills
 * ValuePackModules on its first call, then sets each module's IsLoaded by matching its LicenseName
 * against the pipe-separated registry list, and WriteModuleStatus writes that list back. The copy
 * methods bring menu and startup files from the install folders into the per-user folder, and
 * replace a copy only when the installed file was written later. Most read and copy failures are
 * stored in ErrorMessage instead of being thrown, and it holds only the latest one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Microsoft.Win32;

namespace RaldaLia
{
    public static class ModuleManager
    {
        /// <summary>
        /// Built from DorviVoPath, so the key under HKEY_CURRENT_USER\SOFTWARE and the per-user
        /// folder under ApplicationData share the same relative path.
        /// </summary>
        private static readonly string registryPath = @"SOFTWARE\" + DorviVoPath;
        private static readonly string moduleListRegistryValue = "MenusToLoad";
        /// <summary>
        /// Stays null until ReadModules runs, and WriteModuleStatus does nothing while it is null.
        /// </summary>
        public static List<ValuePackModule> ValuePackModules { get; private set; }
        public static string ErrorMessage { get; private set; }
        /// <summary>
        /// Appended in lower case as a file name suffix, so "Fin" gives "_fin".
        /// </summary>
        public static string Language { get; set; } = "Fin";
        public static string DorviVoDirName
        {
            get
            {
                return "AS Value Pack for Infra";
            }
        }
        public static string DorviVoPath
        {
            get
            {
                return @"IxsatoSystems\" + DorviVoDirName;
            }
        }
        /// <summary>
        /// Module Loaderin ajopolku
        /// </summary>
        public static string RootDirectory
        {
            get
            {
                try
                {
                    // The root is the parent of the folder that holds the executing assembly, so
                    // an assembly in X\bin gives X. Any failure returns an empty string, and paths
                    // combined with it then become relative.
                    var loaderDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                    return Directory.GetParent(loaderDirectory).FullName;
                }
                catch
                {
                    return string.Empty;
                }
                
            }
        }
        /// <summary>
        /// Käyttäjän ModuleLoaderin ajopolku
        /// </summary>
        public static string UserDirectory
        {
            get
            {
                // The folder is created on each read if it is missing. On failure the message is
                // added to the exception's Data and the exception is rethrown.
                var userDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                var directory = Path.Combine(userDataPath, DorviVoPath);

                try
                {
                    if (!Directory.Exists(directory))
                        Directory.CreateDirectory(directory);

                    return directory;
                }
                catch(Exception e)
                {
                    e.Data["UserDirectoryCreationError"] = e.Message;
                    throw;
                }
            }
        }
        /// <summary>
        /// Käyttäjän tiedostokansio
        /// </summary>
        public static string WorkingDirectory
        {
            get
            {
                // Unlike UserDirectory, this uses only DorviVoDirName under the Personal folder,
                // without the IxsatoSystems parent folder.
                var directory = Path.Combine(Environment.GetFolderPath(
                                             Environment.SpecialFolder.Personal), DorviVoDirName);
                try
                {
                    if (!Directory.Exists(directory))
                        Directory.CreateDirectory(directory);

                    return directory;
                }
                catch(Exception e)
                {
                    e.Data["WorkingDirectoryCreationError"] = e.Message;
                    throw;
                }
            }
        }

        /// <summary>
        /// Lukee ValuePackModules.xml tiedoston moduulitiedot listaan
        /// </summary>
        private static void ReadModules()
        {
            // The list is reset before loading, so a failed load leaves it empty rather than null,
            // and ReadModuleStatus does not load again.
            ValuePackModules = new List<ValuePackModule>();

            try
            {
                XDocument xmlDoc = XDocument.Load(Path.Combine(RootDirectory, @"Modules\ValuePackModules.xml"));
                foreach (XElement module in xmlDoc.Root.Elements("Module"))
                {
                    string name = module.Element("Name")?.Value;
                    // Module elements without a Name element are skipped.
                    if (name != null)
                    {
                        string menu = module.Element("MenuName").Value;
                        string appid = module.Element("AppId").Value;
                        // The constructor parses AppId as an int, so a non-numeric value throws.
                        // The catch below takes it, and the modules added before it stay in the
                        // list.
                        ValuePackModules.Add(new ValuePackModule(name, menu, appid));
                    }
                }
            }
            catch(Exception e)
            {
                WriteMessage("ReadModules failed : " + e.Message);
            }
        }

        /// <summary>
        /// Lukee käyttäjän asetuksista ladattavat moduulit
        /// </summary>
        public static void ReadModuleStatus()
        {
            if (ValuePackModules == null)
                ReadModules();

            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(registryPath))
            {
                // A missing key or value returns here and leaves every IsLoaded flag as it was.
                var loadedMenus = key?.GetValue(moduleListRegistryValue)?.ToString();
                if (loadedMenus == null)
                    return;

                // Empty entries are dropped, so "A||B" gives A and B. Contains then needs an
                // exact, case-sensitive match.
                string[] loadedMenuArray = loadedMenus.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);

                foreach (var valuePackModule in ValuePackModules)
                    valuePackModule.IsLoaded = loadedMenuArray.Contains(valuePackModule.LicenseName);
            }
        }

        /// <summary>
        /// Kirjoittaa rekisteriin lista ladattavista moduuleista
        /// </summary>
        public static void WriteModuleStatus()
        {
            if (ValuePackModules == null)
                return;
            // Opens the key for writing, or creates it if it does not exist.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(registryPath, true))
            {
                // Loaded modules A and C give "A|C". If none are loaded, an empty string is
                // written, which marks every module as not loaded on the next read.
                string loadedMenus = string.Join("|", ValuePackModules.Where(x => x.IsLoaded).Select(x => x.LicenseName).ToArray());

                if (key == null)
                    return;

                key.SetValue(moduleListRegistryValue, loadedMenus);
            }
        }

        /// <summary>
        /// Valmiiksi installoidut menut (menus-kansiossa)
        /// Kopioi uuden cuix ja lisätiedostot
        /// </summary>
        public static bool CopyMenuFilesFromInstall(string menuName)
        {
            string menusInstallPath = Path.Combine(RootDirectory, "menus");

            try
            {
                string loaderMenuPath = Path.Combine(menusInstallPath, menuName);

                // cuix ja loput lataa ja toimii vain *_fin*-tiedostonimellä
                if (!CopyFromInstall(GetLocalizedCuixFilePath(menusInstallPath, menuName))) return false;
                

                CopyFromInstall(loaderMenuPath + ".dll");
                CopyFromInstall(loaderMenuPath + ".mnl");
                return true;
            }
            catch (Exception e)
            {
                WriteMessage("\nMenu files copy for " + menuName + " failed : " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Kopioi lisätiedostot
        /// </summary>
        public static bool CopySupportFilesFromInstall()
        {
            string srtInstallPath = Path.Combine(RootDirectory, "startup");

            try
            {
                // Takes only the top-level files. A missing startup folder throws here and is
                // reported by the catch below.
                foreach (string file in Directory.GetFiles(srtInstallPath))
                {
                    CopyFromInstall(file);
                }

                return true;
            }
            catch (Exception e)
            {
                WriteMessage("\nStartup files copy failed : " + e.Message);
                return false;
            }
        }

        private static bool CopyFromInstall(string fileInstallPath)
        {
            if (!File.Exists(fileInstallPath))
            {
                WriteMessage("\nFile " + fileInstallPath + " not found.");
                return false;
            }
                

            string onlyName = Path.GetFileName(fileInstallPath);
            // A base name already ending in "_" + Language, in any case, keeps its file name.
            // Other files get the suffix, so "valuepackloading.mnl" becomes
            // "valuepackloading_fin.mnl".
            string histPath = Path.GetFileNameWithoutExtension(onlyName).ToLower().EndsWith(("_" + Language).ToLower())
                ? Path.Combine(UserDirectory, onlyName) // Kielikohtainen polku manuaaliasennusta varten
                : GetLocalizedFilePath(UserDirectory, onlyName);

            // The file is copied only when the per-user copy is missing or was last written
            // earlier than the installed file.
            if (HasNewVersionOnInstall(histPath, fileInstallPath))
            {
                try
                {
                    // The old copy is deleted first because File.Copy without the overwrite flag
                    // fails when the target exists.
                    if (File.Exists(histPath)) File.Delete(histPath);
                    File.Copy(fileInstallPath, histPath);

                    return true;
                }
                catch (Exception e)
                {

                    WriteMessage("\nFailed copying file " + fileInstallPath + " to " + histPath + " : " + e.Message);
                    return false;
                }
            }

            // A copy that is already up to date also counts as success.
            return true;
        }

        /// <summary>
        /// Tutkii onko uusi cuix versio
        /// </summary>
        public static bool NeedsUpdateFromInstall(string moduleLoaderMenuName)
        {
            string fileLocalPath = GetLocalizedCuixFilePath(UserDirectory, moduleLoaderMenuName);
            // A missing per-user menu always counts as needing an update.
            if (!File.Exists(fileLocalPath))
                return true;

            string fileInstallPath = GetLocalizedCuixFilePath(Path.Combine(RootDirectory, "menus"), moduleLoaderMenuName);
            return HasNewVersionOnInstall(fileLocalPath, fileInstallPath);
        }

        private static bool HasNewVersionOnInstall(string fileLocalPath, string fileInstallPath)
        {
            if (!File.Exists(fileLocalPath)) return true;

            DateTime histFileTime = File.GetLastWriteTime(fileLocalPath);
            DateTime sourceFileTime = File.GetLastWriteTime(fileInstallPath);

            // Returns true only when the local time is strictly earlier, so equal times mean no
            // update.
            return histFileTime.CompareTo(sourceFileTime) < 0;
        }
        #region HelperFunctions

        public static string GetLocalizedFileNameBase(string fileNameBase)
        {
            // "Road" gives "road_fin".
            return (fileNameBase + "_" + Language).ToLower();
        }


        public static string GetLocalizedCuixFileName(string menuName)
        {
            return GetLocalizedFileNameBase(menuName) + ".cuix";
        }

        public static string GetLocalizedCuixFilePath(string directory, string menuName)
        {
            // The file name is lowercased, e.g. "C:\Menus" and "Road" with Language "Fin" give
            // "C:\Menus\road_fin.cuix"; the folder keeps its case, as a case-sensitive file system needs.
            return Path.Combine(directory, GetLocalizedCuixFileName(menuName));
        }


        public static string GetLocalizedFilePath(string directory, string fileName)
        {
            string documentTypeExtensionName = Path.GetExtension(fileName); // Esim .mnl
            var fileNameBase = Path.GetFileNameWithoutExtension(fileName); // Esim valuepackloading
            // The extension is lowercased too, so "Loader.MNL" becomes "loader_fin.mnl".
            return Path.Combine(directory, (GetLocalizedFileNameBase(fileNameBase) + documentTypeExtensionName).ToLower());
        }


        private static void WriteMessage(string msg)
        {
            // Replaces any earlier message, so only the last one is kept.
            ErrorMessage = msg;
        }

        #endregion
    }
}
