/*
 * Pairs a decoded Teste, sized for a 91-byte packet, with two date strings.
 */
namespace TestView
{
    public class CResultadoTeste
    {
        public CResultadoTeste()
        {
            Dados = new Teste(91);
        }
        public Teste Dados { get; set; }
        public string DataTeste { get; set; }
        public string DataDown { get; set; }
    }
}
