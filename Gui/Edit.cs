/*
 * Lets the user choose between a pencil and an eraser by clicking pictures, and reports the choice
 * through ToolClick as 0 for the pencil or 1 for the eraser. Each click handler swaps both picture
 * pairs at once, so the chosen tool shows its active picture and the other tool its normal one,
 * with the hidden boxes disabled as well.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Gui
{
	/// <summary>
	/// Pencil/eraser picker. Each tool has a normal and an active picture box at the same spot, and
	/// exactly one of each pair is shown. The pencil starts active.
	/// </summary>
	public class Edit : System.Windows.Forms.UserControl
	{
		#region private variables and events, dispose

		/// <summary>
		/// Inside this class this delegate hides System.EventHandler, so the designer code writes
		/// System.EventHandler in full.
		/// </summary>
		public delegate void EventHandler(int tool);
		/// <summary>
		/// Raised after the pictures are swapped. Clicking the shown active eraser raises it again
		/// with 1, since that box shares pbxEraser_Click, while the active pencil has no Click
		/// handler.
		/// </summary>
		public event EventHandler ToolClick;
		
		private System.Windows.Forms.PictureBox pbxEraser;
		private System.Windows.Forms.PictureBox pbxPencil;
		private System.Windows.Forms.PictureBox pbxPencilActive;
		private System.Windows.Forms.PictureBox pbxEraserActive;
		
		private System.ComponentModel.Container components = null;

		public Edit()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}


		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#endregion 

		#region Designer generated code

		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Edit));
			this.pbxEraser = new System.Windows.Forms.PictureBox();
			this.pbxPencil = new System.Windows.Forms.PictureBox();
			this.pbxPencilActive = new System.Windows.Forms.PictureBox();
			this.pbxEraserActive = new System.Windows.Forms.PictureBox();
			this.SuspendLayout();
			// 
			// pbxEraser
			// 
			this.pbxEraser.BackColor = System.Drawing.SystemColors.Control;
			this.pbxEraser.Cursor = System.Windows.Forms.Cursors.Hand;
			this.pbxEraser.Image = ((System.Drawing.Image)(resources.GetObject("pbxEraser.Image")));
			this.pbxEraser.Location = new System.Drawing.Point(56, 8);
			this.pbxEraser.Name = "pbxEraser";
			this.pbxEraser.Size = new System.Drawing.Size(21, 40);
			this.pbxEraser.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pbxEraser.TabIndex = 41;
			this.pbxEraser.TabStop = false;
			this.pbxEraser.Click += new System.EventHandler(this.pbxEraser_Click);
			// 
			// pbxPencil
			// 
			this.pbxPencil.BackColor = System.Drawing.SystemColors.Control;
			this.pbxPencil.Cursor = System.Windows.Forms.Cursors.Hand;
			this.pbxPencil.Enabled = false;
			this.pbxPencil.Image = ((System.Drawing.Image)(resources.GetObject("pbxPencil.Image")));
			this.pbxPencil.Location = new System.Drawing.Point(24, 11);
			this.pbxPencil.Name = "pbxPencil";
			this.pbxPencil.Size = new System.Drawing.Size(21, 40);
			this.pbxPencil.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pbxPencil.TabIndex = 40;
			this.pbxPencil.TabStop = false;
			this.pbxPencil.Visible = false;
			this.pbxPencil.Click += new System.EventHandler(this.pbxPencil_Click);
			// 
			// pbxPencilActive
			// 
			this.pbxPencilActive.BackColor = System.Drawing.SystemColors.Control;
			this.pbxPencilActive.Cursor = System.Windows.Forms.Cursors.Hand;
			this.pbxPencilActive.Image = ((System.Drawing.Image)(resources.GetObject("pbxPencilActive.Image")));
			this.pbxPencilActive.Location = new System.Drawing.Point(24, 11);
			this.pbxPencilActive.Name = "pbxPencilActive";
			this.pbxPencilActive.Size = new System.Drawing.Size(21, 40);
			this.pbxPencilActive.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pbxPencilActive.TabIndex = 42;
			this.pbxPencilActive.TabStop = false;
			// 
			// pbxEraserActive
			// 
			this.pbxEraserActive.BackColor = System.Drawing.SystemColors.Control;
			this.pbxEraserActive.Cursor = System.Windows.Forms.Cursors.Hand;
			this.pbxEraserActive.Enabled = false;
			this.pbxEraserActive.Image = ((System.Drawing.Image)(resources.GetObject("pbxEraserActive.Image")));
			this.pbxEraserActive.Location = new System.Drawing.Point(56, 8);
			this.pbxEraserActive.Name = "pbxEraserActive";
			this.pbxEraserActive.Size = new System.Drawing.Size(21, 40);
			this.pbxEraserActive.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pbxEraserActive.TabIndex = 43;
			this.pbxEraserActive.TabStop = false;
			this.pbxEraserActive.Visible = false;
			this.pbxEraserActive.Click += new System.EventHandler(this.pbxEraser_Click);
			// 
			// Edit
			// 
			this.Controls.Add(this.pbxPencilActive);
			this.Controls.Add(this.pbxPencil);
			this.Controls.Add(this.pbxEraserActive);
			this.Controls.Add(this.pbxEraser);
			this.Name = "Edit";
			this.Size = new System.Drawing.Size(96, 56);
			this.ResumeLayout(false);

		}
		#endregion

		private void pbxEraser_Click(object sender, System.EventArgs e)
		{
			this.pbxEraserActive.Enabled = true;
			this.pbxEraserActive.Visible = true;
			this.pbxEraser.Enabled = false;
			this.pbxEraser.Visible = false;

			this.pbxPencilActive.Enabled = false;
			this.pbxPencilActive.Visible = false;
			this.pbxPencil.Enabled = true;
			this.pbxPencil.Visible = true;

			// Reports 1 for the eraser and 0 for the pencil, to the handler if one is attached.
			if (ToolClick != null) ToolClick(1);
		}

		/// <summary>
		/// Mirror of pbxEraser_Click, undoing every change it made.
		/// </summary>
		private void pbxPencil_Click(object sender, System.EventArgs e)
		{
			this.pbxEraserActive.Enabled = false;
			this.pbxEraserActive.Visible = false;
			this.pbxEraser.Enabled = true;
			this.pbxEraser.Visible = true;

			this.pbxPencilActive.Enabled = true;
			this.pbxPencilActive.Visible = true;
			this.pbxPencil.Enabled = false;
			this.pbxPencil.Visible = false;

			if (ToolClick != null) ToolClick(0);
		}

	}
}
