/*
 * Converts images to and from Base64 text. The report header uses Base64ToImage to load the logo
 * from the settings, and a null result means the default logo is used.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace TestView
{
    public static class Imagens
    {
        /// <summary>
        /// The image is saved in the given format, and those bytes are encoded.
        /// </summary>
        public static string ImageToBase64(Image image, ImageFormat format)
        {
            using (var ms = new MemoryStream())
            {
                // Convert Image to byte[]
                image.Save(ms, format);
                var imageBytes = ms.ToArray();

                // Convert byte[] to Base64 String
                return Convert.ToBase64String(imageBytes);
            }
        }

        public static Image Base64ToImage(string base64String)
        {
            // Convert Base64 String to byte[]
            var imageBytes = Convert.FromBase64String(base64String);
            // Decoded data shorter than 360 bytes returns null rather than an image.
            if (imageBytes.Length < 360)
            {
                return null;
            }
            var ms = new MemoryStream(imageBytes, 0, imageBytes.Length);

            // Convert byte[] to Image
            ms.Write(imageBytes, 0, imageBytes.Length);
            return Image.FromStream(ms, true);
        }
    }
}
