using System;
using System.Runtime.InteropServices;

namespace TelriRio
{
	/// <summary>
	/// CAPTUREPARMS of avicap.h, field for field: the capture window's streaming settings.
	/// DWORD and UINT are UInt32, BOOL is a 4-byte bool.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct CAPTUREPARMS
	{
		public UInt32 dwRequestMicroSecPerFrame;
		public bool fMakeUserHitOKToCapture;
		public UInt32 wPercentDropForError;
		public bool fYield;
		public UInt32 dwIndexSize;
		public UInt32 wChunkGranularity;
		public bool fUsingDOSMemory;
		public UInt32 wNumVideoRequested;
		public bool fCaptureAudio;
		public UInt32 wNumAudioRequested;
		public UInt32 vKeyAbort;
		public bool fAbortLeftMouse;
		public bool fAbortRightMouse;
		public bool fLimitEnabled;
		public UInt32 wTimeLimit;
		public bool fMCIControl;
		public bool fStepMCIDevice;
		public UInt32 dwMCIStartTime;
		public UInt32 dwMCIStopTime;
		public bool fStepCaptureAt2x;
		public UInt32 wStepCaptureAverageFrames;
		public UInt32 dwAudioBufferSize;
		public bool fDisableWriteCache;
		public UInt32 AVStreamMaster;
	}

	/// <summary>
	/// Where a capture is: set to Starting and Ending by the control, to Started and Ended by the
	/// status callback.
	/// </summary>
	public enum enumCaptureStatus
	{
		None,
		Starting,
		Started,
		Ending,
		Ended
	}

	/// <summary>
	/// The status callback handed to webcamutil; nMsg is the capture window's status ID.
	/// </summary>
	public delegate void OnStatusNotify(Int32 nMsg);
}
