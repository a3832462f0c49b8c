/*
 * A panel that serves as one page of a tab control and also measures and paints its own tab header
 * from a TabHeaderStyle. GetTabWidth gives the header width from the style's horizontal text
 * paddings plus the text width in the Normal-state font. DrawHeader fills the background, draws
 * the centered text, adds a dotted focus box when pressed and focused, then draws whichever
 * borders the style enables. Changing Text raises PropertiesChanged.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ObroVik.AddIns.Styles;

namespace ObroVik.AddIns.ObdelixControls
{
    [ComVisible(false)]
    public class TabPage : Panel
    {
        public override string Text
        {
            get { return base.Text; }
            set
            {
                // The base text is stored before the event fires, so handlers read the new value.
                base.Text = value;
                if (PropertiesChanged != null)
                    PropertiesChanged(this, EventArgs.Empty);
            }
        }

        public event EventHandler PropertiesChanged = delegate { };

        /// <summary>
        /// DrawHeader uses this control's back color when the style gives an empty back color for
        /// the state; without a parent, the page's own BackColor is used.
        /// </summary>
        public TabControl ParentTabControl = null;

        /// <summary>
        /// In this file only GetTabWidth reads this flag, making the tab zero wide; DrawHeader does
        /// not check it.
        /// </summary>
        public bool Hidden = false;

        public TabPage()
        {
        }

        public int GetTabWidth(TabHeaderStyle style)
        {
            if (Hidden)
                return 0;

            int width = 0;
            width += ControlDPIExtensions.GetDPISize(this, style.TextPaddings.Horizontal, DPI);
            Size textSize = Size.Empty;
            if (!string.IsNullOrEmpty(Text))
                textSize = Utils.MeasureText(Text, style.GetFont(ControlState.Normal, DPI));
            width += textSize.Width;
            return width;
        }

        public void DrawHeader(Graphics g, Rectangle baseRect, ControlState state, TabHeaderStyle currentStyle, bool focused)
        {
            Color backColor = currentStyle.GetBackColor(state);
            if (Utils.IsEmptyColor(backColor))
                backColor = ParentTabControl == null ? BackColor : ParentTabControl.BackColor;
            using (SolidBrush brush = new SolidBrush(backColor))
            {
                g.FillRectangle(brush, baseRect);
            }

            Size textSize = Size.Empty;
            if (!string.IsNullOrEmpty(Text))
            {
                Font font = currentStyle.GetFont(state, DPI);
                textSize = Utils.MeasureText(Text, font);
                // Only the vertical paddings shrink the text box; horizontal centering spans the
                // full header width.
                Rectangle textRect = new Rectangle(baseRect.X, baseRect.Y + currentStyle.TextPaddings.Top, baseRect.Width, baseRect.Height - currentStyle.TextPaddings.Vertical);
                TextFormatFlags flags = TextFormatFlags.HorizontalCenter | TextFormatFlags.NoClipping | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding;
                TextRenderer.DrawText(g, Text, font, textRect, currentStyle.GetForeColor(state), flags);
            }

            if (state == ControlState.Pressed & focused)
            {
                int margin = 2;
                Rectangle focusRect = baseRect;
                if (!textSize.IsEmpty)
                {
                    // The box is centered on the text and widened by four margins. For a 100x30
                    // header with 40x14 text and margin 2, this gives X 26, Y 8, width 48, height
                    // 16.
                    focusRect = new Rectangle(
                        baseRect.X + (baseRect.Width - textSize.Width) / 2 - margin * 2,
                        baseRect.Y + (baseRect.Height - textSize.Height) / 2,
                        textSize.Width + margin * 4,
                        textSize.Height + margin);
                }
                using (Pen focusPen = new Pen(currentStyle.GetFocusColor(state), 1f))
                {
                    focusPen.DashStyle = DashStyle.Dot;
                    // The drawn box is inset by one margin per side and reduced by one pixel, so
                    // the example draws at 28,10 with size 43x11.
                    g.DrawRectangle(focusPen, new Rectangle(focusRect.X + margin, focusRect.Y + margin, focusRect.Width - margin * 2 - 1, focusRect.Height - margin * 2 - 1));
                }
            }

            Color borderColor = currentStyle.GetBorderColor(state);
            int borderWidth = currentStyle.GetBorderWidth(state);
            if (!Utils.IsEmptyColor(borderColor) && borderWidth > 0)
            {
                using (Pen borderPen = new Pen(borderColor, borderWidth))
                {
                    int top = baseRect.Y;
                    // The bottom and right lines are moved inward by the border width. With height
                    // 30 and width 2, the bottom line sits at Y+28.
                    int bottom = baseRect.Y + baseRect.Height - borderWidth;
                    if (currentStyle.Borders.ShowTopBorder(state))
                        g.DrawLine(borderPen, new Point(baseRect.X, top), new Point(baseRect.X + baseRect.Width, top));
                    if (currentStyle.Borders.ShowRightBorder(state))
                        g.DrawLine(borderPen, new Point(baseRect.X + baseRect.Width - borderWidth, top), new Point(baseRect.X + baseRect.Width - borderWidth, bottom));
                    if (currentStyle.Borders.ShowBottomBorder(state))
                        g.DrawLine(borderPen, new Point(baseRect.X, bottom), new Point(baseRect.X + baseRect.Width - borderWidth, bottom));
                    if (currentStyle.Borders.ShowLeftBorder(state))
                        g.DrawLine(borderPen, new Point(baseRect.X, top), new Point(baseRect.X, bottom));
                }
            }
        }
    }
}
