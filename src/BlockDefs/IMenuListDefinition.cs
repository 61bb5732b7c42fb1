/*
 * Supplies a menu list's localized name and description through the given helper.
 */
namespace BlockDefs
{
	public interface IMenuListDefinition
	{
		string DisplayName(ILocalizationHelper helper);
		string Description(ILocalizationHelper helper);
	}
}
