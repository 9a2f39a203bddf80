/*
 * Turns one status byte into six flags through the write-only SetStatus. Each flag tests one bit,
 * except TesteRealizado, which is true for any nonzero byte. For example, 0x22 sets
 * TesteRealizado, TesteAprovado and TesteRecarregado. Bit 0x01 has no flag of its own.
 */
using System;

namespace TestView
{
	public class StatusTestes
	{
		public StatusTestes()
		{
			TesteRealizado = false;
			TesteRecarregado = false;
			TesteAprovado = false;
			TesteTrocaBreve = false;
			TesteCancelado = false;
			TesteDescargaSup = false;
		}


		public bool TesteRealizado { get; private set; }
		public bool TesteRecarregado { get; private set; }
		public bool TesteAprovado { get; private set; }
		public bool TesteTrocaBreve { get; private set; }
		public bool TesteCancelado { get; private set; }
        public bool TesteDescargaSup { get; private set; }
		

		public byte SetStatus
		{
			set
			{
				// Masking with 0xFF keeps the whole byte, so this is true whenever any bit is set.
				TesteRealizado = Convert.ToBoolean(value & 0xFF);					// 1111 1111
				TesteAprovado = Convert.ToBoolean(value & 0x02);					// 0000 0010
				TesteTrocaBreve = Convert.ToBoolean(value & 0x08);					// 0000 1000
				TesteCancelado = Convert.ToBoolean(value & 0x04);					// 0000 0100
                TesteDescargaSup = Convert.ToBoolean(value & 0x10);					// 0001 0000
				TesteRecarregado = Convert.ToBoolean(value & 0x20);					// 0010 0000
			}
		}
	}
}
