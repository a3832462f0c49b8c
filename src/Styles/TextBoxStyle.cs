using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ObroVik.AddIns.Styles
{
	/// <summary>
	/// A class that define the TextBox properties (also read by ComboBox, DateTimePicker and ColorPicker).
	/// </summary>
	[ComVisible(false)]
	public class TextBoxStyle: BaseStyle
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="previewMethod"></param>
        public TextBoxStyle(StyleSet parent, Func<List<Control>> previewMethod)
        {
            Parent = parent;
            GetPreviewControlsFunc = previewMethod;
        }

        /// <summary>
        /// Default size
        /// </summary>
        public Size DefaultSize { set; get; } = new Size();

        /// <summary>
        /// Text paddings
        /// </summary>
        public Padding TextPaddings { set; get; } = new Padding();

        /// <summary>
        /// Drop down arrow glyph
        /// </summary>
        public SpriteSet ArrowSprite { get; set; } = new SpriteSet();

        /// <summary>
        /// Fore color of the placeholder text
        /// </summary>
        [DefaultValue("")]
        public Color PlaceholderForeColor { get; set; } = Color.Empty;

        /// <summary>
        /// Border color of the drop down popup
        /// </summary>
        [DefaultValue("")]
        public Color PopupBorderColor { get; set; } = Color.Empty;
    }
}
