/*
 * Bit-range tests, address alignment and parameter writers used when encoding bytecode operands.
 * Short writers mask the value into the low bits of a single header byte. Long writers write a
 * header whose low bits give the width, followed by the value in 1, 2 or 4 bytes.
 */
namespace EV3Programs.Compiler.Emitter {
	internal class F {
		public static bool fitsInConstantNonflags(int v) 
		{
			return fitsInBits(v, C.PARAM_CONSTANT_NONFLAGS_BITCOUNT);
		}

		public static bool fitsInVariableNonflags(int v) 
		{
			return fitsInBits(v, C.PARAM_VARIABLE_NONFLAGS_BITCOUNT);
		}

		public static bool fitsIn1Byte(int v) 
		{
			return fitsInBits(v, 8);
		}

		public static bool fitsIn2Bytes(int v) 
		{
			return fitsInBits(v, 16);
		}

		public static bool fitsInBits(int v, int bitcount) 
		{
			int leftshift = 32 - bitcount;
			// The value fits if it survives sign extension from bitcount bits: 31 fits in 6 bits,
			// but 32 shifted left by 26 and back becomes -32, so it does not.
			return ((v << leftshift) >> leftshift) == v;
		}

		public static int align32bits(int addr) 
		{
			// Rounds up to a multiple of 4: 5 becomes 8, while 4 stays 4.
			return (addr + 3) & ~0x3;
		}

		public static int align16bits(int addr)
		{
			return (addr + 1) & ~0x1;
		}

		public static void WriteShortVariableParam(GapByteStream str, byte typebits, int value) 
		{
			byte header = (byte)((value & C.PARAM_VARIABLE_NONFLAGS) | typebits);
			str.WriteByte(header);
		}

		public static void WriteShortConstantParam(GapByteStream str, byte typebits, int value) 
		{
			byte header = (byte)((value & C.PARAM_CONSTANT_NONFLAGS) | typebits);
			str.WriteByte(header);
		}

		public static void WriteLong1Param(GapByteStream str, byte typebits, int value) 
		{
			byte header = (byte)(C.PARAM_LONG | typebits | C.PARAM_ENC_1BYTE);
			str.WriteByte(header);
			str.WriteByte((byte)value);
		}

		public static void WriteLong2Param(GapByteStream str, byte typebits, int value) 
		{
			byte header = (byte)(C.PARAM_LONG | typebits | C.PARAM_ENC_2BYTES);
			str.WriteByte(header);
			str.WriteInt16((short)value);
		}

		public static void WriteLong4Param(GapByteStream str, byte typebits, int value) 
		{
			byte header = (byte)(C.PARAM_LONG | typebits | C.PARAM_ENC_4BYTES);
			str.WriteByte(header);
			str.WriteInt32(value);
		}
	}
}
