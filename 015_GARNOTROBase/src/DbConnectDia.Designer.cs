namespace GARNOTRO.Base
{
    partial class DbConnectDia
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

        private void InitializeComponent()
        {
            this.labelUser = new System.Windows.Forms.Label();
            this.labelPasswd = new System.Windows.Forms.Label();
            this.labelDatasource = new System.Windows.Forms.Label();
            this.textBoxUser = new System.Windows.Forms.TextBox();
            this.textBoxPasswd = new System.Windows.Forms.TextBox();
            this.textBoxDatasource = new System.Windows.Forms.TextBox();
            this.checkBoxOSAuthentication = new System.Windows.Forms.CheckBox();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelUser
            // 
            this.labelUser.AutoSize = true;
            this.labelUser.Location = new System.Drawing.Point(12, 15);
            this.labelUser.Name = "labelUser";
            this.labelUser.Text = "Käyttäjä:";
            // 
            // labelPasswd
            // 
            this.labelPasswd.AutoSize = true;
            this.labelPasswd.Location = new System.Drawing.Point(12, 41);
            this.labelPasswd.Name = "labelPasswd";
            this.labelPasswd.Text = "Salasana:";
            // 
            // labelDatasource
            // 
            this.labelDatasource.AutoSize = true;
            this.labelDatasource.Location = new System.Drawing.Point(12, 67);
            this.labelDatasource.Name = "labelDatasource";
            this.labelDatasource.Text = "Tietokanta:";
            // 
            // textBoxUser
            // 
            this.textBoxUser.Location = new System.Drawing.Point(100, 12);
            this.textBoxUser.Name = "textBoxUser";
            this.textBoxUser.Size = new System.Drawing.Size(180, 20);
            this.textBoxUser.TabIndex = 0;
            // 
            // textBoxPasswd
            // 
            this.textBoxPasswd.Location = new System.Drawing.Point(100, 38);
            this.textBoxPasswd.Name = "textBoxPasswd";
            this.textBoxPasswd.PasswordChar = '*';
            this.textBoxPasswd.Size = new System.Drawing.Size(180, 20);
            this.textBoxPasswd.TabIndex = 1;
            // 
            // textBoxDatasource
            // 
            this.textBoxDatasource.Location = new System.Drawing.Point(100, 64);
            this.textBoxDatasource.Name = "textBoxDatasource";
            this.textBoxDatasource.Size = new System.Drawing.Size(180, 20);
            this.textBoxDatasource.TabIndex = 2;
            // 
            // checkBoxOSAuthentication
            // 
            this.checkBoxOSAuthentication.AutoSize = true;
            this.checkBoxOSAuthentication.Location = new System.Drawing.Point(100, 90);
            this.checkBoxOSAuthentication.Name = "checkBoxOSAuthentication";
            this.checkBoxOSAuthentication.TabIndex = 3;
            this.checkBoxOSAuthentication.Text = "Käyttöjärjestelmän tunnistus";
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(124, 120);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 4;
            this.buttonOK.Text = "OK";
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(205, 120);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 5;
            this.buttonCancel.Text = "Peruuta";
            // 
            // DbConnectDia
            // 
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(294, 155);
            this.Controls.Add(this.labelUser);
            this.Controls.Add(this.labelPasswd);
            this.Controls.Add(this.labelDatasource);
            this.Controls.Add(this.textBoxUser);
            this.Controls.Add(this.textBoxPasswd);
            this.Controls.Add(this.textBoxDatasource);
            this.Controls.Add(this.checkBoxOSAuthentication);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DbConnectDia";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Kirjautuminen tietokantaan";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label labelUser;
        private System.Windows.Forms.Label labelPasswd;
        private System.Windows.Forms.Label labelDatasource;
        public System.Windows.Forms.TextBox textBoxUser;
        public System.Windows.Forms.TextBox textBoxPasswd;
        public System.Windows.Forms.TextBox textBoxDatasource;
        public System.Windows.Forms.CheckBox checkBoxOSAuthentication;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
    }
}
