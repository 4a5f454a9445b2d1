/*
 * Implements a camera performer control. It puts the EPControl performer interfaces on top of the
 * WebCamWnd capture window, so a designer or a running page can read and set its 47 properties,
 * fire its 7 events and invoke its 21 methods by numeric ID. The static constructor builds shared
 * static tables of names, descriptions and method definitions once, and InitUIRes copies them into
 * UI message groups that later supply display text by index. Each instance keeps its own array of
 * property descriptors: setProperty stores a value in a descriptor, OnPropertyChange then applies
 * that stored value to the window, and the indexer refreshes descriptors from live window state
 * before handing them out. Actions arrive through DO, which switches on the method ID, while
 * capture options are gathered from their descriptors by setSettings before the base class is
 * asked to apply them.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Drawing;
using System.Xml.Serialization;
using Microsoft.Win32;
using EPControl;

namespace TelriRio
{
	/// <summary>
	/// Summary description for WebCam.
	/// </summary>
	[Serializable]
	public class WebCam : WebCamWnd, IPerformer, Iepid, IProperties, ISerializable, IUIResource, IControlAttributes
	{
		/// <summary>
		/// Returned unchanged by the Version property of IPerformer.
		/// </summary>
		private const short VERSION = 1;
		/// <summary>
		/// Event IDs for the two capture events. EventIDtoIndex subtracts 95, so 100 maps to event
		/// slot 5 and 101 to slot 6, matching the slots filled in initEvents and
		/// initMethodEventNames.
		/// </summary>
		private const int IDE_CaptureStart = 100;
		private const int IDE_CaptureEnd = 101;
		#region Methods
		//Methods
		private const int 	IDM_Move = 0,
							IDM_Size = 1,
							IDM_Image = 2, 
							IDM_SetProp = 3,
							IDM_Print = 4, 
							IDM_AssignActs = 5,
							IDM_CaptureBMP = 6,
							IDM_StartAVI = 7,
							IDM_StopAVI = 8, 
							IDM_SelectDC = 9,
							IDM_AVISource = 10,
							IDM_AVIFormat = 11,
							IDM_Connect = 12,
							IDM_Disconnect = 13,
							IDM_BringUp = 14,
							IDM_SetSize = 15,
							IDM_Compression = 16,
							IDM_VideoDisplay = 17,
							IDM_VideoFormat = 18,
							IDM_VideoSource = 19,
							IDM_SaveAs	   = 20;

		/// <summary>
		/// Number of events: five mouse and key events plus the two capture events. It sizes
		/// EventNames, EventDescs, EPevents and the two event UI groups, and EventIDtoIndex rejects
		/// any index at or above it. Static field initializers run before the static constructor
		/// body, so the value is already set when the arrays are allocated.
		/// </summary>
		private static short	eventCount = 7;

		/// <summary>
		/// Must stay one above the highest IDM constant (IDM_SaveAs is 20). objMethods is sized by
		/// it, and InitUIRes reads MethodName from every slot, so an undefined slot would throw
		/// there.
		/// </summary>
		private const int MethodCount = 21;
		#endregion

		#region Properties
		//Properties
		private const short	ID_Name			= 0,
							ID_Left 		= 1,
							ID_Top 			= 2,
							ID_Width 		= 3,
							ID_Height 		= 4,
							ID_Visible 		= 5,
							ID_Enabled 		= 6,
							ID_Cursor		= 7,
							ID_BKcolor		= 8,
							ID_Forecolor	= 9,
							ID_Border		= 10, 
							ID_SizeMode		= 11,
							ID_Image		= 12, 
							ID_BKImage		= 13,
							ID_Menu			= 14,
							ID_ImageFile	= 15,
							ID_VideoFile	= 16,
							ID_Connect		= 17,
							ID_Device		= 18,
							ID_Scale		= 19,
							ID_PreviewRate	= 20,
							ID_PreviewMode  = 21,
							ID_VideoWidth   = 22,
							ID_VideoHeight  = 23,
							ID_ZOrder       = 24,
                            ID_RequestMicroSecPerFrame = 25,
                            ID_MakeUserHitOKToCapture  = 26,
                            ID_PercentDropForError     = 27,
                            ID_Yield                   = 28,
                            ID_IndexSize               = 29,
                            ID_ChunkGranularity        = 30,
                            ID_CaptureAudio            = 31,
                            ID_NumAudioRequested       = 32,
                            ID_AbortLeftMouse          = 33,
                            ID_AbortRightMouse         = 34,
                            ID_LimitEnabled            = 35,
                            ID_TimeLimit               = 36,
                            ID_MCIControl              = 37,
                            ID_StepMCIDevice           = 38,
                            ID_MCIStartTime            = 39,
                            ID_MCIStopTime             = 40,
                            ID_StepCaptureAt2x         = 41,
                            ID_StepCaptureAverageFrames = 42,
                            ID_AudioBufferSize         = 43,
                            ID_AVStreamMaster          = 44,
                            ID_Capturing               = 45, ID_Dock = 46;

		/// <summary>
		/// One above ID_Dock (46); it sizes PROPNames, PROPDescs and propDescs. InitUIRes reads
		/// every name and description up to this count, and initPropertyTypes must create a
		/// descriptor for every index because the indexer's default case and OnPropertyChange use
		/// them without null checks.
		/// </summary>
		private const short PropertyCount = 47;
		#endregion

		/// <summary>
		/// Category number passed to every UI message group created in InitUIRes.
		/// </summary>
		private const ushort CatID = 56;

		/// <summary>
		/// Shared by all instances and filled once by the static constructor. The type name and
		/// description seed the type UI group, and DefImg is the icon used when an instance has
		/// none of its own.
		/// </summary>
		private static string TYPENAME;
		private static string sDesc;
		private static Image DefImg;
		/// <summary>
		/// Default English texts and method definitions, indexed by event, property or method ID;
		/// they become the default entries of the UI message groups.
		/// </summary>
		private static string[] EventNames;
		private static string[] EventDescs;
		private static clsMethod[] objMethods;
		private static string[] PROPNames;
		private static string[] PROPDescs;
		/// <summary>
		/// UI message groups built by InitUIRes. The getters (GetPropertyName, getEventNameByID,
		/// getMethod and the static type properties) fetch display text from these through
		/// clsAppGlobals.objUIText by index, rather than reading the raw arrays.
		/// </summary>
		private static clsUIMessages objUIType;
		private static clsUIMessages objUIProperty;
		private static clsUIMessages objUIPropertyDesc;
		private static clsUIMessages objUIEvent;
		private static clsUIMessages objUIEventDesc;
		private static clsUIMessages objUIMethod;
		private static clsUIMessages objUIMethodDesc;

		/// <summary>
		/// Allocates the shared tables and fills them with the default names and texts.
		/// </summary>
		static WebCam()
		{
			TYPENAME = "WebCam";
			sDesc = "Shows the video of a camera, captures images and records video.";
			DefImg = new Bitmap(16, 16);
			// The order matters: the arrays must exist before the two init methods fill them, and
			// InitUIRes runs last because it reads the filled names, descriptions and method
			// objects.
			EventNames = new string[eventCount];
			EventDescs = new string[eventCount];
			objMethods = new clsMethod[MethodCount];
			PROPNames = new string[PropertyCount];
			PROPDescs = new string[PropertyCount];
			initMethodEventNames();
			initPropertyNames();
			InitUIRes();
		}

	/// <summary>
	/// Copies the twenty capture options, ID_RequestMicroSecPerFrame through ID_AVStreamMaster,
	/// from their descriptors into the inherited capSettings fields, converting numbers with ToU32
	/// and flags with ToBool. Only then does it call the base implementation, so the base sees the
	/// updated values. OnPropertyChange calls this whenever any one of these options changes, so
	/// all twenty are rebuilt each time.
	/// </summary>
	protected override void setSettings()
	{
		capSettings.dwRequestMicroSecPerFrame = clsProperty.ToU32(propDescs[ID_RequestMicroSecPerFrame].objProperty.getCoreValue());
		capSettings.fMakeUserHitOKToCapture = clsProperty.ToBool(propDescs[ID_MakeUserHitOKToCapture].objProperty.getCoreValue());
		capSettings.wPercentDropForError = clsProperty.ToU32(propDescs[ID_PercentDropForError].objProperty.getCoreValue());
		capSettings.fYield = clsProperty.ToBool(propDescs[ID_Yield].objProperty.getCoreValue());
		capSettings.dwIndexSize = clsProperty.ToU32(propDescs[ID_IndexSize].objProperty.getCoreValue());
		capSettings.wChunkGranularity = clsProperty.ToU32(propDescs[ID_ChunkGranularity].objProperty.getCoreValue());
		capSettings.fCaptureAudio = clsProperty.ToBool(propDescs[ID_CaptureAudio].objProperty.getCoreValue());
		capSettings.wNumAudioRequested = clsProperty.ToU32(propDescs[ID_NumAudioRequested].objProperty.getCoreValue());
		capSettings.fAbortLeftMouse = clsProperty.ToBool(propDescs[ID_AbortLeftMouse].objProperty.getCoreValue());
		capSettings.fAbortRightMouse = clsProperty.ToBool(propDescs[ID_AbortRightMouse].objProperty.getCoreValue());
		capSettings.fLimitEnabled = clsProperty.ToBool(propDescs[ID_LimitEnabled].objProperty.getCoreValue());
		capSettings.wTimeLimit = clsProperty.ToU32(propDescs[ID_TimeLimit].objProperty.getCoreValue());
		capSettings.fMCIControl = clsProperty.ToBool(propDescs[ID_MCIControl].objProperty.getCoreValue());
		capSettings.fStepMCIDevice = clsProperty.ToBool(propDescs[ID_StepMCIDevice].objProperty.getCoreValue());
		capSettings.dwMCIStartTime = clsProperty.ToU32(propDescs[ID_MCIStartTime].objProperty.getCoreValue());
		capSettings.dwMCIStopTime = clsProperty.ToU32(propDescs[ID_MCIStopTime].objProperty.getCoreValue());
		capSettings.fStepCaptureAt2x = clsProperty.ToBool(propDescs[ID_StepCaptureAt2x].objProperty.getCoreValue());
		capSettings.wStepCaptureAverageFrames = clsProperty.ToU32(propDescs[ID_StepCaptureAverageFrames].objProperty.getCoreValue());
		capSettings.dwAudioBufferSize = clsProperty.ToU32(propDescs[ID_AudioBufferSize].objProperty.getCoreValue()); 
		capSettings.AVStreamMaster = clsProperty.ToU32(propDescs[ID_AVStreamMaster].objProperty.getCoreValue());
		base.setSettings ();
	}
		/// <summary>
		/// Per-instance values kept for the host: the parent ID, an optional icon that overrides
		/// the shared DefImg, and the instance ID.
		/// </summary>
		private int nParentID = 0;
		private Image instImg = null;
		private int nID = 0;
		/// <summary>
		/// Slot order 0 to 6 must match EventNames and the indices returned by EventIDtoIndex;
		/// initEvents fills the slots and SetEventObject can replace them.
		/// </summary>
		private IEvent[]	EPevents = new IEvent[eventCount];
		#region event objects
		/// <summary>
		/// Event objects whose handlers initEvents attaches to the window's mouse, key and capture
		/// notifications.
		/// </summary>
		private clsEPMouseEvent	 eMouseDown = new clsEPMouseEvent(clsEvents.enuEventID.MouseDown);
		private clsEPMouseEvent	 eMouseMove = new clsEPMouseEvent(clsEvents.enuEventID.MouseMove);
		private clsEPMouseEvent	 eMouseUp = new clsEPMouseEvent(clsEvents.enuEventID.MouseUp);

		private clsEPKeyEvent	 eKeyDown = new clsEPKeyEvent(clsEvents.enuEventID.KeyDown);
		private clsEPKeyEvent	 eKeyUp = new clsEPKeyEvent(clsEvents.enuEventID.KeyUp);

		/// <summary>
		/// The capture events are created with IDE_CaptureStart and IDE_CaptureEnd, the IDs that
		/// EventIDtoIndex maps to slots 5 and 6.
		/// </summary>
		private clsEPEvent		 eCaptureStart = new clsEPEvent(IDE_CaptureStart);
		private clsEPEvent		 eCaptureEnd = new clsEPEvent(IDE_CaptureEnd);
		#endregion
		private IEPUIDesigner grpOwner = null;
		/// <summary>
		/// bDirty records unsaved design changes and is only set outside run mode. bLoaded holds
		/// back the form-wide z-order refresh in OnPropertyChange until loading has finished.
		/// </summary>
		private bool bDirty = false;
		private bool bLoaded = false;
		/// <summary>
		/// One descriptor per property index, created by initPropertyTypes; each holds the stored
		/// value that OnPropertyChange applies to the window.
		/// </summary>
		private clsPropertyDesc[] propDescs = new clsPropertyDesc[PropertyCount];

	    /// <summary>
	    /// Builds this instance's descriptors and wires its events. The shared tables already exist
	    /// because the static constructor runs before any instance constructor.
	    /// </summary>
	    public WebCam()
		{
			Init();
		}

		/// <summary>
		/// Shared by both constructors, so a deserialized instance has its descriptors and event
		/// slots in place before the serializer loads values into them.
		/// </summary>
		private void Init()
		{
			initPropertyTypes();
			initEvents();
		}


        /// <summary>
        /// Fills the shared event names and descriptions and defines every method with its
        /// parameters. Each parameter is described by setParamDesc and typed by setParameterType,
        /// or by both at once through DefineParameter. The type object also carries the default
        /// value. DO reads the arguments in the same parameter order.
        /// </summary>
        private static void initMethodEventNames()
        {
			EventNames[(int)clsEvents.enuEventID.MouseDown] = "MouseDown";
			EventDescs[(int)clsEvents.enuEventID.MouseDown] = "Mouse key pressed";
			EventNames[(int)clsEvents.enuEventID.MouseMove] = "MouseMove";
			EventDescs[(int)clsEvents.enuEventID.MouseMove] = "Mouse moving";
			EventNames[(int)clsEvents.enuEventID.MouseUp] = "MouseUp";
			EventDescs[(int)clsEvents.enuEventID.MouseUp] = "Mouse key released";
			EventNames[(int)clsEvents.enuEventID.KeyDown] = "KeyDown";
			EventDescs[(int)clsEvents.enuEventID.KeyDown] = "Key pressed";
			EventNames[(int)clsEvents.enuEventID.KeyUp] = "KeyUp";
			EventDescs[(int)clsEvents.enuEventID.KeyUp] = "Key released";
			// The capture events take slots 5 and 6, the same slots EventIDtoIndex returns for
			// IDE_CaptureStart and IDE_CaptureEnd.
			EventNames[5] = "CaptureStart";
			EventDescs[5] = "Occurs when the video capture starts";
			EventNames[6] = "CaptureEnd";
			EventDescs[6] = "Occurs when the video capture ends";
			//
			objMethods[IDM_Move] = new clsMethod("Move", "Move it to a new position.", IDM_Move, 1);
			objMethods[IDM_Move].setParamDesc(0, "Point", "The new location.");
			objMethods[IDM_Move].setParameterType(0, new clsPropPointDesc(0, false, new Point(0,0)));
			//
			objMethods[IDM_Size] = new clsMethod("Size", "Change size.", IDM_Size, 1);
			objMethods[IDM_Size].setParamDesc(0, "Size", "The new size.");
			objMethods[IDM_Size].setParameterType(0, new clsPropSizeDesc(0, false, new Size(100,100)));
			//
			objMethods[IDM_Image] = new clsMethod("ShowImage", "Display image when this performer is not connected to a camera.", IDM_Image, 1);
			objMethods[IDM_Image].setParamDesc(0, "Image", "The image file.");
			objMethods[IDM_Image].setParameterType(0, new clsPropFileDesc(0, false, ""));
			//
			objMethods[IDM_SetProp] = new clsMethodSetProp("Set property", "Change the property of this object", IDM_SetProp, 2);
			objMethods[IDM_SetProp].setParamDesc(0, "Property", "The property to change");
			// The first Set property parameter picks one of this performer's own properties
			// (bRestrictToOwner); the second is a generic descriptor holding the value to assign.
			clsPropPerformerPropDesc prop = new clsPropPerformerPropDesc();
			prop.bRestrictToOwner = true;
			prop.nAttributes = 2;
			prop.bAllowInPlaceEdit = false;
			objMethods[IDM_SetProp].setParameterType(0, prop); 
			objMethods[IDM_SetProp].setParamDesc(1, "Value", "The value to set the property to");
			objMethods[IDM_SetProp].setParameterType(1, new clsPropertyDesc());
			// 
			objMethods[IDM_Print] = new clsMethod("Print", "Print the picture.", IDM_Print, 5);
			objMethods[IDM_Print].setParamDesc(0, "ScaleMode", "Specify the scaling of the printing.");
			objMethods[IDM_Print].setParameterType(0, new clsPropPrintOptionDesc(0, false, enumPrintOption.ScaleCanvasToPage));
			objMethods[IDM_Print].setParamDesc(1, "XScale", "If the ScaleMode is Scale, specify the width scaling of the printing.");
			objMethods[IDM_Print].setParameterType(1, new clsPropertyDesc(1, false, 1.0));
			objMethods[IDM_Print].setParamDesc(2, "YScale", "If the ScaleMode is Scale, specify the height scaling of the printing.");
			objMethods[IDM_Print].setParameterType(2, new clsPropertyDesc(2, false, 1.0));
			objMethods[IDM_Print].setParamDesc(3, "JobName", "Print job name. It will appear on the print job list");
			objMethods[IDM_Print].setParameterType(3, new clsPropertyDesc(3, false, "PrintWindow"));
			objMethods[IDM_Print].setParamDesc(4, "DefaultPrinter", "True: printing using default printer; False: let user select printer.");
			objMethods[IDM_Print].setParameterType(4, new clsPropBoolDesc(4, false, true));
			//								 
			objMethods[IDM_AssignActs] = new clsMethod("AssignActions", "Assign actions to an event.", IDM_AssignActs, 2);
			objMethods[IDM_AssignActs].setParamDesc(0, "Event", "The event to assign the actions to.");
			// Default for the event parameter: event 0 of control 0 on page 0, with the event
			// marked not writable.
			clsEventID	eID = new clsEventID();
			clsPerformer	perf = new clsPerformer();
			perf.ControlID = 0;
			perf.PageID = 0;
			eID.EventID = 0;
			eID.EventOwner = perf;
			clsPropEventDesc defEvent = new clsPropEventDesc(0, false, eID);
			defEvent.bWritableEvent = false;
			objMethods[IDM_AssignActs].setParameterType(0, defEvent);
			objMethods[IDM_AssignActs].setParamDesc(1, "Actions", "The action(s) to be assigned to the event.");
			objMethods[IDM_AssignActs].setParameterType(1, new clsPropActionsDesc(1, false, null));
			//
			objMethods[IDM_CaptureBMP] = new clsMethod("CaptureImage", "Capture camera image and save it to a bitmap file. The ImageFile property determines " +
				"the file name to be used.", IDM_CaptureBMP, 0);
			//
			objMethods[IDM_StartAVI] = new clsMethod("StartCaptureVideo", "Start capturing video to an AVI file. The VideoFile property determines " +
				"the file name to be used.", IDM_StartAVI, 0);
			//
			objMethods[IDM_StopAVI] = new clsMethod("StopCaptureVideo", "Stop video-capturing. The captured video is saved in a file indicated by VideoFile property.", IDM_StopAVI, 0);
			//
			objMethods[IDM_SelectDC] = new clsMethod("SelectVideoDevice", "Select video capturing device.", IDM_SelectDC, 0);
			//
			objMethods[IDM_AVISource] = new clsMethod("VideoSource", "Adjust video source properties.", IDM_AVISource, 0);
			//
			objMethods[IDM_AVIFormat] = new clsMethod("VideoFormat", "Adjust video format.", IDM_AVIFormat, 0);
			//
			objMethods[IDM_Connect] = new clsMethod("Connect", "Connect to a selected video capture device.", IDM_Connect, 0);
			//
			objMethods[IDM_Disconnect] = new clsMethod("Disconnect", "Disconnect to selected video capture device.", IDM_Disconnect, 0);
			//
			objMethods[IDM_BringUp] = new clsMethod("BringToFront", "Bring this control to the front of all other controls.", IDM_BringUp, 0);
			//
			objMethods[IDM_SetSize] = new clsMethod("SetSize", "Set video size.", IDM_SetSize, 2);
			// Defaults of 320 by 240. DO ignores the call unless both values are positive.
			objMethods[IDM_SetSize].DefineParameter(0, "Width", "New video width", new clsPropertyDesc(0, false, 320));
			objMethods[IDM_SetSize].DefineParameter(1, "Height", "New video height", new clsPropertyDesc(1, false, 240));
			//
			objMethods[IDM_Compression] = new clsMethod("VideoCompression", "Displays a dialog box in which the user can select a compressor to use during the capture process. The list of available compressors can vary with the video format selected in the capture driver's Video Format dialog box.", IDM_Compression, 0);
			//
			objMethods[IDM_VideoDisplay] = new clsMethod("VideoDisplay", "Displays a dialog box in which the user can set or adjust the video output. This dialog box might contain controls that affect the hue, contrast, and brightness of the displayed image, as well as key color alignment.", IDM_VideoDisplay, 0);
			//
			objMethods[IDM_VideoFormat] = new clsMethod("VideoFormat", "Displays a dialog box in which the user can select the video format. The Video Format dialog box might be used to select image dimensions, bit depth, and hardware compression options.", IDM_VideoFormat, 0);

			objMethods[IDM_VideoSource] = new clsMethod("VideoSource", "Displays a dialog box in which the user can control the video source. The Video Source dialog box might contain controls that select input sources; alter the hue, contrast, brightness of the image; and modify the video quality before digitizing the images into the frame buffer.", IDM_VideoSource, 0);

			// The single parameter is the target file name; DO resolves it through
			// clsPropFile.GetFilePath before copying the capture file.
			objMethods[IDM_SaveAs] = new clsMethod("SaveFileAs", "Typically, a capture file is preallocated for the largest capture segment anticipated and only a portion of it might be used to capture data. This method copies only the portion of the file containing the capture data. ", IDM_SaveAs, 1);
			objMethods[IDM_SaveAs].setParamDesc(0, "Filename", "The video filename.");
			objMethods[IDM_SaveAs].setParameterType(0, new clsPropFileDesc(0, false, ""));
		}

		 /// <summary>
		 /// Maps an event ID to its slot in EPevents and in the name tables. The five mouse and key
		 /// IDs map to their own enum values. Any other ID has 95 subtracted, so 100 gives 5 and
		 /// 101 gives 6. A result outside 0 to 6 returns -1, which the callers treat as no event;
		 /// for example, 102 gives 7 and returns -1.
		 /// </summary>
		 public static int EventIDtoIndex(int ID)
		{
			int	idx;

			if (ID == (int)clsEvents.enuEventID.MouseDown)
				idx = (int)clsEvents.enuEventID.MouseDown;
			else if (ID == (int)clsEvents.enuEventID.MouseMove)
				idx = (int)clsEvents.enuEventID.MouseMove;
			else if (ID == (int)clsEvents.enuEventID.MouseUp)
				idx = (int)clsEvents.enuEventID.MouseUp;
			else if (ID == (int)clsEvents.enuEventID.KeyDown)
				idx = (int)clsEvents.enuEventID.KeyDown;
			else if (ID == (int)clsEvents.enuEventID.KeyUp)
				idx = (int)clsEvents.enuEventID.KeyUp;
			else
			{
				idx = ID - 95;
				if (idx < 0 || idx >= eventCount)
					idx = -1;
			}

			return idx;
		}

		/// <summary>
		/// Places the seven event objects in their slots and connects them to the window. The
		/// inherited onCaptureStart and onCaptureEnd delegates point at the capture events'
		/// handlers, and the mouse and key handlers are added with += to the standard Control
		/// events, so each call attaches another copy.
		/// </summary>
		private void initEvents()
		{
			EPevents[0] = eMouseDown;
			EPevents[1] = eMouseMove;
			EPevents[2] = eMouseUp;
			EPevents[3] = eKeyDown;
			EPevents[4] = eKeyUp;
			EPevents[5] = eCaptureStart;
			EPevents[6] = eCaptureEnd;

			onCaptureStart = new EventHandler(eCaptureStart.epHandler);
			onCaptureEnd = new EventHandler(eCaptureEnd.epHandler);

			//  assign the mouse event handlers
			MouseDown += new MouseEventHandler(eMouseDown.epMouseHandler);
			MouseMove += new MouseEventHandler(eMouseMove.epMouseHandler);
			MouseUp += new MouseEventHandler(eMouseUp.epMouseHandler);
			//  assign the key event handlers
			KeyDown += new KeyEventHandler(eKeyDown.epKeyHandler);
			KeyUp += new KeyEventHandler(eKeyUp.epKeyHandler);
		}
		#region Iepid Members
		/// <summary>
		/// Replaces an event slot. The index is not checked, so it must be in 0 to 6 or the array
		/// access throws.
		/// </summary>
		public void SetEventObject(int index, IEvent ev)
		{
			EPevents[index] = ev;
		}

		#endregion

		#region IPerformer Members

		public short Version
		{
			get 
			{
				return VERSION;
			}
		}

		public int ParentID
		{
			get
			{
				return nParentID;
			}
			set
			{
				nParentID = value;
			}
		}


		public void OnLanguageChange()
		{
            bool bDummy = false;
            ((IProperties)this).OnPropertyChange(IDM_Connect, null, ref bDummy);
            ((IProperties)this).OnPropertyChange(IDM_Disconnect, null, ref bDummy);
		}

		/// <summary>
		/// Writes the current instance name into the Name descriptor and marks the instance loaded,
		/// after which z-order changes reorder the whole form.
		/// </summary>
		public void setDefault()
		{
			String Name = ((Iepid)this).InstanceName;
			propDescs[ID_Name].objProperty.setProperty(Name);
			bLoaded = true;
		}

		/// <summary>
		/// Replays OnPropertyChange for property indices 1 (Left) through 24 (ZOrder), skipping 12
		/// (Image), so the stored values are applied to the window after loading. bLoaded is still
		/// false during the replay, so the ZOrder step stores the value without asking the form to
		/// reorder. It becomes true only after the loop, and stays false if anything throws, since
		/// the exception is swallowed.
		/// </summary>
		public void OnDeserialize()
		{
            bool bDummy;

			try
			{
                bDummy = false;
                for (int i = ID_Left; i <= ID_ZOrder; i++)
                    if (i != ID_Image)
                        ((IProperties)this).OnPropertyChange(i, null, ref bDummy);
				bLoaded = true;
			}
			catch {}
		}

		/// <summary>
		/// No run data is kept: setRunData ignores its input and getRunData returns null for any
		/// name.
		/// </summary>
		public void setRunData(string dataName, object data)
		{
		}

		public object getRunData(string dataName)
		{
			return null;
		}

		public void OnModeChange(bool bRun)
		{
		}

		/// <summary>
		/// Closes the inherited preview window when the host closes the performer.
		/// </summary>
		public void OnClosing()
		{
			ClosePreviewWindow();
		}

		public void OnRebindData()
		{
		}

		#endregion

		#region IMethods Members

		public IEPUIDesigner GroupOwner
		{
			get
			{
				return grpOwner;
			}
			set
			{
				grpOwner = value;
			}
		}

		public int getMethodCount()
		{
			return MethodCount;
		}

		/// <summary>
		/// Returns the method definition for an index in 0 to 20, or null otherwise. objMethods is
		/// static, so the same objects serve every instance. Each call therefore rebinds owner and
		/// every parameter type to this instance, and refreshes the name and description from the
		/// UI message groups before returning.
		/// </summary>
		public clsMethod getMethod(int index)
		{
			if (index >= 0 && index < MethodCount)
			{
				objMethods[index].owner = this;
				for (int i = 0; i < objMethods[index].ParamCount; i++)
					objMethods[index].getParameterType(i).SetOwner(this);
				objMethods[index].SetDescription(clsAppGlobals.objUIText.GetText(objUIMethod, (ushort)index), 
					clsAppGlobals.objUIText.GetText(objUIMethodDesc, (ushort)index));
				return objMethods[index];
			}
			else
				return null;
		}

		/// <summary>
		/// Only ShowImage gets a custom parameter editor: a file dialog whose chosen path becomes
		/// the first parameter and yields OK. Cancelling that dialog, or any other method, returns
		/// Retry.
		/// </summary>
		public DialogResult SetActionParameters(clsMethod Method, clsAction objAct)
		{
			int		nMethod = objAct.nMethodID;

			if (nMethod == IDM_Image)
			{
				OpenFileDialog	FileCtrl = new OpenFileDialog();

				FileCtrl.Filter = "Images|*.bmp;*.gif;*.jpg";
				FileCtrl.Title = ((Iepid)this).InstanceName;

				if (clsAppGlobals.ShowModule(FileCtrl, null) == DialogResult.OK)
				{
					objAct.methodParams[0].setProperty(FileCtrl.FileName);
					return DialogResult.OK;
				}
			}

			return DialogResult.Retry;
		}

		public void OnSetMethodParameter(clsMethod Method)
		{}

		/// <summary>
		/// Runs one action by switching on its method ID and reading its arguments from
		/// methodParams in the order defined in initMethodEventNames. Any exception that escapes a
		/// case goes to clsAppGlobals.NotifyException rather than to the caller. Move and Size
		/// swallow their own errors, so a value that fails to cast is silently ignored. An unknown
		/// method ID does nothing.
		/// </summary>
		public void DO(clsAction objAction, object sender, EPSTDEventArgs e)
		{
			try
			{
				switch(objAction.nMethodID)
				{
					case IDM_Move:
					{
						try
						{
							Location = (Point)objAction.methodParams[0].getCoreValue();
							Refresh();
						}
						catch {}
						break;
					}	// IDM_Move
					case IDM_Size:
					{
						try
						{
							Size = (Size)objAction.methodParams[0].getCoreValue();
						}
						catch {}
						break;
					}	// IDM_Size
					case IDM_Image:
					{
						// A null or empty file name clears the image. Otherwise the new file is
						// loaded first, and the previous image is disposed only after the
						// assignment succeeds, so a failed load leaves the current image in place.
						String	filename = objAction.methodParams[0].getCoreValue() as String ;

						if (filename != null)
						{
							if (filename.Length > 0)
							{
								try
								{
									Image previous = Image;
									Image = Image.FromFile(clsPropFile.GetFilePath(filename));
									if (previous != null)
										previous.Dispose();
								}
								catch {}
							}
							else
								Image = null;

						}						
						else
							Image = null;
						break;
					}	// IDM_Image
					case IDM_SetProp:
					{
						// Both the parameter object and its value must have the expected types.
						// The property ID and its AdditionalID then pick the target, and the same
						// AdditionalID selects the matching value from the second parameter.
						clsPropPerformerProp	propPerformer = objAction.methodParams[0] as clsPropPerformerProp;
						clsPerformerProp        performerProp = objAction.methodParams[0].getValue() as clsPerformerProp;
						if (performerProp != null && propPerformer != null)
						{
							setProperty(performerProp.PropertyID, performerProp.AdditionalID,
									objAction.methodParams[1].getCoreValue(performerProp.AdditionalID));
						}
						break;
					}	// IDM_SetProp
					case IDM_Print:
						{
							ushort	jobType = 2;
							// The five parameters are converted in definition order: print option,
							// X scale, Y scale, job name and default-printer flag.
							ushort	printOption = (ushort)(enumPrintOption)clsPropPrintOption.ToPrintOption(objAction.methodParams[0].getCoreValue());
							ushort	x_scale = (ushort)clsProperty.ToU16(objAction.methodParams[1].getCoreValue());
							ushort	y_scale = (ushort)clsProperty.ToU16(objAction.methodParams[2].getCoreValue());
							String  job_name = clsProperty.ToString(objAction.methodParams[3].getCoreValue().ToString());
							Boolean bDefault = clsProperty.ToBool(objAction.methodParams[4].getCoreValue());

							// A nonzero result is turned into an exception, which the outer catch
							// reports through NotifyException.
							ushort	nResult = dibapi.DLLPrintWindow(this.Handle, jobType, printOption, x_scale, y_scale, job_name, bDefault);
							if (nResult != 0)
								throw new Exception("printing returned " + nResult.ToString());
						}	// IDM_Print
						break;
					case IDM_AssignActs:
						{
							// Both arguments must be of the expected types. The event is found
							// through getEventByID. The task to attach comes from the global
							// OnLoadEventHandler, called with the negated bIsTask flag and the
							// action ID; nothing happens when that handler is not set.
							clsEventID	EventID = objAction.methodParams[0].getCoreValue() as clsEventID;
							if (EventID != null)
							{
								clsPerformerActions	Actions = objAction.methodParams[1].getCoreValue() as clsPerformerActions;

								if (Actions != null)
								{
									IEvent	ev = ((IPerformer)this).getEventByID(EventID.EventID);
									if (ev != null && clsAppGlobals.OnLoadEventHandler != null)
									{
										clsTask task = clsAppGlobals.OnLoadEventHandler(!Actions.bIsTask, Actions.ActionID);
										ev.getBaseEvent().setTask(task);
									}
								}
							}
						}
						break;
					case IDM_CaptureBMP:
						// The capture path comes from the ImageFile property at call time,
						// resolved through GetFilePath, not from a method argument.
						String	capBmpFile = clsProperty.ToString(propDescs[ID_ImageFile].objProperty.getCoreValue());
						capBmpFile = clsPropFile.GetFilePath(capBmpFile);
						SaveBmp(capBmpFile);
						break;
					case IDM_StartAVI:
						{
							// The video file is set before capture starts, so StartCapture writes
							// to the path currently held in VideoFile.
							String	strFile = clsProperty.ToString(propDescs[ID_VideoFile].objProperty.getCoreValue());
							strFile = clsPropFile.GetFilePath(strFile);
							SetVideoFile(strFile);
							StartCapture();
						}
						break;
					case IDM_StopAVI:
						StopCapture();
						break;
					case IDM_SelectDC:
						// The containing form is passed to SelectDevice; FindForm returns null
						// when the control is not on a form.
						SelectDevice(FindForm());
						break;
					case IDM_AVISource:
						SelectVideoSource();
						break;
					case IDM_AVIFormat:
						SelectVideoFormat();
						break;
					case IDM_Connect:
						OpenPreviewWindow();
						break;
					case IDM_Disconnect:
						ClosePreviewWindow();
						break;
					case IDM_BringUp:
						BringToFront();
						break;
					case IDM_SetSize:
						{
							// Zero or negative sizes are ignored; for example, 320 by 0 leaves the
							// video size unchanged.
							int	width = clsProperty.ToInt(objAction.methodParams[0].getCoreValue());
							int	height = clsProperty.ToInt(objAction.methodParams[1].getCoreValue());

							if (width > 0 && height > 0)
								SetVideoSize(width, height);
						}
						break;
					case IDM_Compression:
						WebCamDlgVideoCompression();
						break;
					case IDM_VideoDisplay:
						WebCamDlgVideoDisplay();
						break;
					case IDM_VideoFormat:
						WebCamDlgVideoFormat();
						break;
					case IDM_VideoSource:
						WebCamDlgVideoSource();
						break;
					case IDM_SaveAs:
						// Unlike CaptureImage, the target name comes from the method argument
						// rather than from a property.
						String	sfile = clsProperty.ToString(objAction.methodParams[0].getCoreValue());
						sfile = clsPropFile.GetFilePath(sfile);
						WebCamSaveFileAs(sfile);
						break;
				}
			}
			catch(Exception ex)
			{
				clsAppGlobals.NotifyException(this, ex);			
			}
		}

		#endregion

		#region IEvents Members

		public int getEventCount()
		{
			return eventCount;
		}

        /// <summary>
        /// Bounds-checked lookup; any index outside the slot array returns null.
        /// </summary>
        public IEvent getEventByIndex(int Index)
		{
			if (Index >= 0 && Index < EPevents.Length)
				return EPevents[Index];
			else
				return null;
		}

        /// <summary>
        /// Converts the ID with EventIDtoIndex first; the -1 it returns for unknown IDs fails the
        /// bounds check and yields null.
        /// </summary>
        public IEvent getEventByID(int eventID)
		{
            int Index = EventIDtoIndex(eventID);
			if (Index >= 0 && Index < EPevents.Length)
				return EPevents[Index];
			else
				return null;
		}

		/// <summary>
		/// Returns the text from the event UI group at the mapped slot, or an empty string when the
		/// ID maps to no slot.
		/// </summary>
		public string getEventNameByID(int eventID)
		{
			int	idx = EventIDtoIndex(eventID);

			if (idx >= 0 && idx < EventNames.Length)
				return clsAppGlobals.objUIText.GetText(objUIEvent, (ushort)idx);
			else
				return "";
		}

		/// <summary>
		/// Same mapping as getEventNameByID, but reads the event description group.
		/// </summary>
		public string getEventDescByID(int eventID)
		{
			int	idx = EventIDtoIndex(eventID);

			if (idx >= 0 && idx < EventDescs.Length)
				return clsAppGlobals.objUIText.GetText(objUIEventDesc, (ushort)idx);
			else
				return "";
		}

		#endregion

		#region Iepid Members

		/// <summary>
		/// The getter reads entry 0 of the type group; the setter changes the static TYPENAME field
		/// shared by every instance.
		/// </summary>
		public string StaticTypeName
		{
			get
			{
				return clsAppGlobals.objUIText.GetText(objUIType, 0);
			}

			set
			{
				TYPENAME = value;
			}
		}

		public string StaticCategory
		{
			get
			{
				return clsAppGlobals.objUIText.GetText(ep.objCtrlTypes, 2);
			}
		}

		public string StaticParentCategory
		{
			get
			{
				return "";
			}
		}

		public string StaticDescription
		{
			get
			{
				return clsAppGlobals.objUIText.GetText(objUIType, 1);
			}

			set
			{
				sDesc = value;
			}
		}

		/// <summary>
		/// Falls back to the shared 16 by 16 bitmap when no instance icon is set.
		/// </summary>
		public Image ImageIcon
		{
			get
			{
				if (instImg != null)
					return instImg;
				else return DefImg;
			}
			set
			{
				instImg = value;
			}
		}


		/// <summary>
		/// A null stored name reads as an empty string. Setting the name marks the performer
		/// changed, which takes effect only outside run mode.
		/// </summary>
		public string InstanceName
		{
			get
			{
				object	prop = propDescs[ID_Name].objProperty.getCoreValue();
				if (prop == null)
					return "";
				else
					return prop.ToString();
			}
			set
			{
				propDescs[ID_Name].objProperty.setProperty(value);
				((IProperties)this).Changed = true;
			}
		}

		public int ID
		{
			get
			{
				return nID;
			}

			set
			{
				nID = value;
			}
		}

		#endregion

		#region UI messages

		/// <summary>
		/// Fills the default English name and description for every property slot from 0 to 46.
		/// Each entry is indexed by its ID, so assignment order does not matter, but a slot left
		/// unset would reach InitUIRes as null.
		/// </summary>
		private static void initPropertyNames()
		{
			PROPNames[ID_Name] = "Name";
			PROPDescs[ID_Name] = "WebCam name";
			PROPNames[ID_Cursor] = "Cursor";
			PROPDescs[ID_Cursor] = "The cursor that appears when the mouse passes over the object";
			PROPNames[ID_Left] = "Left";
            PROPDescs[ID_Left] = "Left side position";
			PROPNames[ID_Top] = "Top";
            PROPDescs[ID_Top] = "Top side position";
			PROPNames[ID_Width] = "Width";
            PROPDescs[ID_Width] = "Width";
			PROPNames[ID_Height] = "Height";
            PROPDescs[ID_Height] = "Height";
			PROPNames[ID_BKcolor] = "BackColor";
            PROPDescs[ID_BKcolor] = "Background color";
			PROPNames[ID_Forecolor] = "ForeColor";
            PROPDescs[ID_Forecolor] = "Fore color";
			PROPNames[ID_Border] = "BorderStyle";
            PROPDescs[ID_Border] = "Border style";
			PROPNames[ID_SizeMode] = "SizeMode";
            PROPDescs[ID_SizeMode] = "Determines image placement and sizing.";
			PROPNames[ID_Image] = "Image";
            PROPDescs[ID_Image] = "Image to be displayed when it is not connected to a camera.";
			PROPNames[ID_BKImage] = "BackgroundImage";
            PROPDescs[ID_BKImage] = "Background image";
			PROPNames[ID_Visible] = "Visible";
            PROPDescs[ID_Visible] = "Determines whether it is visible or hidden";
			PROPNames[ID_Enabled] = "Enabled";
            PROPDescs[ID_Enabled] = "Indicates whether it is enabled.";
			PROPNames[ID_Menu] = "Menu";
            PROPDescs[ID_Menu] = "The context menu associated with it.";
			PROPNames[ID_ImageFile] = "ImageFile";
			PROPDescs[ID_ImageFile] = "The file name and path for saving captured image.";
			PROPNames[ID_VideoFile] = "VideoFile";
			PROPDescs[ID_VideoFile] = "The file name and path for saving captured video.";
			PROPNames[ID_Connect] = "Connect";
			PROPDescs[ID_Connect] = "Gets/sets a value indicating this performer is connected to a camera or not.";
			PROPNames[ID_Device] = "CameraDevice";
			PROPDescs[ID_Device] = "This property indicates the camera to be used.";
			PROPNames[ID_Scale] = "Scale";
			PROPDescs[ID_Scale] = "If this property is True, the camera video is stretched to the size of this performer; " +
				"if this property is False, the video size is not changed.";
			PROPNames[ID_PreviewRate] = "PreviewRate";
			PROPDescs[ID_PreviewRate] = "Rate, in milliseconds, at which new frames are captured and displayed. " +
				"The preview mode uses substantial CPU resources. " +
				"Applications can disable preview or lower the preview rate when another application has the focus.";
            PROPNames[ID_PreviewMode] = "PreviewMode";
			PROPDescs[ID_PreviewMode] = "Indicates the preview mode is enabled or not. The preview mode uses substantial CPU resources. " +
				"Applications can disable preview or lower the preview rate when another application has the focus. ";
			PROPNames[ID_VideoWidth] = "VideoWidth";
			PROPDescs[ID_VideoWidth] = "This is the original video width.";
			PROPNames[ID_VideoHeight] = "VideoHeight";
			PROPDescs[ID_VideoHeight] = "This is the original video height.";
			PROPNames[ID_ZOrder] = "Z-Order";
			PROPDescs[ID_ZOrder] = "Z-position of this control. The control with larger z-order number is on the front" +
				" of other controls with smaller z-order numbers.";
			PROPNames[ID_RequestMicroSecPerFrame] = "RequestMicroSecPerFrame";
			// 66667 microseconds per frame is 1,000,000 / 66667, about 15 frames per second; this
			// matches the default set in initPropertyTypes.
			PROPDescs[ID_RequestMicroSecPerFrame] = "Requested frame rate, in microseconds. The default value is 66667, which corresponds to" +
				" 15 frames per second.";
			PROPNames[ID_MakeUserHitOKToCapture] = "MakeUserHitOKToCapture";
			PROPDescs[ID_MakeUserHitOKToCapture] = "User-initiated capture flag. If this member is TRUE, AVICap displays a dialog box prompting" +
				" the user to initiate capture. The default value is FALSE.";
			PROPNames[ID_PercentDropForError] = "PercentDropForError";
			PROPDescs[ID_PercentDropForError] = "Maximum allowable percentage of dropped frames during capture. Values range from 0 to 100." +
				" The default value is 10.";
			PROPNames[ID_Yield] = "Yield";
			PROPDescs[ID_Yield] = "Yield flag. If this member is TRUE, the capture window spawns a separate background thread" +
				" to perform step and streaming capture. The default value is FALSE.";
			PROPNames[ID_IndexSize] = "IndexSize";
			PROPDescs[ID_IndexSize] = "Maximum number of index entries in an AVI file. Values range from 1800 to 324,000. If set to 0," +
				" a default value of 34,952 (32K frames plus a proportional number of audio buffers) is used." +
				" Each video frame or buffer of waveform-audio data uses one index entry. The value of this entry establishes" +
				" a limit for the number of frames or audio buffers that can be captured.";
			PROPNames[ID_ChunkGranularity] = "ChunkGranularity";
			PROPDescs[ID_ChunkGranularity] = "Logical block size, in bytes, of an AVI file. The value 0 indicates the current sector size is used" +
				" as the granularity.";
			PROPNames[ID_CaptureAudio] = "CaptureAudio";
			PROPDescs[ID_CaptureAudio] = "Capture audio flag. If this member is TRUE, audio is captured during streaming capture. This is the default" +
				" value if audio hardware is installed.";
			PROPNames[ID_NumAudioRequested] = "NumAudioRequested";
			PROPDescs[ID_NumAudioRequested] = "Maximum number of audio buffers to allocate. The maximum number of buffers is 10.";
			PROPNames[ID_AbortLeftMouse] = "AbortLeftMouse";
			PROPDescs[ID_AbortLeftMouse] = "Abort flag for left mouse button. If this member is TRUE, streaming capture stops if the left mouse button" +
				" is pressed. The default value is TRUE.";
			PROPNames[ID_AbortRightMouse] = "AbortRightMouse";
			PROPDescs[ID_AbortRightMouse] = "Abort flag for right mouse button. If this member is TRUE, streaming capture stops if the right mouse button" +
				" is pressed. The default value is TRUE.";
			PROPNames[ID_LimitEnabled] = "LimitEnabled";
			PROPDescs[ID_LimitEnabled] = "Time limit enabled flag. If this member is TRUE, streaming capture stops after the number of seconds in" +
				" TimeLimit property has elapsed. The default value is FALSE.";
			PROPNames[ID_TimeLimit] = "TimeLimit";
			PROPDescs[ID_TimeLimit] = "Time limit for capture, in seconds. This parameter is used only if LimitEnabled property is TRUE.";
			PROPNames[ID_MCIControl] = "MCIControl";
			PROPDescs[ID_MCIControl] = "MCI device capture flag. If this member is TRUE, AVICap controls an MCI-compatible video source during streaming" +
				" capture. MCI-compatible video sources include VCRs and laserdiscs.";
			PROPNames[ID_StepMCIDevice] = "StepMCIDevice";
			PROPDescs[ID_StepMCIDevice] = "MCI device step capture flag. If this member is TRUE, step capture using an MCI device as a video source" +
				" is enabled. If it is FALSE, real-time capture using an MCI device is enabled." +
				" (If MCIControl is FALSE, this member is ignored.)";
			PROPNames[ID_MCIStartTime] = "MCIStartTime";
			PROPDescs[ID_MCIStartTime] = "Starting position, in milliseconds, of the MCI device for the capture sequence." +
				" (If MCIControl is FALSE, this member is ignored.)";
			PROPNames[ID_MCIStopTime] = "MCIStopTime";
			PROPDescs[ID_MCIStopTime] = "Stopping position, in milliseconds, of the MCI device for the capture sequence. When this" +
				" position in the content is reached, capture ends and the MCI device stops. (If MCIControl is FALSE," +
				" this member is ignored.)";
			PROPNames[ID_StepCaptureAt2x] = "StepCaptureAt2x";
			PROPDescs[ID_StepCaptureAt2x] = "Double-resolution step capture flag. If this member is TRUE, the capture hardware captures at twice the specified" +
				" resolution. (The resolution for the height and width is doubled.) Enable this option if the hardware does not support" +
				" hardware-based decimation and you are capturing in the RGB format.";
			PROPNames[ID_StepCaptureAverageFrames] = "StepCaptureAverageFrames";
			PROPDescs[ID_StepCaptureAverageFrames] = "Number of times a frame is sampled when creating a frame based on the average sample. A typical value for the" +
				" number of averages is 5.";
			PROPNames[ID_AudioBufferSize] = "AudioBufferSize";
			PROPDescs[ID_AudioBufferSize] = "Audio buffer size. If the default value of zero is used, the size of each buffer will be the maximum" +
				" of 0.5 seconds of audio or 10K bytes.";
			PROPNames[ID_AVStreamMaster] = "AVStreamMaster";
			PROPDescs[ID_AVStreamMaster] = "Indicates whether the audio stream controls the clock when writing an AVI file. If this member is set to 0," +
				" the audio stream is considered the master stream and the video stream duration is forced to match the audio duration." +
				" If this member is set to 1, the durations of audio and video streams can differ.";
			PROPNames[ID_Capturing] = "Capturing";
			PROPDescs[ID_Capturing] = "Indicates whether the video capturing is in progress.";
			PROPNames[ID_Dock] = "Dock";
			PROPDescs[ID_Dock] = "Specifies the position and manner in which a control is docked.";
		}

		/// <summary>
		/// Creates this instance's descriptor for every property index, with its type and default
		/// value. File descriptors also get a dialog title and filter. VideoWidth and VideoHeight
		/// are read-only because the indexer fills them from the inherited video size.
		/// </summary>
		private void initPropertyTypes()
		{
			propDescs[ID_Name] = new clsPropertyDesc(ID_Name, false, "");
			propDescs[ID_Name].bRuntimeReadOnly = true;
			propDescs[ID_Name].nAttributes = 1;
			propDescs[ID_Cursor] = new clsPropCursorDesc(ID_Cursor, true, new EPCursor());
			propDescs[ID_Left] = new clsPropertyDesc(ID_Left, true, 0);
			propDescs[ID_Top] = new clsPropertyDesc(ID_Top, true, 0);
			propDescs[ID_Width] = new clsPropertyDesc(ID_Width, true, 100);
			propDescs[ID_Height] = new clsPropertyDesc(ID_Height, true, 100);
			propDescs[ID_BKcolor] = new clsEPcolorDesc(ID_BKcolor, true, Color.White);
			propDescs[ID_Forecolor] = new clsEPcolorDesc(ID_Forecolor, true, 0);
			propDescs[ID_Border] = new clsPropBorderStyleDesc(ID_Border, false, BorderStyle.Fixed3D);
			propDescs[ID_SizeMode] = new clsPropSizeModeDesc(ID_SizeMode, false, 0);
			propDescs[ID_Image] = new clsPropFileDesc(ID_Image, false, "");
			((clsPropFileDesc)propDescs[ID_Image]).sTitle = "Select image";
			((clsPropFileDesc)propDescs[ID_Image]).sFilter = "All|*.bmp;*.jpg;*.gif|Bitmap|*.bmp|Jpeg|*.jpg|Gif|*.gif";
			propDescs[ID_BKImage] = new clsPropFileDesc(ID_BKImage, false, "");
			((clsPropFileDesc)propDescs[ID_BKImage]).sTitle = "Select background image";
			((clsPropFileDesc)propDescs[ID_BKImage]).sFilter = "All|*.bmp;*.jpg;*.gif|Bitmap|*.bmp|Jpeg|*.jpg|Gif|*.gif";
			propDescs[ID_Visible] = new clsPropBoolDesc(ID_Visible, true, true);
			propDescs[ID_Enabled] = new clsPropBoolDesc(ID_Enabled, true, true);
			propDescs[ID_Menu] = new clsPropMenuPerformerDesc(ID_Menu, false, null);
			propDescs[ID_ImageFile] = new clsPropFileDesc(ID_ImageFile, false, "c:\\webCam1.bmp");
			((clsPropFileDesc)propDescs[ID_ImageFile]).sTitle	= "Select image file";
			((clsPropFileDesc)propDescs[ID_ImageFile]).sFilter	= "Bitmap|*.bmp;"; 
			propDescs[ID_VideoFile] = new clsPropFileDesc(ID_VideoFile, false, "c:\\webcamCap.avi");
			((clsPropFileDesc)propDescs[ID_VideoFile]).sTitle	= "Select video file";
			((clsPropFileDesc)propDescs[ID_VideoFile]).sFilter	= "Video|*.avi;"; 
			propDescs[ID_Connect] = new clsPropBoolDesc(ID_Connect, false, false);
			propDescs[ID_Device] = new PropWebCamDesc(ID_Device, false, null);
			propDescs[ID_Scale] = new clsPropBoolDesc(ID_Scale, false, false);
			// 66 ms between preview frames is about 15 frames per second (1000 / 66 is about
			// 15.2).
			propDescs[ID_PreviewRate] = new clsPropertyDesc(ID_PreviewRate, false, 66);
			propDescs[ID_PreviewMode] = new clsPropBoolDesc(ID_PreviewMode, false, true);
			propDescs[ID_VideoWidth] = new clsPropertyDesc(ID_VideoWidth, true, 100);
			propDescs[ID_VideoWidth].bReadOnly = true;
			propDescs[ID_VideoWidth].bRuntimeReadOnly = true;
			propDescs[ID_VideoHeight] = new clsPropertyDesc(ID_VideoHeight, true, 100);
			propDescs[ID_VideoHeight].bReadOnly = true;
			propDescs[ID_VideoHeight].bRuntimeReadOnly = true;
			propDescs[ID_ZOrder] = new clsPropertyDesc(ID_ZOrder, false, 0);
			// Capture option defaults; setSettings copies these into the capture settings whenever
			// one of them changes.
			propDescs[ID_RequestMicroSecPerFrame] = new clsPropertyDesc(ID_RequestMicroSecPerFrame, false, 66667);
			propDescs[ID_MakeUserHitOKToCapture] = new clsPropBoolDesc(ID_MakeUserHitOKToCapture, false, false);
			propDescs[ID_PercentDropForError] = new clsPropertyDesc(ID_PercentDropForError, false, 10);
			propDescs[ID_Yield] = new clsPropBoolDesc(ID_Yield, false, false);
			propDescs[ID_IndexSize] = new clsPropertyDesc(ID_IndexSize, false, 34952);
			propDescs[ID_ChunkGranularity] = new clsPropertyDesc(ID_ChunkGranularity, false, 0);
			propDescs[ID_CaptureAudio] = new clsPropBoolDesc(ID_CaptureAudio, false, true);
			propDescs[ID_NumAudioRequested] = new clsPropertyDesc(ID_NumAudioRequested, false, 10);
			propDescs[ID_AbortLeftMouse] = new clsPropBoolDesc(ID_AbortLeftMouse, false, true);
			propDescs[ID_AbortRightMouse] = new clsPropBoolDesc(ID_AbortRightMouse, false, true);
			propDescs[ID_LimitEnabled] = new clsPropBoolDesc(ID_LimitEnabled, false, false);
			propDescs[ID_TimeLimit] = new clsPropertyDesc(ID_TimeLimit, false, 0);
			propDescs[ID_MCIControl] = new clsPropBoolDesc(ID_MCIControl, false, false);
			propDescs[ID_StepMCIDevice] = new clsPropBoolDesc(ID_StepMCIDevice, false, false);
			propDescs[ID_MCIStartTime] = new clsPropertyDesc(ID_MCIStartTime, false, 0);
			propDescs[ID_MCIStopTime] = new clsPropertyDesc(ID_MCIStopTime, false, 0);
			propDescs[ID_StepCaptureAt2x] = new clsPropBoolDesc(ID_StepCaptureAt2x, false, false);
			propDescs[ID_StepCaptureAverageFrames] = new clsPropertyDesc(ID_StepCaptureAverageFrames, false, 0);
			propDescs[ID_AudioBufferSize] = new clsPropertyDesc(ID_AudioBufferSize, false, 0);
			propDescs[ID_AVStreamMaster] = new clsPropertyDesc(ID_AVStreamMaster, false, 0);
			propDescs[ID_Capturing] = new clsPropBoolDesc(ID_Capturing, false, false);
			propDescs[ID_Dock] = new PropDockStyleDesc(ID_Dock, false, DockStyle.None);

			clsProperty.AssignOwner(this);
		}
		#endregion
		#region IProperties Members

		public int Count
		{
			get
			{
				return PropertyCount;
			}
		}

		/// <summary>
		/// Returns the text from the property name group for an index in range, or an empty string
		/// otherwise.
		/// </summary>
		public string GetPropertyName(int index)
		{
			if (index >=0 && index < PROPNames.Length)
				return clsAppGlobals.objUIText.GetText(objUIProperty, (ushort)index);
			else
				return "";
		}

		public string GetPropertyDesc(int index)
		{
			if (index >=0 && index < PROPDescs.Length)
				return clsAppGlobals.objUIText.GetText(objUIPropertyDesc, (ushort)index);
			else
				return "";
		}

		/// <summary>
		/// Returns the descriptor for an index after refreshing its stored value from the live
		/// window for properties the window can change itself: position, size, colors, border,
		/// connection, preview, video size and capture state. Other indices in range return the
		/// descriptor as stored, and indices out of range return null.
		/// </summary>
		public EPControl.clsPropertyDesc this[int index]
		{
			get
			{
				clsPropertyDesc	propDesc = null;

				switch(index)
				{
					case ID_Name:
						propDesc = propDescs[ID_Name];
						break;
					case ID_Left:
						// Position is read back from Location, so a control moved by Move or by
						// docking reports where it actually is.
						propDescs[ID_Left].objProperty.setProperty(Location.X);
						propDesc = propDescs[ID_Left];
						break;
					case ID_Top:
						propDescs[ID_Top].objProperty.setProperty(Location.Y);
						propDesc = propDescs[ID_Top];
						break;
					case ID_Width:
						propDescs[ID_Width].objProperty.setProperty(Width);
						propDesc = propDescs[ID_Width];
						break;
					case ID_Height:
						propDescs[ID_Height].objProperty.setProperty(Height);
						propDesc = propDescs[ID_Height];
						break;
					case ID_BKcolor:
						propDescs[ID_BKcolor].objProperty.setProperty(BackColor);
						propDesc = propDescs[ID_BKcolor];
						break;
					case ID_Forecolor:
						propDescs[ID_Forecolor].objProperty.setProperty(ForeColor);
						propDesc = propDescs[ID_Forecolor];
						break;
					case ID_Border:
						propDescs[ID_Border].objProperty.setProperty(BorderStyle);
						propDesc = propDescs[ID_Border];
						break;
					case ID_SizeMode:
						propDesc = propDescs[ID_SizeMode];
						break;
					case ID_Visible:
						// In run mode the current visibility is copied into the descriptor. In
						// design mode the window is instead forced visible and the descriptor
						// keeps its stored value; Enabled below works the same way.
						if (clsAppGlobals.RunMode)
							propDescs[ID_Visible].objProperty.setProperty(Visible);
						else
							Visible = true;
						propDesc = propDescs[ID_Visible];
						break;
					case ID_Enabled:
						if (clsAppGlobals.RunMode)
							propDescs[ID_Enabled].objProperty.setProperty(Enabled);
						else
							Enabled = true;
						propDesc = propDescs[ID_Enabled];
						break;
					case ID_Connect:
						propDesc = propDescs[index];
						propDesc.objProperty.setProperty(Connected);
						break;
					// Preview values are refreshed only in run mode. OnPropertyChange turns
					// preview off in design mode, so copying the live value back there would
					// overwrite the stored setting.
					case ID_PreviewRate:
						propDesc = propDescs[index];
						if (clsAppGlobals.RunMode)
							propDesc.objProperty.setProperty(previewRate);
						break;
					case ID_PreviewMode:
						propDesc = propDescs[index];
						if (clsAppGlobals.RunMode)
							propDesc.objProperty.setProperty(previewMode);
						break;
					// Lowercase width and height are inherited members, distinct from the
					// control's Width and Height; they fill the read-only VideoWidth and
					// VideoHeight.
					case ID_VideoWidth:
						propDesc = propDescs[index];
						propDesc.objProperty.setProperty(width);
						break;
					case ID_VideoHeight:
						propDesc = propDescs[index];
						propDesc.objProperty.setProperty(height);
						break;
					case ID_Capturing:
						propDesc = propDescs[index];
						propDesc.objProperty.setProperty(Capturing);
						break;
					default:
						if (index >= 0 && index < propDescs.Length)
							propDesc = propDescs[index];
						break;
				}

				return propDesc;
			}
		}

		/// <summary>
		/// Raw descriptor access without the live refresh done by the indexer; returns null for an
		/// index out of range.
		/// </summary>
		public EPControl.clsPropertyDesc GetDescObject(int index)
		{
			if (propDescs != null && index >=0 && index < propDescs.Length)
				return propDescs[index];
			else
				return null;
		}

		/// <summary>
		/// Applies the value already stored in descriptor index to the window. rawData is not read,
		/// so callers must update the descriptor first, as setProperty does. Most cases skip a null
		/// value, and any exception is swallowed, so a bad value never reaches the caller;
		/// OnDeserialize replays many properties through here. Outside run mode, each call that
		/// completes without an exception marks the performer dirty.
		/// </summary>
		public void OnPropertyChange(int index, object rawData, ref bool bReload)
		{
			if (index >= 0 && index < PropertyCount)
			{
				try
				{
					object	prop = propDescs[index].objProperty.getCoreValue();

					switch(index)
					{
						case ID_Name:
							break;
						case ID_Cursor:
							if (prop != null && clsAppGlobals.RunMode)
								this.Cursor = clsPropCursor.ToEPCursor(prop).cur;
							break;
						case ID_Left:
							if (prop == null)
								break;
							Left = clsProperty.ToInt(prop);
							break;
						case ID_Top:
							if (prop == null)
								break;
							Top = clsProperty.ToInt(prop);
							break;
						case ID_Width:
						{
							if (prop == null)
								break;

							// Zero or negative widths are ignored, keeping the current size;
							// heights below are treated the same.
							int	width = clsProperty.ToInt(prop);
							if (width <= 0)
								break;
							Width = width;
							break;
						}
						case ID_Height:
						{
							if (prop == null)
								break;

							int	height = clsProperty.ToInt(prop);
							if (height <= 0)
								break;
							Height = height;
							break;
						}
						case ID_BKcolor:
							if (prop == null)
								break;
							BackColor = clsProperty.ToColor(prop);
							break;
						case ID_Forecolor:
							if (prop == null)
								break;
							ForeColor = clsProperty.ToColor(prop);
							break;
						case ID_Border:
							if (prop == null)
								break;
							BorderStyle = clsPropBorderStyle.ToBorderStyle(prop);
							break;
						case ID_SizeMode:
							if (prop == null)
								break;
						{
							// Extended size modes have no PictureBoxSizeMode counterpart, so they
							// fall back to Normal; other modes are converted directly. Invalidate
							// repaints with the new mode.
							enumPicSizeMode	extMode = clsPropSizeMode.ToExtPictureBoxSizeMode(prop);
							if (clsPropSizeMode.IsExtendedMode(extMode))
								SizeMode = PictureBoxSizeMode.Normal;
							else
								SizeMode = clsPropSizeMode.ToPictureBoxSizeMode(extMode);
							Invalidate();
							break;
						}
						case ID_Image:
						{
							// A null or empty value clears the image. A file that fails to load is
							// ignored and the current image stays.
							String strImage;
							if (prop != null)
								strImage = prop.ToString();
							else
								strImage = "";
							if (strImage.Length == 0)
								Image = null;
							else
							{
								strImage = clsPropFile.GetFilePath(strImage);
								try
								{
									Image = Image.FromFile(strImage);
								}
								catch {}
							}
							break;
						}
						case ID_BKImage:
						{
							if (prop == null)
								break;
							String strImage = prop.ToString();
							if (strImage.Length == 0)
								BackgroundImage = null;
							else
							{
								// Unlike Image, a load failure is reported in a message box, but
								// only in design mode.
								try
								{
									BackgroundImage = Image.FromFile(clsPropFile.GetFilePath(strImage));
								}
								catch(Exception ex)
								{
									if (!(clsAppGlobals.RunMode))
										MessageBox.Show(null, ex.Message, "Invalid image file");
								}
							}
							break;
						}
						// Visible and Enabled are applied only in run mode, so a hidden or
						// disabled setting never hides or disables the control in the designer.
						case ID_Visible:
							if (!(clsAppGlobals.RunMode))
								break;
							if (prop == null)
								break;
							Visible = clsProperty.ToBool(prop);
							break;
						case ID_Enabled:
							if (!(clsAppGlobals.RunMode))
								break;
							if (prop == null)
								break;
							Enabled = clsProperty.ToBool(prop);
							break;
						case ID_Menu:
						{
							IMenu		pMenu = null;
							// A menu performer builds a ContextMenu of the PAGE type. No
							// performer, or one that is not an IMenu, removes the context menu.
							clsPropPerformer prop1 = propDescs[ID_Menu].objProperty as clsPropPerformer;
							if (prop1 != null)
								pMenu = prop1.Performer as IMenu;
							if (pMenu != null)
								ContextMenu = (ContextMenu)(pMenu.CreateMenus(MenuType.PAGE));
							else
								ContextMenu = null;
							Refresh();
							break;
						}
						// No action: ImageFile is read each time CaptureImage runs in DO.
						case ID_ImageFile:
							break;
						case ID_VideoFile:
							if (prop == null)
								break;
							// Unlike ImageFile, the video path is passed to the capture window
							// right away; DO sets it again before each capture start.
							String	videoFileName = prop.ToString();
							videoFileName = clsPropFile.GetFilePath(videoFileName);
							SetVideoFile(videoFileName);
							break;
						case ID_Connect:
							Connected = clsProperty.ToBool(prop);
							break;
						case ID_Device:
							// The descriptor's value is converted to a WebCamDevice and only its
							// DeviceIndex is passed on. In design mode preview is also turned off,
							// matching the PreviewMode case.
							WebCamDevice	wceDevice = PropWebCam.ToWebCamDevice(prop);
							DeviceIndex = wceDevice.DeviceIndex;
							if (!(clsAppGlobals.RunMode))
								PreviewMode = false;
							break;
						case ID_Scale:
							ScaleVideo = clsProperty.ToBool(prop);
							break;
						case ID_PreviewRate:
							PreviewRate = clsProperty.ToInt(prop);
							break;
						case ID_PreviewMode:
							// In design mode preview is always off, whatever the stored value.
							if (clsAppGlobals.RunMode)
								PreviewMode = clsProperty.ToBool(prop);
							else
								PreviewMode = false;
							break;
						case ID_ZOrder:
							ZOrder = clsProperty.ToInt(propDescs[ID_ZOrder].objProperty.getCoreValue());

							// Only after loading does a z-order change ask the containing EPForm
							// to reorder its controls; during OnDeserialize the value is just
							// stored.
							if (bLoaded)
							{
								EPForm	epForm = FindForm() as EPForm;
								if (epForm != null && !epForm.IsDisposed)
									epForm.SetZOrders();
							}
							break;
						case ID_Dock:
							this.Dock = PropDockStyle.ToDockStyle(prop);
							break;
						case ID_IndexSize:
						case ID_ChunkGranularity:
						case ID_CaptureAudio:
						case ID_NumAudioRequested:
						case ID_RequestMicroSecPerFrame:
						case ID_MakeUserHitOKToCapture:
						case ID_PercentDropForError:
						case ID_Yield:
						case ID_AbortLeftMouse:
						case ID_AbortRightMouse:
						case ID_LimitEnabled:
						case ID_TimeLimit:
						case ID_MCIControl:
						case ID_StepMCIDevice:
						case ID_MCIStartTime:
						case ID_MCIStopTime:
						case ID_StepCaptureAt2x:
						case ID_StepCaptureAverageFrames:
						case ID_AudioBufferSize:
						case ID_AVStreamMaster:
							// Any capture option change rebuilds the whole capture settings from
							// the descriptors.
							setSettings();
							break;
					}
					if (!(clsAppGlobals.RunMode))
						bDirty = true;
				}
				catch{}
			}
		}

		/// <summary>
		/// The setter is ignored in run mode, so run-time changes never mark the performer dirty.
		/// </summary>
		public bool Changed
		{
			get
			{
				return bDirty;
			}
			set
			{
				if (!(clsAppGlobals.RunMode))
					bDirty = value;
			}
		}

		/// <summary>
		/// Stores the value, by key for multi-valued properties, and applies it through
		/// OnPropertyChange only when the descriptor accepts it; a rejected value leaves the window
		/// untouched. Indices out of range are ignored.
		/// </summary>
		public void setProperty(int index, object key, object oValue)
		{
			if (index >= 0 && index < propDescs.Length)
			{
				bool	bRes;
				if (propDescs[index].objProperty.IsMultipleValued())
					bRes = propDescs[index].objProperty.setProperty(key, oValue);
				else
					bRes = propDescs[index].objProperty.setProperty(oValue);
				if (bRes)
				{
					bool	bDummy = false;
					((IProperties)this).OnPropertyChange(index, oValue, ref bDummy);
				}
			}
		}

		/// <summary>
		/// Goes through the indexer, so live values such as position and size are refreshed before
		/// reading. Multi-valued properties are read by key. Returns null for an index out of
		/// range.
		/// </summary>
		public object getProperty(int index, object key)
		{
			clsPropertyDesc	obj = ((IProperties)this)[index];

			if (obj != null)
			{
				if (obj.objProperty.IsMultipleValued())
					return obj.objProperty.getCoreValue(key);
				else
					return obj.objProperty.getCoreValue();
			}

			return null;
		}

		#endregion

		#region Serialization
		/// <summary>
		/// Saving is handed to clsPerformerSerializer. The LinkDemand requires the immediate caller
		/// to hold the serialization formatter permission.
		/// </summary>
		[SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			clsPerformerSerializer	perfSerializer= new clsPerformerSerializer(this);
			perfSerializer.Save(info, context);
		}

		/// <summary>
		/// Deserialization constructor: Init runs first, so descriptors and event slots exist
		/// before the serializer loads stored values into them.
		/// </summary>
		protected WebCam(SerializationInfo info, StreamingContext context)
		{
			Init();
			clsPerformerSerializer	perfSerializer= new clsPerformerSerializer(this);
			perfSerializer.Load(info, context);
		}

		#endregion

		#region IUIResource Members

		/// <summary>
		/// Creates the seven UI message groups under CatID and seeds each entry with the default
		/// text from the static tables. The type group has two entries, name and description; the
		/// other groups have one entry per property, event or method, each paired with a
		/// description group. Each group gets its own distinct number and a label, and the getters
		/// later look text up by the same index used in the tables.
		/// </summary>
		private static void InitUIRes()
		{
			objUIType = new clsUIMessages(2, CatID, TYPENAME, 0, TYPENAME);
			objUIType.SetDefault(0, TYPENAME);
			objUIType.SetDefault(1, sDesc);
			objUIProperty = new clsUIMessages(PropertyCount, CatID, TYPENAME, 100, "Properties");
			objUIPropertyDesc = new clsUIMessages(PropertyCount, CatID, TYPENAME, 300, "Property descriptions");
			for (ushort i = 0; i < PropertyCount; i ++)
			{
				objUIProperty.SetDefault(i, PROPNames[i]);
				objUIPropertyDesc.SetDefault(i, PROPDescs[i]);
			}
			objUIEvent = new clsUIMessages((ushort)eventCount, CatID, TYPENAME, 600, "Events");
			objUIEventDesc = new clsUIMessages((ushort)eventCount, CatID, TYPENAME, 800, "Event descriptions");
			for (ushort i = 0; i < eventCount; i ++)
			{
				objUIEvent.SetDefault(i, EventNames[i]);
				objUIEventDesc.SetDefault(i, EventDescs[i]);
			}
			objUIMethod = new clsUIMessages((ushort)MethodCount, CatID, TYPENAME, 1000, "Method");
			objUIMethodDesc = new clsUIMessages((ushort)MethodCount, CatID, TYPENAME, 1200, "Method descriptions");
			for (ushort i = 0; i < MethodCount; i ++)
			{
				// Reads every objMethods slot, so each method ID below MethodCount must have been
				// defined in initMethodEventNames.
				objUIMethod.SetDefault(i, objMethods[i].MethodName);
				objUIMethodDesc.SetDefault(i, objMethods[i].MethodDesc);
			}
		}

		/// <summary>
		/// Returns the seven groups in a fixed order: type, property names, property descriptions,
		/// event names, event descriptions, method names, method descriptions. A new array is built
		/// on each call, but the groups in it are the shared static ones.
		/// </summary>
		public IUIText[] GetUITexts()
		{
			IUIText[]	UITexts = new IUIText[7];

			UITexts[0] = objUIType;
			UITexts[1] = objUIProperty;
			UITexts[2] = objUIPropertyDesc;
			UITexts[3] = objUIEvent;
			UITexts[4] = objUIEventDesc;
			UITexts[5] = objUIMethod;
			UITexts[6] = objUIMethodDesc;

			return UITexts;
		}

		#endregion

		/// <summary>
		/// Stored z-order. OnPropertyChange sets it from the ZOrder descriptor and, once loaded,
		/// asks the form to reorder.
		/// </summary>
		public int ZOrder
		{
			get
			{
				return zorder;
			}
			set
			{
				zorder = value;
			}
		}

		private int zorder = 0;

        #region IControlAttributes Members

        /// <summary>
        /// Names the extra file this control needs when it is distributed.
        /// </summary>
        public string DistributionFiles()
        {
            return "webcamutil.dll";
        }

        #endregion
    }
}
