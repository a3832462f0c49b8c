/*
 * Opens each kind of message dialog from `Messages` and answers it by clicking its own buttons.
 * `Answer` wraps `Ui.WithDialog`: while the dialog is open, `Look` records its caption, text,
 * link, icon, checkbox and visible buttons into a `Seen`. Optional checks then run, and the named
 * button is clicked. The returned `DialogResult` is compared with the expected one. Further facts
 * cover the checkbox value passed by ref, link and HTML text, the owner's selection manager and
 * relayout after a DPI change.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using ObroVik.AddIns.Common;
using ObroVik.AddIns.Forms;
using ObroVik.AddIns.Styles;
using ObroVik.NativeMethods;
using Xunit;

namespace ObroVik.AddIns.Tests
{
    // Each dialog is answered by clicking its real button once it is open.
    public class MessagesTests
    {
        /// <summary>
        /// Holds what one open dialog showed, read before any button is clicked.
        /// </summary>
        class Seen
        {
            public string Caption, Text, LinkText;
            public SpriteSet Icon;
            public bool IconVisible, CheckVisible;
            public string CheckText;
            /// <summary>
            /// Maps each visible button's text to its `DialogResult` name.
            /// </summary>
            public Dictionary<string, string> Buttons = new Dictionary<string, string>();
        }

        static T Find<T>(Form form, string name) where T : Control
        {
            // Searches all nested controls; `Single` throws unless exactly one control has that
            // name.
            return (T)form.Controls.Find(name, true).Single();
        }

        static Seen Look(obdelixMessageBoxForm form)
        {
            var seen = new Seen() { Caption = form.Text };
            var label = Find<ObdelixControls.Label>(form, "labelText");
            var link = Find<ObdelixControls.LinkLabel>(form, "labelTextLink");
            var picture = Find<ObdelixControls.PictureBox>(form, "pictureBoxImage");
            var check = Find<ObdelixControls.CheckBox>(form, "checkEditDontShow");
            // A hidden label or link is recorded as null, so a test can tell which of the two
            // carried the message.
            seen.Text = label.Visible ? label.Text : null;
            seen.LinkText = link.Visible ? link.Text : null;
            seen.Icon = picture.ImageSprite;
            seen.IconVisible = picture.Visible;
            seen.CheckVisible = check.Visible;
            seen.CheckText = check.Text;
            // Only these three buttons are read, and hidden ones are left out of the map.
            foreach (string name in new[] { "buttonYes", "buttonNo", "buttonCancel" })
            {
                var button = Find<ObdelixControls.Button>(form, name);
                if (button.Visible)
                    seen.Buttons[button.Text] = button.DialogResult.ToString();
            }
            return seen;
        }

        static Seen Answer(Func<DialogResult> show, string buttonText, DialogResult expected, Action<obdelixMessageBoxForm> before = null)
        {
            Seen seen = null;
            DialogResult result = Ui.WithDialog<obdelixMessageBoxForm, DialogResult>(show, form =>
            {
                seen = Look(form);
                if (before != null)
                    before(form);
                // The button is matched by its visible text in the bottom panel, not by its
                // control name.
                form.Controls.Find("panelBottom", true).Single().Controls.OfType<ObdelixControls.Button>()
                    .Single(b => b.Visible && b.Text == buttonText).PerformClick();
            });
            Assert.Equal(expected, result);
            return seen;
        }

        [Fact]
        public void EachKindShowsItsIconButtonsAndReturnsTheButtonClicked()
        {
            Seen information = Answer(() => Messages.ShowInformation(null, "Saved.", "Information"), "OK", DialogResult.OK);
            Assert.Equal("Information", information.Caption);
            Assert.Equal("Saved.", information.Text);
            Assert.Same(DPISprites.Informer, information.Icon);
            // The information dialog shows a single button, "OK", which returns OK.
            Assert.Equal(new Dictionary<string, string>() { { "OK", "OK" } }, information.Buttons);

            Seen warning = Answer(() => Messages.ShowWarning(null, "Careful.", "Warning", MessageBoxButtons.OKCancel), "Cancel", DialogResult.Cancel);
            Assert.Same(DPISprites.Warning, warning.Icon);
            Assert.Equal(new Dictionary<string, string>() { { "OK", "OK" }, { "Cancel", "Cancel" } }, warning.Buttons);

            Seen error = Answer(() => Messages.ShowError(null, "Failed.", "Error"), "OK", DialogResult.OK);
            Assert.Same(DPISprites.Error, error.Icon);

            Seen question = Answer(() => Messages.ShowQuestion(null, "Go on?", "Question", MessageBoxButtons.YesNoCancel), "No", DialogResult.No);
            Assert.Same(DPISprites.Question, question.Icon);
            Assert.Equal(new Dictionary<string, string>() { { "Yes", "Yes" }, { "No", "No" }, { "Cancel", "Cancel" } }, question.Buttons);
            // `ShowQuestion` without a buttons argument shows two buttons.
            Assert.Equal(2, Answer(() => Messages.ShowQuestion(null, "Go on?", "Question"), "Yes", DialogResult.Yes).Buttons.Count);

            Seen message = Answer(() => Messages.ShowMessage(null, "Plain.", "Message"), "OK", DialogResult.OK);
            // The plain message shows no icon but still shows its text.
            Assert.False(message.IconVisible);
            Assert.Equal("Plain.", message.Text);
        }

        [Fact]
        public void AShortMessageLeavesEachButtonOnTheDialogAboveAVisibleSeparator()
        {
            foreach (MessageBoxButtons buttons in new[] { MessageBoxButtons.YesNoCancel, MessageBoxButtons.YesNo })
                Answer(() => Messages.ShowQuestion(null, "Delete?", "Book1", buttons), "Yes", DialogResult.Yes, form =>
                {
                    foreach (var button in form.Controls.Find("panelBottom", true).Single().Controls.OfType<ObdelixControls.Button>().Where(b => b.Visible))
                        Assert.InRange(button.Left, 0, form.ClientSize.Width - button.Width);
                    var line = Find<ObdelixControls.LineSeparator>(form, "lineTop");
                    using (var bitmap = Ui.Paint(line))
                        Assert.Equal(StyleSet.Instance.LineSeparator.GetBackColor(ControlState.Normal).ToArgb(), bitmap.GetPixel(line.Width / 2, 0).ToArgb());
                    // The separator's color must differ from white, or the pixel check above could
                    // pass on an empty background.
                    Assert.NotEqual(System.Drawing.Color.White.ToArgb(), StyleSet.Instance.LineSeparator.GetBackColor(ControlState.Normal).ToArgb());
                });
        }

        [Fact]
        public void TheCheckBoxShowsItsCaptionAndGivesBackTheValueClicked()
        {
            bool dontShow = false;
            Seen seen = null;
            DialogResult result = Ui.WithDialog<obdelixMessageBoxForm, DialogResult>(
                () => Messages.ShowInformation(null, "Done.", "Check", MessageBoxButtons.OK, "Don't show again", ref dontShow),
                form =>
                {
                    seen = Look(form);
                    var check = Find<ObdelixControls.CheckBox>(form, "checkEditDontShow");
                    // Clicking through the click handler turns the unchecked box on. Clicking
                    // `buttonYes`, which here carries OK, then closes the dialog.
                    Ui.Call(check, "OnClick", EventArgs.Empty);
                    Find<ObdelixControls.Button>(form, "buttonYes").PerformClick();
                });
            Assert.Equal(DialogResult.OK, result);
            Assert.True(seen.CheckVisible);
            Assert.Equal("Don't show again", seen.CheckText);
            // The clicked value comes back through the ref argument.
            Assert.True(dontShow);

            Answer(() => Messages.ShowQuestion(null, "Again?", "Check", "Don't show again", ref dontShow), "Yes", DialogResult.Yes,
                form => Assert.True(Find<ObdelixControls.CheckBox>(form, "checkEditDontShow").Checked));
            Assert.True(dontShow);
        }

        [Fact]
        public void TheLinkFormsPutTheTextInALinkThatOpensAndClosesTheDialog()
        {
            string target = Path.Combine(Path.GetTempPath(), "link-" + Guid.NewGuid().ToString("N"));
            string script = target + ".sh";
            // The script only creates the `target` file, so its existence proves the link started
            // the script.
            File.WriteAllText(script, "#!/bin/sh\ntouch " + target + "\n");
            Process.Start("chmod", "+x " + script).WaitForExit();
            try
            {
                Action<obdelixMessageBoxForm> clickLink = form =>
                {
                    var link = Find<ObdelixControls.LinkLabel>(form, "labelTextLink");
                    Ui.Call(link, "OnLinkClicked", new LinkLabelLinkClickedEventArgs(link.Links[0]));
                    // A clicked link is marked as visited.
                    Assert.True(link.LinkVisited);
                };
                Seen warning = Answer(() => Messages.ShowWarningLink(null, script, "Link"), "OK", DialogResult.OK, clickLink);
                // In link forms the text goes into the link, and the plain label is hidden.
                Assert.Null(warning.Text);
                Assert.Equal(script, warning.LinkText);
                // The script runs on its own, so the test polls up to about five seconds for its
                // file.
                for (int i = 0; i < 50 && !File.Exists(target); i++)
                    Thread.Sleep(100);
                Assert.True(File.Exists(target));

                Seen information = null;
                DialogResult result = Ui.WithDialog<obdelixMessageBoxForm, DialogResult>(
                    () => Messages.ShowInformationLink(null, script, "Link", MessageBoxButtons.OKCancel),
                    form => { information = Look(form); clickLink(form); });
                Assert.Equal(script, information.LinkText);
                // No button is clicked here; clicking the link alone closes the dialog, and an
                // OK-Cancel dialog then returns Cancel.
                Assert.Equal(DialogResult.Cancel, result);
            }
            finally
            {
                File.Delete(script);
                File.Delete(target);
            }
        }

        [Fact]
        public void TheHtmlFormsHandTheTextToTheBrowser()
        {
            string text = "<b>Saved</b> <a href='https://example.org'>details</a>";
            DialogResult result = Ui.WithDialog<obdelixMessageBoxForm, DialogResult>(
                () => Messages.ShowWarningHTML(null, text, "Html", MessageBoxButtons.OKCancel, false),
                form =>
                {
                    Assert.True(Find<ObdelixControls.WebBrowser>(form, "webBrowser").Visible);
                    Assert.False(Find<ObdelixControls.Label>(form, "labelText").Visible);
                    Assert.False(Find<ObdelixControls.LinkLabel>(form, "labelTextLink").Visible);
                    // The HTML is kept as given in the form's `htmlText` field instead of going
                    // into a label.
                    Assert.Equal(text, Ui.Field<string>(form, "htmlText"));
                    Assert.Same(DPISprites.Warning, Find<ObdelixControls.PictureBox>(form, "pictureBoxImage").ImageSprite);
                    Find<ObdelixControls.Button>(form, "buttonCancel").PerformClick();
                });
            Assert.Equal(DialogResult.Cancel, result);
        }

        /// <summary>
        /// An owner form exposing a `SelectionManager` with an `Enabled` flag, which the dialog
        /// switches while it is open.
        /// </summary>
        public class Host : Form
        {
            public class Manager
            {
                public bool Enabled { get; set; } = true;
            }

            public Manager SelectionManager { get; } = new Manager();
        }

        [Fact]
        public void AVisibleOwnerHasItsSelectionManagerDisabledWhileTheDialogIsOpen()
        {
            var host = new Host();
            host.Show();
            try
            {
                bool enabledWhileOpen = true;
                Form owner = null;
                Answer(() => Messages.ShowInformation(host, null, "Owned.", "Owner"), "OK", DialogResult.OK, form =>
                {
                    // Read while the dialog is still open, before its button is clicked.
                    enabledWhileOpen = host.SelectionManager.Enabled;
                    owner = form.Owner;
                });
                Assert.False(enabledWhileOpen);
                // Once the dialog closes, the owner's selection manager is enabled again.
                Assert.True(host.SelectionManager.Enabled);
                Assert.Same(host, owner);

                // Without an owner argument the dialog has no `Owner`.
                Answer(() => Messages.ShowInformation(null, "No owner.", "Owner"), "OK", DialogResult.OK, form => owner = form.Owner);
                Assert.Null(owner);
            }
            finally
            {
                host.Close();
            }
        }

        [Fact]
        public void DpiChangedRelaysTheDialogOutAtTheNewDpi()
        {
            Answer(() => Messages.ShowInformation(null, "Scaled.", "Dpi"), "OK", DialogResult.OK, form =>
            {
                var ok = Find<ObdelixControls.Button>(form, "buttonYes");
                int width = ok.Width;
                float fontSize = form.Font.Size;
                Assert.Equal(96, form.DPI);
                // ShowDialogEx centers the dialog on its owner's rectangle: the stand-in's is empty, at the origin.
                Assert.Equal(new System.Drawing.Point(-form.Width / 2, -form.Height / 2), form.Location);
                // 16 bytes hold the four 32-bit edges of the RECT passed with the message.
                IntPtr rect = Marshal.AllocHGlobal(16);
                Marshal.StructureToPtr(new WinAPI.RECT() { Left = 10, Top = 20, Right = 610, Bottom = 420 }, rect, false);
                try
                {
                    // The DPI goes in both 16-bit halves of `wParam`, 144 each, and `lParam`
                    // points at the suggested rectangle.
                    var dpiChanged = Message.Create(form.Handle, 0x02E0, new IntPtr(144 | 144 << 16), rect);
                    Ui.Call(form, "WndProc", dpiChanged);
                }
                finally
                {
                    // The unmanaged block is freed whether or not the call throws.
                    Marshal.FreeHGlobal(rect);
                }
                Assert.Equal(144, form.DPI);
                Assert.Equal(1.5f, form.DPIFactor);
                Assert.Equal(fontSize * 1.5f, form.Font.Size, 1);
                // Windows delivers the command the form posted to itself; the stand-in does not, so the test does.
                Ui.Call(form, "WndProc", Message.Create(form.Handle, 0x0400 + 49, new IntPtr(1), IntPtr.Zero));
                // After relayout the button width is 1.5 times its old width, give or take one
                // pixel for rounding.
                Assert.InRange(ok.Width, (int)(width * 1.5f) - 1, (int)(width * 1.5f) + 1);
                // The font stays at 1.5 times, so the relayout does not scale it a second time.
                Assert.Equal(fontSize * 1.5f, form.Font.Size, 1);
            });
        }
    }
}
