/*
 * Describes a block: its localized name, icon file, menu of modes and default mode.
 */
namespace BlockDefs
{
	public interface IBlockDefinition
	{
		string DisplayName(ILocalizationHelper helper);
		string IconFileName();

		  Menu<IBlockModeDefinition, IBlockModeSubMenu> BlockModes();
		  IBlockModeDefinition DefaultMode();
	}
}
