namespace BlockDefs
{
	/// <summary>
	/// Describes one entry of IBlockDefs.HardwareTypes.
	/// </summary>
	public interface IHardwareDescriptor
	{
		// Also serves to distinguish between input and output ports.
		bool IsOutput();
		
		int EV3AutoID();
		
		string DisplayName(ILocalizationHelper helper);
	}
}
