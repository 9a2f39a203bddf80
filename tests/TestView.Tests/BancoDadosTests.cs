/*
 * Checks BancoDados against a database freshly created by Banco.Cria. One test inserts rows the
 * way the connector does and reads them back. The other points the connection at a missing file
 * and expects a message box and a null or false result from each call.
 */
using System.IO;
using Xunit;

namespace TestView.Tests
{
    public class BancoDadosTests
    {
        /// <summary>
        /// The alias keeps the column name RelatorioID in the result.
        /// </summary>
        const string MaxId = @"select max(""RelatorioID"") as ""RelatorioID"" from relatorio";

        [Fact]
        public void GravaComoOConectorELe()
        {
            Banco.Cria();
            var banco = new BancoDados();
            // Tabela vazia: max é nulo, e o conector grava o ID 1.
            Assert.Equal("", banco.Query(MaxId, "relatorio").Tables[0].Rows[0][0].ToString());

            Assert.True(banco.NonQuery(Banco.Insert(1, Pacote.Monta())));
            Assert.True(banco.NonQuery(Banco.Insert(2, Pacote.Monta(0x20))));

            Assert.Equal("2", banco.Query(MaxId, "relatorio").Tables[0].Rows[0][0].ToString());
            var linha = banco.Query(@"select * from relatorio where ""RelatorioID"" = 1", "relatorio").Tables["relatorio"].Rows[0];
            Assert.Equal("12345", linha["RelatorioNumSerie1"]);
            Assert.Equal(Pacote.Texto(Pacote.Monta()), linha["RelatorioDadosTeste"]);
        }

        [Fact]
        public void BancoQueNaoAbreMostraMensagem()
        {
            Banco.Cria();
            // Csb is static, so this path stays in effect for every later BancoDados in the
            // process.
            BancoDados.Csb.Database = Path.Combine(Path.GetTempPath(), "nao-existe", "BD.fdb");
            using (var caixas = new Caixas())
            {
                Assert.Null(new BancoDados().Query(MaxId, "relatorio"));
                Assert.False(new BancoDados().NonQuery(Banco.Insert(1, Pacote.Monta())));
                // One message box for each failed call.
                Assert.Equal(2, caixas.Textos.Count);
                Assert.All(caixas.Textos, t => Assert.StartsWith("Não foi possivel conectar ", t));
            }
        }
    }
}
