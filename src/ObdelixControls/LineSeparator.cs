/*
 * Draws a one-line separator, picking its orientation from the control's shape: wider than tall
 * gives a horizontal line through the middle, otherwise a vertical one. The colour and thickness
 * come from the shared StyleSet.Instance.LineSeparator style unless UseDefaultStyle is turned off,
 * in which case the instance Style is used. Each property setter only invalidates, and OnPaint
 * reads the current values, so changes show on the next repaint. A static helper builds sample
 * separators in both orientations for previewing.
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
    public class LineSeparator : Control
    {
        /// <summary>
        /// -1 means no DPI has been assigned, so the getter returns the shared DPIUtils value
        /// converted to an int.
        /// </summary>
        private int dpi = -1;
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
                if (dpi == -1)
                    return Convert.ToInt32(ObroVik.AddIns.Common.DPIUtils.DPI);
                else
                    return dpi;
            }
            set
            {

                if (dpi == value) return;
                dpi = value;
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
                Invalidate();
            }
        }

        private bool useDefaultStyle = true;
        /// <summary>
        /// Read only when UseDefaultStyle is false. While it is true, changes to Style have no
        /// visible effect.
        /// </summary>
        private LineSeparatorStyle lineStyle = new LineSeparatorStyle(StyleSet.Instance);

        private LineSeparatorStyle currentStyle
        {
            get
            {
                // The default is true, so a new separator draws with the shared style until this
                // is switched off.
                if (UseDefaultStyle == true)
                {
                    return StyleSet.Instance.LineSeparator;
                }
                return Style;
            }
        }

        /// <summary>
        /// Gets/sets whether to use a default style of the control
        /// </summary>
        [Category("Custom")]
        [Description("Use default style")]
        public bool UseDefaultStyle
        {
            get
            {
                return useDefaultStyle;
            }
            set
            {
                useDefaultStyle = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Gets/sets the separator style
        /// </summary>
        [Category("Custom")]
        [Description("Style")]
        [TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public LineSeparatorStyle Style
        {
            get
            {
                return lineStyle;
            }
            set
            {
                lineStyle = value;
                Invalidate();
            }
        }

        public LineSeparator()
        {
            // Turning off Selectable and TabStop keeps the separator out of keyboard focus and tab
            // order. UserPaint with double buffering lets OnPaint draw everything.
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer | ControlStyles.OptimizedDoubleBuffer, true);
            SetStyle(ControlStyles.Selectable, false);
            TabStop = false;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Rectangle displayRectangle = this.DisplayRectangle;

            Color backColor = Utils.GetParentBackColor(this);
            // A transparent parent colour becomes white, so the area around the line is always
            // filled opaquely.
            if (backColor == Color.Transparent)
                backColor = Color.White;
            SolidBrush br = new SolidBrush(backColor);
            e.Graphics.FillRectangle(br, displayRectangle);
            br.Dispose(); br = null;

            int lineWidth = currentStyle.LineWidth;
            backColor = currentStyle.GetBackColor(this.Enabled ? ControlState.Normal : ControlState.Disabled);
            // An empty style colour or a non-positive thickness leaves only the background fill,
            // so the line can be hidden through the style.
            if (Utils.IsEmptyColor(backColor))
                return;
            if (lineWidth <= 0)
                return;

            Pen pen = new Pen(backColor, lineWidth);
            // A square control also takes the vertical branch, since only a strictly greater width
            // gives a horizontal line.
            if (this.Width > this.Height)
            {
                // Integer division centres the line. For example, a height of 10 with a line width
                // of 2 puts it at Y + 4. The ends are inset by the control Padding plus the
                // style's LinePaddings.
                int top = displayRectangle.Y + Convert.ToInt32((displayRectangle.Height - lineWidth) / 2);
                e.Graphics.DrawLine(pen, new Point(displayRectangle.X + Padding.Left + currentStyle.LinePaddings.Left, top), new Point(displayRectangle.X + Width - Padding.Right - currentStyle.LinePaddings.Right, top));
            }
            else
            {
                // The vertical case centres the same way across the width. The end points are
                // inset by Padding.Top and Padding.Bottom and the style's top and bottom
                // LinePaddings.
                int left = displayRectangle.X + Convert.ToInt32((displayRectangle.Width - lineWidth) / 2);
                e.Graphics.DrawLine(pen, new Point(left, displayRectangle.X + Padding.Top + currentStyle.LinePaddings.Top), new Point(left, displayRectangle.X + Height - Padding.Bottom - currentStyle.LinePaddings.Bottom));
            }
            pen.Dispose(); pen = null;
        }

        /// <summary>
        /// Builds six samples. The first three are wider than tall and draw horizontal lines, with
        /// the second disabled to show the Disabled colour. The last three are taller than wide and
        /// draw vertical lines.
        /// </summary>
        static public List<System.Windows.Forms.Control> GetPreviewControls()
        {
            List<System.Windows.Forms.Control> result = new List<System.Windows.Forms.Control>();

            LineSeparator s1 = new LineSeparator();
            s1.Size = new System.Drawing.Size(100, 10);
            result.Add(s1);

            LineSeparator s2 = new LineSeparator();
            s2.Size = new System.Drawing.Size(200, 10);
            s2.Enabled = false;
            result.Add(s2);

            LineSeparator s3 = new LineSeparator();
            s3.Size = new System.Drawing.Size(300, 10);
            result.Add(s3);

            LineSeparator s4 = new LineSeparator();
            s4.Size = new System.Drawing.Size(10, 100);
            result.Add(s4);

            LineSeparator s5 = new LineSeparator();
            s5.Tag = "Horizontal";
            s5.Size = new System.Drawing.Size(10, 150);
            result.Add(s5);

            LineSeparator s6 = new LineSeparator();
            s6.Tag = "Horizontal";
            s6.Size = new System.Drawing.Size(10, 300);
            result.Add(s6);

            return result;
        }
    }

}
