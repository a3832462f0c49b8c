/*
 * A panel drawn according to PanelType, plus simple DPI-aware PictureBox and ProgressBar
 * subclasses. Panel paints its background from its own style or the parent's color, centers any
 * background image, and in GroupBox mode draws a border and title. The border is offset so it runs
 * through the middle of the title, and the title is drawn over it with the background color.
 * Property setters only invalidate, because fonts and colors are read fresh from the style on each
 * paint. PictureBox reloads its image from a sprite set whenever the DPI or the sprite changes.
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
	public class Panel: UserControl
	{
		/// <summary>
		/// -1 means "follow the global DPIUtils.DPI". Fonts and paddings read this property during
		/// every paint, so invalidating is enough.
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
				this.Invalidate();
			}
		}		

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
				this.Invalidate();
			}
		}		
		
		/// <summary>
		/// Gray, GroupBox and Default all use the shared gray style, and White uses the shared
		/// white style. Any other type falls back to this panel's own Style.
		/// </summary>
		private PanelStyle currentStyle		
		{
			get 
			{
				if (this.PanelType == PanelType.Gray) 
					return StyleSet.Instance.GrayPanel;
				else if (this.PanelType == PanelType.White) 
					return StyleSet.Instance.WhitePanel;
				else if (this.PanelType == PanelType.GroupBox)
					return StyleSet.Instance.GrayPanel;
				else if (this.PanelType == PanelType.Default)
					return StyleSet.Instance.GrayPanel;

				else					
					return Style;
            }
		}

        private PanelStyle panelStyle = new PanelStyle(StyleSet.Instance, null);
        [System.ComponentModel.Category("Custom")]
        [System.ComponentModel.Description("Style")]
        [TypeConverter(typeof(ExpandableObjectConverter)), EditorBrowsable(EditorBrowsableState.Always)]
        public PanelStyle Style
        { 
			get { return panelStyle; }
			set 
			{
				panelStyle = value;
				this.Invalidate();
			}
		}
		
		private PanelType panelType = PanelType.Default;
		[System.ComponentModel.Category("Custom")]
		[System.ComponentModel.Description("Button Type")]
		public PanelType PanelType
		{ 
			get { return panelType; }
			set 
			{
				panelType = value;
				this.Invalidate();
			}
		}	

		/// <summary>
		/// Default and GroupBox panels report Transparent. Other types report the style color for
		/// the current state, falling back to the parent's color when that is empty.
		/// </summary>
		public override Color BackColor
		{
			get
			{
				if ((this.PanelType == PanelType.Default) || (this.PanelType == PanelType.GroupBox))
					return Color.Transparent;
				Color c = currentStyle.GetBackColor(getState());
				if (Utils.IsEmptyColor(c))
					c = Utils.GetParentBackColor(this);
				return c;
			}
			set
			{
				base.BackColor = value;
			}
		}

        private string text = null;
        /// <summary>
        /// A null value is stored but read back as an empty string. Invalidate is needed because
        /// GroupBox panels paint this text as their title.
        /// </summary>
        public override string Text
        {
            get
            {
                return text ?? string.Empty;
            }
            set
            {
                text = value;
                this.Invalidate();
            }
        }

		public Panel()
		{
			panelStyle = new PanelStyle(null, null);
			BorderStyle = BorderStyle.None;

			// UserPaint with double buffering makes OnPaint draw everything without flicker.
			// ResizeRedraw repaints on resize, since the border and image position depend on the
			// size.
			this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer | ControlStyles.OptimizedDoubleBuffer, true);
			this.ResizeRedraw = true;
		}

		private ControlState getState()
		{			
			if (!this.Enabled)
				return ControlState.Disabled;
			return ControlState.Normal;				
		}

		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e) 		
		{
			Rectangle r = this.DisplayRectangle;

			//parent bgground
			ControlState state = getState();

			// Default and GroupBox never use a style background, so they always fill with the
			// parent's color.
			Color bgcolor = Color.Empty;
			if ((this.PanelType != PanelType.Default) &&
				(this.PanelType != PanelType.GroupBox))
				bgcolor = currentStyle.GetBackColor(state);
			if (Utils.IsEmptyColor(bgcolor))
				bgcolor = Utils.GetParentBackColor(this);
			SolidBrush bs = new SolidBrush(bgcolor);
            e.Graphics.FillRectangle(bs, r); 
			if (bs != null) 
				bs.Dispose(); 
			bs = null;


			//BackImage
			if (BackgroundImage != null)
			{				
				// Centers the image using integer division. For example, a width of 200 and an
				// image width of 50 give an offset of 75. An image larger than the panel gets a
				// negative offset and is cropped evenly on both sides.
				Rectangle ir = new Rectangle(r.X + Convert.ToInt32((this.Width - this.BackgroundImage.Width) / 2),
					r.Y + Convert.ToInt32((this.Height - this.BackgroundImage.Height) / 2),
					this.BackgroundImage.Width,
					this.BackgroundImage.Height);
				e.Graphics.DrawImage(this.BackgroundImage, ir);
			}

			//GroupBox
			int top = 0;
			Font textfont = currentStyle.GetFont(state, DPI);
			Size tsize = Size.Empty;
			if (!String.IsNullOrEmpty(Text) &&
				(this.PanelType == PanelType.GroupBox))			
			{
				tsize = Utils.MeasureText(Text, textfont);
				// The border's top edge is moved down by half the title height plus the scaled top
				// padding. For example, a 15-pixel title gives 7 by integer division, plus the
				// padding, so the line runs through the title.
				top = Convert.ToInt32(tsize.Height / 2) + this.GetDPISize(currentStyle.TextPaddings.Top, DPI);
			}
			int width = currentStyle.GetBorderWidth(state);
			if ((width >= 1) && 
				(this.PanelType == PanelType.GroupBox))
			{							
				Color bordercolor = currentStyle.GetBorderColor(state);
				if (!Utils.IsEmptyColor(bordercolor))
				{
					Pen borderpen = new Pen(bordercolor, width);
					// Subtracting the pen width from the width and height keeps the stroke's right
					// and bottom edges inside the control.
					Rectangle borderrectangle = new Rectangle(r.X, r.Y + top, r.Width-width, r.Height-width-top);
					e.Graphics.DrawRectangle(borderpen, borderrectangle);
					if (borderpen != null) 
						borderpen.Dispose(); 
					borderpen = null;
				}
			}
									
			//text value
			if (this.PanelType == PanelType.GroupBox)
			{
				if (!String.IsNullOrEmpty(Text)) 
				{ 
					Rectangle tr = new Rectangle(r.X + this.GetDPISize(currentStyle.TextPaddings.Left, DPI), 
						r.Y + this.GetDPISize(currentStyle.TextPaddings.Top, DPI), 
						r.Width - this.GetDPISize(currentStyle.TextPaddings.Horizontal, DPI), 
                        tsize.Height);
					// Passing bgcolor as the back color paints a solid band behind the title,
					// hiding the border line where the two overlap.
					TextRenderer.DrawText(e.Graphics, Text, 
						textfont, 
						tr, 
						currentStyle.GetForeColor(state),
						bgcolor,
						TextFormatFlags.EndEllipsis | 
						TextFormatFlags.NoClipping | 
						TextFormatFlags.NoPadding);							
				}
			}
		
			// Called last so Paint event handlers draw over the custom background.
			base.OnPaint(e);
		}	
	
        /// <summary>
        /// Builds enabled and disabled panels of the given type, each holding a label, plus enabled
        /// and disabled GroupBox panels with titles.
        /// </summary>
        public static List<Control> GetPreviewConrols(PanelType pt)
        {
			List<Control> cs = new List<Control>();

			Panel p = new Panel();
            p.PanelType = pt;
            p.Size = new Size(200, 100);
			cs.Add(p);
			Label lb = new Label();
			lb.Location = new Point(12, 12);
			lb.AutoSize = true;
			lb.Text = "Enabled panel";
			p.Controls.Add(lb);

			Panel p1 = new Panel();
            p1.PanelType = pt;
			p1.Enabled = false;
            p1.Size = new Size(200, 100);
			cs.Add(p1);
			Label lb1 = new Label();
			lb1.Location = new Point(12, 12);
			lb1.AutoSize = true;
			lb1.Text = "Disabled panel";
			p1.Controls.Add(lb1);

			Panel p2 = new Panel();
			p2.PanelType = PanelType.GroupBox;
			p2.Text = "Group with title";
            p2.Size = new Size(200, 100);
			cs.Add(p2);

			Panel p3 = new Panel();
			p3.PanelType = PanelType.GroupBox;
			p3.Enabled = false;
			p3.Text = "Group with title disalbed";
            p3.Size = new Size(200, 100);
			cs.Add(p3);

			return cs;
		}

		public static List<Control> GetPanelPreviewControls()
		{
			return GetPreviewConrols(PanelType.Gray);
		}

		public static List<Control> GetWhitePanelPreviewControls()
		{
			return GetPreviewConrols(PanelType.White);
		}
	}
	
	#region PictureBox
	[ComVisible(false)]
	public class PictureBox : System.Windows.Forms.PictureBox
	{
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
                // The sprite's image for the new DPI replaces the current one. The field value is
                // used here, so a DPI set explicitly takes effect immediately.
                if (imageSprite != null) {
                    Image = imageSprite.GetImage(dpi);
                }
                this.Invalidate();
			}
		}		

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
				this.Invalidate();
			}
		}

        private SpriteSet imageSprite = null;
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        public SpriteSet ImageSprite {
            get {
                return imageSprite;
            }
            set {
                if (imageSprite == value)
                    return;
                imageSprite = value;
                // The getter is used here, so a panel with no explicit DPI loads the image for the
                // global DPI. Clearing the sprite also clears the image.
                Image = imageSprite != null ? imageSprite.GetImage(DPI) : null;
            }
        }


		public PictureBox() : base()
		{
		}
	}

	#endregion
	#region ProgressBar
	[ComVisible(false)]
	public class ProgressBar : System.Windows.Forms.ProgressBar
	{
		/// <summary>
		/// Same -1 sentinel as the other controls. Setting the value only repaints.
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
                this.Invalidate();
			}
		}		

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
				this.Invalidate();
			}
		}


		public ProgressBar() : base()
		{
		}
	}

	#endregion
}
