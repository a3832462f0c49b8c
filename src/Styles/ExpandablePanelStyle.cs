using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ObroVik.AddIns.Styles
{
	/// <summary>
	/// A class that define the ExpandablePanel properties.
	/// </summary>
	[ComVisible(false)]
    public class ExpandablePanelStyle : BaseStyle
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="previewMethod"></param>
        public ExpandablePanelStyle(StyleSet parent, Func<List<Control>> previewMethod)
        {
            // Parent and the preview callback are assigned after the base parameterless
            // constructor has run, not passed to base(parent).
            Parent = parent;
            // Hover below is Obsolete as an error, ignored by JSON and hidden from the designer.
            // The three int sizes default to 0 and both paddings to Padding.Empty. GlyphCollapse
            // and GlyphExpand start empty, so their GetImage returns null until images are set.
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

        /// <summary>
        /// DefaultCollapsedHeight
        /// </summary>
        [Category("Size"), Description("DefaultCollapsedHeight")]
        public int DefaultCollapsedHeight { get; set; }

        /// <summary>
        /// FullCollapsedHeight
        /// </summary>
        [Category("Size"), Description("FullCollapsedHeight")]
        public int FullCollapsedHeight { get; set; }

        /// <summary>
        /// ButtonRightPadding
        /// </summary>
        [Category("Size"), Description("ButtonRightPadding")]
        public int ButtonRightPadding { get; set; }

        /// <summary>
        /// CaptionPadding
        /// </summary>
        [Category("Size"), Description("CaptionPadding")]
        public Padding CaptionPadding { get; set; } = Padding.Empty;

        /// <summary>
        /// DescriptionPadding
        /// </summary>
        [Category("Size"), Description("DescriptionPadding")]
        public Padding DescriptionPadding { get; set; } = Padding.Empty;

        /// <summary>
        /// Collapse button glyph
        /// </summary>
        [Category("Sprite"), Description("Collapse button glyph")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public SpriteSet GlyphCollapse { get; set; } = new SpriteSet();

        /// <summary>
        /// Expand button glyph
        /// </summary>
        [Category("Sprite"), Description("Expand button glyph")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public SpriteSet GlyphExpand { get; set; } = new SpriteSet();
    }
}
