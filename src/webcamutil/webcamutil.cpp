// webcamutil: the native helper of WebCamWnd. Each export works on an AVICAP capture window
// through its messages (the capXxx macros of vfw.h).
#include <windows.h>
#include <vfw.h>
#include <stdlib.h>
#include <string.h>
#include <map>

#define WEBCAMUTIL_API extern "C" __declspec(dllexport)

typedef void (WINAPI *ONSTATUSNOTIFY)(int nMsg);

// the managed status callback of each capture window
static std::map<HWND, ONSTATUSNOTIFY> statusHooks;
// the window procedure and the parent of each capture window whose UI events go to the parent
static std::map<HWND, std::pair<WNDPROC, HWND> > uiHooks;

static LRESULT CALLBACK StatusProc(HWND hWnd, int nID, LPCSTR lpStatusText)
{
	std::map<HWND, ONSTATUSNOTIFY>::iterator it = statusHooks.find(hWnd);
	if (it != statusHooks.end() && it->second != NULL)
		it->second(nID);
	return TRUE;
}

static LRESULT CALLBACK YieldProc(HWND hWnd)
{
	MSG msg;
	while (PeekMessage(&msg, NULL, 0, 0, PM_REMOVE))
	{
		TranslateMessage(&msg);
		DispatchMessage(&msg);
	}
	return TRUE;
}

static LRESULT CALLBACK UIProc(HWND hWnd, UINT msg, WPARAM wParam, LPARAM lParam)
{
	std::pair<WNDPROC, HWND> hook = uiHooks[hWnd];
	if ((msg >= WM_MOUSEFIRST && msg <= WM_MOUSELAST) || (msg >= WM_KEYFIRST && msg <= WM_KEYLAST))
		PostMessage(hook.second, msg, wParam, lParam);
	if (msg == WM_DESTROY)
		uiHooks.erase(hWnd);
	return CallWindowProc(hook.first, hWnd, msg, wParam, lParam);
}

// the current video format; the caller frees it
static BITMAPINFO *GetFormat(HWND hWnd, DWORD *size)
{
	*size = capGetVideoFormatSize(hWnd);
	if (*size == 0)
		return NULL;
	BITMAPINFO *bi = (BITMAPINFO *)calloc(1, *size);
	capGetVideoFormat(hWnd, bi, *size);
	return bi;
}

static CAPDRIVERCAPS GetCaps(HWND hWnd)
{
	CAPDRIVERCAPS caps;
	memset(&caps, 0, sizeof caps);
	capDriverGetCaps(hWnd, &caps, sizeof caps);
	return caps;
}

WEBCAMUTIL_API void WINAPI fnWebCamAllowYield(HWND hWnd)
{
	capSetCallbackOnYield(hWnd, YieldProc);
}

WEBCAMUTIL_API void WINAPI fnWebCamSelectSource(HWND hWnd)
{
	if (GetCaps(hWnd).fHasDlgVideoSource)
		capDlgVideoSource(hWnd);
}

WEBCAMUTIL_API void WINAPI fnWebCamSelectFormat(HWND hWnd)
{
	if (GetCaps(hWnd).fHasDlgVideoFormat)
		capDlgVideoFormat(hWnd);
}

WEBCAMUTIL_API void WINAPI fnWebCamSelectDisplay(HWND hWnd)
{
	if (GetCaps(hWnd).fHasDlgVideoDisplay)
		capDlgVideoDisplay(hWnd);
}

// the text becomes the capture file's IDIT (digitization time) info chunk
WEBCAMUTIL_API void WINAPI fnWebCamAddTime(HWND hWnd, LPCSTR info)
{
	CAPINFOCHUNK chunk;
	chunk.fccInfoID = mmioFOURCC('I', 'D', 'I', 'T');
	chunk.lpData = (LPVOID)info;
	chunk.cbData = (LONG)strlen(info) + 1;
	capFileSetInfoChunk(hWnd, &chunk);
}

WEBCAMUTIL_API void WINAPI fnWebCamGetSize(HWND hWnd, UINT *width, UINT *height)
{
	DWORD size;
	BITMAPINFO *bi = GetFormat(hWnd, &size);
	if (bi == NULL)
		return;
	*width = bi->bmiHeader.biWidth;
	*height = abs(bi->bmiHeader.biHeight);
	free(bi);
}

WEBCAMUTIL_API void WINAPI fnWebCamSetSize(HWND hWnd, int width, int height)
{
	DWORD size;
	BITMAPINFO *bi = GetFormat(hWnd, &size);
	if (bi == NULL)
		return;
	bi->bmiHeader.biWidth = width;
	bi->bmiHeader.biHeight = height;
	bi->bmiHeader.biSizeImage = (width * bi->bmiHeader.biBitCount + 31) / 32 * 4 * height;
	capSetVideoFormat(hWnd, bi, size);
	free(bi);
}

WEBCAMUTIL_API void WINAPI fnWebCamHookUIEvents(HWND hWnd, HWND hWndParent)
{
	if (!IsWindow(hWnd) || uiHooks.count(hWnd))
		return;
	uiHooks[hWnd] = std::make_pair((WNDPROC)GetWindowLongPtr(hWnd, GWLP_WNDPROC), hWndParent);
	SetWindowLongPtr(hWnd, GWLP_WNDPROC, (LONG_PTR)UIProc);
}

WEBCAMUTIL_API void WINAPI fnWebCamGetSettings(HWND hWndC, CAPTUREPARMS *pSettings)
{
	capCaptureGetSetup(hWndC, pSettings, sizeof(CAPTUREPARMS));
}

WEBCAMUTIL_API void WINAPI fnWebCamSetSettings(HWND hWndC, CAPTUREPARMS *pSettings)
{
	capCaptureSetSetup(hWndC, pSettings, sizeof(CAPTUREPARMS));
}

WEBCAMUTIL_API void WINAPI fnWebCamHookStatusEvents(HWND hWnd, ONSTATUSNOTIFY lpfnNotifyStatus)
{
	statusHooks[hWnd] = lpfnNotifyStatus;
	capSetCallbackOnStatus(hWnd, StatusProc);
}

WEBCAMUTIL_API BOOL WINAPI fnWebCamCapturing(HWND hWndC)
{
	CAPSTATUS status;
	memset(&status, 0, sizeof status);
	capGetStatus(hWndC, &status, sizeof status);
	return status.fCapturingNow;
}

WEBCAMUTIL_API void WINAPI fnWebCamDlgVideoCompression(HWND hWndC)
{
	capDlgVideoCompression(hWndC);
}

WEBCAMUTIL_API void WINAPI fnWebCamDlgVideoDisplay(HWND hWndC)
{
	capDlgVideoDisplay(hWndC);
}

WEBCAMUTIL_API void WINAPI fnWebCamDlgVideoFormat(HWND hWndC)
{
	capDlgVideoFormat(hWndC);
}

WEBCAMUTIL_API void WINAPI fnWebCamDlgVideoSource(HWND hWndC)
{
	capDlgVideoSource(hWndC);
}

WEBCAMUTIL_API void WINAPI fnWebCamSaveFileAs(HWND hWnd, LPCSTR lpszFile)
{
	capFileSaveAs(hWnd, lpszFile);
}

// the compressor's four-character code becomes the video format's compression
WEBCAMUTIL_API void WINAPI fnWebCamSetCompressionOptions(HWND hWnd, LPCSTR lpszCompressor)
{
	char fcc[4] = { ' ', ' ', ' ', ' ' };
	DWORD size;
	BITMAPINFO *bi = GetFormat(hWnd, &size);
	if (bi == NULL)
		return;
	for (int i = 0; i < 4 && lpszCompressor[i]; i++)
		fcc[i] = lpszCompressor[i];
	bi->bmiHeader.biCompression = mmioFOURCC(fcc[0], fcc[1], fcc[2], fcc[3]);
	capSetVideoFormat(hWnd, bi, size);
	free(bi);
}
