/*
 * Computes a 16-bit CRC with generator 0x1021, most significant bit first: Clear_CRC resets it to
 * zero, Calcula_CRC folds in one byte, GET_CRC reads the result.
 */
using System;

namespace TestView
{
    class CRC_Class
    {
        /// <summary>
        /// Static, so every instance shares one running CRC.
        /// </summary>
        private static ushort CRC { get; set; }
        private const ushort Def_CRC_GEN_CCITT = 0x1021;

        public void Clear_CRC()
        {
            CRC = 0;
        }

        public ushort GET_CRC()
        {
            return CRC;
        }

        public void Calcula_CRC(System.Byte ser_data)
        {
            CRC = (ushort)(CRC ^ (ushort)(ser_data << 8));
            for (int i = 0; i < 8; i++)
            {
                if (Convert.ToBoolean(CRC & 0x8000))
                    CRC = (ushort)((CRC << 1) ^ Def_CRC_GEN_CCITT);
                else
                    CRC = (ushort)(CRC << 1);
            }
        }
    }
}
