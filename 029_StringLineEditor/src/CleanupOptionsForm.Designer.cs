namespace StringLineEditor
{
    partial class CleanupOptionsForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
        private System.Windows.Forms.Label labelTolerance;
        private System.Windows.Forms.TextBox textBoxTolerance;
        private System.Windows.Forms.CheckBox checkBoxDuplicateLines;
        private System.Windows.Forms.CheckBox checkBoxDuplicatePoints;
        private System.Windows.Forms.CheckBox checkBoxCoPlanarLines;
        private System.Windows.Forms.CheckBox checkBoxCoPlanarPoints;
        private System.Windows.Forms.Button buttonOk;
        private System.Windows.Forms.Button buttonCancel;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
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
            this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.labelTolerance = new System.Windows.Forms.Label();
            this.textBoxTolerance = new System.Windows.Forms.TextBox();
            this.checkBoxDuplicateLines = new System.Windows.Forms.CheckBox();
            this.checkBoxDuplicatePoints = new System.Windows.Forms.CheckBox();
            this.checkBoxCoPlanarLines = new System.Windows.Forms.CheckBox();
            this.checkBoxCoPlanarPoints = new System.Windows.Forms.CheckBox();
            this.buttonOk = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.tableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel
            // 
            this.tableLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel.AutoScroll = true;
            this.tableLayoutPanel.ColumnCount = 2;
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 120F));
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel.Controls.Add(this.labelTolerance, 0, 0);
            this.tableLayoutPanel.Controls.Add(this.textBoxTolerance, 1, 0);
            this.tableLayoutPanel.Controls.Add(this.checkBoxDuplicateLines, 0, 1);
            this.tableLayoutPanel.SetColumnSpan(this.checkBoxDuplicateLines, 2);
            this.tableLayoutPanel.Controls.Add(this.checkBoxDuplicatePoints, 0, 2);
            this.tableLayoutPanel.SetColumnSpan(this.checkBoxDuplicatePoints, 2);
            this.tableLayoutPanel.Controls.Add(this.checkBoxCoPlanarLines, 0, 3);
            this.tableLayoutPanel.SetColumnSpan(this.checkBoxCoPlanarLines, 2);
            this.tableLayoutPanel.Controls.Add(this.checkBoxCoPlanarPoints, 0, 4);
            this.tableLayoutPanel.SetColumnSpan(this.checkBoxCoPlanarPoints, 2);
            this.tableLayoutPanel.Location = new System.Drawing.Point(12, 12);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            this.tableLayoutPanel.RowCount = 5;
            this.tableLayoutPanel.Size = new System.Drawing.Size(336, 138);
            this.tableLayoutPanel.TabIndex = 0;
            // 
            // labelTolerance
            // 
            this.labelTolerance.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labelTolerance.AutoSize = true;
            this.labelTolerance.Name = "labelTolerance";
            this.labelTolerance.TabIndex = 1;
            this.labelTolerance.Text = "Toleranssi (m)";
            // 
            // textBoxTolerance
            // 
            this.textBoxTolerance.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxTolerance.Name = "textBoxTolerance";
            this.textBoxTolerance.TabIndex = 2;
            // 
            // checkBoxDuplicateLines
            // 
            this.checkBoxDuplicateLines.AutoSize = true;
            this.checkBoxDuplicateLines.Name = "checkBoxDuplicateLines";
            this.checkBoxDuplicateLines.TabIndex = 3;
            this.checkBoxDuplicateLines.Text = "Poistetaan duplikaattiviivat";
            this.checkBoxDuplicateLines.UseVisualStyleBackColor = true;
            // 
            // checkBoxDuplicatePoints
            // 
            this.checkBoxDuplicatePoints.AutoSize = true;
            this.checkBoxDuplicatePoints.Name = "checkBoxDuplicatePoints";
            this.checkBoxDuplicatePoints.TabIndex = 4;
            this.checkBoxDuplicatePoints.Text = "Poistetaan viivoilta duplikaattipisteet";
            this.checkBoxDuplicatePoints.UseVisualStyleBackColor = true;
            // 
            // checkBoxCoPlanarLines
            // 
            this.checkBoxCoPlanarLines.AutoSize = true;
            this.checkBoxCoPlanarLines.Name = "checkBoxCoPlanarLines";
            this.checkBoxCoPlanarLines.TabIndex = 5;
            this.checkBoxCoPlanarLines.Text = "Poistetaan toisen viivan päällä olevat viivat";
            this.checkBoxCoPlanarLines.UseVisualStyleBackColor = true;
            // 
            // checkBoxCoPlanarPoints
            // 
            this.checkBoxCoPlanarPoints.AutoSize = true;
            this.checkBoxCoPlanarPoints.Name = "checkBoxCoPlanarPoints";
            this.checkBoxCoPlanarPoints.TabIndex = 6;
            this.checkBoxCoPlanarPoints.Text = "Poistetaan viivoilta turhat taitepisteet";
            this.checkBoxCoPlanarPoints.UseVisualStyleBackColor = true;
            // 
            // buttonOk
            // 
            this.buttonOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOk.Location = new System.Drawing.Point(12, 162);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(75, 23);
            this.buttonOk.TabIndex = 7;
            this.buttonOk.Text = "Ok";
            this.buttonOk.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(104, 162);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 8;
            this.buttonCancel.Text = "Peruuta";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // CleanupOptionsForm
            // 
            this.AcceptButton = this.buttonOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(360, 197);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.tableLayoutPanel);
            this.Name = "CleanupOptionsForm";
            this.Text = "Taiteviivojen siivous";
            this.tableLayoutPanel.ResumeLayout(false);
            this.tableLayoutPanel.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
