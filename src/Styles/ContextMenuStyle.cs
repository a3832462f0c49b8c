using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ObroVik.AddIns.Styles
{
	/// <summary>
	/// A class that define the ContextMenu properties.
	/// </summary>
	[ComVisible(false)]
	public class ContextMenuStyle: BaseStyle
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="previewMethod"></param>
        public ContextMenuStyle(StyleSet parent, Func<List<Control>> previewMethod)
        {
            // Parent is assigned in the body instead of through base(parent), so the base
            // parameterless constructor runs first, before Parent holds a value.
            Parent = parent;
            // Pressed, Hover and Disabled below are Obsolete with error set to true, so code
            // naming them on this type does not compile. JsonIgnore keeps them out of saved JSON,
            // and Browsable(false) hides them from the property grid.
            GetPreviewControlsFunc = previewMethod;
        }

        /// <summary>
        /// Appearance of the command button when you press the mouse button down and hold it.
        /// </summary>
        [JsonIgnore]
        [Bindable(false)]
        [Browsable(false)]
        [ObsoleteAttribute("Do not use", true)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Appearance Pressed { get; set; }

        /// <summary>
        /// Appearance of the menu item when the mouse pointer is hovering over it.
        /// </summary>
        [JsonIgnore]
        [Bindable(false)]
        [Browsable(false)]
        [ObsoleteAttribute("Do not use", true)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Appearance Hover { get; set; }

        /// <summary>
		/// Appearance of the menu item when it is not enabled.
        /// </summary>
        [JsonIgnore]
        [Bindable(false)]
        [Browsable(false)]
        [ObsoleteAttribute("Do not use", true)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Appearance Disabled { get; set; }
    }
}
