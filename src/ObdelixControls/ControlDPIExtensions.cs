/*
 * Extension methods for Windows Forms controls that read and write DPI settings by reflection, so
 * any control exposing DPI or DPIFactor properties can take part. ResetDPI walks the control tree
 * depth first, pushes the new values into each control, then scales its size, location and padding
 * according to its anchors. Lookups of missing properties or failed casts are swallowed, and the
 * methods fall back to defaults from DPIUtils or a factor of 1. The Parent helpers climb to the
 * owning Form before reading its values.
 */
using System;
using System.Windows.Forms;
using System.Reflection;
using System.Runtime.InteropServices;
using ObroVik.AddIns.Common;
using ObroVik.AddIns.Styles;
using System.Drawing;

namespace ObroVik.AddIns.ObdelixControls
{
  [ComVisible(false)]
  public static class ControlDPIExtensions
  {
    /// <summary>
    /// Walks up the Parent chain and returns the first Form, or null if the control is not hosted
    /// in one.
    /// </summary>
    private static Control getParent(Control control)
    {
      if (control == null) return null;
      if (control is Form) return control;
      return getParent(control.Parent);
    }

    public static float GetParentDPIFactor(this Control control)
    {
      Control parentControl = getParent(control);
      return parentControl != null ? GetDPIFactor(parentControl) : 1;
    }

    public static int GetParentDPI(this Control control)
    {
      Control parentControl = getParent(control);
      return parentControl != null ? GetDPI(parentControl) : (int)ObroVik.AddIns.Common.DPIUtils.DPI;
    }

    /// <summary>
    /// Reads a DPIFactor property by reflection and returns 1 if the property is missing or is not
    /// a float.
    /// </summary>
    public static float GetDPIFactor(this Control control)
    {
      float result = 1;
      try
      {
        result = (float)control.GetType().InvokeMember("DPIFactor", BindingFlags.GetProperty, null, control, null);
      }
      catch (Exception)
      {
      }
      return result;
    }

    /// <summary>
    /// Returns DPIUtils.DPI when the control has no readable int DPI property.
    /// </summary>
    public static int GetDPI(this Control control)
    {
      int result = (int)DPIUtils.DPI;
      try
      {
        result = (int)control.GetType().InvokeMember("DPI", BindingFlags.GetProperty, null, control, null);
      }
      catch (Exception)
      {
      }
      return result;
    }

    /// <summary>
    /// Scales baseSize by the ratio of the control's DPI to DPIUtils.DPI100; if that ratio is 1.5,
    /// a size of 16 becomes 24. Convert.ToInt32 rounds halves to even, so 2.5 becomes 2.
    /// </summary>
    public static int GetDPISize(this Control control, int baseSize)
    {
      int dpi = DPIUtils.DPI100;
      try
      {
        dpi = (int)control.GetType().InvokeMember("DPI", BindingFlags.GetProperty, null, control, null);
      }
      catch (Exception)
      { }
      float sz = (float)baseSize * ((float)dpi / DPIUtils.DPI100);
      return Convert.ToInt32(sz);
    }

    public static int GetDPISize(this Control control, int baseSize, int dpi)
    {
      float sz = (float)baseSize * ((float)dpi / DPIUtils.DPI100);
      return Convert.ToInt32(sz);
    }

    /// <summary>
    /// Children of the listed composite controls receive the new DPI values with both flags set to
    /// false, so they are never resized or re-padded here.
    /// </summary>
    private static void resetChildsDPI(Control control, int dpi, float dpiFactor, bool changeSize = true, bool changePaddings = false)
    {
      if (control.Controls != null && control.Controls.Count > 0)
      {
        if (!(control is TextBox) && !(control is ComboBox) && !(control is Spinner) && !(control is DateTimePicker) && !(control is Table))
        {
          foreach (Control child in control.Controls)
            child.ResetDPI(dpi, dpiFactor, changeSize, changePaddings);
        }
        else
        {
          foreach (Control child in control.Controls)
            child.ResetDPI(dpi, dpiFactor, false, false);
        }
      }
    }

    /// <summary>
    /// Children are processed before their parent, so the anchor code below reads parent sizes that
    /// have not been scaled yet.
    /// </summary>
    public static void ResetDPI(this Control control, int dpi, float dpiFactor, bool changeSize = true, bool changePaddings = false)
    {
      if (control == null) return;
      resetChildsDPI(control, dpi, dpiFactor, changeSize, changePaddings);

      // A value of -1 marks a control without a DPIFactor property; a control without a DPI
      // property keeps DPI100 as its old DPI.
      float oldDPIFactor = -1;
      int oldDPI = Common.DPIUtils.DPI100;
      try
      {
        if (control.GetType().GetProperty("DPIFactor") != null)
        {
          oldDPIFactor = (float)control.GetType().InvokeMember("DPIFactor", BindingFlags.GetProperty, null, control, null);
          control.GetType().InvokeMember("DPIFactor", BindingFlags.SetProperty, null, control, new object[] { dpiFactor });
        }
        if (control.GetType().GetProperty("DPI") != null)
        {
          oldDPI = (int)control.GetType().InvokeMember("DPI", BindingFlags.GetProperty, null, control, null);
          control.GetType().InvokeMember("DPI", BindingFlags.SetProperty, null, control, new object[] { dpi });
        }
      }
      catch (Exception)
      {
      }
      if (changeSize && !(control is ExpandablePanel))
      {
        // Scaling runs only when the factor is not 1, the factor has changed or was not stored,
        // and the stored DPI differs, so repeating a call with the same values on a control that
        // stores them does not scale twice.
        if (dpiFactor != 1 && (oldDPIFactor == -1 || oldDPIFactor != dpiFactor) && oldDPI != dpi)
        {
          // HasFlag with combined flags needs every flag to be set, so this branch is for controls
          // anchored on all four sides.
          if (control.Anchor.HasFlag(AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right))
          {
            // The right and bottom gaps are kept and scaled. If the control overflows its parent,
            // the gap becomes 26 scaled to dpi instead. With a parent 400 wide and a control at
            // Left 10 and 300 wide, the gap is 90; at a factor of 1.5, X becomes 15 and the width
            // becomes 400 - 15 - 135 = 250.
            int parent_rightMargin = control.Parent.Width - control.Right;
            if (parent_rightMargin < 0) parent_rightMargin = DPIUtils.GetDPISize(26, dpi);
            int parent_bottomMargin = control.Parent.Height - control.Bottom;
            if (parent_bottomMargin < 0) parent_bottomMargin = DPIUtils.GetDPISize(26, dpi);
            control.Location = new Point(Convert.ToInt32(control.Location.X * dpiFactor), Convert.ToInt32(control.Location.Y * dpiFactor));
            control.Size = new Size(control.Parent.Width - control.Left - Convert.ToInt32(parent_rightMargin * dpiFactor), control.Parent.Height - control.Top - Convert.ToInt32(parent_bottomMargin * dpiFactor));
          }
          else if (control.Anchor.HasFlag(AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right))
          {
            int parent_rightMargin = control.Parent.Width - control.Right;
            if (parent_rightMargin < 0) parent_rightMargin = DPIUtils.GetDPISize(26, dpi);
            // This gap runs from the parent's bottom edge to the control's top, and the scaled gap
            // sets the new Y.
            int parent_bottomMargin = control.Parent.Height - control.Location.Y;
            control.Location = new Point(Convert.ToInt32(control.Location.X * dpiFactor), control.Parent.Height - Convert.ToInt32(parent_bottomMargin * dpiFactor));
            control.Size = new Size(control.Parent.Width - control.Left - Convert.ToInt32(parent_rightMargin * dpiFactor), Convert.ToInt32(control.Height * dpiFactor));
          }
          else if (control.Anchor.HasFlag(AnchorStyles.Left | AnchorStyles.Right))
          {
            int parent_rightMargin = control.Parent.Width - control.Right;
            if (parent_rightMargin < 0) parent_rightMargin = DPIUtils.GetDPISize(26, dpi);
            control.Location = new Point(Convert.ToInt32(control.Location.X * dpiFactor), Convert.ToInt32(control.Location.Y * dpiFactor));
            control.Size = new Size(control.Parent.Width - control.Left - Convert.ToInt32(parent_rightMargin * dpiFactor), Convert.ToInt32(control.Height * dpiFactor));
          }
          else if (control.Anchor.HasFlag(AnchorStyles.Bottom) || control.Anchor.HasFlag(AnchorStyles.Right))
          {
            // Size is scaled first. The gap to the anchored edge is then taken from the unscaled
            // location and scaled, so the control keeps its distance from that edge. With a parent
            // 400 wide, X at 300 and a factor of 1.5, the 100 gap becomes 150 and newX becomes
            // 250.
            control.Size = new Size(Convert.ToInt32(control.Width * dpiFactor), Convert.ToInt32(control.Height * dpiFactor));
            int old_parentWidthOffset = control.Parent.Width - control.Location.X;
            int old_parentHeightOffset = control.Parent.Height - control.Location.Y;
            int newX = 0;
            int newY = 0;
            if (control.Anchor.HasFlag(AnchorStyles.Right))
              newX = control.Parent.Width - Convert.ToInt32(old_parentWidthOffset * dpiFactor);
            else
              newX = Convert.ToInt32(control.Location.X * dpiFactor);
            if (control.Anchor.HasFlag(AnchorStyles.Bottom))
              newY = control.Parent.Height - Convert.ToInt32(old_parentHeightOffset * dpiFactor);
            else
              newY = Convert.ToInt32(control.Location.Y * dpiFactor);
            control.Location = new Point(newX, newY);
          }
          else
          {
            control.Size = new Size(Convert.ToInt32(control.Width * dpiFactor), Convert.ToInt32(control.Height * dpiFactor));
            control.Location = new Point(Convert.ToInt32(control.Location.X * dpiFactor), Convert.ToInt32(control.Location.Y * dpiFactor));
          }
          if (changePaddings)
          {
            // Each side of the padding is rounded with Math.Round, unlike the Convert.ToInt32 used
            // for size and location.
            Padding newPadding = control.Padding;
            control.Padding = new Padding((int)Math.Round(newPadding.Left * dpiFactor), (int)Math.Round(newPadding.Top * dpiFactor), (int)Math.Round(newPadding.Right * dpiFactor), (int)Math.Round(newPadding.Bottom * dpiFactor));
          }
        }
      }
      // TextBox tooltips are rebuilt and any attached Tooltip gets the new values; errors here are
      // ignored.
      try
      {
        if (control is TextBox)
          (control as TextBox).ResetButtonsTooltips();

        Tooltip tt = Utils.GetTooltip(control);
        if (tt != null)
        {
          tt.DPI = dpi;
          tt.DPIFactor = dpiFactor;
        }
      }
      catch (Exception)
      {
      }
    }

    /// <summary>
    /// Forces handle creation by calling the non-public CreateHandle method through reflection;
    /// null controls and controls that already have a handle are left alone.
    /// </summary>
    public static void NeedCreateHandle(this Control control)
    {
      if (control != null && !control.IsHandleCreated)
        control.GetType().InvokeMember("CreateHandle", BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.NonPublic, null, control, null);
    }
  }
}
