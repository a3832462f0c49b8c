/*
 * Checks the TabControl's header clicks, selection and page lists on a fresh 400 by 150 control
 * with three pages for every test. ClickHeader finds a header's centre by adding header widths
 * from the left padding, then feeds a left press to the protected OnMouseDown through Ui.Call. The
 * tests follow which page is selected and visible as pages are clicked, removed, inserted or
 * hidden, and how a cancelling TabChanging handler holds the selection.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ObroVik.AddIns.ObdelixControls;
using ObroVik.AddIns.Styles;
using Xunit;
using TabControl = ObroVik.AddIns.ObdelixControls.TabControl;
using TabPage = ObroVik.AddIns.ObdelixControls.TabPage;

namespace ObroVik.AddIns.Tests
{
    public class TabControlTests
    {
        readonly TabControl tabs = new TabControl() { Width = 400, Height = 150 };
        readonly TabPage first = new TabPage() { Text = "First" };
        readonly TabPage second = new TabPage() { Text = "Second" };
        readonly TabPage third = new TabPage() { Text = "Third" };

        public TabControlTests()
        {
            tabs.TabPages.Add(first);
            tabs.TabPages.Add(second);
            tabs.TabPages.Add(third);
        }

        // A click on the middle of the header of the page at index, as TabControl lays the headers out.
        void ClickHeader(int index)
        {
            // For example, with a left padding of 4 and widths 60, 70 and 80, index 2 gives 4 + 60
            // + 70 + 80 / 2 = 174; a hidden page adds 0.
            int x = StyleSet.Instance.TabHeader.LeftPadding;
            for (int i = 0; i < index; i++)
                x += tabs.TabPages[i].GetTabWidth(StyleSet.Instance.TabHeader);
            x += tabs.TabPages[index].GetTabWidth(StyleSet.Instance.TabHeader) / 2;
            Ui.Call(tabs, "OnMouseDown", Ui.Left(x, 5));
        }

        [Fact]
        public void AClickOnAHeaderSwitchesThePage()
        {
            Form form = Ui.Show(tabs);
            try
            {
                Assert.Same(tabs, second.ParentTabControl);
                Assert.Equal(0, tabs.SelectedIndex);
                Assert.True(first.Visible);
                // Pages sit just below the header row.
                Assert.Equal(StyleSet.Instance.TabHeader.DefaultHeight, second.Top);

                ClickHeader(2);
                Assert.Same(third, tabs.SelectedTab);
                Assert.True(third.Visible);
                Assert.False(first.Visible);
            }
            finally
            {
                form.Close();
            }
        }

        [Fact]
        public void RemovingOrInsertingBeforeTheSelectedPageShowsThePageNowAtItsIndexUnlessTabChangingCancels()
        {
            Form form = Ui.Show(tabs);
            try
            {
                var selected = new List<TabPage>();
                tabs.SelectedIndex = 1;
                tabs.SelectedIndexChanged += (sender, e) => selected.Add(tabs.SelectedTab);
                // Removing the selected second page keeps index 1, which now holds third.
                // Inserting at 0 then keeps index 1 again, which now holds first, so the event
                // sees third and then first.
                tabs.TabPages.Remove(second);
                Assert.True(third.Visible);
                tabs.TabPages.Insert(0, new TabPage() { Text = "New" });
                Assert.True(first.Visible);
                Assert.False(third.Visible);
                Assert.Equal(new[] { third, first }, selected);

                TabChangingEventArgs asked = null;
                tabs.TabChanging += (sender, e) => { asked = e; e.Cancel = true; };
                // With the change cancelled, the insert pushes first to index 2 and the selection
                // follows it there. TabChanging reports 2 as the old index, and first stays shown.
                tabs.TabPages.Insert(0, new TabPage() { Text = "Other" });
                Assert.Equal(2, asked.OldIndex);
                Assert.Same(first, tabs.SelectedTab);
                Assert.Equal(2, tabs.SelectedIndex);
                Assert.True(first.Visible);
            }
            finally
            {
                form.Close();
            }
        }

        [Fact]
        public void TabChangingCanCancelAndHiddenPagesHaveNoHeader()
        {
            TabChangingEventArgs asked = null;
            // Only the move from page 0 to page 1 is cancelled; any other change goes through.
            tabs.TabChanging += (sender, e) => { asked = e; e.Cancel = tabs.SelectedIndex == 0 && e.NewIndex == 1; };
            ClickHeader(1);
            Assert.Equal(0, asked.OldIndex);
            Assert.Equal(1, asked.NewIndex);
            Assert.Equal(0, tabs.SelectedIndex);

            // A hidden page has no header width, so the third header now starts where the second
            // one did.
            second.Hidden = true;
            Assert.Equal(0, second.GetTabWidth(StyleSet.Instance.TabHeader));
            ClickHeader(2);
            Assert.Equal(2, tabs.SelectedIndex);

            // Removing the selected page also removes it from Controls and sends the selection
            // back to 0.
            tabs.TabPages.Remove(third);
            Assert.DoesNotContain(third, tabs.Controls.Cast<Control>());
            Assert.Equal(0, tabs.SelectedIndex);

            tabs.TabPages.Add(third);
            ClickHeader(2);
            Assert.Same(third, tabs.SelectedTab);
            Assert.Contains(third, tabs.Controls.Cast<Control>());
        }
    }
}
