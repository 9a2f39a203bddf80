/*
 * Generates PDF reports into fresh temporary folders and inspects them. pdftotext extracts the
 * text, and pdftoppm renders a grayscale page whose dark pixel rows reveal the horizontal rules
 * and the graph. Message boxes are captured by Caixas, which can also supply an answer, for
 * example declining to overwrite an existing file. Both tools must be available on the PATH.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using Xunit;

namespace TestView.Tests
{
    public class RelatorioTests
    {
        /// <summary>
        /// The graph is drawn once onto a throwaway 400x280 bitmap before GetBitmap is read for the
        /// report.
        /// </summary>
        internal static DadosRelatorio Dados(byte[] pacote)
        {
            var resultado = new CResultadoTeste { DataTeste = "14/12/26 20:17:09", DataDown = "14/12/2026 21:00:00" };
            resultado.Dados.PacoteDadosStr = Pacote.Texto(pacote);
            var grafico = new Grafico { Size = new Size(400, 280), HabilitaCoresLinha = true, Pontos1 = resultado.Dados.TensaoTesteBateria1 };
            grafico.Desenha(Graphics.FromImage(new Bitmap(400, 280)));
            return new DadosRelatorio
            {
                Filename = "T1",
                Titulo = "RELATÓRIO DE TESTE",
                Cliente = new CDadosCliente { Nome = "Maria Souza", Bateria = "777", BateriaAh = "60", ModeloBateria = "M60" },
                Concessionaria = new CDadosConcessionaria { Nome = "Auto Center Sul", Contato = "Ana", Tecnico = "Rui" },
                ResultadoTeste = resultado,
                GraficoBat1 = grafico.GetBitmap
            };
        }

        internal static string TextoPdf(string arquivo)
        {
            // -layout keeps the column spacing, and "-" sends the text to standard output.
            var p = Process.Start(new ProcessStartInfo("pdftotext", "-layout \"" + arquivo + "\" -") { UseShellExecute = false, RedirectStandardOutput = true });
            var texto = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return texto;
        }

        /// <summary>
        /// A página em tons de cinza a 144 dpi (2 px por ponto), linha a linha.
        /// </summary>
        static byte[][] Pagina(string arquivo)
        {
            var saida = Path.Combine(Path.GetDirectoryName(arquivo), "pagina");
            // -singlefile writes exactly saida + ".pgm", without a page-number suffix.
            Process.Start(new ProcessStartInfo("pdftoppm", "-r 144 -gray -singlefile \"" + arquivo + "\" \"" + saida + "\"") { UseShellExecute = false }).WaitForExit();
            var pgm = File.ReadAllBytes(saida + ".pgm");
            // The binary PGM header reads P5, width, height, maxval. Tokens 1 and 2 are the width
            // and height.
            var cabecalho = System.Text.Encoding.ASCII.GetString(pgm, 0, 20).Split(new[] { ' ', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            int largura = int.Parse(cabecalho[1]), altura = int.Parse(cabecalho[2]);
            // One byte per pixel, stored at the end of the file, so the data starts width × height
            // bytes before the end.
            var inicio = pgm.Length - largura * altura;
            var linhas = new byte[altura][];
            for (var y = 0; y < altura; y++)
            {
                linhas[y] = new byte[largura];
                Array.Copy(pgm, inicio + y * largura, linhas[y], 0, largura);
            }
            return linhas;
        }

        static bool Escura(byte[] linha, int de, int ate, double fracao)
        {
            var escuros = 0;
            for (var x = de; x < ate; x++)
                if (linha[x] < 128) escuros++;
            // For example, columns 60 to 1130 with fraction 0.95 need at least 1017 of the 1070
            // pixels below 128.
            return escuros >= fracao * (ate - de);
        }

        static string Pasta()
        {
            var pasta = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(pasta);
            return pasta;
        }

        [Fact]
        public void PrintPdfGeraORelatorio()
        {
            var pasta = Pasta();
            using (var caixas = new Caixas())
            {
                Assert.True(new GeradorRelatorioPdf().PrintPdf(Dados(Pacote.Monta()), pasta));
                Assert.Equal(new[] { "Arquivo gerado com sucesso!" }, caixas.Textos);
            }

            var texto = TextoPdf(Path.Combine(pasta, "T1[777].pdf"));
            Assert.Contains("Auto Center Sul", texto);
            Assert.Contains("RELATÓRIO DE TESTE", texto);
            Assert.Contains("Maria Souza", texto);
            Assert.Matches(@"SITUAÇÃO DA BATERIA:\s+APROVADA", texto);
            Assert.Matches(@"Criado com TestView REV: 1\.0\.0\s", texto);

            // As regras de margem a margem (20 pt a 575 pt): duas no título e seis entre as seções.
            var pagina = Pagina(Path.Combine(pasta, "T1[777].pdf"));
            // Columns 60 to 1130 are 30 pt to 565 pt, inside the rules. Only the first row of each
            // dark run is counted, so a rule several pixels thick counts once.
            var regras = pagina.Where((l, y) => Escura(l, 60, 1130, 0.95) && (y == 0 || !Escura(pagina[y - 1], 60, 1130, 0.95))).Count();
            Assert.Equal(8, regras);
            // O gráfico da bateria (fundo preto) à direita, sob a primeira regra da seção.
            Assert.True(pagina.Count(l => Escura(l, 870, 1130, 0.7) && !Escura(l, 60, 1130, 0.95)) > 100);
        }

        [Fact]
        public void DiasEstimadosComAhDeVirgulaOuSemNumero()
        {
            var cultura = CultureInfo.CurrentCulture;
            // Under en-US a comma is not a decimal separator, yet the expected 81 shows "60,5" is
            // still read as 60.5 and the 81.98 days are truncated.
            CultureInfo.CurrentCulture = new CultureInfo("en-US");
            try
            {
                // 60,5 Ah e 12,3 mA: (60.5 / 2.5) / (12.3 * 0.024) = 81,98 dias.
                foreach (var caso in new[] { new[] { "60,5", "81" }, new[] { "sessenta", "-" } })
                {
                    var pasta = Pasta();
                    var dados = Dados(Pacote.Monta());
                    dados.Cliente.BateriaAh = caso[0];
                    using (new Caixas())
                    {
                        Assert.True(new GeradorRelatorioPdf().PrintPdf(dados, pasta));
                    }
                    Assert.Matches(@"DIAS ESTIMADOS:\s+" + caso[1] + " Dias", TextoPdf(Path.Combine(pasta, "T1[777].pdf")));
                }
            }
            finally
            {
                // Restored because CurrentCulture affects the other tests on this thread.
                CultureInfo.CurrentCulture = cultura;
            }
        }

        [Fact]
        public void ArquivoExistenteRespondidoNaoFicaComoEstava()
        {
            var pasta = Pasta();
            var arquivo = Path.Combine(pasta, "T1[777].pdf");
            File.WriteAllText(arquivo, "anterior");
            // Caixas("No") answers the overwrite question with No.
            using (var caixas = new Caixas("No"))
            {
                Assert.False(new GeradorRelatorioPdf().PrintPdf(Dados(Pacote.Monta()), pasta));
                Assert.Equal(new[] { "Arquivo existente, deseja substituir?", "Arquivo não gerado, Selecione outra pasta." }, caixas.Textos);
            }
            // Declining leaves the existing file unchanged and makes PrintPdf return false.
            Assert.Equal("anterior", File.ReadAllText(arquivo));
        }
    }
}
