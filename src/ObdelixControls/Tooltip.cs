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
	/// A tooltip painted in the style set's Tooltip style: the title in bold above the text.
	/// </summary>
	[ComVisible(false)]
	public class Tooltip : ToolTip
	{
		private int dpi = -1;
		private Rectangle rectangle = Rectangle.Empty;
		private string shownText = null;

		[Browsable(false)]
		public int DPI
		{
			get { return dpi == -1 ? Convert.ToInt32(DPIUtils.DPI) : dpi; }
			set { dpi = value; }
		}

		[Browsable(false)]
		public float DPIFactor { get; set; } = 1f;

		private TooltipStyle currentStyle
		{
			get { return StyleSet.Instance.Tooltip; }
		}

		public Tooltip()
		{
			OwnerDraw = true;
			Popup += onPopup;
			Draw += onDraw;
		}

		/// <summary>
		/// Shows the text at the location (client coordinates of the window) for the duration in milliseconds.
		/// </summary>
		public new void Show(string text, IWin32Window window, Point location, int duration)
		{
			Control control = window as Control;
			Point screenLocation = control != null ? control.PointToScreen(location) : location;
			rectangle = new Rectangle(screenLocation, measure(text));
			shownText = text;
			// Mono's ToolTip shows only within a Form: the tip of a drop-down item goes to the form that opened
			// the menu, or, where the menu was shown at a point, to the active (else the first open) form.
			ContextMenuStrip dropDown = control as ContextMenuStrip;
			Form form = dropDown != null && dropDown.SourceControl != null ? dropDown.SourceControl.FindForm() : Form.ActiveForm;
			if (form == null && Application.OpenForms.Count > 0)
				form = Application.OpenForms[0];
			if (control is ToolStripDropDown && form != null)
			{
				window = form;
				location = form.PointToClient(screenLocation);
			}
			base.Show(text, window, location, duration);
		}

		/// <summary>
		/// The screen rectangle of the tooltip last shown (its size alone before it is shown).
		/// </summary>
		public Rectangle GetRectangle()
		{
			if (rectangle.IsEmpty)
				return new Rectangle(Point.Empty, measure(string.Empty));
			return rectangle;
		}

		private Font createTitleFont()
		{
			return new Font(currentStyle.GetFont(ControlState.Normal, DPI), FontStyle.Bold);
		}

		private Size measure(string text)
		{
			Padding paddings = currentStyle.TextPaddings;
			Size textSize = Utils.MeasureText(text ?? string.Empty, currentStyle.GetFont(ControlState.Normal, DPI), false);
			if (!string.IsNullOrEmpty(ToolTipTitle))
			{
				Size titleSize;
				using (Font font = createTitleFont())
					titleSize = Utils.MeasureText(ToolTipTitle, font, false);
				textSize = new Size(Math.Max(textSize.Width, titleSize.Width), textSize.Height + titleSize.Height);
			}
			return new Size(textSize.Width + DPIUtils.GetDPISize(paddings.Horizontal, DPI), textSize.Height + DPIUtils.GetDPISize(paddings.Vertical, DPI));
		}

		private void onPopup(object sender, PopupEventArgs e)
		{
			string text = GetToolTip(e.AssociatedControl);
			e.ToolTipSize = measure(string.IsNullOrEmpty(text) ? shownText : text);
		}

		private void onDraw(object sender, DrawToolTipEventArgs e)
		{
			Rectangle bounds = e.Bounds;
			using (SolidBrush brush = new SolidBrush(currentStyle.GetBackColor(ControlState.Normal)))
				e.Graphics.FillRectangle(brush, bounds);
			int borderWidth = currentStyle.GetBorderWidth(ControlState.Normal);
			if (borderWidth > 0)
				using (Pen pen = new Pen(currentStyle.GetBorderColor(ControlState.Normal), borderWidth))
					e.Graphics.DrawRectangle(pen, bounds.X, bounds.Y, bounds.Width - borderWidth, bounds.Height - borderWidth);

			Padding paddings = currentStyle.TextPaddings;
			Point location = new Point(bounds.X + DPIUtils.GetDPISize(paddings.Left, DPI), bounds.Y + DPIUtils.GetDPISize(paddings.Top, DPI));
			Color foreColor = currentStyle.GetForeColor(ControlState.Normal);
			TextFormatFlags flags = TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding;
			if (!string.IsNullOrEmpty(ToolTipTitle))
			{
				using (Font font = createTitleFont())
				{
					TextRenderer.DrawText(e.Graphics, ToolTipTitle, font, location, foreColor, flags);
					location.Y += Utils.MeasureText(ToolTipTitle, font, false).Height;
				}
			}
			TextRenderer.DrawText(e.Graphics, e.ToolTipText, currentStyle.GetFont(ControlState.Normal, DPI), location, foreColor, flags);
		}

		public static List<Control> GetPreviewControls()
		{
			var result = new List<Control>();
			var control = new Button();
			control.AutoSize = true;
			control.Text = "Hover me";
			control.SetTooltip("Test title", "Test text text text");
			result.Add(control);
			return result;
		}
	}
}
