namespace SolteVel.Stabilization
{
    partial class ucAreaStabilization
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.pnlButtons = new System.Windows.Forms.FlowLayoutPanel();
            this.btnAddArea = new System.Windows.Forms.Button();
            this.btnAddColumn = new System.Windows.Forms.Button();
            this.btnUpdate = new System.Windows.Forms.Button();
            this.btnSettings = new System.Windows.Forms.Button();
            this.btnReport = new System.Windows.Forms.Button();
            this.btnExport = new System.Windows.Forms.Button();
            this.btnImport = new System.Windows.Forms.Button();
            this.dgAreas = new System.Windows.Forms.DataGridView();
            this.colAreaCode = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colArea = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colTopLayer = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colBottomLayer = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colPattern = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.colShow3D = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.colVisible = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.pnlButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgAreas)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlButtons
            // 
            this.pnlButtons.AutoSize = true;
            this.pnlButtons.Controls.Add(this.btnAddArea);
            this.pnlButtons.Controls.Add(this.btnAddColumn);
            this.pnlButtons.Controls.Add(this.btnUpdate);
            this.pnlButtons.Controls.Add(this.btnSettings);
            this.pnlButtons.Controls.Add(this.btnReport);
            this.pnlButtons.Controls.Add(this.btnExport);
            this.pnlButtons.Controls.Add(this.btnImport);
            this.pnlButtons.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlButtons.Name = "pnlButtons";
            // 
            // btnAddArea
            // 
            this.btnAddArea.Image = global::SolteVel.Stabilization.Properties.Resources.Add_area;
            this.btnAddArea.Name = "btnAddArea";
            this.btnAddArea.Size = new System.Drawing.Size(32, 32);
            this.btnAddArea.TabIndex = 0;
            this.btnAddArea.UseVisualStyleBackColor = true;
            this.btnAddArea.Click += new System.EventHandler(this.btnAddArea_Click);
            // 
            // btnAddColumn
            // 
            this.btnAddColumn.Name = "btnAddColumn";
            this.btnAddColumn.Size = new System.Drawing.Size(80, 32);
            this.btnAddColumn.TabIndex = 1;
            this.btnAddColumn.Text = "Add column";
            this.btnAddColumn.UseVisualStyleBackColor = true;
            this.btnAddColumn.Click += new System.EventHandler(this.btnAddColumn_Click);
            // 
            // btnUpdate
            // 
            this.btnUpdate.Image = global::SolteVel.Stabilization.Properties.Resources.Update;
            this.btnUpdate.Name = "btnUpdate";
            this.btnUpdate.Size = new System.Drawing.Size(32, 32);
            this.btnUpdate.TabIndex = 2;
            this.btnUpdate.UseVisualStyleBackColor = true;
            this.btnUpdate.Click += new System.EventHandler(this.btnUpdate_Click);
            // 
            // btnSettings
            // 
            this.btnSettings.Image = global::SolteVel.Stabilization.Properties.Resources.Settings;
            this.btnSettings.Name = "btnSettings";
            this.btnSettings.Size = new System.Drawing.Size(32, 32);
            this.btnSettings.TabIndex = 3;
            this.btnSettings.UseVisualStyleBackColor = true;
            this.btnSettings.Click += new System.EventHandler(this.btnSettings_Click);
            // 
            // btnReport
            // 
            this.btnReport.Image = global::SolteVel.Stabilization.Properties.Resources.Report;
            this.btnReport.Name = "btnReport";
            this.btnReport.Size = new System.Drawing.Size(32, 32);
            this.btnReport.TabIndex = 4;
            this.btnReport.UseVisualStyleBackColor = true;
            this.btnReport.Click += new System.EventHandler(this.btnReport_Click);
            // 
            // btnExport
            // 
            this.btnExport.Name = "btnExport";
            this.btnExport.Size = new System.Drawing.Size(60, 32);
            this.btnExport.TabIndex = 5;
            this.btnExport.Text = "Export";
            this.btnExport.UseVisualStyleBackColor = true;
            this.btnExport.Click += new System.EventHandler(this.btnExport_Click);
            // 
            // btnImport
            // 
            this.btnImport.Name = "btnImport";
            this.btnImport.Size = new System.Drawing.Size(60, 32);
            this.btnImport.TabIndex = 6;
            this.btnImport.Text = "Import";
            this.btnImport.UseVisualStyleBackColor = true;
            this.btnImport.Click += new System.EventHandler(this.btnImport_Click);
            // 
            // dgAreas
            // 
            this.dgAreas.AllowUserToAddRows = false;
            this.dgAreas.AllowUserToDeleteRows = false;
            this.dgAreas.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgAreas.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colAreaCode,
            this.colArea,
            this.colTopLayer,
            this.colBottomLayer,
            this.colPattern,
            this.colShow3D,
            this.colVisible});
            this.dgAreas.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgAreas.MultiSelect = true;
            this.dgAreas.Name = "dgAreas";
            this.dgAreas.RowHeadersVisible = false;
            this.dgAreas.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgAreas.TabIndex = 7;
            this.dgAreas.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgAreas_CellValueChanged);
            this.dgAreas.CurrentCellDirtyStateChanged += new System.EventHandler(this.dgAreas_CurrentCellDirtyStateChanged);
            this.dgAreas.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dgAreas_DataError);
            this.dgAreas.SelectionChanged += new System.EventHandler(this.dgAreas_SelectionChanged);
            // 
            // colAreaCode
            // 
            this.colAreaCode.Name = "colAreaCode";
            this.colAreaCode.Width = 60;
            // 
            // colArea
            // 
            this.colArea.Name = "colArea";
            this.colArea.ReadOnly = true;
            this.colArea.Width = 70;
            // 
            // colTopLayer
            // 
            this.colTopLayer.Name = "colTopLayer";
            this.colTopLayer.Width = 90;
            // 
            // colBottomLayer
            // 
            this.colBottomLayer.Name = "colBottomLayer";
            this.colBottomLayer.Width = 90;
            // 
            // colPattern
            // 
            this.colPattern.Name = "colPattern";
            this.colPattern.Width = 110;
            // 
            // colShow3D
            // 
            this.colShow3D.Name = "colShow3D";
            this.colShow3D.Width = 30;
            // 
            // colVisible
            // 
            this.colVisible.Name = "colVisible";
            this.colVisible.Width = 50;
            // 
            // ucAreaStabilization
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.dgAreas);
            this.Controls.Add(this.pnlButtons);
            this.Name = "ucAreaStabilization";
            this.Size = new System.Drawing.Size(320, 500);
            this.pnlButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgAreas)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.FlowLayoutPanel pnlButtons;
        private System.Windows.Forms.Button btnAddArea;
        private System.Windows.Forms.Button btnAddColumn;
        private System.Windows.Forms.Button btnUpdate;
        private System.Windows.Forms.Button btnSettings;
        private System.Windows.Forms.Button btnReport;
        private System.Windows.Forms.Button btnExport;
        private System.Windows.Forms.Button btnImport;
        private System.Windows.Forms.DataGridView dgAreas;
        private System.Windows.Forms.DataGridViewTextBoxColumn colAreaCode;
        private System.Windows.Forms.DataGridViewTextBoxColumn colArea;
        private System.Windows.Forms.DataGridViewTextBoxColumn colTopLayer;
        private System.Windows.Forms.DataGridViewTextBoxColumn colBottomLayer;
        private System.Windows.Forms.DataGridViewComboBoxColumn colPattern;
        private System.Windows.Forms.DataGridViewCheckBoxColumn colShow3D;
        private System.Windows.Forms.DataGridViewCheckBoxColumn colVisible;
        private System.Windows.Forms.ToolTip toolTip;
    }
}
