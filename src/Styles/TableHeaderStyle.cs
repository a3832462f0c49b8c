/*
 * Holds settings for table column headers: height, paddings for the text, the sort arrow and the
 * check box, two sort-glyph sprites and border visibility. The Disabled property is marked
 * JsonIgnore, hidden from grids and designers, and Obsolete as an error. As a result, JSON skips
 * it and code naming it through this type does not compile.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using ObroVik.AddIns.ObdelixControls;
using Newtonsoft.Json;

namespace ObroVik.AddIns.Styles
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class TableHeaderStyle : BaseStyle
    {
        public TableHeaderStyle(StyleSet parent, Func<List<Control>> previewMethod)
        {
            Parent = parent;
            GetPreviewControlsFunc = previewMethod;
        }

        [JsonIgnore]
        [Browsable(false)]
        [Bindable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("Do not use", true)]
        public Appearance Disabled { get; set; }

        /// <summary>
        /// The initializer sets 24, so a new header, or JSON without this key, ends up 24 high.
        /// </summary>
        [Category("Size")]
        [Description("Header Height")]
        [DefaultValue("0")]
        public int DefaultHeight { get; set; } = 24;

        /// <summary>
        /// The three paddings are structs behind hidden fields. Reading one gives a copy, so assign
        /// a new Padding to change it.
        /// </summary>
        [Category("Size")]
        [Description("Text paddings")]
        public Padding TextPaddings
        {
            get => textPaddings;
            set => textPaddings = value;
        }

        [Category("Size")]
        [Description("Sort arrow paddings")]
        public Padding SortArrowPaddings
        {
            get => sortArrowPaddings;
            set => sortArrowPaddings = value;
        }

        [Category("Size")]
        [Description("Check box paddings")]
        public Padding CheckBoxPaddings
        {
            get => checkBoxPaddings;
            set => checkBoxPaddings = value;
        }

        /// <summary>
        /// Sprite sets for the A-to-Z and Z-to-A sort glyphs. Each starts as a new SpriteSet rather
        /// than null, so JSON can fill it and grids can expand it.
        /// </summary>
        [Category("Sprite")]
        [Description("Sort AZ glyph")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public SpriteSet SortAZArrowSprite { get; set; } = new SpriteSet();

        [Category("Sprite")]
        [Description("Sort ZA glyph")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public SpriteSet SortZAArrowSprite { get; set; } = new SpriteSet();

        /// <summary>
        /// Border visibility, shown as an expandable object in a property grid and never null on a
        /// new style.
        /// </summary>
        [Category("Borders")]
        [Description("Borders visibility")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public BordersSet Borders { get; set; } = new BordersSet();

        /// <summary>
        /// The backing fields are hidden from debugger windows. Inspect them through the properties
        /// above.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Padding textPaddings = new Padding();

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Padding sortArrowPaddings = new Padding();

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Padding checkBoxPaddings = new Padding();
    }
}
