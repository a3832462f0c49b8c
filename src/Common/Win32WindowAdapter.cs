/*
 * Wraps a raw window handle as an IWin32Window, for WinForms calls needing an owner.
 */
using System;
using System.Windows.Forms;

namespace ObroVik.AddIns.Common{
    [System.Runtime.InteropServices.ComVisible(false)]
	public class Win32WindowAdapter : IWin32Window{
		public Win32WindowAdapter(IntPtr windowHandle){
			Handle = windowHandle;
		}

		public IntPtr Handle { get; private set; }
	}
}
