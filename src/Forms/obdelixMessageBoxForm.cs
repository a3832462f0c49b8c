/*
 * Shows a custom modal message box with an optional icon, a plain, link or HTML body, a set of
 * buttons and an optional checkbox whose state is returned through a ref parameter. The static
 * Show overload with a form icon does the work: it creates the form, sizes it from the measured
 * text, picks the icon sprite, sets up the buttons for the requested MessageBoxButtons, then runs
 * it modally with ShowDialogEx. In HTML mode a WebBrowser is created on demand, filled by
 * fillHeadersHTML and resized in onDocumentCompleted once the page has laid out. DPI changes
 * re-measure the labels and rebuild the HTML from the stored htmlText.
 */
namespace ObroVik.AddIns.Forms
{
    using ObroVik.AddIns.ObdelixControls;
    using ObroVik.AddIns.Common;
    using ObroVik.AddIns.Styles;
    using ObroVik.AddIns.Templates;
    using ObroVik.AddIns.Templates.Localization;
    using Localization = ObroVik.AddIns.Templates.Localization;
    using ObroVik.NativeMethods;
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Windows.Forms;

    [ComVisible(false)]
    public class obdelixMessageBoxForm : CommonForm
    {
        private ObdelixControls.PictureBox pictureBoxImage;
        private ObdelixControls.Label labelText;
        private ObdelixControls.Panel panelTop;
        private ObdelixControls.Panel panelBottom;
        private ObdelixControls.Button buttonCancel;
        private ObdelixControls.Button buttonYes;
        private ObdelixControls.CheckBox checkEditDontShow;
        private ObdelixControls.Button buttonNo;
        private ObdelixControls.LineSeparator lineTop;
        /// <summary>
        /// Created only by initWebBrowser in HTML mode and otherwise left null, which is why
        /// resetLabelsDPI checks it before re-rendering.
        /// </summary>
        private ObdelixControls.WebBrowser webBrowser = null;
        private ObdelixControls.LinkLabel labelTextLink;
        /// <summary>
        /// Raw HTML body kept after Show so a DPI change can rebuild the page with the font size
        /// for the new DPI.
        /// </summary>
        private string htmlText = null;
        /// <summary>
        /// Copied from the closeDialogWhenClickLink argument of Show; when true, clicking the link
        /// label closes the dialog as well as opening the link.
        /// </summary>
        private bool internalCloseDialogWhenClickLink = false;
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public obdelixMessageBoxForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Rescales the controls and re-measures the text inside SuspendLayout/ResumeLayout so the
        /// intermediate sizes do not each cause a layout pass; the finally block resumes layout
        /// even if rescaling throws.
        /// </summary>
        protected override void OnDPIChanged(int dpi, float dpiFactor)
        {
            base.OnDPIChanged(dpi, dpiFactor);
            try
            {
                this.SuspendLayout();
                this.ResetDPI(this.DPI, this.DPIFactor, true, false);
                this.resetLabelsDPI();
            }
            finally
            {
                this.ResumeLayout();
            }
        }

        /// <summary>
        /// Grows whichever text control is visible to its preferred size at the current DPI, never
        /// shrinking it below its current size. For labelText the width adds the label's Left plus
        /// a DPI-scaled 36-pixel allowance. If GetDPISize returns 36, a Left of 66 and a preferred
        /// width of 300 give 300 + 66 + 36 = 402. The local width only sizes the label, not the
        /// form.
        /// </summary>
        private void resetLabelsDPI()
        {
            int width = this.Size.Width;
            if (this.labelText.Visible)
            {
                Size oldLabelSize = this.labelText.Size;
                Size labelPreferredSize = this.labelText.GetPreferredSize(Size.Empty);
                int labelLeftWithIconCorrection = this.labelText.Left + DPIUtils.GetDPISize(36, this.DPI);
                width = labelPreferredSize.Width + labelLeftWithIconCorrection;
                this.labelText.Size = new Size(width > oldLabelSize.Width ? width : oldLabelSize.Width, labelPreferredSize.Height > oldLabelSize.Height ? labelPreferredSize.Height : oldLabelSize.Height);

            }
            else if (this.labelTextLink.Visible)
            {
                Size oldLabelSize = this.labelTextLink.Size;
                Size labelPreferredSize = this.labelTextLink.GetPreferredSize(Size.Empty);
                this.labelTextLink.Size = new Size(labelPreferredSize.Width > oldLabelSize.Width ? labelPreferredSize.Width : oldLabelSize.Width, labelPreferredSize.Height > oldLabelSize.Height ? labelPreferredSize.Height : oldLabelSize.Height);
            }

            // The page's font size comes from the DPI-dependent style font, so the HTML is rebuilt
            // rather than rescaled.
            if (this.webBrowser != null && this.webBrowser.Visible && !string.IsNullOrEmpty(this.htmlText))
            {
                this.fillHeadersHTML(this.htmlText, this.BackColor);
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            this.ChangeSizes();
        }

        /// <summary>
        /// Stretches the separator to the client width minus an equal margin on both sides: Left 6
        /// in a 412-wide client gives 400. It is called from OnSizeChanged, OnShown and Show
        /// because each can change the form width.
        /// </summary>
        internal void ChangeSizes()
        {
            this.lineTop.Width = this.ClientSize.Width - this.lineTop.Left * 2;
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            try
            {
                // Asks Win32 for a window related to this form and tests one bit of that window's
                // long value; when the bit is set, this dialog is also made TopMost so it is not
                // hidden behind that window. Any interop failure is swallowed so the dialog still
                // shows.
                IntPtr hWndFirst = WinAPI.GetWindow(this.Handle, 4);
                if (hWndFirst != IntPtr.Zero)
                {
                    Int32 tagWnd = (Int32)WinAPI.GetWindowLongCheckUnicode(hWndFirst, -20);
                    if ((tagWnd & 0x00000008) > 0)
                        this.TopMost = true;
                }
            }
            catch (Exception) { }
            // Re-syncs the separator with the final shown size and repaints all child controls.
            this.ChangeSizes();
            this.Invalidate(true);
        }

        /// <summary>
        /// Builds the browser in code so it exists only for HTML messages. It takes labelText's
        /// placement (66,25, scaled by DPI) and its 328x30 size. Navigation, drag-and-drop, the
        /// context menu and shortcuts are turned off so the page behaves like static text. It is
        /// added to panelTop where the labels would otherwise sit.
        /// </summary>
        private void initWebBrowser()
        {
            this.webBrowser = new ObdelixControls.WebBrowser();
            this.webBrowser.AllowNavigation = false;
            this.webBrowser.AllowWebBrowserDrop = false;
            this.webBrowser.IsWebBrowserContextMenuEnabled = false;
            this.webBrowser.Location = new System.Drawing.Point(DPIUtils.GetDPISize(66, this.DPI), DPIUtils.GetDPISize(25, this.DPI));
            this.webBrowser.Margin = new System.Windows.Forms.Padding(9, 0, 3, 0);
            this.webBrowser.MinimumSize = new System.Drawing.Size(20, 20);
            this.webBrowser.Name = "webBrowser";
            this.webBrowser.ScrollBarsEnabled = false;
            this.webBrowser.Size = new System.Drawing.Size(328, 30);
            this.webBrowser.TabIndex = 2;
            this.webBrowser.WebBrowserShortcutsEnabled = false;
            this.panelTop.Controls.Add(this.webBrowser);
        }

        /// <summary>
        /// Convenience overload with no form icon; it forwards null, which leaves the form's
        /// default icon in place.
        /// </summary>
        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton, string checkCaption, ref bool checkValue, bool showLink = false, bool closeDialogWhenClickLink = false, bool applyHTML = false)
        {
            return obdelixMessageBoxForm.Show(owner, null, text, caption, buttons, icon, defaultButton, checkCaption, ref checkValue, showLink, closeDialogWhenClickLink, applyHTML);
        }

        /// <summary>
        /// Order matters here: the text is measured first, so the form size is computed while the
        /// designer layout of the buttons and checkbox is still intact. The icon, the buttons and
        /// the checkbox are set up after that, and the modal loop runs last. The using block
        /// disposes the form after the result and the checkbox state are read.
        /// </summary>
        public static DialogResult Show(IWin32Window owner, Icon formIcon, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton, string checkCaption, ref bool checkValue, bool showLink = false, bool closeDialogWhenClickLink = false, bool applyHTML = false)
        {
            DialogResult dialogResult = DialogResult.None;
            using (obdelixMessageBoxForm obdelixMessageBoxForm = new obdelixMessageBoxForm())
            {
                if (formIcon != null)
                {
                    obdelixMessageBoxForm.ShowIcon = true;
                    obdelixMessageBoxForm.Icon = formIcon;
                }
                else { 
                    obdelixMessageBoxForm.ShowIcon = true;
                }
                obdelixMessageBoxForm.internalCloseDialogWhenClickLink = closeDialogWhenClickLink;
                obdelixMessageBoxForm.Text = caption;
                // Gap between the designer's Yes and Cancel buttons, reused as the spacing for
                // every button layout: 316 − (232 + 78) = 6 in designer units.
                int buttonsMargin = obdelixMessageBoxForm.buttonCancel.Left - obdelixMessageBoxForm.buttonYes.Right;
                int width = obdelixMessageBoxForm.Size.Width;
                int height = obdelixMessageBoxForm.Size.Height;
                // Height of the form that neither panel covers, that is, the window frame and
                // title bar, so later heights can be built from client content.
                int heightTemp = obdelixMessageBoxForm.Size.Height - obdelixMessageBoxForm.panelTop.Height - obdelixMessageBoxForm.panelBottom.Height;
                // Minimum form height that keeps the icon's top margin below it as well. With Top
                // 23 and a 32-pixel icon, this is 46 + 32 plus the bottom panel and the frame
                // height.
                int heightIcon = obdelixMessageBoxForm.pictureBoxImage.Top * 2 + obdelixMessageBoxForm.pictureBoxImage.Height + obdelixMessageBoxForm.panelBottom.Height + heightTemp;

                if (!applyHTML)
                {
                    obdelixMessageBoxForm.labelText.Visible = !showLink;
                    obdelixMessageBoxForm.labelTextLink.Visible = showLink;
                    if (!showLink)
                    {
                        Size oldLabelSize = obdelixMessageBoxForm.labelText.Size;
                        obdelixMessageBoxForm.labelText.Text = text;
                        Size labelPreferredSize = obdelixMessageBoxForm.labelText.GetPreferredSize(Size.Empty);
                        int labelLeftWithIconCorrection = obdelixMessageBoxForm.labelText.Left + DPIUtils.GetDPISize(36, obdelixMessageBoxForm.DPI);
                        width = labelPreferredSize.Width + labelLeftWithIconCorrection;
                        // Height is the label's top margin doubled, plus the text height, the
                        // bottom panel and the frame, mirroring the icon formula so the text is
                        // vertically padded the same way.
                        height = obdelixMessageBoxForm.labelText.Top * 2 + labelPreferredSize.Height + obdelixMessageBoxForm.panelBottom.Height + heightTemp;
                        // Short texts would otherwise clip the icon, so the icon-based height acts
                        // as a floor.
                        if (height < heightIcon)
                            height = heightIcon;
                        // The label is only ever grown, so a short message keeps the designer's
                        // 328x30 box.
                        obdelixMessageBoxForm.labelText.Size = new Size(width > oldLabelSize.Width ? width : oldLabelSize.Width, labelPreferredSize.Height > oldLabelSize.Height ? labelPreferredSize.Height : oldLabelSize.Height);
                    }
                    else 
                    {
                        Size oldLabelSize = obdelixMessageBoxForm.labelTextLink.Size;
                        obdelixMessageBoxForm.labelTextLink.Text = text;
                        Size labelPreferredSize = obdelixMessageBoxForm.labelTextLink.GetPreferredSize(Size.Empty);
                        // In link mode the form grows only by how much the link text exceeds the
                        // designer label size; otherwise it keeps its designer width and height.
                        if (labelPreferredSize.Width > oldLabelSize.Width)
                            width = width + labelPreferredSize.Width - oldLabelSize.Width; 
                        if (labelPreferredSize.Height > oldLabelSize.Height)
                            height = height + labelPreferredSize.Height - oldLabelSize.Height; 
                        obdelixMessageBoxForm.labelTextLink.Size = new Size(labelPreferredSize.Width > oldLabelSize.Width ? labelPreferredSize.Width : oldLabelSize.Width, labelPreferredSize.Height > oldLabelSize.Height ? labelPreferredSize.Height : oldLabelSize.Height);
                    }
                }
                else
                {
                    // HTML mode keeps the designer form size for now; onDocumentCompleted grows it
                    // after the page has rendered. The handler is attached before fillHeadersHTML
                    // because that call starts the navigation that raises the event.
                    obdelixMessageBoxForm.initWebBrowser();
                    obdelixMessageBoxForm.webBrowser.Visible = true;
                    obdelixMessageBoxForm.webBrowser.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(obdelixMessageBoxForm.onDocumentCompleted);
                    obdelixMessageBoxForm.labelText.Visible = false;
                    obdelixMessageBoxForm.labelTextLink.Visible = false;
                    obdelixMessageBoxForm.htmlText = text;
                    obdelixMessageBoxForm.fillHeadersHTML(text, obdelixMessageBoxForm.BackColor);
                }

                if (!String.IsNullOrEmpty(checkCaption))
                    obdelixMessageBoxForm.checkEditDontShow.Text = checkCaption;
                // Minimum width that fits the checkbox and the buttons on one row. Start from the
                // checkbox's right edge plus the button gap, or just its left margin when there is
                // no caption. Add the margin right of Cancel, then the button widths and gaps.
                // Example: Right 207 + 6 = 213, plus that margin, plus 2 × 78 + 6 = 162. Only
                // YesNoCancel reserves three buttons; every other mode reserves two, even OK.
                int checkOffsetRight = (String.IsNullOrEmpty(checkCaption) ? obdelixMessageBoxForm.checkEditDontShow.Left : obdelixMessageBoxForm.checkEditDontShow.Right + buttonsMargin) + (obdelixMessageBoxForm.Width - obdelixMessageBoxForm.buttonCancel.Right);
                if (buttons == MessageBoxButtons.YesNoCancel)
                    checkOffsetRight += obdelixMessageBoxForm.buttonCancel.Width * 3 + buttonsMargin * 2;
                else
                    checkOffsetRight += obdelixMessageBoxForm.buttonCancel.Width * 2 + buttonsMargin;
                if (width < checkOffsetRight)
                    width = checkOffsetRight;
                // Setting Size also raises OnSizeChanged; the explicit ChangeSizes makes sure the
                // separator matches before the button positions below are computed.
                obdelixMessageBoxForm.Size = new Size(width, height); 
                obdelixMessageBoxForm.ChangeSizes();

                // MessageBoxIcon.Error and Stop share Hand's value, Warning shares Exclamation's
                // and Information shares Asterisk's, so those four cases cover the standard icons.
                // Any other value, including None, hides the picture and moves the visible label
                // left into the icon's X position.
                switch (icon)
                {
                    case MessageBoxIcon.Hand:
                        obdelixMessageBoxForm.pictureBoxImage.ImageSprite = DPISprites.Error;
                        break;
                    case MessageBoxIcon.Question:
                        obdelixMessageBoxForm.pictureBoxImage.ImageSprite = DPISprites.Question;
                        break;
                    case MessageBoxIcon.Exclamation:
                        obdelixMessageBoxForm.pictureBoxImage.ImageSprite = DPISprites.Warning;
                        break;
                    case MessageBoxIcon.Asterisk:
                        obdelixMessageBoxForm.pictureBoxImage.ImageSprite = DPISprites.Informer;
                        break;
                    default:
                        obdelixMessageBoxForm.pictureBoxImage.Visible = false;
                        if (!showLink)
                            obdelixMessageBoxForm.labelText.Location = new System.Drawing.Point(obdelixMessageBoxForm.pictureBoxImage.Location.X, obdelixMessageBoxForm.labelText.Location.Y);
                        else
                            obdelixMessageBoxForm.labelTextLink.Location = new System.Drawing.Point(obdelixMessageBoxForm.pictureBoxImage.Location.X, obdelixMessageBoxForm.labelTextLink.Location.Y);
                        break;
                }
                
                // All buttons start hidden, and each branch shows only the ones its mode uses.
                // buttonYes doubles as the OK button.
                obdelixMessageBoxForm.buttonYes.Visible = false;
                obdelixMessageBoxForm.buttonNo.Visible = false;
                obdelixMessageBoxForm.buttonCancel.Visible = false;

                // Buttons are placed right to left from Cancel's fixed designer position, each
                // separated by buttonsMargin. Escape maps to Cancel. An unrecognised defaultButton
                // leaves the designer's AcceptButton, buttonYes, in place.
                if (buttons == MessageBoxButtons.YesNoCancel)
                {
                    obdelixMessageBoxForm.buttonYes.DialogResult = DialogResult.Yes;
                    obdelixMessageBoxForm.buttonYes.Text = Localization.ui.buttonYes;
                    obdelixMessageBoxForm.buttonYes.TabIndex = 1;

                    obdelixMessageBoxForm.buttonNo.DialogResult = DialogResult.No;
                    obdelixMessageBoxForm.buttonNo.Text = Localization.ui.buttonNo;
                    obdelixMessageBoxForm.buttonNo.TabIndex = 2;

                    obdelixMessageBoxForm.buttonCancel.DialogResult = DialogResult.Cancel;
                    obdelixMessageBoxForm.buttonCancel.Text = Localization.ui.buttonCancel;
                    obdelixMessageBoxForm.buttonCancel.TabIndex = 3;

                    obdelixMessageBoxForm.CancelButton = obdelixMessageBoxForm.buttonCancel;
                    switch (defaultButton)
                    {
                        case MessageBoxDefaultButton.Button1:
                            obdelixMessageBoxForm.AcceptButton = obdelixMessageBoxForm.buttonYes;
                            break;
                        case MessageBoxDefaultButton.Button2:
                            obdelixMessageBoxForm.AcceptButton = obdelixMessageBoxForm.buttonNo;
                            break;
                        case MessageBoxDefaultButton.Button3:
                            obdelixMessageBoxForm.AcceptButton = obdelixMessageBoxForm.buttonCancel;
                            break;
                    }

                    obdelixMessageBoxForm.buttonNo.Location = new Point(obdelixMessageBoxForm.buttonCancel.Left - buttonsMargin - obdelixMessageBoxForm.buttonNo.Width, obdelixMessageBoxForm.buttonNo.Top);
                    obdelixMessageBoxForm.buttonYes.Location = new Point(obdelixMessageBoxForm.buttonNo.Left - buttonsMargin - obdelixMessageBoxForm.buttonYes.Width, obdelixMessageBoxForm.buttonYes.Top);
                    obdelixMessageBoxForm.buttonNo.Visible = true;
                    obdelixMessageBoxForm.buttonYes.Visible = true;
                    obdelixMessageBoxForm.buttonCancel.Visible = true;
                }
                else if (buttons == MessageBoxButtons.YesNo)
                {
                    obdelixMessageBoxForm.buttonYes.DialogResult = DialogResult.Yes;
                    obdelixMessageBoxForm.buttonYes.Text = Localization.ui.buttonYes;
                    obdelixMessageBoxForm.buttonYes.TabIndex = 1;

                    obdelixMessageBoxForm.buttonNo.DialogResult = DialogResult.No;
                    obdelixMessageBoxForm.buttonNo.Text = Localization.ui.buttonNo;
                    obdelixMessageBoxForm.buttonNo.TabIndex = 2;

                    obdelixMessageBoxForm.AcceptButton = obdelixMessageBoxForm.buttonYes;
                    obdelixMessageBoxForm.CancelButton = obdelixMessageBoxForm.buttonNo;

                    obdelixMessageBoxForm.buttonNo.Location = new Point(obdelixMessageBoxForm.buttonCancel.Left, obdelixMessageBoxForm.buttonNo.Top);
                    obdelixMessageBoxForm.buttonYes.Location = new Point(obdelixMessageBoxForm.buttonNo.Left - buttonsMargin - obdelixMessageBoxForm.buttonYes.Width, obdelixMessageBoxForm.buttonYes.Top);
                    obdelixMessageBoxForm.buttonNo.Visible = true;
                    obdelixMessageBoxForm.buttonYes.Visible = true;
                }
                else if (buttons == MessageBoxButtons.OKCancel)
                {
                    obdelixMessageBoxForm.buttonYes.DialogResult = DialogResult.OK;
                    obdelixMessageBoxForm.buttonYes.Text = Localization.ui.buttonOK;
                    obdelixMessageBoxForm.buttonYes.TabIndex = 1;

                    obdelixMessageBoxForm.buttonCancel.DialogResult = DialogResult.Cancel;
                    obdelixMessageBoxForm.buttonCancel.Text = Localization.ui.buttonCancel;
                    obdelixMessageBoxForm.buttonCancel.TabIndex = 2;

                    obdelixMessageBoxForm.AcceptButton = obdelixMessageBoxForm.buttonYes;
                    obdelixMessageBoxForm.CancelButton = obdelixMessageBoxForm.buttonCancel;

                    obdelixMessageBoxForm.buttonYes.Location = new Point(obdelixMessageBoxForm.buttonCancel.Location.X - buttonsMargin - obdelixMessageBoxForm.buttonYes.Width, obdelixMessageBoxForm.buttonYes.Top);
                    obdelixMessageBoxForm.buttonYes.Visible = true;
                    obdelixMessageBoxForm.buttonCancel.Visible = true;
                }
                else if (buttons == MessageBoxButtons.OK)
                {
                    obdelixMessageBoxForm.buttonYes.DialogResult = DialogResult.OK;
                    obdelixMessageBoxForm.buttonYes.Text = Localization.ui.buttonOK;
                    obdelixMessageBoxForm.buttonYes.TabIndex = 1;

                    obdelixMessageBoxForm.AcceptButton = obdelixMessageBoxForm.buttonYes;
                    obdelixMessageBoxForm.CancelButton = obdelixMessageBoxForm.buttonYes;

                    obdelixMessageBoxForm.buttonYes.Location = new Point(obdelixMessageBoxForm.buttonCancel.Left, obdelixMessageBoxForm.buttonYes.Top);
                    obdelixMessageBoxForm.buttonYes.Visible = true;
                }

                // The checkbox is shown with the caller's value and given tab index 0. Focus is
                // then moved to the next tab stop after it, wrapping if needed, so a button rather
                // than the checkbox starts focused.
                if (!String.IsNullOrEmpty(checkCaption))
                {
                    obdelixMessageBoxForm.checkEditDontShow.TabIndex = 0;
                    obdelixMessageBoxForm.checkEditDontShow.Checked = checkValue;
                    obdelixMessageBoxForm.checkEditDontShow.Text = checkCaption;
                    obdelixMessageBoxForm.checkEditDontShow.Visible = true;
                    obdelixMessageBoxForm.SelectNextControl(obdelixMessageBoxForm.checkEditDontShow, true, true, false, true);
                }

                // ShowDialogEx blocks until the dialog closes. The checkbox state is copied back
                // whichever button closed the dialog, so callers get it even on Cancel.
                dialogResult = obdelixMessageBoxForm.ShowDialogEx(owner);
                checkValue = obdelixMessageBoxForm.checkEditDontShow.Checked;
                return dialogResult;
            }
        }

        /// <summary>
        /// The whole label Text is passed to Process.Start, so in link mode the message text must
        /// be something the shell can open. Closing first does not stop the method, so the link
        /// still opens after Close when internalCloseDialogWhenClickLink is set.
        /// </summary>
        private void onHyperlinkClick(object sender, LinkLabelLinkClickedEventArgs e)
        {
            this.labelTextLink.LinkVisited = true;
            if (this.internalCloseDialogWhenClickLink)
            {
                Close();
            }
            Process.Start(this.labelTextLink.Text);
        }

        /// <summary>
        /// Builds the page from a localized style template by replacing placeholders {%0%} to {%2%}
        /// with the link colour, {%3%} with the label colour, {%4%} with the font family, {%5%}
        /// with the point size and {%6%} with the background. The size uses the invariant culture
        /// so that, for example, 10.5 is written with a dot in every locale. The page is then
        /// written into a blank document. Any exception is swallowed, leaving the dialog usable
        /// without the HTML.
        /// </summary>
        private void fillHeadersHTML(string text, System.Drawing.Color backColor)
        {
            try
            {
                StringBuilder html = new StringBuilder();
                #region HTML

                string stylesStr = Localization.html.styles.Replace("{%0%}", HexConverter(StyleSet.Instance.LinkLabel.GetForeColor(ControlState.Normal)))
                                                           .Replace("{%1%}", HexConverter(StyleSet.Instance.LinkLabel.GetForeColor(ControlState.Normal)))
                                                           .Replace("{%2%}", HexConverter(StyleSet.Instance.LinkLabel.GetForeColor(ControlState.Normal)))
                                                           .Replace("{%3%}", HexConverter(StyleSet.Instance.Label.GetForeColor(ControlState.Normal)))
                                                           .Replace("{%4%}", StyleSet.Instance.LinkLabel.GetFont(ControlState.Normal, DPI).FontFamily.Name)
                                                           .Replace("{%5%}", StyleSet.Instance.LinkLabel.GetFont(ControlState.Normal, DPI).SizeInPoints.ToString(System.Globalization.CultureInfo.InvariantCulture))
                                                           .Replace("{%6%}", HexConverter(backColor));
                html.AppendLine(stylesStr);
                html.AppendLine(text);

                // The first render has no Document yet, so DocumentText is used. Later renders
                // after a DPI change rewrite the existing document in place with OpenNew, Write
                // and Refresh.
                this.webBrowser.Navigate("about:blank");
                if (this.webBrowser.Document == null)
                    this.webBrowser.DocumentText = html.ToString();
                else
                {
                    this.webBrowser.Document.OpenNew(true);
                    this.webBrowser.Document.Write(html.ToString());
                    this.webBrowser.Refresh();
                }
                #endregion
            }
            catch (Exception) { }
        }


        /// <summary>
        /// Runs on click and mouse move so the page text never stays visibly selected, keeping it
        /// looking like a label.
        /// </summary>
        private void onWebBrowser_DocumentUnselect(object sender, HtmlElementEventArgs e)
        {
            webBrowser.Document.ExecCommand("Unselect", true, null);
        }

        /// <summary>
        /// Fires after each render. It wires the click handlers and sizes the browser to the page's
        /// scroll rectangle, then grows the form by only the increase. For example, a 328x30
        /// browser whose page measures 400x60 makes the form 72 wider and 30 taller; a smaller page
        /// leaves the form size unchanged.
        /// </summary>
        private void onDocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            this.webBrowser.Document.Click += new System.Windows.Forms.HtmlElementEventHandler(this.onWebBrowser_DocumentClick);
            this.webBrowser.Document.Click += new System.Windows.Forms.HtmlElementEventHandler(this.onWebBrowser_DocumentUnselect);
            this.webBrowser.Document.MouseMove += new System.Windows.Forms.HtmlElementEventHandler(this.onWebBrowser_DocumentUnselect);
            int width = this.Size.Width;
            int height = this.Size.Height;
            Size oldLabelSize = this.webBrowser.Size;
            Rectangle rectangle = this.webBrowser.Document.Body.ScrollRectangle;
            this.webBrowser.Size = new Size(rectangle.Width, rectangle.Height);
            Size size = this.webBrowser.Size;
            if (size.Width > oldLabelSize.Width)
                width = width + size.Width - oldLabelSize.Width;
            if (size.Height > oldLabelSize.Height)
                height = height + size.Height - oldLabelSize.Height;
            this.Size = new Size(width, height);
            this.Invalidate(true);
        }

        /// <summary>
        /// When the clicked element is an anchor, the tag name is compared in lower case, and
        /// ReturnValue is set to false so the embedded browser does not act on the click. The href
        /// is then opened with Process.Start instead. Errors such as a missing href or a failing
        /// Process.Start are ignored.
        /// </summary>
        private void onWebBrowser_DocumentClick(object sender, HtmlElementEventArgs e)
        {
            try
            {
                if ((this.webBrowser.Document != null) && (this.webBrowser.Document.ActiveElement != null))
                {
                    HtmlElement activeElement = this.webBrowser.Document.ActiveElement;
                    if ((activeElement != null) && !string.IsNullOrEmpty(activeElement.TagName) && (activeElement.TagName.ToLower() == "a"))
                    {
                        e.ReturnValue = false;
                        string attribute = activeElement.GetAttribute("href");
                        Process.Start(attribute);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Formats a colour as "#RRGGBB" with two uppercase hex digits per channel and drops alpha,
        /// so Color.FromArgb(250, 250, 250) becomes "#FAFAFA".
        /// </summary>
        private static string HexConverter(System.Drawing.Color color)
        {
            return "#" + color.R.ToString("X2") + color.G.ToString("X2") + color.B.ToString("X2");
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // KeyPreview lets the form see Escape first. Setting DialogResult ends the modal loop
            // with the CancelButton's result, such as No in YesNo mode or OK in OK mode. Returning
            // true stops further handling of the key.
            if (keyData == Keys.Escape)
            {
                this.DialogResult = this.CancelButton.DialogResult;
                return true;
            }
            else
                return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.pictureBoxImage = new ObdelixControls.PictureBox();
            this.labelText = new ObdelixControls.Label();
            this.panelTop = new ObdelixControls.Panel();
            this.labelTextLink = new ObdelixControls.LinkLabel();
            this.panelBottom = new ObdelixControls.Panel();
            this.lineTop = new ObdelixControls.LineSeparator();
            this.checkEditDontShow = new ObdelixControls.CheckBox();
            this.buttonCancel = new ObdelixControls.Button();
            this.buttonYes = new ObdelixControls.Button();
            this.buttonNo = new ObdelixControls.Button();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxImage)).BeginInit();
            this.panelTop.SuspendLayout();
            this.panelBottom.SuspendLayout();
            this.SuspendLayout();
            // 
            // pictureBoxImage
            // 
            this.pictureBoxImage.Location = new System.Drawing.Point(17, 23);
            this.pictureBoxImage.Margin = new System.Windows.Forms.Padding(0);
            this.pictureBoxImage.Name = "pictureBoxImage";
            this.pictureBoxImage.Size = new System.Drawing.Size(32, 32);
            this.pictureBoxImage.TabIndex = 0;
            this.pictureBoxImage.TabStop = false;
            // 
            // labelText
            // 
            this.labelText.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.labelText.LabelType = ObdelixControls.LabelType.Default;
            this.labelText.Location = new System.Drawing.Point(66, 25);
            this.labelText.Margin = new System.Windows.Forms.Padding(9, 0, 3, 0);
            this.labelText.Name = "labelText";
            this.labelText.Size = new System.Drawing.Size(328, 30);
            this.labelText.TabIndex = 1;
            this.labelText.Text = "Please note that you will not be able to undo the changes. \r\nWould you like to cr" +
    "eate a backup copy of the worksheet?";
            // 
            // panelTop
            // 
            this.panelTop.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(250)))), ((int)(((byte)(250)))), ((int)(((byte)(250)))));
            this.panelTop.Controls.Add(this.labelTextLink);
            this.panelTop.Controls.Add(this.labelText);
            this.panelTop.Controls.Add(this.pictureBoxImage);
            this.panelTop.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelTop.Location = new System.Drawing.Point(0, 0);
            this.panelTop.Margin = new System.Windows.Forms.Padding(0);
            this.panelTop.Name = "panelTop";
            this.panelTop.Padding = new System.Windows.Forms.Padding(25, 25, 25, 0);
            this.panelTop.PanelType = ObdelixControls.PanelType.Gray;
            this.panelTop.Size = new System.Drawing.Size(412, 85);
            this.panelTop.TabIndex = 1;
            this.panelTop.Text = null;
            // 
            // labelTextLink
            // 
            this.labelTextLink.Cursor = System.Windows.Forms.Cursors.Hand;
            this.labelTextLink.DisabledLinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(109)))), ((int)(((byte)(109)))), ((int)(((byte)(109)))));
            this.labelTextLink.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.labelTextLink.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(33)))), ((int)(((byte)(33)))));
            this.labelTextLink.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(33)))), ((int)(((byte)(33)))));
            this.labelTextLink.Location = new System.Drawing.Point(66, 25);
            this.labelTextLink.Margin = new System.Windows.Forms.Padding(9, 0, 3, 0);
            this.labelTextLink.Name = "labelTextLink";
            this.labelTextLink.Size = new System.Drawing.Size(328, 30);
            this.labelTextLink.TabIndex = 1;
            this.labelTextLink.TabStop = true;
            this.labelTextLink.Text = "Please note that you will not be able to undo the changes. ";
            this.labelTextLink.Visible = false;
            this.labelTextLink.VisitedLinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(33)))), ((int)(((byte)(33)))));
            this.labelTextLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.onHyperlinkClick);
            // 
            // panelBottom
            // 
            this.panelBottom.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(250)))), ((int)(((byte)(250)))), ((int)(((byte)(250)))));
            this.panelBottom.Controls.Add(this.lineTop);
            this.panelBottom.Controls.Add(this.checkEditDontShow);
            this.panelBottom.Controls.Add(this.buttonCancel);
            this.panelBottom.Controls.Add(this.buttonYes);
            this.panelBottom.Controls.Add(this.buttonNo);
            this.panelBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelBottom.Location = new System.Drawing.Point(0, 85);
            this.panelBottom.Name = "panelBottom";
            this.panelBottom.PanelType = ObdelixControls.PanelType.Gray;
            this.panelBottom.Size = new System.Drawing.Size(412, 51);
            this.panelBottom.TabIndex = 2;
            this.panelBottom.Text = null;
            // 
            // lineTop
            // 
            this.lineTop.Location = new System.Drawing.Point(6, 1);
            this.lineTop.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.lineTop.Name = "lineTop";
            this.lineTop.Size = new System.Drawing.Size(400, 1);
            this.lineTop.TabIndex = 13;
            this.lineTop.TabStop = false;
            this.lineTop.UseDefaultStyle = true;
            // 
            // checkEditDontShow
            // 
            this.checkEditDontShow.AutoSize = true;
            this.checkEditDontShow.Location = new System.Drawing.Point(16, 16);
            this.checkEditDontShow.Name = "checkEditDontShow";
            this.checkEditDontShow.Size = new System.Drawing.Size(191, 19);
            this.checkEditDontShow.TabIndex = 0;
            this.checkEditDontShow.Text = "Do not show this message again\u200B";
            this.checkEditDontShow.UseDefaultStyle = true;
            this.checkEditDontShow.Visible = false;
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.Badge = -1;
            this.buttonCancel.ButtonType = ObdelixControls.ButtonType.Default;
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Image = null;
            this.buttonCancel.Location = new System.Drawing.Point(316, 14);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(78, 24);
            this.buttonCancel.TabIndex = 3;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.WithArrow = false;
            // 
            // buttonYes
            // 
            this.buttonYes.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonYes.Badge = -1;
            this.buttonYes.ButtonType = ObdelixControls.ButtonType.AcceptButton;
            this.buttonYes.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonYes.Image = null;
            this.buttonYes.Location = new System.Drawing.Point(232, 14);
            this.buttonYes.Name = "buttonYes";
            this.buttonYes.Size = new System.Drawing.Size(78, 24);
            this.buttonYes.TabIndex = 2;
            this.buttonYes.Text = "OK";
            this.buttonYes.WithArrow = false;
            // 
            // buttonNo
            // 
            this.buttonNo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonNo.Badge = -1;
            this.buttonNo.ButtonType = ObdelixControls.ButtonType.Default;
            this.buttonNo.Image = null;
            this.buttonNo.Location = new System.Drawing.Point(248, 14);
            this.buttonNo.Name = "buttonNo";
            this.buttonNo.Size = new System.Drawing.Size(78, 24);
            this.buttonNo.TabIndex = 1;
            this.buttonNo.Text = "button1";
            this.buttonNo.Visible = false;
            this.buttonNo.WithArrow = false;
            // 
            // obdelixMessageBoxForm
            // 
            this.AcceptButton = this.buttonYes;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(250)))), ((int)(((byte)(250)))), ((int)(((byte)(250)))));
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(412, 136);
            this.Controls.Add(this.panelTop);
            this.Controls.Add(this.panelBottom);
            this.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "obdelixMessageBoxForm";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "obdelixMessageBoxForm";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxImage)).EndInit();
            this.panelTop.ResumeLayout(false);
            this.panelBottom.ResumeLayout(false);
            this.panelBottom.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
