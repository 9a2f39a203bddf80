/*
 * Listens on a serial port for text frames in square brackets, checks each frame's length and CRC,
 * decodes the hex payload, stores test data through TestView.BancoDados, and answers "[ACK]" or
 * "[NACK]" on the same port. The constructor fills the port list from the registry, configures _sp
 * from the saved PortaComm setting and starts a background worker. The worker keeps trying to open
 * the port and refreshes the indicator icons until _verificacoes is cleared, and then closes the
 * window. DataReceived hands work to the UI thread, where TrataDados assembles frames across reads
 * in _buffer and _bInit and passes each to Decodifica and then DecodificaPacote. _oldbytes and a
 * 10-second timer suppress a repeated frame, and _mensagens holds the rolling 50-line log shown in
 * txtMensagem.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Threading;
using Microsoft.Win32;
using System.Globalization;
using TestViewConnector.Properties;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace TestViewConnector
{
    /// <summary>
    /// Interaction logic for FrmPrincipal.xaml
    /// </summary>
    public partial class FrmPrincipal
    {
        #region Attributes
        private const int Pacote = 92;
        private const int InicioFim = 4;
        /// <summary>
        /// 92 + 4 = 96.
        /// </summary>
        public const int QtdeBytesPacote = (Pacote + InicioFim);
        private readonly BackgroundWorker _bg2;
        private readonly System.IO.Ports.SerialPort _sp;
        /// <summary>
        /// Rolling log with the newest entry in the last slot; AtualizaMensagem shifts it and
        /// redraws txtMensagem.
        /// </summary>
        private readonly string[] _mensagens = new string[50];
        /// <summary>
        /// Windows Forms timer, so Tick runs on the UI thread. Decodifica arms it for 10 s after
        /// each handled frame, and its tick clears _oldbytes so an identical frame is processed
        /// again.
        /// </summary>
        private readonly Timer _tmrRepeticaoDados = new Timer();
        /// <summary>
        /// True between a '[' and the next ']'; while it is set, TrataDados appends each character
        /// to _buffer.
        /// </summary>
        private bool _bInit;
        private string _buffer = string.Empty;
        /// <summary>
        /// Stamped on each data packet as TesteNumero and incremented after use.
        /// </summary>
        private short _countTeste;
        private NotifyIcon _mNotifyIcon;
        private WindowState _mStoredWindowState;
        /// <summary>
        /// Content of the last acknowledged frame, used to ignore the same frame when it is sent
        /// again.
        /// </summary>
        private string _oldbytes = string.Empty;
        /// <summary>
        /// Keeps the worker loop running; Button2Click clears it to begin shutdown.
        /// </summary>
        private bool _verificacoes = true;
        private const uint MF_BYCOMMAND = 0x00000000;
        private const uint MF_GRAYED = 0x00000001;
        private const uint MF_ENABLED = 0x00000000;

        private const uint SC_CLOSE = 0xF060;

        private const int WM_SHOWWINDOW = 0x00000018;
        private const int WM_CLOSE = 16;

        /// <summary>
        /// CRC-16 generator polynomial used by Calcula_CRC_Normal.
        /// </summary>
        const ushort CrcGenCcitt = 0x1021;

        #endregion Attributes
        #region Construtora
        public FrmPrincipal()
        {
            InitializeComponent();
            _mNotifyIcon = new NotifyIcon
            {
                BalloonTipText = "Aplicação minimizada, clique no icone para abrir a aplicação.",
                BalloonTipTitle = Name,
                Text = Name,
                Icon = Properties.Resources.Wireless
            };
            _mNotifyIcon.Click += MNotifyIconClick;
            // The setting holds a combo entry such as "COM3 | \Device\VCP0", so the first '|'
            // field is the port name.
            var lstParam = Settings.Default.PortaComm.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            var pos = -1;
            // Each entry "COMn:device" becomes "COMn | device"; pos records the entry for the
            // saved port and stays -1, selecting nothing, if none matches.
            foreach (var p in Verifica_Porta_COM())
            {
                var partes = p.Split(new[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
                comboBox1.Items.Add(partes[0] + @" | " + partes[1]);
                if (lstParam[0].Contains(partes[0]))
                {
                    pos = comboBox1.Items.Count - 1;
                }
            }
            // Empty slots are skipped when AtualizaMensagem redraws, so the log starts out blank.
            for (var i = 0; i < _mensagens.Length; i++)
            {
                _mensagens[i] = string.Empty;
            }
            _tmrRepeticaoDados.Tick += TmrRepeticaoDadosTick;
            _bg2 = new BackgroundWorker();
            _bg2.DoWork += Bg2DoWork;

            _sp = new System.IO.Ports.SerialPort
            {
                PortName = lstParam[0].Trim(),
                BaudRate = 38400,
                DiscardNull = false,
                ReadBufferSize = 2046
            };
            // Comes after _sp is built because the selection-changed handler it can raise uses
            // _sp.
            comboBox1.SelectedIndex = pos;
            _sp.DataReceived += SpOnDataReceived;
            // A port name containing "COM0" means no port has been chosen, so the worker is not
            // started.
            if (_sp.PortName.Contains("COM0"))
            {
                AtualizaMensagem(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") +
                                 @" : Favor Selecionar a porta de Comunicação!");
            }
            else
            {
                if (!_bg2.IsBusy)
                {
                    _bg2.RunWorkerAsync();
                }
            }
        }

        private void frmPrincipal_Loaded(object sender, RoutedEventArgs e)
        {
        }
        #endregion Construtora

        #region Métodos de Formulario

        /// <summary>
        /// Drops the oldest entry by shifting every slot left, writes the new one last, then
        /// redraws newest first. After messages A, B and C the box reads C, B, A. It touches
        /// txtMensagem, so calls from the worker go through Dispatcher.Invoke.
        /// </summary>
        private void AtualizaMensagem(string mensagem)
        {
            Array.Copy(_mensagens, 1, _mensagens, 0, _mensagens.Length - 1);
            _mensagens[(_mensagens.Length - 1)] = mensagem;
            var msgReversed = _mensagens.Reverse().ToArray();
            txtMensagem.Clear();
            foreach (var msg in msgReversed)
            {
                if (!string.IsNullOrEmpty(msg))
                {
                    txtMensagem.Text += (msg + "\r\n");
                }
            }
        }

        /// <summary>
        /// Used by Decodifica to send a message number to another process's main window.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SendMessage", SetLastError = true, CharSet = CharSet.Auto)]
        public static extern int SendMessage(IntPtr hwnd, [MarshalAs(UnmanagedType.U4)] int msg, IntPtr wParam, IntPtr lParam);

        #endregion Métodos de Formulario

        #region Thread Principal
        /// <summary>
        /// DataReceived is raised on a thread-pool thread; Invoke blocks it until TrataDados has
        /// run on the UI thread, where the serial reads and UI updates happen.
        /// </summary>
        private void SpOnDataReceived(object sender, System.IO.Ports.SerialDataReceivedEventArgs serialDataReceivedEventArgs)
        {
            Dispatcher.Invoke(DispatcherPriority.Loaded, new Action(TrataDados));
        }
        #endregion Thread Principal
        #region Backgrounds
        /// <summary>
        /// Runs on the worker thread with no delay between passes, so the port is retried as soon
        /// as Windows lists it.
        /// </summary>
        private void Bg2DoWork(object sender, DoWorkEventArgs e)
        {
            do
            {
                if (_verificacoes)
                {
                    try
                    {
                        if (!_sp.IsOpen)
                        {
                            var lstParam = Settings.Default.PortaComm.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                            // The setting is re-read on every pass, so a port chosen in the combo
                            // box is picked up here.
                            if (!lstParam[0].Contains("COM0"))
                            {
                                var portNames = System.IO.Ports.SerialPort.GetPortNames();
                                if (portNames.Contains(lstParam[0].Trim()))
                                {
                                    _sp.PortName = lstParam[0].Trim();
                                    _sp.Open();
                                    // Clears whatever arrived before the port was opened, so
                                    // framing starts fresh.
                                    _sp.DiscardInBuffer();
                                    _sp.DiscardOutBuffer();
                                    Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => AtualizaMensagem(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " : Porta COM aberta.")));
                                }
                            }
                        }
                        Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => imgSerialConectado.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(!_sp.IsOpen ? "/TestViewConnector;component/LED_VERMELHO.ICO" : "/TestViewConnector;component/LED_VERDE.ICO", UriKind.Relative))));
                        Dispatcher.Invoke(DispatcherPriority.Background,
                            new Action(
                                () =>
                                {
                                    _mNotifyIcon.Icon = !_sp.IsOpen
                                                            ? Properties.Resources.WirelessVermelho
                                                            : Properties.Resources.WirelessVerde;
                                }));
                        // Resets the communication LED to red on every pass; TrataDados turns it
                        // green when data arrives.
                        Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => imgBluetoothComunicacao.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/TestViewConnector;component/LED_VERMELHO.ICO", UriKind.Relative))));
                        // Called from the worker thread, so it pumps that thread's own dispatcher
                        // rather than the window's.
                        DoEvents();
                    }
                    catch (Exception erro)
                    {
                        Dispatcher.Invoke(DispatcherPriority.Normal,
                                            new Action(() => AtualizaMensagem(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " : Erro: " + erro.Message)));
                    }
                }
                else
                {
                    try
                    {
                        Dispatcher.Invoke(DispatcherPriority.Background,
                            new Action(
                                () =>
                                    imgSerialConectado.Source =
                                        new System.Windows.Media.Imaging.BitmapImage(new Uri("/TestViewConnector;component/LED_VERMELHO.ICO",
                                                                                             UriKind.Relative))));
                        Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => _mNotifyIcon.Icon = Properties.Resources.Wireless));
                        Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => txt_lastseen.Clear()));
                        // Reached when the flag is already false at the start of a pass; the
                        // indicators go idle and the port is closed.
                        _sp.Close();
                    }
                    catch (Exception erro)
                    {
                        Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => AtualizaMensagem(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " : Erro: " + erro.Message)));
                    }
                }
            } while (_verificacoes);
            // WindowClosing cancels every close, so it is unhooked before Close is requested.
            Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => Closing -= WindowClosing));
            _mNotifyIcon.Dispose();
            _mNotifyIcon = null;
            Dispatcher.Invoke(DispatcherPriority.Normal, new Action(Close));
        }
        #endregion Backgrounds

        #region Métodos Tray Icon e Forms
        /// <summary>
        /// Minimizing hides the window behind the tray icon with a 2000 ms balloon; any other state
        /// is stored so a tray click can restore it.
        /// </summary>
        private void OnStateChanged(object sender, EventArgs args)
        {
            if (WindowState == WindowState.Minimized)
            {
                Hide();
                if (_mNotifyIcon != null)
                    _mNotifyIcon.ShowBalloonTip(2000);
            }
            else
                _mStoredWindowState = WindowState;
        }

        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            CheckTrayIcon();
        }
        /// <summary>
        /// Restores the window with the state it had before it was minimized.
        /// </summary>
        private void MNotifyIconClick(object sender, EventArgs e)
        {
            Show();
            WindowState = _mStoredWindowState;
        }
        #endregion
        #region Manipula Icon Tray
        /// <summary>
        /// The tray icon is visible only while the window is hidden.
        /// </summary>
        private void CheckTrayIcon()
        {
            ShowTrayIcon(!IsVisible);
        }

        private void ShowTrayIcon(bool show)
        {
            if (_mNotifyIcon != null)
                _mNotifyIcon.Visible = show;
        }
        #endregion
        #region DoEvents
        /// <summary>
        /// Queues a Background-priority callback that ends the frame, and PushFrame processes the
        /// queued work of higher priority until that callback runs.
        /// </summary>
        private void DoEvents()
        {
            var frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background,
            new System.Threading.SendOrPostCallback(
            (arg) =>
            {
                var f = arg as DispatcherFrame;
                if (f != null) f.Continue = false;
            }), frame);
            Dispatcher.PushFrame(frame);
        }
        #endregion
        #region Trata Dados Recebidos
        /// <summary>
        /// SERIALCOMM maps device names to COM names, giving entries such as "COM3:\Device\VCP0".
        /// Only three device patterns are kept, grouped in the order shown, and the list is empty
        /// if the key is missing.
        /// </summary>
        private System.Collections.Generic.IEnumerable<string> Verifica_Porta_COM()
        {
            var lstPortas = new System.Collections.Generic.List<string>();
            var key = Registry.LocalMachine.OpenSubKey("HARDWARE\\DEVICEMAP\\SERIALCOMM", false);
            if (key != null)
            {
                var valueNames = key.GetValueNames();
                lstPortas.AddRange(valueNames.Where(x => x.Contains(@"\Device\VCP0")).Select(x => key.GetValue(x) + ":" + x));
                lstPortas.AddRange(valueNames.Where(x => x.Contains(@"\Device\ProlificSerial")).Select(x => key.GetValue(x) + ":" + x));
                lstPortas.AddRange(valueNames.Where(x => x.Contains(@"\Device\VSPE_SERIAL")).Select(x => key.GetValue(x) + ":" + x));
                key.Close();
            }

            return lstPortas.ToArray();
        }
        /// <summary>
        /// Framing state lives in fields, so a frame split over two DataReceived events is joined.
        /// Characters outside brackets are dropped, and a '[' before ']' restarts the frame.
        /// </summary>
        private void TrataDados()
        {
            int bytDados;
            Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => imgBluetoothComunicacao.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/TestViewConnector;component/LED_VERDE.ICO", UriKind.Relative))));
            if (_sp.IsOpen)
            {
                while (_sp.BytesToRead > 0)
                {
                    // ReadChar decodes one character with the port's encoding.
                    bytDados = _sp.ReadChar();
                    switch (bytDados)
                    {
                        case '[':
                            _bInit = true;
                            _buffer = string.Empty;
                            break;
                        case ']':
                            if (_bInit)
                            {
                                Decodifica(_buffer);
                                _buffer = string.Empty;
                                _bInit = false;
                            }
                            break;
                        default:
                            if (_bInit)
                            {
                                _buffer = _buffer + (char)bytDados;
                            }
                            break;
                    }
                }
            }
            else
            {
                Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => imgBluetoothComunicacao.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/TestViewConnector;component/LED_VERMELHO.ICO", UriKind.Relative))));
            }
        }

        /// <summary>
        /// Parses hex digit pairs. For example "A0FF" gives {0xA0, 0xFF}. An odd length throws on
        /// the last Substring.
        /// </summary>
        public static byte[] StringToByteArray(string hex)
        {
            return Enumerable.Range(0, hex.Length)
                             .Where(x => x % 2 == 0)
                             .Select(x => Convert.ToByte(hex.Substring(x, 2), 16))
                             .ToArray();
        }
        #endregion Trata Dados Recebidos
        private void TmrRepeticaoDadosTick(object sender, EventArgs e)
        {
            _oldbytes = string.Empty;
            _tmrRepeticaoDados.Enabled = false;
        }
        /// <summary>
        /// Gets the text between the brackets: hex length, hex payload and hex CRC, separated by
        /// '|'.
        /// </summary>
        private void Decodifica(string bytes)
        {
            var sRaw = bytes.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            // The length field counts the whole content minus 2, e.g. content of 12 characters
            // must begin "0C". An empty frame, or a length field that is not one hex byte, is
            // ignored.
            byte tamanho;
            if (sRaw.Length > 0 && byte.TryParse(sRaw[0], NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out tamanho) && tamanho == (bytes.Length - 2))
            {
                // An identical frame is skipped until the timer clears _oldbytes; only an
                // acknowledged frame is stored there, so a NACKed frame is handled again if it is
                // resent.
                if (_oldbytes != bytes)
                {
                    // Frames with more or fewer than three fields are ignored without a reply.
                    if (sRaw.Length == 3)
                    {
                        // The CRC covers the payload's hex characters as text, not the decoded
                        // bytes. A CRC field that is not hex is ignored too.
                        ushort crc;
                        if (ushort.TryParse(sRaw[2], NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out crc) && Calcula_CRC_Normal(sRaw[1]) == crc)
                        {
                            var buffer = StringToByteArray(sRaw[1]);
                            if (DecodificaPacote(buffer))
                            {
                                // The reply goes out before the frame is remembered and other
                                // processes are signalled.
                                _sp.Write("[ACK]");
                                _oldbytes = bytes;
                                var procList = Process.GetProcesses();
                                if (procList.Length > 0)
                                {
                                    // Every process whose name contains "testview" in any case is
                                    // looked up again by name, and the inner break sends the
                                    // message only to the first match. Two instances of one name
                                    // are both listed, so that name is visited twice.
                                    foreach (var processos in procList.Where(x => x.ProcessName.ToLower().Contains("testview")).Select(x => Process.GetProcessesByName(x.ProcessName)))
                                    {
                                        if (processos.Length > 0)
                                        {
                                            foreach (var processo in processos)
                                            {
                                                SendMessage(processo.MainWindowHandle, 0xA0A3, IntPtr.Zero, IntPtr.Zero);
                                                break;

                                            }
                                        }
                                        else
                                        {
                                            // Shown when the lookup by name finds nothing.
                                            System.Windows.MessageBox.Show(@"Testview não aberto.");
                                        }

                                    }
                                }
                            }
                            else
                            {
                                _sp.Write("[NACK]");
                            }
                            // Runs after both ACK and NACK; the LED then returns to red.
                            _tmrRepeticaoDados.Interval = 10000;
                            _tmrRepeticaoDados.Enabled = true;
                            Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => imgBluetoothComunicacao.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/TestViewConnector;component/LED_VERMELHO.ICO", UriKind.Relative))));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// CRC-16, polynomial 0x1021, MSB first, initial value 0, no final XOR. The do-while reads
        /// index 0 before testing, so texto must not be empty; RemoveEmptyEntries in the caller
        /// ensures this.
        /// </summary>
        private ushort Calcula_CRC_Normal(string texto)
        {
            var indice = 0;
            ushort sum = 0;
            do
            {
                // The ushort cast keeps only the character's low 8 bits, in the high byte; hex
                // digits fit.
                sum ^= (ushort)(texto[indice] << 8);
                for (var i = 0; i < 8; i++)
                {
                    // When the top bit is set, shifting left and XOR-ing the polynomial performs
                    // the division step.
                    if ((sum & 0x8000) == 0x8000)
                        sum = (ushort)((sum << 1) ^ CrcGenCcitt);
                    else
                        sum <<= 1;
                }

                indice++;
            }
            while (indice < texto.Length);

            return sum;
        }

        /// <summary>
        /// Doubles single quotes so the value can sit inside a quoted SQL literal, for example
        /// O'Neil gives O''Neil. A null value becomes an empty string.
        /// </summary>
        private static string EscapaSql(object valor)
        {
            return Convert.ToString(valor).Replace("'", "''");
        }

        /// <summary>
        /// Expects at least two bytes, since index 1 is read first. Returns true for an ACK and
        /// false for a NACK.
        /// </summary>
        private bool DecodificaPacote(byte[] bBuffer)
        {
            // A second byte of 0x55 with a first byte of 0x55 or 0xAA is a status packet: it is
            // logged, nothing is stored and the packet is acknowledged. Other first bytes fall
            // through to data handling.
            if ((bBuffer[1] == 0x55))
            {
                switch (bBuffer[0])
                {
                    case 0x55:
                        AtualizaMensagem(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " : Sem testes para serem descarregados.");
                        return true;
                    case 0xAA:
                        AtualizaMensagem(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " : Equipamento On-Line.");
                        return true;
                }
            }
            var banco = new TestView.BancoDados();
            var teste = new TestView.Teste(Pacote) { PacoteDados = bBuffer, TesteNumero = _countTeste++ };
            var insertAnterior = string.Empty;
            if (teste.TipoTeste != TestView.ETipoTeste.App)
            {
                const string pesqRelatorios = @"select max(""RelatorioID"") as ""RelatorioID"" from relatorio";
                // The next ID is the current maximum plus one; an empty table gives an empty
                // string, so the ID is 1, and a maximum of 41 gives "42".
                var relatorioID = banco.Query(pesqRelatorios, "relatorio").Tables[0].Rows[0].ItemArray.GetValue(0).ToString();
                var relatorioIDInt = (int.Parse(relatorioID.Length > 0 ? relatorioID : "0") + 1);
                var relatorioIDstr = relatorioIDInt.ToString(CultureInfo.InvariantCulture);
                var insert =
                    String.Format(
                        @"INSERT INTO Relatorio(""RelatorioID"",""RelatorioNumSerie1"",""RelatorioNumSerie2"",""RelatorioGeradoRelatorio"",""RelatorioData"",""RelatorioDadosTeste"",""RelatorioDadosRelatorio"") VALUES ('{0}','{1}','{2}','{3}','{4}','{5}','{6}')",
                        relatorioIDstr, EscapaSql(teste.TesteNumeroReferencia1), EscapaSql(teste.TesteNumeroReferencia2), 0, //relatorio gerado
                                          String.Format("{0:dd/MM/yyyy HH:mm:ss}", DateTime.Now),
                                          EscapaSql(teste.PacoteDadosStr), "");
                if (!insertAnterior.Equals(insert))
                {
                    if (banco.NonQuery(insert))
                    {
                        // A successful insert updates the last-seen time and returns true, so the
                        // frame is acknowledged.
                        txt_lastseen.Text = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");
                        AtualizaMensagem(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " : Dados descarregados com sucesso! ");

                        return true;
                    }
                    AtualizaMensagem(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " : Dados não puderam ser armazenados, Verifique as conexões e tente novamente.");
                    return false;
                }
                AtualizaMensagem(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " : Tentativa de armazenamento de mesmo teste.");
            }
            // App-type packets reach here without being stored, and the frame is answered with
            // NACK.
            Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => imgBluetoothComunicacao.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/TestViewConnector;component/LED_VERMELHO.ICO", UriKind.Relative))));
            return false;
        }
        private void Button2Click(object sender, RoutedEventArgs e)
        {
            // Writes the log to a LOG folder under the current directory, named by the timestamp
            // with ':' and '/' replaced by '-'.
            Dispatcher.Invoke(DispatcherPriority.Background,
                              new Action(() =>
                              {
                                  progressBar1.Visibility = Visibility.Visible;
                                  AtualizaMensagem(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " : Aguarde, Fechando...");
                                  if (!System.IO.Directory.Exists(
                                          System.IO.Directory.GetCurrentDirectory() + @"\LOG\"))
                                  {
                                      System.IO.Directory.CreateDirectory(
                                          System.IO.Directory.GetCurrentDirectory() + @"\LOG\");
                                  }
                                  System.IO.File.WriteAllText(
                                      System.IO.Directory.GetCurrentDirectory() + @"\LOG\" +
                                      DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss").Replace(":", "-").Replace('/', '-') +
                                      ".log", txtMensagem.Text);
                              }));
            // If the worker is running, its loop ends on this flag and it closes the window
            // itself; otherwise the window is closed and the application shut down here.
            _verificacoes = false;
            if (_bg2.IsBusy) return;

            Closing -= WindowClosing;
            _mNotifyIcon.Dispose();
            _mNotifyIcon = null;
            Close();
            System.Windows.Application.Current.Shutdown();
        }
        /// <summary>
        /// Cancels every close request, so the window closes only after this handler has been
        /// removed.
        /// </summary>
        private void WindowClosing(object sender, CancelEventArgs e)
        {
            e.Cancel = true;
        }

        private void ComboBox1SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Saves the chosen "COMn | device" text as PortaComm, then reopens _sp on the port
            // named in its first field.
            if ((comboBox1.Items.Count > 0) && (Settings.Default.PortaComm != comboBox1.SelectedValue.ToString()))
            {
                Settings.Default.PortaComm = comboBox1.SelectedValue.ToString();
                Settings.Default.Save();
                Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => AtualizaMensagem(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " : Porta COM alterada: " + Settings.Default.PortaComm)));

                _sp.Close();
                var lstParam = Settings.Default.PortaComm.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                _sp.PortName = lstParam[0];
                try
                {
                    _sp.Open();
                }
                catch (Exception erro)
                {
                    // A port in use or removed is left to the worker, which opens it once Windows
                    // lists it and it is free.
                    AtualizaMensagem(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " : Erro: " + erro.Message);
                }
                // Starts the worker if the constructor skipped it because no port was chosen.
                if (!_bg2.IsBusy)
                {
                    _bg2.RunWorkerAsync();
                }
            }
        }

        /// <summary>
        /// Rebuilds the list from the registry and reselects the entry whose COM name appears in
        /// the current port name.
        /// </summary>
        private void ComboBox1FocusableChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var pos = -1;
            comboBox1.Items.Clear();
            foreach (var p in Verifica_Porta_COM())
            {
                var partes = p.Split(new[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
                comboBox1.Items.Add(partes[0] + @" | " + partes[1]);
                if (_sp.PortName.Contains(partes[0]))
                {
                    pos = comboBox1.Items.Count - 1;
                }
            }
            comboBox1.SelectedIndex = pos;

        }
    }
}
