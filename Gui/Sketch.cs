/*
 * A freehand sketch editor: a list of polylines (Lines) is drawn into two bitmaps of ImageWidth by
 * ImageHeight, a display copy at the chosen line width and a one-pixel skeleton copy, and the
 * display copy is painted scaled by myScale so it fits the control. Pencil and eraser strokes are
 * drawn live on screen in control coordinates while myPath records them in image coordinates; on
 * release EndPath commits the path to both bitmaps and sets skeletonUpdated. While that flag is
 * set, changing the line width or saving a vector format first rebuilds Lines from the skeleton
 * bitmap through BWHysteresis, so freehand edits survive the redraw. Saving writes a resampled
 * raster at FileWidth by FileHeight, a metafile, or DXF text, chosen by the dialog's filter index.
 * Sketch_Load reads the image size and Lines to scale, draw and size the drawing box.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.IO;
using System.Text;

namespace Gui
{
	/// <summary>
	/// User control that hosts the drawing box, the size fields, the width and eraser combo boxes
	/// and the tool selector, and keeps the bitmaps and stroke state they all act on.
	/// </summary>
	public class Sketch : System.Windows.Forms.UserControl {
		System.ComponentModel.Container components = null;

		/// <summary>
		/// Created in Sketch_Load, so ToolClick and SetEraserCursor need the control to have loaded
		/// first.
		/// </summary>
		CustomCursors cursors;
		System.Windows.Forms.Button btnSave;
        /// <summary>
        /// Display bitmap drawn at LineWidth, used for painting and raster saves; the skeleton
        /// bitmap gets the same strokes one pixel wide and is what BWHysteresis reads back into
        /// Lines.
        /// </summary>
        Bitmap mySavedBitmap, mySkeletonBitmap;
		/// <summary>
		/// g is a screen Graphics on drawingBox, created lazily on the first mouse press and reused
		/// for live stroke feedback; the other two draw into the bitmaps of the same names.
		/// </summary>
		Graphics g, mySavedGraphics, mySkeletonGraphics;
		/// <summary>
		/// Pixel size of saved raster files, kept in step with txtX and txtY.
		/// </summary>
		public int FileWidth, FileHeight;
		/// <summary>
		/// Size of both bitmaps in image pixels, read by Scale, Draw and the hit tests in BeginPath
		/// and ContinuePath.
		/// </summary>
		public int ImageWidth = 100;        
		public int ImageHeight = 100;
        /// <summary>
        /// Each inner array is one polyline in image pixel coordinates; a one-point array is drawn
        /// as a dot.
        /// </summary>
        public Point[][] Lines;
		public int LineWidth =1;
        public int EraserSize = 3;
		/// <summary>
		/// True when the height field was edited last, so the width is derived from it; false
		/// derives the height from the width.
		/// </summary>
		bool myAdjustX=false;
        /// <summary>
        /// isEditing marks a stroke in progress, isErasing selects the eraser tool, and
        /// skeletonUpdated means the bitmaps hold strokes that Lines does not yet contain.
        /// </summary>
        bool isEditing, isErasing, skeletonUpdated;
		/// <summary>
		/// Screen pixels per image pixel; Scale keeps it at 1 unless the image must shrink to fit.
		/// </summary>
		float myScale=1;
		/// <summary>
		/// Current stroke in image coordinates, reset at the start and end of each stroke.
		/// </summary>
		System.Drawing.Drawing2D.GraphicsPath myPath;
		/// <summary>
		/// Last accepted mouse position in screen coordinates, the start of the next live segment.
		/// </summary>
		int myLastX, myLastY;
		/// <summary>
		/// Maps image coordinates to screen coordinates so EndPath can invalidate exactly the
		/// screen area a stroke covers.
		/// </summary>
		System.Drawing.Drawing2D.Matrix myMatrix;
		private System.Windows.Forms.Label lblFileSize;
		private System.Windows.Forms.ComboBox cboLineWidth;
		private System.Windows.Forms.Label lblLineWidth;
		private System.Windows.Forms.TextBox txtX;
		private System.Windows.Forms.TextBox txtY;
		private System.Windows.Forms.CheckBox chkProportions;
		private System.Windows.Forms.Label lblWidth;
		private System.Windows.Forms.Label lblHeight;
        private System.Windows.Forms.SaveFileDialog sfdSaveImage;
        private Edit edit1;
		private System.Windows.Forms.Label lblEraserSize;
		private System.Windows.Forms.ComboBox cboEraserSize;
        public System.Windows.Forms.PictureBox drawingBox;

		/// <summary>
		/// Subscribes to the tool selector so pencil and eraser choices reach ToolClick.
		/// </summary>
		public Sketch() {
			InitializeComponent();
			edit1.ToolClick += new Edit.EventHandler(ToolClick);
			myPath = new System.Drawing.Drawing2D.GraphicsPath();
			myMatrix = new System.Drawing.Drawing2D.Matrix();
		}

		protected override void Dispose( bool disposing ) {
			if( disposing ){
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
            this.sfdSaveImage = new System.Windows.Forms.SaveFileDialog();
            this.btnSave = new System.Windows.Forms.Button();
            this.lblFileSize = new System.Windows.Forms.Label();
            this.cboLineWidth = new System.Windows.Forms.ComboBox();
            this.lblLineWidth = new System.Windows.Forms.Label();
            this.txtX = new System.Windows.Forms.TextBox();
            this.txtY = new System.Windows.Forms.TextBox();
            this.chkProportions = new System.Windows.Forms.CheckBox();
            this.lblWidth = new System.Windows.Forms.Label();
            this.lblHeight = new System.Windows.Forms.Label();
            this.edit1 = new Edit();
            this.lblEraserSize = new System.Windows.Forms.Label();
            this.cboEraserSize = new System.Windows.Forms.ComboBox();
            this.drawingBox = new System.Windows.Forms.PictureBox();
            this.SuspendLayout();
            // 
            // sfdSaveImage
            // 
            this.sfdSaveImage.Filter = "Jpeg Files|*.jpg;*.jpeg|Gif Files|*.gif|Png Files|*.png|Bmp Files|*.bmp|Tiff file" +
                "s|*.tiff|Wmf files|*.wmf|Emf files|*.emf|Dxf Files|*.dxf";
            this.sfdSaveImage.OverwritePrompt = false;
            // 
            // btnSave
            // 
            this.btnSave.Enabled = false;
            this.btnSave.Location = new System.Drawing.Point(16, 24);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(120, 32);
            this.btnSave.TabIndex = 0;
            this.btnSave.Text = "Save to File";
            this.btnSave.Visible = false;
            this.btnSave.Click += new System.EventHandler(this.btnSaveImage_Click);
            // 
            // lblFileSize
            // 
            this.lblFileSize.Location = new System.Drawing.Point(256, 16);
            this.lblFileSize.Name = "lblFileSize";
            this.lblFileSize.Size = new System.Drawing.Size(96, 16);
            this.lblFileSize.TabIndex = 2;
            this.lblFileSize.Text = "Image Size";
            // 
            // cboLineWidth
            // 
            this.cboLineWidth.Cursor = System.Windows.Forms.Cursors.Default;
            this.cboLineWidth.Items.AddRange(new object[] {
            "1",
            "2",
            "3",
            "4",
            "5",
            "6",
            "7",
            "8",
            "9",
            "10",
            "11",
            "12",
            "13",
            "14",
            "15"});
            this.cboLineWidth.Location = new System.Drawing.Point(424, 48);
            this.cboLineWidth.Name = "cboLineWidth";
            this.cboLineWidth.Size = new System.Drawing.Size(121, 21);
            this.cboLineWidth.TabIndex = 5;
            this.cboLineWidth.SelectedIndexChanged += new System.EventHandler(this.cboLineWidth_SelectedIndexChanged);
            // 
            // lblLineWidth
            // 
            this.lblLineWidth.Location = new System.Drawing.Point(448, 16);
            this.lblLineWidth.Name = "lblLineWidth";
            this.lblLineWidth.Size = new System.Drawing.Size(64, 24);
            this.lblLineWidth.TabIndex = 6;
            this.lblLineWidth.Text = "Line Width ";
            // 
            // txtX
            // 
            this.txtX.CausesValidation = false;
            this.txtX.Location = new System.Drawing.Point(216, 48);
            this.txtX.MaxLength = 5;
            this.txtX.Name = "txtX";
            this.txtX.Size = new System.Drawing.Size(48, 20);
            this.txtX.TabIndex = 9;
            this.txtX.Text = "";
            this.txtX.WordWrap = false;
            this.txtX.TextChanged += new System.EventHandler(this.txtX_TextChanged);
            // 
            // txtY
            // 
            this.txtY.Location = new System.Drawing.Point(336, 48);
            this.txtY.Name = "txtY";
            this.txtY.Size = new System.Drawing.Size(48, 20);
            this.txtY.TabIndex = 10;
            this.txtY.Text = "";
            this.txtY.TextChanged += new System.EventHandler(this.txtY_TextChanged);
            // 
            // chkProportions
            // 
            this.chkProportions.Checked = true;
            this.chkProportions.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkProportions.Location = new System.Drawing.Point(224, 80);
            this.chkProportions.Name = "chkProportions";
            this.chkProportions.TabIndex = 11;
            this.chkProportions.Text = "Constrain Proportions";
            this.chkProportions.Size = new System.Drawing.Size(144, 24);
            // 
            // lblWidth
            // 
            this.lblWidth.Location = new System.Drawing.Point(168, 56);
            this.lblWidth.Name = "lblWidth";
            this.lblWidth.Size = new System.Drawing.Size(40, 16);
            this.lblWidth.TabIndex = 12;
            this.lblWidth.Text = "Width";
            // 
            // lblHeight
            // 
            this.lblHeight.Location = new System.Drawing.Point(288, 56);
            this.lblHeight.Name = "lblHeight";
            this.lblHeight.Size = new System.Drawing.Size(40, 16);
            this.lblHeight.TabIndex = 13;
            this.lblHeight.Text = "Height";
            // 
            // edit1
            // 
            this.edit1.Cursor = System.Windows.Forms.Cursors.Default;
            this.edit1.Location = new System.Drawing.Point(576, 24);
            this.edit1.Name = "edit1";
            this.edit1.Size = new System.Drawing.Size(104, 56);
            this.edit1.TabIndex = 15;
            // 
            // lblEraserSize
            // 
            this.lblEraserSize.Location = new System.Drawing.Point(704, 16);
            this.lblEraserSize.Name = "lblEraserSize";
            this.lblEraserSize.Size = new System.Drawing.Size(64, 24);
            this.lblEraserSize.TabIndex = 16;
            this.lblEraserSize.Text = "Eraser Size";
            // 
            // cboEraserSize
            // 
            this.cboEraserSize.Cursor = System.Windows.Forms.Cursors.Default;
            this.cboEraserSize.Items.AddRange(new object[] {
            "1",
            "2",
            "3",
            "4",
            "5",
            "6",
            "7",
            "8",
            "9",
            "10",
            "11",
            "12",
            "13",
            "14",
            "15"});
            this.cboEraserSize.Location = new System.Drawing.Point(704, 48);
            this.cboEraserSize.Name = "cboEraserSize";
            this.cboEraserSize.Size = new System.Drawing.Size(64, 21);
            this.cboEraserSize.TabIndex = 17;
            this.cboEraserSize.SelectedIndexChanged += new System.EventHandler(this.cboEraserSize_SelectedIndexChanged);
            // 
            // drawingBox
            // 
            this.drawingBox.BackColor = System.Drawing.Color.Transparent;
            this.drawingBox.Cursor = System.Windows.Forms.Cursors.Cross;
            this.drawingBox.Location = new System.Drawing.Point(0, 120);
            this.drawingBox.Name = "drawingBox";
            this.drawingBox.Size = new System.Drawing.Size(808, 296);
            this.drawingBox.TabIndex = 18;
            this.drawingBox.TabStop = false;
            this.drawingBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.drawingBox.Paint += new System.Windows.Forms.PaintEventHandler(this.drawingBox_Paint);
            this.drawingBox.MouseUp += new System.Windows.Forms.MouseEventHandler(this.drawingBox_MouseUp);
            this.drawingBox.MouseMove += new System.Windows.Forms.MouseEventHandler(this.drawingBox_MouseMove);
            this.drawingBox.MouseLeave += new System.EventHandler(this.drawingBox_MouseLeave);
            this.drawingBox.MouseDown += new System.Windows.Forms.MouseEventHandler(this.drawingBox_MouseDown); 
            // 
            // Sketch
            // 
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.cboEraserSize);
            this.Controls.Add(this.lblEraserSize);
            this.Controls.Add(this.edit1);
            this.Controls.Add(this.lblHeight);
            this.Controls.Add(this.lblWidth);
            this.Controls.Add(this.chkProportions);
            this.Controls.Add(this.txtY);
            this.Controls.Add(this.txtX);
            this.Controls.Add(this.lblLineWidth);
            this.Controls.Add(this.cboLineWidth);
            this.Controls.Add(this.lblFileSize);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.drawingBox);
            this.Cursor = System.Windows.Forms.Cursors.Default;
            this.Name = "Sketch";
            this.Size = new System.Drawing.Size(808, 296);
            this.Click += new System.EventHandler(this.Sketch_Click);
            this.Load += new System.EventHandler(this.Sketch_Load);
            this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Scaling the Graphics before drawing shows the whole bitmap at myScale; bicubic
		/// interpolation smooths the reduced image.
		/// </summary>
		private void drawingBox_Paint(object sender, System.Windows.Forms.PaintEventArgs e) {
			e.Graphics.InterpolationMode=System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
			e.Graphics.ScaleTransform(myScale, myScale);
			if (mySavedBitmap!=null) e.Graphics.DrawImage(mySavedBitmap, 0,0);
		}

		/// <summary>
		/// Syncs the file size to the image aspect ratio if asked, then writes the format picked by
		/// the one-based filter index: 1 JPEG, 2 GIF, 3 PNG, 4 BMP, 5 TIFF, 6 and 7 metafile, 8
		/// DXF.
		/// </summary>
		private void btnSaveImage_Click(object sender, System.EventArgs e)
		{
			if (chkProportions.Checked)	{
				if (! myAdjustX) {
					// With a 100 by 50 image and width 300, this gives 300 × 50 / 100 = 150;
					// setting txtY.Text then raises txtY_TextChanged, which re-parses the value
					// and sets myAdjustX to true when the text changes.
					FileHeight = int.Parse(Math.Round((float)FileWidth * ImageHeight / ImageWidth).ToString());
					txtY.Text=FileHeight.ToString();
				}
				else {
					FileWidth = int.Parse(Math.Round((float)FileHeight * ImageWidth / ImageHeight).ToString());
					txtX.Text=FileWidth.ToString();
				} 
			}
            
			// Every raster branch resamples mySavedBitmap to FileWidth by FileHeight through
			// BitmapFile and disposes both the stream and the bitmap.
			if (sfdSaveImage.ShowDialog() == DialogResult.OK) { //save an image of a given size
				if (sfdSaveImage.FilterIndex==2){					
					Stream myStream;
					if ((myStream = sfdSaveImage.OpenFile()) != null) {
						using (myStream) using (Bitmap myBitmap = BitmapFile(FileWidth, FileHeight))
							myBitmap.Save(myStream, System.Drawing.Imaging.ImageFormat.Gif);
					}
				}
				else if (sfdSaveImage.FilterIndex==3){
					Stream myStream;
					if ((myStream = sfdSaveImage.OpenFile()) != null) {
						using (myStream) using (Bitmap myBitmap = BitmapFile(FileWidth, FileHeight))
							myBitmap.Save(myStream, System.Drawing.Imaging.ImageFormat.Png);
					}
				}
				else if (sfdSaveImage.FilterIndex==4){
					Stream myStream;
					if ((myStream = sfdSaveImage.OpenFile()) != null) {
						using (myStream) using (Bitmap myBitmap = BitmapFile(FileWidth, FileHeight))
							myBitmap.Save(myStream, System.Drawing.Imaging.ImageFormat.Bmp);
					}
				}
				else if (sfdSaveImage.FilterIndex==5){
					Stream myStream;
					if ((myStream = sfdSaveImage.OpenFile()) != null) {
						using (myStream) using (Bitmap myBitmap = BitmapFile(FileWidth, FileHeight))
							myBitmap.Save(myStream, System.Drawing.Imaging.ImageFormat.Tiff);
					}
				}
				else if (sfdSaveImage.FilterIndex==6 || sfdSaveImage.FilterIndex==7) { //wmf and emf
                    // Vector output is built from Lines, so strokes drawn since the last Draw are
                    // first recovered from the skeleton bitmap.
                    if(skeletonUpdated){
                        BWHysteresis bwh = new BWHysteresis(mySkeletonBitmap);
                        Lines=bwh.Lines;
                    }
					
					// The metafile needs a reference device context; the HDC stays acquired until
					// the metafile is finished, which is why ReleaseHdc comes after both metafile
					// objects are disposed.
					Graphics g=this.CreateGraphics();
					IntPtr myDC = g.GetHdc();
					// Both filter entries 6 and 7 go through this same Metafile constructor on the
					// chosen file name.
					Metafile myMetafile = new Metafile(sfdSaveImage.FileName, myDC);
					Graphics gMeta = Graphics.FromImage(myMetafile);

					gMeta.Clear(Color.White);

					Pen myPen = new Pen(Color.Black, LineWidth);
					myPen.LineJoin=System.Drawing.Drawing2D.LineJoin.Round;
					
					// Lines are recorded in image pixel coordinates with the same curve and dot
					// rules as Draw, on a white background.
					if (Lines!=null) for (int i=0; i<Lines.Length; i++){
						if (Lines[i].GetLength(0)>1){
							gMeta.DrawCurve(myPen, Lines[i]);
						}
						else if(Lines[i].GetLength(0)==1){
							if (LineWidth>1){
								gMeta.FillEllipse(new SolidBrush(Color.Black), Lines[i][0].X-(LineWidth/2), Lines[i][0].Y-(LineWidth/2),  LineWidth, LineWidth);
							}
							else gMeta.DrawEllipse(new Pen(Color.Black, 1), Lines[i][0].X, Lines[i][0].Y, 1,1);
						}
					}
					// Disposing the metafile Graphics and the metafile ends recording and finishes
					// the file before the HDC is released.
					gMeta.Dispose();
					myMetafile.Dispose();
					g.ReleaseHdc(myDC);
					g.Dispose();
				}
				else if (sfdSaveImage.FilterIndex==8){ //dxf
					if (skeletonUpdated) {
                        BWHysteresis bwh = new BWHysteresis(mySkeletonBitmap);
                        Lines=bwh.Lines;
					}

					Stream myStream;
					if ((myStream = sfdSaveImage.OpenFile()) != null) {
						// DXF is plain text of group code and value pairs; this opens the ENTITIES
						// section.
						string myOutput =  ("0\nSECTION\n2\nENTITIES\n");
						// Fits the drawing into 12 by 9 drawing units; for a 400 by 300 image both
						// ratios are 0.03, so point (200, 100) is written as x 6 and y 0.03 × (300
						// − 100) = 6.
						double myScale = Math.Min(12.0/mySavedBitmap.Width ,  9.0/mySavedBitmap.Height);

						if (Lines!=null) for (int i=0; i<Lines.Length; i++){
							if (Lines[i].GetLength(0)>=1){ //1 point or more
								// One POLYLINE entity per line on layer 0, with group 66 saying
								// vertices follow and group 39 (thickness) set to LineWidth.
								myOutput += ("0\nPOLYLINE\n8\n0\n66\n1\n10\n0.0\n20\n0.0\n39\n" + LineWidth.ToString() + "\n");
								for (int j=0; j<Lines[i].GetLength(0); j++) {
									myOutput += ( "0\nVERTEX\n8\n0\n");
									myOutput += ("10\n" + (myScale*Lines[i][j].X).ToString(System.Globalization.CultureInfo.InvariantCulture) + "\n");
									// Y is flipped because image rows grow downward while DXF y
									// grows upward; the invariant culture keeps a dot as the
									// decimal separator.
									myOutput += ("20\n" + (myScale*(mySavedBitmap.Height-Lines[i][j].Y)).ToString(System.Globalization.CultureInfo.InvariantCulture) + "\n");
								}
								myOutput +=  ("0\nSEQEND\n8\n0\n");
							}
						
							// The text gathered for each line is written and cleared on every
							// pass, so output goes out one line at a time.
							ASCIIEncoding myAsciiEncoding = new ASCIIEncoding();
							byte[] bufferEntity=myAsciiEncoding.GetBytes(myOutput);
							myStream.Write(bufferEntity, 0, bufferEntity.GetLength(0));
							myOutput="";
						}
						// Closes the section and the file after all entities.
						myOutput +=  ("0\nENDSEC\n0\nEOF");   

						ASCIIEncoding myAsciiEncoding2 = new ASCIIEncoding();
						byte[] buffer=myAsciiEncoding2.GetBytes(myOutput);
						myStream.Write(buffer, 0, buffer.GetLength(0));
						myStream.Close();
					}
				}
				else {
					// Filter index 1, and any index not matched above, saves JPEG.
					Stream myStream;
					if ((myStream = sfdSaveImage.OpenFile()) != null) {
						using (myStream) using (Bitmap myBitmap = BitmapFile(FileWidth, FileHeight))
							myBitmap.Save(myStream, System.Drawing.Imaging.ImageFormat.Jpeg);
					}
				}
			}
		}

		/// <summary>
		/// Rebuilds both bitmaps from Lines at the current ImageWidth, ImageHeight and LineWidth,
		/// then repaints; any strokes not yet in Lines are lost, so callers convert the skeleton
		/// first.
		/// </summary>
		public void Draw() {
			// All four objects are created together below, so checking one is enough to know the
			// others exist.
			if (mySavedBitmap!=null) { mySavedGraphics.Dispose(); mySkeletonGraphics.Dispose(); mySavedBitmap.Dispose(); mySkeletonBitmap.Dispose(); }
			mySavedBitmap = new Bitmap(ImageWidth, ImageHeight);
            mySkeletonBitmap = new Bitmap(ImageWidth, ImageHeight);
			mySavedGraphics = Graphics.FromImage(mySavedBitmap);
			mySkeletonGraphics = Graphics.FromImage(mySkeletonBitmap);
			
			mySavedGraphics.Clear(Color.White); 
			mySkeletonGraphics.Clear(Color.White);
		
			Pen myPen = new Pen(Color.Black, LineWidth);
			myPen.LineJoin=System.Drawing.Drawing2D.LineJoin.Round;
			// Round joins and caps make wide strokes end in half circles, matching the dots drawn
			// for single points.
			myPen.SetLineCap(System.Drawing.Drawing2D.LineCap.Round, System.Drawing.Drawing2D.LineCap.Round,System.Drawing.Drawing2D.DashCap.Round);
			
			Pen skeletonPen = new Pen(Color.Black, 1);

			if (Lines!=null) {
				for (int i=0; i<Lines.Length; i++) {
					// DrawCurve draws a smooth spline through the points rather than straight
					// segments.
					if (Lines[i].GetLength(0)>1) {
                        mySavedGraphics.DrawCurve(myPen, Lines[i]);
                        mySkeletonGraphics.DrawCurve(skeletonPen, Lines[i]);
                    }
					else if(Lines[i].GetLength(0)==1){
						if (LineWidth>1){
							// LineWidth / 2 is integer division: for width 5 the offset is 2, so
							// the circle spans from x − 2 to x + 3.
							mySavedGraphics.FillEllipse(new SolidBrush(Color.Black), Lines[i][0].X-(LineWidth/2), Lines[i][0].Y-(LineWidth/2),  LineWidth, LineWidth);
						}
						else mySavedGraphics.DrawEllipse(new Pen(Color.Black, 1), Lines[i][0].X, Lines[i][0].Y, 1,1);

                        mySkeletonGraphics.DrawEllipse(new Pen(Color.Black, 1), Lines[i][0].X, Lines[i][0].Y, 1,1);
					}
				}
			}

            // The skeleton now matches Lines, so no conversion is needed until the next stroke.
            skeletonUpdated=false;
			btnSave.Enabled=true;
			btnSave.Visible=true;
			// Refresh repaints at once so the rebuilt bitmap replaces the old one on screen.
			this.Refresh();
		}

		/// <summary>
		/// Returns a new white 32-bit bitmap of the requested size with the display bitmap
		/// stretched over it; the caller owns and disposes it.
		/// </summary>
		public Bitmap BitmapFile(int myWidth, int myHeight) {
			Bitmap myBitmap = new Bitmap(myWidth, myHeight, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
			Graphics g = Graphics.FromImage(myBitmap);
			g.Clear(Color.White);
  
			g.InterpolationMode=System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;

			g.DrawImage(mySavedBitmap, 0,0, myWidth, myHeight);
			g.Dispose();
			return myBitmap;
		}

		/// <summary>
		/// Picks the largest scale of at most 1 at which the image fits the client width and the
		/// height below the drawing box.
		/// </summary>
		private void Scale() {
			myScale=1;

            if (ImageWidth > this.ClientSize.Width | ImageHeight > (this.ClientSize.Height-drawingBox.Location.Y)) {
                // The larger overflow ratio decides: with a client of 808 by 296 and the box at y
                // 120 (176 high), a 400 by 400 image gives 0.495 against 2.27, so myScale = 176 /
                // 400 = 0.44.
                if ((float)ImageWidth / this.ClientSize.Width > (float)ImageHeight / (this.ClientSize.Height - drawingBox.Location.Y))
                    myScale = this.ClientSize.Width / (float)ImageWidth;
                else
                    myScale = (this.ClientSize.Height - (float)drawingBox.Location.Y) / ImageHeight;
			}

			// Matrix.Scale composes with what myMatrix already holds; it starts as identity from
			// the constructor, and Sketch_Load is the caller here.
			myMatrix.Scale(myScale, myScale);
		}

		/// <summary>
		/// Order matters: Scale sets myScale before the drawing box is sized, and Draw creates the
		/// bitmaps before any mouse event or combo change can use them.
		/// </summary>
		private void Sketch_Load(object sender, System.EventArgs e) {
			this.Cursor=System.Windows.Forms.Cursors.Default;
			Scale();
			
			txtX.Text=ImageWidth.ToString();
			txtY.Text=ImageHeight.ToString();
			
			FileWidth=ImageWidth;
			FileHeight=ImageHeight;

			// Draw also enables and shows the save button.
			Draw();

			// Setting the index raises cboLineWidth_SelectedIndexChanged, which sets LineWidth
			// from it and draws again.
			cboLineWidth.SelectedIndex=LineWidth-1;
			// Raises cboEraserSize_SelectedIndexChanged; the cursor is not touched there because
			// isErasing is still false, so the cursors need not exist yet.
			cboEraserSize.SelectedIndex=LineWidth-1;

			cursors = new CustomCursors();
			drawingBox.Cursor = cursors.Pencil;
			
			// Shrinking the box to the scaled image keeps mouse events off the area beyond the
			// image.
			drawingBox.Width = (int)(myScale * ImageWidth);
			drawingBox.Height = (int)(myScale * ImageHeight);
		}

		private void cboLineWidth_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Items "1" to "15" sit at indexes 0 to 14, so LineWidth is 1 to 15.
			LineWidth=cboLineWidth.SelectedIndex+1;
			// Without this, Draw would rebuild from the old Lines and drop every stroke drawn
			// since the last rebuild.
			if (skeletonUpdated){
                BWHysteresis bwh = new BWHysteresis(mySkeletonBitmap);
                Lines=bwh.Lines;
			}
			
			Draw();
		}

		/// <summary>
		/// Empty, non-numeric, zero or negative text falls back to the image width; MaxLength 5 on
		/// this box keeps the number within int range.
		/// </summary>
		private void txtX_TextChanged(object sender, System.EventArgs e)
		{
			try{
				FileWidth=int.Parse(txtX.Text);
				if (FileWidth<=0) FileWidth=ImageWidth;
			}
				catch(FormatException) {
				FileWidth=ImageWidth;
			}
			// The width was edited last, so a later proportion sync derives the height from it.
			myAdjustX=false;
		}

		/// <summary>
		/// Empty, non-numeric, zero or negative text falls back to the image height.
		/// </summary>
		private void txtY_TextChanged(object sender, System.EventArgs e)
		{
			try{
				FileHeight=int.Parse(txtY.Text);
				if (FileHeight<=0) FileHeight=ImageHeight;
			}
			catch(FormatException){
				FileHeight=ImageHeight;
			}

			myAdjustX=true;
		}

		/// <summary>
		/// Clicking the control's background applies the same aspect-ratio sync as saving, updating
		/// whichever field was not edited last.
		/// </summary>
		private void Sketch_Click(object sender, System.EventArgs e)
		{
			if (chkProportions.Checked)	{
				if (! myAdjustX) {
					FileHeight = int.Parse(Math.Round((float)FileWidth * ImageHeight/ImageWidth).ToString());
					txtY.Text=FileHeight.ToString();
				}
				else {
					FileWidth = int.Parse(Math.Round((float)FileHeight * ImageWidth / ImageHeight).ToString());
					txtX.Text=FileWidth.ToString();
				}
			}		
		}

		/// <summary>
		/// The screen Graphics is made once and reused for all later live drawing; only a left
		/// press starts a stroke.
		/// </summary>
		private void drawingBox_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e) {
			if (g==null) {
				g = drawingBox.CreateGraphics();  
				g.InterpolationMode=System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
			}
            
			if (e.Button==System.Windows.Forms.MouseButtons.Left) {
				BeginPath(new Point(e.X, e.Y));
			}
		}

		private void drawingBox_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e) {
			if (e.Button==System.Windows.Forms.MouseButtons.Left) {	
				EndPath();
			}
		}

		/// <summary>
		/// Leaving the box mid-stroke commits what has been drawn so far.
		/// </summary>
		private void drawingBox_MouseLeave(object sender, System.EventArgs e) {
			if (isEditing) EndPath();
		}

		private void drawingBox_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e) {
			if (isEditing) ContinuePath(new Point(e.X, e.Y));
		}

		/// <summary>
		/// Screen points are divided by myScale to get image coordinates; a press outside the image
		/// starts nothing.
		/// </summary>
		private void BeginPath(Point e)	{
			float myPosX=(e.X)/myScale;
			float myPosY=(e.Y)/myScale;
			
			if (myPosX>=0 && myPosX<ImageWidth && myPosY>=0 && myPosY<ImageHeight) {
				isEditing=true;
				myPath.Reset();						
				// A zero-length first segment gives the path a start point, so GetLastPoint and
				// PathPoints[0] are valid for every later step.
				myPath.AddLine(new PointF(myPosX, myPosY), new PointF(myPosX, myPosY));	
				
				myLastX=e.X;
				myLastY=e.Y;
				
				// Drawing the press point at once makes a plain click show a dot.
				ContinuePath(e);
			}
		}
	
		/// <summary>
		/// Moves outside the image are ignored without updating myLastX and myLastY, so the next
		/// move inside connects from the last point inside.
		/// </summary>
		private void ContinuePath(Point e) {
			float myPosX=(e.X)/myScale;
			float myPosY=(e.Y)/myScale;
			if (myPosX>=0 && myPosX<ImageWidth && myPosY>=0 && myPosY<ImageHeight) {

				if (isErasing) {
					myPath.AddLine(myPath.GetLastPoint(), new PointF(myPosX, myPosY));
					
					// If the pointer is back at the start and the path is still short, the stroke
					// is a click, drawn as a filled dot of the eraser size; otherwise a segment is
					// drawn from the last screen point.
					if (myPath.GetLastPoint().X!=myPath.PathPoints[0].X | myPath.GetLastPoint().Y!=myPath.PathPoints[0].Y | myPath.PointCount>4 ){

					// Live drawing is in screen coordinates, so widths are multiplied by myScale
					// to match what the committed stroke will look like.
					Pen myPen = new Pen(Color.White, EraserSize*myScale);
					myPen.LineJoin=System.Drawing.Drawing2D.LineJoin.Round;
					myPen.SetLineCap(System.Drawing.Drawing2D.LineCap.Round, System.Drawing.Drawing2D.LineCap.Round,System.Drawing.Drawing2D.DashCap.Round);
					g.DrawLine(myPen, myLastX, myLastY, e.X, e.Y);
					myPen.Dispose();
					}
					else {
						g.DrawEllipse(new Pen(Color.White, 1), e.X, e.Y,1,1);
						g.FillEllipse(new SolidBrush(Color.White), e.X-(EraserSize*myScale/2), e.Y-(EraserSize*myScale/2), EraserSize*myScale, EraserSize*myScale);
					}
					
				}
				else {
					// Pencil case follows the same rule as the eraser, in black at LineWidth.
					myPath.AddLine(myPath.GetLastPoint(), new PointF(myPosX, myPosY));
						
					if (myPath.GetLastPoint().X!=myPath.PathPoints[0].X | myPath.GetLastPoint().Y!=myPath.PathPoints[0].Y | myPath.PointCount>4 ){
						Pen myPen = new Pen(Color.Black, LineWidth*myScale);
						myPen.LineJoin=System.Drawing.Drawing2D.LineJoin.Round;
						myPen.SetLineCap(System.Drawing.Drawing2D.LineCap.Round, System.Drawing.Drawing2D.LineCap.Round,System.Drawing.Drawing2D.DashCap.Round);
						g.DrawLine(myPen, myLastX, myLastY, e.X, e.Y);
						myPen.Dispose();
					}
					else {
						g.DrawEllipse(new Pen(Color.Black, 1), e.X, e.Y,1,1);
						g.FillEllipse(new SolidBrush(Color.Black), e.X-(LineWidth*myScale/2), e.Y-(LineWidth*myScale/2), LineWidth*myScale, LineWidth*myScale);
					}
				
				}
				
				// Recorded only for accepted points, as the start of the next live segment.
				myLastX=e.X;
				myLastY=e.Y;
			}
		}
	
		/// <summary>
		/// Commits the finished stroke to both bitmaps in image coordinates, then invalidates its
		/// screen area so Paint replaces the live drawing with the bitmap.
		/// </summary>
		private void EndPath() {
			isEditing=false;
			
			// A single point cannot form a segment, so only paths of two or more points are
			// committed.
			if (myPath.PointCount>1) {									
				Pen myPen = new Pen(Color.Black, LineWidth);
				myPen.LineJoin=System.Drawing.Drawing2D.LineJoin.Round;
				myPen.SetLineCap(System.Drawing.Drawing2D.LineCap.Round, System.Drawing.Drawing2D.LineCap.Round,System.Drawing.Drawing2D.DashCap.Round);

				if (isErasing) {	
					// The eraser clears both bitmaps at full EraserSize, so erased parts also
					// vanish from the skeleton and from Lines after the next conversion.
					myPen.Color=Color.White; myPen.Width=EraserSize;
					
					try{
						// Same click-or-stroke test as ContinuePath, so the committed result
						// matches what was shown live.
						if (myPath.GetLastPoint().X!=myPath.PathPoints[0].X | myPath.GetLastPoint().Y!=myPath.PathPoints[0].Y | myPath.PointCount>4 ){
					
					
						mySavedGraphics.DrawPath(myPen, myPath);
                        mySkeletonGraphics.DrawPath(myPen, myPath);
						}
						else {
							if (EraserSize>1){
                                mySavedGraphics.FillEllipse(new SolidBrush(Color.White), myPath.GetLastPoint().X - (EraserSize / 2), myPath.GetLastPoint().Y - (EraserSize / 2), EraserSize, EraserSize);
							}
							else mySavedGraphics.DrawEllipse(new Pen(Color.White, 1), myPath.GetLastPoint().X, myPath.GetLastPoint().Y, 1,1);

                            mySkeletonGraphics.FillEllipse(new SolidBrush(Color.White), myPath.GetLastPoint().X-(EraserSize/2), myPath.GetLastPoint().Y-(EraserSize/2), EraserSize, EraserSize);
						}
					}
					catch{}
				}
				else {
					myPen.Color=Color.Black; myPen.Width=LineWidth;
					try{
						if (myPath.GetLastPoint().X!=myPath.PathPoints[0].X | myPath.GetLastPoint().Y!=myPath.PathPoints[0].Y | myPath.PointCount>4 ){
						mySavedGraphics.DrawPath(myPen, myPath);
                        // The skeleton always gets a one-pixel line, which is what BWHysteresis
                        // traces back into Lines.
                        mySkeletonGraphics.DrawPath(new Pen(Color.Black, 1), myPath);
						}
						else {
							if (LineWidth>1){
								mySavedGraphics.FillEllipse(new SolidBrush(Color.Black), myPath.GetLastPoint().X-(LineWidth/2), myPath.GetLastPoint().Y-(LineWidth/2), LineWidth, LineWidth);
							}
							else mySavedGraphics.DrawEllipse(new Pen(Color.Black, 1), myPath.GetLastPoint().X, myPath.GetLastPoint().Y, 1,1);

                            mySkeletonGraphics.DrawEllipse(new Pen(Color.Black, 1), myPath.GetLastPoint().X, myPath.GetLastPoint().Y, 1, 1);
						}
					}
					catch{}
				}
				try{
					// Widening turns the path into the outline of the stroke and widening again
					// grows it by the pen width, so the invalidated area covers the whole stroke
					// with its round caps.
					myPath.Widen(myPen);
					myPath.Widen(myPen);
				} catch{}
				
				myPen.Dispose();
				 
				Region myRegion = new Region(myPath);
				// The path is in image coordinates; the matrix scales it to screen coordinates
				// before invalidation.
				myRegion.Transform(myMatrix);
				drawingBox.Invalidate(myRegion);
				myRegion.Dispose();
	
				// Tells line-width changes and vector saves to rebuild Lines from the skeleton
				// first.
				skeletonUpdated=true;
				// Cleared, so a release after a press outside the image commits nothing.
				myPath.Reset();
			}
		}
		
		/// <summary>
		/// Values other than 0 and 1 change nothing.
		/// </summary>
		private void ToolClick(int tool){ //0 is the pencil tool, 1 is the eraser
			if (tool==0) {
				isErasing=false;
				drawingBox.Cursor=cursors.Pencil;
			}
			else if(tool==1) {
				isErasing=true;
				SetEraserCursor((int)(EraserSize*myScale));
			}
		}

		private void cboEraserSize_SelectedIndexChanged(object sender, System.EventArgs e){
			// Index n gives size 2n + 1, so the items "1" to "15" map to odd sizes 1 to 29; item
			// "3" gives 5.
			EraserSize=cboEraserSize.SelectedIndex*2+1;
			if (isErasing) SetEraserCursor((int)(EraserSize*myScale));
		}

        /// <summary>
        /// Picks the cursor for an eraser of the given screen size; EraserSize 5 at myScale 0.44
        /// gives (int)2.2 = 2 and Eraser2.
        /// </summary>
        public void SetEraserCursor(int size) {
            // Sizes 1 to 99 each have their own cursor; any other value takes Eraser100.
            switch (size) {
                case 1: drawingBox.Cursor = cursors.Eraser1; break;
                case 2: drawingBox.Cursor = cursors.Eraser2; break;
                case 3: drawingBox.Cursor = cursors.Eraser3; break;
                case 4: drawingBox.Cursor = cursors.Eraser4; break;
                case 5: drawingBox.Cursor = cursors.Eraser5; break;
                case 6: drawingBox.Cursor = cursors.Eraser6; break;
                case 7: drawingBox.Cursor = cursors.Eraser7; break;
                case 8: drawingBox.Cursor = cursors.Eraser8; break;
                case 9: drawingBox.Cursor = cursors.Eraser9; break;
                case 10: drawingBox.Cursor = cursors.Eraser10; break;
                case 11: drawingBox.Cursor = cursors.Eraser11; break;
                case 12: drawingBox.Cursor = cursors.Eraser12; break;
                case 13: drawingBox.Cursor = cursors.Eraser13; break;
                case 14: drawingBox.Cursor = cursors.Eraser14; break;
                case 15: drawingBox.Cursor = cursors.Eraser15; break;
                case 16: drawingBox.Cursor = cursors.Eraser16; break;
                case 17: drawingBox.Cursor = cursors.Eraser17; break;
                case 18: drawingBox.Cursor = cursors.Eraser18; break;
                case 19: drawingBox.Cursor = cursors.Eraser19; break;
                case 20: drawingBox.Cursor = cursors.Eraser20; break;
                case 21: drawingBox.Cursor = cursors.Eraser21; break;
                case 22: drawingBox.Cursor = cursors.Eraser22; break;
                case 23: drawingBox.Cursor = cursors.Eraser23; break;
                case 24: drawingBox.Cursor = cursors.Eraser24; break;
                case 25: drawingBox.Cursor = cursors.Eraser25; break;
                case 26: drawingBox.Cursor = cursors.Eraser26; break;
                case 27: drawingBox.Cursor = cursors.Eraser27; break;
                case 28: drawingBox.Cursor = cursors.Eraser28; break;
                case 29: drawingBox.Cursor = cursors.Eraser29; break;
                case 30: drawingBox.Cursor = cursors.Eraser30; break;
                case 31: drawingBox.Cursor = cursors.Eraser31; break;
                case 32: drawingBox.Cursor = cursors.Eraser32; break;
                case 33: drawingBox.Cursor = cursors.Eraser33; break;
                case 34: drawingBox.Cursor = cursors.Eraser34; break;
                case 35: drawingBox.Cursor = cursors.Eraser35; break;
                case 36: drawingBox.Cursor = cursors.Eraser36; break;
                case 37: drawingBox.Cursor = cursors.Eraser37; break;
                case 38: drawingBox.Cursor = cursors.Eraser38; break;
                case 39: drawingBox.Cursor = cursors.Eraser39; break;
                case 40: drawingBox.Cursor = cursors.Eraser40; break;
                case 41: drawingBox.Cursor = cursors.Eraser41; break;
                case 42: drawingBox.Cursor = cursors.Eraser42; break;
                case 43: drawingBox.Cursor = cursors.Eraser43; break;
                case 44: drawingBox.Cursor = cursors.Eraser44; break;
                case 45: drawingBox.Cursor = cursors.Eraser45; break;
                case 46: drawingBox.Cursor = cursors.Eraser46; break;
                case 47: drawingBox.Cursor = cursors.Eraser47; break;
                case 48: drawingBox.Cursor = cursors.Eraser48; break;
                case 49: drawingBox.Cursor = cursors.Eraser49; break;
                case 50: drawingBox.Cursor = cursors.Eraser50; break;
                case 51: drawingBox.Cursor = cursors.Eraser51; break;
                case 52: drawingBox.Cursor = cursors.Eraser52; break;
                case 53: drawingBox.Cursor = cursors.Eraser53; break;
                case 54: drawingBox.Cursor = cursors.Eraser54; break;
                case 55: drawingBox.Cursor = cursors.Eraser55; break;
                case 56: drawingBox.Cursor = cursors.Eraser56; break;
                case 57: drawingBox.Cursor = cursors.Eraser57; break;
                case 58: drawingBox.Cursor = cursors.Eraser58; break;
                case 59: drawingBox.Cursor = cursors.Eraser59; break;
                case 60: drawingBox.Cursor = cursors.Eraser60; break;
                case 61: drawingBox.Cursor = cursors.Eraser61; break;
                case 62: drawingBox.Cursor = cursors.Eraser62; break;
                case 63: drawingBox.Cursor = cursors.Eraser63; break;
                case 64: drawingBox.Cursor = cursors.Eraser64; break;
                case 65: drawingBox.Cursor = cursors.Eraser65; break;
                case 66: drawingBox.Cursor = cursors.Eraser66; break;
                case 67: drawingBox.Cursor = cursors.Eraser67; break;
                case 68: drawingBox.Cursor = cursors.Eraser68; break;
                case 69: drawingBox.Cursor = cursors.Eraser69; break;
                case 70: drawingBox.Cursor = cursors.Eraser70; break;
                case 71: drawingBox.Cursor = cursors.Eraser71; break;
                case 72: drawingBox.Cursor = cursors.Eraser72; break;
                case 73: drawingBox.Cursor = cursors.Eraser73; break;
                case 74: drawingBox.Cursor = cursors.Eraser74; break;
                case 75: drawingBox.Cursor = cursors.Eraser75; break;
                case 76: drawingBox.Cursor = cursors.Eraser76; break;
                case 77: drawingBox.Cursor = cursors.Eraser77; break;
                case 78: drawingBox.Cursor = cursors.Eraser78; break;
                case 79: drawingBox.Cursor = cursors.Eraser79; break;
                case 80: drawingBox.Cursor = cursors.Eraser80; break;
                case 81: drawingBox.Cursor = cursors.Eraser81; break;
                case 82: drawingBox.Cursor = cursors.Eraser82; break;
                case 83: drawingBox.Cursor = cursors.Eraser83; break;
                case 84: drawingBox.Cursor = cursors.Eraser84; break;
                case 85: drawingBox.Cursor = cursors.Eraser85; break;
                case 86: drawingBox.Cursor = cursors.Eraser86; break;
                case 87: drawingBox.Cursor = cursors.Eraser87; break;
                case 88: drawingBox.Cursor = cursors.Eraser88; break;
                case 89: drawingBox.Cursor = cursors.Eraser89; break;
                case 90: drawingBox.Cursor = cursors.Eraser90; break;
                case 91: drawingBox.Cursor = cursors.Eraser91; break;
                case 92: drawingBox.Cursor = cursors.Eraser92; break;
                case 93: drawingBox.Cursor = cursors.Eraser93; break;
                case 94: drawingBox.Cursor = cursors.Eraser94; break;
                case 95: drawingBox.Cursor = cursors.Eraser95; break;
                case 96: drawingBox.Cursor = cursors.Eraser96; break;
                case 97: drawingBox.Cursor = cursors.Eraser97; break;
                case 98: drawingBox.Cursor = cursors.Eraser98; break;
                case 99: drawingBox.Cursor = cursors.Eraser99; break;
                default: drawingBox.Cursor = cursors.Eraser100; break;
              }
        }

	}
}
