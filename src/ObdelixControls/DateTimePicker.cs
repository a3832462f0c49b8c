/*
 * A composite WinForms date control that wraps a standard date-time picker inside a clipping panel
 * and adds its own painted background and border, a placeholder label, a read-only text label and
 * a drop button that opens a calendar popup. Styling is resolved through currentStyle, applied to
 * the children by initControls and then laid out by setControlsSizes; both run again whenever DPI,
 * error mode, focus or enabled state change. Edits in the inner picker pass through
 * onInnerTextBoxTextChanged and onInnerDateTimePicker_ValueChanged, which raise the cancelable
 * TextChanging and ValueChanging events before ValueChanged, and the calendar popup feeds dates
 * back the same way. The flags raiseRectChanged, raiseTextChanged and raiseValueChanged are shared
 * guards that mute the child handlers while the control itself moves children, rewrites text or
 * pushes a value.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ObroVik.AddIns.Common;
using ObroVik.AddIns.Styles;

namespace ObroVik.AddIns.ObdelixControls
{
    [ComVisible(false)]
    public class DateTimePicker : System.Windows.Forms.Control
    {
        /// <summary>
        /// Resolves the active style in priority order: error mode beats UseDefaultStyle, which
        /// beats the custom Style. For example, ErrorMode Error with UseDefaultStyle false still
        /// returns the shared error style.
        /// </summary>
        private TextBoxStyle currentStyle
        {
            get
            {
                if (this.ErrorMode == TextBoxErrorMode.Error)
                    return StyleSet.Instance.TextBoxError;
                if (this.UseDefaultStyle)
                    return StyleSet.Instance.TextBox;
                return this.Style;
            }
        }

        /// <summary>
        /// A stored dpi of -1 means unset, so the getter falls back to the system DPI from
        /// DPIUtils. Setting a different value rebuilds fonts and the arrow image through
        /// initControls, which also relays out the children.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int DPI
        {
            get
            {
                if (this.dpi == -1)
                    return Convert.ToInt32(DPIUtils.DPI);
                return this.dpi;
            }
            set
            {
                if (this.dpi == value)
                    return;
                this.dpi = value;
                initControls();
                Invalidate();
            }
        }

        /// <summary>
        /// The factor is copied into the calendar popup each time it opens. An equal value returns
        /// early, so no rebuild happens.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public float DPIFactor
        {
            get
            {
                return this.dpiFactor;
            }
            set
            {
                if (this.dpiFactor == value)
                    return;
                this.dpiFactor = value;
                initControls();
                Invalidate();
            }
        }

        /// <summary>
        /// Returning false stops WinForms from auto-scaling the child controls, because
        /// setControlsSizes computes their bounds itself.
        /// </summary>
        protected override bool ScaleChildren
        {
            get
            {
                return false;
            }
        }

        [Category("Custom")]
        public event EventHandler ValueChanged;

        [Category("Custom")]
        public event TextChangingEventHandler TextChanging;

        [Category("Custom")]
        public event ValueChangingEventHandler ValueChanging;

        [Category("Custom")]
        public event EventHandler PopupClosed;

        [Category("Custom")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public System.Windows.Forms.DateTimePicker InnerDateTimePicker
        {
            get
            {
                return innerDateTimePicker;
            }
        }

        /// <summary>
        /// The setter only repaints. The children's fonts and colours pick up the new style the
        /// next time initControls runs, for example on a focus or enabled change.
        /// </summary>
        [Category("Custom")]
        [Description("Style")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public TextBoxStyle Style
        {
            get
            {
                return this.textBoxStyle;
            }
            set
            {
                this.textBoxStyle = value;
                Invalidate();
            }
        }

        [Category("Custom")]
        [Description("Use default style")]
        public bool UseDefaultStyle
        {
            get
            {
                return this.useDefaultStyle;
            }
            set
            {
                this.useDefaultStyle = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Rerunning initControls is needed because currentStyle switches to or from the error
        /// style. Invalidate(true) also repaints the children.
        /// </summary>
        [Category("Custom")]
        [Description("Error mode")]
        public TextBoxErrorMode ErrorMode
        {
            get
            {
                return this.errorMode;
            }
            set
            {
                this.errorMode = value;
                initControls();
                Invalidate(true);
            }
        }

        /// <summary>
        /// When true, any text change in the inner picker and any OpenPopup call set ErrorMode back
        /// to None.
        /// </summary>
        [Category("Custom")]
        [Description("Automatically reset error mode when text changed")]
        public bool AutoResetErrorMode
        {
            get
            {
                return this.autoResetErrorMode;
            }
            set
            {
                this.autoResetErrorMode = value;
            }
        }
        
        /// <summary>
        /// Forwarded to the inner picker. getSelectedItemStr also reads it to decide how Value is
        /// turned into text.
        /// </summary>
        [Category("Custom")]
        [Description("Format")]
        public DateTimePickerFormat Format
        {
            get
            {
                return this.innerDateTimePicker.Format;
            }
            set
            {
                this.innerDateTimePicker.Format = value;
            }
        }

        [Category("Custom")]
        [Description("Custom Format")]
        public string CustomFormat
        {
            get
            {
                return this.innerDateTimePicker.CustomFormat;
            }
            set
            {
                this.innerDateTimePicker.CustomFormat = value;
            }
        }

        /// <summary>
        /// A null placeholder is shown as empty label text. Whether the label is visible is decided
        /// by updatePlaceholder.
        /// </summary>
        [Category("Custom")]
        [Description("Placeholder")]
        public string Placeholder
        {
            get
            {
                return this.placeholder;
            }
            set
            {
                this.placeholder = value;
                if (this.placeholderLabel != null)
                    this.placeholderLabel.Text = this.placeholder == null ? string.Empty : this.placeholder;
                updatePlaceholder();
            }
        }

        /// <summary>
        /// While no value has been assigned, the getter falls back to the inner picker's date, so
        /// it returns a boxed DateTime rather than null. The setter stores the value both as the
        /// current value and as oldValue, the baseline for the next ValueChanging event. It then
        /// pushes the formatted string through the Text setter, which parses it into the inner
        /// picker.
        /// </summary>
        [Category("Custom")]
        [Description("Selected item")]
        public object Value
        {
            get
            {
                if (this._value == null)
                    return this.innerDateTimePicker.Value;
                return this._value;
            }
            set
            {                    
                this._value = value;
                this.oldValue = value;

                this.Text = getSelectedItemStr();
            }
        }

        /// <summary>
        /// The getter returns the inner picker's displayed text, not _value. The setter updates the
        /// label shown while disabled and parses the string into the inner picker.
        /// </summary>
        public override string Text
        {
            get
            {
                return this.innerDateTimePicker.Text;                             
            }
            set
            {                
                if (this.selectedTextLabel != null)
                    this.selectedTextLabel.Text = value;
                if (this.innerDateTimePicker != null)
                {
                    // raiseValueChanged is cleared so the inner ValueChanged handler does not
                    // raise ValueChanging or ValueChanged, or re-enter the Value setter. Text that
                    // does not parse throws here and is swallowed, leaving the inner picker on its
                    // previous date. The finally block restores the flag even then.
                    try
                    {
                        this.raiseValueChanged = false;
                        this.innerDateTimePicker.Value = Convert.ToDateTime(value);
                    }
                    catch (Exception) { }
                    finally
                    {
                        this.raiseValueChanged = true;
                    }
                }
            }
        }

        [Category("Custom")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool PopupOpened
        {
            get
            {
                return this.popupOpened;
            }
            // The drop button's pressed look mirrors this flag, so the button stays pressed while
            // the calendar is open.
            set
            {
                this.popupOpened = value;
                if (this.dropButton != null)
                    this.dropButton.Pressed = this.popupOpened;
                Invalidate();
            }
        }

        /// <summary>
        /// The getter ignores the stored base value and returns the style colour for the current
        /// state. The setter only writes through to the base control.
        /// </summary>
        public override System.Drawing.Color BackColor
        {
            get
            {
                return this.currentStyle.GetBackColor(getState());
            }
            set
            {
                base.BackColor = value;
            }
        }
        
        /// <summary>
        /// MinValue is returned before the inner picker exists. After that, both range properties
        /// forward to it, and openCalendar copies them into the popup.
        /// </summary>
        [Category("Custom")]
        public DateTime MaxDate
        {      
            get
            {
                if (innerDateTimePicker == null)
                    return DateTime.MinValue;
                return innerDateTimePicker.MaxDate;
            }
            set
            {
                if (innerDateTimePicker == null)
                    return;
                innerDateTimePicker.MaxDate = value;
            }
        }

        [Category("Custom")]
        public DateTime MinDate
        {
            get
            {
                if (innerDateTimePicker == null)
                    return DateTime.MinValue;
                return innerDateTimePicker.MinDate;
            }
            set
            {
                if (innerDateTimePicker == null)
                    return;
                 innerDateTimePicker.MinDate = value;
            }
        }


        /// <summary>
        /// The panel clips the inner picker. setControlsSizes places the picker at (-1,-1) and
        /// makes it wider than the panel, so its edges and right-hand up-down part fall outside the
        /// visible area.
        /// </summary>
        private Panel innerDateTimePickerPanel = null;
        private System.Windows.Forms.DateTimePicker innerDateTimePicker = null;
        private Label selectedTextLabel = null;
        private Button dropButton = null;
        /// <summary>
        /// The popup, its panel and its host are recreated on every open, and the previous popup is
        /// disposed first.
        /// </summary>
        private ToolStripDropDown calendarDropPopup = null;
        private CalendarPopupPanel calendarPopupPanel = null;
        private ToolStripControlHost calendarPopupHost = null;
        private Label placeholderLabel = null;

        /// <summary>
        /// Re-entrancy guards. While one is false, the matching handler returns early, so changes
        /// the control makes itself do not trigger relayout or events.
        /// </summary>
        private bool raiseRectChanged = true;
        private bool raiseTextChanged = true;
        private bool raiseValueChanged = true;
        /// <summary>
        /// Baselines for the cancelable events: a cancelled text change restores oldText, and a
        /// cancelled value change restores oldValue.
        /// </summary>
        private string oldText = null;
        private object oldValue = null;
        /// <summary>
        /// Drop-button clicks within 100 ms after this time are ignored, so a click that itself
        /// dismissed the popup does not reopen it at once.
        /// </summary>
        private DateTime popupClosedTime = DateTime.MinValue;
        private int dpi = -1;
        private float dpiFactor = 1F;
        private TextBoxStyle textBoxStyle = new TextBoxStyle(StyleSet.Instance, null);
        private bool useDefaultStyle = true;
        private TextBoxErrorMode errorMode = TextBoxErrorMode.None;
        private bool autoResetErrorMode = true;
        private string placeholder = null;
        private object _value = null;
        private bool popupOpened = false;

        /// <summary>
        /// The initial size is the style's DefaultSize scaled to the current DPI. The control is
        /// made non-selectable so keyboard focus lands on the inner picker, and ResizeRedraw
        /// repaints the border on every resize.
        /// </summary>
        public DateTimePicker()
        {
            this.textBoxStyle = new TextBoxStyle(null, null);

            Size = new Size(this.GetDPISize(this.currentStyle.DefaultSize.Width, this.DPI),
                            this.GetDPISize(this.currentStyle.DefaultSize.Height, this.DPI));

            this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint |
               ControlStyles.DoubleBuffer | ControlStyles.OptimizedDoubleBuffer, true);
            this.SetStyle(ControlStyles.Selectable, false);
            this.ResizeRedraw = true;

            initControls();
        }

        #region Styles support
        
        /// <summary>
        /// Creates the children lazily on the first call and restyles them on every call with the
        /// current state's font and colours. raiseRectChanged is cleared so the many bounds changes
        /// made here do not each trigger setControlsSizes; a single layout pass runs at the end,
        /// after ResumeLayout.
        /// </summary>
        private void initControls()
        {
            this.raiseRectChanged = false;
            try
            {
                this.SuspendLayout();
                ControlState cState = this.getState();
                Color comboBackColor = this.currentStyle.GetBackColor(cState);
                if (Utils.IsEmptyColor(comboBackColor)) comboBackColor = Utils.GetParentBackColor(this.innerDateTimePicker);

                if (this.innerDateTimePicker == null)
                {
                    this.innerDateTimePickerPanel = new Panel();
                    this.innerDateTimePicker = new System.Windows.Forms.DateTimePicker();
                    this.innerDateTimePicker.ValueChanged += this.onInnerDateTimePicker_ValueChanged;
                    this.innerDateTimePicker.ShowUpDown = true;
                    this.innerDateTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Short;
                    this.innerDateTimePicker.GotFocus += this.onInnerTextBoxGotFocus;
                    this.innerDateTimePicker.LostFocus += this.onInnerTextBoxLostFocus;
                    this.innerDateTimePicker.TextChanged += this.onInnerTextBoxTextChanged;
                    this.innerDateTimePicker.KeyPress += this.onInnerTextBoxKeyPress;
                    this.innerDateTimePicker.LocationChanged += this.onRectChanged;
                    this.innerDateTimePicker.SizeChanged += this.onRectChanged;
                    this.innerDateTimePickerPanel.Controls.Add(this.innerDateTimePicker);
                    this.Controls.Add(this.innerDateTimePickerPanel);
                    
                }
                // When disabled, the panel holding the editable picker is hidden and
                // selectedTextLabel shows the text instead.
                if (this.innerDateTimePickerPanel != null)
                {
                    this.innerDateTimePickerPanel.Visible = this.Enabled;
                    this.innerDateTimePicker.Font = this.currentStyle.GetFont(cState, this.DPI);
                    this.innerDateTimePicker.ForeColor = this.currentStyle.GetForeColor(cState);                  
                    this.innerDateTimePickerPanel.BackColor = comboBackColor;
                }

                if (this.placeholderLabel == null)
                {
                    this.placeholderLabel = new Label();
                    this.placeholderLabel.Click += this.onClick;
                    this.placeholderLabel.LabelType = LabelType.None;
                    this.Controls.Add(this.placeholderLabel);
                }
                // The placeholder sits over the picker and takes clicks, which onClick turns into
                // focus on the picker, so it shows a text cursor while the picker is visible.
                this.placeholderLabel.Cursor = this.innerDateTimePicker.Visible ? Cursors.IBeam : Cursors.Default;
                this.placeholderLabel.Style.Normal.Font = this.currentStyle.GetFont(cState, (int)DPIUtils.DPI);
                this.placeholderLabel.Style.Normal.BackColor = comboBackColor;
                this.placeholderLabel.Style.Normal.ForeColor = this.currentStyle.PlaceholderForeColor;

                if (this.selectedTextLabel == null)
                {
                    this.selectedTextLabel = new Label();
                    this.selectedTextLabel.Click += this.onClick;
                    this.selectedTextLabel.LabelType = LabelType.None;
                    this.selectedTextLabel.IsTextBoxLayout = true;
                    this.Controls.Add(this.selectedTextLabel);
                }

                this.selectedTextLabel.Visible = !this.Enabled;

                this.selectedTextLabel.Style.Normal.Font = this.currentStyle.GetFont(cState, (int)DPIUtils.DPI); 
                this.selectedTextLabel.Style.Normal.BackColor = comboBackColor;
                // This must come after the inner picker's ForeColor is set above, because the
                // label copies that colour for both the normal and disabled looks.
                this.selectedTextLabel.Style.Normal.ForeColor = this.innerDateTimePicker.ForeColor;

                this.selectedTextLabel.Style.Disabled.Font = this.currentStyle.GetFont(cState, (int)DPIUtils.DPI);
                this.selectedTextLabel.Style.Disabled.BackColor = comboBackColor;
                this.selectedTextLabel.Style.Disabled.ForeColor = this.innerDateTimePicker.ForeColor;
                this.selectedTextLabel.Invalidate();
                
                if (this.dropButton == null)
                {
                    this.dropButton = new Button();
                    this.dropButton.MakeUnselectable();
                    this.dropButton.ButtonType = ButtonType.ToolbarButton;
                    this.dropButton.AutoSize = false;
                    this.dropButton.Text = null;
                    this.dropButton.LocationChanged += this.onRectChanged;
                    this.dropButton.SizeChanged += this.onRectChanged;
                    this.dropButton.Click += this.onDropDownArrowClick;
                    this.Controls.Add(this.dropButton);
                }
                // Falls back to the default style's arrow sprite when the active style has none.
                this.dropButton.Image = !this.currentStyle.ArrowSprite.IsEmpty ? this.currentStyle.ArrowSprite.GetImage(this.DPI) : StyleSet.Instance.Default.ArrowSprite.GetImage(this.DPI);
                this.dropButton.Visible = true;

                this.updatePlaceholder();
                
            }
            finally
            {
                this.raiseRectChanged = true;
                this.ResumeLayout();
            }
            this.setControlsSizes();
        }

        /// <summary>
        /// Lays out the children inside the border. Example: Height 24 and border width 1 give a
        /// 22x22 button at (Width-23, 1), so offset becomes 22. With Width 150, no Padding and text
        /// paddings of 4 on each side, the panel width is 150-4-4-22 = 120. The panel is two pixels
        /// shorter than the picker and centred vertically, and the picker sits at (-1,-1), so a
        /// one-pixel strip of it is cut off on every side.
        /// </summary>
        private void setControlsSizes()
        {
            this.raiseRectChanged = false;
            try
            {
                if (this.innerDateTimePicker == null)
                    return;
                int offset = 0;
                int bw = this.currentStyle.GetBorderWidth(ControlState.Normal);

                Size buttonSize = new Size(this.Height - bw * 2, this.Height - bw * 2);                
                if (this.dropButton.Visible)
                {
                    this.dropButton.AutoSize = false;
                    this.dropButton.Size = buttonSize;
                    // offset is still 0 at this point, so the button is inset from the right edge
                    // by the border width and from the top by the same width.
                    this.dropButton.Location = new Point(this.Width - this.dropButton.Width - (offset == 0 ? bw : offset), bw);
                    offset += this.dropButton.Width;
                }

                this.innerDateTimePickerPanel.Width = this.Width - (this.Padding.Left + this.currentStyle.TextPaddings.Left) - this.currentStyle.TextPaddings.Right - offset;
                this.innerDateTimePickerPanel.Height = this.innerDateTimePicker.Height - 2;               
                this.innerDateTimePickerPanel.Location = new Point(this.Padding.Left + this.currentStyle.TextPaddings.Left, Convert.ToInt32((Height - this.innerDateTimePickerPanel.Height) / 2));                
                this.innerDateTimePicker.Location = new Point(-1, -1);
                int butHeight = this.innerDateTimePicker.Height;
                // When the system DPI is higher than this control's DPI, the default text-box
                // height at system DPI is used instead of the picker's own height. The result is
                // the extra width added to push the picker's right-hand part past the panel edge.
                if (DPIUtils.DPI > this.DPI)
                    butHeight = DPIUtils.GetDPISize(StyleSet.Instance.TextBox.DefaultSize.Height, (int)DPIUtils.DPI);
                this.innerDateTimePicker.Width = this.innerDateTimePickerPanel.Width + butHeight + 1;

                // Z-order: panel, then picker, then placeholder, with the disabled-text label on
                // top. Both labels get the panel's exact bounds so they fully cover the picker
                // whenever they are visible.
                this.innerDateTimePickerPanel.BringToFront();
                this.innerDateTimePicker.BringToFront();
                
                this.placeholderLabel.Location = new Point(this.innerDateTimePickerPanel.Location.X, this.innerDateTimePickerPanel.Location.Y);
                this.placeholderLabel.Size = this.innerDateTimePickerPanel.Size;
                this.placeholderLabel.BringToFront();
                
                
                this.selectedTextLabel.Location = this.placeholderLabel.Location;
                this.selectedTextLabel.Size = this.innerDateTimePickerPanel.Size;
                this.selectedTextLabel.BringToFront();                
            }
            finally
            {
                this.raiseRectChanged = true;
            }
        }

        /// <summary>
        /// The placeholder shows only when four conditions all hold: it has text, no Value has been
        /// assigned, the inner picker is not focused and the control is enabled. Once any non-null
        /// Value is assigned, the placeholder stays hidden.
        /// </summary>
        private void updatePlaceholder()
        {
            this.Invalidate();
            if (this.placeholderLabel != null)
                this.placeholderLabel.Visible = !string.IsNullOrEmpty(this.Placeholder) &&
                    this._value == null &&
                    !this.innerDateTimePicker.Focused && this.Enabled;
        }

        /// <summary>
        /// Disabled wins over everything else. Focus on either this control or the inner picker
        /// maps to the Hover look, so the styles have no separate focused state.
        /// </summary>
        private ControlState getState()
        {
            if (!this.Enabled)
                return ControlState.Disabled;
            if (this.Focused)
                return ControlState.Hover;
            if (this.innerDateTimePicker != null && this.innerDateTimePicker.Focused)
                return ControlState.Hover;
            return ControlState.Normal;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Turns _value into text for the current Format, using the current culture for the Short,
        /// Long and Time forms. For those three and for Custom, _value is unboxed with a DateTime
        /// cast, so it must hold a DateTime. A null value gives an empty string.
        /// </summary>
        private string getSelectedItemStr()
        {
            if (this._value == null)
                return string.Empty;
            else if (this.Format == DateTimePickerFormat.Short) 
                return ((DateTime)this._value).ToShortDateString();
            else if (this.Format == DateTimePickerFormat.Long)
                return ((DateTime)this._value).ToLongDateString();
            else if (this.Format == DateTimePickerFormat.Time)
                return ((DateTime)this._value).ToShortTimeString();
            else if (this.Format == DateTimePickerFormat.Custom)
                return ((DateTime)this._value).ToString(this.innerDateTimePicker.CustomFormat);
            else
                return this._value.ToString();
        }

        /// <summary>
        /// The tooltip is set on the inner picker too, because that picker covers most of the
        /// control's surface and receives the mouse.
        /// </summary>
        public void SetTooltip(string title, string text)
        {
            Utils.SetTooltip(this, title, text);
            if (this.innerDateTimePicker != null)
                Utils.SetTooltip(this.innerDateTimePicker, title, text);
        }

        public void SetTooltip(string text)
        {
            Utils.SetTooltip(this, text);
            if (this.innerDateTimePicker != null)
                Utils.SetTooltip(this.innerDateTimePicker, text);
        }

        #endregion

        #region Events     

        /// <summary>
        /// Shared click handler for both labels: it moves focus to the inner picker, which also
        /// hides the placeholder through the focus handlers.
        /// </summary>
        private void onClick(object sender, EventArgs e)
        {
            if (this.innerDateTimePicker == null)
                return;
            this.innerDateTimePicker.Focus();
        }

        /// <summary>
        /// Child location and size changes relay out the children unless the layout code itself is
        /// currently moving them.
        /// </summary>
        private void onRectChanged(object sender, EventArgs e)
        {
            if (this.raiseRectChanged)
                setControlsSizes();
        }

        /// <summary>
        /// Toggles the popup, except right after a close; see popupClosedTime.
        /// </summary>
        private void onDropDownArrowClick(object sender, EventArgs e)
        {
            if ((DateTime.Now - this.popupClosedTime).TotalMilliseconds <= 100)
                return;

            if (!this.PopupOpened)
                OpenPopup();
            else
                closePopup();
        }

        #region Inner textbox

        /// <summary>
        /// Re-raises the inner picker's key presses as this control's KeyPress, so subscribers see
        /// keys typed into the picker.
        /// </summary>
        private void onInnerTextBoxKeyPress(object sender, KeyPressEventArgs e)
        {
            OnKeyPress(e);
        }

        /// <summary>
        /// Order: clear error mode, raise TextChanging with the old and new text, then apply the
        /// handler's decision. raiseTextChanged is cleared while the text is rewritten, so the
        /// inner TextChanged this causes does not re-enter here. A cancel restores oldText and
        /// returns before the placeholder update and TextChanged. Otherwise the handler's NewText
        /// replaces the text, and the result becomes the next oldText.
        /// </summary>
        private void onInnerTextBoxTextChanged(object sender, EventArgs e)
        {
            if (!this.raiseTextChanged)
                return;

            if (this.AutoResetErrorMode && this.ErrorMode != TextBoxErrorMode.None)
                this.ErrorMode = TextBoxErrorMode.None;
            TextChangingEventArgs args = new TextChangingEventArgs(this.oldText, this.Text);
            if (this.TextChanging != null)
                this.TextChanging(this, args);
            try
            {
                this.raiseTextChanged = false;
                if (args.Cancel)
                {
                    this.Text = this.oldText;
                    return;
                }
                if (args.NewText != this.Text)
                    this.Text = args.NewText;
                this.oldText = this.Text;
            }
            finally
            {
                this.raiseTextChanged = true;
            }
            updatePlaceholder();
            this.OnTextChanged(e);
        }

        /// <summary>
        /// Losing or gaining focus in the inner picker toggles the placeholder, since it is hidden
        /// while the picker is focused.
        /// </summary>
        private void onInnerTextBoxLostFocus(object sender, EventArgs e)
        {
            updatePlaceholder();
        }

        private void onInnerTextBoxGotFocus(object sender, EventArgs e)
        {
            updatePlaceholder();
        }

        /// <summary>
        /// Raises this control's KeyUp with the inner picker's key arguments.
        /// </summary>
        private void onInnerTextBoxKeyUp(object sender, KeyEventArgs e)
        {
            OnKeyUp(e);
        }

        /// <summary>
        /// Raises this control's KeyDown with the inner picker's key arguments.
        /// </summary>
        private void onInnerTextBoxKeyDown(object sender, KeyEventArgs e)
        {
            OnKeyDown(e);
        }

        /// <summary>
        /// Changes pushed by the Text setter are skipped by the raiseValueChanged guard.
        /// ValueChanging receives oldValue and the picker's new date. On cancel, Value is set back
        /// to oldValue, which rewrites the picker through Text. Otherwise the handler's NewValue is
        /// stored, so a handler can substitute a date. The Value setter also moves oldValue
        /// forward, an open calendar is kept in step, and ValueChanged is raised only when the
        /// change was not cancelled.
        /// </summary>
        private void onInnerDateTimePicker_ValueChanged(object sender, EventArgs e)
        {
            if (!this.raiseValueChanged)
                return;

            ValueChangingEventArgs args = new ValueChangingEventArgs(this.oldValue, this.innerDateTimePicker.Value);
            if (this.ValueChanging != null)
                this.ValueChanging(this, args);
            this.Value = args.Cancel ? this.oldValue : args.NewValue;
            if (this.PopupOpened)
                this.calendarPopupPanel.SelectedDate = (DateTime)this.Value;
            if (!args.Cancel && this.ValueChanged != null)
                this.ValueChanged(this, EventArgs.Empty);
        }
        

        #endregion

        #endregion

        #region Overrides

        /// <summary>
        /// Paints in three layers. First the whole display rectangle is filled with the parent's
        /// colour, using white if that colour is Transparent, so the area outside Padding blends
        /// in. Then the style background is filled inside Padding, and finally the border is drawn.
        /// The border rectangle is reduced by the pen width so it stays inside the bounds: a 100x24
        /// area with a 2-pixel border is drawn as 98x22.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            Rectangle bounds = this.DisplayRectangle;

            Color bColor = Utils.GetParentBackColor(this);
            if (bColor == Color.Transparent) bColor = Color.White;
            SolidBrush bgBrush = new SolidBrush(bColor);
            e.Graphics.FillRectangle(bgBrush, bounds);
            bgBrush.Dispose(); bgBrush = null;
            bounds = new Rectangle(bounds.X + this.Padding.Left, bounds.Y + this.Padding.Top, bounds.Width - this.Padding.Left - this.Padding.Right, bounds.Height - this.Padding.Top - this.Padding.Bottom);
            ControlState ctrlState = this.getState();
            bColor = this.currentStyle.GetBackColor(ctrlState);
           
            if (!Utils.IsEmptyColor(bColor))
            {
                bgBrush = new SolidBrush(bColor);
                e.Graphics.FillRectangle(bgBrush, bounds);
                bgBrush.Dispose(); bgBrush = null;
            }

            int bWidth = this.currentStyle.GetBorderWidth(ctrlState);
            if (bWidth > 0)
            {
                Color bdColor = this.currentStyle.GetBorderColor(ctrlState);
                if (!Utils.IsEmptyColor(bdColor))
                {
                    Pen bdPen = new Pen(bdColor, bWidth);
                    e.Graphics.DrawRectangle(bdPen, new Rectangle(bounds.X, bounds.Y,                     
                        bounds.Width - bWidth, bounds.Height - bWidth));

                    bdPen.Dispose(); bdPen = null;
                }
            }
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
        }

        /// <summary>
        /// Both size and visibility changes recompute the child layout, since the button size and
        /// panel width depend on Height and Width.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            this.setControlsSizes();
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            this.setControlsSizes();
        }

        /// <summary>
        /// The outer control is not selectable, but it can still receive focus, for example from
        /// popupClosed. Focus is passed on to the inner picker, and initControls then restyles the
        /// children for the Hover state.
        /// </summary>
        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            if (this.innerDateTimePicker == null)
                return;
            
            this.innerDateTimePicker.Focus();

            Invalidate();           
            this.initControls();
        }

        /// <summary>
        /// Restyles the children for the state without focus.
        /// </summary>
        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            Invalidate();            
            this.initControls();
        }

        /// <summary>
        /// Copies the picker's date into Value first, so the label shown while disabled gets the
        /// formatted date through the Text setter. A side effect is that _value is no longer null,
        /// so the placeholder stays hidden afterwards. Then initControls swaps the visible
        /// children.
        /// </summary>
        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            this.Value = this.innerDateTimePicker.Value;            
            this.initControls();
        }

        /// <summary>
        /// Escape closes an open popup, and Space or the listed combination opens a closed one. The
        /// key is passed to the base handler in every case, so the inner picker still processes it
        /// too.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (this.PopupOpened && keyData == Keys.Escape)
                this.closePopup();            
            else if (!this.PopupOpened && (keyData == Keys.Space || keyData == (Keys.Space | Keys.Control | Keys.Back)))
                OpenPopup();

            return base.ProcessCmdKey(ref msg, keyData);
        }

        #endregion

        #region Popup support

        public void OpenPopup()
        {
            OpenPopup(null);
        }

        /// <summary>
        /// Clears the error mode when AutoResetErrorMode is on, then calls openCalendar, which
        /// closes the popup instead if it is already open.
        /// </summary>
        public void OpenPopup(System.Collections.Generic.List<object> filteredItems)
        {
            if (this.AutoResetErrorMode && this.ErrorMode != TextBoxErrorMode.None)
                this.ErrorMode = TextBoxErrorMode.None;

            openCalendar();
        }

        /// <summary>
        /// Builds a fresh calendar panel and drop-down each time and disposes the previous
        /// drop-down. PopupOpened is set before Show so the drop button is already pressed. The
        /// panel gets this control's DPI, range and current date; Value is cast to DateTime here,
        /// which holds while it comes from the inner picker. The popup is shown directly below the
        /// control, at (0, Height), and focus goes to the calendar so keys reach it.
        /// </summary>
        private void openCalendar()
        {
            if (this.PopupOpened)
            {
                closePopup();
                return;
            }


            this.PopupOpened = true;
            if (this.calendarDropPopup != null)
                this.calendarDropPopup.Dispose();
            this.calendarPopupPanel = new CalendarPopupPanel();
            this.calendarPopupPanel.DPI = this.DPI;
            this.calendarPopupPanel.DPIFactor = this.DPIFactor;            
            this.calendarPopupPanel.MinDate = this.MinDate;
            this.calendarPopupPanel.MaxDate = this.MaxDate;
            this.calendarPopupPanel.Size = this.calendarPopupPanel.CalenderPreferredSize;
            this.calendarPopupPanel.OnSelectedDateChanged += this.onPopupSelectedDateChanged;
            this.calendarPopupPanel.OnNeedToClose += this.onPopupPanelNeedToClose;
            

            this.calendarDropPopup = new ToolStripDropDown();
            this.calendarDropPopup.Closed += this.onPopupClosed;
            this.calendarDropPopup.Margin = System.Windows.Forms.Padding.Empty;
            this.calendarDropPopup.Padding = System.Windows.Forms.Padding.Empty;
            this.calendarDropPopup.DropShadowEnabled = true;

            this.calendarPopupHost = new ToolStripControlHost(this.calendarPopupPanel);
            this.calendarPopupHost.Margin = System.Windows.Forms.Padding.Empty;                
            this.calendarPopupHost.Padding = System.Windows.Forms.Padding.Empty;
            this.calendarPopupHost.AutoSize = false;
            this.calendarPopupHost.Size = calendarPopupPanel.Size;
            this.calendarDropPopup.Items.Add(this.calendarPopupHost);
            this.calendarPopupPanel.SelectedDate = (DateTime)this.Value;

            if (this.IsHandleCreated)
                NativeMethods.DPIAwareAPI.SetThreadDPIContext(this.Handle);
            this.calendarDropPopup.Show(this, new Point(0, this.Height));
            this.calendarPopupPanel.Focus();            
        }

        /// <summary>
        /// A date picked in the calendar goes through the same cancelable flow as an inner edit. A
        /// cancel leaves Value untouched, and otherwise the handler's NewValue is stored. Storing
        /// it through the Value setter updates the inner picker with raiseValueChanged cleared, so
        /// ValueChanging is not raised a second time.
        /// </summary>
        private void onPopupSelectedDateChanged(object sender, EventArgs e)
        {
            if (this.calendarPopupPanel == null)
                return;
            object currentValue = this.calendarPopupPanel.SelectedDate;            
            ValueChangingEventArgs args = new ValueChangingEventArgs(this.oldValue, currentValue);
            if (this.ValueChanging != null)
                this.ValueChanging(this, args);
            if (args.Cancel)
                return;
            if (args.NewValue != currentValue)
                currentValue = args.NewValue;
            this.Value = currentValue;
            if (this.ValueChanged != null)
                this.ValueChanged(this, EventArgs.Empty);         
        }

        /// <summary>
        /// The calendar panel asks to close, for example after a selection. Closing the drop-down
        /// raises its Closed event, which then resets the popup state.
        /// </summary>
        private void onPopupPanelNeedToClose(object sender, EventArgs e)
        {                                    
            if (this.calendarDropPopup != null)
                this.calendarDropPopup.Close();
        }

        private void onPopupClosed(object sender, ToolStripDropDownClosedEventArgs e)
        {         
            popupClosed();
        }

        /// <summary>
        /// Every way of closing ends up here. When the panel reports Cancelled, the refocus is
        /// skipped, but the finally block still clears PopupOpened, records the close time for the
        /// click debounce and raises PopupClosed. Focusing this control hands focus on to the inner
        /// picker through OnGotFocus.
        /// </summary>
        private void popupClosed()
        {
            try
            {               
                if (this.calendarPopupPanel.Cancelled)
                    return;                

                this.Focus();
                
            }            
            finally
            {
                this.PopupOpened = false;
                this.popupClosedTime = DateTime.Now;                
                if (this.PopupClosed != null)
                    PopupClosed(this, EventArgs.Empty);
            }
        }

        
        /// <summary>
        /// Only asks the drop-down to close. PopupOpened is cleared later by popupClosed, when the
        /// Closed event fires.
        /// </summary>
        private void closePopup()
        {
            if (!this.PopupOpened)
                return;

            if (this.calendarDropPopup != null)
                this.calendarDropPopup.Close();
        }

        #endregion     
    }
}
