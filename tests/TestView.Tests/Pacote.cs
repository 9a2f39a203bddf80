using System.Linq;

namespace TestView.Tests
{
    /// <summary>
    /// Um pacote de resultado de 91 bytes montado para os testes; cada campo tem um valor próprio.
    /// </summary>
    static class Pacote
    {
        public static byte[] Monta(byte statusBateria = 0x32)
        {
            var p = new byte[91];
            p[1] = 0x39; p[2] = 0x30;                      // referência 12345
            p[3] = 14; p[4] = 12; p[5] = 26; p[6] = 20; p[7] = 17; p[8] = 9;
            p[9] = 200;                                    // CCA e corrente de teste
            p[10] = 30; p[11] = 25;
            p[12] = statusBateria;
            p[13] = 0x0E; p[14] = 0x04;                    // 10.38 V
            for (var i = 0; i < 16; i++)
            {
                var v = 1250 - 15 * i;                     // 12.50 V .. 10.25 V
                p[15 + 2 * i] = (byte)v; p[16 + 2 * i] = (byte)(v >> 8);
            }
            p[47] = 0x03; p[48] = 0xE2; p[49] = 0x04; p[50] = 0x8C; p[51] = 0x05;   // 12.50 V, 14.20 V
            p[52] = 0x0C; p[55] = 0xD8; p[56] = 0x04; p[57] = 0xA6; p[58] = 0x04;   // 12.40 V, 11.90 V
            p[59] = 0x03; p[60] = 0x7B; p[61] = 0x00;                               // 12.3 mA
            return p;
        }

        public static string Texto(byte[] pacote)
        {
            return string.Concat(pacote.Select(b => b + ";"));
        }
    }
}
