/*
 * Supplies a menu list's title and description by looking up fixed localization keys through the
 * helper passed in, and reports the menu-button flag fixed at construction.
 */
namespace BlockDefs
	{
	internal class MenuListDefinition : IMenuListDefinition
		{
		private readonly bool menuButton;

		internal MenuListDefinition(bool menuButton)
			{
			this.menuButton = menuButton;
			}

		public string DisplayName(ILocalizationHelper helper)
			{
			return helper.LocalizedString("ContextHelp.HardwarePageAvailableBricks_Title");
			}

		public string Description(ILocalizationHelper helper)
			{
			return helper.LocalizedString("ContextHelp.ContextHelp.HardwarePageAvailableBricks_Content");
			}

		public bool MenuButton()
			{
			return menuButton;
			}
		}
	}
