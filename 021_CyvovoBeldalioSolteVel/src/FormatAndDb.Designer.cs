namespace Cyvovo.Beldalio.SolteVel
{
    partial class FormatAndDb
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
            this.label1 = new System.Windows.Forms.Label();
            this.radioButtonV2 = new System.Windows.Forms.RadioButton();
            this.radioButtonV1 = new System.Windows.Forms.RadioButton();
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.textBoxDatasource18 = new System.Windows.Forms.TextBox();
            this.textBoxPasswd18 = new System.Windows.Forms.TextBox();
            this.textBoxUser18 = new System.Windows.Forms.TextBox();
            this.labelDatasource = new System.Windows.Forms.Label();
            this.labelPasswd = new System.Windows.Forms.Label();
            this.labelUser = new System.Windows.Forms.Label();
            this.textBoxDatasource17 = new System.Windows.Forms.TextBox();
            this.textBoxPasswd17 = new System.Windows.Forms.TextBox();
            this.textBoxUser17 = new System.Windows.Forms.TextBox();
            this.labelDatasource17 = new System.Windows.Forms.Label();
            this.labelPasswd17 = new System.Windows.Forms.Label();
            this.labelUser17 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(10, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(248, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Valitse käytettävä tietokanta ja anna käyttäjätiedot.";
            // 
            // radioButtonV2
            // 
            this.radioButtonV2.AutoSize = true;
            this.radioButtonV2.Location = new System.Drawing.Point(12, 82);
            this.radioButtonV2.Name = "radioButtonV2";
            this.radioButtonV2.Size = new System.Drawing.Size(119, 17);
            this.radioButtonV2.TabIndex = 2;
            this.radioButtonV2.TabStop = true;
            this.radioButtonV2.Text = "Tietokantaversio 18";
            this.radioButtonV2.UseVisualStyleBackColor = true;
            this.radioButtonV2.CheckedChanged += new System.EventHandler(this.radioButtonV2_CheckedChanged);
            // 
            // radioButtonV1
            // 
            this.radioButtonV1.AutoSize = true;
            this.radioButtonV1.Location = new System.Drawing.Point(12, 191);
            this.radioButtonV1.Name = "radioButtonV1";
            this.radioButtonV1.Size = new System.Drawing.Size(119, 17);
            this.radioButtonV1.TabIndex = 3;
            this.radioButtonV1.TabStop = true;
            this.radioButtonV1.Text = "Tietokantaversio 17";
            this.radioButtonV1.UseVisualStyleBackColor = true;
            // 
            // button1
            // 
            this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button1.Location = new System.Drawing.Point(105, 305);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 4;
            this.button1.Text = "OK";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // button2
            // 
            this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button2.Location = new System.Drawing.Point(194, 305);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(75, 23);
            this.button2.TabIndex = 5;
            this.button2.Text = "Cancel";
            this.button2.UseVisualStyleBackColor = true;
            // 
            // textBoxDatasource18
            // 
            this.textBoxDatasource18.Location = new System.Drawing.Point(102, 157);
            this.textBoxDatasource18.Name = "textBoxDatasource18";
            this.textBoxDatasource18.Size = new System.Drawing.Size(169, 20);
            this.textBoxDatasource18.TabIndex = 11;
            this.textBoxDatasource18.TextChanged += new System.EventHandler(this.textBoxDatasource18_TextChanged);
            // 
            // textBoxPasswd18
            // 
            this.textBoxPasswd18.Location = new System.Drawing.Point(102, 131);
            this.textBoxPasswd18.Name = "textBoxPasswd18";
            this.textBoxPasswd18.PasswordChar = '*';
            this.textBoxPasswd18.Size = new System.Drawing.Size(169, 20);
            this.textBoxPasswd18.TabIndex = 10;
            this.textBoxPasswd18.TextChanged += new System.EventHandler(this.textBoxPasswd18_TextChanged);
            // 
            // textBoxUser18
            // 
            this.textBoxUser18.Location = new System.Drawing.Point(102, 105);
            this.textBoxUser18.Name = "textBoxUser18";
            this.textBoxUser18.Size = new System.Drawing.Size(169, 20);
            this.textBoxUser18.TabIndex = 9;
            this.textBoxUser18.TextChanged += new System.EventHandler(this.textBoxUser18_TextChanged);
            // 
            // labelDatasource
            // 
            this.labelDatasource.AutoSize = true;
            this.labelDatasource.Location = new System.Drawing.Point(32, 160);
            this.labelDatasource.Name = "labelDatasource";
            this.labelDatasource.Size = new System.Drawing.Size(61, 13);
            this.labelDatasource.TabIndex = 8;
            this.labelDatasource.Text = "Tietokanta:";
            // 
            // labelPasswd
            // 
            this.labelPasswd.AutoSize = true;
            this.labelPasswd.Location = new System.Drawing.Point(32, 134);
            this.labelPasswd.Name = "labelPasswd";
            this.labelPasswd.Size = new System.Drawing.Size(54, 13);
            this.labelPasswd.TabIndex = 7;
            this.labelPasswd.Text = "Salasana:";
            // 
            // labelUser
            // 
            this.labelUser.AutoSize = true;
            this.labelUser.Location = new System.Drawing.Point(32, 108);
            this.labelUser.Name = "labelUser";
            this.labelUser.Size = new System.Drawing.Size(48, 13);
            this.labelUser.TabIndex = 6;
            this.labelUser.Text = "Käyttäjä:";
            // 
            // textBoxDatasource17
            // 
            this.textBoxDatasource17.Location = new System.Drawing.Point(102, 272);
            this.textBoxDatasource17.MaximumSize = new System.Drawing.Size(169, 20);
            this.textBoxDatasource17.MinimumSize = new System.Drawing.Size(169, 20);
            this.textBoxDatasource17.Name = "textBoxDatasource17";
            this.textBoxDatasource17.Size = new System.Drawing.Size(169, 20);
            this.textBoxDatasource17.TabIndex = 17;
            this.textBoxDatasource17.TextChanged += new System.EventHandler(this.textBoxDatasource17_TextChanged);
            // 
            // textBoxPasswd17
            // 
            this.textBoxPasswd17.Location = new System.Drawing.Point(102, 246);
            this.textBoxPasswd17.Name = "textBoxPasswd17";
            this.textBoxPasswd17.PasswordChar = '*';
            this.textBoxPasswd17.Size = new System.Drawing.Size(169, 20);
            this.textBoxPasswd17.TabIndex = 16;
            this.textBoxPasswd17.TextChanged += new System.EventHandler(this.textBoxPasswd17_TextChanged);
            // 
            // textBoxUser17
            // 
            this.textBoxUser17.Location = new System.Drawing.Point(102, 220);
            this.textBoxUser17.Name = "textBoxUser17";
            this.textBoxUser17.Size = new System.Drawing.Size(169, 20);
            this.textBoxUser17.TabIndex = 15;
            this.textBoxUser17.TextChanged += new System.EventHandler(this.textBoxUser17_TextChanged);
            // 
            // labelDatasource17
            // 
            this.labelDatasource17.AutoSize = true;
            this.labelDatasource17.Location = new System.Drawing.Point(32, 275);
            this.labelDatasource17.Name = "labelDatasource17";
            this.labelDatasource17.Size = new System.Drawing.Size(61, 13);
            this.labelDatasource17.TabIndex = 14;
            this.labelDatasource17.Text = "Tietokanta:";
            // 
            // labelPasswd17
            // 
            this.labelPasswd17.AutoSize = true;
            this.labelPasswd17.Location = new System.Drawing.Point(32, 249);
            this.labelPasswd17.Name = "labelPasswd17";
            this.labelPasswd17.Size = new System.Drawing.Size(54, 13);
            this.labelPasswd17.TabIndex = 13;
            this.labelPasswd17.Text = "Salasana:";
            // 
            // labelUser17
            // 
            this.labelUser17.AutoSize = true;
            this.labelUser17.Location = new System.Drawing.Point(32, 223);
            this.labelUser17.Name = "labelUser17";
            this.labelUser17.Size = new System.Drawing.Size(48, 13);
            this.labelUser17.TabIndex = 12;
            this.labelUser17.Text = "Käyttäjä:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 31);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(204, 26);
            this.label2.TabIndex = 18;
            this.label2.Text = "Tietokantaversio 18 tukee Infra-\r\npohjatutkimusformaatti versioita 2.0 ja 2.1.";
            // 
            // FormatAndDb
            // 
            this.AcceptButton = this.button1;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.button2;
            this.ClientSize = new System.Drawing.Size(288, 347);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.textBoxDatasource17);
            this.Controls.Add(this.textBoxPasswd17);
            this.Controls.Add(this.textBoxUser17);
            this.Controls.Add(this.labelDatasource17);
            this.Controls.Add(this.labelPasswd17);
            this.Controls.Add(this.labelUser17);
            this.Controls.Add(this.textBoxDatasource18);
            this.Controls.Add(this.textBoxPasswd18);
            this.Controls.Add(this.textBoxUser18);
            this.Controls.Add(this.labelDatasource);
            this.Controls.Add(this.labelPasswd);
            this.Controls.Add(this.labelUser);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.radioButtonV1);
            this.Controls.Add(this.radioButtonV2);
            this.Controls.Add(this.label1);
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(296, 374);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(296, 374);
            this.Name = "FormatAndDb";
            this.Text = "Tietokantaan kirjautuminen";
            this.Load += new System.EventHandler(this.FormatAndDb_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.RadioButton radioButtonV2;
        private System.Windows.Forms.RadioButton radioButtonV1;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button button2;
        public System.Windows.Forms.TextBox textBoxDatasource18;
        public System.Windows.Forms.TextBox textBoxPasswd18;
        public System.Windows.Forms.TextBox textBoxUser18;
        private System.Windows.Forms.Label labelDatasource;
        private System.Windows.Forms.Label labelPasswd;
        private System.Windows.Forms.Label labelUser;
        public System.Windows.Forms.TextBox textBoxDatasource17;
        public System.Windows.Forms.TextBox textBoxPasswd17;
        public System.Windows.Forms.TextBox textBoxUser17;
        private System.Windows.Forms.Label labelDatasource17;
        private System.Windows.Forms.Label labelPasswd17;
        private System.Windows.Forms.Label labelUser17;
        private System.Windows.Forms.Label label2;
    }
}
