using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ObroVik.AddIns.Tests
{
    // Drives WinForms under Xvfb as a user would: a shown form, real input through the controls' own handlers.
    static class Ui
    {
        public static Form Show(params Control[] controls)
        {
            var form = new Form() { Width = 600, Height = 400 };
            int top = 0;
            foreach (Control control in controls)
            {
                control.Top = top;
                // Controls are stacked top to bottom with a 4-pixel gap.
                top += control.Height + 4;
                form.Controls.Add(control);
            }
            form.Show();
            // Lets the form finish showing and laying out before the test works on its controls.
            Application.DoEvents();
            return form;
        }

        // Calls a control's own (protected) input handler, e.g. OnMouseDown, as WinForms does for real input.
        public static object Call(object target, string method, params object[] args)
        {
            // Picks the first method with that name and parameter count; argument types are not
            // compared.
            MethodInfo info = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .First(m => m.Name == method && m.GetParameters().Length == args.Length);
            return info.Invoke(target, args);
        }

        public static T Field<T>(object target, string name)
        {
            // GetField does not return private fields of base types, so each type up the chain is
            // asked in turn.
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (field != null)
                    return (T)field.GetValue(target);
            }
            throw new MissingFieldException(name);
        }

        // What the control paints, as the screen would show it.
        public static System.Drawing.Bitmap Paint(Control control)
        {
            var bitmap = new System.Drawing.Bitmap(control.Width, control.Height);
            control.DrawToBitmap(bitmap, new System.Drawing.Rectangle(0, 0, control.Width, control.Height));
            return bitmap;
        }

        // Runs the form in a real message loop, as a program does, and takes the steps in turn, 500 ms after each other.
        public static void Run(Form form, params Action[] steps)
        {
            // A fixed position at the screen origin keeps the screen points sent to xdotool
            // predictable.
            form.StartPosition = FormStartPosition.Manual;
            form.Location = System.Drawing.Point.Empty;
            Exception failure = null;
            int next = 0;
            var timer = new Timer() { Interval = 500 };
            timer.Tick += (sender, e) =>
            {
                // Stopped while a step runs, so the 500 ms count from the end of one step to the
                // start of the next.
                timer.Stop();
                // After the last step or the first failure the form closes, which ends ShowDialog.
                if (failure != null || next == steps.Length)
                {
                    form.Close();
                    return;
                }
                try
                {
                    steps[next++]();
                }
                catch (Exception ex)
                {
                    failure = ex;
                }
                timer.Start();
            };
            // Exceptions thrown inside the message loop come here; only the first is kept.
            System.Threading.ThreadExceptionEventHandler thrown = (sender, e) => failure = failure ?? e.Exception;
            Application.ThreadException += thrown;
            // Steps start only once the form is on screen.
            form.Shown += (sender, e) => timer.Start();
            try
            {
                form.ShowDialog();
            }
            finally
            {
                Application.ThreadException -= thrown;
                timer.Dispose();
            }
            if (failure != null)
                throw new Exception("A step failed", failure);
        }

        // Real input from the X server (xdotool): the mouse at a point of the control, clicked with the button, or keys.
        public static void Mouse(Control control, int x, int y, int button = 0)
        {
            System.Drawing.Point point = control.PointToScreen(new System.Drawing.Point(x, y));
            // Buttons use xdotool's numbers, 1 being left; 0 only moves the pointer.
            Xdotool("mousemove " + point.X + " " + point.Y + (button > 0 ? " click " + button : ""));
        }

        public static void Keys(string keys)
        {
            Xdotool("key --delay 100 " + keys);
        }

        static void Xdotool(string arguments)
        {
            using (var process = System.Diagnostics.Process.Start("xdotool", arguments))
                process.WaitForExit();
        }

        public static MouseEventArgs Left(int x, int y)
        {
            return new MouseEventArgs(MouseButtons.Left, 1, x, y, 0);
        }

        // Runs the action on the UI thread once a modal dialog of type T is open, then returns what the call gave.
        public static TResult WithDialog<T, TResult>(Func<TResult> call, Action<T> answer) where T : Form
        {
            var timer = new Timer() { Interval = 50 };
            Exception failure = null;
            timer.Tick += (sender, e) =>
            {
                // Polled every 50 ms; only a visible dialog counts.
                T dialog = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
                if (dialog == null)
                    return;
                // Stopped first so the answer runs only once.
                timer.Stop();
                try
                {
                    answer(dialog);
                }
                catch (Exception ex)
                {
                    failure = ex;
                    // Closing the dialog lets the blocked call return, so the failure can be
                    // reported.
                    dialog.Close();
                }
                // An answer that leaves the dialog open fails instead of hanging the run.
                var guard = new Timer() { Interval = 3000 };
                guard.Tick += (s, a) =>
                {
                    guard.Dispose();
                    if (!dialog.IsDisposed && dialog.Visible)
                    {
                        failure = failure ?? new Exception("The dialog stayed open");
                        dialog.Close();
                    }
                };
                guard.Start();
            };
            timer.Start();
            // The call blocks in the dialog's modal loop, where the timer keeps ticking.
            TResult result = call();
            timer.Dispose();
            if (failure != null)
                throw new Exception("The dialog's answer failed", failure);
            return result;
        }
    }
}
