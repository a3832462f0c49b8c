using System;
using System.Windows.Forms;
using ObroVik.NativeMethods;

namespace ObroVik.AddIns.ObdelixControls
{
    internal class InnerToolStripDropDown : ToolStripDropDown
    {
        private const int WM_ACTIVATEAPP = 0x001C;
        private int cmdMessage = 1046;
        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            if (m.Msg == WM_ACTIVATEAPP && m.WParam == IntPtr.Zero)
                WinAPI.PostMessage(m.HWnd, cmdMessage, new IntPtr(1), IntPtr.Zero);
            else if (m.Msg == cmdMessage && m.WParam.ToInt32() == 1)
                Close();
        }
    }
}
