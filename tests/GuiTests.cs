using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Gui;
using PhotoS;
using Xunit;

public class GuiTests : IDisposable
{
	string myFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
	frmContour myForm;
	Sketch mySketch;

	public GuiTests()
	{
		Directory.CreateDirectory(myFolder);
	}

	public void Dispose()
	{
		if (myForm != null)
			myForm.Dispose();
		Directory.Delete(myFolder, true);
	}

	/// <summary>The sketch window of a 200x100 sketch with two lines, as Draw Sketch opens it.</summary>
	void Show()
	{
		var lines = new[]
		{
			new[] { new Point(10, 20), new Point(11, 21), new Point(12, 22) },
			new[] { new Point(150, 10), new Point(150, 11) },
		};
		myForm = new frmContour(lines, 200, 100, 3);
		myForm.Show();
		Application.DoEvents();
		mySketch = (Sketch)myForm.Controls["sketch"];
	}

	bool Has(int x, int y)
	{
		return mySketch.Lines.Any(l => l.Contains(new Point(x, y)));
	}

	void LineWidth(int width)
	{
		Ui.Get<ComboBox>(mySketch, "cboLineWidth").SelectedIndex = width - 1;
	}

	void Save(string name, int type)
	{
		Ui.FileDialog(Ui.Get<SaveFileDialog>(mySketch, "sfdSaveImage"), Path.Combine(myFolder, name), type - 1);
		Ui.Get<Button>(mySketch, "btnSave").PerformClick();
	}

	[Fact]
	public void BWHysteresisTracesEachBlackPixelIntoOneLine()
	{
		var b = new Bitmap(20, 12);
		using (var g = Graphics.FromImage(b))
			g.Clear(Color.White);
		var black = new[] { new Point(2, 3), new Point(3, 3), new Point(4, 3), new Point(5, 3), new Point(12, 2), new Point(13, 3), new Point(14, 4), new Point(15, 5) };
		foreach (Point p in black)
			b.SetPixel(p.X, p.Y, Color.Black);
		var bwh = new BWHysteresis(b);
		Assert.Equal(2, bwh.Lines.Length);
		Assert.Equal(black.OrderBy(p => p.X), bwh.Lines.SelectMany(l => l).OrderBy(p => p.X));

		// A branch and a pixel in the corner: every black pixel still in exactly one chain.
		b.SetPixel(4, 4, Color.Black);
		b.SetPixel(4, 5, Color.Black);
		b.SetPixel(19, 11, Color.Black);
		bwh = new BWHysteresis(b);
		EdgeTests.AssertChains(bwh.Lines);
		Assert.Equal(11, bwh.Lines.Sum(l => l.Length));
		Assert.Contains(bwh.Lines, l => l.SequenceEqual(new[] { new Point(19, 11) }));
	}

	[Fact]
	public void PencilStrokesStayAfterALineWidthChangeAndTheEraserRemovesThem()
	{
		Show();
		Assert.True(Has(10, 20) && Has(150, 11));
		Ui.Drag(mySketch.drawingBox, new Point(20, 80), new Point(70, 80), new Point(120, 80));
		LineWidth(5);
		Assert.True(Has(20, 80) && Has(70, 80) && Has(120, 80));
		Assert.True(Has(11, 21));

		Ui.Raise(Ui.Get<PictureBox>(Ui.Get<Edit>(mySketch, "edit1"), "pbxEraser"), "OnClick", EventArgs.Empty);
		// A press and release beside the image, in a window made wider, commits nothing.
		myForm.Width += 200;
		Ui.Drag(mySketch.drawingBox, new Point(300, 50));
		Ui.Drag(mySketch.drawingBox, new Point(70, 60), new Point(70, 70), new Point(70, 90), new Point(70, 100));
		LineWidth(2);
		Assert.False(Has(70, 80));
		Assert.True(Has(20, 80) && Has(120, 80));

		// A picker with no handler attached switches tools all the same.
		var edit = new Edit();
		Ui.Raise(Ui.Get<PictureBox>(edit, "pbxEraser"), "OnClick", EventArgs.Empty);
		Assert.True(Ui.Get<PictureBox>(edit, "pbxEraserActive").Enabled);
	}

	[Fact]
	public void SaveWritesTheRasterFormatsAtTheTypedSize()
	{
		Show();
		var formats = new[] { ImageFormat.Jpeg, ImageFormat.Gif, ImageFormat.Png, ImageFormat.Bmp, ImageFormat.Tiff };
		Ui.Get<TextBox>(mySketch, "txtX").Text = "400";
		for (int i = 0; i < formats.Length; i++)
		{
			Save("sketch" + i + "." + formats[i], i + 1);
			using (var saved = Image.FromFile(Path.Combine(myFolder, "sketch" + i + "." + formats[i])))
			{
				Assert.Equal(formats[i], saved.RawFormat);
				// Constrain Proportions gives the height from the typed width.
				Assert.Equal(new Size(400, 200), saved.Size);
			}
		}
		Ui.Get<TextBox>(mySketch, "txtY").Text = "50";
		Save("sketch.png", 3);
		using (var saved = Image.FromFile(Path.Combine(myFolder, "sketch.png")))
			Assert.Equal(new Size(100, 50), saved.Size);
		// A width of 0 falls back to the sketch's own.
		Ui.Get<TextBox>(mySketch, "txtX").Text = "0";
		Save("zero.png", 3);
		using (var saved = Image.FromFile(Path.Combine(myFolder, "zero.png")))
			Assert.Equal(new Size(200, 100), saved.Size);
	}

	[Fact]
	public void SaveWritesAPolylinePerLineToDxf()
	{
		Show();
		// Numbers are written with a point, whatever the user's culture.
		CultureInfo myCulture = Thread.CurrentThread.CurrentCulture;
		Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
		try
		{
			Save("sketch.dxf", 8);
		}
		finally
		{
			Thread.CurrentThread.CurrentCulture = myCulture;
		}
		string dxf = File.ReadAllText(Path.Combine(myFolder, "sketch.dxf"));
		Assert.StartsWith("0\nSECTION\n2\nENTITIES\n0\nPOLYLINE\n", dxf);
		Assert.EndsWith("0\nENDSEC\n0\nEOF", dxf);
		Assert.Equal(2, dxf.Split(new[] { "\nPOLYLINE\n" }, StringSplitOptions.None).Length - 1);
		Assert.Equal(5, dxf.Split(new[] { "\nVERTEX\n" }, StringSplitOptions.None).Length - 1);
		// 12 / 200 = 0.06 per pixel, and Y counts up from the bottom: (150, 11) is at (9, 5.34).
		Assert.Contains("10\n9\n20\n5.34\n", dxf);

		// A Sketch whose Lines were never set writes no entities.
		using (var f = new Form())
		{
			mySketch = new Sketch();
			f.Controls.Add(mySketch);
			f.Show();
			Save("empty.dxf", 8);
		}
		Assert.Equal("0\nSECTION\n2\nENTITIES\n0\nENDSEC\n0\nEOF", File.ReadAllText(Path.Combine(myFolder, "empty.dxf")));
	}

	[Fact]
	public void SaveToWmfAndEmfCreatesTheFile()
	{
		Show();
		Save("sketch.wmf", 6);
		Save("sketch.emf", 7);
		// libgdiplus records no metafile, so here the files stay empty: a host limit.
		Assert.True(File.Exists(Path.Combine(myFolder, "sketch.wmf")));
		Assert.True(File.Exists(Path.Combine(myFolder, "sketch.emf")));
	}
}
