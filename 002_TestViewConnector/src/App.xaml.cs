/*
 * Keeps only one connector process running, using a named mutex and a named pipe that share one
 * name. The first instance owns the mutex and runs a background loop that accepts one pipe client
 * at a time. That loop reads the client's arguments line by line and, on the UI thread, brings the
 * main window back. A later instance writes its arguments to the pipe and shuts down before any
 * window is created.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using System.Windows;

namespace TestViewConnector
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : ISingleInstanceApp
    {
        private const string NomeInstancia = "TestViewConnector";
        private Mutex _mutex;

        /// <summary>
        /// A primeira instância guarda o mutex e escuta as seguintes; uma segunda instância entrega
        /// seus argumentos à primeira e fecha sem abrir janela.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            bool primeira;
            // initiallyOwned is true, and createdNew tells whether this process created the mutex.
            // The field keeps the mutex referenced while the app runs.
            _mutex = new Mutex(true, NomeInstancia, out primeira);
            if (!primeira)
            {
                using (var pipe = new NamedPipeClientStream(".", NomeInstancia, PipeDirection.Out))
                {
                    // Throws TimeoutException if the first instance is not listening within 5000
                    // ms.
                    pipe.Connect(5000);
                    // Disposing the writer flushes the lines and closes the pipe, which makes the
                    // server's ReadLine return null.
                    using (var escritor = new StreamWriter(pipe))
                    {
                        foreach (var arg in e.Args)
                        {
                            escritor.WriteLine(arg);
                        }
                    }
                }
                // Clearing StartupUri keeps this instance from creating its main window.
                StartupUri = null;
                Shutdown();
                return;
            }
            // A background thread does not keep the process alive after the app shuts down.
            new Thread(EscutaInstancias) { IsBackground = true }.Start();
            base.OnStartup(e);
        }

        private void EscutaInstancias()
        {
            while (true)
            {
                // A new server stream is created for each connection after the previous one is
                // disposed, so clients are served one at a time.
                using (var pipe = new NamedPipeServerStream(NomeInstancia, PipeDirection.In))
                {
                    pipe.WaitForConnection();
                    var args = new List<string>();
                    using (var leitor = new StreamReader(pipe))
                    {
                        string linha;
                        while ((linha = leitor.ReadLine()) != null)
                        {
                            args.Add(linha);
                        }
                    }
                    // Invoke runs on the dispatcher thread because MainWindow may only be touched
                    // there. The received args are not used.
                    Dispatcher.Invoke(new Action(() => SignalExternalCommandLineArgs(args)));
                }
            }
        }

        /// <summary>
        /// Traz a janela principal de volta da bandeja e a ativa.
        /// </summary>
        public bool SignalExternalCommandLineArgs(IList<string> args)
        {
            // Show comes first because the window may be hidden rather than minimized.
            MainWindow.Show();
            if (MainWindow.WindowState == WindowState.Minimized)
            {
                MainWindow.WindowState = WindowState.Normal;
            }
            MainWindow.Activate();
            return true;
        }
    }
}
