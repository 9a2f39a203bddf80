/*
 * Lists the stored test reports from the database in a grid and plots the battery 1 voltage curve
 * of the selected report. It also exports a PDF that combines that report with customer and
 * dealership data typed into two property grids. The constructor binds the grids to two data
 * objects whose properties start as empty strings, then loads the list. The connector's window
 * message reloads the list. Selecting a row fills _resultado and _relatorioId, which the PDF
 * button needs, so the button does nothing until a row has been selected.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace TestView
{
    public partial class FrmPrincipal : Form
    {
        /// <summary>
        /// Mensagem que o TestViewConnector envia depois de gravar um teste.
        /// </summary>
        private const int WmTesteDescarregado = 0xA0A3;

        /// <summary>
        /// Vazio assigns string.Empty through reflection, so every public property of these types
        /// must be a writable string, or construction of the form throws.
        /// </summary>
        private readonly CDadosCliente _cliente = Vazio(new CDadosCliente());
        private readonly CDadosConcessionaria _concessionaria = Vazio(new CDadosConcessionaria());
        /// <summary>
        /// Null until the first selection. Replaced with a fresh object on every selection change.
        /// </summary>
        private CResultadoTeste _resultado;
        private string _relatorioId;

        public FrmPrincipal()
        {
            InitializeComponent();
            propertyGridCliente.SelectedObject = _cliente;
            propertyGridConcessionaria.SelectedObject = _concessionaria;
            // Must run after InitializeComponent, because it binds dataGridView1.
            ListaTestes();
        }

        /// <summary>
        /// Os campos começam vazios, não nulos, como o relatório espera.
        /// </summary>
        private static T Vazio<T>(T dados)
        {
            foreach (var propriedade in typeof(T).GetProperties())
            {
                propriedade.SetValue(dados, string.Empty);
            }
            return dados;
        }

        private void ListaTestes()
        {
            // Query mostra a própria mensagem e devolve null quando falha: a lista fica vazia.
            var ds = new BancoDados().Query(@"select * from relatorio order by ""RelatorioID""", "relatorio");
            // A failed query leaves the previous DataSource in place, so after a reload attempt
            // the grid may still show stale rows.
            if (ds != null)
            {
                dataGridView1.DataSource = ds.Tables["relatorio"];
            }
        }

        protected override void WndProc(ref Message m)
        {
            // The list is reloaded and the message is still passed on to base, so default handling
            // is unchanged.
            if (m.Msg == WmTesteDescarregado)
            {
                ListaTestes();
            }
            base.WndProc(ref m);
        }

        private void DataGridView1SelectionChanged(object sender, EventArgs e)
        {
            // CurrentRow is null while the grid has no rows or is being rebound.
            if (dataGridView1.CurrentRow == null) return;

            var linha = ((DataRowView)dataGridView1.CurrentRow.DataBoundItem).Row;
            _relatorioId = linha["RelatorioID"].ToString();
            // Assigning PacoteDadosStr decodes the packet into the fields of Dados, which the next
            // lines read.
            _resultado = new CResultadoTeste { DataDown = linha["RelatorioData"].ToString() };
            _resultado.Dados.PacoteDadosStr = linha["RelatorioDadosTeste"].ToString();
            var dados = _resultado.Dados;
            // Each part is padded to two digits. For example, 14,12,26,20,17,9 becomes "14/12/26
            // 20:17:09".
            _resultado.DataTeste = $"{dados.Dia:00}/{dados.Mes:00}/{dados.Ano:00} {dados.Hora:00}:{dados.Minuto:00}:{dados.Segundo:00}";

            // Only battery 1 is plotted. Refresh redraws it immediately with the new points.
            grafico1.Pontos1 = dados.TensaoTesteBateria1;
            grafico1.Refresh();
        }

        private void BtnGerarPdfClick(object sender, EventArgs e)
        {
            if (_resultado == null) return;
            if (folderBrowserDialog1.ShowDialog(this) != DialogResult.OK) return;

            // Filename is the report ID. The tests expect the file to be named ID[Bateria].pdf,
            // for example 1[777].pdf.
            var dados = new DadosRelatorio
            {
                Filename = _relatorioId,
                Titulo = "RELATÓRIO DE TESTE",
                Cliente = _cliente,
                Concessionaria = _concessionaria,
                ResultadoTeste = _resultado,
                GraficoBat1 = grafico1.GetBitmap
            };
            // PrintPdf runs synchronously on the UI thread between opening and closing this wait
            // window.
            var aguardar = new FrmAguardar("Gerando PDF", this, 0);
            new GeradorRelatorioPdf().PrintPdf(dados, folderBrowserDialog1.SelectedPath);
            aguardar.Fechar();
        }
    }
}
