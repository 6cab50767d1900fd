/*
 * Main window of a photo-to-sketch tool: a loaded photo is shown scaled in a picture box, two
 * sliders set the edge detector's thresholds and smoothing, and Draw Sketch runs edge detection in
 * the background. DrawContour passes a license or trial check, disables the draw controls and
 * starts a worker thread and a UI timer. The worker copies the image and parameters, builds the
 * detector, then marshals Ready back to clear the busy flag. The timer polls that flag, cycling
 * the progress bar while it is set; once it is cleared, the timer shows the detected lines and
 * records a trial use.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Gui;
using System.IO;
using System.Threading;
using Edge;
using License;

namespace PhotoS
{
	/// <summary>
	/// Summary description for frmMain.
	/// </summary>
	public class frmMain : System.Windows.Forms.Form
	{
		// threshold from...to
		float ThresholdFrom = 0.45f;
		float ThresholdTo = 0.95f;
		// sigma from...to
		float SigmaFrom = 0.1f;
		float SigmaTo = 5;
		// default values
		public float LowThreshold = 0.2f;
		/// <summary>
		/// These starting values only hold until frmMain_Load replaces them with values derived
		/// from the sliders.
		/// </summary>
		public float HighThreshold = 0.8f;
		public float Sigma = 2.0f;
		// edge detection
		private Edge.Canny myCanny;
		// the copy of the photo that the running sketch is drawn from
		private Bitmap myBitmap;

		// license
		private string myLicenseURL = "www.sketchapp.example/products/photos/license.html";

		// thread
		private bool myBusy;
		/// <summary>
		/// Guards the snapshot of image and parameters that the worker thread takes in Process.
		/// </summary>
		private readonly object stateLock = new object();

		/// <summary>
		/// Passed to the trial check in DrawContour on every draw attempt.
		/// </summary>
		private short TrialContours = 30;

		internal System.Windows.Forms.Button btnHelp;
		private System.Windows.Forms.MenuItem menuFileRoot;
		private System.Windows.Forms.MenuItem menuLoadImage;
		private System.Windows.Forms.MenuItem menuHelpRoot;
		private System.Windows.Forms.MenuItem menuHelp;
		private System.Windows.Forms.MenuItem menuAbout;
		private System.Windows.Forms.MenuItem menuExit;
		private System.Windows.Forms.MenuItem menuBuy;
		private System.Windows.Forms.MenuItem menuEnter;
		private System.Windows.Forms.MenuItem menuLicenseRoot;
		private System.Windows.Forms.MenuItem menuEditRoot;
		private System.Windows.Forms.MenuItem menuDrawContour;
		private System.Windows.Forms.MainMenu mainMenu;
		private System.Windows.Forms.SaveFileDialog sfdSaveImage;
		private System.Drawing.Bitmap myImage;
		private System.Windows.Forms.TrackBar trbIntensity;
		private System.Windows.Forms.Label lblLighter;
		private System.Windows.Forms.Label lblDarker;
		private System.Windows.Forms.Label lblLessDetails;
		private System.Windows.Forms.Label lblMoreDetails;
		private System.Windows.Forms.TrackBar trbDetails;
		private System.Windows.Forms.PictureBox pbxPhoto;
		private System.Windows.Forms.Timer timer;
		private System.Windows.Forms.ProgressBar progressBar;
		private System.Drawing.Bitmap myContour;
		private System.ComponentModel.IContainer components;
		internal System.Windows.Forms.Button btnLoadImage;
		internal System.Windows.Forms.Button btnExit;
		internal System.Windows.Forms.OpenFileDialog ofdLoadImage;
		internal System.Windows.Forms.Button btnDrawContour;

		private delegate void StringParameterDelegate(string value);

		public frmMain()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// The license settings are static and are set here, before frmMain_Load calls
			// CheckLicense.
			License.License.CompanyName = System.Windows.Forms.Application.CompanyName;
			License.License.ProductName = System.Windows.Forms.Application.ProductName;
			License.License.Key1 = 33;
			License.License.Key2 = 35;
			License.License.Key3 = 37;
			RegNow myLicense = new RegNow();
			// An empty registry value keeps the built-in license page as the buy link.
			if (myLicense.RegNowBuyURL != "")
			{				
				myLicenseURL = myLicense.RegNowBuyURL;
			}
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		[System.Diagnostics.DebuggerStepThrough]
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmMain));
			this.btnLoadImage = new System.Windows.Forms.Button();
			this.btnDrawContour = new System.Windows.Forms.Button();
			this.btnExit = new System.Windows.Forms.Button();
			this.ofdLoadImage = new System.Windows.Forms.OpenFileDialog();
			this.mainMenu = new System.Windows.Forms.MainMenu();
			this.menuFileRoot = new System.Windows.Forms.MenuItem();
			this.menuLoadImage = new System.Windows.Forms.MenuItem();
			this.menuExit = new System.Windows.Forms.MenuItem();
			this.menuEditRoot = new System.Windows.Forms.MenuItem();
			this.menuDrawContour = new System.Windows.Forms.MenuItem();
			this.menuLicenseRoot = new System.Windows.Forms.MenuItem();
			this.menuBuy = new System.Windows.Forms.MenuItem();
			this.menuEnter = new System.Windows.Forms.MenuItem();
			this.menuHelpRoot = new System.Windows.Forms.MenuItem();
			this.menuHelp = new System.Windows.Forms.MenuItem();
			this.menuAbout = new System.Windows.Forms.MenuItem();
			this.btnHelp = new System.Windows.Forms.Button();
			this.sfdSaveImage = new System.Windows.Forms.SaveFileDialog();
			this.trbIntensity = new System.Windows.Forms.TrackBar();
			this.lblLighter = new System.Windows.Forms.Label();
			this.lblDarker = new System.Windows.Forms.Label();
			this.lblMoreDetails = new System.Windows.Forms.Label();
			this.lblLessDetails = new System.Windows.Forms.Label();
			this.trbDetails = new System.Windows.Forms.TrackBar();
			this.pbxPhoto = new System.Windows.Forms.PictureBox();
			this.timer = new System.Windows.Forms.Timer(this.components);
			this.progressBar = new System.Windows.Forms.ProgressBar();
			((System.ComponentModel.ISupportInitialize)(this.trbIntensity)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.trbDetails)).BeginInit();
			this.SuspendLayout();
			// 
			// btnLoadImage
			// 
			this.btnLoadImage.Location = new System.Drawing.Point(32, 40);
			this.btnLoadImage.Name = "btnLoadImage";
			this.btnLoadImage.Size = new System.Drawing.Size(120, 32);
			this.btnLoadImage.TabIndex = 0;
			this.btnLoadImage.Text = "Load Photo";
			this.btnLoadImage.Click += new System.EventHandler(this.btnLoadImage_Click);
			// 
			// btnDrawContour
			// 
			this.btnDrawContour.Enabled = false;
			this.btnDrawContour.Location = new System.Drawing.Point(184, 40);
			this.btnDrawContour.Name = "btnDrawContour";
			this.btnDrawContour.Size = new System.Drawing.Size(120, 32);
			this.btnDrawContour.TabIndex = 2;
			this.btnDrawContour.Text = "Draw Sketch";
			this.btnDrawContour.Click += new System.EventHandler(this.btnDrawContour_Click);
			// 
			// btnExit
			// 
			this.btnExit.Location = new System.Drawing.Point(184, 88);
			this.btnExit.Name = "btnExit";
			this.btnExit.Size = new System.Drawing.Size(120, 32);
			this.btnExit.TabIndex = 3;
			this.btnExit.Text = "Exit";
			this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
			// 
			// ofdLoadImage
			// 
			this.ofdLoadImage.Filter = "Image Files|*.jpeg;*.jpg;*.gif;*.tiff;*.bmp;*.png;*.wmf;*.emf";
			// 
			// mainMenu
			// 
			this.mainMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuFileRoot,
            this.menuEditRoot,
            this.menuLicenseRoot,
            this.menuHelpRoot});
			// 
			// menuFileRoot
			// 
			this.menuFileRoot.Index = 0;
			this.menuFileRoot.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuLoadImage,
            this.menuExit});
			this.menuFileRoot.Text = "File";
			// 
			// menuLoadImage
			// 
			this.menuLoadImage.Index = 0;
			this.menuLoadImage.Text = "Load Photo";
			this.menuLoadImage.Click += new System.EventHandler(this.menuLoadImage_Click);
			// 
			// menuExit
			// 
			this.menuExit.Index = 1;
			this.menuExit.Text = "Exit";
			this.menuExit.Click += new System.EventHandler(this.menuExit_Click);
			// 
			// menuEditRoot
			// 
			this.menuEditRoot.Index = 1;
			this.menuEditRoot.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuDrawContour});
			this.menuEditRoot.Text = "Edit";
			// 
			// menuDrawContour
			// 
			this.menuDrawContour.Enabled = false;
			this.menuDrawContour.Index = 0;
			this.menuDrawContour.Text = "Draw Sketch";
			this.menuDrawContour.Click += new System.EventHandler(this.menuDrawContour_Click);
			// 
			// menuLicenseRoot
			// 
			this.menuLicenseRoot.Index = 2;
			this.menuLicenseRoot.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuBuy,
            this.menuEnter});
			this.menuLicenseRoot.Text = "License";
			// 
			// menuBuy
			// 
			this.menuBuy.Index = 0;
			this.menuBuy.Text = "Buy License";
			this.menuBuy.Click += new System.EventHandler(this.menuBuy_Click);
			// 
			// menuEnter
			// 
			this.menuEnter.Index = 1;
			this.menuEnter.Text = "Enter License Number";
			this.menuEnter.Click += new System.EventHandler(this.menuEnter_Click);
			// 
			// menuHelpRoot
			// 
			this.menuHelpRoot.Index = 3;
			this.menuHelpRoot.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuHelp,
            this.menuAbout});
			this.menuHelpRoot.Text = "Help";
			// 
			// menuHelp
			// 
			this.menuHelp.Index = 0;
			this.menuHelp.Text = "Help";
			this.menuHelp.Click += new System.EventHandler(this.menuHelp_Click);
			// 
			// menuAbout
			// 
			this.menuAbout.Index = 1;
			this.menuAbout.Text = "About";
			this.menuAbout.Click += new System.EventHandler(this.menuAbout_Click);
			// 
			// btnHelp
			// 
			this.btnHelp.Location = new System.Drawing.Point(32, 88);
			this.btnHelp.Name = "btnHelp";
			this.btnHelp.Size = new System.Drawing.Size(120, 32);
			this.btnHelp.TabIndex = 4;
			this.btnHelp.Text = "Help";
			this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
			// 
			// sfdSaveImage
			// 
			this.sfdSaveImage.DefaultExt = "jpeg";
			this.sfdSaveImage.Filter = "Jpeg files|*.jpeg";
			// 
			// trbIntensity
			// 
			this.trbIntensity.Location = new System.Drawing.Point(96, 152);
			this.trbIntensity.Maximum = 100;
			this.trbIntensity.Name = "trbIntensity";
			this.trbIntensity.Size = new System.Drawing.Size(160, 45);
			this.trbIntensity.TabIndex = 5;
			this.trbIntensity.Value = 70;
			this.trbIntensity.Scroll += new System.EventHandler(this.trbIntensity_Scroll);
			// 
			// lblLighter
			// 
			this.lblLighter.Location = new System.Drawing.Point(24, 160);
			this.lblLighter.Name = "lblLighter";
			this.lblLighter.Size = new System.Drawing.Size(64, 23);
			this.lblLighter.TabIndex = 6;
			this.lblLighter.Text = "Lighter";
			// 
			// lblDarker
			// 
			this.lblDarker.Location = new System.Drawing.Point(272, 152);
			this.lblDarker.Name = "lblDarker";
			this.lblDarker.Size = new System.Drawing.Size(64, 23);
			this.lblDarker.TabIndex = 7;
			this.lblDarker.Text = "Darker";
			// 
			// lblMoreDetails
			// 
			this.lblMoreDetails.Location = new System.Drawing.Point(264, 232);
			this.lblMoreDetails.Name = "lblMoreDetails";
			this.lblMoreDetails.Size = new System.Drawing.Size(72, 40);
			this.lblMoreDetails.TabIndex = 10;
			this.lblMoreDetails.Text = "More Details";
			// 
			// lblLessDetails
			// 
			this.lblLessDetails.Location = new System.Drawing.Point(8, 232);
			this.lblLessDetails.Name = "lblLessDetails";
			this.lblLessDetails.Size = new System.Drawing.Size(80, 32);
			this.lblLessDetails.TabIndex = 9;
			this.lblLessDetails.Text = "Fewer Details";
			// 
			// trbDetails
			// 
			this.trbDetails.Location = new System.Drawing.Point(96, 224);
			this.trbDetails.Maximum = 100;
			this.trbDetails.Name = "trbDetails";
			this.trbDetails.Size = new System.Drawing.Size(160, 45);
			this.trbDetails.TabIndex = 8;
			this.trbDetails.Value = 50;
			this.trbDetails.Scroll += new System.EventHandler(this.trbDetails_Scroll);
			// 
			// pbxPhoto
			// 
			this.pbxPhoto.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.pbxPhoto.Location = new System.Drawing.Point(376, 16);
			this.pbxPhoto.Name = "pbxPhoto";
			this.pbxPhoto.Size = new System.Drawing.Size(200, 200);
			this.pbxPhoto.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pbxPhoto.TabIndex = 11;
			this.pbxPhoto.TabStop = false;
			// 
			// timer
			// 
			this.timer.Interval = 500;
			this.timer.Tick += new System.EventHandler(this.timer_Tick);
			// 
			// progressBar
			// 
			this.progressBar.Location = new System.Drawing.Point(376, 240);
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new System.Drawing.Size(200, 23);
			this.progressBar.TabIndex = 12;
			// 
			// frmMain
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(648, 297);
			this.Controls.Add(this.progressBar);
			this.Controls.Add(this.pbxPhoto);
			this.Controls.Add(this.lblMoreDetails);
			this.Controls.Add(this.lblLessDetails);
			this.Controls.Add(this.trbDetails);
			this.Controls.Add(this.lblDarker);
			this.Controls.Add(this.lblLighter);
			this.Controls.Add(this.trbIntensity);
			this.Controls.Add(this.btnHelp);
			this.Controls.Add(this.btnExit);
			this.Controls.Add(this.btnDrawContour);
			this.Controls.Add(this.btnLoadImage);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Menu = this.mainMenu;
			this.Name = "frmMain";
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "PhotoS";
			this.Load += new System.EventHandler(this.frmMain_Load);
			((System.ComponentModel.ISupportInitialize)(this.trbIntensity)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.trbDetails)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		private void LoadImage()
		{
			DialogResult ImageStatus;

			ImageStatus = ofdLoadImage.ShowDialog();

			if (ImageStatus == System.Windows.Forms.DialogResult.OK)
			{

				FileInfo myFileInfo = new FileInfo(ofdLoadImage.FileName);

				if (myFileInfo.Name != null)
				{
					// The bitmap is copied out of the file image, so the file is released when the
					// using block disposes it.
					using (Image myFile = Image.FromFile(myFileInfo.FullName))
						myImage = new Bitmap(myFile);

					int pbxLeft = pbxPhoto.Location.X;
					int pbxTop = pbxPhoto.Location.Y;
					pbxPhoto.Width = 200;
					pbxPhoto.Height = 200;
					// The scale fits the image into a 200 by 200 box: an 800 by 400 photo gives
					// min(0.25, 0.5) = 0.25, so the box, resized to the image and then scaled,
					// shows it at 200 by 100.
					float myScale = Math.Min(pbxPhoto.Width / (float)myImage.Width, pbxPhoto.Height / (float)myImage.Height);
					pbxPhoto.Width = myImage.Width;
					pbxPhoto.Height = myImage.Height;
					if (pbxPhoto.Image != null) pbxPhoto.Image.Dispose();
					pbxPhoto.Image = myImage;
					// Control.Scale also scales the location, so the saved top-left corner is
					// restored on the next line.
					pbxPhoto.Scale(myScale);
					pbxPhoto.Location = new Point(pbxLeft, pbxTop);

					btnDrawContour.Enabled = true;
					menuDrawContour.Enabled = true;

				}

			}

		}

		private void DrawContour()
		{
			// A valid license or a passing trial check lets the run start; otherwise the expired
			// form is shown with the buy URL.
			if ((License.License.CheckLicense() == true) || (License.License.CheckTrial(TrialContours) == true))
			{

				// in wait
				myBusy = true;

				// no more processing during the thread
				btnDrawContour.Enabled = false;
				// Both draw controls stay disabled until timer_Tick sees the run finish.
				menuDrawContour.Enabled = false;

				// activate the timer of progressBar
				timer.Enabled = true;

				// start thread
				StartThread();

			}
			else
			{
				frmExpired myExpiredForm = new frmExpired(myLicenseURL);
				myExpiredForm.Show();
			}

		}

		private void StartThread()
		{
			// As a background thread, it does not keep the process alive if the window is closed
			// during a run.
			Thread t = new Thread(new ThreadStart(Process));
			t.IsBackground = true;
			t.Start();

		}
		private void Process()
		{			
			float MyLowThreshold;
			float MyHighThreshold;
			float MySigma;

			// Copy the image and parameters under the lock so slider changes or a new photo during
			// the run do not reach this worker. The image is cloned on the UI thread, which paints
			// it in pbxPhoto.
			lock(this.stateLock)
			{
				// Invoke blocks until the UI thread has made the clone; myBitmap is kept in a
				// field because timer_Tick reads its size.
				myBitmap	= (Bitmap)this.Invoke(new Func<object>(() => myImage.Clone()));
				MyLowThreshold  = LowThreshold;
				MyHighThreshold = HighThreshold;
				MySigma			= Sigma;
			}
			// The detector is built outside the lock on the copied bitmap, and its result stays in
			// myCanny for timer_Tick.
			myCanny = new Edge.Canny(myBitmap, MySigma, MyLowThreshold, MyHighThreshold);
			// Ready runs on the UI thread after myCanny is assigned, so the timer cannot see the
			// flag clear before the result exists.
			this.Invoke(new MethodInvoker(Ready));
		}

		/// <summary>
		/// Clears the busy flag that timer_Tick polls to detect the end of a run.
		/// </summary>
		private void Ready()
		{
			// out wait
			myBusy = false;
		}

		// -----------
		// buttons
		// -----------

		private void btnExit_Click(object sender, System.EventArgs e)
		{
			Application.Exit();
		}

		private void btnLoadImage_Click(object sender, System.EventArgs e)
		{
			LoadImage();
		}

		private void btnDrawContour_Click(object sender, System.EventArgs e)
		{
			DrawContour();
		}

		[STAThread]
		public static void Main() 
		{
			Application.Run(new frmMain());
		}

		private void btnHelp_Click(object sender, System.EventArgs e)
		{
			frmHelp myHelpForm = new frmHelp();
			myHelpForm.Show();
		}

		// ------------
		// menus
		// ------------

		private void menuExit_Click(object sender, System.EventArgs e)
		{	Application.Exit();
		}

		private void menuLoadImage_Click(object sender, System.EventArgs e)
		{	LoadImage();
		}

		private void menuHelp_Click(object sender, System.EventArgs e)
		{
			frmHelp myHelpForm = new frmHelp();
			myHelpForm.Show();
		}

		private void menuBuy_Click(object sender, System.EventArgs e)
		{
				// The URL is handed to the shell, which opens it in the default browser.
				System.Diagnostics.Process.Start(myLicenseURL);
		}

		private void menuEnter_Click(object sender, System.EventArgs e)
		{
			frmLicense myForm = new frmLicense();
			myForm.ShowDialog();
		}

		private void menuAbout_Click(object sender, System.EventArgs e)
		{
			frmAbout myAboutForm = new frmAbout();
			myAboutForm.Show();
		}

		private void menuDrawContour_Click(object sender, System.EventArgs e)
		{
			DrawContour();
		}

		private void frmMain_Load(object sender, System.EventArgs e)
		{
			
			try
			{
				if (License.License.CheckLicense() == true)
				{
					menuBuy.Enabled = false;
					menuEnter.Enabled = false;
				}
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message + " " + ex.InnerException.Message );
			}
			// With the designer default of 70, HighThreshold = 0.45 + 30 * 0.5 / 100 = 0.6 and
			// LowThreshold = 0.15; a details value of 50 gives Sigma = 0.1 + 50 * 4.9 / 100 =
			// 2.55.
			HighThreshold = ThresholdFrom + (100 - trbIntensity.Value) * (ThresholdTo - ThresholdFrom) / 100; 
			LowThreshold = HighThreshold / 4;
			Sigma = SigmaFrom + (100 - trbDetails.Value) * (SigmaTo - SigmaFrom) / 100;
		}

		private void trbIntensity_Scroll(object sender, System.EventArgs e)
		{
			// trbIntensity
			// 100% -> ThresholdFrom
			//   0% -> ThresholdTo
			HighThreshold = ThresholdFrom + (100 - trbIntensity.Value) * (ThresholdTo - ThresholdFrom) / 100; 
			// The low threshold stays at a quarter of the high one, so it moves with the slider.
			LowThreshold = HighThreshold / 4;
		}

		private void trbDetails_Scroll(object sender, System.EventArgs e)
		{
			// trbDetails
			// 100% -> SigmaFrom
			//   0% -> Sigmato
			Sigma = SigmaFrom + (100 - trbDetails.Value) * (SigmaTo - SigmaFrom) / 100;
		}

		private void timer_Tick(object sender, System.EventArgs e)
		{

			// At 500 ms per tick, the bar advances one step while the run is busy and wraps to the
			// minimum once full, so it cycles until the run ends.
			if (myBusy)
			{
				if (progressBar.Value >= progressBar.Maximum) 
				{
					progressBar.Value = progressBar.Minimum;
				}
				else
				{
					progressBar.Value += progressBar.Step;
				}
			}
			else
			{
				// process is finished
				// desactive the timer
				timer.Enabled = false;
							
				// display result
				frmContour myContourForm = new frmContour(myCanny.Lines, myBitmap.Width, myBitmap.Height, 3);
				// The timer was stopped above, so this form opens once per finished run and the
				// trial use below is counted once.
				myContourForm.Show();
				
				// update license
				License.License.AddTrial();
				
				// reinitialise progresbar
				progressBar.Value = progressBar.Minimum;

				// enable buttons
				btnDrawContour.Enabled = true;
				menuDrawContour.Enabled = true;
			}
		}
	}
}
