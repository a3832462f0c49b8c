/*
 * Draws a step-progress line under the header of a control, plus a footer line along its bottom
 * edge. The owner passes its PaintEventArgs to OnPaint. The width between the side offsets is
 * split into intSteps segments separated by gaps of lineWidth. The first LineStep segments are
 * drawn in the step color and the rest in the plain line color. The property setters invalidate
 * the control so the next paint uses the new values.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ObroVik.AddIns.ObdelixControls;

namespace ObroVik.AddIns.Common
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class StepsPainter
    {
        /// <summary>
        /// Its size drives the layout, and the property setters invalidate it.
        /// </summary>
        private Control _userControl = null;

        private int headerHeight = 59;
        private int linesOffset = 6;
        private Color linesColor = Color.FromArgb(221, 221, 221);
        private Color linesColorStep = Color.FromArgb(69, 130, 191);

        /// <summary>
        /// Number of leading segments drawn in the step color, counting from 1.
        /// </summary>
        private int intHeaderLineStep = 1;
        public int LineStep
        {
            get { return intHeaderLineStep; }
            set { intHeaderLineStep = value; }
        }

        private int intSteps = 2;
        private bool boHeaderLineVisible = true;

        public StepsPainter(Control userControl, int intHeaderLineStep, int intSteps, bool isHeaderLineVisible = true)
        {
            this.intHeaderLineStep = intHeaderLineStep;
            this.intSteps = intSteps;
            this.boHeaderLineVisible = isHeaderLineVisible;

            _userControl = userControl;
            UpdateDPI();
        }

        public Control PaintControl
        {
            get { return _userControl; }
            set { _userControl = value; }
        }

        public int HeaderHeight
        {
            get
            {
                return headerHeight;
            }
            set
            {
                headerHeight = value;
                _userControl.Invalidate(false);
            }
        }

        public int LinesOffset
        {
            get
            {
                return linesOffset;
            }
            set
            {
                linesOffset = value;
                _userControl.Invalidate(false);
            }
        }

        public Color LinesColor
        {
            get
            {
                return linesColor;
            }
            set
            {
                linesColor = value;
                _userControl.Invalidate(false);
            }
        }

        public void UpdateDPI()
        {
            // Overwrites any HeaderHeight set earlier with the base 59 scaled for the control's
            // DPI.
            headerHeight = DPIUtils.GetDPISize(59, _userControl.GetDPI());
        }

        public void OnPaint(PaintEventArgs e)
        {
            // line color and size
            Pen linePen = new Pen(linesColor);

            Pen linePen2 = new Pen(linesColor);
            Pen linePen3 = new Pen(linesColorStep);

            // dynamic part of the line
            int lineWidth = DPIUtils.GetDPISize(2, (int)DPIUtils.DPI);
            // This is integer division, so leftover pixels stay undrawn at the right. For example,
            // Width 400, offset 6, lineWidth 2 and 2 steps give (400-12-2)/2 = 193.
            int stepWidth = Convert.ToInt32((_userControl.Width - linesOffset * 2 - lineWidth * (intSteps - 1)) / intSteps);
            // add and declare dash pattern
            linePen3.DashPattern = new float[] { stepWidth, lineWidth };
            linePen2.DashPattern = new float[] { stepWidth, lineWidth };

            // Right end of the last segment. With the example above, 6 + 386 + 2 = 394.
            int baseWidth = linesOffset + stepWidth * intSteps + lineWidth * (intSteps - 1);

            if (boHeaderLineVisible)
            {
                // draw goes to the right of start (x1,y1)
                Point start1 = new Point(linesOffset, headerHeight);
                // End of the colored part. With LineStep 1 this is 6 + 193 + 0 = 199, and the gray
                // part then runs from 201 to 394.
                int maxWidth1 = linesOffset + stepWidth * intHeaderLineStep + lineWidth * (intHeaderLineStep - 1);
                Point end1 = new Point(maxWidth1, headerHeight);
                e.Graphics.DrawLine(linePen3, start1, end1);

                // When LineStep is equal to or greater than intSteps, only the colored line is
                // drawn.
                if (intHeaderLineStep < intSteps)
                {
                    start1 = new Point(maxWidth1 + lineWidth, headerHeight);
                    end1 = new Point(baseWidth, headerHeight);
                    e.Graphics.DrawLine(linePen2, start1, end1);
                }
            }

            // draw footer line
            e.Graphics.DrawLine(linePen,
                                new Point(linesOffset, _userControl.Height - 1),
                                new Point(_userControl.Width - linesOffset - 1, _userControl.Height - 1));

            // The pens are created on every paint, so each one is disposed here.
            linePen.Dispose();
            linePen3.Dispose();
            linePen2.Dispose();
        }
    }
}
