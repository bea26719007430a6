/*
 * Shows an image file in a WPF Image. The bitmap is decoded at once (OnLoad), so the file is not
 * held open afterwards.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace OPHelper
{
    internal class ImageDecoder
    {
        public static void SetSource(Image image, string fileFullPath)
        {
            var bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            bitmap.UriSource = new Uri(fileFullPath, UriKind.RelativeOrAbsolute);
            bitmap.EndInit();
            image.Source = bitmap;
        }
    }
}
