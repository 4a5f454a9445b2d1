/* Stand-in for Windows' avicap32.dll and a camera's capture driver (libavicap32.so): the capture
   window and its messages, over stand-in devices named by AVICAP_STANDIN_DEVICES (separated by ';',
   else one device). Frames are generated pictures; a sequence capture writes an uncompressed AVI;
   the driver's dialogs are a line on standard error. Not a capture driver. */
#include <vfw.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <unistd.h>
#include <mono/metadata/image.h>
#include <mono/metadata/appdomain.h>
#include <mono/metadata/object.h>
#include <mono/metadata/debug-helpers.h>

#define MAXCAP 64
#define MAXCHUNKS 8
#define MAXDEV 16

typedef struct {
	HWND hWnd;
	int device; /* -1: no driver connected */
	CAPTUREPARMS parms;
	BITMAPINFOHEADER fmt; /* with biSizeImage always that of one frame */
	BOOL preview, overlay, scale, capturing;
	char file[1024];
	CAPINFOCHUNK chunks[MAXCHUNKS];
	int nchunks;
	CAPSTATUSCALLBACK status;
	CAPYIELDCALLBACK yield;
	struct timespec started;
	DWORD frame;
} CAP;

static CAP *caps[MAXCAP];
/* each device's video format: a device keeps it from one capture window to the next */
static BITMAPINFOHEADER formats[MAXDEV];

/* The name of device index into buf; FALSE where there is no such device. */
static BOOL device_name(int index, char *buf, int cb)
{
	const char *list = getenv("AVICAP_STANDIN_DEVICES");
	if (!list || !*list)
		list = "Stand-in camera";
	for (int i = 0;; i++) {
		const char *end = strchr(list, ';');
		int len = end ? (int)(end - list) : (int)strlen(list);
		if (i == index) {
			if (buf)
				snprintf(buf, cb, "%.*s", len, list);
			return TRUE;
		}
		if (!end)
			return FALSE;
		list = end + 1;
	}
}

BOOL capGetDriverDescriptionA(short wDriver, LPSTR lpszName, int cbName, LPSTR lpszVer, int cbVer)
{
	if (!device_name(wDriver, lpszName, cbName))
		return FALSE;
	snprintf(lpszVer, cbVer, "Version 1.0");
	return TRUE;
}

static int stride(const BITMAPINFOHEADER *b)
{
	return (b->biWidth * b->biBitCount + 31) / 32 * 4;
}

static int height(const BITMAPINFOHEADER *b)
{
	return b->biHeight < 0 ? -b->biHeight : b->biHeight;
}

/* Frame n of the device at the current format: a pattern that moves with n and is tinted by the
   device. */
static BYTE *make_frame(CAP *c, DWORD n)
{
	int w = c->fmt.biWidth, h = height(&c->fmt), s = stride(&c->fmt);
	BYTE *p = calloc(s, h);
	for (int y = 0; y < h; y++)
		for (int x = 0; x < w; x++) {
			BYTE *px = p + y * s + x * 3;
			px[0] = (BYTE)(x + n * 8);
			px[1] = (BYTE)(y + c->device * 85);
			px[2] = (BYTE)((x ^ y) + n);
		}
	return p;
}

static void put32(FILE *f, DWORD v)
{
	fwrite(&v, 4, 1, f);
}

static void chunk(FILE *f, const char *id, DWORD size)
{
	fwrite(id, 4, 1, f);
	put32(f, size);
}

static DWORD usPerFrame(CAP *c)
{
	return c->parms.dwRequestMicroSecPerFrame ? c->parms.dwRequestMicroSecPerFrame : 66667;
}

/* RIFF 'AVI ': hdrl (avih, one 'vids' strl), LIST INFO with the info chunks, movi, idx1. The frames
   stay uncompressed; the compressor the format asks for is named as the stream's handler. */
static BOOL write_avi(CAP *c, DWORD frames)
{
	FILE *f = fopen(c->file, "wb");
	if (!f)
		return FALSE;
	DWORD us = usPerFrame(c), w = c->fmt.biWidth, h = height(&c->fmt);
	DWORD frameSize = c->fmt.biSizeImage, info = 4, hdrl = 4 + 64 + 12 + 64 + 48;
	DWORD movi = 4 + frames * (8 + frameSize);
	for (int i = 0; i < c->nchunks; i++)
		info += 8 + ((c->chunks[i].cbData + 1) & ~1);
	chunk(f, "RIFF", 4 + 8 + hdrl + (c->nchunks ? 8 + info : 0) + 8 + movi + 8 + frames * 16);
	fwrite("AVI ", 4, 1, f);
	chunk(f, "LIST", hdrl);
	fwrite("hdrl", 4, 1, f);
	chunk(f, "avih", 56);
	DWORD avih[14] = { us, (DWORD)((uint64_t)frameSize * 1000000 / us), 0, 0x10, frames, 0, 1, frameSize, w, h };
	fwrite(avih, 4, 14, f);
	chunk(f, "LIST", 4 + 64 + 48);
	fwrite("strl", 4, 1, f);
	chunk(f, "strh", 56);
	DWORD strh[14] = { mmioFOURCC('v', 'i', 'd', 's'), c->fmt.biCompression, 0, 0, 0, us, 1000000, 0,
		frames, frameSize, 0xFFFFFFFF, 0, 0, w | (h << 16) };
	fwrite(strh, 4, 14, f);
	chunk(f, "strf", 40);
	BITMAPINFOHEADER fmt = c->fmt;
	fmt.biCompression = BI_RGB;
	fwrite(&fmt, 40, 1, f);
	if (c->nchunks) {
		chunk(f, "LIST", info);
		fwrite("INFO", 4, 1, f);
		for (int i = 0; i < c->nchunks; i++) {
			CAPINFOCHUNK *ic = &c->chunks[i];
			fwrite(&ic->fccInfoID, 4, 1, f);
			put32(f, ic->cbData);
			fwrite(ic->lpData, 1, ic->cbData, f);
			if (ic->cbData & 1)
				fputc(0, f);
		}
	}
	chunk(f, "LIST", movi);
	fwrite("movi", 4, 1, f);
	for (DWORD n = 0; n < frames; n++) {
		BYTE *p = make_frame(c, c->frame++);
		chunk(f, "00db", frameSize);
		fwrite(p, 1, frameSize, f);
		free(p);
		if (c->yield)
			c->yield(c->hWnd);
	}
	chunk(f, "idx1", frames * 16);
	for (DWORD n = 0; n < frames; n++) {
		fwrite("00db", 4, 1, f);
		put32(f, 0x10);
		put32(f, 4 + n * (8 + frameSize));
		put32(f, frameSize);
	}
	return fclose(f) == 0;
}

static void notify(CAP *c, int id, LPCSTR text)
{
	if (c->status)
		c->status(c->hWnd, id, text);
}

static BOOL finish(CAP *c, DWORD frames)
{
	BOOL ok = write_avi(c, frames ? frames : 1);
	c->capturing = FALSE;
	notify(c, IDS_CAP_END, "Capture end");
	return ok;
}

/* Puts the frame on the program's clipboard as a System.Drawing.Bitmap, through Mono's embedding
   API (the mono_ symbols resolve in the running mono). */
static BOOL to_clipboard(CAP *c)
{
	char path[] = "/tmp/avicap32-XXXXXX";
	int fd = mkstemp(path);
	if (fd < 0)
		return FALSE;
	FILE *f = fdopen(fd, "wb");
	DWORD size = c->fmt.biSizeImage;
	BYTE *p = make_frame(c, c->frame++);
	fwrite("BM", 2, 1, f);
	put32(f, 54 + size);
	put32(f, 0);
	put32(f, 54);
	BITMAPINFOHEADER fmt = c->fmt;
	fmt.biCompression = BI_RGB;
	fwrite(&fmt, 40, 1, f);
	fwrite(p, 1, size, f);
	free(p);
	fclose(f);

	BOOL ok = FALSE;
	MonoImage *drawing = mono_image_loaded("System.Drawing"), *forms = mono_image_loaded("System.Windows.Forms");
	MonoMethodDesc *dFrom = mono_method_desc_new("System.Drawing.Image:FromFile(string)", TRUE);
	MonoMethodDesc *dSet = mono_method_desc_new("System.Windows.Forms.Clipboard:SetData(string,object)", TRUE);
	MonoMethod *from = drawing ? mono_method_desc_search_in_image(dFrom, drawing) : NULL;
	MonoMethod *set = forms ? mono_method_desc_search_in_image(dSet, forms) : NULL;
	if (from && set) {
		MonoObject *exc = NULL;
		void *args[2] = { mono_string_new(mono_domain_get(), path), NULL };
		args[1] = mono_runtime_invoke(from, NULL, args, &exc);
		if (!exc) {
			args[0] = mono_string_new(mono_domain_get(), "System.Drawing.Bitmap");
			mono_runtime_invoke(set, NULL, args, &exc);
			ok = exc == NULL;
		}
	}
	mono_method_desc_free(dFrom);
	mono_method_desc_free(dSet);
	unlink(path);
	return ok;
}

static BOOL save_as(CAP *c, LPCSTR name)
{
	FILE *in = fopen(c->file, "rb"), *out = in ? fopen(name, "wb") : NULL;
	char buf[65536];
	size_t n;
	if (out)
		while ((n = fread(buf, 1, sizeof buf, in)) > 0)
			fwrite(buf, 1, n, out);
	if (in)
		fclose(in);
	return out && fclose(out) == 0;
}

static BOOL set_info_chunk(CAP *c, const CAPINFOCHUNK *ic)
{
	int i = 0;
	while (i < c->nchunks && c->chunks[i].fccInfoID != ic->fccInfoID)
		i++;
	if (i == MAXCHUNKS)
		return FALSE;
	if (i == c->nchunks)
		c->nchunks++;
	else
		free(c->chunks[i].lpData);
	c->chunks[i] = *ic;
	c->chunks[i].lpData = malloc(ic->cbData);
	memcpy(c->chunks[i].lpData, ic->lpData, ic->cbData);
	return TRUE;
}

static BOOL dialog(CAP *c, const char *which)
{
	char name[100];
	if (!device_name(c->device, name, sizeof name))
		return FALSE;
	fprintf(stderr, "stand-in camera: the %s dialog of %s\n", which, name);
	return TRUE;
}

static CAP *find(HWND hWnd)
{
	for (int i = 0; i < MAXCAP; i++)
		if (caps[i] && caps[i]->hWnd == hWnd)
			return caps[i];
	return NULL;
}

/* The capture window's procedure. A number in wParam comes from C# as 32 bits: only those are read. */
static LRESULT CALLBACK capWndProc(HWND hWnd, UINT msg, WPARAM wParam, LPARAM lParam)
{
	CAP *c = find(hWnd);
	int w = (int)wParam;
	BOOL connected = c->device >= 0;
	struct timespec now;

	switch (msg) {
	case WM_CAP_DRIVER_CONNECT:
		if (w >= MAXDEV || !device_name(w, NULL, 0))
			return FALSE;
		c->device = w;
		if (formats[w].biSize == 0) {
			formats[w].biSize = sizeof c->fmt;
			formats[w].biWidth = 320;
			formats[w].biHeight = 240;
			formats[w].biPlanes = 1;
			formats[w].biBitCount = 24;
			formats[w].biSizeImage = stride(&formats[w]) * 240;
		}
		c->fmt = formats[w];
		return TRUE;
	case WM_CAP_DRIVER_DISCONNECT:
		c->device = -1;
		c->capturing = FALSE;
		return TRUE;
	case WM_CAP_DRIVER_GET_CAPS:
		if (!connected || (DWORD)w < sizeof(CAPDRIVERCAPS))
			return FALSE;
		memset((void *)lParam, 0, sizeof(CAPDRIVERCAPS));
		((CAPDRIVERCAPS *)lParam)->wDeviceIndex = c->device;
		((CAPDRIVERCAPS *)lParam)->fHasDlgVideoSource = TRUE;
		((CAPDRIVERCAPS *)lParam)->fHasDlgVideoFormat = TRUE;
		((CAPDRIVERCAPS *)lParam)->fHasDlgVideoDisplay = TRUE;
		((CAPDRIVERCAPS *)lParam)->fCaptureInitialized = TRUE;
		return TRUE;
	case WM_CAP_GET_STATUS:
		if ((DWORD)w < sizeof(CAPSTATUS))
			return FALSE;
		memset((void *)lParam, 0, sizeof(CAPSTATUS));
		((CAPSTATUS *)lParam)->uiImageWidth = c->fmt.biWidth;
		((CAPSTATUS *)lParam)->uiImageHeight = height(&c->fmt);
		((CAPSTATUS *)lParam)->fLiveWindow = c->preview;
		((CAPSTATUS *)lParam)->fOverlayWindow = c->overlay;
		((CAPSTATUS *)lParam)->fScale = c->scale;
		((CAPSTATUS *)lParam)->fCapFileExists = c->file[0] && access(c->file, F_OK) == 0;
		((CAPSTATUS *)lParam)->fCapturingNow = c->capturing;
		return TRUE;
	case WM_CAP_GET_SEQUENCE_SETUP:
		memcpy((void *)lParam, &c->parms, (DWORD)w < sizeof c->parms ? (DWORD)w : sizeof c->parms);
		return TRUE;
	case WM_CAP_SET_SEQUENCE_SETUP:
		if (c->capturing)
			return FALSE;
		memcpy(&c->parms, (void *)lParam, (DWORD)w < sizeof c->parms ? (DWORD)w : sizeof c->parms);
		return TRUE;
	case WM_CAP_GET_VIDEOFORMAT:
		if (!connected)
			return 0;
		if (w && lParam)
			memcpy((void *)lParam, &c->fmt, (DWORD)w < sizeof c->fmt ? (DWORD)w : sizeof c->fmt);
		return sizeof c->fmt;
	case WM_CAP_SET_VIDEOFORMAT: {
		const BITMAPINFOHEADER *b = (const BITMAPINFOHEADER *)lParam;
		if (!connected || c->capturing || b->biWidth <= 0 || b->biHeight == 0 || b->biBitCount != 24)
			return FALSE;
		c->fmt = *b;
		c->fmt.biSizeImage = stride(b) * height(b);
		formats[c->device] = c->fmt;
		return TRUE;
	}
	case WM_CAP_SET_PREVIEW:
		c->preview = w != 0;
		return connected;
	case WM_CAP_SET_OVERLAY:
		c->overlay = w != 0;
		return connected;
	case WM_CAP_SET_SCALE:
		c->scale = w != 0;
		return connected;
	case WM_CAP_SET_PREVIEWRATE:
		return connected;
	case WM_CAP_SET_CALLBACK_STATUSA:
		c->status = (CAPSTATUSCALLBACK)lParam;
		return TRUE;
	case WM_CAP_SET_CALLBACK_YIELD:
		c->yield = (CAPYIELDCALLBACK)lParam;
		return TRUE;
	case WM_CAP_FILE_SET_CAPTURE_FILEA:
		if (c->capturing)
			return FALSE;
		snprintf(c->file, sizeof c->file, "%s", (LPCSTR)lParam);
		return TRUE;
	case WM_CAP_FILE_ALLOCATE:
		return c->file[0] && !c->capturing;
	case WM_CAP_FILE_SET_INFOCHUNK:
		return set_info_chunk(c, (const CAPINFOCHUNK *)lParam);
	case WM_CAP_FILE_SAVEASA:
		return !c->capturing && c->file[0] && save_as(c, (LPCSTR)lParam);
	case WM_CAP_SEQUENCE:
		if (!connected || c->capturing || !c->file[0])
			return FALSE;
		c->capturing = TRUE;
		clock_gettime(CLOCK_MONOTONIC, &c->started);
		notify(c, IDS_CAP_BEGIN, "Capture start");
		if (c->parms.fLimitEnabled)
			return finish(c, (DWORD)((uint64_t)c->parms.wTimeLimit * 1000000 / usPerFrame(c)));
		return TRUE;
	case WM_CAP_STOP:
	case WM_CAP_ABORT:
		if (!c->capturing)
			return FALSE;
		clock_gettime(CLOCK_MONOTONIC, &now);
		return finish(c, (DWORD)(((now.tv_sec - c->started.tv_sec) * 1000000LL
			+ (now.tv_nsec - c->started.tv_nsec) / 1000) / usPerFrame(c)));
	case WM_CAP_EDIT_COPY:
		return connected && to_clipboard(c);
	case WM_CAP_DLG_VIDEOFORMAT:
		return dialog(c, "video format");
	case WM_CAP_DLG_VIDEOSOURCE:
		return dialog(c, "video source");
	case WM_CAP_DLG_VIDEODISPLAY:
		return dialog(c, "video display");
	case WM_CAP_DLG_VIDEOCOMPRESSION:
		return dialog(c, "video compression");
	case WM_DESTROY:
		for (int i = 0; i < MAXCAP; i++)
			if (caps[i] == c)
				caps[i] = NULL;
		for (int i = 0; i < c->nchunks; i++)
			free(c->chunks[i].lpData);
		free(c);
		return 0;
	}
	return 0;
}

HWND capCreateCaptureWindowA(LPCSTR lpszWindowName, DWORD dwStyle, int x, int y, int nWidth, short nHeight,
	HWND hWndParent, int nID)
{
	int i = 0;
	while (i < MAXCAP && caps[i])
		i++;
	if (i == MAXCAP)
		return NULL;
	CAP *c = calloc(1, sizeof *c);
	c->device = -1;
	c->parms.dwRequestMicroSecPerFrame = 66667;
	c->parms.wPercentDropForError = 10;
	c->parms.dwIndexSize = 34952;
	c->parms.wNumVideoRequested = 32;
	c->parms.vKeyAbort = 0x1B;
	c->parms.fAbortLeftMouse = c->parms.fAbortRightMouse = TRUE;
	c->hWnd = StandInCreateWindow(capWndProc, hWndParent);
	if (!c->hWnd) {
		free(c);
		return NULL;
	}
	caps[i] = c;
	return c->hWnd;
}
