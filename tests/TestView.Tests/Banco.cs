/*
 * Builds a fresh Firebird database for tests: isql-fb first creates an empty file in the temp
 * folder, then runs BD.sql from the output's BD folder against it, and BancoDados is pointed at
 * that file. Cria must run before code that opens BancoDados; Insert only builds SQL text.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace TestView.Tests
{
    /// <summary>
    /// Um banco novo, feito de BD.sql com isql-fb, e BancoDados apontado para ele como faz o
    /// Program no Linux.
    /// </summary>
    static class Banco
    {
        static void Isql(string argumentos, string entrada)
        {
            // Standard input is redirected so the SQL can be fed to isql as its script.
            var p = Process.Start(new ProcessStartInfo("isql-fb", argumentos) { UseShellExecute = false, RedirectStandardInput = true });
            p.StandardInput.Write(entrada);
            // Closing input ends the isql session, so WaitForExit can return.
            p.StandardInput.Close();
            p.WaitForExit();
        }

        public static void Cria()
        {
            // A GUID name gives each call its own database file.
            var arquivo = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".fdb");
            Isql("-q", "CREATE DATABASE '" + arquivo + "' USER 'SYSDBA' PASSWORD 'masterkey';");
            Isql("-q -user SYSDBA " + arquivo, File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BD", "BD.sql")));
            BancoDados.Csb.ClientLibrary = "libfbclient.so.2";
            BancoDados.Csb.Database = arquivo;
        }

        /// <summary>
        /// O INSERT do TestViewConnector (FrmPrincipal.DecodificaPacote), com os mesmos valores.
        /// </summary>
        public static string Insert(int id, byte[] pacote)
        {
            var teste = new Teste(91) { PacoteDados = pacote };
            // Every value, including the fixed date, goes in as a quoted string literal.
            return String.Format(
                @"INSERT INTO Relatorio(""RelatorioID"",""RelatorioNumSerie1"",""RelatorioNumSerie2"",""RelatorioGeradoRelatorio"",""RelatorioData"",""RelatorioDadosTeste"",""RelatorioDadosRelatorio"") VALUES ('{0}','{1}','{2}','{3}','{4}','{5}','{6}')",
                id, teste.TesteNumeroReferencia1, teste.TesteNumeroReferencia2, 0, "14/12/2026 21:00:00", teste.PacoteDadosStr, "");
        }
    }
}
