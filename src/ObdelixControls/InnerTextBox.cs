/*
 * Offers each key-down and key-up message to a KeyMessage subscriber before normal preprocessing.
 * When the handler returns true, base preprocessing is skipped.
 */
using System.Windows.Forms;
using ObroVik.NativeMethods;

namespace ObroVik.AddIns.ObdelixControls
{
    internal class InnerTextBox : TextBox
    {
        private const int WM_KEYDOWN = 0x0100;
        private const int WM_KEYUP = 0x0101;
        public event KeyMessageHandler KeyMessage = null;
        public override bool PreProcessMessage(ref Message msg)
        {
            return ((msg.Msg == WM_KEYDOWN || msg.Msg == WM_KEYUP) && KeyMessage != null ? KeyMessage(ref msg) : false) || base.PreProcessMessage(ref msg);
        }
    }
}
