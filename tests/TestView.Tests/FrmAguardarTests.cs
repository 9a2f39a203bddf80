/*
 * Checks that the wait window opens at once with an image and a marquee bar. It can be closed from
 * another thread, and after its timeout it shows an error built from its upper-cased title and
 * closes itself.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace TestView.Tests
{
    public class FrmAguardarTests
    {
        /// <summary>
        /// Pumps messages so the work queued to the form's thread runs. It gives up after 10 s, so
        /// a form that never closes fails the assertion instead of hanging the test.
        /// </summary>
        static void EsperaFechar(Form form)
        {
            var relogio = Stopwatch.StartNew();
            while (!form.IsDisposed && relogio.Elapsed < TimeSpan.FromSeconds(10))
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        [Fact]
        public void FecharDeOutraThreadFechaAJanela()
        {
            var form = new FrmAguardar("Gerando PDF", null, 0);
            var label = (Label)form.Controls["label1"];
            var barra = (ProgressBar)form.Controls["progressBar1"];
            Assert.True(form.Visible);
            Assert.NotNull(label.Image);
            Assert.Equal("", label.Text);
            Assert.Equal(ProgressBarStyle.Marquee, barra.Style);

            // Fechar is called from a thread other than the one that created the form.
            new Thread(form.Fechar).Start();
            EsperaFechar(form);
            Assert.True(form.IsDisposed);
        }

        [Fact]
        public void PassadoOTempoMostraErroEFecha()
        {
            using (var caixas = new Caixas())
            {
                // With a nonzero last argument, the form closes by itself and reports failure.
                var form = new FrmAguardar("Gerando PDF", null, 2);
                EsperaFechar(form);
                Assert.True(form.IsDisposed);
                Assert.Equal(new[] { "Não foi possivel GERANDO PDF" }, caixas.Textos);
            }
        }
    }
}
