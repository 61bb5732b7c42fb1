using Bluetooth;

namespace Model
{
	/// <summary>
	/// A BlockMode is contained within a block. It mostly serves to
	/// determine which instruction is associated with its block. Can
	/// also receive a number of parameters that update whenever the
	/// block mode switches.
	/// </summary>
	public interface IBlockMode
	{
		BlockDefs.IBlockModeDefinition Definition { get; }
		Instruction Instruction { get; }
		
		Port Port { get; }
		IParameter[] Parameters { get; }
		
		/// <summary>
		/// Both flags are read-only, so callers can query a mode's capabilities but not change them
		/// here.
		/// </summary>
		bool HasPorts { get; }
		bool HasSpecialParameter { get; }
	}
}
