/*
 * Style for the table body, built from a parent set and a preview builder like the other styles.
 * It adds no settings of its own. Hover and Pressed are marked JsonIgnore, hidden from grids and
 * designers, and Obsolete as an error, so JSON skips them and code naming them through this type
 * fails to compile.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using ObroVik.AddIns.ObdelixControls;
using Newtonsoft.Json;

namespace ObroVik.AddIns.Styles
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class TableStyle : BaseStyle
    {
        public TableStyle(StyleSet parent, Func<List<Control>> previewMethod)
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
        public Appearance Hover { get; set; }

        [JsonIgnore]
        [Browsable(false)]
        [Bindable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("Do not use", true)]
        public Appearance Pressed { get; set; }
    }
}
