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
	/// A class that define the Label properties.
	/// </summary>
	[ComVisible(false)]
	public class LabelStyle: BaseStyle
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="previewMethod"></param>
        public LabelStyle(StyleSet parent, Func<List<Control>> previewMethod)
        {
            // Fields are assigned after the base parameterless constructor runs. Hover and Pressed
            // below are Obsolete as an error, so referencing them on LabelStyle fails to compile.
            Parent = parent;
            GetPreviewControlsFunc = previewMethod;
        }

        /// <summary>
        /// This constructor assigns neither Parent nor GetPreviewControlsFunc.
        /// </summary>
        public LabelStyle()
        {
        }

        /// <summary>
        /// Here the parent goes to the base constructor, but no preview callback is stored.
        /// </summary>
        public LabelStyle(StyleSet parent) : base(parent)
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
        /// Text paddings
        /// </summary>
        [Category("Size"), Description("Text paddings")]
        public Padding TextPaddings { set; get; } = new Padding();
    }
}
