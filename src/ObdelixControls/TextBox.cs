/*
 * Restyles a WinForms TextBox through Utils.ApplyStyle with StyleSet.Instance.TextBox at the
 * control's DPI. The style is applied again when DPI or Enabled changes. ResetButtonsTooltips sets
 * the control's existing tooltip again under its same title and text. Three static builders return
 * preview controls; two of them return ComboBoxes, not text boxes.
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
	/// A text box painted with the style set's TextBox font and colors.
	/// </summary>
	[ComVisible(false)]
	public class TextBox : System.Windows.Forms.TextBox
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

		public TextBox()
		{
			applyStyle();
		}

		protected override void OnEnabledChanged(EventArgs e)
		{
			base.OnEnabledChanged(e);
			// Applying again after the base call lets the style follow the new Enabled value.
			applyStyle();
		}

		private void applyStyle()
		{
			Utils.ApplyStyle(this, StyleSet.Instance.TextBox, DPI);
		}

		/// <summary>
		/// Sets the tooltip again, so that it is measured at the current DPI.
		/// </summary>
		public void ResetButtonsTooltips()
		{
			Tooltip tooltip = Utils.GetTooltip(this);
			// A control with no tooltip is left alone; otherwise the title and text are read back
			// and passed to SetTooltip unchanged.
			if (tooltip != null)
				Utils.SetTooltip(this, tooltip.ToolTipTitle, tooltip.GetToolTip(this));
		}

		public static List<Control> GetTextBoxPreviewControls()
		{
			var result = new List<Control>();
			result.Add(new TextBox() { Text = "Text" });
			result.Add(new TextBox() { Text = "Disabled", Enabled = false });
			return result;
		}

		public static List<Control> GetTextBoxErrorPreviewControls()
		{
			var result = new List<Control>();
			// ErrorMode Error shows the combo box in its error look.
			result.Add(new ComboBox() { Text = "Wrong value", ErrorMode = TextBoxErrorMode.Error });
			return result;
		}

		public static List<Control> GetComboBoxItemPreviewControls()
		{
			var result = new List<Control>();
			var control = new ComboBox();
			control.Items = new List<object>() { "First item", "Second item" };
			// SelectedIndex is set after Items, since the index refers to that list.
			control.SelectedIndex = 0;
			result.Add(control);
			return result;
		}
	}
}
