/*
 * Subclass of the Windows Forms browser that adds the DPI and DPIFactor properties, which
 * ControlDPIExtensions reads and sets by reflection.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Runtime.InteropServices;
using ObroVik.AddIns.Common;

namespace ObroVik.AddIns.ObdelixControls
{
    [ComVisible(false)]
    public class WebBrowser : System.Windows.Forms.WebBrowser
    {
      /// <summary>
      /// A value of -1 means no DPI has been set yet.
      /// </summary>
      int dpi = -1;
      float dpiFactor = 1;
      [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      public int DPI
      {
        get 
        {
          // Until a DPI is assigned, the getter reports the global DPIUtils.DPI.
          if (dpi == -1)
            return Convert.ToInt32(DPIUtils.DPI);
          return dpi;
        }
        set
        {
          // Assigning the current value does nothing; any new value is stored and triggers a
          // repaint.
          if (dpi == value) return;
          dpi = value;
          Invalidate();
        }
      }

      [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      public float DPIFactor
      {
        get
        {
          return dpiFactor;
        }
        set
        {
          // Same rule as DPI: a new factor is stored and the control is repainted.
          if (dpiFactor == value) return;
          dpiFactor = value;
          Invalidate();
        }
      }
    }
}
