/*
 * Lets the user edit column drawing settings (two height limits, a layer name format, six colours
 * and a flag for manually added columns) held in a clsSettings object built from the transaction
 * passed to the constructor. On Load the controls are filled from that object, and from then on
 * each control's change or click handler writes straight back into it. Only the OK button calls
 * saveSettings; Cancel just closes the form. The two height boxes share the _inEvent flag, so
 * rewriting a box's own text does not re-enter its handler.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SolteVel.Stabilization
{
    public class frmSettings : Form
    {
        /// <summary>
        /// Edited in place by the handlers; its values reach storage only through saveSettings in
        /// btnOk_Click.
        /// </summary>
        private clsSettings _clsSettings;
        /// <summary>
        /// Re-entrancy flag shared by both height handlers: while one runs, a TextChanged raised by
        /// its own Text assignment returns at once.
        /// </summary>
        private bool _inEvent;

        /// <summary>
        /// Container for designer components such as imageList1, released in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private Button btnNegativeColumnColor;
        private Label lblMaxColumnHeight;
        private TextBox txtMaxHeight;
        private Button btnCancel;
        private Button btnOk;
        private GroupBox grpColors;
        private GroupBox grpLimits;
        private TextBox txtLayerNameFormat;
        private Label lblLayerPrefix;
        private Label lblNegativeColorheight;
        private Button btnLayersColor;
        private Button btnCrossingBorderColor;
        private Label lblLowHeightColor;
        private Label lblCrossingBorderColor;
        private Label lblLayersColor;
        private Button btnLowHeightColor;
        private Label lblManuallyAddedColor;
        private Button btnManuallyAddedColor;
        private Button btnDefaultLayerNameFormat;
        private CheckBox chkRemoveManualColumnsWhenUpdating;
        private Button btnHighHeightColor;
        private Label lblHighHeightColor;
        private ImageList imageList1;
        private Label lblLowColumnHeight;
        private TextBox txtLowHeight;

        // constructor
        public frmSettings(clsTransaction tr) : base()
        {
            // Controls are built before the settings object exists, so any event raised during
            // InitializeComponent finds _clsSettings null and is ignored by the handlers that
            // check for it.
            InitializeComponent();
            _clsSettings = new clsSettings(tr);
        }

        // load this form
        private void frmSettings_Load(System.Object sender, System.EventArgs e)
        {
            // Label captions are taken from the string resources at load time, replacing whatever
            // InitializeComponent applied.
            lblLayersColor.Text = SolteVel.Stabilization.Properties.Resources.COLUMN_LAYER_COLOR;
            lblNegativeColorheight.Text = SolteVel.Stabilization.Properties.Resources.COLUMN_NEGATIVE_HEIGHT_COLOR;
            lblLowHeightColor.Text = SolteVel.Stabilization.Properties.Resources.COLUMN_LOW_HEIGHT_COLOR;
            lblHighHeightColor.Text = SolteVel.Stabilization.Properties.Resources.COLUMN_HIGH_HEIGHT_COLOR;
            lblCrossingBorderColor.Text = SolteVel.Stabilization.Properties.Resources.COLUMN_CROSSING_BORDER_COLOR;
            lblManuallyAddedColor.Text = SolteVel.Stabilization.Properties.Resources.COLUMN_MANUALLY_ADDED_COLOR;

            // Assigning these control values raises their change events, which copy the values
            // back into _clsSettings; the height handlers also normalise the box text when it is
            // not focused.
            if (_clsSettings != null)
            {
                txtLowHeight.Text = _clsSettings.LowHeight.ToString();
                txtMaxHeight.Text = _clsSettings.MaxHeight.ToString();
                txtLayerNameFormat.Text = _clsSettings.LayerNameFormat;
                btnLayersColor.BackColor = _clsSettings.ColumnLayersColor;
                btnNegativeColumnColor.BackColor = _clsSettings.ColumnNegativeHeightColors;
                btnLowHeightColor.BackColor = _clsSettings.ColumnLowHeightColor;
                btnHighHeightColor.BackColor = _clsSettings.ColumnHighHeightColor;
                btnCrossingBorderColor.BackColor = _clsSettings.ColumnCrossingBorderColor;
                btnManuallyAddedColor.BackColor = _clsSettings.ColumnManuallyAddedColor;
                chkRemoveManualColumnsWhenUpdating.Checked = _clsSettings.RemoveManuallyAddedColumnsWhenUpdating;
            }
        }

        private void btnOk_Click(object sender, System.EventArgs e)
        {
            // The dialog result is set before saving, and saveSettings persists the values that
            // the handlers have already gathered into _clsSettings.
            this.DialogResult = DialogResult.OK;
            _clsSettings.saveSettings();
            this.Close();
        }

        private void btnCancel_Click(object sender, System.EventArgs e)
        {
            // There is no save call here, so the changes written into _clsSettings are not
            // persisted by this form.
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void txtLayerNameFormat_TextChanged(object sender, System.EventArgs e)
        {
            if (_clsSettings == null)
                return;
            _clsSettings.LayerNameFormat = txtLayerNameFormat.Text;
        }

        private void btnNegativeColumnColor_Click(object sender, System.EventArgs e)
        {
            // If the colour dialog is cancelled, neither the setting nor the button changes;
            // otherwise both take the chosen colour, so the button previews it. The other colour
            // buttons follow the same pattern.
            ColorDialog dlg = new ColorDialog();
            if (dlg.ShowDialog() != DialogResult.OK)
                return;
            _clsSettings.ColumnNegativeHeightColors = dlg.Color;
            btnNegativeColumnColor.BackColor = dlg.Color;
        }

        private void btnLayersColor_Click(object sender, EventArgs e)
        {
            ColorDialog dlg = new ColorDialog();
            if (dlg.ShowDialog() != DialogResult.OK)
                return;
            _clsSettings.ColumnLayersColor = dlg.Color;
            btnLayersColor.BackColor = dlg.Color;
        }

        private void btnCrossingBorderColor_Click(object sender, System.EventArgs e)
        {
            ColorDialog dlg = new ColorDialog();
            if (dlg.ShowDialog() != DialogResult.OK)
                return;
            _clsSettings.ColumnCrossingBorderColor = dlg.Color;
            btnCrossingBorderColor.BackColor = dlg.Color;
        }

        private void btnManuallyAddedColor_Click(object sender, System.EventArgs e)
        {
            ColorDialog dlg = new ColorDialog();
            if (dlg.ShowDialog() != DialogResult.OK)
                return;
            _clsSettings.ColumnManuallyAddedColor = dlg.Color;
            btnManuallyAddedColor.BackColor = dlg.Color;
        }

        private void btnDefaultLayerNameFormat_Click(System.Object sender, System.EventArgs e)
        {
            // Setting Text raises txtLayerNameFormat_TextChanged, and that handler is what stores
            // this default format into the settings.
            txtLayerNameFormat.Text = "MILEREX_<A>_<AreaCode>";
        }

        private void chkRemoveManualColumnsWhenUpdating_CheckedChanged(System.Object sender, System.EventArgs e)
        {
            // This also runs when Load sets Checked to a different value, and then writes the
            // loaded value straight back.
            _clsSettings.RemoveManuallyAddedColumnsWhenUpdating = chkRemoveManualColumnsWhenUpdating.Checked;
        }

        private void btnLowHeightColor_Click(System.Object sender, System.EventArgs e)
        {
            ColorDialog dlg = new ColorDialog();
            if (dlg.ShowDialog() != DialogResult.OK)
                return;
            _clsSettings.ColumnLowHeightColor = dlg.Color;
            btnLowHeightColor.BackColor = dlg.Color;
        }

        private void btnHighHeightColor_Click(System.Object sender, System.EventArgs e)
        {
            ColorDialog dlg = new ColorDialog();
            if (dlg.ShowDialog() != DialogResult.OK)
                return;
            _clsSettings.ColumnHighHeightColor = dlg.Color;
            btnHighHeightColor.BackColor = dlg.Color;
        }

        private void txtMaxHeight_TextChanged(System.Object sender, System.EventArgs e)
        {
            // The flag is set before the null check and parsing so that the Text assignment below,
            // which raises this event again, returns immediately. For example, if an unfocused box
            // holds "7.0" and it parses to 7, MaxHeight becomes 7 and the box is rewritten as "7".
            // The nested TextChanged from that rewrite exits on _inEvent.
            if (_inEvent) return;
            _inEvent = true;

            if (_clsSettings == null)
                return;

            double? testValue = clsValidateInput.getDoubleFromString(txtMaxHeight.Text);
            // Empty or unparsable text falls back to 21. While the user is typing, the box text is
            // left as typed.
            if (testValue == null) { testValue = 21; } // Force to Default if Null/Non-parsable
            _clsSettings.MaxHeight = (double)testValue;
            // When the box is not being edited, it is rewritten in double.ToString form, so it
            // shows the value actually stored in the settings.
            if (!txtMaxHeight.Focused)
                txtMaxHeight.Text = ((double)testValue).ToString();
            _inEvent = false;
        }

        private void txtLowHeight_TextChanged(System.Object sender, System.EventArgs e)
        {
            // This uses the same scheme as txtMaxHeight_TextChanged, with 1 instead of 21 as the
            // fallback.
            if (_inEvent) return;
            _inEvent = true;

            if (_clsSettings == null)
                return;

            double? testValue = clsValidateInput.getDoubleFromString(txtLowHeight.Text);
            // Empty or unparsable text falls back to 1. While the user is typing, the box text is
            // left as typed.
            if (testValue == null) { testValue = 1; } // Force to Default if Null/Non-parsable
            _clsSettings.LowHeight = (double)testValue;
            // As with the maximum height, the box is rewritten only when it is unfocused, so the
            // user's typing is not disturbed.
            if (!txtLowHeight.Focused)
                txtLowHeight.Text = ((double)testValue).ToString();
            _inEvent = false;
        }

        /// <summary>
        /// Releases the designer container, and imageList1 with it, before the base form disposes
        /// its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds every control, applies its layout and text from the form's resource file, and
        /// wires each event handler, including Load. Layout is suspended while the controls are
        /// created and resumed once all of them are added.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmSettings));
            this.btnNegativeColumnColor = new Button();
            this.lblMaxColumnHeight = new Label();
            this.txtMaxHeight = new TextBox();
            this.btnCancel = new Button();
            this.btnOk = new Button();
            this.grpColors = new GroupBox();
            this.btnHighHeightColor = new Button();
            this.lblHighHeightColor = new Label();
            this.lblManuallyAddedColor = new Label();
            this.btnManuallyAddedColor = new Button();
            this.lblLowHeightColor = new Label();
            this.lblCrossingBorderColor = new Label();
            this.lblLayersColor = new Label();
            this.btnLowHeightColor = new Button();
            this.btnCrossingBorderColor = new Button();
            this.btnLayersColor = new Button();
            this.lblNegativeColorheight = new Label();
            this.grpLimits = new GroupBox();
            this.lblLowColumnHeight = new Label();
            this.txtLowHeight = new TextBox();
            this.btnDefaultLayerNameFormat = new Button();
            this.txtLayerNameFormat = new TextBox();
            this.lblLayerPrefix = new Label();
            this.chkRemoveManualColumnsWhenUpdating = new CheckBox();
            this.imageList1 = new ImageList(this.components);
            this.grpColors.SuspendLayout();
            this.grpLimits.SuspendLayout();
            this.SuspendLayout();
            //
            // btnNegativeColumnColor
            //
            resources.ApplyResources(this.btnNegativeColumnColor, "btnNegativeColumnColor");
            this.btnNegativeColumnColor.BackColor = SystemColors.Control;
            this.btnNegativeColumnColor.Name = "btnNegativeColumnColor";
            this.btnNegativeColumnColor.UseVisualStyleBackColor = false;
            this.btnNegativeColumnColor.Click += new EventHandler(this.btnNegativeColumnColor_Click);
            //
            // lblMaxColumnHeight
            //
            resources.ApplyResources(this.lblMaxColumnHeight, "lblMaxColumnHeight");
            this.lblMaxColumnHeight.Name = "lblMaxColumnHeight";
            //
            // txtMaxHeight
            //
            resources.ApplyResources(this.txtMaxHeight, "txtMaxHeight");
            this.txtMaxHeight.Name = "txtMaxHeight";
            this.txtMaxHeight.TextChanged += new EventHandler(this.txtMaxHeight_TextChanged);
            //
            // btnCancel
            //
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            //
            // btnOk
            //
            resources.ApplyResources(this.btnOk, "btnOk");
            this.btnOk.Name = "btnOk";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new EventHandler(this.btnOk_Click);
            //
            // grpColors
            //
            resources.ApplyResources(this.grpColors, "grpColors");
            this.grpColors.Controls.Add(this.btnHighHeightColor);
            this.grpColors.Controls.Add(this.lblHighHeightColor);
            this.grpColors.Controls.Add(this.lblManuallyAddedColor);
            this.grpColors.Controls.Add(this.btnManuallyAddedColor);
            this.grpColors.Controls.Add(this.lblLowHeightColor);
            this.grpColors.Controls.Add(this.lblCrossingBorderColor);
            this.grpColors.Controls.Add(this.lblLayersColor);
            this.grpColors.Controls.Add(this.btnLowHeightColor);
            this.grpColors.Controls.Add(this.btnCrossingBorderColor);
            this.grpColors.Controls.Add(this.btnLayersColor);
            this.grpColors.Controls.Add(this.lblNegativeColorheight);
            this.grpColors.Controls.Add(this.btnNegativeColumnColor);
            this.grpColors.Name = "grpColors";
            this.grpColors.TabStop = false;
            //
            // btnHighHeightColor
            //
            resources.ApplyResources(this.btnHighHeightColor, "btnHighHeightColor");
            this.btnHighHeightColor.Name = "btnHighHeightColor";
            this.btnHighHeightColor.UseVisualStyleBackColor = true;
            this.btnHighHeightColor.Click += new EventHandler(this.btnHighHeightColor_Click);
            //
            // lblHighHeightColor
            //
            resources.ApplyResources(this.lblHighHeightColor, "lblHighHeightColor");
            this.lblHighHeightColor.Name = "lblHighHeightColor";
            //
            // lblManuallyAddedColor
            //
            resources.ApplyResources(this.lblManuallyAddedColor, "lblManuallyAddedColor");
            this.lblManuallyAddedColor.Name = "lblManuallyAddedColor";
            //
            // btnManuallyAddedColor
            //
            resources.ApplyResources(this.btnManuallyAddedColor, "btnManuallyAddedColor");
            this.btnManuallyAddedColor.Name = "btnManuallyAddedColor";
            this.btnManuallyAddedColor.UseVisualStyleBackColor = true;
            this.btnManuallyAddedColor.Click += new EventHandler(this.btnManuallyAddedColor_Click);
            //
            // lblLowHeightColor
            //
            resources.ApplyResources(this.lblLowHeightColor, "lblLowHeightColor");
            this.lblLowHeightColor.Name = "lblLowHeightColor";
            //
            // lblCrossingBorderColor
            //
            resources.ApplyResources(this.lblCrossingBorderColor, "lblCrossingBorderColor");
            this.lblCrossingBorderColor.Name = "lblCrossingBorderColor";
            //
            // lblLayersColor
            //
            resources.ApplyResources(this.lblLayersColor, "lblLayersColor");
            this.lblLayersColor.Name = "lblLayersColor";
            //
            // btnLowHeightColor
            //
            resources.ApplyResources(this.btnLowHeightColor, "btnLowHeightColor");
            this.btnLowHeightColor.Name = "btnLowHeightColor";
            this.btnLowHeightColor.UseVisualStyleBackColor = true;
            this.btnLowHeightColor.Click += new EventHandler(this.btnLowHeightColor_Click);
            //
            // btnCrossingBorderColor
            //
            resources.ApplyResources(this.btnCrossingBorderColor, "btnCrossingBorderColor");
            this.btnCrossingBorderColor.Name = "btnCrossingBorderColor";
            this.btnCrossingBorderColor.UseVisualStyleBackColor = true;
            this.btnCrossingBorderColor.Click += new EventHandler(this.btnCrossingBorderColor_Click);
            //
            // btnLayersColor
            //
            resources.ApplyResources(this.btnLayersColor, "btnLayersColor");
            this.btnLayersColor.Name = "btnLayersColor";
            this.btnLayersColor.UseVisualStyleBackColor = false;
            this.btnLayersColor.Click += new EventHandler(this.btnLayersColor_Click);
            //
            // lblNegativeColorheight
            //
            resources.ApplyResources(this.lblNegativeColorheight, "lblNegativeColorheight");
            this.lblNegativeColorheight.Name = "lblNegativeColorheight";
            //
            // grpLimits
            //
            resources.ApplyResources(this.grpLimits, "grpLimits");
            this.grpLimits.Controls.Add(this.lblLowColumnHeight);
            this.grpLimits.Controls.Add(this.txtLowHeight);
            this.grpLimits.Controls.Add(this.btnDefaultLayerNameFormat);
            this.grpLimits.Controls.Add(this.txtLayerNameFormat);
            this.grpLimits.Controls.Add(this.lblLayerPrefix);
            this.grpLimits.Controls.Add(this.lblMaxColumnHeight);
            this.grpLimits.Controls.Add(this.txtMaxHeight);
            this.grpLimits.Name = "grpLimits";
            this.grpLimits.TabStop = false;
            //
            // lblLowColumnHeight
            //
            resources.ApplyResources(this.lblLowColumnHeight, "lblLowColumnHeight");
            this.lblLowColumnHeight.Name = "lblLowColumnHeight";
            //
            // txtLowHeight
            //
            resources.ApplyResources(this.txtLowHeight, "txtLowHeight");
            this.txtLowHeight.Name = "txtLowHeight";
            this.txtLowHeight.TextChanged += new EventHandler(this.txtLowHeight_TextChanged);
            //
            // btnDefaultLayerNameFormat
            //
            resources.ApplyResources(this.btnDefaultLayerNameFormat, "btnDefaultLayerNameFormat");
            this.btnDefaultLayerNameFormat.Name = "btnDefaultLayerNameFormat";
            this.btnDefaultLayerNameFormat.UseVisualStyleBackColor = true;
            this.btnDefaultLayerNameFormat.Click += new EventHandler(this.btnDefaultLayerNameFormat_Click);
            //
            // txtLayerNameFormat
            //
            resources.ApplyResources(this.txtLayerNameFormat, "txtLayerNameFormat");
            this.txtLayerNameFormat.Name = "txtLayerNameFormat";
            this.txtLayerNameFormat.TextChanged += new EventHandler(this.txtLayerNameFormat_TextChanged);
            //
            // lblLayerPrefix
            //
            resources.ApplyResources(this.lblLayerPrefix, "lblLayerPrefix");
            this.lblLayerPrefix.Name = "lblLayerPrefix";
            //
            // chkRemoveManualColumnsWhenUpdating
            //
            resources.ApplyResources(this.chkRemoveManualColumnsWhenUpdating, "chkRemoveManualColumnsWhenUpdating");
            this.chkRemoveManualColumnsWhenUpdating.Name = "chkRemoveManualColumnsWhenUpdating";
            this.chkRemoveManualColumnsWhenUpdating.UseVisualStyleBackColor = true;
            this.chkRemoveManualColumnsWhenUpdating.CheckedChanged += new EventHandler(this.chkRemoveManualColumnsWhenUpdating_CheckedChanged);
            //
            // imageList1
            //
            this.imageList1.ColorDepth = ColorDepth.Depth8Bit;
            resources.ApplyResources(this.imageList1, "imageList1");
            this.imageList1.TransparentColor = Color.Transparent;
            //
            // frmSettings
            //
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.chkRemoveManualColumnsWhenUpdating);
            this.Controls.Add(this.grpLimits);
            this.Controls.Add(this.grpColors);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.Name = "frmSettings";
            this.ShowIcon = false;
            this.Load += new EventHandler(this.frmSettings_Load);
            this.grpColors.ResumeLayout(false);
            this.grpColors.PerformLayout();
            this.grpLimits.ResumeLayout(false);
            this.grpLimits.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
