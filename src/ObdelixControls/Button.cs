/*
 * A Windows Forms button that draws itself completely from a ButtonStyle, sized through GetDPISize
 * with the current DPI, and can show an image or sprite, text, a dropdown arrow, a numeric badge
 * and a dotted focus frame. Most property setters store the value, call setAutoSize so
 * SetBoundsCore can swap in the size from getAutoSize when AutoSize is on, and then Invalidate.
 * OnPaint clears the area with the parent's back colour and hands off to Draw with the state from
 * getState. Mouse and Return/Space handlers drive a transient pressed flag that sits beside a
 * sticky public Pressed flag. Static helpers build sets of sample buttons for each ButtonType.
 */
using ObroVik.AddIns.Common;
using ObroVik.AddIns.Styles;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace ObroVik.AddIns.ObdelixControls
{
	[ComVisible(false)]
	public class Button : System.Windows.Forms.Button
	{
		#region DPI properties
		/// <summary>
		/// -1 means no explicit DPI, so the getter reads DPIUtils.DPI on every call until a value
		/// is assigned.
		/// </summary>
		private int dpi = -1;
		/// <summary>
		/// Changing this runs the same relayout and repaint as a DPI change.
		/// </summary>
		private float dpiFactor = 1F;

		/// <summary>
		/// The new DPI property
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int DPI
		{
			get
			{
				// An explicitly assigned DPI wins, and -1 falls through to the system value, so
				// assigning -1 goes back to following DPIUtils.DPI.
				if (this.dpi == -1)
					return Convert.ToInt32(DPIUtils.DPI);
				return dpi;
			}
			set
			{
				// The equality check skips relayout and repaint when the same value is assigned
				// again.
				if (this.dpi != value)
				{
					this.dpi = value;
					this.setAutoSize();
					this.Invalidate();
				}
			}
		}
		/// <summary>
		/// The new DPIFactor property
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public float DPIFactor
		{
			get
			{
				return this.dpiFactor;
			}
			set
			{
				if (this.dpiFactor != value)
				{
					this.dpiFactor = value;
					this.setAutoSize();
					this.Invalidate();
				}
			}
		}
		#endregion

		/// <summary>
		/// Every sizing and drawing step reads its style through here. Only ButtonType.None uses
		/// the per-instance Style. The three named types map to shared styles in StyleSet.Instance,
		/// and Default or any other value falls to StyleSet.Instance.Button, so setting Style has
		/// no visible effect until ButtonType is None.
		/// </summary>
		private ButtonStyle currentStyle
		{
			get
			{
				if (this.ButtonType == ButtonType.None) return this.Style;
				if (this.ButtonType == ButtonType.ToolbarButton)
					return StyleSet.Instance.ToolbarButton;
				if (this.ButtonType == ButtonType.AcceptButton)
					return StyleSet.Instance.AcceptButton;
				if (this.ButtonType == ButtonType.PreviewButton)
					return StyleSet.Instance.PreviewButton;
				return StyleSet.Instance.Button;
			}
		}

		/// <summary>
		/// The field initializer runs before the constructor body, which replaces this with
		/// ButtonStyle(null, null), so StyleSet.Instance is still touched at construction.
		/// </summary>
		private ButtonStyle buttonStyle = new ButtonStyle(StyleSet.Instance, null);

		[Category("Custom")]
		[Description("Style")]
		[TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
		[EditorBrowsable(EditorBrowsableState.Always)]
		public ButtonStyle Style
		{
			get
			{
				return this.buttonStyle;
			}
			set
			{
				this.buttonStyle = value;
				this.setAutoSize();
				this.Invalidate();
			}
		}

		/// <summary>
		/// With Default, currentStyle returns StyleSet.Instance.Button rather than the Style
		/// property.
		/// </summary>
		private ButtonType buttonType = ButtonType.Default;

		[Category("Custom")]
		[Description("Button Type")]
		public ButtonType ButtonType
		{
			get
			{
				return this.buttonType;
			}
			set
			{
				this.buttonType = value;
				this.setAutoSize();
				this.Invalidate();
			}
		}

		private Image image = null;

		[Category("Custom")]
		[Description("Image")]
		public Image Image
		{
			get
			{
				return this.image;
			}
			set
			{
				this.image = value;
				this.setAutoSize();
				this.Invalidate();
			}
		}

		/// <summary>
		/// When set, its GetImage(DPI) result takes precedence over Image; see getImage.
		/// </summary>
		SpriteSet imageSprite = null;

		[Category("Custom")]
		[Description("ImageSprite")]
		public SpriteSet ImageSprite
		{
			get
			{
				return imageSprite;
			}
			set
			{
				imageSprite = value;
				this.setAutoSize();
				this.Invalidate();
			}
		}


		/// <summary>
		/// The disabled image is not used for sizing, so its setter only repaints and skips
		/// setAutoSize.
		/// </summary>
		private Image disabledImage = null;

		[Category("Custom")]
		[Description("DisabledImage")]
		public Image DisabledImage
		{
			get
			{
				return this.disabledImage;
			}
			set
			{
				this.disabledImage = value;
				this.Invalidate();
			}
		}

		SpriteSet disabledImageSprite = null;

		[Category("Custom")]
		[Description("DisabledImageSprite")]
		public SpriteSet DisabledImageSprite
		{
			get
			{
				return disabledImageSprite;
			}
			set
			{
				disabledImageSprite = value;
				this.Invalidate();
			}
		}


		private bool withArrow = false;

		[Category("Custom")]
		[Description("With Arrow")]
		public bool WithArrow
		{
			get
			{
				return this.withArrow;
			}
			set
			{
				this.withArrow = value;
				this.setAutoSize();
				this.Invalidate();
			}
		}

		/// <summary>
		/// -1 hides the badge. Any other value, including 0 and negative numbers, draws the badge
		/// with that number as text.
		/// </summary>
		private int badge = -1;

		[Category("Custom")]
		[Description("Badge")]
		public int Badge
		{
			get
			{
				return this.badge;
			}
			set
			{
				this.badge = value;
				this.Invalidate();
			}
		}

		/// <summary>
		/// Paddings for the badge. Takes precedence over the badge paddings of the <see cref="StyleSet.Default">default style</see>, if set.
		/// </summary>
		[Category("Custom")]
		[Description("Badge Paddings")]
		public Padding BadgePaddings
		{
			get
			{
				return this.badgePaddings;
			}
			set
			{
				this.badgePaddings = value;
				this.Invalidate();
			}
		}
		/// <summary>
		/// The default Padding is all zeros, and Draw treats a zero Right together with a zero
		/// Bottom as not set.
		/// </summary>
		private Padding badgePaddings = new Padding();

		Image _badgeImage = null;
		/// <summary>
		/// A custom badge image to use instead of <see cref="StyleSet.Default">default badge</see> for this particular button.
		/// </summary>
		[Category("Custom")]
		[Description("BadgeImage")]
		public Image BadgeImage
		{
			get
			{
				return _badgeImage;
			}
			set
			{
				_badgeImage = value;
				this.Invalidate();
			}
		}

		Image _disabledBadgeImage = null;
		/// <summary>
		/// A custom badge image to use instead of <see cref="StyleSet.Default">default badge</see> for this particular button when disabled.
		/// </summary>
		[Category("Custom")]
		[Description("DisabledBadgeImage")]
		public Image DisabledBadgeImage
		{
			get
			{
				return _disabledBadgeImage;
			}
			set
			{
				_disabledBadgeImage = value;
				this.Invalidate();
			}
		}

		bool disableTableStyle = false;
		[Category("Custom")]
		[Description("DisabledTableStyle")]
		public bool DisableTableStyle
		{
			get
			{
				return disableTableStyle;
			}
			set
			{
				disableTableStyle = value;
			}
		}

		/// <summary>
		/// Text is kept in this field rather than in the base control. A null is stored as null but
		/// read back as an empty string. The setter resizes and repaints before raising
		/// TextChanged, so handlers see the new size.
		/// </summary>
		string text = null;
		public override string Text
		{
			get
			{
				return text ?? string.Empty;
			}
			set
			{
				text = value;
				setAutoSize();
				Invalidate();
				OnTextChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// This is transient hover state, set and cleared by the mouse enter and leave handlers. It
		/// repaints only when the value actually changes.
		/// </summary>
		bool highlighted
		{
			get
			{
				return _highlighted;
			}
			set
			{
				if (_highlighted == value) return;
				_highlighted = value;
				Invalidate();
			}
		}
		/// <summary>
		/// This is transient pressed state from mouse and key handlers. It is cleared on mouse up,
		/// on key up and, with a delay, on focus loss.
		/// </summary>
		bool pressed
		{
			get
			{
				return _pressed;
			}
			set
			{
				if (_pressed == value) return;
				_pressed = value;
				Invalidate();
			}
		}
		bool _highlighted = false;
		bool _pressed = false;

		/// <summary>
		/// This backs the public Pressed flag, a pressed look set from code. getState ORs it with
		/// the transient flag, and no input handler clears it.
		/// </summary>
		bool pressed2 = false;
		[Category("Custom")]
		[Description("Pressed")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public bool Pressed
		{
			get
			{
				return pressed2;
			}
			set
			{
				if (pressed2 == value) return;
				pressed2 = value;
				Invalidate();
			}
		}

		/// <summary>
		/// At this point ButtonType is still Default, so the initial size comes from
		/// StyleSet.Instance.Button's DefaultSize. UserPaint with AllPaintingInWmPaint means
		/// OnPaint does all drawing, including the background. ResizeRedraw repaints everything on
		/// resize because the content is centred or right-aligned relative to the bounds.
		/// </summary>
		public Button()
		{
			buttonStyle = new ButtonStyle(null, null);
			Size = new Size(this.GetDPISize(currentStyle.DefaultSize.Width, DPI), this.GetDPISize(currentStyle.DefaultSize.Height, DPI));
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer | ControlStyles.OptimizedDoubleBuffer, true);
			ResizeRedraw = true;
		}

		public void MakeUnselectable()
		{
			this.SetStyle(ControlStyles.Selectable, false);
		}

		public void SetAutoSize()
		{
			this.setAutoSize();
		}

		/// <summary>
		/// This does nothing unless AutoSize is on. AutoSizeMode is set to GrowAndShrink and then
		/// restored, so the final mode is unchanged. It then calls SetBoundsCore with the current
		/// bounds, which replaces width and height with getAutoSize. Any exception is only traced,
		/// so a property setter never fails because of layout.
		/// </summary>
		private void setAutoSize()
		{
			try
			{
				if (!this.AutoSize) return;
				AutoSizeMode asm = this.AutoSizeMode;
				this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
				this.AutoSizeMode = asm;
				SetBoundsCore(Left, Top, Width, Height, BoundsSpecified.Size);
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Button.setAutoSize error: " + ex.Message);
			}
		}

		/// <summary>
		/// This prefers the sprite image for the current DPI and falls back to Image when there is
		/// no sprite or the sprite returns null. It may return null.
		/// </summary>
		System.Drawing.Image getImage()
		{
			System.Drawing.Image bImage = null;
			if (this.ImageSprite != null) bImage = ImageSprite.GetImage(DPI);
			if (bImage == null) bImage = Image;
			return bImage;
		}
		/// <summary>
		/// This follows the same fallback as getImage for the disabled pair. A null result makes
		/// Draw grey out the normal image instead.
		/// </summary>
		System.Drawing.Image getDisabledImage()
		{
			System.Drawing.Image bImage = null;
			if (this.DisabledImageSprite != null) bImage = DisabledImageSprite.GetImage(DPI);
			if (bImage == null) bImage = DisabledImage;
			return bImage;
		}

		/// <summary>
		/// Width is built from the content left to right and height only from the image, then both
		/// are raised to the scaled DefaultSize minimum. Text height is never considered. For
		/// example, with a 16 px image, image paddings of 4/4, text 40 px wide, a text right
		/// padding of 6 and scale 1, the width is 4+16+4+40+6 = 70, which is then raised to
		/// DefaultSize.Width if smaller.
		/// </summary>
		private Size getAutoSize()
		{
			if (currentStyle == null) return base.GetPreferredSize(Size.Empty);
			int width = 0;
			int height = this.GetDPISize(currentStyle.DefaultSize.Height, DPI);
			System.Drawing.Image bImage = getImage();
			if (bImage != null)
			{
				Size imgSize = bImage.Size;
				width += this.GetDPISize(currentStyle.ImagePaddings.Left, DPI);
				width += imgSize.Width;
				width += this.GetDPISize(currentStyle.ImagePaddings.Right, DPI);
				// The height becomes the image height plus its vertical padding. It can still be
				// raised to the default height below.
				height = imgSize.Height + this.GetDPISize(currentStyle.ImagePaddings.Vertical, DPI);
			}
			if (!string.IsNullOrEmpty(Text))
			{
				// Text is measured with the Normal-state font whatever the current state, so a
				// state font of a different size does not change the layout.
				Size textSize = Utils.MeasureText(Text, currentStyle.GetFont(ControlState.Normal, DPI));
				// The left text padding applies only without an image, because the image's right
				// padding already separates the two.
				if (bImage == null) width += this.GetDPISize(currentStyle.TextPaddings.Left, DPI);
				width += textSize.Width;
				width += this.GetDPISize(currentStyle.TextPaddings.Right, DPI);
			}
			if (WithArrow)
			{
				System.Drawing.Image arrowImage = StyleSet.Instance.Default.ArrowSprite.GetImage(DPI);
				if (arrowImage != null)
				{
					// The arrow's left padding counts only when the arrow is the only content.
					if (bImage == null && string.IsNullOrEmpty(Text))
						width += this.GetDPISize(currentStyle.ArrowPaddings.Left, DPI);
					width += arrowImage.Size.Width;
					width += this.GetDPISize(currentStyle.ArrowPaddings.Right);
				}
			}
			if (width < this.GetDPISize(currentStyle.DefaultSize.Width, DPI)) width = this.GetDPISize(currentStyle.DefaultSize.Width, DPI);
			if (height < this.GetDPISize(currentStyle.DefaultSize.Height, DPI)) height = this.GetDPISize(currentStyle.DefaultSize.Height, DPI);
			return new Size(width, height);
		}

		/// <summary>
		/// The pressed setter calls Invalidate, so when this is called from the delay thread it
		/// re-invokes itself on the control's thread.
		/// </summary>
		private void makeUnpressed()
		{
			if (InvokeRequired)
			{
				Invoke(new System.Action(makeUnpressed));
				return;
			}
			pressed = false;
		}
		/// <summary>
		/// This does nothing unless the button is pressed. Otherwise a new STA thread waits 50 ms
		/// and clears pressed through makeUnpressed. Any exception from that delayed call,
		/// including from Invoke, ends the thread quietly.
		/// </summary>
		private void makeUnpressedAsync()
		{
			if (!pressed) return;
			var st = new System.Threading.Thread(() =>
			{
				try
				{
					System.Threading.Thread.Sleep(50);
					makeUnpressed();
				}
				catch (Exception)
				{
					return;
				}
			});
			st.SetApartmentState(System.Threading.ApartmentState.STA);
			st.Start();
		}

		/// <summary>
		/// Priority is Disabled, then Pressed, then Hover, then Normal. For example, a disabled
		/// button with Pressed set to true still draws as Disabled.
		/// </summary>
		private ControlState getState()
		{
			if (!Enabled) return ControlState.Disabled;
			if (pressed || this.Pressed) return ControlState.Pressed;
			if (highlighted) return ControlState.Hover;
			return ControlState.Normal;
		}

		public void SetTooltip(string title, string text)
		{
			Utils.SetTooltip(this, title, text);
		}
		public void SetTooltip(string text)
		{
			Utils.SetTooltip(this, text);
		}

		/// <summary>
		/// Because of UserPaint nothing else clears the background, so the whole DisplayRectangle
		/// is filled first with the parent's colour. A transparent parent colour is replaced by
		/// white.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			var baseRect = this.DisplayRectangle;
			var pc = Utils.GetParentBackColor(this);
			if (pc == Color.Transparent) pc = Color.White;
			var brushBase = new SolidBrush(pc);
			e.Graphics.FillRectangle(brushBase, baseRect);
			if (brushBase != null) brushBase.Dispose();
			brushBase = null;
			Draw(e.Graphics, baseRect, getState());
		}
		/// <summary>
		/// Draw is public, so any state can be drawn into any Graphics and rectangle. The layers go
		/// in this order: back colour, border, arrow, image, text, badge, focus frame, and later
		/// ones paint over earlier ones. The rectangle is first shrunk by the control's Padding.
		/// </summary>
		public void Draw(Graphics g, Rectangle baseRect, ControlState state)
		{
			baseRect = new Rectangle(baseRect.X + Padding.Left, baseRect.Y + Padding.Top, baseRect.Width - Padding.Left - Padding.Right, baseRect.Height - Padding.Top - Padding.Bottom);
			var backColor = currentStyle.GetBackColor(state);
			if (!Utils.IsEmptyColor(backColor))
			{
				var brush = new SolidBrush(backColor);
				g.FillRectangle(brush, baseRect);
				if (brush != null) brush.Dispose();
				brush = null;
			}
			var borderWidth = currentStyle.GetBorderWidth(state);
			if (borderWidth >= 1)
			{
				var borderColor = currentStyle.GetBorderColor(state);
				if (!Utils.IsEmptyColor(borderColor))
				{
					var pen = new Pen(borderColor, borderWidth);
					// The rectangle is shrunk by the border width so that DrawRectangle, which
					// draws up to X+Width and Y+Height, keeps the outline inside baseRect.
					var penRect = new Rectangle(baseRect.X, baseRect.Y, baseRect.Width - borderWidth, baseRect.Height - borderWidth);
					g.DrawRectangle(pen, penRect);
					if (pen != null) pen.Dispose();
					pen = null;
				}
			}
			// arrowRect stays Empty, with width 0, when there is no arrow, so the later width
			// subtractions and centring need no extra check.
			var arrowRect = Rectangle.Empty;
			if (this.WithArrow)
			{
				var arrowImage = StyleSet.Instance.Default.ArrowSprite.GetImage(DPI);
				if (arrowImage != null)
				{
					// The arrow is right-aligned inside ArrowPaddings.Right and centred
					// vertically. The divisions are integer divisions, so odd differences round
					// down.
					arrowRect = new Rectangle(
						baseRect.X + baseRect.Width - arrowImage.Width - this.GetDPISize(currentStyle.ArrowPaddings.Right, DPI),
						baseRect.Y + Convert.ToInt32((baseRect.Height - arrowImage.Height) / 2),
						arrowImage.Width,
						arrowImage.Height);
					if (this.Enabled) g.DrawImage(arrowImage, arrowRect);
					else ControlPaint.DrawImageDisabled(g, arrowImage, arrowRect.X, arrowRect.Y, Color.Transparent);
				}
			}

			#region image and text
			var imageRect = Rectangle.Empty;
			var image = getImage();
			if (image != null)
			{
				var imageSize = image.Size;
				// BottomCenter is the only ImageAlign value handled specially. Every other
				// alignment uses the left or centred layout below.
				if (this.ImageAlign == ContentAlignment.BottomCenter)
				{
					if (string.IsNullOrEmpty(this.Text))
					{
						imageRect = new Rectangle(
							baseRect.X + Convert.ToInt32((baseRect.Width - imageSize.Width) / 2),
							baseRect.Y + Convert.ToInt32((baseRect.Height - imageSize.Height) / 2),
							imageSize.Width, imageSize.Height);
					}
					else
					{
						// The bottom gap equals the horizontal gap. For example, with a width of
						// 174 and a 48 px image, leftPadding is 63, so the image's bottom edge is
						// 63 px above baseRect's bottom.
						int leftPadding = Convert.ToInt32((baseRect.Width - imageSize.Width) / 2);
						imageRect = new Rectangle(
							baseRect.X + leftPadding,
							baseRect.Y + baseRect.Height - leftPadding - imageSize.Height,
							imageSize.Width, imageSize.Height);
					}
				}
				else
				{
					if (string.IsNullOrEmpty(this.Text))
					{
						// An image without text is centred in the space left of the arrow.
						imageRect = new Rectangle(
							baseRect.X + Convert.ToInt32((baseRect.Width - imageSize.Width - arrowRect.Width) / 2),
							baseRect.Y + Convert.ToInt32((baseRect.Height - imageSize.Height) / 2),
							imageSize.Width, imageSize.Height);
					}
					else
					{
						imageRect = new Rectangle(
							baseRect.X + this.GetDPISize(currentStyle.ImagePaddings.Left, DPI),
							baseRect.Y + Convert.ToInt32((baseRect.Height - imageSize.Height) / 2),
							imageSize.Width, imageSize.Height);
					}
				}
				if (this.Enabled)
					g.DrawImage(image, imageRect);
				else
				{
					// When disabled, a dedicated disabled image is drawn as is. Otherwise
					// ControlPaint greys the normal image at the same place.
					System.Drawing.Image disabledImage = getDisabledImage();
					if (disabledImage != null)
						g.DrawImage(disabledImage, imageRect);
					else
						ControlPaint.DrawImageDisabled(g, image, imageRect.X, imageRect.Y, Color.Transparent);
				}
			}
			if (!string.IsNullOrEmpty(this.Text))
			{
				var foreColor = currentStyle.GetForeColor(state);
				var textRect = Rectangle.Empty;
				var left = baseRect.X;
				var width = baseRect.Width;
				// Beside a left image, the text starts after the image plus the image's full
				// horizontal padding. Otherwise it starts after the left text padding.
				if (image != null && this.ImageAlign != ContentAlignment.BottomCenter)
				{
					left += imageRect.Width + this.GetDPISize(currentStyle.ImagePaddings.Horizontal, DPI);
					width -= (imageRect.Width + this.GetDPISize(currentStyle.ImagePaddings.Horizontal, DPI));
				}
				else
				{
					left += this.GetDPISize(currentStyle.TextPaddings.Left, DPI);
					width -= this.GetDPISize(currentStyle.TextPaddings.Horizontal, DPI);
				}
				if (WithArrow)
					width -= arrowRect.Width;
				// The available height loses the vertical text padding and 2 more scaled pixels.
				var height = baseRect.Height - this.GetDPISize(currentStyle.TextPaddings.Vertical) - this.GetDPISize(2, DPI);
				if (image != null && this.ImageAlign == ContentAlignment.BottomCenter)
				{
					// With a bottom-centred image, the text gets only the space above the image
					// and its gap. For example, with a height of 232, a 48 px image, a gap of 63
					// and a vertical text padding of 8, the text height is 232-8-48-63 = 113.
					var topPadding = Convert.ToInt32((baseRect.Width - image.Size.Width) / 2);
					height = baseRect.Height - this.GetDPISize(currentStyle.TextPaddings.Vertical, DPI) - image.Size.Height - topPadding;
				}
				// The rectangle is widened by one pixel on each side.
				textRect = new Rectangle(left - 1, baseRect.Y + this.GetDPISize(currentStyle.TextPaddings.Top, DPI), width + 2, height);
				TextFormatFlags tflags = TextFormatFlags.EndEllipsis | TextFormatFlags.NoClipping | TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak | TextFormatFlags.NoPadding;
				// Text is left-aligned after a left image and centred horizontally when there is
				// no image or the image sits below. Word wrap and an end ellipsis apply in both
				// cases.
				if (image == null || this.ImageAlign == System.Drawing.ContentAlignment.BottomCenter)
					tflags = TextFormatFlags.EndEllipsis | TextFormatFlags.HorizontalCenter | TextFormatFlags.NoClipping | TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak | TextFormatFlags.NoPadding;
				var font = currentStyle.GetFont(state, DPI);
				TextRenderer.DrawText(g, Text, font, textRect, foreColor, tflags);
			}
			#endregion

			if (Badge != -1)
			{
				System.Drawing.Image badgeImage = null;
				// A per-button badge image overrides the shared badge sprite, with a separate
				// override for the disabled state.
				if (this.Enabled)
				{
					if (this.BadgeImage == null)
						badgeImage = StyleSet.Instance.Default.BadgeSprite.GetImage(DPI);
					else
						badgeImage = BadgeImage;
				}
				else
				{
					if (this.DisabledBadgeImage == null)
						badgeImage = StyleSet.Instance.Default.BadgeSprite.GetImage(DPI);
					else
						badgeImage = DisabledBadgeImage;
				}
				if (badgeImage != null)
				{
					var bsize = badgeImage.Size;
					// The per-button paddings are used if Right or Bottom is non-zero. Only Right
					// and Bottom position the badge, so a Left or Top value alone changes nothing.
					var bp = (BadgePaddings.Right != 0 || BadgePaddings.Bottom != 0)
						? BadgePaddings
						: StyleSet.Instance.Default.BadgePaddings;
					// The badge sits in the bottom-right corner of the padded area, drawn over the
					// image and text.
					var badgeRect = new Rectangle(
						baseRect.X + baseRect.Width - bsize.Width - bp.Right,
						baseRect.Y + baseRect.Height - bsize.Height - bp.Bottom,
						bsize.Width, bsize.Height);
					g.DrawImage(badgeImage, badgeRect);
					var badgeTextPadding = new Padding(0);
					// At DPI 144 and above, the badge number is moved up by 1 px.
					if (DPI >= 144) badgeTextPadding.Top = -1;
					var badgeTextRect = new Rectangle(
						badgeRect.X + badgeTextPadding.Left,
						badgeRect.Y + badgeTextPadding.Top,
						badgeRect.Width, badgeRect.Height);
					TextRenderer.DrawText(g, badge.ToString(),
						CachedFonts.GetFont(StyleSet.Instance.Default.BadgeFont, DPI), badgeTextRect,
						StyleSet.Instance.Default.BadgeForeColor,
						TextFormatFlags.HorizontalCenter | TextFormatFlags.NoClipping | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
				}
			}
			// The dotted focus frame is inset by a fixed 2 px that is not scaled for DPI, and
			// takes its colour from the style's focus colour for the state.
			if (this.Focused)
			{
				var focusPadding = 2;
				var pen = new Pen(currentStyle.GetFocusColor(state), 1.0F);
				pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
				g.DrawRectangle(pen,
					new Rectangle(baseRect.X + focusPadding,
					baseRect.Y + focusPadding,
					baseRect.Width - focusPadding * 2 - 1,
					baseRect.Height - focusPadding * 2 - 1));
				if (pen != null) pen.Dispose();
				pen = null;
			}
		}

		/// <summary>
		/// Press and release only toggle the look. The click itself still comes from the base
		/// button.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			pressed = true;
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			pressed = false;
		}
		protected override void OnMouseClick(MouseEventArgs e)
		{
			base.OnMouseClick(e);
		}

		/// <summary>
		/// A plain hand cursor is swapped for Utils.SystemHandCursor when that is available.
		/// </summary>
		protected override void OnMouseEnter(EventArgs e)
		{
			base.OnMouseEnter(e);
			this.highlighted = true;
			if (this.Cursor == Cursors.Hand && Utils.SystemHandCursor != null)
				this.Cursor = Utils.SystemHandCursor;
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			this.highlighted = false;
		}

		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			Invalidate();
		}

		/// <summary>
		/// The delayed unpress clears a pressed look that would otherwise remain after focus moves
		/// away, where no key up reaches this control.
		/// </summary>
		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus(e);
			makeUnpressedAsync();
		}

		/// <summary>
		/// Marking Return and Space as input keys sends them to OnKeyDown instead of letting the
		/// form treat them as dialog keys.
		/// </summary>
		protected override bool IsInputKey(Keys keyData)
		{
			if (keyData == Keys.Return) return true;
			if (keyData == Keys.Space) return true;
			return base.IsInputKey(keyData);
		}

		/// <summary>
		/// Return raises Click on key down, while Space raises it on key up in OnKeyUp. Both are
		/// marked handled and skip base.OnKeyDown, so KeyDown subscribers never see these two keys.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs kevent)
		{
			if (kevent.KeyCode == Keys.Return || kevent.KeyCode == Keys.Space)
				pressed = true;
			if (kevent.KeyCode == Keys.Return)
			{
				base.OnClick(EventArgs.Empty);
				kevent.Handled = true;
			}
			else if (kevent.KeyCode == Keys.Space)
			{
				kevent.Handled = true;
			}
			else base.OnKeyDown(kevent);
		}

		protected override void OnKeyUp(KeyEventArgs kevent)
		{
			// Pressed is cleared on any key up, not only Return or Space.
			pressed = false;
			if (kevent.KeyCode == Keys.Space)
			{
				base.OnClick(EventArgs.Empty);
				kevent.Handled = true;
			}
			else base.OnKeyUp(kevent);
		}

		/// <summary>
		/// proposedSize is ignored, so layout engines always get the content-based size.
		/// </summary>
		public override Size GetPreferredSize(Size proposedSize)
		{
			return getAutoSize();
		}
		/// <summary>
		/// With AutoSize on, any requested width and height are replaced, so assigning Size has no
		/// effect until AutoSize is turned off.
		/// </summary>
		protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
		{
			if (this.AutoSize)
			{
				var size = this.getAutoSize();
				width = size.Width;
				height = size.Height;
			}
			base.SetBoundsCore(x, y, width, height, specified);
		}

		/// <summary>
		/// This builds 18 sample buttons of the given type. They cover text only, image only, image
		/// with text, the arrow, fixed sizes, badges, a hand cursor and a bottom-centred image, in
		/// enabled and disabled versions. Callers receive new, unparented controls.
		/// </summary>
		public static List<Control> GetPreviewConrols(ButtonType btype)
		{
			var result = new List<Control>();
			var control1 = new Button();
			control1.ButtonType = btype;
			control1.AutoSize = true;
			control1.Enabled = true;
			control1.Image = null;
			control1.Text = "&Home";
			control1.SetTooltip("Test title", "Test text text text");
			result.Add(control1);
			{
				var control = new Button();
				control.ButtonType = btype;
				control.AutoSize = true;
				control.Enabled = false;
				control.Image = null;
				control.Tag = "Horizontal";
				control.Text = "Disabled";
				result.Add(control);
			}
			{
				var control = new Button();
				control.ButtonType = btype;
				control.AutoSize = true;
				control.Enabled = true;
				control.Image = DPIImages.Options;
				control.Text = "&Options";
				result.Add(control);
			}
			{
				var control = new Button();
				control.ButtonType = btype;
				control.AutoSize = true;
				control.Enabled = false;
				control.Image = DPIImages.Options;
				control.Tag = "Horizontal";
				control.Text = "Disabled";
				result.Add(control);
			}
			{
				var control = new Button();
				control.ButtonType = btype;
				control.AutoSize = true;
				control.Enabled = true;
				control.Image = DPIImages.Options;
				control.Text = null;
				result.Add(control);
			}
			{
				var control = new Button();
				control.ButtonType = btype;
				control.AutoSize = true;
				control.Enabled = false;
				control.Image = DPIImages.Home;
				control.Tag = "Horizontal";
				control.Text = null;
				result.Add(control);
			}
			{
				var control = new Button();
				control.ButtonType = btype;
				control.WithArrow = true;
				control.AutoSize = true;
				control.Enabled = true;
				control.Image = DPIImages.Home;
				control.Text = null;
				result.Add(control);
			}
			{
				var control = new Button();
				control.ButtonType = btype;
				control.WithArrow = true;
				control.AutoSize = true;
				control.Enabled = true;
				control.Tag = "Horizontal";
				control.Image = null;
				control.Text = "Cancel";
				result.Add(control);
			}
			{
				var control = new Button();
				control.ButtonType = btype;
				control.WithArrow = true;
				control.AutoSize = true;
				control.Enabled = true;
				control.Image = DPIImages.Home;
				control.Tag = "Horizontal";
				control.Text = "Cancel";
				result.Add(control);
			}
			{
				var control = new Button();
				control.ButtonType = btype;
				control.WithArrow = true;
				control.AutoSize = true;
				control.Enabled = true;
				control.Image = null;
				control.Tag = "Horizontal";
				control.Text = null;
				result.Add(control);
			}
			{
				var control = new Button();
				control.ButtonType = btype;
				control.AutoSize = false;
				// AutoSize is false here, so this size stays in place.
				control.Size = new Size(control.GetDPISize(30), control.GetDPISize(54));
				control.Enabled = true;
				control.Image = DPIImages.Home;
				control.Text = null;
				result.Add(control);
			}
			{
				var control = new Button();
				control.ButtonType = btype;
				control.AutoSize = false;
				control.Size = new Size(control.GetDPISize(64), control.GetDPISize(54));
				control.Enabled = true;
				control.Image = null;
				control.Tag = "Horizontal";
				control.Text = "Test select";
				result.Add(control);
			}
			{
				var control = new Button();
				control.ButtonType = btype;
				control.AutoSize = false;
				control.Size = new Size(control.GetDPISize(60), control.GetDPISize(54));
				control.Enabled = true;
				control.Tag = "Horizontal";
				control.Image = DPIImages.Home;
				control.Text = "Test select";
				result.Add(control);
			}

			{
				var control = new Button();
				control.ButtonType = btype;
				control.AutoSize = true;
				control.Enabled = true;
				control.Image = DPIImages.KeyGray;
				control.Text = null;
				control.Badge = 15;
				result.Add(control);
			}
			{
				var control = new Button();
				control.ButtonType = btype;
				control.AutoSize = true;
				control.Enabled = true;
				control.Image = DPIImages.KeyGray;
				control.Text = null;
				control.Tag = "Horizontal";
				control.Badge = 7;
				result.Add(control);
			}
			{
				var control = new Button();
				control.ButtonType = btype;
				control.AutoSize = true;
				control.Enabled = true;
				control.Image = DPIImages.KeyGray;
				control.Tag = "Horizontal";
				control.Text = null;
				control.Badge = 1;
				control.Cursor = Cursors.Hand;
				result.Add(control);
			}
			{
				var control = new Button();
				control.ButtonType = btype;
				// AutoSize is still false from construction when Size is set, so 174×232 is kept.
				control.Size = new Size(174, 232);
				control.AutoSize = false;
				control.Enabled = true;
				control.Text = "NO KEY COLUMNS";
				// No image is set, so BottomCenter only affects the text path, which centres the
				// text over the full area.
				control.ImageAlign = ContentAlignment.BottomCenter;
				control.Pressed = true;
				result.Add(control);
			}
			{
				var control = new Button();
				control.ButtonType = btype;
				control.Size = new Size(174, 232);
				control.AutoSize = false;
				control.Enabled = true;
				control.Tag = "Horizontal";
				control.Text = "NO KEY COLUMNS 2";
				control.ImageAlign = ContentAlignment.BottomCenter;
				result.Add(control);
			}
			return result;
		}
		/// <summary>
		/// Each wrapper fixes one ButtonType for GetPreviewConrols.
		/// </summary>
		public static List<Control> GetButtonPreviewConrols()
		{
			return Button.GetPreviewConrols(ButtonType.Default);
		}
		public static List<Control> GetToolbarButtonPreviewControls()
		{
			return Button.GetPreviewConrols(ButtonType.ToolbarButton);
		}
		public static List<Control> GetAcceptButtonPreviewControls()
		{
			return Button.GetPreviewConrols(ButtonType.AcceptButton);
		}
		public static List<Control> GetPreviewButtonPreviewControls()
		{
			return Button.GetPreviewConrols(ButtonType.PreviewButton);
		}
	}
}
