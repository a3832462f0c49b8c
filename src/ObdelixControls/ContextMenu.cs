/*
 * Shows a styled context menu that paints its own background and border from a ContextMenuStyle,
 * sizes its width from measured item text, and opens submenus to the left when the menu is near
 * the right edge of the screen. currentStyle picks either the shared StyleSet's menu style or this
 * instance's Style, and every paint and size step reads through it. A DPI value set on the menu is
 * passed on to child items that expose a DPI property. A static preview API builds a sample button
 * that shows a demo menu.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Runtime.InteropServices;
using ObroVik.AddIns.Common;
using ObroVik.AddIns.Styles;
using System.Reflection;

namespace ObroVik.AddIns.ObdelixControls
{
    /// <summary>
    /// Context menu class.
    /// </summary>
    [ComVisible(false)]
    public class ContextMenu : ContextMenuStrip
    {
        #region Private fields
        /// <summary>
        /// -1 means no override: the DPI getter then reads DPIUtils.DPI on every call, so the menu
        /// follows that value until one is set here.
        /// </summary>
        private int dpi = -1;
        private float dpiFactor = 1f;
        private bool useDefaultStyle = true;
        private Styles.ContextMenuStyle contextMenuStyle = new ObroVik.AddIns.Styles.ContextMenuStyle(Styles.StyleSet.Instance, null);
        #endregion

        #region New props & thing more
        /// <summary>
        ///   <para>Represents the DPI value of the ContextMenu.</para>
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int DPI
        {
            get { return dpi == -1 ? Convert.ToInt32(ObroVik.AddIns.Common.DPIUtils.DPI) : dpi; }
            set
            {
                if (dpi == value) return;
                dpi = value;
                // Only items whose runtime type has a DPI property get the new value, found and
                // set by reflection so any item class can take part. Layout is suspended so the
                // menu re-lays out once after all items change, not once per item.
                if (Items != null && Items.Count > 0)
                {
                    SuspendLayout();
                    foreach (ToolStripItem item in Items)
                        if (item.GetType().GetProperty("DPI") != null)
                            item.GetType().InvokeMember("DPI", BindingFlags.SetProperty, null, item, new object[] { dpi });
                    ResumeLayout(true);
                }
            }
        }
        /// <summary>
        ///   <para>Returns or sets the DPI factor, the ratio of the property DPI over the font size (the font size factor).</para>
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public float DPIFactor
        {
            get { return dpiFactor; }
            set
            {
                if (dpiFactor == value) return;
                dpiFactor = value;
                // While hidden the value is only stored, with no repaint.
                if (Visible)
                    Invalidate();
            }
        }
        /// <summary>
        /// The one place where the style is chosen: the shared default menu style when
        /// UseDefaultStyle is true, otherwise this instance's Style. Changing either property
        /// repaints.
        /// </summary>
        private Styles.ContextMenuStyle currentStyle
        { get { return UseDefaultStyle ? Styles.StyleSet.Instance.ContextMenu : Style; } }
        [Category("Custom"), Description("Use default style")]
        public bool UseDefaultStyle
        {
            get { return useDefaultStyle; }
            set { useDefaultStyle = value; Invalidate(); }
        }
        [Category("Custom"), Description("Style")]
        [TypeConverter(typeof(ExpandableObjectConverter)), EditorBrowsable(EditorBrowsableState.Always)]
        public Styles.ContextMenuStyle Style
        {
            get { return contextMenuStyle; }
            set { contextMenuStyle = value; Invalidate(); }
        }
        /// <summary>
        /// Set in OnOpened after base has raised Opened, and cleared in OnClosed before base raises
        /// Closed, so handlers of both events see it as false.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsOpened { get; private set; }
        #endregion

        #region Constructor
        /// <summary>
        /// Constructs a new context menu.
        /// </summary>
        public ContextMenu()
        {
            Padding = new Padding(0);
            Margin = new Padding(0);
        }
        #endregion

        #region Overridden methods
        /// <summary>
        /// Keeps the height from the base layout but replaces the width with that of the widest
        /// item. Each item counts its text width (or a DPI-scaled 30 for a separator), plus any
        /// shortcut text width, two DPI-scaled 30 margins and a DPI-scaled 16. If GetDPISize
        /// returned sizes unchanged, a 100 px label with a 40 px shortcut needs 100 + 40 + 60 + 16
        /// = 216. With no items the width is 0.
        /// </summary>
        public override Size GetPreferredSize(Size proposedSize)
        {
            Size size = base.GetPreferredSize(proposedSize);
            Font font = currentStyle.GetFont(Styles.ControlState.Normal, DPI);
            int maxSize = 0;
            foreach (ToolStripMenuItem menuItem in Items)
            {
                int itemSize = 0;
                if (menuItem is ContextMenuSeparator)
                    itemSize = ObroVik.AddIns.Common.DPIUtils.GetDPISize(30, DPI);
                else
                    itemSize = Utils.MeasureText(menuItem.Text, font).Width;
                if (menuItem is ContextMenuItem && ! string.IsNullOrEmpty((menuItem as ContextMenuItem).ShortcutString))
                    itemSize += Utils.MeasureText((menuItem as ContextMenuItem).ShortcutString, font).Width;
                itemSize += ObroVik.AddIns.Common.DPIUtils.GetDPISize(30, DPI) * 2 + ObroVik.AddIns.Common.DPIUtils.GetDPISize(16, DPI);
                if (itemSize > maxSize)
                    maxSize = itemSize;
            }
            size.Width = maxSize;
            return size;
        }
        protected override void SetVisibleCore(bool visible)
        {
            base.SetVisibleCore(visible);
            // Runs on every show and hide, so ShowItemToolTips is forced back to false even if a
            // caller set it, and the strip does not show item ToolTipText itself.
            ShowItemToolTips = false;
        }
        protected override void OnOpened(EventArgs e)
        {
            base.OnOpened(e);
            IsOpened = true;
            setSubmenusDirections();
        }
        protected override void OnClosed(ToolStripDropDownClosedEventArgs e)
        {
            IsOpened = false;
            base.OnClosed(e);
        }
        private void setSubmenusDirections()
        {
            Screen screen = Screen.FromControl(this);
            // Takes the screen X of a point one menu width past the right of the display area. If
            // that reaches the right edge of the working area of the monitor holding the menu, a
            // submenu of about the same width would not fit, so submenus open to the left.
            bool closeToRight = (PointToScreen(new Point(DisplayRectangle.Right + Width, 0)).X >= screen.WorkingArea.Right);
            foreach (ToolStripMenuItem menuItem in Items)
            {
                if (!menuItem.HasDropDownItems) continue;
                menuItem.DropDownDirection = closeToRight ? ToolStripDropDownDirection.Left : ToolStripDropDownDirection.Right;
            }
        }
        /// <summary>
        /// Replaces the base background with the style's Normal back color, or white when the style
        /// gives none.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            Rectangle clientRect = ClientRectangle;
            Color backColor = currentStyle.GetBackColor(Styles.ControlState.Normal);
            if (Utils.IsEmptyColor(backColor)) backColor = Color.White;
            SolidBrush backgroundBrush = new SolidBrush(backColor);
            e.Graphics.FillRectangle(backgroundBrush, clientRect);
            backgroundBrush.Dispose();
            backgroundBrush = null;
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Rectangle clientRect = ClientRectangle;
            Color borderColor = currentStyle.GetBorderColor(Styles.ControlState.Normal);
            int borderWidth = currentStyle.GetBorderWidth(Styles.ControlState.Normal);
            if (Utils.IsEmptyColor(borderColor)) return;
            if (!(borderWidth > 0)) return;
            Pen borderPen = new Pen(borderColor, borderWidth);
            // Width and height are reduced by the border width so the right and bottom edges stay
            // inside the client area. For a 200 x 100 menu with a 1 px border the rectangle is 199
            // x 99, so its far edges fall on the last pixel column and row.
            e.Graphics.DrawRectangle(borderPen, new Rectangle(clientRect.X, clientRect.Y, clientRect.Width - borderWidth, clientRect.Height - borderWidth));
            borderPen.Dispose();
            borderPen = null;
        }
        #endregion

        #region Static API
        /// <summary>
        ///   <para>Returns a list of sample controls for previewing the context menu.</para>
        /// </summary>
        public static System.Collections.Generic.List<Control> GetPreviewControls()
        {
            // Returns a single button; the sample menu is only built when that button is clicked.
            System.Collections.Generic.List<Control> controls = new System.Collections.Generic.List<Control>();
            Button sampleButton = new Button();
            sampleButton.ButtonType = ButtonType.Default;
            sampleButton.WithArrow = true;
            sampleButton.Image = null;
            sampleButton.Text = null;
            sampleButton.Click += new EventHandler(onButton1Click);
            controls.Add(sampleButton);
            return controls;
        }
        /// <summary>
        /// Holds the last sample menu so each click disposes the previous one before building a new
        /// one.
        /// </summary>
        private static ContextMenu previewMenu = null;
        private static void onButton1Click(object sender, EventArgs e)
        {
            if (previewMenu != null)
                previewMenu.Dispose();
            ContextMenu contextMenu = previewMenu = new ContextMenu();
            // The sample covers a group header, tooltips, a disabled item, shortcut keys, a
            // checked item, a submenu and separators.
            ContextMenuGroup group1 = new ContextMenuGroup();
            group1.Text = "Test Group";
            contextMenu.Items.Add(group1);
            ContextMenuItem item1 = new ContextMenuItem();
            item1.Text = "New template";
            item1.ToolTipText = "Test 123456";
            contextMenu.Items.Add(item1);
            ContextMenuItem item2 = new ContextMenuItem();
            item2.Text = "New folder";
            contextMenu.Items.Add(item2);
            ContextMenuSeparator separator1 = new ContextMenuSeparator();
            contextMenu.Items.Add(separator1);
            ContextMenuItem item3 = new ContextMenuItem();
            item3.Text = "Add to favorites";
            item3.Enabled = false;
            contextMenu.Items.Add(item3);
            ContextMenuItem item4 = new ContextMenuItem();
            item4.Text = "New template";
            item4.ShortcutKeys = Keys.Insert;
            contextMenu.Items.Add(item4);
            ContextMenuSeparator separator2 = new ContextMenuSeparator();
            contextMenu.Items.Add(separator2);
            ContextMenuItem item5 = new ContextMenuItem();
            item5.Text = "Export to the selected folder";
            item5.DropDownItems.Add(new ContextMenuItem() { Text = item4.Text, ShortcutKeys = item4.ShortcutKeys });
            contextMenu.Items.Add(item5);
            ContextMenuItem item6 = new ContextMenuItem();
            item6.Text = "New template";
            item6.Checked = true;
            contextMenu.Items.Add(item6);
            ContextMenuSeparator separator3 = new ContextMenuSeparator();
            contextMenu.Items.Add(separator3);
            ContextMenuItem item7 = new ContextMenuItem();
            item7.Text = "New template";
            item7.ShortcutKeys = Keys.Insert;
            contextMenu.Items.Add(item7);
            ContextMenuItem item8 = new ContextMenuItem();
            item8.Text = "New template";
            item8.ShortcutKeys = Keys.A | Keys.Control;
            item8.ToolTipText = "Test 123456";
            contextMenu.Items.Add(item8);
            // Opens the menu directly below the clicked button, left edges aligned; sender must be
            // the Button this handler was attached to.
            contextMenu.Show((sender as Button).PointToScreen(new Point(0, (sender as Button).Height)));
        }
        #endregion
    }
}
