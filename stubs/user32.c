/*
 * A plain stand-in for Windows' user32.dll, for running the library under Mono on Linux.
 * It is not Windows: it answers each function that the library imports from user32 as one screen
 * at 96 dpi with no active window. A posted message is accepted and not delivered, a hook is
 * installed and never fires, a window rectangle is empty, no key is pressed.
 * Built into libuser32.so by Directory.Build.targets, where Mono finds it for DllImport("user32.dll").
 */
#include <stdint.h>
#include <string.h>

typedef struct { int32_t left, top, right, bottom; } RECT;

int EnableWindow(void *hwnd, int enable) { return 0; }
void *GetActiveWindow(void) { return 0; }
void *GetWindow(void *hwnd, unsigned cmd) { return 0; }
int IsWindowVisible(void *hwnd) { return hwnd != 0; }
int IsWindowUnicode(void *hwnd) { return 1; }
void *MonitorFromWindow(void *hwnd, int flags) { return (void *)1; }
int PostMessageW(void *hwnd, int msg, void *wparam, void *lparam) { return 1; }
int PostMessage(void *hwnd, int msg, void *wparam, void *lparam) { return 1; }
int SetWindowPos(void *hwnd, void *after, int x, int y, int cx, int cy, unsigned flags) { return 1; }
intptr_t GetWindowLongW(void *hwnd, int index) { return 0; }
intptr_t GetWindowLongA(void *hwnd, int index) { return 0; }
intptr_t GetWindowLongPtrW(void *hwnd, int index) { return 0; }
intptr_t GetWindowLongPtrA(void *hwnd, int index) { return 0; }
int GetWindowRect(void *hwnd, RECT *rect) { memset(rect, 0, sizeof(RECT)); return hwnd != 0; }
short GetKeyState(int key) { return 0; }
unsigned GetDpiForSystem(void) { return 96; }
unsigned GetDpiForWindow(void *hwnd) { return 96; }
int EnableNonClientDpiScaling(void *hwnd) { return 1; }
void *GetWindowDpiAwarenessContext(void *hwnd) { return 0; }
int GetAwarenessFromDpiAwarenessContext(void *context) { return -1; }
void *SetThreadDpiAwarenessContext(void *context) { return 0; }
void *FindWindowW(const uint16_t *className, const uint16_t *windowName) { return 0; }
void *FindWindow(const uint16_t *className, const uint16_t *windowName) { return 0; }
void *SetWindowsHookExW(int id, void *proc, void *module, int thread) { return (void *)1; }
void *SetWindowsHookEx(int id, void *proc, void *module, int thread) { return (void *)1; }
int UnhookWindowsHookEx(void *hook) { return 1; }
void *CallNextHookEx(void *hook, int code, void *wparam, void *lparam) { return 0; }
void *LoadCursor(void *instance, intptr_t name) { return 0; }
