/*
 * Shows a color picker on a form, opens its popup, clicks a color cell and then the bottom row,
 * and checks the picked color, the one ColorChanged event, the popup hiding and the
 * MoreColorsClicked event. The popup is read from the picker's popupPanel field only after the
 * click.
 */
using System.Drawing;
using System.Windows.Forms;
using ObroVik.AddIns.ObdelixControls;
using Xunit;

namespace ObroVik.AddIns.Tests
{
    public class ColorPickerTests
    {
        [Fact]
        public void ThePopupPicksAColorIntoThePicker()
        {
            var picker = new ColorPicker() { Width = 120, Height = 24, Color = Color.White };
            Form form = Ui.Show(picker);
            try
            {
                int changes = 0;
                picker.ColorChanged += (sender, e) => changes++;
                Ui.Call(picker, "OnClick", System.EventArgs.Empty);
                var popup = Ui.Field<ColorPickerPopup>(picker, "popupPanel");
                Assert.Same(picker, popup.ParentPicker);
                Assert.Equal(Color.White, popup.CurrentColor);

                // The popup is taken as eight equal columns, so cell + cell / 2 is the centre of
                // the second column in the second row: for a 160-pixel popup, cell is 20 and the
                // point is (30, 30), which must hold red.
                int cell = popup.Width / 8;
                Ui.Call(popup, "OnMouseClick", Ui.Left(cell + cell / 2, cell + cell / 2));
                Assert.Equal(Color.Red.ToArgb(), picker.Color.ToArgb());
                Assert.Equal(1, changes);
                Assert.False(Ui.Field<ToolStripDropDown>(picker, "popup").Visible);

                bool moreColors = false;
                popup.MoreColorsClicked += (sender, e) => moreColors = true;
                // Ten pixels in and 5 above the bottom edge is the row expected to raise
                // MoreColorsClicked; the color stays red because that row picks no color.
                Ui.Call(popup, "OnMouseClick", Ui.Left(10, popup.Height - 5));
                Assert.True(moreColors);
                Assert.Equal(Color.Red.ToArgb(), picker.Color.ToArgb());
            }
            finally
            {
                form.Close();
            }
        }
    }
}
