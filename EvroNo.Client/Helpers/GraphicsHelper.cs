using System;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using System.Drawing;
using System.Runtime.InteropServices;

namespace EvroNo.Client.Helpers
{
    public class GraphicsHelper
    {
        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// Converts the icon through a GDI bitmap; any transparency is whatever ToBitmap keeps.
        /// </summary>
        public static BitmapSource ConvertIconToBitmapSource(System.Drawing.Icon icon)
		{
			Bitmap bitmap = icon.ToBitmap();
			IntPtr hBitmap = bitmap.GetHbitmap();
			bitmap.Dispose();
			BitmapSizeOptions options = BitmapSizeOptions.FromEmptyOptions();
			BitmapSource result = Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, System.Windows.Int32Rect.Empty, options);
			// The bitmap source holds its own copy of the pixels, so the GDI bitmap is deleted.
			DeleteObject(hBitmap);
			// Freezing makes the image read-only, so it can be used from threads other than the
			// one that created it.
			result.Freeze();
			return result;
		}
    }
}
