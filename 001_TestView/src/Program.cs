using System;
using System.IO;
using System.Windows.Forms;

namespace TestView
{
    static class Program
    {
        /// <summary>
        /// Ponto de entrada principal para o aplicativo.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Fora do Windows o Firebird embarcado é o libfbclient do sistema, e o banco fica em
            // BD/BD.fdb ao lado do programa.
            if (Environment.OSVersion.Platform == PlatformID.Unix)
            {
                BancoDados.Csb.ClientLibrary = "libfbclient.so.2";
                BancoDados.Csb.Database = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "BD", BancoDados.FilenameDatabase);
            }
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new FrmPrincipal());
        }
    }
}
