namespace StringLineEditor
{
    partial class SwitchPropertiesForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label labelType;
        private System.Windows.Forms.Label labelHand;
        private System.Windows.Forms.ComboBox comboBoxType;
        private System.Windows.Forms.ComboBox comboBoxHand;
        private System.Windows.Forms.Button buttonOk;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Label labelName;
        private System.Windows.Forms.TextBox textBoxName;
        private System.Windows.Forms.Label labelJoint;
        private System.Windows.Forms.TextBox textBoxJoint;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SwitchPropertiesForm));
            this.labelType = new System.Windows.Forms.Label();
            this.labelHand = new System.Windows.Forms.Label();
            this.comboBoxType = new System.Windows.Forms.ComboBox();
            this.comboBoxHand = new System.Windows.Forms.ComboBox();
            this.buttonOk = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.labelName = new System.Windows.Forms.Label();
            this.textBoxName = new System.Windows.Forms.TextBox();
            this.labelJoint = new System.Windows.Forms.Label();
            this.textBoxJoint = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // labelType
            // 
            this.labelType.AutoSize = true;
            this.labelType.Location = new System.Drawing.Point(28, 47);
            this.labelType.Name = "labelType";
            this.labelType.Size = new System.Drawing.Size(38, 13);
            this.labelType.TabIndex = 3;
            this.labelType.Text = "Tyyppi";
            // 
            // labelHand
            // 
            this.labelHand.AutoSize = true;
            this.labelHand.Location = new System.Drawing.Point(28, 74);
            this.labelHand.Name = "labelHand";
            this.labelHand.Size = new System.Drawing.Size(45, 13);
            this.labelHand.TabIndex = 5;
            this.labelHand.Text = "Kätisyys";
            // 
            // comboBoxType
            // 
            this.comboBoxType.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxType.FormattingEnabled = true;
            this.comboBoxType.Location = new System.Drawing.Point(101, 44);
            this.comboBoxType.Name = "comboBoxType";
            this.comboBoxType.Size = new System.Drawing.Size(223, 21);
            this.comboBoxType.TabIndex = 4;
            // 
            // comboBoxHand
            // 
            this.comboBoxHand.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxHand.FormattingEnabled = true;
            this.comboBoxHand.Location = new System.Drawing.Point(101, 71);
            this.comboBoxHand.Name = "comboBoxHand";
            this.comboBoxHand.Size = new System.Drawing.Size(223, 21);
            this.comboBoxHand.TabIndex = 6;
            // 
            // buttonOk
            // 
            this.buttonOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOk.Location = new System.Drawing.Point(29, 140);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(75, 23);
            this.buttonOk.TabIndex = 20;
            this.buttonOk.Text = "Ok";
            this.buttonOk.UseVisualStyleBackColor = true;
            this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(121, 140);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 22;
            this.buttonCancel.Text = "Peruuta";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // labelName
            // 
            this.labelName.AutoSize = true;
            this.labelName.Location = new System.Drawing.Point(28, 19);
            this.labelName.Name = "labelName";
            this.labelName.Size = new System.Drawing.Size(27, 13);
            this.labelName.TabIndex = 1;
            this.labelName.Text = "Nimi";
            // 
            // textBoxName
            // 
            this.textBoxName.Location = new System.Drawing.Point(101, 16);
            this.textBoxName.Name = "textBoxName";
            this.textBoxName.Size = new System.Drawing.Size(223, 20);
            this.textBoxName.TabIndex = 2;
            // 
            // labelJoint
            // 
            this.labelJoint.AutoSize = true;
            this.labelJoint.Location = new System.Drawing.Point(28, 101);
            this.labelJoint.Name = "labelJoint";
            this.labelJoint.Size = new System.Drawing.Size(31, 13);
            this.labelJoint.TabIndex = 23;
            this.labelJoint.Text = "Liitos";
            // 
            // textBoxJoint
            // 
            this.textBoxJoint.Location = new System.Drawing.Point(101, 101);
            this.textBoxJoint.Name = "textBoxJoint";
            this.textBoxJoint.Size = new System.Drawing.Size(223, 20);
            this.textBoxJoint.TabIndex = 24;
            // 
            // SwitchPropertiesForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(336, 175);
            this.Controls.Add(this.textBoxJoint);
            this.Controls.Add(this.labelJoint);
            this.Controls.Add(this.textBoxName);
            this.Controls.Add(this.labelName);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.comboBoxHand);
            this.Controls.Add(this.comboBoxType);
            this.Controls.Add(this.labelHand);
            this.Controls.Add(this.labelType);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "SwitchPropertiesForm";
            this.Text = "Vaihteen ominaisuudet";
            this.Load += new System.EventHandler(this.SwitchPropertiesForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
