using Autodesk.AutoCAD.ApplicationServices;

namespace SolteVel.Stabilization
{
	partial class frmInframodelExport
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// The drawing whose stabilization areas are exported; its name gives the default file name.
		/// </summary>
		private Document curDoc;

		public frmInframodelExport(Document doc)
		{
			InitializeComponent();
			curDoc = doc;
		}

		private string EPSGCode { get { return txtEPSGCode.Text.Trim(); } }

		/// <summary>
		/// The name of the coordinate system the EPSG code gives; null for an unknown code.
		/// </summary>
		private string EPSGName { get { return new EPSGCodes().GetName(EPSGCode); } }

		private string ProjectName { get { return txtProjectName.Text; } }
		private string ProjectDesc { get { return txtProjectDesc.Text; } }
		private string AuthorName { get { return txtAuthorName.Text; } }
		private string AuthorEmail { get { return txtAuthorEmail.Text; } }
		private string AuthorCompany { get { return txtAuthorCompany.Text; } }
		private string AuthorCompanyURL { get { return txtAuthorCompanyURL.Text; } }

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblEPSGCode = new System.Windows.Forms.Label();
			this.txtEPSGCode = new System.Windows.Forms.TextBox();
			this.lblEPSGName = new System.Windows.Forms.Label();
			this.lblProjectName = new System.Windows.Forms.Label();
			this.txtProjectName = new System.Windows.Forms.TextBox();
			this.lblProjectDesc = new System.Windows.Forms.Label();
			this.txtProjectDesc = new System.Windows.Forms.TextBox();
			this.lblAuthorName = new System.Windows.Forms.Label();
			this.txtAuthorName = new System.Windows.Forms.TextBox();
			this.lblAuthorEmail = new System.Windows.Forms.Label();
			this.txtAuthorEmail = new System.Windows.Forms.TextBox();
			this.lblAuthorCompany = new System.Windows.Forms.Label();
			this.txtAuthorCompany = new System.Windows.Forms.TextBox();
			this.lblAuthorCompanyURL = new System.Windows.Forms.Label();
			this.txtAuthorCompanyURL = new System.Windows.Forms.TextBox();
			this.btnExport = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblEPSGCode
			// 
			this.lblEPSGCode.AutoSize = true;
			this.lblEPSGCode.Location = new System.Drawing.Point(12, 15);
			this.lblEPSGCode.Name = "lblEPSGCode";
			this.lblEPSGCode.Text = "EPSG code:";
			// 
			// txtEPSGCode
			// 
			this.txtEPSGCode.Location = new System.Drawing.Point(130, 12);
			this.txtEPSGCode.Name = "txtEPSGCode";
			this.txtEPSGCode.Size = new System.Drawing.Size(60, 20);
			this.txtEPSGCode.TabIndex = 0;
			this.txtEPSGCode.TextChanged += new System.EventHandler(this.txtEPSGCode_TextChanged);
			// 
			// lblEPSGName
			// 
			this.lblEPSGName.AutoSize = true;
			this.lblEPSGName.Location = new System.Drawing.Point(196, 15);
			this.lblEPSGName.Name = "lblEPSGName";
			this.lblEPSGName.Text = "-";
			// 
			// lblProjectName
			// 
			this.lblProjectName.AutoSize = true;
			this.lblProjectName.Location = new System.Drawing.Point(12, 41);
			this.lblProjectName.Name = "lblProjectName";
			this.lblProjectName.Text = "Project name:";
			// 
			// txtProjectName
			// 
			this.txtProjectName.Location = new System.Drawing.Point(130, 38);
			this.txtProjectName.Name = "txtProjectName";
			this.txtProjectName.Size = new System.Drawing.Size(240, 20);
			this.txtProjectName.TabIndex = 1;
			// 
			// lblProjectDesc
			// 
			this.lblProjectDesc.AutoSize = true;
			this.lblProjectDesc.Location = new System.Drawing.Point(12, 67);
			this.lblProjectDesc.Name = "lblProjectDesc";
			this.lblProjectDesc.Text = "Project description:";
			// 
			// txtProjectDesc
			// 
			this.txtProjectDesc.Location = new System.Drawing.Point(130, 64);
			this.txtProjectDesc.Name = "txtProjectDesc";
			this.txtProjectDesc.Size = new System.Drawing.Size(240, 20);
			this.txtProjectDesc.TabIndex = 2;
			// 
			// lblAuthorName
			// 
			this.lblAuthorName.AutoSize = true;
			this.lblAuthorName.Location = new System.Drawing.Point(12, 93);
			this.lblAuthorName.Name = "lblAuthorName";
			this.lblAuthorName.Text = "Author:";
			// 
			// txtAuthorName
			// 
			this.txtAuthorName.Location = new System.Drawing.Point(130, 90);
			this.txtAuthorName.Name = "txtAuthorName";
			this.txtAuthorName.Size = new System.Drawing.Size(240, 20);
			this.txtAuthorName.TabIndex = 3;
			// 
			// lblAuthorEmail
			// 
			this.lblAuthorEmail.AutoSize = true;
			this.lblAuthorEmail.Location = new System.Drawing.Point(12, 119);
			this.lblAuthorEmail.Name = "lblAuthorEmail";
			this.lblAuthorEmail.Text = "E-mail:";
			// 
			// txtAuthorEmail
			// 
			this.txtAuthorEmail.Location = new System.Drawing.Point(130, 116);
			this.txtAuthorEmail.Name = "txtAuthorEmail";
			this.txtAuthorEmail.Size = new System.Drawing.Size(240, 20);
			this.txtAuthorEmail.TabIndex = 4;
			// 
			// lblAuthorCompany
			// 
			this.lblAuthorCompany.AutoSize = true;
			this.lblAuthorCompany.Location = new System.Drawing.Point(12, 145);
			this.lblAuthorCompany.Name = "lblAuthorCompany";
			this.lblAuthorCompany.Text = "Company:";
			// 
			// txtAuthorCompany
			// 
			this.txtAuthorCompany.Location = new System.Drawing.Point(130, 142);
			this.txtAuthorCompany.Name = "txtAuthorCompany";
			this.txtAuthorCompany.Size = new System.Drawing.Size(240, 20);
			this.txtAuthorCompany.TabIndex = 5;
			// 
			// lblAuthorCompanyURL
			// 
			this.lblAuthorCompanyURL.AutoSize = true;
			this.lblAuthorCompanyURL.Location = new System.Drawing.Point(12, 171);
			this.lblAuthorCompanyURL.Name = "lblAuthorCompanyURL";
			this.lblAuthorCompanyURL.Text = "Company URL:";
			// 
			// txtAuthorCompanyURL
			// 
			this.txtAuthorCompanyURL.Location = new System.Drawing.Point(130, 168);
			this.txtAuthorCompanyURL.Name = "txtAuthorCompanyURL";
			this.txtAuthorCompanyURL.Size = new System.Drawing.Size(240, 20);
			this.txtAuthorCompanyURL.TabIndex = 6;
			// 
			// btnExport
			// 
			this.btnExport.Location = new System.Drawing.Point(214, 204);
			this.btnExport.Name = "btnExport";
			this.btnExport.Size = new System.Drawing.Size(75, 23);
			this.btnExport.TabIndex = 7;
			this.btnExport.Text = "Export...";
			this.btnExport.UseVisualStyleBackColor = true;
			this.btnExport.Click += new System.EventHandler(this.btnExport_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(295, 204);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 8;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			// 
			// frmInframodelExport
			// 
			this.AcceptButton = this.btnExport;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(384, 240);
			this.Controls.Add(this.lblEPSGCode);
			this.Controls.Add(this.txtEPSGCode);
			this.Controls.Add(this.lblEPSGName);
			this.Controls.Add(this.lblProjectName);
			this.Controls.Add(this.txtProjectName);
			this.Controls.Add(this.lblProjectDesc);
			this.Controls.Add(this.txtProjectDesc);
			this.Controls.Add(this.lblAuthorName);
			this.Controls.Add(this.txtAuthorName);
			this.Controls.Add(this.lblAuthorEmail);
			this.Controls.Add(this.txtAuthorEmail);
			this.Controls.Add(this.lblAuthorCompany);
			this.Controls.Add(this.txtAuthorCompany);
			this.Controls.Add(this.lblAuthorCompanyURL);
			this.Controls.Add(this.txtAuthorCompanyURL);
			this.Controls.Add(this.btnExport);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmInframodelExport";
			this.ShowIcon = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "InfraModel export";
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.Label lblEPSGCode;
		private System.Windows.Forms.TextBox txtEPSGCode;
		private System.Windows.Forms.Label lblEPSGName;
		private System.Windows.Forms.Label lblProjectName;
		private System.Windows.Forms.TextBox txtProjectName;
		private System.Windows.Forms.Label lblProjectDesc;
		private System.Windows.Forms.TextBox txtProjectDesc;
		private System.Windows.Forms.Label lblAuthorName;
		private System.Windows.Forms.TextBox txtAuthorName;
		private System.Windows.Forms.Label lblAuthorEmail;
		private System.Windows.Forms.TextBox txtAuthorEmail;
		private System.Windows.Forms.Label lblAuthorCompany;
		private System.Windows.Forms.TextBox txtAuthorCompany;
		private System.Windows.Forms.Label lblAuthorCompanyURL;
		private System.Windows.Forms.TextBox txtAuthorCompanyURL;
		private System.Windows.Forms.Button btnExport;
		private System.Windows.Forms.Button btnCancel;
	}
}
