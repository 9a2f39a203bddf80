/*
 * Bundles a line of tab-separated "LABEL: value" columns with the fonts and colours DrawText uses
 * for labels and values.
 */
using System.Drawing;

namespace TestView
{
    class StringFormatPdf
    {
        public string Texto { get; set; }

        public Font FonteCampo { get; set; }
        public Color FonteCampoCor { get; set; }

        public Font FonteValor { get; set; }
        public Color FonteValorCor { get; set; }
    }
}
