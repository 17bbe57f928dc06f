using System;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using System.Drawing;

namespace EvroNo.Client.Helpers
{
    public class GraphicsHelper
    {
        /// <summary>
        /// Converts the icon through a GDI bitmap; any transparency is whatever ToBitmap keeps.
        /// </summary>
        public static BitmapSource ConvertIconToBitmapSource(System.Drawing.Icon icon)
		{
			IntPtr hICon = icon.ToBitmap().GetHbitmap();
			BitmapSizeOptions options = BitmapSizeOptions.FromEmptyOptions();
			BitmapSource result = Imaging.CreateBitmapSourceFromHBitmap(hICon, IntPtr.Zero, System.Windows.Int32Rect.Empty, options);
			// Freezing makes the image read-only, so it can be used from threads other than the
			// one that created it.
			result.Freeze();
			return result;
		}
    }
}
