using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives the forms as a user would: clicks, typing and the modal dialogs, on the test's thread.
/// </summary>
static class Ui
{
	public static T Get<T>(object o, string name)
	{
		return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(o);
	}

	/// <summary>Raises a control's event the way a user's action does, through its protected OnX method.</summary>
	public static void Raise(Control c, string method, EventArgs e)
	{
		c.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { e.GetType() }, null).Invoke(c, new object[] { e });
	}

	public static void Drag(Control c, params System.Drawing.Point[] points)
	{
		Raise(c, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, points[0].X, points[0].Y, 0));
		foreach (var p in points)
			Raise(c, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, p.X, p.Y, 0));
		Raise(c, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, points[points.Length - 1].X, points[points.Length - 1].Y, 0));
	}

	public static IEnumerable<Control> All(Control c)
	{
		return c.Controls.Cast<Control>().SelectMany(k => new[] { k }.Concat(All(k)));
	}

	public static T[] Open<T>() where T : Form
	{
		return Application.OpenForms.OfType<T>().ToArray();
	}

	/// <summary>Pumps messages until done holds, for at most 30 seconds.</summary>
	public static bool WaitFor(Func<bool> done)
	{
		DateTime end = DateTime.Now.AddSeconds(30);
		while (!done() && DateTime.Now < end)
		{
			Application.DoEvents();
			Thread.Sleep(5);
		}
		return done();
	}

	/// <summary>Once a form that match accepts is shown, even as a modal dialog, act runs on it.</summary>
	public static void When(Func<Form, bool> match, Action<Form> act)
	{
		var t = new System.Windows.Forms.Timer { Interval = 50 };
		t.Tick += (s, e) =>
		{
			Form f = Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.Visible && match(x));
			if (f == null)
				return;
			t.Stop();
			act(f);
		};
		t.Start();
	}

	static string myEmptyFolder = System.IO.Directory.CreateDirectory(System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.GetRandomFileName())).FullName;

	/// <summary>
	/// When dialog shows, picks the file type, types the full path and presses Open or Save; Cancel
	/// for a null path. It opens in an empty folder: Mono's would open in the last one used, maybe
	/// gone, or in the folder of the file it chose before, and one with pictures in it can deadlock
	/// on closing while it makes their thumbnails.
	/// </summary>
	public static void FileDialog(FileDialog dialog, string path, int type = 0)
	{
		dialog.InitialDirectory = myEmptyFolder;
		dialog.FileName = "";
		When(f => f.GetType().Name == "DialogForm", f =>
		{
			var controls = All(f).ToList();
			if (path == null)
			{
				controls.OfType<Button>().First(b => b.Text == "Cancel").PerformClick();
				return;
			}
			var boxes = controls.Where(c => c.GetType() == typeof(ComboBox)).Cast<ComboBox>().ToList();
			boxes.First(b => b.DropDownStyle == ComboBoxStyle.DropDownList).SelectedIndex = type;
			boxes.First(b => b.DropDownStyle != ComboBoxStyle.DropDownList).Text = path;
			controls.OfType<Button>().First(b => b.Text == "Open" || b.Text == "Save").PerformClick();
		});
	}
}
