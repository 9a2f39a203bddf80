/*
 * Runs SQL against an embedded Firebird database stored in a BD folder beside the executable. Each
 * call to Query or NonQuery opens its own connection from the shared static connection-string
 * builder and disposes it before returning. Any exception is shown to the user in a message box,
 * and the caller gets null or false.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;         // requires references to System.Windows.Forms
using System.IO;
using System.IO.Ports;
using System.Data;
using FirebirdSql.Data.FirebirdClient;

namespace TestView
{
       public class BancoDados
    {
        // APath is the directory of the executing assembly
        static readonly string APath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase).Remove(0, 6);
        public static readonly string FilenameDatabase = "BD.fdb";
        public static readonly string PathDatabase = APath + "\\BD\\";
        /// <summary>
        /// With APath "C:\app", Database becomes "C:\app\BD\BD.fdb", and the embedded engine is
        /// loaded from the same BD folder.
        /// </summary>
        public static readonly FbConnectionStringBuilder Csb = new FirebirdSql.Data.FirebirdClient.FbConnectionStringBuilder
        {
            ServerType = FbServerType.Embedded,
            UserID = "SYSDBA",
            Password = "masterkey",
            Dialect = 3,
            Database = PathDatabase + FilenameDatabase,
            DataSource = "localhost",
            Charset = "UTF8",
            ClientLibrary = APath + @"\BD\fbembed.dll"
        };
    
        /// <summary>
        /// The table name labels the DataTable inside the returned DataSet. On any failure the
        /// method returns null, so callers must check for it.
        /// </summary>
        public DataSet Query(string sqlCommand, string tabela)
        {
            try
            {
                using (FbConnection conn = new FirebirdSql.Data.FirebirdClient.FbConnection(Csb.ToString()))
                {
                    FbCommand comandoFB = new FbCommand(sqlCommand, conn);
                    FbDataAdapter adapter = new FbDataAdapter(comandoFB);
                    DataSet ds = new DataSet();
                    conn.Open();
                    // The scalar result is discarded. Fill then executes the command itself to
                    // load the rows.
                    comandoFB.ExecuteScalar();
                    adapter.Fill(ds, tabela);                                                                   // para funcionar com mais de uma tabela
                    return ds;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(Properties.Resources.BancoDados_NonQuery_Não_foi_possivel_conectar + " " + ex.Message);
            }
            return null;
            }

    
        /// <summary>
        /// Returns true once the statement executes, or false after the error message box is shown.
        /// </summary>
        public bool NonQuery(string sql)
        {
            try
            {
                using (FirebirdSql.Data.FirebirdClient.FbConnection conn = new FirebirdSql.Data.FirebirdClient.FbConnection(Csb.ToString()))
                {
                    conn.Open();
                    FirebirdSql.Data.FirebirdClient.FbCommand cmd = new FirebirdSql.Data.FirebirdClient.FbCommand(sql, conn);
                    cmd.ExecuteNonQuery();
                    return true;
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(Properties.Resources.BancoDados_NonQuery_Não_foi_possivel_conectar + " " + ex.Message);
                return false;
            }
        }
      }
 }
