/*
 * A modal settings dialog that edits a private copy of the options dataset passed in. The
 * constructor merges that dataset into the designer's npSOptionsDs1, to which most checkboxes,
 * date pickers and text boxes are data-bound. The radio button groups have no bindings:
 * SetManualValues translates integer columns into checked buttons, and GetManualValues translates
 * them back. On OK, ApplyValues copies the edited data back into the caller's dataset and can save
 * it as the default; Cancel leaves the caller's dataset untouched. Sounding type checkboxes are
 * hidden and cleared when the connected database does not report a matching table.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Reflection;
using System.Diagnostics;
using Cyvovo.Beldalio.SolteVel;
using Cyvovo.Beldalio.SolteVel.Common;
using System.Data;

namespace Cyvovo.Beldalio.SolteVel
{
    public partial class SolteVelParams : System.Windows.Forms.Form
    {
        /// <summary>
        /// Caller's dataset. It is only written in ApplyValues; all editing happens on
        /// npSOptionsDs1.
        /// </summary>
        private NpSOptionsDs soptDs = null;
        /// <summary>
        /// True when the database version string starts with "18.00.00". The HK checkbox then gets
        /// no label and is hidden and disabled.
        /// </summary>
        private bool hkmissing = false;
        /// <summary>
        /// Stays null when not connected or when the query throws. Null means no sounding type is
        /// hidden, and Select all sets every column.
        /// </summary>
        private System.Collections.Generic.List<string> supportedTableNames = null;
        // default page code
        private int pageCode = 0;


        /// <param name="soptDs">Options dataset</param>
        public SolteVelParams(NpSOptionsDs soptDs)
        {
            this.soptDs = soptDs;
            InitializeComponent();
            // npSOptionsDs1 only exists after InitializeComponent, so the merge must follow it.
            // The bound controls then show the merged values.
            npSOptionsDs1.Merge(this.soptDs); // olettaa soptDs sisältävän kaikki sopionsDs taulut
            if (Soundings.solteVelDbVersion.StartsWith("18.00.00"))
            {
                hkmissing = true;
            }
            // Must run after hkmissing is decided, because it skips the "hk" label lookup when
            // that flag is set.
            SetCheckBoxText();
            SetManualValues(); // radiobuttonien tekstit ja yms. muut, joita ei ole datasetissä
            GetSetValues(false); // getset boolean
            if (hkmissing) 
            {
                this.checkBoxHK.Enabled = false;
                this.checkBoxHK.Visible = false;
            }
        }

        /// <summary>
        /// Soundingtype name and label texts changed to checkboxtexts
        /// </summary>
        void SetCheckBoxText()
        {
            // set tutkimustyyppien tekstit dataset labelien mukaan
            this.checkBoxTU.Text = general.soundingTypes.Labels["tu"];
            // These keys are read without the ContainsKey guard used for "vpk" below.
            this.checkBoxTR.Text = general.soundingTypes.Labels["tr"];
            this.checkBoxPA.Text = general.soundingTypes.Labels["pa"];
            this.checkBoxHE.Text = general.soundingTypes.Labels["he"];
            if (!hkmissing) 
            {
                this.checkBoxHK.Text = general.soundingTypes.Labels["hk"];
            }
            this.checkBoxSI.Text = general.soundingTypes.Labels["si"];
            this.checkBoxPT.Text = general.soundingTypes.Labels["pt"];
            this.checkBoxKE.Text = general.soundingTypes.Labels["ke"];
            this.checkBoxKO.Text = general.soundingTypes.Labels["ko"];
            this.checkBoxHP.Text = general.soundingTypes.Labels["hp"];
            this.checkBoxPO.Text = general.soundingTypes.Labels["po"];
            this.checkBoxNO.Text = general.soundingTypes.Labels["no"];
            this.checkBoxNE.Text = general.soundingTypes.Labels["ne"];
            this.checkBoxVK.Text = general.soundingTypes.Labels["vk"];
            if (general.soundingTypes.Labels.ContainsKey("vpk"))
            {
                checkBoxVPK.Text = general.soundingTypes.Labels["vpk"];
            }
            this.checkBoxVO.Text = general.soundingTypes.Labels["vo"];
            this.checkBoxVP.Text = general.soundingTypes.Labels["vp"];
            this.checkBoxMW.Text = general.soundingTypes.Labels["mw"];
            this.checkBoxKR.Text = general.soundingTypes.Labels["kr"];
            this.checkBoxHU.Text = general.soundingTypes.Labels["hu"];

            // Any exception from the query is swallowed. supportedTableNames then stays null and
            // every checkbox remains visible.
            try
            {
                if (Soundings.npsOl.Connected)
                {
                    supportedTableNames = Soundings.npsOl.GetSupportedTableNames("SOUNDING");
                }
            }
            catch (System.Exception)
             {
           }
            // Only these types are checked against the database tables. "vk" and "vpk" also get
            // labels above; the loop re-applies the label when one exists.
            string[] controlNames = new string[] { "cu", "hv", "pi", "ly", "pr", "cp", "pm", "ps", "vpk", "vk"};
            // Assumes the SoundingsType table has at least one row.
            Cyvovo.Beldalio.SolteVel.Common.NpSOptionsDs.SoundingsTypeRow st = npSOptionsDs1.SoundingsType[0];
            
            foreach (string controlName in controlNames)
            {
                // For example, "vpk" becomes field "checkBoxVPK". The reflection lookup relies on
                // the designer field names following this pattern.
                string cname = "checkBox" + controlName.ToUpper();

                FieldInfo fieldInfo = this.GetType().GetField(cname, BindingFlags.Instance | BindingFlags.NonPublic);
                if (fieldInfo == null)
                {
                    // A missing field pauses an attached debugger; otherwise that name is skipped.
                    if (Debugger.IsAttached)
                        Debugger.Break();
                    continue;
                }
                CheckBox checkBox = (CheckBox)fieldInfo.GetValue(this);
                if (general.soundingTypes.Labels.ContainsKey(controlName))
                {
                    checkBox.Text = general.soundingTypes.Labels[controlName];
                }
                // For example, "cu" needs "CU_SOUNDING" in the list. Without it the checkbox is
                // hidden and disabled, and the column is forced to false so the type cannot stay
                // selected.
                if (supportedTableNames != null && supportedTableNames.Contains(controlName.ToUpper() + "_SOUNDING") == false)
                {
                    checkBox.Visible = false;
                    checkBox.Enabled = false;
                    st[controlName] = false;
                }
            }

        }

        /// <summary>
        ///     Gets (set == false) or sets (set == true) the boolean values from the dataset to the correct controls
        /// </summary>
        private void GetSetValues(bool bSet)
        {
            // Only SearchLimitBy is handled here: 1 means the updated radio button, 0 means the
            // sample date one.
            if (bSet) // set results to the dataset
            {
                npSOptionsDs1.Map[0].SearchLimitBy = radioButtonSampleUpdated.Checked? 1 : 0;
            }
            else // get values from the dataset
            {
                // Any stored value other than 1 falls back to the sample date radio button.
                switch (npSOptionsDs1.Map[0].SearchLimitBy)
                {
                    case 0:
                    default:
                        radioButtonSampleDate.Checked = true;
                        radioButtonSampleUpdated.Checked = false;
                        break;
                    case 1:
                        radioButtonSampleDate.Checked = false;
                        radioButtonSampleUpdated.Checked = true;
                        break;
                }
            }
        }


        /// <summary>
        ///     Manual setting of radiobutton values
        /// </summary>
        private void SetManualValues()
        {
            // Karttaoptiot asetetaan ensin
            int ProjOrWork = npSOptionsDs1.Map[0].ProjOrWork;
            // Read mapping is 0 = none, 1 = project, and anything else = work number.
            // GetManualValues writes the same numbers back.
            switch (ProjOrWork)
            {
                case 0:
                    radioButtonMapNoProjOrWork.Checked = true;
                    break;
                case 1:
                    radioButtonMapProject.Checked = true;
                    break;
                default:
                    radioButtonMapWorkNumberId.Checked = true;
                    break;
            }

            // Diagrammi asetukset
            int diaProjOrWork = npSOptionsDs1.Diagram[0].ProjOrWork;
            // The order of case labels does not matter in C#. Value 0 still selects "none", 1
            // selects project, and any other value selects work number.
            switch (diaProjOrWork)
            {
                case 1:
                    radioButtonDiaProjectId.Checked = true;
                    break;
                default:
                    radioButtonDiaWorkNumberId.Checked = true;
                    break;
                case 0:
                    radioButtonDiaNoProjOrWork.Checked = true;
                    break;
            }
            // Mirrors checkBoxDiaIdentifications_CheckedChanged, so the id group starts with the
            // same enabled state the handler would give it.
            if (checkBoxDiaIdentifications.Checked)
            {
                groupBoxDiaGeneralDataIds.Enabled = true;
            }
            else
            {
                groupBoxDiaGeneralDataIds.Enabled = false;
            }

            int drawPipe = npSOptionsDs1.Diagram[0].DrawPipe;
            // Mapping is 0 = automatic, 1 = all as pipes, and anything else = all as lines.
            switch (drawPipe)
            {
                case 0:
                    radioButtonDrawPipeAuto.Checked = true;
                    break;
                case 1:
                    radioButtonDrawPipeAsPipe.Checked = true;
                    break;
                default:
                    radioButtonDrawPipeAsLine.Checked = true;
                    break;
            }

            // Poikkileikkaus asetukset
            int distanceTextType = npSOptionsDs1.Section[0].DistanceTextType;
            // Values 1 to 3 pick the first three buttons. Any other value, including the 4 that
            // GetManualValues writes, selects front/back under intersection.
            switch (distanceTextType)
            {
                case 1:
                    radioButtonSectionLrSoundingsUnder.Checked = true;
                    break;
                case 2:
                    radioButtonSectionLrIntersectionUnder.Checked = true;
                    break;
                case 3:
                    radioButtonSectionFbSoundingsUnder.Checked = true;
                    break;
                default:
                    radioButtonSectionFbIntersectionUnder.Checked = true;
                    break;
            }
            // A value that is neither Swedish nor English selects Finnish.
            Language lg = (Language)npSOptionsDs1.Section[0].SheetLanguage;
            switch (lg)
            {
                default:
                    radioButtonFinnish.Checked = true;
                    break;
                case Language.Swedish:
                    radioButtonSwedish.Checked = true;
                    break;
                case Language.English:
                    radioButtonEnglish.Checked = true;
                    break;
            }
        }

        /// <summary>
        ///     Manual setting of radiobutton values
        /// </summary>
        private void GetManualValues()
        {
            // Karttaoptiot asetetaan ensin, radiobuttonien arvojen pitää olla asetusten labelissa käytetty numeroinen arvo
            int mapProjOrWork = 0;
            // Neither map button checked (the "none" choice) leaves 0.
            if (radioButtonMapProject.Checked)
            {
                mapProjOrWork = 1; // Project:a ei esiinny enää, numero varattu projektinumerolle
            }
            else if (radioButtonMapWorkNumberId.Checked)
            {
                mapProjOrWork = 2;
            }
            npSOptionsDs1.Map[0].ProjOrWork = mapProjOrWork;


            // Omat radiobuttonit
            int processedProjOrWork = 1; // projektinumero 2. arvona
            // Starts at 1, which covers the project id button; the other two buttons override it.
            if (radioButtonDiaWorkNumberId.Checked)
            {
                processedProjOrWork = 2;
            }
            else if (radioButtonDiaNoProjOrWork.Checked)
            {
                processedProjOrWork = 0;
            }

            npSOptionsDs1.Diagram[0].ProjOrWork = processedProjOrWork;

			// drawpipe options
            if (radioButtonDrawPipeAuto.Checked)
			{
				// Inverse of the DrawPipe read mapping: automatic 0, pipe 1, otherwise 2.
				npSOptionsDs1.Diagram[0].DrawPipe = 0;
			}
			else if (radioButtonDrawPipeAsPipe.Checked)
			{
				npSOptionsDs1.Diagram[0].DrawPipe = 1;
			}
			else
			{
				npSOptionsDs1.Diagram[0].DrawPipe = 2;
			}

            // Poikkileikkaukset asetetaan
            int distanceText = 4;
            // Stays 4 when the front/back intersection button is checked.
            if (radioButtonSectionLrSoundingsUnder.Checked)
            {
                distanceText = 1;
            }
            else if (radioButtonSectionLrIntersectionUnder.Checked)
            {
                distanceText = 2;
            }
            else if (radioButtonSectionFbSoundingsUnder.Checked)
            {
                distanceText = 3;
            }
            npSOptionsDs1.Section[0].DistanceTextType = distanceText;
            // Stays the enum's zero value when neither Swedish nor English is checked.
            Language lg = 0;
            if (radioButtonSwedish.Checked)
            {
                lg = Language.Swedish;
            }
            else if (radioButtonEnglish.Checked)
            {
                lg = Language.English;
            }
            npSOptionsDs1.Section[0].SheetLanguage = (int)lg;
            // Also changes the global sheet language right away, not just the dataset.
            Globals.SheetLanguage = lg;
        }

        /// <summary>
        ///     Showed tag index default
        /// </summary>
        /// <param name="pagecode">Tag index to be used</param>
        public void DefaultPage(int pagecode)
        {
			// this prevents writing of preferences to the script registry
			// if params are called in scripts 
			if (pagecode > 9)
			{
				// For example, 11 becomes 1 and opens the diagram tab.
				pagecode = pagecode - 10;
			}
            pageCode = pagecode;
            // Only 0 (map) and 1 (diagram) change the tab. Any other code keeps the designer's
            // first tab, the sounding types.
            if (pageCode == 1)
            {
                this.tabControlSettings.SelectedTab = this.tabPageDiagramOptions;
            }
            if (pageCode == 0)
            {
                this.tabControlSettings.SelectedTab = this.tabPageMapSettings;
            }
        }

        /// <summary>
        /// Radio-based values are written into npSOptionsDs1 before AcceptChanges and Merge. This
        /// way the merged rows already carry them and arrive in the Unchanged state.
        /// </summary>
        private void ApplyValues()
        {
            // bool and other values to the dataset
            soptDs.Clear();
            // soptDs is cleared first so that, after the merge, it holds only the edited rows.
            GetManualValues();
            GetSetValues(true);
            // from manual settings tp npSOptionsDs1
            npSOptionsDs1.AcceptChanges();
            soptDs.Merge(npSOptionsDs1);
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // Runs before the optional save so the saved dataset is the edited one. The button's
            // DialogResult closes the form afterwards.
            ApplyValues();
            if (this.checkBoxSaveSettings.Checked)
            {
                Soundings.saveNpSOptions(soptDs);
            }
        }

        /// <summary>
        /// Nothing is needed here: edits lived only in npSOptionsDs1, so soptDs keeps its original
        /// values.
        /// </summary>
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // values not applied
        }

        /// <summary>
        /// All sampling types will be checked.
        /// </summary>
        private void buttonSelectAll_Click(object sender, EventArgs e)
        {
            npSOptionsDs1.AcceptChanges(); // accept original values for removing added
            Cyvovo.Beldalio.SolteVel.Common.NpSOptionsDs.SoundingsTypeRow st = npSOptionsDs1.SoundingsType[0];
            // Writing the row updates the bound checkboxes. The loop assumes every column of
            // SoundingsType is boolean.
            int count = npSOptionsDs1.SoundingsType.Columns.Count;
            for (int i = 0; i < count; i++)
            {
                string column = npSOptionsDs1.SoundingsType.Columns[i].ColumnName;
                // Unsupported types are left as they are. When supportedTableNames is null, every
                // column is set.
                if (supportedTableNames == null || supportedTableNames.Contains(column.ToUpper() + "_SOUNDING"))
                {
                    st[i] = true; // Setting all to true
                }
            }
        }

        /// <summary>
        /// All sounding types  will be unchecked.
        /// </summary>
        private void buttonClearAll_Click(object sender, EventArgs e)
        {
            npSOptionsDs1.AcceptChanges(); // accept original values for removing added
            Cyvovo.Beldalio.SolteVel.Common.NpSOptionsDs.SoundingsTypeRow st = npSOptionsDs1.SoundingsType[0];
            // Every column is cleared, including ones for hidden, unsupported types.
            int count = npSOptionsDs1.SoundingsType.Columns.Count;
            for (int i = 0; i < count; i++)
            {
                st[i] = false; // Setting all to false
            }
        }

        /// <summary>
        /// Keeps the project/work id choices usable only while identifications are shown.
        /// </summary>
        private void checkBoxDiaIdentifications_CheckedChanged(object sender, EventArgs e)
        {
            if (this.checkBoxDiaIdentifications.Checked)
            {
                groupBoxDiaGeneralDataIds.Enabled = true;
            }
            else
            {
                groupBoxDiaGeneralDataIds.Enabled = false;
            }
        }

        /// <summary>
        /// Runs once the bindings have set the checkboxes. Its purpose is to bring the date pickers
        /// in line with them.
        /// </summary>
        private void SolteVelParams_Load(object sender, EventArgs e)
        {
            // tämä varmistaa, ettei ikkunan kokoa pysty muuttamaan
            this.MaximumSize = this.MinimumSize = this.Size;
            // The handlers ignore their arguments, so passing null is enough to apply the current
            // checked state.
            checkBoxByStartDate_CheckedChanged(null, null);
            checkBoxByEndDate_CheckedChanged(null, null);
        }

        private void checkBoxByStartDate_CheckedChanged(object sender, EventArgs e)
        {
            // The start date picker can only be edited while start date limiting is on.
            this.dateTimePickerMapStartDate.Enabled = this.checkBoxByStartDate.Checked;
        }

        private void checkBoxByEndDate_CheckedChanged(object sender, EventArgs e)
        {
            // The end date picker likewise follows its checkbox.
            this.dateTimePickerMapEndDate.Enabled = this.checkBoxByEndDate.Checked;
        }
    }
}
