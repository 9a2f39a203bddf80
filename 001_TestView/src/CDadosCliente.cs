/*
 * Plain string holder for the customer's contact, vehicle and battery details shown in a report.
 * Every field, including Km and BateriaAh, stays text, so nothing here checks or parses numbers.
 */
namespace TestView
{
    public class CDadosCliente
    {
        public string Nome { get; set; }
        public string Endereco { get; set; }
        public string Telefone { get; set; }
        public string Celular { get; set; }
        public string Veiculo { get; set; }
        public string Modelo { get; set; }
        public string Km { get; set; }
        public string Placa { get; set; }
        public string Bateria { get; set; }
        public string BateriaAh { get; set; }
        public string ModeloBateria { get; set; }
    }
}
