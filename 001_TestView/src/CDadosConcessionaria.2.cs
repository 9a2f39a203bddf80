/*
 * Holds six independent string properties, each freely settable, with no validation or defaults.
 */
namespace TestView
{
	public class CDadosConcessionaria
	{
		public string Nome { get; set; }
		public string Contato { get; set;}
		public string Tecnico { get; set; }
		public string Telefone { get; set; }
		public string Endereco { get; set; }
		public string Celular { get; set; }
	}
}
