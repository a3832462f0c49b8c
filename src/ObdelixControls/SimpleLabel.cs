using System;
using System.Windows.Forms;
using System.ComponentModel;
using ObroVik.AddIns;
using ObroVik.AddIns.Common;

namespace ObroVik.AddIns.ObdelixControls {
	/// <summary>
	/// Represents a simple label control.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class SimpleLabel : System.Windows.Forms.Label {

        /// <summary>
        /// -1 means no explicit value; DPI then returns the shared DPIUtils.DPI, rounded to an int.
        /// </summary>
        private int dpi = -1;
		/// <summary>
		/// Specifies the dots per inch (dpi) resolution that is used to scale the control.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int DPI {
			get {
				if (dpi == -1)
					return Convert.ToInt32(DPIUtils.DPI);
				else
					return dpi;
			}
			set {
				if (dpi == value)
					return;
				dpi = value;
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
				// Scales the current font, not the original one, so factors compound. Example: 9
				// pt with 1.5 gives 13.5 pt; setting 2 afterwards gives 27 pt.
				this.Font = new System.Drawing.Font(this.Font.FontFamily, this.Font.Size * dpiFactor, this.Font.Style);
				this.Invalidate();
			}
		}

		/// <summary>
		/// The SimpleLabel constructor.
		/// </summary>
		public SimpleLabel() {
		}
	}
}
