/*
 * Lists the published maps of a MapDatabase in a multi-select list, deletes the selected ones, and
 * keeps the window position in the current user's registry. On load the saved position is restored
 * and the list is filled. Names are shown, and removal maps each selected name back to its id
 * before calling the database.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace AreaPlanningDatabase
{
    public class PublishedMapDialog : Form
    {
        private IContainer components = (IContainer)null;
        /// <summary>
        /// Public and not set by the constructor, so the caller must assign it before showing the
        /// dialog, because the Load handler reads it at once.
        /// </summary>
        public MapDatabase db;
        /// <summary>
        /// Maps a shown name to a map id, and is rebuilt on every refresh.
        /// </summary>
        private Dictionary<string, string> mapList;
        private ListBox listBoxMaps;
        private Button buttonRemove;
        private Button buttonExit;
        public static string keyName = "Software\\CyvoVo\\Beldalio\\FinnishValuePack\\PublishedMapDialog";

        public PublishedMapDialog()
        {
            this.InitializeComponent();
            this.Load += new EventHandler(this.OnDialogLoad);
            this.FormClosing += new FormClosingEventHandler(this.OnDialogClosing);
            this.CancelButton = (IButtonControl)this.buttonExit;
        }

        private void OnDialogLoad(object sender, EventArgs e)
        {
            this.RestorePosition();
            this.UpdateMapList();
        }

        private void OnDialogClosing(object sender, EventArgs e)
        {
            // A minimized or maximized window does not report a location worth restoring.
            if (this.WindowState == FormWindowState.Normal)
            {
                this.SavePosition();
            }
        }

        public void RestorePosition()
        {
            try
            {
                Microsoft.Win32.RegistryKey subKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(PublishedMapDialog.keyName);
                // A missing key makes OpenSubKey return null, and a missing value fails the cast.
                // Either throws, which leaves the default position.
                this.SetDesktopLocation((int)subKey.GetValue((string)"X"), (int)subKey.GetValue((string)"Y"));
            }
            catch
            {
                // Ignore errors
            }
        }

        public void SavePosition()
        {
            Microsoft.Win32.RegistryKey subKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(PublishedMapDialog.keyName);
            subKey.SetValue((string)"X", (object)this.DesktopLocation.X);
            subKey.SetValue((string)"Y", (object)this.DesktopLocation.Y);
        }

        private List<string> GetSelectedMaps()
        {
            List<string> mapIds = new List<string>();
            foreach (object selectedItem in this.listBoxMaps.SelectedItems)
                mapIds.Add(this.mapList[selectedItem.ToString()]);
            return mapIds;
        }

        private void UpdateMapList()
        {
            this.listBoxMaps.Items.Clear();
            this.mapList = this.db.GetPublishedMaps();
            foreach (KeyValuePair<string, string> map in this.mapList)
                this.listBoxMaps.Items.Add((object)map.Key);
        }

        private void buttonRemove_Click(object sender, EventArgs e)
        {
            Cursor cursor = this.Cursor;
            this.Cursor = Cursors.WaitCursor;
            foreach (string selectedMap in this.GetSelectedMaps())
            {
                // Stops at the first failed deletion without trying later selections, and the list
                // is refreshed either way.
                if (!this.db.DeletePublishedMap(selectedMap))
                    break;
            }
            this.UpdateMapList();
            this.Cursor = cursor;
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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(PublishedMapDialog));
            this.listBoxMaps = new ListBox();
            this.buttonRemove = new Button();
            this.buttonExit = new Button();
            this.SuspendLayout();
            this.listBoxMaps.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top | AnchorStyles.Bottom;
            this.listBoxMaps.FormattingEnabled = true;
            this.listBoxMaps.Location = new Point(13, 14);
            this.listBoxMaps.Name = "listBoxMaps";
            this.listBoxMaps.SelectionMode = SelectionMode.MultiExtended;
            this.listBoxMaps.Size = new Size(261, 420);
            this.listBoxMaps.Sorted = true;
            this.listBoxMaps.TabIndex = 0;
            this.buttonRemove.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.buttonRemove.Location = new Point(280, 14);
            this.buttonRemove.Name = "buttonRemove";
            this.buttonRemove.Size = new Size(84, 23);
            this.buttonRemove.TabIndex = 1;
            this.buttonRemove.Text = "Poista valitut";
            this.buttonRemove.UseVisualStyleBackColor = true;
            this.buttonRemove.Click += new EventHandler(this.buttonRemove_Click);
            this.buttonExit.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.buttonExit.DialogResult = DialogResult.OK;
            this.buttonExit.Location = new Point(280, 43);
            this.buttonExit.Name = "buttonExit";
            this.buttonExit.Size = new Size(84, 23);
            this.buttonExit.TabIndex = 2;
            this.buttonExit.Text = "Sulje";
            this.buttonExit.UseVisualStyleBackColor = true;
            this.buttonExit.Click += new EventHandler(this.buttonExit_Click);
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(373, 446);
            this.Controls.Add((Control)this.buttonExit);
            this.Controls.Add((Control)this.buttonRemove);
            this.Controls.Add((Control)this.listBoxMaps);
            this.Icon = (Icon)resources.GetObject("$this.Icon");
            this.Name = "PublishedMapDialog";
            this.Text = "Julkaistut kartat";
            this.ResumeLayout(false);
        }
    }
}
