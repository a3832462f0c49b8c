/*
 * A Windows Forms base form that keeps its size, position, minimum size and font in step with the
 * DPI of the monitor its window is on. Once the handle exists, OnHandleCreated compares the
 * window's DPI with the cached value. If they differ, ChangeLayout builds a scaled rectangle,
 * stores it in unmanaged memory and posts it back to the window. WndProc passes that rectangle, or
 * one carried by a system DPI message, to PerformDPI, which moves the window and sets DPI. Setting
 * DPI rescales the font and posts a second message, so OnDPIChanged runs after the current message
 * has finished.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using ObroVik.NativeMethods;

namespace ObroVik.AddIns.Templates
{
	public class CommonForm : System.Windows.Forms.Form
	{
		private IntPtr thisHandle = IntPtr.Zero;
		private int dpiContext = -1;
		private int msgCommand = 0x0400 + 49;
		private int msgPerformDPI = 0x0400 + 50;
		private string ownerClass = null;
		private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// Unmanaged buffer that carries the posted rectangle to WndProc. It is allocated once,
		/// overwritten on each layout change and freed in Dispose.
		/// </summary>
		private IntPtr pRECT = IntPtr.Zero;
		private int dpi = 0;
		/// <summary>
		/// Ratio of the new DPI to the old one from the last change, e.g. 96 to 144 gives 1.5.
		/// </summary>
		private float dpiFactor = 1.0f;

		public int DPI
		{
			get
			{
				if (dpi == 0) dpi = GetDPI();
				return dpi;
			}
			// Runs only when the value actually changes, and computes the factor before
			// overwriting the old DPI.
			internal set
			{
				if (dpi != value)
				{
					dpiFactor = (float)value / (float)dpi;
					dpi = value;
					DPIChanged();
				}
			}
		}

		public float DPIFactor => dpiFactor;

		#region Constructors/Destructors
		public CommonForm()
		{
		    InitializeDPI();
		}

		public CommonForm(string ownerClassname)
		{
			ownerClass = ownerClassname;
			// Unlike the parameterless constructor, this one skips InitializeDPI and sets the
			// thread context only when an owner class name is given.
			if(!string.IsNullOrEmpty(ownerClass)) DPIAwareAPI.SetThreadDPIContext(ownerClass);
		}

		protected override void Dispose(bool disposing)
		{
			if (pRECT != IntPtr.Zero) Marshal.FreeHGlobal(pRECT);
			pRECT = IntPtr.Zero;
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion

		protected virtual void InitializeDPI()
		{
			// When setting the thread context returns -1, the code falls back to setting
			// process-wide awareness.
			if (DPIAwareAPI.SetThreadDPIContext("XLMAIN") == -1)
			{
                DPIAwareAPI.SetProcessDpiAwareness(2);
            }
		}

		private int GetDPI()
		{
			if (DPIAwareAPI.IsSupported && thisHandle != IntPtr.Zero) 
				return DPIAwareAPI.GetDpiForWindow(thisHandle);
			else
			{
				if (thisHandle != IntPtr.Zero) {
					return WinAPI.GetSystemDpi();
				} else { 
					return WinAPI.GetSystemDpi();
				}
			}
		}

		protected virtual void PerformDPI(int dpi, WinAPI.RECT newRect)
		{
			if(dpi != DPI) OnBeforeDPIChanged();
			Size minsize = this.MinimumSize;
			// The minimum size is cleared before the move so it cannot block shrinking. It is
			// restored afterwards with the old-to-new factor, because DPI still holds the old
			// value until the last line: 200x100 going from 96 to 144 becomes 300x150.
			if (!minsize.IsEmpty) this.MinimumSize = Size.Empty;
			WinAPI.SetWindowPos(thisHandle, IntPtr.Zero, newRect.Left, newRect.Top, newRect.Right - newRect.Left,
				newRect.Bottom - newRect.Top, 0x0034);
			if (!minsize.IsEmpty)
			{
				float factor = (float)dpi / (float)DPI;
				this.MinimumSize = new Size(Convert.ToInt32(minsize.Width * factor), Convert.ToInt32(minsize.Height * factor));
			}
			DPI = dpi;
		}

		private void DPIChanged()
		{
			dpiContext = DPIAwareAPI.GetWindowDpiAwarenessContext(thisHandle);
			// Scales the font by the stored factor, e.g. 9pt at 1.5 becomes 13.5pt.
			this.Font = new Font(this.Font.FontFamily, this.Font.Size * DPIFactor, this.Font.Unit);
			WinAPI.PostMessage(thisHandle, msgCommand, new IntPtr(1), IntPtr.Zero);
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			thisHandle = this.Handle;
			dpiContext = DPIAwareAPI.GetWindowDpiAwarenessContext(thisHandle);
			ChangeLayout(GetDPI());
		}

		private void ChangeLayout(int dpi)
		{
			if (dpi != DPI)
			{
				float factorCur = (float)dpi / (float)DPI;
				int newWidth = (int)Math.Round(this.Width * factorCur);
				int newHeight = (int)Math.Round(this.Height * factorCur);
				WinAPI.RECT rectNew = new WinAPI.RECT();
				var oldStartPosition = StartPosition;
				Screen screen = Screen.FromHandle(this.Handle);
				// Scales the offset from the screen's corner, e.g. Left 300 on a screen starting
				// at 0 with factor 1.5 gives 450.
				rectNew.Left = screen.Bounds.Left + (int)Math.Round((this.Left - screen.Bounds.Left) * factorCur);
				rectNew.Top = screen.Bounds.Top + (int)Math.Round((this.Top - screen.Bounds.Top) * factorCur);
				if (oldStartPosition == FormStartPosition.CenterParent)
				{
					IntPtr ownerHandle = WinAPI.GetWindowLongCheckUnicode(thisHandle, WinAPI.GWLP_HWNDPARENT);
					if (ownerHandle == IntPtr.Zero) ownerHandle = WinAPI.GetActiveWindow();
					if (ownerHandle != IntPtr.Zero)
					{
						WinAPI.RECT rectOwner = WinAPI.GetWindowRect(ownerHandle);
						// Centers the scaled size over the owner, or over the active window if
						// there is no owner. With neither, the code falls back to centering on the
						// screen.
						rectNew.Left = rectOwner.Left + (rectOwner.Width() - newWidth) / 2;
						rectNew.Top = rectOwner.Top + (rectOwner.Height() - newHeight) / 2;
					}
					else oldStartPosition = FormStartPosition.CenterScreen;
				}

				if (oldStartPosition == FormStartPosition.CenterScreen)
				{
					screen = Screen.FromHandle(thisHandle);
					if (screen != null)
					{
						System.Drawing.Rectangle rectScreen = screen.Bounds;
						rectNew.Left = rectScreen.Left + (rectScreen.Width - newWidth) / 2;
						rectNew.Top = rectScreen.Top + (rectScreen.Height - newHeight) / 2;
					}
				}
				rectNew.Right = rectNew.Left + newWidth;
				rectNew.Bottom = rectNew.Top + newHeight;
				// PostMessage returns at once, so the buffer must stay valid until WndProc reads
				// it.
				if (pRECT == IntPtr.Zero) pRECT = Marshal.AllocHGlobal(Marshal.SizeOf(rectNew));
				// Packs the DPI into both halves of wParam. WndProc reads back only the low 15
				// bits.
				Marshal.StructureToPtr(rectNew, pRECT, false);
				// Schedule a call of new layout
				WinAPI.PostMessage(thisHandle, msgPerformDPI, new IntPtr(dpi | dpi << 16), pRECT);
			}
		}

		public System.Windows.Forms.DialogResult ShowDialogEx(System.Windows.Forms.IWin32Window owner)
		{
			StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			IntPtr ownerHandle = (owner != null) ? owner.Handle : IntPtr.Zero;
			if (ownerHandle == IntPtr.Zero) ownerHandle = WinAPI.GetActiveWindow();
			IntPtr hMon = WinAPI.MonitorFromWindow(ownerHandle, WinAPI.MONITOR_DEFAULTTONEAREST);
			int dpiNew = DPIAwareAPI.GetDpiForMonitor(hMon, DPIAwareAPI.MonitorDPIType.Effective);
			// Predicts the scaled size on the owner's monitor so that centering uses it, e.g.
			// 144/96 turns a width of 400 into 600.
			float dpiFactorNew = (float)dpiNew / (float)WinAPI.GetSystemDpi();
			// Creating the handle first runs OnHandleCreated before the location is set.
			if (thisHandle == IntPtr.Zero) this.CreateHandle();
			WinAPI.RECT rect = WinAPI.GetWindowRect(ownerHandle);
			Location = new Point(rect.Left + ((rect.Width() - (int)Math.Round(this.Width * dpiFactorNew)) / 2),
				rect.Top + ((rect.Height() - (int)Math.Round(this.Height * dpiFactorNew)) / 2));
			return ShowDialog(owner);
		}

		protected virtual void OnDPIChanged(int dpi, float dpiFactor)
		{
		}

		protected virtual void OnBeforeDPIChanged()
		{
		}

		protected override void WndProc(ref System.Windows.Forms.Message m)
		{
			base.WndProc(ref m);
			if (m.Msg == msgCommand)
			{
				// A wParam of 1 marks the notification posted by DPIChanged.
				if (m.WParam.ToInt32() == 1) OnDPIChanged(DPI, DPIFactor);
			}
			else if(m.Msg == 0x02E0 || m.Msg == msgPerformDPI)
			{
			    // Only messages for this window's own handle are applied, and a zero result marks
			    // them as handled.
			    if (m.HWnd == thisHandle) {
			        PerformDPI((int) (m.WParam.ToInt64() & 0x7FFF),
			            (WinAPI.RECT) Marshal.PtrToStructure(m.LParam, typeof(WinAPI.RECT)));
			        m.Result = IntPtr.Zero;
			    }
			}
			else if (m.Msg == WinAPI.WM_NCCREATE)
			{
				// Turns on DPI scaling of the non-client area while the window is being created.
				DPIAwareAPI.EnableNonClientDpiScaling(m.HWnd);
			}
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(12F, 25F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(390, 344);
            this.Name = "commonForm";
            this.Text = "commonForm";
            this.ResumeLayout(false);

        }
        #endregion
    }
}
