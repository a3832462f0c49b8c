using System;
using System.Windows.Forms;
using ObroVik.AddIns.ObdelixControls;
using Xunit;
using DateTimePicker = ObroVik.AddIns.ObdelixControls.DateTimePicker;

namespace ObroVik.AddIns.Tests
{
    public class DateTimePickerTests
    {
        [Fact]
        public void TheCalendarPicksADateUnlessValueChangingCancels()
        {
            var picker = new DateTimePicker() { Width = 160, Format = DateTimePickerFormat.Custom, CustomFormat = "yyyy-MM-dd" };
            picker.MinDate = new DateTime(2026, 1, 1);
            picker.MaxDate = new DateTime(2026, 12, 31);
            picker.Value = new DateTime(2026, 3, 1);
            Form form = Ui.Show(picker);
            try
            {
                Assert.Equal("2026-03-01", picker.Text);
                int changes = 0;
                picker.ValueChanged += (sender, e) => changes++;
                Action<DateTime> pick = date =>
                {
                    picker.OpenPopup();
                    var panel = Ui.Field<CalendarPopupPanel>(picker, "calendarPopupPanel");
                    Assert.Equal(picker.MinDate, panel.MinDate);
                    Assert.Equal(picker.MaxDate, panel.MaxDate);
                    var calendar = Ui.Field<MonthCalendar>(panel, "calendar");
                    calendar.SetDate(date);
                    Ui.Call(calendar, "OnDateSelected", new DateRangeEventArgs(date, date));
                };

                pick(new DateTime(2026, 5, 17));
                Assert.Equal(new DateTime(2026, 5, 17), picker.Value);
                Assert.Equal("2026-05-17", picker.Text);
                Assert.Equal(1, changes);

                picker.ValueChanging += (sender, e) => e.Cancel = ((DateTime)e.NewValue).Month == 6;
                pick(new DateTime(2026, 6, 1));
                Assert.Equal(new DateTime(2026, 5, 17), picker.Value);
                Assert.Equal(1, changes);
            }
            finally
            {
                form.Close();
            }
        }
    }
}
