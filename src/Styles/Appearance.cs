/*
 * Holds optional visual settings for text, background, border and focus. Color.Empty, a null font
 * or a border width of zero or less mean "not set". ToString lists only the values that are set,
 * and Copy returns a new instance with the same values.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace ObroVik.AddIns.Styles
{
    [ComVisible(false)]
    public class Appearance
    {
        public Appearance()
        {
        }

        [Description("Font for text")]
        [Category("Font")]
        [DefaultValue(null)]
        public Font Font { get; set; } = null;

        [Description("Color for text")]
        [Category("Font")]
        [DefaultValue("")]
        public Color ForeColor { get; set; } = Color.Empty;

        [Description("Background Color")]
        [Category("Background")]
        [DefaultValue("")]
        public Color BackColor { get; set; } = Color.Empty;

        [Description("Border Color")]
        [Category("Border")]
        [DefaultValue("")]
        public Color BorderColor { get; set; } = Color.Empty;

        /// <summary>
        /// -1 marks the width as unset. ToString treats zero the same way, because it checks for
        /// values greater than zero.
        /// </summary>
        [Description("Border width")]
        [Category("Border")]
        [DefaultValue(-1)]
        public Int32 BorderWidth { get; set; } = -1;

        [Description("Focus color")]
        [Category("Focus")]
        [DefaultValue("")]
        public Color FocusColor { get; set; } = Color.Empty;

        /// <summary>
        /// Builds a list of only the set values and joins them. Example: with only ForeColor Red
        /// and BorderWidth 2 set, the result is "Fore Color [Red]; ", a newline, then "Border width
        /// 2".
        /// </summary>
        public override string ToString()
        {
            List<string> s = new List<string>();
            if (this.Font != null) s.Add(this.Font.ToString());
            if (this.ForeColor != Color.Empty) s.Add("Fore " + this.ForeColor.ToString());
            if (this.BackColor != Color.Empty) s.Add("Back " + this.BackColor.ToString());
            if (this.BorderColor != Color.Empty) s.Add("Border " + this.BorderColor.ToString());
            if (this.BorderWidth > 0) s.Add("Border width " + this.BorderWidth.ToString());
            if (this.FocusColor != Color.Empty) s.Add("Focus " + this.FocusColor.ToString());
            return String.Join("; " + Environment.NewLine, s);
        }

        /// <summary>
        /// Colors and the width are value types and are copied. Font is a class, so the copy refers
        /// to the same Font object as the source.
        /// </summary>
        public Appearance Copy()
        {
            Appearance p = new Appearance();
            p.Font = this.Font;
            p.ForeColor = this.ForeColor;
            p.BackColor = this.BackColor;
            p.BorderColor = this.BorderColor;
            p.BorderWidth = this.BorderWidth;
            p.FocusColor = this.FocusColor;
            return p;
        }
    }
}
