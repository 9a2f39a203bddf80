/*
 * Checks how assigning PacoteDadosStr decodes a packet built by Pacote.Monta into the fields of
 * CResultadoTeste.Dados. That covers the identifiers, date parts, currents, voltages, the 16-point
 * curve, the test type and the status bits. It also covers the clearing inputs, a packet too short
 * to decode, and the semicolon-separated line that ToString builds.
 */
using System;
using Xunit;

namespace TestView.Tests
{
    public class TesteTests
    {
        [Fact]
        public void DecodificaPacoteComoCResultadoTeste()
        {
            var pacote = Pacote.Monta();
            var resultado = new CResultadoTeste();
            resultado.Dados.PacoteDadosStr = Pacote.Texto(pacote);
            var dados = resultado.Dados;

            Assert.Equal(12345, dados.TesteNumeroReferencia1);
            Assert.Equal(new short[] { 14, 12, 26, 20, 17, 9 },
                new[] { dados.Dia, dados.Mes, dados.Ano, dados.Hora, dados.Minuto, dados.Segundo });
            Assert.Equal(200, dados.Ccabat1);
            Assert.Equal(200f, dados.CorrenteTesteBat1);
            Assert.Equal(30, dados.Tempo_Final_Sel);
            Assert.Equal(25, dados.Tempo_Suportado);
            Assert.Equal(10.38f, dados.Tensao_Final_Sel);
            for (var i = 0; i < 16; i++)
                Assert.Equal((1250 - 15 * i) / 100f, dados.TensaoTesteBateria1[i]);
            Assert.Equal(12.5f, dados.TensaoInicialBateria1);
            Assert.Equal(10.25f, dados.TensaoFinalBateria1);
            Assert.Equal(12.5f, dados.TensaoInicialAlternador);
            Assert.Equal(14.2f, dados.TensaoFinalAlternador);
            Assert.Equal(12.4f, dados.TensaoConsumidorDesligadoBalancoConsumo);
            Assert.Equal(11.9f, dados.TensaoConsumidorLigadoBalancoConsumo);
            Assert.Equal(12.3f, dados.CorrenteFuga);
            Assert.Equal(ETipoTeste.TestePadraoDiagnostico, dados.TipoTeste);

            // 0x32: aprovado, descarga superficial e recarregado.
            var b = dados.StatusBateria1;
            Assert.True(b.TesteRealizado && b.TesteAprovado && b.TesteDescargaSup && b.TesteRecarregado);
            Assert.False(b.TesteTrocaBreve || b.TesteCancelado);
            // 0x0C: troca em breve e cancelado, não aprovado.
            var e = dados.StatusEqEletrico;
            Assert.True(e.TesteRealizado && e.TesteTrocaBreve && e.TesteCancelado);
            Assert.False(e.TesteAprovado || e.TesteDescargaSup || e.TesteRecarregado);
            Assert.True(dados.StatusAlternador.TesteAprovado && dados.StatusCorrenteFuga.TesteAprovado);

            Assert.Equal(Pacote.Texto(pacote), dados.PacoteDadosStr);
        }

        [Fact]
        public void FalseOuVazioLimpaSemDecodificar()
        {
            // "FALSE" and the empty string clear the stored text but keep the values decoded from
            // the previous packet.
            foreach (var texto in new[] { "FALSE", "" })
            {
                var dados = new CResultadoTeste().Dados;
                dados.PacoteDadosStr = Pacote.Texto(Pacote.Monta());
                dados.PacoteDadosStr = texto;

                Assert.Equal(12345, dados.TesteNumeroReferencia1);
                Assert.Equal("", dados.PacoteDadosStr);
            }
        }

        [Fact]
        public void MaisEntradasQueOPacoteLancam()
        {
            var dados = new CResultadoTeste().Dados;
            // A 92-byte packet is shorter than the fields the decoder reads, so reading runs past
            // its end.
            Assert.Throws<IndexOutOfRangeException>(() => dados.PacoteDadosStr = Pacote.Texto(new byte[92]));
        }

        [Fact]
        public void ToStringMontaALinhaDoTeste()
        {
            var dados = new CResultadoTeste().Dados;
            dados.PacoteDadosStr = Pacote.Texto(Pacote.Monta());
            // {0} recebe o texto da bateria 1 e {1} o da bateria 2.
            Assert.Equal("0;012345;000000;Aprovada;Recarregar;200;SAE;12.5;10.25;200;0;SAE;0;0;0;14.2;0;12.3;", dados.ToString());
        }
    }
}
