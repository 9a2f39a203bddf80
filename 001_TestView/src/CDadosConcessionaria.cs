/*
 * Plain holder of six settable string properties with no checks or defaults, so each one starts as
 * null.
 */
namespace TestView
{
    public class CDadosConcessionaria
    {
        public string Nome { set; get; }

        public string Contato { set; get; }

        public string Tecnico { set; get; }

        public string Telefone { set; get; }

        public string Endereco { set; get; }
        public string Celular { set; get; }
    }
}
