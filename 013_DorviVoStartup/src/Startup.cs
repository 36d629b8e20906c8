using Autodesk.AutoCAD.ApplicationServices;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Autodesk.AutoCAD.Runtime;
using System;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using RaldaLia;
using System.Diagnostics;
using System.Windows.Forms;

namespace DorviVoStartup
{
    public class Startup : IExtensionApplication
    {
        private static bool HasBeenInitialized { get; set; }

        /// <summary>
        /// Initialize Value Pack. After startup the items will appear in the Application menu automatically.
        /// </summary>
        public void Initialize()
        {
            // DocumentCreated reruns startup for a new document when no earlier initialization
            // succeeded.
            Application.DocumentManager.DocumentCreated += DocumentCreated;
            Application.Idle += OnApplicationIdle;
        }

        public void Terminate()
        {

        }

        private void OnApplicationIdle(object sender, EventArgs e)
        {
            // The handler is detached first so that the support path and startup script run once,
            // on the first idle after loading.
            Application.Idle -= OnApplicationIdle;
            ModifySupportDirs();
            InvokeStartupLsp();
        }

        /// <summary>
        /// After a document has been opened and no Value Pack instance exists, initialize Value Pack again.
        /// </summary>
        private void DocumentCreated(object sender, DocumentCollectionEventArgs e)
        {
            // HasBeenInitialized is static and is set only after a document was present, so this
            // covers startup with no open document.
            if (!HasBeenInitialized) InvokeStartupLsp();
        }

        /// <summary>
        /// Add the Value Pack user directory to the support path after the np_acad directories.
        /// </summary>
        private static void ModifySupportDirs()
        {
            ModuleManager.CopySupportFilesFromInstall();
            dynamic pref = Autodesk.AutoCAD.ApplicationServices.Application.Preferences;
            
            string vpDir = ModuleManager.UserDirectory;

            string oldPaths = pref.Files.SupportPath;
            var parts = oldPaths.Split(new char[] { ';' }).ToList();
            string toBeRemoved = null;
            int npPos = 0;

            // Only the leading run of np_acad entries is scanned; the loop stops at the first
            // other entry, which alone is checked for the startup directory.
            for (int i = 0; i < parts.Count; i++)
            {
                var part = parts[i];
                if (part.ToLower().Contains("np_acad"))
                {
                    // Find the np_acad directory
                    npPos = i + 1;
                    continue;
                }

                // The removed directory must be the first entry after the np_acad ones, matched by
                // its name containing "ixsato" and ending in "startup".
                if (part.ToLower().EndsWith("startup") && part.ToLower().Contains("ixsato"))
                {
                    // Remove Ixsato Systems Startup directory
                    toBeRemoved = part;
                }
                break;
            }

            // Insert the VpDir directory after np_acad directory
            if (!parts.Any(p => string.Equals(p, vpDir, StringComparison.OrdinalIgnoreCase)))
                parts.Insert(npPos, vpDir);

            // Remove Ixsato Systems Startup directory if found
            if (toBeRemoved != null)
            {
                parts.Remove(toBeRemoved);
            }

            // Join the directories and set them back to ACAD
            pref.Files.SupportPath = string.Join(";", parts);
        }

        /// <summary>
        /// Load vpstartup.lsp and call MILEREXLoadDorviVoMenus to load Value Pack Cuix menus and add VP scripts to Application menu.
        /// </summary>
        private void InvokeStartupLsp()
        {
            var doc = Application.DocumentManager.MdiActiveDocument;
            if (doc == null) return;

            doc.Editor.WriteMessage("\nInitializing AS Value Pack for Intra\n");

            string lsp = Path.Combine(ModuleManager.RootDirectory, "vpstartup.lsp");           
            // The load is queued before the menu call, and both run in that order on the command
            // line.
            doc.SendStringToExecute("(load \"" + lsp.Replace(@"\", @"\\") + "\") ", false, false, false);
            doc.SendStringToExecute("(MILEREXLoadDorviVoMenus)(princ) ", false, false, false);

            HasBeenInitialized = true;
        }

        /// <summary>
        /// No parameters. Return a string with the Value Pack directory. May be the Milerex_Dir or Local_app_data_dir,
        /// where the separate customizations have been made.
        /// </summary>
        /// <param name="rbArgs">Empty.</param>
        /// <returns>DorviVoPath in ModuleManager.</returns>
        [LispFunction("MILEREXGetDorviVoPath")]
        public object GetDorviVoPath(ResultBuffer rbArgs)
        {
            // This path is returned as it is, without the trailing backslash the other directory
            // functions add.
            return new TypedValue(((int)LispDataType.Text), ModuleManager.DorviVoPath);
        }

        /// <summary>
        /// Get Value Pack root directory either in ApplicationPlugins or CommonAppData. Should be readonly at least.
        /// </summary>
        [LispFunction("MILEREXGetDorviVoRootDirectory")]
        public object GetDorviVoRootDirectory(ResultBuffer rbArgs)
        {
            return new TypedValue(((int)LispDataType.Text), GetPathForLisp(ModuleManager.RootDirectory));
        }

        /// <summary>
        /// Get the working directory in Application Data.
        /// </summary>
        [LispFunction("MILEREXGetDorviVoWorkingDirectory")]
        public object GetDorviVoWorkingDirectory(ResultBuffer rbArgs)
        {
            return new TypedValue(((int)LispDataType.Text), GetPathForLisp(ModuleManager.WorkingDirectory));
        }

        /// <summary>
        /// Set current directory to the working directory in Application Data.
        /// </summary>
        [LispFunction("MILEREXSetCurrentDirToWorkingDirectory")]
        public object SetCurrentDirToWorkingDirectory(ResultBuffer rbArgs)
        {
            var notT = new TypedValue((int)LispDataType.Nil); 
            var T = new TypedValue((int)LispDataType.T_atom);

            string workingDir = ModuleManager.WorkingDirectory;
            try
            {
                Directory.SetCurrentDirectory(workingDir);
            }
            catch (System.Exception e)
            {
                WriteMessage("Error setting current dir to " + workingDir + " : " + e.Message);
                return notT;
            }
            return T;
        }

        /// <summary>
        /// Return directory in Users path where export files should be stored.
        /// </summary>
        [LispFunction("MILEREXGetDorviVoUserDirectory")]
        public object GetDorviVoUserDirectory(ResultBuffer rbArgs)
        {
            try
            {
                return new TypedValue(((int)LispDataType.Text), GetPathForLisp(ModuleManager.UserDirectory));
            }
            catch (System.Exception e)
            {
                WriteMessage("Failed getting user directory : " + e.Message);
                return new TypedValue((int)LispDataType.Nil);
            }
        }

        [LispFunction("MILEREXDorviVoGetHorScale")]
        public object GetHorScale(ResultBuffer rbArgs)
        {
            return ScaleManager.GetHorScale();
        }

        [LispFunction("MILEREXDorviVoSetHorScale")]
        public object DorviVoSetHorScale(ResultBuffer rbArgs)
        {
            var notT = new TypedValue((int)LispDataType.Nil);
            var isT = new TypedValue((int)LispDataType.T_atom);
            if (Application.DocumentManager.MdiActiveDocument == null ||
                rbArgs == null) return notT;

            var rows = rbArgs.AsArray();
            if (rows.Length == 0) return notT;

            var scaleText = rows[0].Value.ToString();

            return ScaleManager.SetHorScale(scaleText) ? isT : notT;
        }

        [CommandMethod("MILEREXDorviVoSelectScale")]
        public void SelectScale()
        {
            // The stored real is rounded to the nearest whole number, so 999.6 becomes 1000; an
            // unset scale of 0 falls back to 1000.
            int scale = (int)(ScaleManager.GetHorScale() + 0.5);
            if (scale < 1) scale = 1000;

            var form = new ScaleSelectorForm();
            form.ScaleText = scale.ToString();
            
            if (DialogResult.OK == Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(form))
            {
                if (ScaleManager.SetHorScale(form.ScaleText))
                {
                    WriteMessage("Mittakaavaksi asetettu 1:" + form.ScaleText);
                }
                else
                {
                    WriteMessage("Mittakaavan asetus ei onnistunut.");
                }
            }
        }

        /// <summary>
        /// Make sure that a directory path has \ at the end, before send to Lisp.
        /// </summary>
        private string GetPathForLisp(string path)
        {
            if (string.IsNullOrWhiteSpace(path)) return string.Empty;
            // A path like C:\Vp comes back as C:\Vp\, and an empty path comes back as an empty
            // string.
            return path.EndsWith(Path.DirectorySeparatorChar.ToString()) ? path : path + @"\";
        }

        /// <summary>
        /// Starts ModuleSelector and loads menus when it closes.
        /// </summary>
        [CommandMethod("MILEREXSelectValuePackModules")]
        public void SelectModules()
        {
            ProcessStartInfo psi = new ProcessStartInfo();
            
            try
            {
                psi.FileName = Path.Combine(ModuleManager.RootDirectory, "base19-x64", "DorviVoModuleSelector.exe");
                // WaitForExit blocks AutoCAD until the selector closes, so the menus are reloaded
                // only after the new selections are saved.
                Process.Start(psi).WaitForExit();
            }
            catch (System.Exception e)
            {
                WriteMessage("Failed launching module selector : " + e.Message);
                return;
            }

            LoadMenus(null);
        }

        /// <summary>
        /// Unload not selected and load selected Cuix menus.
        /// </summary>
        /// <param name="rbArgs">Empty.</param>
        /// <returns>True if no errors.</returns>
        [LispFunction("MILEREXLoadDorviVoMenus")]
        public object LoadMenus(ResultBuffer rbArgs)
        {
            return new TypedValue(MenuManager.LoadMenus() ? (int)(LispDataType.T_atom) : (int)(LispDataType.Nil));
        }

        /// <summary>
        /// Print message to the command line.
        /// </summary>
        internal static void WriteMessage(string msg)
        {
            Application.DocumentManager.MdiActiveDocument?.Editor.WriteMessage("\n" + msg);
        }
    }
}
