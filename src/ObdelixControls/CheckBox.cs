/*
 * An owner-drawn check box that paints its background, border, glyph, text and focus mark from a
 * style: either the shared StyleSet check-box style or its own Style. The glyph comes from a
 * vertical sprite strip of square frames, and the frame is picked from the control state and the
 * check state. Hover and pressed flags set by the mouse and keyboard handlers feed getState, which
 * drives both the frame and the style colours. When AutoSize is on, the setters that change size
 * call setAutoSize. That forces SetBoundsCore, which replaces the width and height with
 * getAutoSize. Static helpers let other code measure and draw the same glyph, and
 * GetPreviewControls builds sample instances.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using ObroVik.AddIns.Common;
using ObroVik.AddIns.Styles;

namespace ObroVik.AddIns.ObdelixControls
{
	/// <summary>
	/// The CheckBox object.
	/// </summary>
	[ComVisible(false)]
	public class CheckBox : System.Windows.Forms.CheckBox
	{
		#region Sizes
		/// <summary>
		/// Gets or sets the monitor's DPI.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		public int DPI
		{
			get
			{
				// -1 means no DPI was set, so the value comes from DPIUtils.DPI.
				return dpi == -1 ? Convert.ToInt32(DPIUtils.DPI) : dpi;
			}
			set
			{
				if (dpi == value) return;

				dpi = value;
				this.setAutoSize();
				Invalidate();
			}
		}

		/// <summary>
		/// Gets or sets the monitor's DPI factor.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		public float DPIFactor
		{
			get
			{
				return dpiFactor;
			}
			set
			{
				if (dpiFactor == value) return;

				dpiFactor = value;
				this.setAutoSize();
				Invalidate();
			}
		}

		private int dpi = -1;
		private float dpiFactor = 1f;
		#endregion

		private CheckBoxStyle currentStyle
		{
			get
			{
				// Style is used only when UseDefaultStyle is false, which is not the default.
				return this.UseDefaultStyle ? ObroVik.AddIns.Styles.StyleSet.Instance.CheckBox : this.Style;
			}
		}

		#region CheckBox Style
		private bool useDefaultStyle = true;
		/// <summary>
		/// Indicates whether the control uses the default control's style.
		/// </summary>
		[Category("Custom")]
		[Description("Use default style")]
		public bool UseDefaultStyle
		{
			get { return this.useDefaultStyle; }
			set
			{
				this.useDefaultStyle = value;
				this.setAutoSize();
				Invalidate();
			}
		}

		private CheckBoxStyle checkBoxStyle = new CheckBoxStyle(ObroVik.AddIns.Styles.StyleSet.Instance, null);
		/// <summary>
		///The checkbox style.
		/// </summary>
		[Category("Custom")]
		[Description("Style")]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[EditorBrowsable(EditorBrowsableState.Always)]
		public CheckBoxStyle Style
		{
			get { return this.checkBoxStyle; }
			set
			{
				this.checkBoxStyle = value;
				this.setAutoSize();
				Invalidate();
			}
		}

		private string text = null;
		/// <summary>
		/// The text is kept in a private field and the getter turns null into an empty string, so
		/// measurement and painting never see null.
		/// </summary>
		public override string Text
		{
			get { return this.text ?? string.Empty; }
			set
			{
				this.text = value;
				this.setAutoSize();
				Invalidate();
			}
		}

		private bool _highlighted = false;
		/// <summary>
		/// Setter invalidates only on an actual change, avoiding repaints on repeated mouse-move
		/// style events.
		/// </summary>
		private bool highlighted
		{
			get { return _highlighted; }
			set
			{
				if (_highlighted == value) return;
				_highlighted = value;
				Invalidate();
			}
		}

		private bool _pressed = false;
		private bool pressed
		{
			get { return _pressed; }
			set
			{
				if (_pressed == value) return;
				_pressed = value;
				Invalidate();
			}
		}

		private bool autoSize = true;
		[Category("Custom")]
		public override bool AutoSize
		{
			get { return autoSize; }
			set
			{
				this.autoSize = value;
			}
		}
		#endregion

		public CheckBox()
		{
			// Replaces the field initializer's style, so an instance's own Style starts with no
			// style set behind it.
			this.checkBoxStyle = new CheckBoxStyle(null, null);
			// UserPaint with double buffering makes OnPaint draw the whole control instead of the
			// native check box.
			this.SetStyle(ControlStyles.UserPaint
				| ControlStyles.AllPaintingInWmPaint
				| ControlStyles.DoubleBuffer
				| ControlStyles.OptimizedDoubleBuffer, true);
			this.ResizeRedraw = true;
		}

		private void setAutoSize()
		{
			// Sets and then restores the auto-size mode, then re-applies the current bounds. This
			// makes SetBoundsCore run its AutoSize branch and recompute the size.
			if (!AutoSize) return;

			var mode = this.GetAutoSizeMode();
			this.SetAutoSizeMode(System.Windows.Forms.AutoSizeMode.GrowAndShrink);
			this.SetAutoSizeMode(mode);
			this.SetBoundsCore(this.Left, this.Top, this.Width, this.Height, BoundsSpecified.Size);
		}

		private Size getAutoSize()
		{
			// Width is glyph side plus DPI-scaled glyph paddings, plus text width and DPI-scaled
			// text paddings. For example, 16 + 4 + 50 + 6 = 76. When there is text, the height
			// becomes text height plus vertical text padding. The height is then raised to at
			// least the larger of the glyph-based height and the height of "A".
			int width = 0;
			int height = 0;

			var img = this.currentStyle.GlyphSprite.GetImage(DPI);
			if (img != null)
			{
				width += ControlDPIExtensions.GetDPISize(this, currentStyle.GlyphPaddings.Horizontal, DPI);
				height += ControlDPIExtensions.GetDPISize(this, currentStyle.GlyphPaddings.Vertical, DPI);
				width += img.Width;
				height += img.Width;
			}

			Size txtSz = Utils.MeasureText("A", this.currentStyle.GetFont(ControlState.Normal, DPI));
			int minSpHeight = (txtSz.Height > height) ? txtSz.Height : height;

			if (!string.IsNullOrEmpty(Text))
			{
				txtSz = Utils.MeasureText(Text, this.currentStyle.GetFont(ControlState.Normal, DPI));
				width += txtSz.Width + ControlDPIExtensions.GetDPISize(this, currentStyle.TextPaddings.Horizontal, DPI);
				height = txtSz.Height + ControlDPIExtensions.GetDPISize(this, currentStyle.TextPaddings.Vertical, DPI);
			}

			if (height < minSpHeight)
				height = minSpHeight;


			return new Size(width, height);
		}

		#region Help
		private ControlState getState()
		{
			// Priority is Disabled, then Pressed, then Hover, so a pressed disabled control still
			// draws as disabled.
			if (!this.Enabled) return ControlState.Disabled;
			if (pressed) return ControlState.Pressed;
			if (highlighted) return ControlState.Hover;

			return ControlState.Normal;
		}

		private void makeUnpressed()
		{
			if (this.InvokeRequired)
			{
				this.Invoke((Action)makeUnpressed);
			}
			else pressed = false;
		}

		private void makeUnpressedAsync()
		{
			// On focus loss, waits 50 ms on a separate thread and then clears pressed on the UI
			// thread through Invoke. Any exception, such as Invoke failing after the handle is
			// gone, is dropped.
			if (!pressed) return;

			var thr = new Thread(() =>
			{
				try
				{
					Thread.Sleep(50);
					makeUnpressed();
				}
				catch (System.Exception)
				{
				}

			});
			thr.SetApartmentState(ApartmentState.STA);
			thr.Start();

		}

		private static Rectangle getSourceRect(Image sourceImage, ControlState state, CheckState checkState)
		{
			if (sourceImage == null) return Rectangle.Empty;

			// Frames are squares whose side is the image width, stacked vertically. Indexes 0 to 2
			// are unchecked normal, hover and pressed; 3 is disabled unchecked; 4 to 6 are checked
			// normal, hover and pressed; 7 is disabled checked; 8 to 10 are indeterminate normal,
			// hover and pressed; 11 is disabled indeterminate. For example, a 16-wide strip,
			// checked and hovered, gives the rectangle (0, 80, 16, 16).
			int itemHeight = sourceImage.Width;
			int y = 0;

			if (state != ControlState.Disabled)
			{
				if (checkState == CheckState.Checked)
				{
					if (state == ControlState.Pressed)
						y = 6 * itemHeight;
					else if (state == ControlState.Hover)
						y = 5 * itemHeight;
					else
						y = 4 * itemHeight;
				}

				else if (checkState == CheckState.Indeterminate)
				{
					if (state == ControlState.Pressed)
						y = 10 * itemHeight;
					else if (state == ControlState.Hover)
						y = 9 * itemHeight;
					else
						y = 8 * itemHeight;
				}

				else
				{
					if (state == ControlState.Pressed)
						y = 2 * itemHeight;
					else if (state == ControlState.Hover)
						y = 1 * itemHeight;
					else
						y = 0 * itemHeight;
				}
			}
			else
			{
				if (checkState == CheckState.Checked)
					y = 7 * itemHeight;
				else if (checkState == CheckState.Indeterminate)
					y = 11 * itemHeight;
				else
					y = 3 * itemHeight;
			}
			return new Rectangle(0, y, itemHeight, itemHeight);
		}
		#endregion

		public void SetTooltip(string title, string text)
		{
			ObroVik.AddIns.Styles.Utils.SetTooltip(this, title, text);
		}

		public void SetTooltip(string text)
		{
			ObroVik.AddIns.Styles.Utils.SetTooltip(this, text);
		}

		#region Render
		protected override void OnPaint(PaintEventArgs e)
		{
			Rectangle rect = this.DisplayRectangle;
			// The full display area is first filled with the parent's back colour, with
			// transparent replaced by white, so that padding areas match the surroundings.
			Color bg = Utils.GetParentBackColor(this);

			if (bg == Color.Transparent)
				bg = Color.White;

			SolidBrush br = new SolidBrush(bg);
			e.Graphics.FillRectangle(br, rect);
			br.Dispose();
			br = null;

			rect = new Rectangle(rect.X + Padding.Left, rect.Y + Padding.Top,
					rect.Width - Padding.Left - Padding.Right, rect.Height - Padding.Top - Padding.Bottom);

			var state = this.getState();

			bg = this.currentStyle.GetBackColor(state);

			if (!Utils.IsEmptyColor(bg))
			{
				br = new SolidBrush(bg);
				e.Graphics.FillRectangle(br, rect);
				br.Dispose();
				br = null;
			}

			var borderWidth = this.currentStyle.GetBorderWidth(state);
			if (borderWidth >= 1)
			{
				var borderColor = this.currentStyle.GetBorderColor(state);
				if (!Utils.IsEmptyColor(borderColor))
				{
					Pen pen = new Pen(borderColor, borderWidth);
					// Shrinking by the pen width keeps the right and bottom edges of the stroke
					// inside the control.
					Rectangle borderRect = new Rectangle(rect.X, rect.Y, rect.Width - borderWidth, rect.Height - borderWidth);
					e.Graphics.DrawRectangle(pen, borderRect);
					pen.Dispose();
					pen = null;
				}
			}

			var chbxRect = Rectangle.Empty;
			var img = currentStyle.GlyphSprite.GetImage(DPI);
			if (img != null)
			{
				var imgSz = img.Size;

				// The glyph is centred vertically. For example, a 24-high area and a 16-px glyph
				// give a top offset of 4.
				chbxRect = new Rectangle(
						rect.X + ControlDPIExtensions.GetDPISize(this, currentStyle.GlyphPaddings.Left, DPI),
						rect.Y + Convert.ToInt32((rect.Height - imgSz.Width) / 2),
						imgSz.Width,
						imgSz.Width);

				CheckBox.DrawCheckbox(e.Graphics, chbxRect, currentStyle, state, this.CheckState, DPI);
			}

			Rectangle rect_text = Rectangle.Empty;
			if (!string.IsNullOrEmpty(Text))
			{
				var textColor = currentStyle.GetForeColor(state);
				int textWidth = rect.Width;
				int x = rect.X;
				// With a glyph, text starts after the glyph plus its horizontal paddings. Without
				// one, it starts at the left text padding.
				if (img != null)
				{
					x += chbxRect.Width + ControlDPIExtensions.GetDPISize(this, currentStyle.GlyphPaddings.Horizontal, DPI);
					textWidth -= chbxRect.Width + ControlDPIExtensions.GetDPISize(this, currentStyle.GlyphPaddings.Horizontal, DPI);
				}
				else
				{
					x += ControlDPIExtensions.GetDPISize(this, currentStyle.TextPaddings.Left, DPI);
					textWidth -= ControlDPIExtensions.GetDPISize(this, currentStyle.TextPaddings.Horizontal, DPI);
				}

				rect_text = new Rectangle(x, rect.Y + ControlDPIExtensions.GetDPISize(this, currentStyle.TextPaddings.Top, DPI), textWidth,
						rect.Height - ControlDPIExtensions.GetDPISize(this, currentStyle.TextPaddings.Vertical, DPI));

				TextFormatFlags tFlags = (TextFormatFlags.EndEllipsis
					| TextFormatFlags.VerticalCenter
					| TextFormatFlags.WordBreak
					| TextFormatFlags.NoPadding);

				var txtFont = currentStyle.GetFont(state, DPI);
				TextRenderer.DrawText(e.Graphics, Text, txtFont, rect_text, textColor, tFlags);
			}
			//focus
			if (this.Focused)
			{
				var offset = 2;
				Pen pen = new Pen(this.currentStyle.GetFocusColor(state), 1);
				pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
				Rectangle imgRect = Rectangle.Empty;

				// Without text the dotted focus mark is inset 2 px inside the glyph. With text it
				// outlines the text area, shifted 2 px left.
				if (String.IsNullOrEmpty(Text))
					imgRect = new Rectangle(
							chbxRect.X + offset,
							chbxRect.Y + offset,
							chbxRect.Width - offset * 2 - 1,
							chbxRect.Height - offset * 2 - 1);
				else
					imgRect = new Rectangle(
							rect_text.X - offset,
							rect_text.Y,
							rect_text.Width,
							rect_text.Height);

				e.Graphics.DrawRectangle(pen, imgRect);
				pen.Dispose();
				pen = null;
			}
		}

		/// <summary>
		/// Returns a square whose side is the sprite width, or Size.Empty when the style has no
		/// image at this DPI.
		/// </summary>
		public static Size GetCheckboxSize(CheckBoxStyle style, int dpi)
		{
			var img = style.GlyphSprite.GetImage(dpi);
			if (img != null)
				return new Size(img.Size.Width, img.Size.Width);

			return Size.Empty;
		}

		/// <summary>
		/// Draws nothing when the style has no image for this DPI.
		/// </summary>
		public static void DrawCheckbox(Graphics g, Rectangle rect, CheckBoxStyle style, ControlState state, CheckState checkState, int dpi)
		{
			var img = style.GlyphSprite.GetImage(dpi);

			if (img != null)
			{
				g.DrawImage(img, rect, getSourceRect(img, state, checkState), GraphicsUnit.Pixel);
			}
		}
		#endregion

		#region Control`s events handlers
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);

			this.pressed = true;
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			this.pressed = false;
		}

		protected override void OnMouseClick(MouseEventArgs e)
		{
			base.OnMouseClick(e);
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			base.OnMouseEnter(e);
			highlighted = true;
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			highlighted = false;
		}

		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			this.Invalidate();
		}

		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus(e);
			this.makeUnpressedAsync();
		}

		/// <summary>
		/// Marking Space as an input key makes OnKeyDown receive it, so the pressed look can show.
		/// </summary>
		protected override bool IsInputKey(Keys keyData)
		{
			if (keyData == Keys.Space)
				return true;

			return base.IsInputKey(keyData);
		}

		protected override void OnKeyDown(KeyEventArgs kevent)
		{
			if (kevent.KeyCode == Keys.Space) pressed = true;
			base.OnKeyDown(kevent);
		}

		protected override void OnKeyUp(KeyEventArgs kevent)
		{
			// Any key release clears pressed, not only Space.
			pressed = false;
			base.OnKeyUp(kevent);
		}
		#endregion

		#region Size
		public override Size GetPreferredSize(Size proposedSize)
		{
			// The proposed size is ignored; the preferred size always comes from the style and the
			// text.
			return getAutoSize();
		}

		protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
		{
			// With AutoSize on, the requested width and height are replaced, so an explicit Size
			// has no effect until AutoSize is turned off.
			if (AutoSize)
			{
				var sz = getAutoSize();
				width = sz.Width;
				height = sz.Height;
			}


			base.SetBoundsCore(x, y, width, height, specified);
		}
		#endregion

		public static System.Collections.Generic.List<Control> GetPreviewControls()
		{
			// Samples cover enabled and disabled controls in the unchecked, checked and
			// indeterminate states, with long, short and null text.
			var rslt = new System.Collections.Generic.List<Control>();

			// CheckBox 1
			var chbx1 = new ObroVik.AddIns.ObdelixControls.CheckBox();
			chbx1.Checked = false;
			chbx1.AutoSize = true;
			chbx1.Enabled = true;
			chbx1.Image = null;
			chbx1.Text = "Enabled";
			rslt.Add(chbx1);

			// CheckBox 2
			var chbx2 = new ObroVik.AddIns.ObdelixControls.CheckBox();
			chbx2.Checked = false;
			chbx2.AutoSize = true;
			chbx2.Enabled = false;
			chbx2.Image = null;
			chbx2.Text = "Disabled";
			rslt.Add(chbx2);

			// CheckBox 3
			var chbx3 = new ObroVik.AddIns.ObdelixControls.CheckBox();
			chbx3.Checked = true;
			chbx3.AutoSize = true;
			chbx3.Enabled = true;
			chbx3.Image = null;
			chbx3.Text = "Enabled";
			rslt.Add(chbx3);

			// CheckBox 4
			var chbx4 = new ObroVik.AddIns.ObdelixControls.CheckBox();
			chbx4.Checked = true;
			chbx4.AutoSize = true;
			chbx4.Enabled = false;
			chbx4.Image = null;
			chbx4.Text = "Disabled";
			rslt.Add(chbx4);

			// CheckBox 5 v.2
			var chbx5 = new ObroVik.AddIns.ObdelixControls.CheckBox();
			chbx5.Checked = true;
			chbx5.AutoSize = true;
			chbx5.Enabled = true;
			chbx5.Image = null;
			chbx5.Text = "Though you may already be aware";
			rslt.Add(chbx5);

			// CheckBox 6 v.2
			var chbx6 = new ObroVik.AddIns.ObdelixControls.CheckBox();
			chbx6.Checked = true;
			chbx6.AutoSize = true;
			chbx6.Enabled = true;
			chbx6.Image = null;
			chbx6.Text = null;
			rslt.Add(chbx6);

			// CheckBox 7 v.2
			var chbx7 = new ObroVik.AddIns.ObdelixControls.CheckBox();
			chbx7.Checked = true;
			chbx7.AutoSize = true;
			chbx7.Tag = "Horizontal";
			chbx7.Enabled = false;
			chbx7.Image = null;
			chbx7.Text = null;
			rslt.Add(chbx7);

			// CheckBox 8
			var chbx8 = new ObroVik.AddIns.ObdelixControls.CheckBox();
			chbx8.Checked = true;
			// AutoSize is turned off before Size is set; otherwise SetBoundsCore would replace the
			// DPI-scaled 130 by 40 size.
			chbx8.AutoSize = false;
			chbx8.Enabled = true;
			chbx8.Image = null;
			chbx8.Size = new Size(ControlDPIExtensions.GetDPISize(chbx8, 130), ControlDPIExtensions.GetDPISize(chbx8, 40));
			chbx8.Text = "Though you may already be aware";
			rslt.Add(chbx8);

			// CheckBox 9
			var chbx9 = new ObroVik.AddIns.ObdelixControls.CheckBox();
			chbx9.Checked = true;
			chbx9.AutoSize = false;
			chbx9.Enabled = false;
			chbx9.Image = null;
			chbx9.Size = new Size(ControlDPIExtensions.GetDPISize(chbx9, 130), ControlDPIExtensions.GetDPISize(chbx9, 40));
			chbx9.Text = "Though you may already be aware";
			rslt.Add(chbx9);

			// CheckBox 13
			var chbx13 = new ObroVik.AddIns.ObdelixControls.CheckBox();
			chbx13.Checked = true;
			chbx13.AutoSize = true;
			chbx13.Tag = null;
			chbx13.Enabled = true;
			chbx13.Image = null;
			chbx13.Text = "Back up the worksheet";
			rslt.Add(chbx13);

			// CheckBox 13.1  Indeterminate
			var chbx131 = new ObroVik.AddIns.ObdelixControls.CheckBox();
			chbx131.CheckState = CheckState.Indeterminate;
			chbx131.AutoSize = true;
			chbx131.Tag = null;
			chbx131.Enabled = true;
			chbx131.Image = null;
			chbx131.Text = "Third state 1";
			rslt.Add(chbx131);

			// CheckBox 13.2 Disabled Indeterminate
			var chbx132 = new ObroVik.AddIns.ObdelixControls.CheckBox();
			chbx132.CheckState = CheckState.Indeterminate;
			chbx132.AutoSize = true;
			chbx132.Tag = null;
			chbx132.Enabled = false;
			chbx132.Image = null;
			chbx132.Text = "Third state 2";
			rslt.Add(chbx132);

			return rslt;
		}

	}
}
