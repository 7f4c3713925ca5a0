/*
 * Converts a WPF size in device-independent units (1/96 inch) to whole pixels, using the screen
 * DPI from a Graphics created for a null window handle; at 144 DPI, 100 by 50 becomes 150 by 75.
 */
using System.Drawing;
using System;
using System.Windows.Interop;
using System.Windows;
using Size = System.Windows.Size;

namespace Ixmebex.UIControls
{
	class WinformUtils
	{
		public static Size ConvertDIUToPixels(Size diu)
		{
			Size logicalPixelSize = new Size(0, 0);

            using (Graphics g = Graphics.FromHwnd(System.IntPtr.Zero))
            {
                logicalPixelSize.Width = (int)((diu.Width * g.DpiX) / 96);
                logicalPixelSize.Height = (int)((diu.Height * g.DpiY) / 96);
            }
			return logicalPixelSize;
		}

	}

}
