/*
 * Checks the basic styled controls against StyleSet: button sizes, colors and clicks per button
 * type, check box and radio button toggling and auto size at 96 and 144 DPI, label and link sizes
 * per type, a spinner keeping its width, panel painting per type, and a picture box choosing the
 * sprite for its DPI. Colors are read by painting a control into a bitmap with At, and expected
 * sizes come from text measured in the style's font. Each test shows its controls on one form and
 * closes it in finally.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ObroVik.AddIns.ObdelixControls;
using ObroVik.AddIns.Styles;
using Xunit;
using Button = ObroVik.AddIns.ObdelixControls.Button;
using CheckBox = ObroVik.AddIns.ObdelixControls.CheckBox;
using Label = ObroVik.AddIns.ObdelixControls.Label;
using LinkLabel = ObroVik.AddIns.ObdelixControls.LinkLabel;
using Panel = ObroVik.AddIns.ObdelixControls.Panel;
using PictureBox = ObroVik.AddIns.ObdelixControls.PictureBox;
using RadioButton = ObroVik.AddIns.ObdelixControls.RadioButton;

namespace ObroVik.AddIns.Tests
{
    public class ControlsTests
    {
        /// <summary>
        /// Color is a value, so the pixel read stays valid after the bitmap is disposed.
        /// </summary>
        static Color At(Control control, int x, int y)
        {
            using (Bitmap bitmap = Ui.Paint(control))
                return bitmap.GetPixel(x, y);
        }

        [Fact]
        public void ButtonsTakeTheStyleOfTheirTypeAndClickUnlessDisabled()
        {
            StyleSet set = StyleSet.Instance;
            var buttons = new Dictionary<ButtonType, ButtonStyle>() { { ButtonType.Default, set.Button }, { ButtonType.AcceptButton, set.AcceptButton }, { ButtonType.PreviewButton, set.PreviewButton } };
            // Each button type gets its own control with the same text, so only the style differs
            // between them.
            var controls = buttons.Keys.Select(type => new Button() { ButtonType = type, AutoSize = true, Text = "Apply" }).ToArray();
            Form form = Ui.Show(controls);
            try
            {
                foreach (Button button in controls)
                {
                    ButtonStyle style = buttons[button.ButtonType];
                    Size text = Utils.MeasureText("Apply", style.GetFont(ControlState.Normal, 96));
                    // Auto size takes the larger of the text plus paddings and the style's default
                    // width: text 40 with paddings 20 gives 60, so a default width of 80 wins.
                    Assert.Equal(Math.Max(text.Width + style.TextPaddings.Horizontal, style.DefaultSize.Width), button.Width);
                    Assert.Equal(style.DefaultSize.Height, button.Height);
                    Assert.Equal(style.GetBackColor(ControlState.Normal).ToArgb(), At(button, 3, button.Height / 2).ToArgb());
                }

                // The second key put in the dictionary is AcceptButton, so controls[1] is taken as
                // the accept button.
                Button accept = controls[1];
                int clicks = 0;
                accept.Click += (sender, e) => clicks++;
                accept.PerformClick();
                accept.Enabled = false;
                // A disabled button does not click, so the count stays at 1, and it must paint in
                // the style's disabled color.
                accept.PerformClick();
                Assert.Equal(1, clicks);
                Assert.Equal(set.AcceptButton.GetBackColor(ControlState.Disabled).ToArgb(), At(accept, 3, accept.Height / 2).ToArgb());

                accept.SetTooltip("Apply", "Applies the changes");
                Assert.Equal("Applies the changes", Utils.GetTooltip(accept).GetToolTip(accept));
                accept.Cursor = Cursors.Hand;
                Ui.Call(accept, "OnMouseEnter", EventArgs.Empty);
                // A cursor the caller set must stay after the mouse enters and not be replaced.
                Assert.Same(Cursors.Hand, accept.Cursor);
            }
            finally
            {
                form.Close();
            }
        }

        [Fact]
        public void CheckBoxesToggleAndOneRadioButtonOfAGroupIsChecked()
        {
            var check = new CheckBox() { Text = "Check", AutoSize = true };
            var first = new RadioButton() { Text = "First", AutoSize = true, Checked = true };
            var second = new RadioButton() { Text = "Second", AutoSize = true };
            Form form = Ui.Show(check, first, second);
            try
            {
                int changes = 0;
                check.CheckedChanged += (sender, e) => changes++;
                Ui.Call(check, "OnClick", EventArgs.Empty);
                Assert.True(check.Checked);
                Ui.Call(check, "OnClick", EventArgs.Empty);
                Assert.False(check.Checked);
                // Two clicks toggle the box on and then off, raising CheckedChanged each time.
                Assert.Equal(2, changes);

                Ui.Call(second, "OnClick", EventArgs.Empty);
                Assert.True(second.Checked);
                // Both radio buttons share the form as parent, so checking the second must uncheck
                // the first.
                Assert.False(first.Checked);

                Size glyph = StyleSet.Instance.CheckBox.GlyphSprite.GetImage(96).Size;
                // An auto-sized box must be wider than its glyph and measured text put together.
                Assert.True(check.Width > glyph.Width + Utils.MeasureText("Check", StyleSet.Instance.CheckBox.GetFont(ControlState.Normal, 96)).Width);
                Assert.True(second.Width > Utils.MeasureText("Second", StyleSet.Instance.RadioButton.GetFont(ControlState.Normal, 96)).Width);

                // At 150% the glyph's paddings (8 + 8) are painted as 24 pixels: the auto size leaves the text the room it measures.
                var checkStyle = new CheckBoxStyle(StyleSet.Instance, null) { Normal = StyleSet.Instance.CheckBox.Normal, GlyphSprite = StyleSet.Instance.CheckBox.GlyphSprite, GlyphPaddings = new Padding(8, 0, 8, 0) };
                var radioStyle = new RadioButtonStyle(StyleSet.Instance, null) { Normal = StyleSet.Instance.RadioButton.Normal, GlyphSprite = StyleSet.Instance.RadioButton.GlyphSprite, GlyphPaddings = new Padding(8, 0, 8, 0) };
                var wideCheck = new CheckBox() { Text = "Check", Style = checkStyle, UseDefaultStyle = false, AutoSize = true, DPI = 144 };
                var wideRadio = new RadioButton() { Text = "Second", Style = radioStyle, UseDefaultStyle = false, AutoSize = true, DPI = 144 };
                // Width less the glyph at 144 DPI and the 24 pixels of scaled paddings is what is
                // left for the text; it is passed as the message to show when the assert fails.
                int textRoom = wideCheck.Width - checkStyle.GlyphSprite.GetImage(144).Width - 24;
                Assert.True(textRoom >= Utils.MeasureText("Check", checkStyle.GetFont(ControlState.Normal, 144)).Width, textRoom.ToString());
                textRoom = wideRadio.Width - radioStyle.GlyphSprite.GetImage(144).Width - 24;
                Assert.True(textRoom >= Utils.MeasureText("Second", radioStyle.GetFont(ControlState.Normal, 144)).Width, textRoom.ToString());
            }
            finally
            {
                form.Close();
            }
        }

        [Fact]
        public void LabelsMeasureInTheFontOfTheirTypeAndLinksRaiseLinkClicked()
        {
            var label = new Label() { Text = "Title text", AutoSize = true };
            var title = new Label() { Text = "Title text", AutoSize = true, LabelType = LabelType.Title };
            var bold = new Label() { Text = "Title text", AutoSize = true, LabelType = LabelType.Bold };
            var link = new LinkLabel() { Text = "Open the help", AutoSize = true, LinkLabelType = LinkLabelType.Title };
            Form form = Ui.Show(label, title, bold, link);
            try
            {
                Assert.True(title.Height > label.Height);
                Assert.True(title.Width > label.Width);
                Assert.True(bold.Width > label.Width);
                Assert.Equal(StyleSet.Instance.TitleLinkLabel.GetFont(ControlState.Normal, 96).Size, link.Font.Size);

                bool clicked = false;
                link.LinkClicked += (sender, e) => clicked = true;
                Ui.Call(link, "OnLinkClicked", new LinkLabelLinkClickedEventArgs(link.Links[0]));
                Assert.True(clicked);
            }
            finally
            {
                form.Close();
            }
        }

        [Fact]
        public void ASpinnerKeepsTheWidthItsCallerSet()
        {
            var spinner = new Spinner() { Width = 150 };
            var parent = new System.Windows.Forms.Panel() { Width = 200 };
            parent.Controls.Add(spinner);
            Form form = Ui.Show(parent);
            try
            {
                // Turning the spinner and then its parent off and on, and changing the DPI, must
                // all leave the width at the 150 its caller set.
                spinner.Enabled = false;
                parent.Enabled = false;
                parent.Enabled = true;
                spinner.DPI = 144;
                Assert.Equal(150, spinner.Width);
            }
            finally
            {
                form.Close();
            }
        }

        [Fact]
        public void PanelsPaintTheirTypeAndPicturesTakeTheSpriteOfTheirDpi()
        {
            var gray = new Panel() { PanelType = PanelType.Gray, Size = new Size(60, 40) };
            var white = new Panel() { PanelType = PanelType.White, Size = new Size(60, 40) };
            var group = new Panel() { PanelType = PanelType.GroupBox, Size = new Size(120, 60), Text = "Group" };
            Form form = Ui.Show(gray, white, group);
            // A navy form makes it plain where a panel paints its own back color and where the
            // form shows through.
            form.BackColor = Color.Navy;
            try
            {
                Assert.Equal(StyleSet.Instance.GrayPanel.GetBackColor(ControlState.Normal).ToArgb(), At(gray, 30, 20).ToArgb());
                Assert.Equal(Color.White.ToArgb(), At(white, 30, 20).ToArgb());
                // The group box does not fill its middle, so the form's navy shows at its centre,
                // while its left edge has the gray panel's border color.
                Assert.Equal(Color.Navy.ToArgb(), At(group, 60, 40).ToArgb());
                Assert.Equal(StyleSet.Instance.GrayPanel.GetBorderColor(ControlState.Normal).ToArgb(), At(group, 0, 40).ToArgb());

                var sprite = new SpriteSet() { Sprite100 = new Bitmap(16, 16), Sprite150 = new Bitmap(24, 24) };
                var picture = new PictureBox() { ImageSprite = sprite };
                Assert.Same(sprite.Sprite100, picture.Image);
                picture.DPI = 144;
                Assert.Same(sprite.Sprite150, picture.Image);
                // 120 DPI sits between the two sprites; the picture must go back to the 100%
                // sprite rather than keep the 150% one.
                picture.DPI = 120;
                Assert.Same(sprite.Sprite100, picture.Image);
            }
            finally
            {
                form.Close();
            }
        }
    }
}
