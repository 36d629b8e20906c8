/*
 * A WinForms dialog that collects settings for a section diagram: project, map and diagram scales,
 * elevation range, section line endpoints, side distances and a terrain-model interpolation flag.
 * The constructor copies current values from Soundings.GBL and Soundings.soptDs into private
 * fields and text boxes through SetFields. The OK handler reads them back through GetFields and
 * writes them to GBL. Picking the line or the side distances prompts in the AutoCAD editor through
 * Soundings.SCad and draws a preview on a temporary layer, which OK, Cancel and each new line pick
 * erase. OK stays disabled until a project is set and a line has been picked in this dialog
 * instance.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Drawing;
using System.IO;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Cyvovo.Beldalio.SolteVel.Common;
using VidLibNet;
using GARNOTRO.Base.Drawing.UI;

using System.ComponentModel;
namespace Cyvovo.Beldalio.SolteVel
{
  /// <summary>
  /// Summary description for SoundingsSection.
  /// </summary>
  public partial class SoundingsSection : System.Windows.Forms.Form
  {
   #region Members
    /// <summary>
    /// Options dataset passed to the settings dialog; SetFields and the OK handler read and write
    /// Soundings.soptDs instead.
    /// </summary>
    private Common.NpSOptionsDs soptDs;

    List<string> projects = new List<string>();
    string proj = string.Empty;
    /// <summary>
    /// Scale defaults; GetFields falls back to these same values (100, 100, 1000) when the typed
    /// scale is below its minimum.
    /// </summary>
    int scx = 100;
    int scy = 100;
    int scm = 1000;
    double left;
    double right;
    double lower;
    double upper = 20;
    double startx;
    double starty;
    double endx;
    double endy;
    bool interpolation;

    bool defelevations = true;
    string id = string.Empty;
    /// <summary>
    /// Set true only by LineSelection when the picked start and end differ, and never set back to
    /// false, so it gates OK and the side-distance button for the rest of the dialog's life.
    /// </summary>
    bool LineGiven;
    /// <summary>
    /// While true, the elevation TextChanged handlers do nothing, so SetFields can fill those boxes
    /// without unchecking the default-elevations box.
    /// </summary>
    private bool disableUiEvents;
    /// <summary>
    /// Layer that holds the preview line and end blocks drawn by LineSelection.
    /// </summary>
    readonly string tmplayer = "TMPSECTION";

    private InputValidator validator;
#endregion

    /// <summary>
    /// COnstructor
    /// </summary>
    public SoundingsSection(Common.NpSOptionsDs soptDs, List<string> projects)
    {
      this.soptDs = soptDs;

      InitializeComponent();

      this.projects = projects;

      // fillCombobox2 gets the stored project; setting SelectedIndex afterwards fires
      // comboBoxProjects_SelectedIndexChanged, which overwrites proj with item 0's trimmed
      // upper-case text and calls chkOkButton.
      proj = Soundings.GBL.LineDiagramsProject;
      general.fillCombobox2(this.comboBoxProjects, this.projects, proj);
      this.comboBoxProjects.SelectedIndex = 0;

      // Fields are loaded before chkOkButton runs; LineGiven is still false here, so OK and the
      // side-distance button start disabled.
      this.SetFields();
      this.chkOkButton();
      InitializeValidation();
    }
    private void InitializeValidation()
    {
      // Registers each numeric text box with its expected type and message; the section id and
      // project box are not registered.
      validator = new InputValidator(this);
      validator.AddTextBox(textBoxMapScale, InputValidator.ValidationType.Int, "Invalid integer value");
      validator.AddTextBox(textBoxHorizontalScale, InputValidator.ValidationType.Int, "Invalid integer value");
      validator.AddTextBox(textBoxVerticalScale, InputValidator.ValidationType.Int, "Invalid integer value");
      validator.AddTextBox(textBoxLowerElevation, InputValidator.ValidationType.Double, "Invalid double value");
      validator.AddTextBox(textBoxUpperElevation, InputValidator.ValidationType.Double, "Invalid double value");
      validator.AddTextBox(textBoxLineDiagramsLeft, InputValidator.ValidationType.Double, "Invalid double value");
      validator.AddTextBox(textBoxLineDiagramsRight, InputValidator.ValidationType.Double, "Invalid double value");
    }

    private void SetFields()
    {
      disableUiEvents = true;
      id = Soundings.GBL.LineDiagramsID;
      left = Soundings.GBL.LineDiagramsLeft;
      right = Soundings.GBL.LineDiagramsRight;
      scx = Soundings.GBL.LineDiagramsScaleX;
      scy = Soundings.GBL.LineDiagramsScaleY;
      scm = Soundings.GBL.MapScale;
      lower = Soundings.GBL.LineDiagramsLowerElevation;
      upper = Soundings.GBL.LineDiagramsUpperElevation;
      startx = Soundings.GBL.LineDiagramsSectionLine.X1;
      starty = Soundings.GBL.LineDiagramsSectionLine.Y1;
      endx = Soundings.GBL.LineDiagramsSectionLine.X2;
      endy = Soundings.GBL.LineDiagramsSectionLine.Y2;
      interpolation = Soundings.soptDs.AddedCommon[0].TerrainModelInterpolation;
      defelevations = Soundings.GBL.LineDiagramsDefaultElevations;

      // The text boxes use the current culture's format, while the editor prompts format with
      // Soundings.NfiAcad.
      textBoxLineDiagramsLeft.Text = left.ToString("F2");
      textBoxLineDiagramsRight.Text = right.ToString("F2");
      textBoxSectionId.Text = id;
      textBoxMapScale.Text = scm.ToString();
      textBoxHorizontalScale.Text = scx.ToString();
      textBoxVerticalScale.Text = scy.ToString();

      textBoxVerticalScale.Enabled = true;

      textBoxLowerElevation.Text = lower.ToString("F3");
      textBoxUpperElevation.Text = upper.ToString("F3");

      checkBoxTerrainModelInterpolation.Checked = interpolation;
      checkBoxDefaultElevations.Checked = defelevations;
      disableUiEvents = false;
    }
    /// <summary>
    /// Parses every text box back into the fields; Double.Parse and int.Parse throw FormatException
    /// on text they cannot parse. Values are rounded to 2 or 3 decimals, and too-small scales are
    /// reset and written back to their box, e.g. a horizontal scale of 5 becomes 100 and a map
    /// scale of 20 becomes 1000.
    /// </summary>
    private void GetFields()
    {
      proj = comboBoxProjects.Text.Trim().ToUpper();
      left = Math.Round(Double.Parse(textBoxLineDiagramsLeft.Text), 2);
      right = Math.Round(Double.Parse(textBoxLineDiagramsRight.Text), 2);

      id = textBoxSectionId.Text;
      scx = int.Parse(textBoxHorizontalScale.Text);
      if (scx < 10)
      {
        scx = 100;
        textBoxHorizontalScale.Text = scx.ToString();
      }
      scy = int.Parse(textBoxVerticalScale.Text);
      if (scy < 10)
      {
        scy = 100;
        textBoxVerticalScale.Text = scy.ToString();
      }
      scm = int.Parse(textBoxMapScale.Text);
      if (scm < 50)
      {
        scm = 1000;
        textBoxMapScale.Text = scm.ToString();
      }


      lower = Math.Round(Double.Parse(textBoxLowerElevation.Text), 3);
      upper = Math.Round(Double.Parse(textBoxUpperElevation.Text), 3);
      defelevations = checkBoxDefaultElevations.Checked;
      interpolation = checkBoxTerrainModelInterpolation.Checked;

      // Only manual elevations are normalised. Example: lower 30 and upper 10 swap to 10 and 30;
      // lower 10 and upper 10.5 differ by 0.5, under 1, so upper becomes 15.
      if (!defelevations)
      {
        if (lower > upper)
        {
          double d = lower;
          lower = upper;
          upper = d;
        }
        if ((upper - lower) < 1)
        {
          upper = lower + 5;
        }
      }
    }
    /// <summary>
    /// Side distances can be picked only after a line exists, because they are measured from it; OK
    /// also needs a non-empty project.
    /// </summary>
    private void chkOkButton()
    {
      bool isLineFinished = false;
      if (LineGiven)
        isLineFinished = true;

      buttonLineDiagramsLeft.Enabled = isLineFinished;

      if (proj != string.Empty && LineGiven)
      {
        buttonOK.Enabled = true;
      }
      else
        buttonOK.Enabled = false;
    }
    /// <summary>
    /// Opens the parameter dialog on page 11; its result is ignored and this form's fields are not
    /// reloaded afterwards.
    /// </summary>
    private void buttonSettings_Click(object sender, System.EventArgs e)
    {
      SolteVelParams npSP = new SolteVelParams(this.soptDs);
      npSP.DefaultPage(11);
      npSP.ShowDialog();
    }

    /// <summary>
    /// Prompts for two points and turns each into a distance with Geodetic.AbLength against the
    /// current section line. Enter (PromptStatus.None) keeps the shown default. Any other non-OK
    /// status returns before left and right are assigned, so cancelling the second prompt also
    /// discards the first pick.
    /// </summary>
    private void SideDistances()
    {
      VidLibNet.Line ln = new VidLibNet.Line(startx, starty, 0, endx, endy, 0);
      VidLibNet.Point3d cp = ln.MidPoint;

      double ds1 = 0f;
      double ee = 0d;
      double newdist = left; ;

      string defval = "<" + newdist.ToString("F2", Soundings.NfiAcad) + "[m]>: ";
      string Message = "\nOsoita vasen sivuetäisyys " + defval;

      //setupoptions for pick first point
      PromptPointOptions ppo = new PromptPointOptions(Message);
      // The first prompt draws a dashed rubber band from the section line's midpoint.
      ppo.BasePoint = new Autodesk.AutoCAD.Geometry.Point3d(cp.X, cp.Y, cp.Z);
      ppo.UseBasePoint = true;
      ppo.UseDashedLine = true;
      ppo.AllowNone = true;

      PromptPointResult ppr = Soundings.SCad.GetPoint(ppo);

      // Return if the user cancelled
      if (ppr.Status != PromptStatus.OK && ppr.Status != PromptStatus.None)
      {
        return;
      }
      else if (ppr.Status == PromptStatus.OK)
      {
        Autodesk.AutoCAD.Geometry.Point3d down = ppr.Value;
        Cyvovo.Beldalio.SolteVel.Common.Geodetic.AbLength(ln.X1, ln.Y1, ln.X2, ln.Y2, down.X, down.Y, ref ds1, ref ee);
        newdist = Math.Round(ee, 2);
      }

      // Resetting ee to the stored right value makes it the default if the user presses Enter at
      // the second prompt.
      ee = right;
      defval = "<" + ee.ToString("F2", Soundings.NfiAcad) + "[m]>: ";
      Message = "\nOsoita oikea sivuetäisyys " + defval;

      ppo.Message = Message;
      // The second prompt keeps the same options but has no base point, so no rubber band is
      // drawn.
      ppo.UseBasePoint = false;
      ppr = Soundings.SCad.GetPoint(ppo);


      // Return if the user cancelled
      if (ppr.Status != PromptStatus.OK && ppr.Status != PromptStatus.None)
      {
        return;
      }
      else if (ppr.Status == PromptStatus.OK)
      {
        Autodesk.AutoCAD.Geometry.Point3d down = ppr.Value;
        Cyvovo.Beldalio.SolteVel.Common.Geodetic.AbLength(ln.X1, ln.Y1, ln.X2, ln.Y2, down.X, down.Y, ref ds1, ref ee);
        // The right value is AbLength's output negated and rounded, e.g. -3.456 becomes 3.46.
        ee = Math.Round(-ee, 2);
      }

      left = newdist;
      right = ee;
    }
    /// <summary>
    /// The designer sets DialogResult.OK on this button, so the form closes after this handler has
    /// stored every field in GBL and erased the preview layer.
    /// </summary>
    private void buttonOK_Click(object sender, System.EventArgs e)
    {
      GetFields();
      Soundings.GBL.LineDiagramsID = id;
      Soundings.GBL.LineDiagramsProject = proj;
      Soundings.GBL.LineDiagramsLeft = left;
      Soundings.GBL.LineDiagramsRight = right;
      Soundings.GBL.MapScale = scm;
      Soundings.GBL.LineDiagramsScaleX = scx;
      Soundings.GBL.LineDiagramsScaleY = scy;
      Soundings.GBL.LineDiagramsLowerElevation = lower;
      Soundings.GBL.LineDiagramsUpperElevation = upper;
      Soundings.GBL.LineDiagramsDefaultElevations = defelevations;
      // The section line is stored flat, with Z set to 0.
      Soundings.GBL.LineDiagramsSectionLine.Point1 = new VidLibNet.Point3d(startx, starty, 0);
      Soundings.GBL.LineDiagramsSectionLine.Point2 = new VidLibNet.Point3d(endx, endy, 0);
      Soundings.soptDs.AddedCommon[0].TerrainModelInterpolation = interpolation;
      Soundings.SCad.aci.Utility.EraseFromLayer(tmplayer);
    }
    private void buttonLineSelection_Click(object sender, System.EventArgs e)
    {
      // Reads the boxes first so that a typed section id and map scale are used for the preview's
      // block attribute and block scale.
      GetFields();

      using (new WindowHideHelper(this))
      {
        LineSelection();
      }

      // Runs after the helper is disposed, so OK and the side-distance button reflect a newly
      // given line.
      this.chkOkButton();
    }
    /// <summary>
    /// Picks start and end points with the current line as defaults; Enter keeps a default and
    /// cancel at either prompt leaves the stored line and preview unchanged. Picked coordinates are
    /// rounded to 3 decimals.
    /// </summary>
    private void LineSelection()
    {
      string defval = "<(" + startx.ToString("F3", Soundings.NfiAcad) + "," + starty.ToString("F3", Soundings.NfiAcad) + ")>: ";
      string Message = "\nOsoita leikkauksen alkupiste " + defval;

      PromptPointOptions ppo = new PromptPointOptions(Message);
      ppo.BasePoint = new Autodesk.AutoCAD.Geometry.Point3d(startx, starty, 0);
      ppo.UseBasePoint = true;
      ppo.AllowNone = true;

      PromptPointResult ppr;

      double x1 = startx;
      double y1 = starty;

      ppr = Soundings.SCad.GetPoint(ppo);

      // Return if the user cancelled
      if (ppr.Status != PromptStatus.OK && ppr.Status != PromptStatus.None)
      {
        return;
      }
      else if (ppr.Status == PromptStatus.OK)
      {
        x1 = Math.Round(ppr.Value.X, 3);
        y1 = Math.Round(ppr.Value.Y, 3);
      }

      double x2 = endx;
      double y2 = endy;

      // If the start equals the stored end, the end default is moved 10 units in X so the default
      // line has length, e.g. both (100,200) gives end default (110,200).
      if (x1 == x2 && y1 == y2)
      {
        x2 = x2 + 10;
      }

      defval = "<(" + x2.ToString("F3", Soundings.NfiAcad) + "," + y2.ToString("F3", Soundings.NfiAcad) + ")>: ";
      Message = "\nOsoita leikkauksen loppupiste " + defval;

      ppo.Message = Message;
      // The end prompt rubber-bands from the start just chosen.
      ppo.UseBasePoint = true;
      ppo.BasePoint = new Autodesk.AutoCAD.Geometry.Point3d(x1, y1, 0);

      ppr = Soundings.SCad.GetPoint(ppo);

      if (ppr.Status != PromptStatus.OK && ppr.Status != PromptStatus.None)
      {
        return;
      }
      else if (ppr.Status == PromptStatus.OK)
      {
        x2 = Math.Round(ppr.Value.X, 3);
        y2 = Math.Round(ppr.Value.Y, 3);
      }

      // The fields are committed only after both prompts finished without cancel.
      startx = x1;
      starty = y1;
      endx = x2;
      endy = y2;
      // The old preview is erased before a new one is drawn, so only one preview is on the layer
      // at a time.
      Soundings.SCad.aci.Utility.EraseFromLayer(tmplayer);

      // A zero-length line is stored but draws nothing and does not change LineGiven.
      if (startx != endx || starty != endy)
        LineGiven = true;
      else
        return;

      GARNOTRO.Base.Drawing.RenderSettings rsL = new GARNOTRO.Base.Drawing.RenderSettings();
      rsL.Layer = tmplayer;

      VidLibNet.Line ln = new VidLibNet.Line(startx, starty, 0, endx, endy, 0);
      Soundings.SCad.aci.Renderer.Draw(ln, rsL);

      string symbol = Path.Combine(Common.Globals.SymbolPath, "1791." + Soundings.GBL.SymbolExtension);
      string param = tmplayer;
      // Blocks are scaled by the map scale relative to 1000, e.g. 2000 gives 2.0 and 500 gives
      // 0.5.
      double Scale = scm / 1000d;
      // Both end blocks are rotated to the line's angle and carry the section id as attribute
      // NIMI.
      double rotation = ln.Angle;
      GARNOTRO.Base.Drawing.Attributes attributes = new GARNOTRO.Base.Drawing.Attributes();
      attributes.Add("NIMI", id);

      Soundings.SCad.aci.Utility.InsertBlock(ln.Point1, symbol, Scale, Scale, rotation, param, attributes);

      symbol = Path.Combine(Common.Globals.SymbolPath, "1792." + Soundings.GBL.SymbolExtension);
      Soundings.SCad.aci.Utility.InsertBlock(ln.Point2, symbol, Scale, Scale, rotation, param, attributes);

      Soundings.SCad.aci.Utility.Redraw();
    }

    /// <summary>
    /// After picking, the side-distance boxes are refreshed from the left and right fields.
    /// </summary>
    private void buttonLineDiagramsLeft_Click(object sender, System.EventArgs e)
    {
      using (new WindowHideHelper(this))
      {
        SideDistances();
      }

      textBoxLineDiagramsLeft.Text = left.ToString("F2");
      textBoxLineDiagramsRight.Text = right.ToString("F2");
    }

    /// <summary>
    /// SelectedIndex -1 means the typed text is not in the list; the box then shows the trimmed
    /// upper-case form that proj holds.
    /// </summary>
    private void comboBoxProjects_SelectedIndexChanged(object sender, System.EventArgs e)
    {
      proj = comboBoxProjects.Text.Trim().ToUpper();
      if (comboBoxProjects.SelectedIndex == -1)
      {//if value not found in list
        comboBoxProjects.Text = proj;
      }
      this.chkOkButton();
    }
    /// <summary>
    /// Same normalisation as the selection handler, applied when focus leaves the combo box.
    /// </summary>
    private void comboBoxProjects_Validated(object sender, System.EventArgs e)
    {
      proj = comboBoxProjects.Text.Trim().ToUpper();
      if (comboBoxProjects.SelectedIndex == -1)
      {//if value not found in list
        comboBoxProjects.Text = proj;
      }
      this.chkOkButton();
    }
    /// <summary>
    /// The button's DialogResult.Cancel closes the form; this only erases the preview, and nothing
    /// is written to GBL.
    /// </summary>
    private void buttonCancel_Click(object sender, System.EventArgs e)
    {
      Soundings.SCad.aci.Utility.EraseFromLayer(tmplayer);
    }

    /// <summary>
    /// Typing closes the drop-down list.
    /// </summary>
    private void comboBoxProjects_TextChanged(object sender, EventArgs e)
    {
      comboBoxProjects.DroppedDown = false;
    }

    /// <summary>
    /// Editing an elevation by hand switches to manual elevations, so GetFields applies its swap
    /// and minimum-span rules.
    /// </summary>
    private void textBoxUpperElevation_TextChanged(object sender, EventArgs e)
    {
      if (!disableUiEvents)
        checkBoxDefaultElevations.Checked = false;
    }

    private void textBoxLowerElevation_TextChanged(object sender, EventArgs e)
    {
      if (!disableUiEvents)
        checkBoxDefaultElevations.Checked = false;
    }

    /// <summary>
    /// Only positive scales from the picker are copied; a zero or negative value leaves that box as
    /// it was.
    /// </summary>
    private void buttonSelectScale_Click(object sender, EventArgs e)
    {
      DiagramScales s = general.SelectDiagramScales(this);
      if (s.X > 0)
        textBoxHorizontalScale.Text = s.X.ToString();
      if (s.Y > 0)
        textBoxVerticalScale.Text = s.Y.ToString();
    }

    #region Generated code
    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      // Standard designer disposal: components are disposed only when called from Dispose(), not
      // from a finalizer.
      if (disposing)
      {
        if (components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }
    #endregion
    #region Windows Form Designer generated code

    private ComboBox comboBoxProjects;
    private Label labelLineDiagramsProject;
    private GroupBox groupBoxScales;
    private Label labelM1;
    private TextBox textBoxMapScale;
    private Label labelMapScale;
    private Label labelV1;
    private Label labelH1;
    private TextBox textBoxVerticalScale;
    private TextBox textBoxHorizontalScale;
    private Label labelVertical;
    private Label labelHorizontal;
    private Button buttonSettings;
    private GroupBox groupLlineArea;
    private Button buttonLineSelection;
    private Button buttonLineDiagramsLeft;
    private TextBox textBoxLineDiagramsRight;
    private Label labelRightSide;
    private Label labelLeftSide;
    private Label labelSideDistances;
    private TextBox textBoxLineDiagramsLeft;
    private GroupBox groupBoxScalePlaceElevations;
    private Label labelLowerElevation;
    private TextBox textBoxLowerElevation;
    private CheckBox checkBoxDefaultElevations;
    private Button buttonCancel;
    private Button buttonOK;
    private TextBox textBoxSectionId;
    private Label labelSectionId;
    private CheckBox checkBoxTerrainModelInterpolation;
    private Label label1;
    private TextBox textBoxUpperElevation;
    private Label labelUpperElevation;
    private Button buttonSelectScale;

    /// <summary>
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SoundingsSection));
      this.comboBoxProjects = new System.Windows.Forms.ComboBox();
      this.labelLineDiagramsProject = new System.Windows.Forms.Label();
      this.groupBoxScales = new System.Windows.Forms.GroupBox();
      this.buttonSelectScale = new System.Windows.Forms.Button();
      this.labelM1 = new System.Windows.Forms.Label();
      this.textBoxMapScale = new System.Windows.Forms.TextBox();
      this.labelMapScale = new System.Windows.Forms.Label();
      this.labelV1 = new System.Windows.Forms.Label();
      this.labelH1 = new System.Windows.Forms.Label();
      this.textBoxVerticalScale = new System.Windows.Forms.TextBox();
      this.textBoxHorizontalScale = new System.Windows.Forms.TextBox();
      this.labelVertical = new System.Windows.Forms.Label();
      this.labelHorizontal = new System.Windows.Forms.Label();
      this.buttonSettings = new System.Windows.Forms.Button();
      this.groupLlineArea = new System.Windows.Forms.GroupBox();
      this.textBoxSectionId = new System.Windows.Forms.TextBox();
      this.labelSectionId = new System.Windows.Forms.Label();
      this.buttonLineSelection = new System.Windows.Forms.Button();
      this.buttonLineDiagramsLeft = new System.Windows.Forms.Button();
      this.textBoxLineDiagramsRight = new System.Windows.Forms.TextBox();
      this.labelRightSide = new System.Windows.Forms.Label();
      this.labelLeftSide = new System.Windows.Forms.Label();
      this.labelSideDistances = new System.Windows.Forms.Label();
      this.textBoxLineDiagramsLeft = new System.Windows.Forms.TextBox();
      this.groupBoxScalePlaceElevations = new System.Windows.Forms.GroupBox();
      this.textBoxUpperElevation = new System.Windows.Forms.TextBox();
      this.labelUpperElevation = new System.Windows.Forms.Label();
      this.label1 = new System.Windows.Forms.Label();
      this.labelLowerElevation = new System.Windows.Forms.Label();
      this.textBoxLowerElevation = new System.Windows.Forms.TextBox();
      this.checkBoxDefaultElevations = new System.Windows.Forms.CheckBox();
      this.buttonCancel = new System.Windows.Forms.Button();
      this.buttonOK = new System.Windows.Forms.Button();
      this.checkBoxTerrainModelInterpolation = new System.Windows.Forms.CheckBox();
      this.groupBoxScales.SuspendLayout();
      this.groupLlineArea.SuspendLayout();
      this.groupBoxScalePlaceElevations.SuspendLayout();
      this.SuspendLayout();
      // 
      // comboBoxProjects
      // 
      this.comboBoxProjects.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
      this.comboBoxProjects.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
      this.comboBoxProjects.FormattingEnabled = true;
      this.comboBoxProjects.Location = new System.Drawing.Point(55, 12);
      this.comboBoxProjects.Name = "comboBoxProjects";
      this.comboBoxProjects.Size = new System.Drawing.Size(128, 21);
      this.comboBoxProjects.TabIndex = 0;
      this.comboBoxProjects.SelectedIndexChanged += new System.EventHandler(this.comboBoxProjects_SelectedIndexChanged);
      this.comboBoxProjects.TextChanged += new System.EventHandler(this.comboBoxProjects_TextChanged);
      this.comboBoxProjects.Validated += new System.EventHandler(this.comboBoxProjects_Validated);
      // 
      // labelLineDiagramsProject
      // 
      this.labelLineDiagramsProject.AutoSize = true;
      this.labelLineDiagramsProject.Location = new System.Drawing.Point(9, 13);
      this.labelLineDiagramsProject.Name = "labelLineDiagramsProject";
      this.labelLineDiagramsProject.Size = new System.Drawing.Size(45, 13);
      this.labelLineDiagramsProject.TabIndex = 18;
      this.labelLineDiagramsProject.Text = "Projekti:";
      this.labelLineDiagramsProject.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // groupBoxScales
      // 
      this.groupBoxScales.Controls.Add(this.buttonSelectScale);
      this.groupBoxScales.Controls.Add(this.labelM1);
      this.groupBoxScales.Controls.Add(this.textBoxMapScale);
      this.groupBoxScales.Controls.Add(this.labelMapScale);
      this.groupBoxScales.Controls.Add(this.labelV1);
      this.groupBoxScales.Controls.Add(this.labelH1);
      this.groupBoxScales.Controls.Add(this.textBoxVerticalScale);
      this.groupBoxScales.Controls.Add(this.textBoxHorizontalScale);
      this.groupBoxScales.Controls.Add(this.labelVertical);
      this.groupBoxScales.Controls.Add(this.labelHorizontal);
      this.groupBoxScales.Location = new System.Drawing.Point(12, 39);
      this.groupBoxScales.Name = "groupBoxScales";
      this.groupBoxScales.Size = new System.Drawing.Size(171, 134);
      this.groupBoxScales.TabIndex = 1;
      this.groupBoxScales.TabStop = false;
      this.groupBoxScales.Text = "Mittakaavat";
      // 
      // buttonSelectScale
      // 
      this.buttonSelectScale.Location = new System.Drawing.Point(12, 98);
      this.buttonSelectScale.Name = "buttonSelectScale";
      this.buttonSelectScale.Size = new System.Drawing.Size(147, 23);
      this.buttonSelectScale.TabIndex = 36;
      this.buttonSelectScale.Text = "Hae mittakaavat <";
      this.buttonSelectScale.UseVisualStyleBackColor = true;
      this.buttonSelectScale.Click += new System.EventHandler(this.buttonSelectScale_Click);
      // 
      // labelM1
      // 
      this.labelM1.AutoSize = true;
      this.labelM1.Location = new System.Drawing.Point(83, 20);
      this.labelM1.Name = "labelM1";
      this.labelM1.Size = new System.Drawing.Size(16, 13);
      this.labelM1.TabIndex = 35;
      this.labelM1.Text = "1:";
      this.labelM1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // textBoxMapScale
      // 
      this.textBoxMapScale.Location = new System.Drawing.Point(99, 19);
      this.textBoxMapScale.Name = "textBoxMapScale";
      this.textBoxMapScale.Size = new System.Drawing.Size(59, 20);
      this.textBoxMapScale.TabIndex = 0;
      // 
      // labelMapScale
      // 
      this.labelMapScale.AutoSize = true;
      this.labelMapScale.Location = new System.Drawing.Point(10, 20);
      this.labelMapScale.Name = "labelMapScale";
      this.labelMapScale.Size = new System.Drawing.Size(35, 13);
      this.labelMapScale.TabIndex = 33;
      this.labelMapScale.Text = "Kartta";
      this.labelMapScale.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // labelV1
      // 
      this.labelV1.AutoSize = true;
      this.labelV1.Location = new System.Drawing.Point(83, 70);
      this.labelV1.Name = "labelV1";
      this.labelV1.Size = new System.Drawing.Size(16, 13);
      this.labelV1.TabIndex = 32;
      this.labelV1.Text = "1:";
      this.labelV1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // labelH1
      // 
      this.labelH1.AutoSize = true;
      this.labelH1.Location = new System.Drawing.Point(83, 45);
      this.labelH1.Name = "labelH1";
      this.labelH1.Size = new System.Drawing.Size(16, 13);
      this.labelH1.TabIndex = 29;
      this.labelH1.Text = "1:";
      this.labelH1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // textBoxVerticalScale
      // 
      this.textBoxVerticalScale.Location = new System.Drawing.Point(99, 69);
      this.textBoxVerticalScale.Name = "textBoxVerticalScale";
      this.textBoxVerticalScale.Size = new System.Drawing.Size(59, 20);
      this.textBoxVerticalScale.TabIndex = 2;
      // 
      // textBoxHorizontalScale
      // 
      this.textBoxHorizontalScale.Location = new System.Drawing.Point(99, 44);
      this.textBoxHorizontalScale.Name = "textBoxHorizontalScale";
      this.textBoxHorizontalScale.Size = new System.Drawing.Size(59, 20);
      this.textBoxHorizontalScale.TabIndex = 1;
      // 
      // labelVertical
      // 
      this.labelVertical.AutoSize = true;
      this.labelVertical.Location = new System.Drawing.Point(10, 70);
      this.labelVertical.Name = "labelVertical";
      this.labelVertical.Size = new System.Drawing.Size(32, 13);
      this.labelVertical.TabIndex = 30;
      this.labelVertical.Text = "Pysty";
      this.labelVertical.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // labelHorizontal
      // 
      this.labelHorizontal.AutoSize = true;
      this.labelHorizontal.Location = new System.Drawing.Point(10, 45);
      this.labelHorizontal.Name = "labelHorizontal";
      this.labelHorizontal.Size = new System.Drawing.Size(38, 13);
      this.labelHorizontal.TabIndex = 29;
      this.labelHorizontal.Text = "Vaaka";
      this.labelHorizontal.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // buttonSettings
      // 
      this.buttonSettings.Location = new System.Drawing.Point(364, 11);
      this.buttonSettings.Name = "buttonSettings";
      this.buttonSettings.Size = new System.Drawing.Size(76, 23);
      this.buttonSettings.TabIndex = 7;
      this.buttonSettings.Text = "Asetukset..";
      this.buttonSettings.UseVisualStyleBackColor = true;
      this.buttonSettings.Click += new System.EventHandler(this.buttonSettings_Click);
      // 
      // groupLlineArea
      // 
      this.groupLlineArea.Controls.Add(this.textBoxSectionId);
      this.groupLlineArea.Controls.Add(this.labelSectionId);
      this.groupLlineArea.Controls.Add(this.buttonLineSelection);
      this.groupLlineArea.Controls.Add(this.buttonLineDiagramsLeft);
      this.groupLlineArea.Controls.Add(this.textBoxLineDiagramsRight);
      this.groupLlineArea.Controls.Add(this.labelRightSide);
      this.groupLlineArea.Controls.Add(this.labelLeftSide);
      this.groupLlineArea.Controls.Add(this.labelSideDistances);
      this.groupLlineArea.Controls.Add(this.textBoxLineDiagramsLeft);
      this.groupLlineArea.Location = new System.Drawing.Point(195, 39);
      this.groupLlineArea.Name = "groupLlineArea";
      this.groupLlineArea.Size = new System.Drawing.Size(244, 137);
      this.groupLlineArea.TabIndex = 3;
      this.groupLlineArea.TabStop = false;
      this.groupLlineArea.Text = "Hakuehdot";
      // 
      // textBoxSectionId
      // 
      this.textBoxSectionId.Location = new System.Drawing.Point(90, 19);
      this.textBoxSectionId.Name = "textBoxSectionId";
      this.textBoxSectionId.Size = new System.Drawing.Size(58, 20);
      this.textBoxSectionId.TabIndex = 0;
      // 
      // labelSectionId
      // 
      this.labelSectionId.AutoSize = true;
      this.labelSectionId.Location = new System.Drawing.Point(10, 20);
      this.labelSectionId.Name = "labelSectionId";
      this.labelSectionId.Size = new System.Drawing.Size(46, 13);
      this.labelSectionId.TabIndex = 31;
      this.labelSectionId.Text = "Tunnus:";
      this.labelSectionId.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // buttonLineSelection
      // 
      this.buttonLineSelection.Location = new System.Drawing.Point(157, 18);
      this.buttonLineSelection.Name = "buttonLineSelection";
      this.buttonLineSelection.Size = new System.Drawing.Size(75, 23);
      this.buttonLineSelection.TabIndex = 1;
      this.buttonLineSelection.Text = "Leikkaus <";
      this.buttonLineSelection.UseVisualStyleBackColor = true;
      this.buttonLineSelection.Click += new System.EventHandler(this.buttonLineSelection_Click);
      // 
      // buttonLineDiagramsLeft
      // 
      this.buttonLineDiagramsLeft.Location = new System.Drawing.Point(157, 51);
      this.buttonLineDiagramsLeft.Name = "buttonLineDiagramsLeft";
      this.buttonLineDiagramsLeft.Size = new System.Drawing.Size(75, 23);
      this.buttonLineDiagramsLeft.TabIndex = 2;
      this.buttonLineDiagramsLeft.Text = "Osoita <";
      this.buttonLineDiagramsLeft.UseVisualStyleBackColor = true;
      this.buttonLineDiagramsLeft.Click += new System.EventHandler(this.buttonLineDiagramsLeft_Click);
      // 
      // textBoxLineDiagramsRight
      // 
      this.textBoxLineDiagramsRight.Location = new System.Drawing.Point(158, 103);
      this.textBoxLineDiagramsRight.Name = "textBoxLineDiagramsRight";
      this.textBoxLineDiagramsRight.Size = new System.Drawing.Size(73, 20);
      this.textBoxLineDiagramsRight.TabIndex = 4;
      // 
      // labelRightSide
      // 
      this.labelRightSide.AutoSize = true;
      this.labelRightSide.Location = new System.Drawing.Point(90, 104);
      this.labelRightSide.Name = "labelRightSide";
      this.labelRightSide.Size = new System.Drawing.Size(55, 13);
      this.labelRightSide.TabIndex = 26;
      this.labelRightSide.Text = "Oikea [m]:";
      this.labelRightSide.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // labelLeftSide
      // 
      this.labelLeftSide.AutoSize = true;
      this.labelLeftSide.Location = new System.Drawing.Point(90, 79);
      this.labelLeftSide.Name = "labelLeftSide";
      this.labelLeftSide.Size = new System.Drawing.Size(57, 13);
      this.labelLeftSide.TabIndex = 25;
      this.labelLeftSide.Text = "Vasen [m]:";
      this.labelLeftSide.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // labelSideDistances
      // 
      this.labelSideDistances.AutoSize = true;
      this.labelSideDistances.Location = new System.Drawing.Point(10, 53);
      this.labelSideDistances.Name = "labelSideDistances";
      this.labelSideDistances.Size = new System.Drawing.Size(75, 13);
      this.labelSideDistances.TabIndex = 25;
      this.labelSideDistances.Text = "Sivuetäisyydet";
      // 
      // textBoxLineDiagramsLeft
      // 
      this.textBoxLineDiagramsLeft.Location = new System.Drawing.Point(158, 78);
      this.textBoxLineDiagramsLeft.Name = "textBoxLineDiagramsLeft";
      this.textBoxLineDiagramsLeft.Size = new System.Drawing.Size(73, 20);
      this.textBoxLineDiagramsLeft.TabIndex = 3;
      // 
      // groupBoxScalePlaceElevations
      // 
      this.groupBoxScalePlaceElevations.Controls.Add(this.textBoxUpperElevation);
      this.groupBoxScalePlaceElevations.Controls.Add(this.labelUpperElevation);
      this.groupBoxScalePlaceElevations.Controls.Add(this.label1);
      this.groupBoxScalePlaceElevations.Controls.Add(this.labelLowerElevation);
      this.groupBoxScalePlaceElevations.Controls.Add(this.textBoxLowerElevation);
      this.groupBoxScalePlaceElevations.Controls.Add(this.checkBoxDefaultElevations);
      this.groupBoxScalePlaceElevations.Location = new System.Drawing.Point(12, 178);
      this.groupBoxScalePlaceElevations.Name = "groupBoxScalePlaceElevations";
      this.groupBoxScalePlaceElevations.Size = new System.Drawing.Size(172, 133);
      this.groupBoxScalePlaceElevations.TabIndex = 2;
      this.groupBoxScalePlaceElevations.TabStop = false;
      this.groupBoxScalePlaceElevations.Text = "Asteikon  korkeustasot";
      // 
      // textBoxUpperElevation
      // 
      this.textBoxUpperElevation.Location = new System.Drawing.Point(101, 74);
      this.textBoxUpperElevation.Name = "textBoxUpperElevation";
      this.textBoxUpperElevation.Size = new System.Drawing.Size(59, 20);
      this.textBoxUpperElevation.TabIndex = 1;
      this.textBoxUpperElevation.TextChanged += new System.EventHandler(this.textBoxUpperElevation_TextChanged);
      // 
      // labelUpperElevation
      // 
      this.labelUpperElevation.AutoSize = true;
      this.labelUpperElevation.Location = new System.Drawing.Point(14, 75);
      this.labelUpperElevation.Name = "labelUpperElevation";
      this.labelUpperElevation.Size = new System.Drawing.Size(69, 13);
      this.labelUpperElevation.TabIndex = 39;
      this.labelUpperElevation.Text = "Yläreuna [m]:";
      this.labelUpperElevation.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // label1
      // 
      this.label1.AutoSize = true;
      this.label1.Location = new System.Drawing.Point(10, 50);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(100, 13);
      this.label1.TabIndex = 38;
      this.label1.Text = "Korkeuslukemat [m]";
      // 
      // labelLowerElevation
      // 
      this.labelLowerElevation.AutoSize = true;
      this.labelLowerElevation.Location = new System.Drawing.Point(14, 100);
      this.labelLowerElevation.Name = "labelLowerElevation";
      this.labelLowerElevation.Size = new System.Drawing.Size(69, 13);
      this.labelLowerElevation.TabIndex = 34;
      this.labelLowerElevation.Text = "Alareuna [m]:";
      this.labelLowerElevation.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // textBoxLowerElevation
      // 
      this.textBoxLowerElevation.Location = new System.Drawing.Point(101, 99);
      this.textBoxLowerElevation.Name = "textBoxLowerElevation";
      this.textBoxLowerElevation.Size = new System.Drawing.Size(59, 20);
      this.textBoxLowerElevation.TabIndex = 2;
      this.textBoxLowerElevation.TextChanged += new System.EventHandler(this.textBoxLowerElevation_TextChanged);
      // 
      // checkBoxDefaultElevations
      // 
      this.checkBoxDefaultElevations.AutoSize = true;
      this.checkBoxDefaultElevations.Location = new System.Drawing.Point(13, 24);
      this.checkBoxDefaultElevations.Name = "checkBoxDefaultElevations";
      this.checkBoxDefaultElevations.Size = new System.Drawing.Size(151, 17);
      this.checkBoxDefaultElevations.TabIndex = 0;
      this.checkBoxDefaultElevations.Text = "Automaattiset korkeusrajat";
      this.checkBoxDefaultElevations.UseVisualStyleBackColor = true;
      // 
      // buttonCancel
      // 
      this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.buttonCancel.Location = new System.Drawing.Point(365, 288);
      this.buttonCancel.Name = "buttonCancel";
      this.buttonCancel.Size = new System.Drawing.Size(75, 23);
      this.buttonCancel.TabIndex = 6;
      this.buttonCancel.Text = "Cancel";
      this.buttonCancel.UseVisualStyleBackColor = true;
      this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
      // 
      // buttonOK
      // 
      this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.buttonOK.Location = new System.Drawing.Point(276, 288);
      this.buttonOK.Name = "buttonOK";
      this.buttonOK.Size = new System.Drawing.Size(75, 23);
      this.buttonOK.TabIndex = 5;
      this.buttonOK.Text = "Ok";
      this.buttonOK.UseVisualStyleBackColor = true;
      this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
      // 
      // checkBoxTerrainModelInterpolation
      // 
      this.checkBoxTerrainModelInterpolation.AutoSize = true;
      this.checkBoxTerrainModelInterpolation.Location = new System.Drawing.Point(209, 199);
      this.checkBoxTerrainModelInterpolation.Name = "checkBoxTerrainModelInterpolation";
      this.checkBoxTerrainModelInterpolation.Size = new System.Drawing.Size(196, 17);
      this.checkBoxTerrainModelInterpolation.TabIndex = 4;
      this.checkBoxTerrainModelInterpolation.Text = "Hae pintamallit maastotietokannasta";
      this.checkBoxTerrainModelInterpolation.UseVisualStyleBackColor = true;
      // 
      // SoundingsSection
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(451, 322);
      this.Controls.Add(this.checkBoxTerrainModelInterpolation);
      this.Controls.Add(this.buttonCancel);
      this.Controls.Add(this.buttonOK);
      this.Controls.Add(this.groupBoxScalePlaceElevations);
      this.Controls.Add(this.groupLlineArea);
      this.Controls.Add(this.buttonSettings);
      this.Controls.Add(this.groupBoxScales);
      this.Controls.Add(this.comboBoxProjects);
      this.Controls.Add(this.labelLineDiagramsProject);
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.MaximizeBox = false;
      this.MaximumSize = new System.Drawing.Size(467, 361);
      this.MinimizeBox = false;
      this.MinimumSize = new System.Drawing.Size(467, 361);
      this.Name = "SoundingsSection";
      this.Text = "Leikkausdiagrammi";
      this.groupBoxScales.ResumeLayout(false);
      this.groupBoxScales.PerformLayout();
      this.groupLlineArea.ResumeLayout(false);
      this.groupLlineArea.PerformLayout();
      this.groupBoxScalePlaceElevations.ResumeLayout(false);
      this.groupBoxScalePlaceElevations.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();

    }


    #endregion
  }
}
