/*
 * Drives a WebCam through the host's text commands in the temporary folder HostTest gives each
 * test, covering listing, layout, z-order, menus, saving and loading, methods, printing and modes.
 * Most tests issue commands with Run and then read the control's state directly through host.Cam
 * or host.Form. The last test also answers the dialog that the edit command opens, using Answer
 * timers and OpenOnceSettled, which reads private fields of Mono's file dialog and retries on
 * later ticks until the dialog has settled.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using EPControl;
using TelriRio;
using Xunit;

namespace WebCamTests
{
	/// <summary>
	/// What needs no camera: describing, layout, menu, saving, methods, printing, modes.
	/// </summary>
	public class PerformerTests : HostTest
	{
		[Fact]
		public void ListDescribesEveryPropertyEventAndMethod()
		{
			// Index 1 of the printed lines must hold the control's description, and each prefix
			// count below covers every listed property, event and method.
			string[] lines = Run("list").Split('\n');
			Assert.Contains("WebCam: Shows the video", lines[1]);
			Assert.Contains("(category Multimedia)", lines[1]);
			Assert.Equal(47, lines.Count(l => l.StartsWith("property ")));
			Assert.Equal(7, lines.Count(l => l.StartsWith("event ")));
			Assert.Equal(21, lines.Count(l => l.StartsWith("method ")));
			Assert.Contains(lines, l => l.StartsWith("property 46 Dock: Specifies"));
			Assert.Contains(lines, l => l.StartsWith("event 101 CaptureEnd: Occurs"));
			Assert.Contains(lines, l => l.StartsWith("method 4 Print(ScaleMode, XScale, YScale, JobName, DefaultPrinter): Print"));
		}

		[Fact]
		public void LayoutPropertiesChangeTheControl()
		{
			int height = host.Cam.Height;
			using (Bitmap bmp = new Bitmap(8, 6))
				bmp.Save(Path.Combine(dir, "a.bmp"));
			// Height 0 is among these settings, yet the check below expects the earlier height, so
			// a zero height leaves the control's height unchanged.
			Run("set Image a.bmp", "set BackgroundImage a.bmp", "set Left 12", "set Top 34", "set Width 150", "set Height 0", "set Visible false", "set Enabled false",
				"set Cursor Hand", "set BackColor Red", "set ForeColor #00FF00", "set BorderStyle None",
				"set SizeMode StretchImage", "set Dock Bottom", "set Name Cam2");
			WebCam cam = host.Cam;
			Assert.Equal(new Point(12, 34), new Point(cam.Left, cam.Top));
			Assert.Equal(150, cam.Width);
			Assert.Equal(height, cam.Height);
			Assert.False(cam.Visible);
			Assert.False(cam.Enabled);
			Assert.Equal(Cursors.Hand, cam.Cursor);
			Assert.Equal(Color.Red.ToArgb(), cam.BackColor.ToArgb());
			// #00FF00 has the same ARGB value as Color.Lime; comparing ToArgb avoids a mismatch
			// between a named and an unnamed Color.
			Assert.Equal(Color.Lime.ToArgb(), cam.ForeColor.ToArgb());
			Assert.Equal(BorderStyle.None, cam.BorderStyle);
			Assert.Equal(PictureBoxSizeMode.StretchImage, cam.SizeMode);
			Assert.Equal(DockStyle.Bottom, cam.Dock);
			Assert.Equal("Cam2", cam.InstanceName);
			Assert.Equal(8, cam.Image.Width);
			Assert.Equal(8, cam.BackgroundImage.Width);
			// Docking at Bottom would override a directly set Left, so the control is undocked
			// first; get must then report the live value 40.
			cam.Dock = DockStyle.None;
			cam.Left = 40;
			Assert.Contains("Left = 40", Run("get Left"));
		}

		[Fact]
		public void ZOrderPutsTheLargerInFront()
		{
			WebCam other = new WebCam();
			host.Form.Controls.Add(other);
			// The second control gets 5 through property index 24, so the test expects 9 to put
			// the host control at index 0 and 1 to put the other control in front.
			other.setProperty(24, null, 5);
			Run("set Z-Order 9");
			Assert.Equal(0, host.Form.Controls.GetChildIndex(host.Cam));
			Run("set Z-Order 1");
			Assert.Equal(0, host.Form.Controls.GetChildIndex(other));
		}

		[Fact]
		public void MenuPerformerBecomesTheContextMenu()
		{
			Run("menu Open,Close");
			Assert.Equal(new[] { "Open", "Close" }, host.Cam.ContextMenu.MenuItems.Cast<MenuItem>().Select(m => m.Text));
		}

		[Fact]
		public void LoadedPerformerHasTheSavedValues()
		{
			// Width 210 is saved, but after loading the width is expected to be 320, and exactly
			// one control must remain on the form.
			Run("set Left 33", "set Width 210", "set VideoFile v.avi", "set CameraDevice 0", "save p.bin", "load p.bin");
			Assert.Equal(33, host.Cam.Left);
			Assert.True(host.Cam.Connected);
			Assert.Equal(320, host.Cam.Width);
			Assert.Contains("VideoFile = v.avi", Run("get VideoFile"));
			Assert.Single(host.Form.Controls.Cast<Control>());
		}

		[Fact]
		public void MethodsMoveSizeShowAndSetProperties()
		{
			using (Bitmap bmp = new Bitmap(8, 6))
				bmp.Save(Path.Combine(dir, "a.bmp"));
			// This file is not an image; showing it must leave the 8-pixel-wide image from a.bmp
			// in place, as the width check expects.
			File.WriteAllText(Path.Combine(dir, "bad.bmp"), "no image");
			Run("do Move 10,20", "do Size 120,90", "do ShowImage a.bmp", "do ShowImage bad.bmp");
			Assert.Equal(new Rectangle(10, 20, 120, 90), host.Cam.Bounds);
			Assert.Equal(8, host.Cam.Image.Width);
			Run("do ShowImage \"\"");
			Assert.Null(host.Cam.Image);
			Run("do \"Set property\" Width 150");
			Assert.Equal(150, host.Cam.Width);
			// Controls.Add puts the Button after the WebCam, so BringToFront must move the WebCam
			// to index 0.
			host.Form.Controls.Add(new Button());
			Run("do BringToFront");
			Assert.Equal(0, host.Form.Controls.GetChildIndex(host.Cam));
		}

		[Fact]
		public void PrintWritesThePageImage()
		{
			// ScaleCanvasToPage gives an 850 by 1100 page whatever the control's size, while Scale
			// 2 1 gives 170*2=340 by 100*1=100.
			Run("set Width 170", "set Height 100", "do Print ScaleCanvasToPage 1 1 job1", "do Print Scale 2 1 job2");
			using (Image page = Image.FromFile(Path.Combine(dir, "job1.bmp")))
				Assert.Equal(new Size(850, 1100), page.Size);
			using (Image page = Image.FromFile(Path.Combine(dir, "job2.bmp")))
				Assert.Equal(new Size(340, 100), page.Size);
			// A zero X scale is expected to be reported as a return of 2.
			Assert.Contains("printing returned 2", Run("do Print Scale 0 1 job3"));
		}

		[Fact]
		public void ModesAndClosing()
		{
			Run("set CameraDevice 0", "set Visible false");
			// Design mode reports Visible True despite the earlier set Visible false, and run mode
			// shows False again.
			Assert.Contains("Visible True, Enabled True, PreviewMode False, Changed True", Run("mode design"));
			Assert.Contains("Visible False", Run("mode run"));
			string file = Path.Combine(dir, "pick.bmp");
			File.WriteAllText(file, "");
			// The timer is armed before Run because edit ShowImage blocks in the modal WebCam1
			// dialog, and its ticks fire inside that dialog's message loop.
			Answer(f => f.Text == "WebCam1", f => OpenOnceSettled(f, file));
			Assert.Contains("OK: " + file, Run("edit ShowImage"));
			// Calling OnClosing directly must disconnect the camera that was connected at the
			// start.
			host.Cam.OnClosing();
			Assert.False(host.Cam.Connected);
		}

		/// <summary>
		/// Opens the file in Mono's file dialog as a user would: the file's folder first, since the
		/// folder the dialog starts in may not exist, then the file. Mono's thumbnail thread waits for
		/// the UI thread while it holds a lock that both clicks take, so each click waits for the
		/// folder to be listed and is made holding that lock; while the thread has it, a later tick
		/// tries again.
		/// </summary>
		private static void OpenOnceSettled(Form dialog, string file, bool inFolder = false)
		{
			const BindingFlags member = BindingFlags.Instance | BindingFlags.NonPublic;
			ListView view = dialog.Controls.OfType<ListView>().Single();
			// thumbnails is null when the list view has no thumbnail creator, and gate is then
			// null as well.
			object thumbnails = view.GetType().GetField("thumbCreator", member).GetValue(view);
			object gate = thumbnails?.GetType().GetField("lockobject", member).GetValue(thumbnails);
			// A missing lock counts as not yet settled, and TryEnter returns at once, so the UI
			// thread is never blocked.
			if (gate == null || !Monitor.TryEnter(gate))
			{
				Answer(f => f == dialog, f => OpenOnceSettled(f, file, inFolder));
				return;
			}
			try
			{
				// The last control whose type is exactly ComboBox gets the folder on the first
				// pass and the file on the second.
				dialog.Controls.OfType<ComboBox>().Last(c => c.GetType() == typeof(ComboBox)).Text =
					inFolder ? file : Path.GetDirectoryName(file);
				dialog.Controls.OfType<Button>().Single(b => b.Text == "Open").PerformClick();
			}
			finally
			{
				// Releasing in finally frees the lock even if the click throws.
				Monitor.Exit(gate);
			}
			// Only the folder pass schedules another pass, this time with the file, so the chain
			// ends after two clicks.
			if (!inFolder)
				Answer(f => f == dialog, f => OpenOnceSettled(f, file, true));
		}
	}
}
