/*
 * Decodes a fixed-layout test packet into battery, alternator, consumption-balance and leakage
 * readings. Bytes arrive through PacoteDados or the ';'-separated PacoteDadosStr, and either one
 * runs Decodifica. Decodifica reads fixed offsets, passes status bytes to the StatusTestes
 * objects, and scales little-endian 16-bit words by 100 or 10. The constructor must build those
 * status objects and sample arrays before any decode writes into them. ToString then flattens the
 * results into one ';'-separated record.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace TestView
{
	public class Teste
	{
		private byte[] _pacoteDados;
		private byte _statusGeral;
		/// <summary>
		/// Fixes the length of the array that PacoteDadosStr builds.
		/// </summary>
		readonly int _qtdeBytesPacote;

		/// <summary>
		/// Scratch list reused by the PacoteDadosStr getter and cleared on each read.
		/// </summary>
		private readonly List<byte> _lista = new List<byte>();

		public Teste(int qtdeBytesPacote)
		{
			_qtdeBytesPacote = qtdeBytesPacote;
			_pacoteDados = new byte[_qtdeBytesPacote];
			StatusBateria1 = new StatusTestes();
			StatusBateria2 = new StatusTestes();
			StatusAlternador = new StatusTestes();
			StatusEqEletrico = new StatusTestes();
			StatusCorrenteFuga = new StatusTestes();
            // Sixteen samples match Decodifica's loop over bytes 15–46.
            TensaoTesteBateria1 = new float[16];
            TensaoTesteConsumidorLigados = new float[16];
		}

		public byte[] PacoteDados
		{
			// Stores the caller's array itself and decodes at once. The array needs at least 62
			// bytes because Decodifica reads up to index 61.
			set
			{
				_pacoteDados = value;
				Decodifica();
			}
		}

		/// <summary>
		/// Round-trips the packet as decimal bytes separated by ';', for example "12;0;255;". A
		/// cleared packet reads back as "".
		/// </summary>
		public string PacoteDadosStr
		{
			get
			{
				_lista.Clear();
				foreach (var b in _pacoteDados ?? new byte[0])
				{
					_lista.Add(b);
				}
				var buffer = new StringBuilder();
				foreach (var b in _lista)
				{
					buffer.Append(b).Append(";");
				}
				return buffer.ToString();
			}
			set
			{
				// "FALSE" or "" only clears the packet; the values decoded earlier stay as they
				// were.
				if (value != "FALSE" && value != "")
				{
					// RemoveEmptyEntries drops the piece after the trailing ';'. With size 91,
					// "12;0;255;" gives bytes 12, 0 and 255 followed by 88 zeros. More tokens than
					// the size, or a token outside 0–255, throws.
					var arrayTemp = value.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
					var array = new byte[_qtdeBytesPacote];
					int cont = 0;

					foreach (var s in arrayTemp)
					{
						array[cont++] = byte.Parse(s);
					}

					_pacoteDados = array;
					Decodifica();
				}
				else
				{
					_pacoteDados = null;
				}
			}
		}

		public short TesteNumero { private get; set; }
		public ETipoTeste TipoTeste { get; private set; }

		private ETipoTeste TipoProxTeste { get; set; }

		private byte Status
		{
			// Bits 1, 2 and 3 map to the three flags. For example, 0x0A gives sequential 1,
			// standard 0 and send 1.
			set
			{
				_statusGeral = value;
				TesteSequencial = (ETesteSequencial)((_statusGeral & 0x02) >> 1);
				TestePadrao = (EPadrao)((_statusGeral & 0x04) >> 2);
				TesteEnvio = (ETesteEnvio)((_statusGeral & 0x08) >> 3);
			}
		}

		public ETesteEnvio TesteEnvio { get; private set; }

		internal EPadrao TestePadrao { get; private set; }

		internal ETesteSequencial TesteSequencial { get; private set; }

		public short Dia { get; private set; }
		public short Mes { get; private set; }
		public short Ano { get; private set; }
		public short Hora { get; private set; }
		public short Minuto { get; private set; }
		public short Segundo { get; private set; }

		public StatusTestes StatusBateria1 { get; private set; }
		public ushort TesteNumeroReferencia1 { get; private set; }
		internal ETipoNorma NormaBat1 { get; private set; }

		public short Ccabat1 { get; private set; }

		public short Desc_Sup { get; private set; }

		public short Tempo_Suportado { get; private set; }

		public short Tempo_Final_Sel { get; private set; }

		public float Tensao_Final_Sel { get; private set; }

        public float TensaoInicialBateria1 { get; private set; }
		public float TensaoFinalBateria1 { get; private set; }
		public float[] TensaoTesteBateria1 { get; private set; }
        public float CorrenteTesteBat1 { get; private set; }

		public StatusTestes StatusBateria2 { get; private set; }
		public ushort TesteNumeroReferencia2{ get; private set; }
		internal ETipoNorma NormaBat2 { get; private set; }
		public short Ccabat2 { get; private set; }
		public float TensaoInicialBateria2 { get; private set; }
		public float TensaoFinalBateria2 { get; private set; }
		public float[] TensaoTesteBateria2 { get; private set; }
        public float CorrenteTesteBat2 { get; private set; }

		public StatusTestes StatusAlternador { get; private set; }

		public float TensaoInicialAlternador { get; set; }
		public float TensaoFinalAlternador { get; private set; }
		public short CorrenteFinalAlternador { get; private set; }
		public ETipoResultado ResultadoTipoAlternador { get; private set; }

		public StatusTestes StatusEqEletrico { get; private set; }

		float TensaoInicialBalancoConsumo { get; set; }

		public float TensaoConsumidorDesligadoBalancoConsumo { get; private set; }

		public float TensaoConsumidorLigadoBalancoConsumo { get; private set; }

		public float[] TensaoTesteConsumidorLigados { get; private set; }

		public StatusTestes StatusCorrenteFuga { get; private set; }

		public float CorrenteFuga { get; private set; }

		public override string ToString()
		{
            // The concatenated text is itself the format string. Only {0} and {1} are
            // placeholders, filled with battery status wording: a recharged battery reads
            // "Aprovada" or "Reprovada", any other reads "OK" or "Recarregar". The last two
            // arguments have no placeholder and do not appear. Reference numbers pad to six
            // digits, so 42 becomes "000042". CorrenteTesteBat1 and CorrenteTesteBat2 use the
            // current culture, unlike the other numbers.
            return string.Format(TesteNumero.ToString(CultureInfo.InvariantCulture) + ";" +
                TesteNumeroReferencia1.ToString("000000") + ";" +
                TesteNumeroReferencia2.ToString("000000") + ";{0};{1};" +
				Ccabat1.ToString(CultureInfo.InvariantCulture) + ";" +
				NormaBat1 + ";" +
				TensaoInicialBateria1.ToString(CultureInfo.InvariantCulture) + ";" +
				TensaoFinalBateria1.ToString(CultureInfo.InvariantCulture) + ";" + CorrenteTesteBat1 + ";" +
				
				Ccabat2.ToString(CultureInfo.InvariantCulture) + ";" +
				NormaBat2 + ";" +
				TensaoInicialBateria2.ToString(CultureInfo.InvariantCulture) + ";" +
				TensaoFinalBateria2.ToString(CultureInfo.InvariantCulture) + ";" + CorrenteTesteBat2 + ";" +

				TensaoFinalAlternador.ToString(CultureInfo.InvariantCulture) + ";" +
				CorrenteFinalAlternador.ToString(CultureInfo.InvariantCulture) + ";" +

				CorrenteFuga.ToString(CultureInfo.InvariantCulture) + ";",
		
				(StatusBateria1.TesteRecarregado ? (StatusBateria1.TesteAprovado ? "Aprovada" : "Reprovada") :
				(StatusBateria1.TesteAprovado ? "OK" : "Recarregar")),
				(StatusBateria2.TesteRecarregado ? (StatusBateria2.TesteAprovado ? "Aprovada" : "Reprovada") :
				(StatusBateria2.TesteAprovado ? "OK" : "Recarregar")),
                Enum.GetName(typeof(ETipoTeste), TipoTeste), Enum.GetName(typeof(ETipoNorma),NormaBat1));

		}

		private bool CheckCRC()
		{
			// Starts at 0xFFFF, shifts right and XORs in 0x1021 whenever the bit shifted out was
			// 1. It runs over all but the last two bytes, which must hold the high and then the
			// low CRC byte.
			UInt16 crc = 0xFFFF;
			for (int i = 0; i < _pacoteDados.Length - 2; i++)
			{
				crc ^= _pacoteDados[i]; /* Exclusive OR the least significant byte with the LFSR */
				for (int j = 0; j < 8; j++)
				{
					char menos_significativo = (char)(crc & 0x01);
					crc = (ushort)((crc >> 1) & 0x7FFF);
					if (menos_significativo == 1)
						crc ^= 0x1021;
				}
			}

			byte crcAlto = (byte)((crc >> 8) & 0xff);
			byte crcBaixo = (byte)(crc & 0xff);
			return (crcAlto == _pacoteDados[_pacoteDados.Length - 2] && crcBaixo == _pacoteDados[_pacoteDados.Length - 1]);

		}

		private bool ChecksumOk()
		{
			// XORs every byte except the last and compares the result with the last byte. An empty
			// array throws at index 0.
			byte crc = _pacoteDados[0];
			for (int i = 1; i < _pacoteDados.Length - 1; i++)
			{
				crc ^= _pacoteDados[i];
			}
			if (crc == _pacoteDados[_pacoteDados.Length - 1])
				return true;
			return false;
		}

		public bool crcOK { get; set; }

		private void Decodifica()
		{
			// Byte 0 is not read. Words are little-endian: 0x34, 0x12 gives 0x1234 = 4660.
			TesteNumeroReferencia1 = (ushort)(_pacoteDados[1] | _pacoteDados[2] << 8);
			Dia = _pacoteDados[3];
			Mes = _pacoteDados[4];
			Ano = _pacoteDados[5];
			Hora = _pacoteDados[6];
			Minuto = _pacoteDados[7];
			Segundo = _pacoteDados[8];
			Ccabat1 = _pacoteDados[9];
		    Tempo_Final_Sel = _pacoteDados[10];
            Tempo_Suportado = _pacoteDados[11];
            StatusBateria1.SetStatus = _pacoteDados[12];
            // The short cast makes the word signed before scaling: 0xE8, 0x04 gives 1256 → 12.56,
            // while 0x18, 0xFC gives -1000 → -10.0.
            Tensao_Final_Sel = (short)(_pacoteDados[13] | (_pacoteDados[14] << 8))/ 100.0f;
			// bt runs 0, 2, …, 30, reading byte pairs 15–46 into 16 samples; the first and last
			// samples become the initial and final voltages.
			for (int bt = 0; bt < (TensaoTesteBateria1.Length * 2); bt += 2)
				TensaoTesteBateria1[bt / 2] = (short) (_pacoteDados[bt + 15] | _pacoteDados[bt + 16] << 8) / 100.0f;
			TensaoInicialBateria1 = TensaoTesteBateria1[0];
			TensaoFinalBateria1 = TensaoTesteBateria1[15];
            // Reads the same byte 9 as Ccabat1.
            CorrenteTesteBat1 = _pacoteDados[9];
		
			StatusAlternador.SetStatus = _pacoteDados[47];
			TensaoInicialAlternador = (short) (_pacoteDados[48] | _pacoteDados[49] << 8) / 100.0f;
			TensaoFinalAlternador = (short) (_pacoteDados[50] | _pacoteDados[51] << 8) / 100.0f;

			StatusEqEletrico.SetStatus = _pacoteDados[52];
			// Unlike its neighbours this word is not scaled, so it keeps the raw count.
			TensaoInicialBalancoConsumo = (short) (_pacoteDados[53] | _pacoteDados[54] << 8);
			// Without the short cast these two words stay unsigned: 0xFF, 0xFF gives 655.35 here,
			// where the signed path above would give -0.01.
			TensaoConsumidorDesligadoBalancoConsumo = (_pacoteDados[55] | _pacoteDados[56] << 8) / 100.0f;
			TensaoConsumidorLigadoBalancoConsumo = (_pacoteDados[57] | _pacoteDados[58] << 8) / 100.0f;

			StatusCorrenteFuga.SetStatus = _pacoteDados[59];
			// Scaled by 10, not 100: 0x2C, 0x01 gives 300 → 30.0.
			CorrenteFuga = (short)(_pacoteDados[60] | _pacoteDados[61] << 8) / 10.0f;

             // Both values are fixed here whatever the packet holds.
             TipoTeste = ETipoTeste.TestePadraoDiagnostico;

			TesteSequencial = ETesteSequencial.Sequencial;
		}

        /// <summary>
        /// For corrente 400: SAE gives 200, ABNT 1200, DIN 357, EN 217 and IEC 307. The float
        /// result is truncated toward zero by the short cast, and a norm with no case gives 0.
        /// </summary>
        private short CalculaCorrenteTeste(short corrente, ETipoNorma norma)
		{
			switch (norma)
			{
				case ETipoNorma.SAE:
					return (short) (corrente / 2);
				case ETipoNorma.ABNT:
					return (short) (corrente * 3f);
				case ETipoNorma.DIN:
					return (short) (corrente / 0.56f / 2);
				case ETipoNorma.EN:
					return (short) (corrente / 0.92f / 2);
				case ETipoNorma.IEC:
					return (short) (corrente / 0.65f / 2);
				default:
					return 0;
			}
		}
	}
}
