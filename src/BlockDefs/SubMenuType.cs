/**
 * SubMenuType is the enum of possible first argument values to BlockDefinitions's PSubMenu() method.
 */
namespace BlockDefs
{
	/// <summary>
	/// No access modifier makes this enum internal, unlike the other BlockDefs enums.
	/// </summary>
	enum SubMenuType {
		MODE_CATEGORY, // Used for example to choose from among several COLOR SENSOR modes.
		BLOCK,
		CATEGORY
	}
}
