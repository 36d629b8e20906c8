/*
 * Helpers for a Windows Forms front end over a drawing program: filling combo boxes from string
 * lists, finding an item's position in a list, and reading scale values from extended data on
 * objects the user picks. SelectDiagramScales takes its keys from the shared DiagramScales
 * instance, hides the calling dialog while SelectAndGetXData runs the selection, and then writes
 * back the values it finds. getIndex hands its search text to the IsSameOrLike predicate through
 * the static row field, so that field must be set before FindIndex runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Layout;
using System.Runtime.InteropServices;

using GARNOTRO.Base.Drawing;
using Cyvovo.Beldalio.SolteVel.Common;

namespace Cyvovo.Beldalio.SolteVel
{
    public class general
    {
        
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        static extern int EnableWindow(int hwnd, int fEnable);

        public static Cyvovo.Beldalio.SolteVel.Common.SoundingTypeSelector soundingTypes;

        /// <summary>
        /// Appends every catalog string after any items already in the box and returns how many
        /// were added.
        /// </summary>
        public static int fillCombobox(ComboBox cb, List<string> catalog)
        {
            int c = 0;
            foreach (string str in catalog)
            {
                cb.Items.Add(str);
                c++;
            }
            return c;
        }

        /// <summary>
        /// Puts first ahead of the catalog entries.
        /// </summary>
        public static int fillCombobox2(ComboBox cb, List<string> catalog, string first)
        {
            int c = 0;
            cb.Items.Add(first);
            foreach (string str in catalog)
            {
                cb.Items.Add(str);
                c++;
            }
            return 0;
        }
        /// <summary>
        /// Search text shared with IsSameOrLike, because the predicate passed to FindIndex receives
        /// only the candidate string.
        /// </summary>
        private static string row;

        private static bool IsSameOrLike(string s)
        {
            if (row == s) return true;

            return false;
        }

        /// <summary>
        /// Returns the position of the first exact, case-sensitive match of data in catalog, or 0
        /// when data is empty, nothing matches or the search throws; for example "b" in ["a","b"]
        /// gives 1 and "c" gives 0.
        /// </summary>
        public static int getIndex(string data, List<string> catalog)
        {
            general.row = data;
            int c = 0;
            if (general.row == string.Empty)
            {
                return c;
            }
            try
            {
                c = catalog.FindIndex(IsSameOrLike);
            }
            catch
            {
                c = 0;
            }
            if (c > catalog.Capacity - 1 || c < 0)
            {
                c = 0;
            }
            return c;
        }


        /// <summary>
        /// Static initializers run in textual order, and each object here is passed to the next, so
        /// getDataFromDb must stay above dbOps and dbOps above drawOps.
        /// </summary>
        public static Cyvovo.Beldalio.SolteVel.Common.IDataBaseLink getDataFromDb = new GetDataFromDb();
        public static Cyvovo.Beldalio.SolteVel.Common.DataBaseOperations dbOps = new DataBaseOperations(getDataFromDb, new AutocadInterface(), Soundings.soptDs, Soundings.GBL);
        public static Cyvovo.Beldalio.SolteVel.Common.DataDrawOperations drawOps = new DataDrawOperations(dbOps);


        #region drawingscales

        public static DiagramScales SelectDiagramScales(System.Windows.Forms.Form dialog)
        {
            DiagramScales ds = DiagramScales.Instance;
            // Hides the dialog so the user can pick on the drawing; disposing the helper shows it
            // again even if the selection throws.
            using (new WindowHideHelper(dialog))
            {
                List<string> titles = new List<string>();
                foreach (DiagramScales.Scale sc in ds.All) titles.Add(sc.Title);
                Dictionary<string, object> data = SelectAndGetXData(titles, "diagrammi", ds.XDataApplicationName);

                foreach (DiagramScales.Scale sc in ds.All)
                {
                    string which = sc.Title;
                    int v=0;
                    // Only keys found in the selection whose value parses as an integer above zero
                    // change a scale; the others keep their current value.
                    if (data.ContainsKey(which) && int.TryParse(data[which].ToString(), out v) && v > 0)
                    {
                        sc.Value = v;
                    }
                }
                if (data.Count == 0) MessageBox.Show("Valinnasta ei löytynyt mittakaavoja.");
            }
            return ds;
        }

        /// <summary>
        /// Asks the user to select any object having AutoCAD xdata 
        /// </summary>
        /// <param name="keys">names of the keys that are saved as xdata. By default the key value is case sensitive.  </param>
        /// <returns>A dictionary of the xdata values that were found in the selected objects</returns>
        public static Dictionary<string, object> SelectAndGetXData(List<string> keys, string selectionTargetName = "kohde", string appName = "SolteVel")
        {
            Dictionary<string, object> data = new Dictionary<string, object>();

            SelectionFilter sf = new SelectionFilter();
            sf.XdataAppNames.Add(appName);
            foreach (ObjectId id in ((DrawingInterface)Soundings.SCad.aci).Utility.GetFilterSelectionSet(sf, false, string.Format("Valitse {0} kartalta: ", selectionTargetName))) 
            {
                foreach (Xdata xdata in ((DrawingInterface)Soundings.SCad.aci).Utility.GetXdataByAppName(appName,id))
                {
                    string key = xdata.Name;
                    // When several selected objects carry the same key, the first value met is
                    // kept.
                    if (keys.Contains(key) && !data.ContainsKey(key)) data.Add( key, xdata.Value);
                }
            }

            return data;
        }
        #endregion
    }

    /// <summary>
    /// Hides a form for the lifetime of a using block and shows it again on Dispose.
    /// </summary>
    public class WindowHideHelper: IDisposable
    {
        Form form;
        public WindowHideHelper(Form form)
        {
            this.form = form;
            this.form.Hide();
        }

        public void Dispose()
        {
            form.Show();
        }
    }

}
