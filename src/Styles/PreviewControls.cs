/*
 * Builds a fresh list of two autosized ObdelixControls buttons captioned "Test" with no image.
 * GetButtonPreview matches the Func<List<Control>> shape that the style constructors accept as
 * their preview method.
 */
using ObroVik.AddIns.ObdelixControls;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Button = ObroVik.AddIns.ObdelixControls.Button;
using ButtonType = ObroVik.AddIns.ObdelixControls.ButtonType;

namespace ObroVik.AddIns.Styles
{
    public class PreviewControls
    {
        public static List<Control> GetButtonPreview()
        {
            List<Control> previewControls = new List<Control>();
            Button btn1 = new Button();
            btn1.ButtonType = ButtonType.Default;
            btn1.AutoSize = true;
            btn1.Enabled = true;
            btn1.Image = null;
            btn1.Text = "Test";
            Button btn2 = new Button();
            btn2.ButtonType = ButtonType.Default;
            btn2.AutoSize = true;
            // The second button differs only in being disabled, so the pair shows the enabled and
            // disabled states side by side.
            btn2.Enabled = false;
            btn2.Image = null;
            btn2.Text = "Test";
            previewControls.Add(btn1);
            previewControls.Add(btn2);
            return previewControls;
        }
    }
}
