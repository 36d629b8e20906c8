using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Windows.Forms;

namespace NetworkMap {
	///<summary>
	/// DataGrid based table editing form. Used for updating records and to compose new records.
	///</summary>
	internal class TableEditForm : Form {
		private bool doUrlGeneration;

		#region PublicProperties

		/// <summary>
		/// The data to form the target DataTable from.
		/// </summary>
		internal DataTable Data { get; set; }

		/// <summary>
		/// Error message to be displayed if the key is violated - typically with duplicate or null values.
		/// </summary>
		internal string ValidationErrorMsg { get; set; }

		/// <summary>
		/// The name of the database table that should be editet.
		/// </summary>
		internal string TableName { get; set; }

		/// <summary>
		/// The name of the order nr column - used for filling in next number when composing new records.
		/// </summary>
		internal string OrderNrColumnName { get; set; }

		/// <summary>
		/// The name of the date column - used for filling in current date when composing new records.
		/// </summary>
		internal string DateColumnName { get; set; }

		/// <summary>
		/// The name of the user column - used for filling in current user when composing new records.
		/// </summary>
		internal string UserColumnName { get; set; }

		/// <summary>
		/// The erp id to fill out DocType->Data values with.
		/// </summary>
		internal string ErpId { get; set; }

		internal List<List<string>> ComboBoxColumnData { get; set; }
		
		/// <summary>
		/// For filling out other values for rows when adding new ones.
		/// </summary>
		internal MapDatabase Db { get; set; }

		#endregion

		#region Variables

		/// <summary>
		/// One url format per document type.
		/// </summary>
		private Dictionary<string, string> urlFormats = new Dictionary<string, string>();
		private BindingSource bindingSource = new BindingSource();

		#endregion

		/// <summary>
		/// Constructor for creating new tables.
		/// </summary>
		internal TableEditForm() {
			InitializeComponent();
			dataGridView.DataError += dataGridView_DataError;
		}

		private void TableEditForm_Load(object sender, EventArgs e) {
			if (String.IsNullOrEmpty(ValidationErrorMsg))
				ValidationErrorMsg = "Invalid value entered for key column.";

			bindingSource.DataSource = Data;
			dataGridView.DataSource = bindingSource;

			InitComboColumns();

			if (Db != null)
				urlFormats = Db.GetDocTypeUrlFormats();

			// URL generation needs a Data, Url and Type column plus a non-null format map; when
			// any of them is missing, UpdateUrl returns at once for every row.
			doUrlGeneration = urlFormats != null && dataGridView.Columns.Contains("Data") && dataGridView.Columns.Contains("Url") && dataGridView.Columns.Contains("Type");

			// Expand url column so as to fill in openend
			if (dataGridView.Columns.Contains("Url"))
				dataGridView.Columns["Url"].FillWeight = 350;

			// With no user or date column appended, the last column is widened instead, so the
			// grid still fills its width.
			if (String.IsNullOrEmpty(UserColumnName) && String.IsNullOrEmpty(DateColumnName))
				dataGridView.Columns[dataGridView.Columns.Count - 1].FillWeight = 300;

			// Rows loaded from Data get the same ERP id default and URL as rows edited later, so
			// the grid shows consistent values when it opens.
			foreach (DataGridViewRow row in dataGridView.Rows) {
				SetDataValue(row);
				UpdateUrl(row.Index);
			}
		}

		private void InitComboColumns() {
			// Each entry holds the column name, the value member name, the display member name,
			// and then value/display pairs from index 3 on. Entries with fewer than 5 items carry
			// no pair and are skipped.
			foreach (var columnData in ComboBoxColumnData) {
				if (columnData == null || columnData.Count < 5)
					continue;

				var name = columnData[0];
				var valueMemberName = columnData[1];
				var displayMemberName = columnData[2];
				var comboBoxDataTable = new DataTable();
				comboBoxDataTable.Columns.Add(new DataColumn(valueMemberName, typeof(string)));
				comboBoxDataTable.Columns.Add(new DataColumn(displayMemberName, typeof(string)));

				// Pairs are read two at a time, so a trailing item without a partner is ignored.
				// With 7 items, j takes 3 and 5, which gives two dropdown rows.
				for (var j = 3; j + 1 < columnData.Count; j += 2)
					comboBoxDataTable.Rows.Add(columnData[j], columnData[j + 1]);

				var comboColumn = new DataGridViewComboBoxColumn();
				comboColumn.DataPropertyName = name;
				comboColumn.Name = name;
				comboColumn.DataSource = comboBoxDataTable;
				comboColumn.ValueMember = valueMemberName;
				comboColumn.DisplayMember = displayMemberName;
				// The bound text column is replaced at the same index, so the column order stays
				// as the DataTable gives it.
				var index = dataGridView.Columns[name].Index;
				dataGridView.Columns.Remove(name);
				dataGridView.Columns.Insert(index, comboColumn);
			}
		}

		/// <summary>
		/// Handling DataError marks the bad cell with an error text instead of letting the grid
		/// show its default error dialog.
		/// </summary>
		private void dataGridView_DataError(object sender, DataGridViewDataErrorEventArgs e) {
			dataGridView[e.ColumnIndex, e.RowIndex].ErrorText = "Invalid value entered - " + e.Exception.Message;
		}

		private void dataGridView_DefaultValuesNeeded(object sender, DataGridViewRowEventArgs e) {
			// Cell 0 is taken to be the key column, which is the column ValidateKey checks.
			if (Db != null && TableName != null)
				e.Row.Cells[0].Value = Db.GetNewSequenceId(TableName);

			if (!String.IsNullOrEmpty(OrderNrColumnName)) {
				var max = 0;
				// The next order number is the highest parsable value plus one. Values 3, "x" and
				// 7 give 8, and an empty grid gives 1.
				foreach (DataGridViewRow row in dataGridView.Rows) {
					if (row.Cells.Count <= 0)
						continue;

					var colVal = row.Cells[OrderNrColumnName].Value;

					int val;
					if (colVal != null && int.TryParse(colVal.ToString(), out val) && val > max)
						max = val;
				}

				e.Row.Cells[OrderNrColumnName].Value = max + 1;
			}

			if (!String.IsNullOrEmpty(DateColumnName))
				e.Row.Cells[DateColumnName].Value = DateTime.Now.Date.ToString("d.M.yyyy");

			if (!String.IsNullOrEmpty(UserColumnName))
				e.Row.Cells[UserColumnName].Value = Environment.UserName;

			// Every combo column defaults to its first value, which is item 3 of its entry. As in
			// InitComboColumns, short or null entries are skipped.
			foreach (var columnData in ComboBoxColumnData) {
				if (columnData == null || columnData.Count < 5)
					continue;
				e.Row.Cells[columnData[0]].Value = columnData[3];
			}

			// This runs after the defaults are set, so a defaulted Type can already trigger the
			// ERP id fill.
			SetDataValue(e.Row);
		}

		/// <summary>
		/// This fills Data with ErpId only for rows whose Type is "08" and whose Data is empty, so
		/// a value the user typed is never overwritten.
		/// </summary>
		private void SetDataValue(DataGridViewRow row) {
			// Set Erp Id for doc type n and data is empty
			if (String.IsNullOrEmpty(ErpId))
				return;

			if (!dataGridView.Columns.Contains("Data") || !dataGridView.Columns.Contains("Type"))
				return;

			if (row.Cells["Type"].Value == null || row.Cells["Type"].Value.ToString() != "08")
				return;

			if (row.Cells["Data"].Value == null || row.Cells["Data"].Value.ToString() == "")
				row.Cells["Data"].Value = ErpId;
		}

		/// <summary>
		/// Each key in column 0 must parse as an int and be unique. Null keys are skipped, and the
		/// first bad row gets the error text and stops the scan.
		/// </summary>
		private bool ValidateKey() {
			var hash = new List<int>();

			var ok = true;

			foreach (DataGridViewRow row in dataGridView.Rows) {
				if (row.Cells.Count <= 0)
					continue;

				var data = row.Cells[0].Value;

				if (data == null) continue;

				int val;
				if (!int.TryParse(data.ToString(), out val) || hash.Contains(val)) {
					dataGridView.Rows[row.Index].ErrorText = ValidationErrorMsg;
					ok = false;
					break;
				}
				hash.Add(val);
			}

			return ok;
		}

		private void buttonOk_Click(object sender, EventArgs e) {
			// The dialog closes only with valid keys, so it stays open while a key is invalid.
			if (ValidateKey()) DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// Error texts from a failed OK are cleared as soon as the user returns to the grid.
		/// </summary>
		private void dataGridView_Enter(object sender, EventArgs e) {
			foreach (DataGridViewRow row in dataGridView.Rows)
				row.ErrorText = string.Empty;
		}

		private void dataGridView_CellValidated(object sender, DataGridViewCellEventArgs e) {
			// A change to Type can change both the ERP id default and the URL format, while a
			// change to Data only changes the URL.
			if (dataGridView.Columns[e.ColumnIndex].DataPropertyName == "Type") {
				SetDataValue(dataGridView.Rows[e.RowIndex]);
				UpdateUrl(e.RowIndex);
			} else if (dataGridView.Columns[e.ColumnIndex].DataPropertyName == "Data")
				UpdateUrl(e.RowIndex);
		}

		private void UpdateUrl(int rowIndex) {
			if (!doUrlGeneration)
				return;

			// This guards against an index past the last row.
			if (rowIndex >= dataGridView.Rows.Count)
				return;

			var type = dataGridView["Type", rowIndex].Value;
			if (type == null) return;

			string urlFormat;
			urlFormats.TryGetValue(type.ToString(), out urlFormat);

			if (String.IsNullOrWhiteSpace(urlFormat)) return;

			// A Data cell that is null would throw here; the call sits before the try block, so
			// the catch does not handle it.
			var data = dataGridView["Data", rowIndex].Value.ToString();
			string url = null;

			try {
				// Empty Data clears the Url cell instead of formatting an empty link. The format
				// takes Data as {0}, so "doc/{0}" with data 12 gives "doc/12".
				if (!String.IsNullOrWhiteSpace(data))
					url = String.Format(urlFormat, data);

				dataGridView["Url", rowIndex].Value = url;
			} catch (Exception ex) {
				MessageBox.Show("Error in url format configuration setting : " + ex.Message);
			}
		}

		public static void OpenUrl(string url) {
			try {
				// ProcessStartInfo uses the shell by default on .NET Framework, so a URL opens in
				// the associated application.
				Process.Start(new ProcessStartInfo(url));
			} catch (Exception ex) {
				MessageBox.Show(ex.Message, "Failed opening link");
			}
		}

		private void dataGridView_CellContentDoubleClick(object sender, DataGridViewCellEventArgs e) {
			if (dataGridView.Columns[e.ColumnIndex].DataPropertyName != "Url")
				return;

			OpenUrl(dataGridView[e.ColumnIndex, e.RowIndex].Value.ToString());
		}

		#region Designer

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private DataGridView dataGridView;
		private Button buttonOk;
		private Button buttonCancel;

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TableEditForm));
			this.dataGridView = new System.Windows.Forms.DataGridView();
			this.buttonOk = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
			this.SuspendLayout();
			// 
			// dataGridView
			// 
			this.dataGridView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | AnchorStyles.Bottom)
									| System.Windows.Forms.AnchorStyles.Left)
									| System.Windows.Forms.AnchorStyles.Right)));
			this.dataGridView.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
			this.dataGridView.Location = new System.Drawing.Point(13, 12);
			this.dataGridView.Name = "dataGridView";
			this.dataGridView.RowHeadersWidth = 43;
			this.dataGridView.Size = new System.Drawing.Size(850, 139);
			this.dataGridView.TabIndex = 0;
			this.dataGridView.CellContentDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView_CellContentDoubleClick);
			this.dataGridView.CellValidated += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView_CellValidated);
			this.dataGridView.DefaultValuesNeeded += new System.Windows.Forms.DataGridViewRowEventHandler(this.dataGridView_DefaultValuesNeeded);
			this.dataGridView.Enter += new System.EventHandler(this.dataGridView_Enter);
			// 
			// buttonOk
			// 
			this.buttonOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.buttonOk.Location = new System.Drawing.Point(13, 164);
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.Size = new System.Drawing.Size(75, 23);
			this.buttonOk.TabIndex = 1;
			this.buttonOk.Text = "OK";
			this.buttonOk.UseVisualStyleBackColor = true;
			this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.buttonCancel.Location = new System.Drawing.Point(107, 164);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 2;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			// 
			// TableEditForm
			// 
			this.AcceptButton = this.buttonOk;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(875, 199);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOk);
			this.Controls.Add(this.dataGridView);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "TableEditForm";
			this.Text = "TableEditForm";
			this.Load += new System.EventHandler(this.TableEditForm_Load);
			((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

	}
}
