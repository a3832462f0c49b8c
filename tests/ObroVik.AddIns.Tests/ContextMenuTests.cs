using System;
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
                Ui.Call(owner, "WndProc", Message.Create(owner.Handle, 0x007B, owner.Handle, new IntPtr(10 | 10 << 16)));
                Application.DoEvents();
                Assert.True(menu.IsOpened);

                StyleSet set = StyleSet.Instance;
                Font font = set.ContextMenu.GetFont(ControlState.Normal, 96);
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
                Assert.Equal(new Size(text.Width + paddings.Horizontal, text.Height + paddings.Vertical), tooltip.GetRectangle().Size);
                Ui.Call(item, "OnMouseLeave", EventArgs.Empty);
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
    }
}
