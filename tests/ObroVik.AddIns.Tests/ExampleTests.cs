/*
 * Opens the example form and checks its controls and context menu, then clicks its "ask" button
 * and answers the message dialog. The test reads what is printed to the console. Console output
 * goes to a `StringWriter` only around the click and is put back, with the form closed, in
 * `finally`.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ObroVik.AddIns.Example;
using ObroVik.AddIns.Forms;
using Xunit;

namespace ObroVik.AddIns.Tests
{
    public class ExampleTests
    {
        [Fact]
        public void TheExampleShowsEachControlAndPrintsTheAnswerToItsQuestion()
        {
            var form = new ExampleForm();
            form.Show();
            TextWriter console = Console.Out;
            var output = new StringWriter();
            try
            {
                // Lets the shown form handle its pending messages before controls are counted and
                // sized.
                Application.DoEvents();
                var controls = form.Controls[0].Controls.Cast<Control>().ToList();
                Assert.Equal(5, controls.OfType<ObdelixControls.Button>().Count(b => b.Name != "ask"));
                // Every control on the first child must have a positive size; the type name is the
                // message if one does not.
                Assert.All(controls, c => Assert.True(c.Width > 0 && c.Height > 0, c.GetType().Name));
                Assert.IsType<ObdelixControls.ContextMenu>(form.ContextMenuStrip);

                Console.SetOut(output);
                var ask = (ObdelixControls.Button)form.Controls.Find("ask", true).Single();
                Ui.WithDialog<obdelixMessageBoxForm, bool>(() => { ask.PerformClick(); return true; }, dialog =>
                {
                    // Clicking the checkbox through its click handler sets "don't show again". The
                    // Yes button then closes the dialog, and the expected output reports both.
                    Ui.Call(dialog.Controls.Find("checkEditDontShow", true).Single(), "OnClick", EventArgs.Empty);
                    dialog.Controls.Find("buttonYes", true).Cast<ObdelixControls.Button>().Single().PerformClick();
                });
                Assert.Equal("DialogResult=Yes DontShowAgain=True", output.ToString().Trim());
            }
            finally
            {
                Console.SetOut(console);
                form.Close();
            }
        }
    }
}
