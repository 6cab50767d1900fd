// Stand-in for the maker's licence library: the window shown once the trial is over, with the
// buy link.
using System;
using System.Windows.Forms;

namespace License
{
	public class frmExpired : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblExpired;
		private System.Windows.Forms.LinkLabel lnkBuy;

		public frmExpired(string url)
		{
			InitializeComponent();
			lnkBuy.Text = url;
		}

		private void InitializeComponent()
		{
			this.lblExpired = new System.Windows.Forms.Label();
			this.lnkBuy = new System.Windows.Forms.LinkLabel();
			this.SuspendLayout();
			// 
			// lblExpired
			// 
			this.lblExpired.Location = new System.Drawing.Point(16, 16);
			this.lblExpired.Name = "lblExpired";
			this.lblExpired.Size = new System.Drawing.Size(408, 32);
			this.lblExpired.Text = "Your trial period is over. To go on drawing sketches, please buy a license:";
			// 
			// lnkBuy
			// 
			this.lnkBuy.Location = new System.Drawing.Point(16, 56);
			this.lnkBuy.Name = "lnkBuy";
			this.lnkBuy.Size = new System.Drawing.Size(408, 16);
			this.lnkBuy.TabIndex = 0;
			this.lnkBuy.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkBuy_LinkClicked);
			// 
			// frmExpired
			// 
			this.ClientSize = new System.Drawing.Size(440, 88);
			this.Controls.Add(this.lblExpired);
			this.Controls.Add(this.lnkBuy);
			this.Name = "frmExpired";
			this.Text = "Trial Expired";
			this.ResumeLayout(false);
		}

		private void lnkBuy_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			System.Diagnostics.Process.Start(lnkBuy.Text);
		}
	}
}
