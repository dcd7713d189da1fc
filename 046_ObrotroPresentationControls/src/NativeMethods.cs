using System;
using System.Runtime.InteropServices;

namespace Obrotro.Presentation.Controls
{
	/// <summary>
	/// The user32 and gdi32 calls that IconImage uses to read the display's colour depth and DPI.
	/// </summary>
	internal static class NativeMethods
	{
		/// <summary>
		/// Indexes for GetDeviceCaps (wingdi.h).
		/// </summary>
		internal enum DeviceCap
		{
			BITSPIXEL = 12,
			PLANES = 14,
		}

		[DllImport("user32.dll", SetLastError = true)]
		internal static extern IntPtr GetDC(IntPtr hWnd);

		[DllImport("user32.dll")]
		internal static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

		[DllImport("gdi32.dll")]
		internal static extern int GetDeviceCaps(IntPtr hdc, DeviceCap nIndex);
	}
}
