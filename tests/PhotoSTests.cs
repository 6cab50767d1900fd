/*
 * xUnit tests that drive frmMain and the windows it opens as a user would, through the Ui helpers:
 * loading a photo, the sliders, drawing a sketch, the trial count, the buy link, the licence
 * dialog, Help and About. xUnit builds a new instance for each test, so each test gets its own
 * temp folder for the photos it writes. Dispose first disposes every form still open, then deletes
 * that folder. Start resets the trial count in the current user's registry, so a test begins with
 * no sketches counted. The Main tests run the program on its own STA thread and end it through
 * Invoke on that thread.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using License;
using Microsoft.Win32;
using PhotoS;
using Xunit;

public class PhotoSTests : IDisposable
{
	string myFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

	public PhotoSTests()
	{
		Directory.CreateDirectory(myFolder);
	}

	public void Dispose()
	{
		// OpenForms is copied first because disposing a shown form removes it from that
		// collection, which would break the enumeration.
		foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
			f.Dispose();
		Directory.Delete(myFolder, true);
	}

	/// <summary>A photo outside the working folder: a dark rectangle on white.</summary>
	string Photo(int width, int height)
	{
		// Every call writes the same file, so a later photo replaces the one an earlier call
		// wrote.
		string myPath = Path.Combine(myFolder, "photo.png");
		using (var b = new Bitmap(width, height))
		using (var g = Graphics.FromImage(b))
		{
			g.Clear(Color.White);
			// A centred rectangle half the photo's size: for 80x60 it covers 40x30 from (20, 15).
			g.FillRectangle(Brushes.Black, width / 4, height / 4, width / 2, height / 2);
			b.Save(myPath);
		}
		return myPath;
	}

	static frmMain Start()
	{
		var f = new frmMain();
		f.Show();
		// A fresh trial count, as on a new machine.
		Registry.CurrentUser.DeleteSubKeyTree("Software\\" + License.License.CompanyName + "\\" + License.License.ProductName, false);
		return f;
	}

	static void Click(frmMain f, string button)
	{
		Ui.Get<Button>(f, button).PerformClick();
	}

	[Fact]
	public void LoadPhotoFitsItIntoTheBoxAndCancelChangesNothing()
	{
		frmMain f = Start();
		var box = Ui.Get<PictureBox>(f, "pbxPhoto");
		Point myCorner = box.Location;
		// A null path presses Cancel, which must leave the box empty and Draw Sketch disabled.
		Ui.FileDialog(Ui.Get<OpenFileDialog>(f, "ofdLoadImage"), null);
		Click(f, "btnLoadImage");
		Assert.Null(box.Image);
		Assert.False(Ui.Get<Button>(f, "btnDrawContour").Enabled);

		Ui.FileDialog(Ui.Get<OpenFileDialog>(f, "ofdLoadImage"), Photo(300, 150));
		Click(f, "btnLoadImage");
		Assert.Equal(new Size(300, 150), box.Image.Size);
		// A 300x150 photo is shown in a 200x100 box at the same corner, scaled to half with its
		// 2:1 proportion kept.
		Assert.Equal(new Rectangle(myCorner, new Size(200, 100)), box.Bounds);
		Assert.True(Ui.Get<Button>(f, "btnDrawContour").Enabled);
		Assert.True(Ui.Get<MenuItem>(f, "menuDrawContour").Enabled);
	}

	/// <summary>Starts the program on its own thread as Main does and returns its window.</summary>
	static frmMain RunMain(Thread t)
	{
		// Windows Forms needs a single-threaded apartment, and it can only be set before the
		// thread starts.
		t.SetApartmentState(ApartmentState.STA);
		t.Start();
		frmMain f = null;
		// Until Mono ties the window to t, InvokeRequired is false and Invoke would run Exit on this thread.
		Assert.True(SpinWait.SpinUntil(() => (f = Ui.Open<frmMain>().FirstOrDefault(x => x.Visible && x.InvokeRequired)) != null, 30000));
		return f;
	}

	[Fact]
	public void MainShowsTheWindowWithIconMenusAndControls()
	{
		var t = new Thread(frmMain.Main);
		frmMain f = RunMain(t);
		Assert.NotNull(f.Icon);
		Assert.Equal(new[] { "File", "Edit", "License", "Help" }, f.Menu.MenuItems.Cast<MenuItem>().Select(m => m.Text));
		Assert.Equal(new[] { "Draw Sketch", "Exit", "Help", "Load Photo" }, f.Controls.OfType<Button>().Select(b => b.Text).OrderBy(x => x));
		Assert.Equal(2, f.Controls.OfType<TrackBar>().Count());
		Assert.Single(f.Controls.OfType<PictureBox>());
		Assert.Single(f.Controls.OfType<ProgressBar>());
		// Invoke runs the click on Main's thread, which owns the window; Join then waits up to 30
		// seconds for Main to return.
		f.Invoke(new MethodInvoker(Ui.Get<MenuItem>(f, "menuExit").PerformClick));
		Assert.True(t.Join(30000));
	}

	[Fact]
	public void ExitEndsTheProgram()
	{
		var t = new Thread(frmMain.Main);
		frmMain f = RunMain(t);
		f.Invoke(new MethodInvoker(Ui.Get<Button>(f, "btnExit").PerformClick));
		Assert.True(t.Join(30000));
		Assert.False(f.Visible);
	}

	[Fact]
	public void SlidersSetThresholdsAndSigmaAsTheCommentsState()
	{
		frmMain f = Start();
		// The defaults, 70 and 50, give 0.60 and 2.55.
		Assert.Equal(0.60, f.HighThreshold, 4);
		Assert.Equal(0.15, f.LowThreshold, 4);
		Assert.Equal(2.55, f.Sigma, 4);
		var intensity = Ui.Get<TrackBar>(f, "trbIntensity");
		var details = Ui.Get<TrackBar>(f, "trbDetails");
		intensity.Value = 100;
		// Setting Value doesn't raise Scroll, so OnScroll is called as a user's drag would call
		// it.
		Ui.Raise(intensity, "OnScroll", EventArgs.Empty);
		// The expected values lie on high = 0.95 − 0.005 × Intensity and low = high / 4: 100 gives
		// 0.45 and 0.1125, and 0 gives 0.95 and 0.2375.
		Assert.Equal(0.45, f.HighThreshold, 4);
		Assert.Equal(0.1125, f.LowThreshold, 4);
		intensity.Value = 0;
		Ui.Raise(intensity, "OnScroll", EventArgs.Empty);
		Assert.Equal(0.95, f.HighThreshold, 4);
		Assert.Equal(0.2375, f.LowThreshold, 4);
		details.Value = 100;
		Ui.Raise(details, "OnScroll", EventArgs.Empty);
		// Likewise Sigma = 5 − 0.049 × Details: 100 gives 0.1, 0 gives 5, and the default 50 gives
		// 2.55.
		Assert.Equal(0.1, f.Sigma, 4);
		details.Value = 0;
		Ui.Raise(details, "OnScroll", EventArgs.Empty);
		Assert.Equal(5, f.Sigma, 4);
	}

	[Fact]
	public void DrawSketchShowsCannysLinesAndCountsOneTrialUse()
	{
		frmMain f = Start();
		string myPath = Photo(80, 60);
		Ui.FileDialog(Ui.Get<OpenFileDialog>(f, "ofdLoadImage"), myPath);
		Click(f, "btnLoadImage");
		var intensity = Ui.Get<TrackBar>(f, "trbIntensity");
		intensity.Value = 90;
		Ui.Raise(intensity, "OnScroll", EventArgs.Empty);
		// CheckTrial(1) holds while fewer than one sketch is counted, which is the case right
		// after Start's reset.
		Assert.True(License.License.CheckTrial(1));

		Ui.Get<MenuItem>(f, "menuDrawContour").PerformClick();
		Assert.False(Ui.Get<Button>(f, "btnDrawContour").Enabled);
		// WaitFor pumps messages, since the sketch window only appears once they are handled.
		Assert.True(Ui.WaitFor(() => Ui.Open<frmContour>().Length == 1));
		var sketch = (Gui.Sketch)Ui.Open<frmContour>()[0].Controls["sketch"];
		// The same photo run through Canny with these values must give exactly the sketch's lines.
		var canny = new Edge.Canny(new Bitmap(Image.FromFile(myPath)), 2.55f, 0.55f / 4, 0.55f);
		Assert.NotEmpty(canny.Lines);
		Assert.Equal(canny.Lines, sketch.Lines);
		Assert.Equal(3, sketch.LineWidth);
		// One drawn sketch adds one count: CheckTrial(1) now fails while CheckTrial(2) still
		// holds.
		Assert.False(License.License.CheckTrial(1));
		Assert.True(License.License.CheckTrial(2));
		Assert.True(Ui.Get<Button>(f, "btnDrawContour").Enabled);

		// A photo loaded while a sketch is being drawn leaves that sketch its own size.
		Ui.Open<frmContour>()[0].Dispose();
		Ui.FileDialog(Ui.Get<OpenFileDialog>(f, "ofdLoadImage"), Photo(1600, 1200));
		Click(f, "btnLoadImage");
		Click(f, "btnDrawContour");
		Ui.FileDialog(Ui.Get<OpenFileDialog>(f, "ofdLoadImage"), Photo(40, 30));
		Click(f, "btnLoadImage");
		Assert.True(Ui.WaitFor(() => Ui.Open<frmContour>().Length == 1));
		sketch = (Gui.Sketch)Ui.Open<frmContour>()[0].Controls["sketch"];
		Assert.Equal(new Size(1600, 1200), new Size(sketch.ImageWidth, sketch.ImageHeight));
	}

	[Fact]
	public void After30SketchesDrawSketchOpensExpiredWithTheBuyLink()
	{
		frmMain f = Start();
		Ui.FileDialog(Ui.Get<OpenFileDialog>(f, "ofdLoadImage"), Photo(40, 30));
		Click(f, "btnLoadImage");
		// Each sketch window is disposed before the next draw, so WaitFor sees only the new one,
		// and 30 counts are added.
		for (int i = 0; i < 30; i++)
		{
			Click(f, "btnDrawContour");
			Assert.True(Ui.WaitFor(() => Ui.Open<frmContour>().Length == 1));
			Ui.Open<frmContour>()[0].Dispose();
		}
		// With 30 counted, a further draw opens frmExpired and no sketch window.
		Click(f, "btnDrawContour");
		Assert.True(Ui.WaitFor(() => Ui.Open<frmExpired>().Length == 1));
		Assert.Empty(Ui.Open<frmContour>());
		Assert.Equal("www.sketchapp.example/products/photos/license.html", Ui.Open<frmExpired>()[0].Controls["lnkBuy"].Text);
	}

	[Fact]
	public void BuyLinkIsRegNowsBuyUrlWhenOneIsSet()
	{
		const string myKey = "SOFTWARE\\Digital River\\SoftwarePassport\\Velnozo Software\\PhotoS";
		// myLicenseURL is private and read by reflection; with no registry value it keeps its
		// default.
		Assert.Equal("www.sketchapp.example/products/photos/license.html", Ui.Get<string>(new frmMain(), "myLicenseURL"));
		// A BuyURL under the key's 0 subkey takes over in a frmMain created afterwards.
		using (RegistryKey k = Registry.CurrentUser.CreateSubKey(myKey + "\\0"))
			k.SetValue("BuyURL", "http://localhost/buy");
		try
		{
			Assert.Equal("http://localhost/buy", Ui.Get<string>(new frmMain(), "myLicenseURL"));
		}
		finally
		{
			Registry.CurrentUser.DeleteSubKeyTree(myKey, false);
		}
	}

	[Fact]
	public void EnterLicenseNumberRefusesEveryNumber()
	{
		frmMain f = Start();
		string empty = null, wrong = null;
		// Registered before the menu click, since ShowDialog blocks there; the timer behind When
		// still ticks inside the modal loop and drives the dialog.
		Ui.When(x => x is frmLicense, d =>
		{
			var ok = (Button)d.Controls["btnOK"];
			ok.PerformClick();
			empty = d.Controls["lblMessage"].Text;
			d.Controls["txtNumber"].Text = "1234-5678-9012";
			ok.PerformClick();
			wrong = d.Controls["lblMessage"].Text;
			((Button)d.Controls["btnCancel"]).PerformClick();
		});
		// This returns only once the Cancel click in the callback has closed the dialog, and by
		// then both messages have been read.
		Ui.Get<MenuItem>(f, "menuEnter").PerformClick();
		Assert.Contains("enter your license number", empty);
		Assert.Contains("not valid", wrong);
	}

	[Fact]
	public void HelpOpensFromTheButtonAndTheMenu()
	{
		frmMain f = Start();
		Click(f, "btnHelp");
		Ui.Get<MenuItem>(f, "menuHelp").PerformClick();
		// Each click opens its own modeless Help window, so both stay visible.
		Assert.Equal(2, Ui.Open<frmHelp>().Count(x => x.Visible));
	}

	[Fact]
	public void AboutOpensAndItsButtonClosesIt()
	{
		frmMain f = Start();
		Ui.Get<MenuItem>(f, "menuAbout").PerformClick();
		frmAbout about = Ui.Open<frmAbout>().Single();
		Assert.Equal("PhotoS 1.0.0\n\nVelnozo Software", about.Controls["lblAbout"].Text);
		((Button)about.Controls["btnOK"]).PerformClick();
		// OK closes the window, which drops it from OpenForms.
		Assert.Empty(Ui.Open<frmAbout>());
	}
}
