/*
 * Holds size and border settings for tab headers, built from a parent set and a preview builder
 * like the other styles. A new instance has a header height of 24, a left padding of 0, empty text
 * paddings and a fresh BordersSet.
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
    public class TabHeaderStyle : BaseStyle
    {
        public TabHeaderStyle(StyleSet parent, Func<List<Control>> previewMethod)
        {
            Parent = parent;
            GetPreviewControlsFunc = previewMethod;
        }

        [Category("Size")]
        [Description("Default Height")]
        [DefaultValue("24")]
        public int DefaultHeight { get; set; } = 24;

        [Category("Size")]
        [Description("Left padding")]
        public int LeftPadding { get; set; } = 0;

        /// <summary>
        /// Padding is a struct, so the getter returns a copy. Changing Left or Top on that copy
        /// does nothing, so a whole new Padding must be assigned.
        /// </summary>
        [Category("Size")]
        [Description("Text paddings")]
        public Padding TextPaddings
        {
            get => textPaddings;
            set => textPaddings = value;
        }

        /// <summary>
        /// ExpandableObjectConverter lets a property grid open the border settings in place. The
        /// initializer means a new style never starts with Borders null.
        /// </summary>
        [Category("Borders")]
        [Description("Borders visibility")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public BordersSet Borders { get; set; } = new BordersSet();

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Padding textPaddings = new Padding();
    }
}
