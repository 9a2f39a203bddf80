using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TestView.Tests
{
    /// <summary>
    /// Responde, pelo teste, às caixas de mensagem que o programa abre: guarda o texto de cada uma
    /// e clica o botão pedido, ou o único que houver. Na escolha de pasta, clica OK.
    /// </summary>
    sealed class Caixas : IDisposable
    {
        private readonly Timer _timer = new Timer { Interval = 50 };
        public readonly List<string> Textos = new List<string>();

        public Caixas(string botao = "OK")
        {
            _timer.Tick += (s, e) =>
            {
                foreach (var caixa in Application.OpenForms.Cast<Form>().ToList())
                {
                    var botoes = caixa.Controls.OfType<Button>().ToList();
                    if (caixa.GetType().Name == "MessageBoxForm")
                    {
                        Textos.Add((string)caixa.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(caixa));
                        (botoes.FirstOrDefault(b => b.Text == botao) ?? botoes[0]).PerformClick();
                    }
                    else if (caixa.GetType().Name == "DialogForm")
                    {
                        // A escolha de pasta: aceita a pasta que o teste já deixou escolhida.
                        botoes.First(b => b.Text == "OK").PerformClick();
                    }
                }
            };
            _timer.Start();
        }

        public void Dispose()
        {
            _timer.Dispose();
        }
    }
}
