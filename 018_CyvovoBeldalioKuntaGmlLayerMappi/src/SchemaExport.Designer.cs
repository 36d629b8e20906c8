namespace Cyvovo.Beldalio.KuntaGml.LayerMappingEditor
{
	partial class SchemaExport
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.textBoxMappingFile = new System.Windows.Forms.TextBox();
			this.buttonBrowseMappingFile = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.textBoxExportFile = new System.Windows.Forms.TextBox();
			this.buttonBrowseExportFile = new System.Windows.Forms.Button();
			this.buttonExport = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(12, 9);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(66, 13);
			this.label1.TabIndex = 0;
			this.label1.Text = "Mapping file";
			// 
			// textBoxMappingFile
			// 
			this.textBoxMappingFile.Location = new System.Drawing.Point(15, 25);
			this.textBoxMappingFile.Name = "textBoxMappingFile";
			this.textBoxMappingFile.Size = new System.Drawing.Size(340, 20);
			this.textBoxMappingFile.TabIndex = 1;
			// 
			// buttonBrowseMappingFile
			// 
			this.buttonBrowseMappingFile.Location = new System.Drawing.Point(361, 23);
			this.buttonBrowseMappingFile.Name = "buttonBrowseMappingFile";
			this.buttonBrowseMappingFile.Size = new System.Drawing.Size(31, 23);
			this.buttonBrowseMappingFile.TabIndex = 2;
			this.buttonBrowseMappingFile.Text = "...";
			this.buttonBrowseMappingFile.UseVisualStyleBackColor = true;
			this.buttonBrowseMappingFile.Click += new System.EventHandler(this.buttonBrowseMappingFile_Click);
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(12, 52);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(58, 13);
			this.label2.TabIndex = 3;
			this.label2.Text = "Export file";
			// 
			// textBoxExportFile
			// 
			this.textBoxExportFile.Location = new System.Drawing.Point(15, 68);
			this.textBoxExportFile.Name = "textBoxExportFile";
			this.textBoxExportFile.Size = new System.Drawing.Size(340, 20);
			this.textBoxExportFile.TabIndex = 4;
			// 
			// buttonBrowseExportFile
			// 
			this.buttonBrowseExportFile.Location = new System.Drawing.Point(361, 66);
			this.buttonBrowseExportFile.Name = "buttonBrowseExportFile";
			this.buttonBrowseExportFile.Size = new System.Drawing.Size(31, 23);
			this.buttonBrowseExportFile.TabIndex = 5;
			this.buttonBrowseExportFile.Text = "...";
			this.buttonBrowseExportFile.UseVisualStyleBackColor = true;
			this.buttonBrowseExportFile.Click += new System.EventHandler(this.buttonBrowseExportFile_Click);
			// 
			// buttonExport
			// 
			this.buttonExport.Location = new System.Drawing.Point(236, 103);
			this.buttonExport.Name = "buttonExport";
			this.buttonExport.Size = new System.Drawing.Size(75, 23);
			this.buttonExport.TabIndex = 6;
			this.buttonExport.Text = "Export";
			this.buttonExport.UseVisualStyleBackColor = true;
			this.buttonExport.Click += new System.EventHandler(this.buttonExport_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(317, 103);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 7;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			// 
			// SchemaExport
			// 
			this.AcceptButton = this.buttonExport;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(404, 138);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonExport);
			this.Controls.Add(this.buttonBrowseExportFile);
			this.Controls.Add(this.textBoxExportFile);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.buttonBrowseMappingFile);
			this.Controls.Add(this.textBoxMappingFile);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SchemaExport";
			this.ShowIcon = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Export Schema Mapping";
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox textBoxMappingFile;
		private System.Windows.Forms.Button buttonBrowseMappingFile;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox textBoxExportFile;
		private System.Windows.Forms.Button buttonBrowseExportFile;
		private System.Windows.Forms.Button buttonExport;
		private System.Windows.Forms.Button buttonCancel;
	}
}
