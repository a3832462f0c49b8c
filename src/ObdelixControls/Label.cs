/*
 * Renders a WinForms label itself instead of using the base painting, taking font, colours and
 * text paddings from a style chosen by LabelType. It also computes its own auto-size. Any property
 * that affects layout calls setAutoSize, which pushes the current bounds back through
 * SetBoundsCore. That override asks getAutoSize for the measured size and, in modes other than
 * GrowAndShrink, remembers the requested width so the next GetPreferredSize measures against it.
 * OnPaint then fills the background, lays out the text inside the scaled paddings and picks
 * TextRenderer flags from AutoSize, AutoSizeMode, EndEllipses and TextAlign. Static helpers build
 * sets of sample labels for previewing each label type.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using ObroVik.AddIns.Styles;

namespace ObroVik.AddIns.ObdelixControls
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class Label : System.Windows.Forms.Label
    {
        #region styles/design-time

        /// <summary>
        /// -1 means no DPI has been assigned, so the getter falls back to the shared DPIUtils
        /// value, converted to an int.
        /// </summary>
        private int dpi = -1;
        /// <summary>
        /// Stored and compared in the DPIFactor setter; a change re-runs setAutoSize like the other
        /// layout properties.
        /// </summary>
        private float dpiFactor = 1;

        /// <summary>
        /// Gets/sets the form's DPI value
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int DPI
        {
            get
            {
                // The -1 sentinel is checked on every read, so the label follows the shared DPI
                // until a value is set explicitly.
                if (dpi == -1)
                    return Convert.ToInt32(ObroVik.AddIns.Common.DPIUtils.DPI);
                else
                    return dpi;
            }
            set
            {
                
                // An unchanged value returns early, which skips a remeasure and repaint.
                if (dpi == value) return;
                dpi = value;
                setAutoSize();
                Invalidate();
            }
        }

        /// <summary>
        /// Gets/sets the form's DPI Factor. This factor helps to increase the form size.
        /// For example, with DPIFactor set to 1.2 the form and some of its controls will be automatically 20% greater.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public float DPIFactor
        {
            get
            {
                return dpiFactor;
            }
            set
            {
                if (dpiFactor == value) return;
                dpiFactor = value;
                setAutoSize();
                Invalidate();
            }
        }

        /// <summary>
        /// The constructor replaces this instance, so every new label starts from a LabelStyle
        /// built with no arguments.
        /// </summary>
        private LabelStyle labelStyle = new LabelStyle(StyleSet.Instance);
        LabelType labelType = LabelType.Default;
        /// <summary>
        /// When set, the non-AutoSize paint path leaves out WordBreak so the text stays on one
        /// ellipsised line, as with EndEllipses.
        /// </summary>
        internal bool IsTextBoxLayout = false;

        /// <summary>
        /// Maps LabelType to a style. Only LabelType.None uses this instance's Style. The named
        /// types use the matching shared StyleSet.Instance entry, and Default or any unlisted value
        /// uses StyleSet.Instance.Label. Edits to Style therefore change nothing visible unless
        /// LabelType is None.
        /// </summary>
        private LabelStyle currentStyle
        {
            get
            {
                if (LabelType == LabelType.None)
                    return Style;
                else if (LabelType == LabelType.Title)
                    return StyleSet.Instance.TitleLabel;
                else if (LabelType == LabelType.Bold)
                    return StyleSet.Instance.BoldLabel;
                else if(LabelType == LabelType.Description)
                    return StyleSet.Instance.DescriptionLabel;
                else if (LabelType == LabelType.BoldTitle)
                    return StyleSet.Instance.BoldTitleLabel;
                else if (LabelType == LabelType.BlueTitleLabel)
                    return StyleSet.Instance.BlueTitleLabel;
                else
                    return StyleSet.Instance.Label;
            }
        }

        /// <summary>
        /// Gets/sets the label style. This style value is used if LabelType = LabelTypes.None
        /// </summary>
        [Category("Custom")]
        [Description("Style")]
        [TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public LabelStyle Style
        {
            get { return labelStyle; }
            set
            {
                // Assigning always remeasures and repaints, even if the same object is set again.
                labelStyle = value;
                setAutoSize();
                Invalidate();
            }
        }

        /// <summary>
        /// Gets/sets the label type
        /// </summary>
        [Category("Custom")]
        [Description("Label Type")]
        public LabelType LabelType
        {
            get { return labelType; }
            set
            {
                // There is no equality check, so reassigning the same type still remeasures,
                // because the style and therefore the font may change with it.
                labelType = value;
                setAutoSize();
                Invalidate();
            }
        }

        /// <summary>
        /// A null backing field stands for no text, and the getter reports it as an empty string so
        /// measuring and painting never see null.
        /// </summary>
        string text = null;
        /// <summary>
        /// Gets/sets the label text
        /// </summary>
        public override string Text
        {
            get
            {
                return text ?? string.Empty;
            }
            set
            {
                // The order matters: the size is recomputed before the repaint and before
                // TextChanged is raised, so handlers see the new bounds. The event is raised even
                // when the value did not change.
                text = value;
                setAutoSize();
                Invalidate();
                OnTextChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Kept apart from the base control's own auto-size mode, which setAutoSize reads and
        /// writes through GetAutoSizeMode and SetAutoSizeMode.
        /// </summary>
        AutoSizeMode autoSizeMode = AutoSizeMode.GrowAndShrink;
        /// <summary>
        /// Gets/sets the auto size mode. GrowAndShrink fits the width to the text; otherwise the text wraps within the current width.
        /// </summary>
        [Category("Custom")]
        [Description("AutoSizeAutoSizeMode")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public AutoSizeMode AutoSizeMode
        {
            get { return autoSizeMode; }
            set
            {
                autoSizeMode = value;
                setAutoSize();
                Invalidate();
            }
        }

        bool endEllipses = false;
        /// <summary>
        /// (Specifies that a line of text that does not fit within the bounds of the display area should have an ellipsis placed at the end. Neither word wrapping nor multiple lines will occur (even if AutoSizeMode is GrowOnly).)
        /// </summary>
        [Category("Custom")]
        [Description("EndEllipses")]
        [DefaultValue(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool EndEllipses
        {
            get
            {
                return endEllipses;
            }
            set
            {
                // Only repaints, because this flag affects the flags used when drawing a
                // non-AutoSize label, not the measured size.
                endEllipses = value;
                Invalidate();
            }
        }

        #endregion

        public Label()
        {
            labelStyle = new LabelStyle();
            // UserPaint with double buffering makes OnPaint below draw the whole control without
            // flicker. ResizeRedraw repaints on every resize because the text layout depends on
            // the size.
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer | ControlStyles.OptimizedDoubleBuffer, true);
            ResizeRedraw = true;
        }


        void setAutoSize()
        {
            // Labels without AutoSize keep whatever bounds they are given.
            if (!AutoSize)
                return;
            // Switches the base auto-size mode to GrowAndShrink and back to its saved value, then
            // sends the current bounds through SetBoundsCore so that override recomputes width and
            // height.
            AutoSizeMode mode = GetAutoSizeMode();
            SetAutoSizeMode(AutoSizeMode.GrowAndShrink);
            SetAutoSizeMode(mode);

            SetBoundsCore(Left, Top, Width, Height, BoundsSpecified.Size);
        }

        System.Drawing.Size getAutoSize(int maxWidth)
        {
            // The height of "A" in the normal-state font is kept as a one-line minimum. For empty
            // text this measurement also becomes the size, so an empty label is one line tall
            // rather than collapsing.
            Size size = Utils.MeasureText("A", currentStyle.GetFont(ControlState.Normal, DPI), false);
            int minHeight = size.Height;
            if (!string.IsNullOrEmpty(Text))
            {
                // GrowAndShrink measures the text unconstrained on a single line. Other modes
                // measure it against maxWidth, so a long text grows in height instead of width.
                if(AutoSizeMode == AutoSizeMode.GrowAndShrink)
                    size = Utils.MeasureText(Text, currentStyle.GetFont(ControlState.Normal, DPI), false);
                else
                    size = Utils.MeasureText(Text, currentStyle.GetFont(ControlState.Normal, DPI), maxWidth, false, false);
            }
            // In GrowAndShrink the width is the text width plus the horizontal padding scaled with
            // GetDPISize. Otherwise it is exactly maxWidth. For example, measured text 120 px wide
            // with 8 px of scaled padding gives 128.
            int newWidth = this.AutoSizeMode == AutoSizeMode.GrowAndShrink ? size.Width + this.GetDPISize(currentStyle.TextPaddings.Horizontal, DPI) : maxWidth;

            // The height is the measured text height plus the scaled vertical padding, clamped so
            // it is never below the one-line minimum.
            int newHeight = size.Height + this.GetDPISize(currentStyle.TextPaddings.Vertical, DPI);
            if (newHeight < minHeight)
                newHeight = minHeight;

            return new Size(newWidth, newHeight);
        }

        /// <summary>
        /// (Sets a tooltip)
        /// </summary>
        /// <param name="title">A tooltip title</param>
        /// <param name="text">A tooltip text</param>
        public void SetTooltip(string title, string text)
        {
            Utils.SetTooltip(this, title, text);
        }
        /// <summary>
        /// (Sets a tooltip)
        /// </summary>
        /// <param name="text">A tooltip text</param>
        public void SetTooltip(string text)
        {
            Utils.SetTooltip(this, text);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // draw internal region
            Rectangle displayRectangle = this.DisplayRectangle;
            // необходимо предусмотреть ситуацию, когда у родителя фон прозрачный
            // но под данным контролом может быть что угодно
            Color backColor = Utils.GetParentBackColor(this);
            // A transparent parent colour is replaced by white so the fill underneath always
            // paints an opaque colour.
            if (backColor == Color.Transparent)
                backColor = Color.White;
            SolidBrush br = new SolidBrush(backColor);
            // This fill covers the whole display rectangle first. The style's own back colour, if
            // any, is drawn over it.
            e.Graphics.FillRectangle(br, displayRectangle);
            br.Dispose(); br = null;

            // Disabled labels use the Disabled state for back colour, fore colour and font, so the
            // style decides how they differ.
            ControlState state = this.Enabled ? ControlState.Normal : ControlState.Disabled;
            backColor = currentStyle.GetBackColor(state);
            if (!Utils.IsEmptyColor(backColor))
            {
                br = new SolidBrush(backColor);
                e.Graphics.FillRectangle(br, displayRectangle);
                br.Dispose(); br = null;
            }

            // font & color
            if (!string.IsNullOrEmpty(Text))
            {
                Color textColor = currentStyle.GetForeColor(state);

                // The text is drawn inside the display rectangle shrunk by the scaled paddings on
                // each side, matching the padding that getAutoSize added.
                Rectangle textRectangle = new Rectangle(
                    displayRectangle.X + this.GetDPISize(currentStyle.TextPaddings.Left, DPI),
                    displayRectangle.Y + this.GetDPISize(currentStyle.TextPaddings.Top, DPI),
                    displayRectangle.Width - this.GetDPISize(currentStyle.TextPaddings.Horizontal, DPI),
                    displayRectangle.Height - this.GetDPISize(currentStyle.TextPaddings.Vertical, DPI));
                // NoPrefix draws "&" literally instead of treating it as a mnemonic marker.
                // NoPadding stops TextRenderer adding its own margins on top of the style
                // paddings.
                TextFormatFlags cfg = TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding;

                // With AutoSize off, TextAlign decides placement and EndEllipsis is always set.
                // WordBreak is added only when neither IsTextBoxLayout nor EndEllipses asks for a
                // single line.
                if (!this.AutoSize)
                {
                    if (IsTextBoxLayout || endEllipses)
                        cfg |= TextFormatFlags.EndEllipsis;
                    else
                        cfg |= TextFormatFlags.EndEllipsis | TextFormatFlags.WordBreak;

                    // Each ContentAlignment value becomes a vertical and horizontal flag pair. Top
                    // and Left need no flag because they are the TextRenderer defaults, which is
                    // why TopLeft adds only Default.
                    if (TextAlign == ContentAlignment.BottomCenter)
                        cfg |= TextFormatFlags.Bottom | TextFormatFlags.HorizontalCenter;
                    else if (TextAlign == ContentAlignment.BottomLeft)
                        cfg |= TextFormatFlags.Bottom;
                    else if (TextAlign == ContentAlignment.BottomRight)
                        cfg |= TextFormatFlags.Bottom | TextFormatFlags.Right;

                    else if (TextAlign == ContentAlignment.MiddleCenter)
                        cfg |= TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter;
                    else if (TextAlign == ContentAlignment.MiddleLeft)
                        cfg |= TextFormatFlags.VerticalCenter;
                    else if (TextAlign == ContentAlignment.MiddleRight)
                        cfg |= TextFormatFlags.Right | TextFormatFlags.VerticalCenter;

                    else if (TextAlign == ContentAlignment.TopCenter)
                        cfg |= TextFormatFlags.HorizontalCenter;
                    else if (TextAlign == ContentAlignment.TopLeft)
                        cfg |= TextFormatFlags.Default;
                    else if (TextAlign == ContentAlignment.TopRight)
                        cfg |= TextFormatFlags.Right;
                }
                else
                {
                    // With AutoSize on, TextAlign is ignored. GrowAndShrink draws one vertically
                    // centred line in the measured box, while other modes wrap to the fixed width
                    // used when measuring.
                    if (AutoSizeMode == AutoSizeMode.GrowAndShrink)
                        cfg |= TextFormatFlags.VerticalCenter;
                    else
                        cfg |= TextFormatFlags.WordBreak;
                }

                Font font = currentStyle.GetFont(state, DPI);
                TextRenderer.DrawText(e.Graphics, Text, font, textRectangle, textColor, cfg);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // Replaces the stock hand cursor with Utils.SystemHandCursor when one is available.
            // The check runs on every move while the cursor still equals Cursors.Hand.
            if (this.Cursor == Cursors.Hand && Utils.SystemHandCursor != null)
                this.Cursor = Utils.SystemHandCursor;
        }

        public override Size GetPreferredSize(Size proposedSize)
        {
            // Uses a width left by SetBoundsCore once and then clears it. Later calls measure
            // against the current Width.
            if (prevBoundsWidth != -1)
            {
                Size size = getAutoSize(prevBoundsWidth);
                prevBoundsWidth = -1;
                return size;
            }
            return getAutoSize(this.Width);
        }

        /// <summary>
        /// A width requested through SetBoundsCore in a mode other than GrowAndShrink. -1 means
        /// none is pending.
        /// </summary>
        int prevBoundsWidth = -1;

        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            // With AutoSize on, the height always comes from measuring. In GrowAndShrink the width
            // is replaced by the text width. Otherwise the caller's width is kept and recorded for
            // GetPreferredSize. For example, a GrowOnly label set to 150 px stays 150 px wide and
            // grows in height to fit the wrapped text.
            if (AutoSize)
            {
                Size size = getAutoSize(width);
                if (AutoSizeMode == AutoSizeMode.GrowAndShrink)
                    width = size.Width;
                else
                    prevBoundsWidth = width;
                height = size.Height;
            }
            base.SetBoundsCore(x, y, width, height, specified);
        }

        /// <summary>
        /// Builds 13 sample labels of one type: enabled and disabled pairs of short texts, a
        /// GrowOnly label wrapped at 150 px, a long unbroken string, a 180×20 non-AutoSize label
        /// with EndEllipses, and a GrowOnly label wrapped at 325 px.
        /// </summary>
        static public List<System.Windows.Forms.Control> GetPreviewConrols(LabelType labelType)
        {
            List<System.Windows.Forms.Control> result = new List<System.Windows.Forms.Control>();

            Label lbl0 = new Label();
            lbl0.AutoSize = true;
            lbl0.Enabled = true;
            lbl0.LabelType = labelType;
            lbl0.Text = "Capitalized Text!";
            result.Add(lbl0);

            Label lbl00 = new Label();
            lbl00.AutoSize = true;
            lbl00.Enabled = false;
            lbl00.LabelType = labelType;
            lbl00.Text = "Capitalized Text!";
            result.Add(lbl00);

            Label lbl1 = new Label();
            lbl1.AutoSize = true;
            lbl1.Enabled = true;
            lbl1.LabelType = labelType;
            lbl1.Text = "test lowercase text";
            result.Add(lbl1);

            Label lbl11 = new Label();
            lbl11.AutoSize = true;
            lbl11.Enabled = false;
            lbl11.LabelType = labelType;
            lbl11.Text = "test lowercase text";
            result.Add(lbl11);

            Label lbl2 = new Label();
            lbl2.AutoSize = true;
            lbl2.Enabled = true;
            lbl2.LabelType = labelType;
            lbl2.Text = "UPPERCASE TEXT";
            result.Add(lbl2);

            Label lbl22 = new Label();
            lbl22.AutoSize = true;
            lbl22.Enabled = false;
            lbl22.LabelType = labelType;
            lbl22.Text = "UPPERCASE TEXT";
            result.Add(lbl22);

            Label lbl3 = new Label();
            lbl3.AutoSize = true;
            lbl3.Enabled = true;
            lbl3.LabelType = labelType;
            lbl3.Text = "Select the table you want to update";
            result.Add(lbl3);

            Label lbl4 = new Label();
            lbl4.AutoSize = true;
            lbl4.Enabled = true;
            lbl4.LabelType = labelType;
            lbl4.Text = "Select your range";
            result.Add(lbl4);

            Label lbl5 = new Label();
            lbl5.AutoSize = true;
            lbl5.Enabled = false;
            lbl5.LabelType = labelType;
            lbl5.Text = "Select your range";
            result.Add(lbl5);

            Label lbl10 = new Label();
            lbl10.AutoSize = true;
            // AutoSizeMode and Size are set before Text, so the Text setter measures against the
            // 150 px width and wraps rather than growing wide.
            lbl10.AutoSizeMode = AutoSizeMode.GrowOnly;
            lbl10.Size = new Size(150, 0);
            lbl10.Enabled = true;
            lbl10.LabelType = labelType;
            lbl10.Text = "AutoSizeMode = GrowOnly. MinWidth = 150. This information will help us.";
            result.Add(lbl10);

            Label lbl6 = new Label();
            lbl6.AutoSize = true;
            lbl6.Enabled = true;
            lbl6.LabelType = labelType;
            lbl6.Text = "AAAAA-BBBBB-CCCCC-DDDDD-EEEEE-FFFFF";
            result.Add(lbl6);

            Label lbl8 = new Label();
            // AutoSize is off, so the 180×20 size is kept and the text is cut with an ellipsis on
            // one line.
            lbl8.AutoSize = false;
            lbl8.EndEllipses = true;
            lbl8.Size = new Size(180, 20);
            lbl8.Enabled = true;
            lbl8.LabelType = labelType;
            lbl8.Text = "AAAAA-BBBBB-CCCCC-DDDDD-EEEEE-FFFFF Test 12345";
            result.Add(lbl8);

            Label lbl9 = new Label();
            lbl9.AutoSize = true;
            lbl9.AutoSizeMode = AutoSizeMode.GrowOnly;
            lbl9.Size = new Size(325, 0);
            lbl9.Enabled = true;
            lbl9.LabelType = labelType;
            lbl9.Text = "-To view this backup copy and the original workbook side-by-side, click the \"Open the Original Workbook\" button.";
            result.Add(lbl9);

            return result;
        }

        static public List<System.Windows.Forms.Control> GetTitleLabelPreviewControls()
        {
            // Each wrapper passes one LabelType to GetPreviewConrols. There is no wrapper for
            // LabelType.None.
            return GetPreviewConrols(LabelType.Title);
        }

        static public List<System.Windows.Forms.Control> GetBoldTitleLabelPreviewControls()
        {
            return GetPreviewConrols(LabelType.BoldTitle);
        }

        static public List<System.Windows.Forms.Control> GetLabelPreviewControls()
        {
            return GetPreviewConrols(LabelType.Default);
        }

        static public List<System.Windows.Forms.Control> GetBoldLabelPreviewControls()
        {
            return GetPreviewConrols(LabelType.Bold);
        }

        static public List<System.Windows.Forms.Control> GetDescriptionLabelPreviewControls()
        {
            return GetPreviewConrols(LabelType.Description);
        }

        static public List<System.Windows.Forms.Control> GetBlueTitleLabelPreviewControls()
        {
            return GetPreviewConrols(LabelType.BlueTitleLabel);
        }
    }

}
