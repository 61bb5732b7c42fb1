/*
 * Supplies the localized title and content of the available-bricks help entry from fixed keys,
 * plus the flag returned by AvailableBricksButton, which is fixed at construction.
 */
namespace BlockDefs {
	internal class BrickListDefinition : IBrickListDefinition {
		private readonly bool availableBricksButton;

		internal BrickListDefinition (bool availableBricksButton) {

			this.availableBricksButton = availableBricksButton;
		}

		public string DisplayName (ILocalizationHelper helper)
		{
			return helper.LocalizedString("ContextHelp.HardwarePageAvailableBricks_Title");
		}

		public string Description (ILocalizationHelper helper)
		{
			return helper.LocalizedString("ContextHelp.ContextHelp.HardwarePageAvailableBricks_Content");
		}

		public bool AvailableBricksButton ()
		{
			return availableBricksButton;
		}
	}
}
