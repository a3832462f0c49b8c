using System;
using System.Reflection;
using System.Windows.Forms;
using ObroVik.NativeMethods;

namespace ObroVik.AddIns.ObdelixControls
{
    internal class InnerToolStripDropDown : ToolStripDropDown
    {
        private const int WM_ACTIVATEAPP = 0x001C;
        /// <summary>
        /// A message id this window posts to itself.
        /// </summary>
        private int cmdMessage = 1046;
        protected override void OnOpened(EventArgs e)
        {
            // Mono hands every key to a shown drop-down and drops those it leaves: give them back to the focused control, as Windows does.
            PropertyInfo keyboardCapture = typeof(Application).GetProperty("KeyboardCapture", BindingFlags.Static | BindingFlags.NonPublic);
            // Capture is cleared only when it belongs to this drop-down. The lookup is null on
            // runtimes without the property.
            if (keyboardCapture != null && keyboardCapture.GetValue(null, null) == this)
                keyboardCapture.SetValue(null, null, null);
            base.OnOpened(e);
        }
        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            // When the application loses activation, a close request is posted instead of closing
            // here, so Close runs after the current message has been handled. The wParam of 1
            // matches the value posted.
            if (m.Msg == WM_ACTIVATEAPP && m.WParam == IntPtr.Zero)
                WinAPI.PostMessage(m.HWnd, cmdMessage, new IntPtr(1), IntPtr.Zero);
            else if (m.Msg == cmdMessage && m.WParam.ToInt32() == 1)
                Close();
        }
    }
}
