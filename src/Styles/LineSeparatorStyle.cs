using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ObroVik.AddIns.Styles
{
	/// <summary>
	/// A class that define the LineSeparator properties.
	/// </summary>
	[ComVisible(false)]
	public class LineSeparatorStyle: BaseStyle
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="previewMethod"></param>
        public LineSeparatorStyle(StyleSet parent, Func<List<Control>> previewMethod)
        {
            // Parent is assigned here after the base parameterless constructor, unlike the
            // overload below, which passes it to base(parent).
            Parent = parent;
            // LineWidth's DefaultValue(0) matches its initializer, so the property grid treats 0
            // as the default: it is shown unbolded and can be reset. Hover and Pressed are
            // Obsolete as an error and excluded from JSON.
            GetPreviewControlsFunc = previewMethod;
        }

        /// <summary>
        /// This overload stores no preview callback.
        /// </summary>
        public LineSeparatorStyle(StyleSet parent) : base(parent)
        {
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
        /// Line paddings
        /// </summary>
        [Category("Size"), Description("Line paddings")]
        public Padding LinePaddings { set; get; } = new Padding();

        /// <summary>
        /// Separator Height
        /// </summary>
        [Category("Size"), Description("Separator Height"), DefaultValue(0)]
        public int LineWidth { get; set; } = 0;
    }
}
