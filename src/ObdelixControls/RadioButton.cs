/*
 * Custom-draws a radio button, painting the background, border, glyph, text and focus marker
 * itself, and sizes itself to its content while AutoSize is on. Setters for DPI, DPIFactor,
 * UseDefaultStyle, Style and Text call setAutoSize, which goes through SetBoundsCore to
 * getAutoSize, and then Invalidate to repaint. Mouse and keyboard handlers flip the private
 * pressed and highlighted flags. Those flags choose the ControlState and the glyph sprite frame
 * that OnPaint draws. currentStyle decides whether sizing and painting read
 * StyleSet.Instance.RadioButton or this instance's Style. GetPreviewControls builds a fixed set of
 * sample instances.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;
using ObroVik.AddIns;
using ObroVik.AddIns.Common;
using ObroVik.AddIns.Styles;

namespace ObroVik.AddIns.ObdelixControls {

	/// <summary>
	/// Represents a RadioButton control.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class RadioButton : System.Windows.Forms.RadioButton {

		/// <summary>
		/// -1 means no explicit DPI has been assigned, so the DPI getter falls back to
		/// DPIUtils.DPI.
		/// </summary>
		private int dpi = -1;
		/// <summary>
		/// Specifies the dots per inch (dpi) resolution that is used to scale the control.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int DPI {
			get {
				// While unset, the getter converts DPIUtils.DPI again on every read instead of
				// caching it.
				if (dpi == -1)
					return Convert.ToInt32(DPIUtils.DPI);
				else
					return dpi;
			}
			set {
				if (dpi == value)
					return;
				dpi = value;
				// Bounds are recomputed before the repaint, so the new frame uses glyph and font
				// sizes for the new DPI.
				setAutoSize();
				this.Invalidate();
			}
		}

		private float dpiFactor = 1f;
		/// <summary>
		/// Scales the control by the specified factor.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public float DPIFactor {
			get {
				return dpiFactor;
			}
			set {
				if (dpiFactor == value)
					return;
				dpiFactor = value;
				setAutoSize();
				this.Invalidate();
			}
		}

		private bool useDefaultStyle = true;

		/// <summary>
		/// Every sizing and painting step reads its style through this property.
		/// </summary>
		private RadioButtonStyle currentStyle {
			get {
				if (UseDefaultStyle)
					return StyleSet.Instance.RadioButton;
				else
					return Style;
			}
		}

		/// <summary>
		/// Indicates whether the default visual style should be used.
		/// </summary>
		[Category("Custom")]
		[Description("Use default style")]
		public bool UseDefaultStyle {
			get {
				return useDefaultStyle;
			}
			// Unlike DPI, this setter has no equality guard, so assigning the same value still
			// re-sizes and repaints.
			set {
				useDefaultStyle = value;
				setAutoSize();
				this.Invalidate();
			}
		}

		private RadioButtonStyle radioButtonStyle = new RadioButtonStyle(StyleSet.Instance, null);
		/// <summary>
		/// Specifies the visual style of the control.
		/// </summary>
		[Category("Custom")]
		[Description("Style")]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[EditorBrowsable(EditorBrowsableState.Always)]
		public RadioButtonStyle Style {
			get {
				return radioButtonStyle;
			}
			set {
				radioButtonStyle = value;
				setAutoSize();
				this.Invalidate();
			}
		}

		/// <summary>
		/// Specifies the text of the control.
		/// </summary>
		public override string Text {
			get {
				// Text is kept in its own field rather than passed to the base Text. The getter
				// never returns null, so null and empty both mean "no text" for sizing and
				// painting.
				return text ?? string.Empty;
			}
			set {
				text = value;
				setAutoSize();
				this.Invalidate();
			}
		}
		private string text = null;

		private bool _highlighted = false;
		/// <summary>
		/// The setters of highlighted and pressed only invalidate when the value actually changes.
		/// </summary>
		private bool highlighted {
			get {
				return _highlighted;
			}
			set {
				if (_highlighted == value)
					return;
				_highlighted = value;
				this.Invalidate();
			}
		}

		private bool _pressed = false;
		private bool pressed {
			get {
				return _pressed;
			}
			set {
				if (_pressed == value)
					return;
				_pressed = value;
				this.Invalidate();
			}
		}

		/// <summary>
		/// The value lives in autoSize and is not passed to the base property. Setting it does not
		/// resize by itself; setAutoSize and SetBoundsCore read it later.
		/// </summary>
		[Category("Custom")]
		public override bool AutoSize {
			get {
				return autoSize;
			}
			set {
				autoSize = value;
			}
		}
		private bool autoSize = true;

		/// <summary>
		/// The RadioButton constructor.
		/// </summary>
		public RadioButton() {
			this.AutoSize = true;
			// The field initializer runs before this body, so this instance replaces the one
			// created there.
			this.radioButtonStyle = new RadioButtonStyle(null, null);
			// UserPaint makes OnPaint responsible for drawing everything, and double buffering
			// keeps the layered fills and draws from flickering.
			this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer | ControlStyles.OptimizedDoubleBuffer, true);
			this.ResizeRedraw = true;
		}

		/// <summary>
		/// Switching the auto-size mode to GrowAndShrink and back, then calling SetBoundsCore with
		/// the current bounds, makes SetBoundsCore substitute the getAutoSize result. When AutoSize
		/// is false the method returns at once, so a manually set size is kept.
		/// </summary>
		private void setAutoSize() {
			if (!this.AutoSize) return;
			AutoSizeMode originalAutoSizeMode = this.GetAutoSizeMode();
			this.SetAutoSizeMode(AutoSizeMode.GrowAndShrink);
			this.SetAutoSizeMode(originalAutoSizeMode);
			SetBoundsCore(this.Left, this.Top, this.Width, this.Height, BoundsSpecified.Size);
		}

		/// <summary>
		/// Width adds the scaled glyph padding, the glyph side, the text width and the scaled text
		/// padding. For example, with glyph paddings of 4 and 2, a 16-wide glyph, text measured
		/// 60x15 and text paddings of 6 and 4, w = 4+16+60+6 = 86 and h = 15+4 = 19. The height is
		/// then raised to minHeight if it is smaller.
		/// </summary>
		private Size getAutoSize() {
			int w = 0;
			int h = 0;

			Image image = currentStyle.GlyphSprite.GetImage(this.DPI);
			if (image != null) {
				w += this.GetDPISize(currentStyle.GlyphPaddings.Horizontal, DPI);
				h += this.GetDPISize(currentStyle.GlyphPaddings.Vertical, DPI);

				w += image.Width;
				// Frames in the sprite are square and stacked vertically, so the image width is
				// the frame side and is used for the height too.
				h += image.Width;
			}

			Size textSize = Utils.MeasureText("A", currentStyle.GetFont(ControlState.Normal, DPI));
			// Measuring "A" gives one line's height, so a control with no text is still at least
			// that tall.
			int minHeight = (textSize.Height > h) ? textSize.Height : h;

			if (!string.IsNullOrEmpty(this.Text)) {
				textSize = Utils.MeasureText(this.Text, currentStyle.GetFont(ControlState.Normal, DPI));

				w += textSize.Width + this.GetDPISize(currentStyle.TextPaddings.Horizontal, DPI);
				// h is assigned, not added to, so the text height replaces the glyph height. The
				// glyph height survives only through minHeight.
				h  = textSize.Height + this.GetDPISize(currentStyle.TextPaddings.Vertical, DPI);
			}

			if (h < minHeight) 
				h = minHeight;
			return new Size(w, h);
		}

		/// <summary>
		/// Priority is Disabled, then Pressed, then Hover, then Normal.
		/// </summary>
		private ControlState getState() {
			if (!this.Enabled)
				return ControlState.Disabled;
			else if (pressed)
				return ControlState.Pressed;
			else if (highlighted)
				return ControlState.Hover;
			else
				return ControlState.Normal;
		}

		/// <summary>
		/// When called off the UI thread, the method re-runs itself on the control's thread through
		/// Invoke.
		/// </summary>
		private void makeUnpressed() {
			if (this.InvokeRequired) {
				this.Invoke(new Action(makeUnpressed));
			}
			else 
			pressed = false;
		}

		/// <summary>
		/// Clears pressed about 50 ms later on a separate STA thread. Any exception from the sleep
		/// or the Invoke is swallowed. No thread is started if the control is not pressed.
		/// </summary>
		private void makeUnpressedAsync() {
			if (!this.pressed)
				return;

			System.Threading.Thread aThread = new System.Threading.Thread(new System.Threading.ThreadStart(() => {
				try {
					System.Threading.Thread.Sleep(50);
					makeUnpressed();
				}
				catch(Exception) {}
			}));

			aThread.SetApartmentState(System.Threading.ApartmentState.STA);  
			aThread.Start();
		}

		/// <summary>
		/// Picks one square frame from a vertical strip. Unchecked frames are 0 normal, 1 hover and
		/// 2 pressed, with 3 for disabled; checked frames are 4, 5 and 6, with 7 for disabled. For
		/// example, a 16-wide image that is checked and hovered gives row 5, which is (0, 80, 16,
		/// 16). The strip therefore needs at least eight frames.
		/// </summary>
		private Rectangle getSourceRect(Image sourceImage) {
			if (sourceImage == null)
				return Rectangle.Empty;
			else {
				int h = sourceImage.Width;
				int rowIndex = 0;
				if (this.Enabled) {
					if (this.Checked) {
						if (pressed)
							rowIndex = 6;
						else if (highlighted)
							rowIndex = 5;
						else
							rowIndex = 4;
					} else {
						if (pressed)
							rowIndex = 2;
						else if (highlighted)
							rowIndex = 1;
						else
							rowIndex = 0;
					}
				} else {
					if (this.Checked)
						rowIndex = 7;
					else
						rowIndex = 3;
				}

				return new Rectangle(0, h * rowIndex, h, h);
			}
		}

		/// <summary>
		/// Sets the control tooltip.
		/// </summary>
		/// <param name="title">The tooltip title.</param>
		/// <param name="text">The tooltip text.</param>
		public void SetTooltip(string title, string text) {
			Utils.SetTooltip(this, title, text);
		}

		/// <summary>
		/// Sets the control tooltip.
		/// </summary>
		/// <param name="text">The tooltip text.</param>
		public void SetTooltip(string text) {
			Utils.SetTooltip(this, text);
		}

		/// <summary>
		/// Raises the Paint event.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnPaint(PaintEventArgs e) {
			// The whole display area is first filled with the parent's back color, with white used
			// when the parent's color is transparent.
			Rectangle rect = this.DisplayRectangle;

			Color backColor = Utils.GetParentBackColor(this);
			if (backColor == System.Drawing.Color.Transparent)
				backColor = System.Drawing.Color.White;

			SolidBrush brush = new SolidBrush(backColor);
			e.Graphics.FillRectangle(brush, rect);
			if (brush != null)
				brush.Dispose();
			brush = null;

			// Everything drawn after this point is inset by the control's Padding.
			rect = new Rectangle(rect.X + this.Padding.Left,
								 rect.Y + this.Padding.Top,
								 rect.Width - this.Padding.Left - this.Padding.Right,
								 rect.Height - this.Padding.Top - this.Padding.Bottom);

			ControlState state = getState();
			backColor = currentStyle.GetBackColor(state);
			if (!Utils.IsEmptyColor(backColor)) {
				brush = new SolidBrush(backColor);
				e.Graphics.FillRectangle(brush, rect);
				if (brush != null)
					brush.Dispose();
				brush = null;
			}

			int borderWidth = currentStyle.GetBorderWidth(state);
			if (borderWidth >= 1) {
				Color borderColor = currentStyle.GetBorderColor(state);
				if (!Utils.IsEmptyColor(borderColor)) {
					Pen pen = new Pen(borderColor, borderWidth);
					// Shrinking by the pen width keeps the right and bottom strokes within rect.
					Rectangle borderRect = new Rectangle(rect.X, rect.Y, rect.Width - borderWidth, rect.Height - borderWidth);
					e.Graphics.DrawRectangle(pen, borderRect);
					if (pen != null)
						pen.Dispose();
					pen = null;
				}
			}
         
			Rectangle glyphRect = Rectangle.Empty;
			Image glyphImage = currentStyle.GlyphSprite.GetImage(DPI);
			if (glyphImage != null) {
				Size imageSz = glyphImage.Size;
				// The glyph sits after its left padding and is centred vertically, using the image
				// width as both sides. The integer division happens before Convert.ToInt32.
				glyphRect = new Rectangle(rect.X + this.GetDPISize(currentStyle.GlyphPaddings.Left, DPI),
										  rect.Y + Convert.ToInt32((rect.Height - imageSz.Width) / 2),
										  imageSz.Width,
										  imageSz.Width);
				
				e.Graphics.DrawImage(glyphImage, glyphRect, getSourceRect(glyphImage), GraphicsUnit.Pixel);				
			}
			
			Rectangle textRect = Rectangle.Empty;
			if (!string.IsNullOrEmpty(this.Text)) {
				Color foreColor = currentStyle.GetForeColor(state);

				int l = rect.X;
				int w = rect.Width;

				// Text starts after the glyph and its horizontal padding. Without a glyph, it
				// starts after the left text padding instead.
				if (glyphImage != null) {
					l += glyphRect.Width + this.GetDPISize(currentStyle.GlyphPaddings.Horizontal, DPI);
					w -= glyphRect.Width + this.GetDPISize(currentStyle.GlyphPaddings.Horizontal, DPI);
				} else {
					l += this.GetDPISize(currentStyle.TextPaddings.Left);
					w -= this.GetDPISize(currentStyle.TextPaddings.Horizontal, DPI);
				}

				textRect = new Rectangle(l,
					rect.Y + this.GetDPISize(currentStyle.TextPaddings.Top, DPI),
					w,
					rect.Height - this.GetDPISize(currentStyle.TextPaddings.Vertical, DPI));
				// Long text wraps at word breaks, is centred vertically and ends with an ellipsis
				// when it overflows textRect.
				TextFormatFlags formatFlags = TextFormatFlags.EndEllipsis | TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak | TextFormatFlags.NoPadding;
				Font font = currentStyle.GetFont(state, DPI);
				TextRenderer.DrawText(e.Graphics, this.Text, font, textRect, foreColor, formatFlags);
			}

			// With no text, the dotted rectangle is drawn 2 px inside the glyph. Otherwise it
			// surrounds the text area, shifted 2 px left.
			if (this.Focused) {
				int indent = 2;
				Pen pen = new Pen(currentStyle.GetFocusColor(state), 1);
				pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
				Rectangle focusRect = Rectangle.Empty;
				if (string.IsNullOrEmpty(this.Text))
					focusRect = new Rectangle(glyphRect.X + indent, glyphRect.Y + indent, glyphRect.Width - indent*2-1, glyphRect.Height - indent*2-1);
				else
					focusRect = new Rectangle(textRect.X - indent, textRect.Y, textRect.Width, textRect.Height);

				e.Graphics.DrawRectangle(pen, focusRect);
				if (pen != null)
					pen.Dispose();
				pen = null;
			}
		}

		/// <summary>
		/// Raises the MouseDown event.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnMouseDown(MouseEventArgs e) {
			base.OnMouseDown(e);
			// The pressed setter repaints, so the pressed frame and Pressed colors show while the
			// button is held.
			this.pressed = true;
		}

		/// <summary>
		/// Raises the MouseUp event.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnMouseUp(MouseEventArgs e) {
			base.OnMouseUp(e);
			this.pressed = false;
		}

		/// <summary>
		/// Raises the MouseClick event.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnMouseClick(MouseEventArgs e) {
			base.OnMouseClick(e);
		}

		/// <summary>
		/// Raises the MouseEnter event.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnMouseEnter(EventArgs e) {
			base.OnMouseEnter(e);
			this.highlighted = true;
		}

		/// <summary>
		/// Raises the MouseLeave event.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnMouseLeave(EventArgs e) {
			base.OnMouseLeave(e);
			this.highlighted = false;
		}

		/// <summary>
		/// Raises the GotFocus event.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnGotFocus(EventArgs e) {
			base.OnGotFocus(e);
			this.Invalidate();
		}

		/// <summary>
		/// Raises the LostFocus event.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnLostFocus(EventArgs e) {
			base.OnLostFocus(e);
			// pressed is cleared after a short delay on another thread instead of at once.
			this.makeUnpressedAsync();
		}

		/// <summary>
		/// Determines whether the specified key is an input key.
		/// </summary>
		/// <param name="keyData"></param>
		/// <returns></returns>
		protected override bool IsInputKey(Keys keyData) {
			// Treating Space as an input key lets OnKeyDown receive it and show the pressed state.
			if (keyData == Keys.Space)
				return true;
			return base.IsInputKey(keyData);
		}

		/// <summary>
		/// Raises the KeyDown event.
		/// </summary>
		/// <param name="kevent"></param>
		protected override void OnKeyDown(KeyEventArgs kevent) {
			if (kevent.KeyCode == Keys.Space)
				this.pressed = true;
			base.OnKeyDown(kevent);
		}
		
		/// <summary>
		/// Raises the KeyUp event.
		/// </summary>
		/// <param name="kevent"></param>
		protected override void OnKeyUp(KeyEventArgs kevent) {
			// Any key release clears pressed, although only Space sets it.
			this.pressed = false;
			base.OnKeyUp(kevent);
		}

		/// <summary>
		/// Retrieves the width and height that fit the control's content.
		/// </summary>
		/// <param name="proposedSize"></param>
		/// <returns></returns>
		public override System.Drawing.Size GetPreferredSize(System.Drawing.Size proposedSize) {
			// proposedSize is ignored, and the content size is always returned.
			return getAutoSize();
		}

		/// <summary>
		/// Performs the work of setting the specified bounds of this control.
		/// </summary>
		protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified) {
			// While AutoSize is on, any width and height the caller passed are replaced by the
			// content size.
			if (this.AutoSize) {
				Size sz = getAutoSize();
				width = sz.Width;
				height = sz.Height;
			}
			         
			base.SetBoundsCore(x, y, width, height, specified);
		}

		/// <summary>
		/// Gets preview list.
		/// </summary>
		/// <returns></returns>
		public static List<Control> GetPreviewControls() {
			// Builds eleven sample buttons that cover checked and unchecked, enabled and disabled,
			// null text, long text and fixed sizes.
			List<Control> lst = new List<Control>();

			RadioButton rb;
			rb = new RadioButton();
			rb.Checked = false;
			rb.AutoSize = true;
			rb.Enabled = true;
			rb.Text = "Enabled";
			lst.Add(rb);

			rb = new RadioButton();
			rb.Checked = false;
			rb.AutoSize = true;
			rb.Enabled = false;
			rb.Text = "Disabled";
			lst.Add(rb);

			rb = new RadioButton();
			rb.Checked = true;
			rb.AutoSize = true;
			rb.Enabled = true;
			rb.Text = "Create backup";
			lst.Add(rb);

			rb = new RadioButton();
			rb.Checked = true;
			rb.AutoSize = true;
			rb.Enabled = false;
			rb.Text = "Create backup";
			lst.Add(rb);

			rb = new RadioButton();
			rb.Checked = true;
			rb.AutoSize = true;
			rb.Enabled = true;
			rb.Text = "Though you may already be aware";
			lst.Add(rb);

			rb = new RadioButton();
			rb.Checked = true;
			rb.AutoSize = true;
			rb.Enabled = true;
			// Null text leaves only the glyph, which exercises the glyph-only focus rectangle and
			// the "A" minimum height.
			rb.Text = null;
			lst.Add(rb);
			
			rb = new RadioButton();
			rb.Checked = true;
			rb.AutoSize = true;
			rb.Tag = "Horizontal";
			rb.Enabled = false;
			rb.Text = null;
			lst.Add(rb);

			rb = new RadioButton();
			rb.Checked = true;
			// AutoSize is turned off before Size is assigned, so SetBoundsCore keeps the 130x40
			// scaled size and long text wraps within it.
			rb.AutoSize = false;
			rb.Enabled = true;
			rb.Size = new Size(rb.GetDPISize(130), rb.GetDPISize(40));
			rb.Text = "Though you may already be aware";
			lst.Add(rb);

			rb = new RadioButton();
			rb.Checked = false;
			rb.AutoSize = false;
			rb.Enabled = false;
			rb.Size = new Size(rb.GetDPISize(130), rb.GetDPISize(40));
			rb.Text = "Though you may already be aware";
			lst.Add(rb);

			rb = new RadioButton();
			rb.Checked = true;
			rb.AutoSize = true;
			rb.Enabled = true;
			rb.Text = "Copy sheets in each workbook to one sheet";
			lst.Add(rb);

			rb = new RadioButton();
			rb.Checked = false;
			rb.AutoSize = true;
			rb.Enabled = true;
			rb.Text = "Copy data from selected sheets with the same name to one sheet";
			lst.Add(rb);

			return lst;
		}

	}

}
