/*
 * Collects everything one report needs: output location, three chart bitmaps, document metadata,
 * customer and dealer details, and the decoded test result.
 */
using System.Drawing;

namespace TestView
{
    public class DadosRelatorio
    {
        public string Diretorio { get; set; }
        public string Filename { get; set; }
        public Bitmap GraficoBat1 { get; set; }
        public Bitmap GraficoBat2 { get; set; }
        public Bitmap GraficoBalConsumo { get; set; }
        public string Titulo { get; set; }
        public string Autor { get; set; }
        public string Assunto { get; set; }
        public string PalavrasChave { get; set; }
        public CDadosCliente Cliente { get; set; }
        internal CDadosConcessionaria Concessionaria { get; set; }
        public CResultadoTeste ResultadoTeste { get; set; }

        /// <summary>
        /// Resets strings to empty and references to null. The bitmaps are only dropped, not
        /// disposed, so whoever created them still owns their disposal.
        /// </summary>
        public void Clear()
        {
            Filename = string.Empty;
            Diretorio = string.Empty;
            GraficoBat1 = null;
            GraficoBat2 = null;
            GraficoBalConsumo = null;
            Titulo = string.Empty;
            Autor = string.Empty;
            Assunto = string.Empty;
            PalavrasChave = string.Empty;
            Cliente = null;
            Concessionaria = null;
            ResultadoTeste = null;
        }
    }
}
