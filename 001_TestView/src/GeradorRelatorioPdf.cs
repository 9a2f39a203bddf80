/*
 * Builds a one-page PDF test report, saves it and then opens the saved file. PrintPdf stores the
 * report data in _dados, checks whether the target file already exists, creates the document with
 * its metadata and one page, then calls DrawPage and saves. DrawPage lays the page out from top to
 * bottom by calling DrawTitle, DrawText, DrawTextTitle, DrawLine and DrawFormXObject in a fixed
 * order. These methods share the _posicaoY cursor: each one draws at the current height and then
 * moves the cursor down. The logo and the chart bitmap pass through ParaXImage to become PDFsharp
 * images.
 */
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;
using PdfSharp.Snippets.Font;
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using TestView.Properties;

namespace TestView
{
    /// <summary>
    /// Responsável em gerar um relatório em PDF com informações do teste
    /// </summary>
    public class GeradorRelatorioPdf
    {
        /// <summary>
        /// Consolas is monospaced, so the spaces placed after labels in the report strings line
        /// values up from row to row.
        /// </summary>
        private const string TipoFonte = "Consolas";

        /// <summary>
        /// Left and right margin in points: text starts at x = 20, and rules run from 20 to the
        /// page width minus 20.
        /// </summary>
        private const int BordaX = 20;

        /// <summary>
        /// Top margin. The logo sits at y = 20, and the footer rows are kept this far above the
        /// bottom edge.
        /// </summary>
        private const int BordaY = 20;

        /// <summary>
        /// Static, so every instance shares it. PrintPdf replaces it on each call, and DrawTitle
        /// reads its page counts for the footer.
        /// </summary>
        private static PdfDocument _sDocument;
        /// <summary>
        /// Vertical cursor in points. DrawTitle sets it to 105 (20 + 80 + 5) before the title rule,
        /// so the starting 50 is overwritten once the header has been drawn.
        /// </summary>
        private double _posicaoY = 50;
        

        /// <summary>
        /// Assigned by PrintPdf and read by every drawing method, so it must be set before DrawPage
        /// runs.
        /// </summary>
        private DadosRelatorio _dados;

        /// <summary>
        /// Runs once, before the class is first used, so the font settings are in place before any
        /// XFont is built. The settings apply to all of PDFsharp, not to one report.
        /// </summary>
        static GeradorRelatorioPdf()
        {
            // Fora do Windows não há fontes da plataforma: usa as fontes que o PDFsharp traz.
            GlobalFontSettings.UseWindowsFontsUnderWindows = true;
            GlobalFontSettings.FallbackFontResolver = new FailsafeFontResolver();
        }

        /// <summary>
        /// Returns false when the user declines to overwrite an existing file or when Save throws.
        /// Returns true once the file is saved and the viewer has been launched. Every outcome that
        /// returns from inside the method is reported in a message box.
        /// </summary>
        public bool PrintPdf(DadosRelatorio dados, string diretorio)
        {
            _dados = dados;

            // Joins Filename and the battery reference in brackets: Filename "T01" and Bateria
            // "B12" give "T01[B12].pdf" inside diretorio.
            string nomeArquivo = Path.Combine(diretorio, $"{_dados.Filename}[{_dados.Cliente.Bateria}].pdf");

            //No caso de arquivo existente
            if (File.Exists(nomeArquivo))
            {
                // Button2 makes No the default, so pressing Enter keeps the existing file.
                // Answering Yes falls through, and Save later overwrites the file.
                if (MessageBox.Show("Arquivo existente, deseja substituir?", "Arquivo existente", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
                {
                    MessageBox.Show("Arquivo não gerado, Selecione outra pasta.", "Arquivo", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return false;
                }
            }

            _sDocument = new PdfDocument();
            _sDocument.Info.Title = _dados.Titulo;
            _sDocument.Info.Author = _dados.Autor;
            _sDocument.Info.Subject = _dados.Assunto;
            _sDocument.Info.Keywords = _dados.PalavrasChave;

            // Cria pagina
            var pdfPage = _sDocument.AddPage();


            // All drawing goes onto this one page. DrawPage disposes its XGraphics before
            // returning, so the page is finished before Save.
            DrawPage(pdfPage);

            // Any exception from Save leads to the error message and false. The success message
            // appears only after Save returns.
            try
            {
                _sDocument.Save(nomeArquivo);

                MessageBox.Show(Resources.GeradorRelatorioPdf_PrintPdf_Arquivo_gerado_com_sucesso_, Resources.GeradorRelatorioPdf_PrintPdf_PDF_Gerado, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch
            {
                MessageBox.Show(Resources.GeradorRelatorioPdf_PrintPdf_Arquivo_não_pode_ser_gerado___verifique_se_seu_visualizador_de_PDF_está_aberto_, Resources.GeradorRelatorioPdf_PrintPdf_PDF_não_gerado, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            //Abre o arquivo com os padrões
            if (Environment.OSVersion.Platform == PlatformID.Unix)
                Process.Start("xdg-open", "\"" + nomeArquivo + "\"");
            else
                Process.Start(nomeArquivo);
            // Reached only after a successful Save. On Unix the path is quoted for xdg-open so
            // that spaces survive; elsewhere the path goes straight to Process.Start.
            return true;
        }

        /// <summary>
        /// Desenha as informações na PDF
        /// </summary>
        private void DrawPage(PdfPage page)
        {
            // Sections are drawn in a fixed top-to-bottom order, and each one advances _posicaoY,
            // so moving one block moves everything after it. dados holds the measured results, and
            // _dados.Cliente holds the customer and battery details.
            Teste dados = _dados.ResultadoTeste.Dados;
            // Obtém objeto XGraphics
            XGraphics gfx = XGraphics.FromPdfPage(page);

            // DrawTitle must come first: it draws the logo, dealer data, title and footer, and it
            // sets _posicaoY to where the body starts.
            DrawTitle(gfx, _dados.Titulo);
            DrawTextTitle(gfx, "DADOS DO CLIENTE:");

            // One StringFormatPdf is reused for the whole page, and its fonts stay as they were
            // until a block resets them. Each Texto holds two "LABEL: value" columns separated by
            // \t, and DrawText gives each column half of the usable width.
            StringFormatPdf stringFormatPdf = new StringFormatPdf
            {
                FonteCampo = new Font(TipoFonte, 7, FontStyle.Bold),
                FonteCampoCor = Color.Black,
                FonteValor = new Font(TipoFonte, 7, FontStyle.Regular),
                FonteValorCor = Color.Black,
                Texto = $"CONTATO: {_dados.Cliente.Nome,-20} \t ENDERECO:{_dados.Cliente.Endereco,-20}"
            };
            DrawText(gfx, stringFormatPdf);
            stringFormatPdf.Texto = $"CELULAR: {_dados.Cliente.Celular,-20} \t FONE:    {_dados.Cliente.Telefone,-20}";
            DrawText(gfx, stringFormatPdf);
            stringFormatPdf.Texto = $"CHASSI: {_dados.Cliente.Veiculo,-20} \t MODELO:  {_dados.Cliente.Modelo,-20}";
            DrawText(gfx, stringFormatPdf);
            stringFormatPdf.Texto = $"KM:      {_dados.Cliente.Km,-20} \t PLACA:   {_dados.Cliente.Placa,-20}";
            DrawText(gfx, stringFormatPdf);

            DrawLine(gfx, new XPen(XColors.Black, 1));

            // The test-type line is drawn at 12 pt. Its voltage column is the fixed text "12 V",
            // not a measured value.
            stringFormatPdf.FonteCampo = new Font(TipoFonte, 12, FontStyle.Bold);
            stringFormatPdf.FonteCampoCor = Color.Black;
            stringFormatPdf.FonteValor = new Font(TipoFonte, 12, FontStyle.Regular);
            stringFormatPdf.FonteValorCor = Color.Black;
            stringFormatPdf.Texto =
                $"TIPO DO TESTE:  {(dados.TestePadrao == EPadrao.Padrao ? "PADRÃO" : "DIAGNOSTICO"),-20} \t TENSÃO DO TESTE:  {"12 V",-20}";

            DrawText(gfx, stringFormatPdf);

            DrawLine(gfx, new XPen(XColors.Black, 1));

            // Bateria
            bool testeBateria =
                                (dados.TesteSequencial == ETesteSequencial.Sequencial || dados.TipoTeste == ETipoTeste.TesteSomenteBateria)
                                && !dados.StatusBateria1.TesteCancelado
                                && dados.StatusBateria1.TesteRealizado;
            // testeBateria is true when the run was sequential or battery-only and the battery
            // test was done and not cancelled. When it is false, every value below prints "-". The
            // heading checks cancelled first, so a cancelled test reads CANCELADO even if
            // TesteRealizado is also set.
            DrawTextTitle(gfx, "RESULTADOS DO TESTE [BATERIA] N° REF (" + _dados.Cliente.Bateria + ") MODELO: (" + _dados.Cliente.ModeloBateria + ") : " + (dados.StatusBateria1.TesteCancelado ? "CANCELADO" : dados.StatusBateria1.TesteRealizado ? "REALIZADO" : "NÃO REALIZADO"));

            stringFormatPdf.FonteCampo = new Font(TipoFonte, 7, FontStyle.Bold);
            stringFormatPdf.FonteCampoCor = Color.Black;
            stringFormatPdf.FonteValor = new Font(TipoFonte, 7, FontStyle.Regular);
            stringFormatPdf.FonteValorCor = Color.Black;

            // The chart is drawn at x = 500, level with the first text line. posicaoYAux keeps
            // that height so the end of the section can be placed below the chart.
            double posicaoYAux = _posicaoY;
            double imgHeight = DrawFormXObject(gfx, _dados.GraficoBat1, 500, _posicaoY);
            // An empty BateriaAh prints "-", and commas become dots, so "60,5" prints "60.5 Ah". "
            // Ah" is appended to "-" as well. BateriaAh must be non-null here whenever
            // testeBateria holds, because Replace is called on it directly.
            stringFormatPdf.Texto = $"Ah INFORMADO:        {((testeBateria ? (_dados.Cliente.BateriaAh == "" ? "-" : _dados.Cliente.BateriaAh.Replace(',', '.')) : "-") + " Ah"),-20}";
            DrawText(gfx, stringFormatPdf);

            // Numbers use the invariant culture, so decimals print with a dot whatever the system
            // locale is.
            stringFormatPdf.Texto = $"CORRENTE DE TESTE:   {((testeBateria ? dados.CorrenteTesteBat1.ToString(CultureInfo.InvariantCulture) : "-") + " A"),-20}";
            DrawText(gfx, stringFormatPdf);
            stringFormatPdf.Texto = $"TEMPO DE TESTE:      {((testeBateria ? dados.Tempo_Final_Sel.ToString(CultureInfo.InvariantCulture) : "-") + " s"),-20}";
            DrawText(gfx, stringFormatPdf);
            stringFormatPdf.Texto = $"BATERIA CARREGADA:   {(testeBateria ? dados.StatusBateria1.TesteRecarregado ? "SIM" : "NÃO" : "-"),-20}";
            DrawText(gfx, stringFormatPdf);
            stringFormatPdf.Texto = $"DESC. SUPERFICIAL:   {(testeBateria ? dados.StatusBateria1.TesteDescargaSup ? "SIM" : "NÃO" : "-"),-20}";
            DrawText(gfx, stringFormatPdf);
            // This overload with an empty string draws nothing visible and moves down 1.1 times a
            // 7 pt line, leaving a blank row.
            DrawText(gfx, "");// pula a linha

            stringFormatPdf.Texto = $"TENSÃO MÍNIMA:       {((testeBateria ? dados.Tensao_Final_Sel.ToString(CultureInfo.InvariantCulture) : "-") + " V"),-20}";
            DrawText(gfx, stringFormatPdf);
            stringFormatPdf.Texto = $"TENSÃO INICIAL:      {((testeBateria ? dados.TensaoInicialBateria1.ToString(CultureInfo.InvariantCulture) : "-") + " V"),-20}";
            DrawText(gfx, stringFormatPdf);
            stringFormatPdf.Texto = $"TENSÃO FINAL:        {((testeBateria ? dados.TensaoFinalBateria1.ToString(CultureInfo.InvariantCulture) : "-") + " V"),-20}";
            DrawText(gfx, stringFormatPdf);
            DrawText(gfx, "");// pula a linha

            stringFormatPdf.FonteCampo = new Font(TipoFonte, 7, FontStyle.Bold);
            stringFormatPdf.FonteCampoCor = Color.Black;
            // The verdict value is 15 pt bold, but DrawText still advances only by the height of
            // the 7 pt label font.
            stringFormatPdf.FonteValor = new Font(TipoFonte, 15, FontStyle.Bold);
            stringFormatPdf.FonteValorCor = Color.Black;
            // Verdict order: approved gives APROVADA; otherwise the short-replacement flag gives
            // TROCA EM BREVE; otherwise a recharged battery gives REPROVADA and one not recharged
            // gives RECARREGAR.
            stringFormatPdf.Texto = $"SITUAÇÃO DA BATERIA: {(testeBateria ? dados.StatusBateria1.TesteAprovado ? "APROVADA" : dados.StatusBateria1.TesteTrocaBreve ? "TROCA EM BREVE" : dados.StatusBateria1.TesteRecarregado ? "REPROVADA" : "RECARREGAR" : "-"),-20}".ToUpper();
            DrawText(gfx, stringFormatPdf);

            // The next section starts 10 points below the chart, however many text lines were
            // drawn beside it. Without a chart, DrawFormXObject reports 50, so the gap becomes 60.
            _posicaoY = posicaoYAux + imgHeight + 10;

            DrawLine(gfx, new XPen(XColors.Black, 1));

            // SC
            bool testeSC =
                (dados.TesteSequencial == ETesteSequencial.Sequencial || dados.TipoTeste == ETipoTeste.TesteSomenteAlternador)
                                && !dados.StatusAlternador.TesteCancelado
                                && dados.StatusAlternador.TesteRealizado;
            // Same flag rule as the battery section, keyed to StatusAlternador and the
            // TesteSomenteAlternador test type.
            DrawTextTitle(gfx, "RESULTADOS DO TESTE [SISTEMA DE CARGA]: " + (dados.StatusAlternador.TesteCancelado ? "CANCELADO" : dados.StatusAlternador.TesteRealizado ? "REALIZADO" : "NÃO REALIZADO"));
            stringFormatPdf.FonteCampo = new Font(TipoFonte, 7, FontStyle.Bold);
            stringFormatPdf.FonteCampoCor = Color.Black;
            stringFormatPdf.FonteValor = new Font(TipoFonte, 7, FontStyle.Regular);
            stringFormatPdf.FonteValorCor = Color.Black;
            stringFormatPdf.Texto = $"TENSÃO INICIAL:   {((testeSC ? dados.TensaoInicialAlternador.ToString(CultureInfo.InvariantCulture) : "-") + " V"),-20}";
            DrawText(gfx, stringFormatPdf);
            stringFormatPdf.Texto = $"TENSÃO FINAL:     {((testeSC ? dados.TensaoFinalAlternador.ToString(CultureInfo.InvariantCulture) : "-") + " V"),-20}";
            DrawText(gfx, stringFormatPdf);

            DrawText(gfx, "");// pula a linha

            stringFormatPdf.FonteCampo = new Font(TipoFonte, 7, FontStyle.Bold);
            stringFormatPdf.FonteCampoCor = Color.Black;
            stringFormatPdf.FonteValor = new Font(TipoFonte, 15, FontStyle.Bold);
            stringFormatPdf.FonteValorCor = Color.Black;
            // Only two verdicts here, APROVADO or REPROVADO, or "-" when testeSC is false.
            stringFormatPdf.Texto = $"SITUAÇÃO DO SISTEMA DE CARGA: {(testeSC ? dados.StatusAlternador.TesteAprovado ? "APROVADO" : "REPROVADO" : "-"),-20}".ToUpper();
            DrawText(gfx, stringFormatPdf);

            // An empty Texto splits into no columns, so DrawText draws nothing and only moves down
            // by the height of the 20 pt label font, acting as a spacer.
            stringFormatPdf.FonteCampo = new Font(TipoFonte, 20, FontStyle.Bold);
            stringFormatPdf.FonteCampoCor = Color.Black;
            stringFormatPdf.FonteValor = new Font(TipoFonte, 20, FontStyle.Regular);
            stringFormatPdf.FonteValorCor = Color.Black;
            stringFormatPdf.Texto = "";
            DrawText(gfx, stringFormatPdf);

            DrawLine(gfx, new XPen(XColors.Black, 1));

            // BC
            bool testeBC =
                (dados.TesteSequencial == ETesteSequencial.Sequencial || dados.TipoTeste == ETipoTeste.TesteSomenteBalancoConsumo)
                                && !dados.StatusEqEletrico.TesteCancelado
                                && dados.StatusEqEletrico.TesteRealizado;
            // Same flag rule again, keyed to StatusEqEletrico and the TesteSomenteBalancoConsumo
            // test type.
            DrawTextTitle(gfx, "RESULTADOS DO TESTE [BALANÇO DE CONSUMO]: " + (dados.StatusEqEletrico.TesteCancelado ? "CANCELADO" : dados.StatusEqEletrico.TesteRealizado ? "REALIZADO" : "NÃO REALIZADO"));
            stringFormatPdf.FonteCampo = new Font(TipoFonte, 7, FontStyle.Bold);
            stringFormatPdf.FonteCampoCor = Color.Black;
            stringFormatPdf.FonteValor = new Font(TipoFonte, 7, FontStyle.Regular);
            stringFormatPdf.FonteValorCor = Color.Black;

            stringFormatPdf.Texto = $"CONSUMIDORES LIGADOS:            {((testeBC ? dados.TensaoConsumidorLigadoBalancoConsumo.ToString(CultureInfo.InvariantCulture) : "-") + " V"),-20}";
            DrawText(gfx, stringFormatPdf);
            stringFormatPdf.Texto = $"CONSUMIDORES DESLIGADOS:         {((testeBC ? dados.TensaoConsumidorDesligadoBalancoConsumo.ToString(CultureInfo.InvariantCulture) : "-") + " V"),-20}";
            DrawText(gfx, stringFormatPdf);

            DrawText(gfx, "");// pula a linha

            stringFormatPdf.FonteCampo = new Font(TipoFonte, 7, FontStyle.Bold);
            stringFormatPdf.FonteCampoCor = Color.Black;
            stringFormatPdf.FonteValor = new Font(TipoFonte, 15, FontStyle.Bold);
            stringFormatPdf.FonteValorCor = Color.Black;
            stringFormatPdf.Texto = $"SITUAÇÃO DO BALANÇO DE CONSUMO: {(testeBC ? dados.StatusEqEletrico.TesteAprovado ? "APROVADO" : "REPROVADO" : "-"),-20}".ToUpper();
            DrawText(gfx, stringFormatPdf);

            stringFormatPdf.FonteCampo = new Font(TipoFonte, 20, FontStyle.Bold);
            stringFormatPdf.FonteCampoCor = Color.Black;
            stringFormatPdf.FonteValor = new Font(TipoFonte, 20, FontStyle.Regular);
            stringFormatPdf.FonteValorCor = Color.Black;
            stringFormatPdf.Texto = "";
            DrawText(gfx, stringFormatPdf);

            DrawLine(gfx, new XPen(XColors.Black, 1));

            // Correte de Fuga
            bool testeCF =
                (dados.TesteSequencial == ETesteSequencial.Sequencial || dados.TipoTeste == ETipoTeste.TesteSomenteCorrenteFuga)
                                && !dados.StatusCorrenteFuga.TesteCancelado
                                && dados.StatusCorrenteFuga.TesteRealizado;
            // Same flag rule again, keyed to StatusCorrenteFuga and the TesteSomenteCorrenteFuga
            // test type.
            DrawTextTitle(gfx, "RESULTADOS DO TESTE [CORRENTE FUGA]: " + (dados.StatusCorrenteFuga.TesteCancelado ? "CANCELADO" : dados.StatusCorrenteFuga.TesteRealizado ? "REALIZADO" : "NÃO REALIZADO"));

            stringFormatPdf.FonteCampo = new Font(TipoFonte, 7, FontStyle.Bold);
            stringFormatPdf.FonteCampoCor = Color.Black;
            stringFormatPdf.FonteValor = new Font(TipoFonte, 7, FontStyle.Regular);
            stringFormatPdf.FonteValorCor = Color.Black;
            // Readings above 500 print SOBRECORRENTE instead of the number, still followed by "
            // mA".
            stringFormatPdf.Texto = $"CORRENTE FUGA:  {((testeCF ? dados.CorrenteFuga > 500 ? "SOBRECORRENTE" : dados.CorrenteFuga.ToString(CultureInfo.InvariantCulture) : "-") + " mA"),-20}";
            DrawText(gfx, stringFormatPdf);
            // Same Ah text as in the battery section, but gated by testeCF.
            stringFormatPdf.Texto = $"Ah INFORMADO:   {((testeCF ? (_dados.Cliente.BateriaAh == "" ? "-" : _dados.Cliente.BateriaAh.Replace(',', '.')) : "-") + " Ah"),-20}";
            DrawText(gfx, stringFormatPdf);
            int diasCorrenteFuga = 0;
            // Days are computed only when the leakage test counts and the Ah value entered is a
            // number, with ',' or '.' as the decimal separator; otherwise the line shows "-".
            double ahInformado;
            bool ahValido = double.TryParse(_dados.Cliente.BateriaAh?.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out ahInformado);
            if (testeCF && ahValido)
            {
                //A energia extraída da bateria em vinte e quatro horas para a vida útil será de 0,024 Ah x (Ah/2.5) sendo assim, o tempo aproximado de descarga completa será calculado pela equação a seguir: 
                //T(dias) = Ah/2.5/0,024 x I
                float ah = (float)ahInformado;
                float correnteFuga = _dados.ResultadoTeste.Dados.CorrenteFuga;
                float dias = (ah / 2.5f) / (correnteFuga * 0.024f);
                Console.WriteLine(ah);
                // 60 Ah at 5 mA gives 24 / 0.12 = 200, which is stored as 180. Days are computed
                // even when the current line shows SOBRECORRENTE.
                if (dias > 180)
                {
                    dias = 180; // Caso seja igual ou maior que 180 dias de duração fica fixo em 180
                }
                diasCorrenteFuga = (int)dias;
            }
            // The day count prints only when testeCF holds and the Ah text parsed, so the starting
            // value 0 of diasCorrenteFuga never reaches the page.
            stringFormatPdf.Texto = $"DIAS ESTIMADOS: {((testeCF ? !ahValido ? "-" : diasCorrenteFuga.ToString(CultureInfo.InvariantCulture) : "-") + " Dias"),-20}";
            DrawText(gfx, stringFormatPdf);

            stringFormatPdf.FonteCampo = new Font(TipoFonte, 20, FontStyle.Bold);
            stringFormatPdf.FonteCampoCor = Color.Black;
            stringFormatPdf.FonteValor = new Font(TipoFonte, 20, FontStyle.Regular);
            stringFormatPdf.FonteValorCor = Color.Black;
            stringFormatPdf.Texto = "";
            DrawText(gfx, stringFormatPdf);

            DrawLine(gfx, new XPen(XColors.Black, 1));
            // Fonts go back to 7 pt, and an empty Texto adds a 7 pt spacer before the two date
            // headings.
            stringFormatPdf.FonteCampo = new Font(TipoFonte, 7, FontStyle.Bold);
            stringFormatPdf.FonteCampoCor = Color.Black;
            stringFormatPdf.FonteValor = new Font(TipoFonte, 7, FontStyle.Regular);
            stringFormatPdf.FonteValorCor = Color.Black;
            stringFormatPdf.Texto = "";
            DrawText(gfx, stringFormatPdf);

            // Both dates are concatenated in their default string form.
            DrawTextTitle(gfx, "TESTE REALIZADO EM: " + _dados.ResultadoTeste.DataTeste);
            DrawTextTitle(gfx, "DOWNLOAD REALIZADO EM: " + _dados.ResultadoTeste.DataDown);
            // Ends drawing on the page, so nothing may be drawn with gfx after this.
            gfx.Dispose();
        }
        
        /// <summary>
        /// Desenha uma linha no PDF
        /// </summary>
        private void DrawLine(XGraphics gfx, XPen cor)
        {
            // Draws a rule across the space between the margins at the cursor height, then leaves
            // 15 points of space below it.
            gfx.DrawLine(cor, BordaX, _posicaoY, gfx.PageSize.Width - BordaX, _posicaoY);
            _posicaoY = _posicaoY + 15;
        }

        /// <summary>
        /// Desenha título na PDF
        /// </summary>
        private void DrawTitle(XGraphics gfx, string title)
        {
            // Page rectangle shrunk by the margins. The footer rows are bottom-aligned inside it,
            // so they sit just above the bottom margin.
            XRect layoutRectangle = new XRect(new XPoint(), gfx.PageSize);
            layoutRectangle.Inflate(-BordaX, -BordaY);
            // WinAnsi encoding with the font always embedded: the accented labels fit the WinAnsi
            // character set, and the font is stored inside the PDF.
            XPdfFontOptions fontOptions = new XPdfFontOptions(PdfFontEncoding.WinAnsi, PdfFontEmbedding.Always);

            // One try covers the logo, dealer data, title and footer. An exception at any step,
            // such as a Logotipo setting that is not valid Base64, stops everything after it,
            // including the reset of _posicaoY.
            try
            {
                // Base64ToImage returns null when the decoded data is shorter than 360 bytes, so
                // an empty or tiny setting falls back to the built-in default logo.
                XImage img = ParaXImage(Imagens.Base64ToImage(Settings.Default.Logotipo) ?? Resources.Logotipo_default);
                // The logo is a fixed 60 by 60 points in the top-left corner. The dealer text
                // starts at x = 100, leaving 20 points to the right of the logo.
                gfx.DrawImage(img, new XRect(BordaX, BordaY, 60, 60));

                XFont fontNome = new XFont(TipoFonte, 16, XFontStyleEx.Bold, fontOptions);
                // The dealer name is drawn at 16 pt bold, then three 9 pt rows at y = 60, 75 and
                // 90. These strings go straight to gfx.DrawString, so the \t inside them is not
                // split into columns.
                gfx.DrawString($"{_dados.Concessionaria.Nome?.Trim(),-50} ", fontNome, XBrushes.Black, BordaX + 80, 40);
                XFont fontDados = new XFont(TipoFonte, 9, XFontStyleEx.Regular, fontOptions);
                gfx.DrawString($"CONTATO:  {_dados.Concessionaria.Contato,-50} \t FONE:    {_dados.Concessionaria.Telefone,-50}", fontDados, XBrushes.Black, BordaX + 80, 40 + 20);
                gfx.DrawString($"ENDEREÇO: {_dados.Concessionaria.Endereco,-50} \t CELULAR: {_dados.Concessionaria.Celular,-50}", fontDados, XBrushes.Black, BordaX + 80, 40 + 35);
                gfx.DrawString($"TÉCNICO:  {_dados.Concessionaria.Tecnico,-50}", fontDados, XBrushes.Black, BordaX + 80, 40 + 50);


                #region Título 

                XFont titleFont = new XFont(TipoFonte, 20, XFontStyleEx.Bold);

                // Title block: a rule at y = 105, the title centred 4 points lower, a second rule
                // one title-line height below it, and then 12 points of space before the body.
                _posicaoY = BordaY + 80 + 5;
                gfx.DrawLine(XPens.Black, BordaX, _posicaoY, gfx.PageSize.Width - BordaX, _posicaoY);
                _posicaoY = _posicaoY + 4;
                gfx.DrawString(title, titleFont, XBrushes.Black,
                    new XRect(BordaX, _posicaoY, gfx.PageSize.Width - BordaX, _posicaoY),
                    XStringFormats.TopCenter);
                _posicaoY = _posicaoY + titleFont.GetHeight();
                gfx.DrawLine(XPens.Black, BordaX, _posicaoY, gfx.PageSize.Width - BordaX, _posicaoY);
                _posicaoY = _posicaoY + 12;

                #endregion

                #region Link

                // First footer row: product version on the left, page count in the centre,
                // generation time on the right.
                layoutRectangle.Offset(0, 0);
                XFont font = new XFont(TipoFonte, 7);
                XStringFormat format = new XStringFormat { Alignment = XStringAlignment.Near, LineAlignment = XLineAlignment.Far };
                gfx.DrawString($"Criado com TestView REV: {Application.ProductVersion}", font, XBrushes.Black, layoutRectangle, format);

                font = new XFont(TipoFonte, 7);
                format.Alignment = XStringAlignment.Center;
                // Both numbers read the document's page count. With the single page that PrintPdf
                // adds, this prints "Página: 1 de 1".
                gfx.DrawString($"Página: {_sDocument.PageCount.ToString(CultureInfo.InvariantCulture)} de {_sDocument.Pages.Count.ToString(CultureInfo.InvariantCulture)}", font, XBrushes.Black, layoutRectangle, format);
                format.Alignment = XStringAlignment.Far;
                gfx.DrawString($"Relatório gerado em: {DateTime.Now,-20}", font, XBrushes.Black, layoutRectangle, format);

                // Both rows are aligned to the rectangle's bottom edge, so moving the rectangle 9
                // points down puts this row below the first.
                layoutRectangle.Offset(0, 9);
                font = new XFont(TipoFonte, 7);
                format = new XStringFormat { Alignment = XStringAlignment.Near, LineAlignment = XLineAlignment.Far };
                gfx.DrawString("Exemplo Sistemas S.A.", font, XBrushes.Black, layoutRectangle, format);

                font = new XFont(TipoFonte, 7);
                format.Alignment = XStringAlignment.Center;
                gfx.DrawString("www.fabricante.example", font, XBrushes.Black, layoutRectangle, format);
                format.Alignment = XStringAlignment.Far;
                // The end year is taken from the clock when the report is generated.
                gfx.DrawString($"Copyright© Exemplo Sistemas 2016 - {DateTime.Now:yyyy}", font, XBrushes.Black, layoutRectangle, format);

                #endregion
            }
            catch (Exception)
            {
            }
        }
        
        /// <summary>
        /// Desenha imagem PDF
        /// </summary>
        private double DrawFormXObject(XGraphics gfx, Bitmap bmp, double x, double y)
        {
            // A missing chart draws nothing and reports 50 points, so the battery section still
            // gets a fixed height.
            if (bmp == null)
            {
                return 50;
            }

            XImage img = ParaXImage(new Bitmap(bmp)); // Aplicado o Bitmap pois a imagem é criada em outra thread
            // Pixels × 72 / dpi converts to points, and × 0.5 halves the result: a 400-pixel-wide
            // image at 96 dpi becomes 300 points and is drawn 150 wide.
            double imgWidth = img.PixelWidth * 72 / img.HorizontalResolution * 0.5;
            double imgHeight = img.PixelHeight * 72 / img.HorizontalResolution * 0.5;

            // An image that would cross the right margin is moved left so it ends exactly at the
            // margin. On a 595-point page, a 150-wide image at x = 500 moves to 595 − 170 = 425.
            if (x + imgWidth + BordaX > gfx.PageSize.Width)
            {
                x = gfx.PageSize.Width - (imgWidth + BordaX);
            }

            gfx.DrawImage(img, x, y, imgWidth, imgHeight);

            // DrawPage adds this height to the saved y to place the next section.
            return imgHeight;
        }

        /// <summary>
        /// Entrega a imagem ao PDFsharp como PNG em memória
        /// </summary>
        private static XImage ParaXImage(Image imagem)
        {
            // Any System.Drawing image is re-encoded as PNG in memory and the XImage is built from
            // those bytes, so the logo and the chart reach PDFsharp the same way.
            var ms = new MemoryStream();
            imagem.Save(ms, ImageFormat.Png);
            return XImage.FromStream(ms);
        }
        
        /// <summary>
        /// Desenha um texto
        /// </summary>
        private void DrawText(XGraphics gfx, string valor)
        {
            // Draws a plain line in 7 pt regular at the left margin. The cursor then moves down
            // 1.1 times the line height, which is more than the labelled-line overload moves.
            XPdfFontOptions fontOptions = new XPdfFontOptions(PdfFontEncoding.WinAnsi , PdfFontEmbedding.Always);
            XFont fontCampo = new XFont(TipoFonte, 7, XFontStyleEx.Regular, fontOptions);
            double height = fontCampo.GetHeight();
            gfx.DrawString(valor, fontCampo, XBrushes.Black, BordaX, _posicaoY);
            _posicaoY = _posicaoY + height * 1.1;
            // Lets pending window messages be processed between drawn lines.
            Application.DoEvents();
        }

        /// <summary>
        /// Desenha um texto
        /// </summary>
        private void DrawText(XGraphics gfx, StringFormatPdf valor)
        {
            // Label and value fonts are rebuilt from the System.Drawing fonts by family name and
            // size, with FontStyle cast to XFontStyleEx by its numeric value.
            XPdfFontOptions fontOptions = new XPdfFontOptions(PdfFontEncoding.WinAnsi, PdfFontEmbedding.Always);
            XFont fontCampo = new XFont(valor.FonteCampo.FontFamily.Name, valor.FonteCampo.Size, (XFontStyleEx)valor.FonteCampo.Style, fontOptions);
            XFont fontValor = new XFont(valor.FonteValor.FontFamily.Name, valor.FonteValor.Size, (XFontStyleEx)valor.FonteValor.Style, fontOptions);
            // The line advance uses the label font only, so a larger value font, like the 15 pt
            // verdicts, does not push the next line further down.
            double height = fontCampo.GetHeight();

            // Texto is cut into columns at each \t, and empty pieces are dropped. An empty Texto
            // therefore gives no columns, and the method only advances the cursor.
            string[] result = valor.Texto.Split(new string[] { "\t" }, StringSplitOptions.RemoveEmptyEntries);

            // The usable width is shared equally between columns. On a 595-point page, two columns
            // get (595 − 40) / 2 = 277.5 points each, so the second starts at x = 297.5.
            float spaceAvailable =(float)(gfx.PdfPage.Width - BordaX - BordaX) / result.Length;

            float posicaoX = BordaX;
            // Each column is trimmed, which removes the ,-20 padding at its end, then split at
            // ':'. Every column must contain a ':'. Only the text between the first ':' and any
            // next ':' is drawn as the value.
            foreach (var item in result.Select(x => x.Trim().Split(':')))
            {
                gfx.DrawString(item[0] + ":", fontCampo, new XSolidBrush(XColor.FromArgb(valor.FonteCampoCor.ToArgb())), posicaoX, _posicaoY);
                // The value starts right after the measured width of the label and its colon. It
                // keeps the spaces typed after the colon, which line values up across rows.
                gfx.DrawString(item[1], fontValor, new XSolidBrush(XColor.FromArgb(valor.FonteValorCor.ToArgb())), posicaoX + gfx.MeasureString(item[0] + ":", fontCampo).Width, _posicaoY);

                posicaoX += spaceAvailable;
            }


            _posicaoY = _posicaoY + height;
            Application.DoEvents();
        }

        /// <summary>
        /// Desenha um texto
        /// </summary>
        private void DrawTextTitle(XGraphics gfx, string valor)
        {
            // Section heading: 11 pt bold at the left margin, advancing by exactly one line height
            // with no extra spacing.
            XPdfFontOptions fontOptions = new XPdfFontOptions(PdfFontEncoding.WinAnsi, PdfFontEmbedding.Always);
            XFont fontCampo = new XFont(TipoFonte, 11, XFontStyleEx.Bold, fontOptions);
            double height = fontCampo.GetHeight();
            gfx.DrawString(valor, fontCampo, XBrushes.Black, BordaX, _posicaoY);
            _posicaoY = _posicaoY + height;
            Application.DoEvents();
        }
    }
}
