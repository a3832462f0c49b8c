/*
 * A WinForms control that paints a color swatch inside a styled text-box frame, with a drop button
 * on the right, and opens a ToolStripDropDown hosting a ColorPickerPopup to choose a new color.
 * Clicking the control, clicking the button, or pressing Space or Down opens the popup. The
 * popup's ColorSelected event writes back through the Color property, which repaints and raises
 * ColorChanged. The drop-down and its panel are built on the first open and reused after that. The
 * popupOpened flag mirrors the button's pressed state and is cleared when the drop-down closes.
 */
namespace ObroVik.AddIns.ObdelixControls {
  #region Using directives

  using System;
  using System.Drawing;
  using System.Windows.Forms;
  using System.ComponentModel;
  using System.ComponentModel.Design;
  using ObroVik.AddIns.Common;
  using ObroVik.AddIns.Styles;
  using System.Drawing.Drawing2D;

  #endregion
  public class ColorPicker : Control
  {
    #region Fields
    /// <summary>
    /// A value of -1 means no DPI has been set, so the DPI getter falls back to DPIUtils.DPI.
    /// </summary>
    private int dpi = -1;
    private float dpiFactor = 1;

    private Color color = Color.Magenta;
    #endregion

    #region Events
    /// <summary>
    /// Occurs when currently selected color changes
    /// </summary>
    [Category("Custom")]
    public event EventHandler ColorChanged = null;
    #endregion

    #region Designer Support
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public int DPI {
      get { return dpi == -1 ? Convert.ToInt32(DPIUtils.DPI) : dpi; }
      set {
        if (dpi == value) return;
        dpi = value;
        Invalidate();
      }
    }
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public float DPIFactor {
      get { return dpiFactor; }
      set {
        if (dpiFactor == value) return;
        dpiFactor = value;
        Invalidate();
      }
    }

    /// <summary>
    /// Gets or sets current color
    /// </summary>
    public Color Color {
      get { return color; }
      set {
        // System.Drawing Color equality also compares named state, so changing Color.Red to
        // Color.FromArgb(255, 0, 0) counts as a change and still raises the event.
        if (color == value) return;

        color = value;
        Invalidate();
        // The event fires after Invalidate, so handlers see the new value already stored.
        if(ColorChanged != null)
          ColorChanged(this, EventArgs.Empty);
      }
    }

    /// <summary>
    /// Provided for design-time support only
    /// </summary>
    public string RGBString {
      get {
        // For the initial magenta this yields "255, 0, 255"; the setter discards whatever the
        // designer writes back.
        if (color.IsEmpty)
          return string.Empty;
        else
          return string.Format("{0}, {1}, {2}", color.R, color.G, color.B);
      }
      set {}
    }

    #region Obsoletes
    private bool _ownerIsTaskPane = false;
    [DefaultValue(false)]
    [Category("Custom")]
    public bool OwnerIsTaskPane {
      get { return _ownerIsTaskPane; }
      set { _ownerIsTaskPane = value; }
    }
    #endregion

    /// <summary>
    /// Gets or sets this control's background color.
    /// Deprecated. Ignored
    /// </summary>
    public override Color BackColor {
      // Reading returns the current style's back color for the present state, so a value passed to
      // the setter is never read back here.
      get { return currentStyle.GetBackColor(getState()); }
      set { base.BackColor = value; }
    }

    private TextBoxStyle textBoxStyle = new TextBoxStyle(StyleSet.Instance, null);
    [Category("Custom")]
    [Description("Style")]
    [TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
    [EditorBrowsable(EditorBrowsableState.Always)]
    public TextBoxStyle Style {
      get { return textBoxStyle; }
      set {
        textBoxStyle = value;
        Invalidate();
      }
    }

    private bool useDefaultStyle = true;
    [Category("Custom")]
    [Description("Use default style")]
    public bool UseDefaultStyle {
      get { return useDefaultStyle; }
      set {
        useDefaultStyle = value;
        Invalidate();
      }
    }

    /// <summary>
    /// Painting and layout read the style through this property: the shared StyleSet text-box style
    /// while UseDefaultStyle is true, otherwise the Style field.
    /// </summary>
    private ObroVik.AddIns.Styles.TextBoxStyle currentStyle {
      get {
        return UseDefaultStyle ? StyleSet.Instance.TextBox : Style;
      }
    }


    #endregion
    #region Private members

    private Button dropButton = null;

    private bool raiseRectChanged = true;
    private ColorPickerPopup popupPanel = null;
    private System.Windows.Forms.ToolStripDropDown popup = null;

    private bool _popupOpened = false;
    /// <summary>
    /// Assigning the same value is a no-op; otherwise the drop button's Pressed state follows the
    /// flag.
    /// </summary>
    private bool popupOpened {
      get { return _popupOpened; }
      set {
        if (_popupOpened == value) return;
        _popupOpened = value;

        if (dropButton != null)
          dropButton.Pressed = value;
      }
    }
    #endregion

    #region Constructor
    /// <summary>
    /// Creates new instance of ColorPicker
    /// </summary>
    public ColorPicker()
      : base() {
      // The field initializer's style is replaced here by one built without the shared StyleSet;
      // it only affects painting once UseDefaultStyle is set to false.
      textBoxStyle = new TextBoxStyle(null, null);
      // Because dpi is still -1 here, the default size is scaled using DPIUtils.DPI.
      Size = new Size(this.GetDPISize(currentStyle.DefaultSize.Width, DPI), this.GetDPISize(currentStyle.DefaultSize.Height, DPI));


      SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer | ControlStyles.OptimizedDoubleBuffer, true);
      SetStyle(ControlStyles.Selectable, true);
      ResizeRedraw = true;

      initControls();

    }
    #endregion

    #region Protected methods

    /// <summary>
    /// Focus maps to the Hover state, so a focused picker is drawn with hover colors.
    /// </summary>
    private ControlState getState() {
      if (!Enabled)
        return ControlState.Disabled;

      else if (Focused)
        return ControlState.Hover;
      else
        return ControlState.Normal;
    }

    private void initControls() {
      // While the button is created and configured, its LocationChanged and SizeChanged handlers
      // must not re-run layout; layout is done once at the end instead.
      raiseRectChanged = false;
      try {
        SuspendLayout();

        ControlState state = getState();


        // The button is created only once; later calls, such as from OnEnabledChanged, only
        // refresh its sprite and layout.
        if (dropButton == null) {
          dropButton = new ObroVik.AddIns.ObdelixControls.Button();
          dropButton.MakeUnselectable();

          dropButton.ButtonType = ObdelixControls.ButtonType.ToolbarButton;

          dropButton.AutoSize = false;
          dropButton.Text = null;

          dropButton.LocationChanged += onRectChanged;
          dropButton.SizeChanged += onRectChanged;

          dropButton.Click += onDropDownArrowClick;

          Controls.Add(dropButton);
        }

        // A style with an empty arrow sprite falls back to the shared default style's arrow.
        dropButton.ImageSprite = !currentStyle.ArrowSprite.IsEmpty ? currentStyle.ArrowSprite : StyleSet.Instance.Default.ArrowSprite;
        dropButton.Visible = true;

      }
      finally {
        raiseRectChanged = true;
        ResumeLayout();
      }

      setControlsSizes();
    }

    private void setControlsSizes() {
      raiseRectChanged = false;
      try {
        int offsetH = 0;

        int borderWidth = currentStyle.GetBorderWidth(ControlState.Normal);
        // The button is square and fills the height inside the border: with Height 24 and border 1
        // it is 22x22.
        Size controlSize = new Size(Height - borderWidth * 2, Height - borderWidth * 2);

        if (dropButton != null && dropButton.Visible) {
          dropButton.AutoSize = false;
          dropButton.Size = controlSize;

          // offsetH is 0 here, so the button sits one border width in from the right edge: with
          // Width 100 that gives x = 100 - 22 - 1 = 77, y = 1.
          dropButton.Location = new Point(Width - dropButton.Width - (offsetH == 0 ? borderWidth : offsetH), borderWidth);
          offsetH += dropButton.Width;
        }
      }
      finally {
        raiseRectChanged = true;
      }
    }

    /// <summary>
    /// This is suppressed while raiseRectChanged is false, so moving the button inside
    /// setControlsSizes does not re-enter it.
    /// </summary>
    private void onRectChanged(object sender, EventArgs e) {
      if (raiseRectChanged)
        setControlsSizes();
    }

    /// <summary>
    /// The button toggles the popup: it opens it when closed and closes it when open.
    /// </summary>
    private void onDropDownArrowClick(object sender, EventArgs e) {
      if (!popupOpened)
        showPopup();
      else
        ClosePopup();
    }

    protected override void OnPaint(PaintEventArgs e) {

      // Drawing background of this control (to to simulate transparency of the control)
      Rectangle contentRect = DisplayRectangle;

      // A transparent parent color is painted as white.
      Color parentBgColor = Utils.GetParentBackColor(this);
      if (parentBgColor == System.Drawing.Color.Transparent)
        parentBgColor = Color.White;

      SolidBrush parentBrush = new SolidBrush(parentBgColor);
      e.Graphics.FillRectangle(parentBrush, contentRect);
      parentBrush.Dispose();
      parentBrush = null;

      // Drawing border and background of text box with appropriate style
      contentRect = new Rectangle(contentRect.X + Padding.Left, contentRect.Y + Padding.Top, contentRect.Width - Padding.Left - Padding.Right, contentRect.Height - Padding.Top - Padding.Bottom);

      ControlState state = getState();

      Color bgColor = currentStyle.GetBackColor(state);
      if (!Utils.IsEmptyColor(bgColor)) {
        parentBrush = new SolidBrush(bgColor);
        e.Graphics.FillRectangle(parentBrush, contentRect);
        parentBrush.Dispose();
        parentBrush = null;
      }

      int borderWidth = currentStyle.GetBorderWidth(state);

      if (borderWidth > 0) {
        Color borderColor = currentStyle.GetBorderColor(state);

        if (!Utils.IsEmptyColor(borderColor)) {
          Pen borderPen = new Pen(borderColor, borderWidth);
          // DrawRectangle covers one pixel past Width and Height, so shrinking by borderWidth
          // keeps the right and bottom edges inside contentRect.
          e.Graphics.DrawRectangle(borderPen, new Rectangle(contentRect.X, contentRect.Y, contentRect.Width - borderWidth, contentRect.Height - borderWidth));
          borderPen.Dispose();
          borderPen = null;
        }
      }

      // The swatch is inset by twice the border and leaves room for the button: a 100x24 area with
      // border 1 and a 22-wide button gives (2, 2, 74, 20). This relies on dropButton existing,
      // which the constructor ensures.
      Rectangle colorRect = new Rectangle(  contentRect.X + borderWidth * 2,
                                            contentRect.Y + borderWidth * 2,
                                            contentRect.Width - borderWidth * 4 - dropButton.Width,
                                            contentRect.Height - borderWidth * 4);

      SolidBrush colorBrush = new SolidBrush(Color);
      e.Graphics.FillRectangle(colorBrush, colorRect);
      colorBrush.Dispose();

      if (Focused) {
        // The dotted focus rectangle is inset 4 pixels and also stops short of the button.
        int focusMargin = 4;
        Pen focusPen = new Pen(currentStyle.GetFocusColor(state));
        focusPen.DashStyle = DashStyle.Dot;
        e.Graphics.DrawRectangle(focusPen, new Rectangle(contentRect.X + focusMargin, 
                                                         contentRect.Y + focusMargin, 
                                                         contentRect.Width - focusMargin * 2 - 1 - dropButton.Width, 
                                                         contentRect.Height - focusMargin * 2 - 1));
        focusPen.Dispose();
        focusPen = null;
      }
    }

    protected override void OnEnabledChanged(EventArgs e) {
      base.OnEnabledChanged(e);

      // Disabling clears the open flag, which also releases the button's pressed look;
      // initControls then refreshes the sprite and layout.
      if (!Enabled)
        popupOpened = false;

      initControls();
    }

    protected override void OnClick(EventArgs e) {
      base.OnClick(e);

      // A click anywhere on the control opens the popup.
      showPopup();
    }

    protected override bool ProcessCmdKey(ref Message msg, Keys keyData) {
      // While the popup is open, Left, Right and Up are consumed so they do not move focus away.
      if ((keyData == Keys.Left || keyData == Keys.Right || keyData == Keys.Up) && popupOpened)
        return true;

      // Space and Down open the popup if it is closed, and are consumed either way.
      if (keyData == Keys.Space || keyData == Keys.Down) {
        if (!popupOpened)
          showPopup();
        return true;
      }

      return base.ProcessCmdKey(ref msg, keyData);
    }

    protected override void OnEnter(EventArgs e) {
      base.OnEnter(e);

      // Repainting on enter and leave adds or removes the focus rectangle and switches state
      // colors.
      Invalidate();
    }

    protected override void OnLeave(EventArgs e) {
      base.OnLeave(e);

      Invalidate();
    }

    protected override void OnSizeChanged(EventArgs e) {
      base.OnSizeChanged(e);

      setControlsSizes();
    }

    protected override void OnVisibleChanged(EventArgs e) {
      base.OnVisibleChanged(e);

      setControlsSizes();
    }
    #endregion

    #region Public methods
    /// <summary>
    /// Closing raises the drop-down's Closed event, and onPopupClosed then clears the open flag.
    /// </summary>
    public void ClosePopup() {
      if (popup == null)
        return;

      popup.Close();
    }

    private void showPopup() {
      // The flag is set first so the button shows as pressed before the drop-down appears.
      popupOpened = true;

      // The panel, drop-down and host are created once; later opens reuse them.
      if (popup == null) {
        popupPanel = new ColorPickerPopup();
        popupPanel.Font = Font;
        popupPanel.ParentPicker = this;
        popupPanel.MoreColorsClicked += new EventHandler(onPopupMoreColorsClicked);
        popupPanel.ColorSelected += new EventHandler(onPopupColorSelected);

        popup = new ToolStripDropDown();
        popup.Closed += new ToolStripDropDownClosedEventHandler(onPopupClosed);
        popup.Margin = Padding.Empty;
        popup.Padding = Padding.Empty;
        popup.DropShadowEnabled = true;

        ToolStripControlHost host = new ToolStripControlHost(popupPanel);
        host.Margin = Padding.Empty;
        host.Padding = Padding.Empty;
        host.AutoSize = false;
        // The host is sized to the panel once, at creation.
        host.Size = popupPanel.Size;

        popup.Items.Add(host);
      }

      // Font, DPI and factor are pushed on every open, so changes made since the last open reach
      // the panel.
      popupPanel.Font = CachedFonts.GetFont( Font, DPI );
      popupPanel.DPI = DPI;
      popupPanel.DPIFactor = DPIFactor;

      // Seeding the panel with the current color lets it start from the picker's value.
      popupPanel.CurrentColor = Color;

      // The drop-down opens directly below the control, aligned with its left edge.
      popup.Show(this, new Point(0, Height));
      popupPanel.Focus();
    }

    private void onPopupColorSelected(object sender, EventArgs e) {
      if (popupPanel == null)
        return;

      // Assigning through the property repaints the control and raises ColorChanged only when the
      // color differs.
      Color = popupPanel.CurrentColor;
    }

    private void onPopupMoreColorsClicked(object sender, EventArgs e) {

    }

    private void onPopupClosed(object sender, ToolStripDropDownClosedEventArgs e) {
      // Returning focus keeps keyboard handling on the picker after the drop-down closes.
      popupOpened = false;
      Focus();
    }
    #endregion
  }
}
