using System;
using System.Runtime.InteropServices;

namespace ObroVik.NativeMethods
{
    [ComVisible(false)]
    public static class DPIAwareAPI
    {
        public enum MonitorDPIType
        {
            Effective = 0,
            Angular = 1,
            Raw = 2
        }

        [DllImport("user32.dll")]
        public static extern int GetDpiForWindow(IntPtr hwnd);

        [DllImport("user32.dll")]
        public static extern int GetDpiForSystem();

        [DllImport("user32.dll")]
        public static extern bool EnableNonClientDpiScaling(IntPtr hwnd);

        [DllImport("shcore.dll")]
        public static extern int SetProcessDpiAwareness(int value);

        [DllImport("shcore.dll", EntryPoint = "GetDpiForMonitor")]
        private static extern int GetDpiForMonitor(IntPtr hmonitor, MonitorDPIType dpiType, out uint dpiX, out uint dpiY);

        [DllImport("user32.dll", EntryPoint = "GetWindowDpiAwarenessContext")]
        private static extern IntPtr GetWindowDpiAwarenessContextHandle(IntPtr hwnd);

        [DllImport("user32.dll")]
        private static extern int GetAwarenessFromDpiAwarenessContext(IntPtr value);

        [DllImport("user32.dll")]
        private static extern IntPtr SetThreadDpiAwarenessContext(IntPtr dpiContext);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        /// <summary>True where Windows has per-monitor DPI (Windows 10 1607 and later).</summary>
        public static bool IsSupported
        {
            get
            {
                try
                {
                    GetDpiForSystem();
                    return true;
                }
                catch (EntryPointNotFoundException)
                {
                    return false;
                }
            }
        }

        public static int GetDpiForMonitor(IntPtr hMon, MonitorDPIType dpiType)
        {
            uint dpiX, dpiY;
            if (GetDpiForMonitor(hMon, dpiType, out dpiX, out dpiY) != 0)
                return GetDpiForSystem();
            return (int)dpiX;
        }

        /// <summary>The DPI awareness (DPI_AWARENESS) of the window, -1 where it has none.</summary>
        public static int GetWindowDpiAwarenessContext(IntPtr hwnd)
        {
            IntPtr context = GetWindowDpiAwarenessContextHandle(hwnd);
            return context == IntPtr.Zero ? -1 : GetAwarenessFromDpiAwarenessContext(context);
        }

        /// <summary>Gives this thread the DPI context of the first window of the class (e.g. the host's "XLMAIN").</summary>
        /// <returns>The awareness set, or -1 where it could not be set.</returns>
        public static int SetThreadDPIContext(string ownerWindowClass)
        {
            return SetThreadDPIContext(FindWindow(ownerWindowClass, null));
        }

        /// <summary>Gives this thread the DPI context of the window.</summary>
        /// <returns>The awareness set, or -1 where it could not be set.</returns>
        public static int SetThreadDPIContext(IntPtr hwnd)
        {
            if (hwnd == IntPtr.Zero)
                return -1;
            IntPtr context = GetWindowDpiAwarenessContextHandle(hwnd);
            if (context == IntPtr.Zero || SetThreadDpiAwarenessContext(context) == IntPtr.Zero)
                return -1;
            return GetAwarenessFromDpiAwarenessContext(context);
        }
    }
}
