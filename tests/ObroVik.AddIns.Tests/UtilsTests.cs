/*
 * Checks the Utils helpers on real controls: finding a parent's back color through transparent
 * parents, giving each control its own tooltip until the control is disposed, and measuring text
 * on one line or wrapped to a width.
 */
using System.Drawing;
using System.Windows.Forms;
using ObroVik.AddIns.ObdelixControls;
using ObroVik.AddIns.Styles;
using Xunit;
using Button = ObroVik.AddIns.ObdelixControls.Button;

namespace ObroVik.AddIns.Tests
{
    public class UtilsTests
    {
        [Fact]
        public void ParentBackColorSkipsTransparentParents()
        {
            var form = new Form() { BackColor = Color.Navy };
            var panel = new System.Windows.Forms.Panel() { BackColor = Color.Transparent };
            var button = new Button();
            panel.Controls.Add(button);
            form.Controls.Add(panel);
            // The transparent panel is passed over, so the button gets the form's navy.
            Assert.Equal(Color.Navy, Utils.GetParentBackColor(button));
            panel.BackColor = Color.Olive;
            Assert.Equal(Color.Olive, Utils.GetParentBackColor(button));
            // A button with no parent at all gives Transparent.
            Assert.Equal(Color.Transparent, Utils.GetParentBackColor(new Button()));
            Assert.True(Utils.IsEmptyColor(Color.Empty));
            // Transparent counts as a color here, unlike Color.Empty.
            Assert.False(Utils.IsEmptyColor(Color.Transparent));
        }

        [Fact]
        public void EachControlKeepsATooltipOfItsOwnUntilDisposed()
        {
            var first = new Button();
            var second = new ObdelixControls.Label();
            first.SetTooltip("Title", "First text");
            second.SetTooltip("Second text");
            Tooltip tooltip = Utils.GetTooltip(first);
            Assert.Equal("Title", tooltip.ToolTipTitle);
            Assert.Equal("First text", tooltip.GetToolTip(first));
            Assert.Equal("Second text", Utils.GetTooltip(second).GetToolTip(second));
            Assert.NotSame(tooltip, Utils.GetTooltip(second));

            // A text set without a title reuses the same tooltip and resets its title to empty.
            first.SetTooltip("Changed");
            Assert.Same(tooltip, Utils.GetTooltip(first));
            Assert.Equal("Changed", tooltip.GetToolTip(first));
            Assert.Equal(string.Empty, tooltip.ToolTipTitle);

            first.Dispose();
            // Disposing the control drops its tooltip, so the lookup gives null.
            Assert.Null(Utils.GetTooltip(first));
        }

        [Fact]
        public void MeasureTextWrapsWithinAWidth()
        {
            Font font = StyleSet.Instance.Default.Normal.Font;
            string text = "one two three four five six seven eight";
            Size line = Utils.MeasureText(text, font);
            // At a third of the one-line width, the eight words need at least three lines, none
            // wider than that width.
            Size wrapped = Utils.MeasureText(text, font, line.Width / 3);
            Assert.True(wrapped.Height >= line.Height * 3);
            Assert.True(wrapped.Width <= line.Width / 3);
            Assert.True(Utils.MeasureText("AAAA", font, false).Width > Utils.MeasureText("A", font, false).Width);
        }
    }
}
