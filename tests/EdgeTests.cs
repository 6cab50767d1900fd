using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Edge;
using Xunit;

public class EdgeTests
{
	/// <summary>A black rectangle and a light grey disc on white.</summary>
	static Bitmap Scene()
	{
		var b = new Bitmap(80, 60);
		using (var g = Graphics.FromImage(b))
		{
			g.Clear(Color.White);
			g.FillRectangle(Brushes.Black, 10, 10, 30, 40);
			g.FillEllipse(new SolidBrush(Color.FromArgb(225, 225, 225)), 50, 15, 20, 20);
		}
		return b;
	}

	/// <summary>Every point lies in one line only, and consecutive points are 8-neighbours.</summary>
	internal static void AssertChains(Point[][] lines)
	{
		var all = lines.SelectMany(l => l).ToList();
		Assert.Equal(all.Count, all.Distinct().Count());
		foreach (Point[] l in lines)
		{
			Assert.NotEmpty(l);
			for (int i = 1; i < l.Length; i++)
				Assert.True(Math.Abs(l[i].X - l[i - 1].X) <= 1 && Math.Abs(l[i].Y - l[i - 1].Y) <= 1, l[i - 1] + " " + l[i]);
		}
	}

	[Fact]
	public void CannyTracesTheRectanglesBorderAsChains()
	{
		var b = new Bitmap(60, 40);
		using (var g = Graphics.FromImage(b))
		{
			g.Clear(Color.White);
			g.FillRectangle(Brushes.Black, 15, 10, 30, 20);
		}
		var canny = new Canny(b, 1, 0.2f, 0.8f);
		Assert.Equal(60 * 40, canny.Gradient.Length);
		AssertChains(canny.Lines);
		var points = canny.Lines.SelectMany(l => l).ToList();
		// Each side of the rectangle is found, and nothing away from its border.
		Assert.All(points, p => Assert.True(Math.Min(Math.Min(Math.Abs(p.X - 15), Math.Abs(p.X - 44)), Math.Min(Math.Abs(p.Y - 10), Math.Abs(p.Y - 29))) <= 2, p.ToString()));
		Assert.Contains(points, p => p.X < 18 && p.Y == 20);
		Assert.Contains(points, p => p.X > 41 && p.Y == 20);
		Assert.Contains(points, p => p.Y < 13 && p.X == 30);
		Assert.Contains(points, p => p.Y > 26 && p.X == 30);

		// A disc's left side is one pixel thick like its right: NMS keeps only the ridge whichever
		// way the gradient points.
		var disc = new Bitmap(60, 50);
		using (var g = Graphics.FromImage(disc))
		{
			g.Clear(Color.White);
			g.FillEllipse(Brushes.Black, 10, 5, 40, 40);
		}
		points = new Canny(disc, 1, 0.1f, 0.6f).Lines.SelectMany(l => l).ToList();
		for (int y = 15; y < 35; y++)
			Assert.Equal(2, points.Count(p => p.Y == y));
	}

	[Fact]
	public void AHigherHighRatioGivesFewerPoints()
	{
		int darker = new Canny(Scene(), 1, 0.1f, 0.45f).Lines.Sum(l => l.Length);
		int lighter = new Canny(Scene(), 1, 0.1f, 0.95f).Lines.Sum(l => l.Length);
		Assert.True(lighter < darker, lighter + " < " + darker);
	}

	[Fact]
	public void HysteresisKeepsAWeakRidgeJoinedToAStrongOneAndDropsALoneOne()
	{
		const int W = 12, H = 12;
		var gradient = new float[W * H];
		var nms = new bool[W * H];
		Action<int, int, float> set = (x, y, m) => { gradient[x * H + y] = m; nms[x * H + y] = true; };
		var kept = new List<Point>();
		for (int x = 1; x <= 10; x++) { set(x, 2, 100); kept.Add(new Point(x, 2)); }
		// A weak branch off the middle of the strong ridge.
		for (int y = 3; y <= 6; y++) { set(5, y, 10); kept.Add(new Point(5, y)); }
		// A lone weak ridge, and a pixel under the low threshold beside the strong one.
		for (int x = 1; x <= 4; x++) set(x, 9, 10);
		set(1, 3, 1);

		// 19 NMS pixels: 9 of them lie below 100 and 1 below 10, so the thresholds are 100 and 10.
		var h = new Hysteresis(gradient, nms, W, H, 0.06f, 0.5f);
		AssertChains(h.Lines);
		Assert.Equal(kept.OrderBy(p => p.X).ThenBy(p => p.Y), h.Lines.SelectMany(l => l).OrderBy(p => p.X).ThenBy(p => p.Y));
		Assert.Equal(kept.Count, h.Edges.Count(e => e));
	}

	[Fact]
	public void LineGradientsGivesTheGradientAtEachPoint()
	{
		var canny = new Canny(Scene(), 1, 0.1f, 0.6f);
		double[][] g = canny.LineGradients(canny.Lines, canny.Gradient);
		Assert.Equal(canny.Lines.Length, g.Length);
		for (int k = 0; k < g.Length; k++)
			Assert.Equal(canny.Lines[k].Select(p => (double)canny.Gradient[p.X * 60 + p.Y]), g[k]);
	}

	[Fact]
	public void LineGivesTheAnglesItsCommentsState()
	{
		// A long line rising to the right: 45 degrees at every point.
		var rising = new Line(Enumerable.Range(0, 20).Select(i => new Point(i, 20 - i)).ToArray());
		Assert.Equal(45, rising.Alfa, 3);
		Assert.All(rising.Alfas, a => Assert.Equal(45, a, 3));
		Assert.Equal(new[] { 0, 19, 1, 20 }, new[] { rising.XMin, rising.XMax, rising.YMin, rising.YMax });
		// Short lines take one angle from their extents: falling to the right is negative.
		var falling = new Line(Enumerable.Range(0, 5).Select(i => new Point(i, i)).ToArray());
		Assert.Equal(-45, falling.Alfa, 3);
		Assert.All(falling.Alfas, a => Assert.Equal(-45, a, 3));
		Assert.Equal(90, new Line(new[] { new Point(3, 1), new Point(3, 2), new Point(3, 3) }).Alfa);
	}
}
