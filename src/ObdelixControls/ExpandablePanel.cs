/*
 * Lets a panel fold down to a clickable header strip and unfold again. The header is a plain Panel
 * docked to the top: it paints the caption and a glyph, and a click on it flips Expanded.
 * Collapsing first stores the full height and shrinks the panel to the header's height; expanding
 * restores the stored height and raises ExpandedChanged. Colors, font, paddings and glyphs are
 * read from StyleSet.Instance.ExpandablePanel at the panel's DPI each time they are used.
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
	/// <summary>
	/// A panel with a header that shows its caption and collapses or expands the panel when clicked.
	/// </summary>
	[ComVisible(false)]
	public class ExpandablePanel : System.Windows.Forms.Panel
	{
		/// <summary>
		/// Starts true, so the first change of Expanded is always a collapse, which stores
		/// expandedHeight before any expand can read it.
		/// </summary>
		private bool expanded = true;
		private int expandedHeight = 0;
		/// <summary>
		/// -1 means no DPI was set, so the DPI getter falls back to DPIUtils.DPI.
		/// </summary>
		private int dpi = -1;

		public event EventHandler ExpandedChanged;

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int DPI
		{
			get { return dpi == -1 ? Convert.ToInt32(DPIUtils.DPI) : dpi; }
			set
			{
				dpi = value;
				// There is no equality check, so setting the same DPI still resizes the header.
				layoutHeader();
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public float DPIFactor { get; set; } = 1f;

		/// <summary>
		/// The header: the caption and the collapse / expand glyph.
		/// </summary>
		[Browsable(false)]
		public Control PanelHeader { get; private set; }

		/// <summary>
		/// Read on every use, so a change to the shared style set shows on the next layout or
		/// paint.
		/// </summary>
		private ExpandablePanelStyle currentStyle
		{
			get { return StyleSet.Instance.ExpandablePanel; }
		}

		public override string Text
		{
			get { return base.Text; }
			set
			{
				base.Text = value;
				// The header panel draws the caption, so it has to repaint whenever the text
				// changes.
				PanelHeader.Invalidate();
			}
		}

		[Category("Custom")]
		public bool Expanded
		{
			get { return expanded; }
			set
			{
				// Returning early means ExpandedChanged fires only on a real change.
				if (expanded == value)
					return;
				if (!value)
					expandedHeight = Height;
				expanded = value;
				Height = expanded ? expandedHeight : PanelHeader.Height;
				// The glyph depends on expanded, so the header must repaint.
				PanelHeader.Invalidate();
				if (ExpandedChanged != null)
					ExpandedChanged(this, EventArgs.Empty);
			}
		}

		public ExpandablePanel()
		{
			PanelHeader = new System.Windows.Forms.Panel();
			PanelHeader.Dock = DockStyle.Top;
			PanelHeader.Paint += onHeaderPaint;
			// Toggling through the property, rather than the field, keeps the height change and
			// the event in step with the click.
			PanelHeader.Click += (sender, e) => Expanded = !Expanded;
			Controls.Add(PanelHeader);
			// The panel's back color is set once, here, from the Normal state; the header repaints
			// its own back color for each state.
			BackColor = currentStyle.GetBackColor(ControlState.Normal);
			layoutHeader();
		}

		private void layoutHeader()
		{
			PanelHeader.Height = DPIUtils.GetDPISize(currentStyle.DefaultCollapsedHeight, DPI);
		}

		private void onHeaderPaint(object sender, PaintEventArgs e)
		{
			ControlState state = Enabled ? ControlState.Normal : ControlState.Disabled;
			Rectangle rect = PanelHeader.ClientRectangle;
			using (SolidBrush brush = new SolidBrush(currentStyle.GetBackColor(state)))
				e.Graphics.FillRectangle(brush, rect);
			Padding caption = currentStyle.CaptionPadding;
			// The caption paddings are scaled by DPI. Horizontal and Vertical are the sums of both
			// sides, so the text box shrinks by both margins at once.
			Rectangle textRect = new Rectangle(rect.X + DPIUtils.GetDPISize(caption.Left, DPI), rect.Y + DPIUtils.GetDPISize(caption.Top, DPI),
				rect.Width - DPIUtils.GetDPISize(caption.Horizontal, DPI), rect.Height - DPIUtils.GetDPISize(caption.Vertical, DPI));
			// NoPrefix shows '&' literally, VerticalCenter centers the caption in the header's
			// height, and EndEllipsis trims long captions with "...".
			TextRenderer.DrawText(e.Graphics, Text, currentStyle.GetFont(state, DPI), textRect, currentStyle.GetForeColor(state),
				TextFormatFlags.NoPrefix | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
			// An expanded panel shows the collapse glyph, which stands for what a click will do
			// next.
			Image glyph = (expanded ? currentStyle.GlyphCollapse : currentStyle.GlyphExpand).GetImage(DPI);
			if (glyph != null)
				e.Graphics.DrawImage(glyph, rect.Right - DPIUtils.GetDPISize(currentStyle.ButtonRightPadding, DPI) - glyph.Width, rect.Y + (rect.Height - glyph.Height) / 2, glyph.Width, glyph.Height);
		}

		public static List<Control> GetPreviewControls()
		{
			var result = new List<Control>();
			var control = new ExpandablePanel();
			control.Text = "Expandable panel";
			control.Size = new Size(200, 80);
			result.Add(control);
			return result;
		}
	}
}
