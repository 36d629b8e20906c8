/*
 * Holds the options of an InfraModel export in a dialog. Each property is a pass-through to one
 * control, so the form keeps no copy of its own. A caller sets the properties to fill the controls
 * before showing the form, and reads them back afterwards to get what the user chose.
 */
using System.Windows.Forms;

namespace StringLineEditor
{
    /// <summary>
    /// The options of the InfraModel export: what is written and removed, the surface coding and
    /// the file's header data.
    /// </summary>
    public partial class ExportOptionsForm : Form
    {
        public ExportOptionsForm()
        {
            // Every property below reads or writes a control field, so the properties are usable
            // only after this call has set up the form.
            InitializeComponent();
        }

        /// <summary>
        /// Each bool is the Checked state of its check box. A box left in the indeterminate state
        /// also reports true.
        /// </summary>
        public bool IsSourceData { get { return this.checkBoxIsSourceData.Checked; } set { this.checkBoxIsSourceData.Checked = value; } }
        public bool EraseIrregularLinesFromFile { get { return this.checkBoxEraseIrregularLinesFromFile.Checked; } set { this.checkBoxEraseIrregularLinesFromFile.Checked = value; } }
        public bool EraseSourceDataFromFile { get { return this.checkBoxEraseSourceDataFromFile.Checked; } set { this.checkBoxEraseSourceDataFromFile.Checked = value; } }
        public bool EraseSurfacesFromFile { get { return this.checkBoxEraseSurfacesFromFile.Checked; } set { this.checkBoxEraseSurfacesFromFile.Checked = value; } }
        public bool RemoveDuplicateTriangles { get { return this.checkBoxRemoveDuplicateTriangles.Checked; } set { this.checkBoxRemoveDuplicateTriangles.Checked = value; } }
        public bool WriteNewFile { get { return this.checkBoxWriteNewFile.Checked; } set { this.checkBoxWriteNewFile.Checked = value; } }
        public bool IsIM3 { get { return this.checkBoxIsIM3.Checked; } set { this.checkBoxIsIM3.Checked = value; } }
        /// <summary>
        /// Returns the combo box's Text, not a selected item, so text typed into the box passes
        /// through unchecked as the coding system name.
        /// </summary>
        public string SurfaceCodingSystem { get { return this.comboBoxSurfaceCodingSystem.Text; } set { this.comboBoxSurfaceCodingSystem.Text = value; } }
        /// <summary>
        /// The text properties return what the boxes hold, untrimmed and unvalidated. An empty box
        /// gives an empty string, and setting null also reads back as an empty string.
        /// </summary>
        public string SurfaceCode { get { return this.textBoxSurfaceCode.Text; } set { this.textBoxSurfaceCode.Text = value; } }
        public string SurfaceName { get { return this.textBoxSurfaceName.Text; } set { this.textBoxSurfaceName.Text = value; } }
        public string CreatedByName { get { return this.textBoxCreatedByName.Text; } set { this.textBoxCreatedByName.Text = value; } }
        public string CreatedByEmail { get { return this.textBoxCreatedByEmail.Text; } set { this.textBoxCreatedByEmail.Text = value; } }
        public string CreatedByCompany { get { return this.textBoxCreatedByCompany.Text; } set { this.textBoxCreatedByCompany.Text = value; } }
        public string CreatedByCompanyUrl { get { return this.textBoxCreatedByCompanyUrl.Text; } set { this.textBoxCreatedByCompanyUrl.Text = value; } }
        public string ProjectName { get { return this.textBoxProjectName.Text; } set { this.textBoxProjectName.Text = value; } }
        public string ProjectDesc { get { return this.textBoxProjectDesc.Text; } set { this.textBoxProjectDesc.Text = value; } }
        public string CsEpsgName { get { return this.textBoxCsEpsgName.Text; } set { this.textBoxCsEpsgName.Text = value; } }
        /// <summary>
        /// The EPSG code stays a string and is not parsed here, so non-numeric input reaches the
        /// caller unchanged.
        /// </summary>
        public string CsEpsgCode { get { return this.textBoxCsEpsgCode.Text; } set { this.textBoxCsEpsgCode.Text = value; } }
        public string CsHorizontalName { get { return this.textBoxCsHorizontalName.Text; } set { this.textBoxCsHorizontalName.Text = value; } }
        public string CsVerticalName { get { return this.textBoxCsVerticalName.Text; } set { this.textBoxCsVerticalName.Text = value; } }
        public string RoadwayName { get { return this.textBoxRoadwayName.Text; } set { this.textBoxRoadwayName.Text = value; } }
        public string RoadwayDesc { get { return this.textBoxRoadwayDesc.Text; } set { this.textBoxRoadwayDesc.Text = value; } }
        public string AlignmentRefs { get { return this.textBoxAlignmentRefs.Text; } set { this.textBoxAlignmentRefs.Text = value; } }
        public string PlanFeaturesName { get { return this.textBoxPlanFeaturesName.Text; } set { this.textBoxPlanFeaturesName.Text = value; } }
    }
}
