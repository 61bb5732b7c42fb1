namespace BlockDefs
{
	/// <summary>
	/// Describes a brick list page; its text is localized through the helper.
	/// </summary>
	public interface IBrickListDefinition
	{
		string DisplayName(ILocalizationHelper helper);
		string Description(ILocalizationHelper helper);
		
		// Controls whether or not the Download button is visible on the pop-up brick list page.
		bool AvailableBricksButton();
	}
}
