/*
 * Runs SQL against an embedded Firebird database kept in a BD folder beside the executable. Both
 * methods open a fresh connection from the shared static builder for each call, close it in
 * finally, and report failures to the user through a message box instead of throwing.
 */
using System;
using System.Data;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using FirebirdSql.Data.FirebirdClient;
using TestView.Properties;

namespace TestView
{
    public class BancoDados
    {
        /// <summary>
        /// Removes the six-character URI scheme prefix that CodeBase leaves on the directory path,
        /// giving a plain local folder.
        /// </summary>
        private static readonly string APath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase).Remove(0, 6);

        public static readonly string FilenameDatabase = "BD.fdb";
        public static readonly string PathDatabase = APath + @"\BD\";

        /// <summary>
        /// Embedded mode loads the fbembed.dll named in ClientLibrary, so the database and that DLL
        /// must both sit in the BD subfolder.
        /// </summary>
        public static readonly FbConnectionStringBuilder Csb = new FbConnectionStringBuilder
        {
            ServerType = FbServerType.Embedded,
            UserID = "SYSDBA",
            Password = "masterkey",
            Dialect = 3,
            Database = PathDatabase + FilenameDatabase,
            DataSource = "localhost",
            Charset = "NONE",
            ClientLibrary = APath + @"\BD\fbembed.dll"
        };

        /// <summary>
        /// Fills a DataSet table named by tabela; returns null after showing the error, so callers
        /// must check for null.
        /// </summary>
        public DataSet Query(string sqlCommand, string tabela)
        {
            var conexao = new FbConnection(Csb.ToString());

            try
            {
                var sqlCmd = new FbCommand(sqlCommand, conexao);
                var adapter = new FbDataAdapter(sqlCmd);
                var ds = new DataSet();

                conexao.Open();
                sqlCmd.ExecuteScalar();
                adapter.Fill(ds, tabela);

                return ds;
            }
            catch (Exception ex)
            {
                MessageBox.Show(Resources.BancoDados_NonQuery_Não_foi_possivel_conectar + ' ' + ex.Message);
                return null;
            }
            finally
            {
                conexao.Close();
            }
        }

        /// <summary>
        /// Returns true when the statement ran, or false after the error has been shown.
        /// </summary>
        public bool NonQuery(string sql)
        {
            var conexao = new FbConnection(Csb.ToString());

            try
            {
                conexao.Open();
                var sqlCmd = new FbCommand(sql, conexao);

                sqlCmd.ExecuteNonQuery();

                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(Resources.BancoDados_NonQuery_Não_foi_possivel_conectar + ' ' + ex.Message);
                return false;
            }
            finally
            {
                conexao.Close();
            }
        }
    }
}
