/*
 * Shows the product name and version, then the company after a blank line, in a small fixed window
 * that OK or Enter closes.
 */
using System;
using System.Windows.Forms;

namespace PhotoS
{
	/// <summary>
	/// The product's name, version and company, as Application gives them.
	/// </summary>
	public class frmAbout : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblAbout;
		private System.Windows.Forms.Button btnOK;

		public frmAbout()
		{
			InitializeComponent();
			// Set only after InitializeComponent, because lblAbout exists once it has run.
			lblAbout.Text = Application.ProductName + " " + Application.ProductVersion + "\n\n" + Application.CompanyName;
		}

		private void InitializeComponent()
		{
			this.lblAbout = new System.Windows.Forms.Label();
			this.btnOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblAbout
			// 
			this.lblAbout.Location = new System.Drawing.Point(16, 16);
			this.lblAbout.Name = "lblAbout";
			this.lblAbout.Size = new System.Drawing.Size(256, 56);
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(96, 80);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(96, 32);
			this.btnOK.TabIndex = 0;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// frmAbout
			// 
			this.AcceptButton = this.btnOK;
			this.ClientSize = new System.Drawing.Size(288, 128);
			this.Controls.Add(this.lblAbout);
			this.Controls.Add(this.btnOK);
			this.Name = "frmAbout";
			this.Text = "About PhotoS";
			this.ResumeLayout(false);
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}
	}
}
