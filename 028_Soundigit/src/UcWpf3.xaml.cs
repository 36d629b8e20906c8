/*
 * Drives one page of a multi-page digitizing window inside AutoCAD, reading and writing the shared
 * record DigitMain.sDB.Location[0]. On load it restores the two combo box selections from stored
 * indices and binds GridDig3 to sDB. Changing the survey-type combo discards the five measure
 * tables after a Yes/No prompt, or reverts the selection if the user answers No. Next moves on
 * only when the three required fields are filled. The map button hides the window, lets the user
 * pick a drawing point and writes its coordinates into the X and Y boxes.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using AcApDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Forms = System.Windows.Forms;

namespace Soundigit
{
    public partial class UcWpf3 : UserControl
    {
        /// <summary>
        /// Set only while the survey-type handler puts back the old selection, so the
        /// SelectionChanged raised by that assignment returns at once instead of prompting again.
        /// </summary>
        bool pass1 = false;

        /// <summary>
        /// Takes the handle as an int, so callers convert the AutoCAD window handle with ToInt32.
        /// </summary>
        [DllImport("User32.dll")]
        public static extern int SetForegroundWindow(int hWnd);

        /// <summary>
        /// Initial values only; UserControl_Loaded replaces both with text from the selected combo
        /// items.
        /// </summary>
        public string TTname = "PAINOKAIRAUS";
        public string PTname = "MS";

        public UcWpf3()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Returns true only when all three fields differ from ""; otherwise one message box lists
        /// all three required fields and Next3_Click stays on this page.
        /// </summary>
        private bool chkNext3()
        {
            if (DigitMain.sDB.Location[0].TYnumero != ""
                && DigitMain.sDB.Location[0].PTunnus != ""
                && DigitMain.sDB.Location[0].Tutkpvm != "")
            {
                return true;
            }
            else
            {
                Forms.MessageBox.Show("Työnumero (TY) on pakollinen.\n"
                                    + "Pistetunnus (P-Tunnus) on pakollinen.\n"
                                    + "Tutkimuspvm (Aika) on pakollinen.",
                                      "Pakolliset tiedot");
                return false;
            }
        }
        /// <summary>
        /// Reads the radio buttons on DigitMain.Dig1 in order XY1, XY2, else, giving the decimal
        /// count for picked coordinates, e.g. 1234.5678 with "F2" becomes 1234.57.
        /// </summary>
        private string getF3()
        {
            if (DigitMain.Dig1.XY1.IsChecked == true)
            {
                return "F1";
            }
            else if (DigitMain.Dig1.XY2.IsChecked == true)
            {
                return "F2";
            }
            else
            {
                return "F3";
            }
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The index must be set before SelectedItem is read, because the name is taken from
            // whichever item that index selects.
            cbTutkimuslajit.SelectedIndex = DigitMain.sDB.Location[0].TTidx;
            ComboBoxItem cbi1 = (ComboBoxItem)cbTutkimuslajit.SelectedItem;
            TTname = cbi1.Content.ToString();

            cbPaatostapa.SelectedIndex = DigitMain.sDB.Location[0].PTidx;
            ComboBoxItem cbi2 = (ComboBoxItem)cbPaatostapa.SelectedItem;
            // Only the first two characters of the item text are kept, so each item's text needs
            // at least two characters.
            PTname = cbi2.Content.ToString().Substring(0, 2);
            GridDig3.DataContext = DigitMain.sDB;
        }

        public void doMeasuresEmpty()
        {
            DigitMain.sDB.PAmeasure.Clear();
            DigitMain.sDB.HEmeasure.Clear();
            DigitMain.sDB.POmeasure.Clear();
            DigitMain.sDB.TRmeasure.Clear();
            DigitMain.sDB.SImeasure.Clear();
        }

        /// <summary>
        /// Returns false at the first table holding any row, and true only when all five are empty.
        /// </summary>
        public bool areMeasuresEmpty()
        {
            if (DigitMain.sDB.PAmeasure.Rows.Count > 0) return false;
            if (DigitMain.sDB.HEmeasure.Rows.Count > 0) return false;
            if (DigitMain.sDB.POmeasure.Rows.Count > 0) return false;
            if (DigitMain.sDB.TRmeasure.Rows.Count > 0) return false;
            if (DigitMain.sDB.SImeasure.Rows.Count > 0) return false;

            return true;
        }

        /// <summary>
        /// The measure tables hold data for the current survey type, so a change either discards
        /// them or is undone.
        /// </summary>
        private void cbTutkimuslajit_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (pass1) return;

            // Read before the assignment further down overwrites TTidx, so a No answer can restore
            // it.
            int iOldMethod = DigitMain.sDB.Location[0].TTidx;

            if (!areMeasuresEmpty())
            {
                if (Forms.MessageBox.Show("Digitoitu mittaus on tallettamatta.\nHylätäänkö mittaustiedot?",
                                        "Mittaustiedot",
                                         Forms.MessageBoxButtons.YesNo,
                                         Forms.MessageBoxIcon.Exclamation,
                                         Forms.MessageBoxDefaultButton.Button1)
                    == Forms.DialogResult.No)
                {
                    // pass1 stays true across the SelectedIndex assignment so the nested
                    // SelectionChanged call is ignored.
                    pass1 = true;
                    cbTutkimuslajit.SelectedIndex = iOldMethod;
                    DigitMain.sDB.Location[0].TTidx = iOldMethod;
                    pass1 = false;
                    return;
                }
            }

            // Reached after a Yes answer or when there was nothing to discard.
            doMeasuresEmpty();

            DigitMain.sDB.Location[0].TTidx = cbTutkimuslajit.SelectedIndex;
            ComboBoxItem cbi = (ComboBoxItem)cbTutkimuslajit.SelectedItem;
            TTname = cbi.Content.ToString();
        }

        private void cbPaatostapa_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Unlike the survey type, this change needs no prompt and clears no data.
            DigitMain.sDB.Location[0].PTidx = cbPaatostapa.SelectedIndex;
            ComboBoxItem cbi = (ComboBoxItem)cbPaatostapa.SelectedItem;
            PTname = cbi.Content.ToString().Substring(0, 2);
        }

        private void Close3_Click(object sender, RoutedEventArgs e)
        {
            DigitMain.getWinProperties();
            // The window is hidden rather than closed, so the window object and sDB stay in place.
            DigitMain.DigitW.Visibility = Visibility.Hidden;
        }

        private void Previous3_Click(object sender, RoutedEventArgs e)
        {
            DigitMain.getWinProperties();
            DigitMain.Shift2();
        }

        private void Next3_Click(object sender, RoutedEventArgs e)
        {
            // On failure chkNext3 has already shown its message.
            if (chkNext3()) DigitMain.Shift4();
        }

        /// <summary>
        /// Does nothing when the text changes.
        /// </summary>
        private void PaaluM_TextChanged(object sender, TextChangedEventArgs e)
        {
        }

        private void Sivuet_TextChanged(object sender, TextChangedEventArgs e)
        {
        }

        private void LocationFromMap_Click(object sender, RoutedEventArgs e)
        {
            //Hide my WPF window :
            using (WindowHideHelper wpfWinHider = new WindowHideHelper(DigitMain.DigitW))
            {
                // The document is locked for the prompt and the lock is released when the inner
                // using block ends.
                Document doc = AcApDoc.DocumentManager.MdiActiveDocument;

                //Lock current document:
                DocumentLock docLock = doc.LockDocument();

                // Brings the drawing window to the front so the user can click a point there.
                SetForegroundWindow(doc.Window.Handle.ToInt32());

                using (docLock)
                {
                    //Get current editor:
                    Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application
                                        .DocumentManager.MdiActiveDocument.Editor;

                    //Ask user to specify the selection :
                    PromptPointOptions pso = new PromptPointOptions("\nAnna kairauksen sijainti kartalla : ")
                    {
                        AllowNone = true,
                        UseBasePoint = false
                    };

                    //Get the results of the selection :
                    PromptPointResult res = ed.GetPoint(pso);

                    //If status == "Ok"...
                    if (res.Status == PromptStatus.OK)
                    {
                        // The X box receives the point's Y value and the Y box its X value: a pick
                        // at (1000, 2000) with "F2" puts 2000 in X and 1000 in Y, each with two
                        // decimals and NfiAcad's number format.
                        X.Text = (res.Value.Y).ToString(getF3(), DigitMain.NfiAcad);
                        Y.Text = (res.Value.X).ToString(getF3(), DigitMain.NfiAcad);
                    }
                }
                //Must do this: because it is in modaless mode, the secondlast command wont end!
                doc.SendStringToExecute("COMMANDLINE ", true, false, false);

                //Leaving {using} will return the window !!
            }
        }

        /// <summary>
        /// Does nothing when the text changes.
        /// </summary>
        private void LnLine_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        /// <summary>
        /// Does nothing when the text changes.
        /// </summary>
        private void PaaluKm_TextChanged(object sender, TextChangedEventArgs e)
        {

        }
    }
}
