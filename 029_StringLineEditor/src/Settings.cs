/*
 * Keeps the string-line tool's user options as static properties, stores them as string values
 * under one key in HKEY_CURRENT_USER, and works out paths to schema, template, library and symbol
 * files relative to the assembly's install folder. The static constructor runs Read once, so the
 * first touch of any member loads every option, falling back to built-in defaults for missing or
 * unreadable values. EditCleanupOptions and EditExportOptions follow the same cycle: re-read, copy
 * the values into a modal AutoCAD dialog, copy them back on OK and Save. Read also fills
 * InfraCodings, a code-to-description table loaded from StringLines.txt or from a built-in list.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using IException = System.Exception;

namespace StringLineEditor
{
    class Settings
    {
        /// <summary>
        /// Registry path under HKEY_CURRENT_USER that holds every saved option. Read opens it and
        /// Save writes to it.
        /// </summary>
        static string keyName = @"Software\Cyvovo\Beldalio\FinnishValuePack\RoadStrings";

        /// <summary>
        /// Values SurfaceCodingSystem can take. Read falls back to the first one when nothing is
        /// stored.
        /// </summary>
        internal static readonly string SurfaceCodingSystemSurfaceCoding = "surfaceCoding";
        internal static readonly string SurfaceCodingSystemInfraCoding = "infraCoding";
        internal static readonly string SurfaceCodingSystemTerrainCoding = "terrainCoding";

        /// <summary>
        /// Cache for GARNOTROInstallDir. It stays null until the getter first works out the folder.
        /// </summary>
        static string GARNOTROInstallDir_ = null;

        // Properties. //
        internal static bool EraseSurfaceFromFile { get; private set; }
        internal static bool EraseSourceDataFromFile { get; private set; }
        internal static bool EraseIrregularLinesFromFile { get; private set; }
        internal static bool ExportLinesAsSourceData { get; private set; }
        internal static bool RemoveDuplicateTriangles { get; private set; }
        internal static string SurfaceCodingSystem { get; private set; }
        internal static string SurfaceCode { get; private set; }
        internal static string SurfaceName { get; private set; }
        /// <summary>
        /// Looks up SurfaceCode in InfraCodings and returns its description. It returns null when
        /// the code is not a key in the table.
        /// </summary>
        internal static string SurfaceDesc
        {
            get
            {
                string desc;
                InfraCodings.TryGetValue(SurfaceCode, out desc);
                return desc;
            }
        }
        /// <summary>
        /// WriteNewFile and IsIM3 have public setters. The other persisted switches above can only
        /// change through Read or the edit dialogs.
        /// </summary>
        internal static bool WriteNewFile { get; set; }
        internal static bool IsIM3 { get; set; }
        /// <summary>
        /// Version string that selects versioned schema files: "3.0.1" when IsIM3 is set, otherwise
        /// "4.0.4".
        /// </summary>
        internal static string IMVersion
        {
            get
            {
                return IsIM3 ? "3.0.1" : "4.0.4";
            }
        }

        internal static string ProjectName { get; set; }
        internal static string ProjectDesc { get; set; }
        internal static string CreatedByName { get; set; }
        internal static string CreatedByEmail { get; set; }
        internal static string CreatedByCompany { get; set; }
        internal static string CreatedByCompanyUrl { get; set; }
        internal static string CsEpsgName { get; set; }
        internal static string CsEpsgCode { get; set; }
        internal static string CsHorizontalName { get; set; }
        internal static string CsVerticalName { get; set; }

        internal static string DefaultFileName { get; set; }

        internal static string RoadwayName { get; set; }
        internal static string AlignmentRefs { get; set; }
        internal static string RoadwayDesc { get; set; }
        internal static string PlanFeaturesName { get; set; }
        /// <summary>
        /// A roadway is used only when no plan-features name is given and both the roadway name and
        /// alignment references are non-blank. So UseRoadway and UsePlanFeatures are never both
        /// true, but both can be false.
        /// </summary>
        internal static bool UseRoadway
        {
            get { return String.IsNullOrWhiteSpace(PlanFeaturesName) && !String.IsNullOrWhiteSpace(RoadwayName) && !String.IsNullOrWhiteSpace(AlignmentRefs); }
        }
        internal static bool UsePlanFeatures
        {
            get { return !String.IsNullOrWhiteSpace(PlanFeaturesName); }
        }
        
        /// <summary>
        /// A surface is written only when SurfaceName is non-blank. Clearing the name in the export
        /// dialog turns surface output off.
        /// </summary>
        internal static bool WriteSurface
        {
            get { return !String.IsNullOrWhiteSpace(SurfaceName); }
        }        

        /// <summary>
        /// Tolerance for the cleanup options below. It is saved with three decimals, so 0.01234 is
        /// stored as "0.012".
        /// </summary>
        internal static double CleanupTolerance { get; private set; }
        internal static bool RemoveDuplicateLines { get; private set; }
        internal static bool RemoveDuplicatePointsFromLines { get; private set; }
        internal static bool RemoveCoPlanarLines { get; private set; }
        internal static bool RemoveCoPlanarPointsFromLines { get; private set; }

        /// <summary>
        /// Maps a line code to its description. ReadInfraCodings replaces the whole dictionary
        /// rather than merging into it.
        /// </summary>
        internal static Dictionary<string, string> InfraCodings { get; private set; }


        // IM Template path.
        internal static string TemplateFilePath
        {
            // With IsIM3 false this first looks for IMExportTemplate4.0.4.xml, then for
            // IMExportTemplate.xml. It yields null when neither exists.
            get { return GetSchemaFilePath("IMExportTemplate.xml", IMVersion); }
        }


        /// <summary>
        /// Tries the versioned name first, built as the name root plus IMVersion plus the
        /// extension, in both search folders. Only then does it try the plain name. IMVersion is
        /// never blank, so the versioned lookup always runs.
        /// </summary>
        internal static string GetSchemaFilePath(string fileName, string imVersion = "")
        {
            string filePath;
            if (!String.IsNullOrWhiteSpace(IMVersion))
            {
                string root = Path.GetFileNameWithoutExtension(fileName);
                string extn = Path.GetExtension(fileName);
                if (TryGetFilePath(root + IMVersion + extn, out filePath)) return filePath;
            }
            if (TryGetFilePath(fileName, out filePath)) return filePath;
            return null;
        }

        /// <summary>
        /// The user's Documents folder is searched before the install's schemas folder, so a copy
        /// placed in Documents overrides the installed file. On false, filePath still holds the
        /// last path tried.
        /// </summary>
        internal static bool TryGetFilePath(string fileName, out string filePath)
        {
            // Look in the user's document folder.
            filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), fileName);
            if (File.Exists(filePath)) return true;

            filePath = Path.Combine(Path.Combine(Settings.GARNOTROInstallDir, "schemas"), fileName);
            if (File.Exists(filePath)) return true;

            return false;
        }

        /// <summary>
        /// Builds the path only. Unlike TryGetFilePath, it does not check whether the file exists.
        /// </summary>
        internal static string GetLibFilePath(string fileName)
        {
            return Path.Combine(Path.Combine(Settings.GARNOTROInstallDir,"base\\lib"),fileName);
        }

        internal static string GetSymbolFilePath(string fileName)
        {
            return Path.Combine(Path.Combine(Settings.GARNOTROInstallDir, "geo\\sym"), fileName);
        }

        internal static string GARNOTROInstallDir
        {
            get
            {
                if (GARNOTROInstallDir_ == null)
                {
                    // CodeBase is a file URI. Its path part has escapes such as %20 for spaces,
                    // which must be unescaped before it can be used as a file-system path.
                    UriBuilder uri = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);
                    string path = Uri.UnescapeDataString(uri.Path);
                    try
                    {
                        // Takes the folder two levels above the assembly file. For an assembly at
                        // A\B\x.dll this gives A, the folder that schemas, base\lib and geo\sym
                        // are combined with.
                        GARNOTROInstallDir_ = Directory.GetParent(path).Parent.FullName;
                    }
                    catch
                    {
                        // Runs when no grandparent folder exists, as for an assembly in a drive
                        // root. The ".." is left in the path unresolved.
                        GARNOTROInstallDir_ = Path.Combine(Path.GetDirectoryName(path), "..");
                    }
                }
                return GARNOTROInstallDir_;
            }
        }
        internal static string GARNOTROVersion
        {
            get
            {
                // Reads the LISP variable np_finvp_ver from the active drawing. The
                // null-conditional gives null when the symbol returns no value.
                return Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.GetLispSymbol("np_finvp_ver")?.ToString();
            }
        }

        static Settings()
        {
            // Any first access to a Settings member triggers this, so the properties already hold
            // stored or default values before callers use them.
            Settings.Read();
        }


        // Functions.

        private static Microsoft.Win32.RegistryKey GetRegistryKeyForSettings(bool isWrite)
        {
            // For reading, the existing key is opened read-only. If that fails, or when writing,
            // CreateSubKey opens the key writable or creates it. Any registry exception yields
            // null. The GetSetting overloads then throw on the null key, catch it and return their
            // defaults.
            RegistryKey regKey = null;
            try
            {
                if (!isWrite)
                {
                    regKey = Registry.CurrentUser.OpenSubKey(keyName);
                }
                if (regKey == null)
                {
                    regKey = Registry.CurrentUser.CreateSubKey(keyName);
                }
            }
            catch
            {
                return null;
            }
            return regKey;
        }


        private static void Read()
        {
            // Loads the code table first, then each option. Every value missing from the registry
            // takes the default given as the third argument.
            ReadInfraCodings();
            var regKey = GetRegistryKeyForSettings(false);
            Settings.ExportLinesAsSourceData = Settings.GetSetting(regKey, "ExportLinesAsSourceData", true);
            Settings.EraseSurfaceFromFile = Settings.GetSetting(regKey, "EraseSurfacesFromFile", true);
            Settings.EraseIrregularLinesFromFile = Settings.GetSetting(regKey, "EraseIrregularLinesFromFile", true);
            Settings.EraseSourceDataFromFile = Settings.GetSetting(regKey, "EraseSourceDataFromFile", true);
            Settings.RemoveDuplicateTriangles = Settings.GetSetting(regKey, "RemoveDuplicateTriangles", true);
            Settings.SurfaceCodingSystem = Settings.GetSetting(regKey, "SurfaceCodingSystem", SurfaceCodingSystemSurfaceCoding);
            Settings.SurfaceCode = Settings.GetSetting(regKey, "SurfaceCode", "201100");
            Settings.SurfaceName = Settings.GetSetting(regKey, "SurfaceName", "Pinta");
            Settings.WriteNewFile = Settings.GetSetting(regKey, "WriteNewFile", false);
            Settings.IsIM3 = Settings.GetSetting(regKey, "IsIM3", false);
            Settings.ProjectName = Settings.GetSetting(regKey, "ProjectName", "");
            Settings.ProjectDesc = Settings.GetSetting(regKey, "ProjectDesc", "");
            Settings.CreatedByName = Settings.GetSetting(regKey, "CreatedByName", "");
            Settings.CreatedByEmail = Settings.GetSetting(regKey, "CreatedByEmail", "");
            Settings.CreatedByCompany = Settings.GetSetting(regKey, "CreatedByCompany", "");
            Settings.CreatedByCompanyUrl = Settings.GetSetting(regKey, "CreatedByCompanyUrl", "");
            Settings.CsEpsgName = Settings.GetSetting(regKey, "CsEpsgName", "");
            Settings.CsHorizontalName = Settings.GetSetting(regKey, "CsHorizontalName", "");
            Settings.CsVerticalName = Settings.GetSetting(regKey, "CsVerticalName", "");
            Settings.CsEpsgCode = Settings.GetSetting(regKey, "CsEpsgCode", "");
            Settings.RoadwayName = Settings.GetSetting(regKey, "RoadwayName", "");
            Settings.RoadwayDesc = Settings.GetSetting(regKey, "RoadwayDesc", "");
            Settings.AlignmentRefs = Settings.GetSetting(regKey, "AlignmentRefs", "");
            Settings.PlanFeaturesName = Settings.GetSetting(regKey, "PlanFeaturesName", "");
            Settings.CleanupTolerance = Settings.GetSetting(regKey, "CleanupTolerance", 0.004);
            Settings.RemoveDuplicateLines = Settings.GetSetting(regKey, "RemoveDuplicateLines", true);
            Settings.RemoveDuplicatePointsFromLines = Settings.GetSetting(regKey, "RemoveDuplicatePointsFromLines", true);
            Settings.RemoveCoPlanarLines = Settings.GetSetting(regKey, "RemoveCoPlanarLines", true);
            Settings.RemoveCoPlanarPointsFromLines = Settings.GetSetting(regKey, "RemoveCoPlanarPointsFromLines", true);
            // The default output file is IMExport.xml in the user's Documents folder.
            Settings.DefaultFileName = Settings.GetSetting(regKey, "DefaultFileName", Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\IMExport.xml");
        }

        internal static void Save()
        {
            // Settings are silently not saved when the key cannot be opened or created.
            var regKey = GetRegistryKeyForSettings(true);
            if (regKey == null)
                return;
            // Booleans are stored as the strings "true" and "false", the form the bool GetSetting
            // overload compares against.
            Settings.WriteSetting(regKey, "ExportLinesAsSourceData", Settings.ExportLinesAsSourceData ? "true" : "false");
            Settings.WriteSetting(regKey, "EraseSurfacesFromFile", Settings.EraseSurfaceFromFile ? "true" : "false");
            Settings.WriteSetting(regKey, "EraseIrregularLinesFromFile", Settings.EraseIrregularLinesFromFile ? "true" : "false");
            Settings.WriteSetting(regKey, "EraseSourceDataFromFile", Settings.EraseSourceDataFromFile ? "true" : "false");
            Settings.WriteSetting(regKey, "RemoveDuplicateTriangles", Settings.RemoveDuplicateTriangles ? "true" : "false");
            Settings.WriteSetting(regKey, "SurfaceCodingSystem", Settings.SurfaceCodingSystem);
            Settings.WriteSetting(regKey, "SurfaceCode", Settings.SurfaceCode);
            Settings.WriteSetting(regKey, "SurfaceName", Settings.SurfaceName);
            Settings.WriteSetting(regKey, "WriteNewFile", Settings.WriteNewFile ? "true" : "false");
            Settings.WriteSetting(regKey, "IsIM3", Settings.IsIM3 ? "true" : "false");
            Settings.WriteSetting(regKey, "CreatedByName", Settings.CreatedByName);
            Settings.WriteSetting(regKey, "CreatedByEmail", Settings.CreatedByEmail);
            Settings.WriteSetting(regKey, "CreatedByCompany", Settings.CreatedByCompany);
            Settings.WriteSetting(regKey, "CreatedByCompanyUrl", Settings.CreatedByCompanyUrl);
            Settings.WriteSetting(regKey, "ProjectName", Settings.ProjectName);
            Settings.WriteSetting(regKey, "ProjectDesc", Settings.ProjectDesc);
            Settings.WriteSetting(regKey, "CsEpsgName", Settings.CsEpsgName);
            Settings.WriteSetting(regKey, "CsEpsgCode", Settings.CsEpsgCode);
            Settings.WriteSetting(regKey, "CsHorizontalName", Settings.CsHorizontalName);
            Settings.WriteSetting(regKey, "CsVerticalName", Settings.CsVerticalName);
            Settings.WriteSetting(regKey, "RoadwayName", Settings.RoadwayName);
            Settings.WriteSetting(regKey, "RoadwayDesc", Settings.RoadwayDesc);
            Settings.WriteSetting(regKey, "AlignmentRefs", Settings.AlignmentRefs);
            Settings.WriteSetting(regKey, "PlanFeaturesName", Settings.PlanFeaturesName);
            // Uses the fixed "F3" format with invariant culture, so the value always has a dot
            // separator and parses back the same way in GetSetting whatever the user's locale is.
            Settings.WriteSetting(regKey, "CleanupTolerance", Settings.CleanupTolerance.ToString("F3", NumberFormatInfo.InvariantInfo));
            Settings.WriteSetting(regKey, "RemoveDuplicateLines", Settings.RemoveDuplicateLines ? "true" : "false");
            Settings.WriteSetting(regKey, "RemoveDuplicatePointsFromLines", Settings.RemoveDuplicatePointsFromLines ? "true" : "false");
            Settings.WriteSetting(regKey, "RemoveCoPlanarLines", Settings.RemoveCoPlanarLines ? "true" : "false");
            Settings.WriteSetting(regKey, "RemoveCoPlanarPointsFromLines", Settings.RemoveCoPlanarPointsFromLines ? "true" : "false");
            Settings.WriteSetting(regKey, "DefaultFileName", Settings.DefaultFileName);
        }

        internal static bool EditCleanupOptions()
        {
            // Reloads from the registry so the dialog starts from saved values. Unsaved changes
            // made in memory, for example through a public setter, are discarded.
            Read();
            using (var form = new CleanupOptionsForm())
            {
                form.Tolerance = Settings.CleanupTolerance;
                form.DuplicateLines = Settings.RemoveDuplicateLines;
                form.DuplicatePoints = Settings.RemoveDuplicatePointsFromLines;
                form.CoPlanarLines = Settings.RemoveCoPlanarLines;
                form.CoPlanarPoints = Settings.RemoveCoPlanarPointsFromLines;

                // On Cancel or any result other than OK, nothing is copied back or saved. The
                // properties keep the values just re-read.
                if (Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(form) != DialogResult.OK)
                    return false;

                Settings.CleanupTolerance = form.Tolerance;
                Settings.RemoveDuplicateLines = form.DuplicateLines;
                Settings.RemoveCoPlanarLines = form.CoPlanarLines;
                Settings.RemoveDuplicatePointsFromLines = form.DuplicatePoints;
                Settings.RemoveCoPlanarPointsFromLines = form.CoPlanarPoints;
            }
            // Runs only after OK, so the registry and the in-memory values match again.
            Save();
            return true;
        }

        internal static bool EditExportOptions()
        {
            // Same cycle as EditCleanupOptions: re-read, fill the form, copy back only on OK, then
            // save.
            Read();
            using (var form = new ExportOptionsForm())
            {
                form.IsSourceData = Settings.ExportLinesAsSourceData;
                form.EraseIrregularLinesFromFile = Settings.EraseIrregularLinesFromFile;
                form.EraseSourceDataFromFile = Settings.EraseSourceDataFromFile;
                form.EraseSurfacesFromFile = Settings.EraseSurfaceFromFile;
                form.RemoveDuplicateTriangles = Settings.RemoveDuplicateTriangles;
                form.SurfaceCodingSystem = Settings.SurfaceCodingSystem;
                form.SurfaceCode = Settings.SurfaceCode;
                form.SurfaceName = Settings.SurfaceName;
                form.WriteNewFile = Settings.WriteNewFile;
                form.IsIM3 = Settings.IsIM3;
                form.CreatedByName = Settings.CreatedByName;
                form.CreatedByEmail = Settings.CreatedByEmail;
                form.CreatedByCompany = Settings.CreatedByCompany;
                form.CreatedByCompanyUrl = Settings.CreatedByCompanyUrl;
                form.ProjectName = Settings.ProjectName;
                form.ProjectDesc = Settings.ProjectDesc;
                form.CsEpsgName = Settings.CsEpsgName;
                form.CsEpsgCode = Settings.CsEpsgCode;
                form.CsHorizontalName = Settings.CsHorizontalName;
                form.CsVerticalName = Settings.CsVerticalName;
                form.RoadwayName = Settings.RoadwayName;
                form.RoadwayDesc = Settings.RoadwayDesc;
                form.AlignmentRefs = Settings.AlignmentRefs;
                form.PlanFeaturesName = Settings.PlanFeaturesName;

                // A non-OK result leaves both memory and registry unchanged and reports false to
                // the caller.
                if (Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(form) != DialogResult.OK)
                    return false;

                Settings.EraseIrregularLinesFromFile = form.EraseIrregularLinesFromFile;
                Settings.EraseSourceDataFromFile = form.EraseSourceDataFromFile;
                Settings.EraseSurfaceFromFile = form.EraseSurfacesFromFile;
                Settings.RemoveDuplicateTriangles = form.RemoveDuplicateTriangles;
                Settings.ExportLinesAsSourceData = form.IsSourceData;
                Settings.SurfaceCodingSystem = form.SurfaceCodingSystem;
                Settings.SurfaceCode = form.SurfaceCode;
                Settings.SurfaceName = form.SurfaceName;
                Settings.WriteNewFile = form.WriteNewFile;
                Settings.IsIM3 = form.IsIM3;
                Settings.ProjectName = form.ProjectName;
                Settings.ProjectDesc = form.ProjectDesc;
                Settings.CreatedByName = form.CreatedByName;
                Settings.CreatedByEmail = form.CreatedByEmail;
                Settings.CreatedByCompany = form.CreatedByCompany;
                Settings.CreatedByCompanyUrl = form.CreatedByCompanyUrl;
                Settings.CsEpsgName = form.CsEpsgName;
                Settings.CsHorizontalName = form.CsHorizontalName;
                Settings.CsVerticalName = form.CsVerticalName;
                Settings.CsEpsgCode = form.CsEpsgCode;
                Settings.RoadwayName = form.RoadwayName;
                Settings.RoadwayDesc = form.RoadwayDesc;
                Settings.AlignmentRefs = form.AlignmentRefs;
                Settings.PlanFeaturesName = form.PlanFeaturesName;

            }
            // Persists all export options together, including ones the user did not touch in the
            // dialog.
            Save();
            return true;
        }

        /// <summary>
        /// Any SetValue failure is swallowed, so a single value can go unsaved without notice. A
        /// null string value, which SetValue rejects, is one such case.
        /// </summary>
        private static void WriteSetting(RegistryKey key, string valueName, string value)
        {
            try
            {
                key.SetValue(valueName, value);
            }
            catch
            {
            }
        }

        private static double GetSetting(RegistryKey key, string valueName, double defaultValue)
        {
            var value = defaultValue;
            try
            {
                // A missing value makes GetValue return null, and the ToString call then throws.
                // So both a missing value and an unparsable string end in the catch and give the
                // default.
                string str = key.GetValue(valueName).ToString();
                if (str != null)
                {
                    // NumberStyles.Any with invariant info accepts forms such as " 0.004" or
                    // "4E-3", but reads a comma as a group separator, not as a decimal point.
                    value = double.Parse(str, NumberStyles.Any, NumberFormatInfo.InvariantInfo);
                }
            }
            catch
            {
                value = defaultValue;
            }
            return value;
        }

        private static bool GetSetting(RegistryKey key, string valueName, bool defaultValue)
        {
            try
            {
                // Anything other than the exact string "false" counts as true, so "False" or "0"
                // read as true. A missing value falls back to the default's string form.
                return key.GetValue(valueName, defaultValue ? "true" : "false").ToString() != "false";
            }
            catch
            {
                return defaultValue;
            }
        }

        private static string GetSetting(RegistryKey key, string valueName, string defaultValue)
        {
            try
            {
                // A stored value is turned into text with ToString. A missing value returns the
                // default, and a null key ends in the catch with the same result.
                return key.GetValue(valueName, defaultValue).ToString();
            }
            catch
            {
                return defaultValue;
            }
        }

        internal static void ReadInfraCodings()
        {
            // Resolved through GetSchemaFilePath, so a versioned StringLines file and a Documents
            // copy both take precedence. The built-in table below is used when no file is found or
            // when the file gives no entries.
            string fileName = GetSchemaFilePath("StringLines.txt");
            if (fileName != null && ReadInfraCodingsFile(fileName)) return;

            InfraCodings = new Dictionary<string, string>()
            {
                {"122", "Päällysteen reuna"},
                {"123", "Sisäluiskan yläreuna"},
                {"124", "Sisäluiskan alareuna"},
                {"126", "Ulkoluiskan yläreuna"},
                {"127", "Pinnan taite"},
                {"130", "Reunatuki korkeus alapuolelta"},
                {"131", "Reunatuki korkeus yläpuolelta"},
                {"134", "Vallin yläreuna"},
                {"135", "Vallin alareuna"},
                {"140", "Ojan reuna"},
                {"141", "Ojan pohja"},
                {"142", "Ulkoluiskan taite (näkemäleikkaus)"},
                {"150", "Rakenneluiskan alareuna"},
                {"151", "Rakenneluiskan yläreuna"},
                {"153", "Päällysrakenteen pohjan kulma"},
                {"155", "Kaivannon alareuna"},
                {"156", "Kaivannon yläreuna"},
                {"192", "Kallioleikkaus alareuna"},
                {"193", "Kallioleikkaus yläreuna"},
                {"194", "Kallioleikkauksen taite"},
                {"195", "Kalliohyllyn ja maaleikkauksen raja"},
                {"196", "Kalliokaivannon alareuna"},
                {"197", "Kalliokaivannon yläreuna"}
            };
        }

        /// <summary>
        /// Parses lines of the form "code description", for example "122 Päällysteen reuna" gives
        /// key "122". It returns true only when at least one entry was read.
        /// </summary>
        private static bool ReadInfraCodingsFile(string fileName)
        {
            FileStream fs = null;
            try
            {
                fs = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                // Encoding.Default is the system's active code page on .NET Framework, so a file
                // with non-ASCII descriptions must be saved in that encoding to read correctly.
                var sr = new StreamReader(fs, System.Text.Encoding.Default);
                string line = sr.ReadLine();
                // The dictionary is replaced before parsing. If a later line throws, the partly
                // filled table is overwritten by the built-in list, because ReadInfraCodings falls
                // back on false.
                InfraCodings = new Dictionary<string, string>();
                while (line != null)
                {
                    // Lines starting with ";" are comments, and lines of two characters or fewer
                    // are skipped.
                    if (!line.StartsWith(";") && line.Length > 2)
                    {
                        int i = line.IndexOf(" ");
                        // The key is the text before the first space, and the rest of the line is
                        // the description. A line starting with a space, where i is 0, or a line
                        // with no space, where i is -1, adds nothing.
                        if (i > 0)
                        {
                            // The indexer is used, so a later line with the same code overwrites
                            // the earlier description without error.
                            InfraCodings[line.Substring(0, i)] = line.Substring(i + 1);
                        }
                    }
                    line = sr.ReadLine();
                }
            }
            catch (IException e)
            {
                // Read or open failures are reported on the command line and turn into the
                // built-in fallback instead of stopping Read.
                Drawing.WriteLine("Failed reading InfraCodings mapping file {0} : {1}", fileName, e.Message);
                return false;
            }
            finally
            {
                // The file is closed whether parsing ends normally or with an exception.
                if (fs != null)
                {
                    fs.Close();
                }
            }
            // An empty result, such as a file with only comments, counts as failure, so the
            // built-in codes are used instead.
            if (InfraCodings.Count == 0) return false;
            return true;
        }

    }
}
