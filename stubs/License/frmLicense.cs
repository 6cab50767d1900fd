// Stand-in for the maker's licence library: the Enter License Number dialog. The stand-in holds
// no key scheme, so every number is refused and the licence stays refused.
using System;
using System.Windows.Forms;

namespace License
{
	public class frmLicense : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblNumber;
		private System.Windows.Forms.TextBox txtNumber;
		private System.Windows.Forms.Label lblMessage;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		public frmLicense()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.lblNumber = new System.Windows.Forms.Label();
			this.txtNumber = new System.Windows.Forms.TextBox();
			this.lblMessage = new System.Windows.Forms.Label();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblNumber
			// 
			this.lblNumber.Location = new System.Drawing.Point(16, 16);
			this.lblNumber.Name = "lblNumber";
			this.lblNumber.Size = new System.Drawing.Size(288, 16);
			this.lblNumber.Text = "License Number";
			// 
			// txtNumber
			// 
			this.txtNumber.Location = new System.Drawing.Point(16, 40);
			this.txtNumber.Name = "txtNumber";
			this.txtNumber.Size = new System.Drawing.Size(288, 20);
			this.txtNumber.TabIndex = 0;
			// 
			// lblMessage
			// 
			this.lblMessage.Location = new System.Drawing.Point(16, 72);
			this.lblMessage.Name = "lblMessage";
			this.lblMessage.Size = new System.Drawing.Size(288, 32);
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(104, 112);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(96, 32);
			this.btnOK.TabIndex = 1;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(208, 112);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(96, 32);
			this.btnCancel.TabIndex = 2;
			this.btnCancel.Text = "Cancel";
			// 
			// frmLicense
			// 
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(320, 160);
			this.Controls.Add(this.lblNumber);
			this.Controls.Add(this.txtNumber);
			this.Controls.Add(this.lblMessage);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.Name = "frmLicense";
			this.Text = "Enter License Number";
			this.ResumeLayout(false);
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			if (txtNumber.Text.Trim() == "")
				lblMessage.Text = "Please enter your license number.";
			else
				lblMessage.Text = "This license number is not valid.";
		}
	}
}
