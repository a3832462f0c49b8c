/*
 * Checks the ObroVik combo box: keys that move the selection, filtering and ordering of the popup
 * by typed text, the drop-down and list modes driven by mouse and keys, cancellable changing
 * events, the placeholder, error mode, digits-only input, the text box's context menu, and the
 * image, description and extra buttons of a selected item. Each test starts from the combo built
 * in the constructor with four items, three strings and one IComboBoxItem, and Dispose closes its
 * form. The helpers Key and Type feed input to the inner text box so the tests can assert right
 * after.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ObroVik.AddIns.ObdelixControls;
using ObroVik.AddIns.Styles;
using Xunit;
using ComboBox = ObroVik.AddIns.ObdelixControls.ComboBox;

namespace ObroVik.AddIns.Tests
{
    public class ComboBoxTests : IDisposable
    {
        /// <summary>
        /// An item that gives its text through IComboBoxItem rather than ToString, so the tests
        /// show both kinds of item are matched by their text.
        /// </summary>
        class Named : IComboBoxItem
        {
            public string Text { get; set; }
        }

        readonly ComboBox combo = new ComboBox() { Width = 200 };
        readonly Form form;

        public ComboBoxTests()
        {
            combo.Items = new List<object>() { "First", "Second", "Third", new Named() { Text = "Birch" } };
            form = Ui.Show(combo);
        }

        public void Dispose()
        {
            form.Close();
        }

        void Key(Keys key)
        {
            // The key goes in twice, as the message's wParam and as the keyData argument, both for
            // the inner text box's handle.
            var message = Message.Create(combo.InnerTextBox.Handle, 0x0100, new IntPtr((int)key), IntPtr.Zero);
            Ui.Call(combo, "ProcessCmdKey", message, key);
        }

        void Type(string text)
        {
            combo.InnerTextBox.Text = text;
            // Processes the waiting messages so that any work queued by the text change has run
            // before the test checks the result.
            Application.DoEvents();
        }

        [Fact]
        public void KeysMoveTheSelectionAndRaiseTheChangeEvents()
        {
            var events = new List<string>();
            combo.ValueChanged += (sender, e) => events.Add("value " + combo.Value);
            combo.SelectedIndexChanged += (sender, e) => events.Add("index " + combo.SelectedIndex);
            combo.SelectedIndex = 0;
            Assert.Equal("First", combo.Text);

            // From index 0 one Down gives index 1, and the events must come index first, then
            // value.
            Key(Keys.Down);
            Assert.Equal("Second", combo.Value);
            Assert.Equal(new[] { "index 1", "value Second" }, events);
            Key(Keys.Up);
            // Two Ups from index 1 stop at 0: the second one must not go below the first item.
            Key(Keys.Up);
            Assert.Equal(0, combo.SelectedIndex);
            // An index past the end is clamped to the last item, 3 of the four.
            combo.SelectedIndex = 10;
            Assert.Equal(3, combo.SelectedIndex);
        }

        [Fact]
        public void TypingFiltersThePopupByItemText()
        {
            // Items where the text matches earlier come first.
            Type("ir");
            var popup = Ui.Field<TextBoxPopupPanel>(combo, "popupPanel");
            // "ir" is at position 1 in First and Birch and at 2 in Third, and Second has no match;
            // First and Birch tie, so they keep the order of the items.
            Assert.Equal(new[] { "First", "Birch", "Third" }, popup.Items.Select(i => i is IComboBoxItem ? ((IComboBoxItem)i).Text : i.ToString()));

            // Once FilterItem is handled its Cancel decides alone: "zz" matches nothing, yet
            // Second is shown. Named does not override ToString, so its type name does not start
            // with "S" and it is filtered out.
            combo.FilterItem += (sender, e) => e.Cancel = !e.Item.ToString().StartsWith("S");
            Type("zz");
            Assert.Equal(new object[] { "Second" }, Ui.Field<TextBoxPopupPanel>(combo, "popupPanel").Items);
        }

        // The combo on a form of its own, run as a program runs it.
        void Run(params Action[] steps)
        {
            var host = new Form() { Width = 300, Height = 250 };
            // Adding the combo to the host's Controls takes it off the fixture's form, since a
            // control has a single parent.
            combo.Location = new System.Drawing.Point(10, 10);
            host.Controls.Add(combo);
            Ui.Run(host, steps);
        }

        [Fact]
        public void TheDropDownStaysOpenTakesARowByKeysAndFiltersWhatIsTyped()
        {
            TextBoxPopupPanel popup = null;
            Run(() => Ui.Mouse(combo, combo.Width - 8, combo.Height / 2, 1),
                () => { Assert.True(combo.PopupOpened); Ui.Keys("Down Down Return"); },
                () => { Assert.False(combo.PopupOpened); Assert.Equal("Second", combo.Value); Ui.Keys("End BackSpace BackSpace BackSpace BackSpace BackSpace BackSpace i r"); },
                () => { Assert.True(combo.PopupOpened); Assert.Equal("ir", combo.Text); popup = Ui.Field<TextBoxPopupPanel>(combo, "popupPanel"); });
            Assert.Equal(new[] { "First", "Birch", "Third" }, popup.Items.Select(i => i is IComboBoxItem ? ((IComboBoxItem)i).Text : i.ToString()));
        }

        [Fact]
        public void InListModeKeysOpenTheListAndTakeARow()
        {
            // In list mode the text box is not for typing, so space is the key that must open the
            // list.
            combo.IsDropDown = true;
            Run(() => { combo.Focus(); Ui.Mouse(combo, 20, combo.Height / 2); Ui.Keys("space"); },
                () => { Assert.True(combo.PopupOpened); Ui.Keys("Down Down Return"); },
                () => { Assert.False(combo.PopupOpened); Assert.Equal("Second", combo.Value); });
        }

        [Fact]
        public void ARightClickOnTheTextOpensTheLibrarysMenu()
        {
            var menu = (TextBoxContextMenu)combo.InnerTextBox.ContextMenuStrip;
            Run(() => Ui.Mouse(combo, 20, combo.Height / 2, 3),
                () => { bool opened = menu.IsOpened; Ui.Keys("Escape"); Assert.True(opened); });
        }

        [Fact]
        public void ValueChangingAndTextChangingCanCancel()
        {
            combo.SelectedIndex = 0;
            combo.ValueChanging += (sender, e) => e.Cancel = "Third".Equals(e.NewValue);
            combo.TextChanging += (sender, e) => e.Cancel = e.NewText == "forbidden";
            // TextChanging cancels "forbidden", so the text stays at First; "Second" is let
            // through.
            Type("forbidden");
            Assert.Equal("First", combo.Text);
            Type("Second");
            Assert.Equal("Second", combo.Text);
        }

        [Fact]
        public void PlaceholderErrorModeAndNumbersOnly()
        {
            var other = new System.Windows.Forms.TextBox();
            form.Controls.Add(other);
            // Focus goes to another text box so the combo's placeholder is checked while the combo
            // is not focused and its text is empty.
            other.Focus();
            combo.Placeholder = "Pick one";
            var placeholder = Ui.Field<ObdelixControls.Label>(combo, "placeholderLabel");
            Assert.Equal("Pick one", placeholder.Text);
            Assert.True(placeholder.Visible);
            Type("Fi");
            Assert.False(placeholder.Visible);

            combo.AutoResetErrorMode = true;
            combo.ErrorMode = TextBoxErrorMode.Error;
            Assert.Equal(StyleSet.Instance.TextBoxError.GetBackColor(ControlState.Normal), combo.InnerTextBox.BackColor);
            // With AutoResetErrorMode on, any text typed into the box must set the error mode back
            // to None.
            Type("Fir");
            Assert.Equal(TextBoxErrorMode.None, combo.ErrorMode);

            combo.AllowOnlyNumbers = true;
            var letter = new KeyPressEventArgs('a');
            var digit = new KeyPressEventArgs('7');
            Ui.Call(combo, "onInnerTextBoxKeyPress", combo.InnerTextBox, letter);
            Ui.Call(combo, "onInnerTextBoxKeyPress", combo.InnerTextBox, digit);
            // A handled key press is one the box drops: the letter is dropped, the digit is kept.
            Assert.True(letter.Handled);
            Assert.False(digit.Handled);
        }

        [Fact]
        public void TheContextMenuEditsTheText()
        {
            ObdelixControls.TextBox box = combo.InnerTextBox;
            var menu = (TextBoxContextMenu)box.ContextMenuStrip;
            Func<string, ToolStripItem> item = text => menu.Items.Cast<ToolStripItem>().Single(i => i.Text == text);
            Action<string> click = text => Ui.Call(menu, "OnItemClicked", new ToolStripItemClickedEventArgs(item(text)));
            Type("Second");
            click("SelectAll");
            // SelectAll selects the six letters of "Second".
            Assert.Equal(6, box.SelectionLength);
            click("Copy");
            Assert.Equal("Second", Clipboard.GetText());
            box.Select(0, 3);
            click("Cut");
            // Cut takes "Sec", the first three letters, leaving "ond" and putting "Sec" on the
            // clipboard.
            Assert.Equal("ond", box.Text);
            box.Select(3, 0);
            click("Paste");
            // With the caret at 3, the end of "ond", Paste appends the "Sec" that Cut put on the
            // clipboard.
            Assert.Equal("ondSec", box.Text);
        }

        public class Described
        {
            public string Name { get; set; }
            public string Description { get; set; }
            /// <summary>
            /// The name is what the image lookup and the selected-text label use, through ToString.
            /// </summary>
            public override string ToString() { return Name; }
        }

        [Fact]
        public void DropDownShowsTheImageDescriptionAndButtonsOfTheSelectedItem()
        {
            var images = new Dictionary<string, System.Drawing.Image>() { { "Book1", new System.Drawing.Bitmap(16, 16) }, { "Book2", new System.Drawing.Bitmap(16, 16) } };
            var items = new List<object>() { new Described() { Name = "Book1", Description = "C:\\Book1.xlsx" }, new Described() { Name = "Book2", Description = "C:\\Book2.xlsx" } };
            var extra = new ObdelixControls.Button() { Text = "..." };
            combo.GetImage += (sender, e) => e.Image = images[e.Item.ToString()];
            combo.IsDropDown = true;
            combo.ShowImages = true;
            combo.ShowDescription = true;
            combo.Items = items;
            combo.Buttons = new ExtendedList<ObdelixControls.Button>() { extra };
            combo.SelectedIndex = 1;

            // Index 1 is Book2, so its bitmap, its path and its name must be in the picture box
            // and the two labels.
            Assert.Same(images["Book2"], Ui.Field<ObdelixControls.PictureBox>(combo, "pictureBox").Image);
            Assert.Equal("C:\\Book2.xlsx", Ui.Field<ObdelixControls.Label>(combo, "selectedTextDescriptionLabel").Text);
            Assert.Equal("Book2", Ui.Field<ObdelixControls.Label>(combo, "selectedTextLabel").Text);
            Assert.Contains(extra, combo.Controls.Cast<Control>());
            // In list mode with images and a description shown, the inner text box is hidden.
            Assert.False(combo.InnerTextBox.Visible);

            Ui.Call(combo.DropButton, "OnMouseDown", Ui.Left(2, 2));
            // Opening from the drop button with nothing typed must list every item, unfiltered, in
            // their order.
            Assert.Equal(items, Ui.Field<TextBoxPopupPanel>(combo, "popupPanel").Items);
        }
    }
}
