using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ObroVik.AddIns.Styles
{
	/// <summary>
	/// A class that define the Spinner properties.
	/// </summary>
	[ComVisible(false)]
	public class SpinnerStyle: BaseStyle
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="previewMethod"></param>
        public SpinnerStyle(StyleSet parent, Func<List<Control>> previewMethod)
        {
            // Set after the base parameterless constructor. DefaultSize starts at 0 by 0 and
            // TextPaddings at all zeros. Both arrow sprite sets start empty, so GetImage returns
            // null until images are loaded.
            Parent = parent;
            GetPreviewControlsFunc = previewMethod;
        }

        /// <summary>
        /// Default size
        /// </summary>
        [Category("Size"), Description("Default size")]
        public Size DefaultSize { set; get; } = new Size();

        /// <summary>
        /// Text paddings
        /// </summary>
        [Category("Size"), Description("Text paddings")]
        public Padding TextPaddings { set; get; } = new Padding();

        /// <summary>
        /// Up arrow glyph
        /// </summary>
        [Category("Sprite"), Description("Up arrow glyph")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public SpriteSet UpArrowSprite { get; set; } = new SpriteSet();

        /// <summary>
        /// Down arrow glyph
        /// </summary>
        [Category("Sprite"), Description("Down arrow glyph")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public SpriteSet DownArrowSprite { get; set; } = new SpriteSet();
    }
}
