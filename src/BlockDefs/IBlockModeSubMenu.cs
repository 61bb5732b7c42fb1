/*
 * Supplies a submenu's localized name through the given helper, and its icon file.
 */
namespace BlockDefs
{
	public interface IBlockModeSubMenu
	{
		string DisplayName(ILocalizationHelper helper);
		string IconFileName();
	}
}
