using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

namespace TestView
{
	class FuncoesGerais
	{
		/// <summary>
		/// Cria um Label formato 3D, passando o controle por referência, 
		/// essa função preleva os valores setados em text, Font, BackColor e ForeColor,
		/// e o desenha no lugar do texto em um novo Bitmap, que preenche a propriedade Image,
		/// ou seja, o label muda de comportamento, agora ele só é manipulado por Image, e o
		/// Text não tem mais utilidade para o controle.
		/// </summary>
		/// <param name="cnt">Controle, por referência, para capturar e manipular as suas propriedades.</param>
		public void CreateLabel3D(Label cnt)
		{
			int BackX = 0, BackY = 0;

			// The bitmap takes the control's resolution from this Graphics; the size comes from
			// the label, so text wider than the label is clipped.
			Graphics g = cnt.CreateGraphics();
			Bitmap bmp = new Bitmap(cnt.Width, cnt.Height, g);
			g.Dispose();
			Graphics bg = Graphics.FromImage(bmp);
			bg.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
			bg.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
			// Fills the entire client area with the label's background color
			using (var fundo = new SolidBrush(cnt.BackColor)) bg.FillRectangle(fundo, cnt.ClientRectangle);

			// Calculates the string position of where it should be drawn on the label
			#region Horizontal
			if (cnt.TextAlign.ToString().Contains("Center"))
			{
				// Alignment is matched by the enum name text, e.g. MiddleCenter contains both
				// "Middle" and "Center".
				BackX = (cnt.Width - (int)bg.MeasureString(cnt.Text, cnt.Font).Width) / 2;
			}
			else if (cnt.TextAlign.ToString().Contains("Left"))
			{
				BackX = 0;
			}
			else if (cnt.TextAlign.ToString().Contains("Right"))
			{
				// The extra 2 pixels leave room for the shadow offset on the right and bottom
				// edges.
				BackX = (cnt.Width - (int)bg.MeasureString(cnt.Text, cnt.Font).Width - 2);
			}
			#endregion

			#region Vertical
			if (cnt.TextAlign.ToString().Contains("Top"))
			{
				BackY = 0;
			}
			else if (cnt.TextAlign.ToString().Contains("Middle"))
			{
				BackY = (cnt.Height - (int)bg.MeasureString(cnt.Text, cnt.Font).Height) / 2;
			}
			else if (cnt.TextAlign.ToString().Contains("Bottom"))
			{
				BackY = (cnt.Height - (int)bg.MeasureString(cnt.Text, cnt.Font).Height - 2);
			}
			#endregion

			// Draws the string at the calculated position with 2 pixels added to each the  x and y coordinates, for a 3D shadow effect

			using (var sombra = new SolidBrush(Color.FromArgb(50, cnt.ForeColor.R, cnt.ForeColor.G, cnt.ForeColor.B))) bg.DrawString(cnt.Text, cnt.Font, sombra, new Point(BackX + 2, BackY + 2));
			// Draws the string ontop of the shadow at the original x and y coordinates
			using (var texto = new SolidBrush(cnt.ForeColor)) bg.DrawString(cnt.Text, cnt.Font, texto, new Point(BackX, BackY));
			bg.Dispose();
			// From here the label shows only the image; clearing Text prevents the text being
			// painted twice. Calling again after this measures an empty string.
			cnt.Image = bmp;

			cnt.Text = "";
		}
	}
}
