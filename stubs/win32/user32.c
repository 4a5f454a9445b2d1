/* Stand-in for Windows' user32.dll (libuser32.so): a table of windows, each with its window
   procedure, and the calls the control and webcamutil make on them. Windows of the host program
   (Mono's handles) are not in the table and are never touched. Not a window system. */
#include <windows.h>
#include <string.h>

#define MAXWND 64
#define HANDLE_BASE 0x7E000000u /* above every X resource ID, so no Mono handle is taken for ours */
#define MAXQUEUE 256

typedef struct { int used; WNDPROC proc; HWND parent; } WND;
static WND wnds[MAXWND];
static MSG queue[MAXQUEUE];
static unsigned qhead, qcount;

static WND *find(HWND hWnd)
{
	uintptr_t i = (uintptr_t)hWnd - HANDLE_BASE;
	return (i < MAXWND && wnds[i].used) ? &wnds[i] : NULL;
}

HWND StandInCreateWindow(WNDPROC proc, HWND parent)
{
	for (unsigned i = 0; i < MAXWND; i++)
		if (!wnds[i].used) {
			wnds[i].used = 1;
			wnds[i].proc = proc;
			wnds[i].parent = parent;
			return (HWND)(uintptr_t)(HANDLE_BASE + i);
		}
	return NULL;
}

BOOL IsWindow(HWND hWnd)
{
	return find(hWnd) != NULL;
}

LRESULT SendMessage(HWND hWnd, UINT msg, WPARAM wParam, LPARAM lParam)
{
	WND *w = find(hWnd);
	return w ? w->proc(hWnd, msg, wParam, lParam) : 0;
}

LRESULT SendMessageA(HWND hWnd, UINT msg, WPARAM wParam, LPARAM lParam)
{
	return SendMessage(hWnd, msg, wParam, lParam);
}

BOOL PostMessage(HWND hWnd, UINT msg, WPARAM wParam, LPARAM lParam)
{
	if (!find(hWnd) || qcount == MAXQUEUE)
		return FALSE;
	MSG *m = &queue[(qhead + qcount++) % MAXQUEUE];
	memset(m, 0, sizeof *m);
	m->hwnd = hWnd;
	m->message = msg;
	m->wParam = wParam;
	m->lParam = lParam;
	return TRUE;
}

BOOL PeekMessage(MSG *msg, HWND hWnd, UINT first, UINT last, UINT remove)
{
	if (qcount == 0)
		return FALSE;
	*msg = queue[qhead];
	if (remove & PM_REMOVE) {
		qhead = (qhead + 1) % MAXQUEUE;
		qcount--;
	}
	return TRUE;
}

BOOL TranslateMessage(const MSG *msg)
{
	return FALSE;
}

LRESULT DispatchMessage(const MSG *msg)
{
	return SendMessage(msg->hwnd, msg->message, msg->wParam, msg->lParam);
}

LONG_PTR GetWindowLongPtr(HWND hWnd, int index)
{
	WND *w = find(hWnd);
	return (w && index == GWLP_WNDPROC) ? (LONG_PTR)w->proc : 0;
}

LONG_PTR SetWindowLongPtr(HWND hWnd, int index, LONG_PTR value)
{
	WND *w = find(hWnd);
	if (!w || index != GWLP_WNDPROC)
		return 0;
	LONG_PTR old = (LONG_PTR)w->proc;
	w->proc = (WNDPROC)value;
	return old;
}

LRESULT CallWindowProc(WNDPROC proc, HWND hWnd, UINT msg, WPARAM wParam, LPARAM lParam)
{
	return proc(hWnd, msg, wParam, lParam);
}

BOOL SetWindowPos(HWND hWnd, HWND after, int x, int y, int cx, int cy, UINT flags)
{
	return IsWindow(hWnd);
}

BOOL DestroyWindow(HWND hWnd)
{
	WND *w = find(hWnd);
	if (!w)
		return FALSE;
	w->proc(hWnd, WM_DESTROY, 0, 0);
	w->used = 0;
	return TRUE;
}
