using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ObroVik.AddIns.Styles
{
	/// <summary>
	/// A class that define the LinkLabel properties.
	/// </summary>
	[ComVisible(false)]
	public class LinkLabelStyle: BaseStyle
    {
		/// <summary>
        /// Constructor
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="previewMethod"></param>
        public LinkLabelStyle(StyleSet parent, Func<List<Control>> previewMethod)
        {
            // Assigned after the base parameterless constructor has run. Hover below is Obsolete
            // as an error, excluded from JSON and hidden from the property grid.
            Parent = parent;
            GetPreviewControlsFunc = previewMethod;
        }

        /// <summary>
        /// Appearance of the command button when the mouse pointer is hovering over it.
        /// </summary>
        [JsonIgnore]
        [Bindable(false)]
        [Browsable(false)]
        [ObsoleteAttribute("Do not use", true)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Appearance Hover { get; set; }
    }
}
