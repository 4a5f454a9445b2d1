/*
 * Each test drives a Host with script lines through HostTest.Run, then checks the echoed replies,
 * the control's state and the files written into the test folder dir. The AVI checks read header
 * fields at fixed offsets after the avih and strh tags.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using TelriRio;
using Xunit;

namespace WebCamTests
{
	/// <summary>
	/// What goes through webcamutil to the stand-in camera.
	/// </summary>
	public class CameraTests : HostTest
	{
		[Fact]
		public void CameraDeviceConnects()
		{
			// With Scale true the control keeps the width set here, 150; once Scale is false it
			// takes the video width, 320.
			Run("set Width 150", "set Scale true", "set CameraDevice 0", "set PreviewRate 40", "set PreviewMode false");
			Assert.Contains("Connect = True", Run("get Connect"));
			Assert.Contains("VideoWidth = 320", Run("get VideoWidth"));
			Assert.Contains("VideoHeight = 240", Run("get VideoHeight"));
			Assert.Equal(150, host.Cam.Width);
			Assert.Equal(40, host.Cam.PreviewRate);
			Run("set Scale false");
			Assert.Equal(320, host.Cam.Width);
			Run("set Connect false");
			Assert.False(host.Cam.Connected);
			Run("set Connect true");
			Assert.True(host.Cam.Connected);
			Run("set CameraDevice 1");
			// After a switch to device 1, Connect reads back False.
			Assert.Contains("Connect = False", Run("get Connect"));
		}

		[Fact]
		public void ConnectAndDisconnectMethods()
		{
			Run("set CameraDevice 0", "do Disconnect");
			Assert.False(host.Cam.Connected);
			Run("do Connect");
			Assert.True(host.Cam.Connected);
		}

		[Fact]
		public void RecordsVideoBetweenStartAndStop()
		{
			string avi = Path.Combine(dir, "v.avi");
			Run("set CameraDevice 0", "set VideoFile v.avi", "set RequestMicroSecPerFrame 50000", "do StopCaptureVideo");
			Assert.False(File.Exists(avi));
			Run("do StartCaptureVideo");
			Assert.True(host.Cam.Capturing);
			Thread.Sleep(300);
			Run("do StopCaptureVideo");
			Assert.False(host.Cam.Capturing);
			byte[] data = File.ReadAllBytes(avi);
			Assert.Equal("RIFF", System.Text.Encoding.ASCII.GetString(data, 0, 4));
			// Counted from the tag, avih offsets 8, 24, 40 and 44 are microseconds per frame,
			// total frames, width and height in the AVI layout.
			Assert.Equal(50000u, Field(data, "avih", 8));
			Assert.Equal(320u, Field(data, "avih", 40));
			Assert.Equal(240u, Field(data, "avih", 44));
			// About 300 ms at 50 ms a frame is some 6 frames; the range up to 40 leaves room for
			// timing slack.
			Assert.InRange(Field(data, "avih", 24), 6u, 40u);
			Run("do SaveFileAs copy.avi");
			Assert.Equal(data, File.ReadAllBytes(Path.Combine(dir, "copy.avi")));
		}

		[Fact]
		public void TimeLimitEndsTheCapture()
		{
			Run("set CameraDevice 0", "set VideoFile v.avi", "set LimitEnabled true", "set TimeLimit 2", "set RequestMicroSecPerFrame 200000",
				"do StartCaptureVideo");
			// The limited capture has already ended by the time the command returns.
			Assert.False(host.Cam.Capturing);
			byte[] data = File.ReadAllBytes(Path.Combine(dir, "v.avi"));
			// A 2 s limit at 200000 µs a frame is 5 frames a second, so 10 frames; strh offset 28
			// holds the frame time as the scale.
			Assert.Equal(10u, Field(data, "avih", 24));
			Assert.Equal(200000u, Field(data, "strh", 28));
		}

		[Fact]
		public void CaptureImageSavesAndShowsTheFrame()
		{
			Run("set CameraDevice 0", "set ImageFile snap.bmp", "do CaptureImage");
			using (System.Drawing.Image img = System.Drawing.Image.FromFile(Path.Combine(dir, "snap.bmp")))
				Assert.Equal(new System.Drawing.Size(320, 240), img.Size);
			Assert.Equal(320, host.Cam.Image.Width);
		}

		[Fact]
		public void SetSizeChangesTheVideoFormat()
		{
			// 0 by 100 is given first; 640 by 480 shows only after a reconnect, and the last line
			// sets 320 by 240 again, the size the other tests expect.
			Run("set CameraDevice 0", "do SetSize 0 100", "do SetSize 640 480");
			Assert.Contains("VideoWidth = 320", Run("get VideoWidth"));
			Run("do Disconnect", "do Connect");
			Assert.Contains("VideoWidth = 640", Run("get VideoWidth"));
			Assert.Contains("VideoHeight = 480", Run("get VideoHeight"));
			Run("do SetSize 320 240");
		}

		[Fact]
		public void SelectVideoDeviceConnectsToTheChosenOne()
		{
			Environment.SetEnvironmentVariable("AVICAP_STANDIN_DEVICES", "Cam A;Cam B");
			try
			{
				Assert.Contains("Cam A Version 1.0; Cam B Version 1.0", Run("call LoadDeviceList"));
				Answer(false);
				Run("do SelectVideoDevice");
				Assert.False(host.Cam.Connected);
				Answer(true);
				Run("do SelectVideoDevice");
				// OK on the last of two devices gives index 1.
				Assert.Equal(1, host.Cam.DeviceIndex);
				Assert.True(host.Cam.Connected);
			}
			finally
			{
				Environment.SetEnvironmentVariable("AVICAP_STANDIN_DEVICES", null);
			}
		}

		/// <summary>
		/// Picks the last device and presses OK, or presses Cancel.
		/// </summary>
		private static void Answer(bool ok)
		{
			// Selects the last device in the dialog, then presses OK or Cancel.
			Answer(f => f is dlgWebCam, dlg =>
			{
				ListBox list = dlg.Controls.OfType<ListBox>().Single();
				list.SelectedIndex = list.Items.Count - 1;
				(ok ? dlg.AcceptButton : dlg.CancelButton).PerformClick();
			});
		}

		[Fact]
		public void ComponentCallsReachTheDevice()
		{
			Run("set CameraDevice 0");
			Assert.Contains("StartCapture -> False", Run("call StartCapture"));
			Run("set VideoFile v.avi", "set LimitEnabled true", "set TimeLimit 1");
			Assert.Contains("SetVideoFileSize -> True", Run("call SetVideoFileSize 100000"));
			Assert.Contains("GetVideoSize -> (none) (320, 240)", Run("call GetVideoSize"));
			Assert.Contains("CapWindowStarted = True", Run("call CapWindowStarted"));
			Run("call WebCamSetCompressionOptions MJPG", "call AddVideoTime", "do StartCaptureVideo");
			byte[] data = File.ReadAllBytes(Path.Combine(dir, "v.avi"));
			// The handler code of the stream header: the four ASCII bytes of MJPG read as a
			// little-endian UInt32.
			Assert.Equal(0x47504A4Du, Field(data, "strh", 12));
			// The IDIT entry written by AddVideoTime lies after the INFO list in the file.
			Assert.True(Find(data, "IDIT") > Find(data, "INFO"));
			Run("call ClosePreviewWindow");
			Assert.False(host.Cam.Connected);
			// Once the preview window is closed, the same call that passed before returns False.
			Assert.Contains("SetVideoFileSize -> False", Run("call SetVideoFileSize 100000"));
		}
	}
}
