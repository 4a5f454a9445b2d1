/* Stand-in for the Windows SDK header vfw.h (AVICAP): the structures, messages and capXxx macros
   that webcamutil uses. The messages are handled by the capture window of libavicap32. */
#ifndef STANDIN_VFW_H
#define STANDIN_VFW_H
#include <windows.h>

#define WM_CAP_START WM_USER
#define WM_CAP_SET_CALLBACK_STATUSA (WM_CAP_START + 3)
#define WM_CAP_SET_CALLBACK_YIELD (WM_CAP_START + 4)
#define WM_CAP_DRIVER_CONNECT (WM_CAP_START + 10)
#define WM_CAP_DRIVER_DISCONNECT (WM_CAP_START + 11)
#define WM_CAP_DRIVER_GET_CAPS (WM_CAP_START + 14)
#define WM_CAP_FILE_SET_CAPTURE_FILEA (WM_CAP_START + 20)
#define WM_CAP_FILE_ALLOCATE (WM_CAP_START + 22)
#define WM_CAP_FILE_SAVEASA (WM_CAP_START + 23)
#define WM_CAP_FILE_SET_INFOCHUNK (WM_CAP_START + 24)
#define WM_CAP_EDIT_COPY (WM_CAP_START + 30)
#define WM_CAP_DLG_VIDEOFORMAT (WM_CAP_START + 41)
#define WM_CAP_DLG_VIDEOSOURCE (WM_CAP_START + 42)
#define WM_CAP_DLG_VIDEODISPLAY (WM_CAP_START + 43)
#define WM_CAP_GET_VIDEOFORMAT (WM_CAP_START + 44)
#define WM_CAP_SET_VIDEOFORMAT (WM_CAP_START + 45)
#define WM_CAP_DLG_VIDEOCOMPRESSION (WM_CAP_START + 46)
#define WM_CAP_SET_PREVIEW (WM_CAP_START + 50)
#define WM_CAP_SET_OVERLAY (WM_CAP_START + 51)
#define WM_CAP_SET_PREVIEWRATE (WM_CAP_START + 52)
#define WM_CAP_SET_SCALE (WM_CAP_START + 53)
#define WM_CAP_GET_STATUS (WM_CAP_START + 54)
#define WM_CAP_SEQUENCE (WM_CAP_START + 62)
#define WM_CAP_SET_SEQUENCE_SETUP (WM_CAP_START + 64)
#define WM_CAP_GET_SEQUENCE_SETUP (WM_CAP_START + 65)
#define WM_CAP_STOP (WM_CAP_START + 68)
#define WM_CAP_ABORT (WM_CAP_START + 69)
#define IDS_CAP_BEGIN 300
#define IDS_CAP_END 301

typedef LRESULT (CALLBACK *CAPSTATUSCALLBACK)(HWND hWnd, int nID, LPCSTR lpsz);
typedef LRESULT (CALLBACK *CAPYIELDCALLBACK)(HWND hWnd);

typedef struct {
	DWORD dwRequestMicroSecPerFrame; BOOL fMakeUserHitOKToCapture; UINT wPercentDropForError;
	BOOL fYield; DWORD dwIndexSize; UINT wChunkGranularity; BOOL fUsingDOSMemory;
	UINT wNumVideoRequested; BOOL fCaptureAudio; UINT wNumAudioRequested; UINT vKeyAbort;
	BOOL fAbortLeftMouse; BOOL fAbortRightMouse; BOOL fLimitEnabled; UINT wTimeLimit;
	BOOL fMCIControl; BOOL fStepMCIDevice; DWORD dwMCIStartTime; DWORD dwMCIStopTime;
	BOOL fStepCaptureAt2x; UINT wStepCaptureAverageFrames; DWORD dwAudioBufferSize;
	BOOL fDisableWriteCache; UINT AVStreamMaster;
} CAPTUREPARMS;

typedef struct {
	UINT uiImageWidth, uiImageHeight; BOOL fLiveWindow, fOverlayWindow, fScale; POINT ptScroll;
	BOOL fUsingDefaultPalette, fAudioHardware, fCapFileExists;
	DWORD dwCurrentVideoFrame, dwCurrentVideoFramesDropped, dwCurrentWaveSamples, dwCurrentTimeElapsedMS;
	HPALETTE hPalCurrent; BOOL fCapturingNow; DWORD dwReturn; UINT wNumVideoAllocated, wNumAudioAllocated;
} CAPSTATUS;

typedef struct {
	UINT wDeviceIndex; BOOL fHasOverlay, fHasDlgVideoSource, fHasDlgVideoFormat, fHasDlgVideoDisplay;
	BOOL fCaptureInitialized, fDriverSuppliesPalettes; void *hVideoIn, *hVideoOut, *hVideoExtIn, *hVideoExtOut;
} CAPDRIVERCAPS;

typedef struct { FOURCC fccInfoID; LPVOID lpData; LONG cbData; } CAPINFOCHUNK;

#define capSM(h, m, w, l) (IsWindow(h) ? SendMessage((h), (m), (WPARAM)(w), (LPARAM)(l)) : 0)
#define capSetCallbackOnStatus(h, f) ((BOOL)capSM(h, WM_CAP_SET_CALLBACK_STATUSA, 0, (CAPSTATUSCALLBACK)(f)))
#define capSetCallbackOnYield(h, f) ((BOOL)capSM(h, WM_CAP_SET_CALLBACK_YIELD, 0, (CAPYIELDCALLBACK)(f)))
#define capDriverGetCaps(h, s, n) ((BOOL)capSM(h, WM_CAP_DRIVER_GET_CAPS, n, s))
#define capFileSaveAs(h, name) ((BOOL)capSM(h, WM_CAP_FILE_SAVEASA, 0, (LPCSTR)(name)))
#define capFileSetInfoChunk(h, c) ((BOOL)capSM(h, WM_CAP_FILE_SET_INFOCHUNK, 0, (CAPINFOCHUNK *)(c)))
#define capDlgVideoFormat(h) ((BOOL)capSM(h, WM_CAP_DLG_VIDEOFORMAT, 0, 0))
#define capDlgVideoSource(h) ((BOOL)capSM(h, WM_CAP_DLG_VIDEOSOURCE, 0, 0))
#define capDlgVideoDisplay(h) ((BOOL)capSM(h, WM_CAP_DLG_VIDEODISPLAY, 0, 0))
#define capDlgVideoCompression(h) ((BOOL)capSM(h, WM_CAP_DLG_VIDEOCOMPRESSION, 0, 0))
#define capGetVideoFormat(h, s, n) ((DWORD)capSM(h, WM_CAP_GET_VIDEOFORMAT, n, s))
#define capGetVideoFormatSize(h) ((DWORD)capSM(h, WM_CAP_GET_VIDEOFORMAT, 0, 0))
#define capSetVideoFormat(h, s, n) ((BOOL)capSM(h, WM_CAP_SET_VIDEOFORMAT, n, s))
#define capGetStatus(h, s, n) ((BOOL)capSM(h, WM_CAP_GET_STATUS, n, s))
#define capCaptureGetSetup(h, s, n) ((BOOL)capSM(h, WM_CAP_GET_SEQUENCE_SETUP, n, s))
#define capCaptureSetSetup(h, s, n) ((BOOL)capSM(h, WM_CAP_SET_SEQUENCE_SETUP, n, s))

#endif
