namespace EV3Programs.Compiler.Constants
{
	/// <summary>
	/// Opcodes of the brick's bytecode; the value is the opcode byte. The branch opcodes of each
	/// comparison come in the order INT8, INT16, INT32, FLOAT, one apart.
	/// </summary>
	public enum Opcode
	{
		NOP = 0x01,
		PROGRAM_STOP = 0x02,
		PROGRAM_START = 0x03,
		FORK = 0x05,  // object start
		TRIGGER = 0x06,  // object trigger
		JOIN = 0x07,  // object wait
		RETURN = 0x08,
		CALL = 0x09,
		OBJECT_END = 0x0A,
		YIELD = 0x0B,  // sleep: gives the other threads their turn
		ADD8 = 0x10,
		ADD32 = 0x12,
		ADDF = 0x13,
		SUB8 = 0x14,
		SUB32 = 0x16,
		SUBF = 0x17,
		MUL8 = 0x18,
		MUL16 = 0x19,
		MUL32 = 0x1A,
		MULF = 0x1B,
		DIV8 = 0x1C,
		DIV32 = 0x1E,
		DIVF = 0x1F,
		OR8 = 0x20,
		OR32 = 0x22,
		AND8 = 0x24,
		AND32 = 0x26,
		XOR8 = 0x28,
		XOR32 = 0x2A,
		RL8 = 0x2C,
		RL32 = 0x2E,
		MOVE8_8 = 0x30,
		MOVE8_32 = 0x32,
		MOVE16_16 = 0x35,
		MOVE32_8 = 0x38,
		MOVE32_32 = 0x3A,
		MOVEF_32 = 0x3E,
		JR = 0x40,
		JR_FALSE = 0x41,
		CP_NEQF = 0x53,
		SELECT16 = 0x5D,
		GET_OUTPUT_PORT_BIT_FIELD = 0x61,  // port conversion for outputs: layer, bit field, inverted
		GET_INPUT_PORT_NUMBER = 0x62,  // port conversion for inputs: layer, port number
		cNOTE_TO_FREQ = 0x63,

		JR_LT8 = 0x64,
		JR_LT16 = 0x65,
		JR_LT32 = 0x66,
		JR_LTF = 0x67,
		JR_GT8 = 0x68,
		JR_GT16 = 0x69,
		JR_GT32 = 0x6A,
		JR_GTF = 0x6B,
		JR_EQ8 = 0x6C,
		JR_EQ16 = 0x6D,
		JR_EQ32 = 0x6E,
		JR_EQF = 0x6F,
		JR_NEQ8 = 0x70,
		JR_NEQ16 = 0x71,
		JR_NEQ32 = 0x72,
		JR_NEQF = 0x73,
		JR_LTEQ8 = 0x74,
		JR_LTEQ16 = 0x75,
		JR_LTEQ32 = 0x76,
		JR_LTEQF = 0x77,
		JR_GTEQ8 = 0x78,
		JR_GTEQ16 = 0x79,
		JR_GTEQ32 = 0x7A,
		JR_GTEQF = 0x7B,

		MEMORY_WRITE = 0x7E,
		MEMORY_READ = 0x7F,
		TIMER_WAIT = 0x85,
		TIMER_READY = 0x86,
		TIMER_READ = 0x87,
		SOUND_READY = 0x96,
		INPUT_WRITE = 0x9F,
		OUTPUT_RESET = 0xA2,
		OUTPUT_STOP_MAIN = 0xA3,
		OUTPUT_SET_MAIN_SPEED = 0xA5,  // speed-regulated, not the power command
		OUTPUT_START_MAIN = 0xA6,
		OUTPUT_READY = 0xAA,
		SET_OUTPUT_STEP = 0xAE,  // speed-regulated step
		SET_OUTPUT_TIME = 0xAF,  // speed-regulated time
		SET_OUTPUT_SYNC_STEP = 0xB0,
		SET_OUTPUT_SYNC_TIME = 0xB1,
		OUTPUT_CLR_COUNT = 0xB2,
		cARRAYREAD = 0xC3,
		MEMORY_USAGE = 0xC5,
	}
}
