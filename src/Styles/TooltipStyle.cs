using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ObroVik.AddIns.Styles
{
	/// <summary>
	/// A class that define the Tooltip properties.
	/// </summary>
	[ComVisible(false)]
	public class TooltipStyle: BaseStyle
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="previewMethod"></param>
        public TooltipStyle(StyleSet parent, Func<List<Control>> previewMethod)
        {
            Parent = parent;
            GetPreviewControlsFunc = previewMethod;
        }

        /// <summary>
        /// Text paddings
        /// </summary>
        public Padding TextPaddings { set; get; } = new Padding();
    }
}
