/*
 * Drives the main form end to end through its private designer fields. It loads one stored test,
 * has the connector's message reload the list after a second insert, edits the customer and
 * dealership objects, and clicks the PDF button.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace TestView.Tests
{
    public class FrmPrincipalTests
    {
        static T Campo<T>(Form form, string nome)
        {
            // Reads private instance fields by name, so renaming a designer field breaks these
            // tests.
            return (T)form.GetType().GetField(nome, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        [Fact]
        public void ListaGraficaEImprimeOTesteGuardado()
        {
            Banco.Cria();
            new BancoDados().NonQuery(Banco.Insert(1, Pacote.Monta()));

            using (var form = new FrmPrincipal())
            {
                form.Show();
                Application.DoEvents();
                var lista = Campo<DataGridView>(form, "dataGridView1");
                Assert.Equal(1, lista.Rows.Count);
                var pontos = Campo<Grafico>(form, "grafico1").Pontos1;
                // The first and last of the 16 points decoded from the packet.
                Assert.Equal(new[] { 12.5f, 10.25f }, new[] { pontos[0], pontos[15] });

                // O conector avisa com 0xA0A3 depois de gravar outro teste.
                new BancoDados().NonQuery(Banco.Insert(2, Pacote.Monta(0x20)));
                var aviso = Message.Create(form.Handle, 0xA0A3, IntPtr.Zero, IntPtr.Zero);
                // WndProc is invoked directly rather than posted, so the reload has finished when
                // the next assertion runs.
                form.GetType().GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { aviso });
                Assert.Equal(2, lista.Rows.Count);

                // These are the same instances shown in the property grids, so editing them
                // changes what the PDF receives.
                var cliente = Campo<CDadosCliente>(form, "_cliente");
                cliente.Nome = "Maria Souza";
                cliente.Bateria = "777";
                Campo<CDadosConcessionaria>(form, "_concessionaria").Nome = "Auto Center Sul";
                var pasta = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(pasta);
                Campo<FolderBrowserDialog>(form, "folderBrowserDialog1").SelectedPath = pasta;

                using (var caixas = new Caixas())
                {
                    Campo<Button>(form, "btnGerarPdf").PerformClick();
                    Assert.Equal(new[] { "Arquivo gerado com sucesso!" }, caixas.Textos);
                }
                // The name is the report ID followed by the customer's Bateria in brackets.
                var texto = RelatorioTests.TextoPdf(Path.Combine(pasta, "1[777].pdf"));
                Assert.Contains("Auto Center Sul", texto);
                Assert.Contains("Maria Souza", texto);
                Assert.Contains("TESTE REALIZADO EM: 14/12/26 20:17:09", texto);
                Assert.Contains("DOWNLOAD REALIZADO EM: 14/12/2026 21:00:00", texto);
            }
        }
    }
}
