/*
 * Checks that the date picker takes dates from its calendar popup and from keys, and shows or
 * hides its placeholder by focus. The first picker is shown on a form and driven through the
 * `pick` helper. The helper opens the popup, sets the calendar and raises its date-selected
 * handler directly. A second picker with a placeholder is then driven by focus, a mouse click and
 * an arrow key through `Ui.Run`, which runs its steps in order. `ValueChanging` and `ValueChanged`
 * handlers record what each change raised.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ObroVik.AddIns.ObdelixControls;
using Xunit;
using DateTimePicker = ObroVik.AddIns.ObdelixControls.DateTimePicker;
using Label = ObroVik.AddIns.ObdelixControls.Label;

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
            // The value lies inside the min and max set just above, so it is kept as given and
            // shown in the custom format on the next check.
            picker.Value = new DateTime(2026, 3, 1);
            Form form = Ui.Show(picker);
            try
            {
                Assert.Equal("2026-03-01", picker.Text);
                int changes = 0;
                // Counts every `ValueChanged` raised from here on, so a cancelled pick can be told
                // apart from one that went through.
                picker.ValueChanged += (sender, e) => changes++;
                Action<DateTime> pick = date =>
                {
                    picker.OpenPopup();
                    // The popup panel must carry the picker's own min and max dates, or the
                    // calendar could offer days the picker rejects.
                    var panel = Ui.Field<CalendarPopupPanel>(picker, "calendarPopupPanel");
                    Assert.Equal(picker.MinDate, panel.MinDate);
                    Assert.Equal(picker.MaxDate, panel.MaxDate);
                    var calendar = Ui.Field<MonthCalendar>(panel, "calendar");
                    calendar.SetDate(date);
                    // Setting the calendar alone does not reach the picker; the date-selected
                    // handler is what hands the date over.
                    Ui.Call(calendar, "OnDateSelected", new DateRangeEventArgs(date, date));
                };

                pick(new DateTime(2026, 5, 17));
                Assert.Equal(new DateTime(2026, 5, 17), picker.Value);
                Assert.Equal("2026-05-17", picker.Text);
                Assert.Equal(1, changes);

                // Cancels any pick in month 6, so the next pick leaves the value at its earlier
                // date and the change count at 1.
                picker.ValueChanging += (sender, e) => e.Cancel = ((DateTime)e.NewValue).Month == 6;
                pick(new DateTime(2026, 6, 1));
                Assert.Equal(new DateTime(2026, 5, 17), picker.Value);
                Assert.Equal(1, changes);
            }
            finally
            {
                form.Close();
            }

            // The placeholder shows while no date is given and the picker is not focused; a date changed by keys in the
            // picker itself is a change like one picked in the calendar.
            var typed = new DateTimePicker() { Width = 160, Format = DateTimePickerFormat.Custom, CustomFormat = "yyyy-MM-dd", Placeholder = "Pick a date" };
            var other = new System.Windows.Forms.Button() { Top = 60 };
            var keys = new Form() { Width = 300, Height = 200 };
            keys.Controls.Add(typed);
            keys.Controls.Add(other);
            var placeholder = Ui.Field<Label>(typed, "placeholderLabel");
            // The new picker's year is read before any key, so the expected year after one Up
            // press is `year + 1`.
            int year = ((DateTime)typed.Value).Year;
            var seen = new List<string>();
            typed.ValueChanging += (sender, e) => seen.Add("changing to " + ((DateTime)e.NewValue).Year);
            typed.ValueChanged += (sender, e) => seen.Add("changed");
            Ui.Run(keys,
                () => other.Focus(),
                () => { Assert.True(placeholder.Visible); Ui.Mouse(typed, 20, typed.Height / 2, 1); },
                () => { Assert.False(placeholder.Visible); Ui.Mouse(typed, 20, typed.Height / 2, 1); },
                () => Ui.Keys("Up"),
                () => other.Focus(),
                () =>
                {
                    // `ValueChanging` comes first and carries the new value, and `ValueChanged`
                    // follows it.
                    Assert.Equal(new[] { "changing to " + (year + 1), "changed" }, seen);
                    Assert.Equal(year + 1, ((DateTime)typed.Value).Year);
                    // After focus leaves, the placeholder stays hidden because the picker now
                    // holds a date set by the key.
                    Assert.False(placeholder.Visible);
                });
        }
    }
}
