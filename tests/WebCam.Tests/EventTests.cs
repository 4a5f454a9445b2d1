/*
 * Checks that actions assigned to the CaptureStart and CaptureEnd events run when video capture
 * starts and stops.
 */
using System.Drawing;
using Xunit;

namespace WebCamTests
{
	public class EventTests : HostTest
	{
		[Fact]
		public void AssignedActionsRunWhenTheirEventFires()
		{
			Run("action 1 Move 5,6", "action 2 Size 70,80", "do AssignActions CaptureStart 1", "do AssignActions CaptureEnd 2",
				"set CameraDevice 0", "set VideoFile v.avi", "set Scale true", "do StartCaptureVideo");
			Assert.Equal(new Point(5, 6), host.Cam.Location);
			// The Size action is tied to CaptureEnd, so it must not have run yet.
			Assert.NotEqual(new Size(70, 80), host.Cam.Size);
			Run("do StopCaptureVideo");
			Assert.Equal(new Size(70, 80), host.Cam.Size);
		}
	}
}
