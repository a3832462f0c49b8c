using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ObroVik.AddIns.Styles
{
	/// <summary>
	/// A class that define the TabControl properties: the page area's colors and border.
	/// </summary>
	[ComVisible(false)]
	public class TabStyle: BaseStyle
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="previewMethod"></param>
        public TabStyle(StyleSet parent, Func<List<Control>> previewMethod)
        {
            Parent = parent;
            GetPreviewControlsFunc = previewMethod;
        }
    }
}
