/*
 * Exposes the block catalog: action and sensor block types, hardware descriptors, and the mode
 * menus for wait, loop and switch blocks.
 */
namespace BlockDefs
{
	public interface IBlockDefs
	{
		// Cache at startup.
		IBlockDefinition[] ActionBlockTypes();
		
		IBlockDefinition[] SensorBlockTypes();
		
		IHardwareDescriptor[] HardwareTypes();

		Menu<IBlockModeDefinition, IBlockModeSubMenu> WaitModes();

		Menu<IBlockModeDefinition, IBlockModeSubMenu> LoopModes();
		
		Menu<IBlockModeDefinition, IBlockModeSubMenu> SwitchModes();
	}
}
