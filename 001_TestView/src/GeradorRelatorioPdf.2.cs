/*
 * Builds a one-page PDF report of a battery, alternator, consumption-balance and leakage-current
 * test with PdfSharp, saves it to the chosen folder and opens it with the system's default handler
 * for the file. PrintPdf builds the file name, asks before overwriting, creates the document with
 * its metadata and calls DrawPage, which lays out the sections from top to bottom. All drawing
 * helpers share the vertical cursor _posicaoY: each draws at its current value and then moves it
 * down, except DrawFormXObject, which returns a height that the caller uses to move the cursor
 * itself. DrawPage and the helpers read _dados and _sDocument, so PrintPdf must set both before
 * drawing starts.
 */
using System;
using System.Linq;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using TestView.Properties;
using System.Globalization;

namespace TestView
{
    /// <summary>
    /// Report state is kept per instance in _dados and _posicaoY, but _sDocument is static and so
    /// is shared by every instance.
    /// </summary>
    public class GeradorRelatorioPdf
    {
        /// <summary>
        /// Every font uses this monospaced family, so the fixed-width padding in the format
        /// strings, such as {0,-20}, lines values up in columns because each character has the same
        /// width.
        /// </summary>
        private const string TipoFonte = "Consolas";
        /// <summary>
        /// Left and right margin in points; text rows start at this x and rules run from it to the
        /// page width minus it.
        /// </summary>
        private const int BordaX = 20;
        /// <summary>
        /// Used only to inset the footer rectangle from the top and bottom of the page.
        /// </summary>
        private const int BordaY = 20;
        /// <summary>
        /// Replaced on each PrintPdf call; DrawTitle reads its page counts for the footer.
        /// </summary>
        private static PdfDocument _sDocument;
        private DadosRelatorio _dados;
        /// <summary>
        /// Cursor in points from the top of the page; DrawTitle sets it to an absolute value before
        /// any section is drawn, so the starting 50 applies only if the header throws before that
        /// point.
        /// </summary>
        private double _posicaoY = 50;

        public bool PrintPdf(DadosRelatorio dados, string diretorio)
        {
            _dados = dados;
            #region Carrega arquivo
            // The file name is the folder, a backslash, Filename and one bracketed reference per
            // battery; for example, Filename "Rel" and reference "A1" give "dir\Rel[A1].pdf" for
            // 12 V, and adding reference "B2" gives "dir\Rel[A1][B2].pdf" for 24 V.
            var arquivo = string.Format("{0}\\{1}.pdf", diretorio,
                                        _dados.Filename + "[" + _dados.ResultadoTeste.Dados.TesteNumeroReferencia1 +
                                        (_dados.ResultadoTeste.Dados.Teste1224V == ETeste1224V.V24
                                             ? "][" +
                                               _dados.ResultadoTeste.Dados.TesteNumeroReferencia2
                                             : "") + "]");
            if (File.Exists(arquivo))
            {
                // Button2 (No) is the default, so pressing Enter keeps the existing file and
                // returns false before any document is created.
                var resp = MessageBox.Show("Arquivo existente, deseja substituir?", "Arquivo existente",
                                           MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
                if (resp == DialogResult.No)
                {
                    MessageBox.Show(@"Arquivo não gerado, Selecione outra pasta.", "Arquivo", MessageBoxButtons.OK,
                                                 MessageBoxIcon.Asterisk);
                    return false;
                }
            }
            #endregion


            // A fresh document is created on each call, replacing the one held in the static
            // field.
            _sDocument = new PdfDocument();
            _sDocument.Info.Title = _dados.Titulo;
            _sDocument.Info.Author = _dados.Autor;
            _sDocument.Info.Subject = _dados.Assunto;
            _sDocument.Info.Keywords = _dados.PalavrasChave;
            // Only one page is added, and DrawPage writes every section onto it.
            DrawPage(_sDocument.AddPage());

            // SAVE THE DOCUMENT...

            try
            {
                // A save failure is reported to the user and returns false; the viewer is not
                // started.
                _sDocument.Save(arquivo);
                // This message box is inside the try, so the success message appears before the
                // viewer starts, and an exception from it also leads to the failure path.
                MessageBox.Show(Resources.GeradorRelatorioPdf_PrintPdf_Arquivo_gerado_com_sucesso_,
                                Resources.GeradorRelatorioPdf_PrintPdf_PDF_Gerado, MessageBoxButtons.OK,
                                MessageBoxIcon.Asterisk);
            }
            catch
            {
                MessageBox.Show(Resources.GeradorRelatorioPdf_PrintPdf_Arquivo_não_pode_ser_gerado___verifique_se_seu_visualizador_de_PDF_está_aberto_, Resources.GeradorRelatorioPdf_PrintPdf_PDF_não_gerado, MessageBoxButtons.OK,
                                MessageBoxIcon.Hand);
                return false;
            }
            // ...AND START A VIEWER
            System.Diagnostics.Process.Start(arquivo);
            // False means the user declined to overwrite or the save failed.
            return true;
        }

        /// <summary>
        /// Draws, in order: the header, the client block, the test type line, battery 1, battery 2
        /// (24 V only), alternator, consumption balance, leakage current and the download date.
        /// Each section title shows CANCELADO, REALIZADO or NÃO REALIZADO, and its values print as
        /// "-" unless that section's quadro flag is true.
        /// </summary>
        private void DrawPage(PdfPage page)
        {
            // GET A XGRAPHICS OBJECT THAT REPRESENTS THE PAGE
            XGraphics gfx = XGraphics.FromPdfPage(page);

            // This must come first because DrawTitle sets _posicaoY to just below the header band.
            DrawTitle(gfx, _dados.Titulo);
            DrawTextTitle(gfx, "DADOS DO CLIENTE:");
            // One StringFormatPdf is reused for every field row, and its fonts and text are
            // reassigned before each use. Texto holds "LABEL: value" segments separated by a tab,
            // which DrawText turns into equal-width columns.
            var texto = new StringFormatPdf
                            {
                                FonteCampo = new Font(TipoFonte, 7, FontStyle.Bold),
                                FonteCampoCor = Color.Black,
                                FonteValor = new Font(TipoFonte, 7, FontStyle.Regular),
                                FonteValorCor = Color.Black,


                                Texto =
                                    string.Format("CONTATO: {0,-20} \t ENDERECO:{1,-20}", _dados.Cliente.Nome,
                                                  _dados.Cliente.Endereco)
                            };
            DrawText(gfx, texto);
            // Each client row holds two segments, so it is drawn as two columns of half the usable
            // width each.
            texto.Texto = string.Format("CELULAR: {0,-20} \t FONE:    {1,-20}", _dados.Cliente.Celular, _dados.Cliente.Telefone);
            DrawText(gfx, texto);
            texto.Texto = string.Format("VEICULO: {0,-20} \t MODELO:  {1,-20}", _dados.Cliente.Veiculo, _dados.Cliente.Modelo);
            DrawText(gfx, texto);
            texto.Texto = string.Format("KM:      {0,-20} \t PLACA:   {1,-20}", _dados.Cliente.Km, _dados.Cliente.Placa);
            DrawText(gfx, texto);
            DrawLine(gfx, new XPen(XColor.FromName("Black"), 1));
            // The test type row uses 12 pt fonts, but DrawText moves the cursor by the height of
            // the field font, so the next row starts 12 pt lower.
            texto.FonteCampo = new Font(TipoFonte, 12, FontStyle.Bold);
            texto.FonteCampoCor = Color.Black;
            texto.FonteValor = new Font(TipoFonte, 12, FontStyle.Regular);
            texto.FonteValorCor = Color.Black;
            // Any TestePadrao other than Padrao prints DIAGNOSTICO, and any Teste1224V other than
            // V12 prints 24 V.
            texto.Texto = string.Format("TIPO DO TESTE:  {0,-20} \t TENSÃO DO TESTE:  {1,-20}",
                                        (_dados.ResultadoTeste.Dados.TestePadrao == EPadrao.Padrao
                                             ? "PADRÃO"
                                             : "DIAGNOSTICO"),
                                        (_dados.ResultadoTeste.Dados.Teste1224V == ETeste1224V.V12 ? "12 V" : "24 V"));
            DrawText(gfx, texto);
            DrawLine(gfx, new XPen(XColor.FromName("Black"), 1));

            #region Teste Bateria1
            // Battery 1 values are shown only when the run was sequential or battery-only, and
            // battery 1 was carried out and not cancelled. For example, a non-sequential
            // alternator-only run gives false, so every battery 1 field shows "-".
            bool quadroBat1 = ((_dados.ResultadoTeste.Dados.TesteSequencial == ETesteSequencial.Sequencial ||
                               _dados.ResultadoTeste.Dados.TipoTeste == ETipoTeste.TesteSomenteBateria) &&
                              !_dados.ResultadoTeste.Dados.StatusBateria1.TesteCancelado &&
                              _dados.ResultadoTeste.Dados.StatusBateria1.TesteRealizado);

            // For the title status, cancelled takes priority over realized, and NÃO REALIZADO is
            // shown only when neither flag is set.
            DrawTextTitle(gfx, "RESULTADOS DO TESTE [BATERIA 1] N° REF (" + _dados.ResultadoTeste.Dados.TesteNumeroReferencia1 + ") : " +
                               (_dados.ResultadoTeste.Dados.StatusBateria1.TesteCancelado
                                    ? "CANCELADO"
                                    : _dados.ResultadoTeste.Dados.StatusBateria1.TesteRealizado
                                          ? "REALIZADO"
                                          : "NÃO REALIZADO"));

            texto.FonteCampo = new Font(TipoFonte, 7, FontStyle.Bold);
            texto.FonteCampoCor = Color.Black;
            texto.FonteValor = new Font(TipoFonte, 7, FontStyle.Regular);
            texto.FonteValorCor = Color.Black;

            // The section's start Y is saved so that the chart on the right and the text rows on
            // the left start at the same height.
            var posicaoY1 = _posicaoY;
            // The chart is drawn at x 500 on the current row and its height is returned (50 when
            // there is no bitmap); the cursor is not moved, so the text rows are drawn at the left
            // margin beside the chart.
            var altura1 = DrawFormXObject(gfx, _dados.GraficoBat1, 500, _posicaoY);

            // The unit is appended to the argument before padding, so the unit sits next to the
            // number; for example, a CCA of 450 gives "450 A" padded to 20 characters, and a
            // hidden value gives "- A".
            texto.Texto = string.Format("NORMA:               {0,-20}",
                                                   (quadroBat1
                                                        ? _dados.ResultadoTeste.Dados.NormaBat1.ToString()
                                                        : "-"));
            DrawText(gfx, texto);
            texto.Texto = string.Format("VALOR CCA:           {0,-20}",
                                                   (quadroBat1
                                                        ? _dados.ResultadoTeste.Dados.Ccabat1.
                                                              ToString(CultureInfo.InvariantCulture)
                                                        : "-") + " A");
            DrawText(gfx, texto);
            texto.Texto = string.Format("CORRENTE DE TESTE:   {0,-20}",
                                                   (quadroBat1
                                                        ? _dados.ResultadoTeste.Dados.CorrenteTesteBat1.
                                                              ToString(CultureInfo.InvariantCulture)
                                                        : "-") + " A");
            DrawText(gfx, texto);
            // Shows SIM or NÃO from TesteRecarregado when the section is shown, otherwise "-".
            texto.Texto = string.Format("BATERIA CARREGADA:   {0,-20}",
                                                   (quadroBat1
                                                        ? (_dados.ResultadoTeste.Dados.StatusBateria1.
                                                               TesteRecarregado
                                                               ? "SIM"
                                                               : "NÃO")
                                                        : "-"));
            DrawText(gfx, texto);
            texto.Texto = string.Format("TENSÃO INICIAL:      {0,-20}",
                                                   (quadroBat1
                                                        ? _dados.ResultadoTeste.Dados.TensaoInicialBateria1.
                                                              ToString(CultureInfo.InvariantCulture)
                                                        : "-") + " V");
            DrawText(gfx, texto);
            texto.Texto = string.Format("TENSÃO FINAL:        {0,-20}",
                                                   (quadroBat1
                                                        ? _dados.ResultadoTeste.Dados.TensaoFinalBateria1.
                                                              ToString(CultureInfo.InvariantCulture)
                                                        : "-") + " V");
            DrawText(gfx, texto);

            // The string overload with an empty string draws nothing and moves the cursor down by
            // 1.1 times the 7 pt line height, leaving a gap.
            DrawText(gfx, "");
            texto.FonteCampo = new Font(TipoFonte, 7, FontStyle.Bold);
            texto.FonteCampoCor = Color.Black;
            // The verdict value uses 15 pt bold while the label stays 7 pt; the row still moves
            // the cursor only by the 7 pt label height.
            texto.FonteValor = new Font(TipoFonte, 15, FontStyle.Bold);
            texto.FonteValorCor = Color.Black;
            // The verdict is APROVADA when approved; otherwise it is REPROVADA if the battery had
            // been recharged and RECARREGAR if it had not.
            texto.Texto = string.Format("SITUAÇÃO DA BATERIA: {0,-20}",
                                                   (quadroBat1
                                                        ? (_dados.ResultadoTeste.Dados.StatusBateria1.
                                                               TesteAprovado
                                                               ? "APROVADA"
                                                               : _dados.ResultadoTeste.Dados.StatusBateria1.
                                                                     TesteRecarregado
                                                                     ? "REPROVADA"
                                                                     : "RECARREGAR")
                                                        : "-").ToUpper());
            DrawText(gfx, texto);

            // The cursor goes to the chart bottom plus 10, not below the text rows; for example, a
            // start of 180 with a 120 pt chart gives 310, and with no bitmap it gives 180 + 50 +
            // 10 = 240.
            _posicaoY = posicaoY1 + altura1 + 10;
            DrawLine(gfx, new XPen(XColor.FromName("Black"), 1));
            #endregion

            #region Teste Bateria2

            // These are declared outside the 24 V block because the consumption-balance section
            // reuses them.
            double posicaoY, altura;
            bool quadroBat2;
            // For 12 V reports the whole battery 2 section, title included, is left out, and the
            // cursor stays where battery 1 left it.
            if (_dados.ResultadoTeste.Dados.Teste1224V == ETeste1224V.V24) // realiza teste bateria 2 caso seja 24V
            {

                // Same visibility rule as battery 1, applied to StatusBateria2.
                quadroBat2 = ((_dados.ResultadoTeste.Dados.TesteSequencial == ETesteSequencial.Sequencial ||
                               _dados.ResultadoTeste.Dados.TipoTeste == ETipoTeste.TesteSomenteBateria) &&
                              !_dados.ResultadoTeste.Dados.StatusBateria2.TesteCancelado &&
                              _dados.ResultadoTeste.Dados.StatusBateria2.TesteRealizado);

                DrawTextTitle(gfx, "RESULTADOS DO TESTE [BATERIA 2] N° REF (" + _dados.ResultadoTeste.Dados.TesteNumeroReferencia2 + ") : " +
                                   (_dados.ResultadoTeste.Dados.StatusBateria2.TesteCancelado
                                        ? "CANCELADO"
                                        : _dados.ResultadoTeste.Dados.StatusBateria2.TesteRealizado
                                              ? "REALIZADO"
                                              : "NÃO REALIZADO"));

                texto.FonteCampo = new Font(TipoFonte, 7, FontStyle.Bold);
                texto.FonteCampoCor = Color.Black;
                texto.FonteValor = new Font(TipoFonte, 7, FontStyle.Regular);
                texto.FonteValorCor = Color.Black;

                posicaoY = _posicaoY;
                // Battery 2 chart, placed and measured the same way as battery 1's.
                altura = DrawFormXObject(gfx, _dados.GraficoBat2, 500, _posicaoY);

                texto.Texto = string.Format("NORMA:               {0,-20}",
                                                       (quadroBat2
                                                            ? _dados.ResultadoTeste.Dados.NormaBat2.ToString()
                                                            : "-"));
                DrawText(gfx, texto);
                texto.Texto = string.Format("VALOR CCA:           {0,-20}",
                                                       (quadroBat2
                                                            ? _dados.ResultadoTeste.Dados.Ccabat2.
                                                                  ToString(CultureInfo.InvariantCulture)
                                                            : "-") + " A");
                DrawText(gfx, texto);
                texto.Texto = string.Format("CORRENTE DE TESTE:   {0,-20}",
                                                       (quadroBat2
                                                            ? _dados.ResultadoTeste.Dados.CorrenteTesteBat2.
                                                                  ToString(CultureInfo.InvariantCulture)
                                                            : "-") + " A");
                DrawText(gfx, texto);
                texto.Texto = string.Format("BATERIA CARREGADA:   {0,-20}",
                                                       (quadroBat2
                                                            ? (_dados.ResultadoTeste.Dados.StatusBateria2.
                                                                   TesteRecarregado
                                                                   ? "SIM"
                                                                   : "NÃO")
                                                            : "-"));
                DrawText(gfx, texto);
                texto.Texto = string.Format("TENSÃO INICIAL:      {0,-20}",
                                                       (quadroBat2
                                                            ? _dados.ResultadoTeste.Dados.TensaoInicialBateria2.
                                                                  ToString(CultureInfo.InvariantCulture)
                                                            : "-") + " V");
                DrawText(gfx, texto);
                texto.Texto = string.Format("TENSÃO FINAL:        {0,-20}",
                                                       (quadroBat2
                                                            ? _dados.ResultadoTeste.Dados.TensaoFinalBateria2.
                                                                  ToString(CultureInfo.InvariantCulture)
                                                            : "-") + " V");
                DrawText(gfx, texto);

                DrawText(gfx, "");
                texto.FonteCampo = new Font(TipoFonte, 7, FontStyle.Bold);
                texto.FonteCampoCor = Color.Black;
                texto.FonteValor = new Font(TipoFonte, 15, FontStyle.Bold);
                texto.FonteValorCor = Color.Black;
                texto.Texto = string.Format("SITUAÇÃO DA BATERIA: {0,-20}",
                                                       (quadroBat2
                                                            ? (_dados.ResultadoTeste.Dados.StatusBateria2.
                                                                   TesteAprovado
                                                                   ? "APROVADA"
                                                                   : _dados.ResultadoTeste.Dados.StatusBateria2.
                                                                         TesteRecarregado
                                                                         ? "REPROVADA"
                                                                         : "RECARREGAR")
                                                            : "-").ToUpper());
                DrawText(gfx, texto);

                // Same rule as battery 1: chart bottom plus 10.
                _posicaoY = posicaoY + altura + 10;
                DrawLine(gfx, new XPen(XColor.FromName("Black"), 1));
            }
            #endregion


            #region Teste Alternador
            // Alternator values need a sequential or alternator-only run and an alternator test
            // that was carried out and not cancelled.
            var quadroAlt = ((_dados.ResultadoTeste.Dados.TesteSequencial == ETesteSequencial.Sequencial ||
                              _dados.ResultadoTeste.Dados.TipoTeste == ETipoTeste.TesteSomenteAlternador) &&
                             !_dados.ResultadoTeste.Dados.StatusAlternador.TesteCancelado &&
                             _dados.ResultadoTeste.Dados.StatusAlternador.TesteRealizado);

            DrawTextTitle(gfx, "RESULTADOS DO TESTE [ALTERNADOR]: " + (_dados.ResultadoTeste.Dados.StatusAlternador.TesteCancelado
                                                                           ? "CANCELADO"
                                                                           : _dados.ResultadoTeste.Dados.
                                                                                 StatusAlternador.TesteRealizado
                                                                                 ? "REALIZADO"
                                                                                 : "NÃO REALIZADO"));
            // The alternator section has no chart, so only its title and two rows move the cursor.
            texto.FonteCampo = new Font(TipoFonte, 7, FontStyle.Bold);
            texto.FonteCampoCor = Color.Black;
            texto.FonteValor = new Font(TipoFonte, 7, FontStyle.Regular);
            texto.FonteValorCor = Color.Black;

            // Final voltage row; a hidden value reads "- V".
            texto.Texto = string.Format("TENSÃO FINAL:   {0,-20}",
                                                   (quadroAlt
                                                        ? _dados.ResultadoTeste.Dados.TensaoFinalAlternador.
                                                              ToString(CultureInfo.InvariantCulture)
                                                        : "-") + " V");
            DrawText(gfx, texto);
            texto.Texto = string.Format("CORRENTE FINAL: {0,-20}",
                                                   (quadroAlt
                                                        ? _dados.ResultadoTeste.Dados.CorrenteFinalAlternador.
                                                              ToString(CultureInfo.InvariantCulture)
                                                        : "-") + " A");
            DrawText(gfx, texto);
            #endregion
            // This rule closes the alternator section.
            DrawLine(gfx, new XPen(XColor.FromName("Black"), 1));

            #region Teste Balanco de Consumo
            // The consumption balance reads its status from StatusEqEletrico and needs a
            // sequential or balance-only run.
            var quadroBalConsumo = ((_dados.ResultadoTeste.Dados.TesteSequencial == ETesteSequencial.Sequencial ||
                                     _dados.ResultadoTeste.Dados.TipoTeste == ETipoTeste.TesteSomenteBalancoConsumo) &&
                                    !_dados.ResultadoTeste.Dados.StatusEqEletrico.TesteCancelado &&
                                    _dados.ResultadoTeste.Dados.StatusEqEletrico.TesteRealizado);

            DrawTextTitle(gfx, "RESULTADOS DO TESTE [BALANÇO DE CONSUMO]: " +
                               (_dados.ResultadoTeste.Dados.StatusEqEletrico.TesteCancelado
                                    ? "CANCELADO"
                                    : _dados.ResultadoTeste.Dados.StatusEqEletrico.TesteRealizado
                                          ? "REALIZADO"
                                          : "NÃO REALIZADO"));
            texto.FonteCampo = new Font(TipoFonte, 7, FontStyle.Bold);
            texto.FonteCampoCor = Color.Black;
            texto.FonteValor = new Font(TipoFonte, 7, FontStyle.Regular);
            texto.FonteValorCor = Color.Black;

            // This reuses the variables from battery 2 for the consumption-balance chart.
            posicaoY = _posicaoY;
            altura = DrawFormXObject(gfx, _dados.GraficoBalConsumo, 500, _posicaoY);


            // Voltage with consumers switched on; the next row shows it with them switched off.
            texto.Texto = string.Format("CONSUMIDORES LIGADOS:            {0,-20}",
                                                   (quadroBalConsumo
                                                        ? _dados.ResultadoTeste.Dados.
                                                              TensaoConsumidorLigadoBalancoConsumo.
                                                              ToString(CultureInfo.InvariantCulture)
                                                        : "-") + " V");
            DrawText(gfx, texto);
            texto.Texto = string.Format("CONSUMIDORES DESLIGADO:          {0,-20}",
                                                   (quadroBalConsumo
                                                        ? _dados.ResultadoTeste.Dados.
                                                              TensaoConsumidorDesligadoBalancoConsumo.
                                                              ToString(CultureInfo.InvariantCulture)
                                                        : "-") + " V");
            DrawText(gfx, texto);
            DrawText(gfx, "");
            texto.FonteCampo = new Font(TipoFonte, 7, FontStyle.Bold);
            texto.FonteCampoCor = Color.Black;
            texto.FonteValor = new Font(TipoFonte, 15, FontStyle.Bold);
            texto.FonteValorCor = Color.Black;
            // An approved balance prints OK and a failed one prints COMPROMETIDO; a hidden section
            // prints "-".
            texto.Texto = string.Format("SITUAÇÃO DO BALANÇO DE CONSUMO: {0,-20}",
                                                   (quadroBalConsumo
                                                        ? _dados.ResultadoTeste.Dados.StatusEqEletrico.
                                                              TesteAprovado
                                                              ? "OK"
                                                              : "COMPROMETIDO"
                                                        : "-").ToUpper());
            DrawText(gfx, texto);

            // The cursor goes below the balance chart plus 10, in the same way as the battery
            // sections.
            _posicaoY = posicaoY + altura + 10;
            DrawLine(gfx, new XPen(XColor.FromName("Black"), 1));
            #endregion

            #region Teste Corrente Fuga
            // Leakage current values need a sequential or leakage-only run and a leakage test that
            // was carried out and not cancelled.
            var quadroCorrenteFuga = ((_dados.ResultadoTeste.Dados.TesteSequencial == ETesteSequencial.Sequencial ||
                                       _dados.ResultadoTeste.Dados.TipoTeste == ETipoTeste.TesteSomenteCorrenteFuga) &&
                                      !_dados.ResultadoTeste.Dados.StatusCorrenteFuga.TesteCancelado &&
                                      _dados.ResultadoTeste.Dados.StatusCorrenteFuga.TesteRealizado);

            DrawTextTitle(gfx, "RESULTADOS DO TESTE [CORRENTE FUGA]: " +
                               (_dados.ResultadoTeste.Dados.StatusCorrenteFuga.TesteCancelado
                                    ? "CANCELADO"
                                    : _dados.ResultadoTeste.Dados.StatusCorrenteFuga.TesteRealizado
                                          ? "REALIZADO"
                                          : "NÃO REALIZADO"));
            texto.FonteCampo = new Font(TipoFonte, 7, FontStyle.Bold);
            texto.FonteCampoCor = Color.Black;
            texto.FonteValor = new Font(TipoFonte, 7, FontStyle.Regular);
            texto.FonteValorCor = Color.Black;

            // A reading above 999 prints SOBRECORRENTE in place of the number; for example, 1000
            // gives "SOBRECORRENTE mA" and 999 gives "999 mA".
            texto.Texto = string.Format("CORRENTE FUGA:  {0,-20}",
                                                   (quadroCorrenteFuga
                                                        ? (_dados.ResultadoTeste.Dados.CorrenteFuga > 999
                                                               ? "SOBRECORRENTE"
                                                               : _dados.ResultadoTeste.Dados.
                                                                     CorrenteFuga.ToString(
                                                                         CultureInfo.InvariantCulture))
                                                        : "-") + " mA");
            DrawText(gfx, texto);

            // Switches to 3 pt fonts for the empty row drawn next.
            texto.FonteCampo = new Font(TipoFonte, 3, FontStyle.Bold);
            texto.FonteCampoCor = Color.Black;
            texto.FonteValor = new Font(TipoFonte, 3, FontStyle.Regular);
            texto.FonteValorCor = Color.Black;

            // An empty Texto splits into no segments, so nothing is drawn and the cursor moves
            // only by the 3 pt bold font's height, leaving a small gap.
            texto.Texto = "";
            DrawText(gfx, texto);
            #endregion

            // Uses the plain string overload so that the colons in the date text are not split
            // into label and value; the date is formatted with the current culture.
            DrawText(gfx, string.Format("TESTE DESCARREGADO EM: {0,-20}", _dados.ResultadoTeste.Data));
        }

        /// <summary>
        /// Draws a horizontal rule between the margins at the cursor, then moves the cursor 15 pt
        /// so the next row starts below the rule.
        /// </summary>
        private void DrawLine(XGraphics gfx, XPen cor)
        {
            gfx.DrawLine(cor, BordaX, _posicaoY, gfx.PageSize.Width - BordaX, _posicaoY);
            _posicaoY += 15;
        }

        /// <summary>
        /// Draws the logo, the dealer block, the centered title between two rules and the two
        /// footer rows, and sets _posicaoY to the first free row under the title.
        /// </summary>
        private void DrawTitle(XGraphics gfx, string title)
        {
            // layoutRectangle is the page inset by the borders; its bottom edge anchors the footer,
            // which is drawn with bottom alignment.
            var layoutRectangle = new XRect(new XPoint(), gfx.PageSize);
            layoutRectangle.Inflate(-BordaX, -BordaY);
            var fontOptions = new XPdfFontOptions(PdfFontEncoding.Unicode, PdfFontEmbedding.None);

            // Any exception in this block is caught and ignored, so the report still gets its
            // sections; drawing stops at the failing call, and if that is before the cursor is
            // set, _posicaoY keeps its previous value.
            try
            {
                #region logotipo
                // The logo comes from Base64 text in the settings; a null result (short data)
                // falls back to the default resource, while text that is not valid Base64 throws
                // and goes to the catch.
                var image = (XImage)(Imagens.Base64ToImage(Settings.Default.Logotipo) ?? Resources.Logotipo_default);

                // The logo fills a 60 by 60 box at the top left; the dealer text starts at x 100
                // to its right.
                gfx.DrawImage(image, new Rectangle(20, 20, 60, 60));
                #endregion

                var fontNome = new XFont(TipoFonte, 16, XFontStyle.Bold, fontOptions);
                // A null dealer name becomes an empty field through the null-conditional operator.
                gfx.DrawString(string.Format("{0,-50} ", _dados.Concessionaria.Nome?.Trim()), fontNome, XBrushes.Black, 100, 40);
                var fontDados = new XFont(TipoFonte, 9, XFontStyle.Regular, fontOptions);
                gfx.DrawString(
                    string.Format("CONTATO:  {0,-50} \t FONE:    {1,-50}", _dados.Concessionaria.Contato,
                                  _dados.Concessionaria.Telefone), fontDados, XBrushes.Black, 100, 60);
                gfx.DrawString(
                    string.Format("ENDEREÇO: {0,-50} \t CELULAR: {1,-50}", _dados.Concessionaria.Endereco,
                                  _dados.Concessionaria.Celular), fontDados, XBrushes.Black, 100, 75);
                gfx.DrawString(
                    string.Format("TÉCNICO:  {0,-50}",
                                  _dados.Concessionaria.Tecnico), fontDados, XBrushes.Black, 100, 90);

                var font = new XFont(TipoFonte, 20, XFontStyle.Bold);
                // The rule is placed at an absolute 105, below the last dealer row at y 90.
                _posicaoY = 105;
                gfx.DrawLine(XPens.Black, BordaX, _posicaoY, gfx.PageSize.Width - BordaX, _posicaoY);
                _posicaoY += 4;
                // The title is centered horizontally in a rectangle that starts at the left
                // margin.
                gfx.DrawString(title, font, XBrushes.Black, new RectangleF(BordaX, (float)_posicaoY, (float)gfx.PageSize.Width - BordaX, (float)_posicaoY), XStringFormats.TopCenter);
                // The cursor moves down by the title font's height to the second rule, and then by
                // 12 more to the first section row.
                _posicaoY += font.GetHeight(gfx);
                gfx.DrawLine(XPens.Black, BordaX, _posicaoY, gfx.PageSize.Width - BordaX, _posicaoY);

                _posicaoY += 12;
                layoutRectangle.Offset(0, 0);
                font = new XFont(TipoFonte, 7);
                // Far line alignment puts the text's bottom on the rectangle's bottom edge, which
                // is the page height minus BordaY; three strings share this row, aligned left,
                // center and right.
                var format = new XStringFormat { Alignment = XStringAlignment.Near, LineAlignment = XLineAlignment.Far };
                gfx.DrawString("Criado com TestView REV: " + Application.ProductVersion, font, XBrushes.Black, layoutRectangle, format);
                font = new XFont(TipoFonte, 7);
                format.Alignment = XStringAlignment.Center;
                // The page is added before DrawPage runs, so both counts read 1 here and the
                // footer shows "Página: 1 de 1".
                gfx.DrawString("Página: " + _sDocument.PageCount.ToString(CultureInfo.InvariantCulture) + " de " + _sDocument.Pages.Count.ToString(CultureInfo.InvariantCulture), font, XBrushes.Black, layoutRectangle, format);
                format.Alignment = XStringAlignment.Far;
                gfx.DrawString(string.Format("Relatório gerado em: {0,-20}", DateTime.Now), font, XBrushes.Black, layoutRectangle, format);
                // The rectangle moves 9 pt down so the second footer row is drawn below the first,
                // inside the bottom margin.
                layoutRectangle.Offset(0, 9);
                font = new XFont(TipoFonte, 7);
                format = new XStringFormat { Alignment = XStringAlignment.Near, LineAlignment = XLineAlignment.Far };
                gfx.DrawString("Empresa Exemplo S.A.", font, XBrushes.Black, layoutRectangle, format);
                font = new XFont(TipoFonte, 7);
                format.Alignment = XStringAlignment.Center;
                gfx.DrawString("www.empresa-exemplo.example", font, XBrushes.Black, layoutRectangle, format);
                format.Alignment = XStringAlignment.Far;
                // The closing year comes from the current date.
                gfx.DrawString(string.Format("Copyright© Empresa Exemplo 2012 - {0:yyyy}", DateTime.Now), font, XBrushes.Black, layoutRectangle, format);


            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Draws the image to XGraphics.
        /// </summary>
        private double DrawFormXObject(XGraphics gfx, Bitmap bmp, double x, double y)
        {
            // With no bitmap nothing is drawn and 50 is returned, so the caller still reserves 50
            // pt.
            if (bmp == null)
            {
                return 50;
            }

            // The bitmap is copied into a new Bitmap before being converted to an XImage.
            var img = (XImage)(new Bitmap(bmp));
            // Converts pixels to points with pixels × 72 / dpi, then halves the result; for
            // example, 600 × 400 px at 96 dpi gives 225 × 150 pt. Both dimensions use the
            // horizontal resolution.
            var largura = (img.PixelWidth * 72 / img.HorizontalResolution) * 0.5;
            var altura = (img.PixelHeight * 72 / img.HorizontalResolution) * 0.5;
            // If the image would pass the page edge minus 20 points, x is moved left so it fits.
            if ((x + largura + 20) > gfx.PageSize.Width)
            {
                // Example: with a 595 pt wide page, x 500 and a width of 225, 500 + 225 + 20
                // exceeds 595, so x becomes 595 − 245 = 350.
                x = gfx.PageSize.Width - (largura + 20);
            }

            // The image is drawn at the given x and y with the computed size; _posicaoY is not
            // changed here.
            gfx.DrawImage(img, x, y, largura, altura);
            // Returns the drawn height, which the caller adds to the section's start Y.
            return altura;
        }

        /// <summary>
        /// Draw texto na linha atual da pagina, margem em 20PX
        /// </summary>
        /// <param name="gfx"></param>
        /// <param name="valor"></param>
        private void DrawText(XGraphics gfx, string valor)
        {

            // This overload always uses 7 pt regular, whatever fonts the caller set on its
            // StringFormatPdf.
            var fontOptions = new XPdfFontOptions(PdfFontEncoding.Unicode, PdfFontEmbedding.None);
            var fontCampo = new XFont(TipoFonte, 7, XFontStyle.Regular, fontOptions);
            var h = fontCampo.GetHeight(gfx);
            gfx.DrawString(valor, fontCampo, XBrushes.Black, BordaX, _posicaoY);
            // The cursor moves by 1.1 times the line height, so plain rows are spaced a little
            // further apart than field rows.
            _posicaoY += h * 1.1;
            // DoEvents lets the window process pending messages after each row while the report is
            // being drawn.
            Application.DoEvents();
        }

        /// <summary>
        /// This method DrawtText em formato especial para os campos de texto 
        /// usamos o modelo campo:valor
        /// </summary>
        /// <param name="gfx"></param>
        /// <param name="valor"></param>
        private void DrawText(XGraphics gfx, StringFormatPdf valor)
        {
            var fontOptions = new XPdfFontOptions(PdfFontEncoding.Unicode, PdfFontEmbedding.None);
            // The System.Drawing fonts are converted to XFont, and the style cast maps the
            // FontStyle value to XFontStyle by its number.
            var fontCampo = new XFont(valor.FonteCampo.FontFamily, valor.FonteCampo.Size, (XFontStyle)valor.FonteCampo.Style, fontOptions);
            var fontValor = new XFont(valor.FonteValor.FontFamily, valor.FonteValor.Size, (XFontStyle)valor.FonteValor.Style, fontOptions);

            // The row height comes from the label font only, even when the value font is larger.
            var h = fontCampo.GetHeight(gfx);
            // Tab-separated pieces become columns; RemoveEmptyEntries drops empty pieces, so an
            // empty Texto gives zero columns.
            var texto = valor.Texto.Split(new[] { "\t" }, StringSplitOptions.RemoveEmptyEntries);
            // Column width is the page width minus both margins, divided by the number of
            // segments; for example, a 595 pt page with two segments gives 555 / 2 = 277.5 pt per
            // column.
            var width = (float)(((double)gfx.PdfPage.Width - (BordaX * 2)) / texto.Length);
            float posicaoX = BordaX;
            // Each segment is split on ':' and needs at least one colon, because item[1] is read.
            // Any text after a second colon is dropped.
            foreach (var item in texto.Select(x => x.Trim().Split(':')))
            {
                // The colon removed by Split is added back to the label.
                gfx.DrawString(item[0] + ":", fontCampo, new XSolidBrush(valor.FonteCampoCor), posicaoX, _posicaoY);
                // The value starts right after the measured width of the label, in the value font
                // and colour, and keeps any padding spaces it had.
                gfx.DrawString(item[1], fontValor, new XSolidBrush(valor.FonteValorCor), (posicaoX + (float)gfx.MeasureString(item[0] + ":", fontCampo).Width), _posicaoY);
                posicaoX += width;
            }

            // The cursor moves once per row, after all columns are drawn.
            _posicaoY += h;
            Application.DoEvents();
        }

        /// <summary>
        /// Draws a section title in 11 pt bold at the left margin and moves the cursor by its
        /// height.
        /// </summary>
        private void DrawTextTitle(XGraphics gfx, string valor)
        {

            var fontOptions = new XPdfFontOptions(PdfFontEncoding.Unicode, PdfFontEmbedding.None);
            var fontCampo = new XFont(TipoFonte, 11, XFontStyle.Bold, fontOptions);
            var h = fontCampo.GetHeight(gfx);
            gfx.DrawString(valor, fontCampo, XBrushes.Black, BordaX, _posicaoY);
            _posicaoY += h;
            Application.DoEvents();
        }
    }

    /// <summary>
    /// Holds one field row: tab-separated "label:value" text plus the label and value fonts and
    /// colours read by the DrawText overload that takes it.
    /// </summary>
    class StringFormatPdf
    {
        public string Texto { get; set; }

        public Font FonteCampo { get; set; }

        public Color FonteCampoCor { get; set; }

        public Font FonteValor { get; set; }

        public Color FonteValorCor { get; set; }
    }

}
