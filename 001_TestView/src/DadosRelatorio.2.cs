using System;
using System.Drawing;

namespace TestView
{
	public class CResultadoTeste
	{
		public CResultadoTeste()
		{
			// 91 is the packet length the decoder expects; Decodifica reads up to index 88.
			Dados = new Teste(91);
		}
		public Teste Dados { get; set; }
		public string Data { get; set; }
	}

	public class DadosRelatorio
	{
		/// <summary>
		/// Nome do diretório e do arquivo que vai ser gerado a o relatório PDF.
		/// </summary>
		public string Diretorio { get; set; }
		public string Filename { get; set; }

		/// <summary>
		/// Bitmaps dos gráficos que vão ser incluídos no PDF.
		/// </summary>
		public Bitmap GraficoBat1 { get; set; }
		public Bitmap GraficoBat2 { get; set; }
		public Bitmap GraficoBalConsumo { get; set; }

		/// <summary>
		/// Metadados do documento.
		/// </summary>
		public string Titulo { get; set; }
		public string Autor { get; set; }
		public string Assunto { get; set; }
		public string PalavrasChave { get; set; }

		/// <summary>
		/// Dados do cliente.
		/// </summary>
		public CDadosCliente Cliente { get; set; }
		internal CDadosConcessionaria Concessionaria { get; set; }

		/// <summary>
		/// Resultado do teste.
		/// </summary>
		public CResultadoTeste ResultadoTeste { get; set; }

		/// <summary>
		/// Apaga todos os dados do relatório
		/// </summary>
		public void Clear()
		{
			Filename = String.Empty;
			Diretorio = String.Empty;

			GraficoBat1 = null;
			GraficoBat2 = null;
			GraficoBalConsumo = null;

			Titulo = String.Empty;
			Autor = String.Empty;
			Assunto = String.Empty;
			PalavrasChave = String.Empty;

			Cliente = null;
			Concessionaria = null;

			ResultadoTeste = null;
		}
	}
}
