using ObroVik.AddIns.Common;
using ObroVik.AddIns.Legacy;
using ObroVik.AddIns.Styles;
using ObroVik.NativeMethods;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Collections;

namespace ObroVik.AddIns.ObdelixControls
{
	/// <summary>
    /// Represents Microsoft Office Combo Box within AddIn Window.
	/// </summary>
	/// <remarks>
    /// <para><b>ComboBox</b> - Represents Microsoft Office Combo Box within AddInWindow. The <b>ComboBox</b> class is used to display a dropdown list.
    /// The list entries are held in the <b>Items</b> property.</para>
	/// </remarks>
	[
		System.Runtime.InteropServices.ComVisible(false)
    ]
    public class ComboBox : System.Windows.Forms.Control
	{
		/// <summary></summary>
		[Category("Custom")]
		public event EventHandler ValueChanged;
		/// <summary></summary>
		[Category("Custom")]
		public event EventHandler SelectedIndexChanged;
		/// <summary></summary>
		[Category("Custom")]
		public event TextChangingEventHandler TextChanging;
		/// <summary></summary>
		[Category("Custom")]
		public event ValueChangingEventHandler ValueChanging;
		/// <summary></summary>
		[Category("Custom")]
		public event EventHandler PopupClosed;
		/// <summary></summary>
		[Category("Custom")]
        public event FitlerItemsEventHandler FilterItem;
		/// <summary></summary>
		[Category("Custom")]
		public event GetImageEventHandler GetImage;

		PictureBox pictureBox = null;
		InnerTextBox innerTextBox = null;
		Label selectedTextLabel = null;
		Label selectedTextDescriptionLabel = null;
		Button dropButton = null;
        ToolStripDropDown dropPopup = null;
		TextBoxPopupPanel popupPanel = null;
		ToolStripControlHost popupHost = null;
		bool popupClosing = false;
		Label placeholderLabel = null;
		bool raiseRectChanged = true;
		bool raiseTextChanged = true;
		string oldText = null;
		object oldValue = null;
		bool parseSymbolsWhenTextChanged = true;
		DateTime popupClosedTime = DateTime.MinValue;
		Size minTextSize = Size.Empty;
		bool heightFixed = false;
		string oldTextToRestore = null;
		CustomHook mouseHook = null;
		/// <summary> If True - the OldTextToRestore is not changed.</summary>
		public bool DontChangeOldTextToRestore = false;

		const int WM_LBUTTONDOWN = 0x0201;
		const int WM_RBUTTONDOWN = 0x0204;
		const int WM_MBUTTONDOWN = 0x0207;
		const int WM_NCLBUTTONDOWN = 0xA1;
		const int WM_NCRBUTTONDOWN = 0xA4;
		const int WM_NCMBUTTONDOWN = 0xA7;

        int dpi = -1;
        float dpiFactor = 1;
		ObroVik.AddIns.Styles.TextBoxStyle textBoxStyle = new ObroVik.AddIns.Styles.TextBoxStyle(StyleSet.Instance, null);
		bool autoComplete = false;
		bool useDefaultStyle = true;
		bool isDropDown = false;
		bool showImages = false;
		bool showDescription = false;
		int descriptionWidthPercent = 65;
		TextBoxErrorMode errorMode = TextBoxErrorMode.None;
		bool autoResetErrorMode = true;
		string placeholder = null;
		bool allowOnlyNumbers = false;
		ExtendedList<Button> buttons = new ExtendedList<Button>();
		bool showDropButton = true;
		List<object> items = new List<object>();
		int maxPopupItemsCount = 10;
		object _value = null;
		bool ignoreCaseBehaviour = true;
		bool popupOpened = false;
		bool allowPopupWhenTextChanged = true;
		bool isSymbolsTyping = false;
		List<string> symbols = null;

		#region public props
		/// <summary>
		/// Gets or sets the DPI used to scale the control.
		/// </summary>
		[
			Browsable(false),
			DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public int DPI
		{
			get
			{
				// -1 means no DPI was set, and the system DPI is used.
				if (dpi == -1)
					return Convert.ToInt32(DPIUtils.DPI);
				return dpi;
			}
			set
			{
				if (dpi == value)
					return;
                dpi = value;
                innerTextBox.MinimumSize = Size.Empty;
                initControls();
				Invalidate();
			}
		}

		/// <summary>
		/// Gets or sets the DPI scale factor of the control.
		/// </summary>
		[
			Browsable(false),
			DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public float DPIFactor
		{
			get
			{
				return dpiFactor;
			}
			set
			{
				if (dpiFactor == value)
					return;
				dpiFactor = value;
				initControls();
				Invalidate();
			}
		}
		#endregion

		#region private & protected props
        TextBoxStyle currentStyle
        {
			get
			{
                if (ErrorMode == TextBoxErrorMode.Error)
                    return StyleSet.Instance.TextBoxError;
                else if (UseDefaultStyle)
                    return StyleSet.Instance.TextBox;
                else
                    return Style;
            }
        }

		/// <summary>
		/// Gets a value indicating whether the specified control scales its child controls when the scaling factor of the <see cref="P:System.Windows.Forms.ContainerControl.AutoScaleFactor" /> property changes.
		/// </summary>
		protected override bool ScaleChildren { get { return false; } }

		/// <summary>
		/// Gets a value indicating whether the control has input focus.
		/// </summary>
		/// <returns>true if the control has focus; otherwise, false.</returns>
		public bool IsFocused
		{
			get
			{
				if (innerTextBox != null && innerTextBox.Focused)
					return true;
				return base.Focused;
			}
		}
		#endregion

		#region public
		/// <summary>
		/// Default constructor.
		/// </summary>
		public ComboBox()
		{
			buttons.ListChanged += onButtonsListChanged;

			textBoxStyle = new ObroVik.AddIns.Styles.TextBoxStyle(null, null);
			Size = new Size(this.GetDPISize(currentStyle.DefaultSize.Width, DPI), this.GetDPISize(currentStyle.DefaultSize.Height, DPI));
			
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer | ControlStyles.OptimizedDoubleBuffer, true);
            // The inner text box takes focus instead. IsDropDown makes the control selectable
            // because the text box is then hidden.
            SetStyle(ControlStyles.Selectable, false);
			this.ResizeRedraw = true;

			initControls();
		}
		#region override
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// The global hook is removed before the control is torn down.
			unsetMouseHook();

			base.Dispose(disposing);
		}
		#endregion

		/// <summary>
		/// Selects all text within the combo box.
		/// </summary>
		public void SelectAll()
		{
			if (innerTextBox != null)
				innerTextBox.SelectAll();
		}
		/// <summary>
		/// Selects text within the combo box.
		/// </summary>
		/// <param name="start">A 32-bit signed integer that represents the position of the first character in the current text selection within the text box.</param>
		/// <param name="length">A 32-bit signed integer that represents the number of characters to be selected.</param>
		public void Select(int start, int length)
		{
			if (innerTextBox == null)
				return;
			innerTextBox.Select(start, length);
		}

		private void setMouseHook()
		{
			if(mouseHook == null)
			{
				mouseHook = new CustomHook(7);
				mouseHook.OnCallback += onMouseHookCallback;
			}
		}
		/// <summary>
		/// The popup is shown with AutoClose off, so this hook closes it instead. Any button press,
		/// client or non-client, that lands outside both the popup and this control closes it. The
		/// popup's position is subtracted because m.pt is in screen coordinates. It always returns
		/// 0 and never sets handled, so the click still reaches its target.
		/// </summary>
		private int onMouseHookCallback(IntPtr wParam, IntPtr lParam, ref bool handled)
		{
			if (dropPopup != null && dropPopup.Visible && !dropPopup.AutoClose)
			{
				var code = wParam.ToInt64();
				if (code == WM_LBUTTONDOWN ||
				code == WM_RBUTTONDOWN ||
				code == WM_MBUTTONDOWN ||
				code == WM_NCLBUTTONDOWN ||
				code == WM_NCRBUTTONDOWN ||
				code == WM_NCMBUTTONDOWN)
				{
					WinAPI.MOUSEHOOKSTRUCT m = (WinAPI.MOUSEHOOKSTRUCT)Marshal.PtrToStructure(lParam, typeof(WinAPI.MOUSEHOOKSTRUCT));
					var pt = new Point(m.pt.X - dropPopup.Left, m.pt.Y - dropPopup.Top);
					if (!dropPopup.ClientRectangle.Contains(pt))
					{
						pt = this.PointToClient(m.pt);
						if (!this.ClientRectangle.Contains(pt))
							closePopup();
					}
				}
			}
			return 0;
		}
		private void unsetMouseHook()
		{
			if (mouseHook != null)
			{
				mouseHook.Dispose();
				mouseHook = null;
			}
		}
		#endregion

		#region private
		/// <summary>
		/// Child controls are created once and restyled on every call. `color` falls back to the
		/// parent's back color when the style gives none, and the labels reuse it so they blend
		/// with the text box.
		/// </summary>
		private void initControls()
		{
			raiseRectChanged = false;
            try
            {
                SuspendLayout();

                ControlState state = getState();

				#region init inner text box
				if (innerTextBox == null)
				{
					innerTextBox = new InnerTextBox();
					innerTextBox.ContextMenuStrip = new TextBoxContextMenu(innerTextBox);
					innerTextBox.ContextMenu = null; // Mono's TextBox has a menu of its own that wins over ContextMenuStrip

					innerTextBox.GotFocus += onInnerTextBoxGotFocus;
					innerTextBox.LostFocus += onInnerTextBoxLostFocus;
					innerTextBox.TextChanged += onInnerTextBoxTextChanged;
					innerTextBox.KeyPress += onInnerTextBoxKeyPress;
					innerTextBox.KeyDown += onInnerTextBoxKeyDown;
					innerTextBox.KeyUp += onInnerTextBoxKeyUp;
					innerTextBox.PreviewKeyDown += onInnerTextBoxPreviewKeyDown;
					innerTextBox.LocationChanged += onRectChanged;
					innerTextBox.SizeChanged += onRectChanged;
					innerTextBox.KeyMessage += onInnerTextBoxProcessKey;

					Controls.Add(innerTextBox);
				}
				innerTextBox.Visible = !IsDropDown;
				innerTextBox.BorderStyle = BorderStyle.None;
				innerTextBox.Font = currentStyle.GetFont(state, DPI);
				innerTextBox.ForeColor = currentStyle.GetForeColor(state);
                Color color = currentStyle.GetBackColor(state);
                if (Utils.IsEmptyColor(color))
                    color = Utils.GetParentBackColor(innerTextBox);
                innerTextBox.BackColor = color;
                #endregion

				if (ShowImages)
				{
					if (pictureBox == null)
					{
						pictureBox = new PictureBox();
						pictureBox.SizeMode = PictureBoxSizeMode.CenterImage;

						Controls.Add(pictureBox);
					}

					updateImage();
				}
				else
				{
					if (pictureBox != null)
					{
						pictureBox.Dispose();
						pictureBox = null;
					}
				}

				if (placeholderLabel == null)
				{
					placeholderLabel = new Label();
					placeholderLabel.MouseDown += onMouseDown;
					placeholderLabel.LabelType = LabelType.None;

					Controls.Add(placeholderLabel);
				}
				placeholderLabel.Cursor = innerTextBox.Visible ? Cursors.IBeam : Cursors.Default;
                placeholderLabel.Style.Normal.Font = currentStyle.GetFont(state, (int)DPIUtils.DPI);
                placeholderLabel.Style.Normal.BackColor = color;
                placeholderLabel.Style.Normal.ForeColor = currentStyle.PlaceholderForeColor;

                if (selectedTextLabel == null)
				{
					selectedTextLabel = new Label();
					selectedTextLabel.MouseDown += onMouseDown;
					selectedTextLabel.LabelType = LabelType.None;
					selectedTextLabel.IsTextBoxLayout = true;

					Controls.Add(selectedTextLabel);
				}

                selectedTextLabel.DPI = DPI;
                selectedTextLabel.DPIFactor = DPIFactor;
                selectedTextLabel.Visible = IsDropDown;
                selectedTextLabel.Style.Normal.Font = currentStyle.GetFont(state, (int)DPIUtils.DPI);
                selectedTextLabel.Style.Normal.BackColor = color;
                selectedTextLabel.Style.Normal.ForeColor = innerTextBox.ForeColor;
                selectedTextLabel.Style.Disabled.Font = currentStyle.GetFont(state, (int)DPIUtils.DPI);
                selectedTextLabel.Style.Disabled.BackColor = color;
                selectedTextLabel.Style.Disabled.ForeColor = innerTextBox.ForeColor;
                selectedTextLabel.Invalidate();

				if (ShowDescription)
				{
					if (selectedTextDescriptionLabel == null)
					{
						selectedTextDescriptionLabel = new Label();
						selectedTextDescriptionLabel.MouseDown += onMouseDown;
						selectedTextDescriptionLabel.LabelType = LabelType.None;
						selectedTextDescriptionLabel.IsTextBoxLayout = true;

						this.Controls.Add(selectedTextDescriptionLabel);
					}

                    selectedTextDescriptionLabel.Style.Normal.Font = currentStyle.GetFont(state, (int)DPIUtils.DPI);
                    selectedTextDescriptionLabel.Style.Normal.BackColor = color;
                    selectedTextDescriptionLabel.Style.Normal.ForeColor = currentStyle.PlaceholderForeColor;
                }
				if (selectedTextDescriptionLabel != null)
					selectedTextDescriptionLabel.Visible = ShowDescription;

				if (dropButton == null)
				{
					dropButton = new Button();
					dropButton.MakeUnselectable();
					dropButton.ButtonType = ButtonType.ToolbarButton;
					dropButton.AutoSize = false;
					dropButton.Text = null;
					dropButton.LocationChanged += onRectChanged;
					dropButton.SizeChanged += onRectChanged;
					dropButton.MouseDown += onDropDownArrowMouseDown;
					dropButton.KeyDown += onDropDownArrowKeyDown;

					Controls.Add(dropButton);
				}

				dropButton.ImageSprite = currentStyle.ArrowSprite.IsEmpty ? StyleSet.Instance.Default.ArrowSprite : currentStyle.ArrowSprite;
				dropButton.Visible = ShowDropButton;
				dropButton.DPI = DPI;
				dropButton.DPIFactor = DPIFactor;

				updatePlaceholder();
            }
            finally
            {
                raiseRectChanged = true;
                ResumeLayout();
            }

            setControlsSizes();
		}

		/// <summary>
		/// Every Button child is removed, including the drop button, and the list is built first
		/// because Controls cannot change while it is enumerated. The drop button is added back
		/// first, then Buttons in order.
		/// </summary>
		private void initButtons()
		{
            try
            {

                SuspendLayout();

                List<Control> buttons = new List<Control>();
                foreach (Control button in Controls)
                    if (button is Button)
                        buttons.Add(button);
                foreach (Control button in buttons)
                    Controls.Remove(button);

                if (dropButton != null)                
                    Controls.Add(dropButton);                

                if (Buttons == null)
                    return;
                foreach (Button button in Buttons)                
                    Controls.Add(button);

                setControlsSizes();
            }
            finally
            {
                ResumeLayout();
            }
        }
		private void updateImage()
		{
			if(pictureBox != null)
				pictureBox.Image = getSelectedItemImage();
		}

		/// <summary>
		/// A single-line TextBox sizes its height from the font. Multiline is switched on so
		/// MinimumSize can take effect, then switched back. "Ajgi" is measured to include both
		/// ascenders and descenders, and the 2 adds a pixel above and below. This runs at most
		/// once, and only once the control is visible and parented.
		/// </summary>
		private void fixHeight()
		{
			if (heightFixed)
				return;
			if (innerTextBox.Multiline)
				return;
			if (!this.Visible)
				return;
			if (this.Parent == null)
				return;
			
			try
			{
				innerTextBox.Multiline = true;
				if (minTextSize.IsEmpty)
					minTextSize = Utils.MeasureText("Ajgi", innerTextBox.Font);
				innerTextBox.MinimumSize = new Size(0, minTextSize.Height + 2);
				innerTextBox.Multiline = false;
				heightFixed = true;
			}
			catch (Exception) { }
		}

		private Image GetItemImage(object item)
		{
			if (GetImage != null)
			{
				var e = new GetImageEventArgs(item);
				GetImage(this, e);

				return e.Image;
			}
			else
				return null;
		}

		/// <summary>
		/// The flag stops the LocationChanged and SizeChanged events raised below from re-entering
		/// this method through onRectChanged.
		/// </summary>
		private void setControlsSizes()
		{
			raiseRectChanged = false;
			try
			{
				if (innerTextBox == null)
					return;
				var borderWidth = currentStyle.GetBorderWidth(ControlState.Normal);
				var imageWidth = ShowImages ? DPIUtils.GetDPISize(24, DPI) : 0;
				if (pictureBox != null && imageWidth > 0)
				{
					pictureBox.Size = new Size(Padding.Left + imageWidth, Height - borderWidth * 2);
					pictureBox.Location = new Point(Padding.Left + borderWidth * 2, Padding.Top + borderWidth);
				}
				int sum = 0;
				Size buttonSize = new Size(Height - borderWidth * 2, Height - borderWidth * 2);
				if (dropButton.Visible)
				{
					dropButton.AutoSize = false;
					dropButton.Size = buttonSize;
					dropButton.Location = new Point(Width - dropButton.Width - (sum == 0 ? borderWidth : sum), borderWidth);
					sum += dropButton.Width;
				}
				// Buttons are placed right to left from the last one. `sum` holds the width
				// already used, so the last button sits next to the drop button, or at the right
				// border when the drop button is hidden.
				if (Buttons != null)
				{
					for (int i = Buttons.Count - 1; i >= 0; i--)
					{
						Button b = Buttons[i];
						b.ButtonType = ButtonType.ToolbarButton;
						b.AutoSize = false;
						Size s = b.GetPreferredSize(Size.Empty);
						b.Size = new Size(s.Width, buttonSize.Height);
						b.Location = new Point(Width - b.Width - (sum == 0 ? borderWidth : sum), borderWidth);

						sum += b.Width;

						b.BringToFront();
					}
				}

				// Below 120 DPI the text box sits one pixel lower than centred. Example: Height 24
				// and a text box of 16 gives Y = 4 + 1 = 5.
				int offset = -1;
				if (DPI >= 120)
					offset = 0;
				innerTextBox.Location = new Point(Padding.Left + imageWidth + currentStyle.TextPaddings.Left, (Height - innerTextBox.Height) / 2 - offset);
				innerTextBox.Width = Width - innerTextBox.Left - currentStyle.TextPaddings.Right - sum;
				
				if (ShowDescription)
				{
					// The description takes the right-hand share of the text area. Example: a
					// width of 200 at 65 percent gives a label 130 wide starting 70 in.
					int width = Convert.ToInt32(innerTextBox.Width / 100F * DescriptionWidthPercent);
					selectedTextDescriptionLabel.Location = new Point(innerTextBox.Location.X + (innerTextBox.Width - width), innerTextBox.Location.Y);
					selectedTextDescriptionLabel.Size = new Size(width, innerTextBox.Height);
					selectedTextDescriptionLabel.BringToFront();
				}

				selectedTextLabel.Location = new Point(innerTextBox.Location.X, innerTextBox.Location.Y);
				if (ShowDescription)
					selectedTextLabel.Size = new Size(innerTextBox.Width - selectedTextDescriptionLabel.Width, innerTextBox.Height);
				else
					selectedTextLabel.Size = innerTextBox.Size;
				selectedTextLabel.BringToFront();

				placeholderLabel.Location = new Point(innerTextBox.Location.X, innerTextBox.Location.Y);
				placeholderLabel.Size = innerTextBox.Size;
				placeholderLabel.BringToFront();
			}
			finally
			{
				raiseRectChanged = true;
			}
		}

		private void updatePlaceholder()
		{
			Invalidate();
			if (placeholderLabel != null)
			{
				placeholderLabel.Visible = !String.IsNullOrEmpty(Placeholder) && String.IsNullOrEmpty(innerTextBox.Text) && !innerTextBox.Focused && Enabled;
			}
		}

		private Image getSelectedItemImage()
		{
			if (ShowImages && Items != null)
			{
				var idx = SelectedIndex;
				if (idx >= 0 && idx < Items.Count)
					return GetItemImage(Items[idx]);
			}
			return null;
		}

		private void doSelectedIndexChanged()
		{
			updateImage();

			if (SelectedIndexChanged != null)
				SelectedIndexChanged(this, EventArgs.Empty);
		}
		private void doValueChanged()
		{
			if (ValueChanged != null)
				ValueChanged(this, EventArgs.Empty);
		}
		/// <summary>
		/// Focus on the control or the text box, or an open popup, all use the Hover look.
		/// </summary>
		private ControlState getState()
		{
			if (!Enabled)
				return ControlState.Disabled;
			else if (Focused)
				return ControlState.Hover;
			else if (innerTextBox != null && innerTextBox.Focused)
				return ControlState.Hover;
			else if (PopupOpened)
				return ControlState.Hover;
			return ControlState.Normal;
		}

		/// <summary>
		/// Focus counts as still inside while it is on this control, the text box, the popup or the
		/// popup's grid.
		/// </summary>
		private bool isFocusLeave()
		{
			if (Focused)
				return false;
			if (innerTextBox != null && innerTextBox.Focused)
				return false;
			if (dropPopup != null && dropPopup.Focused)
				return false;
			if (popupPanel != null && (popupPanel.Focused || popupPanel.IsGridFocused))
				return false;
			return true;
		}

		private string getSelectedItemStr()
		{
			if (_value == null)
				return String.Empty;
			return _value.ToString();
		}

		/// <summary>
		/// Builds the quoted, comma-separated form that getSymbolsFromStr reads back. Example: a
		/// and b give "a","b".
		/// </summary>
		private string getSymbolsStr()
		{
			var symbols = String.Empty;
			if (Symbols == null)
				Symbols = new List<string>();
			foreach (var symbol in Symbols)
			{
				var toStr = String.Format("\"{0}\"", symbol);
				symbols += String.IsNullOrEmpty(symbols) ? toStr : "," + toStr;
			}

			return symbols;
		}

		/// <summary>
		/// Splits text of the form "a","b" back into symbols. A piece closes only at a comma that
		/// follows exactly two quote characters, so a comma inside quotes stays in the symbol.
		/// Example: "a","b" gives the pieces "a", and "b", which become a and b once the quotes and
		/// the trailing "\"," are stripped. Empty or null text gives an empty list.
		/// </summary>
		private List<string> getSymbolsFromStr(string text)
		{
			var symbols = new List<string>();
			if (String.IsNullOrEmpty(text))
				return symbols;
			var symbolsList = new List<string>();
			var symbol = String.Empty;
			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];
				symbol += c.ToString();
				int count = symbol.Count(x => x == '"');
				if (count == 2 && symbol.Contains(",") && symbol.EndsWith(","))
				{
					symbolsList.Add(symbol);
					symbol = String.Empty;
				}
			}
			if (!String.IsNullOrEmpty(symbol))
				symbolsList.Add(symbol);
			foreach (var s in symbolsList)
			{
				var parsed = s.Trim();
				if (parsed.StartsWith("\"") && parsed.Length > 1)
					parsed = parsed.Substring(1);
				if (parsed.EndsWith("\"") && parsed.Length > 1)
					parsed = parsed.Substring(0, parsed.Length - 1);
				else if (parsed.EndsWith("\",") && parsed.Length > 1)
					parsed = parsed.Substring(0, parsed.Length - 2);
				symbols.Add(parsed);
			}
			return symbols;
		}

		/// <summary>
		/// Steps one item without wrapping. From no selection (-1), "next" selects item 0 and
		/// "previous" does nothing. The events are raised here because the SelectedIndex setter
		/// does not raise them.
		/// </summary>
		private void changeValue(bool next)
		{
			if (!HasItems)
				return;

			var idx = SelectedIndex;

			if (idx <= 0 && !next)
				return;
			if (idx == Items.Count - 1 && next)
				return;
			if (next)
				idx++;
			else
				idx--;

			SelectedIndex = idx;
			doSelectedIndexChanged();
			doValueChanged();
			if (!IsDropDown)
				innerTextBox.SelectAll();
		}

		/// <summary>
		/// Maps a caret position in the symbol text to an index in Symbols. It finds the next "\","
		/// separator at or after the position and reads the single character three places later,
		/// which is the first character of the next quoted symbol. The result is that symbol's
		/// index minus one. Example: text "a","b","c" with the caret at 5 finds the separator at 6,
		/// reads "c" at 9 and returns 1, the index of "b".
		/// </summary>
		private int getSymbolIndex(int after)
		{
			try
			{
				if (Symbols == null)
					return 0;
				if (after == 0)
					return 0;
				var text = innerTextBox.Text;
				if (after >= text.Length)
					return Symbols.Count - 1;
				var index = text.IndexOf("\",", after);
				if (index == -1)
					return Symbols.Count - 1;
				if (index + 3 >= text.Length)
				{
					return Symbols.Count - 1;
				}
				// Only one character is read, so only single-character symbols are found here.
				// Anything else falls through to Symbols.Count - 1, as do a caret at the end, a
				// missing separator and any exception.
				var symbol = text.Substring(index + 3, 1);
				var symIdx = Symbols.IndexOf(symbol);
				if (symIdx == -1)
					return Symbols.Count - 1;
				else
				{
					symIdx--;
					if (symIdx < 0)
						return 0;
					else
						return symIdx;
				}
			}
			catch
			{
				return Symbols.Count - 1;
			}
		}
		#endregion
		#region internal

		/// <summary>
		/// Returns the object's public Description property as text. Null, strings and objects
		/// without such a property give an empty string.
		/// </summary>
		internal string TryGetDescription(object val)
		{
			var description = String.Empty;
			if (val == null)
				return description;
			else if (val is string)
				return description;
			else
			{
				try
				{
					object result = val.GetType().InvokeMember("Description",
						 BindingFlags.GetProperty,
						 null,
						 val,
						 null);
					if (result != null)
						description = result.ToString();
				}
				catch (Exception) { }
				return description;
			}
		}

		internal Color GetPlaceholderForeColor()
		{
			return currentStyle.PlaceholderForeColor;
		}

		#endregion

		#region tooltip
		/// <summary>
		/// Sets the tooltip with a title for the control and its inner text box.
		/// </summary>
		/// <param name="title">The tooltip title.</param>
		/// <param name="text">The tooltip text.</param>
		public void SetTooltip(string title, string text)
		{
			Utils.SetTooltip(this, title, text);
			if (innerTextBox != null)
				Utils.SetTooltip(innerTextBox, title, text);
		}

		/// <summary>
		/// Sets the tooltip for the control and its inner text box.
		/// </summary>
		/// <param name="text">The tooltip text.</param>
		public void SetTooltip(string text)
		{
			Utils.SetTooltip(this, text);
			if (innerTextBox != null)
				Utils.SetTooltip(innerTextBox, text);
		}
		#endregion

		#region event handlers

		void onRectChanged(object sender, EventArgs e)
		{
			if (raiseRectChanged)
				setControlsSizes();
		}

		void onButtonsListChanged(object sender, EventArgs e)
		{
			initButtons();
		}

		void onMouseDown(object sender, MouseEventArgs e)
		{
			if (allowDropDown && IsDropDown)
			{
				doPopup();
			}
			else
			{
				if (innerTextBox == null)
					return;
				innerTextBox.Focus();
			}
		}

		void onClick(object sender, EventArgs e)
		{
			if (allowDropDown && IsDropDown)
			{
			}
			else 
			{
				if (innerTextBox == null)
					return;
				innerTextBox.Focus();
			}
		}

		void onDropDownArrowKeyDown(object sender, KeyEventArgs e)
		{
			// Space always opens the popup from the drop button, while Enter needs items.
			if ((HasItems && e.KeyCode == Keys.Return) || e.KeyCode == Keys.Space)
			{
				e.Handled = true;
				doPopup();
			}
		}
		void onDropDownArrowMouseDown(object sender, MouseEventArgs e)
		{
			doPopup();
		}

		void doPopup()
		{
			if (IsDropDown)
				Focus();

			// Presses that arrive within 100 ms of the popup closing are ignored. Otherwise the
			// same press that closed the popup would reopen it at once.
			if ((DateTime.Now - popupClosedTime).TotalMilliseconds <= 100)
				return;
			if (!PopupOpened)
				OpenPopup();
			else
				closePopup();
		}
		
		void onInnerTextBoxPreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
		{
			OnPreviewKeyDown(e);
			// Escape with the popup closed brings back the text saved on focus, on Enter or after
			// a popup selection. If none was saved, the text is cleared.
			if (e.KeyCode == Keys.Escape)
			{
				if (!PopupOpened)
				{
					if (String.IsNullOrEmpty(oldTextToRestore))
						Text = String.Empty;
					else
					{
						Text = oldTextToRestore;
						innerTextBox.SelectAll();
					}
				}
					
			}
			else if (e.KeyCode == Keys.Return)
			{
				oldTextToRestore = Text;
			}
		}
		void onInnerTextBoxKeyPress(object sender, KeyPressEventArgs e)
		{
			#region allow to type the numbers only
			if (AllowOnlyNumbers)
			{
				// Only the current culture's decimal separator is allowed besides digits and
				// control keys, and it can appear only once in the text.
				char decSep = Convert.ToChar(System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
				if (!char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar) && e.KeyChar != decSep)
					e.Handled = true;
				// only allow one decimal point
				if (e.KeyChar == decSep && (sender as TextBox).Text != null && (sender as TextBox).Text.IndexOf(decSep) > -1)
					e.Handled = true;
			}
			#endregion

			#region symbols
			// In symbols mode the key never reaches the text box. Selected symbols are removed,
			// the typed character is appended unless it is already present, and the text is
			// rebuilt through Symbols. A newly added symbol moves the caret to the end, since
			// Int32.MaxValue is clamped to the text length.
			if (IsSymbolsTyping)
			{
				var start = getSymbolIndex(innerTextBox.SelectionStart);
				var end = getSymbolIndex(innerTextBox.SelectionStart + innerTextBox.SelectionLength);
				var selectionStart = innerTextBox.SelectionStart;
				var symbols = Symbols;
				if (symbols == null)
					symbols = new List<string>();
				if (char.IsSymbol(e.KeyChar) || char.IsLetterOrDigit(e.KeyChar) || char.IsPunctuation(e.KeyChar) || char.IsSeparator(e.KeyChar))
				{
					if (innerTextBox.SelectionLength >= 1)
					{
						if (start == end)
							symbols.RemoveAt(start == 0 ? 0 : start - 1);
						else
							symbols.RemoveRange(start, end - start + 1);
					}
					var symbol = e.KeyChar.ToString();
					if (!symbols.Contains(symbol))
					{
						symbols.Add(symbol);
						selectionStart = Int32.MaxValue;
					}
				}
				Symbols = symbols;
				e.Handled = true;
				if (selectionStart > innerTextBox.Text.Length)
					selectionStart = innerTextBox.Text.Length;
				SelectionStart = selectionStart;
			}
			#endregion

			OnKeyPress(e);
		}

		void onInnerTextBoxTextChanged(object sender, EventArgs e)
		{
			// Setting Text inside this handler raises TextChanged again. The flag turns those
			// nested calls into no-ops while the text is restored or replaced.
			if (!raiseTextChanged)
				return;

			if (AutoResetErrorMode && ErrorMode != TextBoxErrorMode.None)
				ErrorMode = TextBoxErrorMode.None;

			var args = new TextChangingEventArgs(oldText, Text);
			if (TextChanging != null)
				TextChanging(this, args);
			try
			{
				raiseTextChanged = false;
				// A cancelled change puts back the previous text and the caret and selection the
				// user had.
				if (args.Cancel)
				{
					var ss = innerTextBox.SelectionStart;
					var sl = innerTextBox.SelectionLength;
					Text = oldText;
					innerTextBox.SelectionStart = ss;
					innerTextBox.SelectionLength = sl;
					return;
				}
				if(args.NewText != Text)
					Text = args.NewText;
				oldText = Text;
			}
			finally
			{
				raiseTextChanged = true;
			}
			updatePlaceholder();

			try
			{
                if (!popupClosing && (allowPopupWhenTextChanged || popupOpened) && allowDropDown)
                {
                    var value = Text;
                    if (String.IsNullOrEmpty(value))
                    {
                        closePopup();
                        return;
                    }
                    value = value.ToLower();
                    // Matches are grouped by the position where the typed text occurs and the keys
                    // are sorted. Items matching earlier in their text come first, and items with
                    // equal positions keep their order in Items. Example: typing "a" over "bat",
                    // "at", "cat" gives "at" (0), then "bat" and "cat" (1).
                    Dictionary<int, List<object>> filteredDictionary = new Dictionary<int, List<object>>();
                    foreach (object item in Items)
                    {
                        int idx = -1;
                        try
                        {
                            if (item == null)
                            {
                                continue;
                            }
                            // A FilterItem handler only accepts or rejects an item. Every accepted
                            // item gets key 0, so the popup keeps the Items order.
                            if (FilterItem != null)
                            {
                                FitlerItemEventArgs filterArgs = new FitlerItemEventArgs(item, value);
                                FilterItem(this, filterArgs);
                                if (!filterArgs.Cancel)
                                    idx = 0;
                            }
                            else
                            {
                                IComboBoxItem itemObject = item as IComboBoxItem;
                                string txt = itemObject != null ? itemObject.Text : item.ToString();
                                if (txt != null)
                                    idx = txt.ToLower().IndexOf(value);
                            }
                        }
                        catch (Exception) { }
                        if (idx != -1)
                        {
                            if (filteredDictionary.ContainsKey(idx))
                                filteredDictionary[idx].Add(item);
                            else
                                filteredDictionary.Add(idx, new List<object>() { item });
                        }
                    }
                    if (filteredDictionary.Count == 0)
                    {
                        closePopup();
                        return;
                    }
                    List<int> keysList = filteredDictionary.Keys.ToList();
                    keysList.Sort();
                    List<object> possibleItems = new List<object>();
                    foreach (int key in keysList)
                    {
                        possibleItems.AddRange(filteredDictionary[key]);
                    }
                    // Opening the popup can move focus back through OnGotFocus to the inner text
                    // box. This flag stops the got-focus handler from overwriting the text that
                    // Escape restores.
                    DontChangeOldTextToRestore = true;
                    OpenPopup(possibleItems);
                }
            }
            finally
            {
                // OnTextChanged runs in finally so subscribers see every change, including the
                // early returns when the text is emptied or nothing matches.
                OnTextChanged(e);
            }
		}

		void onInnerTextBoxLostFocus(object sender, EventArgs e)
		{
			updatePlaceholder();

            // The focus check is deferred so it runs after focus has settled. Focus passing into
            // the popup must not close it.
            BeginInvoke((MethodInvoker)delegate { if (dropPopup != null && dropPopup.Visible && !dropPopup.AutoClose && isFocusLeave()) closePopup(); });
            
        }


		void onInnerTextBoxGotFocus(object sender, EventArgs e)
		{
			updatePlaceholder();

			if (innerTextBox != null && String.IsNullOrEmpty(oldTextToRestore) && !DontChangeOldTextToRestore)
				oldTextToRestore = innerTextBox.Text;
			DontChangeOldTextToRestore = false;
		}

		void onInnerTextBoxKeyUp(object sender, KeyEventArgs e)
		{
            OnKeyUp(e);            
		}

		void onInnerTextBoxKeyDown(object sender, KeyEventArgs e)
		{
			OnKeyDown(e);
			
			#region del the symbol
			// Delete and Backspace remove whole symbols: the selected range, or the symbol at the
			// caret when nothing is selected. The key is always marked handled in this mode.
			if (IsSymbolsTyping)
			{
				if (e.KeyCode == Keys.Delete || e.KeyCode == Keys.Back)
				{
					var start = getSymbolIndex(innerTextBox.SelectionStart);
					var end = getSymbolIndex(innerTextBox.SelectionStart + innerTextBox.SelectionLength);
					var symbols = Symbols;
					if (symbols.Count > 0)
					{
						var selectionStart = innerTextBox.SelectionStart;
						if (symbols == null)
							symbols = new List<string>();
						if (innerTextBox.SelectionLength >= 1)
						{
							if (start == end)
								symbols.RemoveAt(start == 0 ? 0 : start - 1);
							else
								symbols.RemoveRange(start, end - start + 1);
						}
						else
							symbols.RemoveAt(start);
						Symbols = symbols;
						innerTextBox.SelectionStart = selectionStart < 0 ? 0 : (selectionStart > innerTextBox.Text.Length ? innerTextBox.Text.Length : selectionStart);
					}
					e.Handled = true;
				}
			}
			#endregion
		}

		private bool onInnerTextBoxProcessKey(ref Message m)
		{
			if (!IsDropDown && PopupOpened && popupPanel != null)
				return popupPanel.ProcessKey(ref m);
			return false;
		}

		#endregion
		#region override

		#region mouse
		/// <summary>
		/// Raises the <see cref="E:System.Windows.Forms.Control.MouseClick"/> event.
		/// </summary>
		/// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
		protected override void OnClick(EventArgs e)
		{
			base.OnClick(e);
			onClick(this, EventArgs.Empty);
		}

		/// <summary>
		/// Raises the <see cref="E:System.Windows.Forms.Control.MouseWheel"/> event and scrolls the opened popup list.
		/// </summary>
		/// <param name="e">A <see cref="T:System.Windows.Forms.MouseEventArgs"/> that contains the event data.</param>
		protected override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel(e);
			if (popupPanel != null && popupPanel.Visible)
				popupPanel.DoMouseWheel(e);
		}
		#endregion

		/// <summary>
		/// Raises the <see cref="E:System.Windows.Forms.Control.SizeChanged"/> event.
		/// </summary>
		/// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);

			setControlsSizes();
		}

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.Control.VisibleChanged"/> event.
        /// </summary>
        /// <param name="e">e</param>
		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);

			if (Visible)
				fixHeight();
			// Any visibility change closes an open popup.
			closePopup();

			setControlsSizes();
		}

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.Control.GotFocus"/> event.
        /// </summary>
        /// <param name="e">e</param>
		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			if (innerTextBox == null)
				return;
			// Focus is forwarded to the text box. initControls restyles for the Hover state.
			innerTextBox.Focus();
			Invalidate();
			initControls();
		}
		
        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.Control.LostFocus"/> event.
        /// </summary>
        /// <param name="e">e</param>
		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus(e);
			Invalidate();
			initControls();

            // Mono moves the focus on after this call: ask whether it left once it has arrived.
            BeginInvoke((MethodInvoker)delegate { if (dropPopup != null && dropPopup.Visible && !dropPopup.AutoClose && isFocusLeave()) closePopup(); });
		}

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.Control.EnabledChanged"/> event.
        /// </summary>
        /// <param name="e">e</param>
		protected override void OnEnabledChanged(EventArgs e)
		{
			base.OnEnabledChanged(e);
			initControls();
		}

		/// <summary>
		/// In drop-down mode a letter or digit is not typed. It opens the popup with the
		/// best-matching item preselected.
		/// </summary>
		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			#region ignore shortcuts
			if (allowDropDown && IsDropDown && AllowPopupWhenTextChanged)
			{
				if (char.IsLetterOrDigit(e.KeyChar))
				{
					e.Handled = true;
					openDropDown(e.KeyChar.ToString());
				}
			}
			#endregion
			base.OnKeyPress(e);
		}

		/// <summary>
		/// Pre-processes Windows messages.
		/// </summary>
		/// <param name="msg">The message to process.</param>
		/// <returns>
		/// True if the message was processed, otherwise false.
		/// </returns>
		public override bool PreProcessMessage(ref Message msg)
		{
			// In drop-down mode the open list gets keys first. The editable mode forwards them
			// from the text box through onInnerTextBoxProcessKey instead.
			bool result = false;

			if (IsDropDown && PopupOpened)
				result = popupPanel.ProcessKey(ref msg);

			return result || base.PreProcessMessage(ref msg);
		}

		/// <summary>
        /// Processes keyboard messages that are not handled by the preview message method and enable keyboard support while the dropdown list has the input focus.
		/// </summary>
		/// <param name="msg">A <see cref="T:System.Windows.Forms.Message" />, passed by reference, to process.</param>
		/// <param name="keyData">One of the <see cref="T:System.Windows.Forms.Keys" /> values that represents the key to process.</param>
		/// <returns>
		/// true if the key was processed by the control; otherwise, false.
		/// </returns>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			bool isAltPressed = WinAPI.IsKeyPressed(0x12);

			if (PopupOpened)
			{
				switch(keyData)
				{
					case Keys.Space:
						{
							if (IsDropDown)
							{
								popupPanel.MoveSelection();
								return true;
							}
							break;
						}
					case Keys.Left:
					case Keys.Up:
					case Keys.Right:
					case Keys.Down:
						{
							// In drop-down mode the arrows are swallowed here while the popup is
							// open. Navigation reaches the list through PreProcessMessage.
							if (IsDropDown)
								return true;
							break;
						}
					// Enter counts as cancelled when the list does not hold focus, so popupClosed
					// keeps the current value instead of taking the highlighted row. The key is
					// not consumed.
					case Keys.Return:
						{
							if (popupPanel != null)
								popupPanel.Cancelled = !popupPanel.Focused;
							closePopup();
							break;
						}
					case Keys.Escape:
						{
							closePopup();
							if (HasItems)
								return true;
							break;
						}
					default:
						break;
				}
			}
			else
			{
				switch(keyData)
				{
					case Keys.Space:
						{
							if (HasItems && IsDropDown)
							{
								OpenPopup();
								return true;
							}
							break;
						}
					case Keys.Down:
						{
							if (HasItems)
							{
								if (IsDropDown && isAltPressed)
									OpenPopup();
								else
									changeValue(true);
								return true;
							}
							break;
						}
					case Keys.Up:
						{
							if (HasItems)
							{
								changeValue(false);
								return true;
							}
							break;
						}
					// Keys.Back (0x08) | Keys.Space (0x20) equals 0x28, which is Keys.Down, so
					// this label matches Alt+Down. With items present it always opens the popup,
					// in both modes.
					case Keys.Back | Keys.Space | Keys.Alt: 
						{
							if (HasItems)
							{
								OpenPopup();
								return true;
							}
							break;
						}
					case Keys.Left:
					case Keys.Right:
						{
							if (HasItems && IsDropDown)
							{
								changeValue(keyData == Keys.Right);
								return true;
							}
							break;
						}
					case Keys.PageUp:
					case Keys.PageDown:
					case Keys.End:
					case Keys.Home:
						{
							break;
						}
					default:
						break;
				}
			}

			return base.ProcessCmdKey(ref msg, keyData);
		}

        /// <summary>
        /// Paints the background and the border of the control.
        /// </summary>
        /// <param name="e">e</param>
		protected override void OnPaint(PaintEventArgs e)
        {
			Rectangle rect = DisplayRectangle;

			var parentColor = Utils.GetParentBackColor(this);
			// A transparent parent would leave the unpainted corners undefined, so white is used.
			if (parentColor == Color.Transparent)
				parentColor = Color.White;
			Brush br = new SolidBrush(parentColor);
			e.Graphics.FillRectangle(br, rect);
			br.Dispose();
			br = null;

			rect = new Rectangle(rect.X + Padding.Left, rect.Y + Padding.Top, rect.Width - Padding.Left - Padding.Right, rect.Height - Padding.Top - Padding.Bottom);

            ControlState state = getState();
			Color color = currentStyle.GetBackColor(state);
            if (!Utils.IsEmptyColor(color))
			{
				br = new SolidBrush(color);
				e.Graphics.FillRectangle(br, rect);
				br.Dispose();
				br = null;
			}

            var borderWidth = currentStyle.GetBorderWidth(state);
            if (borderWidth > 0)
            {
                var borderColor = currentStyle.GetBorderColor(state);
                if (!Utils.IsEmptyColor(borderColor))
                {
                    Pen pen = new Pen(borderColor, borderWidth);
                    // The pen is centred on the outline, so width and height are reduced by the
                    // border width to keep the right and bottom edges inside the control.
                    e.Graphics.DrawRectangle(pen, new Rectangle(rect.X, rect.Y, rect.Width - borderWidth, rect.Height - borderWidth));
                    pen.Dispose();
                    pen = null;
                }
            }
        }
        #endregion

        #region popup panel

		/// <summary>
		/// Closes the popup.
		/// </summary>
		public void ClosePopup()
		{
			closePopup();
		}

		/// <summary>
		/// Opens the popup.
		/// </summary>
        public void OpenPopup()
		{
			OpenPopup(null);
		}
        /// <summary>
        /// Opens the popup.
        /// </summary>
        /// <param name="filteredItems">The filtered items for popup list</param>
        public void OpenPopup(List<object> filteredItems)
        {
            if (AutoResetErrorMode && ErrorMode != TextBoxErrorMode.None)
                ErrorMode = TextBoxErrorMode.None;
            openDropDown(filteredItems);
        }
		/// <summary>
		/// Prefers an item whose text starts with the character. Otherwise it takes the item with
		/// the earliest match, and the first one wins ties. Example: 'a' over "bat", "tab", "at"
		/// picks "at"; over "bat", "tab" it picks "bat".
		/// </summary>
		private void openDropDown(string firstChar)
		{
			if (String.IsNullOrEmpty(firstChar))
				return;
			firstChar = firstChar.ToLower();
			int idx = -1;
			object item = null;
			foreach (object i in Items)
			{
				if (i == null)
					continue;
				IComboBoxItem itemObject = i as IComboBoxItem;
				string txt = (itemObject != null ? itemObject.Text : i.ToString()) ?? string.Empty;
				int curidx = txt.ToLower().IndexOf(firstChar);
				if (curidx == 0)
				{
					item = i;
					break;
				}
				if (idx == -1 && curidx >= 0)
				{
					idx = curidx;
					item = i;
				}
				else if (idx != -1 && curidx >= 0 && curidx < idx)
				{
					idx = curidx;
					item = i;
				}
			}
			if(item != null)
				openDropDown(null, item);
		}

		private void openDropDown(List<object> filteredItems, object selectedItem = null)
        {
            if (filteredItems == null)
                filteredItems = Items;
            if (filteredItems == null || filteredItems.Count == 0)
                return;

			if (!PopupOpened)
            {
                DPIAwareAPI.SetThreadDPIContext(Handle);

				popupClosing = false;
				PopupOpened = true;

				setMouseHook();

				popupPanel = new TextBoxPopupPanel(this);
				popupPanel.IgnoreCaseBehaviour = IgnoreCaseBehaviour;
				popupPanel.AutoSelect = AutoComplete;
				popupPanel.DPI = DPI;
				popupPanel.DPIFactor = DPIFactor;

				popupPanel.GetImage = (item) => GetItemImage(item);
				popupPanel.Items = filteredItems;

				// The height is capped at MaxPopupItemsCount rows, and the width is never less
				// than the control's width. Example: 25 rows, a maximum of 10 and ItemSize 20 give
				// 200, and the panel is 202 with the extra 2.
				int popupHeight = popupPanel.GetRowsCount() > MaxPopupItemsCount ? MaxPopupItemsCount * popupPanel.ItemSize : popupPanel.GetRowsCount() * popupPanel.ItemSize;
				int maxWidth = popupPanel.GetMaxRowWidth();
				int width = Width > maxWidth ? Width : maxWidth;
				popupPanel.Size = new Size(width, popupHeight + 2);

				popupPanel.OnNeedToClose += onPopupPanelNeedToClose;

				// Any earlier drop-down is closed and disposed before a new one is built for this
				// opening.
				if (dropPopup != null)
				{
					dropPopup.Close();
					dropPopup.Dispose();
					dropPopup = null;
				}
				dropPopup = new InnerToolStripDropDown();
				dropPopup.Closed += onPopupClosed;
				dropPopup.Opened += onPopupOpened;
				dropPopup.Margin = Padding.Empty;
				dropPopup.Padding = Padding.Empty;
				dropPopup.DropShadowEnabled = true;

				popupHost = new ToolStripControlHost(popupPanel);
				popupHost.Margin = Padding.Empty;
				popupHost.Padding = Padding.Empty;
				popupHost.AutoSize = false;
				popupHost.Size = popupPanel.Size;
				popupHost.Leave += (sender, e) => closePopup(true);

				dropPopup.Items.Add(popupHost);
				// Automatic closing is off, so closing is left to the mouse hook, the focus-leave
				// checks, Enter and Escape.
				dropPopup.AutoClose = false;

				var location = new Point(0, Height);
				// A popup wider than the control that would run past the right edge of the
				// screen's working area is aligned to the control's right edge instead.
				if (popupHost.Width > Width)
				{
					var point = PointToScreen(location);
					var screen = Screen.FromPoint(PointToScreen(new Point(0, 0)));
					if (point.X + popupHost.Width > screen.WorkingArea.Right)
						location = new Point(Width - popupHost.Width, Height);
				}
				dropPopup.Show(this, location);
				if (popupPanel.AutoSelect)
				{
					if (selectedItem != null)
						popupPanel.SelectedValue = selectedItem;
					else
						popupPanel.SelectedValue = _value;
                }
			}
			else
			{
				// When the popup is already open, only the items and size are refreshed. It is not
				// recreated.
				popupPanel.Items = filteredItems;
				int popupHeight = popupPanel.GetRowsCount() > MaxPopupItemsCount ? MaxPopupItemsCount * popupPanel.ItemSize : popupPanel.GetRowsCount() * popupPanel.ItemSize;
				int maxWidth = popupPanel.GetMaxRowWidth();
				int width = Width > maxWidth ? Width : maxWidth;
				popupPanel.Size = new Size(width, popupHeight + 2);
				if (!popupPanel.AutoSelect)
					popupPanel.SelectedValue = null;
				popupHost.Size = popupPanel.Size;
			}
		}
		private void onPopupPanelNeedToClose(object sender, EventArgs e)
		{
			if(dropPopup != null)
				dropPopup.Close();
		}

		/// <summary>
		/// Focus is returned to the control after showing, so typing keeps working while the list
		/// is displayed.
		/// </summary>
		private void onPopupOpened(object sender, EventArgs e)
		{
			if (popupPanel != null && !popupPanel.AutoSelect)
				popupPanel.SelectedValue = null;
			Focus();
		}

		private void onPopupClosed(object sender, ToolStripDropDownClosedEventArgs e)
		{
			popupClosed();
		}
		/// <summary>
		/// Cancelled means the selection is not applied, but the finally block still runs.
		/// PopupOpened is reset, the hook is removed and PopupClosed is raised on every close.
		/// </summary>
		private void popupClosed()
		{
			try
			{
				if (popupPanel.Cancelled)
					return;

				// Setting Value below rewrites Text. This flag keeps that text change from
				// reopening the popup.
				popupClosing = true;

				object selectedValue = popupPanel.SelectedValue;
				// With no list selection, the typed text becomes the value.
				if (selectedValue == null)
					selectedValue = innerTextBox.Text;
				var args = new ValueChangingEventArgs(null, oldValue, selectedValue);
				if (ValueChanging != null)
					ValueChanging(this, args);
				if (args.Cancel)
					return;
				if (args.NewValue != selectedValue)
					selectedValue = args.NewValue;

				Value = selectedValue;

				if (popupPanel.SelectedIndex >= 0)
					doSelectedIndexChanged();
				doValueChanged();
				if (!IsDropDown && innerTextBox != null)
					innerTextBox.SelectionStart = innerTextBox.Text.Length;
				if (innerTextBox != null)
					oldTextToRestore = innerTextBox.Text;
			}
			finally
			{
				popupClosing = false;

				DontChangeOldTextToRestore = true;
				if (PopupClosed != null)
					PopupClosed(this, EventArgs.Empty);
				// This timestamp drives the 100 ms reopen guard in doPopup.
				popupClosedTime = DateTime.Now;
				PopupOpened = false;
				unsetMouseHook();
			}
		}

		private void closePopup(bool async = false)
		{
			if (!PopupOpened)
				return;
			if (async)
				BeginInvoke((MethodInvoker)delegate { closePopup(); });
            else
            {
			    if (dropPopup != null)
				    dropPopup.Close();
            }
		}
		#endregion

        #region props implementation

        [Category("Custom")]
		[Description("Buttons")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public ExtendedList<Button> Buttons
		{
			get { return buttons; }
			// The old list is unsubscribed so its changes no longer rebuild this control's
			// buttons.
			set 
			{
				if (buttons != null)
					buttons.ListChanged -= onButtonsListChanged;
				buttons = value;
				if (buttons != null)
					buttons.ListChanged += onButtonsListChanged;
				
				initButtons();
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether to show additional drop button.
		/// </summary>
		/// <value>
		/// true if control show additional drop button, false otherwise.
		/// </value>
		[Category("Custom")]
		[Description("Show drop button")]
		public bool ShowDropButton
		{
			get { return showDropButton; }
			set 
			{
				showDropButton = value;
				initControls();
			}
		}

		/// <summary>
		/// Gets or sets the items of this <see cref="T:ObroVik.AddIns.ObdelixControls.ComboBox">ComboBox</see> within AddInWindow.
		/// </summary>
		/// <value> The items List value.
		/// </value>
		[Category("Custom")]
		[Description("Items")]
		public List<object> Items
		{
			get
			{
				return items;
			}
			set
			{
				items = value;
				setControlsSizes();
				// Replacing the list clears the value and, through it, the text.
				Value = null;
			}
		}

        /// <summary>
        /// Tries to update popup items.
        /// </summary>
        public void TryUpdatePopupItems(IEnumerable<object> collection)
        {
            if (PopupOpened)
            {
                // Items are replaced only while the popup is open and already lists something. Its
                // size is left as it is.
                if (collection != null && popupPanel != null && popupPanel.Items.Count > 0)
                {
                    List<object> itemsList = collection.ToList();
                    popupPanel.Items = itemsList;
                }
            }
        }

		/// <summary>
		/// Gets or sets the max popup items count.
		/// </summary>
		/// <value>
		/// The max popup items count value.
		/// </value>
		[Category("Custom")]
		[Description("Max popup items count")]
    	public int MaxPopupItemsCount
		{
			get
			{
				return maxPopupItemsCount;
			}
			set
			{
				maxPopupItemsCount = value;
			}
		}

		/// <summary>
		/// Gets or sets the value for control.
		/// </summary>
		/// <value>
		/// The selected value.
		/// </value>
		[Category("Custom")]
		[Description("Selected item")]
		public object Value
		{
            get 
            { 
                if(_value==null && this.InnerTextBox!=null)
                    return this.InnerTextBox.Text;
                return _value; 
            }
			set 
			{
				// oldValue follows every assignment, so the next ValueChanging sees this value as
				// the old one. A null value shows as empty text.
				_value = value;
                oldValue = value;
				Text = getSelectedItemStr();
			}
		}

		/// <summary>
		/// Gets or sets the selected index for control items.
		/// </summary>
		/// <value>
		/// The selected index.
		/// </value>
		[Category("Custom")]
		[Description("Selected index")]
		public int SelectedIndex
		{
			// When IgnoreCaseBehaviour is true, items are matched with Equals through IndexOf.
			// When it is false, their string forms are compared with String.Compare, which is
			// culture-sensitive and case-sensitive. Value falls back to the typed text, so typed
			// text equal to an item selects it.
			get 
			{
				if (!HasItems)
					return -1;
				if (IgnoreCaseBehaviour)
				{
					return Items.IndexOf(Value);
				}
				else
				{
					return Items.FindIndex(x => String.Compare(Convert.ToString(x), Convert.ToString(Value)) == 0);
				}
			}
			set 
			{
				if (!HasItems)
					return;
				// Negative values are ignored, and values past the end select the last item.
				// Example: 5 items and 9 give index 4. The index events are not raised here.
				if (value < 0)
					return;
				if (!(value < Items.Count))
					value = Items.Count - 1;
				Value = Items[value];
				updateImage();
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the control should care the case of the provided values.
		/// </summary>
		/// <value>
		/// true if ignore case, false otherwise.
		/// </value>
		[Category("Custom")]
		[DefaultValue(true)]
		public bool IgnoreCaseBehaviour
		{
			get
			{
				return ignoreCaseBehaviour;
			}
			set
			{
				ignoreCaseBehaviour = value;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the control has items.
		/// </summary>
		/// <value>
		/// true if control has items, false otherwise.
		/// </value>
		[
			Browsable(false), 
			DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
			Category("Custom")
		]
		public bool HasItems
		{
			get
			{
				if (Items == null)
					return false;
				if (Items.Count() == 0)
					return false;
				return true;
			}
		}

		private bool allowDropDown 
		{
			get 
			{
				if (Items == null)
					return false;
				if (Items.Count() == 0)
					return false;
				return true;
			}
		}

		/// <summary>
		/// Gets or sets the current text in the text box portion of the combo Box.
		/// </summary>
		/// <value>
		/// The text from the text box portion of the combo Box.
		/// </value>
		public override string Text
		{
			get
			{
				if (innerTextBox == null)
					return String.Empty;
				return innerTextBox.Text == null ? String.Empty : innerTextBox.Text;
			}
			set
			{
				// Text set in code must not open the suggestion popup, so the flag is cleared for
				// the duration. If the popup is already open, onInnerTextBoxTextChanged still
				// filters it.
				var allowPopup = allowPopupWhenTextChanged;
				allowPopupWhenTextChanged = false;
				// In symbols mode the value is parsed into Symbols. The Symbols setter then writes
				// the rebuilt text back through this setter with parsing turned off, which ends
				// the recursion.
				if (IsSymbolsTyping && parseSymbolsWhenTextChanged)
				{
					Symbols = getSymbolsFromStr(value);
				}
				else
				{
					if (innerTextBox != null)
						innerTextBox.Text = value;
					if (selectedTextLabel != null)
						selectedTextLabel.Text = value;
					if (selectedTextDescriptionLabel != null)
						selectedTextDescriptionLabel.Text = TryGetDescription(Value);
				}
				allowPopupWhenTextChanged = allowPopup;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the popup is opened.
		/// </summary>
		/// <value>
		/// true if the popup is opened, false otherwise.
		/// </value>
		[
			Browsable(false),
			DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
			Category("Custom")
		]
		public bool PopupOpened
		{
			get
			{
				return popupOpened;
			}
			set
			{
				popupOpened = value;
				// This keeps the drop button's pressed look in step with the popup.
				if (dropButton != null)
					dropButton.Pressed = popupOpened;
				Invalidate();
			}
		}

        /// <exclude/>
        public override Color BackColor
        {
			get
			{
                return currentStyle.GetBackColor(getState());
            }
            set
            {
                base.BackColor = value;
            }
        }

        /// <summary>
        /// Gets or sets a value that determines whether the text box control will popup list at the text changed event
        /// </summary>
        /// <value>
		/// true if work with popup at the text changed event, false otherwise.
		/// </value>
        [Category("Custom")]
        [Description("Allow popup when text changed")]
        public bool AllowPopupWhenTextChanged
        {
            get
            {
                return allowPopupWhenTextChanged;
            }
            set
            {
                allowPopupWhenTextChanged = value;
            }
        }

		/// <summary>
		/// Gets or sets the starting point of text selected in the text box.
		/// </summary>
		[Category("Custom")]
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int SelectionStart
		{
			get
            {
                if (innerTextBox == null)
					return 0;
				return innerTextBox.SelectionStart;
            }
            set
            {
                if (innerTextBox == null)
                    return;
                innerTextBox.SelectionStart = value;
            }
        }

		/// <summary>
		/// Gets or sets the number of characters selected in the text box.
		/// </summary>
		[Category("Custom")]
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int SelectionLength
        {
			get
			{
                if (innerTextBox == null)
					return 0;
                return innerTextBox.SelectionLength;
			}
			set
			{
				if (innerTextBox == null)
					return;
				innerTextBox.SelectionLength = value;
			}
		}

        /// <summary>
        /// Gets or sets a value that determines whether the text box control will work in symbols typing mode.
        /// <para>In symbols typing mode, the control will allow to append the symbol into Symbols collection
        /// by typing a SomeSumbol, comma (,) and the next symbol SomeSumbol1,
        /// SomeSumbol2, SomeSumbol3 etc.</para>
        /// </summary>
        /// <value>
		/// true if control symbols typing mode, false otherwise.
		/// </value>
        [Category("Custom")]
        public bool IsSymbolsTyping
        {
            get
            {
                return isSymbolsTyping;
            }
            set
            {
                // With shortcuts disabled, clipboard keys cannot change the text outside the
                // symbol handling.
                isSymbolsTyping = value;
                if (innerTextBox != null)
                    innerTextBox.ShortcutsEnabled = !isSymbolsTyping;
            }
        }

        /// <summary>
		/// Gets the symbols list for the control.
		/// </summary>
        [Category("Custom")]
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public List<string> Symbols
        {
            get
            {
            	if (symbols == null)
					symbols = new List<string>();
				return symbols;
			}
            set
            {
            	symbols = value;
            	
				// Turning parsing off makes the Text setter write getSymbolsStr() straight to the
				// text box instead of parsing it back into this list again.
				parseSymbolsWhenTextChanged = false;
				Text = getSymbolsStr();
				parseSymbolsWhenTextChanged = true;
            }
        }


		/// <summary>
		/// Gets an inner text box.
		/// </summary>
		[Category("Custom")]
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public TextBox InnerTextBox { get { return innerTextBox; } }

		#endregion

		#region props

		/// <summary>
		/// Gets or sets the <see cref="T:ObroVik.AddIns.Styles.TextBoxStyle">TextBoxStyle</see> for this <see cref="T:ObroVik.AddIns.ObdelixControls.ComboBox">ComboBox</see>.
		/// </summary>
		[Category("Custom")]
		[Description("Style")]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[EditorBrowsable(EditorBrowsableState.Always)]
		public TextBoxStyle Style
		{
			get { return textBoxStyle; }
			set { textBoxStyle = value; Invalidate(); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether to use default style.
		/// </summary>
		/// <value>
		/// true if the control uses default style, false if the control uses own style.
		/// </value>
		[Category("Custom")]
		[Description("Use default style")]
		public bool UseDefaultStyle
		{
			get { return useDefaultStyle; }
			set
			{
				useDefaultStyle = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the control is used as dropdown.
		/// </summary>
		/// <value>
		/// true if the control is used as dropdown, false otherwise.
		/// </value>
		[Category("Custom")]
		[Description("DropDown")]
		public bool IsDropDown
		{
			get { return isDropDown; }
			set
			{
                isDropDown = value;
                if(value)
                    SetStyle(ControlStyles.Selectable, true);
                else
                    SetStyle(ControlStyles.Selectable, false);
                initControls();
            }
        }

		/// <summary>
		/// Gets or sets a value indicating whether to show the image of the selected item.
		/// </summary>
		/// <value>
		/// true if images are shown, false otherwise.
		/// </value>
		[
			Category("Custom"), 
			Description("ShowImages"), 
			DefaultValue(false)
        ]
		public bool ShowImages
		{
			get { return showImages; }
			set
			{
				showImages = value;
				initControls();
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether to show the description of the selected item.
		/// </summary>
		/// <value>
		/// true if the description is shown, false otherwise.
		/// </value>
		[
			Category("Custom"), 
			Description("ShowDescription"), 
			DefaultValue(false)
		]
		public bool ShowDescription
		{
			get { return showDescription; }
			set
			{
				showDescription = value;
				initControls();
			}
		}

		/// <summary>
		/// Gets or sets the description width percent.
		/// </summary>
		/// <value>
		/// The description width percent.
		/// </value>
		[Category("Custom"), Description("DescriptionWidthPercent")]
		public int DescriptionWidthPercent
		{
			get { return descriptionWidthPercent; }
			set
			{
				// Out-of-range values are clamped to 0..100.
				if (value > 100)
					value = 100;
				else if (value < 0)
					value = 0;
				descriptionWidthPercent = value;
				initControls();
			}
		}

		/// <summary>
		/// Gets or sets the error mode.
		/// </summary>
		/// <value>
		/// The error mode.
		/// </value>
		[Category("Custom"), Description("Error mode")]
		public TextBoxErrorMode ErrorMode
		{
			get { return errorMode; }
			set
			{
				errorMode = value;
				initControls();
				Invalidate(true);
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether to reset error mode when text changed.
		/// </summary>
		/// <value>
		/// true if reset error mode when text changed, false otherwise.
		/// </value>
		[Category("Custom"), Description("Automatically reset error mode when text changed")]
		public bool AutoResetErrorMode
		{
			get { return autoResetErrorMode; }
			set { autoResetErrorMode = value; }
		}

		/// <summary>
		/// Gets or sets the value that determines whether to auto select a value from list.
		/// </summary>
		/// <value>
		/// The is auto complete value.
		/// </value>
		[Category("Custom"), Description("Auto select a value from list"), DefaultValue(false)]
		public bool AutoComplete
		{
			get { return autoComplete; }
			set
            {
				autoComplete = value;
				if (popupPanel != null)
					popupPanel.AutoSelect = autoComplete;
			}
		}

		/// <summary>
		/// Gets or sets the character used to mask characters of a password in the inner text box.
		/// </summary>
		[Category("Custom"), Description("Password Char")]
		public char PasswordChar
		{
			get { return innerTextBox.PasswordChar; }
			set { innerTextBox.PasswordChar = value; }
		}

		/// <summary>
		/// Gets or sets the placeholder text.
		/// </summary>
		/// <value>
		/// The placeholder text.
		/// </value>
		[Category("Custom"), Description("Placeholder")]
		public string Placeholder
		{
			get { return placeholder; }
			set
			{
				placeholder = value;
				if (placeholderLabel != null)
					placeholderLabel.Text = placeholder == null ? String.Empty : placeholder;

				updatePlaceholder();
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether to allow only numbers.
		/// </summary>
		/// <value>
		/// true if allows only numbers, false otherwise.
		/// </value>
		[Category("Custom"), Description("Allow Only Numbers")]
		public bool AllowOnlyNumbers
		{
			get { return allowOnlyNumbers; }
			set { allowOnlyNumbers = value; }
		}

		/// <summary>
		/// Gets or sets the max length.
		/// </summary>
		[Category("Custom"), Description("Max Length")]
		public int MaxLength
		{
			get { return innerTextBox.MaxLength; }
			set { innerTextBox.MaxLength = value; }
		}

		/// <summary>
		/// Gets the drop button.
		/// </summary>
		/// <value>
		/// The drop button.
		/// </value>
		public Button DropButton
		{
			get { return dropButton; }
		}
		#endregion
	}
}
