/*
 * Restyles a NumericUpDown through Utils.ApplyStyle with StyleSet.Instance.Spinner at the
 * control's DPI. The style is applied at construction and applied again when DPI or Enabled
 * changes. Width comes from the style's default size, where one is set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ObroVik.AddIns.Common;
using ObroVik.AddIns.Styles;

namespace ObroVik.AddIns.ObdelixControls
{
	/// <summary>
	/// A numeric up-down box painted with the style set's Spinner font and colors.
	/// </summary>
	[ComVisible(false)]
	public class Spinner : NumericUpDown
	{
		private int dpi = -1;

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int DPI
		{
			get { return dpi == -1 ? Convert.ToInt32(DPIUtils.DPI) : dpi; }
			set
			{
				// Setting the same DPI again skips the restyle.
				if (dpi == value)
					return;
				dpi = value;
				applyStyle();
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public float DPIFactor { get; set; } = 1f;

		public Spinner()
		{
			applyStyle();
			// An empty DefaultSize leaves NumericUpDown's own width in place.
			if (!StyleSet.Instance.Spinner.DefaultSize.IsEmpty)
				Width = DPIUtils.GetDPISize(StyleSet.Instance.Spinner.DefaultSize.Width, DPI);
		}

		protected override void OnEnabledChanged(EventArgs e)
		{
			base.OnEnabledChanged(e);
			// Applying again after the base call lets the style follow the new Enabled value.
			applyStyle();
		}

		private void applyStyle()
		{
			Utils.ApplyStyle(this, StyleSet.Instance.Spinner, DPI);
		}

		public static List<Control> GetPreviewControls()
		{
			var result = new List<Control>();
			// One enabled and one disabled spinner show both states.
			result.Add(new Spinner() { Value = 10 });
			result.Add(new Spinner() { Value = 5, Enabled = false });
			return result;
		}
	}
}
