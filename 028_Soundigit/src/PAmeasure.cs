using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;

namespace Soundigit
{
  /// <summary>
  /// One instance serves all six sounding types and switches between them through setTTdatasource.
  /// It keeps the tube geometry picked in the last new digitization in fields, so continue and save
  /// draw against that geometry.
  /// </summary>
  public class PAmeasure : Form
  {
    /// <summary>
    /// Shared by every instance. SI curves and the depth marker pass 70 % of it as the vertex width
    /// argument, e.g. 0.025 × 0.7 = 0.0175.
    /// </summary>
    internal static double PolylineWidth = 0.025;

    /// <summary>
    /// The methods index SCALES[0], Location[0] and each …sounding[0] directly, so each of those
    /// tables needs a row before the form is used.
    /// </summary>
    SoundigDB db;

    /// <summary>
    /// Converts horizontal drawing distance into data units, and it reads the Yscale column. With
    /// Yscale 500, one drawing unit is 0.5, so a 20-unit offset reads as 10.
    /// </summary>
    double XScale { get { return db.SCALES[0].Yscale / 1000.0; } }
    /// <summary>
    /// Converts distance below pMiddle into depth: depth = (pMiddle.Y − Y) × ZScale, and back again
    /// with Y = pMiddle.Y − depth / ZScale. With Zscale 100, a pick 20 units below pMiddle is depth
    /// 2.00.
    /// </summary>
    double ZScale { get { return db.SCALES[0].Zscale / 1000.0; } }
    /// <summary>
    /// Stored in SCALES[0] as an integer in thousandths, so setting it rounds. For example,
    /// 0.0123456 becomes 12.3456 + 0.5 = 12.8456, which truncates to 12 and reads back as 0.012.
    /// Adding 0.5 rounds half up only for non-negative values, because the int cast truncates
    /// toward zero.
    /// </summary>
    double WeightScale
    {
      get { return db.SCALES[0].WeightScale / 1000.0; }
      set { db.SCALES[0].WeightScale = (int)(value * 1000.0 + 0.5); }
    }

    ToolTip toolTipCrtl = new ToolTip();
    AcadLib1 ac1 = new AcadLib1();

    /// <summary>
    /// Sounding-type code that every switch in the form branches on. It is set by the constructor
    /// and by setTTdatasource.
    /// </summary>
    string TT = "PA";

    /// <summary>
    /// Right and left tube edges picked by GetTubeTop, with X rounded to 3 decimals. The pick loops
    /// test a pick's X against them to decide whether it lies inside the tube.
    /// </summary>
    Point3d pright;
    Point3d pleft;

    /// <summary>
    /// Tube top centre and the origin of every depth conversion. It is also the X of the VR and TR
    /// ticks and the zero line for PO offsets.
    /// </summary>
    Point3d pMiddle;
    /// <summary>
    /// Last accepted point. It is the start of the next piece and the base point for the
    /// rubber-band prompt, and draw…Table resets it after an undo or a redraw.
    /// </summary>
    Point3d pPrev;
    /// <summary>
    /// For SI, holds the last point of the second curve, alongside pPrev.
    /// </summary>
    Point3d pPrev2;

    /// <summary>
    /// Working tables outside db. Picks append here and undo deletes here, and rows reach the db
    /// tables shown in the grids only through the copy at the end of each pick session.
    /// </summary>
    SoundigDB.PAmeasureDataTable dtPA = new SoundigDB.PAmeasureDataTable();
    SoundigDB.HEmeasureDataTable dtHE = new SoundigDB.HEmeasureDataTable();
    SoundigDB.POmeasureDataTable dtPO = new SoundigDB.POmeasureDataTable();
    SoundigDB.VRmeasureDataTable dtVR = new SoundigDB.VRmeasureDataTable();
    SoundigDB.TRmeasureDataTable dtTR = new SoundigDB.TRmeasureDataTable();
    SoundigDB.SImeasureDataTable dtSI = new SoundigDB.SImeasureDataTable();

    /// <summary>
    /// SI horizontal origin and the factor from drawing units to values, both set from SCALES[0]
    /// when a new SI run starts. A value is (X − siRefp.X) × siRefScale, and a value is drawn at X
    /// = siRefp.X + value / siRefScale.
    /// </summary>
    Point3d siRefp;
    double siRefScale = 1.0;

    /// <summary>
    /// Binds all six grids to db first, then shows only the grid for the given TT.
    /// </summary>
    public PAmeasure(SoundigDB database, string TT)
    {
      InitializeComponent();
      this.db = database;
      this.TT = TT;
      setDatasource();
      setTTdatasource(TT);
    }

    /// <summary>
    /// Binds each grid to its db table and sets header, width, format and tooltip per column by
    /// name. The names must match the typed table columns, because the name indexer finds no column
    /// for an unknown name and the property access then fails. Header-click sorting is turned off
    /// for most columns, so the grid order stays that of DefaultView, which the pick sessions set
    /// to ascending depth.
    /// </summary>
    public void setDatasource()
    {
      // DataGridView PA
      dataGridViewPA.DataSource = db.PAmeasure;

      dataGridViewPA.Columns["SYVYYS"].SortMode = DataGridViewColumnSortMode.NotSortable;
      dataGridViewPA.Columns["SYVYYS"].HeaderText = "Syvyys [m]";
      dataGridViewPA.Columns["SYVYYS"].Width = 72;
      // F2 shows two decimals, matching the rounding of every picked depth to 0.01.
      dataGridViewPA.Columns["SYVYYS"].DefaultCellStyle.Format = "F2";
      dataGridViewPA.Columns["SYVYYS"].ToolTipText =
        "Painomittausten syvyydet alkukairauksen alapuolella.\nSyvyystieto ei saa puuttua";

      dataGridViewPA.Columns["KUORMA"].SortMode = DataGridViewColumnSortMode.NotSortable;
      dataGridViewPA.Columns["KUORMA"].HeaderText = "Kuorma [kg]";
      dataGridViewPA.Columns["KUORMA"].Width = 72;
      dataGridViewPA.Columns["KUORMA"].ToolTipText =
        "Kuorma on 100, paitsi painumissa kokonaisluku 0 .. 100";

      dataGridViewPA.Columns["PUOLIK"].SortMode = DataGridViewColumnSortMode.NotSortable;
      dataGridViewPA.Columns["PUOLIK"].HeaderText = "Puolik";
      dataGridViewPA.Columns["PUOLIK"].Width = 72;
      dataGridViewPA.Columns["PUOLIK"].ToolTipText =
        "Puolikierrokset painumissa 0, lyönneissä -1,\nmuuten puolikierrosten lukumäärä kokonaislukuna.";

      dataGridViewPA.Columns["MAALAJI"].SortMode = DataGridViewColumnSortMode.NotSortable;
      dataGridViewPA.Columns["MAALAJI"].HeaderText = "Maalaji";
      dataGridViewPA.Columns["MAALAJI"].Width = 72;

      dataGridViewPA.Columns["KOMMENTTI"].SortMode = DataGridViewColumnSortMode.NotSortable;
      dataGridViewPA.Columns["KOMMENTTI"].HeaderText = "Kommentti";
      dataGridViewPA.Columns["KOMMENTTI"].Width = 72;
      // With no new-row placeholder, Rows.Count counts only data rows. chButtonStatus and
      // showTTSoilLevel use that count as their emptiness test.
      dataGridViewPA.AllowUserToAddRows = false;
      // DataGridView HE
      dataGridViewHE.DataSource = db.HEmeasure;

      dataGridViewHE.Columns["SYVYYS"].SortMode = DataGridViewColumnSortMode.NotSortable;
      dataGridViewHE.Columns["SYVYYS"].HeaderText = "Syvyys [m]";
      dataGridViewHE.Columns["SYVYYS"].Width = 72;
      dataGridViewHE.Columns["SYVYYS"].DefaultCellStyle.Format = "F2";
      dataGridViewHE.Columns["SYVYYS"].ToolTipText =
        "Heijarimittausten syvyydet alkukairauksen alapuolella.\nSyvyystieto ei saa puuttua";

      dataGridViewHE.Columns["LYONTI"].SortMode = DataGridViewColumnSortMode.NotSortable;
      dataGridViewHE.Columns["LYONTI"].HeaderText = "Lyonti";
      dataGridViewHE.Columns["LYONTI"].Width = 72;
      dataGridViewHE.Columns["LYONTI"].ToolTipText = "Lyöntien lukumäärä on positiivinen kokonaisluku";

      dataGridViewHE.Columns["MAALAJI"].SortMode = DataGridViewColumnSortMode.NotSortable;
      dataGridViewHE.Columns["MAALAJI"].HeaderText = "Maalaji";
      dataGridViewHE.Columns["MAALAJI"].Width = 72;

      dataGridViewHE.Columns["KOMMENTTI"].SortMode = DataGridViewColumnSortMode.NotSortable;
      dataGridViewHE.Columns["KOMMENTTI"].HeaderText = "Kommentti";
      dataGridViewHE.Columns["KOMMENTTI"].Width = 72;

      dataGridViewHE.AllowUserToAddRows = false;
      // DataGridView PO
      dataGridViewPO.DataSource = db.POmeasure;

      dataGridViewPO.Columns["SYVYYS"].SortMode = DataGridViewColumnSortMode.NotSortable;
      dataGridViewPO.Columns["SYVYYS"].HeaderText = "Syvyys [m]";
      dataGridViewPO.Columns["SYVYYS"].Width = 72;
      dataGridViewPO.Columns["SYVYYS"].DefaultCellStyle.Format = "F2";
      dataGridViewPO.Columns["SYVYYS"].ToolTipText =
        "Porakonemittausten syvyydet alkukairauksen alapuolella.\nSyvyystieto ei saa puuttua.";

      dataGridViewPO.Columns["AIKA"].SortMode = DataGridViewColumnSortMode.NotSortable;
      dataGridViewPO.Columns["AIKA"].HeaderText = "Aika [s]";
      dataGridViewPO.Columns["AIKA"].Width = 72;
      dataGridViewPO.Columns["AIKA"].ToolTipText = "Välin porausaika sekunneissa, kokonaisluku.";

      dataGridViewPO.Columns["MAALAJI"].SortMode = DataGridViewColumnSortMode.NotSortable;
      dataGridViewPO.Columns["MAALAJI"].HeaderText = "Maalaji";
      dataGridViewPO.Columns["MAALAJI"].Width = 72;

      dataGridViewPO.Columns["KOMMENTTI"].SortMode = DataGridViewColumnSortMode.NotSortable;
      dataGridViewPO.Columns["KOMMENTTI"].HeaderText = "Kommentti";
      dataGridViewPO.Columns["KOMMENTTI"].Width = 72;

      dataGridViewPO.AllowUserToAddRows = false;
      // DataGridView VR
      dataGridViewVR.DataSource = db.VRmeasure;

      dataGridViewVR.Columns["SYVYYS"].SortMode = DataGridViewColumnSortMode.NotSortable;
      dataGridViewVR.Columns["SYVYYS"].HeaderText = "Syvyys [m]";
      dataGridViewVR.Columns["SYVYYS"].Width = 72;
      dataGridViewVR.Columns["SYVYYS"].DefaultCellStyle.Format = "F2";
      dataGridViewVR.Columns["SYVYYS"].ToolTipText =
        "(VR)lyöntikairausmittausten (-->PO) syvyydet alkukairauksen alapuolella.\nSyvyystieto ei saa puuttua.";

      dataGridViewVR.Columns["AIKA"].SortMode = DataGridViewColumnSortMode.NotSortable;
      dataGridViewVR.Columns["AIKA"].HeaderText = "Aika [s]";
      dataGridViewVR.Columns["AIKA"].Width = 72;
      dataGridViewVR.Columns["AIKA"].ToolTipText =
        "Välin porausaika sekunneissa, kokonaisluku.\nNäissä (VR)lyöntikairauksissa aika asetetaan nollaksi.";

      dataGridViewVR.Columns["MAALAJI"].SortMode = DataGridViewColumnSortMode.NotSortable;
      dataGridViewVR.Columns["MAALAJI"].HeaderText = "Maalaji";
      dataGridViewVR.Columns["MAALAJI"].Width = 72;

      dataGridViewVR.Columns["KOMMENTTI"].SortMode = DataGridViewColumnSortMode.NotSortable;
      dataGridViewVR.Columns["KOMMENTTI"].HeaderText = "Kommentti";
      dataGridViewVR.Columns["KOMMENTTI"].Width = 72;

      dataGridViewVR.AllowUserToAddRows = false;
      // DataGridView TR
      dataGridViewTR.DataSource = db.TRmeasure;

      dataGridViewTR.Columns["SYVYYS"].SortMode = DataGridViewColumnSortMode.NotSortable;
      dataGridViewTR.Columns["SYVYYS"].HeaderText = "Syvyys [m]";
      dataGridViewTR.Columns["SYVYYS"].Width = 72;
      dataGridViewTR.Columns["SYVYYS"].DefaultCellStyle.Format = "F2";
      dataGridViewTR.Columns["SYVYYS"].ToolTipText =
        "Tärykairausmittausten syvyydet alkukairauksen alapuolella.\nSyvyystieto ei saa puuttua.";

      dataGridViewTR.Columns["MAALAJI"].SortMode = DataGridViewColumnSortMode.NotSortable;
      dataGridViewTR.Columns["MAALAJI"].HeaderText = "Maalaji";
      dataGridViewTR.Columns["MAALAJI"].Width = 72;

      dataGridViewTR.Columns["KOMMENTTI"].SortMode = DataGridViewColumnSortMode.NotSortable;
      dataGridViewTR.Columns["KOMMENTTI"].HeaderText = "Kommentti";
      dataGridViewTR.Columns["KOMMENTTI"].Width = 72;

      dataGridViewTR.AllowUserToAddRows = false;
      // DataGridView SI
      dataGridViewSI.DataSource = db.SImeasure;

      dataGridViewSI.Columns["SYVYYS"].HeaderText = "Syvyys [m]";
      dataGridViewSI.Columns["SYVYYS"].Width = 80;
      dataGridViewSI.Columns["SYVYYS"].DefaultCellStyle.Format = "F2";
      dataGridViewSI.Columns["SYVYYS"].ToolTipText =
        "Siipimittausten syvyydet, ei alkukairausta,\nei tarvitse alkaa maanpinnasta.\nSyvyystieto ei saa puuttua.";

      dataGridViewSI.Columns["LEIKKLUJ"].SortMode = DataGridViewColumnSortMode.NotSortable;
      dataGridViewSI.Columns["LEIKKLUJ"].HeaderText = "Leikk.luj";
      dataGridViewSI.Columns["LEIKKLUJ"].Width = 72;
      dataGridViewSI.Columns["LEIKKLUJ"].DefaultCellStyle.Format = "F2";
      dataGridViewSI.Columns["LEIKKLUJ"].ToolTipText = "Häiriintymättömän maan leikkauslujuus [kN/m2]";

      dataGridViewSI.Columns["LEIKKLUJH"].SortMode = DataGridViewColumnSortMode.NotSortable;
      dataGridViewSI.Columns["LEIKKLUJH"].HeaderText = "Leikk.lujh";
      dataGridViewSI.Columns["LEIKKLUJH"].Width = 72;
      dataGridViewSI.Columns["LEIKKLUJH"].DefaultCellStyle.Format = "F2";
      dataGridViewSI.Columns["LEIKKLUJH"].ToolTipText = "Häiriintyneen maan leikkauslujuus [kN/m2]";

      dataGridViewSI.Columns["SENSIT"].SortMode = DataGridViewColumnSortMode.NotSortable;
      dataGridViewSI.Columns["SENSIT"].HeaderText = "Sensit";
      dataGridViewSI.Columns["SENSIT"].Width = 72;
      dataGridViewSI.Columns["SENSIT"].ToolTipText = "Sensitiivisyys, nolla tarkoittaa puuttuvaa tietoa";

      dataGridViewSI.Columns["JAANNOSLUJ"].SortMode = DataGridViewColumnSortMode.NotSortable;
      dataGridViewSI.Columns["JAANNOSLUJ"].HeaderText = "Jaannosluj";
      dataGridViewSI.Columns["JAANNOSLUJ"].Width = 72;
      dataGridViewSI.Columns["JAANNOSLUJ"].ToolTipText = "Jäännöslujuus [MPa], nolla tarkoittaa puuttuvaa tietoa.";

      dataGridViewSI.Columns["KOMMENTTI"].SortMode = DataGridViewColumnSortMode.NotSortable;
      dataGridViewSI.Columns["KOMMENTTI"].HeaderText = "Kommentti";
      dataGridViewSI.Columns["KOMMENTTI"].Width = 72;

      dataGridViewSI.AllowUserToAddRows = false;
    }

    /// <summary>
    /// Exactly one grid becomes visible, the one matching TT; an unknown code hides all six. The
    /// start-drilling group is disabled for SI. The title reads DigitMain.Dig3.TTname, so that
    /// object must already exist.
    /// </summary>
    public void setTTdatasource(string TT)
    {
      this.TT = TT;
      dataGridViewPA.Visible = TT == "PA";
      dataGridViewHE.Visible = TT == "HE";
      dataGridViewPO.Visible = TT == "PO";
      dataGridViewVR.Visible = TT == "VR";
      dataGridViewTR.Visible = TT == "TR";
      dataGridViewSI.Visible = TT == "SI";
      groupBoxTTAL.Enabled = TT != "SI";
      this.Text = "Diagrammien digitointi : digitointi + talletus, VAIHE 4/4 (" + DigitMain.Dig3.TTname + ")";

      toolTipCrtl.SetToolTip(buttonNewDigit, "Aloittaa digitoinnin alusta,\ntyhjentää mahdollisen edellisen yritelmän.");
      toolTipCrtl.SetToolTip(buttonContDigit, "Tehdyn digitoinnin jatkaminen. Päivittää kuvaan käyttöliittymässä tehdyt muutokset.\n" +
                                              "Näin voidaan peruuttaa ja jatkaa digitointia.");
      toolTipCrtl.SetToolTip(buttonSavePam, "Tallettaa yleistiedot ja digitoinnin tiedostoon.\nTyhjentää digitoidut rivit.");
      toolTipCrtl.SetToolTip(buttonPaPrevious, "Uuden tutkimustavan, sijainnin ja tunnusten valintaan.\n" +
                                              "Mahdollistaa myös tehdyn digitoinnin yleistietojen muuttamisen.\n" +
                                              "Sijaintia, tunnuksia, päättymistavan ja päiväyksen voi käydä korjaamassa.");
      toolTipCrtl.SetToolTip(buttonPaClose, "Sulkee digitointiohjelman, mutta tiedot säilyvät samassa\nAutoCadin istunnossa. Ensimmäiseltä sivulta voi jatkaa entisin tiedoin.");
      toolTipCrtl.SetToolTip(comboBoxMaalajit, "Valitsee aktiivisen mittausrivin maalaji-kenttään maalajin.\n" +
                                              "Toki maalajin voi editoida riville.");
    }

    /// <summary>
    /// Rebuilds the summary list from row 0 of the sounding table for TT and from Location[0]. It
    /// writes a TY line, a TT line, an XY line with X, Y, Z, date and id formatted with
    /// DigitMain.NfiAcad, an LN line only when LnLine is not empty, a "..." line and a -1 line. It
    /// also pushes AL_TAPA and AL_SYVYYS (two decimals) into the start-drilling controls.
    /// </summary>
    public void writeListBox()
    {
      listBoxTTcommon.Items.Clear();
      switch (TT)
      {
        case "PA":
          listBoxTTcommon.Items.Add("TY  " + db.PAsounding[0].TYnumero + "  " + db.PAsounding[0].TYnimi);
          listBoxTTcommon.Items.Add("TT  " + TT + "  -  " + db.PAsounding[0].PTunnus);
          listBoxTTcommon.Items.Add("XY  " + db.Location[0].X.ToString(DigitMain.NfiAcad) +
            "  " + db.Location[0].Y.ToString(DigitMain.NfiAcad) + "  " + db.Location[0].Z.ToString(DigitMain.NfiAcad) +
            "  " + db.PAsounding[0].Tutkpvm + "  " + db.PAsounding[0].PTunnus);
          if (db.Location[0].LnLine != string.Empty)
            listBoxTTcommon.Items.Add("LN  " + db.Location[0].LnLine);
          listBoxTTcommon.Items.Add("...");
          listBoxTTcommon.Items.Add("-1  " + db.PAsounding[0].PAATTYMISTAPA);
          comboBoxTTALTapa.SelectedItem = db.PAsounding[0].AL_TAPA;
          textBoxTTALSyv.Text = db.PAsounding[0].AL_SYVYYS.ToString("F2", DigitMain.NfiAcad);
          break;
        case "HE":
          listBoxTTcommon.Items.Add("TY  " + db.HEsounding[0].TYnumero + "  " + db.HEsounding[0].TYnimi);
          listBoxTTcommon.Items.Add("TT  " + TT + "  -  " + db.HEsounding[0].PTunnus);
          listBoxTTcommon.Items.Add("XY  " + db.Location[0].X.ToString(DigitMain.NfiAcad) +
            "  " + db.Location[0].Y.ToString(DigitMain.NfiAcad) + "  " + db.Location[0].Z.ToString(DigitMain.NfiAcad) +
            "  " + db.HEsounding[0].Tutkpvm + "  " + db.HEsounding[0].PTunnus);
          if (db.Location[0].LnLine != string.Empty)
            listBoxTTcommon.Items.Add("LN  " + db.Location[0].LnLine);
          listBoxTTcommon.Items.Add("...");
          listBoxTTcommon.Items.Add("-1  " + db.HEsounding[0].PAATTYMISTAPA);
          comboBoxTTALTapa.SelectedItem = db.HEsounding[0].AL_TAPA;
          textBoxTTALSyv.Text = db.HEsounding[0].AL_SYVYYS.ToString("F2", DigitMain.NfiAcad);
          break;
        case "PO":
          listBoxTTcommon.Items.Add("TY  " + db.POsounding[0].TYnumero + "  " + db.POsounding[0].TYnimi);
          listBoxTTcommon.Items.Add("TT  PO  -  " + db.POsounding[0].PTunnus);
          listBoxTTcommon.Items.Add("XY  " + db.Location[0].X.ToString(DigitMain.NfiAcad) +
            "  " + db.Location[0].Y.ToString(DigitMain.NfiAcad) + "  " + db.Location[0].Z.ToString(DigitMain.NfiAcad) +
            "  " + db.POsounding[0].Tutkpvm + "  " + db.POsounding[0].PTunnus);
          if (db.Location[0].LnLine != string.Empty)
            listBoxTTcommon.Items.Add("LN  " + db.Location[0].LnLine);
          listBoxTTcommon.Items.Add("...");
          listBoxTTcommon.Items.Add("-1  " + db.POsounding[0].PAATTYMISTAPA);
          comboBoxTTALTapa.SelectedItem = db.POsounding[0].AL_TAPA;
          textBoxTTALSyv.Text = db.POsounding[0].AL_SYVYYS.ToString("F2", DigitMain.NfiAcad);
          break;
        case "VR":
          listBoxTTcommon.Items.Add("TY  " + db.VRsounding[0].TYnumero + "  " + db.VRsounding[0].TYnimi);
          // The VR case writes the PO code in the TT line, as the PO case does, while PA, HE and
          // TR write TT itself.
          listBoxTTcommon.Items.Add("TT  PO  -  " + db.VRsounding[0].PTunnus);
          listBoxTTcommon.Items.Add("XY  " + db.Location[0].X.ToString(DigitMain.NfiAcad) +
            "  " + db.Location[0].Y.ToString(DigitMain.NfiAcad) + "  " + db.Location[0].Z.ToString(DigitMain.NfiAcad) +
            "  " + db.VRsounding[0].Tutkpvm + "  " + db.VRsounding[0].PTunnus);
          if (db.Location[0].LnLine != string.Empty)
            listBoxTTcommon.Items.Add("LN  " + db.Location[0].LnLine);
          listBoxTTcommon.Items.Add("...");
          listBoxTTcommon.Items.Add("-1  " + db.VRsounding[0].PAATTYMISTAPA);
          comboBoxTTALTapa.SelectedItem = db.VRsounding[0].AL_TAPA;
          textBoxTTALSyv.Text = db.VRsounding[0].AL_SYVYYS.ToString("F2", DigitMain.NfiAcad);
          break;
        case "TR":
          listBoxTTcommon.Items.Add("TY  " + db.TRsounding[0].TYnumero + "  " + db.TRsounding[0].TYnimi);
          listBoxTTcommon.Items.Add("TT  " + TT + "  -  " + db.TRsounding[0].PTunnus);
          listBoxTTcommon.Items.Add("XY  " + db.Location[0].X.ToString(DigitMain.NfiAcad) +
            "  " + db.Location[0].Y.ToString(DigitMain.NfiAcad) + "  " + db.Location[0].Z.ToString(DigitMain.NfiAcad) +
            "  " + db.TRsounding[0].Tutkpvm + "  " + db.TRsounding[0].PTunnus);
          if (db.Location[0].LnLine != string.Empty)
            listBoxTTcommon.Items.Add("LN  " + db.Location[0].LnLine);
          listBoxTTcommon.Items.Add("...");
          listBoxTTcommon.Items.Add("-1  " + db.TRsounding[0].PAATTYMISTAPA);
          comboBoxTTALTapa.SelectedItem = db.TRsounding[0].AL_TAPA;
          textBoxTTALSyv.Text = db.TRsounding[0].AL_SYVYYS.ToString("F2", DigitMain.NfiAcad);
          break;
        case "SI":
          listBoxTTcommon.Items.Add("TY  " + db.SIsounding[0].TYnumero + "  " + db.SIsounding[0].TYnimi);
          listBoxTTcommon.Items.Add("TT  SI  -  " + db.SIsounding[0].PTunnus);
          listBoxTTcommon.Items.Add("XY  " + db.Location[0].X.ToString(DigitMain.NfiAcad) +
            "  " + db.Location[0].Y.ToString(DigitMain.NfiAcad) + "  " + db.Location[0].Z.ToString(DigitMain.NfiAcad) +
            "  " + db.SIsounding[0].Tutkpvm + "  " + db.SIsounding[0].PTunnus);
          if (db.Location[0].LnLine != string.Empty)
            listBoxTTcommon.Items.Add("LN  " + db.Location[0].LnLine);
          listBoxTTcommon.Items.Add("...");
          listBoxTTcommon.Items.Add("-1  " + db.SIsounding[0].PAATTYMISTAPA);
          comboBoxTTALTapa.SelectedItem = db.SIsounding[0].AL_TAPA;
          textBoxTTALSyv.Text = db.SIsounding[0].AL_SYVYYS.ToString("F2", DigitMain.NfiAcad);
          break;
      }
    }

    /// <summary>
    /// Fills both soil combo boxes from the first column of DigitMain.digitSoils' first table,
    /// sorted by NIMI ascending. Setting index 0 needs at least one soil row, because the setter
    /// throws on an empty list.
    /// </summary>
    private void PAmeasure_Load(object sender, EventArgs e)
    {
      DataView dv = new DataView(DigitMain.digitSoils.Tables[0]);
      dv.Sort = "NIMI ASC";
      foreach (DataRowView drv in dv)
      {
        comboBoxTTALMaalaji.Items.Add(drv[0].ToString());
        comboBoxMaalajit.Items.Add(drv[0].ToString());
      }
      comboBoxTTALMaalaji.SelectedIndex = 0;
      comboBoxMaalajit.SelectedIndex = 0;

    }

    /// <summary>
    /// Hides this form and hands control to DigitMain.Shift3(1). The form object, its working
    /// tables and its picked geometry stay as they are.
    /// </summary>
    private void buttonPaPrevious_Click(object sender, EventArgs e)
    {
      this.Visible = false;
      DigitMain.Shift3(1);
    }

    /// <summary>
    /// Only hides the form, so db, the working tables and the tube geometry survive until the form
    /// is shown again.
    /// </summary>
    private void buttonPaClose_Click(object sender, EventArgs e)
    {
      this.Visible = false;
    }

    /// <summary>
    /// Starts a new digitization for the current type. Each doDigit… method called with true clears
    /// that type's rows and start-drilling values before picking.
    /// </summary>
    private void buttonNewDigit_Click(object sender, EventArgs e)
    {
      switch (TT)
      {
        case "PA":
          doDigitPA(true);
          break;
        case "HE":
          doDigitHE(true);
          break;
        case "PO":
          doDigitPO(true);
          break;
        case "VR":
          doDigitVR(true);
          break;
        case "TR":
          doDigitTR(true);
          break;
        case "SI":
          doDigitSI(true);
          break;
      }
    }

    /// <summary>
    /// Snaps a weight to the nearest of 0, 5, 10, 15, 25, 35, 50, 75 and 100. Each threshold is the
    /// midpoint of two neighbouring steps and the test is strict, so a tie goes to the lower step.
    /// For example, 40 gives 35, 42.5 gives 35, 45 gives 50, and anything above 87.5 gives 100.
    /// </summary>
    private double TasaPaino(double paino)
    {
      if (paino > 87.5) return 100.0;
      if (paino > 62.5) return 75.0;
      if (paino > 42.5) return 50.0;
      if (paino > 30.0) return 35.0;
      if (paino > 20.0) return 25.0;
      if (paino > 12.5) return 15.0;
      if (paino > 7.5) return 10.0;
      if (paino > 2.5) return 5.0;
      return 0.0;
    }

    /// <summary>
    /// Draws one PA piece from prev to current and, except for a start-drilling piece, appends one
    /// row to dtPA. syvyys is the new depth and syvyysero its distance below the previous depth.
    /// prevCode chooses the case: "A" for start drilling, "L" after the L keyword, and anything
    /// else for a normal pick.
    /// </summary>
    private void drawPApiece(Point3d prev, Point3d current, double syvyys, double syvyysero, string prevCode, Point3d pleft, Point3d pright, string drawlayer)
    {
      Polyline pline = new Polyline();
      SoundigDB.PAmeasureRow row = dtPA.NewPAmeasureRow();

      // Start drilling draws a vertical line down to the new depth and adds no row. The depth
      // becomes AL_SYVYYS, which drawPaTable uses as the top of the first row. The text box is
      // updated as well, because prepareForDraw and save read the depth back from it.
      if (prevCode == "A")
      {
        pline.AppendVertex(prev.X, prev.Y);
        pline.AppendVertex(prev.X, current.Y);

        db.PAsounding[0].AL_TAPA = "Lk";
        db.PAsounding[0].AL_SYVYYS = syvyys;
        comboBoxTTALTapa.SelectedItem = db.PAsounding[0].AL_TAPA;
        textBoxTTALSyv.Text = db.PAsounding[0].AL_SYVYYS.ToString("F2", DigitMain.NfiAcad);

        ac1.AddEntityToDbLEX(pline, drawlayer, -1);
        return;
      }

      // An L piece detours to a fixed column 100 / XScale right of pright and then comes back. Its
      // row gets KUORMA 100 and PUOLIK −1, and drawPaTable sends rows with negative PUOLIK to that
      // same column.
      if (prevCode == "L")
      {
        pline.AppendVertex(prev.X, prev.Y);
        pline.AppendVertex(pright.X + 100.0 / XScale, prev.Y);
        pline.AppendVertex(pright.X + 100.0 / XScale, current.Y);
        pline.AppendVertex(current.X, current.Y);
        row.SYVYYS = syvyys;
        row.KUORMA = 100.0;
        row.PUOLIK = -1;
      }
      else
      {
        pline.AppendVertex(prev.X, prev.Y);
        // The horizontal step is added only when X changes, so a pick straight below prev gives a
        // two-vertex line.
        if (Math.Abs(prev.X - current.X) > 0.0) pline.AppendVertex(current.X, prev.Y);
        pline.AppendVertex(current.X, current.Y);
        // Left of pleft, the offset is a weight: gap × WeightScale, snapped by TasaPaino. With
        // WeightScale 2 and a 20-unit gap, 40 snaps to 35. Such rows are marked with PUOLIK 0.
        if (current.X < pleft.X)
        {
          double gap = pleft.X - current.X;
          double paino = TasaPaino(WeightScale * gap);

          row.SYVYYS = syvyys;
          row.KUORMA = paino;
          row.PUOLIK = 0;
        }
        else
        {
          // Right of pleft, gap is clamped to 0..100 units. The callers move in-tube picks to
          // pMiddle.X, which lies left of pright, so gap becomes 0 and the row gets PUOLIK 1 from
          // the floor below.
          double gap = current.X - pright.X;
          gap = Math.Max(0, gap);
          gap = Math.Min(gap, 100.0);
          double puolik = gap * XScale;
          
          const double mutterinPito = 0.2;
          // Scales the reading to the picked interval through the 0.2 constant. With XScale 0.5, a
          // gap of 20 and an interval of 0.40, the result is 10 × 0.40 / 0.2 = 20.
          puolik = puolik * syvyysero / mutterinPito;
          // Math.Round rounds to even by default, so 2.5 gives 2. The floor of 1 keeps PUOLIK
          // positive, which is what drawPaTable uses to tell these rows from 0 and −1 rows.
          puolik = Math.Max(Math.Round(puolik, 0), 1);

          row.SYVYYS = syvyys;
          row.KUORMA = 100.0;
          row.PUOLIK = (int)puolik;
        }
      }
      row.MAALAJI = "";
      row.KOMMENTTI = "";
      dtPA.AddPAmeasureRow(row);

      ac1.AddEntityToDbLEX(pline, drawlayer, -1);
    }

    /// <summary>
    /// Same as the normal PA piece, but every non-start piece becomes an HE row whose LYONTI comes
    /// from the offset right of pright.
    /// </summary>
    private void drawHEpiece(Point3d prev, Point3d current, double syvyys, double syvyysero, string prevCode, Point3d pleft, Point3d pright, string drawlayer)
    {
      Polyline pline = new Polyline();
      SoundigDB.HEmeasureRow row = dtHE.NewHEmeasureRow();

      if (prevCode == "A")
      {
        pline.AppendVertex(prev.X, prev.Y);
        pline.AppendVertex(prev.X, current.Y);

        db.HEsounding[0].AL_TAPA = "Lk";
        db.HEsounding[0].AL_SYVYYS = syvyys;
        comboBoxTTALTapa.SelectedItem = db.HEsounding[0].AL_TAPA;
        textBoxTTALSyv.Text = db.HEsounding[0].AL_SYVYYS.ToString("F2", DigitMain.NfiAcad);

        ac1.AddEntityToDbLEX(pline, drawlayer, -1);
        return;
      }
      else
      {
        pline.AppendVertex(prev.X, prev.Y);
        int np = 1;
        if (Math.Abs(prev.X - current.X) > 0.0)
        {
          pline.AppendVertex(current.X, prev.Y); np += 1;
        }
        pline.AppendVertex(current.X, current.Y);
        row.SYVYYS = syvyys;
        double gap = current.X - pright.X;
        gap = Math.Max(0, gap);
        gap = Math.Min(gap, 100.0);
        double lyonti = gap * XScale;

        const double mutterinPito = 0.2;
        lyonti = lyonti * syvyysero / mutterinPito;

        // LYONTI = gap × XScale × interval / 0.2, rounded half up by adding 0.5 and truncating.
        // There is no floor here, so a pick at or left of pright gives 0. Example: a gap of 12
        // with XScale 0.5 and interval 0.2 gives 6.
        row.LYONTI = (int)(lyonti + 0.5);
        row.MAALAJI = "";
        row.KOMMENTTI = "";
        dtHE.AddHEmeasureRow(row);

        ac1.AddEntityToDbLEX(pline, drawlayer, -1);
      }
    }

    /// <summary>
    /// PO reads the offset to the left of pMiddle rather than to the right of pright: gap =
    /// pMiddle.X − current.X, clamped to 0..60.
    /// </summary>
    private void drawPOpiece(Point3d prev, Point3d current, double syvyys, double syvyysero, string prevCode, Point3d pleft, Point3d pright, string drawlayer)
    {
      Polyline pline = new Polyline();
      SoundigDB.POmeasureRow row = dtPO.NewPOmeasureRow();

      // The absolute value keeps the time non-negative even when Yscale is negative. drawPoTable
      // uses the same magnitude.
      double xyscale = Math.Abs(db.SCALES[0].Yscale / 1000.0);
      if (prevCode == "A")
      {
        pline.AppendVertex(prev.X, prev.Y);
        pline.AppendVertex(prev.X, current.Y);

        db.POsounding[0].AL_TAPA = "Lk";
        db.POsounding[0].AL_SYVYYS = syvyys;
        comboBoxTTALTapa.SelectedItem = db.POsounding[0].AL_TAPA;
        textBoxTTALSyv.Text = db.POsounding[0].AL_SYVYYS.ToString("F2", DigitMain.NfiAcad);

        ac1.AddEntityToDbLEX(pline, drawlayer, -1);
        return;
      }
      else
      {
        pline.AppendVertex(prev.X, prev.Y);
        if (Math.Abs(prev.X - current.X) > 0.0) pline.AppendVertex(current.X, prev.Y);
        pline.AppendVertex(current.X, current.Y);
        row.SYVYYS = syvyys;
        double gap = pMiddle.X - current.X;
        gap = Math.Max(0, gap);
        gap = Math.Min(gap, 60.0);
        double aika = gap * xyscale;
        
        const double mutterinPito = 0.2;
        aika = aika * syvyysero / mutterinPito;

        // AIKA = gap × scale × interval / 0.2, rounded half up. Example: a gap of 30 with scale
        // 0.5 and interval 0.5 gives 15 × 0.5 / 0.2 = 37.5, which becomes 38. doDigitPO moves
        // picks right of pMiddle onto it, so those give 0.
        row.AIKA = (int)(aika + 0.5);
        row.MAALAJI = "";
        row.KOMMENTTI = "";
        dtPO.AddPOmeasureRow(row);

        ac1.AddEntityToDbLEX(pline, drawlayer, -1);
      }
    }

    /// <summary>
    /// VR draws no profile, only a horizontal tick reaching vertStroke either side at each depth.
    /// Every VR row has AIKA 0.
    /// </summary>
    private void drawVRpiece(Point3d prev, Point3d current, double syvyys, double syvyysero,string prevCode, Point3d pleft, Point3d pright, string drawlayer)
    {
      Polyline pline = new Polyline();
      SoundigDB.VRmeasureRow row = dtVR.NewVRmeasureRow();
      double vertStroke = 2.0;

      if (prevCode == "A")
      {
        pline.AppendVertex(prev.X, prev.Y);
        pline.AppendVertex(prev.X, current.Y);

        db.VRsounding[0].AL_TAPA = "Lk";
        db.VRsounding[0].AL_SYVYYS = syvyys;
        comboBoxTTALTapa.SelectedItem = db.VRsounding[0].AL_TAPA;
        textBoxTTALSyv.Text = db.VRsounding[0].AL_SYVYYS.ToString("F2", DigitMain.NfiAcad);

        ac1.AddEntityToDbLEX(pline, drawlayer, -1);

        // The start-drilling case adds a tick at its bottom as well as the vertical line, but it
        // still adds no row.
        pline = new Autodesk.AutoCAD.DatabaseServices.Polyline();
        pline.AppendVertex(prev.X - vertStroke, current.Y);
        pline.AppendVertex(prev.X + vertStroke, current.Y);
        ac1.AddEntityToDbLEX(pline, drawlayer, -1);
        return;
      }
      // Ticks are centred on pMiddle.X whatever X was picked.
      pline.AppendVertex(pMiddle.X - vertStroke, current.Y);
      pline.AppendVertex(pMiddle.X + vertStroke, current.Y);
      row.SYVYYS = syvyys;
      row.AIKA = 0;
      row.MAALAJI = "";
      row.KOMMENTTI = "";
      dtVR.AddVRmeasureRow(row);
      ac1.AddEntityToDbLEX(pline, drawlayer, -1);
    }

    /// <summary>
    /// Same as drawVRpiece, except that TR rows have no AIKA column.
    /// </summary>
    private void drawTRpiece(Point3d prev, Point3d current, double syvyys, double syvyysero, string prevCode, Point3d pleft, Point3d pright, string drawlayer)
    {
      Polyline pline = new Polyline();
      SoundigDB.TRmeasureRow row = dtTR.NewTRmeasureRow();
      double vertStroke = 2.0;

      if (prevCode == "A")
      {
        pline.AppendVertex(prev.X, prev.Y);
        pline.AppendVertex(prev.X, current.Y);

        db.TRsounding[0].AL_TAPA = "Lk";
        db.TRsounding[0].AL_SYVYYS = syvyys;
        comboBoxTTALTapa.SelectedItem = db.TRsounding[0].AL_TAPA;
        textBoxTTALSyv.Text = db.TRsounding[0].AL_SYVYYS.ToString("F2", DigitMain.NfiAcad);

        ac1.AddEntityToDbLEX(pline, drawlayer, -1);

        pline = new Autodesk.AutoCAD.DatabaseServices.Polyline();
        pline.AppendVertex(prev.X - vertStroke, current.Y);
        pline.AppendVertex(prev.X + vertStroke, current.Y);
        ac1.AddEntityToDbLEX(pline, drawlayer, -1);
        return;
      }
      pline.AppendVertex(pMiddle.X - vertStroke, current.Y);
      pline.AppendVertex(pMiddle.X + vertStroke, current.Y);
      row.SYVYYS = syvyys;
      row.MAALAJI = "";
      row.KOMMENTTI = "";
      dtTR.AddTRmeasureRow(row);
      ac1.AddEntityToDbLEX(pline, drawlayer, -1);
    }

    /// <summary>
    /// Turns two picks at one depth into the two SI values. The row is appended before drawing
    /// because the segments are drawn only once the table has an earlier row to connect from.
    /// </summary>
    private void drawSIpiece(Point3d prev, Point3d prev2, Point3d current, Point3d current2,
      double syvyys, double syvyysero, string prevCode, Point3d pleft, Point3d pright, string drawlayer)
    {
      Polyline pline = new Polyline();
      Polyline pline2 = new Polyline();
      SoundigDB.SImeasureRow row = dtSI.NewSImeasureRow();

      // Each value is the horizontal distance from siRefp times siRefScale, rounded to two
      // decimals for the row. With siRefp.X 100, siRefScale 0.5 and picks at 140 and 160,
      // LEIKKLUJH is 20.00 and LEIKKLUJ is 30.00.
      double leikkLujH = (current.X - siRefp.X) * siRefScale;
      double leikkLuj = (current2.X - siRefp.X) * siRefScale;

      row.SYVYYS = syvyys;
      row.LEIKKLUJ = Math.Round(leikkLuj, 2);
      row.LEIKKLUJH = Math.Round(leikkLujH, 2);
      row.SENSIT = 0.0;
      row.JAANNOSLUJ = 0.0;
      row.KOMMENTTI = "";
      dtSI.AddSImeasureRow(row);

      // The first row has nothing to connect to. From the second row on, one segment per curve
      // joins prev to current and prev2 to current2.
      if (dtSI.Rows.Count > 1)
      {
        pline.AppendVertex(prev.X, prev.Y);
        pline2.AppendVertex(prev2.X, prev2.Y);
        pline.AppendVertex(current.X, current.Y);
        pline2.AppendVertex(current2.X, current2.Y);

        ac1.AddEntityToDbLEX(pline, drawlayer, -1);
        ac1.AddEntityToDbLEX(pline2, drawlayer, -1);
      }
    }

    /// <summary>
    /// Rebuilds the whole PA line from a table by inverting drawPApiece for each row. It returns
    /// the last point and depth through pref and syvref, so a pick loop can carry on from there. It
    /// reads pMiddle, pleft, pright and the scales, so these must still describe the diagram picked
    /// in the new digitization.
    /// </summary>
    private void drawPaTable(SoundigDB.PAmeasureDataTable dt, string layername, ref Point3d pref, ref double syvref)
    {
      Polyline pline = new Polyline();
      double AL_syv = db.PAsounding[0].AL_SYVYYS;
      double syv = AL_syv;
      Point3d next = new Point3d(this.pMiddle.X, this.pMiddle.Y, 0.0);
      Point3d upper = new Point3d(this.pMiddle.X, this.pMiddle.Y - AL_syv / ZScale, 0.0);
      Point3d lower = new Point3d(upper.X, upper.Y, 0.0);
      Point3d previous = new Point3d(upper.X, upper.Y, 0.0);

      // With start drilling, the line begins at the tube top and runs down to AL_SYVYYS. Without
      // it, the line begins at depth 0.
      if (AL_syv > 0.0) pline.AppendVertex(next.X, next.Y);
      pline.AppendVertex(upper.X, upper.Y);

      // Rows are taken in table order, so the table must be sorted by SYVYYS. Both prepareForDraw
      // and the pick loop produce that order.
      for(int i=0; i<dt.Rows.Count; i++)
      {
        SoundigDB.PAmeasureRow row = (SoundigDB.PAmeasureRow)dt.Rows[i];
        // Interval above this row. A zero or negative interval, from duplicate or unsorted depths,
        // is raised to 0.01 so the division below stays finite.
        double tasaus = row.SYVYYS - AL_syv;
        if (tasaus < 0.01) tasaus = 0.01;
        // Chooses X by row kind. Negative PUOLIK goes to the fixed column right of pright, 0 to a
        // weight offset left of pleft, and positive to pright plus PUOLIK × 0.2 / interval /
        // XScale. Example: PUOLIK 20 with interval 0.40 and XScale 0.5 gives 20 × 0.5 / 0.5 = 20
        // units right of pright.
        if (row.PUOLIK < 0)
        {
          lower = new Point3d(pright.X + 100.0 / XScale, lower.Y, 0.0);
        }
        else if (row.PUOLIK == 0)
        {
          // Example: KUORMA 35 with WeightScale 2 lies 17.5 units left of pleft. Because TasaPaino
          // snapped the weight, this need not be the spot that was picked.
          lower = new Point3d(pleft.X - row.KUORMA / WeightScale, lower.Y, 0.0);
        }
        else
        {
          lower = new Point3d(pright.X+((double)row.PUOLIK*(0.2 /*mutterin_pito*/ /tasaus)/ XScale), lower.Y, 0.0);
        }
        syv = row.SYVYYS;
        previous = new Point3d(lower.X, pMiddle.Y - syv / ZScale, 0.0);
        // Each row adds a horizontal step at the previous depth and then a vertical run down to
        // its own depth, so the line is a staircase.
        pline.AppendVertex(lower.X, lower.Y);
        pline.AppendVertex(previous.X, previous.Y);
        upper = new Point3d(previous.X, previous.Y, 0.0);
        lower = new Point3d(upper.X, upper.Y, 0.0);
        previous = new Point3d(upper.X, upper.Y, 0.0);
        AL_syv = syv;
      }
      // With no rows, pref is the bottom of the start drilling and syvref is AL_SYVYYS.
      pref = new Point3d(previous.X, previous.Y, 0.0);
      syvref = syv;
      ac1.AddEntityToDbLEX(pline, layername, -1);
    }

    /// <summary>
    /// Inverse of drawHEpiece for every row: X = pright.X + LYONTI × 0.2 / interval / XScale. It
    /// draws the same staircase as drawPaTable and returns the last point and depth through the
    /// refs.
    /// </summary>
    private void drawHeTable(SoundigDB.HEmeasureDataTable dt, string layername, ref Point3d pref, ref double syvref)
    {
      Polyline pline = new Polyline();
      int np = 0;
      double AL_syv = db.HEsounding[0].AL_SYVYYS;
      double syv = AL_syv;
      Point3d next = new Point3d(this.pMiddle.X, this.pMiddle.Y, 0.0);
      Point3d upper = new Point3d(this.pMiddle.X, this.pMiddle.Y - AL_syv / ZScale, 0.0);
      Point3d lower = new Point3d(upper.X, upper.Y, 0.0);
      Point3d previous = new Point3d(upper.X, upper.Y, 0.0);

      if (AL_syv > 0.0)
      {
        pline.AppendVertex(next.X, next.Y); np += 1;
      }
      pline.AppendVertex(upper.X, upper.Y); np += 1;

      for (int i = 0; i < dt.Rows.Count; i++)
      {
        SoundigDB.HEmeasureRow row = (SoundigDB.HEmeasureRow)dt.Rows[i];
        double tasaus = row.SYVYYS - AL_syv;
        if (tasaus < 0.01) tasaus = 0.01;
        lower = new Point3d(pright.X + (double)row.LYONTI * (0.2 /*mutterin_pito*/ / tasaus) / XScale, lower.Y, 0.0);
        syv = row.SYVYYS;
        previous = new Point3d(lower.X, pMiddle.Y - syv / ZScale, 0.0);
        pline.AppendVertex(lower.X, lower.Y); np += 1;
        pline.AppendVertex(previous.X, previous.Y); np += 1;
        upper = new Point3d(previous.X, previous.Y, 0.0);
        lower = new Point3d(upper.X, upper.Y, 0.0);
        previous = new Point3d(upper.X, upper.Y, 0.0);
        AL_syv = syv;
      }
      pref = new Point3d(previous.X, previous.Y, 0.0);
      syvref = syv;
      ac1.AddEntityToDbLEX(pline, layername, -1);
    }

    /// <summary>
    /// Inverse of drawPOpiece: X = pMiddle.X − AIKA × 0.2 / interval / |XScale|, so longer times
    /// lie further left of the tube centre.
    /// </summary>
    private void drawPoTable(SoundigDB.POmeasureDataTable dt, string layername, ref Point3d pref, ref double syvref)
    {
      Polyline pline = new Polyline();
      double xyscale = Math.Abs(XScale);
      double AL_syv = db.POsounding[0].AL_SYVYYS;
      double syv = AL_syv;
      Point3d next = new Point3d(this.pMiddle.X, this.pMiddle.Y, 0.0);
      Point3d upper = new Point3d(this.pMiddle.X, this.pMiddle.Y - AL_syv / ZScale, 0.0);
      Point3d lower = new Point3d(upper.X, upper.Y, 0.0);
      Point3d previous = new Point3d(upper.X, upper.Y, 0.0);

      if (AL_syv > 0.0) pline.AppendVertex(next.X, next.Y);
      pline.AppendVertex(upper.X, upper.Y);

      for (int i = 0; i < dt.Rows.Count; i++)
      {
        SoundigDB.POmeasureRow row = (SoundigDB.POmeasureRow)dt.Rows[i];
        double tasaus = row.SYVYYS - AL_syv;
        if (tasaus < 0.01) tasaus = 0.01;
        lower = new Point3d(this.pMiddle.X-((double)row.AIKA * (0.2/*mutterin_pito*/ / tasaus))/xyscale, lower.Y, 0.0);
        syv = row.SYVYYS;
        previous = new Point3d(lower.X, pMiddle.Y - syv / ZScale, 0.0);

        pline.AppendVertex(lower.X, lower.Y);
        pline.AppendVertex(previous.X, previous.Y);
        upper = new Point3d(previous.X, previous.Y, 0.0);
        lower = new Point3d(upper.X, upper.Y, 0.0);
        previous = new Point3d(upper.X, upper.Y, 0.0);
        AL_syv = syv;
      }
      pref = new Point3d(previous.X, previous.Y, 0.0);
      syvref = syv;
      ac1.AddEntityToDbLEX(pline, layername, -1);
    }

    /// <summary>
    /// Draws the start-drilling line, if any, as its own polyline, then one separate tick per row
    /// at pMiddle.X. Nothing connects one row to the next.
    /// </summary>
    private void drawVrTable(SoundigDB.VRmeasureDataTable dt, string layername, ref Autodesk.AutoCAD.Geometry.Point3d pref, ref double syvref)
    {
      double vertStroke = 2.0;
      Polyline pline = new Polyline();
      int np = 0;
      double AL_syv = db.VRsounding[0].AL_SYVYYS;
      double syv = AL_syv;
      Point3d next = new Point3d(this.pMiddle.X, this.pMiddle.Y, 0.0);
      Point3d upper = new Point3d(this.pMiddle.X, this.pMiddle.Y - AL_syv / ZScale, 0.0);
      Point3d lower = new Point3d(upper.X, upper.Y, 0.0);
      Point3d previous = new Point3d(upper.X, upper.Y, 0.0);

      if (AL_syv > 0.0)
      {
        pline.AppendVertex(next.X, next.Y); np += 1;
        pline.AppendVertex(upper.X, upper.Y);
        ac1.AddEntityToDbLEX(pline, layername, -1);
      }

      for (int i = 0; i < dt.Rows.Count; i++)
      {
        pline = new Autodesk.AutoCAD.DatabaseServices.Polyline();
        SoundigDB.VRmeasureRow row = (SoundigDB.VRmeasureRow)dt.Rows[i];
        syv = row.SYVYYS;
        previous = new Point3d(this.pMiddle.X, pMiddle.Y - syv / ZScale, 0.0);
        lower = new Point3d(previous.X + vertStroke, previous.Y, 0.0);
        previous = new Point3d(previous.X - vertStroke, previous.Y, 0.0);

        pline.AppendVertex(previous.X, previous.Y);
        pline.AppendVertex(lower.X, lower.Y);
        ac1.AddEntityToDbLEX(pline, layername, -1);
      }
      // pref is the tube centre at the last tick's depth. With no rows it is the start-drilling
      // bottom, because lower still holds upper.
      pref = new Point3d(this.pMiddle.X, lower.Y, 0.0);
      syvref = syv;
    }

    /// <summary>
    /// Same as drawVrTable for TR rows. The refs come from the last tick, moved back to pMiddle.X.
    /// </summary>
    private void drawTRTable(SoundigDB.TRmeasureDataTable dt, string layername, ref Autodesk.AutoCAD.Geometry.Point3d pref, ref double syvref)
    {
      double vertStroke = 2.0;
      Polyline pline = new Autodesk.AutoCAD.DatabaseServices.Polyline();
      double AL_syv = db.TRsounding[0].AL_SYVYYS;
      double syv = AL_syv;
      Point3d next = new Point3d(this.pMiddle.X, this.pMiddle.Y, 0.0);
      Point3d upper = new Point3d(this.pMiddle.X, this.pMiddle.Y - AL_syv / ZScale, 0.0);
      Point3d lower = new Point3d(upper.X, upper.Y, 0.0);
      Point3d previous = new Point3d(upper.X, upper.Y, 0.0);

      if (AL_syv > 0.0)
      {
        pline.AppendVertex(next.X, next.Y);
        pline.AppendVertex(upper.X, upper.Y);
        ac1.AddEntityToDbLEX(pline, layername, -1);
      }

      for (int i = 0; i < dt.Rows.Count; i++)
      {
        pline = new Autodesk.AutoCAD.DatabaseServices.Polyline();
        SoundigDB.TRmeasureRow row = (SoundigDB.TRmeasureRow)dt.Rows[i];
        syv = row.SYVYYS;
        lower = new Point3d(this.pMiddle.X, pMiddle.Y - syv / ZScale, 0.0);
        previous = new Point3d(lower.X + vertStroke, lower.Y, 0.0);
        lower = new Point3d(lower.X - vertStroke, lower.Y, 0.0);

        pline.AppendVertex(lower.X, lower.Y);
        pline.AppendVertex(previous.X, previous.Y);
        ac1.AddEntityToDbLEX(pline, layername, -1);
      }
      pref = new Point3d(this.pMiddle.X, previous.Y, 0.0);
      syvref = syv;
    }

    /// <summary>
    /// Builds both SI curves from scratch, one vertex per row at X = siRefp.X + value / siRefScale,
    /// and returns the last point of each curve and the last depth. With an empty table both points
    /// stay at the origin and syvref is 0, which the pick loop then uses as the previous depth.
    /// </summary>
    private void drawSITable(SoundigDB.SImeasureDataTable dt, string layername,
      ref Point3d pref, ref Point3d pref2, ref double syvref)
    {
      Polyline pline = new Autodesk.AutoCAD.DatabaseServices.Polyline();
      Polyline pline2 = new Autodesk.AutoCAD.DatabaseServices.Polyline();
      double lineWidth = PolylineWidth * 0.7;

      Point3d pItem = new Point3d();
      Point3d pItem2 = new Point3d();
      double syv = 0.0;

      for (int i = 0; i < dt.Rows.Count; i++)
      {
        SoundigDB.SImeasureRow row = (SoundigDB.SImeasureRow)dt.Rows[i];
        syv = row.SYVYYS;
        double leikkLujH = row.LEIKKLUJH;
        double leikkLuj = row.LEIKKLUJ;
        pItem = new Point3d(siRefp.X + leikkLujH / siRefScale, this.pMiddle.Y - syv / ZScale, 0.0);
        pItem2 = new Point3d(siRefp.X + leikkLuj / siRefScale, pItem.Y, 0.0);
        pline.AppendVertex(pItem.X, pItem.Y, lineWidth);
        pline2.AppendVertex(pItem2.X, pItem2.Y, lineWidth);
      }
      ac1.AddEntityToDbLEX(pline, layername, -1);
      ac1.AddEntityToDbLEX(pline2, layername, -1);
      pref = new Point3d(pItem.X, pItem.Y, 0.0);
      pref2 = new Point3d(pItem2.X, pItem2.Y, 0.0);
      syvref = syv;
    }

    /// <summary>
    /// Brings the working table for TT into line with the db table. It reads the start-drilling
    /// depth from the text box, accepting a comma as the decimal mark, stores it in the sounding
    /// row, and copies the db rows sorted by SYVYYS ascending. Null cells in the db rows are filled
    /// with defaults before copying, so the db rows change too. Callers run it before clearing the
    /// db table, because after that the copy is the only place the rows survive.
    /// </summary>
    private void prepareForDraw()
    {
      // Text that cannot be parsed makes double.Parse throw before any table is touched.
      double AL_syv = double.Parse(textBoxTTALSyv.Text.Replace(',', '.'), DigitMain.NfiAcad);
      switch (TT)
      {
        case "PA":
          dtPA.Clear();
          db.PAsounding[0].AL_SYVYYS = AL_syv;
          // Select with an empty filter returns every row, here ordered by depth, which the
          // draw…Table methods and their interval arithmetic need.
          var PArows = (SoundigDB.PAmeasureRow[])db.PAmeasure.Select("", "SYVYYS ASC");
          foreach (SoundigDB.PAmeasureRow row in PArows)
          {
            SoundigDB.PAmeasureRow rowN = (SoundigDB.PAmeasureRow)dtPA.NewPAmeasureRow();
            rowN.SYVYYS = row.SYVYYS;
            // Defaults for missing values: KUORMA 100, PUOLIK 1 (a positive count), MAALAJI a
            // single space and KOMMENTTI empty.
            if (row.IsKUORMANull()) row.KUORMA = 100.0;
            rowN.KUORMA = row.KUORMA;
            if (row.IsPUOLIKNull()) row.PUOLIK = 1;
            rowN.PUOLIK = row.PUOLIK;
            if (row.IsMAALAJINull()) row.MAALAJI = " ";
            rowN.MAALAJI = row.MAALAJI;
            if (row.IsKOMMENTTINull()) row.KOMMENTTI = "";
            rowN.KOMMENTTI = row.KOMMENTTI;
            dtPA.AddPAmeasureRow(rowN);
          }
          break;
        case "HE":
          dtHE.Clear();
          db.HEsounding[0].AL_SYVYYS = AL_syv;
          var HErows = (SoundigDB.HEmeasureRow[])db.HEmeasure.Select("", "SYVYYS ASC");
          foreach (SoundigDB.HEmeasureRow row in HErows)
          {
            SoundigDB.HEmeasureRow rowN = (SoundigDB.HEmeasureRow)dtHE.NewHEmeasureRow();
            rowN.SYVYYS = row.SYVYYS;
            if (row.IsLYONTINull()) row.LYONTI = 1;
            rowN.LYONTI = row.LYONTI;
            if (row.IsMAALAJINull()) row.MAALAJI = " ";
            rowN.MAALAJI = row.MAALAJI;
            if (row.IsKOMMENTTINull()) row.KOMMENTTI = "";
            rowN.KOMMENTTI = row.KOMMENTTI;
            dtHE.AddHEmeasureRow(rowN);
          }
          break;
        case "PO":
          dtPO.Clear();
          db.POsounding[0].AL_SYVYYS = AL_syv;
          var POrows = (SoundigDB.POmeasureRow[])db.POmeasure.Select("", "SYVYYS ASC");
          foreach (SoundigDB.POmeasureRow row in POrows)
          {
            SoundigDB.POmeasureRow rowN = (SoundigDB.POmeasureRow)dtPO.NewPOmeasureRow();
            rowN.SYVYYS = row.SYVYYS;
            if (row.IsAIKANull()) row.AIKA = 0;
            rowN.AIKA = row.AIKA;
            if (row.IsMAALAJINull()) row.MAALAJI = " ";
            rowN.MAALAJI = row.MAALAJI;
            if (row.IsKOMMENTTINull()) row.KOMMENTTI = "";
            rowN.KOMMENTTI = row.KOMMENTTI;
            dtPO.AddPOmeasureRow(rowN);
          }
          break;
        case "VR":
          dtVR.Clear();
          db.VRsounding[0].AL_SYVYYS = AL_syv;
          var VRrows = (SoundigDB.VRmeasureRow[])db.VRmeasure.Select("", "SYVYYS ASC");
          foreach (SoundigDB.VRmeasureRow row in VRrows)
          {
            SoundigDB.VRmeasureRow rowN = (SoundigDB.VRmeasureRow)dtVR.NewVRmeasureRow();
            rowN.SYVYYS = row.SYVYYS;
            if (row.IsAIKANull()) row.AIKA = 0;
            // VR copies always carry AIKA 0, whatever the db row holds.
            rowN.AIKA = 0;
            if (row.IsMAALAJINull()) row.MAALAJI = " ";
            rowN.MAALAJI = row.MAALAJI;
            if (row.IsKOMMENTTINull()) row.KOMMENTTI = "";
            rowN.KOMMENTTI = row.KOMMENTTI;
            dtVR.AddVRmeasureRow(rowN);
          }
          break;
        case "TR":
          dtTR.Clear();
          db.TRsounding[0].AL_SYVYYS = AL_syv;
          var TRrows = (SoundigDB.TRmeasureRow[])db.TRmeasure.Select("", "SYVYYS ASC");
          foreach (SoundigDB.TRmeasureRow row in TRrows)
          {
            SoundigDB.TRmeasureRow rowN = (SoundigDB.TRmeasureRow)dtTR.NewTRmeasureRow();
            rowN.SYVYYS = row.SYVYYS;
            if (row.IsMAALAJINull()) row.MAALAJI = " ";
            rowN.MAALAJI = row.MAALAJI;
            if (row.IsKOMMENTTINull()) row.KOMMENTTI = "";
            rowN.KOMMENTTI = row.KOMMENTTI;
            dtTR.AddTRmeasureRow(rowN);
          }
          break;
        case "SI":
          dtSI.Clear();
          db.SIsounding[0].AL_SYVYYS = AL_syv;
          var SIrows = (SoundigDB.SImeasureRow[])db.SImeasure.Select("", "SYVYYS ASC");
          foreach (SoundigDB.SImeasureRow row in SIrows)
          {
            SoundigDB.SImeasureRow rowN = (SoundigDB.SImeasureRow)dtSI.NewSImeasureRow();
            rowN.SYVYYS = row.SYVYYS;
            if (row.IsNull("LEIKKLUJH")) row.LEIKKLUJH = 0.0;
            rowN.LEIKKLUJH = row.LEIKKLUJH;
            // A missing LEIKKLUJ takes the LEIKKLUJH value, after that one has been defaulted to
            // 0, so for that row both curves share a point.
            if (row.IsNull("LEIKKLUJ")) row.LEIKKLUJ = row.LEIKKLUJH;
            rowN.LEIKKLUJ = row.LEIKKLUJ;
            if (row.IsNull("SENSIT")) row.SENSIT = 0.0;
            rowN.SENSIT = row.SENSIT;
            if (row.IsNull("JAANNOSLUJ")) row.JAANNOSLUJ = 0.0;
            rowN.JAANNOSLUJ = row.JAANNOSLUJ;
            if (row.IsKOMMENTTINull()) row.KOMMENTTI = "";
            rowN.KOMMENTTI = row.KOMMENTTI;
            dtSI.AddSImeasureRow(rowN);
          }
          break;
        default:
          break;
      }
    }

    /// <summary>
    /// Runs one PA pick session. With isNewDigit true it clears the db rows and start-drilling
    /// fields, asks for the tube edges and the end of the weight scale, and starts at the tube top.
    /// With false it copies the db rows into dtPA, clears db.PAmeasure and redraws dtPA, so picking
    /// continues below the last row. db.PAmeasure gets rows back only in the copy after the loop.
    /// </summary>
    private void doDigitPA(bool isNewDigit)
    {
      this.dtPA.Clear();
      if (isNewDigit)
      {
        db.PAmeasure.Clear();
        db.PAsounding[0].AL_TAPA = "Lk";
        db.PAsounding[0].AL_SYVYYS = 0.0;
        db.PAsounding[0].AL_MAALAJI = " ";
        comboBoxTTALTapa.SelectedItem = db.PAsounding[0].AL_TAPA;
        comboBoxTTALMaalaji.SelectedIndex = 0;
        textBoxTTALSyv.Text = db.PAsounding[0].AL_SYVYYS.ToString("F2", DigitMain.NfiAcad);
        ac1.Redraw();
      }
      else
      {
        prepareForDraw();

        db.PAmeasure.Clear();
      }
      // Parent row passed to AddPAmeasureRow when the working rows are stored.
      SoundigDB.PAsoundingRow dbrow = db.PAsounding[0];
      using (new WindowsFormHideHelper(this))
      {
        Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
        // The document lock is taken before any entity is added. SetForegroundWindow moves focus
        // to the AutoCAD window so the picks can start there.
        DocumentLock tmpDocLock = doc.LockDocument();
        PAmeasure.SetForegroundWindow((int)doc.Window.Handle);
        using (tmpDocLock)
        {
          string trend = string.Empty;
          double depth = 0.0;
          double prevDepth = 0.0;

          bool reDraw = true;
          string prevStatus = "";
          bool first = true;
          PromptPointOptions ppo = new PromptPointOptions("");
          // EraseFromLayer is called on DigitLayerTmp, DigitTTLayer and DigitDepthRow before
          // anything is drawn in this session.
          ac1.EraseFromLayer("DigitLayerTmp");
          ac1.EraseFromLayer("DigitTTLayer");
          ac1.EraseFromLayer("DigitDepthRow");
          if (isNewDigit)
          {
            // A cancelled edge pick returns at once, and the db rows cleared above stay cleared.
            if (!GetTubeTop("", ref pright, ref pleft)) return;
            Point3d pScale = new Point3d();
            PromptPointOptions pp2 = new PromptPointOptions("\nOsoita painoasteikon loppupiste: ");
            string s = string.Empty;
            if (!ac1.PickPoint(pp2, ref pScale, ref s)) return;
            // The scale end is picked left of pleft, and the distance between the two counts as
            // 100 weight units. With pleft.X 200 and the end at 150, WeightScale is 100 / 50 = 2,
            // stored rounded to thousandths.
            WeightScale = 100 / (pleft.X - pScale.X);

            
            depth = pright.X - pleft.X;
            // Tube centre X is rounded to 3 decimals and Y is taken from the right-edge pick
            // rounded to 2. Every depth is measured down from this Y.
            pMiddle = new Point3d((Math.Round(pright.X - depth / 2.0, 3)), Math.Round(pright.Y, 2), 0.0);
            pPrev = pMiddle;
            prevDepth = 0.0;
            reDraw = true;
            prevStatus = "";
            first = true;
          }
          else
          {
            first = false;
            // Redraws the copied rows and sets pPrev and prevDepth to the last row, so the next
            // pick must be deeper than it.
            drawPaTable(dtPA, "DigitLayerTmp", ref pPrev, ref prevDepth);
          }

          while (reDraw)
          {
            Point3d pnt = new Point3d();
            // If PickDepthPoint returns false, the loop ends the same way as the X keyword, and
            // the rows picked so far still go through the copy below.
            if (!ac1.PickDepthPoint("<U>ndo, <L>yönti tai e<X>it", "UuXxLl", first, pPrev, ref pnt, ref trend, false)) break;
            if (trend == "U")
            {
              // Undo needs more than one row, so the first row cannot be undone. Delete on a newly
              // added row removes it from Rows, and drawPaTable then resets pPrev and prevDepth to
              // the new last row.
              if (dtPA.Rows.Count > 1)
              {
                ac1.EraseFromLayer("DigitLayerTmp");
                dtPA.Rows[dtPA.Rows.Count - 1].Delete();
                drawPaTable(dtPA, "DigitLayerTmp", ref pPrev, ref prevDepth);
              }
            }
            else if (trend == "X")
            {
              break;
            }
            else if (trend == "L")
            {
              // L only flags the next pick. No row is added until a point is picked.
              prevStatus = "L";
            }
            else
            {
              // The depth is rounded to two decimals and the point is moved to exactly that depth,
              // so the drawn line and SYVYYS agree. Example: with ZScale 0.1, a pick 23.47 units
              // below pMiddle gives 2.347, which rounds to 2.35, and Y is reset to 23.5 units
              // below.
              pnt = new Point3d(Math.Round(pnt.X, 3), pnt.Y, 0.0);
              depth = (pMiddle.Y - pnt.Y) * ZScale;
              depth = Math.Round(depth, 2);
              pnt = new Point3d(pnt.X, pMiddle.Y - depth / ZScale, 0.0);

              // Picks less than 0.009 deeper than the previous depth are rejected with a message,
              // and the loop asks again.
              double? diff = GetDepthDiff(ref depth, prevDepth);
              if (!diff.HasValue) continue;

              // Inside the tube (pleft ≤ X < pright) the point moves to the centre. If it is the
              // first accepted pick, it marks start drilling instead of making a row.
              if ((pnt.X >= pleft.X) && (pnt.X < pright.X))
              {
                pnt = new Point3d(pMiddle.X, pnt.Y, 0.0);
                if (first) prevStatus = "A";
              }

              drawPApiece(pPrev, pnt, depth, diff.Value, prevStatus, pleft, pright, "DigitLayerTmp");
              prevStatus = "";
              first = false;
              // pPrev and prevDepth advance after every drawn piece, including a start-drilling
              // piece, so the first row must lie deeper than the start drilling.
              prevDepth = depth;
              pPrev = pnt;
            }
          }
          // Rows are stored only when there is more than one, or a single row deeper than 0.05.
          // Otherwise db.PAmeasure stays empty, because it was cleared before the loop.
          if ((dtPA.Rows.Count > 1) || ((dtPA.Rows.Count > 0) && (dtPA[0].SYVYYS > 0.05)))
          {
            for (int i = 0; i < dtPA.Rows.Count; i++)
            {
              db.PAmeasure.AddPAmeasureRow(dtPA[i].SYVYYS, dtPA[i].KUORMA, dtPA[i].PUOLIK, dtPA[i].MAALAJI, dtPA[i].KOMMENTTI, dbrow);
            }
            ac1.EraseFromLayer("DigitLayerTmp");
            // The final line is drawn from db.PAmeasure on DigitTTLayer, so it shows exactly what
            // was stored.
            drawPaTable(db.PAmeasure, "DigitTTLayer", ref pPrev, ref prevDepth);
          }

        }
      }
      // The grid shows rows in this view order, and showTTSoilLevel reads the row above as the
      // previous depth.
      db.PAmeasure.DefaultView.Sort = "SYVYYS ASC";
      ac1.WriteMessage("\n");
    }

    /// <summary>
    /// Same session as doDigitPA for HE, without the weight scale or the L keyword. Every non-start
    /// pick becomes an HE row.
    /// </summary>
    private void doDigitHE(bool isNewDigit)
    {
      this.dtHE.Clear();
      if (isNewDigit)
      {
        db.HEmeasure.Clear();
        db.HEsounding[0].AL_TAPA = "Lk";
        db.HEsounding[0].AL_SYVYYS = 0.0;
        db.HEsounding[0].AL_MAALAJI = " ";
        comboBoxTTALTapa.SelectedItem = db.HEsounding[0].AL_TAPA;
        comboBoxTTALMaalaji.SelectedIndex = 0;
        textBoxTTALSyv.Text = db.HEsounding[0].AL_SYVYYS.ToString("F2", DigitMain.NfiAcad);
        ac1.Redraw();
      }
      else
      {
        prepareForDraw();

        db.HEmeasure.Clear();
      }
      SoundigDB.HEsoundingRow dbrow = db.HEsounding[0];
      using (new WindowsFormHideHelper(this))
      {
        Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
        DocumentLock tmpDocLock = doc.LockDocument();
        PAmeasure.SetForegroundWindow((int)doc.Window.Handle);
        using (tmpDocLock)
        {
          string trend = string.Empty;
          double depth = 0.0;
          double prevDepth = 0.0;

          bool reDraw = true;
          string prevStatus = "";
          bool first = true;
          var ppo = new PromptPointOptions("");
          ac1.EraseFromLayer("DigitLayerTmp");
          ac1.EraseFromLayer("DigitTTLayer");
          ac1.EraseFromLayer("DigitDepthRow");
          if (isNewDigit)
          {
            if (!GetTubeTop("heijari", ref pright, ref pleft)) return;
            
            depth = pright.X - pleft.X;
            pMiddle = new Point3d((Math.Round(pright.X - depth / 2.0, 3)), Math.Round(pright.Y, 2), 0.0);
            pPrev = pMiddle;
            prevDepth = 0.0;
            reDraw = true;
            prevStatus = "";
          }
          else
          {
            first = false;
            drawHeTable(dtHE, "DigitLayerTmp", ref pPrev, ref prevDepth);
          }

          while (reDraw)
          {
            Point3d pnt = new Point3d();
            if (!ac1.PickDepthPoint("<U>ndo, tai e<X>it", "UuXx", first, pPrev, ref pnt, ref trend, false)) break;
            if (trend == "U")
            {
              if (dtHE.Rows.Count > 1)
              {
                ac1.EraseFromLayer("DigitLayerTmp");
                dtHE.Rows[dtHE.Rows.Count - 1].Delete();
                drawHeTable(dtHE, "DigitLayerTmp", ref pPrev, ref prevDepth);
              }
            }
            else if (trend == "X")
            {
              break;
            }
            else
            {
              pnt = new Point3d(Math.Round(pnt.X, 3), pnt.Y, 0.0);
              depth = (pMiddle.Y - pnt.Y) * ZScale;
              depth = Math.Round(depth, 2);
              pnt = new Point3d(pnt.X, pMiddle.Y - depth / ZScale, 0.0);

              double? diff = GetDepthDiff(ref depth, prevDepth);
              if (!diff.HasValue) continue;

              if ((pnt.X >= pleft.X) && (pnt.X < pright.X))
              {
                pnt = new Point3d(pMiddle.X, pnt.Y, 0.0);
                if (first) prevStatus = "A";
              }

              drawHEpiece(pPrev, pnt, depth, diff.Value, prevStatus, pleft, pright, "DigitLayerTmp");
              prevStatus = "";
              first = false;
              prevDepth = depth;
              pPrev = pnt;
            }
          }
          if ((dtHE.Rows.Count > 1) || ((dtHE.Rows.Count > 0) && (dtHE[0].SYVYYS > 0.05)))
          {
            for (int i = 0; i < dtHE.Rows.Count; i++)
            {
              db.HEmeasure.AddHEmeasureRow(dtHE[i].SYVYYS, dtHE[i].LYONTI, dtHE[i].MAALAJI, dtHE[i].KOMMENTTI, dbrow);
            }
            ac1.EraseFromLayer("DigitLayerTmp");
            drawHeTable(db.HEmeasure, "DigitTTLayer", ref pPrev, ref prevDepth);
          }

        }
      }
      db.HEmeasure.DefaultView.Sort = "SYVYYS ASC";
      ac1.WriteMessage("\n");
    }

    /// <summary>
    /// Same session for PO, but the offset is read to the left of the tube centre, so the
    /// start-drilling test differs.
    /// </summary>
    private void doDigitPO(bool isNewDigit)
    {
      this.dtPO.Clear();
      if (isNewDigit)
      {
        db.POmeasure.Clear();
        db.POsounding[0].AL_TAPA = "Lk";
        db.POsounding[0].AL_SYVYYS = 0.0;
        db.POsounding[0].AL_MAALAJI = " ";
        comboBoxTTALTapa.SelectedItem = db.POsounding[0].AL_TAPA;
        comboBoxTTALMaalaji.SelectedIndex = 0;
        textBoxTTALSyv.Text = db.POsounding[0].AL_SYVYYS.ToString("F2", DigitMain.NfiAcad);
        ac1.Redraw();
      }
      else
      {
        prepareForDraw();

        db.POmeasure.Clear();
      }
      SoundigDB.POsoundingRow dbrow = db.POsounding[0];
      using (new WindowsFormHideHelper(this))
      {
        Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
        DocumentLock tmpDocLock = doc.LockDocument();
        PAmeasure.SetForegroundWindow((int)doc.Window.Handle);
        using (tmpDocLock)
        {
          string trend = string.Empty;
          double depth = 0.0;
          double prevDepth = 0.0;

          bool reDraw = true;
          string prevStatus = "";
          bool first = true;
          var ppo = new PromptPointOptions("");
          ac1.EraseFromLayer("DigitLayerTmp");
          ac1.EraseFromLayer("DigitTTLayer");
          ac1.EraseFromLayer("DigitDepthRow");
          if (isNewDigit)
          {
            if (!GetTubeTop("porakone", ref pright, ref pleft)) return;
            
            depth = pright.X - pleft.X;
            pMiddle = new Point3d((Math.Round(pright.X - depth / 2.0, 3)), Math.Round(pright.Y, 2), 0.0);
            pPrev = pMiddle;
            prevDepth = 0.0;
            reDraw = true;
            prevStatus = "";
            first = true;
          }
          else
          {
            first = false;
            drawPoTable(dtPO, "DigitLayerTmp", ref pPrev, ref prevDepth);
          }

          while (reDraw)
          {
            Point3d pnt = new Point3d();
            if (!ac1.PickDepthPoint("<U>ndo, tai e<X>it", "UuXx", first, pPrev, ref pnt, ref trend, true)) break;
            if (trend == "U")
            {
              if (dtPO.Rows.Count > 1)
              {
                ac1.EraseFromLayer("DigitLayerTmp");
                dtPO.Rows[dtPO.Rows.Count - 1].Delete();
                drawPoTable(dtPO, "DigitLayerTmp", ref pPrev, ref prevDepth);
              }
            }
            else if (trend == "X")
            {
              break;
            }
            else
            {
              pnt = new Point3d(Math.Round(pnt.X, 3), pnt.Y, 0.0);
              depth = (pMiddle.Y - pnt.Y) * ZScale;
              // Prints the unrounded depth to three decimals before it is rounded to two.
              ac1.WriteMessage("\nSYVYYS: " + depth.ToString("F3", DigitMain.NfiAcad));
              depth = Math.Round(depth, 2);
              pnt = new Point3d(pnt.X, pMiddle.Y - depth / ZScale, 0.0);

              double? diff = GetDepthDiff(ref depth, prevDepth);

              if (!diff.HasValue) continue;

              // Any pick at or right of pMiddle moves onto the centre and gives AIKA 0. Only a
              // first pick right of pright marks start drilling; a first pick between the centre
              // and pright becomes an ordinary row.
              if (pnt.X >= pMiddle.X)
              {
                double x = pnt.X;
                pnt = new Point3d(pMiddle.X, pnt.Y, 0.0);
                if (first && (x > pright.X)) prevStatus = "A";
              }
              
              drawPOpiece(pPrev, pnt, depth, diff.Value, prevStatus, pleft, pright, "DigitLayerTmp");
              prevStatus = "";
              first = false;
              prevDepth = depth;
              pPrev = pnt;
            }
          }
          if ((dtPO.Rows.Count > 1) || ((dtPO.Rows.Count > 0) && (dtPO[0].SYVYYS > 0.05)))
          {
            for (int i = 0; i < dtPO.Rows.Count; i++)
            {
              db.POmeasure.AddPOmeasureRow(dtPO[i].SYVYYS, dtPO[i].AIKA, dtPO[i].MAALAJI, dtPO[i].KOMMENTTI, dbrow);
            }
            ac1.EraseFromLayer("DigitLayerTmp");
            drawPoTable(db.POmeasure, "DigitTTLayer", ref pPrev, ref prevDepth);
          }

        }
      }
      db.POmeasure.DefaultView.Sort = "SYVYYS ASC";
      ac1.WriteMessage("\n");
    }

    /// <summary>
    /// VR session. It prompts through doPromptPointOptions and PickPoint instead of PickDepthPoint.
    /// </summary>
    private void doDigitVR(bool isNewDigit)
    {
      this.dtVR.Clear();
      if (isNewDigit)
      {
        db.VRmeasure.Clear();
        db.VRsounding[0].AL_TAPA = "Lk";
        db.VRsounding[0].AL_SYVYYS = 0.0;
        db.VRsounding[0].AL_MAALAJI = " ";
        comboBoxTTALTapa.SelectedItem = db.VRsounding[0].AL_TAPA;
        comboBoxTTALMaalaji.SelectedIndex = 0;
        textBoxTTALSyv.Text = db.VRsounding[0].AL_SYVYYS.ToString("F2", DigitMain.NfiAcad);
        ac1.Redraw();
      }
      else
      {
        prepareForDraw();

        db.VRmeasure.Clear();
      }
      SoundigDB.VRsoundingRow dbrow = db.VRsounding[0];
      using (new WindowsFormHideHelper(this))
      {
        Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
        DocumentLock tmpDocLock = doc.LockDocument();
        PAmeasure.SetForegroundWindow((int)doc.Window.Handle);
        using (tmpDocLock)
        {
          string trend = string.Empty;
          double depth = 0.0;
          double prevDepth = 0.0;

          bool reDraw = true;
          string prevStatus = "";
          bool first = true;
          PromptPointOptions ppo = new PromptPointOptions("");
          ac1.EraseFromLayer("DigitLayerTmp");
          ac1.EraseFromLayer("DigitTTLayer");
          ac1.EraseFromLayer("DigitDepthRow");
          if (isNewDigit)
          {
            if (!GetTubeTop("(vr)lyöntikairaus", ref pright, ref pleft)) return;
            
            depth = pright.X - pleft.X;
            pMiddle = new Point3d((Math.Round(pright.X - depth / 2.0, 3)), Math.Round(pright.Y, 2), 0.0);
            pPrev = pMiddle;
            prevDepth = 0.0;
            reDraw = true;
            prevStatus = "";
            first = true;
          }
          else
          {
            first = false;
            drawVrTable(dtVR, "DigitLayerTmp", ref pPrev, ref prevDepth);
          }

          while (reDraw)
          {
            Point3d pnt = new Point3d();
            if (first) ac1.WriteMessage("\nAlkukairaus osoitetaan putken sisältä.");
            ppo = ac1.doPromptPointOptions("\nOsoita seuraava maalajin raja, <U>ndo, tai e<X>it: ", "UuXx", false, pPrev, true);
            if (!ac1.PickPoint(ppo, ref pnt, ref trend)) break;
            if (trend == "U")
            {
              if (dtVR.Rows.Count > 1)
              {
                ac1.EraseFromLayer("DigitLayerTmp");
                dtVR.Rows[dtVR.Rows.Count - 1].Delete();
                drawVrTable(dtVR, "DigitLayerTmp", ref pPrev, ref prevDepth);
              }
            }
            else if (trend == "X")
            {
              break;
            }
            else
            {
              pnt = new Point3d(Math.Round(pnt.X, 3), pnt.Y, 0.0);
              depth = (pMiddle.Y - pnt.Y) * ZScale;
              ac1.WriteMessage("\nSYVYYS: " + depth.ToString("F3", DigitMain.NfiAcad));
              depth = Math.Round(depth, 2);
              pnt = new Point3d(pnt.X, pMiddle.Y - depth / ZScale, 0.0);

              double? diff = GetDepthDiff(ref depth, prevDepth);

              if (!diff.HasValue) continue;

              // Here the in-tube test is strict on both sides, so a pick exactly on pleft does not
              // count as inside.
              if ((pnt.X > pleft.X) && (pnt.X < pright.X))
              {
                pnt = new Point3d(pMiddle.X, pnt.Y, 0.0);
                if (first) prevStatus = "A";
              }

              drawVRpiece(pPrev, pnt, depth, diff.Value, prevStatus, pleft, pright, "DigitLayerTmp");
              prevStatus = "";
              first = false;
              prevDepth = depth;
              pPrev = pnt;
            }
          }
          if ((dtVR.Rows.Count > 1) || ((dtVR.Rows.Count > 0) && (dtVR[0].SYVYYS > 0.05)))
          {
            for (int i = 0; i < dtVR.Rows.Count; i++)
            {
              db.VRmeasure.AddVRmeasureRow(dtVR[i].SYVYYS, dtVR[i].AIKA, dtVR[i].MAALAJI, dtVR[i].KOMMENTTI, dbrow);
            }
            ac1.EraseFromLayer("DigitLayerTmp");
            drawVrTable(db.VRmeasure, "DigitTTLayer", ref pPrev, ref prevDepth);
          }

        }
      }
      db.VRmeasure.DefaultView.Sort = "SYVYYS ASC";
      ac1.WriteMessage("\n");
    }

    /// <summary>
    /// TR session, in which the X of every accepted pick is discarded.
    /// </summary>
    private void doDigitTR(bool isNewDigit)
    {
      this.dtTR.Clear();
      if (isNewDigit)
      {
        db.TRmeasure.Clear();
        db.TRsounding[0].AL_TAPA = "Lk";
        db.TRsounding[0].AL_SYVYYS = 0.0;
        db.TRsounding[0].AL_MAALAJI = " ";
        comboBoxTTALTapa.SelectedItem = db.TRsounding[0].AL_TAPA;
        comboBoxTTALMaalaji.SelectedIndex = 0;
        textBoxTTALSyv.Text = db.TRsounding[0].AL_SYVYYS.ToString("F2", DigitMain.NfiAcad);
        ac1.Redraw();
      }
      else
      {
        prepareForDraw();

        db.TRmeasure.Clear();
      }
      SoundigDB.TRsoundingRow dbrow = db.TRsounding[0];
      using (new WindowsFormHideHelper(this))
      {
        Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
        DocumentLock tmpDocLock = doc.LockDocument();
        PAmeasure.SetForegroundWindow((int)doc.Window.Handle);
        using (tmpDocLock)
        {
          string trend = string.Empty;
          double depth = 0.0;
          double prevDepth = 0.0;

          bool reDraw = true;
          string prevStatus = "";
          bool first = true;
          PromptPointOptions ppo = new PromptPointOptions("");
          ac1.EraseFromLayer("DigitLayerTmp");
          ac1.EraseFromLayer("DigitTTLayer");
          ac1.EraseFromLayer("DigitDepthRow");
          if (isNewDigit)
          {
            if (!GetTubeTop("täry", ref pright, ref pleft)) return;
            
            depth = pright.X - pleft.X;
            pMiddle = new Point3d((Math.Round(pright.X - depth / 2.0, 3)), Math.Round(pright.Y, 2), 0.0);
            pPrev = pMiddle;
            prevDepth = 0.0;
            reDraw = true;
            prevStatus = "";
            first = true;
          }
          else
          {
            first = false;
            drawTRTable(dtTR, "DigitLayerTmp", ref pPrev, ref prevDepth);
          }

          while (reDraw)
          {
            Point3d pnt = new Point3d();
            ppo = ac1.doPromptPointOptions("\nOsoita seuraavan syvyys, <U>ndo, tai e<X>it: ", "UuXx", false, pPrev, true);
            if (!ac1.PickPoint(ppo, ref pnt, ref trend)) break;
            if (trend == "U")
            {
              if (dtTR.Rows.Count > 1)
              {
                ac1.EraseFromLayer("DigitLayerTmp");
                dtTR.Rows[dtTR.Rows.Count - 1].Delete();
                drawTRTable(dtTR, "DigitLayerTmp", ref pPrev, ref prevDepth);
              }
            }
            else if (trend == "X")
            {
              break;
            }
            else
            {
              pnt = new Point3d(Math.Round(pnt.X, 3), pnt.Y, 0.0);
              depth = (pMiddle.Y - pnt.Y) * ZScale;
              depth = Math.Round(depth, 2);
              pnt = new Point3d(pnt.X, pMiddle.Y - depth / ZScale, 0.0);

              double? diff = GetDepthDiff(ref depth, prevDepth);

              if (!diff.HasValue) continue;

              // Both branches move the point to pMiddle.X. The in-tube test only decides whether a
              // first pick is start drilling.
              if ((pnt.X >= pleft.X) && (pnt.X < pright.X))
              {
                pnt = new Point3d(pMiddle.X, pnt.Y, 0.0);
                if (first) prevStatus = "A";
              }
              else
                pnt = new Point3d(pMiddle.X, pnt.Y, 0.0);

              drawTRpiece(pPrev, pnt, depth, diff.Value, prevStatus, pleft, pright, "DigitLayerTmp");
              prevStatus = "";
              first = false;
              prevDepth = depth;
              pPrev = pnt;
            }
          }
          if ((dtTR.Rows.Count > 1) || ((dtTR.Rows.Count > 0) && (dtTR[0].SYVYYS > 0.05)))
          {
            for (int i = 0; i < dtTR.Rows.Count; i++)
            {
              db.TRmeasure.AddTRmeasureRow(dtTR[i].SYVYYS, dtTR[i].MAALAJI, dtTR[i].KOMMENTTI, dbrow);
            }
            ac1.EraseFromLayer("DigitLayerTmp");
            drawTRTable(db.TRmeasure, "DigitTTLayer", ref pPrev, ref prevDepth);
          }

        }
      }
      db.TRmeasure.DefaultView.Sort = "SYVYYS ASC";
      ac1.WriteMessage("\n");
    }

    /// <summary>
    /// SI session. Every depth takes two picks at the same depth, first for LEIKKLUJH and then for
    /// LEIKKLUJ, and there is no start drilling. The tube edges are still picked, which sets
    /// pMiddle as the depth origin and Location Z through GetTubeTop.
    /// </summary>
    private void doDigitSI(bool isNewDigit)
    {
      this.dtSI.Clear();
      if (isNewDigit)
      {
        db.SImeasure.Clear();
        db.SIsounding[0].AL_TAPA = " ";
        db.SIsounding[0].AL_SYVYYS = 0.0;
        db.SIsounding[0].AL_MAALAJI = " ";
        comboBoxTTALTapa.SelectedItem = db.SIsounding[0].AL_TAPA;
        comboBoxTTALMaalaji.SelectedItem = db.SIsounding[0].AL_MAALAJI = " ";
        comboBoxTTALMaalaji.SelectedIndex = 0;
        textBoxTTALSyv.Text = db.SIsounding[0].AL_SYVYYS.ToString("F2", DigitMain.NfiAcad);
        ac1.Redraw();
      }
      else
      {
        prepareForDraw();

        db.SImeasure.Clear();
      }
      SoundigDB.SIsoundingRow dbrow = db.SIsounding[0];
      using (new WindowsFormHideHelper(this))
      {
        Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
        DocumentLock tmpDocLock = doc.LockDocument();
        PAmeasure.SetForegroundWindow((int)doc.Window.Handle);
        using (tmpDocLock)
        {
          string trend = string.Empty;
          double depth = 0.0;
          double prevDepth = 0.0;

          bool reDraw = true;
          string prevStatus = "";
          var ppo = new PromptPointOptions("");
          ac1.EraseFromLayer("DigitLayerTmp");
          ac1.EraseFromLayer("DigitTTLayer");
          ac1.EraseFromLayer("DigitDepthRow");
          if (isNewDigit)
          {
            pright = new Autodesk.AutoCAD.Geometry.Point3d();
            pleft = new Autodesk.AutoCAD.Geometry.Point3d();
            // The SI reference comes from SCALES[0] before the tube picks. Values are measured
            // from RefYPointX with the Yscale factor.
            siRefp = new Point3d(db.SCALES[0].RefYPointX, db.SCALES[0].RefYPointY, 0.0);
            siRefScale = (db.SCALES[0].Yscale / 1000.0);
            if (!GetTubeTop("siipikairaus", ref pright, ref pleft)) return;

            depth = pright.X - pleft.X;
            pMiddle = new Point3d((Math.Round(pright.X - depth / 2.0, 3)), Math.Round(pright.Y, 2), 0.0);
            // Starting 0.010 above depth 0 lets a first pick at depth 0.00 pass GetDepthDiff,
            // since 0.00 − (−0.010) = 0.010, which is at least 0.009.
            pPrev = new Point3d(pMiddle.X, pMiddle.Y - 0.010, 0.0);
            pPrev2 = pPrev;
            prevDepth = -0.010;
            reDraw = true;
            prevStatus = "";
          }
          else
          {
            // Continue mode redraws both curves and resumes from their last points. An empty
            // working table resets them to the origin and depth 0.
            drawSITable(dtSI, "DigitLayerTmp", ref pPrev, ref pPrev2, ref prevDepth);
          }

          while (reDraw)
          {
            Point3d pnt = new Point3d();
            ppo = ac1.doPromptPointOptions("\n" + "Osoita häiriintynyt leikkauslujuus asteikolta, <U>ndo, tai e<X>it: ",
              "UuXx", false, pPrev, true);
            // A failed pick breaks out of the loop, so rows picked so far are still saved.
            if (!ac1.PickPoint(ppo, ref pnt, ref trend)) break;
            if (trend == "U")
            {
              // SI undo needs more than two rows, so the first two rows always stay.
              if (dtSI.Rows.Count > 2)
              {
                ac1.EraseFromLayer("DigitLayerTmp");
                dtSI.Rows[dtSI.Rows.Count - 1].Delete();
                drawSITable(dtSI, "DigitLayerTmp", ref pPrev, ref pPrev2, ref prevDepth);
              }
            }
            else if (trend == "X")
            {
              break;
            }
            else
            {
              pnt = new Point3d(Math.Round(pnt.X, 3), pnt.Y, 0.0);
              depth = (pMiddle.Y - pnt.Y) * ZScale;
              depth = Math.Round(depth, 2);
              pnt = new Point3d(pnt.X, pMiddle.Y - depth / ZScale, 0.0);

              double? diff = GetDepthDiff(ref depth, prevDepth);

              if (!diff.HasValue) continue;

              // The first pick may not fall on the negative side of siRefp, and which side that is
              // depends on the sign of siRefScale, so LEIKKLUJH is never negative.
              if (siRefScale > 0.0)
              {
                if (pnt.X < siRefp.X) pnt = new Point3d(siRefp.X, pnt.Y, 0.0);
              }
              else
              {
                if (pnt.X > siRefp.X) pnt = new Point3d(siRefp.X, pnt.Y, 0.0);
              }
              Point3d pnt2 = new Point3d(pnt.X, pnt.Y, 0.0);
              // The second prompt rubber-bands from the first point of this depth.
              ppo = ac1.doPromptPointOptions("\n" + "Osoita vastaava häiriintymätön leikkauslujuus asteikolta, <U>ndo, tai e<X>it: ",
                "UuXx", false, pnt, true);

              if (!ac1.PickPoint(ppo, ref pnt2, ref trend)) break;
              // Undo at the second prompt drops the pending first pick and also deletes the last
              // stored row.
              if (trend == "U")
              {
                if (dtSI.Rows.Count > 2)
                {
                  ac1.EraseFromLayer("DigitLayerTmp");
                  dtSI.Rows[dtSI.Rows.Count - 1].Delete();
                  drawSITable(dtSI, "DigitLayerTmp", ref pPrev, ref pPrev2, ref prevDepth);
                }
              }
              else if (trend == "X")
              {
                break;
              }
              else
              {
                // The second pick is forced to the first pick's depth. When the scale is non-zero
                // it may not lie nearer siRefp than the first pick, so LEIKKLUJ is at least
                // LEIKKLUJH. With siRefScale 0 it stays as picked.
                pnt2 = new Point3d(pnt2.X, pnt.Y, 0.0);
                if (siRefScale > 0.0)
                {
                  if (pnt2.X < pnt.X) pnt2 = new Point3d(pnt.X, pnt2.Y, 0.0);
                }
                else if (siRefScale < 0.0)
                {
                  if (pnt2.X > pnt.X) pnt2 = new Point3d(pnt.X, pnt2.Y, 0.0);
                }

                drawSIpiece(pPrev, pPrev2, pnt, pnt2, depth, diff.Value, prevStatus, pleft, pright,
                  "DigitLayerTmp");
                prevStatus = "";
                prevDepth = depth;
                pPrev = pnt;
                pPrev2 = pnt2;
              }
            }
          }
          // SI stores rows only when there are at least two, so a single row is dropped.
          if (dtSI.Rows.Count > 1)
          {
            for (int i = 0; i < dtSI.Rows.Count; i++)
            {
              db.SImeasure.AddSImeasureRow(dtSI[i].SYVYYS, dtSI[i].LEIKKLUJ, dtSI[i].LEIKKLUJH,
                dtSI[i].SENSIT, dtSI[i].JAANNOSLUJ, dtSI[i].KOMMENTTI, dbrow);
            }
            ac1.EraseFromLayer("DigitLayerTmp");
            drawSITable(db.SImeasure, "DigitTTLayer", ref pPrev, ref pPrev2, ref prevDepth);
          }

        }
      }
      db.SImeasure.DefaultView.Sort = "SYVYYS ASC";
      ac1.WriteMessage("\n");
    }

    /// <summary>
    /// Asks for the right tube edge, then the left, and returns false on a cancelled pick or when
    /// the left edge is not left of the right. The right pick also writes GetZ of its Y into
    /// Location[0].Z of DigitMain.sDB, not of the form's db, before its X is rounded.
    /// </summary>
    private bool GetTubeTop(string tubeType, ref Autodesk.AutoCAD.Geometry.Point3d ptRight,
      ref Autodesk.AutoCAD.Geometry.Point3d ptLeft)
    {
      string trend = string.Empty;
      PromptPointOptions ppo = ac1.doPromptPointOptions(
        "\n" + "Osoita " + tubeType + "putken oikea reuna (ylhäältä): ", "", false, null, false);
      if (!ac1.PickPoint(ppo, ref ptRight, ref trend)) return false;
      DigitMain.sDB.Location[0].Z = GetZ(ptRight.Y);
      ptRight = new Point3d(Math.Round(ptRight.X, 3), ptRight.Y, 0.0);
      ppo = ac1.doPromptPointOptions(
        "\n" + "Osoita " + tubeType + "putken vasen reuna (ylhäältä): ", "", false, ptRight, true);
      if (!ac1.PickPoint(ppo, ref ptLeft, ref trend)) return false;
      ptLeft = new Point3d(Math.Round(ptLeft.X, 3), ptLeft.Y, 0.0);
      // Equal X also fails, so the tube has positive width and pMiddle lies strictly between the
      // edges.
      if (ptLeft.X >= ptRight.X)
      {
        ac1.WriteMessage("\n" + "Keskeytys: vasen reuna oikean reunan oikealla puolella.");
        return false;
      }

      return true;
    }

    /// <summary>
    /// Linear map from drawing Y to height: RefKorkeus plus the distance above RefZPointY times
    /// Zscale / 1000. With RefKorkeus 10, RefZPointY 300, Zscale 100 and Y 350, Z = 10 + 50 × 0.1 =
    /// 15.
    /// </summary>
    private double GetZ(double dwgY)
    {
      return (DigitMain.sDB.SCALES[0].RefKorkeus +
              (dwgY - DigitMain.sDB.SCALES[0].RefZPointY) * DigitMain.sDB.SCALES[0].Zscale / 1000.0);
    }

    /// <summary>
    /// Returns the step below previousDepth, or null with a message when the pick is not deeper.
    /// The 0.009 limit lets a 0.01 step pass even when subtracting two rounded doubles comes out
    /// slightly under 0.01. After depth is rounded, a second check rejects a step that rounds away
    /// to nothing.
    /// </summary>
    private double? GetDepthDiff(ref double depth, double previousDepth)
    {
      double diff = depth - previousDepth;
      if (diff < 0.009)
      {
        ac1.WriteMessage("\n" + "Osoitettu piste ei ollut edellisen syvyyden alapuolella.");
        return null;
      }
      depth = Math.Round(depth, 2);
      if (depth <= previousDepth)
      {
        ac1.WriteMessage("\n" + "Osoitettu piste ei ollut edellisen syvyyden alapuolella.");
        return null;
      }
      return diff;
    }

    /// <summary>
    /// Continue for the current type. Each doDigit… method called with false first copies the db
    /// rows into its working table, so edits made in the grid are included.
    /// </summary>
    private void buttonContDigit_Click(object sender, EventArgs e)
    {
      switch (TT)
      {
        case "PA":
          doDigitPA(false);
          break;
        case "HE":
          doDigitHE(false);
          break;
        case "PO":
          doDigitPO(false);
          break;
        case "TR":
          doDigitTR(false);
          break;
        case "SI":
          doDigitSI(false);
          break;
        case "VR":
          doDigitVR(false);
          break;
      }
    }

    /// <summary>
    /// Win32 call that the pick sessions use to bring the AutoCAD window to the front. The handle
    /// is narrowed to int.
    /// </summary>
    [DllImport("User32.dll")]
    public static extern int SetForegroundWindow(int hWnd);

    /// <summary>
    /// Stores the start-drilling soil and depth for every type except SI. If the type has rows, it
    /// then rebuilds the working table with prepareForDraw, draws it on a per-type layer such as
    /// DigitPaLayer, and calls DigitMain.writeToNpinf with the type code. Afterwards the db rows
    /// and PTunnus are cleared whether or not anything was written.
    /// </summary>
    private void buttonSavePam_Click(object sender, EventArgs e)
    {
      var a = new Autodesk.AutoCAD.Geometry.Point3d();
      var b = new Autodesk.AutoCAD.Geometry.Point3d();
      double syv2 = 0;

      Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
      DocumentLock tmpDocLock;

      // This is parsed even for SI, and bad text throws before anything is stored.
      double AL_syv = double.Parse(textBoxTTALSyv.Text.Replace(',', '.'), DigitMain.NfiAcad);
      switch (TT)
      {
        case "PA":
          db.PAsounding[0].AL_MAALAJI = comboBoxTTALMaalaji.SelectedItem.ToString();
          db.PAsounding[0].AL_SYVYYS = AL_syv;
          if (db.PAmeasure.Rows.Count > 0)
          {
            // prepareForDraw must run before db.PAmeasure is cleared two lines down, because its
            // copy is what gets drawn.
            prepareForDraw();
            using (tmpDocLock = doc.LockDocument()) drawPaTable(dtPA, "DigitPaLayer", ref a, ref syv2);
            DigitMain.writeToNpinf("PA");
          }
          db.PAmeasure.Clear();
          db.PAsounding[0].PTunnus = "";
          break;
        case "HE":
          db.HEsounding[0].AL_MAALAJI = comboBoxTTALMaalaji.SelectedItem.ToString();
          db.HEsounding[0].AL_SYVYYS = AL_syv;
          if (db.HEmeasure.Rows.Count > 0)
          {
            prepareForDraw();
            using (tmpDocLock = doc.LockDocument()) drawHeTable(dtHE, "DigitHeLayer", ref a, ref syv2);
            DigitMain.writeToNpinf("HE");
          }
          db.HEmeasure.Clear();
          db.HEsounding[0].PTunnus = "";
          break;
        case "PO":
          db.POsounding[0].AL_MAALAJI = comboBoxTTALMaalaji.SelectedItem.ToString();
          db.POsounding[0].AL_SYVYYS = AL_syv;
          if (db.POmeasure.Rows.Count > 0)
          {
            prepareForDraw();
            using (tmpDocLock = doc.LockDocument()) drawPoTable(dtPO, "DigitPoLayer", ref a, ref syv2);
            DigitMain.writeToNpinf("PO");
          }
          db.POmeasure.Clear();
          db.POsounding[0].PTunnus = "";
          break;
        case "VR":
          db.VRsounding[0].AL_MAALAJI = comboBoxTTALMaalaji.SelectedItem.ToString();
          db.VRsounding[0].AL_SYVYYS = AL_syv;
          if (db.VRmeasure.Rows.Count > 0)
          {
            prepareForDraw();
            using (tmpDocLock = doc.LockDocument()) drawVrTable(dtVR, "DigitVrLayer", ref a, ref syv2);
            DigitMain.writeToNpinf("VR");
          }
          db.VRmeasure.Clear();
          db.VRsounding[0].PTunnus = "";
          break;
        case "TR":
          db.TRsounding[0].AL_MAALAJI = comboBoxTTALMaalaji.SelectedItem.ToString();
          db.TRsounding[0].AL_SYVYYS = AL_syv;
          if (db.TRmeasure.Rows.Count > 0)
          {
            prepareForDraw();
            using (tmpDocLock = doc.LockDocument()) drawTRTable(dtTR, "DigitTrLayer", ref a, ref syv2);
            DigitMain.writeToNpinf("TR");
          }
          db.TRmeasure.Clear();
          db.TRsounding[0].PTunnus = "";
          break;
        case "SI":
          if (db.SImeasure.Rows.Count > 0)
          {
            prepareForDraw();
            using (tmpDocLock = doc.LockDocument()) drawSITable(dtSI, "DigitSiLayer", ref a, ref b, ref syv2);
            DigitMain.writeToNpinf("SI");
          }
          db.SImeasure.Clear();
          db.SIsounding[0].PTunnus = "";
          break;
        default:
          break;
      }
      // A separate lock for the cleanup, since each per-case lock ends with its using statement.
      tmpDocLock = doc.LockDocument();
      using (tmpDocLock)
      {
        ac1.EraseFromLayer("DigitTTLayer");
        ac1.EraseFromLayer("DigitDepthRow");
      }
      ac1.Redraw();
    }

    /// <summary>
    /// Marks the depth interval of the grid's current row in the drawing and syncs the soil combo
    /// box with that row. It returns early when the grid or the db table is empty, or when the
    /// row's SYVYYS (or, except for SI, its MAALAJI) is DBNull. The top of the interval is the
    /// SYVYYS of the row above in grid order, or AL_SYVYYS for the first row.
    /// </summary>
    public void showTTSoilLevel(System.Windows.Forms.DataGridView dgw)
    {
      ac1.EraseFromLayer("DigitDepthRow");
      double syv2 = 0.0;
      if (dgw.Rows.Count < 1) return;
      string s;
      switch (TT)
      {
        case "PA":
          if (db.PAmeasure.Rows.Count < 1) return;
          syv2 = db.PAsounding[0].AL_SYVYYS;
          break;
        case "HE":
          if (db.HEmeasure.Rows.Count < 1) return;
          syv2 = db.HEsounding[0].AL_SYVYYS;
          break;
        case "TR":
          if (db.TRmeasure.Rows.Count < 1) return;
          syv2 = db.TRsounding[0].AL_SYVYYS;
          break;
        case "PO":
          if (db.POmeasure.Rows.Count < 1) return;
          syv2 = db.POsounding[0].AL_SYVYYS;
          break;
        case "VR":
          if (db.VRmeasure.Rows.Count < 1) return;
          syv2 = db.VRsounding[0].AL_SYVYYS;
          break;
        case "SI":
          if (db.SImeasure.Rows.Count < 1) return;
          syv2 = db.SIsounding[0].AL_SYVYYS;
          break;
        default:
          break;
      }

      int i = dgw.CurrentRow.Index;
      if (dgw.Rows[i].Cells["SYVYYS"].Value == System.DBNull.Value) return;
      if ((TT != "SI") && (dgw.Rows[i].Cells["MAALAJI"].Value == System.DBNull.Value)) return;
      double syvyys = (double)dgw.Rows[i].Cells["SYVYYS"].Value;
      if (TT != "SI")
      {
        s = dgw.Rows[i].Cells["MAALAJI"].Value.ToString();
        if (s == "") comboBoxMaalajit.SelectedIndex = 0;
        else comboBoxMaalajit.SelectedItem = s;
        // The combo box is enabled only while the current cell is the MAALAJI cell.
        // comboBoxMaalajit_SelectedIndexChanged writes to the grid only in that state.
        comboBoxMaalajit.Enabled = (dgw.CurrentCell == dgw["MAALAJI", i]);
      }

      // prev syv
      double syvyysprev = 0.0;
      int j = i - 1;
      // This reads the row above in display order, which is the next shallower depth when the view
      // is sorted ascending.
      if (j >= 0) syvyysprev = (double)dgw.Rows[j].Cells["SYVYYS"].Value;
      else syvyysprev = syv2;

      // showDepths adds an entity, so it runs under a document lock.
      using (DocumentLock tmpDocLock = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
      {
        this.showDepths(syvyysprev, syvyys);
      }
    }

    private void dataGridViewPA_Click(object sender, EventArgs e)
    {
      showTTSoilLevel(dataGridViewPA);
    }

    /// <summary>
    /// Draws a closed rectangle 10 drawing units wide, centred on pMiddle.X, spanning depth syv1 to
    /// syv2, as five vertices with the first repeated at the end. With ZScale 0.1, depths 1.0 and
    /// 1.5 put its edges 10 and 15 units below pMiddle. It calls EraseFromLayer on DigitDepthRow
    /// first.
    /// </summary>
    private void showDepths(double syv1, double syv2)
    {
      ac1.EraseFromLayer("DigitDepthRow");
      double wdth = PolylineWidth * 0.7;
      Autodesk.AutoCAD.Geometry.Point3d pPrev = new
        Autodesk.AutoCAD.Geometry.Point3d(pMiddle.X, pMiddle.Y - syv1 / ZScale, 0.0);
      Autodesk.AutoCAD.Geometry.Point3d pPrL = new
        Autodesk.AutoCAD.Geometry.Point3d(pPrev.X - 5.0, pPrev.Y, 0.0);
      Autodesk.AutoCAD.Geometry.Point3d pPrR = new
        Autodesk.AutoCAD.Geometry.Point3d(pPrev.X + 5.0, pPrev.Y, 0.0);
      Autodesk.AutoCAD.Geometry.Point3d pPoint = new
        Autodesk.AutoCAD.Geometry.Point3d(pMiddle.X, pMiddle.Y - syv2 / ZScale, 0.0);
      Autodesk.AutoCAD.Geometry.Point3d pPoL = new
        Autodesk.AutoCAD.Geometry.Point3d(pPoint.X - 5.0, pPoint.Y, 0.0);
      Autodesk.AutoCAD.Geometry.Point3d pPoR = new
        Autodesk.AutoCAD.Geometry.Point3d(pPoint.X + 5.0, pPoint.Y, 0.0);
      Autodesk.AutoCAD.DatabaseServices.Polyline pline = new Autodesk.AutoCAD.DatabaseServices.Polyline();
      pline.AppendVertex(pPrL.X, pPrL.Y, wdth);
      pline.AppendVertex(pPrR.X, pPrR.Y, wdth);
      pline.AppendVertex(pPoR.X, pPoR.Y, wdth);
      pline.AppendVertex(pPoL.X, pPoL.Y, wdth);
      pline.AppendVertex(pPrL.X, pPrL.Y, wdth);
      ac1.AddEntityToDbLEX(pline, "DigitDepthRow", -1);
      ac1.Redraw();
    }

    private void dataGridViewPA_SelectionChanged(object sender, EventArgs e)
    {
      showTTSoilLevel(dataGridViewPA);
    }

    /// <summary>
    /// Writes the chosen soil into the current grid cell when that cell is MAALAJI and the combo
    /// box is enabled. SI has no MAALAJI column, so it is skipped.
    /// </summary>
    private void comboBoxMaalajit_SelectedIndexChanged(object sender, EventArgs e)
    {
      if (TT == "SI") return;
      System.Windows.Forms.DataGridView dgw = new System.Windows.Forms.DataGridView();
      switch (TT)
      {
        case "PA":
          if (db.PAmeasure.Rows.Count < 1) return;
          if (dataGridViewPA.Rows.Count < 1) return;
          dgw = dataGridViewPA;
          break;
        case "HE":
          if (db.HEmeasure.Rows.Count < 1) return;
          if (dataGridViewHE.Rows.Count < 1) return;
          dgw = dataGridViewHE;
          break;
        case "TR":
          if (db.TRmeasure.Rows.Count < 1) return;
          if (dataGridViewTR.Rows.Count < 1) return;
          dgw = dataGridViewTR;
          break;
        case "PO":
          if (db.POmeasure.Rows.Count < 1) return;
          if (dataGridViewPO.Rows.Count < 1) return;
          dgw = dataGridViewPO;
          break;
        case "VR":
          if (db.VRmeasure.Rows.Count < 1) return;
          if (dataGridViewVR.Rows.Count < 1) return;
          dgw = dataGridViewVR;
          break;
        default:
          break;
      }
      if (!comboBoxMaalajit.Enabled) return;
      int i = dgw.CurrentRow.Index;
      // Comparing with dgw["MAALAJI", i] limits the write to that exact cell.
      if (dgw.CurrentCell == dgw["MAALAJI", i])
        dgw.CurrentCell.Value = comboBoxMaalajit.SelectedItem.ToString();
    }

    private void dataGridViewHE_Click(object sender, EventArgs e)
    {
      showTTSoilLevel(dataGridViewHE);
    }

    private void dataGridViewHE_SelectionChanged(object sender, EventArgs e)
    {
      showTTSoilLevel(dataGridViewHE);
    }

    private void dataGridViewPO_Click(object sender, EventArgs e)
    {
      showTTSoilLevel(dataGridViewPO);
    }

    private void dataGridViewPO_SelectionChanged(object sender, EventArgs e)
    {
      showTTSoilLevel(dataGridViewPO);
    }

    private void dataGridViewTR_Click(object sender, EventArgs e)
    {
      showTTSoilLevel(dataGridViewTR);
    }

    private void dataGridViewTR_SelectionChanged(object sender, EventArgs e)
    {
      showTTSoilLevel(dataGridViewTR);
    }

    /// <summary>
    /// Continue and Save are enabled only while the grid for TT has at least one row. Every
    /// RowsAdded and RowsRemoved handler calls this.
    /// </summary>
    private void chButtonStatus()
    {
      bool stat = false;
      switch (TT)
      {
        case "HE":
          stat = (dataGridViewHE.Rows.Count > 0); break;
        case "PA":
          stat = (dataGridViewPA.Rows.Count > 0); break;
        case "PO":
          stat = (dataGridViewPO.Rows.Count > 0); break;
        case "VR":
          stat = (dataGridViewVR.Rows.Count > 0); break;
        case "TR":
          stat = (dataGridViewTR.Rows.Count > 0); break;
        case "SI":
          stat = (dataGridViewSI.Rows.Count > 0); break;
      }
      buttonContDigit.Enabled = stat;
      buttonSavePam.Enabled = stat;
    }

    private void dataGridViewPA_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
    {
      chButtonStatus();
    }

    private void dataGridViewPA_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
    {
      chButtonStatus();
    }

    private void dataGridViewHE_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
    {
      chButtonStatus();
    }

    private void dataGridViewHE_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
    {
      chButtonStatus();
    }

    private void dataGridViewPO_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
    {
      chButtonStatus();
    }

    private void dataGridViewPO_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
    {
      chButtonStatus();
    }

    private void dataGridViewSI_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
    {
      chButtonStatus();
    }

    private void dataGridViewSI_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
    {
      chButtonStatus();
    }

    private void dataGridViewTR_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
    {
      chButtonStatus();
    }

    private void dataGridViewTR_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
    {
      chButtonStatus();
    }

    private void dataGridViewVR_Click(object sender, EventArgs e)
    {
      showTTSoilLevel(dataGridViewVR);
    }

    private void dataGridViewVR_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
    {
      chButtonStatus();
    }

    private void dataGridViewVR_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
    {
      chButtonStatus();
    }

    private void dataGridViewVR_SelectionChanged(object sender, EventArgs e)
    {
      showTTSoilLevel(dataGridViewVR);
    }

    private void dataGridViewSI_SelectionChanged(object sender, EventArgs e)
    {
      showTTSoilLevel(dataGridViewSI);
    }

    #region Windows Form Designer generated code

    private System.ComponentModel.IContainer components = null;

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.dataGridViewPA = new System.Windows.Forms.DataGridView();
      this.listBoxTTcommon = new System.Windows.Forms.ListBox();
      this.groupBoxTTAL = new System.Windows.Forms.GroupBox();
      this.textBoxTTALSyv = new System.Windows.Forms.TextBox();
      this.comboBoxTTALMaalaji = new System.Windows.Forms.ComboBox();
      this.labelPaAlMaalaji = new System.Windows.Forms.Label();
      this.labelPaAlTapa = new System.Windows.Forms.Label();
      this.comboBoxTTALTapa = new System.Windows.Forms.ComboBox();
      this.labelPaAlSyv = new System.Windows.Forms.Label();
      this.buttonPaClose = new System.Windows.Forms.Button();
      this.buttonPaPrevious = new System.Windows.Forms.Button();
      this.buttonNewDigit = new System.Windows.Forms.Button();
      this.buttonContDigit = new System.Windows.Forms.Button();
      this.buttonSavePam = new System.Windows.Forms.Button();
      this.comboBoxMaalajit = new System.Windows.Forms.ComboBox();
      this.labelMaalajit = new System.Windows.Forms.Label();
      this.dataGridViewHE = new System.Windows.Forms.DataGridView();
      this.dataGridViewPO = new System.Windows.Forms.DataGridView();
      this.dataGridViewTR = new System.Windows.Forms.DataGridView();
      this.dataGridViewSI = new System.Windows.Forms.DataGridView();
      this.dataGridViewVR = new System.Windows.Forms.DataGridView();
      ((System.ComponentModel.ISupportInitialize)(this.dataGridViewPA)).BeginInit();
      this.groupBoxTTAL.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.dataGridViewHE)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.dataGridViewPO)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.dataGridViewTR)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.dataGridViewSI)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.dataGridViewVR)).BeginInit();
      this.SuspendLayout();
      // dataGridViewPA
      this.dataGridViewPA.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.dataGridViewPA.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      this.dataGridViewPA.Location = new System.Drawing.Point(16, 143);
      this.dataGridViewPA.Margin = new System.Windows.Forms.Padding(4);
      this.dataGridViewPA.Name = "dataGridViewPA";
      this.dataGridViewPA.RowHeadersWidth = 51;
      this.dataGridViewPA.Size = new System.Drawing.Size(672, 234);
      this.dataGridViewPA.TabIndex = 0;
      this.dataGridViewPA.RowsAdded += new System.Windows.Forms.DataGridViewRowsAddedEventHandler(this.dataGridViewPA_RowsAdded);
      this.dataGridViewPA.RowsRemoved += new System.Windows.Forms.DataGridViewRowsRemovedEventHandler(this.dataGridViewPA_RowsRemoved);
      this.dataGridViewPA.SelectionChanged += new System.EventHandler(this.dataGridViewPA_SelectionChanged);
      this.dataGridViewPA.Click += new System.EventHandler(this.dataGridViewPA_Click);
      // listBoxTTcommon
      this.listBoxTTcommon.FormattingEnabled = true;
      this.listBoxTTcommon.ItemHeight = 16;
      this.listBoxTTcommon.Location = new System.Drawing.Point(16, 20);
      this.listBoxTTcommon.Margin = new System.Windows.Forms.Padding(4);
      this.listBoxTTcommon.Name = "listBoxTTcommon";
      this.listBoxTTcommon.Size = new System.Drawing.Size(401, 100);
      this.listBoxTTcommon.TabIndex = 1;
      // groupBoxTTAL
      this.groupBoxTTAL.Controls.Add(this.textBoxTTALSyv);
      this.groupBoxTTAL.Controls.Add(this.comboBoxTTALMaalaji);
      this.groupBoxTTAL.Controls.Add(this.labelPaAlMaalaji);
      this.groupBoxTTAL.Controls.Add(this.labelPaAlTapa);
      this.groupBoxTTAL.Controls.Add(this.comboBoxTTALTapa);
      this.groupBoxTTAL.Controls.Add(this.labelPaAlSyv);
      this.groupBoxTTAL.Location = new System.Drawing.Point(435, 10);
      this.groupBoxTTAL.Margin = new System.Windows.Forms.Padding(4);
      this.groupBoxTTAL.Name = "groupBoxTTAL";
      this.groupBoxTTAL.Padding = new System.Windows.Forms.Padding(4);
      this.groupBoxTTAL.Size = new System.Drawing.Size(256, 111);
      this.groupBoxTTAL.TabIndex = 2;
      this.groupBoxTTAL.TabStop = false;
      this.groupBoxTTAL.Text = "Alkukairaus";
      // textBoxTTALSyv
      this.textBoxTTALSyv.Location = new System.Drawing.Point(123, 16);
      this.textBoxTTALSyv.Margin = new System.Windows.Forms.Padding(4);
      this.textBoxTTALSyv.Name = "textBoxTTALSyv";
      this.textBoxTTALSyv.Size = new System.Drawing.Size(119, 22);
      this.textBoxTTALSyv.TabIndex = 5;
      // comboBoxTTALMaalaji
      this.comboBoxTTALMaalaji.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBoxTTALMaalaji.FormattingEnabled = true;
      this.comboBoxTTALMaalaji.Location = new System.Drawing.Point(123, 75);
      this.comboBoxTTALMaalaji.Margin = new System.Windows.Forms.Padding(4);
      this.comboBoxTTALMaalaji.Name = "comboBoxTTALMaalaji";
      this.comboBoxTTALMaalaji.Size = new System.Drawing.Size(119, 24);
      this.comboBoxTTALMaalaji.TabIndex = 4;
      // labelPaAlMaalaji
      this.labelPaAlMaalaji.AutoSize = true;
      this.labelPaAlMaalaji.Location = new System.Drawing.Point(21, 79);
      this.labelPaAlMaalaji.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
      this.labelPaAlMaalaji.Name = "labelPaAlMaalaji";
      this.labelPaAlMaalaji.Size = new System.Drawing.Size(78, 17);
      this.labelPaAlMaalaji.TabIndex = 3;
      this.labelPaAlMaalaji.Text = "AL-maalaji:";
      // labelPaAlTapa
      this.labelPaAlTapa.AutoSize = true;
      this.labelPaAlTapa.Location = new System.Drawing.Point(21, 49);
      this.labelPaAlTapa.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
      this.labelPaAlTapa.Name = "labelPaAlTapa";
      this.labelPaAlTapa.Size = new System.Drawing.Size(62, 17);
      this.labelPaAlTapa.TabIndex = 2;
      this.labelPaAlTapa.Text = "AL-tapa:";
      // comboBoxTTALTapa
      this.comboBoxTTALTapa.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBoxTTALTapa.FormattingEnabled = true;
      this.comboBoxTTALTapa.Items.AddRange(new object[] {
            " ",
            "Sl",
            "Lk",
            "Ap",
            "Ly",
            "Va"});
      this.comboBoxTTALTapa.Location = new System.Drawing.Point(123, 46);
      this.comboBoxTTALTapa.Margin = new System.Windows.Forms.Padding(4);
      this.comboBoxTTALTapa.Name = "comboBoxTTALTapa";
      this.comboBoxTTALTapa.Size = new System.Drawing.Size(119, 24);
      this.comboBoxTTALTapa.TabIndex = 1;
      // labelPaAlSyv
      this.labelPaAlSyv.AutoSize = true;
      this.labelPaAlSyv.Location = new System.Drawing.Point(21, 20);
      this.labelPaAlSyv.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
      this.labelPaAlSyv.Name = "labelPaAlSyv";
      this.labelPaAlSyv.Size = new System.Drawing.Size(76, 17);
      this.labelPaAlSyv.TabIndex = 0;
      this.labelPaAlSyv.Text = "AL-syvyys:";
      // buttonPaClose
      this.buttonPaClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.buttonPaClose.Location = new System.Drawing.Point(567, 426);
      this.buttonPaClose.Margin = new System.Windows.Forms.Padding(4);
      this.buttonPaClose.Name = "buttonPaClose";
      this.buttonPaClose.Size = new System.Drawing.Size(123, 28);
      this.buttonPaClose.TabIndex = 3;
      this.buttonPaClose.Text = "Sulje";
      this.buttonPaClose.UseVisualStyleBackColor = true;
      this.buttonPaClose.Click += new System.EventHandler(this.buttonPaClose_Click);
      // buttonPaPrevious
      this.buttonPaPrevious.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.buttonPaPrevious.Location = new System.Drawing.Point(16, 426);
      this.buttonPaPrevious.Margin = new System.Windows.Forms.Padding(4);
      this.buttonPaPrevious.Name = "buttonPaPrevious";
      this.buttonPaPrevious.Size = new System.Drawing.Size(187, 28);
      this.buttonPaPrevious.TabIndex = 4;
      this.buttonPaPrevious.Text = "Edellinen (Uusi kairaus)";
      this.buttonPaPrevious.UseVisualStyleBackColor = true;
      this.buttonPaPrevious.Click += new System.EventHandler(this.buttonPaPrevious_Click);
      // buttonNewDigit
      this.buttonNewDigit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.buttonNewDigit.Location = new System.Drawing.Point(16, 393);
      this.buttonNewDigit.Margin = new System.Windows.Forms.Padding(4);
      this.buttonNewDigit.Name = "buttonNewDigit";
      this.buttonNewDigit.Size = new System.Drawing.Size(187, 28);
      this.buttonNewDigit.TabIndex = 5;
      this.buttonNewDigit.Text = "Uusi digitointi";
      this.buttonNewDigit.UseVisualStyleBackColor = true;
      this.buttonNewDigit.Click += new System.EventHandler(this.buttonNewDigit_Click);
      // buttonContDigit
      this.buttonContDigit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.buttonContDigit.Location = new System.Drawing.Point(225, 393);
      this.buttonContDigit.Margin = new System.Windows.Forms.Padding(4);
      this.buttonContDigit.Name = "buttonContDigit";
      this.buttonContDigit.Size = new System.Drawing.Size(187, 28);
      this.buttonContDigit.TabIndex = 6;
      this.buttonContDigit.Text = "Jatko digitointi";
      this.buttonContDigit.UseVisualStyleBackColor = true;
      this.buttonContDigit.Click += new System.EventHandler(this.buttonContDigit_Click);
      // buttonSavePam
      this.buttonSavePam.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.buttonSavePam.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.buttonSavePam.Location = new System.Drawing.Point(225, 426);
      this.buttonSavePam.Margin = new System.Windows.Forms.Padding(4);
      this.buttonSavePam.Name = "buttonSavePam";
      this.buttonSavePam.Size = new System.Drawing.Size(187, 28);
      this.buttonSavePam.TabIndex = 7;
      this.buttonSavePam.Text = "Talletus tiedostoon";
      this.buttonSavePam.UseVisualStyleBackColor = true;
      this.buttonSavePam.Click += new System.EventHandler(this.buttonSavePam_Click);
      // comboBoxMaalajit
      this.comboBoxMaalajit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.comboBoxMaalajit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBoxMaalajit.FormattingEnabled = true;
      this.comboBoxMaalajit.Location = new System.Drawing.Point(568, 395);
      this.comboBoxMaalajit.Margin = new System.Windows.Forms.Padding(4);
      this.comboBoxMaalajit.Name = "comboBoxMaalajit";
      this.comboBoxMaalajit.Size = new System.Drawing.Size(119, 24);
      this.comboBoxMaalajit.TabIndex = 8;
      this.comboBoxMaalajit.SelectedIndexChanged += new System.EventHandler(this.comboBoxMaalajit_SelectedIndexChanged);
      // labelMaalajit
      this.labelMaalajit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.labelMaalajit.AutoSize = true;
      this.labelMaalajit.Location = new System.Drawing.Point(472, 399);
      this.labelMaalajit.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
      this.labelMaalajit.Name = "labelMaalajit";
      this.labelMaalajit.Size = new System.Drawing.Size(60, 17);
      this.labelMaalajit.TabIndex = 9;
      this.labelMaalajit.Text = "Maalajit:";
      // dataGridViewHE
      this.dataGridViewHE.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.dataGridViewHE.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      this.dataGridViewHE.Location = new System.Drawing.Point(16, 143);
      this.dataGridViewHE.Margin = new System.Windows.Forms.Padding(4);
      this.dataGridViewHE.Name = "dataGridViewHE";
      this.dataGridViewHE.RowHeadersWidth = 51;
      this.dataGridViewHE.Size = new System.Drawing.Size(672, 234);
      this.dataGridViewHE.TabIndex = 10;
      this.dataGridViewHE.RowsAdded += new System.Windows.Forms.DataGridViewRowsAddedEventHandler(this.dataGridViewHE_RowsAdded);
      this.dataGridViewHE.RowsRemoved += new System.Windows.Forms.DataGridViewRowsRemovedEventHandler(this.dataGridViewHE_RowsRemoved);
      this.dataGridViewHE.SelectionChanged += new System.EventHandler(this.dataGridViewHE_SelectionChanged);
      this.dataGridViewHE.Click += new System.EventHandler(this.dataGridViewHE_Click);
      // dataGridViewPO
      this.dataGridViewPO.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.dataGridViewPO.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      this.dataGridViewPO.Location = new System.Drawing.Point(16, 143);
      this.dataGridViewPO.Margin = new System.Windows.Forms.Padding(4);
      this.dataGridViewPO.Name = "dataGridViewPO";
      this.dataGridViewPO.RowHeadersWidth = 51;
      this.dataGridViewPO.Size = new System.Drawing.Size(672, 234);
      this.dataGridViewPO.TabIndex = 11;
      this.dataGridViewPO.RowsAdded += new System.Windows.Forms.DataGridViewRowsAddedEventHandler(this.dataGridViewPO_RowsAdded);
      this.dataGridViewPO.RowsRemoved += new System.Windows.Forms.DataGridViewRowsRemovedEventHandler(this.dataGridViewPO_RowsRemoved);
      this.dataGridViewPO.SelectionChanged += new System.EventHandler(this.dataGridViewPO_SelectionChanged);
      this.dataGridViewPO.Click += new System.EventHandler(this.dataGridViewPO_Click);
      // dataGridViewTR
      this.dataGridViewTR.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.dataGridViewTR.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      this.dataGridViewTR.Location = new System.Drawing.Point(16, 143);
      this.dataGridViewTR.Margin = new System.Windows.Forms.Padding(4);
      this.dataGridViewTR.Name = "dataGridViewTR";
      this.dataGridViewTR.RowHeadersWidth = 51;
      this.dataGridViewTR.Size = new System.Drawing.Size(672, 234);
      this.dataGridViewTR.TabIndex = 12;
      this.dataGridViewTR.RowsAdded += new System.Windows.Forms.DataGridViewRowsAddedEventHandler(this.dataGridViewTR_RowsAdded);
      this.dataGridViewTR.RowsRemoved += new System.Windows.Forms.DataGridViewRowsRemovedEventHandler(this.dataGridViewTR_RowsRemoved);
      this.dataGridViewTR.SelectionChanged += new System.EventHandler(this.dataGridViewTR_SelectionChanged);
      this.dataGridViewTR.Click += new System.EventHandler(this.dataGridViewTR_Click);
      // dataGridViewSI
      this.dataGridViewSI.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.dataGridViewSI.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      this.dataGridViewSI.Location = new System.Drawing.Point(16, 143);
      this.dataGridViewSI.Margin = new System.Windows.Forms.Padding(4);
      this.dataGridViewSI.Name = "dataGridViewSI";
      this.dataGridViewSI.RowHeadersWidth = 51;
      this.dataGridViewSI.Size = new System.Drawing.Size(672, 234);
      this.dataGridViewSI.TabIndex = 13;
      this.dataGridViewSI.RowsAdded += new System.Windows.Forms.DataGridViewRowsAddedEventHandler(this.dataGridViewSI_RowsAdded);
      this.dataGridViewSI.RowsRemoved += new System.Windows.Forms.DataGridViewRowsRemovedEventHandler(this.dataGridViewSI_RowsRemoved);
      this.dataGridViewSI.SelectionChanged += new System.EventHandler(this.dataGridViewSI_SelectionChanged);
      // dataGridViewVR
      this.dataGridViewVR.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.dataGridViewVR.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      this.dataGridViewVR.Location = new System.Drawing.Point(16, 143);
      this.dataGridViewVR.Margin = new System.Windows.Forms.Padding(4);
      this.dataGridViewVR.Name = "dataGridViewVR";
      this.dataGridViewVR.RowHeadersWidth = 51;
      this.dataGridViewVR.Size = new System.Drawing.Size(672, 234);
      this.dataGridViewVR.TabIndex = 14;
      this.dataGridViewVR.RowsAdded += new System.Windows.Forms.DataGridViewRowsAddedEventHandler(this.dataGridViewVR_RowsAdded);
      this.dataGridViewVR.RowsRemoved += new System.Windows.Forms.DataGridViewRowsRemovedEventHandler(this.dataGridViewVR_RowsRemoved);
      this.dataGridViewVR.SelectionChanged += new System.EventHandler(this.dataGridViewVR_SelectionChanged);
      this.dataGridViewVR.Click += new System.EventHandler(this.dataGridViewVR_Click);
      // PAmeasure
      this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(705, 466);
      this.ControlBox = false;
      this.Controls.Add(this.dataGridViewVR);
      this.Controls.Add(this.dataGridViewSI);
      this.Controls.Add(this.dataGridViewTR);
      this.Controls.Add(this.dataGridViewPO);
      this.Controls.Add(this.dataGridViewHE);
      this.Controls.Add(this.labelMaalajit);
      this.Controls.Add(this.comboBoxMaalajit);
      this.Controls.Add(this.buttonSavePam);
      this.Controls.Add(this.buttonContDigit);
      this.Controls.Add(this.buttonNewDigit);
      this.Controls.Add(this.buttonPaPrevious);
      this.Controls.Add(this.buttonPaClose);
      this.Controls.Add(this.groupBoxTTAL);
      this.Controls.Add(this.listBoxTTcommon);
      this.Controls.Add(this.dataGridViewPA);
      this.Margin = new System.Windows.Forms.Padding(4);
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.MinimumSize = new System.Drawing.Size(721, 420);
      this.Name = "PAmeasure";
      this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
      this.Text = "Painomittaus";
      this.Load += new System.EventHandler(this.PAmeasure_Load);
      ((System.ComponentModel.ISupportInitialize)(this.dataGridViewPA)).EndInit();
      this.groupBoxTTAL.ResumeLayout(false);
      this.groupBoxTTAL.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.dataGridViewHE)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.dataGridViewPO)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.dataGridViewTR)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.dataGridViewSI)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.dataGridViewVR)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

    }


    #endregion
    /// <summary>
    /// The six grids share one location and size, and setTTdatasource makes exactly one of them
    /// visible at a time.
    /// </summary>
    private DataGridView dataGridViewPA;
    private ListBox listBoxTTcommon;
    private GroupBox groupBoxTTAL;
    private TextBox textBoxTTALSyv;
    private ComboBox comboBoxTTALMaalaji;
    private Label labelPaAlMaalaji;
    private Label labelPaAlTapa;
    private ComboBox comboBoxTTALTapa;
    private Label labelPaAlSyv;
    private Button buttonPaClose;
    private Button buttonPaPrevious;
    private Button buttonNewDigit;
    private Button buttonContDigit;
    private Button buttonSavePam;
    private ComboBox comboBoxMaalajit;
    private Label labelMaalajit;
    private DataGridView dataGridViewHE;
    private DataGridView dataGridViewPO;
    private DataGridView dataGridViewTR;
    private DataGridView dataGridViewSI;
    private DataGridView dataGridViewVR;
  }
}
