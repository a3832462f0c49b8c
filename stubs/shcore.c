/*
 * A plain stand-in for Windows' shcore.dll, for running the library under Mono on Linux.
 * It is not Windows: one monitor at 96 dpi; the process DPI awareness is accepted and changes nothing.
 * Built into libshcore.so by Directory.Build.targets, where Mono finds it for DllImport("shcore.dll").
 */
int GetDpiForMonitor(void *monitor, int type, unsigned *dpiX, unsigned *dpiY) { *dpiX = *dpiY = 96; return 0; }
int SetProcessDpiAwareness(int value) { return 0; }
