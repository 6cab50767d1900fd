/*
 * A small window whose only control is a padded label that fills it and lists the program's steps.
 */
using System;
using System.Windows.Forms;

namespace PhotoS
{
	/// <summary>
	/// Short instructions for the program's steps.
	/// </summary>
	public class frmHelp : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblHelp;

		public frmHelp()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.lblHelp = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// lblHelp
			// 
			this.lblHelp.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lblHelp.Name = "lblHelp";
			this.lblHelp.Padding = new System.Windows.Forms.Padding(8);
			this.lblHelp.Text = "1. Load Photo: choose a photo; it shows in the box on the right.\n\n" +
				"2. Intensity: towards Darker the sketch gets more lines, towards Lighter fewer.\n" +
				"    Details: towards More Details the sketch keeps finer lines.\n\n" +
				"3. Draw Sketch: the sketch opens in its own window.\n\n" +
				"4. In the sketch window, pick the pencil to add lines or the eraser to remove them; " +
				"Line Width and Eraser Size set their widths.\n\n" +
				"5. Save to File: type the Width and Height of the file, then choose its type: " +
				"JPEG, GIF, PNG, BMP, TIFF, WMF, EMF or DXF.";
			// 
			// frmHelp
			// 
			this.ClientSize = new System.Drawing.Size(400, 240);
			this.Controls.Add(this.lblHelp);
			this.Name = "frmHelp";
			this.Text = "PhotoS Help";
			this.ResumeLayout(false);
		}
	}
}
