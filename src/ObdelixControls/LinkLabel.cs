/*
 * A link label whose colors and font come from a style chosen by LinkLabelType, scaled to a DPI
 * value. Every setter that affects appearance calls updateAppearance and then Invalidate.
 * updateAppearance copies style colors into the base link-color properties, so the base painting
 * path still uses them. OnPaint draws the control itself only when the whole text is one link and
 * hands partial links to the base class. OnMouseMove tracks hovering, which getState maps to the
 * state used for painting. Static helpers build sample controls for previewing each type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ObroVik.AddIns.Common;
using ObroVik.AddIns.Styles;

namespace ObroVik.AddIns.ObdelixControls
{
	[ComVisible(false)]
	public class LinkLabel : System.Windows.Forms.LinkLabel
	{
		/// <summary>
		/// -1 is a sentinel meaning "follow the global DPIUtils.DPI"; any other value pins this
		/// control to that DPI.
		/// </summary>
		private int dpi = -1;
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		public int DPI
		{ 
			get { 
				if (dpi == -1)
					return Convert.ToInt32(DPIUtils.DPI);
				return dpi; }
			set 
			{
				if (dpi == value) 
					return;
				dpi = value;
				updateAppearance();
				this.Invalidate();
			}
		}		

		/// <summary>
		/// Stored and compared only; the drawing code in this class scales by DPI, not by this
		/// factor.
		/// </summary>
		private float dpiFactor = 1f;
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		public float DPIFactor
		{ 
			get { return dpiFactor; }
			set 
			{
				if (dpiFactor == value) 
					return;
				dpiFactor = value;
				updateAppearance();
				this.Invalidate();
			}
		}
		
		/// <summary>
		/// LinkLabelType.None uses this control's own Style, Title uses the shared title style, and
		/// every other type uses the shared default link style.
		/// </summary>
		private LinkLabelStyle currentStyle
		{
			get 
			{
                if (linkLabelType == LinkLabelType.None)
					return this.Style;
				else if (this.LinkLabelType == LinkLabelType.Title)
					return StyleSet.Instance.TitleLinkLabel;
				else
					return StyleSet.Instance.LinkLabel;
            }
		}
		
		/// <summary>
		/// Set unconditionally, so assigning the same value still recomputes appearance and
		/// repaints.
		/// </summary>
		private LinkLabelType linkLabelType = LinkLabelType.Default;
		[System.ComponentModel.Category("Custom")]
		[System.ComponentModel.Description("Label Type")]
        public LinkLabelType LinkLabelType
		{ 
			get { return linkLabelType; }
			set 
			{
				linkLabelType = value;
				updateAppearance();
				this.Invalidate();
			}
		}	

        private LinkLabelStyle linkLabelStyle = new LinkLabelStyle(StyleSet.Instance, null);
        [System.ComponentModel.Category("Custom")]
        [System.ComponentModel.Description("Style")]
        [TypeConverter(typeof(ExpandableObjectConverter)), EditorBrowsable(EditorBrowsableState.Always)]
        public LinkLabelStyle Style
        { 
			get { return linkLabelStyle; }
			set 
			{
				linkLabelStyle = value;
				updateAppearance();
				this.Invalidate();
			}
		}		
		
		/// <summary>
		/// The guard skips redundant invalidations, since OnMouseMove sets this on every mouse
		/// movement.
		/// </summary>
		private bool _mouseOverLink = false;
		private bool mouseOverLink
		{ 
			get { return _mouseOverLink; }
			set 
			{
				if (value == _mouseOverLink) 
					return;
				_mouseOverLink = value;
				this.Invalidate();
			}
		}

		private bool _mousePressed = false;
		private bool mousePressed
		{ 
			get { return _mousePressed; }
			set 
			{
				if (value == _mousePressed) 
					return;
				_mousePressed = value;
				this.Invalidate();
			}
		}
		
		/// <summary>
		/// The style built here replaces the one from the field initializer. updateAppearance must
		/// run last so the base-class properties hold style values before the first paint.
		/// </summary>
		public LinkLabel() : base()
		{
			LinkBehavior = LinkBehavior.HoverUnderline;
            linkLabelStyle = new LinkLabelStyle(null, null);
			updateAppearance();
        }
		
		/// <summary>
		/// Fonts and colors are always taken from the Normal state. The visited color equals the
		/// normal color, so visited links look unchanged. Only ActiveLinkColor and
		/// DisabledLinkColor pick up other states.
		/// </summary>
		private void updateAppearance()
		{
			this.Font = currentStyle.GetFont(ControlState.Normal, DPI);
			this.ForeColor = StyleSet.Instance.Default.GetForeColor(ControlState.Normal);
			this.BackColor = currentStyle.GetBackColor(ControlState.Normal);
			

			LinkColor = currentStyle.GetForeColor(ControlState.Normal);
			VisitedLinkColor = currentStyle.GetForeColor(ControlState.Normal);
			ActiveLinkColor = currentStyle.GetForeColor(ControlState.Hover);
			DisabledLinkColor = currentStyle.GetForeColor(ControlState.Disabled);
		}

		/// <summary>
		/// Hovering maps to ControlState.Pressed, so the style's Pressed colors and font act as the
		/// hover look. Disabled takes priority over hover.
		/// </summary>
		private ControlState getState()
		{			
			if (!this.Enabled)
				return ControlState.Disabled;
			else if (mouseOverLink)
				return ControlState.Pressed;
			else
				return ControlState.Normal;				
		}

		/// <summary>
		/// True when LinkArea starts at 0 and covers the text's full length. Empty text with an
		/// empty area also counts, in which case OnPaint fills the background and draws no text.
		/// </summary>
		private bool isWholeLink()
		{
			if (LinkArea.Start != 0)
				return false;
			if (LinkArea.Length != this.Text.Length)
				return false;
			return true;
		}

		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e) 
		{
			// Partial links, such as text with a link in the middle, are left to the base
			// painting, which uses the colors set in updateAppearance.
			if (!isWholeLink())
			{
				base.OnPaint(e);
				return;
			}

			Rectangle r = this.DisplayRectangle;
			
			//paint parent bgground
			Color bgcolor = Utils.GetParentBackColor(this);
			// A transparent parent color is replaced with white, so the fill below is always
			// opaque.
			if (bgcolor == Color.Transparent)
				bgcolor = Color.White;
			SolidBrush bs = new SolidBrush(bgcolor);
            e.Graphics.FillRectangle(bs, r); 
			if (bs != null) 
				bs.Dispose(); 
			bs = null;
			
			ControlState state = getState();

			// The state color is layered over the parent fill. An empty style color leaves the
			// parent color showing.
			bgcolor = currentStyle.GetBackColor(state);
			if (!Utils.IsEmptyColor(bgcolor))
			{				
				bs = new SolidBrush(bgcolor);
				e.Graphics.FillRectangle(bs, r); 
				if (bs != null) 
					bs.Dispose(); 
				bs = null;
			}

			if (!String.IsNullOrEmpty(this.Text)) 
			{ 
				Color forecolor = currentStyle.GetForeColor(state);
				Rectangle tr = new Rectangle(r.X, r.Y, r.Width, r.Height);
				TextFormatFlags tff = TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding;
				
				// Without AutoSize the text wraps and gets an ellipsis inside the fixed bounds,
				// aligned according to TextAlign. With AutoSize only word wrapping is added,
				// because the control sizes itself to the text.
				if (!this.AutoSize)
				{
					tff |= TextFormatFlags.EndEllipsis | TextFormatFlags.WordBreak;
					if (this.TextAlign == ContentAlignment.BottomCenter)
						tff |= TextFormatFlags.Bottom | TextFormatFlags.HorizontalCenter;
					else if (this.TextAlign == ContentAlignment.BottomLeft)
						tff |= TextFormatFlags.Bottom;
					else if (this.TextAlign == ContentAlignment.BottomRight)
						tff |= TextFormatFlags.Bottom | TextFormatFlags.Right;
					else if (this.TextAlign == ContentAlignment.MiddleCenter)
						tff |= TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter;
					else if (this.TextAlign == ContentAlignment.MiddleLeft)
						tff |= TextFormatFlags.VerticalCenter;
					else if (this.TextAlign == ContentAlignment.MiddleRight)
						tff |= TextFormatFlags.Right | TextFormatFlags.VerticalCenter;
					else if (this.TextAlign == ContentAlignment.TopCenter)
						tff |= TextFormatFlags.HorizontalCenter;
					else if (this.TextAlign == ContentAlignment.TopLeft)
						tff |= TextFormatFlags.Default;
					else if (this.TextAlign == ContentAlignment.TopRight)
						tff |= TextFormatFlags.Right;
				}
				else
					tff |= TextFormatFlags.WordBreak;
				
				Font styleFont = currentStyle.GetFont(state, DPI);
				Font f = styleFont;
				// With HoverUnderline the text is underlined only in the Pressed state, which
				// getState returns while the mouse is over the link.
				if ((LinkBehavior == LinkBehavior.AlwaysUnderline) || ((LinkBehavior == LinkBehavior.HoverUnderline) && (state== ControlState.Pressed)))
					f = new Font(f, FontStyle.Underline);

				TextRenderer.DrawText(e.Graphics, this.Text, f, tr, forecolor, tff);
				
				if (this.Focused)
				{
					// The focus rectangle's width is the measured text width, constrained to the
					// drawing width, so it hugs the text rather than the whole control.
					Size textSize =  Utils.MeasureText(this.Text, f, tr.Width);
					Rectangle focusRectangle = new Rectangle(r.X, r.Y, textSize.Width, tr.Height);					
					ControlPaint.DrawFocusRectangle(e.Graphics, focusRectangle);
				}                
				// Only the underline copy created here is disposed. The style's own font is not.
				if (f != styleFont)
					f.Dispose();
			}
		}
		
		public void SetTooltip(string title, string text)
		{	
			Utils.SetTooltip(this, title, text);
		}

		public void SetTooltip(string text)
		{	
			Utils.SetTooltip(this, text);
		}

		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged (e);
			// Re-reading the style on becoming visible picks up changes made to the shared style
			// set while the control was hidden.
			if (this.Visible)
				updateAppearance();
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave (e);
			mouseOverLink = false;
			// Clearing OverrideCursor restores the default cursor once the mouse leaves.
			OverrideCursor = null;
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove (e);
			// Whether the base class has just set the hand cursor is used to detect that the
			// pointer is over a link. When it has, the system hand cursor, if available, is
			// substituted.
			if (OverrideCursor == Cursors.Hand)
			{
				mouseOverLink = true;
				if (Utils.SystemHandCursor != null)
					OverrideCursor = Utils.SystemHandCursor;
			}				
			else
				mouseOverLink = false;
		}

		/// <summary>
		/// Builds sample controls in the given type: a whole-text link, partial links, a plain
		/// Label for comparison, a disabled link, and width-limited wrapping links.
		/// </summary>
		public static List<Control> GetPreviewControls(LinkLabelType _type)
		{
			List<Control> cs = new List<Control>();

			LinkLabel ll = new LinkLabel();
			ll.AutoSize = true;
			ll.LinkLabelType = _type;
			ll.Text = "Just like any other app creator.";
			cs.Add(ll);

			LinkLabel ll1 = new LinkLabel();
			ll1.AutoSize = true;
			ll1.LinkLabelType = _type;
			ll1.Text = "Just like any other app creator. ";
            // Adds a link starting at character 10 and spanning 13 characters, so isWholeLink is
            // false and the base class paints this sample.
            ll1.Links.Add(new LinkLabel.Link(10, 13));
            cs.Add(ll1);

			LinkLabel ll2 = new LinkLabel();
			ll2.AutoSize = true;
			ll2.LinkLabelType = _type;
			ll2.Text = "Copyright 2010 - 2017 shop.example";
            ll2.Links.Add(new LinkLabel.Link(22, 12));
            cs.Add(ll2);

			Label lb1 = new Label();
			lb1.AutoSize = true;
			lb1.Text = "Copyright 2010 - 2017 shop.example";
			cs.Add(lb1);

			LinkLabel ll4 = new LinkLabel();
			ll4.Enabled = false;
			ll4.AutoSize = true;
			ll4.LinkLabelType = _type;
			ll4.Text = "Disabled link";
			cs.Add(ll4);

			LinkLabel ll6 = new LinkLabel();
			ll6.AutoSize = true;			
            ll6.LinkLabelType = _type;
            // With AutoSize on, MaximumSize caps the width at 100 pixels, forcing the text to
            // wrap.
            ll6.MaximumSize = new Size(100, int.MaxValue);
			ll6.Text = "Just like any other app creator.";
			cs.Add(ll6);

            LinkLabel ll8 = new LinkLabel();
            ll8.AutoSize = true;            
            ll8.LinkLabelType = _type;
            // The width cap goes through GetDPISize, so the wrap width follows the DPI. LinkArea
            // then marks a partial range, giving a wrapped sample painted by the base class.
            ll8.MaximumSize = new Size(ll8.GetDPISize(350), int.MaxValue);
            ll8.Text = "If the add-in keeps working in the trial mode after you restart Excel, please email to support@shop.example.";
            ll8.LinkArea = new LinkArea(87, 20);
            cs.Add(ll8);

			return cs;
		}

		public static List<Control> GetLinkLabelPreviewControls()
		{
			return GetPreviewControls(LinkLabelType.Default);	
		}

		public static List<Control> GetTitleLinkLabelPreviewControls()
		{
			return GetPreviewControls(LinkLabelType.Title);	
		}
	}
}
