/*
 * Shows a modeless waiting window with the uppercased text, counts timer ticks when a nonzero
 * timeout is given, then reports an error and closes itself; Fechar lets other threads close it on
 * the UI thread.
 */
using System;
using System.Windows.Forms;
using TestView.Properties;

namespace TestView
{
    public delegate void FecharDelegate();

    public sealed partial class FrmAguardar : Form
    {
        private readonly short _tempo;
        private readonly String _textLabel = String.Empty;

        private short _timeout;

        public FrmAguardar(String texto, IWin32Window win, short timeout)
        {
            InitializeComponent();
            _textLabel = label1.Text = texto.ToUpper();
            var funcao = new FuncoesGerais();
            funcao.CreateLabel3D(label1);

            // A zero timeout turns off the timer the designer starts enabled, so only Fechar
            // closes the window.
            if (timeout == 0)
            {
                timer1.Enabled = false;
            }
            else
            {
                _tempo = timeout;
            }
            // Refresh paints the window before the caller continues its work.
            Show(win);
            Refresh();
        }

    

        /// <summary>
        ///     metodo que me permite fechar o formulario quando
        ///     for chamado por outras threads
        /// </summary>
        public void Fechar()
        {
            if (InvokeRequired)
            {
                var myAction = new FecharDelegate(Fechar);
                // Invoke waits until Fechar reruns on the UI thread, where Close is reached.
                Invoke(myAction, new object[0]);
            }
            else
            {
                Close();
            }
        }

        private void Timer1Tick(object sender, EventArgs e)
        {
            _timeout++;
            // With timeout 3, ticks one to three return here; the fourth passes the limit.
            if (_timeout <= _tempo) return;
            timer1.Enabled = false;
            MessageBox.Show(this, Resources.FrmAguardar_Timer1Tick_Não_foi_possivel_ + _textLabel,
                Resources.FrmAguardar_Timer1Tick_Erro_, MessageBoxButtons.OK,
                MessageBoxIcon.Hand);
            Fechar();
        }
    }
}
