/*
 * Checks how `DPIUtils`, `DPIImages`, control extension methods and `StepsPainter` size and place
 * things for a given DPI. `AtDpi` writes the DPI that `DPIUtils` keeps in a static field and
 * restores it afterwards. The tests use 144 as the main case, a factor of 1.5 over 96. Each fact
 * compares computed sizes, bounds, paddings, fonts, skin names or painted pixels with fixed
 * numbers.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using ObroVik.AddIns.Common;
using ObroVik.AddIns.ObdelixControls;
using ObroVik.AddIns.Templates;
using Xunit;
using Button = ObroVik.AddIns.ObdelixControls.Button;

namespace ObroVik.AddIns.Tests
{
    public class DpiTests
    {
        // The screen's DPI as DPIUtils caches it; Xvfb has 96, other screens are set for the test and put back.
        static void AtDpi(float dpi, Action action)
        {
            // The private static field `dpi` backs `DPIUtils.DPI`, and the helpers read it.
            FieldInfo field = typeof(DPIUtils).GetField("dpi", BindingFlags.Static | BindingFlags.NonPublic);
            float old = DPIUtils.DPI;
            // The field is set to a boxed float, so it must stay a float field for `SetValue` to
            // succeed.
            field.SetValue(null, dpi);
            try
            {
                action();
            }
            finally
            {
                // The old value is restored even when the action throws, so later tests see the
                // real screen DPI again.
                field.SetValue(null, old);
            }
        }

        [Fact]
        public void SizesScaleWithTheDpi()
        {
            Assert.Equal(96f, DPIUtils.DPI);
            // At 144 DPI the factor is 1.5: 16 becomes 24, and the reverse call brings 24 back to
            // 16. A DPI of 0 leaves 16 unchanged.
            Assert.Equal(24, DPIUtils.GetDPISize(16, 144));
            Assert.Equal(16, DPIUtils.GetDPISize(16, 0));
            Assert.Equal(16, DPIUtils.GetReversDPISize(24, 144));
            // Panel widths and indents at 144 DPI are checked as fixed pixel counts, for example a
            // default width of 525 and a maximum of 690.
            Assert.Equal(525, DPIUtils.GetDefaultPanelWidth(144));
            Assert.Equal(690, DPIUtils.GetMaxPanelWidth(144));
            Assert.Equal(new[] { 18, 18, 28, 51, 16, 36, 9, 54 }, new[] { DPIUtils.GetDefaultPanelRightIndent(144), DPIUtils.GetDefaultPanelLeftIndent(144),
                DPIUtils.GetPanelControlsIndent(144), DPIUtils.GetPanelLastControlIndent(144), DPIUtils.GetPanelTextToBoxIndent(144),
                DPIUtils.GetPanelActionButtonIndent(144), DPIUtils.GetAutoScrollBottomMargin(144), DPIUtils.GetActionButtonMoveHeight(144) });

            // The five arrays are parallel: index i holds the expected badge size, small and big
            // icon size and skin for `sizes[i]`.
            var sizes = new[] { 96f, 120f, 144f, 168f, 192f };
            var badge = new[] { 13, 16, 19, 23, 26 };
            var small = new[] { 16, 20, 24, 28, 32 };
            var big = new[] { 32, 40, 48, 56, 64 };
            // At 168 DPI the 144 skin is expected, so that step has no skin of its own.
            var skins = new[] { "Blue_buttons", "Blue_120", "Blue_144", "Blue_144", "Blue_192" };
            for (int i = 0; i < sizes.Length; i++)
                AtDpi(sizes[i], () =>
                {
                    Assert.Equal(badge[i], DPIUtils.BadgeSize);
                    Assert.Equal(small[i], DPIUtils.SmallIconSize);
                    Assert.Equal(big[i], DPIUtils.RibbonBigconSize);
                    Assert.Equal(skins[i], DPIImages.SkinName);
                    // The image widths must match the computed sizes, so each image comes from the
                    // skin chosen for that DPI.
                    Assert.Equal(small[i], DPIImages.Informer.Width);
                    Assert.Equal(small[i], DPIImages.Help.Width);
                    Assert.Equal(badge[i], DPIImages.Badge.Width);
                });
        }

        [Fact]
        public void ScreenHelpersAnswerForThisScreen()
        {
            Rectangle area = Screen.PrimaryScreen.WorkingArea;
            Assert.Equal(area.Width, DPIUtils.GetScreenWidth(IntPtr.Zero));
            Assert.Equal(area.Height, DPIUtils.GetScreenHeight(IntPtr.Zero));
            // At 96 DPI short tab names are off. At 144 they depend on the working area, and are
            // on only below 2560 pixels wide.
            Assert.False(DPIUtils.IsShortRibbonTabNames(IntPtr.Zero));
            AtDpi(144f, () => Assert.Equal(area.Width < 2560, DPIUtils.IsShortRibbonTabNames(IntPtr.Zero)));
            Rectangle screen = SystemInformation.VirtualScreen;
            // The right edge of the virtual screen counts as inside. One pixel past the right or
            // bottom edge is outside.
            Assert.True(DPIUtils.InVirtualScreen(screen.Right, screen.Top));
            Assert.False(DPIUtils.InVirtualScreen(screen.Right + 1, screen.Top));
            Assert.False(DPIUtils.InVirtualScreen(screen.Left, screen.Bottom + 1));
            // The same icon resource yields a 32 pixel image by size number and a 16 pixel image
            // by `Size`.
            Assert.Equal(new Size(32, 32), DPIUtils.GetImageFromIcon(Images.btn_key_all_16_32, 32).Size);
            Assert.Equal(new Size(16, 16), DPIUtils.GetImageFromIcon(Images.btn_key_all_16_32, new Size(16, 16)).Size);
            Assert.Equal(new Size(20, 20), ImagesExcel.drop_arrow_120.Size);
        }

        [Fact]
        public void RelocateScalesTheTreeButTheFirstControlAndExpandablePanels()
        {
            var root = new System.Windows.Forms.Panel() { Bounds = new Rectangle(0, 0, 200, 100) };
            var child = new System.Windows.Forms.Panel() { Bounds = new Rectangle(10, 20, 40, 30), Padding = new Padding(2) };
            var grandChild = new System.Windows.Forms.Label() { Bounds = new Rectangle(2, 4, 20, 10) };
            var expandable = new ExpandablePanel() { Bounds = new Rectangle(10, 60, 100, 40) };
            var inExpandable = new System.Windows.Forms.Label() { Bounds = new Rectangle(4, 30, 20, 10) };
            child.Controls.Add(grandChild);
            expandable.Controls.Add(inExpandable);
            root.Controls.Add(child);
            root.Controls.Add(expandable);
            var buttons = new System.Collections.Generic.List<System.Windows.Forms.Button>() { new System.Windows.Forms.Button(), null };

            AtDpi(144f, () =>
            {
                // Only `child` and its subtree are scaled by 1.5. The root passed in keeps its
                // bounds, and so do the `ExpandablePanel` and its contents.
                DPIUtils.RelocateDPIManually(root, true);
                // The list holds a null entry next to a real button, and the call is expected to
                // go through.
                DPIUtils.RelocateDPIButtons(30, buttons, "DevExpress.XtraEditors.ButtonEdit");
            });
            Assert.Equal(new Rectangle(0, 0, 200, 100), root.Bounds);
            Assert.Equal(new Rectangle(15, 30, 60, 45), child.Bounds);
            Assert.Equal(new Padding(3), child.Padding);
            Assert.Equal(new Rectangle(3, 6, 30, 15), grandChild.Bounds);
            Assert.Equal(new Rectangle(10, 60, 100, 40), expandable.Bounds);
            Assert.Equal(new Rectangle(4, 30, 20, 10), inExpandable.Bounds);
            // The expected width of 20 equals 30 divided by the 1.5 factor.
            Assert.Equal(20, buttons[0].Width);

            var font = grandChild.Font;
            DPIUtils.DecreaseFontSize4XP(root);
            // Only on OS major version 5 is the font made one point smaller; elsewhere the size is
            // unchanged.
            Assert.Equal(Environment.OSVersion.Version.Major == 5 ? font.Size - 1 : font.Size, grandChild.Font.Size);
        }

        [Fact]
        public void ResetDpiScalesSizesLocationsPaddingsAndFontsKeepingAnchors()
        {
            var form = new System.Windows.Forms.Panel() { Size = new Size(400, 300) };
            var plain = new Button() { Text = "Plain", Bounds = new Rectangle(10, 10, 80, 24) };
            var stretched = new System.Windows.Forms.Panel() { Bounds = new Rectangle(10, 50, 300, 100), Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top };
            var corner = new System.Windows.Forms.Panel() { Bounds = new Rectangle(300, 250, 40, 20), Anchor = AnchorStyles.Right | AnchorStyles.Bottom, Padding = new Padding(2) };
            var label = new SimpleLabel() { Text = "Scaled" };
            form.Controls.AddRange(new Control[] { plain, stretched, corner });
            stretched.Controls.Add(label);
            float fontSize = label.Font.Size;

            // `ResetDPI` is called on each child and not on the parent panel, which keeps its 400
            // by 300 size for the anchor math.
            foreach (Control control in new Control[] { plain, stretched, corner })
                control.ResetDPI(144, 1.5f, true, true);
            Assert.Equal(new Rectangle(15, 15, 120, 36), plain.Bounds);
            Assert.Equal(144, plain.DPI);
            Assert.Equal(1.5f, plain.DPIFactor);
            // With left, right and top anchors the left edge goes from 10 to 15, the top from 50
            // to 75 and the height from 100 to 150. The right gap of 90 becomes 135, so the width
            // is 400 - 15 - 135 = 250.
            Assert.Equal(new Rectangle(15, 75, 400 - 15 - 135, 150), stretched.Bounds);
            // With right and bottom anchors the right gap of 60 becomes 90 and the bottom gap of
            // 30 becomes 45. The new 60 by 30 box is pinned by those gaps, giving a left of 250
            // and a top of 225.
            Assert.Equal(new Rectangle(400 - 150, 300 - 75, 60, 30), corner.Bounds);
            Assert.Equal(new Padding(3), corner.Padding);
            // The label sits inside `stretched`, so its font is scaled through its parent to 1.5
            // times, within one decimal.
            Assert.Equal(fontSize * 1.5f, label.Font.Size, 1);
            Assert.Equal(36, plain.GetDPISize(24));
            Assert.Equal(1.5f, label.GetDPIFactor());

            var fresh = new Button();
            Assert.False(fresh.IsHandleCreated);
            // `NeedCreateHandle` makes the handle exist on a control that was never shown.
            fresh.NeedCreateHandle();
            Assert.True(fresh.IsHandleCreated);
        }

        [Fact]
        public void StepsPainterDrawsTheDoneStepsAndTheRest()
        {
            var control = new System.Windows.Forms.Panel() { Size = new Size(212, 100), BackColor = Color.White };
            // The painter draws step 1 of 2 on the panel; `HeaderHeight` places its line at y =
            // 59.
            var painter = new StepsPainter(control, 1, 2);
            Assert.Equal(59, painter.HeaderHeight);
            control.Paint += (sender, e) => painter.OnPaint(e);
            using (Bitmap bitmap = Ui.Paint(control))
            {
                // At step 1, x = 50 on the line has the first color and x = 160 the grey one. The
                // bottom row is grey, and the header area above the line stays white.
                Assert.Equal(Color.FromArgb(69, 130, 191).ToArgb(), bitmap.GetPixel(50, 59).ToArgb());
                Assert.Equal(Color.FromArgb(221, 221, 221).ToArgb(), bitmap.GetPixel(160, 59).ToArgb());
                Assert.Equal(Color.FromArgb(221, 221, 221).ToArgb(), bitmap.GetPixel(100, 99).ToArgb());
                Assert.Equal(Color.White.ToArgb(), bitmap.GetPixel(100, 30).ToArgb());
            }
            // Moving to step 2 gives x = 160 the first color too, so the colored part of the line
            // grows with `LineStep`.
            painter.LineStep = 2;
            using (Bitmap bitmap = Ui.Paint(control))
                Assert.Equal(Color.FromArgb(69, 130, 191).ToArgb(), bitmap.GetPixel(160, 59).ToArgb());
        }
    }
}
