/*
 * Converts GDI+ bitmaps into WPF BitmapSource images for ribbon icons, optionally scaling them to
 * a square size. Each overload creates a native HBITMAP, copies it into a BitmapSource, then
 * releases the handle in a finally block, even if the copy throws.
 */
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace Zenvavan.RevitRibbonUtility
{
	public static class BitmapSourceConverter
	{
		/// <summary>
		/// Releases the HBITMAP that GetHbitmap allocates; the caller owns that GDI handle and must
		/// free it.
		/// </summary>
		[DllImport("gdi32.dll")]
		private static extern bool DeleteObject(nint hObject);

		public static BitmapSource ConvertFromImage(Bitmap image)
		{
			if (image == null) return null;

			var ptr = image.GetHbitmap();

			try
			{
				return Imaging.CreateBitmapSourceFromHBitmap(
					ptr,
					System.IntPtr.Zero,
					Int32Rect.Empty,
					BitmapSizeOptions.FromEmptyOptions());
			}

			finally
			{
				DeleteObject(ptr);
			}
		}

		/// <summary>
		/// Scales to size by size pixels, so passing 16 gives a 16x16 icon; a non-square source is
		/// stretched to fit.
		/// </summary>
		public static BitmapSource ConvertFromImage(Bitmap image, int size)
		{
			if (image == null) return null;

			var ptr = image.GetHbitmap();

			try
			{
				return Imaging.CreateBitmapSourceFromHBitmap(
					ptr,
					System.IntPtr.Zero,
					Int32Rect.Empty,
					BitmapSizeOptions.FromWidthAndHeight(size, size));
			}

			finally
			{
				DeleteObject(ptr);
			}
		}
	}
}
