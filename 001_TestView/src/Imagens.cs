using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;

namespace TestView
{
    /// <summary>
    /// Classe para suporte a imagens e conversões
    /// </summary>
    public static class Imagens
    {
        /// <summary>
        /// Converte um imagem em Base64
        /// </summary>
        /// <param name="image">Imagem contendo a saida</param>
        /// <param name="format">Extensão da imagem</param>
        /// <returns>Imagem convertida em Base64</returns>
        public static string ImageToBase64(Image image, ImageFormat format)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                image.Save(ms, format);
                byte[] imageBytes = ms.ToArray();
                return Convert.ToBase64String(imageBytes);
            }
        }

        /// <summary>
        /// Converte uma imagem em Base64 em Image
        /// </summary>
        /// <param name="base64String">Base 64 da imagem</param>
        /// <returns>Imagem convertida</returns>
        public static Image Base64ToImage(string base64String)
        {
            // Throws on null or on text that is not valid Base64.
            byte[] imageBytes = Convert.FromBase64String(base64String);

            // Data shorter than 360 bytes returns null instead of an image, and DrawTitle then
            // uses the default logo.
            if (imageBytes.Length < 360)
            {
                return null;
            }

            // The stream is not disposed, since GDI+ needs it open for as long as the Image lives.
            MemoryStream ms = new MemoryStream(imageBytes, 0,
                 imageBytes.Length);
            ms.Write(imageBytes, 0, imageBytes.Length);
            return Image.FromStream(ms, true);
        }
    }
}
