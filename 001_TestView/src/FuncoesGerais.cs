/*
 * Renders a WinForms label's text with a drop shadow into a bitmap, then shows that bitmap as the
 * label's image. Position comes from the label's TextAlign and the measured text size. The label's
 * text is cleared afterwards so only the image remains.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace TestView
{
    class FuncoesGerais
    {
        public void CreateLabel3D(Label cnt)
        {
            int x = 0;
            int y = 0;
            // The bitmap is created to match the label's screen Graphics, and that Graphics is
            // released right away; drawing is done on the bitmap's own Graphics.
            Graphics g = cnt.CreateGraphics();
            Bitmap bmp = new Bitmap(cnt.Width, cnt.Height, g);
            g.Dispose();

            Graphics gg = Graphics.FromImage(bmp);
            gg.SmoothingMode = SmoothingMode.AntiAlias;
            gg.PixelOffsetMode = PixelOffsetMode.HighQuality;
            using (var fundo = new SolidBrush(cnt.BackColor)) gg.FillRectangle(fundo, cnt.ClientRectangle);

            // ContentAlignment names combine both axes, such as "MiddleCenter" or "TopRight", so
            // one substring test per axis picks the horizontal and vertical case independently.
            if (cnt.TextAlign.ToString().Contains("Center"))
            {
                x = (cnt.Width - (int)gg.MeasureString(cnt.Text, cnt.Font).Width) / 2;
            }
            else if (cnt.TextAlign.ToString().Contains("Left"))
            {
                x = 0;
            }
            else if (cnt.TextAlign.ToString().Contains("Right"))
            {
                // The extra 2-pixel margin matches the shadow's 2-pixel offset, keeping the shadow
                // inside the label.
                x = cnt.Width - (int)gg.MeasureString(cnt.Text, cnt.Font).Width - 2;
            }

            if (cnt.TextAlign.ToString().Contains("Top"))
            {
                y = 0;
            }
            else if (cnt.TextAlign.ToString().Contains("Middle"))
            {
                y = (cnt.Height - (int)gg.MeasureString(cnt.Text, cnt.Font).Height) / 2;
            }
            else if (cnt.TextAlign.ToString().Contains("Bottom"))
            {
                y = cnt.Height - ((int)gg.MeasureString(cnt.Text, cnt.Font).Height) - 2;
            }

            // The shadow uses the fore color at alpha 50 and is drawn first, so the full-color
            // text lands on top of it.
            using (var sombra = new SolidBrush(Color.FromArgb(50, cnt.ForeColor.R, cnt.ForeColor.G, cnt.ForeColor.B))) gg.DrawString(cnt.Text, cnt.Font, sombra, new Point(x + 2, y + 2));
            using (var texto = new SolidBrush(cnt.ForeColor)) gg.DrawString(cnt.Text, cnt.Font, texto, new Point(x, y));
            gg.Dispose();
            cnt.Image = bmp;
            // After this the label has no text, so a second call would measure and draw empty text
            // and replace the image with a plain background.
            cnt.Text = "";
        }
    }
}
