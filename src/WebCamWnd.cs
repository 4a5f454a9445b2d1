using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Drawing;

namespace TelriRio
{
	/// <summary>
	/// A .Net component that can be used to capture video from video input device 
	/// (e.g. web cam). It’s a .Net wrapper for AVICAP from Windows platform.
	/// 
	/// Most of the logic is in C++ dll.
	/// </summary>
	public class WebCamWnd : PictureBox
	{
		#region avicap.h from PSDK

		// stream master
		private const UInt32 AVSTREAMMASTER_AUDIO = 0;
		/// <summary>
		/// Stream master values; the audio stream is value 0.
		/// </summary>
		private const UInt32 AVSTREAMMASTER_NONE = 1;

		// status callback window message
		private const Int16 WM_USER = 0x0400;
		private const Int16 WM_CAP_START = WM_USER;
		/// <summary>
		/// Unicode message IDs start at their own base, so each W message is this base plus the
		/// same offset as its A form.
		/// </summary>
		private const Int16 WM_CAP_UNICODE_START = 0x464;	
		private const Int32 WM_CAP_GET_CAPSTREAMPTR = 0x401;
		private const Int32 WM_CAP_SET_CALLBACK_ERRORW = 0x466;
		private const Int32 WM_CAP_SET_CALLBACK_STATUSW = 0x467;
		private const Int32 WM_CAP_SET_CALLBACK_ERRORA = 0x402;
		private const Int32 WM_CAP_SET_CALLBACK_STATUSA = 0x403;
		/// <summary>
		/// The unsuffixed names map to the ANSI messages, matching the ANSI capCreateCaptureWindowA
		/// and string marshalling used here.
		/// </summary>
		private const Int32 WM_CAP_SET_CALLBACK_ERROR = WM_CAP_SET_CALLBACK_ERRORA;
		private const Int32 WM_CAP_SET_CALLBACK_STATUS = WM_CAP_SET_CALLBACK_STATUSA;
		private const Int32 WM_CAP_SET_CALLBACK_YIELD = (WM_CAP_START + 4);
		private const Int32 WM_CAP_SET_CALLBACK_FRAME = (WM_CAP_START + 5);
		private const Int32 WM_CAP_SET_CALLBACK_VIDEOSTREAM = (WM_CAP_START + 6);
		private const Int32 WM_CAP_SET_CALLBACK_WAVESTREAM = (WM_CAP_START + 7);
		private const Int32 WM_CAP_GET_USER_DATA = (WM_CAP_START + 8);
		private const Int32 WM_CAP_SET_USER_DATA = (WM_CAP_START + 9);

		// device connect/disconnect message
		private const Int32 WM_CAP_DRIVER_CONNECT = (WM_CAP_START + 10);
		private const Int32 WM_CAP_DRIVER_DISCONNECT = (WM_CAP_START + 11);
		private const Int32 WM_CAP_DRIVER_GET_NAMEA = (WM_CAP_START + 12);
		private const Int32 WM_CAP_DRIVER_GET_VERSIONA = (WM_CAP_START + 13);
		private const Int32 WM_CAP_DRIVER_GET_NAMEW = (WM_CAP_UNICODE_START + 12);
		private const Int32 WM_CAP_DRIVER_GET_VERSIONW = (WM_CAP_UNICODE_START + 13);
		private const Int32 WM_CAP_DRIVER_GET_NAME = WM_CAP_DRIVER_GET_NAMEA;
		private const Int32 WM_CAP_DRIVER_GET_VERSION = WM_CAP_DRIVER_GET_VERSIONA;
		private const Int32 WM_CAP_DRIVER_GET_CAPS = (WM_CAP_START + 14);

		// file I/O message
		private const Int32 WM_CAP_FILE_SET_CAPTURE_FILEA = (WM_CAP_START + 20);
		private const Int32 WM_CAP_FILE_GET_CAPTURE_FILEA = (WM_CAP_START + 21);
		private const Int32 WM_CAP_FILE_SAVEASA = (WM_CAP_START + 23);
		private const Int32 WM_CAP_FILE_SAVEDIBA = (WM_CAP_START + 25);
		private const Int32 WM_CAP_FILE_SET_CAPTURE_FILEW = (WM_CAP_UNICODE_START + 20);
		private const Int32 WM_CAP_FILE_GET_CAPTURE_FILEW = (WM_CAP_UNICODE_START + 21);
		private const Int32 WM_CAP_FILE_SAVEASW = (WM_CAP_UNICODE_START + 23);
		private const Int32 WM_CAP_FILE_SAVEDIBW = (WM_CAP_UNICODE_START + 25);

		private const Int32 WM_CAP_FILE_SET_CAPTURE_FILE = WM_CAP_FILE_SET_CAPTURE_FILEA;
		private const Int32 WM_CAP_FILE_GET_CAPTURE_FILE = WM_CAP_FILE_GET_CAPTURE_FILEA;
		private const Int32 WM_CAP_FILE_SAVEAS = WM_CAP_FILE_SAVEASA;
		private const Int32 WM_CAP_FILE_SAVEDIB = WM_CAP_FILE_SAVEDIBA;
		private const Int32 WM_CAP_FILE_ALLOCATE = (WM_CAP_START + 22);
		private const Int32 WM_CAP_FILE_SET_INFOCHUNK = (WM_CAP_START + 24);
		private const Int32 WM_CAP_EDIT_COPY = (WM_CAP_START + 30);
		private const Int32 WM_CAP_SET_AUDIOFORMAT = (WM_CAP_START + 35);
		private const Int32 WM_CAP_GET_AUDIOFORMAT = (WM_CAP_START + 36);
		private const Int32 WM_CAP_DLG_VIDEOFORMAT = (WM_CAP_START + 41);
		private const Int32 WM_CAP_DLG_VIDEOSOURCE = (WM_CAP_START + 42);
		private const Int32 WM_CAP_DLG_VIDEODISPLAY = (WM_CAP_START + 43);
		private const Int32 WM_CAP_GET_VIDEOFORMAT = (WM_CAP_START + 44);
		private const Int32 WM_CAP_SET_VIDEOFORMAT = (WM_CAP_START + 45);
		private const Int32 WM_CAP_DLG_VIDEOCOMPRESSION = (WM_CAP_START + 46);
		private const Int32 WM_CAP_SET_PREVIEW = (WM_CAP_START + 50);
		private const Int32 WM_CAP_SET_OVERLAY = (WM_CAP_START + 51);
		private const Int32 WM_CAP_SET_PREVIEWRATE = (WM_CAP_START + 52);
		private const Int32 WM_CAP_SET_SCALE = (WM_CAP_START + 53);
		private const Int32 WM_CAP_GET_STATUS = (WM_CAP_START + 54);
		private const Int32 WM_CAP_SET_SCROLL = (WM_CAP_START + 55);
		private const Int32 WM_CAP_GRAB_FRAME = (WM_CAP_START + 60);
		private const Int32 WM_CAP_GRAB_FRAME_NOSTOP = (WM_CAP_START + 61);
		private const Int32 WM_CAP_SEQUENCE = (WM_CAP_START + 62);
		private const Int32 WM_CAP_SEQUENCE_NOFILE = (WM_CAP_START + 63);
		private const Int32 WM_CAP_SET_SEQUENCE_SETUP = (WM_CAP_START + 64);
		private const Int32 WM_CAP_GET_SEQUENCE_SETUP = (WM_CAP_START + 65);
		private const Int32 WM_CAP_SET_MCI_DEVICEA = (WM_CAP_START + 66);
		private const Int32 WM_CAP_GET_MCI_DEVICEA = (WM_CAP_START + 67);
		private const Int32 WM_CAP_SET_MCI_DEVICEW = (WM_CAP_UNICODE_START + 66);
		private const Int32 WM_CAP_GET_MCI_DEVICEW = (WM_CAP_UNICODE_START + 67);
		private const Int32 WM_CAP_SET_MCI_DEVICE = WM_CAP_SET_MCI_DEVICEA;
		private const Int32 WM_CAP_GET_MCI_DEVICE = WM_CAP_GET_MCI_DEVICEA;
		private const Int32 WM_CAP_STOP = (WM_CAP_START + 68);
		private const Int32 WM_CAP_ABORT = (WM_CAP_START + 69);
		private const Int32 WM_CAP_SINGLE_FRAME_OPEN = (WM_CAP_START + 70);
		private const Int32 WM_CAP_SINGLE_FRAME_CLOSE = (WM_CAP_START + 71);
		private const Int32 WM_CAP_SINGLE_FRAME = (WM_CAP_START + 72);
		private const Int32 WM_CAP_PAL_OPENA = (WM_CAP_START + 80);
		private const Int32 WM_CAP_PAL_SAVEA = (WM_CAP_START + 81);
		private const Int32 WM_CAP_PAL_OPENW = (WM_CAP_UNICODE_START + 80);
		private const Int32 WM_CAP_PAL_SAVEW = (WM_CAP_UNICODE_START + 81);
		private const Int32 WM_CAP_PAL_OPEN = WM_CAP_PAL_OPENA;
		private const Int32 WM_CAP_PAL_SAVE = WM_CAP_PAL_SAVEA;
		private const Int32 WM_CAP_PAL_PASTE = (WM_CAP_START + 82);
		private const Int32 WM_CAP_PAL_AUTOCREATE = (WM_CAP_START + 83);
		private const Int32 WM_CAP_PAL_MANUALCREATE = (WM_CAP_START + 84);
		private const Int32 WM_CAP_SET_CALLBACK_CAPCONTROL = (WM_CAP_START + 85);
		private const Int32 WM_CAP_UNICODE_END = (WM_CAP_UNICODE_START + 81);
		private const Int32 WM_CAP_END = WM_CAP_UNICODE_END;

		// capCreateCaptureWindow dwStyle's value
		private const Int32 WS_CHILD = 0x40000000;
		private const Int32 WS_VISIBLE = 0x10000000;

		//SetWindowPos's flags
		private const Int16 SWP_NOMOVE = 0x2;
		private const Int16 SWP_NOSIZE = 0x1;
		private const Int16 SWP_NOZORDER = 0x4;

		//SetWindowPos's hWndAfter value
		private const Int16 HWND_BOTTOM = 1;

		// capControl Notification
		private const Int32 IDS_CAP_BEGIN = 300;
		/// <summary>
		/// Status IDs the capture window reports at the start and end of a captured sequence.
		/// </summary>
		private const Int32 IDS_CAP_END = 301;		
		#endregion
		
		// video In Wnd's handle
		IntPtr hHwnd = IntPtr.Zero;

		// video device index
		int iDevice = -1;

		// video file
		string sVideoFile = "";

		// scale the video when showing it or not
		bool bScaleVideo = false;

		// real capture size
		protected UInt32 width = 0;
		protected UInt32 height = 0;

		// preview frame rate in ms
		protected int previewRate = 66;

		// preview (true) or overlay (false)
		protected bool previewMode = true;

		// capture settings
		protected CAPTUREPARMS capSettings = new CAPTUREPARMS();

		// capturing status
		protected enumCaptureStatus cpsStatus = enumCaptureStatus.None;

		// capturing events
		protected EventHandler onCaptureStart = null;
		protected EventHandler onCaptureEnd = null;

		// status callback, kept alive while hooked
		protected OnStatusNotify hfnOnStatusNotify = null;

		#region API functions

		/// <summary>
		/// lParam is marshalled AsAny so the same import can pass a number, a string or zero.
		/// </summary>
		[DllImport("user32.dll")]
		[return:MarshalAs(UnmanagedType.I4)]
		public static extern int SendMessage(
			IntPtr hwnd,						// handle to destination window
			Int32 wMsg,							// message
			Int32 wParam,						// first message parameter
			[MarshalAs(UnmanagedType.AsAny)]
			Object lParam						// second message parameter
			);

		[DllImport("user32.dll")]
		[return:MarshalAs(UnmanagedType.I4)]
		public static extern int PostMessage(
			IntPtr hwnd,						// handle to destination window
			Int32 wMsg,							// message
			Int32 wParam,						// first message parameter
			[MarshalAs(UnmanagedType.AsAny)]
			Object lParam						// second message parameter
			);

		[DllImport("user32.dll")]
		[return:MarshalAs(UnmanagedType.I4)]
		public static extern Int32 SetWindowPos(
			IntPtr hwnd,						// window handle
			Int32 hWndInsertAfter,				// placement-order handle
			Int32 x,							// horizontal position
			Int32 y,							// vertical position
			Int32 cx,							// width
			Int32 cy,							// height
			Int32 wFlags						// window-positioning flags
			);

		[DllImport("user32.dll")]
		public static extern bool DestroyWindow(
			IntPtr hwnd							// window to destroy
			);
		
		/// <summary>
		/// The height parameter is 16-bit, so window heights above 32767 cannot be passed.
		/// </summary>
		[DllImport("avicap32.dll")]
		public static extern IntPtr capCreateCaptureWindowA(
			string lpszWindowName,				// window name
			Int32 dwStyle,						// window style               
			Int32 x,							// horizontal position of window               
			Int32 y,							// vertical position of window               
			Int32 nWidth,						// window width               
			Int16 nHeight,						// window height               
			IntPtr hWndParent,					// handle of parent window               
			Int32 nID							// child-window identifier
			);

		[DllImport("avicap32.dll")]
		public static extern bool capGetDriverDescriptionA(
			Int16 wDriver,						// driver index
			System.Text.StringBuilder lpszName,	// store driver name
			Int32 cbName,						// length of lpszName
			System.Text.StringBuilder lpszVer,	// store version information
			Int32 cbVer							// length of lpszVer
			);

		[DllImport("webcamutil.dll")]
		public static extern void fnWebCamAllowYield(
			IntPtr hWnd							// video input window
			);

		[DllImport("webcamutil.dll")]
		public static extern void fnWebCamSelectSource(
			IntPtr hWnd							// video input window
			);

		[DllImport("webcamutil.dll")]
		public static extern void fnWebCamSelectFormat(
			IntPtr hWnd							// video input window
			);

		[DllImport("webcamutil.dll")]
		public static extern void fnWebCamSelectDisplay(
			IntPtr hWnd							// video input window
			);

		[DllImport("webcamutil.dll")]
		public static extern void fnWebCamAddTime(
			IntPtr hWnd,						// video input window
			string info							// additional time string
			);

		[DllImport("webcamutil.dll")]
		public static extern void fnWebCamGetSize(
			IntPtr hWnd,						// video input window
			ref UInt32 width,					// retrieve width
			ref UInt32 height					// retrieve height
			);

		[DllImport("webcamutil.dll")]
		public static extern void fnWebCamSetSize(
			IntPtr hWnd,						// video input window
			Int32 width,						// desired width
			Int32 height						// desired height
			);

		[DllImport("webcamutil.dll")]
		public static extern void fnWebCamHookUIEvents(
			IntPtr hWnd,						// video input window
			IntPtr hWndParent					// parent
			);

		[DllImport("webcamutil.dll")]
		public static extern void fnWebCamGetSettings(
			IntPtr hWndC,						// video input window
			ref CAPTUREPARMS pSettings			// capture settings
			);

		[DllImport("webcamutil.dll")]
		public static extern void fnWebCamSetSettings(
			IntPtr hWndC,						// video input window
			ref CAPTUREPARMS pSettings			// capture settings
			);

		[DllImport("webcamutil.dll")]
		public static extern void fnWebCamHookStatusEvents(
			IntPtr hWnd,						// video input window
			OnStatusNotify lpfnNotifyStatus		// function pointer
			);

		[DllImport("webcamutil.dll")]
		public static extern bool fnWebCamCapturing(
			IntPtr hWndC						// video input window
			);

		[DllImport("webcamutil.dll")]
		public static extern void fnWebCamDlgVideoCompression(
			IntPtr hWndC						// video input window
			);

		[DllImport("webcamutil.dll")]
		public static extern void fnWebCamDlgVideoDisplay(
			IntPtr hWndC						// video input window
			);

		[DllImport("webcamutil.dll")]
		public static extern void fnWebCamDlgVideoFormat(
			IntPtr hWndC						// video input window
			);

		[DllImport("webcamutil.dll")]
		public static extern void fnWebCamDlgVideoSource(
			IntPtr hWndC						// video input window
			);

		[DllImport("webcamutil.dll")]
		public static extern void fnWebCamSaveFileAs(
			IntPtr hWnd,						// video input window
			string lpszFile						// new file name
			);

		[DllImport("webcamutil.dll")]
		public static extern void fnWebCamSetCompressionOptions(
			IntPtr hWnd,						// video input window
			string lpszCompressor				// driver required compression option
			);

		#endregion

		/// <summary>
		/// Constructor, prepares the status callback.
		/// </summary>
		public WebCamWnd()
		{
			// The delegate is held in a field because native code keeps the pointer after the hook
			// call; a delegate created inline could be collected while the capture window still
			// calls it.
			hfnOnStatusNotify = new OnStatusNotify(onStatusNotify);
		}

		/// <summary>
		/// Resize the video window together with the control.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			// Only the native child window is resized; before a window exists there is nothing to
			// follow the control.
			if (hHwnd != IntPtr.Zero)
				SetWindowPos(hHwnd, HWND_BOTTOM, 0, 0, this.Width, this.Height, SWP_NOMOVE | SWP_NOZORDER);
			base.OnResize(e);
		}

		/// <summary>
		/// Scale the video to the control or not.
		/// </summary>
		public bool ScaleVideo
		{
			get
			{
				return bScaleVideo;
			}
			set
			{
				bScaleVideo = value;
				// With no window open the flag is only stored and applied on the next
				// OpenPreviewWindow.
				if (hHwnd != IntPtr.Zero)
				{
					if (bScaleVideo)
					{
						// Returns early so the control keeps its own size while the video is
						// stretched to fit it.
						SendMessage(hHwnd, WM_CAP_SET_SCALE, -1, 0);
						return;
					}
					SendMessage(hHwnd, WM_CAP_SET_SCALE, 0, 0);
					// Without scaling the control shrinks or grows to the capture size read when
					// the window was opened.
					this.Width = (int)width;
					this.Height = (int)height;
				}
			}
		}

		/// <summary>
		/// Index of the video capture device, reconnects on change.
		/// </summary>
		public int DeviceIndex
		{
			get
			{
				return iDevice;
			}
			set
			{
				// The index is stored before reconnecting because OpenPreviewWindow reads iDevice;
				// a negative value only disconnects.
				iDevice = value;
				ClosePreviewWindow();
				if (iDevice >= 0)
					OpenPreviewWindow();
			}
		}

		/// <summary>
		/// Is the video window connected to the device?
		/// </summary>
		public bool Connected
		{
			get
			{
				return (hHwnd != IntPtr.Zero);
			}
			set
			{
				if (value)
					OpenPreviewWindow();
				else
					ClosePreviewWindow();
			}
		}

		/// <summary>
		/// Frame rate in preview mode, in ms.
		/// </summary>
		public int PreviewRate
		{
			get
			{
				return previewRate;
			}
			set
			{
				// Negative rates are ignored and the previous rate is kept.
				if (value >= 0)
				{
					previewRate = value;
					if (hHwnd != IntPtr.Zero)
						SendMessage(hHwnd, WM_CAP_SET_PREVIEWRATE, previewRate, 0);
				}
			}
		}

		/// <summary>
		/// Preview (true) or overlay (false) mode.
		/// </summary>
		public bool PreviewMode
		{
			get
			{
				return previewMode;
			}
			set
			{
				previewMode = value;
				if (hHwnd != IntPtr.Zero)
				{
					if (previewMode)
						SendMessage(hHwnd, WM_CAP_SET_PREVIEW, 1, 0);
					else
						SendMessage(hHwnd, WM_CAP_SET_PREVIEW, 0, 0);
				}
			}
		}

		/// <summary>
		/// Set the file the video is captured into.
		/// </summary>
		/// <param name="sFile">video file name</param>
		/// <returns>true if the file is set on the video window</returns>
		public bool SetVideoFile( string sFile )
		{
			// The file can only be changed when no capture is starting, running or ending;
			// otherwise false is returned and the stored name is unchanged.
			if (cpsStatus == enumCaptureStatus.None || cpsStatus == enumCaptureStatus.Ended)
			{
				sVideoFile = sFile;
				// With no window open the name is only stored and sent when the next window opens,
				// and false is returned.
				if (hHwnd != IntPtr.Zero)
					return ( SendMessage(hHwnd, WM_CAP_FILE_SET_CAPTURE_FILE, 0, sFile) != 0 );
			}
			return false;
		}

		/// <summary>
		/// Preallocate the capture file.
		/// </summary>
		/// <param name="size">size in bytes</param>
		/// <returns>true if allocated</returns>
		public bool SetVideoFileSize( UInt32 size )
		{
			return ( hHwnd != IntPtr.Zero && SendMessage(hHwnd, WM_CAP_FILE_ALLOCATE, 0, size) != 0 );
		}

		/// <summary>
		/// Show the video compression dialog.
		/// </summary>
		public void WebCamDlgVideoCompression()
		{
			if (hHwnd != IntPtr.Zero)
				fnWebCamDlgVideoCompression(hHwnd);
		}

		/// <summary>
		/// Show the video display dialog.
		/// </summary>
		public void WebCamDlgVideoDisplay()
		{
			if (hHwnd != IntPtr.Zero)
				fnWebCamDlgVideoDisplay(hHwnd);
		}

		/// <summary>
		/// Show the video format dialog.
		/// </summary>
		public void WebCamDlgVideoFormat()
		{
			if (hHwnd != IntPtr.Zero)
				fnWebCamDlgVideoFormat(hHwnd);
		}

		/// <summary>
		/// Show the video source dialog.
		/// </summary>
		public void WebCamDlgVideoSource()
		{
			if (hHwnd != IntPtr.Zero)
				fnWebCamDlgVideoSource(hHwnd);
		}

		/// <summary>
		/// Save the captured video to another file.
		/// </summary>
		/// <param name="lpszFile">new file name</param>
		public void WebCamSaveFileAs( string lpszFile )
		{
			if (hHwnd != IntPtr.Zero)
				fnWebCamSaveFileAs(hHwnd, lpszFile);
		}

		/// <summary>
		/// Set the compression options of the driver.
		/// </summary>
		/// <param name="lpszCompressor">driver required compression option</param>
		public void WebCamSetCompressionOptions( string lpszCompressor )
		{
			if (hHwnd != IntPtr.Zero)
				fnWebCamSetCompressionOptions(hHwnd, lpszCompressor);
		}

		/// <summary>
		/// Show video input device's source dialog. Source dialog is an UI to
		/// config video source (e.g. brightness, contrast, etc.).
		/// </summary>
		public void SelectVideoSource()
		{
			if (hHwnd != IntPtr.Zero)
				fnWebCamSelectSource(hHwnd);
		}

		/// <summary>
		/// Show video input device's format dialog. Format dialog is an UI to
		/// select the video capture source (e.g. composite or super).
		/// </summary>
		public void SelectVideoFormat()
		{
			if (hHwnd != IntPtr.Zero)
				fnWebCamSelectFormat(hHwnd);
		}

		/// <summary>
		/// Show video input device's source dialog. Display dialog is an UI to
		/// config the way how video is showed (such as color, decode scheme, etc.).
		/// </summary>
		public void SelectVideoDisplay()
		{
			if (hHwnd != IntPtr.Zero)
				fnWebCamSelectDisplay(hHwnd);
		}

		/// <summary>
		/// Get the current size of the video frame.
		/// </summary>
		/// <param name="width">width of the video frame</param>
		/// <param name="height">height of the video frame</param>
		public void GetVideoSize( ref UInt32 width, ref UInt32 height )
		{
			if (hHwnd != IntPtr.Zero)
				fnWebCamGetSize(hHwnd, ref width, ref height);
		}

		/// <summary>
		/// Set the size of the video frame.
		/// </summary>
		/// <param name="width">width of the video frame</param>
		/// <param name="height">height of the video frame</param>
		public void SetVideoSize( int width, int height )
		{
			if (hHwnd != IntPtr.Zero)
				fnWebCamSetSize(hHwnd, width, height);
		}

		/// <summary>
		/// Add the time information onto the captured video.
		/// </summary>
		public void AddVideoTime()
		{
			// The time is formatted with the "G" pattern of the current culture, so the stamped
			// text depends on regional settings.
			if (hHwnd != IntPtr.Zero)
				fnWebCamAddTime( hHwnd, System.DateTime.Now.ToString("G") );
		}

		/// <summary>
		/// Show a dialog to let the user select video capture device.
		/// </summary>
		/// <param name="caller">the caller</param>
		/// <returns>true if selected</returns>
		public bool SelectDevice( Form caller )
		{
			dlgWebCam dlg = new dlgWebCam();
			// DeviceIndex is only changed when the dialog returns OK; the result then tells
			// whether the driver actually connected.
			if ( EPControl.clsAppGlobals.ShowModule(dlg, caller) == DialogResult.OK )
			{
				DeviceIndex = dlg.nRet;
				return (hHwnd != IntPtr.Zero);
			}
			return false;
		}

		/// <summary>
		/// Is it capturing video?
		/// </summary>
		public bool Capturing
		{
			get
			{
				if ( hHwnd != IntPtr.Zero)
					return fnWebCamCapturing(hHwnd);
				return false;
			}
		}

		/// <summary>
		/// Start to capture video.
		/// </summary>
		/// <returns>true if starting capturing</returns>
		public bool StartCapture()
		{
			// Status moves None or Ended -> Starting here; only the status callback moves it on to
			// Started. A sequence that fails before any callback puts the status back.
			if (hHwnd != IntPtr.Zero && (cpsStatus == enumCaptureStatus.None || cpsStatus == enumCaptureStatus.Ended) )
			{
				enumCaptureStatus previous = cpsStatus;
				cpsStatus = enumCaptureStatus.Starting;
				bool ret = ( SendMessage(hHwnd, WM_CAP_SEQUENCE, 0, 0) != 0 );
				if (!ret && cpsStatus == enumCaptureStatus.Starting)
					cpsStatus = previous;
				return ret;
			}
			return false;
		}

		/// <summary>
		/// Stop to capture video.
		/// </summary>
		/// <returns>true if stopping capturing</returns>
		public bool StopCapture()
		{
			// Only a capture already reported as Started can be stopped, so a stop issued while
			// still Starting returns false.
			if ( hHwnd != IntPtr.Zero && cpsStatus == enumCaptureStatus.Started )
			{
				// Status becomes Ending here and Ended only when the status callback reports the
				// end.
				cpsStatus = enumCaptureStatus.Ending;
				return ( SendMessage(hHwnd, WM_CAP_STOP, 0, 0) != 0 );
			}
			return false;
		}
		/// <summary>
		/// During video capture process, let other process to get CPU time.
		/// </summary>
		private Int32 capYieldCallback(
			IntPtr hWnd							// capture window of the video
			)
		{
			// Pumps the message queue so the form keeps repainting and taking input during
			// capture; the return value 1 lets capture continue.
			Application.DoEvents();
			// let other process to use processor
			return 1;
		}

		/// <summary>
		/// we override the method so we can set customize setting
		/// </summary>
		protected virtual void setSettings()
		{
			fnWebCamSetSettings(hHwnd, ref capSettings);
		}

		/// <summary>
		/// This Start/Stop flag is used when we change device or set some parameters.
		/// </summary>
		public bool CapWindowStarted
		{
			get
			{
				return (hHwnd != IntPtr.Zero);
			}
		}

		/// <summary>
		/// Open the preview window / Create the capture window
		/// </summary>
		protected void OpenPreviewWindow()
		{
			// Calling this while a window is already open does nothing; close first to reconnect.
			if (hHwnd == IntPtr.Zero) 
			{
				// A new window starts with no capture in progress, so any status left from an
				// earlier window is cleared.
				cpsStatus = enumCaptureStatus.None;

				// Open Preview window in picturebox
				hHwnd = capCreateCaptureWindowA(
					"MyVideo",				// window name if pop-up
					// can't see the window so we use other name
					WS_VISIBLE | WS_CHILD,	// window style
					0,						// window position x 
					0,						// window position y
					640,					// window size width
					480,					// window size height
					this.Handle,			// parent window
					0);						// child ID

				// get current settings
				fnWebCamGetSettings(hHwnd, ref capSettings);
				// Settings are read first and then written back, so an override of setSettings
				// only has to change the fields it cares about.
				setSettings();

				// try to hook status event
				fnWebCamHookStatusEvents(hHwnd, hfnOnStatusNotify); 
				// let the form take its messages while a capture runs
				fnWebCamAllowYield(hHwnd);

				// connect to the video device
				if (SendMessage( hHwnd, WM_CAP_DRIVER_CONNECT, iDevice, 0) != 0)
				{
					// scale the video or not
					if (bScaleVideo)
						SendMessage( hHwnd, WM_CAP_SET_SCALE, -1, 0);
					else
						SendMessage( hHwnd, WM_CAP_SET_SCALE, 0, 0);

					// defalut frame rate in preview mode is 66 ms
					SendMessage(hHwnd, WM_CAP_SET_PREVIEWRATE, 66, 0);
					// enable preview
					SendMessage(hHwnd, WM_CAP_SET_PREVIEW, -1, 0);
					// set window size
					SetWindowPos(hHwnd, HWND_BOTTOM, 0, 0, this.Width, this.Height, SWP_NOMOVE | SWP_NOZORDER);

					// set capturing file first
					if (sVideoFile.Length>0)
						SendMessage(hHwnd, WM_CAP_FILE_SET_CAPTURE_FILE, 0, sVideoFile);

					// retrieve real capture size
					fnWebCamGetSize(hHwnd, ref this.width, ref this.height);

					// adjust size of parent control
					if (!bScaleVideo)
					{
						this.Width = (int)this.width;
						this.Height = (int)this.height;
					}
					
					// joint the events	
					fnWebCamHookUIEvents(hHwnd, this.Handle);		// video input window

					// preview or overlay
					if (previewMode)
						SendMessage(hHwnd, WM_CAP_SET_PREVIEW, 1, 0);
					else
						SendMessage(hHwnd, WM_CAP_SET_PREVIEW, 0, 0);

					// final set to custom setting
					SendMessage(hHwnd, WM_CAP_SET_PREVIEWRATE, previewRate, 0);
				} 
				else 
				{
					// A failed driver connect leaves no window behind, so hHwnd is zero again and
					// Connected reports false.
					ClosePreviewWindow();
				}
			}
		}

		/// <summary>
		/// Close the preview window.
		/// </summary>
		public void ClosePreviewWindow()
		{
			if (hHwnd != IntPtr.Zero) 
			{
				// Disconnect is sent before the window is destroyed, and the handle is zeroed so
				// every other member treats the control as disconnected.
				SendMessage(hHwnd, WM_CAP_DRIVER_DISCONNECT, iDevice, 0);
				DestroyWindow(hHwnd);
				hHwnd = IntPtr.Zero;
			}						
		}

		/// <summary>
		/// Save a snapshot image of present video frame.
		/// </summary>
		/// <param name="sFile">new .Bmp file name</param>
		public void SaveBmp( string sFile )
		{
			// The frame travels through the clipboard, so whatever the clipboard held before is
			// replaced. When the copy fails, nothing is shown and no file is written.
			if (SendMessage(hHwnd, WM_CAP_EDIT_COPY, 0, 0) == 0)
				return;
			System.Windows.Forms.IDataObject ido = Clipboard.GetDataObject();
			// When the clipboard has no bitmap, nothing is shown and no file is written.
			if (ido.GetDataPresent (typeof (System.Drawing.Bitmap))) 
			{
				System.Drawing.Image img;
				img = (System.Drawing.Image) ido.GetData(typeof (System.Drawing.Bitmap));
				// The snapshot also becomes the control's Image, besides being saved.
				this.Image = img;
				img.Save(sFile, System.Drawing.Imaging.ImageFormat.Bmp );
			}
		}

		/// <summary>
		/// Retrieve a list of available video capture device.
		/// </summary>
		/// <returns>the names of all devices</returns>
		public static string[] LoadDeviceList()
		{
			// Stays null when no driver is found, so callers get null rather than an empty array.
			string[] ret = null;
				
			System.Text.StringBuilder sbName;
			System.Text.StringBuilder sbVer;
			bool result;
			Int16 iIndex = 0;
			do
			{
				sbName = new System.Text.StringBuilder(100);
				sbVer = new System.Text.StringBuilder(100);
				// Indexes are tried from 0 upward and the loop stops at the first index the driver
				// list rejects, so a gap in numbering ends the list early.
				result = capGetDriverDescriptionA( iIndex, sbName, 100, sbVer, 100 );
				if (! result )
					break;

				// memory copy
				Int32 nSiz;
				// The array grows by one per device by copying; with n devices this copies about
				// n*n/2 strings, which is small for the few drivers a machine has.
				if (ret == null)
				{
					nSiz = 0;
					ret = new string[1];
				}
				else
				{
					nSiz = ret.Length;
					string[] vars = new String[nSiz + 1];
					for ( int i=0; i<nSiz; i++ )
						vars[i] = ret[i];
					ret = vars;
				}

				// Entry i describes driver index i, so a list position can be used directly as
				// DeviceIndex.
				ret[nSiz] = sbName.ToString().Trim() + " " + sbVer.ToString();

				iIndex ++;
			} while ( result );

			return ret;
		}

		#region Capturing status notification

		/// <summary>
		/// Hook status callback function, so we can know the exact status of the capturing window.
		/// </summary>
		/// <param name="nMsg">ID shows which message the function is reacting</param>
		protected void onStatusNotify(
			Int32 nMsg							// status message ID
			)
		{
			// Status messages other than begin and end are ignored.
			switch (nMsg)
			{
				case IDS_CAP_BEGIN:
					cpsStatus = enumCaptureStatus.Started;	
					if (onCaptureStart != null)
						onCaptureStart(this, null);
					break;
				case IDS_CAP_END:
					cpsStatus = enumCaptureStatus.Ended;					
					if (onCaptureEnd != null)
						onCaptureEnd(this, null);
					break;
			}
		}
		#endregion
	}
}
