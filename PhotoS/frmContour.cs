using System;
using System.Drawing;
using System.Windows.Forms;
using Gui;

namespace PhotoS
{
	/// <summary>
	/// The sketch window: a Gui.Sketch filling the window shows the traced lines.
	/// </summary>
	public class frmContour : System.Windows.Forms.Form
	{
		private Gui.Sketch sketch;

		public frmContour(Point[][] lines, int width, int height, int lineWidth)
		{
			InitializeComponent();

			// Set before the Sketch loads: Sketch_Load scales to fit, sets its lists from
			// LineWidth and draws.
			sketch.Lines = lines;
			sketch.ImageWidth = width;
			sketch.ImageHeight = height;
			sketch.LineWidth = lineWidth;
			// Room for the Sketch's controls above the drawing, within the screen.
			Rectangle myArea = Screen.PrimaryScreen.WorkingArea;
			this.ClientSize = new Size(Math.Min(Math.Max(this.ClientSize.Width, width), myArea.Width), Math.Min(sketch.drawingBox.Top + height, myArea.Height));
		}

		private void InitializeComponent()
		{
			this.sketch = new Gui.Sketch();
			this.SuspendLayout();
			// 
			// sketch
			// 
			this.sketch.Dock = System.Windows.Forms.DockStyle.Fill;
			this.sketch.Name = "sketch";
			this.sketch.TabIndex = 0;
			// 
			// frmContour
			// 
			this.ClientSize = new System.Drawing.Size(808, 416);
			this.Controls.Add(this.sketch);
			this.Name = "frmContour";
			this.Text = "PhotoS Sketch";
			this.ResumeLayout(false);
		}
	}
}
