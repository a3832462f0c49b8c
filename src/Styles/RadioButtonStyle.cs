using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Newtonsoft.Json;

namespace ObroVik.AddIns.Styles
{
	/// <summary>
	/// A class that define the RadioButton properties.
	/// </summary>
	[ComVisible(false)]
	public class RadioButtonStyle: BaseStyle
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="previewMethod"></param>
        public RadioButtonStyle(StyleSet parent, Func<List<Control>> previewMethod)
        {
            // Parent is assigned after the base parameterless constructor runs. Both paddings
            // start as all zeros, and GlyphSprite starts empty, so its GetImage returns null.
            Parent = parent;
            GetPreviewControlsFunc = previewMethod;
        }

        /// <summary>
        /// Text paddings
        /// </summary>
        [Category("Size"), Description("Text paddings")]
        public Padding TextPaddings { set; get; } = new Padding();

        /// <summary>
        /// Checkbox glyph paddings
        /// </summary>
        [Category("Size"), Description("Checkbox glyph paddings")]
        public Padding GlyphPaddings { set; get; } = new Padding();

        /// <summary>
        /// Radiobutton glyph
        /// </summary>
        [Category("Sprite"), Description("Radiobutton glyph")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public SpriteSet GlyphSprite { get; set; } = new SpriteSet();
    }
}
