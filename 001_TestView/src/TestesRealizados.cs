/*
 * Turns a fixed-layout test packet into typed readings. A packet arrives either as a byte array
 * through PacoteDados or as semicolon-separated decimal bytes through PacoteDadosStr; both setters
 * store it and call Decodifica. Decodifica reads fixed offsets 0 to 88, splits status bytes into
 * flags through the Status setter and StatusTestes.SetStatus, joins little-endian 16-bit values
 * and scales the voltages. The status objects and sample arrays are created once in the
 * constructor and overwritten in place on every decode. ToString then flattens the decoded values
 * into one semicolon-separated line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Globalization;

namespace TestView
{
	/// <summary>
	/// QTDE_TESTES is both the length of each sample array and the number of packet bytes copied
	/// into it.
	/// </summary>
	enum EValoresFixos
	{
		QTDE_TESTES = 16
	}

	public class Teste
	{
		private byte[] _pacoteDados;
		private byte _statusGeral;
		/// <summary>
		/// Length of the buffer the string setter allocates; fewer parsed entries leave trailing
		/// zero bytes, more entries make the indexer throw IndexOutOfRangeException.
		/// </summary>
		private readonly int _qtdeBytesPacote;
		/// <summary>
		/// Reused scratch list for the string getter, cleared on each read.
		/// </summary>
		private readonly List<byte> _lista = new List<byte>();

		/// <summary>
		/// The buffer starts zero-filled. The status objects and arrays built here are reused by
		/// every decode, so references already handed out show the newest values.
		/// </summary>
		public Teste(int qtdeBytesPacote)
		{
			_qtdeBytesPacote = qtdeBytesPacote;
			_pacoteDados = new byte[_qtdeBytesPacote];

			StatusBateria1 = new StatusTestes();
			StatusBateria2 = new StatusTestes();
			StatusAlternador = new StatusTestes();
			StatusEqEletrico = new StatusTestes();
			StatusCorrenteFuga = new StatusTestes();

			TensaoTesteBateria1 = new float[(int)EValoresFixos.QTDE_TESTES];
			TensaoTesteBateria2 = new float[(int)EValoresFixos.QTDE_TESTES];
			TensaoTesteConsumidorLigados = new float[(int)EValoresFixos.QTDE_TESTES];
		}

		/// <summary>
		/// Stores the given array reference as the buffer and decodes at once. Because Decodifica
		/// indexes up to 88, an array shorter than 89 bytes throws partway through, leaving the
		/// fields decoded before that point updated.
		/// </summary>
		public byte[] PacoteDados
		{
			set
			{
				_pacoteDados = value;
				Decodifica();
			}
		}

		/// <summary>
		/// CRC over every byte except the last two: start at 0xFFFF, XOR in each byte, then eight
		/// times shift right and XOR 0x1021 whenever the bit shifted out was 1. The high byte of
		/// the result must equal the second-to-last byte and the low byte must equal the last byte.
		/// </summary>
		private bool CheckCRC()
		{
			ushort crc = 0xFFFF;
			int i, j;
			char doCrc;

			for (i = 0; i < (_pacoteDados.Length - 2); i++)
			{
				crc ^= _pacoteDados[i];
				for (j = 0; j < 8; j++)
				{
					doCrc = (char)(crc & 0x0001);
					crc = (ushort)((crc >> 1) & 0x7fff);
					if (doCrc == 0x01)
						crc = (ushort)(crc ^ 0x1021);
				}
			}

			byte crcAlto = (byte)((crc >> 8) & 0xFF);
			byte crcBaixo = (byte)(crc & 0xFF);

			if (crcAlto == _pacoteDados[_pacoteDados.Length - 2] && crcBaixo == _pacoteDados[_pacoteDados.Length - 1])
			{
				return true;
			}
			return false;
		}

		public string PacoteDadosStr
		{
			set
			{
				// "FALSE" or an empty string marks no packet and clears the buffer, so a later
				// read of the getter gives "".
				if (value != "FALSE" && value != "")
				{
					// RemoveEmptyEntries drops the empty piece after the trailing ';' that the
					// getter writes, so "3;0;5;" parses to bytes 3, 0, 5 with the rest left zero.
					// byte.Parse throws on non-numeric text or values above 255.
					string [] parser = value.Split(new char[]{ ';' }, StringSplitOptions.RemoveEmptyEntries);
					byte[] bytes = new byte[_qtdeBytesPacote];
					int i = 0;
					foreach (string parse in parser)
					{
						bytes[i++] = byte.Parse(parse);
					}
					_pacoteDados = bytes;
					Decodifica();
				}
				else
				{
					_pacoteDados = null;
				}
			}
			get
			{
				// Each byte is written as a decimal number followed by ';', so the output always
				// ends with the separator; a null buffer yields "".
				_lista.Clear();
				foreach (byte b in _pacoteDados ?? new byte[0])
				{
					_lista.Add(b);
				}

				StringBuilder buffer = new StringBuilder();
				foreach(byte b in _lista)
				{
					buffer.Append(b).Append(";");
				}

				return buffer.ToString();
			}
		}

		/// <summary>
		/// XOR of every byte except the last, compared with the last byte. For {1, 2, 3}: 1 ^ 2 =
		/// 3, which equals the last byte, so the result is true.
		/// </summary>
		private bool ChecksumOk()
		{
			byte checksum = _pacoteDados[0];
			for (int i = 1; i < _pacoteDados.Length - 1; i++)
				checksum = (byte)(checksum ^ _pacoteDados[i]);

			if (checksum == _pacoteDados[_pacoteDados.Length - 1])
				return true;

			return false;
		}

		/// <summary>
		/// Set from outside and read only by ToString, where it becomes the first field.
		/// </summary>
		public short TesteNumero { private get; set; }
		public ETipoTeste TipoTeste { get; private set; }
		private ETipoTeste TipoProxTeste { get; set; }
		/// <summary>
		/// Bits 0 to 3 of the general status byte become four enum flags. For example, 0x05 gives
		/// bit0 = 1, bit1 = 0, bit2 = 1 and bit3 = 0; higher bits are kept only in _statusGeral.
		/// </summary>
		private byte Status {
			set
			{
				_statusGeral = value;
				Teste1224V = (ETeste1224V)(_statusGeral & 0x01);
				TesteSequencial = (ETesteSequencial)((_statusGeral & 0x02) >> 1);
				TestePadrao = (EPadrao)((_statusGeral & 0x04) >> 2);
				TesteEnvio = (ETesteEnvio)((_statusGeral & 0x08) >> 3);
			}
		}


		public ETesteEnvio TesteEnvio { get; private set; }
		public ETeste1224V Teste1224V { get; private set; }
		internal EPadrao TestePadrao { get; private set; }
		internal ETesteSequencial TesteSequencial { get; private set; }

		public StatusTestes StatusBateria1 { get; private set; }
		public ushort TesteNumeroReferencia1 { get; private set; }
		internal ETipoNorma NormaBat1 { get; private set; }
		public short Ccabat1 { get; private set; }
		public float TensaoInicialBateria1 { get; private set; }
		public float TensaoFinalBateria1 { get; private set; }
		public float [] TensaoTesteBateria1 { get; private set; }
		public float CorrenteTesteBat1 { get; private set; }

		public StatusTestes StatusBateria2 { get; private set; }
		public ushort TesteNumeroReferencia2 { get; private set; }
		internal ETipoNorma NormaBat2 { get; private set; }
		public short Ccabat2 { get; private set; }
		public float TensaoInicialBateria2 { get; private set; }
		public float TensaoFinalBateria2 { get; private set; }
		public float[] TensaoTesteBateria2 { get; private set; }
		public float CorrenteTesteBat2 { get; private set; }

		public StatusTestes StatusAlternador { get; private set; }
		private float TensaoInicialAlternador { get; set; }
		public float TensaoFinalAlternador { get; private set; }
		public short CorrenteFinalAlternador { get; private set; }
		public ETipoResultado ResultadoTipoAlternador { get; private set; }

		public StatusTestes StatusEqEletrico { get; private set; }
		private float TensaoInicialBalancoConsumo { get; set; }
		public float TensaoConsumidorDesligadoBalancoConsumo { get; private set; }
		public float TensaoConsumidorLigadoBalancoConsumo { get; private set; }
		public float[] TensaoTesteConsumidorLigados { get; private set; }

		public StatusTestes StatusCorrenteFuga { get; private set; }
		public short CorrenteFuga { get; private set; }

		public bool crcOK { get; set; }

		/// <summary>
		/// Each battery text depends on its flags: when recharged, the approved flag chooses
		/// between Aprovada and Reprovada; otherwise it chooses between OK and Recarregar. The two
		/// current values and the norms are appended without the invariant culture.
		/// </summary>
		public override string ToString()
		{
			// Only the two battery status texts fill the format placeholders {0} and {1}; a
			// literal brace in the other parts would break String.Format.
			return String.Format(
				TesteNumero.ToString(CultureInfo.InvariantCulture) + ";" +
				TesteNumeroReferencia1.ToString("000000") + ";" +
				TesteNumeroReferencia2.ToString("000000") + ";" +
				"{0};" +
				"{1};" +
				Ccabat1.ToString(CultureInfo.InvariantCulture) + ";" +
				NormaBat1 + ";" +
				TensaoInicialBateria1.ToString(CultureInfo.InvariantCulture) + ";" +
				TensaoFinalBateria1.ToString(CultureInfo.InvariantCulture) + ";" +
				CorrenteTesteBat1 + ";" +
				Ccabat2.ToString(CultureInfo.InvariantCulture) + ";" +
				NormaBat2 + ";" +
				TensaoInicialBateria2.ToString(CultureInfo.InvariantCulture) + ";" +
				TensaoFinalBateria2.ToString(CultureInfo.InvariantCulture) + ";" +
				CorrenteTesteBat2 + ";" +
				TensaoFinalAlternador.ToString(CultureInfo.InvariantCulture) + ";" +
				CorrenteFinalAlternador.ToString(CultureInfo.InvariantCulture) + ";" +
				CorrenteFuga.ToString(CultureInfo.InvariantCulture) + ";",
				(StatusBateria1.TesteRecarregado ? (StatusBateria1.TesteAprovado ? "Aprovada" : "Reprovada") : (StatusBateria1.TesteAprovado ? "OK" : "Recarregar")),
				(StatusBateria2.TesteRecarregado ? (StatusBateria2.TesteAprovado ? "Aprovada" : "Reprovada") : (StatusBateria2.TesteAprovado ? "OK" : "Recarregar")),
				Enum.GetName(typeof(ETipoTeste), TipoTeste),
				Enum.GetName(typeof(ETipoNorma), NormaBat1)
			);
		}

		/// <summary>
		/// Derives a test current from the CCA rating according to the norm; the float result is
		/// truncated toward zero. For example, 500 gives 250 under SAE, 1500 under ABNT and 500 /
		/// 0.56 / 2 = 446.4, truncated to 446, under DIN. Any other norm value gives 0.
		/// </summary>
		private short CalculaCorrenteTeste(short corrente, ETipoNorma norma)
		{
			switch (norma)
			{
				case ETipoNorma.SAE: return (short)(corrente / 2f);
				case ETipoNorma.ABNT: return (short)(corrente * 3f);
				case ETipoNorma.DIN: return (short)(corrente / 0.56f / 2f);
				case ETipoNorma.EN: return (short)(corrente / 0.92f / 2f);
				case ETipoNorma.IEC: return (short)(corrente / 0.65f / 2f);
				default: return 0;
			}
		}

		/// <summary>
		/// 16-bit fields are little-endian: the low byte sits at the lower index. Because &amp;
		/// binds tighter than |, the high byte is shifted and masked before the OR. For example,
		/// bytes 9 and 10 equal to 0xB0 and 0x04 give 0x04B0 = 1200, so the initial voltage is
		/// 12.00 V.
		/// </summary>
		private void Decodifica()
		{
			TipoTeste = (ETipoTeste)_pacoteDados[0];												// ID - [0]
			TipoProxTeste = (ETipoTeste)_pacoteDados[1];											// QQ TESTE - [1]
			Status = _pacoteDados[2];																// Status Geral [2]
			StatusBateria1.SetStatus = _pacoteDados[3];												// Status Bat 1 [3]
			// The reference number is read unsigned, while CCA and the voltages are cast to short,
			// so raw values of 0x8000 and above come out negative.
			TesteNumeroReferencia1 = (ushort)(_pacoteDados[4] | (_pacoteDados[5] << 8) & 0xFF00);	// Num Teste Ref Bat1 [4,5]
			NormaBat1 = (ETipoNorma)_pacoteDados[6];												// Norma [6]
			Ccabat1 = (short)(_pacoteDados[7] | (_pacoteDados[8] << 8) & 0xFF00);					// CCA [7,8]
			TensaoInicialBateria1 = (short)(_pacoteDados[9] | (_pacoteDados[10] << 8) & 0xFF00) / 100f;	// Tensão Inicial [9,10]
			TensaoFinalBateria1 = (short)(_pacoteDados[11] | (_pacoteDados[12] << 8) & 0xFF00) / 100f;	// Tensão Final [11,12]
			// Array.Copy widens each raw byte into a float, and the loop then divides it by 10, so
			// 125 becomes 12.5 V and samples range from 0 to 25.5. The first and last samples are
			// then replaced by the more precise initial and final voltages.
			Array.Copy(_pacoteDados, 13, TensaoTesteBateria1, 0, (int)EValoresFixos.QTDE_TESTES); // [13...28]
			for (int i = 0; i < TensaoTesteBateria1.Length; i++) 
				TensaoTesteBateria1[i] /= 10;
			TensaoTesteBateria1[0] = TensaoInicialBateria1;
			TensaoTesteBateria1[TensaoTesteBateria1.Length - 1] = TensaoFinalBateria1;
			CorrenteTesteBat1 = CalculaCorrenteTeste(Ccabat1, NormaBat1);

			// Battery 2 uses the same layout as battery 1, shifted by 26 bytes.
			StatusBateria2.SetStatus = _pacoteDados[29];											// Status Bat 2 {29}
			TesteNumeroReferencia2 = (ushort)(_pacoteDados[30] | (_pacoteDados[31] << 8) & 0xFF00);	// Num Teste Ref Bat 2 {30,31}
			NormaBat2 = (ETipoNorma)_pacoteDados[32];												// Norma [32]
			Ccabat2 = (short)(_pacoteDados[33] | (_pacoteDados[34] << 8) & 0xFF00);					// CCA [33,34]
			TensaoInicialBateria2 = (short)(_pacoteDados[35] | (_pacoteDados[36] << 8) & 0xFF00) / 100f;	// Tensão Inicial [35,36]
			TensaoFinalBateria2 = (short)(_pacoteDados[37] | (_pacoteDados[38] << 8) & 0xFF00) / 100f;	// Tensão Final [37,38]
			Array.Copy(_pacoteDados, 39, TensaoTesteBateria2, 0, (int)EValoresFixos.QTDE_TESTES); // [39...54]
			for (int i = 0; i < TensaoTesteBateria2.Length; i++)
				TensaoTesteBateria2[i] /= 10.0f;
			TensaoTesteBateria2[0] = TensaoInicialBateria2;
			TensaoTesteBateria2[TensaoTesteBateria2.Length - 1] = TensaoFinalBateria2;
			CorrenteTesteBat2 = CalculaCorrenteTeste(Ccabat2, NormaBat2);

			StatusAlternador.SetStatus = _pacoteDados[55];																// Status Alternador [55]
			TensaoInicialAlternador = (short)(_pacoteDados[56] | (_pacoteDados[57] << 8) & 0xFF00) / 100f;	// Tensão Inicial Alternador [56,57]
			TensaoFinalAlternador = (short)(_pacoteDados[58] | (_pacoteDados[59] << 8) & 0xFF00) / 100f;		// Tensão Final Alternador [58,59]
			CorrenteFinalAlternador = (short)(_pacoteDados[60] | (_pacoteDados[61] << 8) & 0xFF00);						// Corrente Final Alternador [60,61]
			ResultadoTipoAlternador = (ETipoResultado)_pacoteDados[62];													// Tipo Resultado do Alternador [62]

			StatusEqEletrico.SetStatus = _pacoteDados[63];																// Status Equipamentos Elétricos [63]
			TensaoInicialBalancoConsumo = (short)(_pacoteDados[64] | (_pacoteDados[65] << 8) & 0xFF00);			// Tensão Inicial Balanço Consumo [64,65]
			// Without the short cast these two voltages stay unsigned, ranging from 0 to 655.35.
			TensaoConsumidorDesligadoBalancoConsumo = (_pacoteDados[66] | (_pacoteDados[67] << 8) & 0xFF00) / 100.0f; // Tensão Desligado [66,67]
			TensaoConsumidorLigadoBalancoConsumo = (_pacoteDados[68] | (_pacoteDados[69] << 8) & 0xFF00) / 100.0f; // Tensão Ligado [68,69]
			Array.Copy(_pacoteDados, 70, TensaoTesteConsumidorLigados, 0, (int)EValoresFixos.QTDE_TESTES); // [70...85]
			for (int i = 0; i < TensaoTesteConsumidorLigados.Length; i++) 
			{
				// This relies on Teste1224V, which is decoded from byte 2 earlier in this method.
				// At 24 V a raw 125 becomes 25.0; otherwise it becomes 12.5. Only the last sample
				// is replaced afterwards, here by the voltage with loads on.
				if (Teste1224V == ETeste1224V.V24)
					TensaoTesteConsumidorLigados[i] /= 5.0f;
				else
					TensaoTesteConsumidorLigados[i] /= 10.0f;
			}
			TensaoTesteConsumidorLigados[TensaoTesteConsumidorLigados.Length - 1] = TensaoConsumidorLigadoBalancoConsumo;

			// The leakage current is kept as the raw signed 16-bit value, with no scaling.
			StatusCorrenteFuga.SetStatus = _pacoteDados[86];														// Status Corrente de Fuga [86]
			CorrenteFuga = (short)(_pacoteDados[87] | (_pacoteDados[88] << 8) & 0xFF00);							// Corrente de Fuga [87,88]
		}
	}

	/// <summary>
	/// Holds four flags taken from the low four bits of one status byte; all of them start false.
	/// </summary>
	public class StatusTestes
	{
		public StatusTestes()
		{
			TesteRealizado = false;
			TesteRecarregado = false;
			TesteAprovado = false;
			TesteCancelado = false;
		}

		public bool TesteRealizado { get; private set; }
		public bool TesteRecarregado { get; private set; }
		public bool TesteAprovado { get; private set; }
		public bool TesteCancelado { get; private set; }

		/// <summary>
		/// Write-only: every assignment sets all four flags at once. For example, 0x07 marks the
		/// test as done, recharged and approved, but not cancelled.
		/// </summary>
		public byte SetStatus
		{
			set
			{
				TesteRealizado = ((value & 0x01) == 0x01);
				TesteRecarregado = ((value & 0x02) == 0x02);
				TesteAprovado = ((value & 0x04) == 0x04);
				TesteCancelado = ((value & 0x08) == 0x08);
			}
		}
	}
}
