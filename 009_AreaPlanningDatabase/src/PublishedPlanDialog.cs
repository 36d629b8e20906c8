/*
 * Lists saved plans from a PlanPublishDatabase and deletes the selected ones, working on the
 * published set or the database's own plans as the constructor flag chooses. The flag is stored in
 * isPublish and passed to every database call, and the title changes when it is false. On load the
 * position saved in the current user's registry is restored and the list filled. Closing in the
 * normal window state saves the position again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace AreaPlanningDatabase
{
    public class PublishedPlanDialog : Form
    {
        private IContainer components = (IContainer)null;
        private PlanPublishDatabase db;
        private Dictionary<string, string> planList;
        private ListBox listBoxPlans;
        private Button buttonRemove;
        private Button buttonExit;
        /// <summary>
        /// Passed unchanged to GetSavedPlans and DeleteSavedPlan to choose which set of plans is
        /// listed and removed.
        /// </summary>
        private bool isPublish = true;
        public static string keyName = "Software\\CyvoVo\\Beldalio\\FinnishValuePack\\PublishedPlanDialog";

        public PublishedPlanDialog(PlanPublishDatabase planDb, bool isPublishDb)
        {
            this.InitializeComponent();
            this.Load += new EventHandler(this.OnDialogLoad);
            this.FormClosing += new FormClosingEventHandler(this.OnDialogClosing);
            if (!isPublishDb)
                this.Text = "Tietokannan kaavasuunnitelmat";
            this.CancelButton = (IButtonControl)this.buttonExit;
            this.db = planDb;
            this.isPublish = isPublishDb;
        }

        private void OnDialogLoad(object sender, EventArgs e)
        {
            this.RestorePosition();
            this.UpdatePlanList();
        }

        private void OnDialogClosing(object sender, EventArgs e)
        {
            // Minimized or maximized windows are skipped so their location does not overwrite the
            // one to restore.
            if (this.WindowState == FormWindowState.Normal)
            {
                this.SavePosition();
            }
        }

        public void RestorePosition()
        {
            try
            {
                Microsoft.Win32.RegistryKey subKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(PublishedPlanDialog.keyName);
                // A missing key or value throws into the empty catch, leaving the default
                // location.
                this.SetDesktopLocation((int)subKey.GetValue((string)"X"), (int)subKey.GetValue((string)"Y"));
            }
            catch
            {
                // Ignore errors
            }
        }

        public void SavePosition()
        {
            Microsoft.Win32.RegistryKey subKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(PublishedPlanDialog.keyName);
            subKey.SetValue((string)"X", (object)this.DesktopLocation.X);
            subKey.SetValue((string)"Y", (object)this.DesktopLocation.Y);
        }

        private void buttonRemove_Click(object sender, EventArgs e)
        {
            Cursor cursor = this.Cursor;
            this.Cursor = Cursors.WaitCursor;
            foreach (string selectedPlanId in this.GetSelectedPlanIds())
            {
                // Stops at the first plan the database does not delete, and the list is refreshed
                // afterwards either way.
                if (!this.db.DeleteSavedPlan(selectedPlanId, this.isPublish))
                    break;
            }
            this.UpdatePlanList();
            this.Cursor = cursor;
        }

        private List<string> GetSelectedPlanIds()
        {
            List<string> planIds = new List<string>();
            foreach (object selectedItem in this.listBoxPlans.SelectedItems)
                planIds.Add(this.planList[selectedItem.ToString()]);
            return planIds;
        }

        public bool UpdatePlanList()
        {
            this.listBoxPlans.Items.Clear();
            this.planList = this.db.GetSavedPlans(this.isPublish);
            // A null result is reported in a message box and leaves the list empty, and the false
            // return tells a caller the refresh failed.
            if (this.planList == null)
            {
                MessageBox.Show("Tietokanta ei käytettävissä.", "Tietokantavirhe");
                return false;
            }
            foreach (KeyValuePair<string, string> plan in this.planList)
                this.listBoxPlans.Items.Add((object)plan.Key);
            return true;
        }

        private void buttonExit_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
                this.components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(PublishedPlanDialog));
            this.listBoxPlans = new ListBox();
            this.buttonRemove = new Button();
            this.buttonExit = new Button();
            this.SuspendLayout();
            this.listBoxPlans.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top | AnchorStyles.Bottom;
            this.listBoxPlans.FormattingEnabled = true;
            this.listBoxPlans.Location = new Point(12, 12);
            this.listBoxPlans.Name = "listBoxPlans";
            this.listBoxPlans.SelectionMode = SelectionMode.MultiExtended;
            this.listBoxPlans.Size = new Size(250, 303);
            this.listBoxPlans.Sorted = true;
            this.listBoxPlans.TabIndex = 0;
            this.buttonRemove.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.buttonRemove.Location = new Point(270, 12);
            this.buttonRemove.Name = "buttonRemove";
            this.buttonRemove.Size = new Size(82, 23);
            this.buttonRemove.TabIndex = 1;
            this.buttonRemove.Text = "Poista valitut";
            this.buttonRemove.UseVisualStyleBackColor = true;
            this.buttonRemove.Click += new EventHandler(this.buttonRemove_Click);
            this.buttonExit.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.buttonExit.DialogResult = DialogResult.OK;
            this.buttonExit.Location = new Point(270, 41);
            this.buttonExit.Name = "buttonExit";
            this.buttonExit.Size = new Size(82, 23);
            this.buttonExit.TabIndex = 2;
            this.buttonExit.Text = "Sulje";
            this.buttonExit.UseVisualStyleBackColor = true;
            this.buttonExit.Click += new EventHandler(this.buttonExit_Click);
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(364, 323);
            this.Controls.Add((Control)this.buttonExit);
            this.Controls.Add((Control)this.buttonRemove);
            this.Controls.Add((Control)this.listBoxPlans);
            this.Icon = (Icon)resources.GetObject("$this.Icon");
            this.Name = "PublishedPlanDialog";
            this.Text = "Julkaistut kaavat";
            this.ResumeLayout(false);
        }
    }
}
