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
	/// A class that define the default control properties.
	/// </summary>
	[ComVisible(false)]
	public class DefaultStyle: BaseStyle
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="previewMethod"></param>
        public DefaultStyle(StyleSet parent, Func<List<Control>> previewMethod)
        {
            // Parent is set in the body rather than through base(parent), so the base
            // parameterless constructor runs before Parent is assigned.
            Parent = parent;
            // BadgeFont starts null and BadgeForeColor starts as Color.Empty, so consumers must
            // treat these as unset. Both sprite sets start with every image null, so GetImage
            // returns null until images are loaded.
            GetPreviewControlsFunc = previewMethod;
        }

        /// <summary>
        /// Badge paddings
        /// </summary>
        [Category("Size"), Description("Badge paddings")]
        public Padding BadgePaddings { set; get; } = new Padding();

        /// <summary>
        /// Badge font
        /// </summary>
        [Category("Badge"), Description("Badge font")]
        public Font BadgeFont { get; set; } = null;

        /// <summary>
        /// Badge fore color
        /// </summary>
        [Category("Badge"), Description("Badge fore color")]
        public Color BadgeForeColor { get; set; } = System.Drawing.Color.Empty;

        /// <summary>
        /// Arrow glyph
        /// </summary>
        [Category("Sprite"), Description("Arrow glyph")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public SpriteSet ArrowSprite { get; set; } = new SpriteSet();

        /// <summary>
        /// Badge glyph
        /// </summary>
        [Category("Sprite"), Description("Badge glyph")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public SpriteSet BadgeSprite { get; set; } = new SpriteSet();
    }
}
