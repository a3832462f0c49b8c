/*
 * A context menu item that draws all of itself from a style object instead of the default
 * ToolStrip renderer. OnPaint paints in layers: background, then a check glyph or image, then the
 * text, then the shortcut text, then a submenu arrow, all placed with style paddings scaled
 * through DPIUtils.GetDPISize. The style is picked on each use: the shared
 * StyleSet.Instance.ContextMenuItem when UseDefaultStyle is true, otherwise this item's own Style.
 * Hovering opens a custom Tooltip, leaving hides it through a short timer, and while the pointer
 * is over the tooltip the item is painted as Normal rather than Hover.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using ObroVik.AddIns;
using ObroVik.AddIns.Common;
using ObroVik.AddIns.Styles;

namespace ObroVik.AddIns.ObdelixControls
{
	[ComVisible(false)]
	public class ContextMenuItem : ToolStripMenuItem
	{
		#region private Fields
		/// <summary>
		/// -1 means no DPI has been assigned, so the DPI getter reads DPIUtils.DPI on every call
		/// and the item follows the global value until a DPI is set; assigning -1 returns it to
		/// that fallback.
		/// </summary>
		private int dpi = -1;
		private float dpiFactor = 1f;
        /// <summary>
        /// Non-null only while a tooltip is shown, so tryShowTooltip does nothing and never stacks
        /// a second tooltip until this is cleared.
        /// </summary>
        private Tooltip tooltip = null;
        /// <summary>
        /// Non-null only while a hide is pending, so repeated mouse-leave events schedule a single
        /// hide.
        /// </summary>
        private Timer timer = null;
		private bool useDefaultStyle = true;
		/// <summary>
		/// Used only when UseDefaultStyle is false; otherwise currentStyle returns the shared style
		/// set entry.
		/// </summary>
		private ContextMenuItemStyle contextMenuItemStyle = new ContextMenuItemStyle(StyleSet.Instance, null);
		private SpriteSet imageSprite = null;
		#endregion private Fields

		#region Properties
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int DPI 
		{ 
			get 
            {
                if (this.dpi == -1)
                    return Convert.ToInt32(DPIUtils.DPI); 
				return this.dpi; 
			}
			set 
			{
				// Assigning the same DPI returns early and skips the font and size work below.
				if (this.dpi == value)
					return;
				this.dpi = value;
                // The font is resolved for the Normal state at the new DPI and only assigned when
                // it differs, then the height is recomputed through GetPreferredSize.
                Font currFont = currentStyle.GetFont(ControlState.Normal, this.DPI);
                if (!this.Font.Equals(currFont))
				    this.Font = currentStyle.GetFont(ControlState.Normal, this.DPI);
				this.Size = GetPreferredSize(Size.Empty);
				if (this.Visible)
					this.Invalidate();
			} 
		}
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public float DPIFactor
        {
            get
            {
                return this.dpiFactor;
            }
            set
            {
                if (this.dpiFactor == value)
                    return;
                this.dpiFactor = value;
                if (this.Visible)
                    this.Invalidate();
            }
        }
        /// <summary>
        /// Evaluated on every access, so switching UseDefaultStyle or replacing Style changes what
        /// the next measure or paint uses.
        /// </summary>
        private ContextMenuItemStyle currentStyle
        {
            get
            {
                if (this.UseDefaultStyle)
                    return StyleSet.Instance.ContextMenuItem;
                return this.Style;
            }
        }
        [Category("Custom")]
        [Description("Use default style")]
        public bool UseDefaultStyle
        {
            get
            {
                return this.useDefaultStyle;
            }
            set
            {
                this.useDefaultStyle = value;
                this.Invalidate();
            }
        }
        [Category("Custom")]
        [Description("Style")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public ContextMenuItemStyle Style
        {
            get
            {
                return this.contextMenuItemStyle;
            }
            set
            {
                this.contextMenuItemStyle = value;
                this.Invalidate();
            }
        }
        [Category("Custom")]
        public string ShortcutString
        {
            get
            {
                // A non-empty ShortcutKeyDisplayString is used even when ShowShortcutKeys is
                // false. Otherwise key text is built only when keys are shown and set, for example
                // Control+S becoming "Ctrl+S" through KeysConverter. A null result makes OnPaint
                // skip the shortcut.
                if ((this.ShowShortcutKeys && this.ShortcutKeys != Keys.None) || !String.IsNullOrEmpty(this.ShortcutKeyDisplayString))
                {
                    string shortcutString = ShortcutKeyDisplayString;
                    if (String.IsNullOrEmpty(shortcutString))
                    {
                        KeysConverter kc = new KeysConverter();
                        shortcutString = kc.ConvertToString(ShortcutKeys);
                    }
                    return shortcutString;
                }
                return null;
            }
        }
        [Category("Custom")]
        [Description("ImageSprite")]
        public SpriteSet ImageSprite
        {
            get
            {
                return this.imageSprite;
            }
            set
            {
                this.imageSprite = value;
                this.Invalidate();
            }
        }
		#endregion

		#region Overrides
        /// <summary>
        /// Disabled items report that they cannot be selected.
        /// </summary>
        public override bool CanSelect
        {
            get
            {
                return this.Enabled;
            }
        }

		#endregion Overrides

		public ContextMenuItem() : base()
		{
			// Zero padding and margin leave all spacing to the style paddings applied in OnPaint
			// and to the style height.
			this.Padding = new System.Windows.Forms.Padding(0);
			this.Margin = new System.Windows.Forms.Padding(0);
		}

		/// <summary>
		/// The width comes from the base measurement, and the height is always replaced by the
		/// style DefaultHeight scaled to the current DPI.
		/// </summary>
		public override Size GetPreferredSize(Size constrainingSize)
		{
			Size ps = base.GetPreferredSize(constrainingSize);
			ps.Height = DPIUtils.GetDPISize(this.currentStyle.DefaultHeight, this.DPI);
			return ps;
		}

		#region Helper
		/// <summary>
		/// The order of checks sets the priority: Disabled, then Pressed, then pointer over the
		/// tooltip (forced Normal), then Hover, then Normal.
		/// </summary>
		private ControlState getState()
		{
			if (!this.Enabled)
				return ControlState.Disabled;
			if (this.Pressed)
				return ControlState.Pressed;
            if (this.isMouseOverTooltip())
                return ControlState.Normal;
			if (this.Selected)
				return ControlState.Hover;
			return ControlState.Normal;
		}
		/// <summary>
		/// A non-empty sprite takes precedence over Image and supplies an image sized for the
		/// current DPI.
		/// </summary>
		private Image getImage()
		{
			if (this.ImageSprite != null && !this.ImageSprite.IsEmpty)
				return this.ImageSprite.GetImage(this.DPI);
			return this.Image;
		}
        /// <summary>
        /// The whole rectangle is first filled with the context menu's Normal back color, or white
        /// if that is empty. The state color is then filled inset by ContainerPaddings on the left
        /// and right, so the side strips keep the menu color. An empty state color leaves only the
        /// first fill.
        /// </summary>
        private void paintBackground(Graphics g, Rectangle rect, ControlState state)
        {
            Color backColor = currentStyle.Parent.ContextMenu.Normal.BackColor;
            if (Utils.IsEmptyColor(backColor))
                backColor = Color.White;
            
            SolidBrush br = new SolidBrush(backColor);
            g.FillRectangle(br, rect);
            br.Dispose(); br = null;

            backColor = currentStyle.GetBackColor(state);
            if (!Utils.IsEmptyColor(backColor))
            {
                Rectangle rectBackground = new Rectangle(
                    rect.X + currentStyle.ContainerPaddings.Left, rect.Y, 
                    rect.Width - currentStyle.ContainerPaddings.Horizontal, rect.Height);
                br = new SolidBrush(backColor);
                g.FillRectangle(br, rectBackground);
                br.Dispose(); br = null;
            }
        }
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			// The state is computed once so the background, text font and text color all agree
			// within one paint.
			ControlState state = getState();
            Rectangle rect = new Rectangle(Point.Empty, this.Size);
            paintBackground(e.Graphics, rect, state);

            // The second pass covers ContentRectangle, and every later position is measured from
            // this rectangle.
            rect = this.ContentRectangle;
            paintBackground(e.Graphics, rect, state);

			//Draw CheckGlyph or Image
			Rectangle rectIcon = Rectangle.Empty;
			Image img = this.getImage();
			// A checked item shows the check glyph instead of its image. If the glyph sprite
			// returns null, rectIcon stays empty and the text falls back to TextPaddings.Left.
			if (this.CheckState == CheckState.Checked)
			{
				Image imgChecked = this.currentStyle.CheckGlyphSprite.GetImage(this.DPI);
				if (imgChecked != null)
				{
					rectIcon = new Rectangle(
						rect.X + DPIUtils.GetDPISize(this.currentStyle.ImagePaddings.Left, this.DPI), 
						rect.Y + Convert.ToInt32((rect.Height - imgChecked.Height) / 2), 
						imgChecked.Width, imgChecked.Height);
					if (this.Enabled)
						e.Graphics.DrawImage(imgChecked, rectIcon);
					else
						ControlPaint.DrawImageDisabled(e.Graphics, imgChecked, rectIcon.X, rectIcon.Y, Color.Transparent);
				}
			}
			else if (img != null)
			{
				rectIcon = new Rectangle(
					rect.X + DPIUtils.GetDPISize(this.currentStyle.ImagePaddings.Left, this.DPI), 
					rect.Y + Convert.ToInt32((rect.Height - img.Height) / 2), 
					img.Width, img.Height);
				if (this.Enabled)
					e.Graphics.DrawImage(img, rectIcon);
				else
					ControlPaint.DrawImageDisabled(e.Graphics, img, rectIcon.X, rectIcon.Y, Color.Transparent);
			}

			//Draw Text
			Rectangle rectText = Rectangle.Empty;
			// The shortcut text below reuses these flags, so both texts are single-line,
			// vertically centered and cut with an ellipsis.
			TextFormatFlags textFormatFlags = 
				TextFormatFlags.EndEllipsis | 
				TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding;
			if (!String.IsNullOrEmpty(this.Text))
			{
				// With an icon, the text starts after the icon plus ImagePaddings.Right; without
				// one, it starts at TextPaddings.Left. The width removes the matching horizontal
				// padding and then adds TextPaddings.Right back. The height loses the vertical
				// text paddings.
				rectText = new Rectangle(
					rectIcon.IsEmpty ? 
						rect.X + DPIUtils.GetDPISize(this.currentStyle.TextPaddings.Left, this.DPI) : 
						rectIcon.Right + DPIUtils.GetDPISize(this.currentStyle.ImagePaddings.Right, this.DPI) , 
					rect.Y + DPIUtils.GetDPISize(this.currentStyle.TextPaddings.Top, this.DPI), 
					rect.Width - (rectIcon.IsEmpty ? 
						DPIUtils.GetDPISize(this.currentStyle.TextPaddings.Horizontal, this.DPI) : 
						(rectIcon.Width + DPIUtils.GetDPISize(this.currentStyle.ImagePaddings.Horizontal, this.DPI))) + 
					DPIUtils.GetDPISize(this.currentStyle.TextPaddings.Right, this.DPI), 
                    rect.Height - DPIUtils.GetDPISize(this.currentStyle.TextPaddings.Vertical, this.DPI));

				TextRenderer.DrawText(e.Graphics, this.Text, this.currentStyle.GetFont(state, this.DPI), rectText, 
					this.currentStyle.GetForeColor(state), 
					textFormatFlags);
			}

			//Draw Shortcut
			string shortcutString = this.ShortcutString;
			if (!String.IsNullOrEmpty(shortcutString))
			{
				// An unset shortcut font or color falls back to the state font or state fore
				// color.
				Font font = this.currentStyle.ShortcutFont;
				if (font == null)
					font = this.currentStyle.GetFont(state, this.DPI);
				Color color = this.currentStyle.ShortcutForeColor;
				if (Utils.IsEmptyColor(color))
					color = this.currentStyle.GetForeColor(state);
				Size size = Utils.MeasureText(shortcutString, font);
				// The shortcut is right-aligned. With rect.X 0, Width 200, measured width 40 and
				// TextPaddings.Right 8, X is 152 and the width is 48, so it ends at 200. It is
				// drawn over the same area as the main text.
				rectText = new Rectangle(rect.X + rect.Width - size.Width - this.currentStyle.TextPaddings.Right,
                    rect.Y + DPIUtils.GetDPISize(this.currentStyle.TextPaddings.Top, this.DPI),
					size.Width + this.currentStyle.TextPaddings.Right, 
					rect.Height - DPIUtils.GetDPISize(this.currentStyle.TextPaddings.Vertical, this.DPI));
				TextRenderer.DrawText(e.Graphics, shortcutString, font, rectText, color, textFormatFlags);
			}

			//Draw SubMenu Glyph
			if (this.DropDownItems != null && this.DropDownItems.Count > 0)
			{
				// The arrow is drawn only for items with drop-down children, flush with the right
				// edge of the content rectangle.
				Image img1 = this.currentStyle.MenuGlyphSprite.GetImage(this.DPI);
				if (img1 != null)
				{
					Rectangle rectGlyph = new Rectangle(
						rect.Right - img1.Width,
						Convert.ToInt32((rect.Height - img1.Height) / 2), img1.Width, img1.Height);
					if (this.Enabled)
						e.Graphics.DrawImage(img1, rectGlyph);
					else
						ControlPaint.DrawImageDisabled(e.Graphics, img1, rectGlyph.X, rectGlyph.Y, Color.Transparent);
				}
			}
		}

		protected override void OnMouseMove(MouseEventArgs mea)
		{
			base.OnMouseMove(mea);
		}
		/// <summary>
		/// The tooltip opens on hover rather than on mouse move.
		/// </summary>
		protected override void OnMouseHover(EventArgs e)
		{
			base.OnMouseHover(e);
            this.tryShowTooltip();
		}
		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
            this.tryHideTooltip();
		}
		private void tryShowTooltip()
		{
            // Nothing is shown when there is no tooltip text, when a tooltip is already open, or
            // when there is no parent to resolve the top-level control.
            if (String.IsNullOrEmpty(this.ToolTipText))
                return;

            if (this.tooltip != null)
                return;

            if (this.Parent == null)
                return;

            this.tooltip = new Tooltip();

            Point cursorPos = Cursor.Position;
            // The location is in the top-level control's client coordinates, 16 DPI-scaled pixels
            // below the cursor.
            Point location = this.Parent.TopLevelControl.PointToClient(Cursor.Position);
            location.Y += DPIUtils.GetDPISize(16, this.DPI);
            try
            {
                // If a tooltip placed 16 px below the cursor would cross the working area bottom
                // and, once pulled up, would cover the cursor row, it is moved above the cursor.
                // Example: cursor Y 1000, bottom 1040, height 60 gives Y 980, which covers 1000,
                // so the top becomes 1000-60-6 = 934 in screen terms. Any exception keeps the
                // below-cursor position.
                Rectangle rect = this.tooltip.GetRectangle();
                Rectangle screenBounds = Screen.GetWorkingArea(cursorPos);
                Rectangle screenRect = new Rectangle(cursorPos.X, cursorPos.Y + 16, rect.Width, rect.Height);
                if (screenRect.Bottom > screenBounds.Bottom)
                    screenRect.Y = screenBounds.Bottom - rect.Height;
                if (screenRect.Contains(new Point(screenRect.X + 1, cursorPos.Y)))
                    location.Y = this.Parent.TopLevelControl.PointToClient(new Point(0, cursorPos.Y - screenRect.Height - 6)).Y;
            }
            catch (Exception) { ; }
            // DPI settings are copied before Show so the tooltip renders at the item's scale.
            this.tooltip.DPI = this.DPI;
            this.tooltip.DPIFactor = this.DPIFactor;
            // 5000 is the display duration passed to Show.
            this.tooltip.Show(this.ToolTipText, this.Parent.TopLevelControl, location, 5000);
		}
        private bool isMouseOverTooltip()
        {
            if (this.tooltip == null)
                return false;
            // The tooltip rectangle is tested against Cursor.Position, which is in screen
            // coordinates.
            if (this.tooltip.GetRectangle().Contains(Cursor.Position))
                return true;
            return false;
        }
		private void tryHideTooltip()
		{
            if (this.tooltip == null)
                return;
            if (this.timer != null)
                return;

            // The hide runs on a 10 ms timer tick rather than directly inside OnMouseLeave.
            this.timer = new Timer();
            this.timer.Interval = 10;
            this.timer.Tick += (sender, args) => 
            {
                try
                {
                    // The timer is stopped and cleared first so a later leave can schedule a new
                    // hide. The finally block clears tooltip even if Hide throws, so the next
                    // hover can open a new one.
                    this.timer.Stop(); this.timer = null;
                    this.tooltip.Hide(Parent.TopLevelControl);
                    this.tooltip = null;
                }
                catch (Exception) { ; }
                finally { this.tooltip = null; }
            };
            this.timer.Start();
		}
		#endregion
	}
}
