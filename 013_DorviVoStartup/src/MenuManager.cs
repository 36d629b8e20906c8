using System;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Customization;
using Autodesk.AutoCAD.DatabaseServices;
using RaldaLia;

namespace DorviVoStartup
{
    /// <summary>
    /// Cuix menu management for Value Pack.
    /// </summary>
    public static class MenuManager
    {
        /// <summary>
        /// Unload not selected and load selected Cuix menus.
        /// </summary>
        /// <returns>True if successful.</returns>
        public static bool LoadMenus()
        {
            var doc = Application.DocumentManager.MdiActiveDocument;
            if (doc == null) return false;

            // The language defaults to "fin" when the Lisp symbol is unset, and it decides which
            // localized cuix file names are searched and loaded below.
            ModuleManager.Language = ((string)doc.GetLispSymbol("np_finvp_language") ?? "fin").ToLower();

            var mainMenuName = Application.GetSystemVariable("MENUNAME") + ".cuix";

            // The partial menu list is read once here and is not refreshed after loads or unloads,
            // so later checks in the loop see the state from before this call.
            var cs = new CustomizationSection(mainMenuName);
            var loadedMenus = cs.PartialCuiFiles;

            var milerexModuleLoaderName = "milerex_module_loader";
            var localizedModuleLoaderName = ModuleManager.GetLocalizedCuixFileName(milerexModuleLoaderName);

            var mlMenuPath = GetLoadedMenuPath(localizedModuleLoaderName, loadedMenus);
            // The module loader menu is reloaded when it is missing or when the install copy is
            // flagged as newer, before module selections are read.
            if (mlMenuPath == null || ModuleManager.NeedsUpdateFromInstall(milerexModuleLoaderName))
            {
                LoadCuix(milerexModuleLoaderName, cs);
            }

            // Read module selections
            ModuleManager.ReadModuleStatus();

            // Loop through Value Pack modules
            foreach (var module in ModuleManager.ValuePackModules)
            {
                var loadedMenuPath = GetLoadedMenuPath(ModuleManager.GetLocalizedCuixFileName(module.MenuName), loadedMenus);
                // File.Exists returns false for a null path, so a menu that is not loaded also
                // counts as not found.
                var menuFound = System.IO.File.Exists(loadedMenuPath);

                if (module.IsLoaded)
                {
                    // A selected module is reloaded if its menu is absent from the main menu, its
                    // file is gone from disk, or the install copy needs updating.
                    if (loadedMenuPath == null || !menuFound || ModuleManager.NeedsUpdateFromInstall(module.MenuName))
                    {
                        if (!LoadCuix(module.MenuName, cs)) WriteMessage("Failed loading menu " + module.MenuName);
                    }
                }

                // Deselected modules are unloaded; UnloadCuix returns early when the menu is not
                // loaded.
                if (!module.IsLoaded)
                {
                    UnloadCuix(module.MenuName, cs);
                }
            }
            return true;
        }

        /// <summary>
        /// Unload the given Cuix menu.
        /// </summary>
        /// <param name="menuName">Name of the menu (path not needed).</param>
        /// <param name="cs">Main menu.</param>
        /// <returns>True if successful.</returns>
        private static bool UnloadCuix(string menuName, CustomizationSection cs)
        {
            var loadedMenuPath = GetLoadedMenuPath(ModuleManager.GetLocalizedCuixFileName(menuName), cs.PartialCuiFiles);
            if (loadedMenuPath == null) return true;

            // The menu is unloaded from the session first and then removed from the main menu's
            // partial list.
            Autodesk.AutoCAD.ApplicationServices.Application.UnloadPartialMenu(loadedMenuPath);
            return cs.RemovePartialMenu(loadedMenuPath, menuName);
        }

        /// <summary>
        /// Load the given Cuix menu.
        /// </summary>
        private static bool LoadCuix(string menuName, CustomizationSection cs)
        {
            var doc = Application.DocumentManager.MdiActiveDocument;
            if (doc == null) return false;

            if (!ModuleManager.CopyMenuFilesFromInstall(menuName))
            {
                WriteMessage(ModuleManager.ErrorMessage);
                return false;
            }

            // The menu is loaded from the user directory copy, never from the install directory.
            var menuPath = ModuleManager.GetLocalizedCuixFilePath(ModuleManager.UserDirectory, menuName);
            if (menuPath == null)
            {
                WriteMessage("\nMenu " + ModuleManager.GetLocalizedCuixFileName(menuName) + " not found.");
                return false;
            }

            // Any loaded copy is removed first so that cuiload does not meet an already loaded
            // menu of the same name.
            UnloadCuix(menuName, cs);

            var lispMenuPath = GetEscapedPathForLisp(menuPath);
            // The load runs asynchronously through the command line, so true means only that the
            // command was queued, not that the menu loaded.
            doc.SendStringToExecute("(command \"_.cuiload\" " + lispMenuPath + ")(princ) ", false, false, false);

            return true;
        }

        /// <summary>
        /// Add " at the beginning and end and replace \ with \\ in the given path.
        /// </summary>
        private static string GetEscapedPathForLisp(string path)
        {
            // Lisp strings treat a backslash as an escape, so C:\a\b.cuix is sent as
            // "C:\\a\\b.cuix".
            return "\"" + path.Replace(@"\", @"\\") + "\"";
        }

        /// <summary>
        /// Loop through the loaded cuix menus and find the one we are looking for.
        /// </summary>
        /// <returns>Null if not found.</returns>
        private static string GetLoadedMenuPath(string cuixFileName, PartialCuiFileCollection loadedMenus)
        {
            foreach (string path in loadedMenus)
            {
                // The match is a case-sensitive suffix match, so any loaded path ending in the
                // same file name is returned.
                if (path.EndsWith(cuixFileName)) return path;
            }

            return null;
        }

        /// <summary>
        /// Write a message to the command line.
        /// </summary>
        private static void WriteMessage(string msg)
        {
            Application.DocumentManager.MdiActiveDocument?.Editor.WriteMessage("\n" + msg);
        }
    }
}
