namespace SolteVel.Stabilization
{
    partial class frmCreateSurfaces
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            this.dgSurfaces = new System.Windows.Forms.DataGridView();
            this.colSurfaceName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colLayerName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colSelectLayerButton = new System.Windows.Forms.DataGridViewButtonColumn();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnUpdate = new System.Windows.Forms.Button();
            this.textMaxDistance = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.dgSurfaces)).BeginInit();
            this.SuspendLayout();
            // 
            // dgSurfaces
            // 
            this.dgSurfaces.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dgSurfaces.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.dgSurfaces.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgSurfaces.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colSurfaceName,
            this.colLayerName,
            this.colSelectLayerButton});
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dgSurfaces.DefaultCellStyle = dataGridViewCellStyle2;
            this.dgSurfaces.Location = new System.Drawing.Point(12, 12);
            this.dgSurfaces.Name = "dgSurfaces";
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dgSurfaces.RowHeadersDefaultCellStyle = dataGridViewCellStyle3;
            this.dgSurfaces.RowHeadersVisible = false;
            this.dgSurfaces.Size = new System.Drawing.Size(360, 489);
            this.dgSurfaces.TabIndex = 0;
            this.dgSurfaces.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgSurfaces_CellClick);
            this.dgSurfaces.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgSurfaces_CellContentClick);
            this.dgSurfaces.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgSurfaces_CellValueChanged);
            this.dgSurfaces.RowsAdded += new System.Windows.Forms.DataGridViewRowsAddedEventHandler(this.dgSurfaces_RowsAdded);
            this.dgSurfaces.KeyUp += new System.Windows.Forms.KeyEventHandler(this.dgSurfaces_KeyUp);
            // 
            // colSurfaceName
            // 
            this.colSurfaceName.HeaderText = "SURFACE NAME";
            this.colSurfaceName.Name = "colSurfaceName";
            this.colSurfaceName.Width = 140;
            // 
            // colLayerName
            // 
            this.colLayerName.HeaderText = "LAYER NAME";
            this.colLayerName.Name = "colLayerName";
            this.colLayerName.Width = 140;
            // 
            // colSelectLayerButton
            // 
            this.colSelectLayerButton.HeaderText = "SELECT LAYER";
            this.colSelectLayerButton.Name = "colSelectLayerButton";
            this.colSelectLayerButton.Text = "..";
            this.colSelectLayerButton.Width = 32;
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.Location = new System.Drawing.Point(297, 531);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnUpdate
            // 
            this.btnUpdate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnUpdate.Image = global::SolteVel.Stabilization.Properties.Resources.Update16x16;
            this.btnUpdate.Location = new System.Drawing.Point(12, 531);
            this.btnUpdate.Name = "btnUpdate";
            this.btnUpdate.Size = new System.Drawing.Size(75, 23);
            this.btnUpdate.TabIndex = 2;
            this.btnUpdate.UseVisualStyleBackColor = true;
            this.btnUpdate.Click += new System.EventHandler(this.btnUpdate_Click);
            // 
            // textMaxDistance
            // 
            this.textMaxDistance.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.textMaxDistance.Location = new System.Drawing.Point(203, 533);
            this.textMaxDistance.Name = "textMaxDistance";
            this.textMaxDistance.Size = new System.Drawing.Size(69, 20);
            this.textMaxDistance.TabIndex = 3;
            this.textMaxDistance.Text = "100.0";
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(93, 531);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(94, 26);
            this.label1.TabIndex = 4;
            this.label1.Text = "Maximum distance\r\nbetween points:";
            // 
            // frmCreateSurfaces
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(384, 566);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.textMaxDistance);
            this.Controls.Add(this.btnUpdate);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.dgSurfaces);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmCreateSurfaces";
            this.ShowIcon = false;
            this.Text = "CREATE SURFACES";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.frmCreateSurfaces_FormClosed);
            this.Load += new System.EventHandler(this.frmCreateSurfaces_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dgSurfaces)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.DataGridView dgSurfaces;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.DataGridViewTextBoxColumn colSurfaceName;
        private System.Windows.Forms.DataGridViewTextBoxColumn colLayerName;
        private System.Windows.Forms.DataGridViewButtonColumn colSelectLayerButton;
        private System.Windows.Forms.Button btnUpdate;
        private System.Windows.Forms.TextBox textMaxDistance;
        private System.Windows.Forms.Label label1;
    }
}
