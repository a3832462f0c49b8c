/*
 * Provides a non-selectable header item for the context menu that draws a label and an optional
 * horizontal rule, sized and painted from a ContextMenuGroupStyle. currentStyle chooses between
 * the shared StyleSet's group style and this instance's Style, and GetPreferredSize and OnPaint
 * both read through it. Painting is layered: the menu's back color over the whole item, the
 * group's own back color inside the container paddings, then the text, then the line.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Runtime.InteropServices;
using ObroVik.AddIns.Common;
using ObroVik.AddIns.Styles;

namespace ObroVik.AddIns.ObdelixControls
{
    /// <summary>
    ///   <para>Represents a group in the ContextMenu.</para>
    /// </summary>
    [ComVisible(false)]
    public class ContextMenuGroup : ToolStripMenuItem
    {
        #region Private fields
        /// <summary>
        /// -1 means no override, so DPI reads the current DPIUtils value on each access.
        /// </summary>
        private int dpi = -1;
        private float dpiFactor = 1f;
        private bool useDefaultStyle = true;
        private Styles.ContextMenuGroupStyle contextMenuSeparatorStyle = new ObroVik.AddIns.Styles.ContextMenuGroupStyle(Styles.StyleSet.Instance, null);
        #endregion

        #region Overridden properties
        /// <summary>
        /// The header cannot be selected, so it acts as a label rather than a command.
        /// </summary>
        public override bool CanSelect { get { return false; } }
        #endregion

        #region New props & thing more
        /// <summary>
        ///   <para>Represents the DPI value of the ContextMenuGroup.</para>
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
                // A new DPI changes the scaled height, so Size is recomputed at once instead of
                // waiting for the next layout.
                Size = GetPreferredSize(Size.Empty);
                Invalidate();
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
                Invalidate();
            }
        }
        private Styles.ContextMenuGroupStyle currentStyle
        { get { return UseDefaultStyle ? Styles.StyleSet.Instance.ContextMenuGroup : Style; } }
        [Category("Custom"), Description("Use default style")]
        public bool UseDefaultStyle
        {
            get { return useDefaultStyle; }
            set { useDefaultStyle = value; Invalidate(); }
        }
        [Category("Custom"), Description("Style")]
        [TypeConverter(typeof(ExpandableObjectConverter)), EditorBrowsable(EditorBrowsableState.Always)]
        public Styles.ContextMenuGroupStyle Style
        {
            get { return contextMenuSeparatorStyle; }
            set { contextMenuSeparatorStyle = value; Invalidate(); }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Constructs a new ContextMenu group.
        /// </summary>
        public ContextMenuGroup()
        {
            Padding = new Padding(0);
            Margin = new Padding(0);
        }
        #endregion

        #region Overridden methods
        /// <summary>
        /// Width comes from the base item layout. Height is always the style's DefaultHeight scaled
        /// by GetDPISize for the current DPI, whatever the text or font.
        /// </summary>
        public override Size GetPreferredSize(Size constrainingSize)
        {
            Size size = base.GetPreferredSize(constrainingSize);
            size.Height = ObroVik.AddIns.Common.DPIUtils.GetDPISize(currentStyle.DefaultHeight, DPI);
            return size;
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Rectangle clientRect = new Rectangle(Point.Empty, Size);
            // The whole item is first filled with the Normal back color of the ContextMenu style
            // in the set this group style belongs to, or white when empty. This way the header
            // matches the menu around it even where its own color is inset.
            Color backColor = currentStyle.Parent.ContextMenu.Normal.BackColor;
            if (Utils.IsEmptyColor(backColor)) backColor = Color.White;
            SolidBrush backgroundSolidBrush = new SolidBrush(backColor);
            e.Graphics.FillRectangle(backgroundSolidBrush, clientRect);
            backgroundSolidBrush.Dispose();
            backgroundSolidBrush = null;
            backColor = currentStyle.GetBackColor(Styles.ControlState.Normal);
            if (!Utils.IsEmptyColor(backColor))
            {
                // ContainerPaddings are applied as given, not DPI-scaled, and only horizontally,
                // so the colored band spans the full height.
                Rectangle containerRect = new Rectangle(clientRect.X + currentStyle.ContainerPaddings.Left,
                                                        clientRect.Y,
                                                        clientRect.Width - currentStyle.ContainerPaddings.Horizontal,
                                                        clientRect.Height);
                backgroundSolidBrush = new SolidBrush(backColor);
                e.Graphics.FillRectangle(backgroundSolidBrush, containerRect);
                backgroundSolidBrush.Dispose();
                backgroundSolidBrush = null;
            }
            Rectangle textRect = Rectangle.Empty;
            // EndEllipsis with SingleLine keeps a long label on one line, ending in an ellipsis
            // instead of wrapping.
            TextFormatFlags textFlags = TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding;
            if (!String.IsNullOrEmpty(Text))
            {
                // Width is the client width minus the scaled horizontal padding plus the scaled
                // right padding, which is about the width minus the left padding, so the text runs
                // to the right edge. If scaling left 10 px paddings unchanged, a 200 px item gives
                // 200 - 20 + 10 = 190, spanning x = 10 to 200.
                textRect = new Rectangle(clientRect.X + ObroVik.AddIns.Common.DPIUtils.GetDPISize(currentStyle.TextPaddings.Left, DPI),
                                                     clientRect.Y + ObroVik.AddIns.Common.DPIUtils.GetDPISize(currentStyle.TextPaddings.Top, DPI),
                                                     clientRect.Width - ObroVik.AddIns.Common.DPIUtils.GetDPISize(currentStyle.TextPaddings.Horizontal, DPI) + ObroVik.AddIns.Common.DPIUtils.GetDPISize(currentStyle.TextPaddings.Right, DPI),
                                                     clientRect.Height - ObroVik.AddIns.Common.DPIUtils.GetDPISize(currentStyle.TextPaddings.Vertical, DPI));
                TextRenderer.DrawText(e.Graphics, Text,
                   currentStyle.GetFont(Styles.ControlState.Normal, DPI),
                   textRect,
                   currentStyle.GetForeColor(Styles.ControlState.Normal), textFlags);
            }
            Color lineColor = currentStyle.LineColor;
            // The rule is skipped when the style gives no line color or a line height of zero or
            // less.
            if (!Utils.IsEmptyColor(lineColor) && currentStyle.LineHeight > 0)
            {
                Pen linePen = new Pen(lineColor, currentStyle.LineHeight);
                // To center the line, the line height is taken off the item height before halving.
                // The scaled LinePaddings trim both ends, while LineHeight itself is not
                // DPI-scaled.
                int lineCenterY = Convert.ToInt32((clientRect.Height - currentStyle.LineHeight) / 2);
                e.Graphics.DrawLine(linePen,
                    clientRect.X + ObroVik.AddIns.Common.DPIUtils.GetDPISize(currentStyle.LinePaddings.Left, DPI),
                    lineCenterY,
                    clientRect.X + clientRect.Width - ObroVik.AddIns.Common.DPIUtils.GetDPISize(currentStyle.LinePaddings.Right, DPI),
                    lineCenterY);
                linePen.Dispose();
                linePen = null;
            }
        }
        #endregion
    }

}
