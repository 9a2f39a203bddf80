using System.Drawing;
using System.Linq;
using Xunit;

namespace TestView.Tests
{
    public class GraficoTests
    {
        // 400 x 280 com borda 50: células de 20 px; 20 px por volt entre 6 V e 15 V.
        static Bitmap Desenha(float[] pontos, bool cores)
        {
            var grafico = new Grafico { Size = new Size(400, 280), Pontos1 = pontos, HabilitaCoresLinha = cores };
            grafico.Desenha(Graphics.FromImage(new Bitmap(400, 280)));
            return grafico.GetBitmap;
        }

        static int Y(float volts)
        {
            return (int)((15 - volts) * 20 + 50);
        }

        [Fact]
        public void DesenhaGradeReferenciaECurva()
        {
            var bmp = Desenha(Enumerable.Repeat(12f, 16).ToArray(), true);

            Assert.Equal(new Size(400, 280), bmp.Size);
            Assert.Equal(Color.Black.ToArgb(), bmp.GetPixel(60, 30).ToArgb());
            Assert.Equal(Color.Silver.ToArgb(), bmp.GetPixel(90, 65).ToArgb());
            // Linha de referência pontilhada em 9.6 V, vermelha com as cores ligadas.
            Assert.Contains(Enumerable.Range(50, 300), x => bmp.GetPixel(x, Y(9.6f) + 1).ToArgb() == Color.Red.ToArgb());
            Assert.Equal(Color.Lime.ToArgb(), bmp.GetPixel(60, Y(12)).ToArgb());
        }

        [Fact]
        public void CorDoSegmentoVemDaLeituraDaDireita()
        {
            // Cada segmento plano fica numa faixa: ruim < 9.6 <= regular < 9.8 <= bom < 10 <= ótimo.
            var pontos = new[] { 9f, 9f, 9.7f, 9.7f, 9.9f, 9.9f, 11f, 11f, 11f, 11f, 11f, 11f, 11f, 11f, 11f, 11f };
            var bmp = Desenha(pontos, true);
            // Pontos em x = 50 + 20 i; o meio do segmento i fica em x = 60 + 20 i.
            Assert.Equal(Color.Red.ToArgb(), bmp.GetPixel(60, Y(9)).ToArgb());
            Assert.Equal(Color.DarkOrange.ToArgb(), bmp.GetPixel(100, Y(9.7f)).ToArgb());
            Assert.Equal(Color.Gold.ToArgb(), bmp.GetPixel(140, Y(9.9f)).ToArgb());
            Assert.Equal(Color.Lime.ToArgb(), bmp.GetPixel(180, Y(11)).ToArgb());

            // Sem cores, a curva usa a cor do texto do padrão de cores: branca no fundo preto.
            Assert.Equal(Color.White.ToArgb(), Desenha(pontos, false).GetPixel(180, Y(11)).ToArgb());
        }

        [Fact]
        public void RedimensionarAvisaQuemOuveResize()
        {
            var grafico = new Grafico { Size = new Size(400, 280) };
            var avisos = 0;
            grafico.Resize += (s, e) => avisos++;
            grafico.Size = new Size(300, 200);
            Assert.True(avisos > 0);
        }
    }
}
