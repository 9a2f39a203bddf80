/*
 * Checks that a bitmap survives a PNG round trip through Base64. Also checks that decoding returns
 * null below 360 bytes and throws for 360 bytes that are not an image.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using Xunit;

namespace TestView.Tests
{
    public class ImagensTests
    {
        [Fact]
        public void Base64IdaEVolta()
        {
            // Pixels get distinct colors, so a pixel comparison after the lossless PNG round trip
            // means something.
            var logo = new Bitmap(40, 30);
            for (var x = 0; x < 40; x++)
                for (var y = 0; y < 30; y++)
                    logo.SetPixel(x, y, Color.FromArgb(255, x * 6, y * 8, (x * y) % 256));
            var volta = (Bitmap)Imagens.Base64ToImage(Imagens.ImageToBase64(logo, ImageFormat.Png));
            Assert.Equal(logo.Size, volta.Size);
            Assert.Equal(logo.GetPixel(17, 13), volta.GetPixel(17, 13));
        }

        [Fact]
        public void MenosDe360BytesDaNulo()
        {
            Assert.Null(Imagens.Base64ToImage(Convert.ToBase64String(new byte[359])));
            Assert.Null(Imagens.Base64ToImage(""));
            // 360 zero bytes pass the size check but are not an image, so decoding throws
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => Imagens.Base64ToImage(Convert.ToBase64String(new byte[360])));
        }
    }
}
