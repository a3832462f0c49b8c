using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using ObroVik.AddIns.Common;
using ObroVik.AddIns.Forms;
using ObroVik.AddIns.Styles;
using Xunit;

namespace ObroVik.AddIns.Tests
{
    // Each dialog is answered by clicking its real button once it is open.
    public class MessagesTests
    {
        class Seen
        {
            public string Caption, Text, LinkText;
            public SpriteSet Icon;
            public bool IconVisible, CheckVisible;
            public string CheckText;
            public Dictionary<string, string> Buttons = new Dictionary<string, string>();
        }

        static T Find<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true).Single();
        }

        static Seen Look(obdelixMessageBoxForm form)
        {
            var seen = new Seen() { Caption = form.Text };
            var label = Find<ObdelixControls.Label>(form, "labelText");
            var link = Find<ObdelixControls.LinkLabel>(form, "labelTextLink");
            var picture = Find<ObdelixControls.PictureBox>(form, "pictureBoxImage");
            var check = Find<ObdelixControls.CheckBox>(form, "checkEditDontShow");
            seen.Text = label.Visible ? label.Text : null;
            seen.LinkText = link.Visible ? link.Text : null;
            seen.Icon = picture.ImageSprite;
            seen.IconVisible = picture.Visible;
            seen.CheckVisible = check.Visible;
            seen.CheckText = check.Text;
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
            Assert.Equal(new Dictionary<string, string>() { { "OK", "OK" } }, information.Buttons);

            Seen warning = Answer(() => Messages.ShowWarning(null, "Careful.", "Warning", MessageBoxButtons.OKCancel), "Cancel", DialogResult.Cancel);
            Assert.Same(DPISprites.Warning, warning.Icon);
            Assert.Equal(new Dictionary<string, string>() { { "OK", "OK" }, { "Cancel", "Cancel" } }, warning.Buttons);

            Seen error = Answer(() => Messages.ShowError(null, "Failed.", "Error"), "OK", DialogResult.OK);
            Assert.Same(DPISprites.Error, error.Icon);

            Seen question = Answer(() => Messages.ShowQuestion(null, "Go on?", "Question", MessageBoxButtons.YesNoCancel), "No", DialogResult.No);
            Assert.Same(DPISprites.Question, question.Icon);
            Assert.Equal(new Dictionary<string, string>() { { "Yes", "Yes" }, { "No", "No" }, { "Cancel", "Cancel" } }, question.Buttons);
            Assert.Equal(2, Answer(() => Messages.ShowQuestion(null, "Go on?", "Question"), "Yes", DialogResult.Yes).Buttons.Count);

            Seen message = Answer(() => Messages.ShowMessage(null, "Plain.", "Message"), "OK", DialogResult.OK);
            Assert.False(message.IconVisible);
            Assert.Equal("Plain.", message.Text);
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
                    Ui.Call(check, "OnClick", EventArgs.Empty);
                    Find<ObdelixControls.Button>(form, "buttonYes").PerformClick();
                });
            Assert.Equal(DialogResult.OK, result);
            Assert.True(seen.CheckVisible);
            Assert.Equal("Don't show again", seen.CheckText);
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
            File.WriteAllText(script, "#!/bin/sh\ntouch " + target + "\n");
            Process.Start("chmod", "+x " + script).WaitForExit();
            try
            {
                Action<obdelixMessageBoxForm> clickLink = form =>
                {
                    var link = Find<ObdelixControls.LinkLabel>(form, "labelTextLink");
                    Ui.Call(link, "OnLinkClicked", new LinkLabelLinkClickedEventArgs(link.Links[0]));
                    Assert.True(link.LinkVisited);
                };
                Seen warning = Answer(() => Messages.ShowWarningLink(null, script, "Link"), "OK", DialogResult.OK, clickLink);
                Assert.Null(warning.Text);
                Assert.Equal(script, warning.LinkText);
                for (int i = 0; i < 50 && !File.Exists(target); i++)
                    Thread.Sleep(100);
                Assert.True(File.Exists(target));

                Seen information = null;
                DialogResult result = Ui.WithDialog<obdelixMessageBoxForm, DialogResult>(
                    () => Messages.ShowInformationLink(null, script, "Link", MessageBoxButtons.OKCancel),
                    form => { information = Look(form); clickLink(form); });
                Assert.Equal(script, information.LinkText);
                Assert.Equal(DialogResult.Cancel, result);
            }
            finally
            {
                File.Delete(script);
                File.Delete(target);
            }
        }
    }
}
