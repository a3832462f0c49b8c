/*
 * Describes how table rows look in each state. It adds selected-unfocused, checked and
 * checked-unfocused appearances to the base Normal, Hover and Pressed ones, plus sizes, paddings,
 * expand/collapse sprites, borders and two colors. The Get* methods take a value from one of the
 * added appearances when the state, focus and check flags call for it, and otherwise defer to the
 * base overload that takes only the state. The Change* methods push one font, style, size or color
 * into all six appearances. ChangeFontStyle and ChangeFontSize read the current fonts through
 * GetFont, so they depend on its selection and fallback.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using ObroVik.AddIns.ObdelixControls;
using Newtonsoft.Json;

namespace ObroVik.AddIns.Styles
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class TableRowStyle : BaseStyle
    {
        public TableRowStyle(StyleSet parent, Func<List<Control>> previewMethod)
        {
            Parent = parent;
            GetPreviewControlsFunc = previewMethod;
        }

        /// <summary>
        /// Builds a new row style with the same parent and no preview builder. The six appearances
        /// go through their own Copy method. The sprites and Borders are assigned directly. The
        /// paddings and colors are value types, so they are copied as values. Disabled is not
        /// carried over.
        /// </summary>
        public TableRowStyle Copy()
        {
            TableRowStyle result = new TableRowStyle(Parent, null);
            // Copy is called on each appearance, so each one must be non-null. The initializers
            // below guarantee this unless a setter or JSON has assigned null.
            result.SelectedUnfocused = SelectedUnfocused.Copy();
            result.Checked = Checked.Copy();
            result.Normal = Normal.Copy();
            result.Hover = Hover.Copy();
            result.Pressed = Pressed.Copy();
            result.CheckedUnfocused = CheckedUnfocused.Copy();

            result.DefaultHeight = DefaultHeight;
            result.ChildNodeIndent = ChildNodeIndent;
            result.SecondChildNodeIndent = SecondChildNodeIndent;
            result.TextPaddings = TextPaddings;
            result.ImagePaddings = ImagePaddings;
            result.ArrowPaddings = ArrowPaddings;
            result.ExpandGlyphSprite = ExpandGlyphSprite;
            result.CollapseGlyphSprite = CollapseGlyphSprite;
            result.Borders = Borders;
            result.HighlightedTextBackColor = HighlightedTextBackColor;
            result.DragDropLineColor = DragDropLineColor;
            return result;
        }

        /// <summary>
        /// Marked JsonIgnore, hidden from grids and designers, and Obsolete as an error, so rows
        /// have no disabled appearance in JSON and code can't use one through this type.
        /// </summary>
        [JsonIgnore]
        [Browsable(false)]
        [Bindable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("Do not use", true)]
        public Appearance Disabled { get; set; }

        [Category("Appearance")]
        [Description("Row is selected and unfocused")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public Appearance SelectedUnfocused { get; set; } = new Appearance();

        [Category("Appearance")]
        [Description("Row is checked")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public Appearance Checked { get; set; } = new Appearance();

        [Category("Appearance")]
        [Description("Row is checked and unfocused")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public Appearance CheckedUnfocused { get; set; } = new Appearance();

        /// <summary>
        /// The initializers give a new row, or JSON missing these keys, a height of 24 and indents
        /// of 24 and 18.
        /// </summary>
        [Category("Size")]
        [Description("Row Height")]
        [DefaultValue("0")]
        public int DefaultHeight { get; set; } = 24;

        [Category("Size")]
        [Description("Child Node Indent")]
        [DefaultValue("0")]
        public int ChildNodeIndent { get; set; } = 24;

        [Category("Size")]
        [Description("Second Child Node Indent")]
        [DefaultValue("0")]
        public int SecondChildNodeIndent { get; set; } = 18;

        /// <summary>
        /// Padding is a struct: the getter hands out a copy, so a changed padding has to be
        /// assigned back as a whole new value.
        /// </summary>
        [Category("Size")]
        [Description("Text paddings")]
        public Padding TextPaddings
        {
            get => textPaddings;
            set => textPaddings = value;
        }

        [Category("Size")]
        [Description("Image paddings")]
        public Padding ImagePaddings
        {
            get => imagePaddings;
            set => imagePaddings = value;
        }

        [Category("Size")]
        [Description("Arrow paddings")]
        public Padding ArrowPaddings
        {
            get => arrowPaddings;
            set => arrowPaddings = value;
        }

        /// <summary>
        /// Both glyph sprite sets start as new objects, never null, so JSON can fill them and a
        /// grid can expand them.
        /// </summary>
        [Category("Sprite")]
        [Description("Expand row glyph")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public SpriteSet ExpandGlyphSprite { get; set; } = new SpriteSet();

        [Category("Sprite")]
        [Description("Collapse row glyph")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public SpriteSet CollapseGlyphSprite { get; set; } = new SpriteSet();

        [Category("Borders")]
        [Description("Borders visibility")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public BordersSet Borders { get; set; } = new BordersSet();

        /// <summary>
        /// Color.Empty marks this color as unset. Test with Utils.IsEmptyColor, as the Get* methods
        /// below do, before drawing with it.
        /// </summary>
        [Category("Appearance")]
        [Description("Back color for highlited text")]
        [DefaultValue("")]
        public Color HighlightedTextBackColor { get; set; } = Color.Empty;

        [Category("DragDrop")]
        [Description("Drag drop line color")]
        [DefaultValue("")]
        public Color DragDropLineColor { get; set; } = Color.Empty;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Padding textPaddings = new Padding();

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Padding imagePaddings = new Padding();

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Padding arrowPaddings = new Padding();

        /// <summary>
        /// Choosing the appearance: a Pressed row that is unfocused uses SelectedUnfocused, and a
        /// Pressed row that is focused picks nothing here. Any other state uses Checked when the
        /// row is checked and focused, and CheckedUnfocused when it is checked but unfocused. For
        /// example, Hover with isChecked true and isFocused false takes CheckedUnfocused.Font.
        /// Pressed with isChecked true never reaches the checked appearances.
        /// </summary>
        public Font GetFont(ControlState state, bool isFocused, bool isChecked, int dpi)
        {
            Font result = null;

            if (state == ControlState.Pressed)
            {
                if (!isFocused)
                    result = SelectedUnfocused.Font;
            }
            else if (isChecked & isFocused)
                result = Checked.Font;
            else if (isChecked && !isFocused)
                result = CheckedUnfocused.Font;

            // A chosen font is returned unchanged at CachedFonts.BaseDPI. At any other DPI it goes
            // through CachedFonts.GetFont for that DPI.
            if (result != null)
            {
                if (dpi == CachedFonts.BaseDPI)
                    return result;
                return CachedFonts.GetFont(result, dpi);
            }

            // Reached when no appearance was chosen or the chosen one has a null Font. The
            // two-argument GetFont then decides by state alone.
            return GetFont(state, dpi);
        }

        /// <summary>
        /// Uses the same selection as GetFont. A chosen color that Utils.IsEmptyColor reports as
        /// empty counts as unset and falls back to GetForeColor(state).
        /// </summary>
        public Color GetForeColor(ControlState state, bool isFocused, bool isChecked)
        {
            Color result = Color.Empty;

            if (state == ControlState.Pressed)
            {
                if (!isFocused)
                    result = SelectedUnfocused.ForeColor;
            }
            else if (isChecked & isFocused)
                result = Checked.ForeColor;
            else if (isChecked && !isFocused)
                result = CheckedUnfocused.ForeColor;

            if (!Utils.IsEmptyColor(result))
                return result;

            return GetForeColor(state);
        }

        /// <summary>
        /// Same selection and empty-color fallback as GetForeColor, applied to BackColor.
        /// </summary>
        public Color GetBackColor(ControlState state, bool isFocused, bool isChecked)
        {
            Color result = Color.Empty;

            if (state == ControlState.Pressed)
            {
                if (!isFocused)
                    result = SelectedUnfocused.BackColor;
            }
            else if (isChecked & isFocused)
                result = Checked.BackColor;
            else if (isChecked && !isFocused)
                result = CheckedUnfocused.BackColor;

            if (!Utils.IsEmptyColor(result))
                return result;

            return GetBackColor(state);
        }

        /// <summary>
        /// Same selection and empty-color fallback as GetForeColor, applied to BorderColor.
        /// </summary>
        public Color GetBorderColor(ControlState state, bool isFocused, bool isChecked)
        {
            Color result = Color.Empty;

            if (state == ControlState.Pressed)
            {
                if (!isFocused)
                    result = SelectedUnfocused.BorderColor;
            }
            else if (isChecked & isFocused)
                result = Checked.BorderColor;
            else if (isChecked && !isFocused)
                result = CheckedUnfocused.BorderColor;

            if (!Utils.IsEmptyColor(result))
                return result;

            return GetBorderColor(state);
        }

        /// <summary>
        /// Same selection and empty-color fallback as GetForeColor, applied to FocusColor.
        /// </summary>
        public Color GetFocusColor(ControlState state, bool isFocused, bool isChecked)
        {
            Color result = Color.Empty;

            if (state == ControlState.Pressed)
            {
                if (!isFocused)
                    result = SelectedUnfocused.FocusColor;
            }
            else if (isChecked & isFocused)
                result = Checked.FocusColor;
            else if (isChecked && !isFocused)
                result = CheckedUnfocused.FocusColor;

            if (!Utils.IsEmptyColor(result))
                return result;

            return GetFocusColor(state);
        }

        /// <summary>
        /// Here -1 marks an unset width, so a chosen width of -1, or no choice at all, falls back
        /// to GetBorderWidth(state). A width of 0 counts as real: a Normal, checked, focused row
        /// with Checked.BorderWidth 0 returns 0.
        /// </summary>
        public int GetBorderWidth(ControlState state, bool isFocused, bool isChecked)
        {
            int result = -1;

            if (state == ControlState.Pressed)
            {
                if (!isFocused)
                    result = SelectedUnfocused.BorderWidth;
            }
            else if (isChecked & isFocused)
                result = Checked.BorderWidth;
            else if (isChecked && !isFocused)
                result = CheckedUnfocused.BorderWidth;

            if (result != -1)
                return result;

            return GetBorderWidth(state);
        }

        /// <summary>
        /// Builds a separate Font for each appearance from the given font, keeping its style. The
        /// six appearances share no Font instance, and the font passed in is not stored.
        /// </summary>
        public void ChangeFont(Font font)
        {
            Normal.Font = new Font(font, font.Style);
            Hover.Font = new Font(font, font.Style);
            Pressed.Font = new Font(font, font.Style);
            SelectedUnfocused.Font = new Font(font, font.Style);
            Checked.Font = new Font(font, font.Style);
            CheckedUnfocused.Font = new Font(font, font.Style);
        }

        /// <summary>
        /// Reads each appearance's current font through GetFont, using flags that select that
        /// appearance, at the current DPI cast to int. For example, Pressed with isFocused false
        /// selects SelectedUnfocused, and Normal with both flags true selects Checked. Each font is
        /// then rebuilt with the new style, so an appearance without a font of its own takes its
        /// new font from the fallback.
        /// </summary>
        public void ChangeFontStyle(FontStyle style)
        {
            int dpi = (int) Common.DPIUtils.DPI;
            Normal.Font = new Font(GetFont(ControlState.Normal, false, false, dpi), style);
            Hover.Font = new Font(GetFont(ControlState.Hover, false, false, dpi), style);
            Pressed.Font = new Font(GetFont(ControlState.Pressed, true, false, dpi), style);
            SelectedUnfocused.Font = new Font(GetFont(ControlState.Pressed, false, false, dpi), style);
            Checked.Font = new Font(GetFont(ControlState.Normal, true, true, dpi), style);
            CheckedUnfocused.Font = new Font(GetFont(ControlState.Normal, false, true, dpi), style);
        }

        /// <summary>
        /// Uses the same lookup as ChangeFontStyle but keeps only each font's family. The
        /// Font(FontFamily, float) constructor gives every new font a regular style in points,
        /// which drops any bold or italic.
        /// </summary>
        public void ChangeFontSize(float size)
        {
            int dpi = (int) Common.DPIUtils.DPI;
            Normal.Font = new Font(GetFont(ControlState.Normal, false, false, dpi).FontFamily, size);
            Hover.Font = new Font(GetFont(ControlState.Hover, false, false, dpi).FontFamily, size);
            Pressed.Font = new Font(GetFont(ControlState.Pressed, true, false, dpi).FontFamily, size);
            SelectedUnfocused.Font = new Font(GetFont(ControlState.Pressed, false, false, dpi).FontFamily, size);
            Checked.Font = new Font(GetFont(ControlState.Normal, true, true, dpi).FontFamily, size);
            CheckedUnfocused.Font = new Font(GetFont(ControlState.Normal, false, true, dpi).FontFamily, size);
        }

        /// <summary>
        /// Sets one color on all six appearances. Passing Color.Empty clears the three row-specific
        /// colors, so GetForeColor then falls back to GetForeColor(state) for every flag
        /// combination.
        /// </summary>
        public void ChangeForeColor(Color color)
        {
            Normal.ForeColor = color;
            Hover.ForeColor = color;
            Pressed.ForeColor = color;
            SelectedUnfocused.ForeColor = color;
            Checked.ForeColor = color;
            CheckedUnfocused.ForeColor = color;
        }

        /// <summary>
        /// Same as ChangeForeColor for BackColor, which also affects the fallback in GetBackColor.
        /// </summary>
        public void ChangeBackColor(Color color)
        {
            Normal.BackColor = color;
            Hover.BackColor = color;
            Pressed.BackColor = color;
            SelectedUnfocused.BackColor = color;
            Checked.BackColor = color;
            CheckedUnfocused.BackColor = color;
        }
    }
}
