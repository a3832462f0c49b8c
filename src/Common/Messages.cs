/*
 * Shows modal message boxes through one custom form, with public overloads that fix the icon,
 * buttons, link and HTML options for plain, warning, information, error and question messages.
 * Every overload leads, directly or through other overloads, to the eleven-parameter private show.
 * That method logs the message and swaps a missing, zero-handle or hidden owner for the thread's
 * active window. It also turns off a SelectionManager found on the owner control while the dialog
 * is open. The checkbox state travels by ref, so callers that pass their own variable can read it
 * once the dialog has closed.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing;
using System.Reflection;
using ObroVik.AddIns.Forms;
using ObroVik.NativeMethods;
using System.Diagnostics;

namespace ObroVik.AddIns.Common
{
    /// <summary>
    /// Hidden from COM, so these static helpers are reachable only from .NET code.
    /// </summary>
    [ComVisible(false)]
    public static class Messages
    {
        /// <summary>
        /// Shortest private form: no owner, no form icon, a null checkbox caption and no link. The
        /// local checkValue exists only to satisfy the ref parameter, and its final value is
        /// dropped.
        /// </summary>
        private static DialogResult show(String text, String caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            Boolean checkValue = false;
            return Messages.show(null, text, caption, buttons, icon, null, ref checkValue, false);
        }

        /// <summary>
        /// Like the overload above but keeps the form icon. The nine-argument call resolves to the
        /// owner-plus-icon overload with showLink false.
        /// </summary>
        private static DialogResult show(Icon formIcon, String text, String caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            Boolean checkValue = false;
            return Messages.show(null, formIcon, text, caption, buttons, icon, null, ref checkValue, false);
        }

        /// <summary>
        /// Keeps the caller's owner but passes no form icon. The eight-argument call matches the
        /// checkbox-and-link overload below, not the applyHTML one, because the ref argument sits
        /// in the sixth-from-last position.
        /// </summary>
        private static DialogResult show(IWin32Window owner, String text, String caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            Boolean checkValue = false;
            return Messages.show(owner, text, caption, buttons, icon, null, ref checkValue, false);
        }

        /// <summary>
        /// Owner and form icon with default options. The checkbox result is discarded, as in the
        /// overloads above.
        /// </summary>
        private static DialogResult show(IWin32Window owner, Icon formIcon, String text, String caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            Boolean checkValue = false;
            return Messages.show(owner, formIcon, text, caption, buttons, icon, null, ref checkValue, false);
        }

        /// <summary>
        /// Adds the checkbox and link options with no form icon. closeDialogWhenClickLink and
        /// applyHTML are both fixed to false.
        /// </summary>
        private static DialogResult show(IWin32Window owner, String text, String caption, MessageBoxButtons buttons, MessageBoxIcon icon, String checkCaption, ref Boolean checkValue, Boolean showLink)
        {
            return Messages.show(owner, text, caption, buttons, icon, checkCaption, ref checkValue, showLink, false, false);
        }

        /// <summary>
        /// The same as the previous overload but with a form icon. It forwards to the core with
        /// closeDialogWhenClickLink and applyHTML false.
        /// </summary>
        private static DialogResult show(IWin32Window owner, Icon formIcon, String text, String caption, MessageBoxButtons buttons, MessageBoxIcon icon, String checkCaption, ref Boolean checkValue, Boolean showLink)
        {
            return Messages.show(owner, formIcon, text, caption, buttons, icon, checkCaption, ref checkValue, showLink, false, false);
        }

        /// <summary>
        /// HTML variant without a link. Here applyHTML comes before checkCaption, unlike the other
        /// overloads, so argument order matters when calling it. showLink and
        /// closeDialogWhenClickLink are passed as false.
        /// </summary>
        private static DialogResult show(IWin32Window owner, String text, String caption, MessageBoxButtons buttons, MessageBoxIcon icon, Boolean applyHTML, String checkCaption, ref Boolean checkValue)
        {
            return Messages.show(owner, text, caption, buttons, icon, checkCaption, ref checkValue, false, false, applyHTML);
        }

        /// <summary>
        /// Reaches the core overload with a null form icon, which leaves all other options as
        /// given.
        /// </summary>
        private static DialogResult show(IWin32Window owner, String text, String caption, MessageBoxButtons buttons, MessageBoxIcon icon, String checkCaption, ref Boolean checkValue, Boolean showLink, Boolean closeDialogWhenClickLink, Boolean applyHTML)
        {
            return Messages.show(owner, null, text, caption, buttons, icon, checkCaption, ref checkValue, showLink, closeDialogWhenClickLink, applyHTML);
        }

        /// <summary>
        /// Core of the class, and every public call ends here. It logs, fixes up the owner, pauses
        /// the owner's SelectionManager if one is found, shows the form modally, restores the
        /// manager and returns the form's DialogResult unchanged.
        /// </summary>
        private static DialogResult show(IWin32Window owner, Icon formIcon, String text, String caption, MessageBoxButtons buttons, MessageBoxIcon icon, String checkCaption, ref Boolean checkValue, Boolean showLink, Boolean closeDialogWhenClickLink, Boolean applyHTML)
        {
            // Every message, caption and text included, is written to the trace listeners before
            // anything is shown.
            Trace.WriteLine($"@@@ Messages Caption={caption} Text={text}");

            // Falls back when there is no owner, its handle is zero, or its window is not visible.
            // The short-circuit order means IsWindowVisible is only called on a non-null owner
            // with a non-zero handle.
            if ((owner == null || owner.Handle == IntPtr.Zero) || !WinAPI.IsWindowVisible(owner.Handle))
            {
                // Diagnostics only. With a null owner, the first of these lines logs an empty
                // string.
                Trace.WriteLine((owner != null && !WinAPI.IsWindowVisible(owner.Handle)) ? "@@@ Owner Hidden" : "");
                Trace.WriteLine((owner == null) ? "@@@ Messages owner=null" : "@@@ Messages owner.Handle == IntPtr.Zero");
                // GetActiveWindow returns the active window attached to the calling thread's
                // message queue. That handle can itself be zero when the thread has none, and it
                // is wrapped and passed on as is.
                IntPtr activeWindow = WinAPI.GetActiveWindow();
                owner = new Win32WindowAdapter(activeWindow);
            }

            // obj will hold the owner's SelectionManager if one is found. currentState starts as
            // true but is only read when obj is non-null.
            object obj = null;
            Boolean currentState = true;
            try
            {
                // Control.FromHandle only finds a control for a handle created by Windows Forms in
                // this process. A window from elsewhere, or a zero handle, gives null, and the
                // SelectionManager step is skipped.
                Control control = Control.FromHandle(owner.Handle);
                if (control != null)
                {
                    // Found by name through reflection, so any control type with a public
                    // SelectionManager property qualifies. Any exception during this lookup is
                    // swallowed and leaves obj null, so the dialog is still shown.
                    PropertyInfo property = control.GetType().GetProperty("SelectionManager");
                    if (property != null)
                        obj = control.GetType().InvokeMember("SelectionManager", BindingFlags.GetProperty, null, control, new object[0]);
                }
            }
            catch (Exception)
            {
            }

            // This block sits outside the try, so a SelectionManager without a readable boolean
            // Enabled property would throw out of show.
            if (obj != null)
            {
                // Enabled is switched off only if it was on, so the manager stays disabled for the
                // whole time the modal form is open.
                currentState = (Boolean)obj.GetType().InvokeMember("Enabled", BindingFlags.GetProperty, null, obj, null);
                if (currentState)
                    obj.GetType().InvokeMember("Enabled", BindingFlags.SetProperty, null, obj, new object[] { false });
            }


            // Blocks until the form closes. The default button is always Button1, whatever buttons
            // are chosen. checkValue is handed on by ref, so whatever the form leaves in it
            // reaches the caller.
            DialogResult dialogResult = obdelixMessageBoxForm.Show(owner, formIcon, text, caption, buttons, icon, MessageBoxDefaultButton.Button1, checkCaption, ref checkValue, showLink, closeDialogWhenClickLink, applyHTML);
            // Enabled is restored only when this call turned it off, so a manager that was already
            // off stays off. Example: Enabled is true, it is set to false before the dialog, then
            // set back to currentState, true, after it.
            if (obj != null && currentState)
                obj.GetType().InvokeMember("Enabled", BindingFlags.SetProperty, null, obj, new object[] { currentState });
            return dialogResult;
        }

        /// <summary>
        /// Plain message with OK only and no icon. The null owner is later replaced by the active
        /// window in the core.
        /// </summary>
        public static DialogResult ShowMessage(Icon formIcon, String text, String caption)
        {
            return Messages.ShowMessage(null, formIcon, text, caption);
        }

        /// <summary>
        /// The owner form of the plain message, using MessageBoxIcon.None and OK.
        /// </summary>
        public static DialogResult ShowMessage(IWin32Window owner, Icon formIcon, String text, String caption)
        {
            return Messages.show(owner, formIcon, text, caption, MessageBoxButtons.OK, MessageBoxIcon.None);
        }

        /// <summary>
        /// Warnings use MessageBoxIcon.Exclamation. This overload defaults to OK with no checkbox
        /// caption and a discarded check state.
        /// </summary>
        public static DialogResult ShowWarning(Icon formIcon, String text, String caption)
        {
            Boolean checkValue = false;
            return Messages.ShowWarning(formIcon, text, caption, MessageBoxButtons.OK, null, ref checkValue);
        }

        /// <summary>
        /// The only ShowWarning overload that forwards a showLink flag to the core.
        /// </summary>
        public static DialogResult ShowWarning(Icon formIcon, String text, String caption, Boolean showLink)
        {
            Boolean checkValue = false;
            return Messages.show(null, formIcon, text, caption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, null, ref checkValue, showLink);
        }

        /// <summary>
        /// Caller-chosen buttons, with no owner and no checkbox.
        /// </summary>
        public static DialogResult ShowWarning(Icon formIcon, String text, String caption, MessageBoxButtons buttons)
        {
            Boolean checkValue = false;
            return Messages.ShowWarning(formIcon, text, caption, buttons, null, ref checkValue);
        }

        /// <summary>
        /// Owner-aware warning, defaulting to the OK button.
        /// </summary>
        public static DialogResult ShowWarning(IWin32Window owner, Icon formIcon, String text, String caption)
        {
            Boolean checkValue = false;
            return Messages.ShowWarning(owner, formIcon, text, caption, MessageBoxButtons.OK, null, ref checkValue);
        }

        public static DialogResult ShowWarning(IWin32Window owner, Icon formIcon, String text, String caption, MessageBoxButtons buttons)
        {
            Boolean checkValue = false;
            return Messages.ShowWarning(owner, formIcon, text, caption, buttons, null, ref checkValue);
        }

        /// <summary>
        /// Checkbox warning without an owner. The caller's checkValue is passed through by ref.
        /// </summary>
        public static DialogResult ShowWarning(Icon formIcon, String text, String caption, MessageBoxButtons buttons, String checkCaption, ref Boolean checkValue)
        {
            return Messages.ShowWarning(null, formIcon, text, caption, buttons, checkCaption, ref checkValue);
        }

        /// <summary>
        /// All checkbox and owner variants of ShowWarning end here, with showLink false.
        /// </summary>
        public static DialogResult ShowWarning(IWin32Window owner, Icon formIcon, String text, String caption, MessageBoxButtons buttons, String checkCaption, ref Boolean checkValue)
        {
            return Messages.show(owner, formIcon, text, caption, buttons, MessageBoxIcon.Exclamation, checkCaption, ref checkValue, false);
        }

        /// <summary>
        /// Link warnings differ from ShowWarning only in passing showLink true to the core.
        /// closeDialogWhenClickLink stays false.
        /// </summary>
        public static DialogResult ShowWarningLink(Icon formIcon, String text, String caption)
        {
            Boolean checkValue = false;
            return Messages.ShowWarningLink(formIcon, text, caption, MessageBoxButtons.OK, null, ref checkValue);
        }

        public static DialogResult ShowWarningLink(Icon formIcon, String text, String caption, Boolean showLink)
        {
            Boolean checkValue = false;
            return Messages.ShowWarningLink(formIcon, text, caption, MessageBoxButtons.OK, null, ref checkValue);
        }

        /// <summary>
        /// Caller-chosen buttons, with no owner and no checkbox.
        /// </summary>
        public static DialogResult ShowWarningLink(Icon formIcon, String text, String caption, MessageBoxButtons buttons)
        {
            Boolean checkValue = false;
            return Messages.ShowWarningLink(formIcon, text, caption, buttons, null, ref checkValue);
        }

        public static DialogResult ShowWarningLink(IWin32Window owner, Icon formIcon, String text, String caption)
        {
            Boolean checkValue = false;
            return Messages.ShowWarningLink(owner, formIcon, text, caption, MessageBoxButtons.OK, null, ref checkValue);
        }

        public static DialogResult ShowWarningLink(IWin32Window owner, Icon formIcon, String text, String caption, MessageBoxButtons buttons)
        {
            Boolean checkValue = false;
            return Messages.ShowWarningLink(owner, formIcon, text, caption, buttons, null, ref checkValue);
        }

        /// <summary>
        /// Forwards to the owner-aware overload with a null owner.
        /// </summary>
        public static DialogResult ShowWarningLink(Icon formIcon, String text, String caption, MessageBoxButtons buttons, String checkCaption, ref Boolean checkValue)
        {
            return Messages.ShowWarningLink(null, formIcon, text, caption, buttons, checkCaption, ref checkValue);
        }

        /// <summary>
        /// Every ShowWarningLink overload ends here, which is the only place showLink is set to
        /// true.
        /// </summary>
        public static DialogResult ShowWarningLink(IWin32Window owner, Icon formIcon, String text, String caption, MessageBoxButtons buttons, String checkCaption, ref Boolean checkValue)
        {
            return Messages.show(owner, formIcon, text, caption, buttons, MessageBoxIcon.Exclamation, checkCaption, ref checkValue, true);
        }

        /// <summary>
        /// HTML warnings set applyHTML true and showLink false. This shortest overload defaults
        /// closeDialogWhenClickLink to true.
        /// </summary>
        public static DialogResult ShowWarningHTML(Icon formIcon, String text, String caption)
        {
            Boolean checkValue = false;
            return Messages.ShowWarningHTML(formIcon, text, caption, MessageBoxButtons.OK, null, ref checkValue, true);
        }

        /// <summary>
        /// The caller decides whether clicking a link closes the dialog. The buttons default to OK.
        /// </summary>
        public static DialogResult ShowWarningHTML(Icon formIcon, String text, String caption, Boolean closeDialogWhenClickLink)
        {
            Boolean checkValue = false;
            return Messages.ShowWarningHTML(formIcon, text, caption, MessageBoxButtons.OK, null, ref checkValue, closeDialogWhenClickLink);
        }

        public static DialogResult ShowWarningHTML(Icon formIcon, String text, String caption, MessageBoxButtons buttons, Boolean closeDialogWhenClickLink)
        {
            Boolean checkValue = false;
            return Messages.ShowWarningHTML(formIcon, text, caption, buttons, null, ref checkValue, closeDialogWhenClickLink);
        }

        public static DialogResult ShowWarningHTML(IWin32Window owner, Icon formIcon, String text, String caption, Boolean closeDialogWhenClickLink)
        {
            Boolean checkValue = false;
            return Messages.ShowWarningHTML(owner, formIcon, text, caption, MessageBoxButtons.OK, null, ref checkValue, closeDialogWhenClickLink);
        }

        public static DialogResult ShowWarningHTML(IWin32Window owner, Icon formIcon, String text, String caption, MessageBoxButtons buttons, Boolean closeDialogWhenClickLink)
        {
            Boolean checkValue = false;
            return Messages.ShowWarningHTML(owner, formIcon, text, caption, buttons, null, ref checkValue, closeDialogWhenClickLink);
        }

        /// <summary>
        /// Forwards to the owner-aware HTML overload with a null owner.
        /// </summary>
        public static DialogResult ShowWarningHTML(Icon formIcon, String text, String caption, MessageBoxButtons buttons, String checkCaption, ref Boolean checkValue, Boolean closeDialogWhenClickLink)
        {
            return Messages.ShowWarningHTML(null, formIcon, text, caption, buttons, checkCaption, ref checkValue, closeDialogWhenClickLink);
        }

        /// <summary>
        /// Calls the eleven-parameter core directly, because only that overload takes applyHTML and
        /// closeDialogWhenClickLink together with a form icon.
        /// </summary>
        public static DialogResult ShowWarningHTML(IWin32Window owner, Icon formIcon, String text, String caption, MessageBoxButtons buttons, String checkCaption, ref Boolean checkValue, Boolean closeDialogWhenClickLink)
        {
            return Messages.show(owner, formIcon, text, caption, buttons, MessageBoxIcon.Exclamation, checkCaption, ref checkValue, false, closeDialogWhenClickLink, true);
        }

        /// <summary>
        /// Information messages use MessageBoxIcon.Asterisk, the same enum value as
        /// MessageBoxIcon.Information, with OK only.
        /// </summary>
        public static DialogResult ShowInformation(Icon formIcon, String text, String caption)
        {
            return Messages.show(formIcon, text, caption, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        public static DialogResult ShowInformation(IWin32Window owner, Icon formIcon, String text, String caption)
        {
            return Messages.show(owner, formIcon, text, caption, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        /// <summary>
        /// Information with a checkbox and no owner. The caller's checkValue is passed through by
        /// ref.
        /// </summary>
        public static DialogResult ShowInformation(Icon formIcon, String text, String caption, MessageBoxButtons buttons, String checkCaption, ref Boolean checkValue)
        {
            return Messages.show(null, formIcon, text, caption, buttons, MessageBoxIcon.Asterisk, checkCaption, ref checkValue, false);
        }

        public static DialogResult ShowInformation(IWin32Window owner, Icon formIcon, String text, String caption, MessageBoxButtons buttons, String checkCaption, ref Boolean checkValue)
        {
            return Messages.show(owner, formIcon, text, caption, buttons, MessageBoxIcon.Asterisk, checkCaption, ref checkValue, false);
        }

        /// <summary>
        /// Information with caller-chosen buttons, no owner and no checkbox.
        /// </summary>
        public static DialogResult ShowInformation(Icon formIcon, String text, String caption, MessageBoxButtons buttons)
        {
            return Messages.show(null, formIcon, text, caption, buttons, MessageBoxIcon.Asterisk);
        }

        public static DialogResult ShowInformation(IWin32Window owner, Icon formIcon, String text, String caption, MessageBoxButtons buttons)
        {
            return Messages.show(owner, formIcon, text, caption, buttons, MessageBoxIcon.Asterisk);
        }

        /// <summary>
        /// Link information messages set both showLink and closeDialogWhenClickLink true, unlike
        /// ShowWarningLink, which leaves the latter false.
        /// </summary>
        public static DialogResult ShowInformationLink(Icon formIcon, String text, String caption, MessageBoxButtons buttons)
        {
            return Messages.ShowInformationLink(null, formIcon, text, caption, buttons);
        }

        /// <summary>
        /// No checkbox state is returned here: the local checkValue is discarded.
        /// </summary>
        public static DialogResult ShowInformationLink(IWin32Window owner, Icon formIcon, String text, String caption, MessageBoxButtons buttons)
        {
            Boolean checkValue = false;
            return Messages.show(owner, formIcon, text, caption, buttons, MessageBoxIcon.Asterisk, string.Empty, ref checkValue, true, true, false);
        }

        /// <summary>
        /// The checkbox variant of the link message. The caller's checkValue is forwarded by ref.
        /// </summary>
        public static DialogResult ShowInformationLink(IWin32Window owner, Icon formIcon, String text, String caption, MessageBoxButtons buttons, String checkCaption, ref Boolean checkValue)
        {
            return Messages.show(owner, formIcon, text, caption, buttons, MessageBoxIcon.Asterisk, checkCaption, ref checkValue, true, true, false);
        }

        /// <summary>
        /// Check state without a caption: checkCaption is passed as null.
        /// </summary>
        public static DialogResult ShowInformationLink(Icon formIcon, String text, String caption, MessageBoxButtons buttons, ref Boolean checkValue)
        {
            return Messages.ShowInformationLink(formIcon, text, caption, buttons, null, ref checkValue);
        }

        public static DialogResult ShowInformationLink(Icon formIcon, String text, String caption, MessageBoxButtons buttons, String checkCaption, ref Boolean checkValue)
        {
            return Messages.ShowInformationLink(null, formIcon, text, caption, buttons, checkCaption, ref checkValue);
        }

        /// <summary>
        /// HTML information, with the same defaults as ShowWarningHTML but the Asterisk icon.
        /// </summary>
        public static DialogResult ShowInformationHTML(Icon formIcon, String text, String caption)
        {
            Boolean checkValue = false;
            return Messages.ShowInformationHTML(formIcon, text, caption, MessageBoxButtons.OK, null, ref checkValue, true);
        }

        public static DialogResult ShowInformationHTML(Icon formIcon, String text, String caption, Boolean closeDialogWhenClickLink)
        {
            Boolean checkValue = false;
            return Messages.ShowInformationHTML(formIcon, text, caption, MessageBoxButtons.OK, null, ref checkValue, closeDialogWhenClickLink);
        }

        public static DialogResult ShowInformationHTML(Icon formIcon, String text, String caption, MessageBoxButtons buttons, Boolean closeDialogWhenClickLink)
        {
            Boolean checkValue = false;
            return Messages.ShowInformationHTML(formIcon, text, caption, buttons, null, ref checkValue, closeDialogWhenClickLink);
        }

        public static DialogResult ShowInformationHTML(IWin32Window owner, Icon formIcon, String text, String caption, Boolean closeDialogWhenClickLink)
        {
            Boolean checkValue = false;
            return Messages.ShowInformationHTML(owner, formIcon, text, caption, MessageBoxButtons.OK, null, ref checkValue, closeDialogWhenClickLink);
        }

        public static DialogResult ShowInformationHTML(IWin32Window owner, Icon formIcon, String text, String caption, MessageBoxButtons buttons, Boolean closeDialogWhenClickLink)
        {
            Boolean checkValue = false;
            return Messages.ShowInformationHTML(owner, formIcon, text, caption, buttons, null, ref checkValue, closeDialogWhenClickLink);
        }

        /// <summary>
        /// Forwards to the owner-aware HTML overload with a null owner.
        /// </summary>
        public static DialogResult ShowInformationHTML(Icon formIcon, String text, String caption, MessageBoxButtons buttons, String checkCaption, ref Boolean checkValue, Boolean closeDialogWhenClickLink)
        {
            return Messages.ShowInformationHTML(null, formIcon, text, caption, buttons, checkCaption, ref checkValue, closeDialogWhenClickLink);
        }

        /// <summary>
        /// All ShowInformationHTML overloads end here, with applyHTML true and showLink false.
        /// </summary>
        public static DialogResult ShowInformationHTML(IWin32Window owner, Icon formIcon, String text, String caption, MessageBoxButtons buttons, String checkCaption, ref Boolean checkValue, Boolean closeDialogWhenClickLink)
        {
            return Messages.show(owner, formIcon, text, caption, buttons, MessageBoxIcon.Asterisk, checkCaption, ref checkValue, false, closeDialogWhenClickLink, true);
        }

        /// <summary>
        /// Errors use MessageBoxIcon.Hand, the same value as MessageBoxIcon.Error, with OK only.
        /// </summary>
        public static DialogResult ShowError(Icon formIcon, String text, String caption)
        {
            return Messages.ShowError(null, formIcon, text, caption);
        }

        public static DialogResult ShowError(IWin32Window owner, Icon formIcon, String text, String caption)
        {
            return Messages.show(owner, formIcon, text, caption, MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }

        /// <summary>
        /// Questions default to Yes and No when no buttons are given.
        /// </summary>
        public static DialogResult ShowQuestion(Icon formIcon, String text, String caption)
        {
            return Messages.ShowQuestion(null, formIcon, text, caption);
        }

        /// <summary>
        /// A question with caller-chosen buttons and no owner.
        /// </summary>
        public static DialogResult ShowQuestion(Icon formIcon, String text, String caption, MessageBoxButtons buttons)
        {
            return Messages.show(null, formIcon, text, caption, buttons, MessageBoxIcon.Question);
        }

        public static DialogResult ShowQuestion(IWin32Window owner, Icon formIcon, String text, String caption, MessageBoxButtons buttons)
        {
            return Messages.show(owner, formIcon, text, caption, buttons, MessageBoxIcon.Question);
        }

        /// <summary>
        /// The owner-aware question, defaulting to Yes and No.
        /// </summary>
        public static DialogResult ShowQuestion(IWin32Window owner, Icon formIcon, String text, String caption)
        {
            return Messages.show(owner, formIcon, text, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
        }

        /// <summary>
        /// A Yes/No question with a checkbox. The caller's checkValue is forwarded by ref, so its
        /// final state can be read once the dialog has closed.
        /// </summary>
        public static DialogResult ShowQuestion(Icon formIcon, String text, String caption, String checkCaption, ref Boolean checkValue)
        {
            return Messages.show(null, formIcon, text, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question, checkCaption, ref checkValue, false);
        }

        public static DialogResult ShowQuestion(Icon formIcon, String text, String caption, MessageBoxButtons buttons, String checkCaption, ref Boolean checkValue)
        {
            return Messages.show(null, formIcon, text, caption, buttons, MessageBoxIcon.Question, checkCaption, ref checkValue, false);
        }
    }
}
