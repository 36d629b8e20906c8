/*
 * Runs a four-step digitizing wizard inside AutoCAD and appends the digitized sounding to a text
 * file. The Lisp entry ascp_SounDigit prepares the shared dataset sDB and shows step one in the
 * single reusable WPF window DigitW. Shift1, Shift2 and Shift3 swap the user controls Dig1, Dig2
 * and Dig3 into that window. Shift4 hides the window and opens the PAmeasure form for the sounding
 * type picked in Dig3. All state is static, so sDB, the window, the controls, the form pam and the
 * remembered window position are shared across calls. writeToNpinf reads row 0 of Common, Location
 * and the chosen sounding table, plus that table's measurements, and appends one record block to
 * the file named in Common row 0.
 */
using System;
using System.Data;
using System.IO;
using System.Text;
using System.ComponentModel;

using Autodesk.AutoCAD;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows;
using System.Globalization;
using System.Windows;

using System.Windows.Forms;


namespace Soundigit
{
    /// <summary>
    /// Holds only static members, so every wizard step, the measurement form and the file writer
    /// see the same dataset and the same window.
    /// </summary>
    public class DigitMain
    {
        /// <summary>
        /// The single in-memory dataset shared by all steps and by pam. sDBinit seeds row 0 of
        /// Common, SCALES and Location. Shift4 seeds row 0 of the sounding tables. writeToNpinf
        /// reads row 0 of Common, Location and the chosen sounding table.
        /// </summary>
        public static SoundigDB sDB = new SoundigDB();
        /// <summary>
        /// The measurement form is null until the first Shift4 creates it. Later calls only
        /// reposition it, switch its data source and make it visible again.
        /// </summary>
        public static PAmeasure pam;

        /// <summary>
        /// Created once at type load. Its Closing handler hides it instead of closing it, so this
        /// one instance can be refilled by Shift0 to Shift3.
        /// </summary>
        public static System.Windows.Window DigitW = new System.Windows.Window();
        /// <summary>
        /// Fixed height and width, applied by setWinProperties on every step; resizing is switched
        /// off there.
        /// </summary>
        public static int digitwHeight = 360;
        public static int digitwWidth = 450;
        /// <summary>
        /// The value -1 means no position has been saved yet. getWinProperties stores the window's
        /// Left and Top when it is closed, and both DigitW and pam are then placed there.
        /// </summary>
        public static int locationX = -1;
        public static int locationY = -1;

        public static int showCode = 1;

        /// <summary>
        /// Decimal counts for X/Y and for Z in the XY line. writeToNpinf overwrites both from
        /// Dig1's radio buttons on every call, so these initial values hold only until then.
        /// </summary>
        public static int xydecimals = 2;
        public static int zdecimals = 2;

        //user controls
        public static Soundigit.UcWpf1 Dig1 = new Soundigit.UcWpf1();
        /// <summary>
        /// Step controls for the window: Dig2 is shown in step 2 and Dig3 in step 3. Dig3 also
        /// supplies TTname and PTname, which Shift4 reads.
        /// </summary>
        public static Soundigit.UcWpf2 Dig2 = new Soundigit.UcWpf2();
        public static Soundigit.UcWpf3 Dig3 = new Soundigit.UcWpf3();


        /// <summary>
        /// Seeds the dataset and loads the soil list, running its body only while Common has no
        /// row, so repeated ascp_SounDigit calls keep earlier data. It adds one row each to Common,
        /// SCALES and Location with empty text fields, reads digitSoils from the XML file and
        /// creates the layers. If the soils file is missing it shows a message, empties Common and
        /// returns false, so the next call enters the seeding branch again.
        /// </summary>
        static private bool sDBinit()
        {
            if (sDB.Common.Rows.Count < 1)
            {
                sDB.Common.AddCommonRow(sDB.Common.NewCommonRow());
                sDB.Common[0].FileName = "";
                sDB.Common[0].KJelevsys = "";
                
                sDB.SCALES.AddSCALESRow(sDB.SCALES.NewSCALESRow());
                sDB.SCALES[0].RefPaaluKm = "";
                

                sDB.Location.AddLocationRow(sDB.Location.NewLocationRow());
                sDB.Location[0].LnLine = "";
                
                sDB.Location[0].TYnimi = "";
                sDB.Location[0].PTunnus = "";


                // Cleared first so ReadXml loads into an empty DataSet.
                digitSoils.Clear();
                if (File.Exists(NpSoDirectory.DigitSoilsFile))
                    digitSoils.ReadXml(NpSoDirectory.DigitSoilsFile);
                else
                {
                    System.Windows.Forms.MessageBox.Show($"Tiedosto:\n{NpSoDirectory.DigitSoilsFile} puuttuu.\nOhjelman asennus on puutteellinen.", "Asennusvirhe");
                    sDB.Common.Clear();
                    return false;
                }

                // On first initialization the layers are made here; Shift4 makes them again later
                // under a document lock.
                CreateLayersNeeded();
            }
            return true;
        }

        /// <summary>
        /// Helper used both to create layers and, in Mytest, to erase the temporary layer.
        /// </summary>
        private static AcadLib1 acadLib1 = new AcadLib1();
        /// <summary>
        /// Makes the ten layers the digitizing draws on. DigitLayerTmp and DigitLayerTmp2 use color
        /// index 2 with dotted and dashed linetypes. DigitTTLayer uses index 3 and DigitDepthRow
        /// index 4. The remaining six layers use index 5, and those eight are all continuous, with
        /// lineweight argument 0.0.
        /// </summary>
        public static void CreateLayersNeeded()
        {
            acadLib1.MakeLayer("DigitLayerTmp", 2, "DOTTED", 0.0);
            acadLib1.MakeLayer("DigitLayerTmp2", 2, "DASHED", 0.0);
            acadLib1.MakeLayer("DigitTTLayer", 3, "CONTINUOUS", 0.0);  
            acadLib1.MakeLayer("DigitDepthRow", 4, "CONTINUOUS", 0.0); 
            acadLib1.MakeLayer("DigitPaLayer", 5, "CONTINUOUS", 0.0); 
            acadLib1.MakeLayer("DigitHeLayer", 5, "CONTINUOUS", 0.0); 
            acadLib1.MakeLayer("DigitPoLayer", 5, "CONTINUOUS", 0.0); 
            acadLib1.MakeLayer("DigitVrLayer", 5, "CONTINUOUS", 0.0); 
            acadLib1.MakeLayer("DigitTrLayer", 5, "CONTINUOUS", 0.0); 
            acadLib1.MakeLayer("DigitSiLayer", 5, "CONTINUOUS", 0.0); 

        }

        public static void Shift4()
        {

            // Shift4 runs from a modeless window outside a command, so the active document is
            // locked before CreateLayersNeeded changes its layer table. The using block releases
            // the lock right after.
            System.IDisposable disposable = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument();
            using (disposable)
            {
                CreateLayersNeeded();
            }
            // The wizard window is emptied and hidden, not closed, so Shift3 or Shift0 can show
            // the same instance again.
            DigitW.Content = null;
            DigitW.Visibility = System.Windows.Visibility.Hidden;

            // TTname picks the sounding table and the two-letter code passed to pam; each case
            // repeats the same steps on its own table. A name that matches no case returns with
            // the wizard hidden and no form opened.
            switch (Dig3.TTname)
            {
                case "PAINOKAIRAUS":
                    {

                        // Row 0 of the sounding table is created only once, with AL depth 0, empty
                        // soil and method Lk. Depth 0 keeps writeToNpinf from writing an AL line
                        // until a positive depth is entered.
                        if (sDB.PAsounding.Rows.Count < 1)
                        {
                            sDB.PAsounding.AddPAsoundingRow(sDB.PAsounding.NewPAsoundingRow());
                            sDB.PAsounding[0].AL_SYVYYS = 0;
                            sDB.PAsounding[0].AL_MAALAJI = "";
                            sDB.PAsounding[0].AL_TAPA = "Lk";

                        }

                        // Identification fields are copied from Location row 0 on every pass, so
                        // changes made in step 3 reach the written TY and XY lines even when the
                        // row already existed.
                        sDB.PAsounding[0].PTunnus = sDB.Location[0].PTunnus;
                        sDB.PAsounding[0].TYnumero = sDB.Location[0].TYnumero;
                        sDB.PAsounding[0].TYnimi = sDB.Location[0].TYnimi;
                        sDB.PAsounding[0].Tutkpvm = sDB.Location[0].Tutkpvm;

                        // The end method chosen in Dig3, written after the measurements as the -1
                        // line.
                        sDB.PAsounding[0].PAATTYMISTAPA = Dig3.PTname;

                        // For an existing form, the position saved by getWinProperties is applied
                        // (-1,-1 if none was saved). The form is then switched to this code's
                        // tables and its list is rebuilt.
                        if (pam != null)
                        {
                            pam.SetDesktopLocation(locationX, locationY);
                            pam.setTTdatasource("PA");
                            pam.Visible = true;

                            pam.writeListBox();
                        }
                        else
                        {
                            // On first use the form gets the shared dataset and the code. Width
                            // and height are set after ShowModelessDialog has displayed it.
                            pam = new PAmeasure(sDB, "PA");

                            pam.SetDesktopLocation(locationX, locationY);
                            pam.writeListBox();

                            Autodesk.AutoCAD.ApplicationServices.Application.ShowModelessDialog(pam);
                            pam.Width = 545;
                            pam.Height = 400;
                        }
                        break;
                    }
                // Same steps as the first case, on HEsounding with code HE.
                case "HEIJARIKAIRAUS":
                    {
                        if (sDB.HEsounding.Rows.Count < 1)
                        {
                            sDB.HEsounding.AddHEsoundingRow(sDB.HEsounding.NewHEsoundingRow());
                            sDB.HEsounding[0].AL_SYVYYS = 0;
                            sDB.HEsounding[0].AL_MAALAJI = "";
                            sDB.HEsounding[0].AL_TAPA = "Lk";
                        }

                        sDB.HEsounding[0].PTunnus = sDB.Location[0].PTunnus;
                        sDB.HEsounding[0].TYnumero = sDB.Location[0].TYnumero;
                        sDB.HEsounding[0].TYnimi = sDB.Location[0].TYnimi;
                        sDB.HEsounding[0].Tutkpvm = sDB.Location[0].Tutkpvm;
                        sDB.HEsounding[0].PAATTYMISTAPA = Dig3.PTname;

                        if (pam != null)
                        {
                            pam.SetDesktopLocation(locationX, locationY);
                            pam.setTTdatasource("HE");
                            pam.Visible = true;

                            pam.writeListBox();
                        }
                        else
                        {
                            pam = new PAmeasure(sDB, "HE");

                            pam.SetDesktopLocation(locationX, locationY);
                            pam.writeListBox();

                            Autodesk.AutoCAD.ApplicationServices.Application.ShowModelessDialog(pam);
                            pam.Width = 545;
                            pam.Height = 400;
                        }
                        break;
                    }
                // Same steps on POsounding with code PO.
                case "PORAKONEKAIRAUS":
                    {
                        if (sDB.POsounding.Rows.Count < 1)
                        {
                            sDB.POsounding.AddPOsoundingRow(sDB.POsounding.NewPOsoundingRow());
                            sDB.POsounding[0].AL_SYVYYS = 0;
                            sDB.POsounding[0].AL_MAALAJI = "";
                            sDB.POsounding[0].AL_TAPA = "Lk";
                        }

                        sDB.POsounding[0].PTunnus = sDB.Location[0].PTunnus;
                        sDB.POsounding[0].TYnumero = sDB.Location[0].TYnumero;
                        sDB.POsounding[0].TYnimi = sDB.Location[0].TYnimi;
                        sDB.POsounding[0].Tutkpvm = sDB.Location[0].Tutkpvm;

                        sDB.POsounding[0].PAATTYMISTAPA = Dig3.PTname;

                        if (pam != null)
                        {
                            pam.SetDesktopLocation(locationX, locationY);
                            pam.setTTdatasource("PO");
                            pam.Visible = true;

                            pam.writeListBox();
                        }
                        else
                        {
                            pam = new PAmeasure(sDB, "PO");

                            pam.SetDesktopLocation(locationX, locationY);
                            pam.writeListBox();

                            Autodesk.AutoCAD.ApplicationServices.Application.ShowModelessDialog(pam);
                            pam.Width = 545;
                            pam.Height = 400;
                        }
                        break;
                    }
                // Same steps on VRsounding with code VR.
                case "VR-LYÖNTIKAIRAUS":
                    {
                        if (sDB.VRsounding.Rows.Count < 1)
                        {
                            sDB.VRsounding.AddVRsoundingRow(sDB.VRsounding.NewVRsoundingRow());
                            sDB.VRsounding[0].AL_SYVYYS = 0;
                            sDB.VRsounding[0].AL_MAALAJI = "";
                            sDB.VRsounding[0].AL_TAPA = "Lk";
                        }

                        sDB.VRsounding[0].PTunnus = sDB.Location[0].PTunnus;
                        sDB.VRsounding[0].TYnumero = sDB.Location[0].TYnumero;
                        sDB.VRsounding[0].TYnimi = sDB.Location[0].TYnimi;
                        sDB.VRsounding[0].Tutkpvm = sDB.Location[0].Tutkpvm;

                        sDB.VRsounding[0].PAATTYMISTAPA = Dig3.PTname;

                        if (pam != null)
                        {
                            pam.SetDesktopLocation(locationX, locationY);
                            pam.setTTdatasource("VR");
                            pam.Visible = true;

                            pam.writeListBox();
                        }
                        else
                        {
                            pam = new PAmeasure(sDB, "VR");

                            pam.SetDesktopLocation(locationX, locationY);
                            pam.writeListBox();

                            Autodesk.AutoCAD.ApplicationServices.Application.ShowModelessDialog(pam);
                            pam.Width = 545;
                            pam.Height = 400;
                        }
                        break;
                    }
                // Same steps on TRsounding with code TR.
                case "TÄRYKAIRAUS":
                    {
                        if (sDB.TRsounding.Rows.Count < 1)
                        {
                            sDB.TRsounding.AddTRsoundingRow(sDB.TRsounding.NewTRsoundingRow());
                            sDB.TRsounding[0].AL_SYVYYS = 0;
                            sDB.TRsounding[0].AL_MAALAJI = "";
                            sDB.TRsounding[0].AL_TAPA = "Lk";
                        }

                        sDB.TRsounding[0].PTunnus = sDB.Location[0].PTunnus;
                        sDB.TRsounding[0].TYnumero = sDB.Location[0].TYnumero;
                        sDB.TRsounding[0].TYnimi = sDB.Location[0].TYnimi;
                        sDB.TRsounding[0].Tutkpvm = sDB.Location[0].Tutkpvm;

                        sDB.TRsounding[0].PAATTYMISTAPA = Dig3.PTname;

                        if (pam != null)
                        {
                            pam.SetDesktopLocation(locationX, locationY);
                            pam.setTTdatasource("TR");
                            pam.Visible = true;

                            pam.writeListBox();
                        }
                        else
                        {
                            pam = new PAmeasure(sDB, "TR");

                            pam.SetDesktopLocation(locationX, locationY);
                            pam.writeListBox();

                            Autodesk.AutoCAD.ApplicationServices.Application.ShowModelessDialog(pam);
                            pam.Width = 545;
                            pam.Height = 400;
                        }
                        break;
                    }
                // Same steps on SIsounding with code SI.
                case "SIIPIKAIRAUS":
                    {
                        if (sDB.SIsounding.Rows.Count < 1)
                        {
                            sDB.SIsounding.AddSIsoundingRow(sDB.SIsounding.NewSIsoundingRow());
                            sDB.SIsounding[0].AL_SYVYYS = 0;
                            sDB.SIsounding[0].AL_MAALAJI = "";
                            sDB.SIsounding[0].AL_TAPA = "Lk";
                        }

                        sDB.SIsounding[0].PTunnus = sDB.Location[0].PTunnus;
                        sDB.SIsounding[0].TYnumero = sDB.Location[0].TYnumero;
                        sDB.SIsounding[0].TYnimi = sDB.Location[0].TYnimi;
                        sDB.SIsounding[0].Tutkpvm = sDB.Location[0].Tutkpvm;

                        sDB.SIsounding[0].PAATTYMISTAPA = Dig3.PTname;

                        if (pam != null)
                        {
                            pam.SetDesktopLocation(locationX, locationY);
                            pam.setTTdatasource("SI");
                            pam.Visible = true;

                            pam.writeListBox();
                        }
                        else
                        {
                            pam = new PAmeasure(sDB, "SI");

                            pam.SetDesktopLocation(locationX, locationY);
                            pam.writeListBox();

                            Autodesk.AutoCAD.ApplicationServices.Application.ShowModelessDialog(pam);
                            pam.Width = 545;
                            pam.Height = 400;
                        }
                        break;
                    }
                default:
                    return;
            }
        }


        /// <summary>
        /// Step 2 puts Dig2 into the shared window. Content is cleared before the new control is
        /// assigned, as in the other step methods, and the stored size and position are applied
        /// before showing.
        /// </summary>
        public static void Shift2()
        {
  
            DigitW.Content = null;
            DigitW.Content = Dig2;
            DigitW.Title = "Diagrammien digitointi : mittakaavat + kohdistus, VAIHE 2/4";
            setWinProperties();
            Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModelessWindow(DigitW);
            
        }

        /// <summary>
        /// Step 3 sets the window Visible again, because Shift4 and the Closing handler leave it
        /// hidden. It then shows Dig3, whose TTname and PTname Shift4 reads next.
        /// </summary>
        public static void Shift3(int mode)
        {
            DigitW.Content = null;
            DigitW.Visibility = System.Windows.Visibility.Visible;
            DigitW.Content = Dig3;
            DigitW.Title = "Diagrammien digitointi : tutkimuslaji + sijainti, VAIHE 3/4";
            setWinProperties();
            
            Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModelessWindow(DigitW);

        }


        /// <summary>
        /// Passes DigitLayerTmp to acadLib1.EraseFromLayer.
        /// </summary>
        public static void Mytest()
        {

            acadLib1.EraseFromLayer("DigitLayerTmp");
        }
        /// <summary>
        /// Cancelling the close keeps the static DigitW alive, since a closed WPF window cannot be
        /// shown again. The position is saved first, so the next step and pam reopen where the user
        /// left the window.
        /// </summary>
        private static void DigitW_Closing(object sender, CancelEventArgs e)
        {
            e.Cancel = true;
            getWinProperties();
            DigitW.Visibility = System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// Entry point callable from AutoCAD Lisp as (ascp_SounDigit). It stops at once if sDBinit
        /// fails, so no window appears without the soil list.
        /// </summary>
        [LispFunction("ascp_SounDigit")]
        public static void Shift0(ResultBuffer rb)
        {
            
            if (!sDBinit()) return;

            // An existing window is emptied and made visible again, since Shift4 or a close may
            // have hidden it.
            if (DigitW != null)
            {
                DigitW.Content = null;
                DigitW.Visibility = System.Windows.Visibility.Visible;  
            }
            else DigitW = new System.Windows.Window();
            

            DigitW.Closing += DigitW_Closing;
            
            DigitW.Content = Dig1;
            
            DigitW.Title = "Diagrammien digitointi : talletus- ja formaattitiedot, VAIHE 1/4";
            // Applies the stored size and, once a position has been saved, places the window at
            // that position.
            setWinProperties();

            Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModelessWindow(DigitW);
        }
        /// <summary>
        /// Returns to step 1 with Dig1, using the same window setup as Shift0 but without
        /// initializing the dataset.
        /// </summary>
        public static void Shift1()
        {
 
            DigitW.Content = null;
            DigitW.Content = Dig1;
            DigitW.Title = "Diagrammien digitointi : talletus- ja formaattitiedot, VAIHE 1/4";
            setWinProperties();
            
            DigitW.Closing += DigitW_Closing;
            Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModelessWindow(DigitW);
        }

        /// <summary>
        /// The start location is set to Manual only once locationX has been saved (above -1); until
        /// then WPF's default placement applies. Example: a close at Left 120.7, Top 80.2 stores
        /// 120 and 80, and the next step opens at that spot.
        /// </summary>
        public static void setWinProperties()
        {
            DigitW.Height = digitwHeight;
            DigitW.Width = digitwWidth;
            DigitW.ResizeMode = System.Windows.ResizeMode.NoResize;
            if (locationX > -1)
            {
                DigitW.WindowStartupLocation=System.Windows.WindowStartupLocation.Manual;
                DigitW.Left = locationX;
                DigitW.Top = locationY;
            }
        }

        /// <summary>
        /// The int casts truncate, so 120.7 becomes 120.
        /// </summary>
        public static void getWinProperties()
        {
            locationX = (int)DigitW.Left;
            locationY = (int)DigitW.Top;
        }

        
        /// <summary>
        /// Appends one block for the code TTlaji (PA, HE, PO, VR, TR or SI) to the file named in
        /// Common row 0; any other code writes at most the header. A block has a TY line, a TT
        /// line, an XY line, an optional LN line and an optional AL line. One line follows per
        /// measurement sorted by depth, each with an HM line after it when commented, and a closing
        /// -1 line. Returns true after the writer is flushed and closed. I/O errors from
        /// StreamWriter propagate to the caller.
        /// </summary>
        public static bool writeToNpinf(string TTlaji)
        {
            
            string FileName = sDB.Common[0].FileName;
            string format1, format2;

            // XY1 or XY2 checked gives 1 or 2 decimals, and anything else gives 3. format1 is
            // then, for example, F2, so an X of 2545123.456 prints as 2545123.46.
            if (Dig1.XY1.IsChecked == true) xydecimals = 1;
            else if (Dig1.XY2.IsChecked == true) xydecimals = 2;
            else xydecimals = 3;
            format1 = "F" + xydecimals.ToString();

            if (Dig1.Z1.IsChecked == true) zdecimals = 1;
            else if (Dig1.Z2.IsChecked == true) zdecimals = 2;
            else zdecimals = 3;
            format2 = "F" + zdecimals.ToString();

            // The header decision is made before opening, because the StreamWriter in append mode
            // creates a missing file and a later check would always find it.
            bool _writeHeader = false;
            if (!File.Exists(FileName)) _writeHeader = true;

            bool _advanced = true;
            // "Infra-Model 1.0" selects the simple layout: no FO/KJ header, and the AL depth
            // written as two lines.
            if (sDB.Common[0].FOverno == "Infra-Model 1.0") _advanced = false;

            

            // The true argument appends to existing content, so each call adds a block after
            // earlier soundings.
            using (StreamWriter outFile = new StreamWriter(FileName, true, Encoding.Default))
            {

                if (_writeHeader && _advanced)
                {
                    // The FO line carries the fixed 2.1 plus the application name and number from
                    // Common; the KJ line carries the coordinate and elevation systems.
                    outFile.WriteLine("FO  2.1 " +
                        sDB.Common[0].FOapplication +
                        " " + sDB.Common[0].FOappno);

                    outFile.WriteLine("KJ  " + sDB.Common[0].KJcoordsys + " " +
                        sDB.Common[0].KJelevsys);
                }
                if (TTlaji == "PA")
                {
                    outFile.WriteLine("TY  " +
                        sDB.PAsounding[0].TYnumero + " " +
                        sDB.PAsounding[0].TYnimi);

                    outFile.WriteLine("TT  PA  -  " +
                        sDB.PAsounding[0].PTunnus + "  -  -");

                    // X and Y use format1 and Z uses format2, all with invariant culture so the
                    // decimal separator is a point. The survey date and point id follow.
                    outFile.WriteLine("XY  " +
                        sDB.Location[0].X.ToString(format1, NfiAcad) + " " +
                        sDB.Location[0].Y.ToString(format1, NfiAcad) + " " +
                        sDB.Location[0].Z.ToString(format2, NfiAcad) + " " +
                        sDB.PAsounding[0].Tutkpvm + " " +
                        sDB.PAsounding[0].PTunnus);

                    // LN is written only for non-empty text; sDBinit starts the field as empty.
                    if (sDB.Location[0].LnLine != string.Empty)
                    {
                        outFile.WriteLine("LN  " + sDB.Location[0].LnLine);
                    }



                    // AL is written only for a positive depth, so the default 0 set by Shift4
                    // skips it. A null soil is replaced with empty text in the row itself before
                    // writing.
                    if (sDB.PAsounding[0].AL_SYVYYS > 0)
                    {
                        if (sDB.PAsounding[0].AL_MAALAJI == null) sDB.PAsounding[0].AL_MAALAJI = "";

                        if (_advanced)
                        {
                            // The depth is formatted F2 and left-padded to 5 characters, so 1.5
                            // becomes " 1.50", while 12.25 is already five wide and stays as is.
                            outFile.WriteLine("AL " +
                            (sDB.PAsounding[0].AL_SYVYYS.ToString("F2", NfiAcad)).PadLeft(5) +
                            "  " + sDB.PAsounding[0].AL_TAPA +
                            "  " + sDB.PAsounding[0].AL_MAALAJI);
                        }
                        else
                        {
                           // The simple layout splits AL into two lines: first the depth and
                           // method, then a measurement-shaped line. In that second line the zeros
                           // fill the KUORMA and PUOLIK columns, so " " + "  1.50" + "    0    0
                           // " + soil lines up with the rows written below.
                           outFile.WriteLine("AL " +
                             (sDB.PAsounding[0].AL_SYVYYS.ToString("F2", NfiAcad)).PadLeft(5) +
                            "  " + sDB.PAsounding[0].AL_TAPA);

                            outFile.WriteLine(" " +
                             (sDB.PAsounding[0].AL_SYVYYS.ToString("F2", NfiAcad)).PadLeft(6) +
                            "    0    0  " + sDB.PAsounding[0].AL_MAALAJI);
                        }
                    }
                    // Select with an empty filter returns every row, sorted by SYVYYS ascending,
                    // so lines come out by depth whatever order they were entered in.
                    foreach (SoundigDB.PAmeasureRow lm in ((sDB.PAmeasure.Select("", "SYVYYS ASC")) as SoundigDB.PAmeasureRow[]))
                    {

                        // Columns are depth F2 padded to 6, KUORMA padded to 4, PUOLIK padded to
                        // 4, then the soil. Depth 3.5, KUORMA 100 and PUOLIK 12 give "   3.50  100
                        // 12  " followed by the soil.
                        outFile.WriteLine(" " +
                            lm.SYVYYS.ToString("F2", NfiAcad).PadLeft(6) +
                            " " +
                            lm.KUORMA.ToString(NfiAcad).PadLeft(4) +
                            " " +
                            (lm.PUOLIK).ToString().PadLeft(4) +
                            "  " +
                            (lm.MAALAJI).ToString());

                        // The HM line follows its measurement only when KOMMENTTI is non-empty.
                        if (lm.KOMMENTTI.ToString() != "")
                        {
                            outFile.WriteLine("HM  " + lm.KOMMENTTI);
                        }

                    }

                    // The -1 line closes the block with the end method set by Shift4 from Dig3.
                    outFile.WriteLine("-1  " + sDB.PAsounding[0].PAATTYMISTAPA);

                }
                // Same layout as PA, but each row has a single value, LYONTI padded to 5, followed
                // by two spaces before the soil. The advanced AL line has two spaces after AL.
                if (TTlaji == "HE")
                {
                    outFile.WriteLine("TY  " +
                        sDB.HEsounding[0].TYnumero + " " +
                        sDB.HEsounding[0].TYnimi);

                    outFile.WriteLine("TT  HE  -  " +
                        sDB.HEsounding[0].PTunnus + "  -  -");

                    outFile.WriteLine("XY  " +
                        sDB.Location[0].X.ToString(format1, NfiAcad) + " " +
                        sDB.Location[0].Y.ToString(format1, NfiAcad) + " " +
                        sDB.Location[0].Z.ToString(format2, NfiAcad) + " " +
                        sDB.HEsounding[0].Tutkpvm + " " +
                        sDB.HEsounding[0].PTunnus);

                    if (sDB.Location[0].LnLine != string.Empty)
                    {
                        outFile.WriteLine("LN  " + sDB.Location[0].LnLine);
                    }

                    if (sDB.HEsounding[0].AL_SYVYYS > 0)
                    {
                        if (sDB.HEsounding[0].AL_MAALAJI == null) sDB.HEsounding[0].AL_MAALAJI = "";

                        if (_advanced)
                        {
                            outFile.WriteLine("AL  " +
                                (sDB.HEsounding[0].AL_SYVYYS.ToString("F2", NfiAcad)).PadLeft(5) +
                                "  " + sDB.HEsounding[0].AL_TAPA +
                                "  " + sDB.HEsounding[0].AL_MAALAJI);
                        }
                        else
                        {
                            outFile.WriteLine("AL " +
                             (sDB.HEsounding[0].AL_SYVYYS.ToString("F2", NfiAcad)).PadLeft(5) +
                            "  " + sDB.HEsounding[0].AL_TAPA);

                            // Zero padded to the LYONTI width: " " + depth + "     0  " matches a
                            // measurement line whose LYONTI is 0.
                            outFile.WriteLine(" " +
                             (sDB.HEsounding[0].AL_SYVYYS.ToString("F2", NfiAcad)).PadLeft(6) +
                            "     0  " + sDB.HEsounding[0].AL_MAALAJI);
                        }
                    }
                    foreach (SoundigDB.HEmeasureRow lm in ((sDB.HEmeasure.Select("", "SYVYYS ASC")) as SoundigDB.HEmeasureRow[]))
                    {

                        outFile.WriteLine(" " +
                            lm.SYVYYS.ToString("F2", NfiAcad).PadLeft(6) +
                            " " +
                            lm.LYONTI.ToString(NfiAcad).PadLeft(5) +
                            "  " +
                            (lm.MAALAJI).ToString());

                        if (lm.KOMMENTTI.ToString() != "")
                        {
                            outFile.WriteLine("HM  " + lm.KOMMENTTI);
                        }

                    }

                    outFile.WriteLine("-1  " + sDB.HEsounding[0].PAATTYMISTAPA);

                }
                // Same layout as HE, with AIKA in the 5-wide column.
                if (TTlaji == "PO")
                {
                    outFile.WriteLine("TY  " +
                        sDB.POsounding[0].TYnumero + " " +
                        sDB.POsounding[0].TYnimi);

                    outFile.WriteLine("TT  PO  -  " +
                        sDB.POsounding[0].PTunnus + "  -  -");

                    outFile.WriteLine("XY  " +
                        sDB.Location[0].X.ToString(format1, NfiAcad) + " " +
                        sDB.Location[0].Y.ToString(format1, NfiAcad) + " " +
                        sDB.Location[0].Z.ToString(format2, NfiAcad) + " " +
                        sDB.POsounding[0].Tutkpvm + " " +
                        sDB.POsounding[0].PTunnus);

                    if (sDB.Location[0].LnLine != string.Empty)
                    {
                        outFile.WriteLine("LN  " + sDB.Location[0].LnLine);
                    }

                    if (sDB.POsounding[0].AL_SYVYYS > 0)
                    {
                        if (sDB.POsounding[0].AL_MAALAJI == null) sDB.POsounding[0].AL_MAALAJI = "";

                        if (_advanced)
                        {
                            outFile.WriteLine("AL  " +
                                (sDB.POsounding[0].AL_SYVYYS.ToString("F2", NfiAcad)).PadLeft(5) +
                                "  " + sDB.POsounding[0].AL_TAPA +
                                "  " + sDB.POsounding[0].AL_MAALAJI);
                        }
                        else
                        {
                            outFile.WriteLine("AL " +
                              (sDB.POsounding[0].AL_SYVYYS.ToString("F2", NfiAcad)).PadLeft(5) +
                             "  " + sDB.POsounding[0].AL_TAPA);

                            outFile.WriteLine(" " +
                              (sDB.POsounding[0].AL_SYVYYS.ToString("F2", NfiAcad)).PadLeft(6) +
                             "     0  " + sDB.POsounding[0].AL_MAALAJI);
                        }
                    }
                    foreach (SoundigDB.POmeasureRow lm in ((sDB.POmeasure.Select("", "SYVYYS ASC")) as SoundigDB.POmeasureRow[]))
                    {

                        outFile.WriteLine(" " +
                            lm.SYVYYS.ToString("F2", NfiAcad).PadLeft(6) +
                            " " +
                            lm.AIKA.ToString(NfiAcad).PadLeft(5) +
                            "  " +
                            (lm.MAALAJI).ToString());

                        if (lm.KOMMENTTI.ToString() != "")
                        {
                            outFile.WriteLine("HM  " + lm.KOMMENTTI);
                        }

                    }

                    outFile.WriteLine("-1  " + sDB.POsounding[0].PAATTYMISTAPA);

                }
                // Same layout as PO, reading VRsounding and VRmeasure with AIKA in the 5-wide
                // column.
                if (TTlaji == "VR")
                {
                    outFile.WriteLine("TY  " +
                        sDB.VRsounding[0].TYnumero + " " +
                        sDB.VRsounding[0].TYnimi);

                    outFile.WriteLine("TT  PO  -  " +
                        sDB.VRsounding[0].PTunnus + "  -  -");

                    outFile.WriteLine("XY  " +
                        sDB.Location[0].X.ToString(format1, NfiAcad) + " " +
                        sDB.Location[0].Y.ToString(format1, NfiAcad) + " " +
                        sDB.Location[0].Z.ToString(format2, NfiAcad) + " " +
                        sDB.VRsounding[0].Tutkpvm + " " +
                        sDB.VRsounding[0].PTunnus);

                    if (sDB.Location[0].LnLine != string.Empty)
                    {
                        outFile.WriteLine("LN  " + sDB.Location[0].LnLine);
                    }

                    if (sDB.VRsounding[0].AL_SYVYYS > 0)
                    {
                        if (sDB.VRsounding[0].AL_MAALAJI == null) sDB.VRsounding[0].AL_MAALAJI = "";

                        if (_advanced)
                        {
                            outFile.WriteLine("AL  " +
                                (sDB.VRsounding[0].AL_SYVYYS.ToString("F2", NfiAcad)).PadLeft(5) +
                                "  " + sDB.VRsounding[0].AL_TAPA +
                                "  " + sDB.VRsounding[0].AL_MAALAJI);
                        }
                        else
                        {
                            outFile.WriteLine("AL " +
                              (sDB.VRsounding[0].AL_SYVYYS.ToString("F2", NfiAcad)).PadLeft(5) +
                             "  " + sDB.VRsounding[0].AL_TAPA);

                            outFile.WriteLine(" " +
                              (sDB.VRsounding[0].AL_SYVYYS.ToString("F2", NfiAcad)).PadLeft(6) +
                             "     0  " + sDB.VRsounding[0].AL_MAALAJI);
                        }
                    }
                    foreach (SoundigDB.VRmeasureRow lm in ((sDB.VRmeasure.Select("", "SYVYYS ASC")) as SoundigDB.VRmeasureRow[]))
                    {

                        outFile.WriteLine(" " +
                            lm.SYVYYS.ToString("F2", NfiAcad).PadLeft(6) +
                            " " +
                            lm.AIKA.ToString(NfiAcad).PadLeft(5) +
                            "  " +
                            (lm.MAALAJI).ToString());

                        if (lm.KOMMENTTI.ToString() != "")
                        {
                            outFile.WriteLine("HM  " + lm.KOMMENTTI);
                        }

                    }

                    outFile.WriteLine("-1  " + sDB.VRsounding[0].PAATTYMISTAPA);

                }
                // TR rows have no value column, only depth then soil. For the same reason, the
                // simple layout's second AL line is depth plus soil only.
                if (TTlaji == "TR")
                {
                    outFile.WriteLine("TY  " +
                        sDB.TRsounding[0].TYnumero + " " +
                        sDB.TRsounding[0].TYnimi);

                    outFile.WriteLine("TT  TR  -  " +
                        sDB.TRsounding[0].PTunnus + "  -  -");

                    outFile.WriteLine("XY  " +
                        sDB.Location[0].X.ToString(format1, NfiAcad) + " " +
                        sDB.Location[0].Y.ToString(format1, NfiAcad) + " " +
                        sDB.Location[0].Z.ToString(format2, NfiAcad) + " " +
                        sDB.TRsounding[0].Tutkpvm + " " +
                        sDB.TRsounding[0].PTunnus);

                    if (sDB.Location[0].LnLine != string.Empty)
                    {
                        outFile.WriteLine("LN  " + sDB.Location[0].LnLine);
                    }

                    if (sDB.TRsounding[0].AL_SYVYYS > 0)
                    {
                        if (sDB.TRsounding[0].AL_MAALAJI == null) sDB.TRsounding[0].AL_MAALAJI = "";

                        if (_advanced)
                        {
                            outFile.WriteLine("AL  " +
                                (sDB.TRsounding[0].AL_SYVYYS.ToString("F2", NfiAcad)).PadLeft(5) +
                                "  " + sDB.TRsounding[0].AL_TAPA +
                                "  " + sDB.TRsounding[0].AL_MAALAJI);
                        }
                        else
                        {
                            outFile.WriteLine("AL " +
                              (sDB.TRsounding[0].AL_SYVYYS.ToString("F2", NfiAcad)).PadLeft(5) +
                             "  " + sDB.TRsounding[0].AL_TAPA);

                            outFile.WriteLine(" " +
                              (sDB.TRsounding[0].AL_SYVYYS.ToString("F2", NfiAcad)).PadLeft(6) +
                             "  " + sDB.TRsounding[0].AL_MAALAJI);
                        }
                    }
                    foreach (SoundigDB.TRmeasureRow lm in ((sDB.TRmeasure.Select("", "SYVYYS ASC")) as SoundigDB.TRmeasureRow[]))
                    {

                        outFile.WriteLine(" " +
                            lm.SYVYYS.ToString("F2", NfiAcad).PadLeft(6) +
                            "  " +
                            (lm.MAALAJI).ToString());

                        if (lm.KOMMENTTI.ToString() != "")
                        {
                            outFile.WriteLine("HM  " + lm.KOMMENTTI);
                        }

                    }

                    outFile.WriteLine("-1  " + sDB.TRsounding[0].PAATTYMISTAPA);

                }
                // SI writes no AL line. Each row holds depth, LEIKKLUJ and LEIKKLUJH, each F2
                // padded to 6, then SENSIT and JAANNOSLUJ.
                if (TTlaji == "SI")
                {
                    outFile.WriteLine("TY  " +
                        sDB.SIsounding[0].TYnumero + " " +
                        sDB.SIsounding[0].TYnimi);

                    outFile.WriteLine("TT  SI  -  " +
                        sDB.SIsounding[0].PTunnus + "  -  -");

                    outFile.WriteLine("XY  " +
                        sDB.Location[0].X.ToString(format1, NfiAcad) + " " +
                        sDB.Location[0].Y.ToString(format1, NfiAcad) + " " +
                        sDB.Location[0].Z.ToString(format2, NfiAcad) + " " +
                        sDB.SIsounding[0].Tutkpvm + " " +
                        sDB.SIsounding[0].PTunnus);

                    if (sDB.Location[0].LnLine != string.Empty)
                    {
                        outFile.WriteLine("LN  " + sDB.Location[0].LnLine);
                    }


                    foreach (SoundigDB.SImeasureRow lm in ((sDB.SImeasure.Select("", "SYVYYS ASC")) as SoundigDB.SImeasureRow[]))
                    {
                        // SENSIT and JAANNOSLUJ may be DBNull, so IsNull is checked before the
                        // typed getter, which would throw on a null. A value at or below 0.000001
                        // is also written as "-". Example: SENSIT 4.2 writes "4.20", while 0
                        // writes "-".
                        string _sens = "-";
                        if (!lm.IsNull("SENSIT") && lm.SENSIT > 0.000001)
                            _sens = lm.SENSIT.ToString("F2", NfiAcad);
                        
                        string _jann = "-";
                        if (!lm.IsNull("JAANNOSLUJ") && lm.JAANNOSLUJ > 0.000001)
                            _jann = lm.JAANNOSLUJ.ToString("F2", NfiAcad);
                        

                        outFile.WriteLine(" " +
                            lm.SYVYYS.ToString("F2", NfiAcad).PadLeft(6) +
                            " " +
                            lm.LEIKKLUJ.ToString("F2", NfiAcad).PadLeft(6) +
                            " " +
                            lm.LEIKKLUJH.ToString("F2", NfiAcad).PadLeft(6) +
                            "  " +
                            _sens +
                            "  " +
                            _jann
                            );

                        if (lm.KOMMENTTI.ToString() != "")
                        {
                            outFile.WriteLine("HM  " + lm.KOMMENTTI);
                        }

                    }

                    outFile.WriteLine("-1  " + sDB.SIsounding[0].PAATTYMISTAPA);

                }
                // Flushes the buffered lines to the file before the using block disposes the
                // writer.
                outFile.Flush();
            }
            return true;
        }
        /// <summary>
        /// Invariant number format used for every number in the file, so a culture with a comma
        /// decimal separator still yields points.
        /// </summary>
        public static NumberFormatInfo NfiAcad = NumberFormatInfo.InvariantInfo;

        public static string saveFileName = string.Empty;
        /// <summary>
        /// Soil list that sDBinit clears and reloads from DigitSoilsFile each time its seeding
        /// branch runs.
        /// </summary>
        public static DataSet digitSoils = new DataSet();

    }
}
