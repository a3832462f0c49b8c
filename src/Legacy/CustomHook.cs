using System;
using System.Runtime.InteropServices;

namespace ObroVik.AddIns.Legacy
{
    public delegate int HookCallbackEventHandler(IntPtr wParam, IntPtr lParam, ref bool handled);

    /// <summary>A Windows hook of the given type (e.g. 7, WH_MOUSE) on this thread, raising OnCallback until it is disposed.</summary>
    [ComVisible(false)]
    public class CustomHook : IDisposable
    {
        private delegate IntPtr HookProc(int nCode, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        private static extern IntPtr SetWindowsHookEx(int idHook, HookProc lpfn, IntPtr hMod, int dwThreadId);

        [DllImport("user32.dll")]
        private static extern bool UnhookWindowsHookEx(IntPtr hhk);

        [DllImport("user32.dll")]
        private static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);

        private readonly HookProc hookProc;
        private IntPtr hook;

        public event HookCallbackEventHandler OnCallback;

        public CustomHook(int hookType)
        {
            hookProc = Callback;
#pragma warning disable 618
            hook = SetWindowsHookEx(hookType, hookProc, IntPtr.Zero, AppDomain.GetCurrentThreadId());
#pragma warning restore 618
        }

        private IntPtr Callback(int nCode, IntPtr wParam, IntPtr lParam)
        {
            bool handled = false;
            if (nCode >= 0 && OnCallback != null)
            {
                int result = OnCallback(wParam, lParam, ref handled);
                if (handled)
                    return new IntPtr(result);
            }
            return CallNextHookEx(hook, nCode, wParam, lParam);
        }

        public void Dispose()
        {
            if (hook != IntPtr.Zero)
            {
                UnhookWindowsHookEx(hook);
                hook = IntPtr.Zero;
            }
        }
    }
}
