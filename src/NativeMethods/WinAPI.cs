/*
 * Declares user32 entry points and window constants for other code to call, with a few helpers
 * that hide native quirks. GetWindowLongCheckUnicode chooses among four exports by process bitness
 * and by whether the window is Unicode. GetWindowRect turns the out-parameter call into a return
 * value, and IsKeyPressed reads the key-down bit. GetSystemDpi falls back to the screen's Graphics
 * DPI where DPIAwareAPI.IsSupported reports that GetDpiForSystem is missing.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace ObroVik.NativeMethods
{
    [ComVisible(false)]
    public static class WinAPI
    {
        public const int WM_NCCREATE = 0x0081;
        /// <summary>
        /// Index for GetWindowLongCheckUnicode that reads a window's owner handle.
        /// </summary>
        public const int GWLP_HWNDPARENT = -8;
        /// <summary>
        /// MonitorFromWindow flag that returns the closest monitor instead of none when the window
        /// lies on no monitor.
        /// </summary>
        public const int MONITOR_DEFAULTTONEAREST = 2;

        /// <summary>
        /// Sequential layout keeps the four ints in the native RECT order, so the struct marshals
        /// directly.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;

            /// <summary>
            /// Right is exclusive, so Left 100 and Right 350 give a width of 250.
            /// </summary>
            public int Width() { return Right - Left; }
            public int Height() { return Bottom - Top; }
        }

        /// <summary>
        /// Sequential layout matches the native mouse hook data; Point's two ints marshal as the
        /// native POINT.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct MOUSEHOOKSTRUCT
        {
            public Point pt;
            public IntPtr hwnd;
            public uint wHitTestCode;
            public IntPtr dwExtraInfo;
        }

        [DllImport("user32.dll")]
        public static extern bool EnableWindow(IntPtr hWnd, bool bEnable);

        [DllImport("user32.dll")]
        public static extern IntPtr GetActiveWindow();

        [DllImport("user32.dll")]
        public static extern IntPtr GetWindow(IntPtr hWnd, uint uCmd);

        [DllImport("user32.dll")]
        public static extern bool IsWindowVisible(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern IntPtr MonitorFromWindow(IntPtr hwnd, int dwFlags);

        [DllImport("user32.dll")]
        public static extern bool PostMessage(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);

        [DllImport("user32.dll")]
        private static extern bool IsWindowUnicode(IntPtr hWnd);

        [DllImport("user32.dll", EntryPoint = "GetWindowLongW")]
        private static extern IntPtr GetWindowLongW(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll", EntryPoint = "GetWindowLongA")]
        private static extern IntPtr GetWindowLongA(IntPtr hWnd, int nIndex);

        /// <summary>
        /// In 32-bit user32, GetWindowLongPtr exists only as a header macro and not as an export,
        /// so these two are called only when IntPtr.Size is 8.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetWindowLongPtrW")]
        private static extern IntPtr GetWindowLongPtrW(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll", EntryPoint = "GetWindowLongPtrA")]
        private static extern IntPtr GetWindowLongPtrA(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll", EntryPoint = "GetWindowRect")]
        private static extern bool GetWindowRect(IntPtr hWnd, out RECT lpRect);

        [DllImport("user32.dll")]
        private static extern short GetKeyState(int nVirtKey);

        [DllImport("user32.dll")]
        private static extern uint GetDpiForSystem();

        public static IntPtr GetWindowLongCheckUnicode(IntPtr hWnd, int nIndex)
        {
            // The W or A entry point is matched to how the window was created, so the value comes
            // back in the window's own character set.
            bool unicode = IsWindowUnicode(hWnd);
            if (IntPtr.Size == 8)
                return unicode ? GetWindowLongPtrW(hWnd, nIndex) : GetWindowLongPtrA(hWnd, nIndex);
            return unicode ? GetWindowLongW(hWnd, nIndex) : GetWindowLongA(hWnd, nIndex);
        }

        public static RECT GetWindowRect(IntPtr hWnd)
        {
            RECT rect;
            GetWindowRect(hWnd, out rect);
            return rect;
        }

        public static bool IsKeyPressed(int virtualKey)
        {
            // Only the high-order bit means "down"; the low bit is the toggle state. A held key
            // returns 0x8000 or more as a short, which sign-extends to a negative int that still
            // has bit 0x8000 set. A toggled Caps Lock that is not held returns 1, which gives
            // false.
            return (GetKeyState(virtualKey) & 0x8000) != 0;
        }

        /// <summary>The system DPI; where Windows has no GetDpiForSystem (before 10 1607), that of the screen.</summary>
        public static int GetSystemDpi()
        {
            if (DPIAwareAPI.IsSupported)
                return (int)GetDpiForSystem();
            // A Graphics made from a zero handle measures the screen; disposing it frees the
            // device context, and casting DpiX truncates, so 96.0 becomes 96.
            using (Graphics screen = Graphics.FromHwnd(IntPtr.Zero))
                return (int)screen.DpiX;
        }
    }
}
