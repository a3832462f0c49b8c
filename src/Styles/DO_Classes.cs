/*
 * Style objects for themed WinForms controls. Each style keeps one Appearance per control state,
 * and its getters fall back one level to the parent StyleSet's Default entry for the same state
 * when a value is unset: a null font, Color.Empty, or a border width of -1. GetFont also scales
 * the chosen font through CachedFonts whenever the requested dpi differs from BaseDPI. CachedFonts
 * holds scaled fonts in a static map keyed by scale factor, then family, original size and style.
 * Derived styles add sizes, paddings and sprites, and some hide inherited states behind shadowing
 * properties.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ObroVik.AddIns.Common;
using System.ComponentModel;
using Newtonsoft.Json;

namespace ObroVik.AddIns.Styles {

#region BaseStyle
  /// <summary>
  /// Every Appearance is created up front, so the getters can read state values without null
  /// checks. A null Parent turns off fallback entirely.
  /// </summary>
  [ComVisible(false)]
  public class BaseStyle {
    #region JsonIgnore fields
    /// <summary>
    /// Excluded from JSON and the property grid. The getters read its Default member when a state
    /// value is unset.
    /// </summary>
    [JsonIgnore]
    [Browsable(false)]
    public StyleSet Parent { get; set; }
    /// <summary>
    /// Callback that supplies controls for previewing. In this code it is only stored, and it is
    /// excluded from JSON and the designer.
    /// </summary>
    [JsonIgnore]
    [Browsable(false)]
    public Func<List<Control>> GetPreviewControlsFunc { get; set; }
    #endregion
    [Category("Appearance")]
    [Description("Control is in normal state")]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [EditorBrowsable(EditorBrowsableState.Always)]
    public Appearance Normal { get; set; } = new Appearance();
    [Category("Appearance")]
    [Description("Mouse is over control")]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [EditorBrowsable(EditorBrowsableState.Always)]
    public Appearance Hover { get; set; } = new Appearance();
    [Category("Appearance")]
    [Description("Mouse or keyboard is pressed on the control")]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [EditorBrowsable(EditorBrowsableState.Always)]
    public Appearance Pressed { get; set; } = new Appearance();
    [Category("Appearance")]
    [Description("Control is disabled")]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [EditorBrowsable(EditorBrowsableState.Always)]
    public Appearance Disabled { get; set; } = new Appearance();

    #region Standard
    /// <summary>
    /// Leaves Parent null, so the getters return the raw state values with no fallback. It also
    /// gives Json.NET a parameterless constructor.
    /// </summary>
    public BaseStyle() {
    }

    public BaseStyle(StyleSet parent) {
      this.Parent = parent;
    }

    public BaseStyle(StyleSet parent, Func<List<Control>> previewMethod) {
      this.Parent = parent;
      this.GetPreviewControlsFunc = previewMethod;
    }
    #endregion Standard
    /// <summary>
    /// Picks the font of the requested state, falling back to the parent's Default font for that
    /// state only when the own font is null and a parent exists. The fallback font is returned even
    /// if it is also null.
    /// </summary>
    public Font GetFont(ControlState state, int dpi) {
      // Stays null for a state the switch does not cover. CachedFonts returns null for a null
      // font, so callers must handle null.
      Font result = null;
      switch (state) {
        case ControlState.Normal:
          if (this.Normal.Font == null && this.Parent != null)
            result = this.Parent.Default.Normal.Font;
          else
            result = this.Normal.Font;
          break;
        case ControlState.Disabled:
          if (this.Disabled.Font == null && this.Parent != null)
            result = this.Parent.Default.Disabled.Font;
          else
            result = this.Disabled.Font;
          break;
        case ControlState.Hover:
          if (this.Hover.Font == null && this.Parent != null)
            result = this.Parent.Default.Hover.Font;
          else
            result = this.Hover.Font;
          break;
        case ControlState.Pressed:
          if (this.Pressed.Font == null && this.Parent != null)
            result = this.Parent.Default.Pressed.Font;
          else
            result = this.Pressed.Font;
          break;
      }
      // At BaseDPI the style's own Font instance is returned unscaled. Otherwise it is scaled,
      // e.g. dpi 144 with BaseDPI 96 gives a factor of 1.5, and a 9pt font becomes 13.5pt after
      // rounding.
      if (dpi == CachedFonts.BaseDPI)
        return result;
      else
        return CachedFonts.GetFont(result, dpi);
    }

    /// <summary>
    /// Same one-level fallback with Color.Empty as the unset marker. If the default is also Empty,
    /// Empty is returned, and unknown states return Empty too.
    /// </summary>
    public Color GetForeColor(ControlState state) {
      switch (state) {
        case ControlState.Normal:
          if (this.Normal.ForeColor == Color.Empty && this.Parent != null)
            return this.Parent.Default.Normal.ForeColor;
          return this.Normal.ForeColor;
        case ControlState.Disabled:
          if (this.Disabled.ForeColor == Color.Empty && this.Parent != null)
            return this.Parent.Default.Disabled.ForeColor;
          return this.Disabled.ForeColor;
        case ControlState.Hover:
          if (this.Hover.ForeColor == Color.Empty && this.Parent != null)
            return this.Parent.Default.Hover.ForeColor;
          return this.Hover.ForeColor;
        case ControlState.Pressed:
          if (this.Pressed.ForeColor == Color.Empty && this.Parent != null)
            return this.Parent.Default.Pressed.ForeColor;
          return this.Pressed.ForeColor;
        default:
          return Color.Empty;
      }
    }

    /// <summary>
    /// Same fallback pattern as GetForeColor, applied to the per-state BackColor.
    /// </summary>
    public Color GetBackColor(ControlState state) {

      switch (state) {
        case ControlState.Normal:
          if (this.Normal.BackColor == Color.Empty && this.Parent != null)
            return this.Parent.Default.Normal.BackColor;
          return this.Normal.BackColor;

        case ControlState.Disabled:
          if (this.Disabled.BackColor == Color.Empty && this.Parent != null)
            return this.Parent.Default.Disabled.BackColor;
          return this.Disabled.BackColor;

        case ControlState.Hover:
          if (this.Hover.BackColor == Color.Empty && this.Parent != null)
            return this.Parent.Default.Hover.BackColor;
          return this.Hover.BackColor;

        case ControlState.Pressed:
          if (this.Pressed.BackColor == Color.Empty && this.Parent != null)
            return this.Parent.Default.Pressed.BackColor;
          return this.Pressed.BackColor;
      }

      return Color.Empty;
    }

    /// <summary>
    /// Same fallback pattern, applied to BorderColor.
    /// </summary>
    public Color GetBorderColor(ControlState state) {

      switch (state) {
        case ControlState.Normal:
          if (this.Normal.BorderColor == Color.Empty && this.Parent != null)
            return this.Parent.Default.Normal.BorderColor;
          return this.Normal.BorderColor;
        case ControlState.Disabled:
          if (this.Disabled.BorderColor == Color.Empty && this.Parent != null)
            return this.Parent.Default.Disabled.BorderColor;
          return this.Disabled.BorderColor;
        case ControlState.Hover:
          if (this.Hover.BorderColor == Color.Empty && this.Parent != null)
            return this.Parent.Default.Hover.BorderColor;
          return this.Hover.BorderColor;
        case ControlState.Pressed:
          if (this.Pressed.BorderColor == Color.Empty && this.Parent != null)
            return this.Parent.Default.Pressed.BorderColor;
          return this.Pressed.BorderColor;
      }
      return Color.Empty;
    }

    /// <summary>
    /// Same fallback pattern, applied to FocusColor.
    /// </summary>
    public Color GetFocusColor(ControlState state) {
            switch (state) {
                case ControlState.Normal:
                    if (this.Normal.FocusColor == Color.Empty && this.Parent != null)
                        return this.Parent.Default.Normal.FocusColor;
                    return this.Normal.FocusColor;
                case ControlState.Disabled:
                    if (this.Disabled.FocusColor == Color.Empty && this.Parent != null)
                        return this.Parent.Default.Disabled.FocusColor;
                    return this.Disabled.FocusColor;
                case ControlState.Hover:
                    if (this.Hover.FocusColor == Color.Empty && this.Parent != null)
                        return this.Parent.Default.Hover.FocusColor;
                    return this.Hover.FocusColor;
                case ControlState.Pressed:
                    if (this.Pressed.FocusColor == Color.Empty && this.Parent != null)
                        return this.Parent.Default.Pressed.FocusColor;
                    return this.Pressed.FocusColor;
            }
            return Color.Empty;
        }

    /// <summary>
    /// Here -1 marks an unset width, so 0 is a real value meaning no border and never falls back. A
    /// state outside the switch yields -1.
    /// </summary>
    public int GetBorderWidth(ControlState state) {
      switch (state) {
        case ControlState.Normal:
          if (this.Normal.BorderWidth == -1 && this.Parent != null)
            return this.Parent.Default.Normal.BorderWidth;
          return this.Normal.BorderWidth;
        case ControlState.Disabled:
          if (this.Disabled.BorderWidth == -1 && this.Parent != null)
            return this.Parent.Default.Disabled.BorderWidth;
          return this.Disabled.BorderWidth;
        case ControlState.Hover:
          if (this.Hover.BorderWidth == -1 && this.Parent != null)
            return this.Parent.Default.Hover.BorderWidth;
          return this.Hover.BorderWidth;
        case ControlState.Pressed:
          if (this.Pressed.BorderWidth == -1 && this.Parent != null)
            return this.Parent.Default.Pressed.BorderWidth;
          return this.Pressed.BorderWidth;
      }
      return -1;
    }
  }
#endregion
#region Borders
  /// <summary>
  /// Class, containing Boolean properties - visibility of borders for Normal, Hover and Pressed control states.
  /// </summary>
  [ComVisible(false)]
  public class BordersSet {
    /// <summary>
    /// Flags without a suffix serve Normal and every state other than Hover and Pressed, including
    /// Disabled. All flags start false, so no side is drawn until one is set.
    /// </summary>
    [Description("Show top border")]
    public bool TopBorder { get; set; } = false;
    [Description("Show left border")]
    public bool LeftBorder { get; set; } = false;
    [Description("Show right border")]
    public bool RightBorder { get; set; } = false;
    [Description("Show bottom border")]
    public bool BottomBorder { get; set; } = false;
    [Description("Show top border")]
    public bool TopBorderHover { get; set; } = false;
    [Description("Show left border")]
    public bool LeftBorderHover { get; set; } = false;
    [Description("Show right border")]
    public bool RightBorderHover { get; set; } = false;
    [Description("Show bottom border")]
    public bool BottomBorderHover { get; set; } = false;
    [Description("Show top border")]
    public bool TopBorderPressed { get; set; } = false;
    [Description("Show left border")]
    public bool LeftBorderPressed { get; set; } = false;
    [Description("Show right border")]
    public bool RightBorderPressed { get; set; } = false;
    [Description("Show bottom border")]
    public bool BottomBorderPressed { get; set; } = false;

    public BordersSet() { }

    /// <summary>
    /// Get the visibility of the top border
    /// </summary>
    public bool ShowTopBorder(ControlState state) {
      // Only Hover and Pressed have their own flags; any other state reads TopBorder.
      if (state == ControlState.Hover)
        return this.TopBorderHover;
      else if (state == ControlState.Pressed)
        return this.TopBorderPressed;
      else
        return TopBorder;
    }
    /// <summary>
    /// Get the visibility of the right border
    /// </summary>
    public bool ShowRightBorder(ControlState state) {
      if (state == ControlState.Hover)
        return this.RightBorderHover;
      else if (state == ControlState.Pressed)
        return this.RightBorderPressed;
      else
        return RightBorder;
    }
    /// <summary>
    /// Get the visibility of the bottom border
    /// </summary>
    public bool ShowBottomBorder(ControlState state) {
      if (state == ControlState.Hover)
        return this.BottomBorderHover;
      else if (state == ControlState.Pressed)
        return this.BottomBorderPressed;
      else
        return BottomBorder;
    }
    /// <summary>
    /// Get the visibility of the left border
    /// </summary>
    public bool ShowLeftBorder(ControlState state) {
      if (state == ControlState.Hover)
        return this.LeftBorderHover;
      else if (state == ControlState.Pressed)
        return this.LeftBorderPressed;
      else
        return LeftBorder;
    }
  }
#endregion


#region ButtonStyle
  /// <summary>
  /// Adds layout values on top of the four inherited appearances; it has no getters of its own.
  /// </summary>
  [ComVisible(false)]
  public class ButtonStyle : BaseStyle {

    /// <summary>
    /// new Size() is 0 by 0, and new Padding() is zero on all sides.
    /// </summary>
    [Category("Size")]
    [Description("Default button size")]
    public Size DefaultSize { get; set; } = new Size();
    [Category("Size")]
    [Description("Text paddings")]
    public Padding TextPaddings { get; set; } = new Padding();
    [Category("Size")]
    [Description("Image paddings")]
    public Padding ImagePaddings { get; set; } = new Padding();
    [Category("Size")]
    [Description("Arrow paddings")]
    public Padding ArrowPaddings { get; set; } = new Padding();

    /// <summary>
    /// The parent goes to the base constructor, then the preview callback is stored.
    /// </summary>
    public ButtonStyle(StyleSet parent, Func<List<Control>> previewMethod) : base(parent) {
      this.Parent = parent;
      this.GetPreviewControlsFunc = previewMethod;
    }
  }
#endregion ButtonStyle
#region Cached Fonts
  /// <summary>
  /// Process-wide static cache of DPI-scaled fonts.
  /// </summary>
  [ComVisible(false)]
  public static class CachedFonts {

    #region Private Fields
    /// <summary>
    /// -1 means the DPI has not been read yet.
    /// </summary>
    private static int baseDPI = -1;
    #endregion

    #region Public Fields
    /// <summary>
    /// Read lazily once from DPIUtils.DPI and truncated to int. Clear does not reset it, so the
    /// first value read is kept.
    /// </summary>
    public static int BaseDPI {
      get {
        if (baseDPI == -1)
          baseDPI = (int)DPIUtils.DPI;
        return baseDPI;
      }
    }

    /// <summary>
    /// Maps a scale factor to the fonts created for it; it stays null until the first cache miss.
    /// Keys compare by exact float equality.
    /// </summary>
    public static Dictionary<float, List<CachedFont>> Fonts = null;
    #endregion

    #region Public Methods

    /// <summary>
    /// Drops the whole map by reference. The cached Font objects are not disposed here.
    /// </summary>
    public static void Clear() {
      Fonts = null;
    }

    public static Font GetFont(Font font, int dpi) {
      // Float division, e.g. 120 / 96 = 1.25.
      float scaleFactor = (float)dpi / BaseDPI;
      return GetFontWithScale(font, scaleFactor, dpi);
    }

    /// <summary>
    /// returns the value rounded to the nearest value of multiple 0.25 or 0.75 font size is a multiple of 0.25 or 0.75 for compatibility with GDI +
    /// </summary>
    public static float GetRoundedFontSize(float size, int dpi) {
      float result = size;
      // Rounding step and threshold depend on BaseDPI, not the dpi argument. BaseDPI strictly
      // between 160 and 180 uses 0.25 steps rounding up from a 0.2 remainder; any other BaseDPI
      // uses 0.75 steps rounding up from 0.5.
      if (BaseDPI > 160 && BaseDPI < 180) {
        // The int cast floors a positive size to a whole number of steps: 10.48 / 0.25 = 41.92,
        // which becomes 41, giving 10.25.
        result = (int)(size / 0.25f) * 0.25f;
        // A size below one step floors to zero, and both branches then return 0.75 as the minimum.
        if (result == 0.0)
          return 0.75f;
        // For 10.48 the remainder 0.23 is at least 0.2, so the result becomes 10.5. For 10.3 the
        // remainder is 0.05, so it stays 10.25.
        if ((size - result) >= 0.2f)
          result = result + 0.25f;
      } else {
        // 10.3 / 0.75 = 13.73, which floors to 13, giving 9.75.
        result = (int)(size / 0.75f) * 0.75f;
        if (result == 0.0)
          return 0.75f;
        // For 10.3 the remainder 0.55 reaches 0.5, so the result becomes 10.5. For 10.0 the
        // remainder 0.25 keeps it at 9.75.
        if ((size - result) >= 0.5f)
          result = result + 0.75f;
      }
      return result;
    }

    /// <summary>
    /// Returns the scaled font from cache if no - create his copy with a font size, rounded to the nearest multiple of value 0.25 or 0.75, depends on DPI
    /// </summary>
    public static Font GetFontWithScale(Font font, float scaleFactor, int dpi) {
      // Looks in the cache first and creates the scaled font only on a miss.
      CachedFont cachedFont = null;
      List<CachedFont> scaledFonts = null;
      // An exception during lookup is only traced; execution continues and creates a new entry.
      try {
        // A null font returns null before anything is cached.
        if (font == null)
          return null;
        if (Fonts != null && Fonts.ContainsKey(scaleFactor))
          scaledFonts = Fonts[scaleFactor];
        if (scaledFonts != null)
          foreach (CachedFont f in scaledFonts) {
            // The match key is family name, unscaled original size and style. The same font at
            // another scale factor lives in that factor's own list.
            if ((f.Font.FontFamily.Name == font.FontFamily.Name)
              && (f.OriginalSize == font.Size) && (f.Font.Style == font.Style)) {
              cachedFont = f;
              break;
            }
          }
      } catch (Exception ex) {
        Trace.WriteLine(String.Format("Ixnenex GetFontWithScale(scaleFactor={0} dpi={1}) error: {2}", scaleFactor, dpi, ex.Message));
      }
      // On a miss, the scaled font gets the rounded size. It is stored with the unscaled size so
      // later lookups of the same source font match it.
      if (cachedFont == null) {
        cachedFont = new CachedFont();
        cachedFont.OriginalSize = font.Size;
        cachedFont.Font = new Font(font.FontFamily, GetRoundedFontSize(font.Size * scaleFactor, dpi), font.Style);
        if (scaledFonts == null)
          scaledFonts = new List<CachedFont>();
        scaledFonts.Add(cachedFont);
        if (Fonts == null)
          Fonts = new Dictionary<float, List<CachedFont>>();
        // Needed when the list was just created; for an existing list it stores the same reference
        // again.
        Fonts[scaleFactor] = scaledFonts;
      }
      // All callers asking for the same key share this Font instance, which stays referenced by
      // the cache until Clear.
      return cachedFont.Font;
    }
    #endregion
  }

  /// <summary>
  /// Pairs a scaled Font with the pre-scaling size that serves as part of its cache key.
  /// </summary>
  public class CachedFont {

    #region Public Properties
    public Font Font { get; set; }
    public float OriginalSize { get; set; }
    #endregion

    #region Public Constructors
    public CachedFont() {
      this.Font = null;
      this.OriginalSize = 0f;
    }

    /// <summary>
    /// this() sets the empty defaults first; both are then overwritten with the arguments.
    /// </summary>
    public CachedFont(Font font, float originalSize) : this () {
      this.Font = font;
      this.OriginalSize = originalSize;
    }
    #endregion

  }
#endregion Cached Fonts

  #region CheckBoxStyle
  /// <summary>
  /// Check box style with no pressed appearance, plus paddings and a glyph sprite.
  /// </summary>
  [ComVisible(false)]
  public class CheckBoxStyle : BaseStyle {

    #region Hide Pressed and paddings at designtime
    /// <summary>
    /// Shadows the inherited Pressed. Obsolete with error set makes any compile-time use through a
    /// CheckBoxStyle reference fail. BaseStyle's getters still read the inherited Pressed, which
    /// stays initialized, while this property is separate storage that stays null.
    /// </summary>
    [JsonIgnore]
    [Browsable(false)]
    [Bindable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Obsolete("Do not use", true)]
    new public Appearance Pressed { get; set; }

    [Category("Size")]
    [Description("Text paddings")]
    public Padding TextPaddings { get; set; } = new Padding();
    [Category("Size")]
    [Description("Checkbox glyph paddings")]
    public Padding GlyphPaddings { get; set; } = new Padding();
    #endregion
    /// <summary>
    /// Created non-null so the property grid can expand it at once.
    /// </summary>
    [Category("Sprite")]
    [Description("Checkbox glyph")]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [EditorBrowsable(EditorBrowsableState.Always)]
    public SpriteSet GlyphSprite { get; set; } = new SpriteSet();

    public CheckBoxStyle(StyleSet parent, Func<List<Control>> previewMethod) : base(parent) {
      this.Parent = parent;
      this.GetPreviewControlsFunc = previewMethod;
    }
  }
  #endregion CheckBoxStyle

  #region ComboBoxItemStyle
  /// <summary>
  /// Combo box item style without a pressed appearance.
  /// </summary>
  [ComVisible(false)]
  public class ComboBoxItemStyle : BaseStyle {
    #region Hide Pressed and paddings at designtime
    /// <summary>
    /// Shadows the inherited Pressed the same way as in CheckBoxStyle. The base getters keep using
    /// the inherited object.
    /// </summary>
    [JsonIgnore]
    [Browsable(false)]
    [Bindable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Obsolete("Do not use", true)]
    new public Appearance Pressed { get; set; }

    [Category("Size")]
    [Description("Text paddings")]
    public Padding TextPaddings { get; set; } = new Padding();
    #endregion
    /// <summary>
    /// Starts at 24 rather than 0, unlike the other size values here.
    /// </summary>
    [Category("Size")]
    [Description("Combobox item height")]
    public int ItemHeight { get; set; } = 24;

    public ComboBoxItemStyle(StyleSet parent, Func<List<Control>> previewMethod) : base(parent) {
      this.Parent = parent;
      this.GetPreviewControlsFunc = previewMethod;
    }
  }
  #endregion ComboBoxItemStyle

  #region ContextMenuGroupStyle
  /// <summary>
  /// Menu group style where only Normal remains visible. Disabled, Hover and Pressed are shadowed,
  /// so code typed as this class cannot use them.
  /// </summary>
  [ComVisible(false)]
  public class ContextMenuGroupStyle : BaseStyle {
    #region Hide but unused
    [JsonIgnore]
    [Browsable(false)]
    [Bindable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Obsolete("Do not use", true)]
    new public Appearance Disabled { get; set; }
    [JsonIgnore]
    [Browsable(false)]
    [Bindable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Obsolete("Do not use", true)]
    new public Appearance Hover { get; set; }
    [JsonIgnore]
    [Browsable(false)]
    [Bindable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Obsolete("Do not use", true)]
    new public Appearance Pressed { get; set; }
    #endregion

    /// <summary>
    /// DefaultValue(0) matches the initializer, so the designer treats 0 as the unchanged value.
    /// </summary>
    [Category("Size")]
    [Description("Separator Height")]
    [DefaultValue(0)]
    public int DefaultHeight { get; set; } = 0;

    [Category("Size")]
    [Description("Line paddings")]
    public Padding LinePaddings { get; set; } = new Padding();

    /// <summary>
    /// Starts as Color.Empty. No getter in this code applies a parent fallback to it.
    /// </summary>
    [Category("Color")]
    [Description("Color for separator line")]
    [DefaultValue("")]
    public Color LineColor { get; set; } = Color.Empty;

    /// <summary>
    /// Starts at 1, unlike DefaultHeight, which starts at 0.
    /// </summary>
    [Category("Size")]
    [Description("Line height")]
    public int LineHeight { get; set; } = 1;

    [Category("Size")]
    [Description("Text paddings")]
    public Padding TextPaddings { get; set; } = new Padding();

    [Category("Size")]
    [Description("Container paddings")]
    public Padding ContainerPaddings { get; set; } = new Padding();

    public ContextMenuGroupStyle(StyleSet parent, Func<List<Control>> previewMethod) : base(parent) {
      this.Parent = parent;
      this.GetPreviewControlsFunc = previewMethod;
    }
  }
  #endregion ContextMenuGroupStyle

  #region ContextMenuItemStyle
  /// <summary>
  /// Menu item style that keeps all four inherited states and adds paddings, two glyph sprites and
  /// shortcut text settings.
  /// </summary>
  [ComVisible(false)]
  public class ContextMenuItemStyle : BaseStyle {
    [Category("Size")]
    [Description("Item Height")]
    [DefaultValue(0)]
    public int DefaultHeight { get; set; } = 0;
    [Category("Size")]
    [Description("Container paddings")]
    public Padding ContainerPaddings { get; set; } = new Padding();
    [Category("Size")]
    [Description("Text paddings")]
    public Padding TextPaddings { get; set; } = new Padding();
    [Category("Size")]
    [Description("Image paddings")]
    public Padding ImagePaddings { get; set; } = new Padding();
    [Category("Sprite")]
    [Description("Check glyph sprite")]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [EditorBrowsable(EditorBrowsableState.Always)]
    public SpriteSet CheckGlyphSprite { get; set; } = new SpriteSet();
    [Category("Sprite")]
    [Description("Menu glyph sprite")]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [EditorBrowsable(EditorBrowsableState.Always)]
    public SpriteSet MenuGlyphSprite { get; set; } = new SpriteSet();

    /// <summary>
    /// Null by default. Unlike the per-state fonts, this code applies no parent fallback or DPI
    /// scaling to it.
    /// </summary>
    [Category("Font")]
    [Description("Font for shortcut text")]
    [DefaultValue(null)]
    public Font ShortcutFont { get; set; } = null;
    /// <summary>
    /// Color.Empty by default, with no fallback in this code.
    /// </summary>
    [Category("Font")]
    [Description("Color for shortcut text")]
    [DefaultValue("")]
    public Color ShortcutForeColor { get; set; } = Color.Empty;

    public ContextMenuItemStyle(StyleSet parent, Func<List<Control>> previewMethod) : base(parent) {
      this.Parent = parent;
      this.GetPreviewControlsFunc = previewMethod;
    }
  }
  #endregion ContextMenuItemStyle

  #region ContextMenuSeparatorStyle
  /// <summary>
  /// Separator style that, like the group style, leaves only Normal usable and adds line geometry
  /// and color.
  /// </summary>
  [ComVisible(false)]
  public class ContextMenuSeparatorStyle : BaseStyle {
    #region Hide but unused
    /// <summary>
    /// Shadowed states are hidden from JSON, the property grid and the code editor. Compile-time
    /// use through this type is an error.
    /// </summary>
    [JsonIgnore]
    [Browsable(false)]
    [Bindable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Obsolete("Do not use", true)]
    new public Appearance Disabled { get; set; }
    [JsonIgnore]
    [Browsable(false)]
    [Bindable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Obsolete("Do not use", true)]
    new public Appearance Hover { get; set; }
    [JsonIgnore]
    [Browsable(false)]
    [Bindable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Obsolete("Do not use", true)]
    new public Appearance Pressed { get; set; }
    #endregion

    [Category("Size")]
    [Description("Line paddings")]
    public Padding LinePaddings { get; set; } = new Padding();

    [Category("Size")]
    [Description("Separator Height")]
    [DefaultValue(0)]
    public int DefaultHeight { get; set; } = 0;

    [Category("Color")]
    [Description("Color for separator line")]
    [DefaultValue("")]
    public Color LineColor { get; set; } = Color.Empty;

    /// <summary>
    /// The line thickness starts at 1 while DefaultHeight starts at 0.
    /// </summary>
    [Category("Size")]
    [Description("Line height")]
    public int LineHeight { get; set; } = 1;

    /// <summary>
    /// The parent goes to the base constructor, then the preview callback is stored.
    /// </summary>
    public ContextMenuSeparatorStyle(StyleSet parent, Func<List<Control>> previewMethod) : base(parent) {
      this.Parent = parent;
      this.GetPreviewControlsFunc = previewMethod;
    }
  }
  #endregion ContextMenuSeparatorStyle
}
