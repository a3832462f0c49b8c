/*
 * Checks the shared StyleSet.Instance. Reflection finds every public property of a BaseStyle type,
 * and each one must belong to the set and give a font and a fore color. A serialize-deserialize
 * round trip must keep the values and re-parent the styles. Resource strings must hold the
 * expected texts and placeholders, and each style's preview controls must be built, sized and
 * painted inside a shown form.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ObroVik.AddIns.Styles;
using ObroVik.AddIns.Templates.Localization;
using Xunit;

namespace ObroVik.AddIns.Tests
{
    public class StyleSetTests
    {
        [Fact]
        public void InstanceLoadsEveryStyleTheControlsRead()
        {
            StyleSet set = StyleSet.Instance;
            // The count is fixed, so a style property added to or removed from StyleSet must
            // change the 35 here.
            var styles = typeof(StyleSet).GetProperties().Where(p => typeof(BaseStyle).IsAssignableFrom(p.PropertyType)).ToList();
            Assert.Equal(35, styles.Count);
            foreach (PropertyInfo property in styles)
            {
                var style = (BaseStyle)property.GetValue(set);
                Assert.Same(set, style.Parent);
                Assert.NotNull(style.GetFont(ControlState.Normal, 96));
                // The property name is the failure message, so a failing assertion names the
                // style.
                Assert.False(style.GetForeColor(ControlState.Normal).IsEmpty, property.Name);
            }
            Assert.Equal("Segoe UI", set.Default.Normal.Font.OriginalFontName);
            Assert.False(set.TextBox.DefaultSize.IsEmpty);
            Assert.Equal(16 * 12, set.CheckBox.GlyphSprite.GetImage(96).Height);
            Assert.NotNull(set.Default.ArrowSprite.GetImage(144));
            Assert.True(set.TabHeader.DefaultHeight > 0 && set.ContextMenuItem.DefaultHeight > 0 && set.ExpandablePanel.DefaultCollapsedHeight > 0);
        }

        [Fact]
        public void SerializeAndDeserializeKeepTheValues()
        {
            StyleSet copy = StyleSet.Deserialize(StyleSet.Instance.Serialize());
            // Colors are compared by ToArgb because Color equality also compares the name and
            // known-color state, which a round trip need not keep.
            Assert.Equal(StyleSet.Instance.AcceptButton.GetBackColor(ControlState.Hover).ToArgb(), copy.AcceptButton.GetBackColor(ControlState.Hover).ToArgb());
            Assert.Equal(StyleSet.Instance.Button.TextPaddings, copy.Button.TextPaddings);
            Assert.Equal(StyleSet.Instance.TitleLabel.GetFont(ControlState.Normal, 96).Size, copy.TitleLabel.GetFont(ControlState.Normal, 96).Size);
            Assert.Equal(StyleSet.Instance.RadioButton.GlyphSprite.GetImage(96).Size, copy.RadioButton.GlyphSprite.GetImage(96).Size);
            // Deserialized styles must point at the new set, not at Instance.
            Assert.Same(copy, copy.Label.Parent);
        }

        [Fact]
        public void MessageBoxStringsComeFromTheirResources()
        {
            Assert.Equal(new[] { "Yes", "No", "Cancel", "OK" }, new[] { ui.buttonYes, ui.buttonNo, ui.buttonCancel, ui.buttonOK });
            // html.styles must contain each placeholder from {%0%} to {%6%}, seven in all.
            for (int i = 0; i <= 6; i++)
                Assert.Contains("{%" + i + "%}", html.styles);
        }

        [Fact]
        public void EveryStylesPreviewControlsConstructAndPaint()
        {
            foreach (PropertyInfo property in typeof(StyleSet).GetProperties().Where(p => typeof(BaseStyle).IsAssignableFrom(p.PropertyType) && p.Name != "Default"))
            {
                var style = (BaseStyle)property.GetValue(StyleSet.Instance);
                List<Control> controls = style.GetPreviewControlsFunc();
                Assert.NotEmpty(controls);
                Form form = Ui.Show(controls.ToArray());
                try
                {
                    foreach (Control control in controls)
                    {
                        Assert.True(control.Width > 0 && control.Height > 0, property.Name + " " + control.GetType().Name);
                        // Color.Empty.ToArgb() is 0, so after painting the centre pixel must be
                        // anything but fully transparent black.
                        using (Bitmap bitmap = Ui.Paint(control))
                            Assert.NotEqual(Color.Empty.ToArgb(), bitmap.GetPixel(control.Width / 2, control.Height / 2).ToArgb());
                    }
                }
                finally
                {
                    // Closing in finally keeps one failing style from leaving its form open for
                    // the rest of the loop.
                    form.Close();
                }
            }
            // The button preview is one enabled and one disabled control, in that order.
            Assert.Equal(new[] { true, false }, PreviewControls.GetButtonPreview().Select(c => c.Enabled));
        }
    }
}
