/*
 * Builds and runs a demo window that shows the add-in controls on a CommonForm. The form's
 * constructor fills a full-size FlowLayoutPanel with one Button for each ButtonType value and one
 * of each other control, and attaches a context menu to the form. It also adds an "ask" button
 * that opens a question dialog and prints the answer to the console. Main turns on visual styles
 * and runs the form on a single-threaded apartment thread.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ObroVik.AddIns.Common;
using ObroVik.AddIns.ObdelixControls;
using ObroVik.AddIns.Styles;
using ObroVik.AddIns.Templates;
using Button = ObroVik.AddIns.ObdelixControls.Button;
using CheckBox = ObroVik.AddIns.ObdelixControls.CheckBox;
using ComboBox = ObroVik.AddIns.ObdelixControls.ComboBox;
using ContextMenu = ObroVik.AddIns.ObdelixControls.ContextMenu;
using DateTimePicker = ObroVik.AddIns.ObdelixControls.DateTimePicker;
using Label = ObroVik.AddIns.ObdelixControls.Label;
using LinkLabel = ObroVik.AddIns.ObdelixControls.LinkLabel;
using Panel = ObroVik.AddIns.ObdelixControls.Panel;
using RadioButton = ObroVik.AddIns.ObdelixControls.RadioButton;
using TabControl = ObroVik.AddIns.ObdelixControls.TabControl;
using TabPage = ObroVik.AddIns.ObdelixControls.TabPage;

namespace ObroVik.AddIns.Example
{
    /// <summary>
    /// The host's part: a CommonForm with one of each control, and a button that asks a question.
    /// </summary>
    public class ExampleForm : CommonForm
    {
        public ExampleForm()
        {
            Text = "ObroVik.AddIns example";
            ClientSize = new Size(560, 420);
            // Docked to fill the form, the flow panel lays the controls out left to right and
            // wraps them onto new rows as the width runs out, with an 8-pixel margin inside.
            var flow = new FlowLayoutPanel() { Dock = DockStyle.Fill, Padding = new Padding(8) };
            // Enum.GetValues yields every ButtonType, None included, so one button per value
            // appears, each captioned with its enum name; Style is set on all of them, so the None
            // button also has a style to use.
            foreach (ButtonType type in Enum.GetValues(typeof(ButtonType)))
                flow.Controls.Add(new Button() { ButtonType = type, Style = StyleSet.Instance.Button, AutoSize = true, Text = type.ToString() });
            flow.Controls.Add(new CheckBox() { Text = "Check box", AutoSize = true });
            flow.Controls.Add(new RadioButton() { Text = "Radio button", AutoSize = true });
            flow.Controls.Add(new Label() { Text = "Label", AutoSize = true });
            flow.Controls.Add(new LinkLabel() { Text = "Link label", AutoSize = true });
            flow.Controls.Add(new Panel() { PanelType = PanelType.Gray, Size = new Size(80, 30) });
            flow.Controls.Add(new LineSeparator() { Size = new Size(500, 8) });
            flow.Controls.Add(new ComboBox() { Items = new List<object>() { "First", "Second", "Third" }, Width = 150 });
            flow.Controls.Add(new DateTimePicker() { Width = 150 });
            flow.Controls.Add(new ColorPicker() { Color = Color.SteelBlue });
            var tabs = new TabControl() { Size = new Size(300, 100) };
            tabs.TabPages.Add(new TabPage() { Text = "First" });
            tabs.TabPages.Add(new TabPage() { Text = "Second" });
            flow.Controls.Add(tabs);

            var ask = new Button() { ButtonType = ButtonType.AcceptButton, AutoSize = true, Text = "Ask a question", Name = "ask" };
            ask.Click += (sender, e) =>
            {
                bool dontShowAgain = false;
                // The owner is passed as null. dontShowAgain goes in as false by ref, and after
                // the dialog closes it holds whatever the dialog's check box left in it, next to
                // the button the user chose.
                DialogResult result = Messages.ShowQuestion(null, "Do you want to go on?", "Example", MessageBoxButtons.YesNo, "Don't show again", ref dontShowAgain);
                Console.WriteLine("DialogResult={0} DontShowAgain={1}", result, dontShowAgain);
            };
            flow.Controls.Add(ask);
            Controls.Add(flow);

            var menu = new ContextMenu();
            menu.Items.Add(new ContextMenuItem() { Text = "Context menu item" });
            ContextMenuStrip = menu;
        }
    }

    static class Program
    {
        /// <summary>
        /// Windows Forms needs a single-threaded apartment for clipboard, drag-and-drop and the
        /// common dialogs.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // This must run before the first control is created, so that the controls draw with
            // visual styles.
            Application.EnableVisualStyles();
            Application.Run(new ExampleForm());
        }
    }
}
