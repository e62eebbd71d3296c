/*
 * Turns a GDI+ bitmap into a WPF BitmapImage by encoding it as PNG in memory; a null bitmap gives
 * null.
 */
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media.Imaging;

namespace Telvonex.QRManager.Tasks.Handler
{
    internal class BitmapConvertor
    {
        public static BitmapImage GetConvertedBitmap(System.Drawing.Bitmap bitmap)
        {
            if (bitmap != null)
            {
                using (var memory = new MemoryStream())
                {

                    bitmap.Save(memory, ImageFormat.Png);
                    // Rewinds after Save so the image decodes from the first byte.
                    memory.Position = 0;

                    var bitmapImage = new BitmapImage();
                    bitmapImage.BeginInit();
                    bitmapImage.StreamSource = memory;
                    // OnLoad decodes the image during EndInit, so it stays usable after the using
                    // block disposes the stream.
                    bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                    bitmapImage.EndInit();

                    return bitmapImage;
                }
            }
            return null;
        }
    }
}
