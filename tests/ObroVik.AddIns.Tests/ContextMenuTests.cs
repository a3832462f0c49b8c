/*
 * Checks the styled context menu: item heights from the StyleSet, the menu's width from its widest
 * item, clicks, hover tooltips and how they close, painting of separators and group captions, and
 * that a tooltip on screen is the size of its text. The expected sizes are computed from the
 * StyleSet fonts at 96 DPI. Menus and forms are closed in finally blocks so a failed assert does
 * not leave a window open for the next test.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ObroVik.AddIns.ObdelixControls;
using ObroVik.AddIns.Styles;
using Xunit;
using ContextMenu = ObroVik.AddIns.ObdelixControls.ContextMenu;

namespace ObroVik.AddIns.Tests
{
    public class ContextMenuTests
    {
        [Fact]
        public void ItemsTakeTheirSizesFromTheStyleSetClickAndShowTheirTooltip()
        {
            var menu = new ContextMenu();
            var group = new ContextMenuGroup() { Text = "Templates" };
            var item = new ContextMenuItem() { Text = "New template", ToolTipText = "Creates a template" };
            var longer = new ContextMenuItem() { Text = "Open the folder of the templates", ShortcutKeys = Keys.Control | Keys.O };
            var separator = new ContextMenuSeparator();
            menu.Items.Add(group);
            menu.Items.Add(item);
            menu.Items.Add(separator);
            menu.Items.Add(longer);
            var owner = new ObdelixControls.Button() { Text = "Menu", AutoSize = true };
            Form form = Ui.Show(owner);
            try
            {
                // A right click: the control's WM_CONTEXTMENU opens its menu.
                owner.ContextMenuStrip = menu;
                // The lParam packs the point (10, 10) as x in the low word and y in the high word:
                // 10 | 10 << 16 is 10 | 655360, since << binds tighter than |, giving 655370.
                Ui.Call(owner, "WndProc", Message.Create(owner.Handle, 0x007B, owner.Handle, new IntPtr(10 | 10 << 16)));
                Application.DoEvents();
                Assert.True(menu.IsOpened);

                StyleSet set = StyleSet.Instance;
                Font font = set.ContextMenu.GetFont(ControlState.Normal, 96);
                // The longest item with its shortcut sets the width: the widths of its text and
                // shortcut string plus a fixed 76 pixels (30 * 2 + 16).
                int expected = Utils.MeasureText(longer.Text, font).Width + Utils.MeasureText(longer.ShortcutString, font).Width + 30 * 2 + 16;
                Assert.Equal(expected, menu.GetPreferredSize(Size.Empty).Width);
                Assert.Equal(set.ContextMenuItem.DefaultHeight, item.GetPreferredSize(Size.Empty).Height);
                Assert.Equal(set.ContextMenuSeparator.DefaultHeight, separator.GetPreferredSize(Size.Empty).Height);
                Assert.Equal(set.ContextMenuGroup.DefaultHeight, group.GetPreferredSize(Size.Empty).Height);

                int clicks = 0;
                item.Click += (sender, e) => clicks++;
                item.PerformClick();
                Assert.Equal(1, clicks);

                Ui.Call(item, "OnMouseHover", EventArgs.Empty);
                var tooltip = Ui.Field<Tooltip>(item, "tooltip");
                Padding paddings = set.Tooltip.TextPaddings;
                Size text = Utils.MeasureText(item.ToolTipText, set.Tooltip.GetFont(ControlState.Normal, 96), false);
                // The tooltip must measure its text, unwrapped, plus the style's text paddings on
                // each axis.
                Assert.Equal(new Size(text.Width + paddings.Horizontal, text.Height + paddings.Vertical), tooltip.GetRectangle().Size);
                Ui.Call(item, "OnMouseLeave", EventArgs.Empty);
                // The tooltip must be gone within about a second of the mouse leaving: at most 50
                // waits of 20 ms, pumping messages each time.
                for (int i = 0; i < 50 && Ui.Field<Tooltip>(item, "tooltip") != null; i++)
                {
                    System.Threading.Thread.Sleep(20);
                    Application.DoEvents();
                }
                Assert.Null(Ui.Field<Tooltip>(item, "tooltip"));
            }
            finally
            {
                menu.Close();
                form.Close();
            }
        }

        [Fact]
        public void EachItemPaintsInItsOwnRowAndTheMenuKeepsItsWidth()
        {
            var menu = new ContextMenu();
            var group = new ContextMenuGroup() { Text = "Templates" };
            var separator = new ContextMenuSeparator();
            menu.Items.AddRange(new ToolStripItem[] { group, new ContextMenuItem() { Text = "New template" }, separator, new ContextMenuItem() { Text = "Open folder" } });
            var widths = new List<int>();
            // Showing and closing three times must give the same width each time, so the width
            // does not grow from one showing to the next.
            for (int i = 0; i < 3; i++)
            {
                menu.Show(new Point(50, 50));
                Application.DoEvents();
                widths.Add(menu.Width);
                menu.Close();
            }
            Assert.Equal(new[] { widths[0], widths[0], widths[0] }, widths);

            menu.Show(new Point(50, 50));
            Application.DoEvents();
            try
            {
                using (Bitmap bitmap = Ui.Paint(menu))
                {
                    Rectangle line = separator.Bounds;
                    // The separator's line is centred in its row: for a 9-pixel row and a 1-pixel
                    // line, y is line.Y + 4.
                    int y = line.Y + (line.Height - StyleSet.Instance.ContextMenuSeparator.LineHeight) / 2;
                    Assert.Equal(StyleSet.Instance.ContextMenuSeparator.LineColor.ToArgb(), bitmap.GetPixel(line.X + line.Width / 2, y).ToArgb());
                    Rectangle caption = group.Bounds;
                    int dark = 0;
                    for (int x = caption.Left; x < caption.Right; x++)
                        for (int row = caption.Top; row < caption.Bottom; row++)
                            dark += bitmap.GetPixel(x, row).GetBrightness() < 0.5f ? 1 : 0;
                    Assert.True(dark > 10, "The group's caption is not in its row");
                    int middle = caption.Top + (caption.Height - StyleSet.Instance.ContextMenuGroup.LineHeight) / 2;
                    // Twelve pixels in from the right, at the height where a line of LineHeight
                    // would sit centred, the caption row must show the group's normal background.
                    Assert.Equal(StyleSet.Instance.ContextMenuGroup.Normal.BackColor.ToArgb(), bitmap.GetPixel(caption.Right - 12, middle).ToArgb());
                }
            }
            finally
            {
                menu.Close();
            }
        }

        [Fact]
        public void ATipShownAtAPointTakesTheSizeOfItsTextAndShowsForAMenuWithoutSourceControl()
        {
            Form form = Ui.Show();
            try
            {
                var tooltip = new Tooltip();
                Size shown = Size.Empty;
                tooltip.Popup += (sender, e) => shown = e.ToolTipSize;
                tooltip.Show("Creates a template", form, new Point(10, 10), 1000);
                // Popup reports the size the tip will take, so the tip's rectangle is the
                // reference size for both menus below.
                Assert.Equal(tooltip.GetRectangle().Size, shown);
                Size text = shown;
                int border = StyleSet.Instance.Tooltip.GetBorderColor(ControlState.Normal).ToArgb();

                // The two ways of showing: at a screen point with no control, and relative to the
                // form.
                foreach (Action<ContextMenu> show in new Action<ContextMenu>[] { m => m.Show(new Point(60, 60)), m => m.Show(form, new Point(10, 10)) })
                {
                    var menu = new ContextMenu();
                    var item = new ContextMenuItem() { Text = "New template", ToolTipText = "Creates a template" };
                    menu.Items.Add(item);
                    show(menu);
                    Application.DoEvents();
                    Ui.Call(item, "OnMouseHover", EventArgs.Empty);
                    Application.DoEvents();
                    // On the screen: the tip's border at both ends of the size of its text, its background between.
                    Rectangle tip = Ui.Field<Tooltip>(item, "tooltip").GetRectangle();
                    Assert.Equal(text, tip.Size);
                    // Two extra columns are read so the pixel just past the tip's right edge can
                    // be checked as not being border.
                    using (var screen = new Bitmap(tip.Width + 2, tip.Height))
                    {
                        using (Graphics graphics = Graphics.FromImage(screen))
                            graphics.CopyFromScreen(tip.X, tip.Y, 0, 0, screen.Size);
                        int middle = tip.Height / 2;
                        // The border is expected at both end columns, and white just inside the
                        // left one; CopyFromScreen reads what is really on screen, so the tip must
                        // be shown and uncovered at that moment.
                        Assert.Equal(new[] { border, Color.White.ToArgb(), border }, new[] { screen.GetPixel(0, middle).ToArgb(), screen.GetPixel(2, middle).ToArgb(), screen.GetPixel(tip.Width - 1, middle).ToArgb() });
                        Assert.NotEqual(border, screen.GetPixel(tip.Width + 1, middle).ToArgb());
                    }
                    menu.Close();
                }
            }
            finally
            {
                form.Close();
            }
        }
    }
}
