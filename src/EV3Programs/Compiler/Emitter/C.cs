namespace EV3Programs.Compiler.Emitter {
	internal class C {
	/*
	 * Short parameters: 1 header byte, values in the range
	 * -32 .. 31 for constants, -16 .. 15 for variable offsets.
	 *
	 * Long parameters can be for constants, global var offsets and local var offsets.
	 * The low bits of the header byte tell how the value that follows is encoded.
	 *
	 * Header byte format, binary: 
	 *
	 * 1XY0 0001 - long value, 1 byte follows
	 * 1XY0 0010 - long value, 2 bytes follow
	 * 1XY0 0011 - long value, 4 bytes follow
	 * 1000 0100 - long value, zero-terminated string follows
	 *
	 * XY = 00 for constants, XY = 10 for locals, XY = 11 for globals
	 *
	 * Short value: 0XYS SSSS for variables, 00SS SSSS for constants
	 */


		public const byte PARAM_LONG = 0x80; // A flag.

		/// <summary>
		/// Set together with a variable's number in the header byte to mark it as a variable rather
		/// than a constant; local variables carry this bit alone.
		/// </summary>
		public const byte PARAM_VAR = 0x40; // Variable
		public const byte PARAM_GLOBAL = 0x20; // Together with PARAM_VAR: global variable

		/// <summary>
		/// Six value bits, so a short constant ranges over -32 .. 31; the sign bit is bit 5 of the
		/// header.
		/// </summary>
		public const byte PARAM_CONSTANT_NONFLAGS = 0x3F; // Mask for the part of the lowest byte that carries the constant or var nr
		public const byte PARAM_CONSTANT_NONFLAGS_BITCOUNT = 6;



		/// <summary>
		/// Only five value bits remain once the variable bits are set, so short variable offsets
		/// range over -16 .. 15.
		/// </summary>
		public const byte PARAM_VARIABLE_NONFLAGS = 0x1F; // Mask for the part of the lowest byte that carries the constant or var nr
		public const byte PARAM_VARIABLE_NONFLAGS_BITCOUNT = 5;

		// These flags are only used when PARAM_LONG is set

		public const byte PARAM_ENC_1BYTE = 0x1; // Encoded in 1 byte
		public const byte PARAM_ENC_2BYTES = 0x2; // Encoded in 2 bytes
		public const byte PARAM_ENC_4BYTES = 0x3; // Encoded in 4 bytes
		public const byte PARAM_ENC_STRING = 0x4; // ASCII string


		/// <summary>
		/// Written little endian, the four bytes spell the file magic at the start of the output.
		/// </summary>
		public const int RBF_MAGIC = 0x4F47454C; // file magic, little endian
		public const int FORMAT_VERSION = 104; // 1.0.4

		/// <summary>
		/// Each entry pairs a parameter's total byte count with the value bits it carries, from a
		/// short 6-bit constant up to a long 4-byte value.
		/// </summary>
		public static readonly EncodingVariantSpec[] encodingSizes = { 
			new EncodingVariantSpec(1, 6),
			new EncodingVariantSpec(2, 8),
			new EncodingVariantSpec(3, 16),
			new EncodingVariantSpec(5, 32) };
	}
}
