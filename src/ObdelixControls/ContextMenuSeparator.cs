/*
 * A non-selectable menu item drawn as a horizontal rule. OnPaint fills the item with the context
 * menu's Normal back color, or white if that is empty, and then draws a line in the style's
 * LineColor and LineHeight. The line is vertically centered and inset by LinePaddings scaled to
 * the DPI. The style comes from the shared StyleSet.Instance.ContextMenuSeparator when
 * UseDefaultStyle is true, otherwise from this item's own Style. The height is the style
 * DefaultHeight scaled through DPIUtils.GetDPISize.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using ObroVik.AddIns;
using ObroVik.AddIns.Common;
using ObroVik.AddIns.Styles;

namespace ObroVik.AddIns.ObdelixControls
{
    [ComVisible(false)]
    public class ContextMenuSeparator : ToolStripMenuItem
    {
        #region private Fields
        /// <summary>
        /// -1 means no DPI has been assigned, so the getter keeps returning DPIUtils.DPI until one
        /// is set.
        /// </summary>
        private int dpi = -1;
        private float dpiFactor = 1f;
        private bool useDefaultStyle = true;
        private ContextMenuSeparatorStyle contextMenuSeparatorStyle = new ContextMenuSeparatorStyle(StyleSet.Instance, null);
        #endregion private Fields

        #region Properties
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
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
                // Assigning the same DPI returns early. A new value recomputes the height and then
                // repaints.
                if (this.dpi == value)
                    return;
                this.dpi = value;
                this.Size = this.GetPreferredSize(Size.Empty);
                this.Invalidate();
            }
        }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public float DPIFactor
        {
            get
            {
                return this.dpiFactor;
            }
            set
            {
                // Only a change of value triggers a repaint.
                if (this.dpiFactor == value)
                    return;
                this.dpiFactor = value;
                this.Invalidate();
            }
        }
        /// <summary>
        /// Evaluated on each access, so switching UseDefaultStyle affects the next measure and
        /// paint.
        /// </summary>
        private ContextMenuSeparatorStyle currentStyle
        {
            get
            {
                if (this.UseDefaultStyle)
                    return StyleSet.Instance.ContextMenuSeparator;
                return this.Style;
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
                this.Invalidate();
            }
        }
        [Category("Custom")]
        [Description("Style")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public ContextMenuSeparatorStyle Style
        {
            get
            {
                return this.contextMenuSeparatorStyle;
            }
            set
            {
                this.contextMenuSeparatorStyle = value;
                this.Invalidate();
            }
        }
        #endregion Properties

        #region Overrides
        /// <summary>
        /// Always false, so the separator can never be selected.
        /// </summary>
        public override bool CanSelect
        {
            get
            {
                return false;
            }
        }

        #endregion Overrides

        public ContextMenuSeparator()
            : base()
        {
            // Zero padding and margin leave the line insets entirely to the style's LinePaddings.
            this.Padding = new System.Windows.Forms.Padding(0);
            this.Margin = new System.Windows.Forms.Padding(0);
        }

        public override Size GetPreferredSize(Size constrainingSize)
        {
            Size ps = base.GetPreferredSize(constrainingSize);
            // The width comes from the base measurement, and the height is replaced by the style
            // DefaultHeight scaled to the current DPI.
            ps.Height = DPIUtils.GetDPISize(this.currentStyle.DefaultHeight, this.DPI);
            return ps;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Rectangle rect = new Rectangle(Point.Empty, this.Size);
            // The background is painted first so the area around the line matches the menu.
            Color backColor = currentStyle.Parent.ContextMenu.Normal.BackColor;
            if (Utils.IsEmptyColor(backColor))
                backColor = Color.White;
            
            SolidBrush br = new SolidBrush(backColor);
            e.Graphics.FillRectangle(br, rect);
            br.Dispose(); br = null;
            
            backColor = currentStyle.LineColor;
            // If LineColor is empty, only the background is drawn.
            if (!Utils.IsEmptyColor(backColor))
            {
                Pen pen = new Pen(backColor, this.currentStyle.LineHeight);
                // The pen width is LineHeight, and y centers the line: a 9 px item with LineHeight
                // 1 gives y = (9-1)/2 = 4.
                int y = Convert.ToInt32((rect.Height - currentStyle.LineHeight) / 2);
                // The line runs from the left inset to the item width minus the right inset.
                e.Graphics.DrawLine(pen, 
                    rect.X + DPIUtils.GetDPISize(this.currentStyle.LinePaddings.Left, this.DPI), y,
                    rect.X + rect.Width - DPIUtils.GetDPISize(this.currentStyle.LinePaddings.Right, this.DPI), y);
                pen.Dispose(); pen = null;
            }
        }    
    }
}
