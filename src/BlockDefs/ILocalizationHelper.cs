/*
 * Resolves localized text by ID: names for blocks, submenus, modes, parameters and hardware, and
 * descriptions for modes, parameters, enum values and overlay strings. Generic keyed lookups also
 * accept placeholder values.
 */
namespace BlockDefs
{
	public interface ILocalizationHelper
	{
		string BlockDisplayName(string id);
		string BlockModeSubMenuDisplayName(string blockID, string submenuID);
		string BlockModeDisplayName(string blockID, string modeID);
		string BlockModeDescription(string blockID, string modeID);
		string ParameterDisplayName(string blockID, string parameterID);
		string ParameterDescription(string blockID, string parameterID);
		
		// Currently only used for getting descriptions from the OverlayStrings.xml.
		string EnumValueDescription(string enumLocalizationFileName, string enumValueID);
		string HardwareDisplayName(string id);
		string OverlayStringDescription(string id);
		
		string LocalizedString(string key, params string[] placeholderValues);
		/// <summary>
		/// Takes a key prefix and a count instead of a full key.
		/// </summary>
		string LocalizedStringPluralized(string keyPrefix, int amount, params string[] placeholderValues);		
	}
}
