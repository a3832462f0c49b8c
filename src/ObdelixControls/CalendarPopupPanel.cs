/*
 * Wraps a month calendar in a panel one pixel larger on each side, so the panel's back colour
 * shows as a border, and passes the calendar's selected date and date range through. The host
 * listens for OnSelectedDateChanged and OnNeedToClose. A close is asked for on Escape, on a
 * selection made while Enter or Space is held, or on a second selection within the system
 * double-click time of the previous one. The inner CustomMonthCalendar reports its size once its
 * window handle exists, and the panel then resizes to match.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using ObroVik.AddIns.Common;

namespace ObroVik.AddIns.ObdelixControls
{
	/// <summary>
	///	The CalendarPopupPanel object.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class CalendarPopupPanel : UserControl
	{
		/// <summary>
		/// Gets or sets the monitor's DPI.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		public int DPI
		{
			get
			{
				return dpi == -1 ? Convert.ToInt32(DPIUtils.DPI) : dpi;
			}
			set
			{
				if (dpi == value) return;

				dpi = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Gets or sets the monitor's DPI factor.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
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

		/// <summary>
		/// -1 means no DPI was set, so the DPI getter falls back to DPIUtils.DPI.
		/// </summary>
		private int dpi = -1;
		private float dpiFactor = 1f;

		public event EventHandler OnNeedToClose;
		public event EventHandler OnSelectedDateChanged;

		private CustomMonthCalendar calendar = null;
		/// <summary>
		/// Starts true; in this panel only the Escape handler assigns it.
		/// </summary>
		public bool Cancelled = true;
		/// <summary>
		/// Time of the last date selection; onCalendarDateSelected compares against it to detect a
		/// double-click.
		/// </summary>
		private DateTime mouseDownTime = DateTime.Now;
		private bool enterOrSpacePressed = false;

		public Size CalenderPreferredSize
		{
			get
			{
				// An unbounded proposed size asks the calendar for its natural size without any
				// constraint.
				return calendar.GetPreferredSize(new Size(Int32.MaxValue, Int32.MaxValue));
			}
		}

		public DateTime SelectedDate
		{
			get
			{
				return calendar.SelectionStart;
			}
			set
			{
				calendar.SelectionStart = value;
			}
		}

		public DateTime MinDate
		{
			get
			{
				return calendar.MinDate;
			}
			set
			{
				calendar.MinDate = value;
			}
		}

		public DateTime MaxDate
		{
			get
			{
				return calendar.MaxDate;
			}
			set
			{
				calendar.MaxDate = value;
			}
		}

		public CalendarPopupPanel()
		{
			this.initControls();
		}

		private void initControls()
		{
			this.Padding = new Padding(1);
			this.BackColor = ObroVik.AddIns.Styles.StyleSet.Instance.TextBox.PopupBorderColor;

			// Calendar
			this.calendar = new CustomMonthCalendar();
			// Subscribed before the calendar is added to Controls, so the handler is already
			// attached when the handle is created.
			this.calendar.AfterHandleCreated += onCalendarAfterHandleCreated;

			this.calendar.Location = new Point(0, 0);
			this.calendar.Size = calendar.GetPreferredSize(new Size(0, 0));
			this.calendar.MaxSelectionCount = 1;
			this.calendar.DateChanged += onCalendarDateChanged;
			this.calendar.DateSelected += onCalendarDateSelected;
			this.calendar.KeyDown += onKeyDown;
			this.calendar.KeyUp += onKeyUp;

			// The font is read once here, using the DPI value at construction time.
			this.calendar.Font = ObroVik.AddIns.Styles.StyleSet.Instance.TextBox.GetFont(ObroVik.AddIns.Styles.ControlState.Normal, this.DPI);
			this.calendar.ForeColor = ObroVik.AddIns.Styles.StyleSet.Instance.TextBox.GetForeColor(ObroVik.AddIns.Styles.ControlState.Normal);
			this.calendar.TitleForeColor = calendar.ForeColor;

			// Provisional size; onCalendarAfterHandleCreated replaces it with the real calendar
			// size once the handle exists.
			this.Size = calendar.GetPreferredSize(new Size(0, 0));

			this.Controls.Add(this.calendar);
		}

		private void onCalendarDateChanged(object sender, DateRangeEventArgs e)
		{
			// Moving the last-selection time back an hour means the next DateSelected cannot fall
			// inside the double-click window, so a navigation change followed by one click does
			// not close the popup.
			mouseDownTime = DateTime.Now.Subtract(new TimeSpan(1, 0, 0));
		}

		private void onCalendarDateSelected(object sender, DateRangeEventArgs e)
		{
			if (OnSelectedDateChanged != null)
				OnSelectedDateChanged(this, EventArgs.Empty);

			if (this.enterOrSpacePressed)
			{
				this.enterOrSpacePressed = false;

				if (OnNeedToClose != null)
					OnNeedToClose(this, EventArgs.Empty);
			}

			// For example, with a 500 ms double-click time, selections 300 ms apart close the
			// popup, while selections 700 ms apart do not.
			if ((DateTime.Now - mouseDownTime).TotalMilliseconds <= SystemInformation.DoubleClickTime)
			{
				if (OnNeedToClose != null)
					OnNeedToClose(this, EventArgs.Empty);
			}

			mouseDownTime = DateTime.Now;
		}

		private void onCalendarAfterHandleCreated(object sender, CustomMonthCalendarAfterHandleCreatedArgs e)
		{
			// An empty size is ignored so the panel keeps its provisional size.
			if (e.NewSize == Size.Empty) return;

			this.Size = e.NewSize;
		}

		private void onKeyUp(object sender, KeyEventArgs e)
		{
			// Releasing any key clears the flag, so a later mouse selection is not treated as a
			// keyboard commit.
			this.enterOrSpacePressed = false;
		}

		private void onKeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Escape)
			{
				if (e.KeyCode == Keys.Escape)
				{
					e.Handled = true;
					Cancelled = true;
				}

				if (OnNeedToClose != null)
					OnNeedToClose(this, EventArgs.Empty);
			}
			else if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Space)
			{
				this.enterOrSpacePressed = true;
			}
		}
	}

	public class CustomMonthCalendar : System.Windows.Forms.MonthCalendar
	{
		public event EventHandler<CustomMonthCalendarAfterHandleCreatedArgs> AfterHandleCreated;

		public CustomMonthCalendar()
			: base()
		{
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);

			// Passes a copy of the calendar's current size, which is the size it has once its
			// window handle has been created.
			if (this.IsHandleCreated && AfterHandleCreated != null)
				this.AfterHandleCreated(this, new CustomMonthCalendarAfterHandleCreatedArgs(new Size(this.Size.Width, this.Size.Height)));
		}
	}

	public class CustomMonthCalendarAfterHandleCreatedArgs : System.EventArgs
	{
		private Size newSize = Size.Empty;
		public Size NewSize
		{
			get { return this.newSize; }
			set { this.newSize = value; }
		}

		public CustomMonthCalendarAfterHandleCreatedArgs(Size size)
			: base()
		{
			this.newSize = size;
		}
	}
}
